/*
 * Abstract contract for a preprocessing step applied to file data with a template, plus generation
 * type, data type, start version and end version properties.
 */
using WELRITO.Data.BusinessData;
using WELRITO.FileDataDefine;

namespace WELRITO.FileDataPretreatmentService
{
    public abstract class PretreatmentBase
    {
        public abstract void Pretreatment(WELRITO.FileDataDefine.FileData fileData, TemplateBase template);

        public FileGenerationType GenerationType { get; set; }
        public FileDataType DataType { get; set; }
        public string StartVersion { get; set; }
        public string EndVersion { get; set; }
    }
}
