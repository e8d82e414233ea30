/*
 * Keeps the IP connection settings of a table's rows consistent, with behaviour chosen by the type
 * of args. With no args, every row of the block holding the index-0 parameter has its list-choice
 * range rebuilt, template row included. With RowValueChangedArgs from one of four trigger
 * parameters, IP connect is forced off and disabled when the source and target IDs are equal. The
 * range is then rebuilt for that row. With RowChangedArgs and IP connect not "1", the row's
 * channel ID is removed from the sub-tables of a roam-list 2D table. setuseScanRoamListRange is
 * the step shared by the first two paths.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using DotNet.Language;
using CommonBase.BaseDefine;
using WELRITO.DataManager;
using WELRITO.Data.ProductDataService;

namespace WELRITO.ComplexRule.LinkRule.PDC
{
    public class IPConnectChangeRule : ComlpexRuleBase
    {

        public override int GetLinkType()
        {
            return 9009;
        }
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.PDC;
        }

        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (relation == null || initiativeParamBases == null || passivityParamBases == null || template == null)
            {
                return null;
            }

            // Each config is found by its Index in the relation's collections, and the ParamId it
            // carries then locates the parameter inside a row. Initiative indices 0 to 6 and
            // passive indices 3 and 4 are read here, and passive index 0 is read further down.
            var sourceIdConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 4);
            var targetIdConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 5);
            var IPConnectConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0);
            var extraTriggerConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 6);
            var useScanRoamListConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2);
            var scanRoamListConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 3);
            var autoScanConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 3);
            var autoRoamConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 4);

            if (args == null)//如果是在表格初始化时的调用
            {
                var IPBlock = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).BlockId, template);
                var allrows = new List<RowItemParam>();
                // The template row comes first, then every existing row. Each gets the same range
                // rebuild.
                allrows.Add(IPBlock.Table.DataTemplate);
                allrows.AddRange(IPBlock.Table.RowParams);
                foreach (var row in allrows)
                {
                    setuseScanRoamListRange(IPConnectConfig, useScanRoamListConfig, scanRoamListConfig, autoScanConfig, autoRoamConfig, row);
                }
            }

            if (args is RowValueChangedArgs)
            {
                var rowValueArgs = args as RowValueChangedArgs;
                var sourceParam = rowValueArgs.CurrentParamBase;
                // Only changes to IP connect, source ID, target ID or the extra trigger enter this
                // branch. Other changes carry on to the checks below.
                if (sourceParam.Id == IPConnectConfig.ParamId
                     || sourceParam.Id == sourceIdConfig.ParamId
                     || sourceParam.Id == targetIdConfig.ParamId
                     || sourceParam.Id == extraTriggerConfig.ParamId)
                {
                    var sourceId = rowValueArgs.CurrentRow.GetParamByParamId(sourceIdConfig.ParamId);
                    var targetId = rowValueArgs.CurrentRow.GetParamByParamId(targetIdConfig.ParamId);
                    var IPConnect = rowValueArgs.CurrentRow.GetParamByParamId(IPConnectConfig.ParamId);
                    // The IDs are compared as integers, so "05" and "5" count as equal.
                    if (int.Parse(sourceId.Value) == int.Parse(targetId.Value))
                    {
                        IPConnect.Value = "0";//如果相等的话，设置默认值，并设置不可用
                        IPConnect.Enable = false;
                    }
                    else
                    {
                        IPConnect.Enable = true;
                    }
                    // The range is rebuilt after IP connect may have been forced to "0". That
                    // drops option "2" and resets the list settings in the same call.
                    setuseScanRoamListRange(IPConnectConfig, useScanRoamListConfig, scanRoamListConfig, autoScanConfig, autoRoamConfig, rowValueArgs.CurrentRow);
                    return passivityParamBases;
                }
            }

            if (args is RowChangedArgs)
            {
                var rowArgs = args as RowChangedArgs;
                var IPConnect = rowArgs.CurrentRow.GetParamByParamId(IPConnectConfig.ParamId);
                // When the row has IP connect "1", nothing is removed and null is returned.
                if (IPConnect.Value == "1")
                {
                    return null;
                }

                //设置漫游表里面
                var chIDConfig_2 = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1);
                var CHIdParam = rowArgs.CurrentRow.GetParamByParamId(chIDConfig_2.ParamId);

                var RoamListIdConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0);
                BlockData RoamListIdBlockData = BlockDataFactory.Instance.FindBlockData(RoamListIdConfig.BlockId, template);
                if (RoamListIdBlockData == null
                    || RoamListIdBlockData.Table2D == null
                    || RoamListIdBlockData.Table2D.TableParams == null
                    || RoamListIdBlockData.Table2D.TableParams.Count() <= 0)
                {
                    return null;
                }

                foreach (TableParam param in RoamListIdBlockData.Table2D.TableParams)
                {
                    // Sub-tables with one row or fewer are skipped. Only one row is removed per
                    // sub-table, so no sub-table is emptied by this rule.
                    if (param.RowParams != null && param.RowParams.Count() > 1)
                    {
                        // A row matches when its roam-list ID equals the channel ID of the changed
                        // row. Only the first match is removed, so duplicates stay in the list.
                        var selectedRows = param.RowParams.Where(x => x.GetParamByParamId(RoamListIdConfig.ParamId).Value == CHIdParam.Value);
                        if (selectedRows.Any())
                        {
                            param.RowParams.Remove(selectedRows.FirstOrDefault());
                        }
                    }
                }
                return passivityParamBases;
            }
            return null;
        }

        /// <summary>
        /// Rebuilds the list-choice options for one row. "0" (None) and "1" (ScanList) are always
        /// offered, and "2" (RoamList) only when IP connect is "1". If the row's current choice is
        /// no longer offered, the choice and the scan/roam list go back to "0". Auto scan and auto
        /// roam are then cleared and disabled.
        /// </summary>
        private void setuseScanRoamListRange(InitiativeParam IPConnectConfig, InitiativeParam useScanRoamListConfig, InitiativeParam scanRoamListConfig, PassivityParam autoScanConfig, PassivityParam autoRoamConfig, RowItemParam row)
        {
            var useScanRoamList = row.GetParamByParamId(useScanRoamListConfig.ParamId);
            var scanRoamList = row.GetParamByParamId(scanRoamListConfig.ParamId);
            var IPConnect = row.GetParamByParamId(IPConnectConfig.ParamId);
            var autoScan = row.GetParamByParamId(autoScanConfig.ParamId);
            var autoRoam = row.GetParamByParamId(autoRoamConfig.ParamId);
            var useScanRoamListDic = new Dictionary<string, string>();
            useScanRoamListDic.Add("0", LanguagePackage.FindKey("None"));
            useScanRoamListDic.Add("1", LanguagePackage.FindKey("ScanList"));
            if (IPConnect.Value.Equals("1"))
            {
                useScanRoamListDic.Add("2", LanguagePackage.FindKey("RoamList"));
            }
            useScanRoamList.SetRange(useScanRoamListDic, true);

            // For example, a row set to "2" whose IP connect is "0" gets "2" rejected, and all
            // five parameters are reset.
            if (!useScanRoamListDic.Keys.Contains(useScanRoamList.Value))
            {
                useScanRoamList.Value = "0";
                scanRoamList.Value = "0";
                autoScan.Enable = false;
                autoScan.Value = "0";
                autoRoam.Enable = false;
                autoRoam.Value = "0";
            }

        }

        /// <summary>
        /// Looks up the sub-table that holds pb. Only param stores with exactly two product files
        /// are searched. Any file there that has a Table2D replaces the one found before, so the
        /// last wins. Each sub-table's attached data is then compared against pb by UniqueId. The
        /// break leaves only the inner loop, so a later matching sub-table replaces an earlier one.
        /// Returns null when no Table2D or no match is found.
        /// </summary>
        private TableParam GetTableParam(TemplateBase template, ParamBase pb)
        {
            TableParam tableParam = null;

            Table2dParam table2d = null;
            var paramStores = template.FindParamStoresByParamId(pb.Id);

            foreach (ParamStore paramStore in paramStores)
            {
                if (paramStore.ProductFiles.Count == 2)
                {
                    foreach (ProductFile pFile in paramStore.ProductFiles)
                    {
                        if (pFile.Table2D != null)
                        {
                            table2d = pFile.Table2D;
                        }
                    }
                }
            }

            if (table2d != null)
            {
                foreach (TableParam tParam in table2d.TableParams)
                {
                    foreach (ParamBase param in tParam.AttachedData)
                    {
                        if (param.UniqueId == pb.UniqueId)
                        {
                            tableParam = tParam;
                            break;
                        }
                    }
                }
            }

            return tableParam;
        }
    }
}
