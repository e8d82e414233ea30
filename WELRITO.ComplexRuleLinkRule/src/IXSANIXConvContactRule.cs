/*
 * Checks a table for rows that repeat the active R and T value pair, marks the active R parameter
 * as redundant when it finds one, and limits how many rows may be added.
 * CalculateRowItemRulePattern has to run before AppliedPassivityParamRule. It sets the shared
 * _isApply field, and the rule does nothing unless the last row-change args it received were
 * non-null. The rule compares each table row with the passive R and T parameters chosen by
 * initiative entries 0 and 1. It then sets the table's add-row allowance from the row template's T
 * value and from whether any matching row has T equal to 2.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.DataManager;
using WELRITO.Data.BusinessData;
using CommonBase.BaseDefine;

namespace WELRITO.ComplexRule.LinkRule
{
    /// <summary>
    /// 关联规则   ENS转换触点
    /// </summary>
    public class IXSANIXConvContactRule : ComlpexRuleBase
    {
        /// <summary>
        /// Written by CalculateRowItemRulePattern and read by AppliedPassivityParamRule; it keeps
        /// its last value across calls on the same instance.
        /// </summary>
        private bool _isApply = false;
        /// <summary>
        /// 默认值
        /// </summary>
        private const Int32 DefaultValue = 0;
        public override int GetLinkType()
        {
            return (int)ComplexLinkRule.检查数字与模拟通道个数;
        }

        /// <summary>
        /// 是否适用PDC
        /// </summary>
        /// <returns></returns>
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.PDC;
        }

        /// <summary>
        /// 计算行值改变tag
        /// </summary>
        /// <param name="relation"></param>
        /// <param name="e"></param>
        public override void CalculateRowItemRulePattern(ComplexLink relation, RowValueChangedArgs e)
        {
            _isApply = e == null ? false : true;
        }
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null || passivityParamBases == null || relation == null || !initiativeParamBases.Any() || !passivityParamBases.Any())
            {
                return null;
            }
            if (!_isApply)
                return null;

            var rinActive = passivityParamBases.ToList().Find(
                    x => x.Id == relation.InitiativeParamCollection.Find(a => a.Index == 0).ParamId
                );
            var tinActive = passivityParamBases.ToList().Find(
                    x => x.Id == relation.InitiativeParamCollection.Find(a => a.Index == 1).ParamId
                );
            // The error is cleared before the scan, so a redundancy mark from an earlier check
            // does not survive when no duplicate is found now.
            rinActive.SetValidateResult(ErrorTypeEnum.None); //将错误清除
            var block = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.Find(x => x.Index == 0).BlockId, template);
            if (block == null || block.Table == null || block.Table.RowParams == null)
            {
                return null;
            }
            var flag = false;
            var rPara = block.Table.DataTemplate.GetParamByParamId(rinActive.Id);//行模版 r
            var tPara = block.Table.DataTemplate.GetParamByParamId(tinActive.Id);//行模版 t
            // flag is true when either passive parameter is the row template's own instance,
            // matched by UniqueId; in that case no redundancy error is raised and the row-index
            // check is skipped.
            if (tPara.UniqueId == tinActive.UniqueId || rPara.UniqueId == rinActive.UniqueId)
            {
                flag = true;
            }
            if (!flag)
            {
                // For a row edit, a current row that is no longer among its table's rows ends the
                // rule with null.
                if (args is RowValueChangedArgs)
                {
                    var rowargs = args as RowValueChangedArgs;
                    var rowIndex = rowargs.CurrentTable.RowParams.IndexOf(rowargs.CurrentRow);
                    if (rowIndex < 0)
                    {
                        return null;
                    }
                }
            }
            var cVal = false;
            var rParam = (ParamBase)null;
            var tParam = (ParamBase)null;
            //行的参数 r
            foreach (RowItemParam row in block.Table.RowParams)
            {
                rParam = row.GetParamByParamId(rinActive.Id);
                tParam = row.GetParamByParamId(tinActive.Id);
                // Rows match by value, not by instance, so the edited row itself always matches.
                if (rParam.Value == rinActive.Value && tParam.Value == tinActive.Value)
                {
                    // int.Parse runs only on matching rows, so cVal records whether any match has
                    // T equal to 2, including the edited row itself.
                    if (int.Parse(tParam.Value) == 2) cVal = true;

                    // A row is a duplicate only if it is a different instance for both R and T, so
                    // the edited row never marks itself as redundant.
                    if (tParam.UniqueId != tinActive.UniqueId && rParam.UniqueId != rinActive.UniqueId && !flag)
                    {
                        rinActive.SetValidateResult(ErrorTypeEnum.Redundancy);
                    }
                }
            }
            // Example: with a template T of "2", a matching row with T 2 sets the allowance to
            // DefaultValue (0), and no such row sets it to 1; any other template T passes null.
            if (2.ToString() == tPara.Value)
            {
                if (cVal)
                {
                    block.Table.SetCanAddRowsCount(DefaultValue);
                }
                else
                {
                    block.Table.SetCanAddRowsCount(1);
                }
            }
            else
            {
                block.Table.SetCanAddRowsCount(null);
            }
            // On a full run the initiative parameters are returned, unlike the early exits, which
            // return null.
            return initiativeParamBases;
        }
    }
}
