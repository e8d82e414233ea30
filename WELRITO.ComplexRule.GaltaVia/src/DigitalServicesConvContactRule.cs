/*
 * Checks the rows of a data channel table so that no two rows repeat the same pair of values, and
 * limits how many rows may be added. CalculateRowItemRulePattern sets the instance flag _isApply
 * from the event it receives, and AppliedPassivityParamRule does nothing unless that flag is set,
 * so the two calls depend on their order. The apply step clears the error on the first edited
 * param, then scans every row for duplicate pairs and for a type value of "2". From the template
 * row's type it then sets how many rows can still be added.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using CommonBase.BaseDefine;
using WELRITO.Data;
using WELRITO.Config;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;

namespace WELRITO.ComplexRule
{
    public class DigitalServicesConvContactRule : ComlpexRuleBase
    {
        /// <summary>
        /// Shared between calls on this instance; it holds its last value until
        /// CalculateRowItemRulePattern runs again.
        /// </summary>
        private bool _isApply = false;
        public override int GetLinkType()
        {//D-AMR规则关系
            return 2009;
        }
        public override LinkProductType GetProdcutType()
        {//数字类型
            return LinkProductType.GM339D_H2;
        }

        public override void CalculateRowItemRulePattern(ComplexLink relation, RowValueChangedArgs e)
        {
            _isApply = e != null;
        }

        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null || passivityParamBases == null || relation == null
                            || !initiativeParamBases.Any() || !passivityParamBases.Any())
            {
                return null;
            }

            if (!_isApply)
            {
                return null;
            }

            //获得第二边的每一个参数
            ParamBase params1 = passivityParamBases.ToList().Find(x => x.Id == relation.InitiativeParamCollection.Find(a => a.Index == 0).ParamId);
            ParamBase params2 = passivityParamBases.ToList().Find(x => x.Id == relation.InitiativeParamCollection.Find(a => a.Index == 1).ParamId);
            // The error is cleared first, so it stays set only if the scan below finds a
            // duplicate.
            params1.SetValidateResult(ErrorTypeEnum.NoError);
            //获得数据通道的模板行
            BlockData passivityBlockData = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.Find(x => x.Index == 0).BlockId, template);
            if (passivityBlockData == null || passivityBlockData.Table == null || passivityBlockData.Table.RowParams == null)
            {
                return null;
            }
            var table = passivityBlockData.Table;

            bool ConfContactFlag = false;
            var templatep1 = table.DataTemplate.GetParamByParamId(params1.Id);
            var templatep2 = table.DataTemplate.GetParamByParamId(params2.Id);
            // A match by UniqueId means the edited params are the table's template row itself
            // rather than a stored row.
            if (templatep2.UniqueId == params2.UniqueId || templatep1.UniqueId == params1.UniqueId)
            {
                ConfContactFlag = true;
            }
            if (!ConfContactFlag)
            {
                if (args is RowValueChangedArgs)
                {
                    var xargs = args as RowValueChangedArgs;
                    // An edited row that is not in this table's rows is ignored.
                    if (xargs.CurrentTable.RowParams.IndexOf(xargs.CurrentRow) < 0)
                    {//如果发生时，不是本地行时返回
                        return null;
                    }
                }
            }
            //是否包含会议通话
            bool hasConv = false;
            foreach (RowItemParam row in table.RowParams)
            {
                ParamBase p1 = row.GetParamByParamId(params1.Id);
                ParamBase p2 = row.GetParamByParamId(params2.Id);
                // hasConv becomes true if any row's second param equals "2".
                if (2.ToString() == p2.Value)
                {
                    hasConv = true;
                }
                // Skips the edited row itself (matched by UniqueId), since comparing it with
                // itself would always look like a duplicate.
                if (p2.UniqueId != params2.UniqueId)
                {//如果是参数2发生的改变，不需要判断是否有当前呼叫的号码
                    if (p1.UniqueId != params1.UniqueId)
                    {//如果是参数1发生的变化，不需要判断当前呼叫的号码是否重复
                        // Newly added rows are not checked for duplicates.
                        if (!(args is AddRowArgs || args is BatchAddRowArgs))
                        {//如果是添加行，行数据肯定是没有的数据，不需要 判断是否重复
                            if (p1.Value == params1.Value && p2.Value == params2.Value)
                            {
                                params1.SetValidateResult(ErrorTypeEnum.SendUniqueMcgNumberError);
                                // Every duplicate sets the same error; the scan goes on so every row's type is counted.
                                continue;
                            }
                        }
                    }
                }
            }
            // When the template row's type is "2", at most one row of that type is allowed: no
            // more rows once one exists, otherwise one. Any other template type passes null to
            // SetCanAddRowsCount.
            if ((2).ToString() == templatep2.Value)
            {
                if (hasConv)
                {
                    table.SetCanAddRowsCount(0);
                }
                else
                {
                    table.SetCanAddRowsCount(1);
                }
            }
            else
            {
                table.SetCanAddRowsCount(null);
            }
            return initiativeParamBases;
        }

    }
}
