/*
 * Keeps the allowed range of a per-row identity parameter consistent with the rows it points to,
 * for link type 8010 of the C3System product. AppliedPassivityParamRule filters by update source
 * and finds parameters by their Index in the relation's initiative and passivity collections. It
 * also loads two row tables from the template: the block of passivity entry 2, whose rows are
 * re-ranged, and the block of initiative entry 0, which those rows refer to by position. On load
 * every row is ranged, on row add or batch add only the new rows, and on a dependent value change
 * the edited row is re-ranged and clamped. Ranges are either 0 to 2^n−1, with n read from a
 * referenced row, or the fixed bounds 0–15 and 0–511, written as strings by GetRangeString.
 */
using CommonBase.BaseDefine;
using WELRITO.Config;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using System.Collections.Generic;
using System.Linq;

namespace WELRITO.ComplexRule.LinkRule.MPT
{
    /// <summary>
    /// 1343协议网元接入权限规则
    /// </summary>
    public class MPT1343NetworkAccessAuthorityRule : ComlpexRuleBase
    {
        /// <summary>
        /// 省级
        /// </summary>
        public const string Province = "0";
        /// <summary>
        /// 陆地级
        /// </summary>
        public const string Land = "1";
        /// <summary>
        /// 全局级
        /// </summary>
        public const string Whole = "2";
        /// <summary>
        /// 区域网
        /// </summary>
        public const string RegionNet = "0";
        /// <summary>
        /// 国家网
        /// </summary>
        public const string NationalNet = "1";

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.C3System;
        }

        public override int GetLinkType()
        {
            return 8010;
        }

        /// <summary>
        /// Returns null when a required input is missing, when the update source is not handled, or
        /// on the load path. Otherwise it returns ClassPB, Identity_list_20Flat and NetWorkTypePB,
        /// and any of these may be null if no parameter id matched.
        /// </summary>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            #region 前置检查

            // template is required because both row tables are looked up in it; without it the
            // rule does nothing.
            if (null == initiativeParamBases || null == passivityParamBases ||
                null == relation || null == template)
            {
                return null;
            }
            if (null != args)
            {
                // A null args passes this check and is treated below as the initial load. LoadFile
                // and DataSave pass the filter but match no branch below, so they return the
                // result list without changing any value.
                if (args.Source != UpdateSource.LoadFile && args.Source != UpdateSource.DataSave &&
                    args.Source != UpdateSource.MutualDependValueChanged && args.Source != UpdateSource.AddRow &&
                    args.Source != UpdateSource.BatchAddRow)
                {
                    return null;
                }
            }

            #endregion 前置检查

            #region 获取参数

            // Relation entries are matched by their Index: 0, 1, 3 and 4 on the initiative side
            // and 2 on the passivity side. Every helper reuses the same positions, so a change to
            // the relation layout must be made in all of them.
            var ClassPB = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).ParamId);
            var Identity_list_20Flat = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1).ParamId);
            var NetWorkPB = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 3).ParamId);
            var NetWorkList = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 4).ParamId);


            var Identity_list_20Flat_relation = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0);
            // Rows of the initiative index-0 block are the targets that other rows select through
            // their 1-based initiative index-3 value.
            var CurrIdentity20Flat = BlockDataFactory.Instance.FindBlockData(Identity_list_20Flat_relation.BlockId, template).Table.RowParams.ToList();

            var relation1 = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 2);
            // Rows of the passivity index-2 block carry the identity whose range is set; row-add
            // events from any other block are ignored by comparing against this BlockId.
            var CurrNetWorks = BlockDataFactory.Instance.FindBlockData(relation1.BlockId, template).Table.RowParams.ToList();


            var NetWorkTypePB = passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 2).ParamId);

            var result = new List<ParamBase>() { ClassPB, Identity_list_20Flat, NetWorkTypePB };

            #endregion 获取参数

            #region 业务逻辑

            // A null args is the load path: every row of the passivity block gets its range from
            // scratch, and null is returned instead of the parameter list.
            if (null == args) // 加载时
            {
                if (CurrNetWorks == null)
                {
                    return null;
                }
                InitialSetIdentityRange(CurrNetWorks, CurrIdentity20Flat, relation);
                return null;
            }
            else if (args.Source == UpdateSource.AddRow)
            {
                var tmpAddRowArgs = args as AddRowArgs;
                if (null == tmpAddRowArgs)
                {
                    return null;
                }
                if (tmpAddRowArgs.GetBlockId() != relation1.BlockId)
                    return null;
                // Only the single added row is ranged; existing rows keep their ranges.
                AddSetIdentityRange(tmpAddRowArgs.CurrentRow, CurrIdentity20Flat, relation);
            }
            else if (args.Source == UpdateSource.BatchAddRow)
            {
                var tmpBatchAddRowArgs = args as BatchAddRowArgs;
                if (null == tmpBatchAddRowArgs || tmpBatchAddRowArgs.GetBlockId() != relation1.BlockId)
                    return null;
                // The added rows are the last AddCount rows of the table. For example, with 10
                // rows and AddCount 3, the loop visits indexes 9, 8 and 7.
                int LastIndex = tmpBatchAddRowArgs.CurrentTable.RowParams.Count;
                for (int i = 1; i <= tmpBatchAddRowArgs.AddCount; i++)
                {
                    RowItemParam tmpRow = tmpBatchAddRowArgs.CurrentTable.RowParams[LastIndex - i];
                    AddSetIdentityRange(tmpRow, CurrIdentity20Flat, relation);
                }
            }
            else if (args.Source == UpdateSource.MutualDependValueChanged)
            {
                var tmpRowArgs = args as RowValueChangedArgs;
                if (null == tmpRowArgs)
                {
                    return null;
                }
                // All six parameters are read from the edited row itself, so any of them can be
                // null if the row lacks that parameter id.
                ParamBase IdentityPB = tmpRowArgs.CurrentRow.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).ParamId);
                ParamBase NetWorkIdentityPB = tmpRowArgs.CurrentRow.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1).ParamId);
                ParamBase localPB = tmpRowArgs.CurrentRow.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2).ParamId);
                ParamBase lanPB = tmpRowArgs.CurrentRow.GetParamByParamId(relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 2).ParamId);
                ParamBase accessTypePB = tmpRowArgs.CurrentRow.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 4).ParamId);
                ParamBase accessIndexPB = tmpRowArgs.CurrentRow.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 3).ParamId);
                if (null != IdentityPB && null != NetWorkIdentityPB)
                {
                    if (CurrNetWorks == null)
                    {
                        return null;
                    }
                    // When the edited parameter is one of the pair and the network identity value
                    // is below the identity value, the edited parameter is assigned the changed
                    // value again. Both values are parsed as int, so both must hold numbers.
                    if (tmpRowArgs.ParamId == NetWorkIdentityPB.Id && int.Parse(NetWorkIdentityPB.Value) < int.Parse(IdentityPB.Value))
                    {
                        NetWorkIdentityPB.Value = tmpRowArgs.ChangedValue;
                    }
                    if (tmpRowArgs.ParamId == IdentityPB.Id && int.Parse(NetWorkIdentityPB.Value) < int.Parse(IdentityPB.Value))
                    {
                        IdentityPB.Value = tmpRowArgs.ChangedValue;
                    }
                }
                if (null != accessIndexPB)
                {
                    // The position is 1-based: value 2 selects CurrIdentity20Flat[1]. It must be
                    // between 1 and the row count of the index-0 block.
                    int CurrentNetwork = int.Parse(accessIndexPB.Value);
                    var CurrentRow = CurrIdentity20Flat[CurrentNetwork - 1];
                    if (CurrentRow == null)
                    {
                        return null;
                    }
                    ParamBase CurrIdentity = CurrentRow.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1).ParamId);
                    ParamBase CurrClass = CurrentRow.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).ParamId);
                    ParamBase CurrNetworkType = CurrentRow.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2).ParamId);
                    // Changing the access type first resets the identity to "0", so a value that
                    // was valid under the old type is not carried over, and then applies the new
                    // range.
                    if (null != accessTypePB && null != lanPB && tmpRowArgs.ParamId == accessTypePB.Id)
                    {
                        lanPB.Value = "0";
                        // accessTypePB is passed as the class argument. Its values "0", "1" and
                        // "2" equal Province, Land and Whole, so each value picks the same formula
                        // here as RegionNet, NationalNet and Whole do in InitialSetIdentityRange.
                        EditAccessSetIdentityRange(accessTypePB, lanPB, CurrClass, CurrIdentity, CurrNetworkType);
                    }

                    if (tmpRowArgs.ParamId == accessIndexPB.Id)
                    {
                        // Changing only the position keeps the current identity and re-ranges it
                        // against the newly selected row, clamping it if it no longer fits.
                        EditAccessSetIdentityRange(accessTypePB, lanPB, CurrClass, CurrIdentity, CurrNetworkType);
                    }
                }
            }
            return result;

            #endregion 业务逻辑
        }

        /// <summary>
        /// Takes the exponent from the first row of the index-0 block, whatever position the new
        /// row holds. Only the RegionNet access type ("0") is handled; other types leave the range
        /// as it was.
        /// </summary>
        private void AddSetIdentityRange(RowItemParam row, List<RowItemParam> currNetWorkRows, ComplexLink relation)
        {
            ParamBase accessPB = row.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 4).ParamId);
            ParamBase lanPB = row.GetParamByParamId(relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 2).ParamId);
            RowItemParam currRow = currNetWorkRows[0];
            if (currRow == null)
            {
                return;
            }
            ParamBase classPB = currRow.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).ParamId);
            if (accessPB.Value.Equals(RegionNet))
            {
                // For example, a class value "3" gives 2^3 = 8 and the range
                // "RAM:[0,7],UI:[0,7],Step:1".
                int nLevel = (int)System.Math.Pow(2, int.Parse(classPB.Value));
                SetParamBaseRangeService(lanPB, GetRangeString(0, nLevel - 1));
            }
        }

        /// <summary>
        /// Sets the range on every row without clamping existing values. Each row's initiative
        /// index-3 value selects its referenced row by 1-based position.
        /// </summary>
        private void InitialSetIdentityRange(List<RowItemParam> currAccessRows, List<RowItemParam> currNetWorkRows, ComplexLink relation)
        {
            foreach (var item in currAccessRows)
            {
                ParamBase accessTypePB = item.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 4).ParamId);
                ParamBase accessIndexPB = item.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 3).ParamId);
                ParamBase lanPB = item.GetParamByParamId(relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 2).ParamId);
                int accessIndex = int.Parse(accessIndexPB.Value);
                var CurrNetworkRow = currNetWorkRows[accessIndex - 1];
                if (CurrNetworkRow != null)
                {
                    ParamBase CurrIdentity = CurrNetworkRow.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1).ParamId);
                    ParamBase CurrClass = CurrNetworkRow.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).ParamId);
                    ParamBase CurrentNetworkType1343 = CurrNetworkRow.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2).ParamId);

                    // Access type "0" takes its exponent from the referenced row's initiative
                    // index-0 value.
                    if (accessTypePB.Value.Equals(RegionNet))
                    {
                        int range = (int)System.Math.Pow(2, int.Parse(CurrClass.Value));
                        SetParamBaseRangeService(lanPB, GetRangeString(0, range - 1));
                    }
                    else if (accessTypePB.Value.Equals(NationalNet))
                    {
                        // Access type "1" takes its exponent from the referenced row's initiative
                        // index-1 value. For example, "4" gives 0–15.
                        int range = (int)System.Math.Pow(2, int.Parse(CurrIdentity.Value));
                        SetParamBaseRangeService(lanPB, GetRangeString(0, range - 1));
                    }
                    else if (accessTypePB.Value.Equals(Whole))
                    {
                        // Access type "2" ignores exponents and uses a fixed range chosen by the
                        // referenced row's network type: 0–15 for "0" and 0–511 for "1". Any other
                        // network type leaves the range unchanged.
                        if (CurrentNetworkType1343.Value.Equals(RegionNet))//区域网
                        {
                            SetParamBaseRangeService(lanPB, GetRangeString(0, 15));
                        }
                        else if (CurrentNetworkType1343.Value.Equals(NationalNet))
                        {
                            SetParamBaseRangeService(lanPB, GetRangeString(0, 511));
                        }
                    }
                }
            }
        }

        private void EditNetSetIdentityRange(List<RowItemParam> currAccessRows, ParamBase IdentityPB, ParamBase NetWorkPB, List<RowItemParam> currNetWorkRows, RowItemParam CurrentRow, ParamBase ClassPB, ParamBase NetworkType, ComplexLink relation)
        {
            ParamBase CurrIdentity = CurrentRow.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).ParamId);
            ParamBase CurrNetworkIdentity = CurrentRow.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1).ParamId);
            foreach (var Access in currAccessRows)
            {
                var Identity = Access.GetParamByParamId(IdentityPB.Id);
                int IdentityValue = int.Parse(Identity.Value);
                var NetWorkErro = Access.GetParamByParamId(NetWorkPB.Id).Value;
                currNetWorkRows.IndexOf(CurrentRow);
                if (Access.GetParamByParamId(NetWorkPB.Id).Value.Equals((currNetWorkRows.IndexOf(CurrentRow) + 1).ToString()))
                {
                    if (Access.GetParamByParamId(ClassPB.Id).Value.Equals(Whole))
                    {
                        if (NetworkType.Value.Equals(NationalNet))
                        {
                            SetParamBaseRangeService(Identity, GetRangeString(0, 511));
                            if (IdentityValue > 511 || IdentityValue < 0)
                            {
                                Identity.Value = "511";
                            }
                        }
                        else if (NetworkType.Value.Equals(RegionNet))
                        {
                            SetParamBaseRangeService(Identity, GetRangeString(0, 15));
                            if (IdentityValue > 15 || IdentityValue < 0)
                            {
                                Identity.Value = "15";
                            }
                        }
                    }
                    else if (Access.GetParamByParamId(ClassPB.Id).Value.Equals(Province))
                    {
                        int ClassNum = (int)System.Math.Pow(2, int.Parse(CurrIdentity.Value));
                        SetParamBaseRangeService(Identity, GetRangeString(0, ClassNum - 1));
                        if (IdentityValue >= ClassNum)
                        {
                            Identity.Value = (ClassNum - 1).ToString();
                        }
                    }
                    else if (Access.GetParamByParamId(ClassPB.Id).Value.Equals(Land))
                    {
                        int IdentiyNum = (int)System.Math.Pow(2, int.Parse(CurrNetworkIdentity.Value));
                        SetParamBaseRangeService(Identity, GetRangeString(0, IdentiyNum - 1));
                        if (IdentityValue >= IdentiyNum)
                        {
                            Identity.Value = (IdentiyNum - 1).ToString();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sets Identity's range from the referenced row's values, then pulls a value that no
        /// longer fits back inside the range. Identity.Value is parsed as int, so it must hold a
        /// number.
        /// </summary>
        private void EditAccessSetIdentityRange(ParamBase Class, ParamBase Identity, ParamBase CorrespondingLZ, ParamBase CorrespondingLA, ParamBase CorrespondingNetworkType)
        {
            if (Class.Value.Equals(Province))//省
            {
                // For example, CorrespondingLZ "4" gives 16, so the range is 0–15 and a current
                // value of 20 becomes "15".
                int Range = (int)System.Math.Pow(2, int.Parse(CorrespondingLZ.Value));
                SetParamBaseRangeService(Identity, GetRangeString(0, Range - 1));
                if (int.Parse(Identity.Value) >= Range)
                {
                    Identity.Value = (Range - 1).ToString();
                }
            }
            else if (Class.Value.Equals(Land))//陆地
            {
                // Same as the Province case, except that the exponent comes from CorrespondingLA.
                int Range = (int)System.Math.Pow(2, int.Parse(CorrespondingLA.Value));
                SetParamBaseRangeService(Identity, GetRangeString(0, Range - 1));
                if (int.Parse(Identity.Value) >= Range)
                {
                    Identity.Value = (Range - 1).ToString();
                }
            }
            else if (Class.Value.Equals(Whole))//全局
            {
                // For RegionNet only values above 15 are changed, and they become 15. For
                // NationalNet any value outside 0–511, negatives included, becomes 511.
                if (CorrespondingNetworkType.Value.Equals(RegionNet))//区域
                {
                    SetParamBaseRangeService(Identity, GetRangeString(0, 15));
                    if (int.Parse(Identity.Value) > 15)
                    {
                        Identity.Value = "15";
                    }
                }
                else if (CorrespondingNetworkType.Value.Equals(NationalNet))//国家
                {
                    SetParamBaseRangeService(Identity, GetRangeString(0, 511));
                    if (int.Parse(Identity.Value) > 511 || int.Parse(Identity.Value) < 0)
                    {
                        Identity.Value = "511";
                    }
                }
            }
        }

        /// <summary>
        /// 设置参数范围服务
        /// </summary>
        /// <param name="paramBase">参数</param>
        /// <param name="range">范围</param>
        private void SetParamBaseRangeService(ParamBase paramBase, string range)
        {
            // A missing parameter or range string makes this a no-op, so callers can pass
            // parameters that were not found in the row.
            if (null == paramBase || null == range)
            {
                return;
            }

            paramBase.SetRange(range, true);
        }

        /// <summary>
        /// 获取范围字符串
        /// </summary>
        /// <param name="min">数据最小范围</param>
        /// <param name="max">数据最大范围</param>
        /// <param name="uiMin">UI上显示最小范围</param>
        /// <param name="uiMax">UI上显示最大范围</param>
        /// <returns></returns>
        private string GetRangeString(int min, int max, string uiMin = null, string uiMax = null)
        {
            // When either UI bound is missing, the UI bounds repeat the data bounds:
            // GetRangeString(0, 15) yields "RAM:[0,15],UI:[0,15],Step:1". Every call in this class
            // passes only min and max.
            if (null == uiMin || null == uiMax)
            {
                return string.Format("RAM:[{0},{1}],UI:[{2},{3}],Step:1", min, max, min, max);
            }
            // Explicit UI bounds change only the displayed range; the RAM bounds still come from
            // min and max.
            return string.Format("RAM:[{0},{1}],UI:[{2},{3}],Step:1", min, max, uiMin, uiMax);
        }
    }
}
