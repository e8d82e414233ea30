/*
 * Implements a G2 link rule that fits two dependent parameters to the network type chosen by the
 * controlling parameter. CalculateRulePattern records in _isBigToSmall whether the changed value
 * sorts above the current one. AppliedPassivityParamRule maps the controlling integer 0 to 3 onto
 * a pair of limits (3/512, 5/128, 8/16 or 10/4), clamps one parameter's UI value according to the
 * flag, sets both ranges, then calls ReSetRange on each. The flag is instance state, so each
 * application uses whatever the latest CalculateRulePattern call left.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.Config;
using WELRITO.Data.BusinessData;
using CommonBase.BaseDefine;

namespace WELRITO.ComplexRule
{
    public class NetworkTypeSwitchRule : ComlpexRuleBase
    {
        /// <summary>
        /// 是否大环境 到小环境切换
        /// </summary>
        private bool _isBigToSmall;

        /// <summary>
        /// The values follow declaration order, Tiny = 0 through Huge = 3, matching the integer
        /// parsed from the controlling parameter.
        /// </summary>
        private enum NetworkTypeEnum
        {
            Tiny,
            Small,
            Large,
            Huge,
        }

        public override int GetLinkType()
        {
            return (int)G2ComplexLinkType.NETWORKTYPESWITCH;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.G2;
        }

        /// <summary>
        /// 计算是什么类型,大环境滑向小环境 true ,反之 false
        /// </summary>
        public override void CalculateRulePattern(ComplexLink relation, ValueChangedArgs e)
        {
           
            // Without change arguments the flag falls back to false, so ChangeValue clamps the
            // network ID parameter.
            if (e == null)
            {
                _isBigToSmall = false;
                return;
            }
            // This compares strings, not numbers. A ChangedValue of "3" against a current value of
            // "1" gives a positive result, so the flag becomes true.
            _isBigToSmall = string.Compare(e.ChangedValue, e.CurrentParamBase.Value) > 0;
        }

        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases,
            ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null || passivityParamBases == null || relation == null || !initiativeParamBases.Any() ||
               !passivityParamBases.Any())
                return null;

            var initiative = initiativeParamBases.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 0).ParamId);
            var passivityIndex0 = passivityParamBases.FirstOrDefault(x =>x.Id == relation.PassivityParamCollection.FirstOrDefault(e => e.Index == 0).ParamId);
            var passivity = passivityParamBases.FirstOrDefault(x =>x.Id == relation.PassivityParamCollection.FirstOrDefault(e => e.Index == 1).ParamId);
            int intValue;
            var convertResult = int.TryParse(initiative.Value.ToString(),out intValue); //当前环境参数值
            // A non-numeric controlling value returns the collection without touching any values
            // or ranges.
            if (!convertResult)
            {
                return passivityParamBases;
            }
            // An integer outside 0 to 3 casts to an unnamed enum value and falls through to
            // default. No clamping or range change happens, but ReSetRange below still runs.
            switch ((NetworkTypeEnum)intValue)
            {
                case NetworkTypeEnum.Tiny:
                    // Clamping runs before the new ranges are set. For example, with the flag
                    // false, a network ID UI value of "600" becomes "512".
                    ChangeValue(passivityIndex0,3,passivity,512);
                    SetParamBaseRangeService(passivityIndex0,GetRangeString(0,3));
                    // This yields "RAM:[0,511],UI:[1,512],Step:1", so the UI bounds sit one above
                    // the RAM bounds.
                    SetParamBaseRangeService(passivity,GetRangeString(0,(512-1),1.ToString(),512.ToString()));
                    break;
                case NetworkTypeEnum.Small:
                    ChangeValue(passivityIndex0, 5, passivity, 128);
                    SetParamBaseRangeService(passivityIndex0, GetRangeString(0, 5));
                    SetParamBaseRangeService(passivity, GetRangeString(0, (128 - 1), 1.ToString(), 128.ToString()));
                    break;
                case NetworkTypeEnum.Large:
                    ChangeValue(passivityIndex0, 8, passivity, 16);
                    SetParamBaseRangeService(passivityIndex0, GetRangeString(0, 8));
                    SetParamBaseRangeService(passivity, GetRangeString(0, (16 - 1), 1.ToString(), 16.ToString()));
                    break;
                case NetworkTypeEnum.Huge:
                    ChangeValue(passivityIndex0, 10, passivity, 4);
                    SetParamBaseRangeService(passivityIndex0, GetRangeString(0, 10));
                    SetParamBaseRangeService(passivity, GetRangeString(0, (4 - 1), 1.ToString(), 4.ToString()));
                    break;
                        default:
                     break;
            }
            passivityIndex0.ReSetRange();
            passivity.ReSetRange();
           
            return passivityParamBases; 
        }

        /// <summary>
        /// 只改变UiValue,不要改变Value
        /// </summary>
        /// <param name="lengthOfAreaParam">被动方参数</param>
        /// <param name="lengthOfAreaParamValue">值</param>
        /// <param name="networkID">被动方参数</param>
        /// <param name="networkIDValue">值</param>
        private void ChangeValue(ParamBase lengthOfAreaParam,int lengthOfAreaParamValue,ParamBase networkID,int networkIDValue)
        {
            // Only one parameter is clamped per call: false clamps networkID to networkIDValue,
            // and true clamps lengthOfAreaParam to lengthOfAreaParamValue. Values can only be
            // lowered, never raised, and unparsable UI values are left as they are.
            if (!_isBigToSmall)
            {
                int intValue;
                bool convertResult = int.TryParse(networkID.UiValue, out intValue);
                if (convertResult)
                {
                    networkID.UiValue = (intValue > networkIDValue ? networkIDValue : intValue).ToString();
                }
                
            }
            else
            {
                int intValue;
                bool convertResult = int.TryParse(lengthOfAreaParam.UiValue, out intValue);
                if (convertResult)
                {
                    lengthOfAreaParam.UiValue = (intValue > lengthOfAreaParamValue ? lengthOfAreaParamValue : intValue).ToString();
                }
            }
        }

        private void ChangeUiValue(ParamBase paramBase,string uiValue)
        {
            paramBase.UiValue = uiValue;
        }
        /// <summary>
        /// <param name="paramBase">参数</param>
        /// <param name="range">范围字符串, 为 null 时不设置</param>
        /// </summary>
        private void SetParamBaseRangeService(ParamBase paramBase,string range)
        {
            // A null parameter or a null range is skipped without effect.
            if (paramBase == null || range == null)
            {
                return;
            }
          
            paramBase.SetRange(range,true);
        }

        /// <summary>
        /// 生成范围字符串, 未给出UI范围时与RAM范围相同
        /// </summary>
        private string GetRangeString(int min,int max,string uiMin = null,string uiMax = null)
        {
            // If either UI bound is missing, both UI bounds repeat the RAM ones, so
            // GetRangeString(0, 3) gives "RAM:[0,3],UI:[0,3],Step:1".
            if (uiMin == null || uiMax == null)
            {
                return string.Format("RAM:[{0},{1}],UI:[{2},{3}],Step:1", min, max,min,max);
            }
           return string.Format("RAM:[{0},{1}],UI:[{2},{3}],Step:1", min, max, uiMin, uiMax);
        }
    }
}
