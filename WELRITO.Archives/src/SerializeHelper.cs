/*
 * Converts objects to and from XML text with XmlSerializer. Serialization writes into a memory
 * stream and decodes the bytes as UTF-8. Deserialization first loads the text into an XmlDocument
 * to test that it is well formed, then deserializes from a fresh reader. Either failure returns
 * default(T) instead of throwing.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;

namespace WELRITO.Archives
{
    /// <summary>
    /// Serialize Helper
    /// </summary>
    public static class SerializeHelper
    {
        /// <summary>
        /// Serialize Object to XML string.
        /// </summary>
        public static string XmlSerialize<T>(T obj)
        {
            string xmlString;
            var xmlSerializer = new System.Xml.Serialization.XmlSerializer(typeof(T));

            using (MemoryStream ms = new MemoryStream())
            {
                xmlSerializer.Serialize(ms, obj);
                // The serializer's output bytes are decoded as UTF-8 to produce the returned
                // string.
                xmlString = Encoding.UTF8.GetString(ms.ToArray());
            }
            return xmlString;
        }

        /// <summary>
        /// 反序列化
        /// </summary>
        public static T XmlDeserialize<T>(string xmlString)
        {
            T result;
            System.Xml.XmlDocument xmlDoc;
            try
            {
                xmlDoc = new System.Xml.XmlDocument();
                // With no resolver, external DTDs or entities are not fetched while loading.
                xmlDoc.XmlResolver = null;
                xmlDoc.LoadXml(xmlString);
            }
            catch
            {
                // Malformed XML yields default(T), which is null for reference types.
                return default(T);
            }

            var xmlSerializer = new System.Xml.Serialization.XmlSerializer(typeof(T));
            // The loaded document is used only as a check, so the text is re-encoded to UTF-8
            // bytes for the serializer's reader.
            using (Stream stream = new MemoryStream(Encoding.UTF8.GetBytes(xmlString)))
            {
                using (System.Xml.XmlReader xmlReader = System.Xml.XmlReader.Create(stream))
                {
                    try
                    {
                        result = (T)xmlSerializer.Deserialize(xmlReader);
                    }
                    catch
                    {
                        // Well-formed XML whose root or shape does not match T also ends here as
                        // default(T).
                        return default(T);
                    }
                }
            }
            return result;
        }
    }
}
