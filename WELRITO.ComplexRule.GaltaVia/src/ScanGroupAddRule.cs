/*
 * For link type 3026 on GT products, this rule keeps the first row of each related table pointing
 * at a value that exists in a reference table. With no source args it checks every table of the
 * block at Index 0 against the block at Index 1. If the reference table has no rows, it clears
 * every table's rows. Otherwise it keeps the first row's value when a reference row matches it,
 * and if none does, it resets the value to the first reference row's value. For AddTableArgs it
 * applies the same rule to the added table only, without the match check. All changes are made in
 * place, and every path returns null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using CommonBase.BaseDefine;

namespace WELRITO.ComplexRule
{
    /// <summary>
    /// 增加扫描组时应用复杂规则
    /// </summary>
    public class ScanGroupAddRule : ComlpexRuleBase
    {
        /// <summary>
        /// 应用规则的产品类型
        /// </summary>
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.GT;
        }

        /// <summary>
        /// 应用规则的类型
        /// </summary>
        public override int GetLinkType()
        {
            return 3026;
        }

        /// <summary>
        /// 应用被引用参数的复杂规则
        /// </summary>
        /// <param name="initiativeParamBases">引用参数集合</param>
        /// <param name="passivityBlockDatas">被引用块集合</param>
        /// <param name="relation">复杂关系</param>
        /// <param name="args">源参数</param>
        /// <returns>被影响块集合</returns>
        protected override ICollection<BlockData> AppliedPassivityBlockRule(ICollection<ParamBase> initiativeParamBases, ICollection<BlockData> passivityBlockDatas, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
        	// Missing or empty inputs end the rule before any block is looked up, so nothing
        	// changes.
        	if (initiativeParamBases == null || passivityBlockDatas == null || relation == null ||
                !initiativeParamBases.Any() || !passivityBlockDatas.Any())
            {
                return null;
            }

            // With no source args, every existing table of the target block is checked, not just a
            // newly added one.
            if(args == null)
            {
                //复制
                BlockData bdCopy = BlockDataFactory.Instance.FindBlockData(relation.PassivityBlockCollection.FirstOrDefault(e => e.Index == 1).BlockId, template, false);
                TableParam copyTable = bdCopy.Table;
                BlockData bd = BlockDataFactory.Instance.FindBlockData(relation.PassivityBlockCollection.FirstOrDefault(e => e.Index == 0).BlockId, template, false);
                foreach (TableParam itemTable in bd.Table2D.TableParams)
                {
                    // An empty reference table leaves no value to point at, so each table's rows
                    // are all removed.
                    if(!copyTable.RowParams.Any())
                    {
                        itemTable.RowParams.Clear();
                    }
                    else
                    {
                        // Only the first row of each table is examined; later rows keep their
                        // values.
                        if (itemTable.RowParams.Any())
                        {
                            RowItemParam item = itemTable.RowParams.FirstOrDefault();
                            ParamBase paramBase = item.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 0).ParamId);
                            // A reference row whose Index 1 parameter equals the first row's value
                            // means that value is still valid, and the row is left unchanged.
                            RowItemParam copyItem = copyTable.RowParams.FirstOrDefault(p => p.GetParamByParamId(relation.PassivityBlockCollection.FirstOrDefault(e => e.Index == 1).ParamId).Value.Equals(paramBase.Value));
                            if(copyItem == null)
                            {
                                // With no match, the value falls back to the first reference row;
                                // for example, if the reference rows hold A and B and the row
                                // holds C, the row becomes A.
                                ParamBase copyParamBase = copyTable.RowParams.FirstOrDefault().GetParamByParamId(relation.PassivityBlockCollection.FirstOrDefault(e => e.Index == 1).ParamId);
                                paramBase.SetRamValue(copyParamBase.Value, false);
                            }
                        }
                    }
                }
            }
            else
            {
                // Source args of any other type make no change.
                if (args is AddTableArgs)
                {
                    BlockData bd = BlockDataFactory.Instance.FindBlockData(relation.PassivityBlockCollection.FirstOrDefault(e => e.Index == 1).BlockId, template, false);
                    TableParam table = bd.Table;
                    AddTableArgs args1 = args as AddTableArgs;
                    // Same rule as above, applied only to the table that was just added.
                    if (!table.RowParams.Any())
                    {
                        args1.AddTable.RowParams.Clear();
                    }
                    else
                    {
                        if (args1.AddTable.RowParams.Any())
                        {
                            RowItemParam item = args1.AddTable.RowParams.FirstOrDefault();
                            ParamBase paramBase = item.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 0).ParamId);
                            // The added table's first row always takes the first reference row's
                            // value, because a new table has no earlier choice to keep.
                            ParamBase copyParamBase = table.RowParams.FirstOrDefault().GetParamByParamId(relation.PassivityBlockCollection.FirstOrDefault(e => e.Index == 1).ParamId);
                            paramBase.SetRamValue(copyParamBase.Value, false);
                        }
                    }
                }
            }
            
           
            

            // Results are written into the existing rows, so callers receive null here as on the
            // early exit.
            return null;
        }
    }
}
