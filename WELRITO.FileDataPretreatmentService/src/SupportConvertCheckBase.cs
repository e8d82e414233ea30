/*
 * Base for a converter check on one generation and data type, valid from StartVersion to
 * EndVersion inclusive; an empty EndVersion sets no upper bound.
 */
using WELRITO.FileDataDefine;

namespace WELRITO.FileDataPretreatmentService
{
    public abstract class SupportConvertCheckBase
    {
        public FileGenerationType GenerationType { get; set; }
        public FileDataType DataType { get; set; }
        public string StartVersion { get; set; }
        public string EndVersion { get; set; }
        public abstract bool CheckSupportConvert(FileData fileData);
    }
}
