/*
 * Import rule number 5003, which uses ImportRuleBase's apply logic unchanged.
 */
using WELRITO.Config;
using WELRITO.Data.BusinessData;
using WELRITO.Data.DialService;
using WELRITO.InterActionData;
using System.Data;

namespace WELRITO.DataCheck
{
    public class DMOImportRule : ImportRuleBase
    {
        public override int Rule
        {
            get { return 5003; }
        }
    }
}
