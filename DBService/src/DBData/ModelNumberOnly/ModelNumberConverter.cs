/*
 * Converts between model number objects and a string of values, each followed by a semicolon,
 * using reflection. Only properties whose Display attribute Name is IsModelNumber take part, taken
 * in the order GetProperties returns them. Writing and reading both walk that same list, so the
 * nth segment belongs to the nth tagged property. ModelNumberCount is the public property count of
 * ModelNumbersBase minus one, and String2ModelNumbersObject only fills an object when the string
 * carries exactly that many segments.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using DBService.Common;

namespace DBService.DBData.ModelNumberOnly
{
    /// <summary>
    ///     机型序列对象与其他表现格式的相互转换
    /// </summary>
    public class ModelNumberConverter
    {
        /// <summary>
        /// 机型序列的数量，相当于由机型识别符转换为机型的参数数
        /// </summary>
        public static readonly int ModelNumberCount = (typeof(ModelNumbersBase)).GetProperties().Length - 1;
        /// <summary>
        /// 将含有分号的机型序列字符串转为机型序列类型对象
        /// </summary>
        /// <param name="modelNumberString">机型序列字符串</param>
        /// <returns></returns>
        public static T String2ModelNumbersObject<T>(string modelNumberString) where T : new()
        {
            //返回值对象
            var result = new T();

            //依照分号将机型序列中每块业务抽取出来
            var strArr = modelNumberString.Split(';');
            var strList = new List<string>();
            // Every piece but the last is kept, because a string written by ModelNumber2String
            // ends with ';' and its final piece is empty: "A;B;" splits into A, B and an empty
            // piece and keeps A and B. Without a trailing ';' the last real value is dropped.
            for (int i = 0; i < strArr.Length - 1; i++)
            {
                strList.Add(strArr[i]);
            }

            //机型序列的数量与机型有效识别符的数量，不符合则返回默认值
            if (strList.Count != ModelNumberCount)
            {
               // Any other segment count returns default(T), which is null for a class type; for
               // example "A;B;" has 2 segments and is rejected unless ModelNumberCount is 2.
               return default(T);
            }

            //将处理好的字符串列表转为返回值对象的机型序列机型，没有发生异常则返回该对象
            var modelNumbers = String2ModelNumberObject(strList, result);
            if (modelNumbers == null)
            {
                return default(T);
            }
            return modelNumbers;
        }

  

        /// <summary>
        /// 将机型序列对象转为其他形式，例如字符序列
        /// </summary>
        /// <typeparam name="T">与 最底的父类 DBService.DBData.ModelNumberOnly.ModelNumbersBase 相同或者为其子类</typeparam>
        /// <param name="modelNumber"></param>
        /// <returns></returns>
        public static string ModelNumber2String<T>(T modelNumber)
        {
            if (modelNumber == null)
            {
                return string.Empty;
            }

            // The properties come from the type argument, not the runtime type, so an object
            // passed as its base type is written with the base type's tagged properties only.
            var type = typeof(T);
            return ModelNumber2String(type, modelNumber);
        }

        /// <summary>
        /// 将机型序列对象提供的信息转为字符串
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="type"></param>
        /// <param name="tObject"></param>
        /// <returns></returns>
        private static string ModelNumber2String<T>(Type type, T tObject)
        {
            if (tObject == null)
            {
                return string.Empty;
            }

            //返回值对象存储修改后的机型序列
            var result=new StringBuilder();

            {
                //找出类型中的属性列表
                var pis = type.GetProperties();

                foreach (var pi in pis)
                {
                    var attrs = pi.GetCustomAttributes(typeof(DisplayAttribute), false);
                    // Only attributes declared on the property itself are looked at (inherit is
                    // false), and only the first Display attribute found decides.
                    var attr = attrs.FirstOrDefault();
                    var displayAttr = attr as DisplayAttribute;
                    if (displayAttr==null)
                    {
                        continue;
                    }
                    if (displayAttr.Name == "IsModelNumber")
                    {
                        // A null value adds nothing before its separator, so ModelNumber0 "A"
                        // followed by a null ModelNumber1 gives "A;;".
                        result.Append(pi.GetValue(tObject, null)+";");
                    }
                }
            }

            return result.ToString();
        }

        /// <summary>
        /// 将字符串列表装载到机型序列对象提供的信息
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="modelNumberList">字符串列表</param>
        /// <param name="tObject">机型序列对象</param>
        /// <returns> 如果机型序列对象为null返回默认值 </returns>
        private static T String2ModelNumberObject<T>(List<string> modelNumberList, T tObject)
        {
            if (tObject == null)
            {
                return default(T);
            }
            var type = typeof(T);
            //找出类型中的属性列表
            var pis = type.GetProperties();

            //机型序列列表的索引
            var listIndex = 0;
            //尽量不要抛出异常，把异常放到方法里边
            try
            {
                 
                foreach (var pi in pis)
                {
                    var attrs = pi.GetCustomAttributes(typeof(DisplayAttribute), false);
                    var attr = attrs.FirstOrDefault();
                    var displayAttr = attr as DisplayAttribute;
                    if (displayAttr == null)
                    {
                        continue;
                    }
                    if (displayAttr.Name == "IsModelNumber")
                    {
                        // listIndex advances only on tagged properties, so untagged ones such as
                        // ParamId do not consume a segment.
                        pi.SetValue(tObject, modelNumberList[listIndex++], null);//把传入的modelNumberList的值传入pi的值（modelNumber0,modelNumber1,…）中 
                    }
                }
            }
            catch
            {
            }

            // Any exception in the loop, such as the list running short or SetValue rejecting a
            // string for a tagged property of another type, ends filling early and is discarded;
            // the object is returned with the slots set so far.
            return tObject;
        }

    }
}
