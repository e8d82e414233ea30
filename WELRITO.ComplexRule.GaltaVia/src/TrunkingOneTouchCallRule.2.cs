/*
 * Checks the trunking one-touch call settings in a link's initiative parameters and returns the
 * next parameter the user still has to fill in. AppliedPassivityParamRule reads six parameters by
 * relation index and compares each with its default value to decide whether it was entered. It
 * then walks the chain: call type, then phone number or contact ID, then contact type, then status
 * or message. For call types other than 3 and 4 it calls IsInBackGroup, which looks up the block
 * configured at passivity index 6 in the template. When the contact ID matches one of that block's
 * rows, the ID parameter is marked invalid and the rule returns null.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using CommonBase.BaseDefine;
using DotNet.Language;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.Data.DialService;
using WELRITO.DataManager;

namespace WELRITO.ComplexRule
{
    /// <summary>
    /// 中继一键呼叫
    /// </summary>
    public class TrunkingOneTouchCallRule : ComlpexRuleBase
    {
        #region 常量

        /// <summary>
        /// A parameter equal to its default counts as not entered. Message content is the
        /// exception: it counts as entered when it is not blank.
        /// </summary>
        private const string _callTypeDefaultValue = "255";
        private const string _contactTypeDefaultValue = "255";
        private const string _contactIdDefaultValue = "0";
        /// <summary>
        /// These are contact type values, despite the names: 1 means message content must be
        /// entered next, and 2 means a status must be entered next.
        /// </summary>
        private const string _messageCallTypeValue = "1";
        private const string _statusCallTypeValue = "2";
        private const string _defaultStatusValue = "255";
        private const string _defaultPhoneNumValue = "FF FF FF FF FF FF FF FF FF FF FF FF";

        #endregion

        public override int GetLinkType()
        {
            return 3027;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.Trunking;
        }

        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases,
            ICollection<ParamBase> passivityParamBases,
            ComplexLink relation, BaseSourceArgs args,TemplateBase template = null)
        {
            // Every input, including the template, is required. If any is missing the method
            // returns null, not an empty list.
            if (initiativeParamBases == null || passivityParamBases == null || template == null || args == null ||
                relation == null) return null;
            List<ParamBase> retList = new List<ParamBase>();

            var initiativeCallParamBase = this.GetInitiativePbByRelationIndex(relation, initiativeParamBases, 0);//呼叫类型
            var initiativeContactTypeParamBase = this.GetInitiativePbByRelationIndex(relation, initiativeParamBases, 1);//联系人类型
            var initiativeContactIdParamBase = this.GetInitiativePbByRelationIndex(relation, initiativeParamBases, 2);//联系人ID
            var initiativeMessageContentParamBase = this.GetInitiativePbByRelationIndex(relation, initiativeParamBases, 3);//短信内容
            // Relation index 5 is status and 4 is phone number, so the declaration order differs
            // from the index order.
            var initiativeStatusParamBase = this.GetInitiativePbByRelationIndex(relation, initiativeParamBases, 5);//状态
            var initiativePhonNumParamBase = this.GetInitiativePbByRelationIndex(relation, initiativeParamBases, 4);//电话号码
      
            // This is null when the link has no passivity block at index 6; IsInBackGroup then
            // reports false.
            var backGroupContactIdConfig = relation.PassivityBlockCollection.FirstOrDefault(x =>x.Index == 6);//专送组ID的param在link中的配置

            var isEditContactType = initiativeContactTypeParamBase.Value != _contactTypeDefaultValue;
            var isEditCallType = initiativeCallParamBase.Value != _callTypeDefaultValue;
            var isEditContactId = initiativeContactIdParamBase.Value != _contactIdDefaultValue;
            var isEditPhoneNum = initiativePhonNumParamBase.Value != _defaultPhoneNumValue;
            var isEditStatus = initiativeStatusParamBase.Value != _defaultStatusValue;
            var isEditMessage = !string.IsNullOrWhiteSpace(initiativeMessageContentParamBase.Value);

            // The result holds at most one parameter, the first missing one in the chain, and an
            // empty list means nothing more is required. Example: call type 3 with a phone number
            // entered, contact type 2 and status 255 returns the status parameter.
            if (isEditCallType)
            {
                //短信
                if (initiativeCallParamBase.Value == "4" ||
                    initiativeCallParamBase.Value == "3")
                {
                    if (!isEditPhoneNum)
                    {
                        retList.Add(initiativePhonNumParamBase);
                        return retList;
                    }
                }
                else
                {
                    if (!isEditContactId)
                    {
                        retList.Add(initiativeContactIdParamBase);
                        return retList;
                    }
                    // A contact ID found in the back-group block stops the rule with null, after
                    // the ID parameter has already been flagged invalid.
                    if (IsInBackGroup(initiativeCallParamBase, initiativeContactIdParamBase, backGroupContactIdConfig, template))
                        return null;
                }
               
                if (isEditContactType)
                {
                    if (initiativeContactTypeParamBase.Value.Equals(_statusCallTypeValue))
                    {
                        if (isEditStatus) return retList;
                        retList.Add(initiativeStatusParamBase);
                        return retList;
                    }
                    else if (initiativeContactTypeParamBase.Value.Equals(_messageCallTypeValue))
                    {
                        if (isEditMessage) return retList;
                        retList.Add(initiativeMessageContentParamBase);
                        return retList;
                    }
                    // Any other contact type needs no further parameter.
                    return retList;
                }
                retList.Add(initiativeContactTypeParamBase);
                return retList;
            }
            else
            {
                // With no call type chosen, entering a contact type, ID, phone number or status
                // asks for the call type first. Message content alone does not.
                if (isEditContactType || isEditContactId || isEditPhoneNum || isEditStatus )
                {
                    retList.Add(initiativeCallParamBase);
                    return retList;
                }
            }
            return retList;
        }

        /// <summary>
        ///     判断是否是专送组
        /// </summary>
        /// <param name="currentTypePb"></param>
        /// <param name="currentIdPb"></param>
        /// <param name="backGroupContactIdConfig"></param>
        /// <param name="template"></param>
        /// <returns></returns>
        private bool IsInBackGroup(ParamBase currentTypePb, ParamBase currentIdPb,
            PassivityBlock backGroupContactIdConfig, TemplateBase template)
        {
            if (currentTypePb == null || currentIdPb == null || backGroupContactIdConfig == null) return false;

            //是否是专送组
            var contactType = TrunkingDialExtend.AnalyzingDialIdType(currentTypePb.Value);
            if (contactType != DialIdType.BroadcastGroup) return false;

            var backGroup = BlockDataFactory.Instance.FindBlockData(backGroupContactIdConfig.BlockId, template, false);
            if (backGroup == null || backGroup.Table == null) return false;
            var backGroupIds = new List<string>();
            

            // Collects the configured parameter's value from each row of the back-group table.
            backGroup.Table.RowParams.ToList().ForEach(x => backGroupIds.Add(x
                                    .GetParamByParamId(backGroupContactIdConfig.ParamId)
                                    .Value));

            if (backGroupIds.Contains(currentIdPb.Value))
            {
                // The ID parameter keeps this error state and its localized message after the
                // method returns, so the caller can show them.
                currentIdPb.SetValidateResult(ErrorTypeEnum.ENotValidate);
                currentIdPb.ValidationResult.ErrorTypeString = LanguagePackage.FindKey("GroupIdCannotEdit");
                return true;
            }
            return false;
        }
    }
}
