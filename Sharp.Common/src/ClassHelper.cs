/*
 * Reads, writes and inspects public properties of an object by name through reflection, always
 * using the object's runtime type rather than the generic parameter. Each public method looks the
 * property up through GetPropertyInfos and answers null or false when the object or the property
 * is missing. Writes go through SetValue, which converts a string into the property's type.
 */
using System;
using System.Linq;
using System.Reflection;

namespace Sharp.Common
{
    /// <summary>
    /// The class keeps no state of its own, so calls through the shared Instance do not depend on
    /// each other.
    /// </summary>
    public class ClassHelper : InstanceBase<ClassHelper>
    {
        /// <summary>
        /// 获取类指定属性的值
        /// </summary>
        public object GetPropertyValue<T>(T instance, string propertyName)
        {
            if (instance == null)
            {
                return null;
            }
            //获取对象的所有属性
            var propertyInfos = this.GetPropertyInfos(instance);
            if (propertyInfos == null) return null;
            //查找与指定名称匹配的属性
            var propertyInfo = propertyInfos.FirstOrDefault(pi => pi.Name.Equals(propertyName));
            if (null == propertyInfo)//属性集合里不存在该属性
            {
                return null;
            }
            else
            {
                // The value is read through InvokeMember on the runtime type rather than through
                // the PropertyInfo found above; an exception thrown by the getter is not caught
                // here and reaches the caller.
                return instance.GetType().InvokeMember(propertyName, BindingFlags.GetProperty, null, instance, new object[0]);
            }
        }
        /// <summary>
        /// 为类的指定属性设置值(设置失败时返回false)
        /// </summary>
        /// <param name="target">需要设值的类</param>
        /// <param name="propertyName">属性名</param>
        /// <param name="value">设置的值</param>
        public bool SetPropertyValue(object target, string propertyName, object value)
        {
            if (target == null)
            {
                return false;
            }
            var propertyInfos = this.GetPropertyInfos(target);
            if (propertyInfos == null)
            {
                return false;
            }
            var propertyInfo = propertyInfos.FirstOrDefault(p => p.Name.Equals(propertyName));
            if (null == propertyInfo)//属性集合里不存在该属性
            {
                return false;
            }
            try
            {
                // Only string values get through: any other object becomes null here. For example,
                // an int 5 passed for an int property makes int.Parse(null) throw inside SetValue,
                // so this returns false, while a string property would be set to null.
                return SetValue(propertyInfo, target, value as string);
            }
            catch (Exception)
            {
            }
            return false;
        }
        /// <summary>
        /// 根据属性名为类的属性设置值
        /// </summary>
        private bool SetValue(PropertyInfo propertyInfo, object target, string value)
        {
            if (null == propertyInfo)//属性集合里不存在该属性
            {
                return false;
            }
            try
            {
                // Each branch converts the text to the exact property type. A parse failure, such
                // as "abc" or null for an int, throws and is turned into false by the catch below.
                // Convert.ToBoolean accepts "true" or "False" in any case and maps null to false.
                if (propertyInfo.PropertyType == typeof(bool))
                {
                    propertyInfo.SetValue(target, Convert.ToBoolean(value), null);
                }
                else if (propertyInfo.PropertyType == typeof(int))
                {
                    propertyInfo.SetValue(target, int.Parse(value), null);
                }
                else if (propertyInfo.PropertyType == typeof(double))
                {
                    propertyInfo.SetValue(target, double.Parse(value), null);
                }
                else if (propertyInfo.PropertyType == typeof(long))
                {
                    propertyInfo.SetValue(target, long.Parse(value), null);
                }
                else if (propertyInfo.PropertyType == typeof(string))
                {
                    propertyInfo.SetValue(target, value, null);
                }
                else if(propertyInfo.PropertyType.IsEnum 
                    && value.GetType() == typeof(string))
                {
                    // Enum.Parse takes a member name or a number as text, e.g. "Red" or "2". If it
                    // fails, the text is tried once more as an unsigned number, and a second
                    // failure falls to the outer catch and returns false. A null value already
                    // throws at the GetType check above and also yields false.
                    try
                    {
                        var enumValue = Enum.Parse(propertyInfo.PropertyType, value);
                        propertyInfo.SetValue(target, enumValue, null);
                    }
                    catch
                    {
                        var enumValue = Enum.ToObject(propertyInfo.PropertyType, Convert.ToUInt32(value));
                        propertyInfo.SetValue(target, enumValue, null);
                    }
                }
                return true;
            }
            catch
            {
            }
            return false;
        }
        public Type GetPropertyType<T>(T instance, string propertyName)
        {
            if (instance == null)
            {
                return null;
            }
            var propertyInfos = this.GetPropertyInfos(instance);
            if (propertyInfos == null) return null;
            var propertyInfo = propertyInfos.FirstOrDefault(p => p.Name.Equals(propertyName));
            if (null == propertyInfo)//属性集合里不存在该属性
            {
                return null;
            }
            else
            {
                return propertyInfo.PropertyType;
            }
        }
        private PropertyInfo[] GetPropertyInfos(object instance)
        {
            // Using the runtime type means a property declared only on a derived class is still
            // found when T is a base class. GetProperties without flags yields public instance and
            // static properties only.
            Type tType = instance.GetType();
            //获取对象的所有属性
            return tType.GetProperties();
        }
    }
}
