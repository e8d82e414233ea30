/*
 * Keeps a phone-number parameter, its contact parameter and a dial-type parameter consistent
 * across a complex link between initiative (driving) and passivity (driven) parameters. The
 * Calculate overrides store a RulePattern from the kind of change event, and
 * AppliedPassivityParamRule dispatches on it. Patterns 0 and 2 run ApplideInitialRule over a whole
 * element, 1D table or 2D table; pattern 1 runs ApplideTypeIdChangedRule on one row's parameters;
 * pattern 3 or above does nothing. The dial rule type comes from the passivity parameter at index
 * 1 and the dial id type from the initiative parameter at index 0. Together they choose default
 * values, the UI type, and whether the phone number or the contact is flagged for identity and
 * duplication checks, so a Calculate call must come before the rule is applied.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.Config;
using WELRITO.Data.BusinessData;
using CommonBase.BaseDefine;
using WELRITO.Data.DialService;
using WELRITO.DataManager;
using WELRITO.DataBaseService;

namespace WELRITO.ComplexRule
{
    /// <summary>
    /// RulePattern is instance state set by the Calculate overrides and read by
    /// AppliedPassivityParamRule.
    /// </summary>
    class PSTNToPABXRule : ComlpexRuleBase
    {
        /// <summary>
        /// Default phone-number values, a PSTN and a PABX variant for each of the P3 and Flat dial
        /// rule types; P3_Comp uses the P3 pair.
        /// </summary>
        private const string P3DefaultPSTNValue = "10 00 10 FF FF FF FF FF FF FF FF FF";
        private const string P3DefaultPABXValue = "20 00 10 FF FF FF FF FF FF FF FF FF";
        private const string FlatDefaultPSTNValue = "09 10 FF FF FF FF FF FF FF FF FF FF";
        private const string FlatDefaultPABXValue = "08 10 FF FF FF FF FF FF FF FF FF FF";

        /// <summary>
        /// Contact defaults, written only when the dial id type is a telephone or PTT number.
        /// </summary>
        private string DefaultP3Dial = "1048577";
        private string DefaultFlatDial = "0000001";

        #region implemented abstract members of ComlpexRuleBase

        public override int GetLinkType()
        {
            return (int)LinkType.PSTNToPABXRule;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.TrunkingIp;
        }

        /// <summary>
        /// Any row change yields pattern 1, the type-id rule, unless an argument is null; then
        /// pattern 0 later means the initial rule.
        /// </summary>
        public override void CalculateRowItemRulePattern(ComplexLink relation, RowValueChangedArgs e)
        {
            RulePattern = 0;
            if (e == null || relation == null) return;
            RulePattern = 1;
        }

        /// <summary>
        /// A change to the initiative parameter at index 1 gives pattern 2, the block-wide initial
        /// rule run as non-initial; a change to any other parameter gives pattern 1.
        /// </summary>
        public override void CalculateRulePattern(ComplexLink relation, ValueChangedArgs e)
        {
            RulePattern = 0;
            if (e == null || relation == null) return;
            var q = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1);
            if (e.CurrentParamBase.Id == q.ParamId)
                RulePattern = 2;
            else
                RulePattern = 1;
        }

        /// <summary>
        /// Table-level events give pattern 3, which AppliedPassivityParamRule treats as nothing to
        /// do.
        /// </summary>
        public override void CalculateTableRulePattern(ComplexLink relation, BaseSourceArgs args)
        {
            RulePattern = 0;
            if (args == null || relation == null) return;
            RulePattern = 3;
        }

        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // Patterns above 3 also fall here, so only 0, 1 and 2 reach a rule.
            if (passivityParamBases == null || !passivityParamBases.Any() || RulePattern >= 3) 
                return null;
            ICollection<ParamBase> result = null;
            if (RulePattern == 0 || RulePattern == 2)
            {
                result = ApplideInitialRule(initiativeParamBases, passivityParamBases, relation, args, template);
            }
            else if (RulePattern == 1)
            {
                result = ApplideTypeIdChangedRule(initiativeParamBases, passivityParamBases, relation, args, template);
            }
            return result;
        }

        #endregion Member Methods

        #region Algorithm

        /// <summary>
        /// Used when the dial id type is PTT number; writes the PABX default. Rule types other than
        /// P3, P3_Comp and Flat keep the current Value.
        /// </summary>
        private void PSTNToPABXDealRule(ParamBase pb, DialRuleType ruleType, DialIdType currentType)
        {
            if (pb == null) return;
            pb.SetUiType(ParamUiType.PhoneNumForFullDial);
            pb.DialRuleType = ruleType;
            pb.DialIdType = currentType;
            if (ruleType == DialRuleType.P3 || ruleType == DialRuleType.P3_Comp)
                pb.Value = P3DefaultPABXValue;
            else if (ruleType == DialRuleType.Flat)
                pb.Value = FlatDefaultPABXValue;
        }

        /// <summary>
        /// Used when the dial id type is telephone number; writes the PSTN default, with the same
        /// rule-type cases as PSTNToPABXDealRule.
        /// </summary>
        private void PABXToPSTNDealRule(ParamBase pb, DialRuleType ruleType, DialIdType currentType)
        {
            if (pb == null) return;
            pb.SetUiType(ParamUiType.PhoneNumForFullDial);
            pb.DialRuleType = ruleType;
            pb.DialIdType = currentType;
            if (ruleType == DialRuleType.P3 || ruleType == DialRuleType.P3_Comp)
                pb.Value = P3DefaultPSTNValue;
            else if (ruleType == DialRuleType.Flat)
                pb.Value = FlatDefaultPSTNValue;
        }

        /// <summary>
        /// Changes parameters in place across the block holding the passivity phone number, and
        /// returns null on every path.
        /// </summary>
        private ICollection<ParamBase> ApplideInitialRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // Reads the dial rule type from the current value of the passivity parameter at index
            // 1; First throws if that parameter is not in the collection.
            var currRuleType = passivityParamBases.First(p => p.Id == relation.PassivityParamCollection.First(x => x.Index == 1).ParamId).Value.AnalyzingDialRuleType();
            PassivityParam pp0 = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0);
            if (pp0 == null) return null;
            // The block is looked up for the template, so the rows and data templates reached
            // below belong to that template.
            var pbChangedBlockData = BlockDataFactory.Instance.FindBlockData(relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0).BlockId, template);
            if (pbChangedBlockData == null) return null;
            var pbChangedParamId = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0).ParamId;
            var pbTypeId = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).ParamId;
            var pbContactId = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 2).ParamId;
            // Only pattern 0 counts as initial; pattern 2 passes true to SetPhoneNumParam's last
            // argument.
            bool isInit = (RulePattern == 0);
            switch (pbChangedBlockData.BlockType)
            {
                case DBService.Common.EnumsDefine.BlockType.Table_1D:
                case DBService.Common.EnumsDefine.BlockType.Table_1D_Single:
                    if (pbChangedBlockData.Table == null || pbChangedBlockData.Table.RowParams == null) return null;
                    // The data template is processed first, so rows later created from it start
                    // with the same UI type, dial types and flags.
                    List<RowItemParam> pendingRowItems = new List<RowItemParam>() { pbChangedBlockData.Table.DataTemplate };
                    pendingRowItems.AddRange(pbChangedBlockData.Table.RowParams);

                    foreach (var targetRI in pendingRowItems)
                    {
                        var targetPb_contact = targetRI.GetParamByParamId(pbContactId);
                        var targetPb_PhoneNumber = targetRI.GetParamByParamId(pbChangedParamId);
                        var targetPb_Type = targetRI.GetParamByParamId(pbTypeId);
                        // Rows lacking a type or a phone-number parameter are skipped.
                        if (targetPb_Type == null || targetPb_PhoneNumber == null) continue;
                        this.SetPhoneNumParam(targetPb_PhoneNumber, targetPb_Type, currRuleType, !isInit);

                        DialIdType currDialIdType = targetPb_Type != null ? targetPb_Type.Value.AnalyzingDialIdType() : DialIdType.NotAllocate;
                        // Exactly one of contact and phone number is the identity field checked
                        // for duplicates. For example, a type value that analyzes to
                        // TelephoneNumber flags the phone number and clears the contact.
                        if (currDialIdType != DialIdType.TelephoneNumber && currDialIdType != DialIdType.PTTNumber)
                        {
                            targetPb_contact.IsIdentity = true;
                            targetPb_contact.IsDuplication = true;
                            targetPb_PhoneNumber.IsIdentity = false;
                            targetPb_PhoneNumber.IsDuplication = false;
                        }
                        else
                        {
                            targetPb_contact.IsIdentity = false;
                            targetPb_contact.IsDuplication = false;
                            targetPb_PhoneNumber.IsIdentity = true;
                            targetPb_PhoneNumber.IsDuplication = true;
                        }
                        // Event registration and UI refresh apply only to real rows, not to the
                        // data template.
                        if (targetRI != pbChangedBlockData.Table.DataTemplate)
                        {
                            if (pbChangedBlockData != null && pbChangedBlockData.Table != null)
                            {
                                // Re-registers the row so the table picks up the changed identity
                                // flags, then the unique-value handlers let each parameter's UI
                                // refresh.
                                pbChangedBlockData.Table.IdentityFlagValueChangedEventRegister(targetRI);

                            }
                            if (targetPb_contact.UniqueParamBaseUIValueEventHandler != null)
                                targetPb_contact.UniqueParamBaseUIValueEventHandler(targetPb_contact);
                            if (targetPb_PhoneNumber.UniqueParamBaseUIValueEventHandler != null)
                                targetPb_PhoneNumber.UniqueParamBaseUIValueEventHandler(targetPb_PhoneNumber);
                        }
                    }
                    break;
                // An element block uses the passed parameter collections directly, with the type
                // taken from the initiative side.
                case DBService.Common.EnumsDefine.BlockType.Element:

                    ParamBase pb_passivityPhoneNum = passivityParamBases.FirstOrDefault(x => x.Id == pbChangedParamId);
                    ParamBase pb_initiativeType = initiativeParamBases.FirstOrDefault(x => x.Id == pbTypeId);
                    ParamBase pb_passivityContact = passivityParamBases.FirstOrDefault(x => x.Id == pbContactId);
                    if (pb_initiativeType == null || pb_passivityPhoneNum == null || pb_passivityContact == null) return null;
                    SetPhoneNumParam(pb_passivityPhoneNum, pb_initiativeType, currRuleType, true);
                    DialIdType currTypeId = pb_initiativeType.Value.AnalyzingDialIdType();
                    // For other dial id types the contact is left as it is.
                    if (currTypeId != DialIdType.TelephoneNumber && currTypeId != DialIdType.PTTNumber) return null;
                    pb_passivityContact.DialRuleType = currRuleType;
                    pb_passivityContact.DialIdType = DialIdType.NotAllocate;
                    pb_passivityContact.SetUiType(ParamUiType.PhoneNumForFullDial);
                    // The contact default depends on the rule type; any other rule type keeps the
                    // contact's value.
                    if (currRuleType == DialRuleType.P3 || currRuleType == DialRuleType.P3_Comp)
                        pb_passivityContact.Value = DefaultP3Dial;
                    else if (currRuleType == DialRuleType.Flat)
                        pb_passivityContact.Value = DefaultFlatDial;
                    break;
                // In a 2D table each sub-table's template is set with no type parameter, so
                // SetPhoneNumParam gives it the PSTN default, and then each of its rows is set
                // from its own type.
                case DBService.Common.EnumsDefine.BlockType.Table_2D:
                    if (pbChangedBlockData.Table2D == null || pbChangedBlockData.Table2D.TableParams == null) return null;
                    foreach (var tableParam in pbChangedBlockData.Table2D.TableParams)
                    {
                        if (tableParam == null) continue;
                        var templateRI = tableParam.DataTemplate.GetParamByParamId(pbChangedParamId);
                        // A sub-table template without the phone-number parameter ends the whole
                        // method, leaving later sub-tables unchanged.
                        if (templateRI == null) return null;
                        SetPhoneNumParam(templateRI, null, currRuleType, true);
                        if (tableParam.RowParams == null) continue;
                        foreach (RowItemParam rowItem in tableParam.RowParams)
                        {
                            if (rowItem == null) continue;
                            var targetPb_PhoneNumber = rowItem.GetParamByParamId(pbChangedParamId);
                            var targetPb_Type = rowItem.GetParamByParamId(pbTypeId);
                            var targetPb_contact = rowItem.GetParamByParamId(pbContactId);
                            if (targetPb_Type == null || targetPb_PhoneNumber == null) continue;
                            SetPhoneNumParam(targetPb_PhoneNumber, targetPb_Type, currRuleType, !isInit);
                        }
                    }
                    // Last, the 2D table's own data template gets the same type-free setup.
                    var pb = pbChangedBlockData.Table2D.DataTemplate.GetParamByParamId(pbChangedParamId);
                    if (pb == null) return null;

                    SetPhoneNumParam(pb, null, currRuleType);
                    break;
            }
            return null;
        }

        /// <summary>
        /// Handles a dial id type change on one row and returns the passivity collection after
        /// changing it in place.
        /// </summary>
        private ICollection<ParamBase> ApplideTypeIdChangedRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null || relation == null || !initiativeParamBases.Any()) return null;
            // Each First throws if the link's parameter at that index is missing from the passed
            // collection.
            var initValue = initiativeParamBases.First(p => p.Id == relation.InitiativeParamCollection.First(x => x.Index == 0).ParamId).Value.AnalyzingDialIdType();
            var phoneNum = passivityParamBases.First(p => p.Id == relation.PassivityParamCollection.First(x => x.Index == 0).ParamId);
            var pendingp3Comm = passivityParamBases.First(p => p.Id == relation.PassivityParamCollection.First(x => x.Index == 1).ParamId);
            var contactParam = passivityParamBases.First(p => p.Id == relation.PassivityParamCollection.First(x => x.Index == 2).ParamId);
            var currDialRuleType = pendingp3Comm.Value.AnalyzingDialRuleType();
            var blockId = relation.InitiativeParamCollection.First(x => x.Index == 0).BlockId;
            var templateData = BlockDataFactory.Instance.FindBlockData(blockId, template);
            // A telephone or PTT type makes the phone number the identity field: PTT writes the
            // PABX default and telephone writes the PSTN default.
            if (initValue == DialIdType.TelephoneNumber || initValue == DialIdType.PTTNumber)
            {
                if (initValue == DialIdType.PTTNumber)
                    PSTNToPABXDealRule(phoneNum, currDialRuleType, initValue);
                else if (initValue == DialIdType.TelephoneNumber)
                    PABXToPSTNDealRule(phoneNum, currDialRuleType, initValue);

                //if previous is block 0x222(546), not save to non-template(table)
                if (templateData == null || contactParam == null || blockId == 546)
                {
                    // Reached when no block is found for the initiative index 0, when the contact
                    // is missing, or for block 546; only this path re-registers the row and
                    // refreshes the UI.
                    contactParam.IsIdentity = false;
                    contactParam.IsDuplication = false;
                    phoneNum.IsIdentity = true;
                    phoneNum.IsDuplication = true;
                    var rowargs = args as RowValueChangedArgs;
                    // The block is looked up from the row event's own block id, and its current
                    // row is registered for identity-flag changes.
                    var templateData2 = BlockDataFactory.Instance.FindBlockData(rowargs.GetBlockId(), template);
                    if (templateData2 != null && templateData2.Table != null)
                        templateData2.Table.IdentityFlagValueChangedEventRegister(rowargs.CurrentRow);

                    if (contactParam.UniqueParamBaseUIValueEventHandler != null)
                        contactParam.UniqueParamBaseUIValueEventHandler(contactParam);
                    if (phoneNum.UniqueParamBaseUIValueEventHandler != null)
                        phoneNum.UniqueParamBaseUIValueEventHandler(phoneNum);
                }
                // Whatever the path above, the contact is reset to the default dial for the rule
                // type and its dial id type to NotAllocate.
                contactParam.DialRuleType = currDialRuleType;
                contactParam.DialIdType = DialIdType.NotAllocate;
                contactParam.SetUiType(ParamUiType.PhoneNumForFullDial);
                if (currDialRuleType == DialRuleType.P3 || currDialRuleType == DialRuleType.P3_Comp)
                {
                    contactParam.Value = DefaultP3Dial;
                    // Writing the default into the contact also resets the validation error type
                    // to the enum's default value.
                    contactParam.ValidationResult.ErrorType = default(ErrorTypeEnum);
                }
                else if (currDialRuleType == DialRuleType.Flat)
                {
                    contactParam.Value = DefaultFlatDial;
                    contactParam.ValidationResult.ErrorType = default(ErrorTypeEnum);
                }
            }
            else
            {
                // Any other type makes the phone number a telephone number with the PSTN default
                // and moves the identity and duplication flags to the contact.
                phoneNum.SetUiType(ParamUiType.PhoneNumForFullDial);
                phoneNum.DialRuleType = currDialRuleType;
                phoneNum.DialIdType = DialIdType.TelephoneNumber;
                if (currDialRuleType == DialRuleType.P3 || currDialRuleType == DialRuleType.P3_Comp)
                {
                    phoneNum.Value = P3DefaultPSTNValue;
                    phoneNum.ValidationResult.ErrorType = default(ErrorTypeEnum);
                }
                else if (currDialRuleType == DialRuleType.Flat)
                {
                    phoneNum.Value = FlatDefaultPSTNValue;
                    phoneNum.ValidationResult.ErrorType = default(ErrorTypeEnum);
                }
                contactParam.IsIdentity = true;
                contactParam.IsDuplication = true;
                phoneNum.IsIdentity = false;
                phoneNum.IsDuplication = false;
                var rowargs1 = args as RowValueChangedArgs;
                // When args is not a RowValueChangedArgs, no block is looked up and no row is
                // registered, but the UI handlers still run.
                var templateData1 = rowargs1 != null ? BlockDataFactory.Instance.FindBlockData(rowargs1.GetBlockId(), template) : null;
                if (templateData1 != null && templateData1.Table != null)
                    templateData1.Table.IdentityFlagValueChangedEventRegister(rowargs1.CurrentRow);
                
                if (contactParam.UniqueParamBaseUIValueEventHandler != null)
                    contactParam.UniqueParamBaseUIValueEventHandler(contactParam);
                if (phoneNum.UniqueParamBaseUIValueEventHandler != null)
                    phoneNum.UniqueParamBaseUIValueEventHandler(phoneNum);
            }
            return passivityParamBases;
        }

        /// <summary>
        /// Sets the phone-number parameter from the type parameter's dial id type. A null type or a
        /// type that is neither telephone nor PTT gives TelephoneNumber and a PSTN default: Flat
        /// gets the Flat value, any other rule type the P3 value. For a telephone or PTT type the
        /// dial id type is copied and the value stays.
        /// </summary>
        private void SetPhoneNumParam(ParamBase pbPhoneNum, ParamBase pbType, DialRuleType ruleType, bool setDefaultValue = true)
        {
            var currTypeId = (pbType != null) ? pbType.Value.AnalyzingDialIdType() : DialIdType.NotAllocate;
            pbPhoneNum.SetUiType(ParamUiType.PhoneNumForFullDial);
            pbPhoneNum.DialRuleType = ruleType;
            if (currTypeId != DialIdType.TelephoneNumber && currTypeId != DialIdType.PTTNumber)
            {
                pbPhoneNum.DialIdType = DialIdType.TelephoneNumber;
                pbPhoneNum.Value = ruleType == DialRuleType.Flat ? FlatDefaultPSTNValue : P3DefaultPSTNValue;
            }
            else
            {
                pbPhoneNum.DialIdType = currTypeId;
                if (DialIdType.TelephoneNumber == currTypeId)
                {
                    pbPhoneNum.DialIdType = DialIdType.TelephoneNumber;
                    return;
                }
                if (DialIdType.PTTNumber == currTypeId)
                {
                    pbPhoneNum.DialIdType = DialIdType.PTTNumber;
                }
            }
        }
        #endregion Algorithm
    }
}
