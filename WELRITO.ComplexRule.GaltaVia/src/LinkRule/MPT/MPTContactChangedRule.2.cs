/*
 * Keeps the number parameter in a table of contact rows consistent with a selected system type: it
 * gives new rows the next free dial IDs, revalidates numbers and flags duplicates.
 * AppliedPassivityParamRule is the entry point. It reads three passive slots by Index (0 the
 * number column, 1 the system type, 2 the scheme switch) and two initiative slots, then takes the
 * MPT path when the system type Value is "1" and the CPSX path otherwise. A call with null args
 * only prepares the number parameters through InitContact. Later calls branch on the args type and
 * use the GetNextIds helpers, which read the block's existing rows to find where numbering
 * continues. Every path returns null, so all effects are writes to parameter values, validation
 * results and table rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.Config;
using WELRITO.DataBaseService;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.Special;
using CommonBase.BaseDefine;
using DotNet.Language;
using WELRITO.Data.DialService;
using WELRITO.Data.BlockEnum;
using WELRITO.ComplexRule.Helpers;
using WELRITO.DataManager;

namespace WELRITO.ComplexRule.LinkRule.MPT
{
    /// <summary>
    /// Linkage rule for the MPT product type that works only through side effects on the template's
    /// parameters and rows, never through its return value.
    /// </summary>
    public class MPTContactChangedRule : ComlpexRuleBase
    {
        const string _unIgnore = "1";
        const string _ignore = "0";

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.MPT;
        }

        /// <summary>
        /// 联动类型
        /// </summary>
        /// <returns></returns>
        public override int GetLinkType()
        {
            return 8003;
        }

        /// <summary>
        /// 被动参数联动规则
        /// </summary>
        /// <param name="initiativeParamBases"></param>
        /// <param name="passivityParamBases"></param>
        /// <param name="relation"></param>
        /// <param name="args"></param>
        /// <param name="template"></param>
        /// <returns></returns>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(
            ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases,
           ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // A null template also blocks the initialization call, because InitContact needs it to
            // find the block.
            if (initiativeParamBases == null || passivityParamBases == null || relation == null || template == null)
                return null;

            // 被动参数配置
            var callConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0);
            // Passive slot Index 1 holds the system type parameter that selects the branch, and
            // Index 2 holds the parameter that switches scheme validation on or off.
            var systemTypeConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 1);
            var isUseSchemeConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 2);


            // 被动参数
            var systemTypePb = systemTypeConfig == null ? null : passivityParamBases.FirstOrDefault(x => x.Id == systemTypeConfig.ParamId);
            // Without a system type parameter among the passive parameters no branch can be
            // chosen, so nothing is changed.
            if (systemTypeConfig == null || systemTypePb == null)
                return null;

            // 主动参数配置
            var callConfigInitiative = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0);
            // Initiative slot Index 1 gives the block and parameter used for the duplicate check
            // when the dial ID type is not the calling type.
            var systemTypeConfigInitiative = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1);

            // Any Value other than "1", including "0" and unknown values, selects the CPSX rules;
            // see GetDialRuleTypeBySystemTypePb.
            DialRuleType dialRuleType = GetDialRuleTypeBySystemTypePb(systemTypePb);

            // 是否主叫参数：主叫
            DialIdType dialIdType = (callConfigInitiative != null) ? DialIdType.CallIdType : DialIdType.ConnectIdType;

            // Null args marks the initialization call: parameters get their UI type, dial types
            // and lookup delegates, but no value is assigned or checked.
            if (args == null)
            {
                // 初始化参数
                InitContact(template, callConfig, dialIdType, dialRuleType);
                return null;
            }

            // 是否开启方案验证
            var isUseSchemepb = template.GetParamBase(isUseSchemeConfig.ParamId, false);
            // Scheme validation is on when the switch parameter's Value equals the _ignore
            // constant "0". With it on, numbers are read and written through UiValue; with it off,
            // through Value.
            var isUseScheme = isUseSchemepb.Value == _ignore;


            // 获取接续参数
            if (dialRuleType == DialRuleType.MPTVoiceConnectChangedType)
            {
                #region MPT1343

                if (args is AddRowArgs)
                {
                    // 增加行操作
                    AddRowArgs addRowArgs = args as AddRowArgs;
                    // The new row's number parameter is found by the passive Index 0 ParamId; a
                    // row without it is left alone.
                    ParamBase paramBase = addRowArgs.CurrentRow.GetParamByParamId(callConfig.ParamId);
                    if (paramBase == null)
                        return null;

                    // 获取呼叫ID
                    IList<string> ids = GetNextIdsMPT1314(template, callConfig, 1, dialIdType, isUseScheme, paramBase.IsIdentity);
                    // The ID lookup delegate is attached before the value is set, so the parameter
                    // can resolve the number it is about to receive.
                    paramBase.MPT1343GetUserIdByAirID_Func = QueryMPT1343Scheme.Instance.GetMPT1314FormationPlan;

                    if (isUseScheme)
                    {
                        // 使用方案处理
                        if (ids == null || !ids.Any())
                            addRowArgs.CurrentTable.RowParams.Remove(addRowArgs.CurrentRow);
                        else
                            paramBase.UiValue = ids.ElementAt(0);
                    }
                    else
                    {
                        paramBase.Value = ids.ElementAt(0);
                    }

                    return null;
                }
                else if (args is BatchAddRowArgs)
                {
                    // 批量增加行操作
                    BatchAddRowArgs batchAddRowArgs = args as BatchAddRowArgs;
                    // Newly added rows are the last AddCount rows of the table. For example, with
                    // 10 rows and AddCount 3, rows 1 to 7 are skipped and rows 8 to 10 are
                    // checked.
                    var addRows = batchAddRowArgs.CurrentTable.RowParams.Skip(batchAddRowArgs.CurrentTable.Count - batchAddRowArgs.AddCount).Take(batchAddRowArgs.AddCount);
                    var cps = addRows.Select(x => x.GetParamByParamId(callConfig.ParamId));

                    if (cps == null)
                        return null;

                    List<ParamBase> errorParams = new List<ParamBase>();
                    // Each new row's number is checked against the plan (scheme on) or as an air
                    // ID (scheme off). Valid numbers get their error cleared; invalid ones are
                    // flagged and collected for renumbering.
                    foreach (var cp in cps)
                    {
                        //判断是否符合当前方案
                        bool bResult = true;
                        if (isUseScheme)
                            bResult = QueryMPT1343Scheme.Instance.IsInSchemePlan(cp.UiValue, dialIdType);
                        else
                            bResult = QueryMPT1343Scheme.Instance.CheckAirId(cp.Value);
                        if (!bResult)
                        {
                            cp.SetValidateResult(ErrorTypeEnum.Other);
                            errorParams.Add(cp);
                        }
                        else
                            cp.SetValidateResult(ErrorTypeEnum.ClearError);
                    }

                    // When every added number is valid, the rows keep the numbers they came with.
                    if (!errorParams.Any())
                        return null;


                    // 获取呼叫ID
                    IList<string> ids = GetNextIdsMPT1314(template, callConfig, batchAddRowArgs.AddCount, dialIdType, isUseScheme, errorParams.FirstOrDefault().IsIdentity);

                    // IDs are handed out in order, one per failing parameter, and the loop stops
                    // early when the helper returned fewer IDs than there are failures.
                    for (int i = 0; i < errorParams.Count; i++)
                    {
                        if (i + 1 > ids.Count)
                            break;
                        var cp = errorParams.ElementAt(i);

                        cp.MPT1343GetUserIdByAirID_Func = QueryMPT1343Scheme.Instance.GetMPT1314FormationPlan;

                        if (isUseScheme)

                            cp.UiValue = ids.ElementAt(i);

                        else
                            cp.Value = ids.ElementAt(i);

                    }



                    if (ids.Count < errorParams.Count)
                    {
                        // With 5 invalid params and only 3 new IDs, this keeps the last 2 entries
                        // of errorParams, which got no ID, and their rows are then deleted from the table.
                        errorParams = errorParams.Skip(ids.Count).ToList();

                        // Rows are matched by the UniqueId of their parameter with the same Id as
                        // the first leftover parameter, so each row whose number parameter is
                        // among the leftovers is selected.
                        var willDelRows = batchAddRowArgs.CurrentTable.RowParams.Where(r => errorParams.Exists(p => p.UniqueId == r.GetParamByParamId(errorParams.FirstOrDefault().Id).UniqueId)).ToList();
                        willDelRows.ForEach(x => batchAddRowArgs.CurrentTable.RowParams.Remove(x));
                    }

                    return null;
                }
                else if (args is RowValueChangedArgs)
                {
                    // 行值改变
                    RowValueChangedArgs rowValueChangedArgs = args as RowValueChangedArgs;
                    // The changed number is looked up among the initiative parameters using the
                    // passive slot's ParamId, so both collections must share that parameter id.
                    var callParam = initiativeParamBases.FirstOrDefault(x => x.Id == callConfig.ParamId);
                    if (callParam == null)
                        return null;

                    //判断是否符合当前方案
                    bool bResult = true;
                    if (isUseScheme)
                        bResult = QueryMPT1343Scheme.Instance.IsInSchemePlan(callParam.UiValue, dialIdType);
                    else
                        bResult = QueryMPT1343Scheme.Instance.CheckAirId(callParam.Value);
                    // A number outside the plan, or an invalid air ID, is marked with the Other
                    // error and no conflict check runs.
                    if (!bResult)
                    {
                        callParam.SetValidateResult(ErrorTypeEnum.Other);
                        return null;
                    }

                    // 检查冲突
                    var isDup = false;
                    // The duplicate check runs only for parameters marked IsDuplication. The
                    // calling type compares against initiative slot Index 0, any other type
                    // against slot Index 1.
                    if (callParam.IsDuplication)
                    {
                        if (dialIdType == DialIdType.CallIdType)
                            isDup = IsInTableMPT1343(template,
                                callConfigInitiative.BlockId,
                                callConfigInitiative.ParamId, callParam.UiValue, rowValueChangedArgs.CurrentRow);
                        else
                            isDup = IsInTableMPT1343(template,
                                systemTypeConfigInitiative.BlockId,
                                systemTypeConfigInitiative.ParamId, callParam.UiValue, rowValueChangedArgs.CurrentRow);
                    }
                    if (isDup)
                    {
                        // A duplicate number is marked as a conflict. A number that passes both
                        // checks keeps its current validation result, because this path sets none.
                        callParam.SetValidateResult(ErrorTypeEnum.Conflict);
                        return null;
                    }
                }
                #endregion
            }
            else if (dialRuleType == DialRuleType.CpsxVoiceConnectChangedType)
            {
                if (args is AddRowArgs)
                {
                    // 增加行操作
                    AddRowArgs addRowArgs = args as AddRowArgs;
                    // As in the MPT branch, the row's number parameter is located by the passive
                    // Index 0 ParamId.
                    ParamBase paramBase = addRowArgs.CurrentRow.GetParamByParamId(callConfig.ParamId);
                    if (paramBase == null)
                        return null;
                    // 获取呼叫ID
                    List<string> ids = GetNextIdsMPTCPSX(template, callConfig.BlockId, callConfig.ParamId, 1, dialIdType);

                    paramBase.GetCPSXSchedules = QueryCPSXScheme.Instance.GetCPSXScheme;
                    paramBase.UiValue = ids.ElementAt(0);
                    return null;
                }
                else if (args is BatchAddRowArgs)
                {
                    // 批量增加行操作
                    BatchAddRowArgs batchAddRowArgs = args as BatchAddRowArgs;
                    // The same tail slice as in the MPT branch picks out the rows just added.
                    var addRows = batchAddRowArgs.CurrentTable.RowParams.Skip(batchAddRowArgs.CurrentTable.Count - batchAddRowArgs.AddCount).Take(batchAddRowArgs.AddCount);
                    var cps = addRows.Select(x => x.GetParamByParamId(callConfig.ParamId));

                    if (cps == null)
                        return null;

                    List<ParamBase> errorParams = new List<ParamBase>();
                    foreach (var cp in cps)
                    {
                        //判断是否需要验证                
                        string tranDailNum = string.Empty;
                        // CalcAirId_CPSX is run against the current CPSX scheme, and any nonzero
                        // result counts as a failure; the converted number it writes into
                        // tranDailNum is not used afterwards.
                        var result = CPSXDial.Instance.CalcAirId_CPSX(cp.UiValue, dialIdType, ref tranDailNum, QueryCPSXScheme.Instance.GetCPSXScheme());
                        if (result != 0)
                        {
                            cp.SetValidateResult(ErrorTypeEnum.Other);
                            errorParams.Add(cp);
                        }
                        else
                            cp.SetValidateResult(ErrorTypeEnum.ClearError);
                    }

                    if (!errorParams.Any())
                        return null;

                    // 获取呼叫ID
                    List<string> ids = GetNextIdsMPTCPSX(template, callConfig.BlockId, callConfig.ParamId, errorParams.Count, dialIdType);
                    for (int i = 0; i < errorParams.Count; i++)
                    {
                        if (i + 1 > ids.Count)
                            break;
                        var cp = errorParams.ElementAt(i);

                        cp.GetCPSXSchedules = QueryCPSXScheme.Instance.GetCPSXScheme;
                        cp.UiValue = ids.ElementAt(i);
                    }
                    // Failing rows left without an ID are removed from the table, matched by
                    // UniqueId as in the MPT branch.
                    if (ids.Count < errorParams.Count)
                    {
                        errorParams = errorParams.Skip(ids.Count).ToList();

                        var willDelRows = batchAddRowArgs.CurrentTable.RowParams.Where(r => errorParams.Exists(p => p.UniqueId == r.GetParamByParamId(errorParams.FirstOrDefault().Id).UniqueId)).ToList();
                        willDelRows.ForEach(x => batchAddRowArgs.CurrentTable.RowParams.Remove(x));
                    }
                    return null;
                }
                else if (args is RowValueChangedArgs)
                {
                    // 行值改变
                    RowValueChangedArgs rowValueChangedArgs = args as RowValueChangedArgs;
                    var callParam = initiativeParamBases.FirstOrDefault(x => x.Id == callConfig.ParamId);
                    if (callParam == null)
                        return null;

                    //判断拨号号码是否在方案内
                    var bResult = QueryCPSXScheme.Instance.JudgeDialNoInFormationPlan(callParam.UiValue, dialIdType);
                    if (!bResult)
                    {
                        callParam.SetValidateResult(ErrorTypeEnum.Other);
                        return null;
                    }

                    // 检查冲突
                    var isDup = false;
                    // The CPSX conflict check runs whatever the IsDuplication flag says here and
                    // compares Value rather than UiValue; IsInTable itself still requires the
                    // block's template parameter to allow duplication checks.
                    if (dialIdType == DialIdType.CallIdType)
                        isDup = IsInTable(template, callConfigInitiative.BlockId,
                            callConfigInitiative.ParamId, callParam.Value, rowValueChangedArgs.CurrentRow);
                    else
                        isDup = IsInTable(template, systemTypeConfigInitiative.BlockId,
                            systemTypeConfigInitiative.ParamId, callParam.Value, rowValueChangedArgs.CurrentRow);
                    if (isDup)
                    {
                        callParam.SetValidateResult(ErrorTypeEnum.Conflict);
                        return null;
                    }


                    return null;
                }
            }

            return null;
        }

        void InitContact(TemplateBase template, PassivityParam config, DialIdType dialIdType, DialRuleType dialRuleType)
        {

            if (config == null)
                return;

            var block = BlockDataFactory.Instance.FindBlockData(config.BlockId, template, false);
            if (block == null || block.Table == null)
                return;

            // Every existing row's number parameter plus the one in the table's DataTemplate is
            // prepared, so rows created from the template later inherit the setup. A row without
            // the parameter yields null and is skipped below.
            var cpParams = block.Table.RowParams.Select(x => x.GetParamByParamId(config.ParamId)).ToList();
            cpParams.Add(block.Table.DataTemplate.GetParamByParamId(config.ParamId));
            cpParams.ForEach(x =>
            {
                if (x != null)
                {
                    x.SetUiType(ParamUiType.CallNumberType);
                    x.DialIdType = dialIdType;
                    x.DialRuleType = dialRuleType;
                    // Both the MPT and CPSX delegates are attached whichever rule type is active,
                    // so a later change of system type finds both lookups already in place.
                    x.DialIdIsUseable = QueryMPT1343Scheme.Instance.DialIdIsUsable;
                    x.MPT1343GetUserIdByAirID_Func = QueryMPT1343Scheme.Instance.GetMPT1314FormationPlan;
                    x.GetCPSXSchedules = QueryCPSXScheme.Instance.GetCPSXScheme;
                }
            });
        }


        /// <summary>
        /// 根据系统类型参数获取接续类型
        /// </summary>
        /// <param name="parambase"></param>
        /// <returns></returns>
        DialRuleType GetDialRuleTypeBySystemTypePb(ParamBase parambase)
        {
            var dialrule = DialRuleType.None;
            if (parambase == null)
                return dialrule;
            // The choice is made on the string Value: "1" maps to MPT, and every other value,
            // including "0", falls through to CPSX.
            switch (parambase.Value)
            {
                case "1":
                    dialrule = DialRuleType.MPTVoiceConnectChangedType;
                    break;
                case "0":
                default:
                    dialrule = DialRuleType.CpsxVoiceConnectChangedType;
                    break;
            }

            return dialrule;
        }


        #region 获取下一接续ID

        /// <summary>
        /// 获取下一个接续ID
        /// </summary>
        /// <param name="template"></param>
        /// <returns></returns>
        private List<string> GetNextIdsMPT1314(TemplateBase template, PassivityParam callConfig, int count, DialIdType dialIdType, bool isUseScheme, bool isIdentity = true)
        {
            List<string> ids = new List<string>();
            // Non-identity parameters do not count upward: each requested slot gets the same first
            // dial ID from the MPT scheme. For example, count 3 yields three copies of that one
            // ID.
            if (!isIdentity)
            {
                string initID = QueryMPT1343Scheme.Instance.GetFirstDialId(dialIdType);
                for (int i = 0; i < count; i++)
                {
                    ids.Add(initID);
                }


                return ids;
            }

            // Identity parameters continue numbering from the existing rows, through the scheme's
            // next-ID search when the scheme is on or a plain air-ID scan when it is off.
            if (isUseScheme)
            {//使用1313方案
                ids = GetNextIdsMPT1314(template, callConfig.BlockId, callConfig.ParamId, count, dialIdType);

            }
            else
            {//不使用方案

                ids = GetNextAirIdsMPT1314(template, callConfig.BlockId, callConfig.ParamId, count, dialIdType);
            }
            return ids;
        }

        #region 不使用1313方案

        /// <summary>
        /// 不使用1313方案 MPT1314初始化时取下一个接续ID
        /// </summary>
        /// <param name="template"></param>
        /// <param name="blockId"></param>
        /// <param name="paramId"></param>
        /// <param name="count"></param>
        /// <returns></returns>
        private List<string> GetNextAirIdsMPT1314(TemplateBase template, int blockId, int paramId, int count, DialIdType dialIdType)
        {
            List<string> ids = new List<string>();
            var block = BlockDataFactory.Instance.FindBlockData(blockId, template, false);
            if (block == null || block.Table == null)
                return ids;
            var cps = block.Table.RowParams.Select(x => x.GetParamByParamId(paramId));
            var tails = cps.Select(x => long.Parse(x.Value));
            // The last `count` rows are the ones being numbered, so the starting point is the
            // highest Value among the earlier rows. For example, with 5 rows and count 1,
            // numbering starts after the max of rows 1 to 4. Every Value must parse as a long. With
            // no earlier rows, numbering starts from the first valid ID above 0.
            long intialTail = tails.Take(tails.Count() - count).DefaultIfEmpty(0L).Max();
            // Candidates are counted upward one at a time and kept only when CheckAirId accepts
            // them, so the loop keeps going until count valid IDs are found. For example, from a
            // start of 12 with count 2 it tries 13, 14, 15 and so on until two of them pass.
            while (ids.Count < count)
            {
                intialTail++;
                string tailID = intialTail.ToString();
                try
                {
                    bool bResult = QueryMPT1343Scheme.Instance.CheckAirId(tailID);
                    if (bResult)
                    {
                        ids.Add(tailID);
                    }
                }
                catch (Exception er)
                {
                    // A candidate whose check throws is written to the console and skipped, and
                    // the search goes on with the next number.
                    System.Console.WriteLine(er.Message);
                }
            }
            return ids;
        }


        #endregion


        #region  使用1313方案 mpt1314根据前一个号码获取下一个号码

        /// <summary>
        ///  使用1313方案 mpt1314根据前一个号码获取下一个号码
        /// </summary>
        /// <param name="template"></param>
        /// <param name="blockId"></param>
        /// <param name="paramId"></param>
        /// <param name="count"></param>
        /// <param name="dialIdType"></param>
        private List<string> GetNextIdsMPT1314(TemplateBase template, int blockId, int paramId, int count, DialIdType dialIdType)
        {
            List<string> ids = new List<string>();
            var block = BlockDataFactory.Instance.FindBlockData(blockId, template, false);
            if (block == null || block.Table == null)
                return ids;
            var cps = block.Table.RowParams.Select(x => x.GetParamByParamId(paramId));
            var tails = cps.Select(x => long.Parse(x.UiValue));
            // The start is the highest UiValue among the rows before the last count rows, or 0
            // when there are none. Every UiValue must parse as a long.
            long intialTail = tails.Take(cps.Count() - count).DefaultIfEmpty(0L).Max();
            // ConnectIdType maps to the called side, and every other dial ID type maps to the
            // calling side.
            var isCalling = (dialIdType == DialIdType.ConnectIdType) ? CallType.Called : CallType.Calling;
            // The numbers already in use by the earlier rows are passed along with the start value
            // to GetNextDialId, which produces the next count IDs.
            List<string> dialIds = cps.Take(cps.Count() - count).Select(x => x.UiValue).ToList();
            ids = QueryMPT1343Scheme.Instance.GetNextDialId(intialTail.ToString(), isCalling, count, dialIds);
            return ids;

        }

        #endregion


        private List<string> GetNextIdsMPTCPSX(TemplateBase template, int blockId, int paramId, int count, DialIdType dialIdType)
        {


            List<string> ids = new List<string>();
            var block = BlockDataFactory.Instance.FindBlockData(blockId, template, false);
            if (block == null || block.Table == null)
                return ids;
            var cps = block.Table.RowParams.Select(x => x.GetParamByParamId(paramId));
            var tails = cps.Select(x => long.Parse(x.UiValue));
            // Numbering continues after the highest UiValue of all rows, including the ones being
            // numbered. For example, with UiValues 100, 101 and 105 and count 2, the candidates
            // start at 106. Every UiValue must parse as a long, and the table must have at least
            // one row, since Max throws on an empty sequence.
            long intialTail = tails.Max();
            // Each candidate is kept only if it lies in the CPSX formation plan, and the loop
            // keeps going until count numbers have passed.
            while (ids.Count < count)
            {
                intialTail++;
                string tailID = intialTail.ToString();

                //判断是否需要验证                
                bool bResult = QueryCPSXScheme.Instance.JudgeDialNoInFormationPlan(tailID, dialIdType);
                if (bResult)
                    ids.Add(tailID);
            }
            return ids;


        }


        #endregion

        #region MPT

        #region 呼叫冲突判断

        /// <summary>
        /// 呼叫冲突判断 MPT1347
        /// </summary>
        /// <param name="template"></param>
        /// <param name="blockId"></param>
        /// <param name="paramId"></param>
        /// <param name="value"></param>
        /// <param name="row"></param>
        /// <returns></returns>
        private bool IsInTableMPT1343(TemplateBase template, int blockId, int paramId, string value, RowItemParam row)
        {


            return false;
        }

        #endregion

        #region YJZ

        /// <summary>
        /// 呼叫冲突判断
        /// </summary>
        /// <param name="template"></param>
        /// <param name="blockId"></param>
        /// <param name="paramId"></param>
        /// <param name="value"></param>
        /// <param name="row"></param>
        /// <returns></returns>
        private bool IsInTable(TemplateBase template, int blockId, int paramId, string value, RowItemParam row)
        {
            var block = BlockDataFactory.Instance.FindBlockData(blockId, template, false);
            if (block == null || block.Table == null)
                return false;
            // The template row is never in conflict with anything, so edits to it are not checked.
            if (row == block.Table.DataTemplate)
                return false;
            // Whether duplicates matter is decided by the parameter in the DataTemplate row, not
            // by the row being edited.
            var pb = block.Table.DataTemplate.GetParamByParamId(paramId);
            if (pb == null)
                return false;

            // The edited row is excluded, and each remaining row is expected to hold the
            // parameter, since its Value is read directly.
            var other = block.Table.RowParams.Except(new List<RowItemParam>() { row }).Select(x => x.GetParamByParamId(paramId).Value);

            // A conflict needs both the template parameter's IsDuplication flag and an exact
            // string match with another row's Value.
            return pb.IsDuplication && other.Contains(value);
        }

        #endregion

        #endregion
    }
}
