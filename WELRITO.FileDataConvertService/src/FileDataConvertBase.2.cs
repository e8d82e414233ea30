/*
 * Abstract base for converters. Each one declares the file generation, data type and version range
 * it applies to, and implements ConvertFileData to adjust business data built from a file.
 */
using WELRITO.BusinessData;
using WELRITO.Data.BusinessData;
using WELRITO.FileDataDefine;
using System;

namespace WELRITO.FileDataConvertService
{
    public abstract class FileDataConvertBase
    {
        public FileGenerationType GenerationType
        {
            get;
            set;
        }

        public FileDataType DataType
        {
            get;
            set;
        }

        public String StartVersion
        {
            get;
            set;
        }

        public String EndVersion
        {
            get;
            set;
        }

        /// <summary>
        /// Implementations return a success flag and change businessData in place.
        /// </summary>
        public abstract bool ConvertFileData(FileData fileData, FileBusinessData businessData, TemplateBase template);
    }
}
