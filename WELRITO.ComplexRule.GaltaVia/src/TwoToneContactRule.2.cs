/*
 * Keeps the contact fields of a call list table in line with a contact table. Every contact row
 * adds an ID-to-alias entry to one map. Each of six parameters in every call list row, template
 * row included, gets that map as its range. Any of those parameters whose value is not an ID is
 * reset to the first ID. Row value edits reach this through AppliedPassivityParamRule, while row
 * adds and deletes reach it through AppliedPassivityBlockRule. Both read their ids from the
 * relation and hand off to SetParamBaseRanges.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommonBase.BaseDefine;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;

namespace WELRITO.ComplexRule
{
    public class TwoToneContactRule : ComlpexRuleBase
    {
        #region 公开属性

        public override int GetLinkType()
        {
            return (int)NewLinkRelationType.TwoToneContactRule;
        }

        /// <summary>
        /// 获取产品系列类型
        /// </summary>
        /// <returns></returns>
        public override LinkProductType GetProdcutType()
        {
            return (LinkProductType)LinkData.XPTSerials;
        }
        #endregion
        #region 受动应用

        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // A null or empty input ends the rule with null before any relation entry is read.
            if (initiativeParamBases == null || passivityParamBases == null || relation == null ||
               initiativeParamBases.Any() == false || passivityParamBases.Any() == false)
            {
                return null;
            }

            // Only row value edits are handled here; table-level changes go through the block
            // rule.
            if (args == null || !(args is RowValueChangedArgs))
            {
                return null;
            }

            var arg = args as RowValueChangedArgs;

            // An edit on the default row does not rebuild the call list ranges.
            if (arg.IsDefaultRow)
            {
                return null;
            }

            // The relation must hold initiative entries with Index 0 (ID) and Index 1 (alias); if
            // one is absent, FirstOrDefault gives null and reading ParamId throws.
            int callIDId = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).ParamId;
            int cgalsaRexsId = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1).ParamId;
            int callBlockId = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).BlockId;

            BlockData callIDBlock = BlockDataFactory.Instance.FindBlockData(callBlockId, template);

            // Six passive entries, Index 0 to 5, give the six call list parameter ids; all of them
            // live in the block of the Index 0 entry.
            int callListBlockId1 = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0).BlockId;
            int callListId = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0).ParamId;
            int callListId1 = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 1).ParamId;
            int callListId2 = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 2).ParamId;
            int callListId3 = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 3).ParamId;
            int callListId4 = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 4).ParamId;
            int callListId5 = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 5).ParamId;
            
            BlockData callListBlock = BlockDataFactory.Instance.FindBlockData(callListBlockId1, template);

            //相同ID号，不同呼号记录
            Dictionary<string, string> dic = new Dictionary<string, string>();

            // The template row is added last so it gets the same range as the existing rows.
            List<RowItemParam> passivityRows = new List<RowItemParam>(callListBlock.Table.RowParams);
            passivityRows.Add(callListBlock.Table.DataTemplate);

            SetParamBaseRanges(callIDBlock, passivityRows, callIDId, cgalsaRexsId, dic, callListId, callListId1, callListId2, callListId3, callListId4, callListId5);

            // An empty, non-null list is returned once the call list has been updated in place,
            // unlike the null of the early exits.
            return new List<ParamBase>();
        }


        protected override ICollection<BlockData> AppliedPassivityBlockRule(ICollection<ParamBase> initiativeParamBases, ICollection<BlockData> passivityBlockDatas,
            ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null || passivityBlockDatas == null || relation == null ||
                 initiativeParamBases.Any() == false || passivityBlockDatas.Any() == false)
            {
                return null;
            }

            // Null args, batch add, batch delete and single delete pass; any other kind of args
            // returns null.
            if (args != null && !(args is BatchAddRowArgs) && !(args is BatchDeleteRowArgs) && !(args is DeleteRowArgs))
            {
                return null;
            }

            int callIDId = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).ParamId;
            int cgalsaRexsId = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1).ParamId;
            int callBlockId = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).BlockId;
            BlockData callIDBlock = BlockDataFactory.Instance.FindBlockData(callBlockId, template);

            // Same lookup as the parameter rule, but the ids come from PassivityBlockCollection
            // rather than PassivityParamCollection.
            int callListBlockId1 = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 0).BlockId;
            int callListId = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 0).ParamId;
            int callListId1 = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 1).ParamId;
            int callListId2 = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 2).ParamId;
            int callListId3 = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 3).ParamId;
            int callListId4 = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 4).ParamId;
            int callListId5 = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 5).ParamId;

            BlockData callListBlock = BlockDataFactory.Instance.FindBlockData(callListBlockId1, template);

            //相同ID号，不同呼号记录
            Dictionary<string, string> dic = new Dictionary<string, string>();

            List<RowItemParam> passivityRows = new List<RowItemParam>(callListBlock.Table.RowParams);
            passivityRows.Add(callListBlock.Table.DataTemplate);

            SetParamBaseRanges(callIDBlock, passivityRows, callIDId, cgalsaRexsId, dic, callListId, callListId1, callListId2, callListId3, callListId4, callListId5);

            // The block data is changed in place, so an empty list is returned rather than the
            // changed blocks.
            return new List<BlockData>();
        }

        /// <summary>
        /// Runs in two passes. The first fills dic from every contact row, and the second applies
        /// that finished map to each of the six parameters in every passive row. The order matters
        /// because each range must hold all IDs.
        /// </summary>
        private void SetParamBaseRanges(BlockData contactBlock, List<RowItemParam> passivityRows,
            int callIDId, int cgalsaRexsId, Dictionary<string, string> dic, int callListId, int callListId1, int callListId2, int callListId3, int callListId4, int callListId5)
        {
            List<RowItemParam> contactRows = new List<RowItemParam>(contactBlock.Table.RowParams);

            foreach (RowItemParam item in contactRows)
            {
                var paramID = item.GetParamByParamId(callIDId);
                var paramAlias = item.GetParamByParamId(cgalsaRexsId);
                // The ID value is the key and the alias is the display value. A repeated ID makes
                // Dictionary.Add throw ArgumentException, so IDs in the contact table must be
                // unique.
                dic.Add(paramID.Value, paramAlias.Value);
            }

            // All six parameters of a row are looked up before any is updated, and each gets the
            // same map.
            foreach (RowItemParam item in passivityRows)
            {
                var callList = item.GetParamByParamId(callListId);
                var callList1 = item.GetParamByParamId(callListId1);
                var callList2 = item.GetParamByParamId(callListId2);
                var callList3 = item.GetParamByParamId(callListId3);
                var callList4 = item.GetParamByParamId(callListId4);
                var callList5 = item.GetParamByParamId(callListId5);
                SetParamBaseRange(dic, callList);
                SetParamBaseRange(dic, callList1);
                SetParamBaseRange(dic, callList2);
                SetParamBaseRange(dic, callList3);
                SetParamBaseRange(dic, callList4);
                SetParamBaseRange(dic, callList5);
            }
        }

        /// <summary>
        /// Replaces the parameter's range with the contact map, then makes its value valid against
        /// that map.
        /// </summary>
        private void SetParamBaseRange(Dictionary<string, string> dic, ParamBase callList)
        {
            callList.SetRange(dic,true);

            // Example: with map {"1001":"Alpha","1002":"Beta"}, a value of "1003" becomes "1001",
            // while "1002" is kept. If the map is empty, FirstOrDefault gives a default pair and
            // the value becomes null.
            if (!dic.ContainsKey(callList.Value))
            {
                //将Value设置为联动范围第一个
                callList.Value = dic.FirstOrDefault().Key;
            }
        }
        #endregion
    }
}
