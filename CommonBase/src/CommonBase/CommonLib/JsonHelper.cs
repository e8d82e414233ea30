/*
 * Wraps Newtonsoft.Json to turn objects into JSON text and back with the default serializer
 * settings. The typed deserializers read through a JsonTextReader over a StringReader and cast the
 * result with as, so a result that is not of the requested type comes back as null.
 */
using System.IO;
using Newtonsoft.Json;

namespace CommonBase.CommonLib
{
    /// <summary>
    /// Json帮助类
    /// </summary>
    public class JsonHelper
    {
        /// <summary>
        /// 将对象类型转换为Json序列
        /// </summary>
        /// <param name="o">任意对象</param>
        /// <returns>返回字符串</returns>
        public static string SerializeObject(object o)
        {
            // A null argument serializes to the text null.
            return JsonConvert.SerializeObject(o);
        }

        /// <summary>
        /// 将Json反序列化为对象
        /// </summary>
        /// <param name="json">json</param>
        /// <returns>对象</returns>
        public static T DeserializeJsonToObject<T>(string json) where T : class
        {
            var serializer = new JsonSerializer();
            // A null json string makes the StringReader constructor throw ArgumentNullException.
            var sr = new StringReader(json);
            return serializer.Deserialize(new JsonTextReader(sr), typeof(T)) as T;
        }

        /// <summary>
        /// 将Json反序列化为列表
        /// </summary>
        /// <param name="json">json</param>
        /// <returns>对象</returns>
        public static System.Collections.Generic.List<T> DeserializeJsonToList<T>(string json) where T : class
        {
            var serializer = new JsonSerializer();
            var sr = new StringReader(json);
            // The JSON text must be an array, such as [{"Id":1}]; a single object at the top level
            // makes Json.NET throw instead of returning a one-item list.
            return serializer.Deserialize(new JsonTextReader(sr), typeof(System.Collections.Generic.List<T>)) as System.Collections.Generic.List<T>;
        }

        /// <summary>
        /// 将Json反序列化为指定类型的对象
        /// </summary>
        /// <param name="json">json</param>
        /// <param name="type">类型</param>
        /// <returns>对象</returns>
        public static object DeserializeJsonToObject(string json, System.Type type)
        {
            var serializer = new JsonSerializer();
            var sr = new StringReader(json);
            // Takes the target type at run time, and unlike the generic overload it is not limited
            // to reference types.
            return serializer.Deserialize(new JsonTextReader(sr), type);
        }

        /// <summary>
        /// The template object only supplies the type: with new { Id = 0, Name = "" } and the text
        /// {"Id":5}, the result has Id 5 and Name null.
        /// </summary>
        public static T DeserializeAnonymousType<T>(string json, T anonymousTypeObject)
        {
            return JsonConvert.DeserializeAnonymousType(json, anonymousTypeObject);
        }
    }
}
