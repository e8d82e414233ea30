/*
 * Resizes an area-length parameter and a network ID parameter to match the network type picked in
 * the initiative parameter. CalculateRulePattern stores in _isBigToSmall whether the new value
 * sorts above the current one, and AppliedPassivityParamRule reads that flag through ChangeValue,
 * so the direction comes from the last CalculateRulePattern call. For each type, one value is
 * clamped to its new cap, both ranges are replaced, and both parameters then re-apply their
 * ranges.
 */
using System.Collections.Generic;
using System.Linq;
using CommonBase.BaseDefine;
using WELRITO.Config;
using WELRITO.Data.BusinessData;

namespace WELRITO.ComplexRule
{
    public class NetworkTypeSwitchRule : ComlpexRuleBase
    {
        private bool _isBigToSmall;

        public override int GetLinkType()
        {
            return 3015;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.BEP_TRBO;
        }

        public override void CalculateRulePattern(ComplexLink relation, ValueChangedArgs e)
        {
            if (e == null)
            {
                _isBigToSmall = false;
                return;
            }

            // string.Compare is a text comparison, which follows numeric order for single-digit
            // values. For example, ChangedValue "2" against Value "1" gives true, "0" against "3"
            // gives false, and equal values give false.
            _isBigToSmall = string.Compare(e.ChangedValue, e.CurrentParamBase.Value) > 0;

        }

        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, 
            ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null
                || passivityParamBases == null
                || relation == null
                || !initiativeParamBases.Any() || !passivityParamBases.Any()) return null;


            var sourceNetType = initiativeParamBases.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 0).ParamId);
            var targetLengthOfArea = passivityParamBases.FirstOrDefault(x => x.Id == relation.PassivityParamCollection.FirstOrDefault(e => e.Index == 0).ParamId);
            var targetNetworkID = passivityParamBases.FirstOrDefault(x => x.Id == relation.PassivityParamCollection.FirstOrDefault(e => e.Index == 1).ParamId);

            int t;
            // A non-integer type returns without touching ranges, while an integer outside 0 to 3
            // matches no case but still reaches ReSetRange.
            if (!int.TryParse(sourceNetType.Value.ToString(), out t)) return passivityParamBases;


            // Larger types allow a longer area (3, 5, 8, 10) and fewer network IDs (512, 128, 16,
            // 4). Network ID ranges hold 0 to N-1 in RAM and show 1 to N in the UI.
            switch ((NetworkTypeEnum)t)
            {
                case NetworkTypeEnum.Tiny:
                    ChangeValue(targetLengthOfArea, 3, targetNetworkID, 512);
                    SetParamBaseRangeService(targetLengthOfArea, GetRangeString(0, 3));
                    SetParamBaseRangeService(targetNetworkID, GetRangeString(0, 511, "1", "512"));

                    break;
                case NetworkTypeEnum.Small:
                    ChangeValue(targetLengthOfArea, 5, targetNetworkID, 128);
                    SetParamBaseRangeService(targetLengthOfArea, GetRangeString(0, 5));
                    SetParamBaseRangeService(targetNetworkID, GetRangeString(0, 127, "1", "128"));
                    break;
                case NetworkTypeEnum.Large:
                    ChangeValue(targetLengthOfArea, 8, targetNetworkID,16);
                    SetParamBaseRangeService(targetLengthOfArea, GetRangeString(0, 8));
                    SetParamBaseRangeService(targetNetworkID, GetRangeString(0, 15, "1", "16"));

                    break;
                case NetworkTypeEnum.Huge:
                    ChangeValue(targetLengthOfArea, 10, targetNetworkID, 4);
                    SetParamBaseRangeService(targetLengthOfArea, GetRangeString(0, 10));
                    SetParamBaseRangeService(targetNetworkID, GetRangeString(0, 3, "1", "4"));
                    break;
            }

            targetLengthOfArea.ReSetRange();
            targetNetworkID.ReSetRange();

            return passivityParamBases;
        }

        /// <summary>
        /// Clamps only one of the two UI values: the area length when _isBigToSmall is set, and the
        /// network ID otherwise. For example, for the Small type with the flag false, a network ID
        /// UI of "300" becomes "128" while "90" is kept. A non-numeric UiValue is left alone.
        /// </summary>
        private void ChangeValue(ParamBase lengthOfAreaParam, int lengthOfAreaParamValue, ParamBase networkID, int networkIDValue) {
            if (_isBigToSmall)
            {
                int t;
                if (int.TryParse(lengthOfAreaParam.UiValue, out t))
                {
                    lengthOfAreaParam.UiValue = (t > lengthOfAreaParamValue ? lengthOfAreaParamValue : t).ToString();
                }
            }
            else
            {
                int t;
                if (int.TryParse(networkID.UiValue, out t))
                {
                    networkID.UiValue = (t > networkIDValue ? networkIDValue : t).ToString();
                }
            }
        }


        private void ChangeUiValue(ParamBase paramBase, string uiValue)
        {
            paramBase.UiValue = uiValue;
        }

        private void SetParamBaseRangeService(ParamBase paramBase, string range)
        {
            if (paramBase == null || range == null) return;
            paramBase.SetRange(range, true);
        }
        /// <summary>
        /// GetRangeString(0, 511, "1", "512") gives "RAM:[0,511],UI:[1,512],Step:1". If either UI
        /// bound is null, both UI bounds copy the RAM bounds.
        /// </summary>
        private string GetRangeString(int min, int max, string uiMin = null, string uiMax = null)
        {
            if (uiMin == null || uiMax == null)
                return string.Format("RAM:[{0},{1}],UI:[{2},{3}],Step:1", min, max, min, max);
            return string.Format("RAM:[{0},{1}],UI:[{2},{3}],Step:1", min, max, uiMin, uiMax);
        }


        /// <summary>
        /// Declaration order gives Tiny to Huge the values 0 to 3 that the parsed type is cast to.
        /// </summary>
        private enum NetworkTypeEnum
        {
            Tiny,
            Small,
            Large,
            Huge
        }
    }
}
