/*
 * Before the contact table is saved, rewrites every row's call id, and the data template's, from
 * hex text to a decimal string. For example, "00FF" is stored as "255". This is the reverse of the
 * hex formatting that the call and saved link rules apply. The passive call id is found through
 * the index-0 entry of the relation. The passivity parameters are returned unchanged as a
 * collection, after their values have been rewritten in the block's rows.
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
    public class HDC1200ContactSaveRule : ComlpexRuleBase
    {
        public override int GetLinkType()
        {
            return 0x4E91; // 联络保存联动01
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
            // The whole passive block is fetched, so every row is converted and not just the
            // parameters passed in.
            var passivityBlockData = BlockDataFactory.Instance.FindBlockData(passivityBlockId, template, false);

            var passivityBlockListData = new List<RowItemParam>(passivityBlockData.Table.RowParams);
            passivityBlockListData.Add(passivityBlockData.Table.DataTemplate);
            foreach (var pPassivityBlockList in passivityBlockListData)
            {
                var passivityCallId = pPassivityBlockList.GetParamByParamId(passivityCallIdParamId);
                // Convert.ToInt32 with base 16 reads the hex text, so "E000" becomes "57344". A
                // value that is not valid hex makes this call throw.
                passivityCallId.Value = (Convert.ToInt32(passivityCallId.Value,16)).ToString();
            }
            return passivityParamBases;
        }           
    }
}
