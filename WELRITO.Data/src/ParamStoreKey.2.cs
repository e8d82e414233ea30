/*
 * Describes one parameter-store entry by key, product type, name, file identifiers and several
 * flags, all held as settable properties. Its only logic is in two places: Description falls back
 * to Name, and ToString builds a one-line summary.
 */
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

        /// <summary>
        /// Starts as an empty string, so Description reads as empty until it is assigned.
        /// </summary>
        private string _description = string.Empty;

        public string Description
        {
            get
            {
                return _description;
            }
            set
            {
                
                // Null, empty or whitespace input stores Name as it is at this moment. A later
                // change to Name does not update the description, and if Name is null the getter
                // then returns null.
                if (string.IsNullOrWhiteSpace(value))
                {
                    _description = Name;
                    return;
                }
                _description = value;
            }
        }

        public bool IsAssist { get; set; }

        public override string ToString()
        {
            // IsAttachment, Description, IsAssist and ExportIsAPXMLFile are not printed, and a
            // null Key, Name or RcdbFileID prints as empty.
            return string.Format("Key:{0} ProductType:{1} Name:{2} FileId:{3} RcdbFileID:{4} IsRequire:{5} IsNBFile:{6} IsLinked:{7}"
                                , Key
                                , ProductType
                                , Name
                                , FileId
                                , RcdbFileID
                                , IsRequire
                                , IsNBFile
                                ,IsLinked);
        }
    }
}
