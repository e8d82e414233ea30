/*
 * Abstract base for one configured data check: Chinese and English parameter aliases plus a
 * per-file supported test.
 */
using System.Collections.Generic;
using System.Runtime.Remoting;
using System.Xml.Serialization;
using WELRITO.FileDataDefine;

namespace WELRITO.FileDataPretreatmentService
{
 
    public abstract class ConfigDataCheckBase
    {
        public List<string> AliasCn { get; set; }
        public List<string> AliasEn { get; set; }

        public abstract bool CheckSupportConvert(FileData fileData);
    }
}
