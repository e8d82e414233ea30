/*
 * Builds the reader list once, in its constructor, by finding every concrete
 * IFileInformationReader in the calling assembly, then asks the readers in turn to identify a file
 * and returns the first non-null answer.
 */
namespace WELRITO.FileInformationReadService
{
    using System.Collections.Generic;
    using NPOI.SS.UserModel;

    using System;
    using System.Linq;
    using System.Reflection;

    using WELRITO.FileDataDefine;

    /// <summary>
    /// 文件读取信息服务
    /// </summary>
    public class FileInformationReadServer : InstanceBase<FileInformationReadServer>
    {
        /// <summary>
        /// 获取文件内容信息
        /// </summary>
        /// <returns>文件内容相关信息</returns>
        public FileInformation GetFileInformation(string filePath, ref IList<ISheet> sheets)
        {
            if (_readers == null || !_readers.Any())
            {
                return null;
            }

            foreach (var reader in _readers)
            {
                // Each reader reloads the workbook and overwrites sheets, so after a miss the
                // caller holds the sheets from the last reader tried.
                var fileInformation = reader.GetFileInformation(filePath, ref sheets);
                //文件内容可以被识别，返回文件的相关内容
                if (fileInformation != null)
                {
                    return fileInformation;
                }
            }

            //文件内容无法被识别，返回null。
            return null;
        }

        //文件读取信息实现者列表
        private List<IFileInformationReader> _readers = new List<IFileInformationReader>();

        /// <summary>
        /// 获取读取文件内容信息的相关实例
        /// </summary>
        public FileInformationReadServer()
        {
            GetReaders();
        }

        /// <summary>
        /// 通过反射获取处理不同文件的内容读取实例
        /// </summary>
        private void GetReaders()
        {
            // GetInterface matches by full interface name; abstract types and interfaces are
            // skipped below, and each remaining type needs a public parameterless constructor for
            // Activator.CreateInstance.
            var types = Assembly.GetCallingAssembly().GetTypes().Where(x => x.GetInterface(typeof(IFileInformationReader).ToString()) != null);           
            foreach (var type in types)
            {
                if (type.IsAbstract)
                {
                    continue;
                }

                var instance = Activator.CreateInstance(type) as IFileInformationReader;
                if (instance != null)
                {
                    _readers.Add(instance);
                }
            }
        }
    }
}
