/*
 * Maintains the option lists of two priority-channel parameters so that each can select only a
 * channel listed in its scan-list table, and so that the two never hold the same channel.
 * Initiative index 0 and index 1 name the two priority-channel parameters in a table's attached
 * data. Index 2 names the per-row channel id parameter and the block holding the tables. Row
 * additions and deletions rebuild the lists for the event's table, and a value change rebuilds
 * them for the table holding the changed parameter. Null args end the rule with null; otherwise
 * the passivity collection is returned as passed in.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using CommonBase.BaseDefine;
using WELRITO.DataManager;
using WELRITO.Data.BusinessData;
using WELRITO.Config;
using WELRITO.Data;
using DotNet.Language;

namespace WELRITO.ComplexRule.LinkRule.PDC
{
    public class PriorityChannelSourceRule : ComlpexRuleBase
    {
        #region ---coverride---
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.PDC;
        }

        public override int GetLinkType()
        {
            return 9005;
        }
        #endregion

        #region ---override---
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (relation == null || initiativeParamBases == null || passivityParamBases == null || template == null || args == null)
            {
                return null;
            }
            InitiativeParam ip0 = relation.InitiativeParamCollection.FirstOrDefault(u => u.Index == 0);
            InitiativeParam ip1 = relation.InitiativeParamCollection.FirstOrDefault(u => u.Index == 1);
            InitiativeParam ip2 = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2);

            // Adding or removing a whole table needs no rebuild.
            if (args is AddTableArgs || args is DeleteTableArgs)
            {
                return null;
            }

            if (args is AddRowArgs)
            {
                UpdateData((args as AddRowArgs).CurrentTable, ip0.ParamId, ip1.ParamId, ip2.ParamId);
            }

            if (args is BatchAddRowArgs)
            {
                UpdateData((args as BatchAddRowArgs).CurrentTable, ip0.ParamId, ip1.ParamId, ip2.ParamId);
            }

            if (args is DeleteRowArgs)
            {
                UpdateData((args as DeleteRowArgs).CurrentTable, ip0.ParamId, ip1.ParamId, ip2.ParamId);
            }

            if (args is BatchDeleteRowArgs)
            {
                UpdateData((args as BatchDeleteRowArgs).CurrentTable, ip0.ParamId, ip1.ParamId, ip2.ParamId);
            }
            
            if(args is ValueChangedArgs)
            {
                // The block comes from ip2's block id and is narrowed to the table holding the
                // changed parameter.
                BlockData ScanListBlock = BlockDataFactory.Instance.FindBlockData(ip2.BlockId, template, false);
                var scanListTable = GetTableParam(ScanListBlock, (args as ValueChangedArgs).CurrentParamBase);
                if(scanListTable != null)
                {
                    UpdateData(scanListTable, ip0.ParamId, ip1.ParamId, ip2.ParamId);
                }
            }
            
            return passivityParamBases;
        }

        /// <summary>
        /// Builds two option maps from channel id to nickname, each starting with "0" mapped to the
        /// localized None text. Channel 1's pick is removed from channel 2's options, channel 2's
        /// pick from channel 1's, and a pick no longer available falls back to "0". Example: rows 5
        /// and 7 with both picks "5": channel 1 keeps 5, channel 2 resets to "0", and the options
        /// are None, 5, 7 and None, 7.
        /// </summary>
        private void UpdateData(TableParam scanListTable, int priorityCh1ParamId, int priorityCh2ParamId, int ScanListChIdParamId)
        {
            var none = LanguagePackage.FindKey("None");
            Dictionary<string, string> scanListOriginalData = new Dictionary<string, string>();
            Dictionary<string, string> priorityChOriginalData = new Dictionary<string, string>();
            scanListOriginalData.Add("0", none);
            priorityChOriginalData.Add("0", none);
            ParamBase priorityCh1 = scanListTable.AttachedData.FirstOrDefault(x => x.Id == priorityCh1ParamId);
            ParamBase priorityCh2 = scanListTable.AttachedData.FirstOrDefault(x => x.Id == priorityCh2ParamId);

            foreach(RowItemParam rp in scanListTable.RowParams)
            {
                ParamBase pb = rp.GetParamByParamId(ScanListChIdParamId);
                VirtualParam virtParam = rp.VirtualParams.Where(x => x.Id == (int)VirtualParaId.VIRTUAL_PARAM_CH_NICKNAME_ID).FirstOrDefault();

                // Dictionary.Add throws on a repeated key, so each row's channel id must be
                // distinct and must not be "0".
                scanListOriginalData.Add(pb.Value, virtParam.Value);
                priorityChOriginalData.Add(pb.Value, virtParam.Value);
            }

            // Channel 1 is checked against the full scan list.
            if (priorityCh1.Value != "0")
            {
                if (scanListOriginalData.Keys.Contains(priorityCh1.Value))
                {
                    priorityChOriginalData.Remove(priorityCh1.Value);
                }
                else
                {
                    priorityCh1.Value = "0";
                }
            }

            if(priorityCh2.Value != "0")
            {
                // Channel 2 is checked against its own options, which already exclude channel 1's
                // pick, so a duplicate of channel 1 is reset.
                if (priorityChOriginalData.Keys.Contains(priorityCh2.Value))
                {
                    scanListOriginalData.Remove(priorityCh2.Value);
                }
                else
                {
                    priorityCh2.Value = "0";
                }
            }
            // Ranges are set only after both values are settled, so each list reflects the other's
            // final pick.
            priorityCh1.SetRange(scanListOriginalData, true);
            priorityCh2.SetRange(priorityChOriginalData, true);

        }

        /// <summary>
        /// Returns the first table whose attached data holds a parameter with the same UniqueId, or
        /// null.
        /// </summary>
        private TableParam GetTableParam(BlockData scanListBlock, ParamBase pb)
        {
            if (scanListBlock.Table2D == null)
            {
                return null;
            }

            foreach (TableParam tp in scanListBlock.Table2D.TableParams)
            {
                foreach (ParamBase temppb in tp.AttachedData)
                {
                    if (temppb.UniqueId == pb.UniqueId)
                    {
                        return tp;
                    }
                }
            }
            return null;
        }
        #endregion
    }
}
