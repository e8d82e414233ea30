/*
 * Keeps a set of dependent radio parameters and table blocks consistent with a dial-rule parameter
 * and with a digital call type. CalculateRulePattern maps the dial rule's current value to a
 * pattern and stores it in RulePattern. The two protected overrides then find the dial-rule
 * parameter through the relation's index entries and branch on relation.Mode. In the branch they
 * take, they rewrite values, UI types, enabled flags and dial types on passive parameters and on
 * table templates and rows, and fill combo lists of IDs and aliases from the contact table. The
 * private helpers branch on the stored RulePattern rather than on relation.Mode, so what they do
 * depends on what CalculateRulePattern last stored.
 */
using CommonBase.BaseDefine;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.Data.DialService;
using WELRITO.DataManager;
using WELRITO.Special;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WELRITO.ComplexRule
{
    /// <summary>
    /// 常规编拨参数
    /// </summary>
    public class ConventionalP3DialRule : ComlpexRuleBase
    {
        #region Const

        /// <summary>
        /// p3默认值 1048577
        /// </summary>
        private const int DefaultP3Value = 1048577;

        /// <summary>
        /// 加固组默认值 1060578
        /// </summary>
        private const string DefaultZJDialGroup = "1060578";

        #endregion Const

        /// <summary>
        /// 获取联动规则的类型 <see cref="GetLinkType"/>.
        /// </summary>
        /// <returns>联动规则类型.</returns>
        public override int GetLinkType()
        {
            // Exposes the complex-link type as the integer value of its CpsComplexType member.
            return (int)CpsComplexType.G2GentierDialParamRule;
        }

        /// <summary>
        /// 获取特殊机型联动的适配规则 <see cref="GetProdcutType"/>.
        /// </summary>
        /// <returns>适配产品类型.</returns>
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.GentierDial;
        }

        /// <summary>
        /// 根据变化项，计算规则模式 <see cref="CalculateRulePattern(ComplexLink, ValueChangedArgs)"/>.
        /// </summary>
        /// <param name="relation">联动配置.</param>
        /// <param name="e">参数值变化参数.</param>
        public override void CalculateRulePattern(ComplexLink relation, ValueChangedArgs e)
        {
            //首先默认模式是common
            this.RulePattern = DialRulePattern.CommonP3DialRulePattern;
            if (relation == null || e == null)
            {
                return;
            }

            // A change to a parameter that is not one of this relation's initiative parameters
            // leaves the pattern at the common default.
            var initiativeParam = relation.InitiativeParamCollection.Where(x => x.ParamId == e.CurrentParamBase.Id).FirstOrDefault();
            if (initiativeParam == null)
            {
                return;
            }

            var p3DialRulePB = e.CurrentParamBase;
            // The pattern is chosen from the parameter's current Value, parsed into a
            // DialRuleType, and not from e.ChangedValue.
            DialRuleType p3DialRuleOrder = p3DialRulePB.Value.AnalyzingDialRuleType();
            DialRuleType p3DialRuleAnalyzingValue = e.ChangedValue.AnalyzingDialRuleType();

            // Mapping: CommonP3Rule and ModifyFixedGroupP3Rule both give GZP3DialRulePattern,
            // FixedGroupSettingSPCCS0StatusP3Rule gives FGP3DialRuleFule, and any other rule type
            // keeps CommonP3DialRulePattern.
            if (p3DialRuleOrder == DialRuleType.CommonP3Rule)
            {
                this.RulePattern = DialRulePattern.GZP3DialRulePattern;
                return;
            }
            else if (p3DialRuleOrder == DialRuleType.FixedGroupSettingSPCCS0StatusP3Rule)
            {
                this.RulePattern = DialRulePattern.FGP3DialRuleFule;
                return;
            }
            else if (p3DialRuleOrder == DialRuleType.ModifyFixedGroupP3Rule)
            {
                // This is the last branch, so it needs no return of its own.
                this.RulePattern = DialRulePattern.GZP3DialRulePattern;
            }
        }

        #region AppliedPassivityParamRule

        /// <summary>
        /// 被动参数应用规则 <see cref="AppliedPassivityParamRule(ICollection{ParamBase}, ICollection{ParamBase}, ComplexLink, BaseSourceArgs, TemplateBase)"/>.
        /// </summary>
        /// <param name="initiativeParamBases">主动参数集合.</param>
        /// <param name="passivityParamBases">被动参数集合.</param>
        /// <param name="relation">联动配置.</param>
        /// <param name="args">传递入参, 这个是可有可无的.</param>
        /// <param name="template">数据包模板, 此参数是方便设置被动块的数据源时查找被动数据块而提出的.</param>
        /// <returns>被动参数集合.</returns>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // A null or empty input returns null instead of the passive collection.
            if (initiativeParamBases == null
                || passivityParamBases == null
                || relation == null
                || !initiativeParamBases.Any()
                || !passivityParamBases.Any())
            {
                return null;
            }

            // The relation's configuration says which initiative parameter is the dial rule by its
            // Index. The actual ParamBase is then matched on that entry's ParamId.
            var initiativeParam = relation.InitiativeParamCollection.Where(x => x.Index == (int)P3PreternaturalParamIndex.P3DialRuleParam).FirstOrDefault();
            if (initiativeParam == null)
            {
                return null;
            }

            var p3DialRulePB = initiativeParamBases.Where(x => x.Id == initiativeParam.ParamId).FirstOrDefault();
            if (p3DialRulePB == null)
            {
                return null;
            }

            // The branch uses relation.Mode. Any mode other than the two handled here returns the
            // passive collection with nothing changed.
            if (relation.Mode == DialRulePattern.CommonP3DialRulePattern)
            {
                this.AppliedPassivityParamRulePattern(p3DialRulePB, passivityParamBases, relation);
            }
            else if (relation.Mode == DialRulePattern.GZP3DialRulePattern)
            {
                var p3DialRuleValue = p3DialRulePB.Value.AnalyzingDialRuleType();
                // In this mode the digital call type parameter is required. If its configuration
                // entry or its ParamBase is absent, the method returns null and no passive
                // parameter is touched.
                var DigitalCallTypeConfig = relation.InitiativeParamCollection.Where(x => x.Index == (int)P3PreternaturalParamIndex.DigitalCallParam).FirstOrDefault();
                if (DigitalCallTypeConfig == null)
                {
                    return null;
                }

                var DigitalCallTypePB = initiativeParamBases.Where(x => x.Id == DigitalCallTypeConfig.ParamId).FirstOrDefault();
                if (DigitalCallTypePB == null)
                {
                    return null;
                }

                // The contact parameter's dial type, UI type and value are set first. The
                // combo-list source is filled afterwards.
                this.AppliedPassivityParamMode(passivityParamBases, p3DialRuleValue, DigitalCallTypePB);
                this.SetParamSourceDC_Call_ID(p3DialRulePB, initiativeParamBases, passivityParamBases, relation, template);
            }

            // The caller's collection is returned, with its items changed in place.
            return passivityParamBases;
        }

        /// <summary>
        /// 加固模式的p3处理规则 <see cref="AppliedPassivityParamMode(ICollection{ParamBase}, DialRuleType, ParamBase)"/>.
        /// </summary>
        /// <param name="passivityParamBases">被动参数集合.</param>
        /// <param name="ruleType">编拨规则.</param>
        /// <param name="DigitalCallTypePB">数字呼类型.</param>
        private void AppliedPassivityParamMode(ICollection<ParamBase> passivityParamBases, DialRuleType ruleType, ParamBase DigitalCallTypePB)
        {
            // Only the first passive parameter is treated as the digital contact ID. Any further
            // passive parameters are left alone.
            var digitaltxContactID = passivityParamBases.FirstOrDefault();
            if (digitaltxContactID != null)
            {
                // The dial ID type comes from the digital call type parameter's value, not from
                // the contact parameter itself.
                DialIdType dialIdType = DigitalCallTypePB.Value.AnalyzingDialIdType();
                // The UI type is reset before the value. The value reset only assigns Value and
                // does not read the UI state.
                this.ResetUIType(ruleType, dialIdType, digitaltxContactID);
                ResetParamValue(ruleType, dialIdType, digitaltxContactID);
                // After the rewrite, the parameter's validation error type is set to Verification.
                digitaltxContactID.ValidationResult.ErrorType = Data.BusinessData.ErrorTypeEnum.Verification;
            }
        }

        /// <summary>
        /// 重置p3参数值 <see cref="ResetParamValue(DialRuleType, DialIdType, ParamBase)"/>.
        /// </summary>
        /// <param name="ruleType">编拨规则.</param>
        /// <param name="dialIdType">编拨类型.</param>
        /// <param name="parambase">参数.</param>
        private static void ResetParamValue(DialRuleType ruleType, DialIdType dialIdType, ParamBase parambase)
        {
            // Value table: Group and GroupExtend get DefaultP3Value under CommonP3Rule or
            // ModifyFixedGroupP3Rule and "1" otherwise. ZJGroup gets DefaultP3Value under
            // CommonP3Rule, DefaultZJDialGroup under ModifyFixedGroupP3Rule and "1" otherwise. Any
            // other DialIdType keeps its value.
            switch (dialIdType)
            {
                case DialIdType.Group:
                case DialIdType.GroupExtend:
                    if (ruleType == DialRuleType.CommonP3Rule ||
                        ruleType == DialRuleType.ModifyFixedGroupP3Rule)
                    {
                        parambase.Value = DefaultP3Value.ToString();
                    }
                    else
                    {
                        parambase.Value = "1";
                    }

                    break;
                case DialIdType.ZJGroup:
                    if (ruleType == DialRuleType.CommonP3Rule)
                    {
                        parambase.Value = DefaultP3Value.ToString();
                    }
                    else if (ruleType == DialRuleType.ModifyFixedGroupP3Rule)
                    {
                        // Example: a ZJGroup parameter under ModifyFixedGroupP3Rule becomes
                        // "1060578", while the same parameter under CommonP3Rule becomes
                        // "1048577".
                        parambase.Value = DefaultZJDialGroup;

                    }
                    else
                    {
                        parambase.Value = "1";
                    }

                    break;
                // AllID and DispatchingUserIDExtend get a fixed value whatever the rule type is.
                case DialIdType.AllID:
                    parambase.Value = "16777215";
                    break;
                case DialIdType.DispatchingUserIDExtend:
                    parambase.Value = "0";
                    break;
            }
        }

        /// <summary>
        /// Records the rule and dial ID types on the parameter, then picks its control.
        /// CommonP3Rule and ModifyFixedGroupP3Rule give a number-only text box for every dial ID
        /// type. Under other rules AllID and DispatchingUserIDExtend get plain text, and everything
        /// else gets a drop-down list.
        /// </summary>
        private void ResetUIType(DialRuleType ruleType, DialIdType dialIdType, ParamBase DigitalTxContactID)
        {
            DigitalTxContactID.DialIdType = dialIdType;
            DigitalTxContactID.DialRuleType = ruleType;
            if (ruleType == DialRuleType.CommonP3Rule || ruleType == DialRuleType.ModifyFixedGroupP3Rule)
            {
                DigitalTxContactID.SetUiType(ParamUiType.TextNumberOnly);
            }
            else if (dialIdType == DialIdType.AllID || dialIdType == DialIdType.DispatchingUserIDExtend)
            {
                DigitalTxContactID.SetUiType(ParamUiType.Text);
            }
            else
            {
                DigitalTxContactID.SetUiType(ParamUiType.DropDownList);
            }

            // The enabled flag depends only on the dial ID type. For example, CommonP3Rule with
            // AllID gives a number-only text box that is disabled.
            if (dialIdType == DialIdType.AllID || dialIdType == DialIdType.DispatchingUserIDExtend)
            {
                DigitalTxContactID.Enable = false;
            }
            else
            {
                DigitalTxContactID.Enable = true;
            }
        }

        /// <summary>
        /// 具体应用到被动参数规则 <see cref="AppliedPassivityParamRule(ICollection{ParamBase}, ICollection{ParamBase}, ComplexLink, BaseSourceArgs, TemplateBase)"/>.
        /// 根据当前规则设置 电台ID，省局，指挥中心，地市局
        /// </summary>
        /// <param name="p3DialRulePB">主动参数(P3_DialRule).</param>
        /// <param name="passivityParamBases">被动参数.</param>
        /// <param name="relation">联动配置.</param>
        private void AppliedPassivityParamRulePattern(ParamBase p3DialRulePB, ICollection<ParamBase> passivityParamBases, ComplexLink relation)
        {
            // One parsed rule type is shared by all four handlers below. Each handler also reads
            // this.RulePattern.
            var ruleType = p3DialRulePB.Value.AnalyzingDialRuleType();

            {
                ParamBase radioIDParamBase, provinceNPParamBase, policeNPParamBase, controlCenterIdPb;
                // Each of the four parameters is found in two steps: the config entry by Index,
                // then the ParamBase by that entry's ParamId. A parameter missing at either step
                // is skipped without affecting the others.
                var radioId = relation.PassivityParamCollection.Where(x => x.Index == (int)P3PreternaturalParamIndex.RadioIDParam).FirstOrDefault();
                if (radioId != null)
                {
                    radioIDParamBase = passivityParamBases.Where(x => x.Id == radioId.ParamId).FirstOrDefault();
                    if (radioIDParamBase != null)
                    {
                        this.AppliedRadioIDParamBase(ruleType, radioIDParamBase);
                    }
                }

                var provinceNp = relation.PassivityParamCollection.Where(x => x.Index == (int)P3PreternaturalParamIndex.ProvinceNP).FirstOrDefault();
                if (provinceNp != null)
                {
                    provinceNPParamBase = passivityParamBases.Where(x => x.Id == provinceNp.ParamId).FirstOrDefault();
                    if (provinceNPParamBase != null)
                    {
                        this.AppliedProvinceNPParamBase(ruleType, provinceNPParamBase);
                    }
                }

                var policeNp = relation.PassivityParamCollection.Where(x => x.Index == (int)P3PreternaturalParamIndex.PoliceNP).FirstOrDefault();
                if (policeNp != null)
                {
                    policeNPParamBase = passivityParamBases.Where(x => x.Id == policeNp.ParamId).FirstOrDefault();
                    if (policeNPParamBase != null)
                    {
                        this.AppliedPoliceNPParamBase(ruleType, policeNPParamBase);
                    }
                }

                var controlCenterIdPB = relation.PassivityParamCollection.Where(x => x.Index == (int)P3PreternaturalParamIndex.DispatchingUserParam).FirstOrDefault();
                if (controlCenterIdPB != null)
                {
                    controlCenterIdPb = passivityParamBases.Where(x => x.Id == controlCenterIdPB.ParamId).FirstOrDefault();
                    if (controlCenterIdPb != null)
                    {
                        this.AppliedControlCenterIdPb(ruleType, controlCenterIdPb);
                    }
                }
            }
        }

        /// <summary>
        /// 处理电台ID参数 <see cref="AppliedPassivityParamRulePattern(ParamBase, ICollection{ParamBase}, ComplexLink)"/>.
        /// </summary>
        /// <param name="ruleType">编拨规则.</param>
        /// <param name="radioIDParamBase">电台ID.</param>
        private void AppliedRadioIDParamBase(DialRuleType ruleType, ParamBase radioIDParamBase)
        {
            // The radio ID is always marked as a Group dial ID, whatever the rule.
            DialIdType dialIdType = DialIdType.Group;
            radioIDParamBase.DialIdType = dialIdType;
            radioIDParamBase.DialRuleType = ruleType;
            // In the common pattern only the control changes and the value is kept. A rule type
            // outside the three named ones leaves even the control as it was.
            if (this.RulePattern == DialRulePattern.CommonP3DialRulePattern)
            {
                if (ruleType == DialRuleType.CommonP3Rule || ruleType == DialRuleType.ModifyFixedGroupP3Rule)
                {
                    radioIDParamBase.SetUiType(ParamUiType.TextNumberOnly);
                    return;
                }
                else if (ruleType == DialRuleType.FixedGroupSettingSPCCS0StatusP3Rule)
                {
                    radioIDParamBase.SetUiType(ParamUiType.DropDownList);
                    return;
                }
            }
            else
            {
                // In the GZ and FG patterns the value is overwritten as well: DefaultP3Value with
                // a numeric box, or "1" with a drop-down list.
                if (this.RulePattern == DialRulePattern.GZP3DialRulePattern)
                {
                    radioIDParamBase.Value = DefaultP3Value.ToString();
                    radioIDParamBase.SetUiType(ParamUiType.TextNumberOnly);
                }
                else if (this.RulePattern == DialRulePattern.FGP3DialRuleFule)
                {
                    radioIDParamBase.Value = "1";
                    radioIDParamBase.SetUiType(ParamUiType.DropDownList);
                }
            }
        }

        /// <summary>
        /// 处理省NP <see cref="AppliedPassivityParamRulePattern(ParamBase, ICollection{ParamBase}, ComplexLink)"/>.
        /// </summary>
        /// <param name="ruleType">编拨规则.</param>
        /// <param name="provinceNPParamBase">省NP.</param>
        private void AppliedProvinceNPParamBase(DialRuleType ruleType, ParamBase provinceNPParamBase)
        {
            // In the common pattern the province NP follows the rule type: it is enabled for
            // CommonP3Rule and ModifyFixedGroupP3Rule and disabled for the fixed-group setting
            // rule. In the other patterns it follows the pattern alone.
            if (this.RulePattern == DialRulePattern.CommonP3DialRulePattern)
            {
                if (ruleType == DialRuleType.CommonP3Rule ||
                    ruleType == DialRuleType.ModifyFixedGroupP3Rule)
                {
                    provinceNPParamBase.Enable = true;
                    return;
                }
                else if (ruleType == DialRuleType.FixedGroupSettingSPCCS0StatusP3Rule)
                {
                    provinceNPParamBase.Enable = false;
                    return;
                }
            }
            else
            {
                if (this.RulePattern == DialRulePattern.GZP3DialRulePattern)
                {
                    provinceNPParamBase.Enable = true;
                }
                else if (this.RulePattern == DialRulePattern.FGP3DialRuleFule)
                {
                    provinceNPParamBase.Enable = false;
                }
            }
        }

        /// <summary>
        /// 处理police_NP <see cref="AppliedPassivityParamRulePattern(ParamBase, ICollection{ParamBase}, ComplexLink)"/>.
        /// </summary>
        /// <param name="ruleType">编拨规则.</param>
        /// <param name="policeNPParamBase">police_NP.</param>
        private void AppliedPoliceNPParamBase(DialRuleType ruleType, ParamBase policeNPParamBase)
        {
            // Same enable logic as the province NP. In the common pattern the rule type decides,
            // GZ enables it and FG disables it.
            if (this.RulePattern == DialRulePattern.CommonP3DialRulePattern)
            {
                if (ruleType == DialRuleType.CommonP3Rule ||
                    ruleType == DialRuleType.ModifyFixedGroupP3Rule)
                {
                    policeNPParamBase.Enable = true;
                    return;
                }
                else if (ruleType == DialRuleType.FixedGroupSettingSPCCS0StatusP3Rule)
                {
                    policeNPParamBase.Enable = false;
                    return;
                }
            }
            else
            {
                if (this.RulePattern == DialRulePattern.GZP3DialRulePattern)
                {
                    policeNPParamBase.Enable = true;
                }
                else if (this.RulePattern == DialRulePattern.FGP3DialRuleFule)
                {
                    policeNPParamBase.Enable = false;
                }
            }
        }

        /// <summary>
        /// 处理控制中心ID <see cref="AppliedPassivityParamRulePattern(ParamBase, ICollection{ParamBase}, ComplexLink)"/>.
        /// </summary>
        /// <param name="ruleType">编拨规则.</param>
        /// <param name="radioIDParamBase">控制中心ID.</param>
        private void AppliedControlCenterIdPb(DialRuleType ruleType, ParamBase radioIDParamBase)
        {
            // Handled like the radio ID, except that the fixed-group cases use TextDialNaming
            // instead of a drop-down list.
            DialIdType dialIdType = DialIdType.Group;
            radioIDParamBase.DialIdType = dialIdType;
            radioIDParamBase.DialRuleType = ruleType;
            if (this.RulePattern == DialRulePattern.CommonP3DialRulePattern)
            {
                if (ruleType == DialRuleType.CommonP3Rule ||
                    ruleType == DialRuleType.ModifyFixedGroupP3Rule)
                {
                    radioIDParamBase.SetUiType(ParamUiType.TextNumberOnly);
                    return;
                }
                else if (ruleType == DialRuleType.FixedGroupSettingSPCCS0StatusP3Rule)
                {
                    radioIDParamBase.SetUiType(ParamUiType.TextDialNaming);
                    return;
                }
            }
            else
            {
                if (this.RulePattern == DialRulePattern.GZP3DialRulePattern)
                {
                    // Under the GZ pattern the default is written through SetRamValue with false
                    // as its second argument, not through the Value setter used in the FG branch.
                    radioIDParamBase.SetRamValue(DefaultP3Value.ToString(), false);
                    radioIDParamBase.SetUiType(ParamUiType.TextNumberOnly);
                }
                else if (this.RulePattern == DialRulePattern.FGP3DialRuleFule)
                {
                    radioIDParamBase.Value = "1";
                    radioIDParamBase.SetUiType(ParamUiType.TextDialNaming);
                }
            }
        }

        #endregion AppliedPassivityParamRule

        #region AppliedPassivityBlockDataRule

        /// <summary>
        /// 被动参数块应用规则 <see cref="AppliedPassivityBlockRule(ICollection{ParamBase}, ICollection{BlockData}, ComplexLink, BaseSourceArgs, TemplateBase)"/>.
        /// </summary>
        /// <param name="initiativeParamBases">主动参数集合.</param>
        /// <param name="passivityBlockDatas">被动数据块集合.</param>
        /// <param name="relation">联动配置.</param>
        /// <param name="args">传递入参, 这个是可有可无的.</param>
        /// <param name="template">数据包模板, 此参数是方便设置被动块的数据源时查找被动数据块而提出的.</param>
        /// <returns>被动块参数集合.</returns>
        protected override ICollection<BlockData> AppliedPassivityBlockRule(ICollection<ParamBase> initiativeParamBases, ICollection<BlockData> passivityBlockDatas, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // Same guards as the parameter override. Null or empty input, or a dial-rule parameter
            // missing from the configuration or the supplied parameters, returns null.
            if (initiativeParamBases == null
                || passivityBlockDatas == null
                || relation == null
                || !initiativeParamBases.Any()
                || !passivityBlockDatas.Any())
            {
                return null;
            }

            var initiativeParam = relation.InitiativeParamCollection.Where(x => x.Index == (int)P3PreternaturalParamIndex.P3DialRuleParam).FirstOrDefault();
            if (initiativeParam == null)
            {
                return null;
            }

            var p3DialRulePB = initiativeParamBases.Where(x => x.Id == initiativeParam.ParamId).FirstOrDefault();
            if (p3DialRulePB == null)
            {
                return null;
            }

            // Blocks are rewritten only when relation.Mode is common. In that case the table rules
            // run first, and the two combo lists are then built from the values they leave behind.
            if (relation.Mode == DialRulePattern.CommonP3DialRulePattern)
            {
                this.AppliedPassivityBlockDataRule(p3DialRulePB, passivityBlockDatas, relation, args);
                this.SetBlockSourceDC_Call_ID(p3DialRulePB, passivityBlockDatas, relation);
                this.SetBlockSourceDE_Call_ID(p3DialRulePB, passivityBlockDatas, relation);
            }

            return passivityBlockDatas;
        }

        /// <summary>
        /// 具体应用到被动数据块规则 <see cref="AppliedPassivityBlockRule(ICollection{ParamBase}, ICollection{BlockData}, ComplexLink, BaseSourceArgs, TemplateBase)"/>.
        /// </summary>
        /// <param name="p3DialRulePB">主动参数(P3_DialRule).</param>
        /// <param name="passivityBlockDatas">被动参数块.</param>
        /// <param name="relation">联动配置.</param>
        /// <param name="args">传递入参, 这个是可有可无的.</param>
        private void AppliedPassivityBlockDataRule(ParamBase p3DialRulePB, ICollection<BlockData> passivityBlockDatas, ComplexLink relation, BaseSourceArgs args)
        {
            var ruleType = p3DialRulePB.Value.AnalyzingDialRuleType();
            // ZJGroup is the dial ID type passed to every block handler. Some handlers replace it
            // per row with the type read from that row.
            var dialIdType = DialIdType.ZJGroup;
            this.AppliedPassivityBlockDataRuleDEmg_Call_ID(ruleType, dialIdType, passivityBlockDatas, relation);
            this.AppliedPassivityBlockDataRuleDC_Call_Type(ruleType, dialIdType, passivityBlockDatas, relation);
            this.AppliedPassivityBlockDataRuleDC_Call_ID(ruleType, dialIdType, passivityBlockDatas, relation);
            this.AppliedPassivityBlockDataRuleCC_Call_ID(ruleType, dialIdType, passivityBlockDatas, relation, args);
            this.AppliedPassivityBlockDataRuleRX_Call_ID(ruleType, dialIdType, passivityBlockDatas, relation);
        }

        /// <summary>
        /// 处理需要编拨紧急呼叫表格被动参数 <see cref="AppliedPassivityBlockDataRule(ParamBase, ICollection{BlockData}, ComplexLink, BaseSourceArgs)"/>.
        /// </summary>
        /// <param name="ruleType">编拨规则.</param>
        /// <param name="dialIdType">编拨类型.</param>
        /// <param name="passivityBlockDatas">被动参数块.</param>
        /// <param name="relation">联动配置.</param>
        private void AppliedPassivityBlockDataRuleDEmg_Call_ID(DialRuleType ruleType, DialIdType dialIdType, ICollection<BlockData> passivityBlockDatas, ComplexLink relation)
        {
            // The emergency block is found through its NeedDEmgBlock config entry. If that entry
            // or its BlockData is missing, or the data has no Table, nothing is changed.
            var needDialEmgPassivityBlock = relation.PassivityBlockCollection.Where(x => x.Index == (int)P3PreternaturalParamIndex.NeedDEmgBlock).FirstOrDefault();
            if (needDialEmgPassivityBlock != null)
            {
                var needDialEmgBlockData = passivityBlockDatas.Where(x => x.ID == needDialEmgPassivityBlock.BlockId).FirstOrDefault();

                if (needDialEmgBlockData?.Table != null)
                {
                    // Every parameter ID that the relation registers against this block is
                    // collected. Those parameters are then picked from the block's own Params
                    // list, not from the table template or rows.
                    var tempPassivityBlockList = relation.PassivityBlockCollection.Where(a => a.BlockId == needDialEmgBlockData.ID);
                    var paramId = tempPassivityBlockList.Select(a => a.ParamId);
                    var templateParams = needDialEmgBlockData.Params.Where(b => paramId.Contains(b.Id));
                    if (this.RulePattern == DialRulePattern.CommonP3DialRulePattern)
                    {
                        // The fourth argument of AppliedPassivityParam is IsResetValue, so this
                        // flag decides whether values are reset. The UI type is reset through the
                        // default last argument. Under the fixed-group setting rule, values are
                        // kept.
                        var isResetUIType = ruleType == DialRuleType.FixedGroupSettingSPCCS0StatusP3Rule ? false : true;
                        this.AppliedPassivityParam(ruleType, dialIdType, templateParams.ToList(), isResetUIType);

                        var rowparams = needDialEmgBlockData.Params.Where(b => paramId.Contains(b.Id));
                        // This second pass selects the same parameters from Params. It sets their
                        // dial type and control again without resetting values.
                        this.AppliedPassivityParam(ruleType, dialIdType, rowparams.ToList(), false);
                    }
                    else if (this.RulePattern == DialRulePattern.GZP3DialRulePattern)
                    {
                        // In the GZ and FG patterns both passes reset values and controls.
                        this.AppliedPassivityParam(ruleType, dialIdType, templateParams.ToList(), true);
                        var rowparams = needDialEmgBlockData.Params.Where(b => paramId.Contains(b.Id));
                        this.AppliedPassivityParam(ruleType, dialIdType, rowparams.ToList(), true);
                    }
                    else if (this.RulePattern == DialRulePattern.FGP3DialRuleFule)
                    {
                        this.AppliedPassivityParam(ruleType, dialIdType, templateParams.ToList(), true);
                        var rowparams = needDialEmgBlockData.Params.Where(b => paramId.Contains(b.Id));
                        this.AppliedPassivityParam(ruleType, dialIdType, rowparams.ToList(), true);
                    }
                }
            }
        }

        /// <summary>
        /// 处理数字呼目标类型表格被动参数 <see cref="AppliedPassivityBlockDataRule(ParamBase, ICollection{BlockData}, ComplexLink, BaseSourceArgs)"/>.
        /// </summary>
        /// <param name="ruleType">编拨规则.</param>
        /// <param name="dialIdType">编拨类型.</param>
        /// <param name="passivityBlockDatas">被动参数块.</param>
        /// <param name="relation">联动配置.</param>
        private void AppliedPassivityBlockDataRuleDC_Call_Type(DialRuleType ruleType, DialIdType dialIdType, ICollection<BlockData> passivityBlockDatas, ComplexLink relation)
        {
            // The call type block is located like the emergency block. Its type parameter ID is
            // then taken from the config entry that matches both the table's BlockID and
            // DigitalCallTypeParam.
            var digitalCallTypePassivityBlock = relation.PassivityBlockCollection.Where(x => x.Index == (int)P3PreternaturalParamIndex.DigitalCallTypeBlock).FirstOrDefault();
            if (digitalCallTypePassivityBlock != null)
            {
                var digitalCallTypeBlockData = passivityBlockDatas.Where(x => x.ID == digitalCallTypePassivityBlock.BlockId).FirstOrDefault();

                if (digitalCallTypeBlockData?.Table != null)
                {
                    var DigitalCallTypeParamId = relation.PassivityBlockCollection.Where(a => a.BlockId == digitalCallTypeBlockData.Table.BlockID && a.Index == (int)P3PreternaturalParamIndex.DigitalCallTypeParam).FirstOrDefault().ParamId;

                    // Under the common pattern this handler leaves the call type table untouched.
                    // It only writes when RulePattern differs from the common pattern, which is
                    // tracked apart from relation.Mode.
                    if (this.RulePattern == DialRulePattern.CommonP3DialRulePattern)
                    {
                        return;
                    }

                    //这部分是表格模版中的参数，也就是数字呼类型，默认值为1
                    var param = digitalCallTypeBlockData.Table.DataTemplate.GetParamList().Where(b => b.Id == DigitalCallTypeParamId).FirstOrDefault();
                    // After the template, every existing row's type parameter is set to "1" as
                    // well, with the same SetRamValue flag.
                    param.SetRamValue(1.ToString(), false);
                    var rowparams = digitalCallTypeBlockData.Table.RowParams;
                    rowparams.ToList().ForEach(a =>
                    {
                        var rowParam = a.GetParamList().Where(b => b.Id == DigitalCallTypeParamId).FirstOrDefault();
                        rowParam.SetRamValue(1.ToString(), false);
                    });
                }
            }
        }

        /// <summary>
        /// 处理数字呼目标地址表格被动参数 <see cref="AppliedPassivityBlockDataRule(ParamBase, ICollection{BlockData}, ComplexLink, BaseSourceArgs)"/>.
        /// </summary>
        /// <param name="ruleType">编拨规则.</param>
        /// <param name="dialIdType">编拨类型.</param>
        /// <param name="passivityBlockDatas">被动参数块.</param>
        /// <param name="relation">联动配置.</param>
        private void AppliedPassivityBlockDataRuleDC_Call_ID(DialRuleType ruleType, DialIdType dialIdType, ICollection<BlockData> passivityBlockDatas, ComplexLink relation)
        {
            // The target IDs are the table's DigitalCallIDParam entries. templateParams holds
            // those parameters as they appear in the table's DataTemplate.
            var digitalCallIDpassivityBlock = relation.PassivityBlockCollection.Where(x => x.Index == (int)P3PreternaturalParamIndex.DigitalCallIDBlock).FirstOrDefault();
            if (digitalCallIDpassivityBlock != null)
            {
                var digitalCallIDblockData = passivityBlockDatas.Where(x => x.ID == digitalCallIDpassivityBlock.BlockId).FirstOrDefault();

                if (digitalCallIDblockData?.Table != null)
                {
                    var tempPassivityBlockList = relation.PassivityBlockCollection.Where(a => a.BlockId == digitalCallIDblockData.Table.BlockID && a.Index == (int)P3PreternaturalParamIndex.DigitalCallIDParam);
                    var paramId = tempPassivityBlockList.Select(a => a.ParamId);
                    var templateParams = digitalCallIDblockData.Table.DataTemplate.GetParamList().Where(b => paramId.Contains(b.Id));
                    if (this.RulePattern == DialRulePattern.CommonP3DialRulePattern)
                    {
                        // In the common pattern each row's own call type decides its dial ID type.
                        // The template's type comes from the template's DigitalCallTypeParam.
                        var digitalCallTypePBTempPassivityBlockList = relation.PassivityBlockCollection.Where(a => a.BlockId == digitalCallIDblockData.Table.BlockID && a.Index == (int)P3PreternaturalParamIndex.DigitalCallTypeParam);
                        var digitalCallTypePBParamId = digitalCallTypePBTempPassivityBlockList.Select(a => a.ParamId);
                        var digitalCallTypePB = digitalCallIDblockData.Table.DataTemplate.GetParamList().Where(b => digitalCallTypePBParamId.Contains(b.Id)).FirstOrDefault();
                        DialIdType tempDialIdType = digitalCallTypePB.Value.AnalyzingDialIdType();

                        //如果为否，则恢复成默认模式
                        //试过很多种，当为否的时候，模版中的参数能正常显示，但是表格中的行参数很难设置默认类型
                        //所以只能专门提出来做处理
                        var isResetUIType = ruleType == DialRuleType.FixedGroupSettingSPCCS0StatusP3Rule ? false : true;
                        // The same flag controls both the value reset and the UI reset here. Under
                        // the fixed-group setting rule the template IDs only get their dial type
                        // set and, if numeric, are capped at CallIdMax.
                        this.AppliedPassivityParam(ruleType, tempDialIdType, templateParams.ToList(), isResetUIType, isResetUIType);

                        // Rows without a type parameter fall back to ZJGroup. Row values are never
                        // reset in this branch, but their controls are. For example, a row whose
                        // type parses as Group under CommonP3Rule gets a number-only box and keeps
                        // its ID.
                        digitalCallIDblockData.Table.RowParams.ToList().ForEach(a =>
                        {
                            digitalCallTypePB = a.GetParamList().Where(b => digitalCallTypePBParamId.Contains(b.Id)).FirstOrDefault();
                            DialIdType newTempDialIdType = DialIdType.ZJGroup;
                            if (digitalCallTypePB != null)
                            {
                                newTempDialIdType = digitalCallTypePB.Value.AnalyzingDialIdType();
                            }

                            var templetRowParams = a.GetParamList().Where(b => paramId.Contains(b.Id));
                            this.AppliedPassivityParam(ruleType, newTempDialIdType, templetRowParams.ToList(), false);
                        });
                    }
                    else if (this.RulePattern == DialRulePattern.GZP3DialRulePattern)
                    {
                        // In the GZ and FG patterns the template and every row are treated as
                        // ZJGroup, with values and controls reset. Under CommonP3Rule each row's
                        // ID becomes DefaultP3Value, and under the fixed-group setting rule it
                        // becomes "1".
                        this.AppliedPassivityParam(ruleType, dialIdType, templateParams.ToList(), true);
                        digitalCallIDblockData.Table.RowParams.ToList().ForEach(a =>
                        {
                            var templetRowParams = a.GetParamList().Where(b => paramId.Contains(b.Id));
                            this.AppliedPassivityParam(ruleType, dialIdType, templetRowParams.ToList(), true);
                        });
                    }
                    else if (this.RulePattern == DialRulePattern.FGP3DialRuleFule)
                    {
                        this.AppliedPassivityParam(ruleType, dialIdType, templateParams.ToList(), true);
                        digitalCallIDblockData.Table.RowParams.ToList().ForEach(a =>
                        {
                            var templetRowParams = a.GetParamList().Where(b => paramId.Contains(b.Id));
                            this.AppliedPassivityParam(ruleType, dialIdType, templetRowParams.ToList(), true);
                        });
                    }
                }
            }
        }

        /// <summary>
        /// 处理被叫类型的表格被动参数 <see cref="AppliedPassivityBlockDataRule(ParamBase, ICollection{BlockData}, ComplexLink, BaseSourceArgs)"/>.
        /// </summary>
        /// <param name="ruleType">编拨规则.</param>
        /// <param name="dialIdType">编拨类型.</param>
        /// <param name="passivityBlockDatas">被动参数块.</param>
        /// <param name="relation">联动配置.</param>
        /// <param name="args">传递入参, 这个是可有可无的.</param>
        private void AppliedPassivityBlockDataRuleCC_Call_ID(DialRuleType ruleType, DialIdType dialIdType, ICollection<BlockData> passivityBlockDatas, ComplexLink relation, BaseSourceArgs args)
        {
            // If the CC ID block's config entry is missing, or its BlockData has no Table, the
            // handler ends without changes.
            var ccIDblockite = relation.PassivityBlockCollection.Where(x => x.Index == (int)P3PreternaturalParamIndex.CCIDBlock).FirstOrDefault();
            if (ccIDblockite == null)
            {
                return;
            }

            var ccIDblockData = passivityBlockDatas.Where(x => x.ID == ccIDblockite.BlockId).FirstOrDefault();
            if (ccIDblockData?.Table == null)
            {
                return;
            }

            // The CC ID parameters are identified by the table's BlockID together with the
            // CCIDParam index.
            var tempPassivityBlockList = relation.PassivityBlockCollection.Where(a => a.BlockId == ccIDblockData.Table.BlockID && a.Index == (int)P3PreternaturalParamIndex.CCIDParam);
            var paramId = tempPassivityBlockList.Select(a => a.ParamId);
            var templateParams = ccIDblockData.Table.DataTemplate.GetParamList().Where(b => paramId.Contains(b.Id));
            //按道理来说，这儿的args肯定是不为空的，因为所有的模式点击都会激发更改一个当前模式。好吧，以防万一
            if (args == null)
            {
                // Without args, existing rows are re-typed from their own CC type values. The
                // template is added last so that it is handled after the rows.
                List<RowItemParam> rowItemParams = new List<RowItemParam>();
                rowItemParams.AddRange(ccIDblockData.Table.RowParams);
                rowItemParams.Add(ccIDblockData.Table.DataTemplate);
                rowItemParams.ForEach(a =>
                {
                    var callTypeParamId = relation.PassivityBlockCollection.Where(u => u.BlockId == ccIDblockData.Table.BlockID && u.Index == (int)P3PreternaturalParamIndex.CCTypeParam).Select(u => u.ParamId);
                    var callTypeParamBase = a.GetParamList().Where(b => callTypeParamId.Contains(b.Id)).FirstOrDefault();
                    // A row without a CC type parameter is treated as ZJGroup.
                    var tempDialIdType = DialIdType.ZJGroup;
                    if (callTypeParamBase != null)
                    {
                        tempDialIdType = callTypeParamBase.Value.AnalyzingDialIdType();
                    }

                    var a1 = a.GetParamList().Where(b => paramId.Contains(b.Id));

                    // Only the template gets its value reset. Rows keep their IDs, but their dial
                    // type and control are refreshed and numeric values over CallIdMax are capped.
                    if (a == ccIDblockData.Table.DataTemplate)
                    {
                        this.AppliedPassivityParam(ruleType, tempDialIdType, a1.ToList(), true);
                    }
                    else
                    {
                        this.AppliedPassivityParam(ruleType, tempDialIdType, a1.ToList(), false);
                    }
                });

                // The adjustment runs only when the template has at least one CC ID parameter. It
                // gets the table, the CC ID parameter ID and the CC type parameter ID.
                var callTypePassivityBlockParam = templateParams.FirstOrDefault();
                if (callTypePassivityBlockParam != null)
                {
                    var defaultValPbId = relation.PassivityBlockCollection.Where(x => x.BlockId == ccIDblockData.Table.BlockID && x.Index == (int)P3PreternaturalParamIndex.CCIDParam).Select(x => x.ParamId).FirstOrDefault();
                    var ccTypePbId = relation.PassivityBlockCollection.Where(x => x.BlockId == ccIDblockData.Table.BlockID && x.Index == (int)P3PreternaturalParamIndex.CCTypeParam).Select(x => x.ParamId).FirstOrDefault();
                    P3AdjustTableParam.Instance.AdjustTableParam(ccIDblockData.Table, defaultValPbId, ccTypePbId);
                }
            }
            else if (args is ValueChangedArgs)
            {
                ccIDblockData.Table.DeleteAllRows();
                ccIDblockData.Table.SetCanAddRowsCount(null);
                this.AppliedPassivityParam(ruleType, dialIdType, templateParams.ToList(), true);
                // This CC type lookup takes the first CCTypeParam entry in the whole relation,
                // without filtering on the block ID.
                var denglucallType = ccIDblockData.Table.DataTemplate.GetParamByParamId(relation.PassivityBlockCollection.Where(p => p.Index == (int)P3PreternaturalParamIndex.CCTypeParam).FirstOrDefault().ParamId);
                if (denglucallType != null)
                {
                    denglucallType.SetRamValue(((int)dialIdType).ToString());
                }
            }
        }

        /// <summary>
        /// 处理振铃组表格被动参数 <see cref="AppliedPassivityBlockDataRule(ParamBase, ICollection{BlockData}, ComplexLink, BaseSourceArgs)"/>.
        /// </summary>
        /// <param name="ruleType">编拨规则.</param>
        /// <param name="dialIdType">编拨类型.</param>
        /// <param name="passivityBlockDatas">被动参数块.</param>
        /// <param name="relation">联动配置.</param>
        private void AppliedPassivityBlockDataRuleRX_Call_ID(DialRuleType ruleType, DialIdType dialIdType, ICollection<BlockData> passivityBlockDatas, ComplexLink relation)
        {
            // The ring group block uses Table2D, a set of sub-tables. If the block, its data or
            // the Table2D is missing, nothing is changed.
            var passivityBlock3 = relation.PassivityBlockCollection.Where(x => x.Index == (int)P3PreternaturalParamIndex.RingGroupBlock).FirstOrDefault();
            if (passivityBlock3 != null)
            {
                var blockData3 = passivityBlockDatas.Where(x => x.ID == passivityBlock3.BlockId).FirstOrDefault();
                if (blockData3?.Table2D != null)
                {
                    if (this.RulePattern == DialRulePattern.CommonP3DialRulePattern)
                    {
                        // In the common pattern each sub-table's template is refreshed without
                        // resetting its values. Its rows are treated as ZJGroup, also without
                        // value resets.
                        blockData3.Table2D.TableParams.ToList().ForEach(x =>
                        {
                            //这个是第三块(振铃组 RX)由于要设置联动行的，所以需要取出这个联动块对应的参数id
                            var paramId = relation.PassivityBlockCollection.Where(a => a.BlockId == x.BlockID && a.Index == (int)P3PreternaturalParamIndex.RingGroupParam).Select(a => a.ParamId);
                            var templateParams = x.DataTemplate.GetParamList().Where(b => paramId.Contains(b.Id));
                            this.AppliedPassivityParam(ruleType, dialIdType, templateParams.ToList(), false);
                            x.RowParams.ToList().ForEach(a =>
                            {
                                //这个是第三块(振铃组 RX)由于要设置联动行的，所以需要取出这个联动块对应的参数id
                                var callIdParamId = relation.PassivityBlockCollection.Where(u => u.BlockId == blockData3.Table2D.BlockID && u.Index == (int)P3PreternaturalParamIndex.RingGroupParam).Select(u => u.ParamId);
                                var rowTemplateParams = a.GetParamList().Where(b => callIdParamId.Contains(b.Id));
                                DialIdType tempP3DialIdType = DialIdType.ZJGroup;
                                this.AppliedPassivityParam(ruleType, tempP3DialIdType, rowTemplateParams.ToList(), false);
                            });
                        });
                    }
                    else if (this.RulePattern == DialRulePattern.GZP3DialRulePattern)
                    {
                        // In the GZ and FG patterns each sub-table's template is reset as ZJGroup,
                        // and then all of its rows are deleted.
                        blockData3.Table2D.TableParams.ToList().ForEach(x =>
                        {
                            //这个是第三块(振铃组 RX)由于要设置联动行的，所以需要取出这个联动块对应的参数id
                            var paramId = relation.PassivityBlockCollection.Where(a => a.BlockId == x.BlockID && a.Index == (int)P3PreternaturalParamIndex.RingGroupParam).Select(a => a.ParamId);
                            var templateParams = x.DataTemplate.GetParamList().Where(b => paramId.Contains(b.Id));
                            this.AppliedPassivityParam(ruleType, dialIdType, templateParams.ToList(), true);
                            x.DeleteAllRows();
                        });
                    }
                    else if (this.RulePattern == DialRulePattern.FGP3DialRuleFule)
                    {
                        blockData3.Table2D.TableParams.ToList().ForEach(x =>
                        {
                            //这个是第三块(振铃组 RX)由于要设置联动行的，所以需要取出这个联动块对应的参数id
                            var paramId = relation.PassivityBlockCollection.Where(a => a.BlockId == x.BlockID && a.Index == (int)P3PreternaturalParamIndex.RingGroupParam).Select(a => a.ParamId);
                            var templateParams = x.DataTemplate.GetParamList().Where(b => paramId.Contains(b.Id));
                            this.AppliedPassivityParam(ruleType, dialIdType, templateParams.ToList(), true);
                            x.DeleteAllRows();
                        });
                    }
                }
            }
        }

        /// <summary>
        /// 规则处理应用到具体被动参数上 <see cref="AppliedPassivityBlockDataRuleDEmg_Call_ID(DialRuleType, DialIdType, ICollection{BlockData}, ComplexLink)"/>.
        /// </summary>
        /// <param name="ruleType">编拨规则.</param>
        /// <param name="dialIdType">编拨类型.</param>
        /// <param name="passivityParamBases">被动参数.</param>
        /// <param name="IsResetValue">是否重置值.</param>
        /// <param name="isResetUIType">是否重置控件显示原型.</param>
        private void AppliedPassivityParam(DialRuleType ruleType, DialIdType dialIdType, ICollection<ParamBase> passivityParamBases, bool IsResetValue, bool isResetUIType = true)
        {
            // The list is copied first, and then each parameter goes through the same sequence:
            // cap, record the dial type, optionally reset the UI, optionally reset the value.
            passivityParamBases.ToList().ForEach(x =>
            {
                // A P3InnerTableParam is built from the parameter with the rule and dial types
                // only to read CallIdMax, the upper bound for group-type IDs.
                var temp = new P3InnerTableParam(0, x, (int)ruleType, (int)dialIdType, null);
                int paramValue = 0;
                // Blank or non-integer values skip the cap. Values are capped only for Group,
                // GroupExtend and ZJGroup. For example, a ZJGroup value one above CallIdMax is
                // rewritten to CallIdMax.
                if (!string.IsNullOrWhiteSpace(x.Value)
                && int.TryParse(x.Value, out paramValue))
                {
                    if (dialIdType == DialIdType.Group || dialIdType == DialIdType.GroupExtend || dialIdType == DialIdType.ZJGroup)
                    {
                        if (temp.CallIdMax < paramValue)
                        {
                            x.Value = temp.CallIdMax.ToString();
                        }
                    }
                }

                x.DialIdType = dialIdType;
                if (isResetUIType)
                {
                    this.ResetUIType(ruleType, dialIdType, x);
                }

                // The value reset runs after the cap, so when IsResetValue is true the default
                // from ResetParamValue replaces any capped value.
                if (IsResetValue)
                {
                    ResetParamValue(ruleType, dialIdType, x);
                }
            });
        }

        #endregion AppliedPassivityBlockDataRule

        #region SetBlockSource

        /// <summary>
        /// 设置被动数据快的数据源 <see cref="SetBlockSourceDC_Call_ID(ParamBase, ICollection{BlockData}, ComplexLink)"/>.
        /// </summary>
        /// <param name="p3DialRulePB">p3_dial_rule.</param>
        /// <param name="passivityBlockDatas">被动数据块</param>
        /// <param name="relation">配置联动.</param>
        private void SetBlockSourceDC_Call_ID(ParamBase p3DialRulePB, ICollection<BlockData> passivityBlockDatas, ComplexLink relation)
        {
            var ruleType = p3DialRulePB.Value.AnalyzingDialRuleType();
            // Both the digital call ID block and the CC contact block must be present with tables
            // and row lists. Otherwise no source is set.
            var blockData2 = passivityBlockDatas.Where(x => x.ID == relation.PassivityBlockCollection.Where(p => p.Index == (int)P3PreternaturalParamIndex.DigitalCallIDBlock).FirstOrDefault().BlockId).FirstOrDefault();
            var blockData4 = passivityBlockDatas.Where(x => x.ID == relation.PassivityBlockCollection.Where(p => p.Index == (int)P3PreternaturalParamIndex.CCIDBlock).FirstOrDefault().BlockId).FirstOrDefault();
            if (blockData2 == null
            || blockData4 == null
            || blockData2.Table == null
            || blockData2.Table.RowParams == null
            || blockData4.Table == null
            || blockData4.Table.RowParams == null)
            {
                return;
            }

            // Each ID is taken from the first config entry with that index anywhere in the
            // relation.
            int dc_type = relation.PassivityBlockCollection.Where(x => x.Index == (int)P3PreternaturalParamIndex.DigitalCallTypeParam).FirstOrDefault().ParamId;
            int dc_id = relation.PassivityBlockCollection.Where(x => x.Index == (int)P3PreternaturalParamIndex.DigitalCallIDParam).FirstOrDefault().ParamId;
            int call_type = relation.PassivityBlockCollection.Where(x => x.Index == (int)P3PreternaturalParamIndex.CCTypeParam).FirstOrDefault().ParamId;
            int call_id = relation.PassivityBlockCollection.Where(x => x.Index == (int)P3PreternaturalParamIndex.CCIDParam).FirstOrDefault().ParamId;
            int call_alias = relation.PassivityBlockCollection.Where(x => x.Index == (int)P3PreternaturalParamIndex.DigitalCallIDDefaultAlias).FirstOrDefault().ParamId;
            // The template is processed before the rows. Null entries, and rows missing either the
            // type or the ID parameter, are skipped.
            List<RowItemParam> rowItemParams = new List<RowItemParam>();
            rowItemParams.Add(blockData2.Table.DataTemplate);
            rowItemParams.AddRange(blockData2.Table.RowParams);
            foreach (RowItemParam rowItemParam in rowItemParams)
            {
                if (rowItemParam == null)
                {
                    continue;
                }

                var paramBaseType = rowItemParam.GetParamByParamId(dc_type);
                var paramBaseID = rowItemParam.GetParamByParamId(dc_id);

                if (paramBaseType == null || paramBaseID == null)
                {
                    continue;
                }

                // The row's dial ID type is parsed from its type value and then compared as the
                // integer text of that enum value.
                DialIdType dialType = paramBaseType.Value.AnalyzingDialIdType();

                Dictionary<string, string> dic = new Dictionary<string, string>();
                // Only contact rows whose call type text equals that integer text contribute. For
                // example, if the type's value is n, only contacts typed "n" become choices. If
                // none match, the ID gets an empty range.
                var filterList = blockData4.Table.RowParams.Where(x => x.GetParamByParamId(call_type).Value == ((int)dialType).ToString()).ToList();
                filterList.ForEach(x =>
                {
                    var callIDParamBase = x.GetParamByParamId(call_id);
                    var cgalsaRexsParamBase = x.GetParamByParamId(call_alias);
                    if (callIDParamBase == null || cgalsaRexsParamBase == null)
                    {
                        return;
                    }

                    // Two contact rows with the same ID and the same call type offer the first
                    // row's alias.
                    if (!dic.ContainsKey(callIDParamBase.Value))
                        dic.Add(callIDParamBase.Value, cgalsaRexsParamBase.Value);
                });

                // The contact rows' call ID values become the keys, with their aliases as the
                // shown text. The ID is then switched to a combo list.
                paramBaseID.SetRange(dic);
                paramBaseID.SetUiType(ParamUiType.ComboList);
            }
        }

        /// <summary>
        /// 设置主动参数的数据源 <see cref="SetParamSourceDC_Call_ID(ParamBase, ICollection{ParamBase}, ICollection{ParamBase}, ComplexLink, TemplateBase)"/>.
        /// </summary>
        /// <param name="p3DialParamBase">p3_dial.</param>
        /// <param name="initiativeParamBases">主动参数.</param>
        /// <param name="passivityParamBases">被动参数.</param>
        /// <param name="relation">配置联动.</param>
        /// <param name="template">数据包模板, 注意, 此处一定要传递模板, 否则将无法设置数据源.</param>
        private void SetParamSourceDC_Call_ID(ParamBase p3DialParamBase, ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, TemplateBase template = null)
        {
            var ruleType = p3DialParamBase.Value.AnalyzingDialRuleType();
            // Without a template the ring group block cannot be looked up, so nothing is set.
            if (template == null)
            {
                return;
            }

            //找到被动相关的内容
            var digitalCallIDParamBase = initiativeParamBases.Where(x => x.Id == relation.InitiativeParamCollection.Where(c => c.Index == (int)P3PreternaturalParamIndex.DigitalCallTypeParam).FirstOrDefault().ParamId).FirstOrDefault();
            // The filter below reads the RingGroupParam-indexed parameter as each row's type. It
            // reads DigitalCallIDParam for the ID and the DigitalCallTypeParam-indexed parameter
            // for the shown text.
            int dc_type = relation.PassivityBlockCollection.Where(b => b.Index == (int)P3PreternaturalParamIndex.RingGroupParam).FirstOrDefault().ParamId;
            int dc_id = relation.PassivityBlockCollection.Where(x => x.Index == (int)P3PreternaturalParamIndex.DigitalCallIDParam).FirstOrDefault().ParamId;
            int call_alias = relation.PassivityBlockCollection.Where(x => x.Index == (int)P3PreternaturalParamIndex.DigitalCallTypeParam).FirstOrDefault().ParamId;
            var digitalCallIDPassivityParamBase = passivityParamBases.Where(x => x.Id == relation.PassivityBlockCollection.Where(c => c.Index == (int)P3PreternaturalParamIndex.NeedDEmgParam).FirstOrDefault().ParamId).FirstOrDefault();
            // The ring group block is fetched from BlockDataFactory by the block ID from its
            // config entry and the passed template, with false as the third argument.
            var digitalCallIDblockData = DataManager.BlockDataFactory.Instance.FindBlockData(relation.PassivityBlockCollection.Where(x => x.Index == (int)P3PreternaturalParamIndex.RingGroupBlock).FirstOrDefault().BlockId, template, false);

            // The source type, the target parameter, the block, its table and its row list must
            // all exist. Otherwise the target keeps its current range.
            if (digitalCallIDblockData == null || digitalCallIDParamBase == null || digitalCallIDPassivityParamBase == null || digitalCallIDblockData.Table == null || digitalCallIDblockData.Table.RowParams == null)
            {
                return;
            }

            var dialType = digitalCallIDParamBase.Value.AnalyzingDialIdType();
            Dictionary<string, string> dic = new Dictionary<string, string>();
            // Rows are kept when their type text equals the integer text of the initiative
            // parameter's dial ID type. Their IDs become keys, with the texts described above as
            // values.
            var filterList = digitalCallIDblockData.Table.RowParams.Where(x => x.GetParamByParamId(dc_type).Value == ((int)dialType).ToString()).ToList();
            filterList.ForEach(x =>
            {
                var callIDParamBase = x.GetParamByParamId(dc_id);
                var cgalsaRexsParamBase = x.GetParamByParamId(call_alias);
                if (callIDParamBase == null || cgalsaRexsParamBase == null)
                {
                    return;
                }

                dic.Add(callIDParamBase.Value, cgalsaRexsParamBase.Value);
            });

            // The target gets these choices and is switched to a combo list.
            digitalCallIDPassivityParamBase.SetRange(dic);
            digitalCallIDPassivityParamBase.SetUiType(ParamUiType.ComboList);
        }

        /// <summary>
        /// 设置被动数据快的数据源 <see cref="SetBlockSourceDE_Call_ID(ParamBase, ICollection{BlockData}, ComplexLink)"/>.
        /// </summary>
        /// <param name="p3DialRulePB">P3 dial配置的参数对象.</param>
        /// <param name="passivityBlockDatas">被动数据块</param>
        /// <param name="relation">配置联动.</param>
        private void SetBlockSourceDE_Call_ID(ParamBase p3DialRulePB, ICollection<BlockData> passivityBlockDatas, ComplexLink relation)
        {
            var ruleType = p3DialRulePB.Value.AnalyzingDialRuleType();
            // The emergency block and the CC contact block are both required, with tables and row
            // lists.
            var blockData0 = passivityBlockDatas.Where(x => x.ID == relation.PassivityBlockCollection.Where(p => p.Index == (int)P3PreternaturalParamIndex.NeedDEmgBlock).FirstOrDefault().BlockId).FirstOrDefault();
            var blockData4 = passivityBlockDatas.Where(x => x.ID == relation.PassivityBlockCollection.Where(p => p.Index == (int)P3PreternaturalParamIndex.CCIDBlock).FirstOrDefault().BlockId).FirstOrDefault();
            if (blockData0 == null
            || blockData4 == null
            || blockData0.Table == null
            || blockData0.Table.RowParams == null
            || blockData4.Table == null
            || blockData4.Table.RowParams == null)
            {
                return;
            }

            // The needed parameter IDs again come from the first config entry for each index
            // across the relation.
            int needDEmg = relation.PassivityBlockCollection.Where(x => x.Index == (int)P3PreternaturalParamIndex.NeedDEmgParam).FirstOrDefault().ParamId;
            int call_type = relation.PassivityBlockCollection.Where(x => x.Index == (int)P3PreternaturalParamIndex.CCTypeParam).FirstOrDefault().ParamId;
            int call_id = relation.PassivityBlockCollection.Where(x => x.Index == (int)P3PreternaturalParamIndex.CCIDParam).FirstOrDefault().ParamId;
            int call_alias = relation.PassivityBlockCollection.Where(x => x.Index == (int)P3PreternaturalParamIndex.DigitalCallIDDefaultAlias).FirstOrDefault().ParamId;
            // Here the rows come first and the template is appended last, the reverse of the
            // digital call ID list.
            List<RowItemParam> rowItemParams = blockData0.Table.RowParams.ToList();
            rowItemParams.Add(blockData0.Table.DataTemplate);
            foreach (RowItemParam rowItemParam in rowItemParams)
            {
                if (rowItemParam == null)
                {
                    continue;
                }

                // Rows without the emergency-call parameter are skipped.
                var paramBaseIsDemG = rowItemParam.GetParamByParamId(needDEmg);
                if (paramBaseIsDemG == null)
                {
                    continue;
                }

                Dictionary<string, string> dic = new Dictionary<string, string>();
                // Unlike the digital call ID list, the filter is the fixed call type text "1" and
                // does not depend on any row's type. Each row therefore gets an identical list,
                // rebuilt for every row.
                blockData4.Table.RowParams.Where(x => x.GetParamByParamId(call_type).Value == "1").ToList().ForEach(x =>
                {
                    var callIDParamBase = x.GetParamByParamId(call_id);
                    var cgalsaRexsParamBase = x.GetParamByParamId(call_alias);
                    if (callIDParamBase == null || cgalsaRexsParamBase == null)
                    {
                        return;
                    }

                    // As with the digital call ID list, a repeated call ID among the type "1" rows
                    // offers the first row's alias.
                    if (!dic.ContainsKey(callIDParamBase.Value))
                        dic.Add(callIDParamBase.Value, cgalsaRexsParamBase.Value);
                });

                // The emergency-call parameter is offered the matching contacts' IDs with their
                // aliases, in a combo list.
                paramBaseIsDemG.SetRange(dic);
                paramBaseIsDemG.SetUiType(ParamUiType.ComboList);
            }
        }

        #endregion SetBlockSource
    }
}
