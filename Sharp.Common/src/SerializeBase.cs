/*
 * Loads a configuration object of type T from an XML file with XmlSerializer and keeps it for the
 * Config property. The constructor loads it once, and ReLoadConfig repeats the same steps to
 * replace it. Both resolve the file against the given directory or, when that is null, the
 * application base directory.
 */
using System;
using WELRITO.ErrorService;
using System.Xml;
using System.Xml.Serialization;
using System.IO;

namespace Sharp.Common
{
    /// <summary>
    /// 序列化,反序列化配置文件的基类
    /// 配置从XML中反序列化
    /// </summary>
    public abstract class SerializeBase<T> : InstanceBase<T>
    {
        private T _config;

        public SerializeBase(string xmlFilePath, ref string SerializeConfigDirectory)
        {
            try
            {
                string str = Path.Combine(
                    SerializeConfigDirectory == null ?
                    AppDomain.CurrentDomain.BaseDirectory : 
                    SerializeConfigDirectory, xmlFilePath);
                if (!File.Exists(str))
                {
                    // This error is raised inside the try, so the catch below wraps it too:
                    // callers see code 0x100001 carrying this message, not 65536.
                    throw new ErrorCodeException(65536, string.Format("Can not find the '{0}' file!", xmlFilePath));
                }
                using (StreamReader reader = new StreamReader(str))
                using (XmlReader xmlReader = XmlReader.Create(reader, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }))
                {
                    // Public nested types of T are registered as extra types, so elements of those
                    // types can be read where a base or object type is declared.
                    XmlSerializer serializer = new XmlSerializer(typeof(T),
                        typeof(T).GetNestedTypes());
                    _config = (T)serializer.Deserialize(xmlReader);
                }
            }
            catch (Exception exception)
            {
                throw new ErrorCodeException(0x100001, exception.Message);
            }
        }

        protected void ReLoadConfig(string xmlFilePath, ref string SerializeConfigDirectory)
        {
            try
            {
                string str = Path.Combine(
                    SerializeConfigDirectory == null ?
                    AppDomain.CurrentDomain.BaseDirectory : 
                    SerializeConfigDirectory, xmlFilePath);
                if (!File.Exists(str))
                {
                    throw new ErrorCodeException(65536, string.Format("Can not find the '{0}' file!", xmlFilePath));
                }
                using (StreamReader reader = new StreamReader(str))
                using (XmlReader xmlReader = XmlReader.Create(reader, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }))
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(T),
                        typeof(T).GetNestedTypes());
                    // _config is assigned only after Deserialize succeeds, so a failed reload
                    // throws and leaves the previous configuration in place.
                    _config = (T)serializer.Deserialize(xmlReader);
                }
            }
            catch (Exception exception)
            {
                throw new ErrorCodeException(0x100001, exception.Message);
            }
        }

        public T Config
        {
            get { return _config; }
        }
    }
}
