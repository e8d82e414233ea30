/*
 * Drives the emergency call number of a trunking channel from two active parameters: the one at
 * relation index 0 gives the dial rule type, and the one at index 1 gives the emergency number,
 * which is classified into a dial ID type. CalculateRulePattern and CalculateRowItemRulePattern
 * store RulePattern, and the param-applying helpers read it later, so whichever ran last decides
 * whether values are overwritten. In relation mode 0, a subscriber, group or telephone number
 * leads to a static group-call field with a default number. No number leads to a pattern
 * drop-down. Passive blocks are checked but returned unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DotNet.Language;
using WELRITO.Config;
using WELRITO.Data.BusinessData;
using WELRITO.Data.DialService;
using WELRITO.DataManager;
using CommonBase.BaseDefine;
using WELRITO.Data.Helpers;
using WELRITO.Data;
using System.Collections;

namespace WELRITO.ComplexRule
{
    public class TrunkingEmergencyRule : ComlpexRuleBase
    {
        #region 参数

        /// <summary>
        /// P参数
        /// </summary>
        string DefaultP3Dial = "1048577";

        /// <summary>
        /// 平的默认拨号格式 新建联系人规则
        /// </summary>
        string DefaultFlatDial = "0000001";

        /// <summary>
        /// 浙江拨号的默认私有号码
        /// </summary>
        string DefaultZJDialPrivate = "1048577";

        /// <summary>
        /// 浙江拨号的默认群组号码
        /// </summary>
        string DefaultZJDialGroup = "1060578";

        #endregion


        /// <summary>
        /// 获得令牌类型
        /// </summary>
        /// <returns></returns>
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.Trunking;
        }

        /// <summary>
        /// 获得A9联动规则类型
        /// </summary>
        /// <returns></returns>
        public override int GetLinkType()
        {
            return (int)LinkType.TrunkEmergencyRule;
        }

        /// <summary>
        /// 计算规则类型是否有效
        /// </summary>
        /// <param name="relation">复杂关联关系</param>
        /// <param name="e">值改变事件参数</param>
        public override void CalculateRulePattern(ComplexLink relation, ValueChangedArgs e)
        {
            // RulePattern starts as RuleUnValid, so null input or an unchanged value leaves the
            // rule invalid.
            this.RulePattern = (int)RulePatternEnum.RuleUnValid;
            if (relation == null || e == null)
            {
                return;
            }

            // The rule is valid only when the new value differs from the current one; for example,
            // current "1" and changed "2" makes it valid, while "2" to "2" stays invalid.
            if (e.CurrentParamBase.Value != e.ChangedValue)
            {
                this.RulePattern = (int)RulePatternEnum.RuleValid;
                return;
            }
        }

        /// <summary>
        /// 计算列表规则类型是否有效
        /// </summary>
        /// <param name="relation">复杂关联关系</param>
        /// <param name="e">值改变事件参数</param>
        public override void CalculateRowItemRulePattern(ComplexLink relation, RowValueChangedArgs e)
        {
            // RulePattern is reset first, so null input leaves the rule invalid.
            this.RulePattern = (int)RulePatternEnum.RuleUnValid;
            if (relation == null || e == null)
            {
                return;
            }

            // Row edits are always treated as valid, whatever value changed.
            this.RulePattern = (int)RulePatternEnum.RuleValid;
        }

        /// <summary>
        /// 根据主动参数，更改被动参数
        /// </summary>
        /// <param name="passivityParamBases">被动参数</param>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases,
            ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            #region Check

            // Empty collections return null, just as null ones do.
            if (initiativeParamBases == null || passivityParamBases == null || relation == null || !initiativeParamBases.Any() || !passivityParamBases.Any())
            {
                return null;
            }

            #endregion

            #region 拨号类型

            //主动参数
            InitiativeParam callTypeParam = relation.InitiativeParamCollection.Where(x => x.Index == 0).FirstOrDefault();
            // A relation without an index-0 active entry, or whose parameter id is absent from
            // initiativeParamBases, returns null.
            if (callTypeParam == null)
            {
                return null;
            }
            // The relation only stores a ParamId, so the live ParamBase is found by matching Id;
            // its Value is later parsed as the dial rule type.
            ParamBase callType = initiativeParamBases.Where(x => x.Id == callTypeParam.ParamId).FirstOrDefault();
            if (callType == null)
            {
                return null;
            }

            #endregion

            #region 紧急呼叫号码

            // Index 1 is the emergency number parameter; it is resolved the same way, and missing
            // entries return null.
            InitiativeParam isUrgencyNum = relation.InitiativeParamCollection.Where(x => x.Index == 1).FirstOrDefault();
            if (isUrgencyNum == null)
            {
                return null;
            }
            ParamBase per3Num = initiativeParamBases.Where(x => x.Id == isUrgencyNum.ParamId).FirstOrDefault();
            if (per3Num == null)
            {
                return null;
            }

            // TrunkingDialExtend classifies the number's value; the resulting DialIdType picks
            // which pattern runs below.
            DialIdType callValueType = TrunkingDialExtend.AnalyzingDialIdType(per3Num.Value);

            #endregion

            // Only mode 0 changes anything. In other modes, or when the dial ID type is none of
            // the four handled here, the passive collection is returned untouched.
            if (relation.Mode == 0)
            {
                if (callValueType == DialIdType.SubscriberId || callValueType == DialIdType.GroupId || callValueType == DialIdType.TelephoneNum)
                {
                    // The call type parameter is passed as p3DialParamBase, so the dial rule type
                    // comes from index 0 while the dial ID type comes from index 1.
                    AppliedPassivityParamRulePattern1(callType, callValueType, passivityParamBases, relation, template);
                }
                else if (callValueType == DialIdType.NoNum)
                {
                    // With no emergency number, the field becomes a selectable pattern list
                    // instead of a fixed number.
                    AppliedPassivityParamRulePattern2(callType, callValueType, passivityParamBases, relation, template);
                }
            }

            //因为用作引用类型，已经改变传入的passivityParamBases参数
            return passivityParamBases;
        }

        /// <summary>
        /// 根据拨号类型， 改变拨号被动参数
        /// </summary>
        /// <param name="p3DialParamBase"></param>
        /// <param name="dialIdType"></param>
        /// <param name="passivityParamBases"></param>
        /// <param name="relation"></param>
        private void AppliedPassivityParamRulePattern0(ParamBase p3DialParamBase, DialIdType dialIdType, ICollection<ParamBase> passivityParamBases, ComplexLink relation)
        {
            // This targets the same parameters as AppliedPassivityParamRulePattern1, but it never
            // sets values, and it switches the UI type to StaticGroupCall only for Ptt, Flat or
            // ZJDial. Any exception is caught and dropped, keeping the changes already made.
            try
            {

                DialRuleType dialType = TrunkingDialExtend.AnalyzingDialRuleType(p3DialParamBase.Value);

                // Only passive entries with Index 0 are adjusted; each is matched by ParamId, and
                // entries with no matching ParamBase are skipped.
                var passivitys = relation.PassivityParamCollection.Where(x => x.Index == 0);

                if (passivitys != null && passivitys.Count() > 0)
                {
                    foreach (var data in passivitys)
                    {
                        ParamBase ajustData = passivityParamBases.Where(x => x.Id == data.ParamId).FirstOrDefault();
                        if (ajustData != null)
                        {
                            ajustData.DialIdType = dialIdType;
                            ajustData.DialRuleType = dialType;

                            //设置为固定群组类型
                            if (dialType == DialRuleType.Ptt || dialType == DialRuleType.Flat || dialType == DialRuleType.ZJDial)
                            {
                                ajustData.SetUiType(ParamUiType.StaticGroupCall);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// 根据拨号类型， 改变拨号被动参数
        /// </summary>
        /// <param name="p3DialParamBase"></param>
        /// <param name="dialIdType"></param>
        /// <param name="passivityParamBases"></param>
        /// <param name="relation"></param>
        private void AppliedPassivityParamRulePattern1(ParamBase p3DialParamBase, DialIdType dialIdType, ICollection<ParamBase> passivityParamBases, ComplexLink relation, TemplateBase template)
        {
            // Any exception is caught and discarded, so parameters adjusted before it keep their
            // new state and later ones stay unchanged.
            try
            {

                DialRuleType dialType = TrunkingDialExtend.AnalyzingDialRuleType(p3DialParamBase.Value);

                var passivitys = relation.PassivityParamCollection.Where(x => x.Index == 0);

                if (passivitys != null && passivitys.Count() > 0)
                {
                    foreach (var data in passivitys)
                    {
                        ParamBase ajustData = passivityParamBases.Where(x => x.Id == data.ParamId).FirstOrDefault();
                        if (ajustData != null)
                        {
                            // Every matched parameter gets the dial types and the StaticGroupCall
                            // UI type even when RulePattern is invalid; only the value assignment
                            // below depends on RulePattern.
                            ajustData.DialIdType = dialIdType;
                            ajustData.DialRuleType = dialType;

                            //设置为固定群组类型
                            ajustData.SetUiType(ParamUiType.StaticGroupCall);

                            //设置为默认值固定群组类型
                            if (this.RulePattern != (int)RulePatternEnum.RuleUnValid)
                            {
                                // The old validation result is replaced with Success before the
                                // new default is written.
                                this.SetPbValidResult(ajustData);

                                // Defaults depend on the dial rule type: Ptt uses DefaultP3Dial,
                                // Flat uses DefaultFlatDial, and ZJDial picks DefaultZJDialPrivate
                                // or DefaultZJDialGroup. Any other dial rule type keeps the
                                // current Value.
                                if (dialType == DialRuleType.Ptt)
                                {
                                    // Group IDs are not written directly:
                                    // TrunkCallNumNotInBackGroup derives the group number from the
                                    // default and the template, while subscriber and telephone IDs
                                    // take the default as is.
                                    if (dialIdType == DialIdType.GroupId)
                                    {
                                        ajustData.Value = TrunkCallNumNotInBackGroup.GetEmergenceNum_GroupType(DefaultP3Dial, template);
                                    }
                                    else
                                    {
                                        ajustData.Value = DefaultP3Dial;
                                    }
                                }
                                else if (dialType == DialRuleType.Flat)
                                {
                                    if (dialIdType == DialIdType.GroupId)
                                    {
                                        ajustData.Value = TrunkCallNumNotInBackGroup.GetEmergenceNum_GroupType(DefaultFlatDial, template);
                                    }
                                    else
                                    {
                                        ajustData.Value = DefaultFlatDial;
                                    }
                                }
                                else if (dialType == DialRuleType.ZJDial)
                                {
                                    //浙江拨号类型的话，私有和电话和根据号码类型自动匹配；对于群组呼叫，如果不在黑名单中需要自动生成紧急呼叫号码；
                                    if (dialIdType == DialIdType.SubscriberId || dialIdType == DialIdType.TelephoneNum)
                                    {
                                        // Under ZJDial, subscriber and telephone IDs share the
                                        // private default, while a group ID goes through
                                        // TrunkCallNumNotInBackGroup with the group default.
                                        ajustData.Value = DefaultZJDialPrivate;
                                    }
                                    else if (dialIdType == DialIdType.GroupId)
                                    {
                                        ajustData.Value = TrunkCallNumNotInBackGroup.GetEmergenceNum_GroupType(DefaultZJDialGroup, template);
                                    }
                                    else
                                    {
                                        // Any other dial ID type falls back to the plain group
                                        // default.
                                        ajustData.Value = DefaultZJDialGroup;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// 修改成功，将ValidResult默认值
        /// </summary>
        /// <param name="pb"></param>
        private void SetPbValidResult(ParamBase pb)
        {
            // A fresh result is assigned, so any earlier error type on the parameter is dropped.
            pb.UIValidateResult = new ValidateResult()
            {
                ErrorType = ErrorTypeEnum.Success,
            };
        }

        /// <summary>
        /// 根据拨号类型， 改变拨号被动参数
        /// </summary>
        /// <param name="p3DialParamBase"></param>
        /// <param name="dialIdType"></param>
        /// <param name="passivityParamBases"></param>
        /// <param name="relation"></param>
        private void AppliedPassivityParamRulePattern2(ParamBase p3DialParamBase, DialIdType dialIdType, ICollection<ParamBase> passivityParamBases, ComplexLink relation, TemplateBase template)
        {
            // Exceptions are caught and discarded, as in AppliedPassivityParamRulePattern1.
            try
            {
                DialRuleType dialType = TrunkingDialExtend.AnalyzingDialRuleType(p3DialParamBase.Value);

                var passivitys = relation.PassivityParamCollection.Where(x => x.Index == 0);

                if (passivitys != null && passivitys.Count() > 0)
                {
                    foreach (var data in passivitys)
                    {
                        ParamBase ajustData = passivityParamBases.Where(x => x.Id == data.ParamId).FirstOrDefault();
                        if (ajustData != null)
                        {
                            ajustData.DialIdType = dialIdType;
                            ajustData.DialRuleType = dialType;
                            //下拉列表展示格式：拨号类型格式前缀+很多个数字格式后缀
                            ajustData.ParseRange();
                            // The field becomes an emergency number pattern list. Its range is
                            // then loaded from TrunkingCommonData for the dial rule type's integer
                            // code as a string; for example, a dial rule type whose value is 2
                            // asks for "2".
                            ajustData.SetUiType(ParamUiType.EmergencyCallNumPatten);
                            ajustData.SetRange(TrunkingCommonData.GetAllDialRuleCall(((int)dialType).ToString(), template), false);
                            // Unlike AppliedPassivityParamRulePattern1, the validation result is
                            // reset to Success whether or not RulePattern is valid.
                            this.SetPbValidResult(ajustData);
                            if (this.RulePattern != (int)RulePatternEnum.RuleUnValid)
                            {
                                // Only when RulePattern is valid does the field get the UI value
                                // that GetUIValue returns for "1", and that lookup happens after
                                // the new range is set.
                                var calItem = ajustData.GetUIValue("1");
                                ajustData.SetUIValue(calItem, false);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// 根据主动参数，更改被动参数
        /// </summary>
        /// <param name="passivityBlockDatas">被动参数</param>
        /// <remarks>
        /// 包括blockdata和rowitem
        /// </remarks>
        private void AppliedPassivityBlockDataRulePattern0(ParamBase p3DialParamBase, ICollection<BlockData> passivityBlockDatas, ComplexLink relation)
        {
            // Applies a fixed group dial ID type to the template parameters and to each row's
            // parameters of the passive blocks; the template parameters also get a default value,
            // while rows keep theirs.
            DialRuleType dialType = TrunkingDialExtend.AnalyzingDialRuleType(p3DialParamBase.Value);

            //直接为群组呼叫赋值
            DialIdType dialIdType = DialIdType.GroupId;

            var paramConfigs = relation.PassivityBlockCollection.Where(x => x.Index == 11 || x.Index == 12);

            if (paramConfigs == null)
            {
                return;
            }

            var blockIds = passivityBlockDatas.Select(x => x.BlockId);

            var validBlockDatas = passivityBlockDatas.Where(x => blockIds.Contains(x.BlockId));

            if (validBlockDatas == null || validBlockDatas.Count() <= 0)
            {
                return;
            }

            foreach (var data in validBlockDatas)
            {
                // Blocks without a table are skipped.
                if (data != null && data.Table != null)
                {
                    // Param ids come from every passive block entry whose BlockId equals the
                    // table's BlockID, and only template parameters with those ids are changed.
                    var paramId = relation.PassivityBlockCollection.Where(a => a.BlockId == data.Table.BlockID).Select(a => a.ParamId);
                    var paramBaseList = data.Table.DataTemplate.GetParamList().Where(b => paramId.Contains(b.Id));

                    // Ptt and ZJDial reset the value to "1048577", and other dial rule types reset
                    // it to "1"; both also reset the UI type.
                    if (dialType == DialRuleType.Ptt || dialType == DialRuleType.ZJDial)
                    {
                        AppliedPassivityParam(dialType, dialIdType, paramBaseList.ToList(), true, "1048577", true, ParamUiType.GroupCall);
                    }
                    else
                    {
                        AppliedPassivityParam(dialType, dialIdType, paramBaseList.ToList(), true, "1", true, ParamUiType.GroupCall);
                    }
                    

                    //改变RowParam
                    data.Table.RowParams.ToList().ForEach(a =>
                        {
                            // Row parameters get the same ids and dial types, but IsResetValue is
                            // false, so the values already in each row stay.
                            var paramBaseList2 = a.GetParamList().Where(b => paramId.Contains(b.Id));

                            AppliedPassivityParam(dialType, dialIdType, paramBaseList2.ToList(), false, string.Empty, true, ParamUiType.GroupCall);
                        });
                }
            }
        }

        /// <summary>
        /// Stamps a dial ID type on each given parameter, optionally resets its dial rule and UI
        /// type, and optionally overwrites its value with defaultValue.
        /// </summary>
        private void AppliedPassivityParam(DialRuleType ruleType, DialIdType dialIdType, ICollection<ParamBase> passivityParamBases, bool IsResetValue, string defaultValue, bool isResetUIType = true, ParamUiType uiType = ParamUiType.GroupCall)
        {
            passivityParamBases.ToList().ForEach(x =>
            {
                // DialIdType is always set; the dial rule type is only stored together with the UI
                // type.
                x.DialIdType = dialIdType;
                //重置参数UI类型
                if (isResetUIType)
                {
                    x.DialRuleType = ruleType;
                    //PTT, ZJDial拨号类型全部查询所有群组
                    if (ruleType == DialRuleType.Ptt || ruleType == DialRuleType.ZJDial)
                    {
                        // Ptt and ZJDial ignore the uiType argument and always get
                        // StaticGroupCall; for example, Flat with uiType GroupCall gets GroupCall.
                        x.SetUiType(ParamUiType.StaticGroupCall);
                    }
                    else
                    {
                        x.SetUiType(uiType);
                    }
                }
                // With IsResetValue false, the existing value is kept, so an empty defaultValue
                // passed alongside it has no effect.
                if (IsResetValue)
                {
                    x.Value = defaultValue;
                }
            });
        }

        /// <summary>
        /// 根据主动参数，更改被动分区
        /// </summary>
        /// <param name="passivityBlockDatas">被动分区</param>
        protected override ICollection<BlockData> AppliedPassivityBlockRule(ICollection<ParamBase> initiativeParamBases, ICollection<BlockData> passivityBlockDatas,
            ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            #region Check

            // These are the same null and empty checks as in the parameter rule, returning null on
            // failure.
            if (initiativeParamBases == null || passivityBlockDatas == null || relation == null || !initiativeParamBases.Any() || !passivityBlockDatas.Any())
            {
                return null;
            }

            #endregion

            #region 拨号类型

            //主动参数
            InitiativeParam callTypeParam = relation.InitiativeParamCollection.Where(x => x.Index == 0).FirstOrDefault();
            // The call type lookup only decides between null and the unchanged blocks; no block is
            // modified here.
            if (callTypeParam == null)
            {
                return null;
            }
            ParamBase callType = initiativeParamBases.Where(x => x.Id == callTypeParam.ParamId).FirstOrDefault();
            if (callType == null)
            {
                return null;
            }

            #endregion

            return passivityBlockDatas;
        }

    }
}
