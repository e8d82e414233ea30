/*
 * Keeps the enable state of cells in each scan-list row consistent with that row's scan type,
 * priority channels and interval type, and rewrites some values when a row enters vote mode.
 * AppliedPassivityParamRule reads the initiative parameter ids from the link relation by Index and
 * loads the table rows from the block that holds the passive index-0 column. On load it
 * initializes every row; after a cell edit it updates only the row that owns the edited cell.
 * SetVotePbState and SetNormalPbState toggle opposite sets of passive columns, and both leave
 * passive index 2 to SetPiroritySweepTimeState.
 */
using CommonBase.BaseDefine;
using WELRITO.Config;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WELRITO.ComplexRule.LinkRule.IXSANIX.Convention
{
    /// <summary>
    /// 主：扫描方式影响扫描列表（表级联动影响参数）
    /// 被：Pb类型
    /// </summary>
    public class ScanType_affectScanListPb : ComlpexRuleBase
    {
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.IXSANIX;
        }

        public override int GetLinkType()
        {
            return 2061;
        }

        /// <summary>
        /// Returns null on load, on rejected input and after an interval-type edit; for a
        /// priority-channel or scan-type edit it returns the visible cells of the one affected row.
        /// </summary>
        protected override System.Collections.Generic.ICollection<WELRITO.Data.BusinessData.ParamBase> AppliedPassivityParamRule(System.Collections.Generic.ICollection<WELRITO.Data.BusinessData.ParamBase> initiativeParamBases, System.Collections.Generic.ICollection<WELRITO.Data.BusinessData.ParamBase> passivityParamBases, WELRITO.Config.ComplexLink relation, CommonBase.BaseDefine.BaseSourceArgs args, WELRITO.Data.BusinessData.TemplateBase template = null)
        {
            // A missing or empty collection ends the rule with no state changed.
            if (initiativeParamBases == null || passivityParamBases == null
                || relation == null || !initiativeParamBases.Any() || !passivityParamBases.Any() || relation.PassivityParamCollection == null || !relation.PassivityParamCollection.Any())
                return null;
            // Only value edits and file loads are handled. Every other update source is ignored,
            // and a null args is treated as a load.
            if (args != null && !(args is CommonBase.BaseDefine.ValueChangedArgs) && args.Source != UpdateSource.XmlParse)
                return null;

            // Initiative slots by Index are 0 scan type, 1 and 2 the two priority channels, and 3
            // the designated interval type. All four must exist in the relation, because ParamId
            // is read straight from each FirstOrDefault result. These ids are compared with the
            // edited cell's Id below to pick a branch.
            int ScanTypeId = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).ParamId;
            int priorityChannel1Id = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1).ParamId;
            int priorityChannel2Id = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2).ParamId;
            int designatedCChTypeId = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 3).ParamId;
            PassivityParam pbTypeParam = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0);
            // The rows come from the block that owns the passive index-0 column, looked up in the
            // given template; each TableParam is one row, and its AttachedData holds that row's
            // cells.
            List<TableParam> scanTables = WELRITO.DataManager.BlockDataFactory.Instance.FindBlockData(pbTypeParam.BlockId, template, false).Table2D.TableParams.ToList();

            // A load has no single edited cell, so every row is brought into a consistent state
            // and nothing is returned.
            if (args == null || args.Source == UpdateSource.XmlParse)
            {
                this.Init(scanTables, relation, template);
                return null;
            }

            // This cast cannot yield null, because the filter above lets through only
            // ValueChangedArgs or XmlParse sources, and XmlParse has already returned.
            CommonBase.BaseDefine.ValueChangedArgs ValueChangeArg = args as CommonBase.BaseDefine.ValueChangedArgs;
            TableParam BlockIdTable = null;

            // Any edit other than scan type may still be an interval-type or priority-channel
            // edit; every other parameter leaves the table unchanged.
            if (ValueChangeArg.CurrentParamBase.Id != ScanTypeId)
            {
                if (ValueChangeArg.CurrentParamBase.Id == designatedCChTypeId)
                {
                    //指定报文间隔类型改变影响扫描列表
                    BlockIdTable = scanTables.FirstOrDefault(x => x.AttachedData.FirstOrDefault(u => u.Id == designatedCChTypeId).UniqueId == ValueChangeArg.CurrentParamBase.UniqueId);
                    // The row found is the one whose interval-type cell has the same UniqueId as
                    // the edited cell. If no row matches, nothing is done.
                    if (BlockIdTable == null)
                        return null;
                    var DesignatedTime = BlockIdTable.AttachedData.FirstOrDefault(x => x.Id == relation.PassivityParamCollection.FirstOrDefault(u => u.Index == 1).ParamId);
                    var selectIntervalType = BlockIdTable.AttachedData.FirstOrDefault(x => x.Id == designatedCChTypeId);
                    if (selectIntervalType == null || DesignatedTime == null)
                        return null;
                    // Interval type "0" disables the row's passive index-1 cell, and any other
                    // value enables it; for example, changing from "0" to "2" makes that cell
                    // editable. This branch returns null, not the row's cells.
                    if (selectIntervalType.Value == "0")
                        DesignatedTime.Enable = false;
                    else
                        DesignatedTime.Enable = true;
                    return null;
                }
                else if (ValueChangeArg.CurrentParamBase.Id == priorityChannel1Id)
                {
                    //优先通道设置 通道1 影响扫描列表
                    BlockIdTable = scanTables.FirstOrDefault(x => x.AttachedData.FirstOrDefault(u => u.Id == priorityChannel1Id).UniqueId == ValueChangeArg.CurrentParamBase.UniqueId);
                }
                else if (ValueChangeArg.CurrentParamBase.Id == priorityChannel2Id)
                {
                    //优先通道设置 通道2 影响扫描列表
                    BlockIdTable = scanTables.FirstOrDefault(x => x.AttachedData.FirstOrDefault(u => u.Id == priorityChannel2Id).UniqueId == ValueChangeArg.CurrentParamBase.UniqueId);
                }
                else
                    return null;

                // A priority-channel edit affects only the row's passive index-2 cell, so that
                // cell's state is recomputed and the row's visible cells are returned.
                if (BlockIdTable == null)
                    return null;
                this.SetPiroritySweepTimeState(BlockIdTable, relation);
                return BlockIdTable.AttachedData.Where(x => x.Visiable).ToList();
            }
            else
            {
                // The row is found the same way, keyed this time on its scan-type cell.
                BlockIdTable = scanTables.FirstOrDefault(x => x.AttachedData.FirstOrDefault(u => u.Id == ScanTypeId).UniqueId == ValueChangeArg.CurrentParamBase.UniqueId);
                if (BlockIdTable == null)
                    return null;
                // By the inline notes, passive index 5 is the row's sweep count and passive index
                // 0 its PB type.
                var SweepCount = BlockIdTable.AttachedData.FirstOrDefault(x => x.Id == relation.PassivityParamCollection.FirstOrDefault(u => u.Index == 5/*sweepCount*/).ParamId);
                var PbType = BlockIdTable.AttachedData.FirstOrDefault(x => x.Id == relation.PassivityParamCollection.FirstOrDefault(u => u.Index == 0/*pbType*/).ParamId);
                // "1" puts the row into vote mode and locks PB type. If PB type was "0", it is set
                // to the range entry keyed "1", and sweep count is set to its own range entry
                // keyed "0". If PB type's range is null, neither value is changed.
                if (ValueChangeArg.CurrentParamBase.Value.Equals("1"))
                {
                    //选中完成投票扫描方式
                    this.SetVotePbState(BlockIdTable, relation);
                    PbType.Enable = false;
                    if (PbType.Value.Equals("0"))
                    {
                        var enumerator = PbType.CollectionRange;
                        if (enumerator != null)
                        {
                            string ValString = enumerator.Values["1"];
                            PbType.SetUIValue(ValString, false);
                            SweepCount.SetUIValue(SweepCount.CollectionRange.Values["0"], false);
                        }
                    }
                }
                else if (ValueChangeArg.CurrentParamBase.Value.Equals("0"))
                {
                    //选中非投票扫描方式
                    this.SetNormalPbState(BlockIdTable, relation);
                    // "0" puts the row back into normal mode and unlocks PB type. Unlike the vote
                    // branch, it rewrites no values.
                    PbType.Enable = true;
                }
            }
            // After a scan-type edit the row's visible cells are returned, even when the value was
            // neither "0" nor "1" and nothing was changed.
            return BlockIdTable.AttachedData.Where(x => x.Visiable).ToList();
        }

        /// <summary>
        /// Vote mode disables passive indexes 1 and 3, enables 6 to 10, and sets index 2 from the
        /// priority channels. Every listed index must match a cell in the row, because Enable is
        /// set on each lookup result directly.
        /// </summary>
        private void SetVotePbState(TableParam CurrSacnTable, WELRITO.Config.ComplexLink relation)
        {
            CurrSacnTable.AttachedData.FirstOrDefault(x => x.Id == relation.PassivityParamCollection.FirstOrDefault(u => u.Index == 1).ParamId).Enable = false;
            // Index 2 does not depend on the mode; it follows the priority channels, so it is
            // recomputed here instead of being forced.
            SetPiroritySweepTimeState(CurrSacnTable, relation);
            CurrSacnTable.AttachedData.FirstOrDefault(x => x.Id == relation.PassivityParamCollection.FirstOrDefault(u => u.Index == 3).ParamId).Enable = false;
            CurrSacnTable.AttachedData.FirstOrDefault(x => x.Id == relation.PassivityParamCollection.FirstOrDefault(u => u.Index == 7).ParamId).Enable = true;
            CurrSacnTable.AttachedData.FirstOrDefault(x => x.Id == relation.PassivityParamCollection.FirstOrDefault(u => u.Index == 8).ParamId).Enable = true;
            CurrSacnTable.AttachedData.FirstOrDefault(x => x.Id == relation.PassivityParamCollection.FirstOrDefault(u => u.Index == 9).ParamId).Enable = true;
            CurrSacnTable.AttachedData.FirstOrDefault(x => x.Id == relation.PassivityParamCollection.FirstOrDefault(u => u.Index == 6).ParamId).Enable = true;
            CurrSacnTable.AttachedData.FirstOrDefault(x => x.Id == relation.PassivityParamCollection.FirstOrDefault(u => u.Index == 10).ParamId).Enable = true;
        }

        private void SetPriorDigitalPbState(TableParam CurrSacnTable, WELRITO.Config.ComplexLink relation)
        {

        }

        /// <summary>
        /// Normal mode is the inverse of vote mode: indexes 6 to 10 are disabled, 1 and 3 are
        /// enabled, and index 2 again follows the priority channels.
        /// </summary>
        private void SetNormalPbState(TableParam CurrSacnTable, WELRITO.Config.ComplexLink relation)
        {
            CurrSacnTable.AttachedData.FirstOrDefault(x => x.Id == relation.PassivityParamCollection.FirstOrDefault(u => u.Index == 7).ParamId).Enable = false;
            CurrSacnTable.AttachedData.FirstOrDefault(x => x.Id == relation.PassivityParamCollection.FirstOrDefault(u => u.Index == 8).ParamId).Enable = false;
            CurrSacnTable.AttachedData.FirstOrDefault(x => x.Id == relation.PassivityParamCollection.FirstOrDefault(u => u.Index == 9).ParamId).Enable = false;
            CurrSacnTable.AttachedData.FirstOrDefault(x => x.Id == relation.PassivityParamCollection.FirstOrDefault(u => u.Index == 6).ParamId).Enable = false;
            CurrSacnTable.AttachedData.FirstOrDefault(x => x.Id == relation.PassivityParamCollection.FirstOrDefault(u => u.Index == 10).ParamId).Enable = false;
            CurrSacnTable.AttachedData.FirstOrDefault(x => x.Id == relation.PassivityParamCollection.FirstOrDefault(u => u.Index == 1).ParamId).Enable = true;
            SetPiroritySweepTimeState(CurrSacnTable, relation);
            CurrSacnTable.AttachedData.FirstOrDefault(x => x.Id == relation.PassivityParamCollection.FirstOrDefault(u => u.Index == 3).ParamId).Enable = true;
        }

        /// <summary>
        /// 使能优先扫描时间
        /// </summary>
        /// <param name="CurrScanTalbe"></param>
        /// <param name="relation"></param>
        private void SetPiroritySweepTimeState(TableParam CurrScanTalbe, WELRITO.Config.ComplexLink relation)
        {
            // A null row leaves every cell unchanged.
            if (CurrScanTalbe == null)
                return;

            // The priority channels are read from this row's own cells, not from the edited cell,
            // so the result is the same whichever channel was changed.
            var piroritySelect1 = CurrScanTalbe.AttachedData.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(u => u.Index == 1).ParamId);
            var piroritySelect2 = CurrScanTalbe.AttachedData.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(u => u.Index == 2).ParamId);
            var firstTime = CurrScanTalbe.AttachedData.FirstOrDefault(x => x.Id == relation.PassivityParamCollection.FirstOrDefault(u => u.Index == 2).ParamId);
            // Index 2 is enabled when either channel is not "0". For example, channel 1 "0" with
            // channel 2 "3" enables it, and both "0" disable it.
            if (piroritySelect1.Value == "0" && piroritySelect2.Value == "0")
            {
                firstTime.Enable = false;
            }
            else
            {
                firstTime.Enable = true;
            }
            return;
        }

        /// <summary>
        /// This load-time pass over every row applies the same mode rules as a scan-type edit but
        /// rewrites no values.
        /// </summary>
        private void Init(List<TableParam> scanTables,WELRITO.Config.ComplexLink relation, WELRITO.Data.BusinessData.TemplateBase template)
        {
            foreach (var scanTable in scanTables)
            {
                var CurrSweepCount = scanTable.AttachedData.FirstOrDefault(x => x.Id == relation.PassivityParamCollection.FirstOrDefault(u => u.Index == 5).ParamId);
                var CurrPbType = scanTable.AttachedData.FirstOrDefault(x => x.Id == relation.PassivityParamCollection.FirstOrDefault(u => u.Index == 0).ParamId);
                var CurrScanType = scanTable.AttachedData.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(u => u.Index == 0).ParamId);
                var CurrOuterReportState = scanTable.AttachedData.FirstOrDefault(x => x.Id == relation.PassivityParamCollection.FirstOrDefault(u => u.Index == 1).ParamId);
                // Scan type "1" means vote mode and "0" means normal mode; rows with any other
                // value keep their current enable states.
                if (CurrScanType.Value.Equals("1"))
                {
                    //投票模式初始化
                    this.SetVotePbState(scanTable, relation);
                    CurrPbType.Enable = false;
                }
                else if (CurrScanType.Value.Equals("0"))
                {
                    //Normal模式初始化
                    this.SetNormalPbState(scanTable, relation);
                    CurrPbType.Enable = true;
                    // Only in this load-time pass does a normal-mode row whose PB type is "0" also
                    // have passive index 1 disabled again, after SetNormalPbState has enabled it.
                    if (CurrPbType.Value == "0")
                        CurrOuterReportState.Enable = false;
                }
            }
        }
    }
}
