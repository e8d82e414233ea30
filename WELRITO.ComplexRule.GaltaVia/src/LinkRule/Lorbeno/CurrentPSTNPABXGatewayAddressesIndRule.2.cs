/*
 * Keeps the current gateway address index parameters of a link in step with two gateway address
 * tables, one found through relation index 0 and one through index 1. AppliedPassivityParamRule
 * resolves the related parameters and tables and lists each table's gateway values by row
 * position. It hands those lists to the two range setters: both add a "-1" None entry, and the
 * second also adds a "127" follow entry. On a single or batch row delete, it then moves the stored
 * indexes with DeleteGatewayRow or BatchDeleteGatewayRow, after the ranges are rebuilt.
 */
using CommonBase.BaseDefine;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
/**************************************************
 * 业务描述：功能描述：
 * 当前外部电网接口网关地址索引
**************************************************/
using System;
using System.Collections.Generic;
using System.Linq;
using DotNet.Language;

namespace WELRITO.ComplexRule.LinkRule.Lorbeno
{
    class CurrentPSTNPABXGatewayAddressesIndRule : ComlpexRuleBase
    {
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.ProductCommon;
        }

        public override int GetLinkType()
        {
            return 4025;
        }

        //设置公网网关地址列表值范围
        private void SetCurPSTNPABXRange(ParamBase pb, Dictionary<string, string> dic)
        {
            // Guarded with ContainsKey because the same dictionary is passed to
            // SetCurSDSPSTNPABXGateWayAddrIndexRange right after, which runs the same check;
            // Dictionary.Add would throw ArgumentException on a second "-1".
            if (!dic.ContainsKey("-1"))
            {
                dic.Add("-1",LanguagePackage.FindKey("None"));
            }
            pb.SetRange(dic, true);
        }

        //设置SDSP网关地址列表值范围
        private void SetCurSDSPSTNPABXGateWayAddrIndexRange(ParamBase pb, Dictionary<string, string> dic)
        {
            // When called right after SetCurPSTNPABXRange with the same dictionary, "-1" is
            // already present, so only the "127" entry below is new.
            if (!dic.ContainsKey("-1"))
            {
                dic.Add("-1", LanguagePackage.FindKey("None"));
            }
            //增加跟随设备选项
            if (!dic.ContainsKey("127"))
            {
                // The label of the "127" entry depends on the parameter id: 4348 and 4349 each get
                // their own language key, and any other id gets a fixed Chinese or English text
                // chosen from the current language.
                switch (pb.Id)
                {
                    case 4348:
                        dic.Add("127", LanguagePackage.FindKey("FollowPSTNCallGateway"));
                        break;
                    case 4349:
                        dic.Add("127", LanguagePackage.FindKey("FollowPABXCallGateway"));
                        break;
                    default:
                        dic.Add("127", LanguagePackage.CurrentLanguageType == "zh-CN" ? "跟随电话网关" : "Follow Phone GW");
                        break;
                }
            }
            // The dictionary is shared with the plain index parameter that was set just before, so
            // it now holds "127" as well.
            pb.SetRange(dic, true);
        }
        /// <summary>
        /// Rebuilds the ranges and corrects the stored indexes, returning passivityParamBases only
        /// when a delete, batch delete, add or insert hit one of the two gateway tables; every
        /// other path, including the refresh with null args, returns null. A missing template,
        /// initiative list, passivity list or relation ends the call before anything is read.
        /// </summary>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases,
            ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null ||
                passivityParamBases == null ||
                relation == null ||
                template == null)
            {
                return null;
            }
           
            // Initiative index 1 names the PABX gateway column and its block, and index 0 the PSTN
            // one; the BlockId and ParamId of these two drive every block comparison below.
            InitiativeParam iPABXGatewayParam = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1);
            InitiativeParam iPSTNGatewayParam = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0);

            // Passivity indexes 0 and 1 are the plain current index parameters, and 2 and 3 are
            // the SDSP variants; each is matched to a ParamBase in passivityParamBases by ParamId.
            PassivityParam currentPSTNConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0);
            PassivityParam currentPABXConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 1);

            ParamBase currentPSTNAddrIndParam = passivityParamBases.FirstOrDefault(x => x.Id == currentPSTNConfig.ParamId);
            ParamBase currentPABXAddrIndParam = passivityParamBases.FirstOrDefault(x => x.Id == currentPABXConfig.ParamId);
            // If either plain index parameter is not in the passed list, there is nothing to
            // update, so the rule stops with null.
            if (currentPSTNAddrIndParam == null || currentPABXAddrIndParam == null)
            {
                return null;
            }

            PassivityParam currentSDSPSTNGateWayAddrIndexConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 2);
            ParamBase currentSDSPSTNGateWayAddrIndexParam = passivityParamBases.FirstOrDefault(x => x.Id == currentSDSPSTNGateWayAddrIndexConfig.ParamId);

            PassivityParam currentSDSPPABXGateWayAddrIndexConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 3);
            ParamBase currentSDSPPABXGateWayAddrIndexParam = passivityParamBases.FirstOrDefault(x => x.Id == currentSDSPPABXGateWayAddrIndexConfig.ParamId);
            if (currentSDSPSTNGateWayAddrIndexParam == null || currentSDSPPABXGateWayAddrIndexParam == null)
            {
                return null;
            }

            // Both gateway tables are taken from the template, and their rows are copied into
            // lists so the loops below can number them by position.
            BlockData iPSTNBlock = BlockDataFactory.Instance.FindBlockData(iPSTNGatewayParam.BlockId, template, false);
            BlockData iPABXBlock = BlockDataFactory.Instance.FindBlockData(iPABXGatewayParam.BlockId, template, false);

            List<RowItemParam> pstnRowParams = iPSTNBlock.Table.RowParams.ToList();
            List<RowItemParam> pabxRowParams = iPABXBlock.Table.RowParams.ToList();

            if (pstnRowParams == null || pabxRowParams == null)
            {
                return null;
            }

            // Each dictionary maps a row position, as a string, to that row's gateway value; for
            // example, PSTN rows with values A, B and C give "0"->A, "1"->B and "2"->C. The range
            // setters then add "-1" and "127".
            Dictionary<string, string> pstnDic = new Dictionary<string, string>();
            Dictionary<string, string> pabxDic = new Dictionary<string, string>();  

            int i = 0;
            foreach (RowItemParam item in pstnRowParams)
            {
                ParamBase pb = item.GetParamByParamId(iPSTNGatewayParam.ParamId);
                pstnDic.Add(i.ToString(), pb.Value);
                i++;
            }
            int k = 0;
            foreach (RowItemParam item in pabxRowParams)
            {
                ParamBase pb = item.GetParamByParamId(iPABXGatewayParam.ParamId);
                pabxDic.Add(k.ToString(), pb.Value);
                k++;
            }
            // With no change args, both tables are treated as changed: all four ranges are set and
            // the call returns null.
            if (args == null)
            {
                SetCurPSTNPABXRange(currentPSTNAddrIndParam, pstnDic);
                SetCurSDSPSTNPABXGateWayAddrIndexRange(currentSDSPSTNGateWayAddrIndexParam, pstnDic);

                SetCurPSTNPABXRange(currentPABXAddrIndParam, pabxDic);
                SetCurSDSPSTNPABXGateWayAddrIndexRange(currentSDSPPABXGateWayAddrIndexParam, pabxDic);
                return null;
            }
            // A row change on either gateway table refreshes that table's two ranges here; the
            // switch below still runs on args.Source afterwards, and its default branch returns
            // null.
            if (args is RowChangedArgs)
            {
                RowChangedArgs rowChangedArgs = args as RowChangedArgs;
                int blockId = rowChangedArgs.GetBlockId();
                if (blockId.Equals(iPSTNGatewayParam.BlockId))
                {
                    SetCurPSTNPABXRange(currentPSTNAddrIndParam, pstnDic);
                    SetCurSDSPSTNPABXGateWayAddrIndexRange(currentSDSPSTNGateWayAddrIndexParam, pstnDic);
                }
                else if (rowChangedArgs.GetBlockId().Equals(iPABXGatewayParam.BlockId))
                {
                    SetCurPSTNPABXRange(currentPABXAddrIndParam, pabxDic);
                    SetCurSDSPSTNPABXGateWayAddrIndexRange(currentSDSPPABXGateWayAddrIndexParam, pabxDic);
                }
            }
            // Only delete, batch delete, add and insert are handled, and each of them first drops
            // changes outside the two gateway tables.
            switch (args.Source)
            {
                case UpdateSource.Delete:
                    DeleteRowArgs deleteRowArgs = args as DeleteRowArgs;
                    if ((args.GetBlockId() != iPSTNGatewayParam.BlockId) && (args.GetBlockId() != iPABXGatewayParam.BlockId))
                    {
                        //未受影响的地址表被删除,未指向该列产生影响
                        return null;
                    }
                    else
                    {
                        // Ranges are rebuilt from the remaining rows before the stored index is
                        // moved, for both the plain and the SDSP parameter of the same table.
                        if (args.GetBlockId() == iPSTNGatewayParam.BlockId)
                        {
                            SetCurPSTNPABXRange(currentPSTNAddrIndParam, pstnDic);
                            SetCurSDSPSTNPABXGateWayAddrIndexRange(currentSDSPSTNGateWayAddrIndexParam, pstnDic);
                            //子系统外部电话网接口可能会出现删除一个公网表/PABX转接局表之后,该列指向无值了.
                            DeleteGatewayRow(currentPSTNAddrIndParam, pstnDic, deleteRowArgs);
                            DeleteGatewayRow(currentSDSPSTNGateWayAddrIndexParam, pstnDic, deleteRowArgs);
                        }
                        else if (args.GetBlockId() == iPABXGatewayParam.BlockId)
                        {
                            SetCurPSTNPABXRange(currentPABXAddrIndParam, pabxDic);
                            SetCurSDSPSTNPABXGateWayAddrIndexRange(currentSDSPPABXGateWayAddrIndexParam, pabxDic);
                            //目的子系统外部电话网接口可能会出现删除一个公网表/PABX转接局表之后,该列指向无值了.
                            DeleteGatewayRow(currentPABXAddrIndParam, pabxDic, deleteRowArgs);
                            DeleteGatewayRow(currentSDSPPABXGateWayAddrIndexParam, pabxDic, deleteRowArgs);
                        }
                        else
                        {
                            return null;
                        }
                    }
                    break;
                case UpdateSource.BatchDelete:
                    // BatchDeleteRowArgs carries the list of removed positions, which
                    // BatchDeleteGatewayRow uses to shift indexes by more than one.
                    BatchDeleteRowArgs batchargs = args as BatchDeleteRowArgs;
                    if ((args.GetBlockId() != iPSTNGatewayParam.BlockId) && (args.GetBlockId() != iPABXGatewayParam.BlockId))
                    {
                        //未受影响的地址表被删除,未指向该列产生影响
                        return null;
                    }
                    else
                    {
                        if (args.GetBlockId() == iPSTNGatewayParam.BlockId)
                        {
                            SetCurPSTNPABXRange(currentPSTNAddrIndParam, pstnDic);
                            SetCurSDSPSTNPABXGateWayAddrIndexRange(currentSDSPSTNGateWayAddrIndexParam, pstnDic);
                            //子系统外部电话网接口可能会出现删除一个公网表/PABX转接局表之后,该列指向无值了.
                            BatchDeleteGatewayRow(currentPSTNAddrIndParam, pstnDic, batchargs);
                            BatchDeleteGatewayRow(currentSDSPSTNGateWayAddrIndexParam, pstnDic, batchargs);
                        }
                        else if (args.GetBlockId() == iPABXGatewayParam.BlockId)
                        {
                            SetCurPSTNPABXRange(currentPABXAddrIndParam, pabxDic);
                            SetCurSDSPSTNPABXGateWayAddrIndexRange(currentSDSPPABXGateWayAddrIndexParam, pabxDic);
                            //目的子系统外部电话网接口可能会出现删除一个公网表/PABX转接局表之后,该列指向无值了.
                            BatchDeleteGatewayRow(currentPABXAddrIndParam, pabxDic, batchargs);
                            BatchDeleteGatewayRow(currentSDSPPABXGateWayAddrIndexParam, pabxDic, batchargs);
                        }
                        else
                        {
                            return null;
                        }
                    }
                    break;
                // On add or insert only the ranges are rebuilt; stored index values are not
                // changed, so a selected row keeps its number even when a row is inserted before
                // it.
                case UpdateSource.AddRow:
                case UpdateSource.InsertRow:
                    if ((args.GetBlockId() != iPSTNGatewayParam.BlockId) && (args.GetBlockId() != iPABXGatewayParam.BlockId))
                    {
                        //新增的非PSTN地址表，未影响到当前公网外部电话接口地址索引
                        return null;
                    }
                    else
                    {
                        if (args.GetBlockId() == iPSTNGatewayParam.BlockId)
                        {
                            SetCurPSTNPABXRange(currentPSTNAddrIndParam, pstnDic);
                            SetCurSDSPSTNPABXGateWayAddrIndexRange(currentSDSPSTNGateWayAddrIndexParam, pstnDic);
                        }
                        else if (args.GetBlockId() == iPABXGatewayParam.BlockId)
                        {
                            SetCurPSTNPABXRange(currentPABXAddrIndParam, pabxDic);
                            SetCurSDSPSTNPABXGateWayAddrIndexRange(currentSDSPPABXGateWayAddrIndexParam, pabxDic);
                        }
                        else
                        {
                            return null;
                        }
                    }
                    break;
                default:
                    return null;

            }
            
            return passivityParamBases;
        }
        /// <summary>
        /// Resets the selection to "-1" when its index is among the deleted rows. The value must
        /// parse as an integer, otherwise FormatException is thrown. Remaining indexes are
        /// shifted down past the deleted rows, and dic is not read.
        /// </summary>
        private void BatchDeleteGatewayRow(ParamBase currentPXXX, Dictionary<string, string> dic, BatchDeleteRowArgs DeleteArgs)
        {
            // Parsing happens before the "127" check, so the follow value also goes through
            // int.Parse. Example: deleted {1,3} with value "3" gives "-1", and with value "4"
            // gives shift 2 and a new value "2".
            int currentPXXXValue = int.Parse(currentPXXX.Value);
            bool isExist = DeleteArgs.DeletedIndexs.Any(x => x == currentPXXXValue);
            if (isExist)
            {
                currentPXXX.Value = "-1";
            }
            else if (currentPXXX.Value != "127")
            {
                int shift = DeleteArgs.DeletedIndexs.Count(x => x < currentPXXXValue);
                if (shift > 0)
                {
                    currentPXXX.Value = (currentPXXXValue - shift).ToString();
                }
            }
        }
        /// <summary>
        /// Handles one deleted row. A selection equal to the deleted position becomes "-1", a
        /// larger numeric selection other than "127" drops by one, and anything else, including
        /// "-1" or non-numeric text, is left alone. Example: deleted index 2 turns value "5" into
        /// "4" and leaves value "1" as it is; dic is not read.
        /// </summary>
        private void DeleteGatewayRow(ParamBase currentPXXX, Dictionary<string, string> dic, DeleteRowArgs DeleteArgs)
        {
            int currentPXXXValue;
            if (currentPXXX.Value.Equals(DeleteArgs.DeletedIndex.ToString()))
            {
                currentPXXX.Value = "-1";
            } 
            else if (currentPXXX.Value != "127" && int.TryParse(currentPXXX.Value, out currentPXXXValue) && currentPXXXValue > DeleteArgs.DeletedIndex)
            {
                currentPXXX.Value = (currentPXXXValue - 1).ToString();
            }
        }
    }
}
