/*
 * Adjusts a contact ID passive parameter from a contact type active parameter when a row is
 * loaded. A private or group contact type turns the contact ID into a contact-call field with the
 * matching dial ID type and refreshes its displayed value. Any other contact type, an added row, a
 * non-load update or missing input leaves it alone.
 */
using System.Collections.Generic;
using WELRITO.Data.BusinessData;
using WELRITO.Config;
using CommonBase.BaseDefine;
using WELRITO.Data.Helpers;

namespace WELRITO.ComplexRule
{
    /// <summary>
    /// 手动添加一键呼叫临时联系人ID规则
    /// </summary>
    public class TrunkOneTouchContactIdRule : ComlpexRuleBase
    {
        /// <summary>
        /// These are the contact type values this rule reacts to: "0" maps the contact ID to
        /// SubscriberId and "1" maps it to GroupId.
        /// </summary>
        private const string _contactTypePrivateCallValue = "0";
        private const string _contactTypeGroupCallValue = "1";
        public override int GetLinkType()
        {
            return (int)LinkType.TrunkOneTouchContactIdRule;
        }
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.Trunking;
        }

        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases,
            ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null || passivityParamBases == null || template == null || args == null || relation == null)
            {
                return null;
            }
            // The rule only runs for loaded data; every other update source returns null, so the
            // passive parameters are left as they are.
            if (args.Source != UpdateSource.Load)
            {
                return null;
            }
            // Args that are not row-change args, or that describe adding a row, also return null.
            RowValueChangedArgs rowChangedArgs = args as RowValueChangedArgs;
            if (rowChangedArgs == null || rowChangedArgs.Operate == RowValueChangedOperate.Add)
            {
                return null;
            }
            //联系人类型主动参数
            ParamBase contactType = base.GetInitiativePbByRelationIndex(relation, initiativeParamBases, 0);

            //被动参数为联系人Id
            ParamBase contactId = base.GetPassivityPbByRelationIndex(relation, passivityParamBases, 0);

            if (_contactTypePrivateCallValue == contactType.Value
                || _contactTypeGroupCallValue == contactType.Value)
            {
                contactId.UiType = ParamUiType.ContactIdCall;
                if (_contactTypePrivateCallValue == contactType.Value)
                {
                    contactId.DialIdType = WELRITO.Data.DialService.DialIdType.SubscriberId;
                }
                else if (_contactTypeGroupCallValue == contactType.Value)
                {
                    contactId.DialIdType = WELRITO.Data.DialService.DialIdType.GroupId;
                }
                // The helper is called after UiType and DialIdType are set, so it sees the updated
                // parameter; its result replaces the contact ID's UiValue.
                string defaultValue = WELRITO.Data.Helpers.ParamBaseHelper.GetDefaultUiValueByRamValue(contactId);
                contactId.UiValue = defaultValue;
            }
            // The same collection is returned, with contactId changed in place.
            return passivityParamBases;
        }
    }
}
