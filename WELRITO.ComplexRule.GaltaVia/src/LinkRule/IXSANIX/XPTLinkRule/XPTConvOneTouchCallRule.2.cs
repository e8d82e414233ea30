/*
 * When a top-level value (initiative index 0) is above 65023, resets four cells in every row of a
 * table to their defaults and disables them, turning the fourth into a text box. This runs on full
 * initialisation and on value changes of that parameter. A value of 65023 or less leaves the rows
 * unchanged, and nothing in this rule enables them again.
 */
using System.Collections.Generic;
using System.Linq;
using CommonBase.BaseDefine;
using DotNet.Language;
using DotNet.Log4Net;
using EnumUI5.Common;
using WELRITO.ComplexRule.LinkRuleBase;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;

namespace WELRITO.ComplexRule.LinkRule.IXSANIX.XPTLinkRule
{
    public class XPTConvOneTouchCallRule : ComlpexRuleBase
    {

        /// <summary>
        /// Fixed identifiers for the rule framework: link type 2091 and product type COMPATRANS.
        /// </summary>
        public override int GetLinkType()
        {
            return 2091;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.COMPATRANS;
        }

        /// <summary>
        /// Returns the given passivity list after any reset, or null when an input is null or
        /// empty.
        /// </summary>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, 
            ICollection<ParamBase> passivityParamBases,
            ComplexLink relation, 
            BaseSourceArgs args,
            TemplateBase template = null)
        {

            if (initiativeParamBases == null ||
                passivityParamBases == null ||
                relation == null ||
                initiativeParamBases.Any() == false ||
                passivityParamBases.Any() == false)
            {
                return null;
            }

            // Top-level value at initiative index 0. The block of passivity index 0 holds the rows
            // whose cells at passivity indexes 0 to 3 are reset.
            ParamBase initiativeParamBase = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => 0 == x.Index).ParamId);
            //被动方一级对应的blockdata
            BlockData blockData = BlockDataFactory.Instance.FindBlockData(relation.PassivityParamCollection.FirstOrDefault(x => 0 == x.Index).BlockId, template, false);
            if (args == null)
            {
                // Full initialisation uses int.Parse, so the value must be numeric. For example,
                // 65024 triggers the reset and 65023 does not.
                int initiativeValue = int.Parse(initiativeParamBase.Value);
                //转发地址大于65023
                if (initiativeValue > 65023)
                {
                    foreach (var rowItemParam in blockData.Table.RowParams)
                    {
                        var uiParam1 = rowItemParam.GetParamByParamId(relation.PassivityParamCollection.FirstOrDefault(x => 0 == x.Index).ParamId);
                        uiParam1.Value = uiParam1.DefaultValue;
                        uiParam1.Enable = false;
                        var uiParam2 = rowItemParam.GetParamByParamId(relation.PassivityParamCollection.FirstOrDefault(x => 1 == x.Index).ParamId);
                        uiParam2.Value = uiParam2.DefaultValue;
                        uiParam2.Enable = false;

                        var uiParam3 = rowItemParam.GetParamByParamId(relation.PassivityParamCollection.FirstOrDefault(x => 2 == x.Index).ParamId);
                        uiParam3.Value = uiParam3.DefaultValue;
                        uiParam3.Enable = false;

                        var uiParam4 = rowItemParam.GetParamByParamId(relation.PassivityParamCollection.FirstOrDefault(x => 3 == x.Index).ParamId);
                        uiParam4.Value = uiParam4.DefaultValue;
                        // Besides the reset and disabling, the fourth cell is switched to a text
                        // box.
                        uiParam4.UiType = ParamUiType.PARAM_TEXTBOX;
                        uiParam4.Enable= false;
                    }
                }
            }
            else if (args is ValueChangedArgs)
            {
                var valueChangedArgs = args as ValueChangedArgs;
                int updateParamId = valueChangedArgs.CurrentParamBase.Id;
                int value;
                int.TryParse(initiativeParamBase.Value, out value);
                if (updateParamId == initiativeParamBase.Id && value > 65023)
                {
                    foreach (var rowItemParam in blockData.Table.RowParams)
                    {
                        var uiParam1 = rowItemParam.GetParamByParamId(relation.PassivityParamCollection.FirstOrDefault(x => 0 == x.Index).ParamId);
                        uiParam1.Value = uiParam1.DefaultValue;
                        uiParam1.Enable = false;
                        var uiParam2 = rowItemParam.GetParamByParamId(relation.PassivityParamCollection.FirstOrDefault(x => 1 == x.Index).ParamId);
                        uiParam2.Value = uiParam2.DefaultValue;
                        uiParam2.Enable = false;

                        var uiParam3 = rowItemParam.GetParamByParamId(relation.PassivityParamCollection.FirstOrDefault(x => 2 == x.Index).ParamId);
                        uiParam3.Value = uiParam3.DefaultValue;
                        uiParam3.Enable = false;

                        var uiParam4 = rowItemParam.GetParamByParamId(relation.PassivityParamCollection.FirstOrDefault(x => 3 == x.Index).ParamId);
                        uiParam4.Value = uiParam4.DefaultValue;
                        uiParam4.UiType = ParamUiType.PARAM_TEXTBOX;
                        uiParam4.Enable = false;
                    }
                }
            }
            // Returned whether or not any row was reset.
            return passivityParamBases;
        }


    }
}
