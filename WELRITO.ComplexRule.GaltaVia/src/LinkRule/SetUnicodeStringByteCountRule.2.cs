/*
 * Registered as link type 12, the rule writes the UTF-16 byte count of a text parameter into a
 * target parameter in the same row. The source is the initiative parameter at relation index 0,
 * and the target is the passive parameter at index 0. For rows of block 808 whose parameter at
 * initiative index 1 holds "10", the parameter at index 2 becomes the source when it is
 * configured. The initialization pass fills the table template and every row of the source block.
 * A RowValueChangedArgs event recomputes only the edited row, and other events change nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using CommonBase.BaseDefine;
using G2CPS.DBService.Common.EnumsDefine;
using WELRITO.DataManager;
using G2CPS.SetUpProcedure;
using Microsoft.CSharp.RuntimeBinder;

namespace WELRITO.ComplexRule.LinkRule
{
    /// <summary>
    /// [将主动方参数内输入的数据的字节数自动地计算出来，赋值给被动方的参数]
    /// </summary>
    public class SetUnicodeStringByteCountRule : ComlpexRuleBase
    {
        /// <summary>
        /// This id is compared with both the initialization block's id and the event's block id to
        /// turn on the per-row source switch.
        /// </summary>
        const  int trunkingOnetouchBlockId = 808;
        /// <summary>
        /// 获取规则ID
        /// </summary>
        /// <returns>规则ID</returns>
        public override int GetLinkType()
        {
            return 12;
        }

        /// <summary>
        /// 获取适用产品类型
        /// </summary>
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.G2All;
        }

        /// <summary>
        /// 被动方参数规则
        /// </summary>
        /// <param name="initiativeParamBases">主动方参数</param>
        /// <param name="passivityParamBases">被动方参数</param>
        /// <param name="relation">规则配置</param>
        /// <param name="args">主动方事件触发参数</param>
        /// <param name="template">数据模板对象</param>
        /// <returns>数据发生发生更改的被动方参数集合</returns>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {

            if (initiativeParamBases == null || passivityParamBases == null || relation == null ||
               initiativeParamBases.Count() == 0 || passivityParamBases.Count() == 0)
            {
                return null;
            }
            if (template == null)
                return null;
            var initbNameConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0);
            var initOnetouchDeviceTypeParam = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2);
            var passzNameConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0);
            var initOnetouchModeParam = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1);
            // Only the name and target entries are required; without the index 2 entry, the name
            // parameter stays the source.
            if (initbNameConfig == null ||  passzNameConfig == null)
            {
                return null;
            }
            //1. 初始化赋值
            if (args == null)
            {
                var initBlock = BlockDataFactory.Instance.FindBlockData(initbNameConfig.BlockId, template, false);
                // Only table and row-item blocks are filled; any other block type is skipped.
                if (initBlock != null && (initBlock.BlockType == BlockType.TableBlock||initBlock.BlockType==BlockType.RowItem))
                {
                    var initTemplate = initBlock.Table.DataTemplate;
                    // The table template row is filled as well as the stored rows.
                    SetRowData(initTemplate, initbNameConfig.ParamId, passzNameConfig.ParamId);
                    foreach (var row in initBlock.Table.RowParams)
                    {
                        // These are reset for each row so that one row's switch to the device-type
                        // source does not carry over to the next row.
                        var initial = initbNameConfig.ParamId;
                        var target = passzNameConfig.ParamId;
                        if (initBlock.ID==trunkingOnetouchBlockId)
                        {
                            var typeparam = row.GetParamByParamId(initOnetouchModeParam.ParamId);
                            // A row that lacks the mode parameter is skipped and keeps its old
                            // count.
                            if (typeparam==null)
                                continue;
                            if (typeparam.Value.Equals("10")&&initOnetouchDeviceTypeParam!=null)
                            { 
                                initial = initOnetouchDeviceTypeParam.ParamId;
                            }
                        }
                        SetRowData(row, initial, target);
                    }

                }

            }
            else if (args is RowValueChangedArgs)
            {
                var initial = initbNameConfig.ParamId;
                var target = passzNameConfig.ParamId;
                var currentRow = args as RowValueChangedArgs;
                if (currentRow.GetBlockId() == trunkingOnetouchBlockId)
                {
                    var typeparam = currentRow.CurrentRow.GetParamByParamId(initOnetouchModeParam.ParamId);
                    // In block 808, a row without the mode parameter ends the rule with null and
                    // reports no change.
                    if (typeparam==null)
                        return null;
                    if (typeparam.Value.Equals("10") && initOnetouchDeviceTypeParam != null)
                    {
                        initial = initOnetouchDeviceTypeParam.ParamId;
                    }
                }
                SetRowData(currentRow.CurrentRow, initial, target);
            }
            return passivityParamBases;
        }


        void SetRowData(RowItemParam row, int sourceParamId, int targetParamId)
        {
            if (row == null)
            {
                return;
            }
      
            var initiativePb = row.GetParamByParamId(sourceParamId);
            var passivityPb = row.GetParamByParamId(targetParamId);

            if (initiativePb == null || passivityPb == null)
            {
                return;
            }

            // Each UTF-16 code unit counts as two bytes. "ABC" gives "6" and an empty string gives
            // "0". A character outside the basic plane uses two code units, so it gives 4.
            var value = string.Format("{0}", 2 * initiativePb.Value.Length);

            passivityPb.SetRamValue(value, false);
        }
    }
}
