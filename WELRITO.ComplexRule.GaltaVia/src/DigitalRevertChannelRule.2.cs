/*
 * Rule for link type 2051 on G2 products that rebuilds the choice list of a passive parameter from
 * the rows of an initiating table. A row qualifies when its index-0 param is not "1", its index-2
 * param is not "1" and its index-3 param is "1". Each qualifying row becomes a choice keyed by its
 * 1-based row number and labelled with its index-1 value. AppliedPassivityParamRule handles row
 * value changes and AppliedPassivityBlockRule handles row add, insert, delete, batch delete or
 * null args. Both send the row numbers through SetRRSLocationChannel, which sets the range and
 * reselects a value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel.Composition;
using DotNet.Utilities;

using WELRITO.Data;
using WELRITO.Data.InfoConfigData;
using WELRITO.Data.BusinessData;
using WELRITO.Data.HardWareData;
using WELRITO.Config;
using WELRITO.DataManager;
using WELRITO.ComplexRule;
using CommonBase.BaseDefine;
using System.Windows;
using DotNet.Language;

namespace WELRITO.ComplexRule
{
    /// <summary>
    /// Exporting under the IComplexRule contract makes the rule available to MEF composition.
    /// </summary>
    [Export(typeof(IComplexRule))]
    class DigitalRevertChannelRule : ComlpexRuleBase
    {
        // 获取产品类型
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.G2;
        }

        // 获取工程类型
        public override int GetLinkType()
        {
            return 2051;
        }
        /// <summary>
        /// Reacts only to a row value change: it builds the qualifying row numbers and rebuilds the
        /// choice list through SetDic, always returning null.
        /// </summary>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null || passivityParamBases == null || relation == null || template == null)
            {
                return null;
            }

            if (args == null || args.Source != UpdateSource.RowValueChanged) return null;
            
            InitiativeParam initiativeParam = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0);
            // The initiating rows come from the block of the initiative param at index 0, resolved
            // for this template.
            BlockData initblockData = BlockDataFactory.Instance.FindBlockData(initiativeParam.BlockId, template);
            List<RowItemParam> Rows = initblockData.Table.RowParams.ToList();

            PassivityParam passivityParam = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0);
            BlockData passblockData = BlockDataFactory.Instance.FindBlockData(passivityParam.BlockId, template);
            // The param whose choice list is rebuilt is found among all basic params of the
            // passive block by the ParamId listed at passive index 0.
            ParamBase revertChannel = passblockData.GetAllBasicParams().FirstOrDefault(x => x.Id == relation.PassivityParamCollection.FirstOrDefault(m => m.Index == 0).ParamId);
            if (Rows == null || Rows.Count == 0 || revertChannel == null) return null;
            List<int> result = new List<int>();
            bool isContAllNothing = true;
            // 0 is seeded as the current-channel entry; rows are numbered from 1, so row number i
            // reads Rows[i - 1].
            result.Add(0);
            for (int i = 1; i <= Rows.Count; i++)
            {
                ParamBase currentRow = Rows[i - 1].GetParamByParamId(
                                            relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).ParamId);
                ParamBase revertWay = Rows[i - 1].GetParamByParamId(
                                            relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1).ParamId);
                ParamBase usePower = Rows[i - 1].GetParamByParamId(
                    relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2).ParamId);
                ParamBase outPutPower = Rows[i - 1].GetParamByParamId(
                                            relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 3).ParamId);

                // Example: with 3 rows where rows 1 and 3 pass this test, result becomes [0, 1,
                // 3].
                if (!currentRow.Value.Equals("1") && !usePower.Value.Equals("1") && outPutPower.Value.Equals("1"))
                {
                    result.Add(i);
                }
            }
            // The flag stays true only when every row qualified: in the example 3 < 4 clears it,
            // so the "0" entry is later left out; with all 3 rows passing, [0, 1, 2, 3] keeps it.
            if(result.Count < Rows.Count + 1)
            {
                isContAllNothing = false;
            }
            SetRRSLocationChannel(result, Rows, relation, revertChannel, isContAllNothing);
            return null;
        }
        /// <summary>
        /// Handles row structure changes; a null args also passes the filter and takes the
        /// initializing path, which keeps the previous selection by key instead of by label.
        /// </summary>
        protected override ICollection<BlockData> AppliedPassivityBlockRule(ICollection<ParamBase> initiativeParamBases, ICollection<BlockData> passivityBlockDatas, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null || passivityBlockDatas == null || relation == null || template == null)
            {
                return null;
            }

            // Any non-null source other than add, insert, delete or batch delete returns here
            // without changes.
            if (args != null && args.Source != UpdateSource.AddRow 
                && args.Source != UpdateSource.InsertRow
                && args.Source != UpdateSource.DeleteRow
                && args.Source != UpdateSource.BatchDeleteRow)
            {
                return null;
            }
            InitiativeParam initiativeParam = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0);
            BlockData initblockData = BlockDataFactory.Instance.FindBlockData(initiativeParam.BlockId, template);
            List<RowItemParam> Rows = initblockData.Table.RowParams.ToList();

            PassivityParam passivityParam = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0);
            BlockData passblockData = BlockDataFactory.Instance.FindBlockData(passivityParam.BlockId, template);
            ParamBase revertChannel = passblockData.GetAllBasicParams().FirstOrDefault(x => x.Id == relation.PassivityParamCollection.FirstOrDefault(m => m.Index == 0).ParamId);
            if (Rows == null || Rows.Count == 0 || revertChannel == null) return null;
            List<int> result = new List<int>();
            bool isContAllNothing=true;
            result.Add(0);
            for (int i = 1; i <= Rows.Count; i++)
            {
                ParamBase currentRow = Rows[i - 1].GetParamByParamId(
                                            relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).ParamId);
                ParamBase revertWay = Rows[i - 1].GetParamByParamId(
                                            relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1).ParamId);
                ParamBase usePower = Rows[i - 1].GetParamByParamId(
                    relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2).ParamId);
                ParamBase outPutPower = Rows[i - 1].GetParamByParamId(
                                            relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 3).ParamId);

                if (!currentRow.Value.Equals("1") && !usePower.Value.Equals("1") && outPutPower.Value.Equals("1"))
                {
                    result.Add(i);
                }
            }
            if(result.Count < Rows.Count + 1)
            {
                isContAllNothing = false;
            }
            if (args == null)
            {
                SetRRSLocationChannel(result, Rows, relation, revertChannel, isContAllNothing, true);
            }
            else if (args.Source == UpdateSource.AddRow)
            {
                SetRRSLocationChannel(result, Rows, relation, revertChannel, isContAllNothing);
            }
            else if (args.Source == UpdateSource.InsertRow)
            {
                SetRRSLocationChannel(result, Rows, relation, revertChannel, isContAllNothing);
            }
            else if (args.Source == UpdateSource.DeleteRow)
            {
                DeleteRowArgs deleteRowArgs = args as DeleteRowArgs;
                // Deletions in other blocks leave the list as it is.
                if (deleteRowArgs.GetBlockId() != initiativeParam.BlockId) return null;
                SetRRSLocationChannel(result, Rows, relation, revertChannel, isContAllNothing);
            }
            else if (args.Source == UpdateSource.BatchDeleteRow)
            {
                BatchDeleteRowArgs batchDeleteRowArgs = args as BatchDeleteRowArgs;
                // Same block check as for single deletions.
                if (batchDeleteRowArgs.GetBlockId() != initiativeParam.BlockId) return null;
                SetRRSLocationChannel(result, Rows, relation, revertChannel, isContAllNothing);
            }
            else if (args.Source == UpdateSource.RowValueChanged)
            {
                RowChangedArgs rowChangedArgs = args as RowChangedArgs;
                if (rowChangedArgs.GetBlockId() != initiativeParam.BlockId) return null;
                SetRRSLocationChannel(result, Rows, relation, revertChannel, isContAllNothing);
            }
            return null;
        }

        /// <summary>
        /// Sorts a copy of the row numbers, leaving the caller's list untouched, and sends it to
        /// SetDicInitialize when Isinitialize is set, otherwise to SetDic; revertChannel becomes
        /// their EmergencyPb.
        /// </summary>
        private void SetRRSLocationChannel(List<int> result, List<RowItemParam> Rows, ComplexLink relation, ParamBase revertChannel, bool isContAllNothing, bool Isinitialize = false)
        {
            List<int> NewResult = new List<int>(result);
            NewResult.Sort(delegate(int m, int n) { return m.CompareTo(n); });
            if (Isinitialize)
            {
                SetDicInitialize(NewResult, Rows, relation, revertChannel, null, isContAllNothing);
            }
            else
            {
                SetDic(NewResult, Rows, relation, revertChannel, null, isContAllNothing);
            }
        }
        /// <summary>
        /// Builds key/label pairs from the row numbers and applies them as the range of
        /// EmergencyPb, keeping its previous Value when that key survives. Keys are distinct
        /// because each row number occurs once.
        /// </summary>
        private void SetDicInitialize(List<int> StorageNum, List<RowItemParam> Rows, ComplexLink relation, ParamBase EmergencyPb, List<RowItemParam> EmergencyRows, bool isContainCurrentChannel)
        {
            Dictionary<string, string> dic = new Dictionary<string, string>();
            string None = LanguagePackage.FindKey("CurrentChanel");
            foreach (int num in StorageNum)
            {
                //如果结果集中载频为具体数值则从行参数中的上行载频获取值
                if (num == 0)
                {
                    // Entry 0 gets the localized current-channel text, but only when the caller
                    // found every row qualifying.
                    if (isContainCurrentChannel)
                        dic.Add(num.ToString(), None);
                }
                else
                {
                    // A row entry is labelled with that row's initiative param at index 1.
                    ParamBase tempPb = Rows[num - 1].GetParamByParamId(
                        relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1).ParamId);
                    dic.Add(num.ToString(), tempPb.Value);
                }
            }
            ////如果没有数据 默认添加为None 65535
            if (dic.Count == 0)
            {
                // The fallback entry keeps the range non-empty, so the reselection below always
                // finds a first key.
                dic.Add("65535", LanguagePackage.FindKey("None"));
            }
            {
                string oldvalue = EmergencyPb.Value;
                EmergencyPb.SetRange(dic, true);
                if (!dic.ContainsKey(oldvalue))
                    EmergencyPb.Value = dic.FirstOrDefault().Key;
            }
        }
        /// <summary>
        /// Builds the same key/label pairs as SetDicInitialize, but keeps the selection by its
        /// displayed label rather than by its key.
        /// </summary>
        private void SetDic(List<int> StorageNum, List<RowItemParam> Rows, ComplexLink relation, ParamBase EmergencyPb, ParamBase LocationInfoRevertPb, bool isContainCurrentChannel)
        {
            Dictionary<string, string> dic = new Dictionary<string, string>();
            string NoneEn = LanguagePackage.FindKey("None");
            string None = LanguagePackage.FindKey("CurrentChanel");
            foreach (int num in StorageNum)
            {
                //如果结果集中载频为具体数值则从行参数中的上行载频获取值
                if (num == 0)
                {
                    if (isContainCurrentChannel)
                        dic.Add(num.ToString(), None);
                }
                else
                {
                    ParamBase tempPb = Rows[num - 1].GetParamByParamId(
                        relation.InitiativeParamCollection.FirstOrDefault(x=>x.Index == 1).ParamId);
                    dic.Add(num.ToString(), tempPb.Value);
                }
            }
            ////如果没有数据 默认添加为None 65535
            if (dic.Count == 0)
            {
                dic.Add("65535", LanguagePackage.FindKey("None"));
            }
            // Matching on UiValue lets the selection follow a row whose number changed: if the old
            // UiValue equals the label now under key "2", Value becomes "2". With no matching
            // label the first entry is chosen, and with repeated labels the first match wins.
            string oldue = EmergencyPb.UiValue;
            EmergencyPb.SetRange(dic, true);
            if (dic.ContainsValue(oldue))
                EmergencyPb.Value = dic.FirstOrDefault(x => x.Value == oldue).Key;
            else
                EmergencyPb.Value = dic.FirstOrDefault().Key;
        }
    }
}
