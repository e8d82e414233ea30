/*
 * Keeps the option list of one passive parameter in step with a channel table, where each table
 * row stands for a storage number. Both rule entry points collect the 1-based numbers of rows
 * whose initiative params at indexes 0 and 2 are not "1" and whose index 3 param is "1". They add
 * 0 for the current channel and pass the list to SetRRSLocationChannel. That method sorts a copy
 * of the list and calls SetDicInitialize when the block rule runs without args, or SetDic
 * otherwise. Both of these set the new range and then choose a value that the range still holds.
 * Neither entry point returns data; the only effect is on the passive param.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using CommonBase.BaseDefine;
using DotNet.Language;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;

namespace WELRITO.ComplexRule
{
    internal class DigitalRevertChannelRule : ComlpexRuleBase
    {
        public override LinkProductType GetProdcutType()
        {
            //数字类型
            return LinkProductType.GM339D_H2;
        }
        public override int GetLinkType()
        {//数字回切规则
            return 2051;
        }
        /// <summary>
        /// Handles only row edits; add and delete events go through AppliedPassivityBlockRule. It
        /// always returns null, so the base class has no passive params to apply afterwards.
        /// </summary>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases,
             ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null
                    || passivityParamBases == null
                    || relation == null || template == null)
            {
                return null;
            }
            //只有行变化时，才用应用规则
            if (args == null || args.Source != UpdateSource.RowChanged)
            {
                return null;
            }


            //无人值守即紧急切换通道参数
            InitiativeParam revert = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0);
            // The channel table is the block that holds the initiative param at Index 0, and its
            // rows are read from the table template for this call.
            var rows = BlockDataFactory.Instance.FindBlockData(revert.BlockId, template).Table.RowParams.ToList();
            PassivityParam emergencyParam = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0);
            // The target param is found among all basic params of the passive block by the ParamId
            // of passive entry 0.
            var emergencyPb = BlockDataFactory.Instance.FindBlockData(emergencyParam.BlockId, template).GetAllBasicParams().FirstOrDefault(x => x.Id == relation.PassivityParamCollection.FirstOrDefault(m => m.Index == 0).ParamId);
            // An empty channel table or a missing target param leaves the target's range
            // untouched.
            if (rows == null || rows.Count == 0 || emergencyPb == null)
            {
                return null;
            }
            //获取行存储号参数为1的存储号
            List<int> result = new List<int>();
            bool isContainCurrentChannel = true;
            // Storage number 0 always comes first and stands for the current channel; row numbers
            // start at 1, so row i is read as rows[i - 1].
            result.Add(0);
            for (int i = 1; i <= rows.Count; i++)
            {
                var p1 = rows[i - 1].GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).ParamId);
                var p2 = rows[i - 1].GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1).ParamId);
                var p3 = rows[i - 1].GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2).ParamId);
                var p4 = rows[i - 1].GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 3).ParamId);
                // Worked example: when p1 is "0", p3 is "0" and p4 is "1", the row's number is
                // added; a "1" in p1 or p3, or any other p4, leaves it out.
                if (!p1.Value.Equals("1") && !p3.Value.Equals("1") && p4.Value.Equals("1"))
                {
                    result.Add(i);
                }
            }
            // result holds 0 plus one number per qualifying row, so a count below rows.Count + 1
            // means at least one row failed. Example: with 3 rows where only rows 1 and 3 qualify,
            // result is [0,1,3] and the current channel option is dropped.
            if (result.Count < (rows.Count + 1) )
            {
                isContainCurrentChannel = false;
            }
            SetRRSLocationChannel(result, rows, relation, emergencyPb,isContainCurrentChannel);
            return null;//不用再次进入应用主被动参数范围中
        }

        /// <summary>
        /// Rebuilds the same range after rows are added or deleted, or at initialization when args
        /// is null. Any other source returns before any work is done.
        /// </summary>
        protected override ICollection<BlockData> AppliedPassivityBlockRule(ICollection<ParamBase> initiativeParamBases,
            ICollection<BlockData> passivityBlockDatas, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null
                    || passivityBlockDatas == null
                    || relation == null || template == null)
            {
                return null;
            }
            if (args != null && (args.Source != UpdateSource.AddRow && args.Source != UpdateSource.DeleteRow
                && args.Source != UpdateSource.BatchAddRow && args.Source != UpdateSource.BatchDeleteRow))
            {
                return null;
            }

            //无人值守即紧急切换通道参数
            InitiativeParam revert = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0);
            var rows = BlockDataFactory.Instance.FindBlockData(revert.BlockId, template).Table.RowParams.ToList();
            bool isContainCurrentChannel = true;
            PassivityParam emergencyParam = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0);
            var emergencyPb = BlockDataFactory.Instance.FindBlockData(emergencyParam.BlockId, template).GetAllBasicParams().FirstOrDefault(x => x.Id == relation.PassivityParamCollection.FirstOrDefault(m => m.Index == 0).ParamId);
            if (rows == null || rows.Count == 0 || emergencyPb == null)
            {
                return null;
            }
            //获取行存储号参数为1的存储号
            List<int> result = new List<int>();
            result.Add(0);
            for (int i = 1; i <= rows.Count; i++)
            {
                var p1 = rows[i - 1].GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).ParamId);
                var p2 = rows[i - 1].GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1).ParamId);
                var p3 = rows[i - 1].GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2).ParamId);
                var p4 = rows[i - 1].GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 3).ParamId);
                if (!p1.Value.Equals("1") && !p3.Value.Equals("1") && p4.Value.Equals("1"))
                {
                    result.Add(i);
                }
            }
            if (result.Count < (rows.Count + 1) )
            {
                isContainCurrentChannel = false;
            }
            // A null args means initialization, so the stored value is kept by key instead of
            // being matched again by its displayed text.
            if (args == null)
            {
                SetRRSLocationChannel(result, rows, relation, emergencyPb, isContainCurrentChannel, true);
            }
            else
            {
                // Added rows are handled whatever block they belong to.
                if (args.Source == UpdateSource.AddRow)
                {
                    SetRRSLocationChannel(result, rows, relation, emergencyPb, isContainCurrentChannel);
                }
                else if (args.Source == UpdateSource.DeleteRow)
                {
                    // A deletion counts only when it came from the channel table's block;
                    // deletions in other blocks leave the range as it is.
                    var xargs = args as DeleteRowArgs;
                    if (xargs.GetBlockId() != revert.BlockId)
                    {
                        return null;
                    }
                    SetRRSLocationChannel(result, rows, relation, emergencyPb, isContainCurrentChannel);
                }
                else if (args.Source == UpdateSource.BatchAddRow)
                {
                    SetRRSLocationChannel(result, rows, relation, emergencyPb, isContainCurrentChannel);
                }
                else if (args.Source == UpdateSource.BatchDeleteRow)
                {
                    var xargs = args as BatchDeleteRowArgs;
                    if (xargs.GetBlockId() != revert.BlockId)
                    {
                        return null;
                    }
                    SetRRSLocationChannel(result, rows, relation, emergencyPb, isContainCurrentChannel);
                }
                else if (args.Source == UpdateSource.RowChanged)
                {
                    var xargs = args as RowChangedArgs;
                    if (xargs.GetBlockId() != revert.BlockId)
                    {
                        return null;
                    }
                    SetRRSLocationChannel(result, rows, relation, emergencyPb, isContainCurrentChannel);
                }

            }

            return null;
        }
        /// <summary>
        /// 设置RRS的位置信息的切换到的存储号
        /// </summary>
        /// <param name="result">存储好</param>
        /// <param name="Rows">RRS通道</param>
        /// <param name="relation">复杂规则</param>
        /// <param name="revertChannel">RRS的位置信息里面的切换存储号</param>
        private void SetRRSLocationChannel(List<int> result, List<RowItemParam> Rows, ComplexLink relation, ParamBase revertChannel, bool isContainCurrentChannel, bool Isinitialize = false)
        {
            // The copy is sorted in ascending order so the options follow storage number order.
            List<int> StorageNum = new List<int>(result);
            //将存储号从小到大排列
            StorageNum.Sort(new Comparison<int>(delegate (int m, int n) { return m.CompareTo(n); }));

            if (Isinitialize)
            {
                SetDicInitialize(StorageNum, Rows, relation, revertChannel, null, isContainCurrentChannel);
            }
            else
            {
                SetDic(StorageNum, Rows, relation, revertChannel, null, isContainCurrentChannel);
            }
        }


        /// <summary>
        /// 表初始化时使用（发生变化时就不使用）
        /// </summary>
        /// <param name="StorageNum">存储号</param>
        /// <param name="Rows">RRS通道</param>
        /// <param name="relation">复杂规则</param>
        /// <param name="EmergencyPb">无人值守-紧急切换通道</param>
        /// <param name="EmergencyRows">无人值守-紧急切换通道列表</param>
        private void SetDicInitialize(List<int> StorageNum, List<RowItemParam> Rows, ComplexLink relation, ParamBase EmergencyPb,
             List<RowItemParam> EmergencyRows, bool isContainCurrentChannel)
        {
            // Keys are storage numbers as text and values are their display labels; keys cannot
            // repeat because each storage number occurs once.
            Dictionary<string, string> dic = new Dictionary<string, string>();

            string CurrentChanel = LanguagePackage.FindKey("CurrentChanel");
            foreach (int storageNum in StorageNum)
            {
                if (storageNum == 0)
                {
                    if (isContainCurrentChannel)
                    {
                        dic.Add(storageNum.ToString(), CurrentChanel);
                    }
                    continue;
                }
                // The label for a storage number is the index 1 initiative param of that row.
                var p = Rows[storageNum - 1].GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1).ParamId);
                dic.Add(storageNum.ToString(), p.Value);
            }

            if (dic.Count == 0)
            {
                // When no option is left, the single key "65535" with the None label keeps the
                // range from being empty.
                dic.Add("65535", LanguagePackage.FindKey("None"));
            }
            // The stored value (a key) is read before the range is replaced, so it can be checked
            // against the new keys.
            string emPbText = EmergencyPb.Value;
            EmergencyPb.SetRange(dic);

            if (!dic.ContainsKey(emPbText))
            {
                // Example: if the value was "3" and row 3 no longer qualifies, the value moves to
                // the first key enumerated, such as "0" or "1".
                EmergencyPb.Value = dic.FirstOrDefault().Key;
            }
        }

        /// <summary>
        /// 设置RRS的位置信息的切换到的存储号
        /// </summary>
        /// <param name="StorageNum">存储好</param>
        /// <param name="Rows">RRS通道</param>
        /// <param name="relation">复杂规则</param>
        /// <param name="EmergencyPb">无人值守-紧急切换通道</param>
        /// <param name="LocationInfoRevertPb">RRC位置信息里面的切换到的存储号</param>
        private void SetDic(List<int> StorageNum, List<RowItemParam> Rows, ComplexLink relation, ParamBase EmergencyPb, ParamBase LocationInfoRevertPb, bool isContainCurrentChannel)
        {
            Dictionary<string, string> dic = new Dictionary<string, string>();
            var none = LanguagePackage.FindKey("None");
            string CurrentChanel = LanguagePackage.FindKey("CurrentChanel");
            foreach (int storageNum in StorageNum)
            {
                if (storageNum == 0)
                {
                    if (isContainCurrentChannel)
                    {
                        dic.Add(storageNum.ToString(), CurrentChanel);
                    }
                    continue;
                }
                var p = Rows[storageNum - 1].GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1).ParamId);
                dic.Add(storageNum.ToString(), p.Value);
            }

            if (dic.Count == 0)
            {
                dic.Add("65535", LanguagePackage.FindKey("None"));
            }
            // After rows are added or deleted the storage numbers shift, so the shown label is
            // kept rather than the old key; it is read before SetRange replaces the options.
            string emPbText = EmergencyPb.UiValue;

            EmergencyPb.SetRange(dic);

            if (dic.ContainsValue(emPbText))
            {
                // Worked example: the label on row 2 is selected and row 1 is deleted; that row is
                // now number 1, so the value becomes "1". If two rows share a label, the first key
                // found wins.
                EmergencyPb.Value = dic.FirstOrDefault(x => x.Value == emPbText).Key;
            }
            else
            {
                // Falls back to the first entry enumerated when the old label is gone.
                EmergencyPb.Value = dic.FirstOrDefault().Key;
            }

        }

    }
}
