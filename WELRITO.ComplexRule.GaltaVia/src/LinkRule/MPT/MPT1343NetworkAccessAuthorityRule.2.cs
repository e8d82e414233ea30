/*
 * Keeps the allowed range of an identity-bit parameter in one table block in step with level and
 * network-type values held in another block, and pulls any value that falls outside the new range
 * back to the maximum. AppliedPassivityParamRule is the entry point, and the class is exported
 * through MEF as an IComplexRuleService. It checks its inputs and the update source, resolves the
 * linked parameters by their Index in the relation's initiative and passivity collections, and
 * loads the current rows of both blocks through BlockDataFactory. With no args it rebuilds the
 * ranges of every row. For added rows it sets ranges on the new rows only. For edits it recomputes
 * the rows that refer to the edited row. Every range is a 0-based span built by GetRangeString and
 * applied through SetParamBaseRangeService.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel.Composition;
using CommonBase.BaseDefine;
using DotNet.Log4Net;
using WELRITO.Data;
using WELRITO.Data.BlockService;
using WELRITO.Data.BusinessData;
using WELRITO.Data.DataBaseModel;
using G2CPS.DBService.Service.Implement;
using G2CPS.DBService.Service.Inter;
using G2CPS.DBService.TableDBService.Implement;
using WELRITO.DataManager;
using WELRITO.ComplexRule;
using WELRITO.Config;
using WELRITO.Special;
using DotNet.Utility;

namespace WELRITO.ComplexRule.LinkRule.MPT
{
    /// <summary>
    /// 网络接入给予功能规则
    /// </summary>
    [Export(typeof(IComplexRuleService))]
    public class MPT1343NetworkAccessAuthorityRule : ComlpexRuleBase
    {
        public const string Province = "0";

        public const string Land = "1";

        public const string Whole = "2";

        public const string RegionNet = "0";

        public const string NationalNet = "1";

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.MPT1343NetworkAccessAuthority;
        }

        public override int GetLinkType()
        {
            return 8010;
        }

        /// <summary>
        /// 根据关联规则，刷新受动参数的值和值域范围
        /// </summary>
        /// <param name="initiativeParamBases">主动方参数</param>
        /// <param name="passivityParamBases">受动方参数</param>
        /// <param name="relation">关联规则</param>
        /// <param name="args">用来过滤关联规则处理过程</param>
        /// <param name="template">当前配置的模块</param>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(
            ICollection<ParamBase> initiativeParamBases,
            ICollection<ParamBase> passivityParamBases,
            ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            //检查传入参数
            if (initiativeParamBases == null
                || passivityParamBases == null
                || relation == null
                || template == null
                )
            {
                // A null return from any early exit means the rule produced no output for this
                // call.
                return null;
            }

            //确认处理规则的发生情况
            if (args != null
                && args.Source != UpdateSource.LoadFromDb
                && args.Source != UpdateSource.EditValue
                && args.Source != UpdateSource.AppliedLinkRule
                && args.Source != UpdateSource.AddRow
                && args.Source != UpdateSource.BatchAddRow)//增加网络时会引起接入重置
            {
                // Only these five update sources are handled; any other source returns null, while
                // a null args object is let through as the initial full refresh.
                return null;
            }
            

            //取出参数对应的子块
            ParamBase IdentityPB = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).ParamId);
            // Each parameter is found by the position (Index) it holds in the relation, not by
            // name, so the Index layout of the relation decides which value plays which role in
            // every method below.
            ParamBase NetWorkPB = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1).ParamId);
            ParamBase ClassPB = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 3).ParamId);
            ParamBase NetworkType = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 4).ParamId);
            ParamBase CorrespondingNetworkType = passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 2).ParamId);

            var firstInitiativeParam = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0);
            // Rows of the block holding the first initiative parameter; the code below refers to
            // these as the access rows and indexes them by a 1-based row number.
            var firstBlockData = BlockDataFactory.Instance.FindBlockData(firstInitiativeParam.BlockId, template);
            var currAccessRows = firstBlockData.Table.RowParams.ToList();

            var firstPassivityParam = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 2);
            // Rows of the block holding the passivity parameter at Index 2, which is where added
            // rows are expected to land.
            var secondBlockData = BlockDataFactory.Instance.FindBlockData(firstPassivityParam.BlockId, template);
            var currNetWorkRows = secondBlockData.Table.RowParams.ToList();

            // These three parameters are what a successful pass returns to the caller.
            var outValue = new List<ParamBase>() { IdentityPB, NetWorkPB, CorrespondingNetworkType };
            //受动方参数值域
            var outRange = new Dictionary<int, string>();

            // A null args object means a full rebuild. Every row is processed, and null is
            // returned rather than outValue.
            if (args == null)
            {
                if (currNetWorkRows == null)
                {
                    return null;
                }

                // By position, the passivity block's rows are the ones iterated, and the access
                // rows are looked up by each row's Index 3 row number.
                InitialSetIdentityRange(currNetWorkRows, currAccessRows, relation);                 

                return null;
            }

            if (args.Source == UpdateSource.AddRow)
            {
                var addRowArgs = args as AddRowArgs;
                if (addRowArgs == null)
                {
                    return null;
                }
                // Rows added to any block other than the passivity parameter's block leave ranges
                // unchanged.
                if (addRowArgs.GetBlockId() != firstPassivityParam.BlockId)
                {
                    return null;
                }
                               
                AddSetIdentityRange(addRowArgs.CurrentRow, currAccessRows, relation);

            }
            else if (args.Source == UpdateSource.BatchAddRow)
            {
                var batchAddRowArgs = args as BatchAddRowArgs;
                if (batchAddRowArgs == null || batchAddRowArgs.GetBlockId() != firstPassivityParam.BlockId)
                {
                    return null;
                }
                // New rows sit at the end of the table. With 10 rows and AddCount 3, the loop
                // visits indices 9, 8 and 7.
                var rowCount = batchAddRowArgs.CurrentTable.RowParams.Count;
                for (int batchCount = 1; batchCount <= batchAddRowArgs.AddCount; batchCount++)
                {
                    var row = batchAddRowArgs.CurrentTable.RowParams[rowCount - batchCount];
                    AddSetIdentityRange(row, currAccessRows, relation);
                }
            }
            else if (args.Source == UpdateSource.EditValue)
            {
                var rowValueChangedArgs = args as RowValueChangedArgs;
                if (rowValueChangedArgs == null)
                {
                    return null;
                }

                // All six are read from the edited row. Index 0 and Index 1 are the level values,
                // Index 2 is the identity-side value, Index 3 is the linked row number, Index 4 is
                // the class selector, and the passivity Index 2 parameter is the range target. Any
                // of them is null when the row does not carry it.
                var changeClassPB = rowValueChangedArgs.CurrentRow.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).ParamId);
                var changeNetworkPB = rowValueChangedArgs.CurrentRow.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1).ParamId);
                var changeIdentityPB = rowValueChangedArgs.CurrentRow.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2).ParamId);
                var changeCLassPB = rowValueChangedArgs.CurrentRow.GetParamByParamId(relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 2).ParamId);
                var changeNetworkType = rowValueChangedArgs.CurrentRow.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 4).ParamId);
                var changeCorrespondingLA = rowValueChangedArgs.CurrentRow.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 3).ParamId);

                if (changeClassPB != null && changeNetworkPB != null)
                {
                    if (currNetWorkRows == null)
                    {
                        return null;
                    }
                    if (rowValueChangedArgs.ParamId == changeNetworkPB.Id)
                    {
                        // After an edit of the Index 1 value, the parameter is assigned
                        // ChangedValue only when that value is numerically below the Index 0
                        // value.
                        if (int.Parse(changeNetworkPB.Value) < int.Parse(changeClassPB.Value))
                        {
                            changeNetworkPB.Value = rowValueChangedArgs.ChangedValue;
                        }
                    }
                    if (rowValueChangedArgs.ParamId == changeClassPB.Id)
                    {
                        // The same comparison applies when the Index 0 value was the one edited.
                        if (int.Parse(changeNetworkPB.Value) < int.Parse(changeClassPB.Value))
                        {
                            changeClassPB.Value = rowValueChangedArgs.ChangedValue;
                        }
                    }
                    if (rowValueChangedArgs.ParamId == changeNetworkPB.Id || rowValueChangedArgs.ParamId == changeClassPB.Id)
                    {
                        if (changeIdentityPB != null && CorrespondingNetworkType != null && ClassPB != null && NetworkType != null)
                        {
                            // By position, the passivity rows become the rows scanned.
                            // CorrespondingNetworkType is the identity to clamp, ClassPB (Index 3)
                            // is the row-number link, and NetworkType (Index 4) is the class
                            // selector. The edited row's Index 2 value supplies the network type.
                            EditNetSetIdentityRange(currNetWorkRows, CorrespondingNetworkType, ClassPB, currAccessRows,
                                                    rowValueChangedArgs.CurrentRow, NetworkType, changeIdentityPB, relation);
                        }
                    }
                }
                
                if (changeCorrespondingLA != null)
                {
                    // The Index 3 value is a 1-based row number, so 3 selects currAccessRows[2]. A
                    // value of 0 or one past the row count makes the indexer throw before the null
                    // check runs.
                    var posCorrespondingLA = int.Parse(changeCorrespondingLA.Value);
                    var currentRow = currAccessRows[posCorrespondingLA - 1];
                    if (currentRow == null)
                    {
                        return null;
                    }
                    // From the referenced access row, Index 0 and Index 1 give the two level
                    // exponents and Index 2 gives the network type used by class "2".
                    var classPBCorrespondingLA = currentRow.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).ParamId);
                    var identityPBCorrespondingLA = currentRow.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1).ParamId);
                    var networkTypePBCorrespondingLA = currentRow.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2).ParamId);
                    if (changeNetworkType != null && changeCLassPB != null)
                    {
                        if (rowValueChangedArgs.ParamId == changeNetworkType.Id)
                        {
                            // A change of class first resets the target to "0", so the old value
                            // is not carried across into a range that may be much smaller.
                            changeCLassPB.Value = "0";
                            EditAccessSetIdentityRange(changeNetworkType, changeCLassPB, classPBCorrespondingLA,
                                                       identityPBCorrespondingLA, networkTypePBCorrespondingLA);
                        }
                    }
                    // A change of the row number recomputes the range against the newly referenced
                    // row without resetting the value, so only an overflowing value gets clamped.
                    if (rowValueChangedArgs.ParamId == changeCorrespondingLA.Id)
                    {
                        EditAccessSetIdentityRange(changeNetworkType, changeCLassPB, classPBCorrespondingLA,
                                                   identityPBCorrespondingLA, networkTypePBCorrespondingLA);
                    }
                }
            }
            // outValue may contain null entries when a parameter was not found in its collection.
            return outValue;
        }

        /// <summary>
        /// 添加一行网络时取出新添加行的参数
        /// </summary>
        /// <param name="row">修改的行</param>
        /// <param name="currNetWorkRows">子块当前所有行参数</param>
        /// <param name="relation">关联规则</param>
        private void AddSetIdentityRange(RowItemParam row, List<RowItemParam> currNetWorkRows, ComplexLink relation)
        {
            var netWorkPB = row.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 4).ParamId);
            var passivityPB = row.GetParamByParamId(relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 2).ParamId);
            // The range always comes from the first access row, whatever row number the new row
            // holds; an empty list makes this index throw.
            var currentRow = currNetWorkRows[0];
            if (currentRow == null)
            {
                return;
            }
            var initiativeClassPB = currentRow.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).ParamId);

            // Only class "0" is handled here. New rows with any other class keep whatever range
            // they already had.
            if (netWorkPB.Value.Equals("0"))
            {
                // The Index 0 value is a bit count. For example, 4 gives 2^4 = 16 values, so the
                // range is "RAM:[0,15],UI:[0,15],Step:1".
                var count = Math.Pow(2, int.Parse(initiativeClassPB.Value));
                SetParamBaseRangeService(passivityPB, GetRangeString(0, (int)count - 1));
            }  

        }

        /// <summary>
        /// 初始化时设置取出所有行参数
        /// </summary>
        /// <param name="currAccessRows">子块当前所有行参数</param>
        /// <param name="currNetWorkRows">子块当前所有行参数</param>
        /// <param name="relation">关联规则</param>
        private void InitialSetIdentityRange(List<RowItemParam> currAccessRows, List<RowItemParam> currNetWorkRows, ComplexLink relation)
        {
            // Each row picks its bound from the row its Index 3 number points at: class "0" uses
            // 2^(Index 0), class "1" uses 2^(Index 1), and class "2" uses a fixed span chosen by
            // the network type. No values are clamped here; only ranges are set.
            foreach (var row in currAccessRows)
            {
                var initiativeClassPB = row.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 4).ParamId);
                var corrsopingLA = row.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 3).ParamId);
                var passivityPB = row.GetParamByParamId(relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 2).ParamId);
                int corrsopingLANum = int.Parse(corrsopingLA.Value);
                var currentRow = currNetWorkRows[corrsopingLANum - 1];
                if (currentRow != null)
                {
                    var businessClassPB = currentRow.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1).ParamId);
                    var initiativeClassPBLA = currentRow.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).ParamId);
                    var initiativeNetworkTypePBLA = currentRow.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2).ParamId);
                    if (initiativeClassPB.Value.Equals("0"))
                    {
                        var count = Math.Pow(2, int.Parse(initiativeClassPBLA.Value));
                        SetParamBaseRangeService(passivityPB, GetRangeString(0, (int)count - 1));
                    }
                    else if (initiativeClassPB.Value.Equals("1"))
                    {
                        var count = Math.Pow(2, int.Parse(businessClassPB.Value));
                        SetParamBaseRangeService(passivityPB, GetRangeString(0, (int)count - 1));
                    }
                    else if (initiativeClassPB.Value.Equals("2"))
                    {
                        // With class "2", network type "0" allows 16 values and type "1" allows
                        // 512. Any other type leaves the range untouched.
                        if (initiativeNetworkTypePBLA.Value.Equals("0"))
                        {
                            SetParamBaseRangeService(passivityPB, GetRangeString(0, 15));
                        }
                        else if (initiativeNetworkTypePBLA.Value.Equals("1"))
                        {
                            SetParamBaseRangeService(passivityPB, GetRangeString(0, 511));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 改变网络参数时修改取值范围
        /// </summary>
        /// <param name="currAccessRows">子块当前所有行参数</param>
        /// <param name="IdentityPB">修改等级身份的参数</param>
        /// <param name="NetWorkPB">修改第几个LZ的参数</param>
        /// <param name="currNetWorkRows">子块当前所有行参数</param>
        /// <param name="CurrentRow">修改的行参数</param>
        /// <param name="ClassPB">修改等级的参数</param>
        /// <param name="relation">关联规则</param>
        ///  <param name="NetworkType">网络类型</param>
        private void EditNetSetIdentityRange(List<RowItemParam> currAccessRows, ParamBase IdentityPB, ParamBase NetWorkPB, List<RowItemParam> currNetWorkRows, RowItemParam CurrentRow, ParamBase ClassPB, ParamBase NetworkType, ComplexLink relation)
        {
            // Both exponents come from the edited row. Index 0 feeds class "0" rows and Index 1
            // feeds class "1" rows.
            var classPB = CurrentRow.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).ParamId);
            var regionPB = CurrentRow.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1).ParamId);

            foreach (var row in currAccessRows)
            {
                var refIdentityPB = row.GetParamByParamId(IdentityPB.Id);
                // The current value is parsed before the new range is set, so the clamp below
                // compares the old value against the new bound.
                int identity = int.Parse(refIdentityPB.Value);
                var refNetWorkPB = row.GetParamByParamId(NetWorkPB.Id).Value;
                int rcount = currNetWorkRows.IndexOf(CurrentRow);
                // A row is affected only when its link value equals the edited row's 1-based
                // position. If the edited row is third in currNetWorkRows, the match is "2" + 1,
                // which is "3".
                if (row.GetParamByParamId(NetWorkPB.Id).Value.Equals((currNetWorkRows.IndexOf(CurrentRow) + 1).ToString()))
                {
                    if (row.GetParamByParamId(ClassPB.Id).Value.Equals("2"))
                    {
                        if (NetworkType.Value.Equals("1"))
                        {
                            SetParamBaseRangeService(refIdentityPB, GetRangeString(0, 511));
                            // Values outside 0 to 511 are replaced by the top of the range rather
                            // than by 0.
                            if (identity > 511 || identity < 0)
                            {
                                refIdentityPB.Value = "511";
                            }
                        }
                        else if (NetworkType.Value.Equals("0"))
                        {
                            SetParamBaseRangeService(refIdentityPB, GetRangeString(0, 15));
                            if (identity > 15 || identity < 0)
                            {
                                refIdentityPB.Value = "15";
                            }

                        }
                    }
                    else if (row.GetParamByParamId(ClassPB.Id).Value.Equals("0"))
                    {
                        var count = Math.Pow(2, int.Parse(classPB.Value));
                        SetParamBaseRangeService(refIdentityPB, GetRangeString(0, (int)count - 1));
                        // Here count is a double. With an exponent of 3, count is 8, so an
                        // identity of 10 becomes "7"; values below 0 are not changed in this
                        // branch.
                        if (identity >= count)
                        {
                            refIdentityPB.Value = (count - 1).ToString();
                        }

                    }
                    else if (row.GetParamByParamId(ClassPB.Id).Value.Equals("1"))
                    {
                        var count = Math.Pow(2, int.Parse(regionPB.Value));
                        SetParamBaseRangeService(refIdentityPB, GetRangeString(0, (int)count - 1));
                        if (identity >= count)
                        {
                            refIdentityPB.Value = (count - 1).ToString();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 改变接入参数时修改取值范围
        /// </summary>
        /// <param name="Class">修改等级的参数</param>
        /// <param name="Identity">修改接入比特数的参数</param>
        /// <param name="CorrespondingLZ">对应LZ等级</param>
        /// <param name="CorrespondingLA">对应LA等级</param>
        /// <param name="CorrespondingNetworkType">对应的网络类型</param>
        private void EditAccessSetIdentityRange(ParamBase Class, ParamBase Identity, ParamBase CorrespondingLZ, ParamBase CorrespondingLA, ParamBase CorrespondingNetworkType)
        {
            // Class "0" sizes the range from the first level exponent and class "1" from the
            // second. Class "2" uses a fixed span by network type, and any other class leaves
            // Identity unchanged.
            if (Class.Value.Equals("0"))
            {
                var count = Math.Pow(2, int.Parse(CorrespondingLZ.Value));
                SetParamBaseRangeService(Identity, GetRangeString(0, (int)count - 1));
                // A value equal to count is already out of range. With count 8, the values 0 to 7
                // are kept and 8 is clamped to "7".
                if (int.Parse(Identity.Value) >= count)
                {
                    Identity.Value = (count - 1).ToString();
                }
            }
            else if (Class.Value.Equals("1"))
            {
                var count = Math.Pow(2, int.Parse(CorrespondingLA.Value));
                SetParamBaseRangeService(Identity, GetRangeString(0, (int)count - 1));
                if (int.Parse(Identity.Value) >= count)
                {
                    Identity.Value = (count - 1).ToString();
                }
            }
            else if (Class.Value.Equals("2"))
            {
                if (CorrespondingNetworkType.Value.Equals("0"))
                {
                    SetParamBaseRangeService(Identity, GetRangeString(0, 15));
                    // For network type "0", only values above 15 are clamped. For type "1", both
                    // sides of 0 to 511 are checked.
                    if (int.Parse(Identity.Value) > 15)
                    {
                        Identity.Value = "15";
                    }
                }
                else if (CorrespondingNetworkType.Value.Equals("1"))
                {
                    SetParamBaseRangeService(Identity, GetRangeString(0, 511));
                    if (int.Parse(Identity.Value) > 511 || int.Parse(Identity.Value) < 0)
                    {
                        Identity.Value = "511";
                    }
                }
            }
        }

        private void SetParamBaseRangeService(ParamBase paramBase, string range)
        {
            // A missing parameter or range string is skipped silently, so callers can pass
            // parameters that were not found in a row.
            if (paramBase == null || range == null)
            {
                return;
            }
            paramBase.SetRange(range, true); 
        }

        /// <summary>
        /// 生成新的参数范围
        /// </summary>
        /// <returns>范围字符串</returns>
        private string GetRangeString(int min, int max, string uiMin = null, string uiMax = null)
        {
            // When either UI bound is omitted, the UI span mirrors the RAM span. For example, (0,
            // 511) gives "RAM:[0,511],UI:[0,511],Step:1". Every call in this class passes only min
            // and max.
            if (uiMin == null || uiMax == null)
            {
                return string.Format("RAM:[{0},{1}],UI:[{2},{3}],Step:1", min, max, min, max);
            }
            return string.Format("RAM:[{0},{1}],UI:[{2},{3}],Step:1", min, max, uiMin, uiMax);
        }
    }
}
