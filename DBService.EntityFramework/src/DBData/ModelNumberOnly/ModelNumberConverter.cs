/*
 * Maps between a ';'-terminated text and the string properties of an object whose Display
 * attribute is named "IsModelNumber", using reflection. String2ModelNumbersObject splits the text,
 * checks the piece count against ModelNumberCount and writes the pieces into marked properties in
 * the order GetProperties lists them. ModelNumber2String walks the same properties and writes each
 * value followed by ';'. A round trip only lines up when both directions see the properties in the
 * same order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using DBService.Common;

namespace DBService.DBData.ModelNumberOnly
{
    public class ModelNumberConverter
    {
        /// <summary>
        /// Counts every public property of ModelNumbersBase, inherited ones included, minus one for
        /// ParamId; with only the 33 properties declared there, the result is 32.
        /// </summary>
        public static readonly int ModelNumberCount = typeof(ModelNumbersBase).GetProperties().Length - 1;

        /// <summary>
        /// 使用机种编码字符串填充ModelNumber对象
        /// </summary>
        /// <typeparam name="T">ModelNumber对象类型</typeparam>
        /// <param name="modelNumberString">机种编码字符串</param>
        /// <returns>ModelNumber类型的对象</returns>
        public static T String2ModelNumbersObject<T>(string modelNumberString) where T : new()
        {
            T tObject = new T();

            string[] sa = modelNumberString.Split(';');
            List<string> list = new List<string>();
            // Drops the last split piece, which is the empty text after the trailing ';': "a;b;"
            // splits into "a", "b", "" and keeps two. Text without a trailing ';' loses its last
            // value and then fails the count check.
            for (int i = 0; i < sa.Length - 1; i++)
            {
                list.Add(sa[i]);
            }

            if (list.Count != ModelNumberCount)
            {
                return default(T);
            }

            T returnObject = String2ModelNumberObject(list, tObject);

            if (returnObject == null)
            {
                return default(T);
            }

            return returnObject;
        }

        public static string ModelNumber2String<T>(T modelNumber)
        {
            if (modelNumber == null)
            {
                return string.Empty;
            }

            Type type = typeof (T);
            return ModelNumber2String(type, modelNumber);
        }

        private static string ModelNumber2String<T>(Type type, T tObject)
        {
            if (tObject == null)
            {
                return string.Empty;
            }

            StringBuilder sb = new StringBuilder();
            PropertyInfo[] pi = type.GetProperties();
            foreach (PropertyInfo propertyInfo in pi)
            {
                // Only the first Display attribute counts; properties without one, or with another
                // name such as "NotModelNumber", are skipped.
                object[] obText = propertyInfo.GetCustomAttributes(typeof (DisplayAttribute), false);
                object entity = obText.FirstOrDefault();
                var display = entity as DisplayAttribute;
                if (display == null)
                {
                    continue;
                }
                else if (display.Name == "IsModelNumber")
                {
                    // A null value concatenates as an empty piece, so it comes back from
                    // String2ModelNumbersObject as an empty string rather than null.
                    sb.Append(propertyInfo.GetValue(tObject, null) + ";");
                }
            }

            return sb.ToString();
        }

        private static T String2ModelNumberObject<T>(List<string> modelNumberList, T tObject)
        {
            if (tObject == null)
            {
                return default(T);
            }

            Type type = typeof (T);
            PropertyInfo[] pi = type.GetProperties();

            int i = 0;

            try
            {
                foreach (PropertyInfo propertyInfo in pi)
                {
                    object[] obText = propertyInfo.GetCustomAttributes(typeof (DisplayAttribute), false);
                    object entity = obText.FirstOrDefault();
                    var display = entity as DisplayAttribute;
                    if (display == null)
                    {
                        continue;
                    }
                    else if (display.Name == "IsModelNumber")
                    {
                        // i moves only on marked properties, so the k-th list entry goes to the
                        // k-th marked property; any exception, such as running out of entries, is
                        // swallowed below and the partly filled object is returned.
                        propertyInfo.SetValue(tObject, modelNumberList[i++], null);
                    }
                }
            }
            catch
            {
            }

            return tObject;
        }
    }
}
