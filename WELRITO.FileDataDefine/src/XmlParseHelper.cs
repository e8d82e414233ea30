/*
 * Builds an object graph of type T from an XML file by reflection. ParseXml loads the document
 * with DTDs prohibited, stores the candidate types from the listed namespaces and the file path in
 * fields, then passes each child of the root to LoadElement. LoadElement maps an element to a
 * parent property of the same name, or else to a collection property whose XmlArrayItem name
 * matches. ParseElement then converts leaf text, or creates an object (honouring a TypeName
 * attribute), recurses into its children and finally applies its XML attributes. Errors become
 * ErrorCodeException carrying an XmlParseErrorType code.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Serialization;
using System.ComponentModel;
using System.IO;
using WELRITO.ErrorService;
using DotNet.Log4Net.LogBuilder;

namespace WELRITO.FileDataDefine
{
    public class XmlParseHelper : InstanceBase<XmlParseHelper>
    {
        /// <summary>
        /// Set on each ParseXml call and read by CreatTargetType when it resolves TypeName
        /// attributes during the recursion.
        /// </summary>
        List<Type> _allTypes;
        /// <summary>
        /// Path of the file being parsed, used only to build error messages.
        /// </summary>
        string _configPath;

        /// <summary>
        /// T needs a creatable parameterless constructor. A failure in one top-level element is
        /// logged and skipped, so its property stays unset while later elements still load, and a
        /// partly filled instance is returned.
        /// </summary>
        public T ParseXml<T>(string configPath, List<string> NameSpaceList)
        {
            // A null NameSpaceList makes Any throw ArgumentNullException before this check can
            // fire.
            if (string.IsNullOrEmpty(configPath) || NameSpaceList.Any(nameSpace => string.IsNullOrEmpty(nameSpace)))
            {
                throw new ArgumentNullException("ParseXml Argument null!");
            }

            T targetInstance = default(T);
            try
            {
                targetInstance = Activator.CreateInstance<T>();
            }
            catch
            {
                throw new ErrorCodeException((int)XmlParseErrorType.CreateInstanceFail, "ParseXml CreateInstanceFail! Type name : " + typeof(T).FullName);
            }

            XDocument xDocument = null;
            try
            {
                // With DTDs prohibited and no resolver, a document that declares a DTD fails as
                // XmlParseFail instead of having its external entities resolved.
                XmlReaderSettings readerSettings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
                using (XmlReader reader = XmlReader.Create(configPath, readerSettings))
                {
                    xDocument = XDocument.Load(reader);
                }
            }
            catch (Exception)
            {
                throw new ErrorCodeException((int)XmlParseErrorType.XmlParseFail, "ParseXml XmlParseFail!");
            }

            if (!xDocument.Elements().Any())
            {
                return targetInstance;
            }

            // The types must be loaded before the walk starts, because CreatTargetType reads
            // _allTypes throughout the recursion.
            _allTypes = LoadAllTypesInNameSpace(NameSpaceList);
            _configPath = configPath;

            // Only the root's children are mapped; the root's own name and attributes are ignored.
            foreach (var element in xDocument.Root.Elements())
            {
                try
                {
                    LoadElement(element, targetInstance);
                }
                catch (Exception ex)
                {
                    Logger.Error("XmlParseHelper ParseXml error : " + ex.Message);
                }
            }

            return targetInstance;
        }

        private List<Type> LoadAllTypesInNameSpace(List<string> NameSpaceList)
        {
            List<Type> allTypes = new List<Type>();
            foreach (var nameSpace in NameSpaceList)
            {
                // Looks only at assemblies already loaded in the AppDomain whose full name
                // contains the namespace text. Only the first such assembly is searched.
                IEnumerable<Assembly> assemblies = AppDomain.CurrentDomain.GetAssemblies().Where(p => p.FullName.Contains(nameSpace));
                if (assemblies != null && assemblies.Any())
                {
                    Assembly assembly = assemblies.FirstOrDefault();                    
                    foreach (var type in assembly.GetTypes())
                    {
                        // This is also a substring test, so namespace "A.B" also picks up types in
                        // "A.BC".
                        if (type.FullName.Contains(nameSpace))
                        {
                            allTypes.Add(type);
                        }
                    }
                }
            }

            return allTypes;
        }

        private void LoadElement(XElement element, object fatherObject)
        {
            // GetProperty is case-sensitive and checks the parent's runtime type against the
            // element's local name, without its XML namespace.
            PropertyInfo targetProperty = fatherObject.GetType().GetProperty(element.Name.LocalName);

            if (null != targetProperty)
            {
                LoadElementWithFindedProperty(element, fatherObject, targetProperty);
            }
            else
            {
                LoadElementWithoutFindedProperty(element, fatherObject);
            }
        }

        /// <summary>
        /// Handles an element named after a property. A single value or object is parsed and
        /// assigned; for a collection, each child element becomes one item.
        /// </summary>
        private void LoadElementWithFindedProperty(XElement element, object fatherObject, PropertyInfo propertyInfo)
        {
            //XmlIgnore
            object[] customAttributesIgnore = propertyInfo.GetCustomAttributes(typeof(XmlIgnoreAttribute), true);
            // Targeting an XmlIgnore property is an error that throws; it is not silently skipped.
            if (null != customAttributesIgnore && customAttributesIgnore.Any())
            {
                ThrowParseConfigError(XmlParseErrorType.XmlElementTargetIsIgnoreProperty, "LoadElementWithFindedProperty", element);
            }

            //Parse Collection
            string[] interfaceTypeNames = propertyInfo.PropertyType.GetInterfaces().Select(x => x.Name).ToArray();
            // Collections are detected by interface name. Because the generic interface is named
            // "IEnumerable`1", this test relies on the non-generic IEnumerable.
            if (!interfaceTypeNames.Contains("IEnumerable"))
            {
                //Create property type and assign data from element
                object objectData = ParseElement(element, propertyInfo.PropertyType);

                //Called finally assign data method to target property.
                if (null != objectData)
                {
                    // A null result, such as an interface target without a TypeName, keeps the
                    // property's current value.
                    propertyInfo.SetValue(fatherObject, objectData, null);
                }
            }
            else
            {
                IEnumerable<XElement> childElements = element.Elements();
                // A collection element with no children leaves the property untouched and does not
                // create the list.
                if (childElements.Any())
                {
                    // An existing list is appended to, so items already added by a constructor or
                    // by an earlier element with the same name are kept.
                    object listData = propertyInfo.GetValue(fatherObject, null);
                    if (null == listData)
                    {
                        try
                        {
                            listData = Activator.CreateInstance(propertyInfo.PropertyType);
                        }
                        catch
                        {
                            ThrowParseConfigError(XmlParseErrorType.CreateInstanceFail, "LoadElementWithFindedProperty", element);
                        }
                    }

                    // The item type is the first generic argument, for example ParamData for
                    // List<ParamData>.
                    Type itemType = propertyInfo.PropertyType.GetGenericArguments().FirstOrDefault();
                    // Add is looked up by name, and each child is added in document order.
                    MethodInfo getMethod = propertyInfo.PropertyType.GetMethod("Add");
                    foreach (var childElement in childElements)
                    {
                        object objectData = ParseElement(childElement, itemType);
                        getMethod.Invoke(listData, new object[] { objectData });
                    }

                    // Needed when the list was created above; for an existing list the same object
                    // is assigned back.
                    propertyInfo.SetValue(fatherObject, listData, null);
                }
            }
        }

        /// <summary>
        /// Fallback for an element named after a list item rather than a property. It finds the
        /// collection property whose first XmlArrayItem ElementName equals the element name, then
        /// adds one parsed item to it. This lets repeated item elements sit directly under the
        /// parent with no wrapping element.
        /// </summary>
        private void LoadElementWithoutFindedProperty(XElement element, object fatherObject)
        {
            PropertyInfo targetProperty = null;
            PropertyInfo[] allProperties = fatherObject.GetType().GetProperties();
            
            XmlArrayItemAttribute customAttributeItemName = null;
       
            foreach (var property in allProperties)
            {
                 //Parse Collection
                string[] interfaceTypeNames = property.PropertyType.GetInterfaces().Select(x => x.Name).ToArray();
                if (interfaceTypeNames.Contains("IEnumerable"))
                {
                    //XmlArrayItem
                    object[] customAttributesArrayItem = property.GetCustomAttributes(typeof(XmlArrayItemAttribute), true);
                    if (null != customAttributesArrayItem && customAttributesArrayItem.Any())
                    {
                        customAttributeItemName = customAttributesArrayItem.FirstOrDefault() as XmlArrayItemAttribute;
                        // The ElementName comparison is exact and case-sensitive, and only the
                        // first XmlArrayItem on each property is checked.
                        if (null != customAttributeItemName && customAttributeItemName.ElementName.Equals(element.Name.LocalName))
                        {
                            targetProperty = property;
                            break;
                        }
                    }
                }
            }

            if (null == targetProperty)
            {
                // ThrowParseConfigError throws on every path, so targetProperty is non-null below.
                ThrowParseConfigError(XmlParseErrorType.NotFindPropertyInTargetType, "LoadElementWithoutFindedProperty", element);
            }      
      
            //XmlIgnore
            object[] customAttributesIgnore = targetProperty.GetCustomAttributes(typeof(XmlIgnoreAttribute), true);
            if (null != customAttributesIgnore && customAttributesIgnore.Any())
            {
                ThrowParseConfigError(XmlParseErrorType.XmlElementTargetIsIgnoreProperty, "LoadElementWithoutFindedProperty", element);
            }

            object listData = targetProperty.GetValue(fatherObject, null);
            if (null == listData)
            {
                try
                {
                    listData = Activator.CreateInstance(targetProperty.PropertyType);
                }
                catch
                {
                    ThrowParseConfigError(XmlParseErrorType.CreateInstanceFail, "LoadElementWithoutFindedProperty", element);
                }
            }

            // An explicit Type on the XmlArrayItem takes priority over the list's generic
            // argument, so XmlArrayItem("Item", typeof(Derived)) on List<Base> builds a Derived.
            object objectData = ParseElement(element, customAttributeItemName.Type ?? targetProperty.PropertyType.GetGenericArguments().FirstOrDefault());
            targetProperty.PropertyType.GetMethod("Add").Invoke(listData, new object[] { objectData });
            targetProperty.SetValue(fatherObject, listData, null);
        }

        /// <summary>
        /// A leaf element whose target is IConvertible, or Nullable of one, is converted from its
        /// text. Any other element is instantiated and filled from its child elements and then its
        /// attributes.
        /// </summary>
        private object ParseElement(XElement element, Type targetType)
        {
            if (element.GetType() == typeof(XComment))
            {
                return null;
            }

            object newObject = null;
            // An element with child elements always takes the object path. Enums implement
            // IConvertible, so a leaf enum element is parsed here.
            if (null != targetType && !element.HasElements && typeof(IConvertible).IsAssignableFrom(Nullable.GetUnderlyingType(targetType) ?? targetType))
            {
                try
                {
                    newObject = ConvertToObject(element.Value, targetType);
                }
                catch
                {
                    // Conversion errors are reported as DataConvertError for this element.
                    ThrowParseConfigError(XmlParseErrorType.DataConvertError, "ParseElement", element);
                }

                return newObject;
            }

            // A null object, from an interface target without a TypeName, means nothing is loaded
            // for this element.
            newObject = CreatTargetType(element, targetType);
            if (null == newObject)
            {
                return null;
            }

            //Load children elements
            IEnumerable<XElement> childElements = element.Elements();
            // Children load before attributes, so an attribute wins over a child element that sets
            // the same property. Exceptions from nested levels are not caught here and rise to
            // ParseXml's per-element catch.
            if (childElements.Any())
            {
                foreach (var childElement in childElements)
                {
                    if (childElement.GetType() != typeof(XComment))
                    {
                        LoadElement(childElement, newObject);
                    }
                }
            }

            //Load attributes
            ParseElementAttributes(element, newObject.GetType(), newObject);

            return newObject;
        }

        /// <summary>
        /// Uses targetType by default, or a type from _allTypes named by the TypeName attribute.
        /// That type must implement the interface target (matched by simple interface name) or
        /// derive from the class target.
        /// </summary>
        private object CreatTargetType(XElement element, Type targetType)
        {
            object newObject = null;
            Type newObjectType = targetType;

            //Check TypeName
            XAttribute typeName = element.Attributes().FirstOrDefault(x => x.Name == "TypeName");
            if (null != typeName)
            {
                // An exact simple-name match is tried first, then the first type whose name
                // contains the value. So TypeName="Motor" resolves to "LinearMotor" when no type
                // is named exactly "Motor".
                newObjectType = _allTypes.FirstOrDefault(p => p.Name.Equals(typeName.Value));
                if (null == newObjectType)
                {
                    newObjectType = _allTypes.FirstOrDefault(p => p.Name.Contains(typeName.Value));
                }

                if (null == newObjectType)
                {
                    ThrowParseConfigError(XmlParseErrorType.NotFindType, "CreatTargetType", element);
                }

                if (targetType.IsInterface)
                {
                    if (!newObjectType.GetInterfaces().Select(x => x.Name).Contains(targetType.Name))
                    {
                        ThrowParseConfigError(XmlParseErrorType.ConfigTypeNameError, "CreatTargetType", element);
                    }
                }
                else if (!newObjectType.IsSubclassOf(targetType))
                {
                    // TypeName must name a strict subclass; naming the declared class itself is
                    // rejected, because IsSubclassOf is false for the same type.
                    ThrowParseConfigError(XmlParseErrorType.ConfigTypeNameError, "CreatTargetType", element);
                }
            }

            // An interface cannot be instantiated, so null is returned and the caller skips the
            // element.
            if (newObjectType.IsInterface)
            {
                return newObject;
            }

            try
            {
                // Activator.CreateInstance(Type) needs a public parameterless constructor.
                newObject = Activator.CreateInstance(newObjectType);
            }
            catch (Exception)
            {
                ThrowParseConfigError(XmlParseErrorType.CreateInstanceFail, "CreatTargetType", element);
            }

            return newObject;
        }

        /// <summary>
        /// Every attribute except TypeName must name a property of the object, or it throws before
        /// conversion. Conversion failures become DataConvertError. Non-string collections take a
        /// '|'-separated list, e.g. "1|2|3" for List&lt;int&gt; gives [1, 2, 3].
        /// </summary>
        private void ParseElementAttributes(XElement element, Type targetType, object fatherObject)
        {
            //XmlAttribute
            IEnumerable<XAttribute> attributes = element.Attributes().Where(x => x.Name != "TypeName");
            if (!attributes.Any())
            {
                return;
            }

            foreach (var attribute in attributes)
            {
                // Each attribute name is matched case-sensitively to a public property by its
                // local name.
                PropertyInfo targetProperty = targetType.GetProperty(attribute.Name.LocalName);
                if (null == targetProperty)
                {
                    ThrowParseConfigError(XmlParseErrorType.NotFindPropertyInTargetType, "ParseElementAttributes", attribute);
                }

                try
                {
                    object attributeValue = null;

                    //String array
                    string[] interfaceTypeNames = targetProperty.PropertyType.GetInterfaces().Select(x => x.Name).ToArray();
                    // String properties are excluded so their text is assigned whole instead of
                    // being split on '|'.
                    if (interfaceTypeNames.Contains("IEnumerable") && !targetProperty.PropertyType.Name.Equals(typeof(string).Name))
                    {
                        attributeValue = Activator.CreateInstance(targetProperty.PropertyType);
                        // An empty attribute splits into one empty item: for List<string> that
                        // gives [""], while for List<int> the conversion fails and reports
                        // DataConvertError.
                        List<string> attributValueList = attribute.Value.Split('|').ToList();
                        Type itemType = targetProperty.PropertyType.GetGenericArguments().FirstOrDefault();
                        MethodInfo getMethod = targetProperty.PropertyType.GetMethod("Add");
                        attributValueList.ForEach(x =>
                        {
                            getMethod.Invoke(attributeValue, new object[] { ConvertToObject(x, itemType) });
                        });
                    }
                    else
                    {
                        // An empty value assigns null, which reflection turns into the type's
                        // default for a value-type property, for example 0 for int.
                        attributeValue = string.IsNullOrEmpty(attribute.Value) ? null : ConvertToObject(attribute.Value, targetProperty.PropertyType);
                    }
                   
                    targetProperty.SetValue(fatherObject, attributeValue, null);
                }
                catch
                {
                    ThrowParseConfigError(XmlParseErrorType.DataConvertError, "ParseElementAttributes", attribute);
                }
            }
        }

        /// <summary>
        /// Null text gives the type's default. Enums and nullable enums go through Enum.Parse,
        /// IConvertible types through Convert.ChangeType, and anything else through its
        /// TypeDescriptor converter, which returns null if it cannot read a string.
        /// </summary>
        private object ConvertToObject(string sourceData, Type targetType)
        {
            if (null == targetType)
            {
                return null;
            }

            if (null == sourceData)
            {
                return targetType.IsValueType ? Activator.CreateInstance(targetType) : null;
            }

            Type underlyingType = Nullable.GetUnderlyingType(targetType);
            if ((underlyingType ?? targetType).IsEnum)
            {
                // Empty text clears a nullable enum, while a plain enum passes it to Enum.Parse,
                // which throws.
                if ((null != underlyingType) && String.Empty.Equals(sourceData))
                {
                    return null;
                }
                // Enum.Parse is case-sensitive here and accepts member names, numeric text and
                // comma-separated flag names.
                return Enum.Parse(underlyingType ?? targetType, sourceData);
            }
            else if (typeof(IConvertible).IsAssignableFrom(underlyingType ?? targetType))
            {
                // Hex text is turned into decimal first, so "0x1F" becomes "31" before conversion.
                // Base 16 accepts the prefix, and ToLower also covers "0X". Nullable value types
                // qualify too.
                if (targetType.IsValueType && sourceData.ToLower().StartsWith("0x"))
                {
                    sourceData = Convert.ToInt64(sourceData, 16).ToString();
                }
                // The null provider means the current culture is used, for example for decimal
                // separators.
                return Convert.ChangeType(sourceData, underlyingType ?? targetType, null);
            }
            else
            {
                TypeConverter converter = TypeDescriptor.GetConverter(targetType);
                if (converter.CanConvertFrom(sourceData.GetType()))
                {
                    return converter.ConvertFrom(sourceData);
                }

                return null;
            }
        }

        /// <summary>
        /// Throws ErrorCodeException on every path, with the error type as its code. The message
        /// gives the method name, file path and error type, plus the line number and attribute name
        /// when line info exists, otherwise the element's TypeName attribute.
        /// </summary>
        public void ThrowParseConfigError(XmlParseErrorType xmlParseErrorType, string methodName, XObject xObject)
        {
            if (null == methodName)
            {
                throw new ArgumentNullException("ThrowConfigError Argument null!");
            }

            string errorString = "XmlParseHelper " + methodName + " parse error !" + Environment.NewLine
                    + "Path : " + _configPath + Environment.NewLine
                    + "Error type : " + xmlParseErrorType.ToString();            

            // Every XObject implements IXmlLineInfo, so the cast holds; HasLineInfo depends on the
            // options used to load the document.
            IXmlLineInfo lineInfo = (IXmlLineInfo)xObject;
            if (lineInfo.HasLineInfo())
            {
                errorString = errorString + Environment.NewLine + "Line : " + lineInfo.LineNumber;
                if (xObject is XAttribute)
                {
                    errorString = errorString + Environment.NewLine + "Name : " + (xObject as XAttribute).Name.LocalName;
                }

                 throw new ErrorCodeException((int)xmlParseErrorType, errorString);
            }

            // For an attribute no TypeName is looked up. A found XAttribute prints as its name and
            // quoted value, such as TypeName="Motor", and a null one adds nothing.
            XAttribute typeName = (xObject is XElement) ? (xObject as XElement).Attributes().FirstOrDefault(x => x.Name == "TypeName") : null;
            throw new ErrorCodeException((int)xmlParseErrorType, errorString + Environment.NewLine + "TypeName : " + typeName);
        }
    }
}
