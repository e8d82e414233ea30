/*
 * Adds input checking to one column of a WLAN table for AP link type 1011. It works on block data
 * rather than single parameters and runs only when args is null. The index-0 passive block entry
 * supplies both the block Id, looked up through BlockDataFactory, and the parameter Id of the
 * column. That column's template entry and its parameter in every existing row get the legal-check
 * edit control, the regexLimit pattern, IsReservedSpecial and no input-method switching.
 */
using System.Collections.Generic;
using System.Linq;

using CommonBase.BaseDefine;

using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;

namespace WELRITO.ComplexRule.LinkRule.AP
{
    public class WLANListPasscode : ComlpexRuleBase
    {
        /// <summary>
        /// Accepts an empty value, or a run of at least eight characters from '!' to '~' (printable
        /// ASCII without the space) that ends the string.
        /// </summary>
        private readonly string regexLimit = "^$|([\\u0021-\\u007E]{7,32}[\\u0021-\\u007E]+$)";
        /// <summary>  
        /// 返回该规则属于的产品类型  
        /// </summary> 
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.AP;
        }

        /// <summary>  
        /// 返回该复杂联动规则ID  
        /// </summary>  
        public override int GetLinkType()
        {
            return 1011;
        }
        protected override ICollection<BlockData> AppliedPassivityBlockRule(ICollection<ParamBase> initiativeParamBases,
            ICollection<BlockData> passivityBlockDatas, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null || passivityBlockDatas == null || relation == null
                || !initiativeParamBases.Any() || !passivityBlockDatas.Any())
            {
                return null;
            }

            // Any non-null args, such as a UI edit or a save, leaves the block unchanged.
            if (args != null)
            {
                return null;
            }

            var WLANblockId = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 0);
            var table = BlockDataFactory.Instance.FindBlockData(WLANblockId.BlockId, template, false).Table;
            if (table == null)
            {
                return null;
            }

            var dataTemplate = table.DataTemplate.GetParamList().Where(x => x.Id == WLANblockId.ParamId);
            var param = dataTemplate.FirstOrDefault();
            // The template's entry is updated here, and each existing row's own parameter for the
            // same Id is updated in the loop below.
            if (param != null)
            {
                param.SetUiType(ParamUiType.EditControlWithLegalCheck);
                param.RegexString = regexLimit;
                param.IsReservedSpecial = true;
                param.CanChangeInputMethod = false;
            }

            foreach (var rowItemParam in table.RowParams)
            {
                var paramBase = rowItemParam.GetParamByParamId(WLANblockId.ParamId);
                paramBase.SetUiType(ParamUiType.EditControlWithLegalCheck);
                paramBase.RegexString = regexLimit;
                paramBase.IsReservedSpecial = true;
                paramBase.CanChangeInputMethod = false;
            }

            return passivityBlockDatas;
        }
    }
}
