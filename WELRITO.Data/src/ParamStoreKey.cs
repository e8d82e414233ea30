/*
 * Carries the settings that identify one parameter store entry: key, product type, name, file ids
 * and several flags. Description starts as an empty string. Its setter puts Name in place of a
 * null, empty or whitespace value, so Name must be set first for that fallback to work.
 */
using WELRITO.Data.BusinessData;
using WELRITO.Data.Language;
using DBService.Common;
using DBService.DBData;

namespace WELRITO.Data
{
    public class ParamStoreKey
    {
        public bool IsAttachment { get; set; }
        public string Key { get; set; }
        public int ProductType { get; set; }
        public string Name { get; set; }
        public int FileId { get; set; }
        public string RcdbFileID { get; set; }
        public bool IsRequire { get; set; }
        public bool IsNBFile { get; set; }
        public bool ExportIsAPXMLFile { get; set; }
        public bool IsLinked { get; set; }
        private string _description = string.Empty;
        public string Description
        {
            get { return _description; }
            set
            {
                if (string.IsNullOrWhiteSpace(value))
                    _description = Name;
                else
                    _description = value;
            }
        }
        /// <summary>
        /// 辅助产品
        /// </summary>
        public bool IsAssist { get; set; }
        /// <summary>
        /// The text leaves out Description, IsAttachment, ExportIsAPXMLFile and IsAssist.
        /// </summary>
        public override string ToString()
        {
            return string.Format("Key:{0} ProductType:{1} Name:{2} FileId:{3} RcdbFileID:{4} IsRequire:{5} IsNBFile:{6} IsLinked:{7}", Key, ProductType, Name, FileId, RcdbFileID, IsRequire, IsNBFile, IsLinked);

        }
    }
}
