/*
 * Reads, writes and reports the type of public properties by name through reflection, on one
 * shared instance supplied by InstanceBase. Each public method checks its arguments, then asks
 * GetProperty, which looks in a per-type cache of PropertyInfo objects found earlier and falls
 * back to Type.GetProperties on a miss. Names match case-sensitively. An unknown name gives null
 * or false rather than an exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DotNet.Log4Net.LogBuilder;

namespace CommonBase.CommonLib
{
    /// <summary>
    /// 类描述的辅助类
    /// </summary>
    public class ClassPropertyHelper : InstanceBase<ClassPropertyHelper>
    {
        /// <summary>
        /// Maps each runtime type seen so far to the properties already resolved for it; entries
        /// are added only when a lookup succeeds.
        /// </summary>
        private Dictionary<Type, List<PropertyInfo>> _properties;

        /// <summary>
        /// 构造函数
        /// </summary>
        public ClassPropertyHelper()
        {
            _properties = new Dictionary<Type, List<PropertyInfo>>();
        }

        /// <summary>
        /// 获取属性值
        /// </summary>
        /// <param name="obj">obj</param>
        /// <param name="propertyName">propertyName</param>
        /// <returns>属性值</returns>
        public object GetPropertyValue(object obj, string propertyName)
        {
            // A null object or empty name returns null, just as a missing property does, so
            // callers cannot tell these cases apart from a property whose value is null.
            if (obj == null || string.IsNullOrEmpty(propertyName)) return null;
            var property = GetProperty(obj, propertyName);
            if (null == property)
                return null;
            // The getter is invoked by name on the runtime type; an exception thrown inside the
            // getter is not caught here and reaches the caller wrapped in
            // TargetInvocationException.
            return obj.GetType().InvokeMember(propertyName, BindingFlags.GetProperty, null, obj, new object[] { });
        }

        /// <summary>
        /// 赋值
        /// </summary>
        /// <param name="obj">obj</param>
        /// <param name="propertyName">propertyName</param>
        /// <param name="value">value</param>
        /// <returns>是否成功</returns>
        public bool SetPropertyValue(object obj, string propertyName, object value)
        {
            if (obj == null || string.IsNullOrEmpty(propertyName)) return false;
            var property = GetProperty(obj, propertyName);
            if (null == property)
                return false;
            // The try covers both the type conversion and the setter call, so a failure in either
            // is logged and returns false.
            try
            {
                // A null value or one already of the property type is passed as is; otherwise the
                // value is converted to the property type. A failed conversion is logged and returns false.
                var targetType = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
                // For an int? property given the string "5", targetType is int, so ChangeType
                // yields 5 before the setter runs; given "abc", ChangeType throws FormatException
                // and the method returns false.
                obj.GetType()
                    .InvokeMember(propertyName, BindingFlags.SetProperty, null, obj,
                        new[] { value == null || targetType.IsInstanceOfType(value) ? value : Convert.ChangeType(value, targetType) });
            }
            catch (Exception e)
            {
                LogBuilder.Logger.Error("ClassHelper SetPropertyValue", e);
                return false;
            }
            return true;
        }

        /// <summary>
        /// 获取属性类型
        /// </summary>
        /// <param name="obj">obj</param>
        /// <param name="propertyName">propertyName</param>
        /// <returns>属性类型</returns>
        public Type GetPropertyType(object obj, string propertyName)
        {
            if (obj == null || string.IsNullOrEmpty(propertyName)) return null;
            var property = GetProperty(obj, propertyName);
            if (null == property)
                return null;
            return property.PropertyType;
        }

        /// <summary>
        /// 获取反射属性
        /// </summary>
        /// <param name="obj">obj</param>
        /// <param name="propertyName">propertyName</param>
        /// <returns>反射属性</returns>
        private PropertyInfo GetProperty(object obj, string propertyName)
        {
            if (obj == null || string.IsNullOrEmpty(propertyName)) return null;
            var type = obj.GetType();

            // The list for a type is created before the search, so a type whose lookups all fail
            // still keeps an empty entry.
            if (!_properties.ContainsKey(type))
            {
                _properties.Add(type, new List<PropertyInfo>());
            }

            // On a cache hit the PropertyInfo is returned without reflecting over the type again.
            if (_properties[type].Exists(p => p.Name.Equals(propertyName)))
            {
                return _properties[type].FirstOrDefault(p => p.Name.Equals(propertyName));
            }

            // GetProperties() returns only public properties, both instance and static, so
            // non-public properties are never found.
            var publicProperties = type.GetProperties().ToList();
            if (publicProperties.Exists(p => p.Name.Equals(propertyName)) == false)
                return null;
            var pro = publicProperties.FirstOrDefault(p => p.Name.Equals(propertyName));
            // Only a property that was found is cached; a miss repeats the reflection scan on
            // every call.
            _properties[type].Add(pro);
            return pro;
        }
    }
}
