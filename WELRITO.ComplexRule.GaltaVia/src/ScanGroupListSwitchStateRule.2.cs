/*
 * Rule 2028 for MT products decides whether the scan-group switch list parameter is editable,
 * based on two initiative params: the group attachment switch and the group attachment version.
 * When the version value equals _calviriaModeValueIndex, which holds the int default 0, the list
 * is enabled only while the switch value is "1". For any other version the list is set to "1" and
 * disabled. The passive parameter is returned whenever all three params are present.
 */
using System.Collections.Generic;
using System.Linq;

using WELRITO.Data;
using WELRITO.Config;
using CommonBase.BaseDefine;
using WELRITO.Data.BusinessData;
using DBService.Common.EnumsDefine;
using G2CPS.DBService.Config;
using WELRITO.DataBaseService;

namespace WELRITO.ComplexRule
{
    internal class ScanGroupListSwitchStateRule : ComlpexRuleBase
    {
        private readonly int _groupAttachmentSwitchParamId = 2833;
        private readonly int _groupAttachmentVersionParamId = 442;
        private readonly int _scanGroupSwitchListParamId = 2835;
        private readonly int _calviriaModeValueIndex;
        private readonly int _switchOpenValueIndex = 1;

        public override int GetLinkType()
        {
            return 2028;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.MT;
        }

        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null || passivityParamBases == null || relation == null || !initiativeParamBases.Any() || !passivityParamBases.Any())
            {
                return null;
            }

            // The switch and version params must both be among the initiative params, and the list
            // param among the passive ones, or nothing is returned.
            if (!initiativeParamBases.Any(p => p.Id.Equals(_groupAttachmentSwitchParamId)))
            {
                return null;
            }

            if (!initiativeParamBases.Any(p => p.Id.Equals(_groupAttachmentVersionParamId)))
            {
                return null;
            }

            if (!passivityParamBases.Any(p => p.Id.Equals(_scanGroupSwitchListParamId)))
            {
                return null;
            }

            var groupAttachmentSwitchParam = initiativeParamBases.FirstOrDefault(p => p.Id.Equals(_groupAttachmentSwitchParamId));
            var groupAttachmentVersionParam = initiativeParamBases.FirstOrDefault(p => p.Id.Equals(_groupAttachmentVersionParamId));
            var passivityParam = passivityParamBases.FirstOrDefault(p => p.Id.Equals(_scanGroupSwitchListParamId));
            // Values are compared as strings, so a version of "0" matches but "00" does not.
            if (groupAttachmentVersionParam.Value.Equals(_calviriaModeValueIndex.ToString()))
            {
                if (groupAttachmentSwitchParam.Value.Equals(_switchOpenValueIndex.ToString()))
                {
                    passivityParam.Enable = true;
                }
                else
                {
                    passivityParam.Enable = false;
                }
            }
            else
            {
                // In this branch the list value is written first and then editing is turned off.
                if (!groupAttachmentVersionParam.Value.Equals(_calviriaModeValueIndex.ToString()))
                {
                    passivityParam.SetRamValue(_switchOpenValueIndex.ToString(), false);
                }
                passivityParam.Enable = false;
            }
            return new List<ParamBase> { passivityParam };
        }
    }
}
