/*
 * After the contact table has been saved, turns each call id in every row, and in the data
 * template, from its decimal form back into four-digit hex for display. This undoes the decimal
 * conversion done by the save rule. It uses the same index-0 passive parameter and block lookup as
 * that rule. It returns the passivity parameters once all rows have been rewritten.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommonBase.BaseDefine;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using System.Windows.Controls;
using System.Linq.Expressions;

namespace WELRITO.ComplexRule
{
    public class HDC1200ContactSavedRule : ComlpexRuleBase
    {
        public override int GetLinkType()
        {
            return 0x4E92; // 联络保存联动01
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.Gtrunk2;
        }

        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null || passivityParamBases == null || relation == null || !initiativeParamBases.Any() || !passivityParamBases.Any() || args == null)
            {
                return null;
            }

            //被动Param
            var passivityCallIdParamId = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0).ParamId;
            //被动Block
            var passivityBlockId = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0).BlockId;
            var passivityBlockData = BlockDataFactory.Instance.FindBlockData(passivityBlockId, template, false);

            var passivityBlockListData = new List<RowItemParam>(passivityBlockData.Table.RowParams);
            passivityBlockListData.Add(passivityBlockData.Table.DataTemplate);
            foreach (var pPassivityBlockList in passivityBlockListData)
            {
                var passivityCallId = pPassivityBlockList.GetParamByParamId(passivityCallIdParamId);
                // X2 gives at least two uppercase hex digits and PadLeft brings them to four. For
                // example, "57344" gives "E000" and "10" gives "0A", then "000A".
                passivityCallId.Value = (Convert.ToInt32(passivityCallId.Value)).ToString("X2").PadLeft(4, '0');   
            }
            return passivityParamBases;
        }
    }
}
