/*
 * Assigns and checks call numbers (air ids or dial ids) for one column of a contact table,
 * following a system-type setting. AppliedPassivityParamRule finds three passive configs and two
 * initiative configs by Index and picks a dial rule type from the system-type value. It picks
 * group or individual numbering by whether an initiative group config exists, then acts on the
 * kind of event args. Null args set up the column; single and batch row adds get the next free
 * numbers; a value change is checked against the number plan and for duplicates. The MFS/VHF MS
 * branch works through QueryMPT1343Scheme, and the CPSX branch through QueryCPSXScheme and
 * CPSXDial. Every return of the rule is null, so all effects are changes made to parameters and
 * table rows.
 */
using System.Collections.Generic;
using System.Linq;
using CommonBase.BaseDefine;
using WELRITO.ComplexRule.Helpers;
using WELRITO.Config;
using WELRITO.Data.BusinessData;
using WELRITO.Data.DialService;
using WELRITO.DataManager;
using WELRITO.Special;
using System;

namespace WELRITO.ComplexRule.LinkRule.MPT
{
    /// <summary>
    /// Link rule for product type Link_LLBE_MPT_Idle; all its work happens inside
    /// AppliedPassivityParamRule and the private helpers below.
    /// </summary>
    public class MPTContactChangedRule : ComlpexRuleBase
    {
        /// <summary>
        /// String flags compared with parameter Value: a system-type Value of "1" selects MFS/VHF
        /// MS, and a check-use-plan Value of "0" turns the number-plan mode on.
        /// </summary>
        private const string _unIgnore = "1";
        private const string _ignore = "0";

        #region Constructor

        #endregion

        #region override methods from base
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.Link_LLBE_MPT_Idle;
        }

        public override int GetLinkType()
        {
            return 8003;
        }

        /// <summary>
        /// 系统类型和参数集的号码关系混合实现
        /// </summary>
        /// <param name="initiativeParamBases">主动方参数集</param>
        /// <param name="passivityParamBases">被动方参数集</param>
        /// <param name="relation">联动规则配置</param>
        /// <param name="template">模版</param>
        /// <param name="args">加行、值改变、删行等参数事件</param>
        /// <returns></returns>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // The template is required here because every branch reads block data from it; a
            // missing input means the rule makes no change.
            if (initiativeParamBases == null || passivityParamBases == null || relation == null || template == null)
            {
                return null;
            }

            var callConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0); //呼号、识别码 config
            var systemTypeConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 1); //系统类型 config
            var checkUsePlanConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 2); //checkUsePlan config

            var systemTypeParamBase = passivityParamBases.FirstOrDefault(x => x.Id == systemTypeConfig.ParamId); //巡检号码、号码 or MP：M0003測試用_SystemType
            // Without a system-type parameter in the passive set the dial rule cannot be chosen,
            // so nothing is done.
            if (systemTypeConfig == null || systemTypeParamBase == null)
            {
                return null;
            }

            var initiativeParam_Group = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0); //巡检号码 config
            var initiativeParam_CPSXDial = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1); //巡检号码 config

            var dialRuleType = GetDialRuleTypeBySystemTypePb(systemTypeParamBase); //通話先號碼：Scheme-MP
            // Group numbering depends only on whether an initiative config with Index 0 exists,
            // not on any parameter value.
            var dialIdType = initiativeParam_Group != null ? DialIdType.Group : DialIdType.Indiv;   //通話先號碼：Scheme-加/散
            // Null args is the initialization call: the call-number column of every row and of the
            // table's DataTemplate is configured, and no numbering or validation runs.
            if (args == null)//初始化值(值改变拦截器主动调用)
            {
                InitContact(template, callConfig, dialIdType, dialRuleType);
                return null;
            }

            //isUseSchedule = true:使用通話先號碼:Scheme的配置(false:不勾选，直接赋值/反算/替换collision)(只有mpt有该字段)
            var isUseSchedule = template.GetParamBase(checkUsePlanConfig.ParamId).Value == _ignore;
            if (dialRuleType == DialRuleType.MFS_VHF_MS)
            {
                #region Dial Rule MFS/VHF MS

                // A single new row gets exactly one number in its call-number parameter.
                if (args is AddRowArgs)
                {
                    var addRowArgs = args as AddRowArgs;

                    var changeParamBase = addRowArgs.CurrentRow.GetParamByParamId(callConfig.ParamId);
                    if (changeParamBase == null)
                    {
                        return null;
                    }

                    // The parameter's IsIdentity is passed on: when it is false, GetNextIdsMPT1314
                    // returns copies of the first dial id instead of searching for a free one.
                    var nextIds = GetNextIdsMPT1314(template, callConfig, 1, dialIdType, isUseSchedule, changeParamBase.IsIdentity);
                    // Gives the parameter the lookup it uses to map an air id to a formation-plan
                    // entry.
                    changeParamBase.MPT1343GetUserIdByAirID_Func = QueryMPT1343Scheme.Instance.GetMPT1314FormationPlan;

                    if (isUseSchedule)
                    {
                        // In plan mode an empty result means no free number is left, so the new
                        // row is taken out of the table instead of being kept without a number.
                        if (nextIds == null || nextIds.Any() == false)
                        {
                            addRowArgs.CurrentTable.RowParams.Remove(addRowArgs.CurrentRow);
                        }
                        else
                        {
                            changeParamBase.UiValue = nextIds.ElementAt(0);
                        }
                    }
                    else
                    {
                        changeParamBase.Value = nextIds.ElementAt(0);
                    }

                    return null;
                }
                if (args is BatchAddRowArgs)
                {
                    var batchAddRowArgs = args as BatchAddRowArgs;
                    // New rows are at the end of the table, so skipping Count minus AddCount takes
                    // just the added rows. Example: a table of 10 rows after adding 3 skips 7 and
                    // reads rows 8 to 10.
                    var paramBases = batchAddRowArgs.CurrentTable.RowParams.Skip(batchAddRowArgs.CurrentTable.Count - batchAddRowArgs.AddCount)
                        .Take(batchAddRowArgs.AddCount).Select<RowItemParam, ParamBase>(x => x.GetParamByParamId(callConfig.ParamId));
                    if (paramBases == null)
                    {
                        return null;
                    }

                    List<ParamBase> errorParams = new List<ParamBase>();
                    foreach (var paramBase in paramBases)
                    {
                        // Each added value is checked first; only the values that fail the plan
                        // check get new numbers below.
                        bool isInPlan = true;
                        if (isUseSchedule)
                        {
                            isInPlan = QueryMPT1343Scheme.Instance.IsInSchemePlan(paramBase.UiValue, dialIdType);
                        }
                        else
                        {
                            isInPlan = QueryMPT1343Scheme.Instance.CheckAirId(paramBase.Value);
                        }
                        if (!isInPlan)//检查参数在Formation中是否存在
                        {
                            paramBase.SetValidateResult(ErrorTypeEnum.IsNotInFormationPlan);
                            errorParams.Add(paramBase);
                        }
                        else
                        {
                            paramBase.SetValidateResult(ErrorTypeEnum.Error);
                        }
                    }

                    if (!errorParams.Any())
                    {
                        return null;
                    }

                    // Numbers are requested for AddCount rows, and the IsIdentity of the first
                    // failing parameter stands for all of them.
                    var temp = GetNextIdsMPT1314(template, callConfig, batchAddRowArgs.AddCount, dialIdType, isUseSchedule, errorParams.FirstOrDefault().IsIdentity);
                    for (int i = 0; i < errorParams.Count; ++i)
                    {
                        // The loop stops when there are fewer new numbers than failing parameters;
                        // the rest are handled below.
                        if (i + 1 > temp.Count)
                        {
                            break;
                        }
                        var errorParam = errorParams.ElementAt(i);
                        errorParam.MPT1343GetUserIdByAirID_Func = QueryMPT1343Scheme.Instance.GetMPT1314FormationPlan;
                        if (isUseSchedule)
                        {
                            errorParam.UiValue = temp.ElementAt(i);
                        }
                        else
                        {
                            errorParam.Value = temp.ElementAt(i);
                        }
                    }

                    // Failing parameters that received no number have their rows removed. Rows are
                    // matched by the UniqueId of the parameter with the first error parameter's
                    // Id. Example: 5 failing rows and 3 new numbers means the first 3 are
                    // renumbered and the last 2 rows are removed.
                    if (temp.Count < errorParams.Count)
                    {
                        errorParams = errorParams.Skip(temp.Count).ToList();
                        batchAddRowArgs.CurrentTable.RowParams.Where(r => errorParams.Exists(p => p.UniqueId == r.GetParamByParamId(errorParams.FirstOrDefault().Id).UniqueId)).ToList().ForEach(x =>
                        {
                            batchAddRowArgs.CurrentTable.RowParams.Remove(x);
                        });
                    }

                    return null;
                }
                if (args is RowValueChangedArgs)
                {
                    var rowValueChangedArgs = args as RowValueChangedArgs;

                    // On a value change the edited parameter is read from the initiative set,
                    // using the call-number config's ParamId.
                    var changeParamBase = initiativeParamBases.FirstOrDefault(x => x.Id == callConfig.ParamId);
                    if (changeParamBase == null)
                    {
                        return null;
                    }

                    //检查参数在Formation中是否存在
                    var isExistInFormationPlan = true;
                    if (isUseSchedule)
                    {
                        isExistInFormationPlan = QueryMPT1343Scheme.Instance.IsInSchemePlan(changeParamBase.UiValue, dialIdType);
                    }
                    else
                    {
                        isExistInFormationPlan = QueryMPT1343Scheme.Instance.CheckAirId(changeParamBase.Value);
                    }

                    // A plan failure marks the parameter and returns at once, so the duplicate
                    // check runs only for numbers the plan accepts.
                    if (!isExistInFormationPlan)
                    {
                        changeParamBase.SetValidateResult(ErrorTypeEnum.IsNotInFormationPlan);
                        return null;
                    }

                    var isInTable = false;
                    // The duplicate check runs only when the parameter is flagged IsDuplication.
                    // The group config or the CPSXDial config supplies the block and column,
                    // depending on dialIdType.
                    if (changeParamBase.IsDuplication)
                    {
                        if (dialIdType == DialIdType.Group)
                        {
                            isInTable = IsInTableMPT1343(template, initiativeParam_Group.BlockId, initiativeParam_Group.ParamId, changeParamBase.UiValue, rowValueChangedArgs.CurrentRow);
                        }
                        else
                        {
                            isInTable = IsInTableMPT1343(template, initiativeParam_CPSXDial.BlockId, initiativeParam_CPSXDial.ParamId, changeParamBase.UiValue, rowValueChangedArgs.CurrentRow);
                        }
                    }

                    if (isInTable)
                    {
                        changeParamBase.SetValidateResult(ErrorTypeEnum.DuplicationError);
                        return null;
                    }
                }
                #endregion
            }
            else if (dialRuleType == DialRuleType.CPSX)
            {
                #region Dial Rule TRAFFIC/CPSX
                //使用格式计划
                if (args is AddRowArgs)
                {
                    // CPSX numbering always works on UiValue and the CPSX plan; the check-use-plan
                    // flag does not apply in this branch.
                    var changeParamBase = (args as AddRowArgs).CurrentRow.GetParamByParamId(callConfig.ParamId);
                    if (changeParamBase == null)
                    {
                        return null;
                    }

                    // The search starts above the largest UiValue in the column, and that largest
                    // value includes the new row's own current UiValue.
                    var nextIds = GetNextIdsMPTCPSX(template, callConfig.BlockId, callConfig.ParamId, 1, dialIdType);
                    // Gives the parameter the CPSX plan getter it uses to resolve its number.
                    changeParamBase.GetCPSXSchedules = QueryCPSXScheme.Instance.GetCPSXScheme;
                    changeParamBase.UiValue = nextIds.ElementAt(0);

                    return null;
                }
                if (args is BatchAddRowArgs)
                {
                    var batchAddRowArgs = args as BatchAddRowArgs;
                    var paramBases = batchAddRowArgs.CurrentTable.RowParams.Skip(batchAddRowArgs.CurrentTable.Count - batchAddRowArgs.AddCount)
                        .Take(batchAddRowArgs.AddCount).Select<RowItemParam, ParamBase>(x => x.GetParamByParamId(callConfig.ParamId));
                    if (paramBases == null)
                    {
                        return null;
                    }

                    List<ParamBase> errorParams = new List<ParamBase>();
                    foreach (var paramBase in paramBases)
                    {
                        string dialIdTypeTemp = string.Empty;
                        // A result of 0 means the number could be turned into an air id under the
                        // CPSX plan; any other result counts as not in the plan.
                        var handleResult = CPSXDial.Instance.CalcAirId_CPSX(paramBase.UiValue, dialIdType, ref dialIdTypeTemp, QueryCPSXScheme.Instance.GetCPSXScheme());
                        if (handleResult != 0)
                        {
                            paramBase.SetValidateResult(ErrorTypeEnum.IsNotInFormationPlan);
                            errorParams.Add(paramBase);
                        }
                        else
                        {
                            paramBase.SetValidateResult(ErrorTypeEnum.Error);
                        }
                    }

                    if (!errorParams.Any())
                    {
                        return null;
                    }

                    // Unlike the MFS/VHF MS branch, only as many numbers as there are failing rows
                    // are requested.
                    var temp = GetNextIdsMPTCPSX(template, callConfig.BlockId, callConfig.ParamId, errorParams.Count, dialIdType);
                    for (int i = 0; i < errorParams.Count; ++i)
                    {
                        if (i + 1 > temp.Count)
                        {
                            break;
                        }
                        var errorParam = errorParams.ElementAt(i);
                        errorParam.GetCPSXSchedules = QueryCPSXScheme.Instance.GetCPSXScheme;
                        // The same row-removal rule as in the MFS/VHF MS branch follows for
                        // failing rows left without a number.
                        errorParam.UiValue = temp.ElementAt(i);
                    }

                    if (temp.Count < errorParams.Count)
                    {
                        errorParams = errorParams.Skip(temp.Count).ToList();
                        batchAddRowArgs.CurrentTable.RowParams.Where(r => errorParams.Exists(p => p.UniqueId == r.GetParamByParamId(errorParams.FirstOrDefault().Id).UniqueId)).ToList().ForEach(x =>
                        {
                            batchAddRowArgs.CurrentTable.RowParams.Remove(x);
                        });
                    }

                    return null;
                }
                if (args is RowValueChangedArgs)
                {
                    var rowValueChangedArgs = args as RowValueChangedArgs;

                    var changeParamBase = initiativeParamBases.FirstOrDefault(x => x.Id == callConfig.ParamId);
                    if (changeParamBase == null)
                    {
                        return null;
                    }

                    // The plan check uses UiValue, while the duplicate check below compares Value
                    // against the other rows.
                    var isExistInFormationPlan = QueryCPSXScheme.Instance.JudgeDialNoInFormationPlan(changeParamBase.UiValue, dialIdType);
                    if (!isExistInFormationPlan)
                    {
                        changeParamBase.SetValidateResult(ErrorTypeEnum.IsNotInFormationPlan);
                        return null;
                    }

                    var isInTable = false;
                    // IsInTable is used here without checking the changed parameter's
                    // IsDuplication; instead it reads the flag from the table's DataTemplate
                    // parameter.
                    if (dialIdType == DialIdType.Group)
                    {
                        isInTable = IsInTable(template, initiativeParam_Group.BlockId, initiativeParam_Group.ParamId, changeParamBase.Value, rowValueChangedArgs.CurrentRow);
                    }
                    else
                    {
                        isInTable = IsInTable(template, initiativeParam_CPSXDial.BlockId, initiativeParam_CPSXDial.ParamId, changeParamBase.Value, rowValueChangedArgs.CurrentRow);
                    }
                    if (isInTable)
                    {
                        changeParamBase.SetValidateResult(ErrorTypeEnum.DuplicationError);
                        return null;
                    }
                }
                #endregion
            }
            return null;
        }

        #endregion

        #region private help methods

        /// <summary>
        /// 初始化系统类型，呼号、识别码的参数集
        /// </summary>
        /// <param name="template">模版</param>
        /// <param name="config">联动规则配置</param>
        /// <param name="dialIdType">号段集类型</param>
        /// <param name="dialRuleType">呼号计算方式(MP：mfs/vhf或cpsx)</param>
        private void InitContact(TemplateBase template, PassivityParam config, DialIdType dialIdType, DialRuleType dialRuleType)
        {
            // With no call-number config there is no column to set up.
            if (config != null)
            {
                var blockData = BlockDataFactory.Instance.FindBlockData(config.BlockId, template);
                if (blockData != null && blockData.Table != null)
                {
                    // Rows that lack the parameter give null and are skipped by the null check;
                    // the DataTemplate's parameter is configured together with the existing rows.
                    var paramBases = blockData.Table.RowParams.Select(x => x.GetParamByParamId(config.ParamId)).ToList();
                    paramBases.Add(blockData.Table.DataTemplate.GetParamByParamId(config.ParamId));
                    paramBases.ForEach(x =>
                    {
                        if (x != null)
                        {
                            // Each parameter gets the air-id UI type, the group or individual
                            // type, the dial rule, and the plan lookups used later by both
                            // branches.
                            x.SetUiType(ParamUiType.AirId);
                            x.DialIdType = dialIdType;
                            x.DialRuleType = dialRuleType;
                            x.DialIdIsUseable = QueryMPT1343Scheme.Instance.DialIdIsUsable;
                            //MPT18特有
                            x.MPT1343GetUserIdByAirID_Func = QueryMPT1343Scheme.Instance.GetMPT1314FormationPlan;
                            x.GetCPSXSchedules = QueryCPSXScheme.Instance.GetCPSXScheme;
                        }
                    });
                }
            }
        }

        /// <summary>
        /// Maps the system-type parameter to a dial rule: a null parameter gives None, a Value of
        /// exactly "1" gives MFS_VHF_MS, and any other Value, including "0", empty or null, gives
        /// CPSX.
        /// </summary>
        private DialRuleType GetDialRuleTypeBySystemTypePb(ParamBase parambase)
        {
            var type = DialRuleType.None;
            if (parambase == null)
            {
                return type;
            }

            //MPT18的systemTypeParam的value值
            var value = parambase.Value;
            // The first test is covered by the second, so the condition comes down to Value not
            // equal to "1".
            if (value == _ignore || value != _unIgnore)
            {
                type = DialRuleType.CPSX;
            }
            else
            {
                type = DialRuleType.MFS_VHF_MS;
            }

            return type;
        }

        /// <summary>
        /// Picks how the MFS/VHF MS numbers are made. A non-identity parameter gets count copies of
        /// the first dial id; otherwise plan mode searches the plan, and non-plan mode counts air
        /// ids upward.
        /// </summary>
        private List<string> GetNextIdsMPT1314(TemplateBase template, PassivityParam callConfig, int count, DialIdType dialIdType, bool isUseScheme, bool isIdentity = true)
        {
            List<string> nextIds = new List<string>();
            if (!isIdentity)
            {
                string value = QueryMPT1343Scheme.Instance.GetFirstDialId(dialIdType);
                for (int i = 0; i < count; i++)
                {
                    nextIds.Add(value);
                }
                return nextIds;
            }

            if (isUseScheme)
            {
                nextIds = GetNextIdsMPT1314(template, callConfig.BlockId, callConfig.ParamId, count, dialIdType);
            }
            else
            {
                nextIds = GetNextAirIdsMPT1314(template, callConfig.BlockId, callConfig.ParamId, count, dialIdType);
            }

            return nextIds;
        }

        /// <summary>
        /// 获取下一组呼号，不是用后台格式计划的方式
        /// </summary>
        /// <param name="template"></param>
        /// <param name="blockId"></param>
        /// <param name="paramId"></param>
        /// <param name="count"></param>
        /// <param name="dialIdType"></param>
        /// <returns></returns>
        private List<string> GetNextAirIdsMPT1314(TemplateBase template, int blockId, int paramId, int count, DialIdType dialIdType)
        {
            List<string> nextIds = new List<string>();
            var blockData = BlockDataFactory.Instance.FindBlockData(blockId, template);
            if (blockData == null || blockData.Table == null)
            {
                return nextIds;
            }

            var datas = blockData.Table.RowParams.Select(x => x.GetParamByParamId(paramId)).Select(x => long.Parse(x.Value));
            // New rows sit at the end of the table, so leaving out the last count rows takes the
            // maximum over the numbers that were there before the add. Example: values 100, 101,
            // 105 plus two new rows gives 105, and candidates are tried from 106 upward. Every
            // row's Value must parse as a long, or Parse throws. With no older rows the maximum
            // is taken as 0.
            long nextId = datas.Take(datas.Count() - count).DefaultIfEmpty().Max();
            // The loop ends only when count candidates have passed CheckAirId. A candidate whose
            // check throws is written to the console and skipped, and counting goes on from the
            // next number.
            while (nextIds.Count < count)
            {
                nextId++;
                string candidateId = nextId.ToString();
                try
                {
                    if (QueryMPT1343Scheme.Instance.CheckAirId(candidateId))
                    {
                        nextIds.Add(candidateId);
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                }
            }
            return nextIds;
        }

        /// <summary>
        /// Plan-mode search over UiValue. The largest existing number and the list of numbers
        /// already in use are worked out without the last count rows. The plan's GetNextDialId then
        /// gives count numbers after that largest one, and the numbers in use are passed to it as
        /// well.
        /// </summary>
        private List<string> GetNextIdsMPT1314(TemplateBase template, int blockId, int paramId, int count, DialIdType dialIdType)
        {
            List<string> nextIds = new List<string>();
            var blockData = BlockDataFactory.Instance.FindBlockData(blockId, template);
            if (blockData == null || blockData.Table == null)
            {
                return nextIds;
            }

            var paramBases = blockData.Table.RowParams.Select<RowItemParam, ParamBase>(x => x.GetParamByParamId(paramId));
            // Every UiValue in the column must parse as a long, or Parse throws; the added rows
            // are parsed too even though they are left out below.
            var datas = paramBases.Select(x => long.Parse(x.UiValue));
            // Example: UiValues 10, 12 and one new row with count 1 give 12 as the start, and the
            // in-use list is 10 and 12. With no older rows the start is 0.
            long nextId = datas.Take(datas.Count() - count).DefaultIfEmpty().Max();
            // The group or individual numbering type is turned into the matching CallType that the
            // plan query takes.
            var dialType = dialIdType == DialIdType.Group ? CallType.Group : CallType.Indiv;
            var popuDialIds = paramBases.Take(paramBases.Count() - count).Select(x => x.UiValue).ToList();//当前存在的号码
            nextIds = QueryMPT1343Scheme.Instance.GetNextDialId(nextId.ToString(), dialType, count, popuDialIds);
            return nextIds;
        }

        /// <summary>
        /// This walks upward from the current maximum and keeps only the numbers the CPSX plan
        /// accepts, until count numbers are found or the largest CPSX dial id is reached. Fewer
        /// than count numbers come back when the plan has no more above the maximum.
        /// </summary>
        private List<string> GetNextIdsMPTCPSX(TemplateBase template, int blockId, int paramId, int count, DialIdType dialIdType)
        {
            List<string> nextIds = new List<string>();
            var blockData = BlockDataFactory.Instance.FindBlockData(blockId, template);
            if (blockData == null || blockData.Table == null)
            {
                return nextIds;
            }

            // The start is the largest UiValue over every row, new rows included.
            var nextId = blockData.Table.RowParams.Select(x => x.GetParamByParamId(paramId)).Select(x => long.Parse(x.UiValue)).Max();
            // The upper limit is the largest CPSX dial id for this numbering type, so the walk
            // cannot pass it.
            var maxId = long.Parse(CPSXDial.Instance.GetMaxDialId(DialRuleType.CPSX, dialIdType));
            // Example: a largest value of 205, a limit of 210 and a count of 3 try 206 upward and
            // stop at 210, even if fewer than 3 numbers were accepted.
            while (nextIds.Count < count && nextId < maxId)
            {
                nextId++;
                string candidateId = nextId.ToString();
                if (QueryCPSXScheme.Instance.JudgeDialNoInFormationPlan(candidateId, dialIdType))
                {
                    nextIds.Add(candidateId);
                }
            }
            return nextIds;
        }

        /// <summary>
        /// 检查某值是否已经存在对应的配置集合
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

        /// <summary>
        /// Reports a duplicate only when the block and table exist, the row is not the
        /// DataTemplate, the DataTemplate has the parameter flagged IsDuplication, and some other
        /// row has the same Value.
        /// </summary>
        private bool IsInTable(TemplateBase template, int blockId, int paramId, string value, RowItemParam row)
        {
            var blockData = BlockDataFactory.Instance.FindBlockData(blockId, template);
            if (blockData == null || blockData.Table == null)
            {
                return false;
            }

            //不包括模板表的当前值
            if (row == blockData.Table.DataTemplate)
            {
                return false;
            }

            var param = blockData.Table.DataTemplate.GetParamByParamId(paramId);
            if (param == null)
            {
                return false;
            }

            // The edited row is removed from the comparison so that a value is never counted as a
            // duplicate of itself. Example: rows with values 7, 8 and the edited row with value 8
            // give the set 7, 8 for the other rows, and the result is true.
            var values = blockData.Table.RowParams.Except(new List<RowItemParam>() { row }).Select(x => x.GetParamByParamId(paramId).Value);
            if (param.IsDuplication && values.Contains(value))
            {
                return true;
            }
            return false;
        }
        #endregion
    }
}
