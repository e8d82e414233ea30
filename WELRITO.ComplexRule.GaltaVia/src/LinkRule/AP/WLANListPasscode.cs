/*
 * Restricts one column of a WLAN table block to printable ASCII input that matches a pass-code
 * pattern. The rule runs only when no update arguments are given. It changes both the column's
 * parameter in the table's data template and that column's parameter in every existing row, so all
 * of them carry the same input settings.
 */
using CommonBase.BaseDefine;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using System;
using System.Collections.Generic;
using System.Linq;
namespace WELRITO.ComplexRule.LinkRule.AP
{
    /// <summary>
    /// WLAN SSID List 添加限制
    /// </summary>
    public class WLANListPasscode : ComlpexRuleBase
    {
        /// <summary>
        /// Accepts an empty value, or a run of at least eight characters from 0x21 to 0x7E
        /// (printable ASCII without space) that reaches the end of the string. For example, seven
        /// letters fail the second branch and eight letters pass it.
        /// </summary>
        private readonly string regexLimit = "^$|([\\u0021-\\u007E]{7,32}[\\u0021-\\u007E]+$)";
       
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.IP322;
        }

        public override int GetLinkType()
        {
            return (int)ComplexRuleType.WLANListPasscode;
        }

        
        protected override ICollection<BlockData> AppliedPassivityBlockRule(ICollection<ParamBase> initiativeParamBases,
            ICollection<BlockData> passivityBlockDatas, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            //如果互动参数Collection为空或者没有互动参数
            if (initiativeParamBases == null ||
                passivityBlockDatas == null ||
                relation == null ||
                !initiativeParamBases.Any() ||
                !passivityBlockDatas.Any()
               )
            {
                return null;
            }
            // Any non-null args returns null, so the restrictions are applied only on the call
            // without arguments.
            if (args != null) 
            {
                return null;
            }

            // The link's first passive entry supplies both the block id and the id of the column
            // parameter to restrict.
            var WLANblockId = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 0);
            var tableParam = BlockDataFactory.Instance.FindBlockData(WLANblockId.BlockId, template).Table;
            if (tableParam == null)
            {
                return null;
            }
            // Updates the column definition in the table's data template, separately from the
            // per-row parameters below.
            var param = tableParam.DataTemplate.GetParamList().Where(x => x.Id == WLANblockId.ParamId).FirstOrDefault();
            if (param != null)
            {
                param.SetUiType(ParamUiType.INPUT_BOX_ASCII);
                param.RegexString = regexLimit;
                param.IsReservedSpecial = true;
                param.CanChangeInputMethod = false;
                
            }

            // Each existing row's parameter with the same id gets the same four settings: UI type,
            // regex, reserved-special flag and locked input method.
            foreach (var rowInital in tableParam.RowParams)
            {
                var para = rowInital.GetParamByParamId(WLANblockId.ParamId);
                para.SetUiType(ParamUiType.INPUT_BOX_ASCII);
                para.RegexString = regexLimit;
                para.IsReservedSpecial = true;
                para.CanChangeInputMethod = false;
                
            }
            return passivityBlockDatas;
        }
    }
}
