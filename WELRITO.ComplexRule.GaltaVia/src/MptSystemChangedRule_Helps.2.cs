/*
 * Applies the system-changed link rule for the MPT1343 product. It reads a dial rule type from the
 * system value and resets the passivity params and passivity block tables to match either the CPSX
 * dial scheme or the designed-phone (MPT1343) scheme. The two overridden entry points route on the
 * args. Null args run the initial path: the param side also loads both scheme singletons, then
 * existing rows are re-annotated. A ValueChangedArgs runs the change path, which clears tables and
 * rebuilds default rows from each scheme's first dial IDs. Relation configs are found by fixed
 * Index values and then matched to params or template entries by ParamId, and a missing config
 * makes that step return early.
 */
#region namespace
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;


using DotNet.Log4Net;

using CommonBase.BaseDefine;
using WELRITO.Special;
using WELRITO.Config;
using WELRITO.ComplexRule.Helpers;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using DBService;
using WELRITO.Data.DialService;
#endregion

namespace WELRITO.ComplexRule
{
    /// <summary>
    /// The rule works on two groups of data: initiative params, where the system value lives, and
    /// passivity params and blocks, which it rewrites. Helpers come in CPSX, MPT1343 and Initial
    /// families with matching shapes. The scheme singletons are loaded only by InitMPT1343Plan and
    /// InitCPSX in this class. Both are reached only from the null-args branch of
    /// AppliedPassivityParamRule.
    /// </summary>
    public class MptSystemChangedRule_Helps : ComlpexRuleBase
    {
        #region function

        #region PLMT1340State Operation

        /// <summary>
        /// Change path for the CPSX dial rule. It resets the passivity params to CPSX defaults and
        /// returns the same collection it was given. It returns null only when the relation has no
        /// initiative config at Index 0. Every other missing config just skips its step.
        /// </summary>
        private ICollection<ParamBase> ParamCpsxRule(ICollection<ParamBase> initiativeParamBases,
            ICollection<ParamBase> passivityParamBases,
            ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // The initiative config is not used after this check. It only gates the rule, so a
            // relation without an Index 0 initiative entry gets null back and no param is touched.
            InitiativeParam systemConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0);
            if (systemConfig == null)
            {
                return null;
            }

            // Passivity indexes 0 and 1 are pushed back to their own DefaultValue in RAM before
            // any scheme-specific value is written. The false argument is passed the same way on
            // every setter call in this class.
            ParamBase radioIdPb = GetPassivityPbByRelationIndex(relation, passivityParamBases, 0);
            ParamBase privateContactIdPb = GetPassivityPbByRelationIndex(relation, passivityParamBases, 1);

            if (radioIdPb != null)
            {
                radioIdPb.SetRamValue(radioIdPb.DefaultValue, false);
            }
            if (privateContactIdPb != null)
            {
                privateContactIdPb.SetRamValue(privateContactIdPb.DefaultValue, false);
            }

            // mpt plan
            PassivityParam mptIgnoreSchemeConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 8);
            if (mptIgnoreSchemeConfig != null)
            {
                ParamBase isMptParamBase = passivityParamBases.FirstOrDefault(x => x.Id == mptIgnoreSchemeConfig.ParamId);
                if (isMptParamBase != null)
                {
                    // Under CPSX the index 8 param is locked off and its value forced to "0".
                    // ParamInitialRule does the same for CPSX and then passes the value to
                    // QueryMPT1343Scheme.SetIsIgnoreScheme. This change path does not make that
                    // call.
                    isMptParamBase.Enable = false;
                    isMptParamBase.Value = "0";
                }
            }

            // Selected mpt contact
            PassivityParam radioIdConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 2);
            if (radioIdConfig != null)
            {
                ParamBase currentPb = passivityParamBases.FirstOrDefault(x => x.Id == radioIdConfig.ParamId);
                if (currentPb != null)
                {
                    // The dial aided info is set with CPSXDial and PSTNPhone before the UI value
                    // is written. The helper prepares the param for that dial type, and only then
                    // does _defaultCpsxRaidoId go in.
                    MPTRuleHelper.Instance.SetDialParamAidedInfo(DialRuleType.CPSXDial, DialIdType.PSTNPhone, currentPb);
                    currentPb.SetUIValue(_defaultCpsxRaidoId, false);
                }
            }

            // PSTN phone
            ParamBase pstnPb = GetPassivityPbByRelationIndex(relation, passivityParamBases, 9);
            // The index 9 param gets the same CPSX PSTNPhone preparation and is set to
            // _defaultCpsxPrivateContactId. The emergency-number param below gets the same value.
            if (pstnPb != null)
            {
                MPTRuleHelper.Instance.SetDialParamAidedInfo(DialRuleType.CPSXDial, DialIdType.PSTNPhone, pstnPb);
                pstnPb.SetUIValue(_defaultCpsxPrivateContactId, false);
            }

            // level
            ParamBase currentLevelPb = GetPassivityPbByRelationIndex(relation, passivityParamBases, 5);
            ParamBase levelPb = GetPassivityPbByRelationIndex(relation, passivityParamBases, 7);
            ParamBase emergNumPb = GetPassivityPbByRelationIndex(relation, passivityParamBases, 6);

            // All three level params (indexes 5, 7 and 6) must exist, or none of them is touched.
            // Both level params get "0" in RAM, which is the int value of
            // EmergencyNumberType.CurrentContact cast to string.
            if (currentLevelPb != null && levelPb != null && emergNumPb != null)
            {
                currentLevelPb.SetRamValue(((int)EmergencyNumberType.CurrentContact).ToString(), false);
                levelPb.SetRamValue(((int)EmergencyNumberType.CurrentContact).ToString(), false);

                MPTRuleHelper.Instance.SetDialParamAidedInfo(DialRuleType.CPSXDial, DialIdType.PSTNPhone, emergNumPb);
                emergNumPb.SetUIValue(_defaultCpsxPrivateContactId, false);
            }

            // Tone
            ParamBase tonePb = GetPassivityPbByRelationIndex(relation, passivityParamBases, 4);
            // With no tone param the collection is returned as it stands. Every earlier step has
            // already been applied.
            if (tonePb == null)
            {
                return passivityParamBases;
            }
            // CPSX has no tone choice, so the tone param's validation result is cleared and the
            // param is disabled. ParamInitialRule does the same in its CPSX branch.
            tonePb.SetValidateResult(ErrorTypeEnum.No_Validator);
            tonePb.Enable = false;

            return passivityParamBases;
        }

        /// <summary>
        /// Change path for CPSX blocks. It rebuilds each contact table in a fixed order and returns
        /// the passed collection unchanged as an object. Its return value does not reflect whether
        /// any sub-step found its block.
        /// </summary>
        private ICollection<BlockData> BlockCpsxRule(ICollection<ParamBase> initiativeParamBases,
            ICollection<BlockData> passivityBlockDatas, ComplexLink relation, BaseSourceArgs args,
            DialRuleType currentDialRule, TemplateBase template = null)
        {
            #region Properties
            // Any of these four configs may be null. CpsxGroupContactData returns at once for a
            // null config, so a missing group block is simply skipped.
            PassivityBlock dadGrouplGroupConfig = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 3);
            PassivityBlock groupNetworkGroupConfig = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 4);
            PassivityBlock radioGroupConfig = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 5);
            PassivityBlock npSubGroupConfig = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 10);
            #endregion

            // Only the Index 3 group block is called with defaultRow 1 and so gets a seeded row.
            // The other group blocks are left with empty tables. The sub-group block (Index 6) is
            // handled between the Index 5 and Index 10 group blocks.
            CpsxPrivateContactData(passivityBlockDatas, relation, currentDialRule, template);
            CpsxGroupContactData(passivityBlockDatas, relation, currentDialRule, template, dadGrouplGroupConfig, 1);
            CpsxGroupContactData(passivityBlockDatas, relation, currentDialRule, template, groupNetworkGroupConfig);
            CpsxGroupContactData(passivityBlockDatas, relation, currentDialRule, template, radioGroupConfig);
            CpsxSubGroupData(passivityBlockDatas, relation, currentDialRule, template);
            CpsxGroupContactData(passivityBlockDatas, relation, currentDialRule, template, npSubGroupConfig);

            return passivityBlockDatas;
        }

        /// <summary>
        /// Rebuilds the private contact table (block Index 0) as a single default row for CPSX. The
        /// three column configs at Indexes 0, 1 and 2 are needed to find the contact ID, change-ID
        /// and PSTN phone params inside the row template.
        /// </summary>
        private void CpsxPrivateContactData(ICollection<BlockData> passivityBlockDatas,
           ComplexLink relation, DialRuleType currentDialRule, TemplateBase template)
        {
            #region properties
            PassivityBlock privateContactConfig = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 0);
            PassivityBlock changeIdConfig = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 1);
            PassivityBlock pstnPhoneConfig = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 2);
            #endregion

            #region Step.1 system config changed

            // All three column configs are required. If any is missing, the table keeps its
            // existing rows.
            if (privateContactConfig == null || changeIdConfig == null || pstnPhoneConfig == null)
            {
                return;
            }
            #endregion
            #region Step.2 BlockData

            // private contact block
            BlockData privateContactBlockData = GetPassivityBlockDataByRelationIndex(relation, passivityBlockDatas,
                0, template, false);
            // The block lookup goes through the relation's Index 0. The existing rows are cleared
            // only after the block is found.
            if (privateContactBlockData == null)
            {
                return;
            }
            #endregion
            #region Step.3 Data
            // Existing rows are dropped and the DataTemplate is edited in place, so later rows
            // cloned from this template inherit the CPSX defaults set below.
            privateContactBlockData.Table.RowParams.Clear();
            RowItemParam privateContactDataTemplate = privateContactBlockData.Table.DataTemplate;
            // The template is expected to hold all three params. Their values are written without
            // null checks.
            ParamBase privateContactPb = privateContactDataTemplate.GetParamByParamId(privateContactConfig.ParamId);
            ParamBase changeIdPb = privateContactDataTemplate.GetParamByParamId(changeIdConfig.ParamId);
            ParamBase pstnPhonePb = privateContactDataTemplate.GetParamByParamId(pstnPhoneConfig.ParamId);

            // The change-ID column starts as "0" (CurrentContact). The sub-group path uses "1"
            // (DesignedNumber) instead.
            changeIdPb.SetRamValue(((int)EmergencyNumberType.CurrentContact).ToString(), false);

            // SetPrivateContactDialParams gets the change-ID, contact and PSTN params together
            // with PSTNPhone before any values are set. The first PSTNPhone dial ID from the CPSX
            // scheme then becomes the contact value.
            MPTRuleHelper.Instance.SetPrivateContactDialParams(currentDialRule, DialIdType.PSTNPhone, changeIdPb, privateContactPb, pstnPhonePb);
            string cpsxFirstDialId = QueryCPSXScheme.Instance.GetFirstDialId(DialIdType.PSTNPhone);
            privateContactPb.SetUIValue(cpsxFirstDialId, false);

            pstnPhonePb.SetUIValue(_defaultPSTNPhoneUiValue, false);

            // The row is cloned after the template has been filled, so the one row added carries
            // the dial ID and the "0" PSTN phone value. The template itself stays separate from
            // the table rows.
            RowItemParam rowItemParam = privateContactDataTemplate.DeepClone(false);
            privateContactBlockData.Table.RowParams.Add(rowItemParam);
            #endregion
        }

        /// <summary>
        /// Resets one group contact table for CPSX. The config selects both the block, through its
        /// Index, and the contact-ID column, through its ParamId. With defaultRow 1 one seeded row
        /// is added. With any other value the table ends up empty and only the template holds the
        /// defaults.
        /// </summary>
        private void CpsxGroupContactData(ICollection<BlockData> passivityBlockDatas,
            ComplexLink relation, DialRuleType currentDialRule, TemplateBase template,
            PassivityBlock groupContactIdConfig, int defaultRow = 0)
        {

            if (groupContactIdConfig == null)
            {
                return;
            }

            // The config's own Index is passed, so the same method serves the blocks at Indexes 3,
            // 4, 5 and 10.
            BlockData groupContactIdBlockData = GetPassivityBlockDataByRelationIndex(relation, passivityBlockDatas,
                groupContactIdConfig.Index, template, false);
            if (groupContactIdBlockData == null)
            {
                return;
            }

            groupContactIdBlockData.Table.RowParams.Clear();
            // Block id 724 has its template made read-only when a scheme changes, as
            // InitialGroupContactData does with its rows.
            bool canEdit = groupContactIdBlockData.BlockId != 724;
            RowItemParam groupContactDataTemplate = groupContactIdBlockData.Table.DataTemplate;
            groupContactDataTemplate.CanEdit = canEdit;
            // The contact-ID param comes from the template. Only the template, not any row, is
            // prepared and given the first group dial ID.
            ParamBase contactIdParamBase = groupContactDataTemplate.GetParamByParamId(groupContactIdConfig.ParamId);

            MPTRuleHelper.Instance.SetDialParamAidedInfo(currentDialRule, DialIdType.GroupContact, contactIdParamBase);
            // The first GroupContact dial ID comes from the CPSX scheme singleton, which InitCPSX
            // loaded on the initial pass.
            string defaultGroupContactId = QueryCPSXScheme.Instance.GetFirstDialId(DialIdType.GroupContact);

            contactIdParamBase.SetUIValue(defaultGroupContactId, false);

            // Example: BlockCpsxRule passes 1 for the Index 3 block, so that table gets one clone.
            // The Index 4, 5 and 10 calls use the default 0 and get none.
            if (defaultRow == 1)
            {
                RowItemParam rowItemParam = groupContactDataTemplate.DeepClone(false);
                groupContactIdBlockData.Table.RowParams.Add(rowItemParam);
            }
        }

        /// <summary>
        /// Rebuilds the sub-group block (Index 6) for CPSX. It uses the block's 2D table, whose
        /// single DataTemplate is set up once and then placed into every sub-table. The column
        /// configs are at Indexes 6, 7 and 8.
        /// </summary>
        private void CpsxSubGroupData(ICollection<BlockData> passivityBlockDatas,
           ComplexLink relation, DialRuleType currentDialRule, TemplateBase template)
        {
            #region properties
            PassivityBlock privateContactConfig = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 6);
            PassivityBlock changeIdConfig = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 7);
            PassivityBlock pstnPhoneConfig = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 8);
            #endregion

            #region Step.1 system config changed

            if (privateContactConfig == null || changeIdConfig == null || pstnPhoneConfig == null)
            {
                return;
            }
            #endregion
            #region Step.2 BlockData
            // private contact block
            BlockData privateContactBlockData = GetPassivityBlockDataByRelationIndex(relation, passivityBlockDatas, 6, template, false);
            if (privateContactBlockData == null)
            {
                return;
            }
            #endregion
            #region Step.3 Data
            // The sub-group block keeps its rows in Table2D.TableParams, one TableParam per
            // sub-table, and not in Table. The template is marked non-editable before it is
            // filled.
            RowItemParam privateContactDataTemplate = privateContactBlockData.Table2D.DataTemplate;
            privateContactDataTemplate.CanEdit = false;
            ParamBase privateContactPb = privateContactDataTemplate.GetParamByParamId(privateContactConfig.ParamId); ;

            ParamBase changeContactIdPb = privateContactDataTemplate.GetParamByParamId(changeIdConfig.ParamId);
            ParamBase pstnPhonePb = privateContactDataTemplate.GetParamByParamId(pstnPhoneConfig.ParamId);

            // set original value to ram
            changeContactIdPb.SetRamValue(((int)EmergencyNumberType.DesignedNumber).ToString(), false);
            // The change-ID column is seeded with "1" (DesignedNumber). The dial params are then
            // prepared for GroupContact, so the contact column takes the first CPSX group dial ID.
            MPTRuleHelper.Instance.SetPrivateContactDialParams(currentDialRule, DialIdType.GroupContact, changeContactIdPb, privateContactPb, pstnPhonePb);
            string cpsxFirstDialId = QueryCPSXScheme.Instance.GetFirstDialId(DialIdType.GroupContact);
            privateContactPb.SetUIValue(cpsxFirstDialId, false);

            pstnPhonePb.SetUIValue(_defaultPSTNPhoneUiValue, false);

            // With no sub-tables there is nothing to seed. The template keeps its new values
            // anyway.
            if (!privateContactBlockData.Table2D.TableParams.Any())
            {
                return;
            }
            // Each sub-table is cleared and receives the template itself, not a DeepClone as in
            // the private contact path. Example: three sub-tables each end up holding one row, and
            // that row is the same template.
            foreach (TableParam tableParam in privateContactBlockData.Table2D.TableParams)
            {
                tableParam.RowParams.Clear();
                tableParam.RowParams.Add(privateContactDataTemplate);
            }
            #endregion
        }


        #endregion
        #region MPT1343 Operation

        /// <summary>
        /// Change path for the designed-phone (MPT1343) dial rule. It reads default values from the
        /// first valid MPT1343 scheme rows and writes them into the radio ID, PSTN, level and tone
        /// params. It returns null on any null input, a missing scheme row or a missing Index
        /// 100/102 block config. Otherwise it returns the passed collection.
        /// </summary>
        private ICollection<ParamBase> ParamMpt1343Rule(ICollection<ParamBase> initiativeParamBases,
            ICollection<ParamBase> passivityParamBases,
            ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // Unlike ParamCpsxRule, this path checks its inputs for null. It does not check for an
            // initiative Index 0 config.
            if (args == null || relation == null || initiativeParamBases == null || passivityParamBases == null)
            {
                return null;
            }
            ParamBase radioIdPb = GetPassivityPbByRelationIndex(relation, passivityParamBases, 0);
            ParamBase privateContactIdPb = GetPassivityPbByRelationIndex(relation, passivityParamBases, 1);

            // These resets to DefaultValue happen before the scheme lookups below. They stay in
            // place even when a later check returns null.
            if (radioIdPb != null)
            {
                radioIdPb.SetRamValue(radioIdPb.DefaultValue, false);
            }
            if (privateContactIdPb != null)
            {
                privateContactIdPb.SetRamValue(privateContactIdPb.DefaultValue, false);
            }
            // Get FleetNumber/Apn Plan First
            List<RowItemParam> fleetPlanList = new List<RowItemParam>();
            List<RowItemParam> apnPlanList = new List<RowItemParam>();

            // Each call returns one row and also fills its list through ref: fleetPlanList for
            // PSTNPhone and apnPlanList for GroupContact. Only apnPlanList is read later, for the
            // tone range.
            RowItemParam fleetNumber = QueryMPT1343Scheme.Instance.GetFirstValidMpt1343SchemeData(ref fleetPlanList, DialIdType.PSTNPhone);
            RowItemParam apn = QueryMPT1343Scheme.Instance.GetFirstValidMpt1343SchemeData(ref apnPlanList, DialIdType.GroupContact);

            // Both scheme rows must exist. Without either one, nothing beyond the index 0/1 resets
            // is applied.
            if (fleetNumber == null || apn == null)
            {
                return null;
            }

            // The block configs at Indexes 100 and 102 are used here only for their ParamIds, to
            // read columns out of the scheme rows.
            PassivityBlock fleetNumConfig = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 100);
            PassivityBlock apnConfig = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 102);
            if (fleetNumConfig == null || apnConfig == null)
            {
                return null;
            }
            // defaultFleetNumber and defaultAPN are both read from the PSTNPhone row
            // (fleetNumber), using the Index 100 and Index 102 ParamIds. defaultPSTNNumber is read
            // from the GroupContact row (apn) using the Index 100 ParamId. Each lookup is
            // dereferenced at once, so the columns must exist.
            string defaultFleetNumber = fleetNumber.GetParamByParamId(fleetNumConfig.ParamId).Value;
            string defaultAPN = fleetNumber.GetParamByParamId(apnConfig.ParamId).Value;
            string defaultPSTNNumber = apn.GetParamByParamId(fleetNumConfig.ParamId).Value;

            PassivityParam mptIgnoreSchemeConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 8);
            if (mptIgnoreSchemeConfig != null)
            {
                ParamBase isMptParamBase = passivityParamBases.FirstOrDefault(x => x.Id == mptIgnoreSchemeConfig.ParamId);
                if (isMptParamBase != null)
                {
                    // For the designed-phone rule the index 8 param is re-enabled, but its value
                    // is left as it was. The CPSX path forces it to "0".
                    isMptParamBase.Enable = true;
                }
            }

            PassivityParam radioIdConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 2);
            if (radioIdConfig != null)
            {
                ParamBase currentPb = passivityParamBases.FirstOrDefault(x => x.Id == radioIdConfig.ParamId);
                if (currentPb != null)
                {
                    MPTRuleHelper.Instance.SetDialParamAidedInfo(DialRuleType.DesignedPhone, DialIdType.PSTNPhone, currentPb);
                    // The radio ID is built by plain string concatenation of _defaultNpUiValue,
                    // the fleet number and the APN. Example: with fleet "12" and APN "34" the UI
                    // value becomes "200" + "12" + "34" = "2001234".
                    string defaultRadioId = _defaultNpUiValue + defaultFleetNumber + defaultAPN;
                    currentPb.SetUIValue(defaultRadioId, false);
                }
            }

            // One lookup serves both the index 9 param and the emergency-number param. If it
            // returns null or empty, both params keep their current UI values but still get the
            // DesignedPhone aided info.
            string pstnFirstId = QueryMPT1343Scheme.Instance.GetFirstDialId(DialIdType.PSTNPhone);

            ParamBase pstnPbContact = GetPassivityPbByRelationIndex(relation, passivityParamBases, 9);
            if (pstnPbContact != null)
            {
                MPTRuleHelper.Instance.SetDialParamAidedInfo(DialRuleType.DesignedPhone, DialIdType.PSTNPhone, pstnPbContact);
                if (!string.IsNullOrEmpty(pstnFirstId))
                {
                    pstnPbContact.SetUIValue(pstnFirstId, false);
                }
            }

            ParamBase currentLevelPb = GetPassivityPbByRelationIndex(relation, passivityParamBases, 5);
            ParamBase levelPb = GetPassivityPbByRelationIndex(relation, passivityParamBases, 7);
            ParamBase emergNumPb = GetPassivityPbByRelationIndex(relation, passivityParamBases, 6);

            // The level params are handled as in ParamCpsxRule: both get "0" (CurrentContact) in
            // RAM. The emergency number takes pstnFirstId and not a fixed default.
            if (currentLevelPb != null && levelPb != null && emergNumPb != null)
            {
                currentLevelPb.SetRamValue(((int)EmergencyNumberType.CurrentContact).ToString(), false);
                levelPb.SetRamValue(((int)EmergencyNumberType.CurrentContact).ToString(), false);

                MPTRuleHelper.Instance.SetDialParamAidedInfo(DialRuleType.DesignedPhone, DialIdType.PSTNPhone, emergNumPb);
                if (!string.IsNullOrEmpty(pstnFirstId))
                {
                    emergNumPb.SetUIValue(pstnFirstId, false);
                }
            }


            // set the Tone value                 
            ParamBase tonePb = GetPassivityPbByRelationIndex(relation, passivityParamBases, 4);
            // A missing tone param returns the collection with every earlier change applied. The
            // range is not built.
            if (tonePb == null)
            {
                return passivityParamBases;
            }

            // Distinct
            Dictionary<string, string> disFleetNumberDictionary = new Dictionary<string, string>();
            // apnPlanList is filled by GetFirstValidMpt1343SchemeData through ref, so it is only
            // populated after the call above.
            IEnumerable<ParamBase> fleetNumberParamBases = apnPlanList.Select(x => x.GetParamByParamId(fleetNumConfig.ParamId));

            // Collects the distinct, non-blank Index 100 column values from apnPlanList as
            // key=value pairs. Example: values "12", "", "12", "34" give {"12":"12", "34":"34"}.
            // Null params and blanks are skipped, and repeats are caught by ContainsValue.
            foreach (ParamBase pb in fleetNumberParamBases)
            {
                if (pb == null || string.IsNullOrWhiteSpace(pb.Value) || disFleetNumberDictionary.ContainsValue(pb.Value))
                {
                    continue;
                }

                disFleetNumberDictionary.Add(pb.Value, pb.Value);
            }
            // The range is replaced first and the RAM value set after. defaultPSTNNumber is not
            // checked against the new range, and validation is cleared after the write.
            tonePb.SetRange(disFleetNumberDictionary);
            tonePb.SetRamValue(defaultPSTNNumber, false);
            tonePb.SetValidateResult(ErrorTypeEnum.No_Validator);
            tonePb.Enable = true;
            return passivityParamBases;
        }

        /// <summary>
        /// Change path for MPT1343 blocks. It mirrors BlockCpsxRule call for call, but the helpers
        /// read first dial IDs from QueryMPT1343Scheme instead of QueryCPSXScheme. It returns the
        /// passed collection.
        /// </summary>
        private ICollection<BlockData> BlockMpt1343Rule(ICollection<ParamBase> initiativeParamBases,
            ICollection<BlockData> passivityBlockDatas, ComplexLink relation, BaseSourceArgs args,
            DialRuleType currentDialRule, TemplateBase template = null)
        {

            #region properties
            PassivityBlock dadGrouplGroupConfig = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 3);
            PassivityBlock groupNetworkGroupConfig = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 4);
            PassivityBlock radioGroupConfig = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 5);
            PassivityBlock npSubGroupConfig = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 10);
            #endregion

            // Same fixed order as the CPSX variant: private contacts, group Index 3 seeded with
            // one row, groups 4 and 5 left empty, the sub-group, then group Index 10 left empty.
            Mpt1343PrivateContactData(passivityBlockDatas, relation, currentDialRule, template);
            Mpt1343GroupContactData(passivityBlockDatas, relation, currentDialRule, template, dadGrouplGroupConfig, 1);
            Mpt1343GroupContactData(passivityBlockDatas, relation, currentDialRule, template, groupNetworkGroupConfig);
            Mpt1343GroupContactData(passivityBlockDatas, relation, currentDialRule, template, radioGroupConfig);
            Mpt1343SubGroupData(passivityBlockDatas, relation, currentDialRule, template);
            Mpt1343GroupContactData(passivityBlockDatas, relation, currentDialRule, template, npSubGroupConfig);

            return passivityBlockDatas;
        }

        /// <summary>
        /// Rebuilds the private contact table (block Index 0) as one row for the designed-phone
        /// rule. It matches CpsxPrivateContactData except that the contact ID comes from the
        /// MPT1343 scheme.
        /// </summary>
        private void Mpt1343PrivateContactData(ICollection<BlockData> passivityBlockDatas,
            ComplexLink relation, DialRuleType currentDialRule, TemplateBase template)
        {
            #region properties
            PassivityBlock privateContactConfig = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 0);
            PassivityBlock changeIdConfig = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 1);
            PassivityBlock pstnPhoneConfig = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 2);
            #endregion

            #region Step.1 system config changed

            if (privateContactConfig == null || changeIdConfig == null || pstnPhoneConfig == null)
            {
                return;
            }
            #endregion
            #region Step.2 BlockData

            // private contact block
            BlockData privateContactBlockData = GetPassivityBlockDataByRelationIndex(relation, passivityBlockDatas,
                0, template, false);
            if (privateContactBlockData == null)
            {
                return;
            }
            #endregion
            #region Step.3 Data
            // Rows are cleared before the template is edited. The single row added at the end is a
            // clone taken after all values are set.
            privateContactBlockData.Table.RowParams.Clear();
            RowItemParam privateContactDataTemplate = privateContactBlockData.Table.DataTemplate;
            ParamBase privateContactPb = privateContactDataTemplate.GetParamByParamId(privateContactConfig.ParamId);
            ParamBase changeIdPb = privateContactDataTemplate.GetParamByParamId(changeIdConfig.ParamId);
            ParamBase pstnPhonePb = privateContactDataTemplate.GetParamByParamId(pstnPhoneConfig.ParamId);

            // The change-ID column is seeded with "0" (CurrentContact), matching the CPSX private
            // contact path.
            changeIdPb.SetRamValue(((int)EmergencyNumberType.CurrentContact).ToString(), false);

            MPTRuleHelper.Instance.SetPrivateContactDialParams(currentDialRule, DialIdType.PSTNPhone, changeIdPb, privateContactPb, pstnPhonePb);
            // The first PSTNPhone dial ID of the loaded MPT1343 scheme becomes the contact value.
            // No empty check is made here, unlike in ParamMpt1343Rule.
            string pstnFirstId = QueryMPT1343Scheme.Instance.GetFirstDialId(DialIdType.PSTNPhone);

            privateContactPb.SetUIValue(pstnFirstId, false);

            pstnPhonePb.SetUIValue(_defaultPSTNPhoneUiValue, false);

            // DeepClone is called with false, as in every clone call in this class. The resulting
            // row is the only content of the table after this method.
            RowItemParam rowItemParam = privateContactDataTemplate.DeepClone(false);
            privateContactBlockData.Table.RowParams.Add(rowItemParam);
            #endregion
        }

        /// <summary>
        /// Resets one group contact table for the designed-phone rule. The config gives both the
        /// block (its Index) and the contact column (its ParamId). The template is prepared for
        /// GroupContact, and a seeded row is added only when defaultRow is 1.
        /// </summary>
        private void Mpt1343GroupContactData(ICollection<BlockData> passivityBlockDatas,
            ComplexLink relation, DialRuleType currentDialRule, TemplateBase template,
            PassivityBlock groupContactIdConfig, int defaultRow = 0)
        {
            if (groupContactIdConfig == null)
            {
                return;
            }

            BlockData groupContactIdBlockData = GetPassivityBlockDataByRelationIndex(relation, passivityBlockDatas,
                groupContactIdConfig.Index, template, false);
            if (groupContactIdBlockData == null)
            {
                return;
            }

            groupContactIdBlockData.Table.RowParams.Clear();
            // Same block ID 724 rule as in CpsxGroupContactData: that block's template becomes
            // read-only, and every other block's template is made editable.
            bool canEdit = groupContactIdBlockData.BlockId != 724;
            RowItemParam groupContactDataTemplate = groupContactIdBlockData.Table.DataTemplate;
            groupContactDataTemplate.CanEdit = canEdit;
            ParamBase contactIdParamBase = groupContactDataTemplate.GetParamByParamId(groupContactIdConfig.ParamId);

            MPTRuleHelper.Instance.SetDialParamAidedInfo(currentDialRule, DialIdType.GroupContact, contactIdParamBase);

            // First Dial Contact
            string defaultGroupContactId = QueryMPT1343Scheme.Instance.GetFirstDialId(DialIdType.GroupContact);
            contactIdParamBase.SetUIValue(defaultGroupContactId, false);

            // With the default 0 the table is left empty after the clear. Only the Index 3 caller
            // passes 1.
            if (defaultRow == 1)
            {
                RowItemParam rowItemParam = groupContactDataTemplate.DeepClone(false);
                groupContactIdBlockData.Table.RowParams.Add(rowItemParam);
            }
        }

        /// <summary>
        /// Rebuilds the sub-group block (Index 6) for the designed-phone rule through its 2D table.
        /// The template is made read-only, given "1" (DesignedNumber) and the first MPT1343 group
        /// dial ID, and then placed into every sub-table.
        /// </summary>
        private void Mpt1343SubGroupData(ICollection<BlockData> passivityBlockDatas,
            ComplexLink relation, DialRuleType currentDialRule, TemplateBase template)
        {
            #region properties
            PassivityBlock privateContactConfig = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 6);
            PassivityBlock changeIdConfig = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 7);
            PassivityBlock pstnPhoneConfig = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 8);
            #endregion

            #region Step.1 system config changed

            if (privateContactConfig == null || changeIdConfig == null || pstnPhoneConfig == null)
            {
                return;
            }
            #endregion
            #region Step.2 BlockData

            // private contact block
            BlockData privateContactBlockData = GetPassivityBlockDataByRelationIndex(relation, passivityBlockDatas,
                6, template, false);
            if (privateContactBlockData == null)
            {
                return;
            }
            #endregion
            #region Step.3 Data

            RowItemParam privateContactDataTemplate = privateContactBlockData.Table2D.DataTemplate;
            ParamBase privateContactPb = privateContactDataTemplate.GetParamByParamId(privateContactConfig.ParamId);
            ParamBase changeIdPb = privateContactDataTemplate.GetParamByParamId(changeIdConfig.ParamId);
            ParamBase pstnPhonePb = privateContactDataTemplate.GetParamByParamId(pstnPhoneConfig.ParamId);

            // The template is made read-only here after the param lookups. The CPSX variant does
            // it before them, and both reach the same state.
            privateContactDataTemplate.CanEdit = false;
            // set original value to ram
            changeIdPb.SetRamValue(((int)EmergencyNumberType.DesignedNumber).ToString(), false);

            // The dial params are prepared for GroupContact before the contact value is written.
            // The PSTN phone column is then reset to "0".
            MPTRuleHelper.Instance.SetPrivateContactDialParams(currentDialRule, DialIdType.GroupContact, changeIdPb, privateContactPb, pstnPhonePb);

            // First Dial Contact
            string pstnFirstId = QueryMPT1343Scheme.Instance.GetFirstDialId(DialIdType.GroupContact);

            privateContactPb.SetUIValue(pstnFirstId, false);

            pstnPhonePb.SetUIValue(_defaultPSTNPhoneUiValue, false);

            // With no sub-tables there is nothing to seed. The template keeps its new values.
            if (!privateContactBlockData.Table2D.TableParams.Any())
            {
                return;
            }
            // Each sub-table is cleared and given the template object itself, not a clone, so
            // every sub-table holds that one row instance.
            foreach (TableParam tableParam in privateContactBlockData.Table2D.TableParams)
            {
                tableParam.RowParams.Clear();
                tableParam.RowParams.Add(privateContactDataTemplate);
            }

            #endregion
        }
        #endregion

        #region Application
        /// <summary>
        /// Reports MPT1343 as the product type this rule belongs to.
        /// </summary>
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.MPT1343;
        }

        /// <summary>
        /// Returns the fixed link type number for this rule.
        /// </summary>
        public override int GetLinkType()
        {
            return 8001;
        }

        // system change
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases,
           ICollection<ParamBase> passivityParamBases,
           ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // Param entry point. It rejects null or empty inputs with null. Null args run the
            // initial path, a ValueChangedArgs runs the change path, and any other args type
            // returns null. The initial path takes the dial rule from the system param at
            // initiative Index 0. The change path takes it from the value of the param that
            // changed.
            if (initiativeParamBases == null || passivityParamBases == null || relation == null ||
                                    !initiativeParamBases.Any() || !passivityParamBases.Any())
            {
                return null;
            }

            // Null args mean the initial pass. This is the only place in this class where the
            // MPT1343 plan table and the CPSX scheme are loaded.
            if (args == null)
            {
                InitiativeParam systemConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0);
                if (systemConfig == null)
                {
                    return null;
                }
                ParamBase systemPb = initiativeParamBases.FirstOrDefault(x => x.Id == systemConfig.ParamId);
                if (systemPb == null)
                {
                    return null;
                }

                // AnalyzingDialRuleType turns the system param's string value into a DialRuleType,
                // which steers every later step of the initial pass.
                DialRuleType currentDailRuleType = systemPb.Value.AnalyzingDialRuleType();

                // The configs at passivity Indexes 1000, 1001 and 1002 are passed to InitCPSX as
                // its L, M and S configs. InitCPSX reads them without null checks, so all three
                // must be present.
                PassivityParam systemConfigWriteLockKey = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 1000);
                PassivityParam addDeleteConfigWriteLockKey = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 1001);
                PassivityParam passwordConfigWriteLockKey = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 1002);

                // Both schemes must be loaded before ParamInitialRule runs, because it queries
                // QueryMPT1343Scheme for the tone range.
                InitMPT1343Plan(template);
                InitCPSX(template, systemConfigWriteLockKey, addDeleteConfigWriteLockKey, passwordConfigWriteLockKey);

                return ParamInitialRule(initiativeParamBases, passivityParamBases, relation, args, currentDailRuleType, template);
            }

            if (args is ValueChangedArgs)
            {
                // The changed param must belong to the relation's initiative configs, matched by
                // ParamId. Any other change returns null.
                InitiativeParam changedConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.ParamId == ((ValueChangedArgs)args).CurrentParamBase.Id);
                if (changedConfig == null)
                {
                    return null;
                }

                ParamBase currentPb = ((ValueChangedArgs)args).CurrentParamBase;
                // The rule type is taken from the changed param's own value, not from the system
                // param at Index 0, as the block entry point does.
                DialRuleType currentDailRuleType = currentPb.Value.AnalyzingDialRuleType();

                // Only CPSXDial and DesignedPhone have change handlers. Any other rule type falls
                // through and returns passivityParamBases untouched.
                switch (currentDailRuleType)
                {
                    case DialRuleType.CPSXDial:
                        return ParamCpsxRule(initiativeParamBases, passivityParamBases, relation, args, template);
                    case DialRuleType.DesignedPhone:
                        return ParamMpt1343Rule(initiativeParamBases, passivityParamBases, relation, args, template);
                }
            }
            else
            {
                // Args that are neither null nor ValueChangedArgs return null.
                return null;
            }

            return passivityParamBases;
        }

        // system change
        protected override ICollection<BlockData> AppliedPassivityBlockRule(ICollection<ParamBase> initiativeParamBases,
            ICollection<BlockData> passivityBlockDatas, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // Block entry point. It rejects null or empty inputs, then finds the system param at
            // initiative Index 0 and reads the dial rule from it before looking at the args. Null
            // args run BlockInitialRule. A ValueChangedArgs whose param belongs to the relation
            // runs the CPSX or MPT1343 rebuild.
            if (initiativeParamBases == null || passivityBlockDatas == null || relation == null
                || !initiativeParamBases.Any() || !passivityBlockDatas.Any())
            {
                return null;
            }

            InitiativeParam systemConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0);
            if (systemConfig == null)
            {
                return null;
            }
            ParamBase systemPb = initiativeParamBases.FirstOrDefault(x => x.Id == systemConfig.ParamId);
            if (systemPb == null)
            {
                return null;
            }
            // Here the rule type always comes from the system param, even for a change event,
            // unlike in AppliedPassivityParamRule.
            DialRuleType currentDailRuleType = systemPb.Value.AnalyzingDialRuleType();
            if (args == null)
            {
                return BlockInitialRule(initiativeParamBases, passivityBlockDatas, relation, args, currentDailRuleType, template);
            }

            if (args is ValueChangedArgs)
            {
                InitiativeParam changedConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.ParamId == ((ValueChangedArgs)args).CurrentParamBase.Id);
                if (changedConfig == null)
                {
                    return null;
                }
                // A dial rule other than CPSXDial or DesignedPhone falls through to return the
                // block collection untouched.
                if (currentDailRuleType == DialRuleType.CPSXDial)
                {
                    return BlockCpsxRule(initiativeParamBases, passivityBlockDatas, relation, args, currentDailRuleType, template);
                }
                else if (currentDailRuleType == DialRuleType.DesignedPhone)
                {
                    return BlockMpt1343Rule(initiativeParamBases, passivityBlockDatas, relation, args, currentDailRuleType, template);
                }
            }
            else
            {
                return null;
            }

            // Reached only for a ValueChangedArgs with an unhandled dial rule type.
            return passivityBlockDatas;
        }

        // Initial
        private ICollection<ParamBase> ParamInitialRule(ICollection<ParamBase> initiativeParamBases,
            ICollection<ParamBase> passivityParamBases,
            ComplexLink relation, BaseSourceArgs args, DialRuleType currentDialRule, TemplateBase template = null)
        {
            // Initial param pass. It adjusts the index 8 param for the dial rule, prepares the
            // radio ID, emergency-number and index 9 params with aided info, and sets up the tone
            // param. It returns null when a level param or a 100/102 block config is missing. A
            // missing tone param returns the collection before the index 9 step.
            PassivityParam mptIgnoreSchemeConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 8);
            if (mptIgnoreSchemeConfig != null)
            {
                ParamBase isMptParamBase = passivityParamBases.FirstOrDefault(x => x.Id == mptIgnoreSchemeConfig.ParamId);

                if (isMptParamBase != null)
                {
                    // The index 8 param is editable only under DesignedPhone. Under CPSX it is
                    // forced to "0" before SetIsIgnoreScheme reads it, so the MPT1343 scheme gets
                    // "0" in that case. Other rule types pass on the current value.
                    isMptParamBase.Enable = currentDialRule == DialRuleType.DesignedPhone;
                    if (currentDialRule == DialRuleType.CPSXDial)
                    {
                        isMptParamBase.Value = "0";
                    }
                    QueryMPT1343Scheme.Instance.SetIsIgnoreScheme(isMptParamBase.Value);
                }
            }

            // A matching config with no matching param still passes null to SetDialParamAidedInfo.
            // The change paths skip that case instead.
            PassivityParam radioIdConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 2);
            if (radioIdConfig != null)
            {
                ParamBase currentPb = passivityParamBases.FirstOrDefault(x => x.Id == radioIdConfig.ParamId);
                MPTRuleHelper.Instance.SetDialParamAidedInfo(currentDialRule, DialIdType.PSTNPhone, currentPb);
            }
            // Selected PSTN contact
            ParamBase currentLevelPb = GetPassivityPbByRelationIndex(relation, passivityParamBases, 5);
            ParamBase levelPb = GetPassivityPbByRelationIndex(relation, passivityParamBases, 7);
            ParamBase emergNumPb = GetPassivityPbByRelationIndex(relation, passivityParamBases, 6);
            // Any missing level param makes the whole initial param pass return null. The tone and
            // index 9 steps are then skipped.
            if (currentLevelPb == null || levelPb == null || emergNumPb == null)
            {
                return null;
            }
            // The emergency-number param is prepared with the dial ID type parsed from the level
            // param (Index 7), not a fixed type. The existing selection is kept.
            DialIdType selectedDialType = levelPb.Value.AnalyzingDialIdType();
            MPTRuleHelper.Instance.SetDialParamAidedInfo(currentDialRule, selectedDialType, emergNumPb);

            // set the Tone value 
            ParamBase tonePb = GetPassivityPbByRelationIndex(relation, passivityParamBases, 4);
            // Returning here also skips the index 9 aided-info step below.
            if (tonePb == null)
            {
                return passivityParamBases;
            }

            List<RowItemParam> apnPlanList = new List<RowItemParam>();
            // Only the designed-phone rule builds a tone range. GetFirstValidMpt1343SchemeData is
            // called for its ref list, and that list needs the MPT1343 plan table already loaded.
            if (currentDialRule == DialRuleType.DesignedPhone)
            {
                // Get ApnPlan List
                RowItemParam apn = QueryMPT1343Scheme.Instance.GetFirstValidMpt1343SchemeData(ref apnPlanList, DialIdType.GroupContact);

                // Distinct
                PassivityBlock fleetNumConfig = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 100);
                PassivityBlock apnConfig = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 102);
                // Both configs must exist, even though only the Index 100 ParamId is read, and the
                // result is null otherwise. The index 8 and level steps have already been applied
                // by then.
                if (fleetNumConfig == null || apnConfig == null)
                {
                    return null;
                }

                Dictionary<string, string> disBaseStationDictionary = new Dictionary<string, string>();
                // The distinct list here comes from the group-contact plan rows. The system
                // change rule builds it from the same rows.
                IEnumerable<ParamBase> baseStationParamBases = apnPlanList.Select(x => x.GetParamByParamId(fleetNumConfig.ParamId));

                // Same dedup as in ParamMpt1343Rule: non-blank values of the Index 100 column
                // across the group-contact plan rows, each value once, stored as key and value.
                foreach (ParamBase pb in baseStationParamBases)
                {
                    if (pb == null || string.IsNullOrWhiteSpace(pb.Value) || disBaseStationDictionary.ContainsValue(pb.Value))
                    {
                        continue;
                    }

                    disBaseStationDictionary.Add(pb.Value, pb.Value);
                }

                // The tone UI type is switched to Num together with the new range.
                tonePb.SetRange(disBaseStationDictionary);
                tonePb.SetUiType(ParamUiType.Num);
                // The tone value is replaced only when the range is non-empty and lacks it.
                // Example: with range {"12","34"}, a tone of "56" becomes "12", the first key
                // enumerated, while a tone of "34" is kept. With an empty range the value is left
                // alone.
                if (disBaseStationDictionary.Any() && !disBaseStationDictionary.ContainsValue(tonePb.Value))
                {
                    tonePb.SetRamValue(disBaseStationDictionary.First().Key.ToString(), false);
                    tonePb.SetValidateResult(ErrorTypeEnum.No_Validator);
                }
                tonePb.Enable = true;
            }
            else if (currentDialRule == DialRuleType.CPSXDial)
            {
                // Under CPSX the tone param has its validation cleared and is disabled. Under any
                // other rule type it is left as it is.
                tonePb.SetValidateResult(ErrorTypeEnum.No_Validator);
                tonePb.Enable = false;
            }

            // The index 9 param is prepared as PSTNPhone under the current rule. Its value is not
            // changed on the initial pass.
            PassivityParam gatewayIdConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 9);
            if (gatewayIdConfig != null)
            {
                ParamBase currentPb = passivityParamBases.FirstOrDefault(x => x.Id == gatewayIdConfig.ParamId);
                MPTRuleHelper.Instance.SetDialParamAidedInfo(currentDialRule, DialIdType.PSTNPhone, currentPb);
            }

            return passivityParamBases;
        }

        // Initial
        private ICollection<BlockData> BlockInitialRule(ICollection<ParamBase> initiativeParamBases,
            ICollection<BlockData> passivityBlockDatas, ComplexLink relation, BaseSourceArgs args,
            DialRuleType currentDialRule, TemplateBase template = null)
        {
            #region properties
            // Initial block pass. Unlike the change paths, it keeps existing rows and only
            // re-annotates them, updates the templates and sets editing flags. It returns the
            // passed collection whether or not any block was found.
            PassivityBlock dadGrouplGroupConfig = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 3);
            PassivityBlock groupNetworkGroupConfig = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 4);
            PassivityBlock radioGroupConfig = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 5);
            PassivityBlock npSubGroupConfig = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 10);
            #endregion

            // The scheme table at Index 102 is handled first, before the contact tables.
            InitialSchemeData(passivityBlockDatas, relation, template);

            InitialPrivateContactData(passivityBlockDatas, relation, currentDialRule, template);
            // The bool sets the table's CanUpdateRow: true for the Index 3 group table and false
            // for the Index 4, 5 and 10 tables.
            InitialGroupContactData(passivityBlockDatas, relation, currentDialRule, template, dadGrouplGroupConfig, true);
            InitialGroupContactData(passivityBlockDatas, relation, currentDialRule, template, groupNetworkGroupConfig, false);
            InitialGroupContactData(passivityBlockDatas, relation, currentDialRule, template, radioGroupConfig, false);
            InitialSubGroupData(passivityBlockDatas, relation, currentDialRule, template);
            InitialGroupContactData(passivityBlockDatas, relation, currentDialRule, template, npSubGroupConfig, false);

            return passivityBlockDatas;
        }

        #region Initial

        /// <summary>
        /// Prepares the add/delete scheme table (block Index 102). New rows may be inserted, but
        /// the column named by the config's ParamId is disabled both in the template and in every
        /// existing row.
        /// </summary>
        private void InitialSchemeData(ICollection<BlockData> passivityBlockDatas,
            ComplexLink relation, TemplateBase template)
        {
            PassivityBlock addDeleteSchemeConfig = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 102);
            if (addDeleteSchemeConfig == null)
            {
                return;
            }

            BlockData addDeleteSchemeBlockData = GetPassivityBlockDataByRelationIndex(relation, passivityBlockDatas, 102, template, false);
            if (addDeleteSchemeBlockData == null)
            {
                return;
            }

            // Insertion is switched on before the template is edited. Rows added later come from a
            // template whose column is already disabled.
            addDeleteSchemeBlockData.Table.CanInsert = true;
            RowItemParam addDeleteSchemeDataTemplate = addDeleteSchemeBlockData.Table.DataTemplate;
            ParamBase addDeleteSchemePb = addDeleteSchemeDataTemplate.GetParamByParamId(addDeleteSchemeConfig.ParamId);
            if (addDeleteSchemePb != null)
            {
                addDeleteSchemePb.Enable = false;
            }

            // With no existing rows, only the template and the CanInsert flag change.
            if (!addDeleteSchemeBlockData.Table.RowParams.Any())
            {
                return;
            }
            foreach (var rowItemParam in addDeleteSchemeBlockData.Table.RowParams)
            {
                ParamBase paramBase = rowItemParam.GetParamByParamId(addDeleteSchemeConfig.ParamId);
                if (paramBase != null)
                {
                    paramBase.Enable = false;
                }
            }
        }

        /// <summary>
        /// Initial pass for the private contact table (block Index 0). It updates the shared
        /// private call template for the current rule and then re-prepares each existing row
        /// according to that row's own change-ID value. Rows are not cleared.
        /// </summary>
        private void InitialPrivateContactData(ICollection<BlockData> passivityBlockDatas,
           ComplexLink relation, DialRuleType currentDialRule, TemplateBase template)
        {
            #region properties
            PassivityBlock privateContactConfig = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 0);
            PassivityBlock changeIdConfig = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 1);
            PassivityBlock pstnPhoneConfig = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 2);
            #endregion

            #region Step.1 system config changed

            // All three column configs are required, as in the change paths. A missing one leaves
            // the template and the rows untouched.
            if (privateContactConfig == null || changeIdConfig == null || pstnPhoneConfig == null)
            {
                return;
            }
            #endregion
            #region Step.2 BlockData

            // private contact block
            BlockData privateContactBlockData = GetPassivityBlockDataByRelationIndex(relation, passivityBlockDatas,
                0, template, false);
            if (privateContactBlockData == null)
            {
                return;
            }

            // use system plan template
            // update template
            MPTRuleHelper.Instance.UpdatePrivateCallTemplate(currentDialRule, template);
            #endregion
            #region Step.3 Data

            // The template update above still happens when the table has no rows.
            if (!privateContactBlockData.Table.RowParams.Any())
            {
                return;
            }
            foreach (var rowItemParam in privateContactBlockData.Table.RowParams)
            {
                ParamBase privateContactPb = rowItemParam.GetParamByParamId(privateContactConfig.ParamId);
                ParamBase changeIdPb = rowItemParam.GetParamByParamId(changeIdConfig.ParamId);
                ParamBase pstnPhonePb = rowItemParam.GetParamByParamId(pstnPhoneConfig.ParamId);

                // Each row keeps its own dial ID type. Example: a row whose change-ID parses to
                // GroupContact is prepared for GroupContact while another row stays PSTNPhone. The
                // change paths instead force one type on the single seeded row.
                DialIdType dialPttp = changeIdPb.Value.AnalyzingDialIdType();
                MPTRuleHelper.Instance.SetPrivateContactDialParams(currentDialRule, dialPttp, changeIdPb, privateContactPb, pstnPhonePb);
            }
            #endregion
        }

        /// <summary>
        /// Initial pass for one group contact table. It sets whether rows may be added or removed,
        /// updates the group call template for the config's block and column, and re-prepares every
        /// existing row's contact ID as GroupContact. It applies the block 724 read-only rule to
        /// each row.
        /// </summary>
        private void InitialGroupContactData(ICollection<BlockData> passivityBlockDatas,
            ComplexLink relation, DialRuleType currentDialRule, TemplateBase template,
            PassivityBlock groupContactIdConfig, bool CanUpodateRow = true)
        {
            if (groupContactIdConfig == null)
            {
                return;
            }

            BlockData groupContactIdBlockData = GetPassivityBlockDataByRelationIndex(relation, passivityBlockDatas,
                groupContactIdConfig.Index, template, false);
            if (groupContactIdBlockData == null)
            {
                return;
            }
            // Block 724 is tested through the relation config's BlockId here. The change paths
            // test the found BlockData's BlockId.
            bool canEdit = groupContactIdConfig.BlockId != 724;
            // CanUpdateRow is set from the caller's flag before the template update.
            // BlockInitialRule passes true only for the Index 3 table.
            groupContactIdBlockData.Table.CanUpdateRow = CanUpodateRow;

            // use system plan template
            // update template
            MPTRuleHelper.Instance.UpdateGroupCallTemplate(currentDialRule, template, groupContactIdConfig.BlockId, groupContactIdConfig.ParamId);
            // An empty table returns after the template update. Only existing rows get CanEdit
            // set.
            if (!groupContactIdBlockData.Table.RowParams.Any())
            {
                return;
            }
            foreach (var rowItemParam in groupContactIdBlockData.Table.RowParams)
            {
                ParamBase contactIdParamBase = rowItemParam.GetParamByParamId(groupContactIdConfig.ParamId);
                MPTRuleHelper.Instance.SetDialParamAidedInfo(currentDialRule, DialIdType.GroupContact, contactIdParamBase);
                rowItemParam.CanEdit = canEdit;
            }
        }

        /// <summary>
        /// Initial pass for the sub-group block (Index 6). It updates the sub-group template,
        /// re-prepares each row in every sub-table from that row's own change-ID, and makes every
        /// row read-only. It then stops rows from being added or removed at both the sub-table and
        /// 2D-table level.
        /// </summary>
        private void InitialSubGroupData(ICollection<BlockData> passivityBlockDatas,
            ComplexLink relation, DialRuleType currentDialRule, TemplateBase template)
        {
            #region properties
            PassivityBlock privateContactConfig = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 6);
            PassivityBlock changeIdConfig = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 7);
            PassivityBlock pstnPhoneConfig = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 8);
            #endregion

            #region Step.1 system config changed

            if (privateContactConfig == null || changeIdConfig == null || pstnPhoneConfig == null)
            {
                return;
            }
            #endregion
            #region Step.2 BlockData

            // private contact block
            BlockData privateContactBlockData = GetPassivityBlockDataByRelationIndex(relation, passivityBlockDatas,
                6, template, false);
            if (privateContactBlockData == null)
            {
                return;
            }

            // use system plan template
            // update template
            MPTRuleHelper.Instance.UpdateSubGroupTemplate(currentDialRule, template);
            #endregion
            #region Step.3 Data

            // With no sub-tables this returns before the CanUpdateRow flags at the end are set. An
            // empty 2D table therefore keeps its current add/delete setting.
            if (!privateContactBlockData.Table2D.TableParams.Any())
            {
                return;
            }
            foreach (TableParam tableParam in privateContactBlockData.Table2D.TableParams)
            {
                foreach (var rowItemParam in tableParam.RowParams)
                {
                    ParamBase privateContactPb = rowItemParam.GetParamByParamId(privateContactConfig.ParamId);
                    ParamBase changeIdPb = rowItemParam.GetParamByParamId(changeIdConfig.ParamId);
                    ParamBase pstnPhonePb = rowItemParam.GetParamByParamId(pstnPhoneConfig.ParamId);

                    // As in InitialPrivateContactData, each row's dial type comes from its own
                    // change-ID value, so mixed rows keep their types.
                    DialIdType dialPttp = changeIdPb.Value.AnalyzingDialIdType();
                    MPTRuleHelper.Instance.SetPrivateContactDialParams(currentDialRule, dialPttp, changeIdPb, privateContactPb, pstnPhonePb);
                    rowItemParam.CanEdit = false;
                }
            }

            // disable the add/delete row
            privateContactBlockData.Table2D.TableParams.ToList().ForEach(x => x.CanUpdateRow = false);
            // Both levels are switched off: each TableParam by the line above and the 2D table
            // itself here.
            privateContactBlockData.Table2D.CanUpdateRow = false;
            #endregion
        }

        /// <summary>
        /// Loads the MPT1343 plan table from the template into the QueryMPT1343Scheme singleton.
        /// Later GetFirstValidMpt1343SchemeData and GetFirstDialId calls read it.
        /// </summary>
        private void InitMPT1343Plan(TemplateBase template)
        {
            QueryMPT1343Scheme.Instance.LoadSchemePlanTable(template);
        }

        /// <summary>
        /// Reads three values from the template by the given configs' ParamIds, parses them as ints
        /// and loads the CPSX scheme with them. It expects all three configs and their template
        /// params to exist, since each is dereferenced directly.
        /// </summary>
        private void InitCPSX(TemplateBase template, PassivityParam CPSXScheme_L_Config,
            PassivityParam CPSXScheme_M_Config, PassivityParam CPSXScheme_S_Config)
        {
            string cpsxL = template.GetParamBase(CPSXScheme_L_Config.ParamId, false).Value;
            string cpsxM = template.GetParamBase(CPSXScheme_M_Config.ParamId, false).Value;
            string cpsxS = template.GetParamBase(CPSXScheme_S_Config.ParamId, false).Value;
            int cpsxLValue = 0;
            int cpsxMValue = 0;
            int cpsxSValue = 0;

            // The && chain stops at the first failed parse. Example: "5", "x", "7" fails on the
            // second value and the third is never parsed. The scheme is loaded only when all three
            // parse.
            bool CpsParseRes = int.TryParse(cpsxL, out cpsxLValue) && int.TryParse(cpsxM, out cpsxMValue) &&
                               int.TryParse(cpsxS, out cpsxSValue);
            if (CpsParseRes)
            {
                QueryCPSXScheme.Instance.LoadCPSXScheme(cpsxLValue, cpsxMValue, cpsxSValue);
            }
            else
            {
                // On any parse failure only an error is logged and LoadCPSXScheme is not called.
                // The param initial pass then continues without a fresh CPSX scheme.
                DotNet.Log4Net.LogBuilder.Logger.Error("XML ERROR");
            }
        }
        #endregion

        #endregion

        #endregion

        #region field
        /// <summary>
        /// Default UI values used by the CPSX change path: the radio ID value goes to the index 2
        /// param, and the private contact ID value goes to the index 9 and emergency-number params.
        /// </summary>
        private string _defaultCpsxRaidoId = "20020200";
        private string _defaultCpsxPrivateContactId = "20020201";
        private string _defaultCpsxGroupContactId = "20020901";
        /// <summary>
        /// Prefix placed before the fleet number and APN when ParamMpt1343Rule builds the radio ID.
        /// </summary>
        private string _defaultNpUiValue = "200";
        private string _defaultPSTNIdUiValue = "00000000";
        private string _defaultPABXIdUiValue = "1000";
        /// <summary>
        /// Written to the PSTN phone column of the seeded private contact and sub-group rows in
        /// both change paths.
        /// </summary>
        private string _defaultPSTNPhoneUiValue = "0";
        private string _defaultPABXPhoneUiValue = "0";

        #endregion

        #region enum
        /// <summary>
        /// Its int values are written as strings into RAM values: CurrentContact gives "0" for the
        /// level params and private change-ID columns, and DesignedNumber gives "1" for the
        /// sub-group change-ID column.
        /// </summary>
        enum EmergencyNumberType
        {
            CurrentContact = 0,
            DesignedNumber = 1
        }

        #endregion
    }
}
