namespace WELRITO.Office
{
    using System;
    using System.Linq;
    using System.Reflection;

    public static class CopyHelper
    {
        /// <summary>
        /// 对象的深拷贝
        /// </summary>
        public static T DeepClone<T>(this T obj)
        {
            T copy = default(T);
            var objType = obj.GetType();
            var properties = objType.GetProperties();
            if (properties.Any())
            {
                copy = (T)Activator.CreateInstance(objType);
                for (int i = 0; i < properties.Length; i++)
                {
                    properties[i].SetValue(copy, properties[i].GetValue(obj, null), null);
                }
            }

            return copy;
        }

        public static T CopyValue<T>(this T obj, T sourceObj)
        {
            // Returns obj unchanged when either side is null or both are the same instance.
            // Otherwise every public property of obj is overwritten with the source value, using
            // DeepClone for reference types other than string.
            if (obj == null || sourceObj == null)
            {
                return obj;
            }

            if ((object)obj == (object)sourceObj)
            {
                return obj;
            }

            var properties = obj.GetType().GetProperties();
            if (properties.Any())
            {
                for (int i = 0; i < properties.Length; i++)
                {
                    var value = properties[i].GetValue(sourceObj, null);
                    properties[i].SetValue(obj, value == null || value is string || value.GetType().IsValueType ? value : value.DeepClone(), null);
                }
            }

            return obj;
        }
    }
}
