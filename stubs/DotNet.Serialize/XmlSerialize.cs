// Stand-in for the outside library DotNet.Serialize (not in this tree, not served by a registry):
// only the members the tree calls (template conversion writes and reads its files as XML);
// hands on to System.Xml.Serialization. The text is UTF-8, as the callers write it to files.
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace DotNet.Serialize
{
    public class XmlSerialize
    {
        public static XmlSerialize Instance { get; } = new XmlSerialize();

        public string Serialize<T>(T value)
        {
            using (var stream = new MemoryStream())
            {
                using (var writer = XmlWriter.Create(stream, new XmlWriterSettings { Encoding = new UTF8Encoding(false), Indent = true }))
                {
                    new XmlSerializer(typeof(T)).Serialize(writer, value);
                }
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        public T Deserialize<T>(string xml)
        {
            using (var reader = new StringReader(xml))
            {
                return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
            }
        }
    }
}
