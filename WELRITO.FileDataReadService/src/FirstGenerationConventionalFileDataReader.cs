/*
 * Describes a reader for first-generation conventional files of version "85". The constructor sets
 * that description once in SuportFileInformation, and GetFileData extracts nothing from the given
 * path or sheets.
 */
using System;
using System.Collections.Generic;
using WELRITO.FileDataDefine;
using System.Runtime.Remoting.Metadata.W3cXsd2001;
using NPOI.SS.UserModel;
using System.Xml.Serialization;
using WELRITO.ErrorService;

namespace WELRITO.FileDataReadService
{
    public class FirstGenerationConventionalFileDataReader : FileDataReaderBase
    {
        /// <summary>
        /// 构造函数，支持判断默认机制Excel文件
        /// </summary>
        public FirstGenerationConventionalFileDataReader()
        {
            //支持第一代、文本制式、85版本
            SuportFileInformation = new FileInformation();
            SuportFileInformation.GenerationType = FileGenerationType.FirstGeneration;
            // The list holds a single entry, so code that takes the first supported data type gets
            // Conventional.
            SuportFileInformation.DataTypes = new List<FileDataType> { FileDataType.Conventional };
            SuportFileInformation.Version = "85";
        }

        public override FileData GetFileData(string filePath, IList<ISheet> sheets)
        {
            // Always returns null. This reader declares conventional version-85 files but extracts
            // no data from them.
            return null;
        }
    }
}
