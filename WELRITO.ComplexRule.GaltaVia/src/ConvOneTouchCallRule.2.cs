using System.Collections.Generic;
using CommonBase.BaseDefine;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.Data.Helpers;

namespace WELRITO.ComplexRule
{
    /// <summary>
    /// Convensional One Touch Call Rule
    /// </summary>
    public class ConvOneTouchCallRule : ComlpexRuleBase
    {
        /// <summary>
        /// "255" marks an unset call type or contact type, and "0" an unset contact ID.
        /// </summary>
        private const string _callTypeDefaultValue = "255";
        private const string _contactTypeDefaultValue = "255";

        private const string _contactIdDefaultValue = "0";
        // v1.70 must call when call type is message
        private const string _messageCallTypeValue = "1";

        public override int GetLinkType()
        {
            return 2033;
        }

        /// <summary>
        /// 所属产品类型
        /// </summary>
        /// <returns></returns>
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.Conventional_one_key_dial;
        }

        /// <summary>
        /// 当是关联的被动项，被发起项发生变化的规则
        /// the relationship of contact type, call type and contact ID
        /// </summary>
        /// <param name="initiativeParamBases">发起项参数集合（Items外部定义必选项）</param>
        /// <param name="passivityParamBases">被动项参数集合（Items外部定义必选项）</param>
        /// <param name="relation">上下文关系</param>
        /// <param name="args">Item发生变化的参数</param>
        /// <param name="template"></param>
        /// <returns>被动项参数（一个或多个，有匹配关系）null表示无修改直接使用原被动项参数</returns>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases,
            ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null || passivityParamBases == null || template == null || args == null || relation == null)
            {
                return null;
            }

            // The returned list holds the fields that must be filled in; an empty list means
            // nothing is flagged.
            var result = new List<ParamBase>();

            // callType in RelationIndex 0, contactType in RelationIndex 1
            var callTypeParam = GetInitiativePbByRelationIndex(relation, initiativeParamBases, 0);
            var contactTypeParam = GetInitiativePbByRelationIndex(relation, initiativeParamBases, 1);
            var contactIdParam = GetInitiativePbByRelationIndex(relation, initiativeParamBases, 2);
            var messageData = GetInitiativePbByRelationIndex(relation, initiativeParamBases, 3);

            bool isContactTypeSet = contactTypeParam.Value != _contactTypeDefaultValue;
            bool isCallTypeSet = callTypeParam.Value != _callTypeDefaultValue;
            bool isContactIdSet = contactIdParam.Value != _contactIdDefaultValue;

            // relationship of call type and contact ID
            if (isCallTypeSet && !isContactIdSet)
            {
                result.Add(contactIdParam);
                return result;
            }

            // relationship of contact type and contact ID
            if (isContactIdSet && !isContactTypeSet)
            {
                result.Add(contactTypeParam);
                return result;
            }

            // relationship of call type and contact ID and message data
            if (isContactTypeSet == isCallTypeSet)
            {
                bool isMessageDataSet = !string.IsNullOrWhiteSpace(messageData.Value);

                // v1.70 must call one touch message data, when calltype is 1
                if (contactTypeParam.Value.Equals(_messageCallTypeValue))
                {
                    if (!isMessageDataSet)
                    {
                        result.Add(messageData);
                        return result;
                    }

                    return result;
                }

                return result;
            }

            // relationship of call type and contact type
            result.Add(callTypeParam);

            return result;
        }
    }
}
