/*
 * Keeps parameters and table blocks tied to a P3 dial-rule setting in step with that setting, for
 * link type 2001 of the P3 product. Each ComplexLink maps roles, chosen by Index, to parameter ids
 * and block ids, and initiative Index 0 is the dial-rule parameter. CalculateRulePattern turns a
 * changed dial-rule value into RulePattern, which most Mode 0 helpers then read: 1 and 2 force
 * default values, and 0 mainly updates UI types, dial-type tags and enable flags. The parameter
 * path branches on relation Mode 0 or 1. The block path acts only in Mode 0: it first resets five
 * table blocks and then builds contact drop-down lists from the block at link Index 4.
 */
namespace WELRITO.ComplexRule
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using WELRITO.Config;
    using WELRITO.Data.BusinessData;
    using WELRITO.Data.DialService;
    using CommonBase.BaseDefine;
    using WELRITO.DataManager;
    using WELRITO.Data;
    using WELRITO.Special;

    /// <summary>
    /// The instance field RulePattern carries state from CalculateRulePattern to the apply helpers,
    /// so each apply result depends on the last pattern computed on this instance.
    /// </summary>
    public class ConventionalP3DialRule : ComlpexRuleBase
    {

        #region [---通用P3对讲组拨号规则参数定义---]
        /// <summary>
        /// Default number written as its decimal string by ResetParamValue for LandPhoneDial and,
        /// with some call types, UnknowDial rules, and by the passivity Index 0 and Index 3
        /// handlers when RulePattern is 1.
        /// </summary>
        private const int DefaultP3Value = 1048577;

        /// <summary>
        /// Written only by ResetParamValue, for a ZonePhoneDial parameter under the UnknowDial
        /// rule.
        /// </summary>
        private const string DefaultZJDialGroup = "1060578";
        #endregion
        #region [---重载基类方法---]

        /// <summary>
        /// This rule reports link type 2001 and product type P3.
        /// </summary>
        public override int GetLinkType()
        {
            return 2001;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.P3;
        }

        /// <summary>
        /// Derives RulePattern from a value change. The changed parameter must be one of the
        /// relation's initiative parameters, and its value, read as a DialRuleType, picks the
        /// pattern.
        /// </summary>
        public override void CalculateRulePattern(ComplexLink relation, ValueChangedArgs e)
        {
            // Cleared before any check, so a null argument or an unrelated change leaves pattern 0
            // and no value left over from an earlier call.
            RulePattern = 0;//只重置一次
            if (relation == null || e == null)
                return; 
            //变更参数
            var initiativeParam = relation.InitiativeParamCollection.Where(x => x.ParamId == e.CurrentParamBase.Id).FirstOrDefault();
            // A change to a parameter not named by any initiative link leaves RulePattern at 0.
            if (initiativeParam == null)
                return;
            // LandPhoneDial and UnknowDial map to 1, StandardDial maps to 2, and any other parsed
            // type keeps 0. For example, a value read as StandardDial gives 2, which later writes
            // "1" into the passivity Index 0 parameter.
            var prevDialRuleType = e.CurrentParamBase.Value.AnalyzingDialRuleType();
            if (prevDialRuleType == DialRuleType.LandPhoneDial)
                RulePattern = 1;
            else if (prevDialRuleType == DialRuleType.StandardDial)
                RulePattern = 2;
            else if (prevDialRuleType == DialRuleType.UnknowDial)
                RulePattern = 1;
        }

        /// <summary>
        /// Rewrites passivity parameters in place from the dial-rule parameter and returns the same
        /// collection. It returns null when an input is null or empty, or when the dial-rule
        /// parameter cannot be found.
        /// </summary>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases,
            ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null || passivityParamBases == null || relation == null || !initiativeParamBases.Any() || !passivityParamBases.Any())
                return default(ICollection<ParamBase>);

            // Initiative link Index 0 names the dial-rule parameter. Its ParamId is resolved
            // against the supplied initiative values.
            var p3DialRule = relation.InitiativeParamCollection.Where(x => x.Index == 0).FirstOrDefault();
            if (p3DialRule == null)
                return default(ICollection<ParamBase>);

            var p3DialRulePB = initiativeParamBases.Where(x => x.Id == p3DialRule.ParamId).FirstOrDefault();
            if (p3DialRulePB == null)
                return default(ICollection<ParamBase>);

            // Mode 0 applies RulePattern to up to four role parameters. Mode 1 resets one
            // parameter by call type and fills its drop-down. Any other Mode returns the
            // collection unchanged.
            if (relation.Mode == 0)
            {
                AppliedPassivityParamRulePattern(p3DialRulePB, passivityParamBases, relation);
            }
            else if (relation.Mode == 1)
            {
                var dialRuleType = p3DialRulePB.Value.AnalyzingDialRuleType();
                // Mode 1 also needs initiative Index 1, the call-type parameter. Without it
                // nothing is changed and null is returned.
                var callTypeConfig = relation.InitiativeParamCollection.Where(x => x.Index == 1).FirstOrDefault();
                if (callTypeConfig == null)
                    return default(ICollection<ParamBase>);
                var callTypePB = initiativeParamBases.Where(x => x.Id == callTypeConfig.ParamId).FirstOrDefault();
                if (callTypePB == null)
                    return default(ICollection<ParamBase>);

                AppliedPassivityParamMode(passivityParamBases, dialRuleType, callTypePB);
                // Runs after the value reset. It returns at once when no template is supplied,
                // which leaves the drop-down as it was.
                SetParamSourceDC_Call_ID(p3DialRulePB, initiativeParamBases, passivityParamBases, relation, template);
            }


            // The elements were changed in place, and the collection passed in is what comes back.
            return passivityParamBases;
        }


        /// <summary>
        /// Acts only on the first passivity parameter and leaves the rest of the collection
        /// untouched. It sets that parameter's UI type and enable state, resets its value, and
        /// clears its validation error.
        /// </summary>
        private void AppliedPassivityParamMode(ICollection<ParamBase> passivityParamBases, DialRuleType ruleType, ParamBase DigitalCallTypePB)
        {
            var passParambase = passivityParamBases.FirstOrDefault();
            if (passParambase != null)
            {
                // The call type comes from the initiative call-type parameter's value, not from
                // the passivity parameter being changed.
                DialIdType dialIdType = DigitalCallTypePB.Value.AnalyzingDialIdType();
                ResetUIType(ruleType, dialIdType, passParambase);
                ResetParamValue(ruleType, dialIdType, passParambase);
                // Cleared because the value was just replaced by a default chosen for this rule
                // and call type.
                passParambase.ValidationResult.ErrorType = ErrorTypeEnum.NoError;
            }
        }


        /// <summary>
        /// Writes a default value chosen by call type and dial rule. Example: ZonePhoneDial gives
        /// DefaultP3Value under LandPhoneDial, DefaultZJDialGroup under UnknowDial and "1" under
        /// StandardDial. A call type not named in the switch keeps its value.
        /// </summary>
        private static void ResetParamValue(DialRuleType ruleType, DialIdType dialIdType, ParamBase parambase)
        {
            switch (dialIdType)
            {
                case DialIdType.LocalDial:
                case DialIdType.StationPhoneDial:
                    {
                        // Only LandPhoneDial and UnknowDial take the long default. StandardDial
                        // and any other rule take "1".
                        if (ruleType == DialRuleType.LandPhoneDial || ruleType == DialRuleType.UnknowDial)
                        {
                            parambase.Value = DefaultP3Value.ToString();
                        }
                        else
                        {
                            parambase.Value = "1";
                        }
                    }
                    break;
                case DialIdType.ZonePhoneDial:
                    {
                        if (ruleType == DialRuleType.LandPhoneDial)
                        {
                            parambase.Value = DefaultP3Value.ToString();
                        }
                        else if (ruleType == DialRuleType.UnknowDial)
                        {
                            parambase.Value = DefaultZJDialGroup;
                        }
                        else
                        {
                            parambase.Value = "1";
                        }
                    }
                    break;
                // RadioDial and SystemLocalDial take fixed values whatever the rule. ResetUIType
                // also disables these two call types.
                case DialIdType.RadioDial:
                    {
                        parambase.Value = "16777215";
                    }
                    break;
                case DialIdType.SystemLocalDial:
                    {
                        parambase.Value = "0";
                    }
                    break;
            }
        }

        /// <summary>
        /// Tags the parameter with both types, then picks its UI type and enable state.
        /// AppliedPassivityParam and AppliedPassivityParamMode both rely on this to keep tags and
        /// UI in line.
        /// </summary>
        private void ResetUIType(DialRuleType ruleType, DialIdType dialIdType, ParamBase DigitalTxContactID)
        {
            DigitalTxContactID.DialIdType = dialIdType;
            DigitalTxContactID.DialRuleType = ruleType;

            // Both non-standard rules use the zone number UI whatever the call type. Under other
            // rules, RadioDial and SystemLocalDial get Custom and every other call type gets
            // PT_Number.
            if (ruleType == DialRuleType.LandPhoneDial)
            {
                DigitalTxContactID.SetUiType(ParamUiType.PT_NUMBER_ZONE);
            }
            else if (ruleType == DialRuleType.UnknowDial)
            {
                DigitalTxContactID.SetUiType(ParamUiType.PT_NUMBER_ZONE);
            }
            else
            {
                if (dialIdType == DialIdType.RadioDial || dialIdType == DialIdType.SystemLocalDial)
                {
                    DigitalTxContactID.SetUiType(ParamUiType.Custom);
                }
                else
                {
                    DigitalTxContactID.SetUiType(ParamUiType.PT_Number);   
                }
            }
            // Enable depends only on call type. A RadioDial parameter therefore stays disabled
            // even under LandPhoneDial, where its UI type is still PT_NUMBER_ZONE.
            if (dialIdType == DialIdType.RadioDial || dialIdType == DialIdType.SystemLocalDial)
            {
                DigitalTxContactID.Enable = false;
            }
            else
            {
                DigitalTxContactID.Enable = true;
            }
        }

        /// <summary>
        /// Handles passivity links 0 to 3 in turn, reading the rule type once for all four. An
        /// absent link or parameter is skipped without affecting the others.
        /// </summary>
        private void AppliedPassivityParamRulePattern(ParamBase p3DialRulePB, ICollection<ParamBase> passivityParamBases, ComplexLink relation)
        {
            var ruleType = p3DialRulePB.Value.AnalyzingDialRuleType();
            var radioId = relation.PassivityParamCollection.Where(x => x.Index == 0).FirstOrDefault();
            if (radioId != null)
            {
                var radioIDParamBase = passivityParamBases.Where(x => x.Id == radioId.ParamId).FirstOrDefault();
                if (radioIDParamBase != null)
                {
                    AppliedRadioIDParamBase(ruleType, radioIDParamBase);
                }
            }

            var provinceNp = relation.PassivityParamCollection.Where(x => x.Index == 1).FirstOrDefault();
            if (provinceNp != null)
            {
                var provinceNPParamBase = passivityParamBases.Where(x => x.Id == provinceNp.ParamId).FirstOrDefault();
                if (provinceNPParamBase != null)
                {
                    AppliedProvinceNPParamBase(ruleType, provinceNPParamBase);
                }
            }

            var policeNp = relation.PassivityParamCollection.Where(x => x.Index == 2).FirstOrDefault();
            if (policeNp != null)
            {
                var policeNPParamBase = passivityParamBases.Where(x => x.Id == policeNp.ParamId).FirstOrDefault();
                if (policeNPParamBase != null)
                {
                    AppliedPoliceNPParamBase(ruleType, policeNPParamBase);
                }
            }

            var controlCenterIdPb = relation.PassivityParamCollection.Where(x => x.Index == 3).FirstOrDefault();
            if (controlCenterIdPb != null)
            {
                var controlCenterIdParamBase = passivityParamBases.Where(x => x.Id == controlCenterIdPb.ParamId).FirstOrDefault();
                if (controlCenterIdParamBase != null)
                {
                    AppliedControlCenterIdPb(ruleType, controlCenterIdParamBase);
                }
            }

        }

        /// <summary>
        /// Index 0 parameter: its call type is always tagged as LocalDial. Pattern 0 changes only
        /// its UI type: PT_Number for StandardDial, PT_NUMBER_ZONE for LandPhoneDial or UnknowDial,
        /// and nothing for other rules. Pattern 1 writes DefaultP3Value and pattern 2 writes "1",
        /// each with the matching UI type.
        /// </summary>
        private void AppliedRadioIDParamBase(DialRuleType ruleType, ParamBase radioIDParamBase)
        {
            var dialIdType = DialIdType.LocalDial;
            radioIDParamBase.DialIdType = dialIdType;
            radioIDParamBase.DialRuleType = ruleType;
            // Pattern 0 keeps the existing value, so a stored number is not overwritten.
            if (RulePattern == 0)
            {
                if (ruleType == DialRuleType.LandPhoneDial || ruleType == DialRuleType.UnknowDial)
                {
                    radioIDParamBase.SetUiType(ParamUiType.PT_NUMBER_ZONE);
                }
                else if (ruleType == DialRuleType.StandardDial)
                {
                    radioIDParamBase.SetUiType(ParamUiType.PT_Number);
                }
            }
            else
            {
                // Patterns other than 0, 1 and 2 change nothing beyond the tags set above.
                if (RulePattern == 1)
                {
                    radioIDParamBase.Value = DefaultP3Value.ToString();
                    radioIDParamBase.SetUiType(ParamUiType.PT_NUMBER_ZONE);
                }
                else if (RulePattern == 2)
                {
                    radioIDParamBase.Value = "1";
                    radioIDParamBase.SetUiType(ParamUiType.PT_Number);
                }
            }
        }

        /// <summary>
        /// Index 1 parameter: enabled for LandPhoneDial and UnknowDial and disabled for
        /// StandardDial. A pattern of 1 or 2 decides instead of the rule type. Under pattern 0 with
        /// any other rule, Enable keeps its current setting.
        /// </summary>
        private void AppliedProvinceNPParamBase(DialRuleType ruleType, ParamBase provinceNPParamBase)
        {
            if (RulePattern == 0)
            {
                if (ruleType == DialRuleType.LandPhoneDial || ruleType == DialRuleType.UnknowDial)
                {
                    provinceNPParamBase.Enable = true;
                }
                else if (ruleType == DialRuleType.StandardDial)
                {
                    provinceNPParamBase.Enable = false;
                }
            }
            else
            {
                if (RulePattern == 1)
                {
                    provinceNPParamBase.Enable = true;
                }
                else if (RulePattern == 2)
                {
                    provinceNPParamBase.Enable = false;
                }
            }
        }

        /// <summary>
        /// Same enable logic as the Index 1 handler, applied to the Index 2 parameter.
        /// </summary>
        private void AppliedPoliceNPParamBase(DialRuleType ruleType, ParamBase policeNPParamBase)
        {
            if (RulePattern == 0)
            {
                if (ruleType == DialRuleType.LandPhoneDial || ruleType == DialRuleType.UnknowDial)
                {
                    policeNPParamBase.Enable = true;
                }
                else if (ruleType == DialRuleType.StandardDial)
                {
                    policeNPParamBase.Enable = false;
                }
            }
            else
            {
                if (RulePattern == 1)
                {
                    policeNPParamBase.Enable = true;
                }
                else if (RulePattern == 2)
                {
                    policeNPParamBase.Enable = false;
                }
            }
        }

        /// <summary>
        /// Index 3 parameter: handled like the Index 0 parameter, except that StandardDial uses the
        /// P3_CenterPhoneID UI type.
        /// </summary>
        private void AppliedControlCenterIdPb(DialRuleType ruleType, ParamBase radioIDParamBase)
        {
            var dialIdType = DialIdType.LocalDial;
            radioIDParamBase.DialIdType = dialIdType;
            radioIDParamBase.DialRuleType = ruleType;
            if (RulePattern == 0)
            {
                if (ruleType == DialRuleType.LandPhoneDial || ruleType == DialRuleType.UnknowDial)
                {
                    radioIDParamBase.SetUiType(ParamUiType.PT_NUMBER_ZONE);
                }
                else if (ruleType == DialRuleType.StandardDial)
                {
                    radioIDParamBase.SetUiType(ParamUiType.P3_CenterPhoneID);
                }
            }
            else
            {
                if (RulePattern == 1)
                {
                    // Pattern 1 writes here through SetRamValue with false, not through the Value
                    // setter used for pattern 2 and for the Index 0 parameter.
                    radioIDParamBase.SetRamValue(DefaultP3Value.ToString(), false);
                    radioIDParamBase.SetUiType(ParamUiType.PT_NUMBER_ZONE);
                }
                else if (RulePattern == 2)
                {
                    radioIDParamBase.Value = "1";
                    radioIDParamBase.SetUiType(ParamUiType.P3_CenterPhoneID);
                }
            }
        }
        //=================================被动参数-表值参数====================
        protected override ICollection<BlockData> AppliedPassivityBlockRule(ICollection<ParamBase> initiativeParamBases,
            ICollection<BlockData> passivityBlockDatas, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // Block counterpart of AppliedPassivityParamRule. It uses the same null and empty
            // checks returning null and the same dial-rule lookup, changes blocks in place and
            // returns them.
            if (initiativeParamBases == null || passivityBlockDatas == null || relation == null || !initiativeParamBases.Any() || !passivityBlockDatas.Any())
                return default(ICollection<BlockData>);

            var p3DialRule = relation.InitiativeParamCollection.Where(x => x.Index == 0).FirstOrDefault();
            if (p3DialRule == null)
                return default(ICollection<BlockData>);

            var p3DialRulePB = initiativeParamBases.Where(x => x.Id == p3DialRule.ParamId).FirstOrDefault();
            if (p3DialRulePB == null)
                return default(ICollection<BlockData>);

            // Only Mode 0 changes blocks. Values are reset first, including the deletion of
            // contact-table rows on a value change, so the drop-down lists built next reflect the
            // contact table after the reset.
            if (relation.Mode == 0)
            {
                AppliedPassivityBlockDataRule(p3DialRulePB, passivityBlockDatas, relation, args);
                SetBlockSourceDC_Call_ID(p3DialRulePB, passivityBlockDatas, relation, template);
                SetBlockSourceDE_Call_ID(p3DialRulePB, passivityBlockDatas, relation, template);
            }

            return passivityBlockDatas;
        }

        /// <summary>
        /// Each table handler gets ZonePhoneDial as its call type. The DC_Call_ID handler (pattern
        /// 0) and the CC_Call_ID handler (no args) may take a row's own call-type parameter
        /// instead. The helpers run in the order Index 0, 1, 2, 4, 3.
        /// </summary>
        private void AppliedPassivityBlockDataRule(ParamBase p3DialRulePB, ICollection<BlockData> passivityBlockDatas, ComplexLink relation, BaseSourceArgs args)
        {
            var ruleType = p3DialRulePB.Value.AnalyzingDialRuleType();
            var dialIdType = DialIdType.ZonePhoneDial;
            AppliedPassivityBlockDataRuleDEmg_Call_ID(ruleType, dialIdType, passivityBlockDatas, relation);
            AppliedPassivityBlockDataRuleDC_Call_Type(ruleType, dialIdType, passivityBlockDatas, relation);
            AppliedPassivityBlockDataRuleDC_Call_ID(ruleType, dialIdType, passivityBlockDatas, relation);
            AppliedPassivityBlockDataRuleCC_Call_ID(ruleType, dialIdType, passivityBlockDatas, relation, args);
            AppliedPassivityBlockDataRuleRX_Call_ID(ruleType, dialIdType, passivityBlockDatas, relation);
        }

        /// <summary>
        /// Block at link Index 0. It handles the parameters of every link that names this block,
        /// whatever their Index, taken from the block's Params.
        /// </summary>
        private void AppliedPassivityBlockDataRuleDEmg_Call_ID(DialRuleType ruleType, DialIdType dialIdType, ICollection<BlockData> passivityBlockDatas, ComplexLink relation)
        {
            var passivityBlock0 = relation.PassivityBlockCollection.Where(x => x.Index == 0).FirstOrDefault();
            if (passivityBlock0 != null)
            {
                var blockData0 = passivityBlockDatas.Where(x => x.ID == passivityBlock0.BlockId).FirstOrDefault();
                if (blockData0 != null && blockData0.Table != null)
                {
                    var paramId = relation.PassivityBlockCollection.Where(a => a.BlockId == blockData0.ID).Select(a => a.ParamId);
                    var paramBaseCol = blockData0.Params.Where(b => paramId.Contains(b.Id));
                    // Pattern 0 resets values only for non-standard rules, while patterns 1 and 2
                    // always reset them. With ZonePhoneDial, LandPhoneDial yields DefaultP3Value,
                    // UnknowDial yields DefaultZJDialGroup and StandardDial yields "1".
                    if (RulePattern == 0)
                    {
                        bool isResetDialType = !(ruleType == DialRuleType.StandardDial);
                        AppliedPassivityParam(ruleType, dialIdType, paramBaseCol.ToList(), isResetDialType);
                        //同时处理表行参数
                        var tableparamBaseCol = blockData0.Params.Where(b => paramId.Contains(b.Id));
                        AppliedPassivityParam(ruleType, dialIdType, tableparamBaseCol.ToList(), false);

                    }
                    else if (RulePattern == 1)
                    {
                        AppliedPassivityParam(ruleType, dialIdType, paramBaseCol.ToList(), true);
                        //同时处理表行参数
                        var tableparamBaseCol = blockData0.Params.Where(b => paramId.Contains(b.Id));
                        AppliedPassivityParam(ruleType, dialIdType, tableparamBaseCol.ToList(), true);
                    }
                    else if (RulePattern == 2)
                    {
                        AppliedPassivityParam(ruleType, dialIdType, paramBaseCol.ToList(), true);
                        //同时处理表行参数
                        var tableparamBaseCol = blockData0.Params.Where(b => paramId.Contains(b.Id));
                        AppliedPassivityParam(ruleType, dialIdType, tableparamBaseCol.ToList(), true);
                    }
                }
            }

        }

        /// <summary>
        /// Block at link Index 1. Under any pattern other than 0, the call-type parameter of the
        /// row template and of every row is set to the integer of ZonePhoneDial. Pattern 0 leaves
        /// it alone.
        /// </summary>
        private void AppliedPassivityBlockDataRuleDC_Call_Type(DialRuleType ruleType, DialIdType dialIdType, ICollection<BlockData> passivityBlockDatas, ComplexLink relation)
        {
            var passivityBlock1 = relation.PassivityBlockCollection.Where(x => x.Index == 1).FirstOrDefault();
            if (passivityBlock1 != null)
            {
                var blockData1 = passivityBlockDatas.Where(x => x.ID == passivityBlock1.BlockId).FirstOrDefault();
                if (blockData1 != null && blockData1.Table != null)
                {
                    // A link with this table's BlockID and Index 1 must exist, since its ParamId
                    // is read straight from FirstOrDefault. When the pattern is not 0, the
                    // template and each row must also hold that parameter.
                    var paramId = relation.PassivityBlockCollection.Where(a => a.BlockId == blockData1.Table.BlockID && a.Index == 1).FirstOrDefault().ParamId;
                    if (RulePattern != 0)
                    {
                        var pb = blockData1.Table.DataTemplate.GetParamList().FirstOrDefault(b => b.Id == paramId);
                        pb.SetRamValue(((int)DialIdType.ZonePhoneDial).ToString(), false);
                        blockData1.Table.RowParams.ToList().ForEach(a => a.GetParamList().FirstOrDefault(b => b.Id == paramId)
                            .SetRamValue(((int)DialIdType.ZonePhoneDial).ToString(), false));
                    }
                }
            }
        }

        /// <summary>
        /// Block at link Index 2. The call-id parameters of the row template and of each row are
        /// clamped and re-tagged, and reset as the pattern decides.
        /// </summary>
        private void AppliedPassivityBlockDataRuleDC_Call_ID(DialRuleType ruleType, DialIdType dialIdType, ICollection<BlockData> passivityBlockDatas, ComplexLink relation)
        {
            var passivityBlock2 = relation.PassivityBlockCollection.Where(x => x.Index == 2).FirstOrDefault();
            if (passivityBlock2 != null)
            {
                var blockData2 = passivityBlockDatas.Where(x => x.ID == passivityBlock2.BlockId).FirstOrDefault();
                if (blockData2 != null && blockData2.Table != null)
                {
                    var paramId = relation.PassivityBlockCollection.Where(a => a.BlockId == blockData2.Table.BlockID && a.Index == 2).Select(a => a.ParamId);
                    var paramBaseCol = blockData2.Table.DataTemplate.GetParamList().Where(b => paramId.Contains(b.Id));
                    if (RulePattern == 0)
                    {
                        // Pattern 0 reads the template's call type from the Index 1 link
                        // parameter. The template must hold that parameter, because its Value is
                        // read without a null check.
                        var callTypeParamId = relation.PassivityBlockCollection.Where(u => u.BlockId == blockData2.Table.BlockID && u.Index == 1).Select(u => u.ParamId);
                        var callTypeParamBase = blockData2.Table.DataTemplate.GetParamList().Where(b => callTypeParamId.Contains(b.Id)).FirstOrDefault();
                        var callTypeP3 = callTypeParamBase.Value.AnalyzingDialIdType();
                        bool isResetDialType = !(ruleType == DialRuleType.StandardDial);

                        // Both the value reset and the UI reset follow the rule. StandardDial
                        // keeps the template's value and UI type, and other rules reset both for
                        // the template's call type.
                        AppliedPassivityParam(ruleType, callTypeP3, paramBaseCol.ToList(), isResetDialType, isResetDialType);
                        blockData2.Table.RowParams.ToList().ForEach(a =>
                        {
                            var callTypeParamBase1 = a.GetParamList().Where(b => callTypeParamId.Contains(b.Id)).FirstOrDefault();
                            // A row without a call-type parameter is treated as ZonePhoneDial.
                            // Rows keep their values and only get clamping, a tag and a UI type
                            // for their own call type.
                            var callTypeP31 = DialIdType.ZonePhoneDial;
                            if (callTypeParamBase1 != null)
                                callTypeP31 = callTypeParamBase1.Value.AnalyzingDialIdType();
                            var paramColl = a.GetParamList().Where(b => paramId.Contains(b.Id));

                            AppliedPassivityParam(ruleType, callTypeP31, paramColl.ToList(), false);
                        });
                    }
                    else if (RulePattern == 1)
                    {
                        // Patterns 1 and 2 overwrite the template and every row with ZonePhoneDial
                        // defaults, whatever call type a row has stored.
                        AppliedPassivityParam(ruleType, dialIdType, paramBaseCol.ToList(), true, true);
                        blockData2.Table.RowParams.ToList().ForEach(a => 
                        {
                            var paramColl = a.GetParamList().Where(b => paramId.Contains(b.Id));

                            AppliedPassivityParam(ruleType, dialIdType, paramColl.ToList(), true, true);
                        });
                    }
                    else if (RulePattern == 2)
                    {
                        AppliedPassivityParam(ruleType, dialIdType, paramBaseCol.ToList(), true, true);
                        blockData2.Table.RowParams.ToList().ForEach(a =>
                        {
                            var paramColl =a.GetParamList().Where(b => paramId.Contains(b.Id));

                            AppliedPassivityParam(ruleType, dialIdType, paramColl.ToList(), true, true);
                        });
                    }
                }
            }
        }

        /// <summary>
        /// Block at link Index 4, the contact table. With no args, each row and the template are
        /// re-checked against their own call type. On a ValueChangedArgs the rows are deleted and
        /// the template is reset. Any other args type changes nothing.
        /// </summary>
        private void AppliedPassivityBlockDataRuleCC_Call_ID(DialRuleType ruleType, DialIdType dialIdType, ICollection<BlockData> passivityBlockDatas, ComplexLink relation, BaseSourceArgs args)
        {
            var passivityBlock4 = relation.PassivityBlockCollection.Where(x => x.Index == 4).FirstOrDefault();
            if (passivityBlock4 == null)
                return;
            var blockData4 = passivityBlockDatas.Where(x => x.ID == passivityBlock4.BlockId).FirstOrDefault();
            if (blockData4 == null || blockData4.Table == null)
                return;

            var paramId = relation.PassivityBlockCollection.Where(a => a.BlockId == blockData4.Table.BlockID && a.Index == 4).Select(a => a.ParamId);
            var paramBaseCol = blockData4.Table.DataTemplate.GetParamList().Where(b => paramId.Contains(b.Id));
            if (args == null)
            {
                List<RowItemParam> rows = new List<RowItemParam>();
                rows.AddRange(blockData4.Table.RowParams);
                // The template is appended after the rows, so it is handled last.
                rows.Add(blockData4.Table.DataTemplate);
                rows.ForEach(a =>
                {
                    // The Index 5 link names each row's call-code parameter. A row without it
                    // counts as ZonePhoneDial.
                    var callTypeParamId = relation.PassivityBlockCollection.Where(u => u.BlockId == blockData4.Table.BlockID && u.Index == 5).Select(u => u.ParamId);
                    var callTypeParamBase = a.GetParamList().Where(b => callTypeParamId.Contains(b.Id)).FirstOrDefault();
                    var callType = DialIdType.ZonePhoneDial;
                    if (callTypeParamBase != null)
                        callType = callTypeParamBase.Value.AnalyzingDialIdType();
                    var rowParamBaseCol = a.GetParamList().Where(b => paramId.Contains(b.Id));
                    // Only the template has its value reset. Rows keep their stored values and are
                    // only clamped and re-skinned.
                    if (ReferenceEquals(a, blockData4.Table.DataTemplate))
                    {
                        AppliedPassivityParam(ruleType, callType, rowParamBaseCol.ToList(), true);
                    }
                    else
                    {
                        AppliedPassivityParam(ruleType, callType, rowParamBaseCol.ToList(), false);
                    }
                });
                // Runs only when the template holds the Index 4 parameter. The ParamIds of links 4
                // and 5 are passed to P3AdjustTableParam along with the table.
                if (paramBaseCol.FirstOrDefault() != null)
                {
                    int cId = relation.PassivityBlockCollection.Where(a => a.BlockId == blockData4.Table.BlockID && a.Index == 4).Select(a => a.ParamId).FirstOrDefault();
                    int time = relation.PassivityBlockCollection.Where(a => a.BlockId == blockData4.Table.BlockID && a.Index == 5).Select(a => a.ParamId).FirstOrDefault();
                    
                    P3AdjustTableParam.Instance.AdjustTableParam(blockData4.Table, cId, time);
                }
            }
            else if (args is ValueChangedArgs)
            {
                // The table is emptied and SetCanAddRowsCount is given null. Then the template's
                // call-id parameters are reset for the given call type, and its Index 5 parameter
                // is set to that type's integer.
                blockData4.Table.DeleteAllRows();
                blockData4.Table.SetCanAddRowsCount(null);
                AppliedPassivityParam(ruleType, dialIdType, paramBaseCol.ToList(), true);
                // The Index 5 link is looked up without a block filter and must exist, since its
                // ParamId is read without a null check.
                var p = blockData4.Table.DataTemplate.GetParamByParamId(relation.PassivityBlockCollection.FirstOrDefault(c => c.Index == 5).ParamId);
                if (p != null)
                {
                    p.SetRamValue(((int)dialIdType).ToString(), false);
                }
            }
        }

        /// <summary>
        /// Block at link Index 3, read as a two-dimensional table whose inner tables each have a
        /// template and rows. Pattern 0 re-skins without resetting. Patterns 1 and 2 reset each
        /// template and delete its rows.
        /// </summary>
        private void AppliedPassivityBlockDataRuleRX_Call_ID(DialRuleType ruleType, DialIdType dialIdType, ICollection<BlockData> passivityBlockDatas, ComplexLink relation)
        {
            var passivityBlock3 = relation.PassivityBlockCollection.Where(x => x.Index == 3).FirstOrDefault();
            if (passivityBlock3 != null)
            {
                var blockData3 = passivityBlockDatas.Where(x => x.ID == passivityBlock3.BlockId).FirstOrDefault();
                if (blockData3 != null && blockData3.Table2D != null)
                {
                    if (RulePattern == 0)
                    {
                        blockData3.Table2D.TableParams.ToList().ForEach(x =>
                        {
                            var paramId = relation.PassivityBlockCollection.Where(a => a.BlockId == x.BlockID && a.Index == 3).Select(a => a.ParamId);
                            var paramBaseCol = x.DataTemplate.GetParamList().Where(b => paramId.Contains(b.Id));

                            AppliedPassivityParam(ruleType, dialIdType, paramBaseCol.ToList(), false);
                            x.RowParams.ToList().ForEach(a =>
                            {
                                var callIdParamId = relation.PassivityBlockCollection.Where(u => u.BlockId == blockData3.Table2D.BlockID && u.Index == 3).Select(u => u.ParamId);
                                var callParamBase = a.GetParamList().Where(b => callIdParamId.Contains(b.Id));
                                // Rows are always handled as ZonePhoneDial, without reading a call
                                // type of their own.
                                var callTypeP3 = DialIdType.ZonePhoneDial;

                                AppliedPassivityParam(ruleType, callTypeP3, callParamBase.ToList(), false);
                            });
                        });
                    }
                    else if (RulePattern == 1)
                    {
                        blockData3.Table2D.TableParams.ToList().ForEach(x =>
                        {
                            var paramId = relation.PassivityBlockCollection.Where(a => a.BlockId == x.BlockID && a.Index == 3).Select(a => a.ParamId);
                            var paramBaseCol = x.DataTemplate.GetParamList().Where(b => paramId.Contains(b.Id));

                            AppliedPassivityParam(ruleType, dialIdType, paramBaseCol.ToList(), true);
                            // Rows are cleared after the template reset, so each inner table is
                            // left holding only its template.
                            x.DeleteAllRows();//表行清空
                        });
                    }
                    else if (RulePattern == 2)
                    {
                        blockData3.Table2D.TableParams.ToList().ForEach(x =>
                        {
                            var paramId = relation.PassivityBlockCollection.Where(a => a.BlockId == x.BlockID && a.Index == 3).Select(a => a.ParamId);
                            var paramBaseCol = x.DataTemplate.GetParamList().Where(b => paramId.Contains(b.Id));

                            AppliedPassivityParam(ruleType, dialIdType, paramBaseCol.ToList(), true);
                            x.DeleteAllRows();//表行清空
                        });
                    }
                }
            }
        }


        /// <summary>
        /// Shared per-parameter step: clamps numeric values to a limit, sets the call-type tag,
        /// then optionally resets the UI and the value. The list is copied before iterating, and
        /// the parameters themselves are changed in place.
        /// </summary>
        private void AppliedPassivityParam(DialRuleType ruleType, DialIdType dialIdType, ICollection<ParamBase> passivityParamBases, bool IsResetValue, bool isResetUIType=true)
        {
            passivityParamBases.ToList().ForEach(x =>
            {
                // CallIdMax comes from a P3InnerTableParam built for this parameter, rule and call
                // type.
                var pTable = new P3InnerTableParam(0, x, (int)ruleType, (int)dialIdType, null);
                //保证最大值在范围内
                var value = 0;
                // Clamping covers only ZonePhoneDial, LocalDial and StationPhoneDial values that
                // parse as int. Blank, non-numeric or out-of-range text is left alone. Example: if
                // CallIdMax were 9999, "12000" would become "9999" and "500" would stay.
                if (!string.IsNullOrWhiteSpace(x.Value) && int.TryParse(x.Value, out value))
                {
                    if (dialIdType == DialIdType.ZonePhoneDial || dialIdType == DialIdType.LocalDial || dialIdType == DialIdType.StationPhoneDial)
                    {
                        if (pTable.CallIdMax < value)
                        {
                            x.Value = pTable.CallIdMax.ToString();
                        }
                    }
                }
                // DialIdType is set even when the UI reset is off, but DialRuleType changes only
                // through ResetUIType.
                x.DialIdType = dialIdType;
                if (isResetUIType)
                {
                    ResetUIType(ruleType, dialIdType, x);
                }

                // The reset comes after clamping, so a reset value replaces a clamped one and is
                // not clamped itself.
                if (IsResetValue)
                    ResetParamValue(ruleType, dialIdType, (x));
            });
        }

        /// <summary>
        /// Gives each call-id parameter of the block at link Index 2 a drop-down of contacts from
        /// the block at link Index 4, matched to that row's own call type.
        /// </summary>
        private void SetBlockSourceDC_Call_ID(ParamBase p3DialRulePB, ICollection<BlockData> passivityBlockDatas, ComplexLink relation, TemplateBase template)
        {
            var ruleType = p3DialRulePB.Value.AnalyzingDialRuleType();

            // Links with Index 2 and Index 4 must exist, because their BlockId is read from
            // FirstOrDefault without a null check. A missing block, table or row list ends the
            // method quietly.
            var blockData2 = passivityBlockDatas.Where(x => x.ID == relation.PassivityBlockCollection.Where(p => p.Index == 2).FirstOrDefault().BlockId).FirstOrDefault();
            var blockData4 = passivityBlockDatas.Where(x => x.ID == relation.PassivityBlockCollection.Where(p => p.Index == 4).FirstOrDefault().BlockId).FirstOrDefault();
            if (blockData2 == null || blockData4 == null || blockData2.Table == null || blockData2.Table.RowParams == null || blockData4.Table == null || blockData4.Table.RowParams == null)
                return;


            // These lookups ignore BlockId and take the first link with each Index. The roles are:
            // 2 call id and 1 call type in the Index 2 block; 4 contact call id, 5 call code and 6
            // alias in the contact block. Links 1, 5 and 6 must exist too.
            var call_id_Index = relation.PassivityBlockCollection.Where(x => x.Index == 2).FirstOrDefault().ParamId;
            var call_type_Index = relation.PassivityBlockCollection.Where(x => x.Index == 1).FirstOrDefault().ParamId;

            var call_code_Index = relation.PassivityBlockCollection.Where(x => x.Index == 5).FirstOrDefault().ParamId;

            var call_Id_Index = relation.PassivityBlockCollection.Where(x => x.Index == 4).FirstOrDefault().ParamId;

            var call_alias_Index = relation.PassivityBlockCollection.Where(x => x.Index == 6).FirstOrDefault().ParamId;
            // The template is handled first, then the rows.
            List<RowItemParam> coll = new List<RowItemParam>() { blockData2.Table.DataTemplate };
            coll.AddRange(blockData2.Table.RowParams);
            foreach (var x in coll)
            {
                if (x != null)
                {
                    var call_id_Param = x.GetParamByParamId(call_id_Index);
                    var call_type_Param = x.GetParamByParamId(call_type_Index);
                    // A row lacking either parameter keeps its current list and UI type.
                    if (call_id_Param != null && call_type_Param != null)
                    {
                        // Each row builds a fresh dictionary from its own call type, so rows with
                        // different call types get different lists.
                        var dialIdType = call_type_Param.Value.AnalyzingDialIdType();
                        //获取被动设置下拉字典
                        Dictionary<string, string> dic = new Dictionary<string, string>();
                        // Only contacts whose call code (index 5) equals this row's call type are
                        // offered. The comparison is text against the enum's integer, so a stored
                        // code must be that exact integer string. When two matching contacts
                        // share one call id, the first one's alias is offered. A
                        // contact row without the call-code parameter throws
                        // NullReferenceException.
                        blockData4.Table.RowParams.Where(a => a.GetParamByParamId(call_code_Index).Value == ((int)dialIdType).ToString()).ToList().ForEach(r =>
                        {
                            //被动设置参数 转发号码
                            var callIdParam = r.GetParamByParamId(call_Id_Index);
                            //别名
                            var aliasParam = r.GetParamByParamId(call_alias_Index);
                            if (callIdParam != null && aliasParam != null && !dic.ContainsKey(callIdParam.Value))
                            {
                                dic.Add(callIdParam.Value, aliasParam.Value);
                            }
                        });
                        //列表同步
                        call_id_Param.SetRange(dic, true);
                        call_id_Param.SetUiType(ParamUiType.PassivityDropDownList);

                    }
                }
            }
            
        }

        /// <summary>
        /// Mode 1 counterpart for a single parameter. It builds the drop-down of the passivity
        /// parameter named by block link Index 0 from rows of the block at link Index 3, keeping
        /// rows whose Index 3 parameter equals the initiative call type.
        /// </summary>
        private void SetParamSourceDC_Call_ID(ParamBase p3DialParamBase, ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, TemplateBase template = null)
        {

            var ruleType = p3DialParamBase.Value.AnalyzingDialRuleType();

            // A template is needed to find the block through BlockDataFactory. Without one nothing
            // changes.
            if (template == null)
                return;
            // Initiative link Index 1 and block links with Index 0 to 3 must exist, since their
            // ParamId is read without null checks.
            var call_mode = initiativeParamBases.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.Where(c => c.Index == 1).FirstOrDefault().ParamId);
            var call_type_Index = relation.PassivityBlockCollection.Where(b => b.Index == 3).FirstOrDefault().ParamId;
            var call_Id_Index = relation.PassivityBlockCollection.Where(x => x.Index == 2).FirstOrDefault().ParamId;
            var call_number_Id_Index = relation.PassivityBlockCollection.Where(x => x.Index == 1).FirstOrDefault().ParamId;
            var currentParamBase = passivityParamBases.FirstOrDefault(x => x.Id == relation.PassivityBlockCollection.Where(c => c.Index == 0).FirstOrDefault().ParamId);

            // The Index 3 block is fetched for the template by BlockDataFactory, not taken from
            // the supplied collections.
            var blockData3 = WELRITO.DataManager.BlockDataFactory.Instance.FindBlockData(relation.PassivityBlockCollection.Where(x => x.Index == 3).FirstOrDefault().BlockId, template, false);
            if (blockData3 == null || call_mode == null || currentParamBase == null || blockData3.Table == null || blockData3.Table.RowParams == null)
                return;
            var call_mode_value = call_mode.Value.AnalyzingDialIdType();
            Dictionary<string, string> dic = new Dictionary<string, string>();
            // Each key is a row's Index 2 parameter value, mapped to its Index 1 parameter value.
            // The filter reads each row's Index 3 parameter without a null check.
            blockData3.Table.RowParams.Where(x => x.GetParamByParamId(call_type_Index).Value == ((int)call_mode_value).ToString()).ToList().ForEach(x =>
            {
                //被动设置参数 转发号码
                var call_number_Id_Param = x.GetParamByParamId(call_Id_Index);
                //别名
                var call_id_Param = x.GetParamByParamId(call_number_Id_Index);
                if (call_number_Id_Param != null && call_id_Param != null)
                {
                    // There is no key check here, so two matching rows with the same Index 2 value
                    // make Dictionary.Add throw ArgumentException.
                    dic.Add(call_number_Id_Param.Value, call_id_Param.Value);
                }
            });
            //列表同步
            currentParamBase.SetRange(dic, true);
            currentParamBase.SetUiType(ParamUiType.PassivityDropDownList);

        }

        /// <summary>
        /// Gives every call-id parameter of the block at link Index 0 a drop-down of contacts from
        /// the block at link Index 4.
        /// </summary>
        private void SetBlockSourceDE_Call_ID(ParamBase p3DialParamBase, ICollection<BlockData> passivityBlockDatas, ComplexLink relation, TemplateBase template)
        {

            var ruleType = p3DialParamBase.Value.AnalyzingDialRuleType();

            // Links with Index 0 and Index 4 must exist, and links 5 and 6 are also read without
            // null checks. Missing blocks, tables or row lists end the method quietly.
            var blockData0 = passivityBlockDatas.Where(x => x.ID == relation.PassivityBlockCollection.Where(p => p.Index == 0).FirstOrDefault().BlockId).FirstOrDefault();
            var blockData4 = passivityBlockDatas.Where(x => x.ID == relation.PassivityBlockCollection.Where(p => p.Index == 4).FirstOrDefault().BlockId).FirstOrDefault();
            if (blockData0 == null || blockData4 == null || blockData0.Table == null || blockData0.Table.RowParams == null || blockData4.Table == null || blockData4.Table.RowParams == null)
                return;


            var call_id_Index01 = relation.PassivityBlockCollection.Where(x => x.Index == 0).FirstOrDefault().ParamId;
            var call_code_Index01 = relation.PassivityBlockCollection.Where(x => x.Index == 5).FirstOrDefault().ParamId;

            var call_Id_Index01 = relation.PassivityBlockCollection.Where(x => x.Index == 4).FirstOrDefault().ParamId;

            var call_alias_Index01 = relation.PassivityBlockCollection.Where(x => x.Index == 6).FirstOrDefault().ParamId;


            // Rows come first and the template last, the reverse of the Index 2 block order. Each
            // entry gets its own dictionary with the same contents.
            List<RowItemParam> coll = blockData0.Table.RowParams.ToList();
            coll.Add(blockData0.Table.DataTemplate);
            foreach (var x in coll)
            {
                if (x != null)
                {
                    var call_id_Param = x.GetParamByParamId(call_id_Index01);
                    if (call_id_Param != null)
                    {
                        //获取被动设置下拉字典
                        Dictionary<string, string> dic = new Dictionary<string, string>();
                        // Emergency call ids always list ZonePhoneDial contacts only, whatever a
                        // row's own call type. A repeated call id keeps the first alias.
                        blockData4.Table.RowParams.Where(a => a.GetParamByParamId(call_code_Index01).Value == ((int)DialIdType.ZonePhoneDial).ToString()).ToList().ForEach(r =>
                        {
                            //被动设置参数 转发号码
                            var callIdParam = r.GetParamByParamId(call_Id_Index01);
                            //别名
                            var aliasParam = r.GetParamByParamId(call_alias_Index01);
                            if (callIdParam != null && aliasParam != null && !dic.ContainsKey(callIdParam.Value))
                            {
                                dic.Add(callIdParam.Value, aliasParam.Value);
                            }
                        });
                        //列表同步
                        call_id_Param.SetRange(dic, true);
                        call_id_Param.SetUiType(ParamUiType.PassivityDropDownList);

                    }
                }
            }

        }

        #endregion
    }
}
