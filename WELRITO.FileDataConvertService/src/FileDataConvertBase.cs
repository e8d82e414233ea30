/*
 * Defines the contract for coded converters: ConvertFileData edits the business data in place and
 * reports success, while the generation, data type and version properties let the server decide
 * when each converter runs.
 */
using WELRITO.BusinessData;
using WELRITO.Data.BusinessData;
using WELRITO.FileDataDefine;

namespace WELRITO.FileDataConvertService
{
    /// <summary>
    /// 文件转换类的基类
    /// </summary>
    public abstract class FileDataConvertBase
    {
        public abstract bool ConvertFileData(FileData fileData, FileBusinessData businessData, TemplateBase template);

        public FileGenerationType GenerationType { get; set; }

        public FileDataType DataType { get; set; }

        public string StartVersion { get; set; }

        public string EndVersion { get; set; }
    }
}
