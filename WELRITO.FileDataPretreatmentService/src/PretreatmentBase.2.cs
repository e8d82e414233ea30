/*
 * Abstract base for pretreatment steps that change a FileData using a template. Each step carries
 * a generation directory type, a file configuration type, and start and end version strings.
 */
using WELRITO.FileDataDefine;
using WELRITO.Data.BusinessData;

namespace WELRITO.FileDataPretreatmentService
{
    public abstract class PretreatmentBase  
    {
        /// <summary>文件生成目录类型
        /// </summary>
        public FileGenerationType GenerationType { get; set; }

        /// <summary>文件配置类型
        /// </summary>
        public FileDataType DataType { get; set; }

        public string StartVersion { get; set; }

        public string EndVersion { get; set; }

        public abstract void Pretreatment(FileData fileData, TemplateBase template);
    }
}
