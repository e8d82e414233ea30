/*
 * Base for business-data upgrade steps: subclasses supply version strings and implement the
 * upgrade, returning a success flag.
 */
using WELRITO.BusinessData;
using WELRITO.FileDataDefine;

namespace WELRITO.BusinessDataUpgradeService
{
    public abstract class BusinessDataUpgradeBase
    {
        public string StartVersion { get; set; }
        public string DestDataVersion { get; set; }

        public abstract bool UpgradeBusinessData(FileBusinessData businessData);
    }
}
