/*
 * Keeps each channel row's interconnection parameter and scan-list parameter consistent with its
 * receive and transmit frequencies. With no change arguments, it processes every row plus the row
 * template; with a row change, it processes only the changed row. SetValue writes the
 * interconnection value and enabled state, then rebuilds the scan-list choices through GetRange.
 * When the scan-list value changes as a result, linked rules are re-run for that row through
 * ComplexLinkService. The passivity collection is returned whenever a template is given.
 */
using System.Collections.Generic;
using System.Linq;
using CommonBase.BaseDefine;
using DotNet.Language;
using DotNet.Log4Net;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;

namespace WELRITO.ComplexRule.LinkRule.IXSANIX.IXSANIXScanListRule
{
    /// <summary>
    /// 功能描述：信道收发频率相等时，网间联动置为0且不可用；网间联动为0时扫描列表只能选择None、ScanList，否则在收发独立为1时还可选择RoamList。
    ///  相关模块和参数：模块：902，参数id：6648
    /// </summary>
    public class TransferChannelRule : ComlpexRuleBase
    {
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.IXSANIX;
        }

        public override int GetLinkType()
        {
            return 2507;
        }
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases,
            ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args,
            TemplateBase template = null)
        {
            //默认情况下，主设置没有值变化，参数参数对被动参数无任何影响
            if (initiativeParamBases == null || passivityParamBases == null ||
                relation == null || !initiativeParamBases.Any() || !passivityParamBases.Any())
            {
                //没有参与运算的主动参数
                return null;
            }

            // The template is needed both for the block lookups and for re-running linked rules.
            if (template == null)
            {
                return null;
            }

            // All four ids come from relation entries at Index 1 and 2; the Index 0 entries are
            // not used.
            var rxFreId = relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 1).ParamId;
            var txFreId = relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 2).ParamId;
            var ipInterconnectionId = relation.PassivityParamCollection.FirstOrDefault(y => y.Index == 1).ParamId;
            var useScanListId = relation.PassivityParamCollection.FirstOrDefault(y => y.Index == 2).ParamId;
            // Without arguments there is no specific change, so a full pass over the block runs.
            if (args == null)
            {
                int blockId = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1).BlockId;
                var block = BlockDataFactory.Instance.FindBlockData(blockId, template);
                if (block == null)
                {
                    return null;
                }
                // The table's DataTemplate row is appended so that it receives the same treatment
                // as the existing rows.
                var rowParams = new List<RowItemParam>(block.Table.RowParams.ToList()) { block.Table.DataTemplate };
                rowParams.ForEach(row =>
                {
                    DealTransferChannelRule(template, row, rxFreId, txFreId, ipInterconnectionId, useScanListId);
                });
            }
            else if (args is RowValueChangedArgs)//表值发生了变化
            {
                var rva = (args as RowValueChangedArgs);
                var currentRow = rva.CurrentRow;
                DealTransferChannelRule(template, currentRow, rxFreId, txFreId, ipInterconnectionId, useScanListId, args);
            }
            // For argument types other than RowValueChangedArgs, nothing is processed, but the
            // collection is still returned.
            return passivityParamBases;
        }

        private void DealTransferChannelRule(TemplateBase template, RowItemParam row, int rxFreId, int txFreId, int ipInterconnectionId,
            int useScanListId, BaseSourceArgs args = null)
        {
            RowValueChangedArgs rva = null;
            if (args is RowValueChangedArgs)
            {
                rva = args as RowValueChangedArgs;
            }
            var rxFre = row.GetParamByParamId(rxFreId);
            var txFre = row.GetParamByParamId(txFreId);
            var ipInterconnection = row.GetParamByParamId(ipInterconnectionId);
            var useScanList = row.GetParamByParamId(useScanListId);
            // When args is null, the short-circuit keeps the null rva from being dereferenced.
            if (args == null ||
                (rva.ParamId == rxFreId || rva.ParamId == txFreId))//收发频率相等时脱离网间联动,ip interconnection为0
            {
                // The values are compared as strings, so only identical text counts as equal
                // frequencies.
                if (rxFre.Value == txFre.Value)
                {
                    // With equal frequencies, interconnection is forced to "0" and disabled.
                    SetValue(template, row, ipInterconnection, useScanList, "0", false);
                }
                else//收发频率不相等时，如果原先为网间联动，则不变
                {
                    // Only a disabled interconnection, or one already at "0", is reset to an
                    // enabled "0". An enabled non-zero value stays as it is. For example, after
                    // the frequencies diverge again, a row previously disabled at "0" becomes
                    // enabled at "0".
                    if (!ipInterconnection.Enable || (ipInterconnection.Enable && ipInterconnection.Value == "0"))
                    {
                        SetValue(template, row, ipInterconnection, useScanList, "0");
                    }
                }
            }
            else if (args != null && rva.ParamId == ipInterconnectionId) //网间联动值变化时，按新值设置
            {
                // The newly chosen interconnection value is applied, and the parameter stays
                // enabled.
                SetValue(template, row, ipInterconnection, useScanList, rva.CurrentParamBase.Value);
            }
        }

        private void SetValue(TemplateBase template, RowItemParam currentRow, ParamBase ipInterconnectionPB, ParamBase useScanListPB, string value,bool isEnabled=true)
        {
            ipInterconnectionPB.Value = value;
            ipInterconnectionPB.Enable = isEnabled;
            // The old scan-list value is captured before its range is replaced so the two can be
            // compared afterwards.
            var prv = useScanListPB.Value;
            if (value == "0")
            {
                // With interconnection "0", only None and ScanList are offered. A previous "2" is
                // no longer allowed and falls back to "0"; any other value is kept.
                useScanListPB.SetRange(GetRange(1, template), true);
                if (prv == "2")
                {
                    useScanListPB.SetRamValue("0", false);
                }
                else
                {
                    useScanListPB.SetRamValue(prv, false);
                }
            }
            else
            {
                // With interconnection not "0", the range extends to "2", but GetRange adds
                // RoamList only under its own condition.
                useScanListPB.SetRange(GetRange(2, template), true);
                useScanListPB.SetRamValue(prv, false);
            }

            // If the value moved, for example from "2" to "0", linked rules are re-run with the
            // old value so that dependent parameters follow.
            if (useScanListPB.Value != prv)
            {
                ComplexLinkService.Instance.TryAppliedLink(template,
                    new RowValueChangedArgs(currentRow, useScanListPB.Id, prv)); 
            }
        }
        /// <summary>
        /// Builds a map from value to localized label, with keys from "0" up to maxRamValue. For
        /// example, 1 gives "0" and "1"; 2 also adds "2", but only when the block 902 parameter
        /// reads "1".
        /// </summary>
        private Dictionary<string, string> GetRange(int maxRamValue, TemplateBase template)
        {
            Dictionary<string, string> rangeDic = new Dictionary<string, string>();
            if (maxRamValue >= 0)
            {
                rangeDic.Add("0", LanguagePackage.FindKey("None"));
            }
            if (maxRamValue >= 1)
            {
                rangeDic.Add("1", LanguagePackage.FindKey("ScanList"));
            }
            if (maxRamValue >= 2)
            {
                var block902 = BlockDataFactory.Instance.FindBlockData(902, template);
                var TxRxIndependence = block902.Params.FirstOrDefault(x => x.Id == 6648);//收发独立
                if (TxRxIndependence.Value == "1")//收发独立时才加入roamlist
                {
                    rangeDic.Add("2", LanguagePackage.FindKey("RoamList"));
                }
            }
            return rangeDic;
        }
    }
}
