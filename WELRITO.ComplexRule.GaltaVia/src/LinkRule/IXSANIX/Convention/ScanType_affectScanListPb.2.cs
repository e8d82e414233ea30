/*
 * Keeps the enabled state of the cells in each row of a scan table in line with that row's scan
 * type, priority channels and designated channel type. Trigger cells come from the relation's
 * initiative collection by Index 0 to 3, and controlled cells from the passivity collection by
 * Index. The table is found through the block of passivity Index 0. On an ADD source or with no
 * args, Init walks every row once; on a value change, only the row holding the changed cell is
 * updated and its visible cells are returned. SetVotePbState and SetNormalPbState set opposite
 * enable patterns, and both leave passivity Index 2 to SetPiroritySweepTimeState.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommonBase.BaseDefine;
using WELRITO.Config;
using WELRITO.ComplexRule.LinkRuleBase;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.Data.BusinessData.CallRelationData;
using WELRITO.Data.BusinessData.NetDevice;
using WELRITO.DataManager;

namespace WELRITO.ComplexRule.LinkRule.IXSANIX.Convention
{
    /// <summary> 列表扫描-首勋扫描类型关联扫描周期PB
    /// </summary>
    public class ScanType_affectScanListPb : ComlpexRuleBase
    {
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.GTT;
        }

        public override int GetLinkType()
        {
            return 2061;
        }

        /// <summary>
        /// Returns null when no row list is handed back, otherwise the visible cells of the one
        /// affected row; in both cases enable flags are changed in place on the table's cells.
        /// </summary>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(
            ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation
            , BaseSourceArgs args, TemplateBase template = null)
        {
            // Any missing or empty input collection ends the rule without touching the table.
            if (initiativeParamBases == null ||
                passivityParamBases == null ||
                relation == null ||
                !initiativeParamBases.Any() ||
                !passivityParamBases.Any() ||
                relation.PassivityParamCollection == null ||
                !relation.PassivityParamCollection.Any())
            {
                return null;
            }
            // A non-null args passes only if its source is ADD or it is a ValueChangedArgs; any
            // other args is ignored.
            if (args != null && args.Source != UpdateSource.ADD && !(args is ValueChangedArgs))
            {
                return null;
            }
            // As the variables name them, initiative Index 0 is the scan type, 1 and 2 the
            // priority channels and 3 the designated channel type. These Ids name a column shared
            // by every row, so the changed row is found by matching UniqueId instead.
            var ScanTypeId = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).ParamId;
            var priorityChannel1Id = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1).ParamId;
            var priorityChannel2Id = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2).ParamId;
            var designatedCChTypeId = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 3).ParamId;
            PassivityParam scanConfigParam = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0);
            // The BlockId of passivity Index 0 locates the block whose Table2D rows form the scan
            // list; each TableParam row carries its cells in AttachedData.
            BlockData scanBlock = BlockDataFactory.Instance.FindBlockData(scanConfigParam.BlockId, template, false);
            var tables = scanBlock.Table2D.TableParams.ToList();
            // A fresh evaluation has no single changed cell, so every row is set up through Init
            // and null is returned.
            if (args == null || args.Source == UpdateSource.ADD)
            {
                //初次评估，当只有一行被选中时的相关操作，默认为创建第一行评估的情况
                Init(tables, relation, template);
                return null;
            }


            // Reaching here means args is non-null, not ADD and passed the earlier check, so it is
            // a ValueChangedArgs and the cast yields non-null.
            ValueChangedArgs ValueChangeArg = args as ValueChangedArgs;

            // Changes to other columns are dispatched in order: designated channel type, priority
            // channel 1, priority channel 2; any other column returns null.
            if (ValueChangeArg.CurrentParamBase.Id != ScanTypeId)
            {
                if (ValueChangeArg.CurrentParamBase.Id == designatedCChTypeId)
                {
                    //改变的是指定扫描优先级通道时
                    var tableParam = tables.FirstOrDefault(x =>
                    x.AttachedData.FirstOrDefault(u => u.Id == designatedCChTypeId).UniqueId == ValueChangeArg.CurrentParamBase.UniqueId);

                    if (tableParam == null)
                    {
                        return null;
                    }
                    // Passivity Index 1 is the cell in this row that the designated channel type
                    // switches on or off.
                    var desSweepTie = tableParam.AttachedData.FirstOrDefault(x => x.Id == relation.PassivityParamCollection.FirstOrDefault(u => u.Index == 1).ParamId);

                    var chlTabke = tableParam.AttachedData.FirstOrDefault(x => x.Id == designatedCChTypeId);
                    if (chlTabke == null || desSweepTie == null)
                    {
                        return null;
                    }
                    // Value "0" disables that cell and any other value enables it, e.g. changing
                    // the type from "0" to "2" re-enables it. Null is returned here, so no row
                    // list goes back for this change.
                    if (chlTabke.Value == "0")
                    {
                        desSweepTie.Enable = false;
                    }
                    else
                    {
                        desSweepTie.Enable = true;
                    }

                    return null;

                }
                else if (ValueChangeArg.CurrentParamBase.Id == priorityChannel1Id)
                {
                    //优先级1
                    var tableParam = tables.FirstOrDefault(x =>
                    x.AttachedData.FirstOrDefault(u => u.Id == priorityChannel1Id).UniqueId == ValueChangeArg.CurrentParamBase.UniqueId);

                    if (tableParam == null)
                    {
                        return null;
                    }
                    // A change to either priority channel can flip passivity Index 2, so both
                    // branches reuse SetPiroritySweepTimeState and return the row's visible cells.
                    SetPiroritySweepTimeState(tableParam, relation);
                    return tableParam.AttachedData.Where(x => x.Visiable).ToList();
                }
                else if (ValueChangeArg.CurrentParamBase.Id == priorityChannel2Id)
                {
                    //优先级2
                    var tableParam = tables.FirstOrDefault(x =>
                    x.AttachedData.FirstOrDefault(u => u.Id == priorityChannel2Id).UniqueId == ValueChangeArg.CurrentParamBase.UniqueId);

                    if (tableParam == null)
                    {
                        return null;
                    }
                    SetPiroritySweepTimeState(tableParam, relation);
                    return tableParam.AttachedData.Where(x => x.Visiable).ToList();
                }
                return null;
            }
            //下面判断的是改变的参数是扫描类型

            var currentChange = tables.FirstOrDefault(x =>
                    x.AttachedData.FirstOrDefault(u => u.Id == ScanTypeId).UniqueId == ValueChangeArg.CurrentParamBase.UniqueId);

            // No row holds a scan type cell with the changed UniqueId, so nothing is updated.
            if (currentChange == null)
            {
                return null;
            }

            // Passivity Index 5 (FirstScanType) and Index 0 (PriorityChannel) are the two cells
            // whose values or lock a scan type change adjusts beyond the shared patterns.
            var FirstScanType = currentChange.AttachedData.FirstOrDefault(x => x.Id == relation.PassivityParamCollection.FirstOrDefault(u => u.Index == 5).ParamId);

            var PriorityChannel = currentChange.AttachedData.FirstOrDefault(x => x.Id == relation.PassivityParamCollection.FirstOrDefault(u => u.Index == 0).ParamId);



            // Scan type "1" applies the vote pattern and locks PriorityChannel; "0" applies the
            // normal pattern and unlocks it; any other value changes no flags but still returns
            // the row's visible cells.
            if (ValueChangeArg.CurrentParamBase.Value.Equals("1"))
            {
                //判断是否选择 轮询扫描表格类型 
                SetVotePbState(currentChange, relation);
                PriorityChannel.Enable = false;

                // Only a PriorityChannel still at "0" that has a range is moved; one already
                // holding another value keeps it.
                if (PriorityChannel.Value.Equals("0") && PriorityChannel.CollectionRange != null)
                {
                    //选择轮训扫描表格类型时同时设置'首扫描类型'下拉框状态
                    var dict = PriorityChannel.CollectionRange.Values;
                    // A PriorityChannel at "0" is moved to its range entry keyed "1" before being
                    // locked, and FirstScanType is reset to its entry keyed "0"; both keys must
                    // exist in the ranges or the indexers throw KeyNotFoundException.
                    var value = dict["1"];

                    PriorityChannel.SetUIValue(value, false);
                    FirstScanType.SetUIValue(FirstScanType.CollectionRange.Values["0"], false);
                }

            }
            else if (ValueChangeArg.CurrentParamBase.Value.Equals("0"))
            {
                SetNormalPbState(currentChange, relation);
                PriorityChannel.Enable = true;
            }

            // The Visiable filter drops hidden cells from the returned row.
            return currentChange.AttachedData.Where(x => x.Visiable).ToList();
        }

        /// <summary>
        /// 新增设定轮询扫描类型时的方法
        /// </summary>
        /// <param name="CurrSacnTable"></param>
        /// <param name="relation"></param>
        private void SetVotePbState(TableParam CurrSacnTable, ComplexLink relation)
        {

            // Vote pattern: disables passivity Index 1 and 3, enables 6 to 10, and leaves Index 2
            // to the priority channel check; Index 0 and 5 are handled by the callers. Each lookup
            // dereferences its result directly, so the row must contain every one of these cells.
            CurrSacnTable.AttachedData.FirstOrDefault(x => x.Id == relation.PassivityParamCollection.FirstOrDefault(u => u.Index == 1).ParamId).Enable = false;
            SetPiroritySweepTimeState(CurrSacnTable, relation);
            CurrSacnTable.AttachedData.FirstOrDefault(x => x.Id == relation.PassivityParamCollection.FirstOrDefault(u => u.Index == 3).ParamId).Enable = false;
            CurrSacnTable.AttachedData.FirstOrDefault(x => x.Id == relation.PassivityParamCollection.FirstOrDefault(u => u.Index == 7).ParamId).Enable = true;
            CurrSacnTable.AttachedData.FirstOrDefault(x => x.Id == relation.PassivityParamCollection.FirstOrDefault(u => u.Index == 8).ParamId).Enable = true;
            CurrSacnTable.AttachedData.FirstOrDefault(x => x.Id == relation.PassivityParamCollection.FirstOrDefault(u => u.Index == 9).ParamId).Enable = true;
            CurrSacnTable.AttachedData.FirstOrDefault(x => x.Id == relation.PassivityParamCollection.FirstOrDefault(u => u.Index == 6).ParamId).Enable = true;
            CurrSacnTable.AttachedData.FirstOrDefault(x => x.Id == relation.PassivityParamCollection.FirstOrDefault(u => u.Index == 10).ParamId).Enable = true;


        }

        /// <summary>
        /// 设置优先级数字扫描表格类型PB
        /// </summary>
        /// <param name="CurrSacnTable"></param>
        /// <param name="relation"></param>
        private void SetPriorDigitalPbState(TableParam CurrSacnTable, ComplexLink relation)
        {

        }

        /// <summary>
        /// 扫描类型为优先信道和指定信道时
        /// </summary>
        private void SetNormalPbState(TableParam CurrSacnTable, ComplexLink relation)
        {

            // Inverse of SetVotePbState: Index 6 to 10 disabled, 1 and 3 enabled, Index 2 again
            // decided by SetPiroritySweepTimeState, so switching the scan type back and forth
            // gives the same flags each time.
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
        /// Enables passivity Index 2 unless both priority channel cells (initiative Index 1 and 2)
        /// of the row hold "0"; a null row is ignored.
        /// </summary>
        private void SetPiroritySweepTimeState(TableParam CurrScanTalbe, ComplexLink relation)
        {
            if (CurrScanTalbe == null)
            {
                return;
            }

            ParamBase priorityChannel1 = CurrScanTalbe.AttachedData.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(u => u.Index == 1).ParamId);
            ParamBase priorityChannel2 = CurrScanTalbe.AttachedData.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(u => u.Index == 2).ParamId);
            ParamBase intervalSweepTimes = CurrScanTalbe.AttachedData.FirstOrDefault(x => x.Id == relation.PassivityParamCollection.FirstOrDefault(u => u.Index == 2).ParamId);

            // Example: channel 1 at "0" and channel 2 at "3" enables the cell; both at "0"
            // disables it.
            if (priorityChannel1.Value == "0" && priorityChannel2.Value == "0")
            {
                intervalSweepTimes.Enable = false;
            }
            else
            {
                intervalSweepTimes.Enable = true;
            }
        }

        /// <summary>
        /// 增加评估之初的状态设置
        /// </summary>
        private void Init(List<TableParam> scanTables, ComplexLink relation, TemplateBase template)
        {
            // Every row is set up, since on ADD no single changed cell identifies a row.
            foreach (var item in scanTables)
            {
                var OtherInitiativeScanTypePb = item.AttachedData.FirstOrDefault(x => x.Id == relation.PassivityParamCollection.FirstOrDefault(u => u.Index == 5).ParamId);



                var FirstScanTypeValuePB = item.AttachedData.FirstOrDefault(x => x.Id == relation.PassivityParamCollection.FirstOrDefault(u => u.Index == 0).ParamId);

                // The row's own scan type cell (initiative Index 0) decides the pattern; values
                // other than "1" or "0" leave that row untouched.
                var interalActiveTTPb = item.AttachedData.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(u => u.Index == 0).ParamId);

                var desSweepTiePb = item.AttachedData.FirstOrDefault(x => x.Id == relation.PassivityParamCollection.FirstOrDefault(u => u.Index == 1).ParamId);


                if (interalActiveTTPb.Value.Equals("1"))
                {
                    //初始化为轮询扫描
                    SetVotePbState(item, relation);
                    // Locks passivity Index 0 as a scan type change to "1" does, but without
                    // resetting its value.
                    FirstScanTypeValuePB.Enable = false;

                }
                else if (interalActiveTTPb.Value.Equals("0"))
                {
                    SetNormalPbState(item, relation);
                    FirstScanTypeValuePB.Enable = true;

                    // Here passivity Index 1 is disabled when passivity Index 0 holds "0";
                    // otherwise it keeps the enabled state SetNormalPbState gave it.
                    if (FirstScanTypeValuePB.Value == "0")
                    {
                        desSweepTiePb.Enable = false;
                    }

                }

            }


        }


    }



}
