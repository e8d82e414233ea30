/*
 * Removes from a table the row that refers to a column of a two-dimensional block, picking the
 * column whose name equals the driving parameter's value. The relation's entry with Index 1 gives
 * the two-dimensional block, and its entry with Index 0 gives the table and the column that holds
 * column positions. Only the first matching row is deleted, and the changed blocks are returned;
 * any failed lookup returns null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel.Composition;

using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using G2CPS.DataManager.Operator;

using System.ComponentModel.Composition;
using WELRITO.Config;
using WELRITO.ComplexRule;
using WELRITO.ComplexRule.LinkRuleBase;

namespace WELRITO.ComplexRule
{
    class SubgroupAliasRule : ComlpexRuleBase
    {
        /// <summary>
        /// Returns false here, unlike the status-message rule, which keeps the base behaviour.
        /// </summary>
        public override bool IsNeedAppliedRule()
        {
            return false;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.Config;
        }

        public override int GetLinkType()
        {
            return 3012;
        }
        protected override ICollection<BlockData> AppliedPassivityBlockRule(ICollection<ParamBase> initiativeParamBases,ICollection<BlockData> passivityBlockDatas, ComplexLink relation, CommonBase.BaseDefine.BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null || passivityBlockDatas == null || relation == null || !initiativeParamBases.Any() || !passivityBlockDatas.Any())
            {
                return null;
            }
            // The driving parameter is the one whose id matches the relation's initiative entry
            // with Index 0, not simply the first in the collection.
            ParamBase initiativeParam = initiativeParamBases.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 0).ParamId);
            if (initiativeParam == null)
            {
                return null;
            }

            BlockData passivityBlockData = passivityBlockDatas.FirstOrDefault(x => x.ID == relation.PassivityBlockCollection.FirstOrDefault(y => y.Index == 1).BlockId);
            if (passivityBlockData == null || passivityBlockData.Table2D == null || passivityBlockData.Table2D.TableParams == null||passivityBlockData.Table2D.TableParams.Count<=0)
            {
                return null;
            }
            // Stays -1 when no column name matches, and then no row is removed.
            int initiativeValue =-1;
            for (int i = 0; i < passivityBlockData.Table2D.TableParams.Count; i++)
            {
                TableParam x=passivityBlockData.Table2D.TableParams[i];
                // Column names are compared to the parameter's value. Example: with columns named
                // A, B and C and a value of B, the position is 1.
                if (x.Name == initiativeParam.Value)
                {
                    initiativeValue = i;
                    break;
                }
            }

            if (initiativeValue < 0)
            {
                return null;
            }

            // The table block is the passive entry with Index 0, while the two-dimensional block
            // above is the entry with Index 1.
            BlockData blockData = passivityBlockDatas.FirstOrDefault(x => x.ID == relation.PassivityBlockCollection.FirstOrDefault(y => y.Index == 0).BlockId);
            if (blockData == null || blockData.Table == null || blockData.Table.RowParams.Count <= 0)
            {
                return null;
            }
            for (int j = 0; j < blockData.Table.RowParams.Count; j++)
            {
                RowItemParam rowparam = blockData.Table.RowParams[j];
                // The row's value is matched against the column position as a string, so the
                // example position 1 matches a value of "1".
                if (rowparam.GetParamByParamId(relation.PassivityBlockCollection.FirstOrDefault(y => y.Index == 0).ParamId).Value == initiativeValue.ToString())
                {
                    blockData.Table.RowParams.RemoveAt(j);
                    // Stops after the first match, so any later rows holding the same position are
                    // kept.
                    break;
                }
            }

            return passivityBlockDatas;
        }
    }
}
