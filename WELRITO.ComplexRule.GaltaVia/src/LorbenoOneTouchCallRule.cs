/*
 * Checks a one-touch private call setup and reports the first field that still needs a value.
 * AppliedPassivityParamRule reads ten initiative parameters by relation index and marks each as
 * set when it differs from its not-set value. It then walks a check order chosen by destination
 * address type and status code, and the three Check helpers carry out the later steps. The
 * returned list is empty when the setup is complete or no check applies; otherwise it holds
 * exactly one parameter, the next one to fill. The checks write no parameter values.
 */
using System.Collections.Generic;
using WELRITO.Data.BusinessData;
using CommonBase.BaseDefine;
using WELRITO.Config;
using WELRITO.ComplexRule;

namespace WELRITO.ComplexRule
{
    /// <summary>
    /// 单兵一键通复杂逻辑——单呼
    /// </summary>
    public class LorbenoOneTouchCallRule : ComlpexRuleBase
    {
        /// <summary>
        /// Not-set values for each field: "255" for the choice fields and "-1" for the contact,
        /// number, folder and index fields. A field counts as changed when its value differs from
        /// its not-set value.
        /// </summary>
        private const string _callMessageTypeDefaultValue = "255";
        private const string _destinationAddressTypeDefaultValue = "255";
        /// <summary>
        /// Compared with the status message, not the status code.
        /// </summary>
        private const string _statusCodeDefaultValue = "1";
        private const string _privateContactIdDefaultValue = "-1";
        private const string _externalNumberDefaultValue = "-1";
        private const string _predeFinedGroupFolderDefaultValue = "-1";
        private const string _groupCallIndexDefaultValue = "-1";
        private const string _workModeDefaultValue = "255";
        /// <summary>
        /// Call message type values that require a second field: "1" requires the text message and
        /// "2" the status message.
        /// </summary>
        private const string _messageCallTypeValue = "1";
        private const string _statusCallTypeValue = "2";

        #region Public Property


        /// <summary>
        /// 设备关联参数ID值
        /// </summary>
        public override int GetLinkType()
        {
            return 4028;
        }

        /// <summary>
        /// 产品类型
        /// </summary>
        /// <returns></returns>
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.Lorbeno;
        }

        #endregion

        #region Protected Method

        /// <summary>
        /// 重写被动参数规则
        /// </summary>
        /// <param name="initiativeParamBases"></param>
        /// <param name="passivityParamBases"></param>
        /// <param name="relation"></param>
        /// <param name="args"></param>
        /// <param name="template"></param>
        /// <returns></returns>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation,
            BaseSourceArgs args, TemplateBase template = null)
        {
            // A missing template or args also yields null, while empty collections are not
            // rejected here.
            if (initiativeParamBases == null || passivityParamBases == null || template == null || args == null || relation == null)
            {
                return null;
            }
            var result = new List<ParamBase>();
            // Relation indexes: 0 destination address type, 1 call message type, 2 status code, 3
            // private contact, 4 external number, 5 work mode, 6 predefined group folder, 7 group
            // call index, 8 text message, 9 status message.
            var callMessageTypeParam = this.GetInitiativePbByRelationIndex(relation, initiativeParamBases, 1);
            var destinationAddressTypeParam = this.GetInitiativePbByRelationIndex(relation, initiativeParamBases, 0);
            var statusCodeParam = this.GetInitiativePbByRelationIndex(relation, initiativeParamBases, 2);
            var privateContactIdParam = this.GetInitiativePbByRelationIndex(relation, initiativeParamBases, 3);
            var externalNumberParam = this.GetInitiativePbByRelationIndex(relation, initiativeParamBases, 4);
            var predeFinedGroupFolderParam = this.GetInitiativePbByRelationIndex(relation, initiativeParamBases, 6);
            var groupCallIndexParam = this.GetInitiativePbByRelationIndex(relation, initiativeParamBases, 7);
            var workModeParam = this.GetInitiativePbByRelationIndex(relation, initiativeParamBases, 5);
            var textMessageParam = this.GetInitiativePbByRelationIndex(relation, initiativeParamBases, 8);
            var statusMessageParam = this.GetInitiativePbByRelationIndex(relation, initiativeParamBases, 9);
            bool callMessageTypeChanged = callMessageTypeParam.Value != _callMessageTypeDefaultValue;
            bool destinationAddressTypeChanged = destinationAddressTypeParam.Value != _destinationAddressTypeDefaultValue;
            // The status code is treated as unset while it equals LorbenoPrivateCallType.None (255),
            // not the "1" kept in _statusCodeDefaultValue.
            bool statusCodeChanged = statusCodeParam.Value != ((int)LorbenoPrivateCallType.None).ToString();
            bool privateContactIdChanged = privateContactIdParam.Value != _privateContactIdDefaultValue;
            bool externalNumberChanged = externalNumberParam.Value != _externalNumberDefaultValue;
            bool predeFinedGroupFolderChanged = predeFinedGroupFolderParam.Value != _predeFinedGroupFolderDefaultValue;
            bool groupCallIndexChanged = groupCallIndexParam.Value != _groupCallIndexDefaultValue;
            bool workModeChanged = workModeParam.Value != _workModeDefaultValue;
            // A text message counts as set only when it is non-blank and differs from the
            // parameter's own DefaultValue rather than from a constant.
            bool textMessageChanged = !string.IsNullOrWhiteSpace(textMessageParam.Value) &&  textMessageParam.Value != textMessageParam.DefaultValue;
            bool statusMessageChanged = statusMessageParam.Value != _statusCodeDefaultValue;
            // Destination type "0" is checked by status code and "1" by the group call fields. Any
            // other set value reaches the end with an empty list.
            if(destinationAddressTypeChanged)
            {
                if (destinationAddressTypeParam.Value == "0")
                {
                    // While the status code is still 255, the status code itself is the field to
                    // fill.
                    if (!statusCodeChanged)
                    {
                        result.Add(statusCodeParam);
                        return result;
                    }
                    // Example: with type "0", status "4" and private contact "-1",
                    // CheckPrivateCallIdValid adds the private contact and the list is returned
                    // holding only that field.
                    if ((statusCodeParam.Value == "1")
                        || (statusCodeParam.Value == "4")
                        || (statusCodeParam.Value == "5"))
                    {
                        if (!CheckPrivateCallIdValid(privateContactIdChanged, privateContactIdParam, callMessageTypeChanged,
                            callMessageTypeParam, textMessageChanged, textMessageParam, statusMessageChanged, statusMessageParam, result))
                            return result;
                    }
                    else if ((statusCodeParam.Value == "6")
                          || (statusCodeParam.Value == "7")
                          || (statusCodeParam.Value == "3")
                          || (statusCodeParam.Value == "2"))
                    {
                        if (!CheckExternalNum(externalNumberChanged, externalNumberParam, callMessageTypeChanged, callMessageTypeParam,
                            textMessageChanged, textMessageParam, statusMessageChanged, statusMessageParam, result))
                            return result;
                    }
                }
                else if (destinationAddressTypeParam.Value == "1")
                {
                    // Group call check order: work mode, predefined group folder, group call
                    // index, then the call message checks.
                    if (!CheckGroupCallIndex(workModeChanged, workModeParam,
                     predeFinedGroupFolderChanged, predeFinedGroupFolderParam, groupCallIndexChanged, groupCallIndexParam,
                     callMessageTypeChanged, callMessageTypeParam, textMessageChanged, textMessageParam, statusMessageChanged, statusMessageParam, result))
                        return result;
                }
            }
            else
            {
                // When the destination type is unset but other fields are filled, the destination
                // type is reported first. Changes to only the private contact, external number or
                // text message do not trigger this.
                if (statusCodeChanged || callMessageTypeChanged || statusMessageChanged
                    || workModeChanged || predeFinedGroupFolderChanged
                    || groupCallIndexChanged )
                {
                    result.Add(destinationAddressTypeParam);
                    return result;
                }
            }
            // An empty list here means either that every required field is set or that the
            // combination needs no further field.
            return result;
        }
        #endregion
        #region Private Method
        /// <summary>
        /// LTE专呼类型
        /// </summary>
        private enum LorbenoPrivateCallType
        {
            None = 255,
            /// <summary>        
            /// PC呼【私密联系人】[Y/N]*
            /// </summary>
            PrivateCall = 1,
            /// <summary>        
            /// PABX【外网号码】[Y/N]*
            /// </summary>
            PABX = 2,
            /// <summary>        
            /// PSTN【外网号码】[Y/N]*
            /// </summary>
            PSTN = 3,
            /// <summary>        
            /// SNA【外网号码】[Y/N]*
            /// </summary>
            SNA = 4,
            /// <summary>        
            /// FSSN【外网号码】[Y/N]*
            /// </summary>
            FSSN = 5,
            /// <summary>
            /// Full-Run【群组号码】[1...16777214]*
            /// </summary> 
            FullRun = 6,
            /// <summary>        
            /// Short-Run【群组号码】[1...2047]*
            /// </summary>
            ShortRun = 7
        }

        /// <summary>
        /// Each step adds the first still-unset field to result and returns false, so the caller
        /// returns at once; true means every needed field is set. Example: work mode "0", folder
        /// "2" and index "-1" add the group call index.
        /// </summary>
        private static bool CheckGroupCallIndex(bool workModelChanged, ParamBase workModelParam, bool predeFinedGroupFolderChanged,
            ParamBase predeFinedGroupFolderParam, bool groupCallIndexChanged, ParamBase groupCallIndexParam,
            bool callMessageTypeChanged, ParamBase callMessageTypeParam, bool textMessageChanged, ParamBase textMessageParam,
            bool statusMessageChanged, ParamBase statusMessageParam, List<ParamBase> result)
        {
            if (!workModelChanged)
            {
                result.Add(workModelParam);
                return false;
            }
            if (!predeFinedGroupFolderChanged)
            {
                result.Add(predeFinedGroupFolderParam);
                return false;
            }
            if (!groupCallIndexChanged)
            {
                result.Add(groupCallIndexParam);
                return false;
            }
            if (!callMessageTypeChanged)
            {
                result.Add(callMessageTypeParam);
                return false;
            }
            if (callMessageTypeParam.Value == _messageCallTypeValue && !textMessageChanged)
            {
                result.Add(textMessageParam);
                return false;
            }
            if (callMessageTypeParam.Value == _statusCallTypeValue && !statusMessageChanged)
            {
                result.Add(statusMessageParam);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Shares its tail with the other two helpers: the call message type must be set, then type
        /// "1" needs a text message and "2" a status message. Any other type ends the checks.
        /// </summary>
        private bool CheckExternalNum(bool externalNumChanged, ParamBase externalNumParam, bool callMessageTypeChanged, ParamBase callMessageTypeParam, bool textMessageChanged, ParamBase textMessageParam, bool statusMessageChanged, ParamBase statusMessageParam, List<ParamBase> result)
        {
            if (!externalNumChanged)
            {
                result.Add(externalNumParam);
                return false;
            }
            if (!callMessageTypeChanged)
            {
                result.Add(callMessageTypeParam);
                return false;
            }
            if (callMessageTypeParam.Value == _messageCallTypeValue && !textMessageChanged)
            {
                result.Add(textMessageParam);
                return false;
            }
            if (callMessageTypeParam.Value == _statusCallTypeValue && !statusMessageChanged)
            {
                result.Add(statusMessageParam);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Private call variant: the private contact ID must be set before the call message checks.
        /// </summary>
        private bool CheckPrivateCallIdValid(bool privateContactIdChanged, ParamBase privateContactIdParam, bool callMessageTypeChanged, ParamBase callMessageTypeParam, bool textMessageChanged, ParamBase textMessageParam, bool statusMessageChanged, ParamBase statusMessageParam, List<ParamBase> result)
        {
            if (!privateContactIdChanged)
            {
                result.Add(privateContactIdParam);
                return false;
            }
            if (!callMessageTypeChanged)
            {
                result.Add(callMessageTypeParam);
                return false;
            }
            if (callMessageTypeParam.Value == _messageCallTypeValue && !textMessageChanged)
            {
                result.Add(textMessageParam);
                return false;
            }
            if (callMessageTypeParam.Value == _statusCallTypeValue && !statusMessageChanged)
            {
                result.Add(statusMessageParam);
                return false;
            }
            return true;
        }

        private void SetSuccessValidResult(ParamBase pb)
        {
            pb.SetValidateResult(ErrorTypeEnum.Success);
        }
        #endregion
    }
}
