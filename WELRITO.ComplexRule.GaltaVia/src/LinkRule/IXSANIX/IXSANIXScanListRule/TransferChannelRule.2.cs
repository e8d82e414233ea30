/*
 * Keeps each channel row's IP interconnection and scan-list-use parameters consistent with the
 * parameters identified as rxFreId and txFreId. AppliedPassivityParamRule reads those four ids
 * from the relation: initiative Index 1 and 2, and passive Index 1 and 2. With no args it
 * processes every row of the block's table plus its DataTemplate row; with RowValueChangedArgs it
 * processes only the changed row. DealTransferChannelRule decides the interconnection value and
 * whether it is enabled. SetValue applies that decision and rebuilds the scan-list option range
 * through GetRange. When the scan-list value changes, SetValue raises a new row change through
 * ComplexLinkService so that rules depending on it run in turn.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using CommonBase.BaseDefine;
using WELRITO.Config;
using G2CPS.CPSInterface;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using DotNet.Language;
using DotNet.Log;
using System.ComponentModel.Composition;
using G2CPS.BusinessConfig;
using G2CPS.ScangListCount;

namespace WELRITO.ComplexRule.LinkRule.IXSANIX.IXSANIXScanListRule
{
    [Export("CPS\\ScanList\\ComplexRule", typeof(ICPSComplexRule))]
    public class TransferChannelRule : ComlpexRuleBase
    {
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.IXSANIX;
        }

        public override int GetLinkType()
        {
            return Convert.ToInt32(WELRITO.Data.CPSLinkType.ComplexLinkType.EN_EN_Channel_AT_CHANNEL_2507);
        }

        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases,
            ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null || passivityParamBases == null ||
                relation == null || initiativeParamBases.Any() == false || passivityParamBases.Any() == false)
            {
                return null;
            }

            // A template is required because every block lookup below is resolved against it.
            if (template == null)
            {
                return null;
            }
            int rxFreId = relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 1).ParamId;
            int txFreId = relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 2).ParamId;
            int ipInterconnectionId = relation.PassivityParamCollection.FirstOrDefault(y => y.Index == 1).ParamId;
            int useScanListId = relation.PassivityParamCollection.FirstOrDefault(y => y.Index == 2).ParamId;

            // No args means the initial pass over the whole table.
            if (args == null)
            {
                int blockId = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1).BlockId;

                BlockData block = BlockDataFactory.Instance.FindBlockData(blockId, template);

                if (block == null)
                {
                    return null;
                }

                // Copies the rows into a new list and appends the table's DataTemplate row, so the
                // template row gets the same states as the existing rows.
                new List<RowItemParam>(block.Table.RowParams.ToList())
                {
                    block.Table.DataTemplate,
                }.ForEach(row =>
                {
                    this.DealTransferChannelRule(template, row, rxFreId, txFreId, ipInterconnectionId, useScanListId);  
                });
            }
            else if (args is RowValueChangedArgs)
            {
                var rows = args as RowValueChangedArgs;
                RowItemParam CurrentRow = rows.CurrentRow;
            
                this.DealTransferChannelRule(template, CurrentRow, rxFreId, txFreId, ipInterconnectionId, useScanListId, args);
            }

            // Hands back all passive parameters as affected.
            return passivityParamBases;
        }

        //处理 TransferChannelRule
        private  void DealTransferChannelRule(TemplateBase template, RowItemParam row, int rxFreId, int txFreId, int ipInterconnectionId, int useScanListId, BaseSourceArgs args = null)
        {
            RowValueChangedArgs rowVcArg = null;
            if (args is RowValueChangedArgs)
            {
               rowVcArg = args as RowValueChangedArgs;
            }
            ParamBase rxFrePb = row.GetParamByParamId(rxFreId);
            ParamBase txFrePb = row.GetParamByParamId(txFreId);
            ParamBase ipInterconnection = row.GetParamByParamId(ipInterconnectionId);
            ParamBase useScanListPb = row.GetParamByParamId(useScanListId);

            // Runs on the initial pass or when either frequency changed. A change to the
            // interconnection parameter itself instead takes the branch below.
            if (args == null || rowVcArg.ParamId == rxFreId || rowVcArg.ParamId == txFreId)
            {
                // Values are compared as strings. Equal values force the interconnection to "0"
                // and disable it.
                if (rxFrePb.Value == txFrePb.Value)
                {
                    SetValue(template, row, ipInterconnection, useScanListPb, "0", false);
                }
                else
                {
                    // Unequal values enable it, resetting it to "0" only when it was disabled or
                    // already "0". An enabled nonzero value is kept, and SetValue is not called at
                    // all.
                    if (!ipInterconnection.Enable || (ipInterconnection.Enable && ipInterconnection.Value == "0"))
                    {
                        SetValue(template, row, ipInterconnection, useScanListPb, "0", true);
                    }
                }
            }
            else if (args != null && rowVcArg.ParamId == ipInterconnectionId)
            {
                // Passes the user's newly chosen interconnection value on, so that the scan-list
                // range follows it.
                SetValue(template, row, ipInterconnection, useScanListPb, rowVcArg.CurrentParamBase.Value);
            }
        }

        /// <summary>
        /// Applies the interconnection value and enabled state, then rebuilds useScanListPB's
        /// range. For value "0", the range is capped at 1 and an old value of "2" becomes "0". For
        /// example, value "0" with old value "2" gives the range None/ScanList, the value "0", and
        /// a follow-up change event. Any other value allows up to 2 and restores the old value.
        /// </summary>
        private void SetValue(TemplateBase template, RowItemParam currentRow, ParamBase ipInterconnectionPB, ParamBase useScanListPB, string value, bool isEnabled = true)
        {
            ipInterconnectionPB.Value = value;
            ipInterconnectionPB.Enable = isEnabled;

              // 0.None；1.ScanList 
            string oldValue=useScanListPB.Value;  
            if (value == "0")
            {
                useScanListPB.SetRange(GetRange(1, template));

                if (oldValue == "2")
                {
                    useScanListPB.SetRamValue("0");
                }
                else
                {
                    useScanListPB.SetRamValue(oldValue);
                }
  
            }
            else
            {
                useScanListPB.SetRange(GetRange(2, template));
                useScanListPB.SetRamValue(oldValue);
            }

            // The follow-up event carries the old value and fires only when the scan-list value
            // actually differs afterwards.
            if (useScanListPB.Value != oldValue)
            {
                ComplexLinkService.Instance.TryAppliedLink(template, new RowValueChangedArgs(currentRow, useScanListPB.Id, oldValue));
            }
        }

        /// <summary>
        /// Builds a cumulative map from option value to localized label. maxRamValue 1 yields "0"
        /// and "1". maxRamValue 2 adds "2" only while parameter 6648 of block 902 has the value
        /// "1". A negative maxRamValue yields an empty map.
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
                BlockData block = BlockDataFactory.Instance.FindBlockData(902, template);
                ParamBase RoamEnable = block.Params.FirstOrDefault(x => x.Id == 6648);
                if (RoamEnable.Value == "1")
                {
                    rangeDic.Add("2", LanguagePackage.FindKey("RoamList"));
                }
            }
            return rangeDic;
        }
    }
}
