/*
 * Rule for link type 2016 on RRU products that removes a row from a passive block's tables when a
 * changed row of the initiating table meets a condition. AppliedPassivityParamRule reads that
 * row's values by relation index and takes the row's position from the RowChangedArgs. It passes
 * the position, with the passive block at index 0, to DeleteChannelFromRoamList, which finds the
 * block data for the template and deletes the row whose value equals that position.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel.Composition;

using WELRITO.Data;
using WELRITO.Data.InfoConfigData;
using WELRITO.Data.BusinessData;
using WELRITO.Data.HardWareData;
using WELRITO.Config;
using WELRITO.DataManager;
using WELRITO.ComplexRule;
using CommonBase.BaseDefine;
using CommonBase.BaseDefine.HardWareDefine;
using System.Windows;
namespace WELRITO.ComplexRule
{
    /// <summary>
    /// Exporting under the IComplexRule contract makes the rule available to MEF composition.
    /// </summary>
    [Export(typeof(IComplexRule))]
    public class DigitalFrequency : ComlpexRuleBase
    {
        // 获取工程类型
        public override int GetLinkType()
        {
            return 2016;
        }
        // 获取产品类型
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.RRU;
        }
        /// <summary>
        /// Returns null and changes nothing when any input is null or empty, or when args is not a
        /// RowChangedArgs; otherwise it returns passivityParamBases as given and acts only through
        /// the row deletion.
        /// </summary>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // 1.  规则所需参数判空，若有空值，则直接返回，不进行规则。
            if (initiativeParamBases == null || passivityParamBases == null || relation == null
                || initiativeParamBases.Any() == false || passivityParamBases.Any() == false
                || args == null)
            {
                return null;
            }

            // 2.  区分行变化参数的一致性。
            RowChangedArgs rowChangedArgs = args as RowChangedArgs;
            if (rowChangedArgs == null)
            {
                return null;
            }

            // Each variable is the initiative param whose Id equals the ParamId the relation lists
            // at that index (0 to 4); the index, not the variable name, decides what is read.
            ParamBase RevertChannel = initiativeParamBases.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.Where(y => y.Index == 0).FirstOrDefault().ParamId);
            ParamBase Area = initiativeParamBases.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.Where(y => y.Index == 1).FirstOrDefault().ParamId);
            ParamBase ControlChannel = initiativeParamBases.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.Where(y => y.Index == 2).FirstOrDefault().ParamId);
            ParamBase LocationInfo = initiativeParamBases.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.Where(y => y.Index == 3).FirstOrDefault().ParamId);
            ParamBase outPower = initiativeParamBases.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.Where(y => y.Index == 4).FirstOrDefault().ParamId);

            // Values are compared as strings, so index 2 being "0", index 3 being "1" or index 4
            // being "0" is enough on its own to trigger the deletion.
            if (ControlChannel.Value == "0" || LocationInfo.Value.Equals("1") || outPower.Value == "0")
            {
                int Index = rowChangedArgs.CurrentTable.GetIndex(rowChangedArgs.CurrentRow);
                PassivityBlock block = relation.PassivityBlockCollection.Where(x => x.Index == 0).FirstOrDefault();
                DeleteChannelFromRoamList(Index, template, block);
            }
            return passivityParamBases;
        }

        private void DeleteChannelFromRoamList(int index, TemplateBase template, PassivityBlock block)
        {
            BlockData blockData = BlockDataFactory.Instance.FindBlockData(block.BlockId, template);

            // Missing block data or tables leave everything as it is.
            if (blockData == null || blockData.Table2D == null || blockData.Table2D.TableParams == null) return;
            for (int i = 0; i < blockData.Table2D.TableParams.Count; i++)
            {
                
                    TableParam tableParam = blockData.Table2D.TableParams[i];
                    if (tableParam == null) continue;
                    for (int j = 0; j < tableParam.RowParams.Count; j++)
                    {
                        RowItemParam rowparam = tableParam.RowParams[j];
                        ParamBase paramBase = rowparam.GetParamByParamId(block.ParamId);
                        if (paramBase != null)
                        {
                            int roundIndex=index;
                            // When the param's minimum is 1, the row position is shifted by one
                            // before comparing: position 2 matches "3" with Min 1 and "2"
                            // otherwise.
                            if(paramBase.Min.ToString()=="1") 
                            {
                                roundIndex=roundIndex+1;
                            }
                            if (paramBase.Value == roundIndex.ToString())
                            {
                                // Removing shifts later rows down, so the scan of this table stops
                                // here; at most one row per table is removed.
                                tableParam.RowParams.RemoveAt(j);
                                break;
                            }
                        }
                    }
            }
        }
    }
}
