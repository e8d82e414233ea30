/*
 * Import rule number 5004, which uses ImportRuleBase's apply logic unchanged.
 */
using WELRITO.Config;
using WELRITO.Data.BusinessData;
using WELRITO.Data.DialService;
using WELRITO.InterActionData;
using System.Data;

namespace WELRITO.DataCheck
{
    public class DRANONOImportRule : ImportRuleBase
    {
        public override int Rule
        {
            get { return 5004; }
        }
    }
}
