/*
 * Swaps the values under the first and third keys of the primary parameter's option range, and
 * returns that parameter as the only changed one; this link rule reports type 20149 for the XPR
 * product.
 */
using System.Collections.Generic;
using System.Linq;
using CommonBase.BaseDefine;
using WELRITO.Config;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;

namespace WELRITO.ComplexRule.LinkRule.IXSANIX.VoxRules
{
    /// <summary>
    /// <para>当选择其他的单位的时候，此时的灵敏度的选项会随之发生变化</para>
    /// </summary>
    public class VOXSensitivityRule : ComlpexRuleBase
    {
        public override int GetLinkType()
        {
            return 20149;
        }

        public override WELRITO.ComplexRule.LinkProductType GetProdcutType()
        {
            return LinkProductType.XPR;
        }

        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null || passivityParamBases == null ||
                relation == null || !initiativeParamBases.Any() || !passivityParamBases.Any())
            {
                return null;
            }

            // The swap runs only when args is null, so a call that carries change arguments
            // returns null and leaves the range as it is.
            if (args!=null)
            {
                return null;
            }
            var rsList = new List<ParamBase>();

            //1.提取主参数
            ParamBase param1 = initiativeParamBases.FirstOrDefault();
            if (param1 == null) return null;
           var range1 = param1.CollectionRange.Values;
           if (range1==null)
            {
                return null;
            }
           // The keys are copied into a list so that they can be picked by position while the
           // dictionary is written.
           List<string> range1Keys = new List<string>(range1.Keys);
            // Example: keys A, B, C holding x, y, z end up holding z, y, x; with fewer than three
            // keys an empty list is returned.
            if (range1Keys.Count>=3)
            {
                string value = range1[range1Keys[2]];
                range1[range1Keys[2]] = range1[range1Keys[0]];
                range1[range1Keys[0]] = value;
                param1.SetRange(range1, true);
                rsList.Add(param1);
            }
            return rsList;

        }

    }
}
