/*
 * Decides which one of five related initiative parameters the caller should get back. The choice
 * depends on which of them still hold their default values. It also rejects a group id that
 * already appears in a configured background-group table. AppliedPassivityParamRule reads the
 * parameters at relation indexes 0 to 4 and the passivity block at index 5. It turns each value
 * into a flag by comparing it with the constants, then walks a decision tree that returns at most
 * one parameter. IsInBackGroup is consulted only when the index 0 and index 2 values are both
 * non-default; on a match the id is marked invalid and the rule returns null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommonBase.BaseDefine;
using WELRITO.Config;
using WELRITO.Data.BusinessData;
using WELRITO.ComplexRule.LinkGroup;
using WELRITO.Data.DialService;
using WELRITO.DataManager;
using WELRITO.ComplexRule.Helpers;

namespace WELRITO.ComplexRule.LinkRule.IXSANIX
{
    public class TrunkingOneTouchCallRule : ComlpexRuleBase
    {
        /// <summary>
        /// Default sentinels compared as strings against ParamBase.Value; a parameter equal to its
        /// sentinel counts as unset.
        /// </summary>
        private const string _callTypeDefaultValue = "255";
        private const string _contactTypeDefaultValue = "255";
        private const string _contactIdDefaultValue = "0";
        /// <summary>
        /// Call type codes that pick the index 3 or index 4 branch once the index 1 value is
        /// non-default.
        /// </summary>
        private const string _messageCallTypeValue = "1";
        private const string _statusCallTypeValue = "2";
        private const string _defaultStatusValue = "255";

        public override int GetLinkType()
        {
            return  (int)LinkTypeEnum.IXSANIXTrunkOneTurchCall;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.MPT;
        }

        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // Missing input yields null, which differs from the empty list returned when no
            // parameter needs attention.
            if (initiativeParamBases == null || passivityParamBases == null || template == null || args == null || relation == null) { return null; }
            var collectionData = new List<ParamBase>();

            var statusTypePb = GetInitiativePbByRelationIndex(relation, initiativeParamBases, 0);
            var callTypePb = GetInitiativePbByRelationIndex(relation, initiativeParamBases, 1);
            var groupIdPb = GetInitiativePbByRelationIndex(relation, initiativeParamBases, 2); 
            var messageTypePb = GetInitiativePbByRelationIndex(relation, initiativeParamBases, 3);
            var contactTypePb = GetInitiativePbByRelationIndex(relation, initiativeParamBases, 4);
            // Looked up by Index 5 in the passivity block collection rather than among initiative
            // params; when absent, IsInBackGroup returns false.
            var backGroupContactIdConfig = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 5);
            ///各类初始值监测
            bool isTelephone = callTypePb.Value != _callTypeDefaultValue;
            // Each flag is true when its parameter differs from the compared constant; the pairing
            // is by constant, e.g. the index 0 value is tested against "255" and the index 2 value
            // against "0".
            bool hasStatusType = statusTypePb.Value != _contactTypeDefaultValue;
            bool isBackGroup = groupIdPb.Value != _contactIdDefaultValue;
            bool hasMessageType = contactTypePb.Value != _defaultStatusValue;
            bool hasGroupId = !string.IsNullOrWhiteSpace(messageTypePb.Value);
            ///检测逻辑
            if (hasStatusType)
            {
                // Index 0 set but index 2 still "0": return only the index 2 parameter.
                if (!isBackGroup)
                {
                    collectionData.Add(groupIdPb);
                    return collectionData;
                }
                else
                {
                    // A match in the background-group table ends the rule with null after the
                    // group id has been flagged invalid.
                    if (IsInBackGroup(statusTypePb, groupIdPb, backGroupContactIdConfig, template))
                        return null;
                    if (isTelephone)
                    {
                        // Example: index 1 value "2" with index 4 value "255" returns a list
                        // holding the index 4 parameter; with index 4 value "7" it returns an
                        // empty list.
                        if (callTypePb.Value.Equals(_statusCallTypeValue))
                        {
                            if (hasMessageType)
                            {
                                return collectionData;
                            }
                            collectionData.Add(contactTypePb);
                            return collectionData;
                        }
                        else if (callTypePb.Value.Equals(_messageCallTypeValue))
                        {
                            // Call type "1": an empty list when index 3 holds non-blank text,
                            // otherwise a list with the index 3 parameter.
                            if (hasGroupId) { return collectionData; }
                            collectionData.Add(messageTypePb);
                            return collectionData;
                        }
                        else { return collectionData; }
                    }
                    // Index 1 still at "255": return the index 1 parameter.
                    collectionData.Add(callTypePb);
                    return collectionData;
                }
            }
            else
            {
                // Index 0 unset while any of indexes 1, 2 or 4 is set: return the index 0
                // parameter; when all are unset the list is empty.
                if (isTelephone || isBackGroup || hasMessageType)
                {
                    collectionData.Add(statusTypePb);
                }
                return collectionData;
            }
        }
        /// <summary>
        /// Returns true only when the type value resolves to DialIdType.BroadcastCall and the id's
        /// UiValue equals the configured column's UiValue in some row of the referenced block. On
        /// that path it also sets an InvalidValue result with the localized "GroupIdCannotEdit"
        /// text on the id parameter.
        /// </summary>
        private bool IsInBackGroup(ParamBase currentTypePb, ParamBase currentIdPb, PassivityBlock backGroupContactIdConfig, TemplateBase template)
        {
            if (currentTypePb == null || currentIdPb == null || backGroupContactIdConfig == null) { return false; }
            var dialType = MPTDialExtend.AnalyzingDialIdType(currentTypePb.Value);
            if (dialType != DialIdType.BroadcastCall) { return false; }
            var blockData = BlockDataFactory.Instance.FindBlockData(backGroupContactIdConfig.BlockId, template);
            if (blockData == null || blockData.Table == null) { return false; }
            var backGroupIds = new List<string>();
            // Collects the configured column from every row of the block table; duplicates are
            // kept and do not affect Contains.
            blockData.Table.RowParams.ToList().ForEach(x => 
            {
                backGroupIds.Add(x.GetParamByParamId(backGroupContactIdConfig.ParamId).UiValue);
            });
            if (backGroupIds.Contains(currentIdPb.UiValue))
            {
                currentIdPb.SetValidateResult(ErrorTypeEnum.InvalidValue);
                currentIdPb.ValidationResult.ErrorTypeString = DotNet.Language.LanguagePackage.FindKey("GroupIdCannotEdit");
                return true;
            }
            return false;
        }
    }
}
