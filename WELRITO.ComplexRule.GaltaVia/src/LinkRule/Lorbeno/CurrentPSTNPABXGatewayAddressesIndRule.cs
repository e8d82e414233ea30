/*
 * Keeps four passive index parameters in step with two gateway-address tables. The rows of each
 * table are numbered 0, 1, 2… into a dictionary from row index to the address text in one column.
 * That dictionary becomes the choice list of one "current" parameter and one SDS index parameter,
 * with a "-1" None entry added, plus a "127" follow-gateway entry for the SDS ones. The table of
 * initiative config 0 feeds passive configs 0 and 2, and the table of initiative config 1 feeds
 * passive configs 1 and 3. After row deletions, stored selections are cleared or renumbered so
 * they still point at the same address row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommonBase.BaseDefine;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using DotNet.Language;

namespace WELRITO.ComplexRule.LinkRule.Lorbeno
{
    class CurrentPSTNPABXGatewayAddressesIndRule : ComlpexRuleBase
    {
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.T;
        }

        public override int GetLinkType()
        {
            return (int)ComplexLinkEnum.CURRENT_PSTN_PABX_GATEWAY_ADDRESSES_IND_CHANGED;
        }

        /// <summary>
        /// Adds the "-1" None choice to the row dictionary if it is not already there, then
        /// installs the dictionary as the parameter's range. The same dictionary instance is passed
        /// next to the SDS method, and the ContainsKey guards keep Dictionary.Add from throwing on
        /// a repeated key.
        /// </summary>
        private void SetCurPSTNPABXRange(ParamBase pb, Dictionary<string, string> dic)
        {
            if (!dic.ContainsKey("-1"))
            {
                dic.Add("-1", LanguagePackage.FindKey("None"));
            }
            pb.SetRange(dic);
        }
        /// <summary>
        /// Builds the SDS index range: the row choices, "-1" for None, and "127" for following the
        /// call gateway. The text for 127 is chosen by parameter id: 4348 and 4349 each use their
        /// own language key, and any other id gets a fixed text.
        /// </summary>
        private void SetCurSDSPSTNPABXGateWayAddrIndexRange(ParamBase pb, Dictionary<string, string> dic)
        {
            if (!dic.ContainsKey("-1"))
            {
                dic.Add("-1", LanguagePackage.FindKey("None"));
            }
            if (!dic.ContainsKey("127"))
            {
                switch (pb.Id)
                {
                    case 4348:
                        dic.Add("127", LanguagePackage.FindKey("FollowPSTNCallGateway"));
                        break;
                    case 4349:
                        dic.Add("127", LanguagePackage.FindKey("FollowPABXCallGateway"));
                        break;
                    default:
                        // For ids other than 4348 and 4349, the 127 label depends only on whether
                        // the current language is zh-CN.
                        dic.Add("127", LanguagePackage.CurrentLanguageType=="zh-CN" ? "跟随电话网关" :"Follow Phone GW");        
                        break;
                }
            }
            pb.SetRange(dic);
        }
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases,
         ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {

            // A template is required because both address tables are looked up through it.
            if (initiativeParamBases == null || passivityParamBases == null || relation == null || template == null)
            {
                return null;
            }

            // Initiative configs 0 and 1 give the block and column of the two address tables.
            // Passive configs 0 and 1 are the current selections drawn from those tables.
            var currentPSTNConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0);
            var curSDSPSTNIPGateConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1);
            var currentPSTNConfig1 = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0);
            var currentPABXConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 1);
            var currentPSTNValue = passivityParamBases.FirstOrDefault(x => x.Id == currentPSTNConfig1.ParamId);
            var currentPABXValue = passivityParamBases.FirstOrDefault(x => x.Id == currentPABXConfig.ParamId);

            // If either current-selection parameter is absent from the passive collection, nothing
            // is updated.
            if (currentPSTNValue == null || currentPABXValue == null)
            {
                return null;
            }
            
            // Passive configs 2 and 3 are the SDS index parameters that pair with the two tables.
            var currentSDSPSTNGateWayAddrIndex = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 2);
            var curSDSPSTNGateWayAddrIndexValue = passivityParamBases.FirstOrDefault(x => x.Id == currentSDSPSTNGateWayAddrIndex.ParamId);
            var currentSDSPABXGateWayAddrIndex = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 3);
            var currentSDSPABXGateWayAddrIndexValue = passivityParamBases.FirstOrDefault(x => x.Id == currentSDSPABXGateWayAddrIndex.ParamId);
            if (curSDSPSTNGateWayAddrIndexValue== null || currentSDSPABXGateWayAddrIndexValue == null)
            {
                return null;
            }

            // Loads both address tables from the template so their rows can be listed.
            var bdCur = BlockDataFactory.Instance.FindBlockData(currentPSTNConfig.BlockId, template, false);
            var bdSCC = BlockDataFactory.Instance.FindBlockData(curSDSPSTNIPGateConfig.BlockId, template, false);
            var PSTNGateWayAddressesList = bdCur.Table.RowParams.ToList();
            var SDSPSTNIPGateWayAddressesList = bdSCC.Table.RowParams.ToList();
            if (PSTNGateWayAddressesList == null || SDSPSTNIPGateWayAddressesList == null)
            {
                return null;
            }
            // The row position becomes the key, so stored selections are row indices kept as text.
            // For example, three rows holding addresses A, B and C give {"0":A, "1":B, "2":C}.
            var curPSTNGateWayIP = new Dictionary<string, string>();
            var curSDSPSTNGateWayIP = new Dictionary<string, string>();
            int i = 0, j = 0;
            foreach (RowItemParam paramBases in PSTNGateWayAddressesList)
            {
                var jsd = paramBases.GetParamByParamId(currentPSTNConfig.ParamId);
                curPSTNGateWayIP.Add(i.ToString(), jsd.Value);
                i = i + 1;
            }
            foreach (RowItemParam paramBases in  SDSPSTNIPGateWayAddressesList)
            {
                var jsd = paramBases.GetParamByParamId(curSDSPSTNIPGateConfig.ParamId);
                curSDSPSTNGateWayIP.Add(j.ToString(), jsd.Value);
                j = j + 1;
            }
             
              
            // 初始化
            if (args == null)
            {
                // The first call rebuilds all four ranges and returns null.
                SetCurPSTNPABXRange(currentPSTNValue, curPSTNGateWayIP);
                SetCurSDSPSTNPABXGateWayAddrIndexRange(curSDSPSTNGateWayAddrIndexValue, curPSTNGateWayIP);
                SetCurPSTNPABXRange(currentPABXValue, curSDSPSTNGateWayIP);
                SetCurSDSPSTNPABXGateWayAddrIndexRange(currentSDSPABXGateWayAddrIndexValue, curSDSPSTNGateWayIP);
                return null;
            }
            else
            {
                #region SourceType.Row

                // A row-change event in either address block rebuilds that block's pair of ranges.
                // Control still falls through to the switch below, whose default case returns null
                // for such events.
                if (args is RowChangedArgs)
                {
                    var arg = (RowChangedArgs) args;
                    if (arg.GetBlockId().Equals(currentPSTNConfig.BlockId))
                    {
                        SetCurPSTNPABXRange(currentPSTNValue, curPSTNGateWayIP);
                        SetCurSDSPSTNPABXGateWayAddrIndexRange(curSDSPSTNGateWayAddrIndexValue, curPSTNGateWayIP);
                    }
                    else if (arg.GetBlockId().Equals(curSDSPSTNIPGateConfig.BlockId))
                    {
                        SetCurPSTNPABXRange(currentPABXValue, curSDSPSTNGateWayIP);
                        SetCurSDSPSTNPABXGateWayAddrIndexRange(currentSDSPABXGateWayAddrIndexValue, curSDSPSTNGateWayIP);
                    }
                }
                #endregion

                #region Source

                // The source decides whether stored selections also need renumbering; ranges are
                // rebuilt from the tables as they are now.
                switch (args.Source)
                {
                    // Single-row deletion: the affected pair's ranges are rebuilt first, then each
                    // stored selection is checked against the one deleted index.
                    case UpdateSource.DeleteRow:
                        {
                            var arg = (DeleteRowArgs)args;
                            // Deletions in unrelated blocks return null without changes.
                            if (args.GetBlockId() != currentPSTNConfig.BlockId && args.GetBlockId() != curSDSPSTNIPGateConfig.BlockId)
                            {
                                return null;
                            }
                            if (args.GetBlockId() == currentPSTNConfig.BlockId)
                            {
                                SetCurPSTNPABXRange(currentPSTNValue, curPSTNGateWayIP);
                                SetCurSDSPSTNPABXGateWayAddrIndexRange(curSDSPSTNGateWayAddrIndexValue, curPSTNGateWayIP);
                                // The current parameter and the SDS index parameter of the same
                                // table are adjusted against the same deletion.
                                DeleteGatewayRow(currentPSTNValue, curPSTNGateWayIP, arg);
                                DeleteGatewayRow(curSDSPSTNGateWayAddrIndexValue, curPSTNGateWayIP, arg);
                            }
                            else if (args.GetBlockId() == curSDSPSTNIPGateConfig.BlockId)
                            {
                                SetCurPSTNPABXRange(currentPABXValue, curSDSPSTNGateWayIP);
                                SetCurSDSPSTNPABXGateWayAddrIndexRange(currentSDSPABXGateWayAddrIndexValue, curSDSPSTNGateWayIP);
                                DeleteGatewayRow(currentPABXValue, curSDSPSTNGateWayIP, arg);
                                DeleteGatewayRow(currentSDSPABXGateWayAddrIndexValue, curSDSPSTNGateWayIP, arg);
                            }
                            else
                            {
                                return null;
                            }
                        }
                        break;
                    // Batch deletion follows the same steps as a single deletion, using the whole
                    // set of deleted indices.
                    case UpdateSource.BatchDeleteRow:
                        {
                            var arg = (BatchDeleteRowArgs)args;
                            if (args.GetBlockId() != currentPSTNConfig.BlockId && args.GetBlockId() != curSDSPSTNIPGateConfig.BlockId)
                            {
                                return null;
                            }
                            if (args.GetBlockId() == currentPSTNConfig.BlockId)
                            {
                                SetCurPSTNPABXRange(currentPSTNValue, curPSTNGateWayIP);
                                SetCurSDSPSTNPABXGateWayAddrIndexRange(curSDSPSTNGateWayAddrIndexValue, curPSTNGateWayIP);
                                BatchDeleteGatewayRow(currentPSTNValue, curPSTNGateWayIP, arg);
                                BatchDeleteGatewayRow(curSDSPSTNGateWayAddrIndexValue, curPSTNGateWayIP, arg);
                            }
                            else if (args.GetBlockId() == curSDSPSTNIPGateConfig.BlockId)
                            {
                                SetCurPSTNPABXRange(currentPABXValue, curSDSPSTNGateWayIP);
                                SetCurSDSPSTNPABXGateWayAddrIndexRange(currentSDSPABXGateWayAddrIndexValue, curSDSPSTNGateWayIP);
                                BatchDeleteGatewayRow(currentPABXValue, curSDSPSTNGateWayIP, arg);
                                BatchDeleteGatewayRow(currentSDSPABXGateWayAddrIndexValue, curSDSPSTNGateWayIP, arg);
                            }
                            else
                            {
                                return null;
                            }
                        }
                        break;
                    // Appending or inserting a row only rebuilds the ranges; stored selections
                    // keep their values.
                    case UpdateSource.AppendRow:
                    case UpdateSource.InsertRow:
                        {
                            if (args.GetBlockId() != currentPSTNConfig.BlockId && args.GetBlockId() != curSDSPSTNIPGateConfig.BlockId)
                            {
                                return null;
                            }
                            if (args.GetBlockId() == currentPSTNConfig.BlockId)
                            {
                                SetCurPSTNPABXRange(currentPSTNValue, curPSTNGateWayIP);
                                SetCurSDSPSTNPABXGateWayAddrIndexRange(curSDSPSTNGateWayAddrIndexValue, curPSTNGateWayIP);
                            }
                            else if (args.GetBlockId() == curSDSPSTNIPGateConfig.BlockId)
                            {
                                SetCurPSTNPABXRange(currentPABXValue, curSDSPSTNGateWayIP);
                                SetCurSDSPSTNPABXGateWayAddrIndexRange(currentSDSPABXGateWayAddrIndexValue, curSDSPSTNGateWayIP);
                            }
                            else
                            {
                                return null;
                            }
                        }
                        break;

                    // Any other source, including a plain row edit handled above, returns null.
                    default:
                        return null;
                }

                #endregion
            }

            // Reached only after a handled deletion, append or insert in one of the two blocks.
            return passivityParamBases;
        }



        /// <summary>
        /// Clears the selection to "-1" if its row was among the deleted ones. Otherwise it moves
        /// the selection down by the number of deleted rows before it, and 127 is never moved. For
        /// example, selection 5 with deleted {1, 3, 7} gives 3. A stored "-1" stays "-1", since no
        /// deleted index is below it.
        /// </summary>
        private void BatchDeleteGatewayRow(ParamBase currentPXXX, Dictionary<string, string> dic, BatchDeleteRowArgs DeleteArgs)
        {
            int currentPXXXValue = int.Parse(currentPXXX.Value);
            var isDeleted = DeleteArgs.DeletedIndexs.Contains(currentPXXXValue);
            if (isDeleted)
            {
                currentPXXX.Value = "-1";
            }
            else if (currentPXXXValue != 127)
            {
                // Rows removed before the selected row move it down by their count.
                int shift = DeleteArgs.DeletedIndexs.Count(x => x < currentPXXXValue);
                if (shift > 0)
                {
                    currentPXXX.Value = (currentPXXXValue - shift).ToString();
                }
            }
        }
        /// <summary>
        /// Single deletion: a selection equal to the deleted index becomes "-1", and a numeric
        /// selection above it moves down by one, except 127. For example, with row 2 deleted, "4"
        /// becomes "3", "1" stays, and "-1" stays.
        /// </summary>
        private void DeleteGatewayRow(ParamBase currentPXXX, Dictionary<string, string> dic, DeleteRowArgs DeleteArgs)
        {
            if (currentPXXX.Value.Equals(DeleteArgs.DeletedIndex.ToString()))
            {
                currentPXXX.Value = "-1";
            }
            else
            {
                int currentPXXXValue;
                // TryParse lets non-numeric values pass through unchanged instead of throwing.
                if (int.TryParse(currentPXXX.Value, out currentPXXXValue) && currentPXXXValue != 127 && currentPXXXValue > DeleteArgs.DeletedIndex)
                {
                    currentPXXX.Value = (currentPXXXValue - 1).ToString();
                }
            }
        }
    }
}
