/*
 * For the 800M product (link type 3004), this rule updates emergency dial parameters from two
 * initiative parameters. The one at relation index 0 supplies the dial rule type through
 * AnalyzingDialRuleType. The one at index 1 supplies the dial ID type through AnalyzingDialIdType.
 * The Calculate methods set RulePattern first, and the Pattern helpers read it: under NoExecute
 * they still set types, UI and range, but write no values. In passive link mode, private, group
 * and all calls get a number field with a default value. An interrogation call gets a combobox
 * whose range depends on the dial rule.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using CommonBase.BaseDefine;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.Config;
using WELRITO.Data.DialService;
using WELRITO.Data.Helpers;
using WELRITO.DataManager;

namespace WELRITO.ComplexRule
{
    public class TrunkingEmergencyRule : ComlpexRuleBase
    {
        /// <summary>
        /// These are the defaults Pattern1 writes, chosen by dial rule type and dial ID type. A
        /// group call passes its default through
        /// TrunkCallNumNotInBackGroup.GetEmergenceNum_GroupType together with the template rather
        /// than using it directly.
        /// </summary>
        private string DefaultP3Dial = "1048577";
        private string DefaultFlatDial = "0000001";
        private string DefaultZJDialPrivate = "1048577";
        private string DefaultZJDialGroup = "1060578"; 

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType._800M;

        }

        public override int GetLinkType()
        {
            return 3004;
        }

        /// <summary>
        /// RulePattern is instance state that AppliedPassivityParamRule's helpers read later, so
        /// this has to run before the rule is applied.
        /// </summary>
        public override void CalculateRulePattern(ComplexLink relation, ValueChangedArgs e)
        {
            RulePattern = (int)RulePatternType.NoExecute;
            if (relation == null || e == null)
            {
                return;
            }

            var initiativeParamBase = e.CurrentParamBase;

            // The rule is only enabled when the incoming value differs from the current one.
            // Re-entering the same value leaves NoExecute.
            if (initiativeParamBase.Value != e.ChangedValue)
            {
                RulePattern = (int)RulePatternType.AppliedPassivityParamRule;
            }
        }

        /// <summary>
        /// Row changes enable the rule whatever the row operation is, as long as both arguments are
        /// present.
        /// </summary>
        public override void CalculateRowItemRulePattern(ComplexLink relation, RowValueChangedArgs e)
        {
            RulePattern = (int)RulePatternType.NoExecute;
            if (relation == null || e == null)
            {
                return;
            }

            RulePattern = (int)RulePatternType.AppliedPassivityParamRule;
        }

        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases,
            ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // Empty collections are treated like null and return null. Unlike the contact-ID
            // rules, no update-source or template check is made here.
            if (initiativeParamBases == null || passivityParamBases == null || relation == null
                || initiativeParamBases.Any() == false || passivityParamBases.Any() == false)
            {
                return null;
            }
            //获取主动修改参数
            var initiativeParam = relation.InitiativeParamCollection.Where(x => x.Index == 0).FirstOrDefault();
            if (initiativeParam == null)
            {
                return null;
            }
            //获取主动修改参数对的数据模型
            var p3DialParamBase = initiativeParamBases.Where(x => x.Id == initiativeParam.ParamId).FirstOrDefault();
            if (p3DialParamBase == null)
            {
                return null;
            }

            //获取 DialIdType参数类型
            var initiativeParamDialIdType = relation.InitiativeParamCollection.Where(x => x.Index == 1).FirstOrDefault();
            if (initiativeParamDialIdType == null)
            {
                return null;
            }
            var dialIdTypeParamBase = initiativeParamBases.Where(x => x.Id == initiativeParamDialIdType.ParamId).FirstOrDefault();
            if (dialIdTypeParamBase == null)
            {
                return null;
            }
            var dialIdType = TrunkingDialExtend.AnalyzingDialIdType(dialIdTypeParamBase.Value);
            // Outside passive link mode, or for any dial ID type not listed, the collection comes
            // back unchanged rather than null.
            if (relation.Mode == (int)LinkMode.PassiveLinkRelation)
            {
                if (dialIdType == DialIdType.PrivateCall || dialIdType == DialIdType.GroupCall || dialIdType == DialIdType.AllCall)
                {
                    AppliedPassivityParamRulePattern1(p3DialParamBase, dialIdType, passivityParamBases, relation, template);
                }
                else if (dialIdType == DialIdType.InterrogationCall)
                {
                    AppliedPassivityParamRulePattern2(p3DialParamBase, dialIdType, passivityParamBases, relation, template);
                }
            }

            return passivityParamBases;
        }

        /// <summary>
        /// This sets the dial types on each passive parameter at index 0. Only the P3, Flat and ZJ
        /// rule types get a number UI, and no value is written.
        /// </summary>
        private void AppliedPassivityParamRulePattern0(ParamBase p3DialParamBase, DialIdType dialIdType, ICollection<ParamBase> passivityParamBases, ComplexLink relation)
        {
            // Any exception is swallowed, so parameters updated before the failure keep their
            // changes.
            try
            {
                var dialRuleType = p3DialParamBase.Value.AnalyzingDialRuleType();
                var emergencyRelation = relation.PassivityParamCollection.Where(x => x.Index == 0);
                if (emergencyRelation != null && emergencyRelation.Count() > 0)
                {
                    foreach (var data in emergencyRelation)
                    {
                        var param = passivityParamBases.Where(x => x.Id == data.ParamId).FirstOrDefault();
                        if (param != null)
                        {
                            param.DialIdType = dialIdType;
                            param.DialRuleType = dialRuleType;

                            if (dialRuleType == DialRuleType.P3Dial || dialRuleType == DialRuleType.FlatDial ||
                                dialRuleType == DialRuleType.ZJDial)
                            {
                                param.SetUiType(ParamUiType.CurrentNumberValue);
                            }

                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        private void AppliedPassivityParamRulePattern1(ParamBase p3DialParamBase, DialIdType dialIdType, ICollection<ParamBase> passivityParamBases, ComplexLink relation, TemplateBase template)
        {
            try
            {
                // The dial rule type is parsed from the index-0 initiative value once. It is then
                // applied to every passive parameter linked at relation index 0.
                var dialRuleType = p3DialParamBase.Value.AnalyzingDialRuleType();
                var emergencyRelation = relation.PassivityParamCollection.Where(x => x.Index == 0);
                if (emergencyRelation != null && emergencyRelation.Count() > 0)
                {
                    foreach (var data in emergencyRelation)
                    {
                        var param = passivityParamBases.Where(x => x.Id == data.ParamId).FirstOrDefault();
                        if (param != null)
                        {
                            param.DialIdType = dialIdType;
                            param.DialRuleType = dialRuleType;
                            // The type and number UI are set even under NoExecute. Only validation
                            // and the value depend on RulePattern.
                            param.SetUiType(ParamUiType.CurrentNumberValue);
                            if (RulePattern != (int)RulePatternType.NoExecute)
                            {
                                // The validation result is cleared before the default is written,
                                // so an earlier error does not stay on the new value.
                                SetPbValidResult(param);
                                // Worked examples: FlatDial with PrivateCall gives "0000001".
                                // P3Dial with AllCall gives "1048577". ZJDial with PrivateCall or
                                // AllCall gives "1048577". Group calls get whatever
                                // GetEmergenceNum_GroupType returns for the matching default. Any
                                // other dial rule type keeps its value.
                                if (dialRuleType == DialRuleType.P3Dial)
                                {
                                    if (dialIdType == DialIdType.GroupCall)
                                    {
                                        param.Value = TrunkCallNumNotInBackGroup.GetEmergenceNum_GroupType(DefaultP3Dial, template);
                                    }
                                    else
                                    {
                                        param.Value = DefaultP3Dial;
                                    }
                                }
                                else if (dialRuleType == DialRuleType.FlatDial)
                                {
                                    if (dialIdType == DialIdType.GroupCall)
                                    {
                                        param.Value = TrunkCallNumNotInBackGroup.GetEmergenceNum_GroupType(DefaultFlatDial, template);
                                    }
                                    else
                                    {
                                        param.Value = DefaultFlatDial;
                                    }
                                }
                                else if (dialRuleType == DialRuleType.ZJDial)
                                {
                                    // Under ZJ, private and all calls share one default, and group
                                    // calls use the group default through the template. Any
                                    // remaining ID type gets the plain group default.
                                    if (dialIdType == DialIdType.PrivateCall || dialIdType == DialIdType.AllCall)
                                    {
                                        param.Value = DefaultZJDialPrivate;
                                    }
                                    else if (dialIdType == DialIdType.GroupCall)
                                    {
                                        param.Value = TrunkCallNumNotInBackGroup.GetEmergenceNum_GroupType(DefaultZJDialGroup, template);
                                    }
                                    else
                                    {
                                        param.Value = DefaultZJDialGroup;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }


        private void SetPbValidResult(ParamBase pb)
        {
            pb.UIValidateResult = new ValidateResult() { ErrorType = ErrorTypeEnum.NoError };
        }

        /// <summary>
        /// For interrogation calls, the parameter becomes a combobox. Its range comes from
        /// TrunkingCommonData.GetAllDialRuleCall for the current dial rule and template.
        /// </summary>
        private void AppliedPassivityParamRulePattern2(ParamBase p3DialParamBase, DialIdType dialIdType, ICollection<ParamBase> passivityParamBases, ComplexLink relation, TemplateBase template)
        {
            try
            {
                var dialRuleType = p3DialParamBase.Value.AnalyzingDialRuleType();
                var emergencyRelation = relation.PassivityParamCollection.Where(x => x.Index == 0);
                if (emergencyRelation != null && emergencyRelation.Count() > 0)
                {
                    foreach (var data in emergencyRelation)
                    {
                        var param = passivityParamBases.Where(x => x.Id == data.ParamId).FirstOrDefault();
                        if (param != null)
                        {
                            param.DialIdType = dialIdType;
                            param.DialRuleType = dialRuleType;
                            //修改强制刷新值
                            param.ParseRange();
                            param.SetUiType(ParamUiType.CurrentCombobox);
                            // The dial rule enum is passed as its integer in string form, for
                            // example a value of 2 becomes "2", together with the template.
                            param.SetRange(TrunkingCommonData.GetAllDialRuleCall(((int)dialRuleType).ToString(), template), false);

                            // Validation is reset whether or not RulePattern allows a value write.
                            SetPbValidResult(param);

                            if (RulePattern != (int)RulePatternType.NoExecute)
                            {
                                // GetUIValue("1") is looked up on the new range and written back
                                // through SetUIValue. This only happens when RulePattern is not
                                // NoExecute.
                                var firstQuery = param.GetUIValue("1");
                                //再强制设置值，TableView会有提交修改
                                param.SetUIValue(firstQuery, false);
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The block rule only checks that the index-0 initiative parameter resolves. It returns
        /// the passive blocks unchanged and never calls AppliedPassivityBlockDataRulePattern0.
        /// </summary>
        protected override ICollection<BlockData> AppliedPassivityBlockRule(ICollection<ParamBase> initiativeParamBases, ICollection<BlockData> passivityBlockDatas, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null || passivityBlockDatas == null || relation == null
                || initiativeParamBases.Any() == false || passivityBlockDatas.Any() == false)
            {
                return null;
            }
            //获取主动修改参数
            var initiativeParam = relation.InitiativeParamCollection.Where(x => x.Index == 0).FirstOrDefault();
            if (initiativeParam == null)
            {
                return null;
            }
            //获取主动修改参数对的数据模型
            var p3DialParamBase = initiativeParamBases.Where(x => x.Id == initiativeParam.ParamId).FirstOrDefault();
            if (p3DialParamBase == null)
            {
                return null;
            }
            return passivityBlockDatas;
        }

        /// <summary>
        /// The dial ID type is fixed to GroupCall here, whatever the initiative values say.
        /// </summary>
        private void AppliedPassivityBlockDataRulePattern0(ParamBase p3DialParamBase, ICollection<BlockData> passivityBlockDatas, ComplexLink relation)
        {
            var ruleType = p3DialParamBase.Value.AnalyzingDialRuleType();
            var dialIdType = DialIdType.GroupCall;
            //找出优先调度呼叫的影响表
            var emergencyRelation = relation.PassivityBlockCollection.Where(x => x.Index == 11 || x.Index == 12);
            if (emergencyRelation == null)
            {
                return;
            }
            //获取所有受影响的表格Id
            var blockIds = passivityBlockDatas.Select(x => x.BlockId);
            //找出受影响表
            var recover = passivityBlockDatas.Where(x => blockIds.Contains(x.BlockId));
            if (recover == null || recover.Count() <= 0)
            {
                return;
            }
            foreach (var data in recover)
            {
                if (data != null && data.Table != null)
                {
                    //获取该表格存在的受影响的参数
                    var paramId = relation.PassivityBlockCollection.Where(a => a.BlockId == data.Table.BlockID).Select(a => a.ParamId);
                    var recoverParamBases = data.Table.DataTemplate.GetParamList().Where(b => paramId.Contains(b.Id));
                    //设置主呼判断参数
                    if (ruleType == DialRuleType.ZJDial || ruleType == DialRuleType.P3Dial)
                    {
                        AppliedPassivityParam(ruleType, dialIdType, recoverParamBases.ToList(), true, "1048577", true, ParamUiType.Combobox);
                    }
                    else
                    {
                        AppliedPassivityParam(ruleType, dialIdType, recoverParamBases.ToList(), true, "1", true, ParamUiType.Combobox);
                    }

                    //修改该表格每条记录的参数
                    data.Table.RowParams.ToList().ForEach(delegate(RowItemParam a)
                    {
                        var paramListBase = a.GetParamList().Where(b => paramId.Contains(b.Id));
                        // Row parameters keep their values (IsResetValue false). Since
                        // isResetUIType defaults to true, their dial rule and UI type are still
                        // set, with Combobox for non-P3/ZJ rules.
                        AppliedPassivityParam(ruleType, dialIdType, paramListBase.ToList(), false, "");
                    });
                }
            }
        }

        /// <summary>
        /// DialIdType is always assigned. DialRuleType and the UI type change only when
        /// isResetUIType is true: P3 and ZJ always get CurrentNumberValue, and other rules get
        /// uiType. Value is written only when IsResetValue is true.
        /// </summary>
        private void AppliedPassivityParam(DialRuleType ruleType, DialIdType dialIdType, ICollection<ParamBase> passivityParamBases, bool IsResetValue, string defaultValue, bool isResetUIType = true, ParamUiType uiType = ParamUiType.Combobox)
        {
            passivityParamBases.ToList().ForEach(x =>
            {
                x.DialIdType = dialIdType;
                if (isResetUIType)
                {
                    x.DialRuleType = ruleType;
                    if (ruleType == DialRuleType.P3Dial || ruleType == DialRuleType.ZJDial)
                    {
                        x.SetUiType(ParamUiType.CurrentNumberValue);
                    }
                    else
                    {
                        x.SetUiType(uiType);
                    }
                }
                if (IsResetValue)
                {
                    x.Value = defaultValue;
                }
            });
        }
    }
}
