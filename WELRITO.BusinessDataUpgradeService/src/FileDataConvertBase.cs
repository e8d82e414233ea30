/*
 * Base for file-data conversion steps, described by generation type, data type and a version
 * range; the server keeps only instances whose StartVersion is non-empty.
 */
using WELRITO.BusinessData;
using WELRITO.FileDataDefine;

namespace WELRITO.BusinessDataUpgradeService
{
    public abstract class FileDataConvertBase
    {
        public FileGenerationType GenerationType { get; set; }
        public FileDataType DataType { get; set; }
        public string StartVersion { get; set; }
        public string EndVersion { get; set; }
        public string DestDataVersion { get; set; }

        public abstract bool ConvertFileData(FileData fileData, FileBusinessData businessData);
    }
}
