/*
 * For the 800M product (link type 3032), this rule reacts to edits of a contact-type value and
 * reconfigures the linked contact-ID parameter. The value "0" marks it as a private call and "1"
 * as a group call. Each time, its UI type becomes the contact-ID modal and its UI value is
 * recomputed. Row additions and other update sources are ignored.
 */
using System.Collections.Generic;
using WELRITO.ComplexRule.LinkRuleBase;
using WELRITO.Data.BusinessData;
using CommonBase.BaseDefine;
using WELRITO.Data.DialService;
using WELRITO.Data.Helpers;

namespace WELRITO.ComplexRule
{
    public class TrunkOneTouchContactIdRule : ComlpexRuleBase
    {
        /// <summary>
        /// These are raw contact-type values, compared as strings against the initiative parameter
        /// at relation index 0.
        /// </summary>
        private const string _contactTypePrivateCallValue = @"0";
        private const string _contactTypeGroupCallValue = @"1";

        public override int GetLinkType()
        {
            return 3032;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType._800M;
        }

        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null || passivityParamBases == null || template == null || args == null || relation == null)
            {
                return null;
            }

            if (args.Source != UpdateSource.ValueProxyUpdate)
            {
                return null;
            }

            var argsValueChanged = args as RowValueChangedArgs;
            // Only value-proxy row changes continue, and added rows are excluded. Any other
            // RowValueChangedArgs operation applies the rule.
            if (argsValueChanged == null || argsValueChanged.Operate == RowValueChangedOperate.AddRow)
            {
                return null;
            }
            var initiativeParam = GetInitiativePbByRelationIndex(relation, initiativeParamBases, 0);
            var  passivityParam = GetPassivityPbByRelationIndex(relation, passivityParamBases, 0);
            // Values other than "0" and "1" leave the passive parameter untouched, yet the
            // collection is still returned, not null.
            if ((_contactTypePrivateCallValue == initiativeParam.Value ) || (_contactTypeGroupCallValue == initiativeParam.Value ) )
            {
                passivityParam.UiType = ParamUiType.TKOTC_ContactIDModal;
                if ((_contactTypePrivateCallValue == initiativeParam.Value ))
                {
                    passivityParam.DialIdType = DialIdType.PrivateCall;
                }
                else if ((_contactTypeGroupCallValue == initiativeParam.Value ))
                {
                    passivityParam.DialIdType = DialIdType.GroupCall;
                }
                // The UI value is taken from ParamBaseHelper.GetDefaultUiValueByRamValue. It is
                // called only after UiType and DialIdType have been assigned on the same
                // parameter.
                string defaultStudyTKOTC = "";
                defaultStudyTKOTC = ParamBaseHelper.GetDefaultUiValueByRamValue(passivityParam);
                passivityParam.UiValue = defaultStudyTKOTC;
            }
            return passivityParamBases;
        }
    }
}
