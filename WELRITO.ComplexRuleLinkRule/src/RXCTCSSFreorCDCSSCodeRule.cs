/*
 * Switches a code parameter between a decimal-frequency format and an octal-digit format according
 * to a selector parameter in the same row. Initiative index 0 is the selector, passivity index 0
 * the code parameter, and optional passivity index 1 a flag derived from the selector. With no
 * args, the regex of every row and of the row template is set from the stored selectors. A row
 * value change of the selector also resets the code's UI and default values, and any other event
 * type ends the rule with null.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using CommonBase.BaseDefine;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.DataManager;
using WELRITO.Data.BusinessData;

namespace WELRITO.ComplexRule.LinkRule
{
    public class RXCTCSSFreorCDCSSCodeRule : ComlpexRuleBase
    {
        #region --- override ---
        public override int GetLinkType()
        {
            return 9011;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.PDC;
        }

        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (relation == null || initiativeParamBases == null || passivityParamBases == null || template == null)
            {
                return null;
            }

            if (args != null && !(args is RowValueChangedArgs))
            {
                return null;
            }

            // pp1 is optional; only ip and pp must exist.
            InitiativeParam ip = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0);
            PassivityParam pp = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0);
            PassivityParam pp1 = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 1);
            
            if (ip == null || pp == null)
            {
                return null;
            }

            if(args == null)
            {
                var block = BlockDataFactory.Instance.FindBlockData(ip.BlockId, template, false);
                // The table's data template is processed along with the existing rows.
                List<RowItemParam> paramRows = new List<RowItemParam>(block.Table.RowParams);
                paramRows.Add(block.Table.DataTemplate);

                foreach(RowItemParam row in paramRows)
                {
                    ParamBase pb0 = row.GetParamByParamId(ip.ParamId);
                    ParamBase pb1 = row.GetParamByParamId(pp.ParamId);
                    // "1" gets the decimal pattern, which accepts "67" and "67.0" but not ".5";
                    // "2" or "3" get the octal-digit pattern, which accepts "23" but not "28". Any
                    // other value, including "0", leaves the regex as it is in this pass.
                    if(pb0.Value == "1")
                    {
                        pb1.RegexString = "^(([0-9]{1,}[.][0-9]*)|([0-9]{1,}))$";
                    }
                    if(pb0.Value == "2" || pb0.Value == "3")
                    {
                        pb1.RegexString = "^[0-7]*$";
                    }
                }
                return null;
            }

            if(args is RowValueChangedArgs)
            {
                var e = args as RowValueChangedArgs;
                // Changes to other parameters of the row are ignored.
                if (e.CurrentParamBase.Id == ip.ParamId)
                {
                    var pb0 = e.CurrentRow.GetParamByParamId(ip.ParamId);
                    var pb1 = e.CurrentRow.GetParamByParamId(pp.ParamId);
                    if (pb0 == null || pb1 == null)
                    {
                        return null;
                    }
                    // Selectors "0" and "1" set the same decimal pattern, the UI value "67.0" and
                    // the default stored as "670".
                    if(pb0.Value == "0")
                    {
                        pb1.RegexString = "^(([0-9]{1,}[.][0-9]*)|([0-9]{1,}))$";
                        pb1.UiValue = "67.0";
                        pb1.DefaultValue = "670";
                    }


                    if(pb0.Value == "1")
                    {
                        
                        pb1.UiValue = "67.0";
                        pb1.RegexString = "^(([0-9]{1,}[.][0-9]*)|([0-9]{1,}))$";
                        pb1.DefaultValue = "670";
                    }


                    // Selectors "2" and "3" share the octal-digit pattern, which also accepts an
                    // empty string; UI and default values are both "23".
                    if(pb0.Value == "2" || pb0.Value == "3")
                    {
                        pb1.UiValue = "23";
                        pb1.RegexString = "^[0-7]*$";
                        pb1.DefaultValue = "23";
                    }

                    // The flag is "0" only for selector "0" and "1" for every other value,
                    // including values not handled above.
                    if(pp1 != null)
                    {
                        var pb2 = e.CurrentRow.GetParamByParamId(pp1.ParamId);
                        if(pb0.Value == "0")
                        {
                            pb2.Value = "0";
                        }
                        else
                        {
                            pb2.Value = "1";
                        }
                    }
                    
                }
            }
            return passivityParamBases;
        }

        #endregion
    }
}
