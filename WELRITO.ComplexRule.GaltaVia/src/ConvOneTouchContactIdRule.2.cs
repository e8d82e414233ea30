/*
 * Links a one-touch-call contact type to its contact ID parameter. When an existing row's value is
 * edited, a contact type of private (0) or group (1) switches the contact ID to the one-touch-call
 * contact ID UI, sets its dial ID type and refreshes its displayed value.
 */
using System.Collections.Generic;
using CommonBase.BaseDefine;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.Data.DialService;
using WELRITO.Data.Factory;
using WELRITO.Data.Global;
using WELRITO.Data.Helpers;

// ReSharper disable once CheckNamespace
namespace WELRITO.ComplexRule
{
    /// <summary>
    /// 传统产品一键拨打：号码类型和号码参数的联动规则
    /// </summary>
    public class ConvOneTouchContactIdRule : ComlpexRuleBase
    {   
        public override int GetLinkType()
        {
            return 2040;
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
	    /// These are the only contact type codes this rule reacts to; any other contact type leaves
	    /// the contact ID as it is.
	    /// </summary>
	    private const string _contactTypePrivateCallValue = "0";
		private const string _contactTypeGroupCallValue = "1";

        /// <summary>
        /// 号码类型会影响UI类型（私人号码对应私人号码UI，组呼号码对应组呼号码UI）
        /// 号码类型会影响上限
        /// </summary>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null || passivityParamBases == null || template == null || args == null || relation == null)
            {
                return null;
	        }

	        // Only row value edits drive this rule; any other update source returns null, so the
	        // passive parameters are used as they are.
	        if (args.Source != UpdateSource.RowValueChangedArgs)
	        {
	            return null;
	        }

	        RowValueChangedArgs arg = args as RowValueChangedArgs;
	        // Newly added rows are skipped too, so the rule acts only when an existing row
	        // changes.
	        if (arg == null || arg.Operate == RowValueChangedOperate.Add)
	        {
	            return null;
	        }

            // The contact type is the first initiative item and the contact ID is the first
            // passive item of the link.
            var contactTypeParam = GetInitiativePbByRelationIndex(relation, initiativeParamBases, 0);
            var contactIdParam = GetPassivityPbByRelationIndex(relation, passivityParamBases, 0);

	        if (_contactTypePrivateCallValue == contactTypeParam.Value
				|| _contactTypeGroupCallValue == contactTypeParam.Value)
	        {
	            // Both codes get the same UI type; only the dial ID type differs, private voice
	            // for 0 and group for 1.
	            contactIdParam.UiType = ParamUiType.OnetouchcallAgreementforcontactid;
	            if (_contactTypePrivateCallValue == contactTypeParam.Value)
	            {
	                contactIdParam.DialIdType = DialIdType.PrivateVoice;
	            }
	            else if (_contactTypeGroupCallValue == contactTypeParam.Value)
	            {
                    contactIdParam.DialIdType = DialIdType.Group;
	            }

	            // 联动变化UI后需要设置上限
                string defaultId = ParamBaseHelper.GetDefaultUiValueByRamValue(contactIdParam);
                // The UI value is derived again from the unchanged RAM value, so the display
                // follows the new UI and dial ID type.
                contactIdParam.UiValue = defaultId;
	        }

            // The whole passive collection is returned whether or not it changed, including when
            // the contact type is some other value.
            return passivityParamBases;
        }
    }
}
