using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using CommonBase.BaseDefine;
using WELRITO.Config;
using WELRITO.Controls;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.Data.DialService;
using WELRITO.DataManager;
using DBService;
using DBService.Common;
using WELRITO.Special;

namespace WELRITO.ComplexRule
{
    /// <summary>
    /// P3拨号规则
    /// </summary>
    public class TrunkingP3DailRule : ComlpexRuleBase
    {
        /// <summary>
        /// 获取业务指引类型
        /// </summary>
        /// <returns>返回业务指引类型</returns>
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.Work;
        }
        /// <summary>
        /// 获取业务类型
        /// </summary>
        /// <returns>返回业务类型</returns>
        public override int GetLinkType()
        {
            return 3003;
        }
        /// <summary>
        /// 检测当前业务是否满足协议业务规则
        /// </summary>
        /// <param name="relation">业务对象</param>
        /// <param name="e">条目被修改参数</param>
        public override void CalculateRulePattern(ComplexLink relation, ValueChangedArgs e)
        {
            // Reset first so that every early return below leaves pattern 0. In Mode 0 the apply
            // methods then take the pattern-0 path, which revalidates values rather than
            // rebuilding tables.
            RulePattern = 0;
            if (relation == null || e == null)
            {
                return;
            }
            // Only a change to one of this link's own initiative parameters is classified. A
            // change to any other parameter keeps pattern 0.
            if (relation.InitiativeParamCollection.Where(x => x.ParamId == e.CurrentParamBase.Id).FirstOrDefault() == null)
            {
                return;
            }
            // curRule is taken from the parameter's current Value and modifyRule from the incoming
            // ChangedValue, so the pattern describes the direction of the switch.
            var curRule = e.CurrentParamBase.Value.AnalyzingDialRuleType();
            var modifyRule = e.ChangedValue.AnalyzingDialRuleType();
            // Transitions that give pattern 1: P3 to ZJ or Flat, and ZJ to P3 or Flat. Flat to P3
            // or ZJ gives pattern 2. Any other pair, such as P3 to P3 or a rule type outside these
            // three, stays at 0. For example, a change from Flat to ZJ sets RulePattern to 2.
            if (curRule == DialRuleType.P3)
            {
                if (modifyRule == DialRuleType.ZJ || modifyRule == DialRuleType.Flat)
                {
                    RulePattern = 1;
                }
            }
            else if (curRule == DialRuleType.Flat)
            {
                if (modifyRule == DialRuleType.P3 || modifyRule == DialRuleType.ZJ)
                {
                    RulePattern = 2;
                }
            }
            else if (curRule == DialRuleType.ZJ)
            {
                if (modifyRule == DialRuleType.P3 || modifyRule == DialRuleType.Flat)
                {
                    RulePattern = 1;
                }
            }
        }
        /// <summary>
        /// 检测当前业务是否满足协议业务规则(通用表格)
        /// </summary>
        /// <param name="relation">业务对象</param>
        /// <param name="args">条目被修改参数</param>
        public override void CalculateTableRulePattern(ComplexLink relation, BaseSourceArgs args)
        {
            // The result is 100 whenever at least one argument is non-null, and 0 only when both
            // are null. Both apply methods return null when RulePattern is 100 or more, so this
            // value stops both of them.
            RulePattern = 0;
            if (relation != null || args != null)
            {
                RulePattern = 100;
            }
        }
        /// <summary>
        /// 应用协议条目业务规则
        /// </summary>
        /// <param name="initiativeParamBases">主动条目队列</param>
        /// <param name="passivityParamBases">被动条目队列</param>
        /// <param name="relation">业务对象</param>
        /// <param name="args">参数更改类型</param>
        /// <param name="template">所在模板类</param>
        /// <returns>返回被动参数列表</returns>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // Returns null, with nothing changed, when an input is missing or empty or when a
            // table change has set RulePattern to 100 or more.
            if (initiativeParamBases == null
                || passivityParamBases == null
                || relation == null
                || !initiativeParamBases.Any()
                || !passivityParamBases.Any()
                || RulePattern >= 100)
            {
                return null;
            }
            // The initiative entry at Index 0 names the dial-rule parameter. Its ParamBase is then
            // found by Id in the collection that was passed in, and its Value decides the new rule
            // type for every helper.
            var initiativeParam = relation.InitiativeParamCollection.Where(x => x.Index == 0).FirstOrDefault();
            if (initiativeParam == null)
            {
                return null;
            }
            var initiativeParamBase = initiativeParamBases.Where(x => x.Id == initiativeParam.ParamId).FirstOrDefault();
            if (initiativeParamBase == null)
            {
                return null;
            }
            // Only Mode 0 runs a pattern helper. In other modes the parameters are left alone, but
            // the group-list resync below still runs.
            if (relation.Mode == 0)
            {
                // CalculateRulePattern only produces 0, 1, 2 or 100, and 100 has already returned
                // above, so one of these three cases always runs in Mode 0.
                switch (RulePattern)
                {
                    case 2:
                        AppliedPassivityParamRulePattern2(initiativeParamBase, passivityParamBases, relation);
                        break;
                    case 0:
                        AppliedPassivityParamRulePattern0(initiativeParamBase, passivityParamBases, relation);
                        break;
                    case 1:
                        AppliedPassivityParamRulePattern1(initiativeParamBase, passivityParamBases, relation);
                        break;
                }
            }
            // Runs for every mode and pattern. The block at Index 1002 is the source of the
            // group-call value. The blocks at Index 1007 and Index 1008 are the two child tables
            // whose selection column is updated from it.
            PassivityBlock contactBlock = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 1002);//终端表
            PassivityBlock callPropertyConfig = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 1007);//扫描组属性配置块
            ResetGroupListConfig(template, contactBlock, callPropertyConfig, initiativeParamBase.Value.AnalyzingDialRuleType());
            PassivityBlock subContactBlock = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 1008);//终端表子表
            // The same source block is used a second time, now against the Index 1008 sub-table,
            // so both child tables end up with the same rule type and template value.
            ResetGroupListConfig(template, contactBlock, subContactBlock, initiativeParamBase.Value.AnalyzingDialRuleType());
            // The collection that comes back is the same instance that was passed in, with its
            // entries changed in place.
            return passivityParamBases;
        }
        /// <summary>
        /// 去除冗余的组呼配置
        /// </summary>
        /// <param name="template">所在模板类</param>
        /// <param name="groupCallListConfig">组呼选择条目</param>
        /// <param name="scanGroupListConfig">扫描组选择条目</param>
        /// <param name="ruleType">拨号规则条目值类型</param>
        private void ResetGroupListConfig(TemplateBase template, PassivityBlock groupCallListConfig, PassivityBlock scanGroupListConfig, DialRuleType ruleType)
        {
            // Without a template no block data can be looked up, and without a target entry there
            // is nothing to update, so both cases return unchanged.
            if (template == null || scanGroupListConfig == null)
            {
                return;
            }
            // The target must resolve to a ChildTable that has at least one sub-table. A block of
            // any other type is skipped.
            var blockUaData = BlockDataFactory.Instance.FindBlockData(scanGroupListConfig.BlockId, template, false);
            if (blockUaData == null || blockUaData.BlockType != EnumsDefine.BlockType.ChildTable)
            {
                return;
            }
            if (blockUaData.Table2D == null || !blockUaData.Table2D.TableParams.Any())
            {
                return;
            }
            // Rows from every sub-table are gathered into one list, and the shared DataTemplate
            // row is added to it, so the template carries the same settings as the existing rows.
            var rowItems = new List<RowItemParam>();
            rowItems.AddRange(blockUaData.Table2D.TableParams.SelectMany(x => x.RowParams));
            rowItems.Add(blockUaData.Table2D.DataTemplate);//自定义一行
            rowItems.ForEach(row =>
            {
                // Each row's selection column gets the binary UI, the Dispatcher id type and the
                // new rule type. Values in the existing rows are not changed here.
                var scanGroupListParam = row.GetParamByParamId(scanGroupListConfig.ParamId);//扫描组选择
                if (scanGroupListParam != null)
                {
                    scanGroupListParam.SetUiType(ParamUiType.BinaryRule);
                    scanGroupListParam.DialIdType = DialIdType.Dispatcher;
                    scanGroupListParam.DialRuleType = ruleType;
                }
            });
            // The rule settings above are already applied before this point. The checks below only
            // decide whether a value is copied, so a missing or non-CommonTable source stops just
            // the copy.
            var blockData = BlockDataFactory.Instance.FindBlockData(groupCallListConfig.BlockId, template, false);
            if (blockData == null || blockData.BlockType != EnumsDefine.BlockType.CommonTable)
            {
                return;
            }
            if (!blockData.Table.RowParams.Any())
            {
                return;
            }
            // Only the first row of the source table supplies the value. Its parameter with the
            // target entry's ParamId is the one used.
            var groupCallListParam = blockData.Table.RowParams[0].GetParamByParamId(groupCallListConfig.ParamId);//组呼
            if (groupCallListParam == null)
            {
                return;
            }
            // The copied value goes into the DataTemplate's column only. Rows already present in
            // the sub-tables keep their own values.
            var scanGroupListParam1 = blockUaData.Table2D.DataTemplate.GetParamByParamId(scanGroupListConfig.ParamId);//扫描组选择
            if (scanGroupListParam1 != null)
            {
                scanGroupListParam1.Value = groupCallListParam.Value;
            }
        }

        /// <summary>
        /// 应用被动参数配置模式业务规则，从P3拨号策略转出(或从自主，20键，比例拨号切换入）
        /// </summary>
        /// <param name="p3DialParamBase">拨号规则参数条目</param>
        /// <param name="passivityParamBases">被动参数条目队列</param>
        /// <param name="relation">业务对象</param>
        private void AppliedPassivityParamRulePattern0(ParamBase p3DialParamBase, ICollection<ParamBase> passivityParamBases, ComplexLink relation)
        {
            // Any exception thrown in this block is logged and swallowed. Changes made before the
            // failure stay in place, and the steps after it are skipped.
            try
            {
                // The rule type comes from the new value of the dial-rule parameter. Every branch
                // below compares against it.
                DialRuleType dialRuleType = p3DialParamBase.Value.AnalyzingDialRuleType();
                // Passive entries at Index 0, 1, 2 and 11 get the new rule type. Index 11 uses the
                // Normal id type and the other three use Dispatcher. The binary UI is set only
                // when the rule is ZJ, P3 or Flat, and any other rule type keeps the current UI
                // type.
                var passivityParams = relation.PassivityParamCollection.Where(x => x.Index == 0 || x.Index == 1 || x.Index == 2 || x.Index == 11);
                if (passivityParams != null || passivityParams.Count() > 0)
                {
                    foreach (var data in passivityParams)
                    {
                        var paramBase = passivityParamBases.Where(x => x.Id == data.ParamId).FirstOrDefault();
                        if (paramBase != null)
                        {
                            var dialIdType = DialIdType.Dispatcher;
                            if (data.Index == 11)
                            {//调度组呼
                                dialIdType = DialIdType.Normal;
                            }
                            paramBase.DialIdType = dialIdType;
                            paramBase.DialRuleType = dialRuleType;
                            if (dialRuleType == DialRuleType.ZJ || dialRuleType == DialRuleType.P3 || dialRuleType == DialRuleType.Flat)
                            {
                                paramBase.SetUiType(ParamUiType.BinaryRule);
                            }
                        }
                    }
                }
                // The Index 3 entry always gets the Normal id type and the binary UI, whatever the
                // rule type.
                passivityParams = relation.PassivityParamCollection.Where(x => x.Index == 3);
                if (passivityParams != null || passivityParams.Count() > 0)
                {
                    foreach (var data in passivityParams)
                    {
                        var paramBase = passivityParamBases.Where(x => x.Id == data.ParamId).FirstOrDefault();
                        if (paramBase != null)
                        {
                            var dialIdType = DialIdType.Normal;
                            paramBase.DialIdType = dialIdType;
                            paramBase.DialRuleType = dialRuleType;
                            paramBase.SetUiType(ParamUiType.BinaryRule);
                        }
                    }
                }
                // Index 7 and Index 8 are enabled for ZJ and P3 and disabled for Flat; any other
                // rule type leaves them as they are. The Index 7 ParamBase is also kept, because
                // the Index 5 step at the end computes its value from it.
                ParamBase scanGroupListConfigParamBase = null;
                passivityParams = relation.PassivityParamCollection.Where(x => x.Index == 7 || x.Index == 8);//扫描组选择
                if (passivityParams != null || passivityParams.Count() > 0)
                {
                    foreach (var data in passivityParams)
                    {
                        var paramBase = passivityParamBases.Where(x => x.Id == data.ParamId).FirstOrDefault();
                        if (paramBase != null)
                        {
                            if (data.Index == 7)
                            {
                                scanGroupListConfigParamBase = paramBase;
                            }
                            if (dialRuleType == DialRuleType.ZJ || dialRuleType == DialRuleType.P3)
                            {
                                paramBase.Enable = true;
                            }
                            else if (dialRuleType == DialRuleType.Flat)
                            {
                                paramBase.Enable = false;
                            }
                        }
                    }
                }

                // If no passive entry has Index 9, reading ParamId throws here and the catch ends
                // the method. That also skips the Index 10 and Index 5 steps.
                var groupCallCallDialSupportParamBase = passivityParamBases.FirstOrDefault(p => p.Id == relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 9).ParamId); //组呼拨号支持
                if (groupCallCallDialSupportParamBase != null)
                {
                    // The Index 9 entry is turned off for ZJ and P3 and turned on for Flat.
                    if (dialRuleType == DialRuleType.ZJ || dialRuleType == DialRuleType.P3)
                    {
                        groupCallCallDialSupportParamBase.Enable = false;
                    }
                    else if (dialRuleType == DialRuleType.Flat)
                    {
                        groupCallCallDialSupportParamBase.Enable = true;
                    }
                }
                var scanGroupCallCallDialSupportParamBase = passivityParamBases.FirstOrDefault(p => p.Id == relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 10).ParamId); //扫描组拨号支持
                if (scanGroupCallCallDialSupportParamBase != null)
                {
                    // For ZJ and P3 the Index 10 entry is simply disabled.
                    if (dialRuleType == DialRuleType.ZJ || dialRuleType == DialRuleType.P3)
                    {
                        scanGroupCallCallDialSupportParamBase.Enable = false;
                    }
                    else if (dialRuleType == DialRuleType.Flat)
                    {
                        // For Flat, the Index 10 entry depends on the Index 12 entry. It is
                        // enabled when that value is anything other than "0" and disabled when it
                        // is "0". If no Index 12 parameter is found, the flag is left as it was.
                        ParamBase managerPermitted = passivityParamBases.FirstOrDefault(p => p.Id == relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 12)?.ParamId);//管理允许
                        if (managerPermitted != null)
                        {
                            if (managerPermitted.Value != "0")
                            {
                                scanGroupCallCallDialSupportParamBase.Enable = true;
                            }
                            else
                            {
                                scanGroupCallCallDialSupportParamBase.Enable = false;
                            }
                        }
                    }
                }
                passivityParams = relation.PassivityParamCollection.Where(x => x.Index == 5);
                // This runs only when Index 7 was found above, since its UiValue is the source for
                // Index 5.
                if (scanGroupListConfigParamBase != null)
                {
                    if (passivityParams != null || passivityParams.Count() > 0)
                    {
                        foreach (var data in passivityParams)
                        {
                            var paramBase = passivityParamBases.Where(x => x.Id == data.ParamId).FirstOrDefault();
                            if (paramBase != null)
                            {
                                if (dialRuleType == DialRuleType.ZJ || dialRuleType == DialRuleType.P3)
                                {
                                    // For ZJ and P3, 296 is subtracted from the Index 7 UI value.
                                    // For example, a UiValue of "300" gives "4". A non-numeric
                                    // UiValue makes Convert.ToInt32 throw, and the catch ends the
                                    // method.
                                    paramBase.SetUIValue((Convert.ToInt32(scanGroupListConfigParamBase.UiValue) - 296).ToString(), false);
                                }
                                else if (dialRuleType == DialRuleType.Flat)
                                {
                                    // For Flat the value is copied unchanged apart from parsing,
                                    // so "0300" is written back as "300".
                                    paramBase.SetUIValue(Convert.ToInt32(scanGroupListConfigParamBase.UiValue).ToString(), false);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                DotNet.Log4Net.LogBuilder.Logger.ErrorFormat("TrunkingP3DiaRule->AppliedPassivityParamRulePattern0", ex);
            }
        }
        /// <summary>
        /// 应用被动参数配置模式业务规则，转到P3拨号策略(从自主、20键、比例拨号切换入)
        /// </summary>
        /// <param name="p3DialParamBase">拨号规则参数条目</param>
        /// <param name="passivityParamBases">被动参数条目队列</param>
        /// <param name="relation">业务对象</param>
        private void AppliedPassivityParamRulePattern2(ParamBase p3DialParamBase, ICollection<ParamBase> passivityParamBases, ComplexLink relation)
        {
            // Reached for RulePattern 2, which CalculateRulePattern sets for a switch from Flat to
            // P3 or ZJ.
            var ruleType = p3DialParamBase.Value.AnalyzingDialRuleType();
            // Index 100 and Index 101 get the Normal id type and the new rule type. DialRuleType
            // must be set before the chain below, because the chain reads it back to pick the
            // default. For example, P3 gives DefaultP3Dial and ZJ gives DefaultZJDialPrivate. A
            // rule type outside the three keeps its current value.
            var passivityParams = relation.PassivityParamCollection.Where(x => x.Index == 100 || x.Index == 101);
            if (passivityParams != null || passivityParams.Count() > 0)
            {
                foreach (var data in passivityParams)
                {
                    var paramBase = passivityParamBases.Where(x => x.Id == data.ParamId).FirstOrDefault();
                    if (paramBase != null)
                    {
                        var dialIdType = DialIdType.Normal;
                        paramBase.DialIdType = dialIdType;
                        paramBase.DialRuleType = ruleType;
                        if (paramBase.DialRuleType == DialRuleType.P3)
                        {
                            paramBase.Value = DefaultP3Dial;
                        }
                        else if (paramBase.DialRuleType == DialRuleType.Flat)
                        {
                            paramBase.Value = DefaultFlatDial;
                        }
                        else if (paramBase.DialRuleType == DialRuleType.ZJ)
                        {
                            paramBase.Value = DefaultZJDialPrivate;
                        }
                        // ParseRange and the binary UI are applied after both the value and the
                        // rule type have been updated.
                        paramBase.ParseRange();
                        paramBase.SetUiType(ParamUiType.BinaryRule);
                    }
                }
            }
            // Index 104 and Index 105 are disabled here. Pattern 1 enables them instead.
            passivityParams = relation.PassivityParamCollection.Where(x => x.Index == 104 || x.Index == 105);
            if (passivityParams != null || passivityParams.Count() > 0)
            {
                foreach (var data in passivityParams)
                {
                    var paramBase = passivityParamBases.Where(x => x.Id == data.ParamId).FirstOrDefault();
                    if (paramBase != null)
                    {
                        paramBase.Enable = false;
                    }
                }
            }
            // Index 102 is forced to "0" and locked. Pattern 1 does the same.
            var passivityConfig = relation.PassivityParamCollection.Where(x => x.Index == 102).FirstOrDefault();
            if (passivityConfig != null)
            {
                var paramBase = passivityParamBases.Where(x => x.Id == passivityConfig.ParamId).FirstOrDefault();
                if (paramBase != null)
                {
                    paramBase.Value = "0";
                    paramBase.Enable = false;
                }
            }
            // Index 103 returns to its DefaultValue and stays editable.
            passivityConfig = relation.PassivityParamCollection.Where(x => x.Index == 103).FirstOrDefault();
            if (passivityConfig != null)
            {
                var paramBase = passivityParamBases.Where(x => x.Id == passivityConfig.ParamId).FirstOrDefault();
                if (paramBase != null)
                {
                    paramBase.Value = paramBase.DefaultValue;
                    paramBase.Enable = true;
                }
            }
            // Index 9 is enabled here and disabled in pattern 1. Unlike pattern 0, this method has
            // no try/catch, so a missing Index 9 or Index 10 entry throws to the caller.
            var scanGroupListConfigParamBase = passivityParamBases.Where(p => p.Id == relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 9).ParamId).FirstOrDefault();//扫描组选择
            if (scanGroupListConfigParamBase != null)
            {
                scanGroupListConfigParamBase.Enable = true;
            }
            var groupCallCallDialSupportParamBase = passivityParamBases.FirstOrDefault(p => p.Id == relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 10).ParamId); //组呼拨号支持
            if (groupCallCallDialSupportParamBase != null)
            {
                // Index 10 follows the Index 12 entry: it is disabled when that value is "0" and
                // enabled otherwise. If Index 12 is not found, Index 10 keeps its current state.
                var callTypeConfigParamBase = passivityParamBases.FirstOrDefault(x => x.Id == relation.PassivityParamCollection.FirstOrDefault(p => p.Index == 12)?.ParamId);
                if (callTypeConfigParamBase != null)
                {
                    if (callTypeConfigParamBase.Value == "0")
                    {
                        groupCallCallDialSupportParamBase.Enable = false;
                    }
                    else
                    {
                        groupCallCallDialSupportParamBase.Enable = true;
                    }
                }
            }
            // Index 108 and Index 109 go back to their DefaultValue. Pattern 1 does the same.
            passivityParams = relation.PassivityParamCollection.Where(x => x.Index == 108 || x.Index == 109);
            if (passivityParams != null || passivityParams.Count() > 0)
            {
                foreach (var data in passivityParams)
                {
                    var paramBase = passivityParamBases.Where(x => x.Id == data.ParamId).FirstOrDefault();
                    if (paramBase != null)
                    {
                        paramBase.Value = paramBase.DefaultValue;
                    }
                }
            }
        }
        /// <summary>
        /// 应用被动参数配置模式业务规则，转到非P3拨号策略(从P3切换入)
        /// </summary>
        /// <param name="p3DialParamBase">拨号规则参数条目</param>
        /// <param name="passivityParamBases">被动参数条目队列</param>
        /// <param name="relation">业务对象</param>
        private void AppliedPassivityParamRulePattern1(ParamBase p3DialParamBase, ICollection<ParamBase> passivityParamBases, ComplexLink relation)
        {
            // Reached for RulePattern 1, which is set when leaving P3 for ZJ or Flat, or when
            // leaving ZJ for P3 or Flat.
            var ruleType = p3DialParamBase.Value.AnalyzingDialRuleType();
            // Index 100 and Index 101 are handled exactly as in pattern 2: rule type set, default
            // value for that rule, ParseRange, then the binary UI.
            var passivityParams = relation.PassivityParamCollection.Where(x => x.Index == 100 || x.Index == 101);
            if (passivityParams != null || passivityParams.Count() > 0)
            {
                foreach (var data in passivityParams)
                {
                    var paramBase = passivityParamBases.Where(x => x.Id == data.ParamId).FirstOrDefault();
                    if (paramBase != null)
                    {
                        var dialIdType = DialIdType.Normal;
                        paramBase.DialIdType = dialIdType;
                        paramBase.DialRuleType = ruleType;
                        if (paramBase.DialRuleType == DialRuleType.P3)
                        {
                            paramBase.Value = DefaultP3Dial;
                        }
                        else if (paramBase.DialRuleType == DialRuleType.Flat)
                        {
                            paramBase.Value = DefaultFlatDial;
                        }
                        else if (paramBase.DialRuleType == DialRuleType.ZJ)
                        {
                            paramBase.Value = DefaultZJDialPrivate;
                        }
                        paramBase.ParseRange();
                        paramBase.SetUiType(ParamUiType.BinaryRule);
                    }
                }
            }
            // Index 103 is set to "0" and enabled here, but the Index 103 step further down runs
            // later and replaces the value with DefaultValue. The final result is the default
            // value, enabled.
            var passivityConfig = relation.PassivityParamCollection.Where(x => x.Index == 103).FirstOrDefault();
            if (passivityConfig != null)
            {
                var paramBase = passivityParamBases.Where(x => x.Id == passivityConfig.ParamId).FirstOrDefault();
                if (paramBase != null)
                {
                    paramBase.Value = "0";
                    paramBase.Enable = true;
                }
            }
            // Index 102 is cleared to "0" and disabled, the same as in pattern 2.
            passivityConfig = relation.PassivityParamCollection.Where(x => x.Index == 102).FirstOrDefault();
            if (passivityConfig != null)
            {
                var paramBase = passivityParamBases.Where(x => x.Id == passivityConfig.ParamId).FirstOrDefault();
                if (paramBase != null)
                {
                    paramBase.Value = "0";
                    paramBase.Enable = false;
                }
            }
            // Index 104 and Index 105 are enabled, which is the reverse of pattern 2.
            passivityParams = relation.PassivityParamCollection.Where(x => x.Index == 104 || x.Index == 105);
            if (passivityParams != null || passivityParams.Count() > 0)
            {
                foreach (var data in passivityParams)
                {
                    var paramBase = passivityParamBases.Where(x => x.Id == data.ParamId).FirstOrDefault();
                    if (paramBase != null)
                    {
                        paramBase.Enable = true;
                    }
                }
            }
            // This second Index 103 step decides the final value: the entry's DefaultValue, left
            // editable.
            passivityConfig = relation.PassivityParamCollection.Where(x => x.Index == 103).FirstOrDefault();
            if (passivityConfig != null)
            {
                var paramBase = passivityParamBases.Where(x => x.Id == passivityConfig.ParamId).FirstOrDefault();
                if (paramBase != null)
                {
                    paramBase.Value = paramBase.DefaultValue;
                    paramBase.Enable = true;
                }
            }
            //组呼输入范围条目队列设置
            var scanGroupListConfigParamBase = passivityParamBases.Where(p => p.Id == relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 9).ParamId).FirstOrDefault();//扫描组选择
            // Index 9 is disabled in this pattern and enabled in pattern 2.
            if (scanGroupListConfigParamBase != null)
            {
                scanGroupListConfigParamBase.Enable = false;
            }
            // Index 10 is both disabled and cleared to "0", so nothing from the previous rule is
            // left set.
            var groupCallCallDialSupportParamBase = passivityParamBases.FirstOrDefault(p => p.Id == relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 10).ParamId); //组呼拨号支持
            if (groupCallCallDialSupportParamBase != null)
            {
                groupCallCallDialSupportParamBase.Enable = false;
                groupCallCallDialSupportParamBase.Value = "0";
            }
            // Index 108 and Index 109 are reset to their DefaultValue.
            passivityParams = relation.PassivityParamCollection.Where(x => x.Index == 108 || x.Index == 109);
            if (passivityParams != null || passivityParams.Count() > 0)
            {
                foreach (var data in passivityParams)
                {
                    var paramBase = passivityParamBases.Where(x => x.Id == data.ParamId).FirstOrDefault();
                    if (paramBase != null)
                    {
                        paramBase.Value = paramBase.DefaultValue;
                    }
                }
            }
        }
        /// <summary>
        /// 应用协议分块数据业务规则，从P3拨号规则switch to另一个规则
        /// </summary>
        /// <param name="p3DialParamBase">拨号规则条目</param>
        /// <param name="passivityBlockDatas">被动分块数据集合</param>
        /// <param name="relation">业务对象</param>
        /// <param name="template">模板类</param>
        private void AppliedPassivityBlockDataRulePattern0(ParamBase p3DialParamBase, ICollection<BlockData> passivityBlockDatas, ComplexLink relation, TemplateBase template)
        {
            // Block-side handling for RulePattern 0: existing rows are kept and only realigned to
            // the current rule type. The terminal tables are handled first, then the scan group
            // tables, then the scan group sub-table.
            var ruleType = p3DialParamBase.Value.AnalyzingDialRuleType();
            //终端表
            var contactBlocks = relation.PassivityBlockCollection.Where(x => x.Index == 1001 || x.Index == 1002).ToList();
            // Block data is matched to link entries with Index 1001 or Index 1002 by comparing
            // BlockData.ID with BlockId. If none match, the method returns at once, so the scan
            // group tables below are not handled either.
            var contactBlockDatas = passivityBlockDatas.Where(x => contactBlocks.Select(b => b.BlockId).Contains(x.ID)).ToList();
            if (!contactBlockDatas.Any())
            {
                return;
            }
            foreach (var block in contactBlockDatas)
            {
                if (block != null && block.Table != null)
                {
                    // The block behind Index 1001 uses the Normal id type, and every other
                    // terminal block uses Dispatcher.
                    var dialIdType = DialIdType.Dispatcher;
                    var contactverifier = contactBlocks.FirstOrDefault(x => x.Index == 1001);//主叫
                    if (contactverifier != null && block.ID == contactverifier.BlockId)
                    {
                        dialIdType = DialIdType.Normal;//主叫
                    }
                    // paramId is a deferred query over every entry mapped to this block, so it is
                    // evaluated again each time it is used below.
                    var paramId = relation.PassivityBlockCollection.Where(a => a.BlockId == block.ID).Select(a => a.ParamId);
                    var paramBases = block.Table.DataTemplate.GetParamList().Where(b => paramId.Contains(b.Id));
                    // The DataTemplate's mapped parameters get the rule's default value, the
                    // binary UI and a range clamp, all through AppliedPassivityParam.
                    AppliedPassivityParam(ruleType, dialIdType, paramBases.ToList(), IsResetValue: true, isResetUIType: true);
                    if (block.ID == 546)
                    {//所有终端类型（118.h.2b(其他规则)）
                        var groupTypeBlock = BlockDataFactory.Instance.FindBlockData(578, template, false);
                        if (groupTypeBlock != null)
                        {
                            var groupTypeParam = groupTypeBlock.Params.FirstOrDefault(x => x.Id == 847);
                            if (groupTypeParam != null)
                            {
                                var groupTypeValue = int.Parse(groupTypeParam.Value);
                            }
                        }
                    }
                    // Existing rows keep their values. Only their rule type and id type are set,
                    // and the UI is forced to the binary rule whatever the rule type is.
                    block.Table.RowParams.ToList().ForEach(a =>
                    {
                        a.GetParamList().Where(b => paramId.Contains(b.Id)).ToList().ForEach(x =>
                        {
                            x.DialRuleType = ruleType;
                            x.DialIdType = dialIdType;
                            x.SetUiType(ParamUiType.BinaryRule);
                        });
                    });
                }
            }
            //扫描组表
            var groupBlocks = relation.PassivityBlockCollection.Where(x => x.Index == 1003 || x.Index == 1004).ToList();
            // Scan group tables come from entries at Index 1003 or Index 1004. If none are
            // present, the method returns and the sub-table step is skipped.
            var groupBlockDatas = passivityBlockDatas.Where(x => groupBlocks.Select(b => b.BlockId).Contains(x.ID)).ToList();
            if (!groupBlockDatas.Any())
            {
                return;
            }
            foreach (var data in groupBlockDatas)
            {
                var dialIdType = DialIdType.Dispatcher;
                if (data != null && data.Table != null)
                {//扫描组表
                    // Here the mapped ParamIds are looked up through the table's own BlockID, not
                    // through the BlockData ID used above.
                    var paramId = relation.PassivityBlockCollection.Where(a => a.BlockId == data.Table.BlockID).Select(a => a.ParamId);
                    var paramBases = data.Table.DataTemplate.GetParamList().Where(b => paramId.Contains(b.Id));
                    if (ruleType == DialRuleType.P3)
                    {
                        AppliedPassivityParam(ruleType, dialIdType, paramBases.ToList(), IsResetValue: true, isResetUIType: true);
                    }
                    else if (ruleType == DialRuleType.ZJ)
                    {
                        AppliedPassivityParam(ruleType, dialIdType, paramBases.ToList(), IsResetValue: true, isResetUIType: true);
                    }
                    else
                    {
                        AppliedPassivityParam(ruleType, dialIdType, paramBases.ToList(), IsResetValue: true, isResetUIType: true);
                    }
                    // Rows are passed with IsResetValue false while isResetUIType keeps its
                    // default of true. Values are kept but clamped: under P3, a stored 5 is below
                    // 1048577 and is raised to "1048577".
                    data.Table.RowParams.ToList().ForEach(a =>
                    {
                        var normalResetParams = from param in a.GetParamList()
                                                where paramId.Contains(param.Id)
                                                select param;
                        AppliedPassivityParam(ruleType, dialIdType, normalResetParams.ToList(), IsResetValue: false);
                    });
                    // The whole updated table is then handed to ComplexLinkService with the
                    // template, so links that depend on it can be applied to the new data.
                    var updateArgs = new UpdateVirtualArgs(data.Table);
                    ComplexLinkService.Instance.TryAppliedLink(template, updateArgs);
                }
            }
            //扫描组子表
            var subGroupBlock = relation.PassivityBlockCollection.Where(x => x.Index == 1005).FirstOrDefault();
            // The scan group sub-table is taken from the entry at Index 1005 and is used only when
            // its data has a Table2D.
            if (subGroupBlock != null)
            {//扫描组表如果存在，则扫描组子表存在
                var subGroupBlockData = passivityBlockDatas.Where(x => x.ID == subGroupBlock.BlockId).FirstOrDefault();
                if (subGroupBlockData != null && subGroupBlockData.Table2D != null)
                {
                    // Only entries at Index 1005 count as the call-id column. Their DataTemplate
                    // parameters are reset with the Dispatcher id type.
                    var paramId = relation.PassivityBlockCollection.Where(a => a.BlockId == subGroupBlockData.ID && a.Index == 1005).Select(a => a.ParamId);
                    var paramBases = subGroupBlockData.Table2D.DataTemplate.GetParamList().Where(b => paramId.Contains(b.Id));
                    AppliedPassivityParam(ruleType, DialIdType.Dispatcher, paramBases.ToList(), IsResetValue: true, isResetUIType: true);
                    // In each row, the call-id column (Index 1005) and the key-type column (Index
                    // 1006) are found by the Table2D BlockID.
                    var callIdParamId = relation.PassivityBlockCollection.Where(a => a.BlockId == subGroupBlockData.Table2D.BlockID && a.Index == 1005).Select(a => a.ParamId);
                    var callTypeParamId = relation.PassivityBlockCollection.Where(a => a.BlockId == subGroupBlockData.Table2D.BlockID && a.Index == 1006).Select(a => a.ParamId);
                    subGroupBlockData.Table2D.TableParams.ToList().ForEach(x =>
                    {
                        var normalResetParams = from param in x.DataTemplate.GetParamList()
                                                where paramId.Contains(param.Id)
                                                select param;
                        // Each sub-table's own DataTemplate gets its default values reset under
                        // the Dispatcher id type.
                        AppliedPassivityParam(ruleType, DialIdType.Dispatcher, normalResetParams.ToList(), IsResetValue: true);//4个属性
                        x.RowParams.ToList().ForEach(a =>
                        {
                            var callIdParam = from param in a.GetParamList()
                                              where callIdParamId.Contains(param.Id)//单键拨号
                                              select param;
                            var callTypeParam = from param in a.GetParamList()
                                                where callTypeParamId.Contains(param.Id)//近/远机键属性
                                                select param;
                            var callIdParam1 = callIdParam.FirstOrDefault();
                            var key = callTypeParam.FirstOrDefault();
                            // A row with no key-type parameter is left untouched.
                            if (key != null)
                            {
                                var keyValue = key.Value;
                                // For key types "0", "1", "3", "4" and "5",
                                // TrunkingDialExtend.AnalyzingDialIdType maps the key value to an
                                // id type. The call id is clamped without being reset. The
                                // NormalParam UI type applies only when the rule is none of P3, ZJ
                                // or Flat, because AppliedPassivityParam uses uiType only in that
                                // case.
                                if (keyValue.Equals("0")
                                    || keyValue.Equals("1")
                                    || keyValue.Equals("5")
                                    || keyValue.Equals("3")
                                    || keyValue.Equals("4"))
                                {
                                    var ruleTypeValue = TrunkingDialExtend.AnalyzingDialIdType(key.Value);
                                    var paramBases1 = from param in a.GetParamList()
                                                      where callIdParamId.Contains(param.Id)//单键拨号
                                                      select param;
                                    AppliedPassivityParam(ruleType, ruleTypeValue, paramBases1.ToList(), IsResetValue: false, uiType: ParamUiType.NormalParam);//单键拨号
                                }
                                // For key type "2", the call id is not clamped. Instead it gets
                                // the CallIdType id type and a range from
                                // TrunkingCommonData.GetAllDialRuleCall, which is called with the
                                // rule type's integer value as text. Any other key value leaves
                                // the row as it is.
                                if (keyValue.Equals("2"))
                                {
                                    callIdParam1.DialRuleType = ruleType;
                                    callIdParam1.SetRange(TrunkingCommonData.GetAllDialRuleCall(((int)ruleType).ToString(), template), true);
                                    callIdParam1.DialIdType = DialIdType.CallIdType;
                                }
                            }
                        });
                    });
                    // Only the first sub-table is reported to ComplexLinkService, and only when at
                    // least one sub-table exists.
                    if (subGroupBlockData.Table2D.TableParams.Any())
                    {
                        var updateArgs = new UpdateVirtualArgs(subGroupBlockData.Table2D.TableParams.FirstOrDefault());
                        ComplexLinkService.Instance.TryAppliedLink(template, updateArgs);
                    }
                }
            }
        }

        /// <summary>
        /// 重置P3终端组表和扫描组表及扫描子表数据集
        /// </summary>
        /// <param name="p3DialParamBase">拨号规则条目</param>
        /// <param name="passivityBlockDatas">被动分块数据集合</param>
        /// <param name="relation">业务对象</param>
        /// <param name="template">模板类</param>
        private void ResetP3DailTableData(ParamBase p3DialParamBase, ICollection<BlockData> passivityBlockDatas, ComplexLink relation, TemplateBase template)
        {
            // Shared by both block patterns, 1 and 2. It empties the terminal and scan group
            // tables and rebuilds them from reset templates, so values from the previous rule type
            // are not kept.
            var ruleType = p3DialParamBase.Value.AnalyzingDialRuleType();
            var dialIdType = DialIdType.Dispatcher;
            //终端表
            var initPassivityBlocks = relation.PassivityBlockCollection.Where(x => x.Index >= 1001 && x.Index <= 1004);
            if (initPassivityBlocks != null || passivityBlockDatas.Count > 0)
            {
                // Covers entries at Index 1001 to 1004. Every row is deleted, and then the mapped
                // template parameters are reset for the new rule. Index 1001 uses the Normal id
                // type and the others use Dispatcher.
                foreach (var block in initPassivityBlocks)
                {
                    var blockData = passivityBlockDatas.Where(x => x.ID == block.BlockId).FirstOrDefault();
                    if (blockData != null && blockData.Table != null)
                    {
                        blockData.Table.DeleteAllRows();
                        var paramId = relation.PassivityBlockCollection.Where(a => a.BlockId == blockData.Table.BlockID).Select(a => a.ParamId);
                        if (paramId != null)
                        {
                            var paramBases = blockData.Table.DataTemplate.GetParamList().Where(b => paramId.Contains(b.Id));
                            if (paramBases != null)
                            {
                                var tdialIdType = dialIdType;
                                if (block.Index == 1001)
                                {//主叫
                                    tdialIdType = DialIdType.Normal;
                                }
                                AppliedPassivityParam(ruleType, tdialIdType, paramBases.ToList(), IsResetValue: true, isResetUIType: true);
                                // Only the Index 1002 table gets a new default row, and it is
                                // added after its template was reset. The sub-table steps below
                                // read their source value from this row.
                                if (block.Index == 1002)
                                {
                                    blockData.Table.AddDefaultRow(true);
                                }
                            }
                        }
                    }
                }
            }
            //扫描组表
            var scanGroupBlock = relation.PassivityBlockCollection.Where(x => x.Index == 1005).FirstOrDefault();
            // Requires an Index 1002 entry in PassivityBlockCollection; without one, reading
            // BlockId throws. The matching block data is the source of the selection value for the
            // sub-tables.
            var scanGroupBlockData = passivityBlockDatas.Where(x => x.ID == relation.PassivityBlockCollection.Where(p => p.Index == 1002).FirstOrDefault().BlockId).FirstOrDefault();
            if (scanGroupBlock != null && scanGroupBlockData != null)
            {
                var scanGroupTableData = passivityBlockDatas.Where(x => x.ID == scanGroupBlock.BlockId).FirstOrDefault();
                if (scanGroupTableData != null && scanGroupTableData.Table2D != null)
                {
                    // Every sub-table of the Index 1005 block is emptied before one new row is
                    // added to each.
                    scanGroupTableData.Table2D.TableParams.ToList().ForEach(x => x.DeleteAllRows());
                    var dicList = scanGroupTableData.Table2D.TableParams;
                    // The source is the Index 1002 parameter in the first row of the Index 1002
                    // table. That row exists only because of the AddDefaultRow step above, so that
                    // step has to come first.
                    var scanGroupListConfigParamBase = (scanGroupBlockData.Table.RowParams.FirstOrDefault()).GetParamList().FirstOrDefault(u => u.Id == relation.PassivityBlockCollection.Where(p => p.Index == 1002).FirstOrDefault().ParamId);//扫描组选择条目
                    foreach (var row in dicList)
                    {
                        // Each new row's Index 1005 parameter copies the source's UI type, id
                        // type, rule type and value. Its Index 1006 parameter is set to "1"
                        // through SetRamValue.
                        var rowItem = row.AddDefaultRow(true);
                        var ParamItem = rowItem.GetParamByParamId(scanGroupBlock.ParamId);
                        ParamItem.SetUiType(scanGroupListConfigParamBase.UiType);
                        ParamItem.DialIdType = scanGroupListConfigParamBase.DialIdType;
                        ParamItem.DialRuleType = scanGroupListConfigParamBase.DialRuleType;
                        ParamItem.Value = scanGroupListConfigParamBase.Value;
                        var scanSourceParam = rowItem.GetParamByParamId(relation.PassivityBlockCollection.Where(p => p.Index == 1006).FirstOrDefault().ParamId);//是否支持增减组
                        scanSourceParam.SetRamValue("1", false);
                    }
                }
            }
            //扫描组属性配置块
            var scanGroupConfigBlock = relation.PassivityBlockCollection.Where(x => x.Index == 1007).FirstOrDefault();
            // The scan group configuration block at Index 1007 is rebuilt the same way, from the
            // same source parameter: one new row per sub-table, with the source's UI type, id
            // type, rule type and value copied in.
            if (scanGroupConfigBlock != null && scanGroupBlockData != null)
            {
                var scanGroupConfigTableData = passivityBlockDatas.Where(x => x.ID == scanGroupConfigBlock.BlockId).FirstOrDefault();
                if (scanGroupConfigTableData != null && scanGroupConfigTableData.Table2D != null)
                {
                    scanGroupConfigTableData.Table2D.TableParams.ToList().ForEach(x => x.DeleteAllRows());
                    var scanGroupListConfigParamBase = (scanGroupBlockData.Table.RowParams.FirstOrDefault()).GetParamList().FirstOrDefault(u => u.Id == relation.PassivityBlockCollection.Where(p => p.Index == 1002).FirstOrDefault().ParamId);//扫描组选择条目
                    foreach (var row in scanGroupConfigTableData.Table2D.TableParams)
                    {
                        var paramItem = row.AddDefaultRow(true).GetParamByParamId(scanGroupConfigBlock.ParamId);
                        paramItem.SetUiType(scanGroupListConfigParamBase.UiType);
                        paramItem.DialIdType = scanGroupListConfigParamBase.DialIdType;
                        paramItem.DialRuleType = scanGroupListConfigParamBase.DialRuleType;
                        paramItem.Value = scanGroupListConfigParamBase.Value;
                    }
                    // After the rebuild, only the first sub-table is passed to ComplexLinkService,
                    // and only when one exists.
                    var firstTableParam = scanGroupConfigTableData.Table2D.TableParams.FirstOrDefault();
                    if (firstTableParam != null)
                    {
                        var updateArgs = new UpdateVirtualArgs(firstTableParam);
                        ComplexLinkService.Instance.TryAppliedLink(template, updateArgs);
                    }
                }
            }
        }
        /// <summary>
        /// 应用协议分块数据业务规则，转到P3拨号规则
        /// </summary>
        /// <param name="p3DialParamBase">拨号规则条目</param>
        /// <param name="passivityBlockDatas">被动分块数据集合</param>
        /// <param name="relation">业务对象</param>
        /// <param name="template">模板类</param>
        private void AppliedPassivityBlockDataRulePattern1(ParamBase p3DialParamBase, ICollection<BlockData> passivityBlockDatas, ComplexLink relation, TemplateBase template)
        {
            var ruleType = p3DialParamBase.Value.AnalyzingDialRuleType();
            // On the block side, pattern 1 is a full reset through ResetP3DailTableData. Pattern 2
            // below makes the same call.
            ResetP3DailTableData(p3DialParamBase, passivityBlockDatas, relation, template);
        }
        /// <summary>
        /// 应用协议分块数据业务规则，转到非P3拨号规则
        /// </summary>
        /// <param name="p3DialParamBase">拨号规则条目</param>
        /// <param name="passivityBlockDatas">被动分块数据集合</param>
        /// <param name="relation">业务对象</param>
        /// <param name="template">模板类</param>
        private void AppliedPassivityBlockDataRulePattern2(ParamBase p3DialParamBase, ICollection<BlockData> passivityBlockDatas, ComplexLink relation, TemplateBase template)
        {
            var ruleType = p3DialParamBase.Value.AnalyzingDialRuleType();
            // Shares the pattern 1 reset, so leaving P3 and entering P3 rebuild the tables the
            // same way.
            ResetP3DailTableData(p3DialParamBase, passivityBlockDatas, relation, template);
        }

        /// <summary>
        ///  对单个条目参数设置
        /// </summary>
        /// <param name="ruleType">拨号规则值类型</param>
        /// <param name="passivityParamBases">参数对象条目队列</param>
        private void AppliedPassivityParam(DialRuleType ruleType, DialIdType dialIdType, ICollection<ParamBase> passivityParamBases, bool IsResetValue, bool isResetUIType = true, ParamUiType uiType = ParamUiType.NaturaParam)
        {
            // Each parameter's range comes from a P3InnerTableParam built from its current value
            // and the requested id type, before any reset. A non-numeric value makes
            // Convert.ToInt32 throw here.
            passivityParamBases.ToList().ForEach(x =>
            {
                var columnEntity = new P3InnerTableParam(1, x, Convert.ToInt32(x.Value), (int)dialIdType, null);
                // Id types are reduced to three: Normal, MasterNumber and Customize become Normal;
                // MicPhone stays MicPhone; anything else becomes Dispatcher.
                if (dialIdType == DialIdType.Normal || dialIdType == DialIdType.MasterNumber || dialIdType == DialIdType.Customize)
                {
                    x.DialIdType = DialIdType.Normal;
                }
                else if (dialIdType == DialIdType.MicPhone)
                {
                    x.DialIdType = DialIdType.MicPhone;
                }
                else
                {
                    x.DialIdType = DialIdType.Dispatcher;
                }
                // With IsResetValue set, the value becomes the rule's default. ZJ gives
                // DefaultZJDialPrivate to Normal, MasterNumber, Customize and MicPhone ids and
                // DefaultZJDialGroup to any other id type. A rule type outside the three keeps its
                // value.
                if (IsResetValue == true)
                {
                    if (ruleType == DialRuleType.P3)
                    {
                        x.Value = DefaultP3Dial.ToString();
                    }
                    else if (ruleType == DialRuleType.ZJ)
                    {
                        if (dialIdType == DialIdType.Normal || dialIdType == DialIdType.MasterNumber || dialIdType == DialIdType.Customize || dialIdType == DialIdType.MicPhone)
                        {
                            x.Value = DefaultZJDialPrivate.ToString();
                        }
                        else
                        {
                            x.Value = DefaultZJDialGroup.ToString();
                        }
                    }
                    else if (ruleType == DialRuleType.Flat)
                    {
                        x.Value = DefaultFlatDial.ToString();
                    }
                }
                // DialRuleType is written only in this branch, so a call with isResetUIType false
                // changes only the id type and, if requested, the value.
                if (isResetUIType == true)
                {
                    x.DialRuleType = ruleType;
                    // For P3, the clamp raises any value below DefaultP3Dial to it and lowers any
                    // value above CallIdMax to CallIdMax.
                    if (ruleType == DialRuleType.P3)
                    {
                        x.SetUiType(ParamUiType.BinaryRule);
                        if (Convert.ToInt32(x.Value) < Convert.ToInt32(DefaultP3Dial))
                        {
                            x.Value = DefaultP3Dial.ToString();
                        }
                        else if (Convert.ToInt32(x.Value) > columnEntity.CallIdMax)
                        {
                            x.Value = columnEntity.CallIdMax.ToString();
                        }
                    }
                    else if (ruleType == DialRuleType.ZJ)
                    {
                        x.SetUiType(ParamUiType.BinaryRule);
                        // ZJ private id types share the same lower bound, DefaultZJDialPrivate.
                        // Any requested id type other than those private ones and Dispatcher,
                        // CallIdType for example, gets the binary UI but no clamp.
                        if (dialIdType == DialIdType.Normal || dialIdType == DialIdType.MasterNumber || dialIdType == DialIdType.Customize || dialIdType == DialIdType.MicPhone)
                        {
                            if (Convert.ToInt32(x.Value) < Convert.ToInt32(DefaultZJDialPrivate))
                            {
                                x.Value = DefaultZJDialPrivate.ToString();
                            }
                            else if (Convert.ToInt32(x.Value) > columnEntity.CallIdMax)
                            {
                                x.Value = columnEntity.CallIdMax.ToString();
                            }
                        }
                        else if (dialIdType == DialIdType.Dispatcher)
                        {
                            // For ZJ Dispatcher ids, the lower bound is CallIdMin, but a value
                            // below it is replaced by DefaultZJDialGroup rather than by CallIdMin.
                            if (Convert.ToInt32(x.Value) < columnEntity.CallIdMin)
                            {
                                x.Value = DefaultZJDialGroup.ToString();
                            }
                            else if (Convert.ToInt32(x.Value) > columnEntity.CallIdMax)
                            {
                                x.Value = columnEntity.CallIdMax.ToString();
                            }
                        }
                    }
                    else if (ruleType == DialRuleType.Flat)
                    {
                        x.SetUiType(ParamUiType.BinaryRule);
                        // The Flat bound DefaultFlatDial parses to 1, so only values below 1, such
                        // as "0", are raised. A value like "0000005" that is within range keeps
                        // its leading zeros as text.
                        if (Convert.ToInt32(x.Value) < Convert.ToInt32(DefaultFlatDial))
                        {
                            x.Value = DefaultFlatDial.ToString();
                        }
                        else if (Convert.ToInt32(x.Value) > columnEntity.CallIdMax)
                        {
                            x.Value = columnEntity.CallIdMax.ToString();
                        }
                    }
                    else
                    {
                        // For any rule type outside P3, ZJ and Flat, the caller's uiType is
                        // applied and no range check is made.
                        x.SetUiType(uiType);
                    }
                }
            });
        }
        /// <summary>
        /// 应用协议分块数据业务规则
        /// </summary>
        /// <param name="initiativeParamBases">主动条目队列</param>
        /// <param name="passivityBlockDatas">被动分块数据集合</param>
        /// <param name="relation">业务对象</param>
        /// <param name="args">参数更改类型</param>
        /// <param name="template">所在模板类</param>
        /// <returns>返回被动分块数据集合</returns>
        protected override ICollection<BlockData> AppliedPassivityBlockRule(ICollection<ParamBase> initiativeParamBases, ICollection<BlockData> passivityBlockDatas, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // Uses the same guards as the parameter rule. A null result means nothing was applied,
            // including every case where a table change set RulePattern to 100.
            if (initiativeParamBases == null
                || passivityBlockDatas == null
                || relation == null
                || !initiativeParamBases.Any()
                || !passivityBlockDatas.Any()
                || RulePattern >= 100)
            {
                return null;
            }
            // The dial-rule parameter is found in the same two steps as in
            // AppliedPassivityParamRule: the Index 0 initiative entry, then its ParamBase by Id.
            var initiativeParam = relation.InitiativeParamCollection.Where(x => x.Index == 0).FirstOrDefault();
            if (initiativeParam == null)
            {
                return null;
            }
            var initiativeParamBase = initiativeParamBases.Where(x => x.Id == initiativeParam.ParamId).FirstOrDefault();
            if (initiativeParamBase == null)
            {
                return null;
            }
            // Outside Mode 0, the collection is returned unchanged. The value is still non-null,
            // unlike the guard returns above.
            if (relation.Mode == 0)
            {
                switch (RulePattern)
                {
                    case 0:
                        AppliedPassivityBlockDataRulePattern0(initiativeParamBase, passivityBlockDatas, relation, template);
                        break;
                    case 1:
                        AppliedPassivityBlockDataRulePattern1(initiativeParamBase, passivityBlockDatas, relation, template);
                        break;
                    case 2:
                        AppliedPassivityBlockDataRulePattern2(initiativeParamBase, passivityBlockDatas, relation, template);
                        break;
                }
            }
            // The block data is changed in place, and the same collection instance is returned.
            return passivityBlockDatas;
        }

        /// <summary>
        /// Default call ids for each rule type, stored as decimal text. AppliedPassivityParam
        /// writes them as reset values and parses them with Convert.ToInt32 as lower bounds.
        /// DefaultP3Dial and DefaultZJDialPrivate hold the same text.
        /// </summary>
        private string DefaultP3Dial = "1048577";
        private string DefaultFlatDial = "0000001";
        private string DefaultZJDialPrivate = "1048577";
        private string DefaultZJDialGroup = "1060578";
        private string P3DefaultPSTNValue = "10 00 10 FF FF FF FF FF FF FF FF FF";
        private string P3DefaultPABXValue = "20 00 10 FF FF FF FF FF FF FF FF FF";
        private string FlatDefaultPSTNValue = "09 10 FF FF FF FF FF FF FF FF FF FF";
        private string FlatDefaultPABXValue = "08 10 FF FF FF FF FF FF FF FF FF FF";
    }
}
