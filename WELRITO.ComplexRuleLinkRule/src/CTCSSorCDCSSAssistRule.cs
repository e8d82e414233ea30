/*
 * A linked-parameter rule exported as IComplexRule keeps a displayed squelch value and a stored
 * squelch code in step, choosing the conversion from a squelch-type parameter. With null args (the
 * initial pass) it walks every row of the stored code's block plus the block's data template and
 * writes each display value from its stored code. With RowValueChangedArgs it works the other way
 * for the changed row only, writing the stored code from the display value. Any other args type
 * makes it return null without changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.Config;
using WELRITO.ComplexRule.LinkRule;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using CommonBase.BaseDefine;
using WELRITO.DataManager;
using System.ComponentModel.Composition;

namespace WELRITO.ComplexRule.LinkRule
{
    /// <summary>
    /// Keeps the user-facing tone value and the stored tone code consistent, based on the squelch
    /// type in passivity index 1.
    /// </summary>
    [Export(typeof(IComplexRule))]
    public class CTCSSorCDCSSAssistRule : ComlpexRuleBase
    {
        public override int GetLinkType()
        {
            return 9002;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.Pdc;
        }

        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases,
                                                                         ICollection<ParamBase> passivityParamBases,
                                                                         ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // The template is required on both paths, although only the initial pass reads it.
            if (relation == null || initiativeParamBases == null || passivityParamBases == null || template == null)
            {
                return null;
            }

            if (args != null && !(args is RowValueChangedArgs))
            {
                return null;
            }

            // Initiative index 0 is the display value, passivity index 0 the stored code and
            // passivity index 1 the squelch type, as the reads below show.
            var decCodeSquIPConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0);
            var ctcDecCodeSquPPConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0);
            var cdcDecCodeSquPPConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 1);

            if (ctcDecCodeSquPPConfig == null || decCodeSquIPConfig == null || cdcDecCodeSquPPConfig == null)
            {
                return null;
            }

            if (args == null)
            {
                // The stored code, the type and the display value are all read from rows of this
                // one block.
                var dataBlock = BlockDataFactory.Instance.FindBlockData(ctcDecCodeSquPPConfig.BlockId, template);
                var dataSource = new List<RowItemParam>(dataBlock.Table.RowParams);
                // The data template is converted with the real rows, so it gets the same value and
                // default.
                dataSource.Add(dataBlock.Table.DataTemplate);

                foreach (RowItemParam rowParam in dataSource)
                {
                    var sqlTypePb = rowParam.GetParamByParamId(cdcDecCodeSquPPConfig.ParamId);
                    var cdcSquPb = rowParam.GetParamByParamId(ctcDecCodeSquPPConfig.ParamId);
                    var decSquPb = rowParam.GetParamByParamId(decCodeSquIPConfig.ParamId);
                    // Types 0 and 1 are CTCSS: the value is shown as stored, in decimal, with a
                    // default of 670.
                    if (sqlTypePb.Value == "0" || sqlTypePb.Value == "1")  //CTC
                    {
                        decSquPb.Value = cdcSquPb.Value;
                        decSquPb.DefaultValue = "670";
                    }
                    if (sqlTypePb.Value == "2" || sqlTypePb.Value == "3")  //CDCSS
                    {
                        // Types 2 and 3 are CDCSS: the stored decimal value is shown in octal,
                        // e.g. stored 19 is displayed "23", matching the default.
                        decSquPb.Value = Convert.ToString(int.Parse(cdcSquPb.Value), 8);
                        decSquPb.DefaultValue = "23";
                    }
                }
                // The initial pass returns null even though it has changed row values.
                return null;
            }
            else
            {
                // The guard above ensures only RowValueChangedArgs reach this branch.
                var tmpArgs = args as RowValueChangedArgs;

                // Only the row that raised the event is converted; if any of the three params is
                // missing from it, nothing is written.
                var sqlTypePb = tmpArgs.CurrentRow.GetParamByParamId(cdcDecCodeSquPPConfig.ParamId);
                var decSquPb = tmpArgs.CurrentRow.GetParamByParamId(decCodeSquIPConfig.ParamId);
                var cdcSquPb = tmpArgs.CurrentRow.GetParamByParamId(ctcDecCodeSquPPConfig.ParamId);
                if (sqlTypePb == null || decSquPb == null || cdcSquPb == null)
                {
                    return null;
                }

                if (sqlTypePb.Value == "0" || sqlTypePb.Value == "1")  //CTC
                {
                    cdcSquPb.Value = decSquPb.Value;
                }
                // A type outside 0 to 3 leaves the stored code unchanged, but the collection is
                // still returned below.
                if (sqlTypePb.Value == "2" || sqlTypePb.Value == "3")  //CDCSS
                {
                    // The reverse of the display conversion: octal input "23" is stored as "19".
                    // Non-octal digits make Convert throw.
                    cdcSquPb.Value = Convert.ToInt32(decSquPb.Value, 8).ToString();
                }
            }

            return passivityParamBases;
        }

      
    }
}
