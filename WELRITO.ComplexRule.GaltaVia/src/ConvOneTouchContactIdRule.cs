/*
 * Reacts to edits of an existing table row on G2048 products. When the index-0 initiative value is
 * "0" or "1", the index-0 passive param becomes a contact-id combo box with a private or group
 * dial id type. Its UI value is then reset to the default that ParamBaseHelper derives from it.
 * Any other source, an Add operation or any other value leaves the params untouched.
 */
using WELRITO.Config;
using WELRITO.Data.BusinessData;
using WELRITO.Data.DialService;
using WELRITO.Data.Helpers;
using System.Collections.Generic;
using CommonBase.BaseDefine;

namespace WELRITO.ComplexRule
{
    public class ConvOneTouchContactIdRule : ComlpexRuleBase
    {
        private const string _contactTypePrivateCallValue = "0";
        private const string _contactTypeGroupCallValue = "1";

        public override int GetLinkType()
        {
            return (int)LinkType.ConvOneTouchDialRule;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.G2048;
        }

        protected override ICollection<Data.BusinessData.ParamBase> AppliedPassivityParamRule(ICollection<Data.BusinessData.ParamBase> initiativeParamBases, ICollection<Data.BusinessData.ParamBase> passivityParamBases, Config.ComplexLink relation, CommonBase.BaseDefine.BaseSourceArgs args, Data.BusinessData.TemplateBase template = null)
        {
            // template must be non-null even though this method never reads it.
            if (initiativeParamBases == null || passivityParamBases == null || template == null || args == null
                || relation == null) return null;

            //列表值改变触发此规则
            if (args.Source != UpdateSource.RowValueChanged) return null;
            var rowArgs = args as RowValueChangedArgs;
            // Rows being added are skipped, and so is a RowValueChanged source whose args are not
            // RowValueChangedArgs.
            if (rowArgs == null || rowArgs.Operate == RowValueChangedOperate.Add)
            {
                return null;
            }

            var initiativePb = GetInitiativePbByRelationIndex(relation, initiativeParamBases, 0);
            var passivityPa = GetPassivityPbByRelationIndex(relation, passivityParamBases, 0);

            if (_contactTypePrivateCallValue == initiativePb.Value || _contactTypeGroupCallValue == initiativePb.Value)
            {
                passivityPa.UiType = ParamUiType.ComboBoxContactId;
                if (_contactTypePrivateCallValue == initiativePb.Value)
                {
                    passivityPa.DialIdType = DialIdType.Private;
                }
                else if (_contactTypeGroupCallValue == initiativePb.Value)
                {
                    passivityPa.DialIdType = DialIdType.Group;
                }
                // The UI value is replaced every time, so any earlier contact choice is discarded.
                string defaultValue = ParamBaseHelper.GetDefaultUiValueByRamValue(passivityPa);
                passivityPa.UiValue = defaultValue;

            }
            
            // The whole passive collection is returned even when no value matched.
            return passivityParamBases;
        }
    }
}
