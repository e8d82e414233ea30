/*
 * Copies receive-side parameter values to their transmit-side partners within one table row, for
 * Air link type 20146, when a RowChangedArgs tagged "CopyValue" arrives. Two id maps drive it: the
 * D pairs copy the raw Value, and the A pairs copy the displayed value. For an A pair of two combo
 * boxes, the range, format and input pattern are copied as well. Each changed pair is collected,
 * replayed through ComplexLinkService as row value changes, and returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommonBase.BaseDefine;
using WELRITO.Config;
using WELRITO.Data.BusinessData;

namespace WELRITO.ComplexRule.LinkRule.IXSANIX.DigitalChannelRelationRule
{
    public class RxMsgCopyToTxMsgRule : ComlpexRuleBase
    {
        /// <summary>
        /// 获取联动类型
        /// </summary>
        /// <returns></returns>
        public override int GetLinkType() => 20146;
        /// <summary>
        /// 获取通道产品类型
        /// </summary>
        /// <returns></returns>
        public override LinkProductType GetProdcutType() => LinkProductType.Air;
        /// <summary>
        /// Called when [filter complex link relation].
        /// </summary>
        /// <param name="initiativeParamBases">The initiative param bases.</param>
        /// <param name="passivityParamBases">The passivity param bases.</param>
        /// <param name="relation">The relation.</param>
        /// <param name="args">The args.</param>
        /// <param name="template">模板</param>
        /// <returns></returns>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases,
                                                                       ICollection<ParamBase> passivityParamBases,
                                                                       ComplexLink relation,
                                                                       BaseSourceArgs args, TemplateBase template = null)
        {
            var list = new List<ParamBase>();

            //判断前置条件
            if (initiativeParamBases == null || passivityParamBases == null || relation == null ||
                !initiativeParamBases.Any() || !passivityParamBases.Any() || args == null)
            {
                return null;
            }

            // Only row-level events carry CurrentRow and Tag, so every other args type returns
            // null here.
            if (!(args is RowChangedArgs rowChangeArg))
            {
                return null;
            }


            // Convert.ToString turns a null Tag into an empty string, so an untagged event returns
            // null instead of throwing.
            if (Convert.ToString(rowChangeArg.Tag) != "CopyValue") {
                return null;
            }
            RowItemParam rowParam = rowChangeArg.CurrentRow;

            // Raw copy: for example, the value of param 7 is written to param 8. A pair is skipped
            // if either param is missing from the row.
            foreach (var quickId in D_RxPbIds)
            {
                var rxPb = rowParam.GetParamByParamId(quickId);
                if (D_RxTxPbDic.ContainsKey(quickId)) {
                    var txPb = rowParam.GetParamByParamId(D_RxTxPbDic[quickId]);
                    if (rxPb != null && txPb != null) {
                        txPb.Value = rxPb.Value;
                        list.Add(txPb);
                        list.Add(rxPb);
                    }
                }
              
            }
            foreach (var quickId in A_RxPbIds)
            {
                var rxPb = rowParam.GetParamByParamId(quickId);
                if (A_RxTxPbDic.ContainsKey(quickId))
                {
                    var txPb = rowParam.GetParamByParamId(A_RxTxPbDic[quickId]);
                    if (rxPb != null && txPb != null)
                    {
                        // When both sides are combo boxes, the transmit side is rebuilt from the
                        // receive side's range before the value is set, so the copied UI value is
                        // among its choices.
                        if (rxPb.UiType == ParamUiType.ComboBox && txPb.UiType == ParamUiType.ComboBox) {
                            var dict = rxPb.CollectionRange.Values;
                            // The first range entry decides the pattern: display text containing
                            // "." selects the decimal pattern, otherwise digits only.
                            var regex = dict.FirstOrDefault().Value.Contains(".") ? @"0.1" : "1";
                            txPb.UiValueFormatInfo = rxPb.UiValueFormatInfo;
                            txPb.IsShowPointValueRange = false;
                            txPb.RegexString = regex == "0.1" ? @"^(\.\d+|\d+(\.\d*)?)$" : @"^\d+$";
                            txPb.IncreaseRangeDatas = rxPb.IncreaseRangeDatas;
                            txPb.ReSetRange();
                            txPb.SetRange(dict, true);
                        }
                        
                        // The display value is copied here rather than Value, unlike the D pairs.
                        txPb.SetUIValue(rxPb.UiValue);
                        list.Add(txPb);
                        list.Add(rxPb);
                    }
                }

            }
            //处理完，模拟改值，看看做的对不
            list.ForEach(pb => {
              
                // Both members of every pair are in list, so each pair raises two replayed
                // RowValueChangedArgs, transmit first. This lets rules bound to these params react
                // as if the values had been edited in the row.
                ComplexLinkService.Instance.TryAppliedLink(template, new RowValueChangedArgs(rowChangeArg.CurrentRow, pb.Id, pb.Value, rowChangeArg.CurrentTable, false));
            });

            return list;
        }

        #region 参数

        /// <summary>
        /// Receive param ids whose raw Value is copied; each needs an entry in D_RxTxPbDic naming
        /// its transmit param.
        /// </summary>
        private List<int> D_RxPbIds = new List<int> { 7 };
        private Dictionary<int, int> D_RxTxPbDic = new Dictionary<int, int>() {
            { 7, 8 },
        };

        /// <summary>
        /// Receive ids copied by UI value, mapped 84 to 85, 88 to 91 and 86 to 89. The list order
        /// sets the order of the returned parameters.
        /// </summary>
        private List<int> A_RxPbIds = new List<int> { 84, 88,86};
        private Dictionary<int, int> A_RxTxPbDic = new Dictionary<int, int>() {
            { 84, 85 },
            { 88, 91 },
            {86,89 }
        };
        #endregion
    }
}
