/*
 * Checks the active parameters of a one-touch call button in dependency order and returns the
 * parameter that still needs a value, rather than changing passive parameters. Six active
 * parameters are read by relation index 0 to 5, and each is compared with its unset default. A set
 * call type then requires a phone number or a contact ID, then a contact type, then a message or
 * status. An unset call type is flagged when anything depending on it is set. The returned list
 * holds at most one parameter; null means bad input or a contact ID found in the blacklist block
 * at index 6.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DotNet.Language;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using CommonBase.BaseDefine;
using WELRITO.Data.DialService;

namespace WELRITO.ComplexRule
{
    /// <summary>
    /// 单键呼叫一级联动规则
    /// </summary>
    public class TrunkingOneTouchCallRule : ComlpexRuleBase
    {
        /// <summary>
        /// 呼叫类型默认选项
        /// </summary>
        private const string _callTypeDefaultValue = "255";

        /// <summary>
        /// 联系人类型默认选项
        /// </summary>
        private const string _contactTypeDefaultValue = "255";

        /// <summary>
        /// 联系人ID默认选项
        /// </summary>
        private const string _contactIdDefaultValue = "0";

        /// <summary>
        /// 呼叫类型-短讯
        /// </summary>
        private const string _messageCallTypeValue = "1";

        /// <summary>
        /// 呼叫类型-状态消息
        /// </summary>
        private const string _statusCallTypeValue = "2";

        /// <summary>
        /// This is compared with the status parameter; any other value counts as a status being
        /// set.
        /// </summary>
        private const string _defaultStatusValue = "255";

        /// <summary>
        /// This is compared with the phone number parameter as one string; any other text counts as
        /// a phone number being set.
        /// </summary>
        private const string _defaultPhoneNumValue = "FF FF FF FF FF FF FF FF FF FF FF FF";

        public override int GetLinkType()
        {
            return LinkSelectRuleTypeData.TrunkingOneTouchCallRule3027;
        }

        /// <summary>
        /// 获得令牌类型
        /// </summary>
        /// <returns></returns>
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.Trunking;
        }

        /// <summary>
        /// 根据主动参数，更改被动参数
        /// </summary>
        /// <param name="passivityParamBases">被动参数</param>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases,
            ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            #region Check

            if (initiativeParamBases == null || passivityParamBases == null || template == null || args == null || relation == null)
            {
                return null;
            }

            #endregion

            //需要重置的参数
            List<ParamBase> changedPbList = new List<ParamBase>();

            //主动参数
            ParamBase callTypeParamBase = base.GetInitiativePbByRelationIndex(relation, initiativeParamBases, 0);
            ParamBase contactTypePb = base.GetInitiativePbByRelationIndex(relation, initiativeParamBases, 1);
            ParamBase contactIdInitPb = base.GetInitiativePbByRelationIndex(relation, initiativeParamBases, 2);
            ParamBase messageInitPb = base.GetInitiativePbByRelationIndex(relation, initiativeParamBases, 3);
            ParamBase messageType1PhoneNumInitPb = base.GetInitiativePbByRelationIndex(relation, initiativeParamBases, 4);
            ParamBase messageTypeStatusInitPb = base.GetInitiativePbByRelationIndex(relation, initiativeParamBases, 5);
            //黑名单
            PassivityBlock backGroupBolckConfig = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 6);

            // Each flag is true when its parameter differs from its unset default; for example, a
            // contact ID of "0" gives existContactId false. isPhoneChangeToEmpty and
            // isStatusChangToEmpty are true when a phone number or a status is present.
            bool existContactType = contactTypePb.Value != _contactTypeDefaultValue;
            bool existCallType = callTypeParamBase.Value != _callTypeDefaultValue;
            bool existContactId = contactIdInitPb.Value != _contactIdDefaultValue;
            bool isPhoneChangeToEmpty = messageType1PhoneNumInitPb.Value != _defaultPhoneNumValue;
            bool isStatusChangToEmpty = messageTypeStatusInitPb.Value != _defaultStatusValue;
            bool existMessage = !string.IsNullOrWhiteSpace(messageInitPb.Value);


            if (existCallType)
            {

                // Alert and status call types need a phone number; when it is still the default,
                // the phone parameter is returned. Otherwise control falls through to the contact
                // type checks.
                if (callTypeParamBase.Value == ((int)ButtonCallType.CallAlertCall).ToString() ||
                     callTypeParamBase.Value == ((int)ButtonCallType.StatusType).ToString())
                {

                    if (!isPhoneChangeToEmpty)
                    {
                        changedPbList.Add(messageType1PhoneNumInitPb);
                        return changedPbList;
                    }
                }
                else
                {
                    // Other call types need a contact ID other than "0" and must not target a
                    // blacklisted group.
                    if (!existContactId)
                    {
                        changedPbList.Add(contactIdInitPb);
                        return changedPbList;
                    }
                    // IsInBackGroup has already marked a blacklisted contact ID with an error, and
                    // null is returned instead of a list.
                    if (IsInBackGroup(callTypeParamBase, contactIdInitPb, backGroupBolckConfig, template))
                    {
                        return null;
                    }
                }
                //如果以上配置都有值了，那么被动赋值
                if (existContactType)
                {
                    // Contact type "2" requires a status, and "1" requires a non-blank message;
                    // any other set contact type needs nothing more, so an empty list is returned.
                    if (contactTypePb.Value.Equals(_statusCallTypeValue))
                    {
                        if (isStatusChangToEmpty)
                        {
                            return changedPbList;
                        }
                        changedPbList.Add(messageTypeStatusInitPb);
                        return changedPbList;
                    }
                    else if (contactTypePb.Value.Equals(_messageCallTypeValue))
                    {
                        if (existMessage)
                        {
                            return changedPbList;
                        }
                        changedPbList.Add(messageInitPb);
                        return changedPbList;
                    }
                    return changedPbList;
                }
                else
                {
                    // With a call type but no contact type, the contact type parameter is
                    // returned.
                    changedPbList.Add(contactTypePb);
                    return changedPbList;
                }

            }
            else
            {
                // Without a call type, any set contact type, contact ID, phone or status flags the
                // call type parameter; a message alone does not.
                if (existContactType || existContactId || isPhoneChangeToEmpty || isStatusChangToEmpty)
                {
                    changedPbList.Add(callTypeParamBase);
                    return changedPbList;
                }
            }

            return changedPbList;
        }

        private bool IsInBackGroup(ParamBase currentTypePb, ParamBase currentIdPb, PassivityBlock backGroupContactIdConfig, TemplateBase template)
        {
            if (currentTypePb == null || currentIdPb == null || backGroupContactIdConfig == null)
            {
                return false;
            }
            // Only group IDs are checked, and the type is classified from the call type
            // parameter's value.
            if (TrunkingDialExtend.AnalyzingDialIdType(currentTypePb.Value) != DialIdType.GroupId)
            {
                return false;
            }
            // The blacklist block is looked up by BlockId in the template; without it or its
            // table, there is nothing to compare.
            BlockData backGroupBlock = BlockDataFactory.Instance.FindBlockData(backGroupContactIdConfig.BlockId, template, false);
            if (backGroupBlock == null || backGroupBlock.Table == null)
            {
                return false;
            }
            List<string> backGroupIds = new List<string>();
            // Each row contributes the value of its parameter with the configured ParamId.
            backGroupBlock.Table.RowParams.ToList().ForEach(x =>
                {
                    backGroupIds.Add(x.GetParamByParamId(backGroupContactIdConfig.ParamId).Value);
                });
            // On a match, the contact ID is marked with a Custom error and the localized
            // GroupIdCannotEdit text before true is returned.
            if (backGroupIds.Contains(currentIdPb.Value))
            {
                currentIdPb.SetValidateResult(ErrorTypeEnum.Custom);
                currentIdPb.ValidationResult.ErrorTypeString = LanguagePackage.FindKey("GroupIdCannotEdit");
                return true;
            }
            return false;
        }
    }
}
