/*
 * Keeps the network-reference parameters of two passive blocks, an LAI block and a region-range
 * block, consistent with the rows of the initiative network block. With no event arguments it sets
 * each reference's choices to the numbers 1..N of the current network rows. On single or batch row
 * additions it refreshes those choices. On deletions from the network block it also renumbers
 * references above the deleted rows, and resets references to a deleted row to network 1 with
 * default values. For reset LAI rows, EditNetSetIdentityRange rebuilds the code range from the
 * first network row; all edits act in place on block data from BlockDataFactory.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommonBase.BaseDefine;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;

namespace WELRITO.ComplexRule.LinkRule.MPT
{
    /// <summary>
    /// 无线网络定义（MPT1343）
    /// </summary>
    public class MPT1343NetworkChangedRule : ComlpexRuleBase
    {
        /// <summary>
        /// Scope codes held in an LAI row's scope parameter (passive entry 1): Province and Land
        /// size the code range from a bit length, Whole uses fixed limits.
        /// </summary>
        public const string Province = "0";

        public const string Land = "1";

        public const string Whole = "2";

        /// <summary>
        /// Network-type codes read from the network row's national-net parameter; they only matter
        /// when the scope is Whole.
        /// </summary>
        public const string RegionNet = "0";

        public const string NationalNet = "1";

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.MPT1343Command;
        }

        public override int GetLinkType()
        {
            return (int)LTEGlobalLinkType.LteNetworkChanged;
        }

        /// <summary>
        /// Returns null for null or empty inputs, for events other than single or batch add or
        /// delete, for deletions from any block but the network block, for additions to unrelated
        /// blocks, and after the initial setup when args is null. All other cases return
        /// passivityBlockDatas as given.
        /// </summary>
        protected override ICollection<BlockData> AppliedPassivityBlockRule(ICollection<ParamBase> initiativeParamBases, ICollection<BlockData> passivityBlockDatas, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null  || passivityBlockDatas == null  || relation == null || !initiativeParamBases.Any() || !passivityBlockDatas.Any())
            {
                return null;
            }
            if (args != null)
            {
                if (args.Source != UpdateSource.AddRow
                    && args.Source != UpdateSource.BatchAddRow
                    && args.Source != UpdateSource.DeleteRow
                    && args.Source != UpdateSource.BatchDeleteRow)
                { return null; }
            }
            // Initiative entry 0 is the network block whose row count drives everything; passive
            // entries 0 and 3 are the LAI and region-range blocks, whose reference parameters
            // point at a network by 1-based number.
            InitiativeParam initiative = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0);  //网络
            InitiativeParam initiative2 = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2);  //全国网
            List<RowItemParam> currNetWorkRows = BlockDataFactory.Instance.FindBlockData(initiative.BlockId, template).Table.RowParams.ToList();
            PassivityBlock passivity = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 0);   //LAI
            PassivityBlock passivity2 = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 1);  //本网/陆地
            PassivityBlock passivity3 = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 2);  //属性
            BlockData blockdata = BlockDataFactory.Instance.FindBlockData(passivity.BlockId, template);
            List<RowItemParam> currAccessRows = blockdata.Table.RowParams.ToList();
            // The block's DataTemplate row is added to the list so it receives the same range and
            // renumbering as the real rows; the region-range block gets the same treatment below.
            currAccessRows.Add(blockdata.Table.DataTemplate);
            PassivityBlock passivity4 = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 3);  //区域范围
            BlockData blockdata1 = BlockDataFactory.Instance.FindBlockData(passivity4.BlockId, template);
            List<RowItemParam> currNetRows = blockdata1.Table.RowParams.ToList();
            currNetRows.Add(blockdata1.Table.DataTemplate);
            // Passive entries 6, 4 and 5 are read on region-range rows and reset when their
            // network disappears; passive entry 2 is the LAI row's code parameter.
            PassivityBlock passivity5 = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 6);  //是否为全国网
            PassivityBlock passivity6 = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 4);  //网络类型-制式频带
            PassivityBlock passivity7 = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 5);  //网络类型-制式序号
            
            if (currAccessRows == null || currNetWorkRows == null || currNetRows == null)
            {
                return null;
            }
            //初始化辨识范围
            Dictionary<string, string> range = new Dictionary<string, string>();
            for (int i = 1; i <= currNetWorkRows.Count; i++)
            {
                range.Add(i.ToString(), i.ToString());
            }
            int NetWorkValue = 0;

            // Without event arguments the ranges are only initialised, and null is returned.
            if (args == null)
            {
                foreach (RowItemParam CurrAccessRow in currAccessRows)
                {
                    CurrAccessRow.GetParamByParamId(passivity.ParamId).SetRange(range, true);
                }
                foreach (RowItemParam CurrNetRow in currNetRows)
                {
                    CurrNetRow.GetParamByParamId(passivity4.ParamId).SetRange(range, true);
                }
                return null;
            }
            
            if (args.Source == UpdateSource.DeleteRow)
            {
                // DeletedIndex is 0-based while stored references are 1-based, hence the +1 in the
                // comparisons below.
                DeleteRowArgs arg = (args as DeleteRowArgs);

                if (args.GetBlockId() != initiative.BlockId)
                {
                    return null;
                }
                foreach (RowItemParam CurrAccessRow in currAccessRows)
                {
                    ParamBase accessValue = CurrAccessRow.GetParamByParamId(passivity.ParamId);

                    ParamBase accessNet = CurrAccessRow.GetParamByParamId(passivity3.ParamId);

                    accessValue.SetRange(range, true);

                    // Deleting index 1 (network "2"): a row holding "2" is reset to "1", a row
                    // holding "3" becomes "2", and "1" is kept.
                    if (accessValue.Value.Equals((arg.DeletedIndex + 1).ToString()))
                    {
                        // A reset LAI row points at network 1 with its code parameter set to "0",
                        // and its code range is then rebuilt from the first network row; "0" fits
                        // every range that method can set.
                        accessValue.Value = "1";
                        accessNet.Value = "0";
                        //设置范围
                        EditNetSetIdentityRange(CurrAccessRow, currNetWorkRows[0], relation);
                    }
                    else if (int.Parse(accessValue.Value) > arg.DeletedIndex + 1)
                    {
                        accessValue.Value = (int.Parse(accessValue.Value) - 1).ToString();
                    }
                }
                foreach (RowItemParam currNetRow in currNetRows)
                {
                    ParamBase currNetValue = currNetRow.GetParamByParamId(passivity4.ParamId);

                    ParamBase isNational = currNetRow.GetParamByParamId(passivity5.ParamId);

                    ParamBase netCode = currNetRow.GetParamByParamId(passivity6.ParamId);

                    ParamBase netCodeContinue = currNetRow.GetParamByParamId(passivity7.ParamId);

                    currNetValue.SetRange(range, true);

                    if (currNetValue.Value.Equals((arg.DeletedIndex + 1).ToString()))
                    {
                        // A region-range row whose network is gone is pointed at network 1, with
                        // the national-net flag set to "1" and both type parameters set to "0".
                        currNetValue.Value = "1";
                        isNational.Value = "1";
                        netCode.Value = "0";
                        netCodeContinue.Value = "0";
                    }
                    else if (int.Parse(currNetValue.Value) > arg.DeletedIndex + 1)
                    {
                        currNetValue.Value = (int.Parse(currNetValue.Value) - 1).ToString();
                    }
                }
            }
            if (args.Source == UpdateSource.BatchDeleteRow)
            {
                BatchDeleteRowArgs arg = (args as BatchDeleteRowArgs);

                if (args.GetBlockId() != initiative.BlockId)
                {
                    return null;
                }
                foreach (RowItemParam CurrAccessRow in currAccessRows)
                {

                    ParamBase accessValue = CurrAccessRow.GetParamByParamId(passivity.ParamId);

                    // The value is read before the range is applied, and this number is reused for
                    // the match and the shift below.
                    NetWorkValue = int.Parse(accessValue.Value);

                    ParamBase accessNet = CurrAccessRow.GetParamByParamId(passivity3.ParamId);

                    accessValue.SetRange(range, true);

                    // DeletedIndexs are 0-based; a reference to any deleted row is reset exactly
                    // as in the single-delete case.
                    if (arg.DeletedIndexs.Any(x => x + 1 == NetWorkValue))
                    {
                        accessValue.Value = "1";
                        accessNet.Value = "0";
                        EditNetSetIdentityRange(CurrAccessRow, currNetWorkRows[0], relation);
                    }
                    else
                    {
                        // Otherwise the value drops by the number of deleted rows before it:
                        // deleting indexes {0, 2} turns "4" into "2" and "2" into "1".
                        int i = arg.DeletedIndexs.Where(x => x < NetWorkValue - 1).Count();
                        accessValue.Value = (int.Parse(accessValue.Value) - i).ToString();
                    }
                }
                foreach (RowItemParam currNetRow in currNetRows)
                {
                    ParamBase currNetValue = currNetRow.GetParamByParamId(passivity4.ParamId);

                    ParamBase isNational = currNetRow.GetParamByParamId(passivity5.ParamId);

                    ParamBase netCode = currNetRow.GetParamByParamId(passivity6.ParamId);

                    ParamBase netCodeContinue = currNetRow.GetParamByParamId(passivity7.ParamId);

                    NetWorkValue = int.Parse(currNetValue.Value);

                    currNetValue.SetRange(range, true);

                    // Same reset and shift as for the LAI rows, using the region-range defaults.
                    if (arg.DeletedIndexs.Any(x => x + 1 == NetWorkValue))
                    {
                        currNetValue.Value = "1";
                        isNational.Value = "1";
                        netCode.Value = "0";
                        netCodeContinue.Value = "0";
                    }
                    else
                    {
                        int i = arg.DeletedIndexs.Where(x => x < NetWorkValue - 1).Count();
                        currNetValue.Value = (int.Parse(currNetValue.Value) - i).ToString();
                    }
                }
            }
            if (args.Source == UpdateSource.AddRow)
            {
                AddRowArgs arg = (args as AddRowArgs);
                // A row added to the LAI or region-range block only needs its own reference range.
                // A row added to the network block widens the range on every LAI and region-range
                // row, template rows included.
                if(arg.GetBlockId() == passivity.BlockId)   //辨识（LAI）
                {
                    //修改当前行的辨识
                    arg.CurrentRow.GetParamByParamId(passivity.ParamId).SetRange(range, true);
                }
                else if (arg.GetBlockId() == passivity4.BlockId)  //区域范围
                {
                    //修改当前行的区域范围辨识
                    arg.CurrentRow.GetParamByParamId(passivity4.ParamId).SetRange(range, true);
                }
                else if (arg.GetBlockId() == initiative.BlockId)  //网路
                {
                    //修改LAI
                    foreach (RowItemParam currAccessRow in currAccessRows)
                    {
                        currAccessRow.GetParamByParamId(passivity.ParamId).SetRange(range, true);
                    }
                    //修改区域范围辨识
                    foreach (RowItemParam currNetRow in currNetRows)
                    {
                        currNetRow.GetParamByParamId(passivity4.ParamId).SetRange(range, true);
                    }
                }
                else
                {
                    // Additions to any other block return null.
                    return null;
                }

            }
            if (args.Source == UpdateSource.BatchAddRow)
            {
                BatchAddRowArgs arg = (args as BatchAddRowArgs);
                // For batch additions the three blocks are treated alike, and every reference
                // range is refreshed.
                if (arg.GetBlockId() == passivity.BlockId || arg.GetBlockId() == initiative.BlockId || arg.GetBlockId() == passivity4.BlockId)   //辨识（LAI，网络,区域范围辨识）
                {
                    foreach (RowItemParam currAccessRow in currAccessRows)
                    {
                        currAccessRow.GetParamByParamId(passivity.ParamId).SetRange(range, true);
                    }
                    foreach (RowItemParam currNetRow in currNetRows)
                    {
                        currNetRow.GetParamByParamId(passivity4.ParamId).SetRange(range, true);
                    }
                }
                else
                {
                    return null;
                }

            }
            return passivityBlockDatas;
        }
        /// <summary>
        /// Sets the allowed range of an LAI row's code parameter (passive entry 2) from the row's
        /// scope (passive entry 1) and the given network row. Whole scope gets fixed limits chosen
        /// by the national-net flag; the other scopes get 2 to the power of one of the two bit
        /// lengths. Only the range is set; the stored value is not changed.
        /// </summary>
        private void EditNetSetIdentityRange(RowItemParam row, RowItemParam CurrentRow, ComplexLink relation)
        {
            //需要修改的
            ParamBase netCode = CurrentRow.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).ParamId);

            ParamBase netCodeContinue = CurrentRow.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1).ParamId);

            ParamBase isNationalNet = CurrentRow.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2).ParamId);  //是否为全国网
            //不需要修改的辨识读取
            int index = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 2).ParamId;

            // This local Land holds a parameter id and hides the Land constant, which is why the
            // Land branch below names the constant through the class.
            int Land = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 1).ParamId;


            ParamBase accessCode = row.GetParamByParamId(index);

            int accessCodeValue = int.Parse(accessCode.Value);

            if (row.GetParamByParamId(Land).Value.Equals(Whole))
            {
                // With Whole scope, a national flag of "1" allows 0..511 and "0" allows 0..15; any
                // other flag leaves the range as it was.
                if (isNationalNet.Value.Equals(NationalNet))
                {
                    SetParamBaseRangeService(accessCode, GetRangeString(0, 511));
                }
                else if (isNationalNet.Value.Equals(RegionNet))
                {
                    SetParamBaseRangeService(accessCode, GetRangeString(0, 15));
                }
            }
            else
            {
                if (row.GetParamByParamId(Land).Value.Equals(Province))
                {
                    // The bit count sets the range: a length of 9 gives codeCount = 512, so 0..511.
                    int codeCount = (int)System.Math.Pow(2, int.Parse(netCode.Value));
                    SetParamBaseRangeService(accessCode, GetRangeString(0, codeCount - 1));
                }
                else if (row.GetParamByParamId(Land).Value.Equals(MPT1343NetworkChangedRule.Land))
                {
                    // Land scope takes the second bit length, e.g. 4 gives codeCount 16 and a
                    // range of 0..15.
                    int codeCount = (int)System.Math.Pow(2, int.Parse(netCodeContinue.Value));
                    SetParamBaseRangeService(accessCode, GetRangeString(0, codeCount - 1));
                }
            }
        }
        /// <summary>
        /// A null parameter or null range text is skipped without error.
        /// </summary>
        private void SetParamBaseRangeService(ParamBase paramBase, string range)
        {
            if (paramBase == null || range == null) return;
            paramBase.SetRange(range, true);
        }
        /// <summary>
        /// Builds text such as "RAM:[0,511],UI:[0,511],Step:1"; the UI bounds fall back to min and
        /// max unless both are supplied.
        /// </summary>
        private string GetRangeString(int min, int max, string uiMin = null, string uiMax = null)
        {
            if (uiMin == null || uiMax == null)
            {
                return string.Format("RAM:[{0},{1}],UI:[{2},{3}],Step:1", min, max, min, max);
            }
            else
            {
                return string.Format("RAM:[{0},{1}],UI:[{2},{3}],Step:1", min, max, uiMin, uiMax);
            }
        }
    }
}
