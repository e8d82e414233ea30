/*
 * Turns XML text into objects of a given type with XmlSerializer, reusing one cached serializer
 * per type across calls and threads.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using WELRITO.ErrorService;

namespace CommonBase.CommonLib
{
    public class SerializeHelper : InstanceBase<SerializeHelper>
    {
        /// <summary>
        /// Building an XmlSerializer with extra types generates serialization code on each
        /// construction, so each type's instance is built once and kept here.
        /// </summary>
        private static readonly ConcurrentDictionary<Type, XmlSerializer> serializers = new ConcurrentDictionary<Type, XmlSerializer>();
        /// <summary>
        /// 反序列化XML
        /// </summary>
        /// <typeparam name="T">类型</typeparam>
        /// <param name="text">XML内容</param>
        /// <param name="obj">反序列化到的对象</param>
        /// <exception cref="ErrorCodeException">反序列化XML时抛出的异常</exception>
        public void Deserialize<T>(string text, ref T obj)
        {
            try
            {
                using (var reader = new StringReader(text))
                {
                    // The type's nested types are registered as extra known types, so elements of
                    // those types can be deserialized too.
                    XmlSerializer s = serializers.GetOrAdd(typeof(T), t => new XmlSerializer(t, t.GetNestedTypes()));
                    // DTDs are prohibited and no resolver is set, so a document with a DOCTYPE
                    // fails, and no external resource is fetched.
                    var settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
                    obj = (T)s.Deserialize(XmlReader.Create(reader, settings));
                }
            }
            catch (Exception)
            {
                // Every failure becomes an ErrorCodeException carrying the type name and the full
                // input text; obj is assigned only when deserialization succeeds.
                throw (new ErrorCodeException(1048577,
                    "DeserializeBase error ! " + (typeof(T)).ToString() + " " + Environment.NewLine + text));
            }
        }
    }
}
