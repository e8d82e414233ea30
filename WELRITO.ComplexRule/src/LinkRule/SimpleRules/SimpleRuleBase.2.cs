/*
 * Applies the simple-rule set to passive parameters and picks the path by where the update came
 * from. CalculateTableRulePattern stores in _isTableUpdate whether the triggering event came from
 * a table. AppliedPassivityParamRule reads that flag only on project load (null args), so the flag
 * holds whatever the previous CalculateTableRulePattern call saw. Parameter and row edits are
 * handed to SimpleRuleHelper.ApplySimpleRule, and the helper's list is returned as the passive
 * parameters.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using CommonBase.BaseDefine;
using DotNet.Log4Net;
using System;
using WELRITO.ComplexRule.Helpers.SimpleRule;
using ParamBase = WELRITO.Data.BusinessData.ParamBase;
using WELRITO.DBService.Common.EnumsDefine;

namespace WELRITO.ComplexRule.LinkRule.SimpleRules
{
    public class SimpleRuleBase : ComlpexRuleBase
    {
        /// <summary>
        /// Set by CalculateTableRulePattern and read on project load; it is true only when the last
        /// event's Source was UpdateSource.Table.
        /// </summary>
        private bool _isTableUpdate;

        /// <summary>
        /// 获取联动类型
        /// </summary>
        /// <returns></returns>
        public override int GetLinkType()
        {
            return 9000;
        }

        /// <summary>
        /// 获取联动产品的类型
        /// </summary>
        /// <returns></returns>
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.Common;
        }

        /// <summary>
        /// 计算TableRule关键参数
        /// </summary>
        /// <param name="relation"></param>
        /// <param name="e">触发联动的对象 如果为 null 计算的是项目加载的参数</param>
        public override void CalculateTableRulePattern(ComplexLink relation, BaseSourceArgs e)
        {
            // A null event (project load) counts as not a table update, so the flag is false.
            if (e != null && e.Source == UpdateSource.Table)
            {
                _isTableUpdate = true;
            }
            else
            {
                _isTableUpdate = false;
            }
        }

        /// <summary>
        /// 启动简单联动
        /// </summary>
        /// <param name="initiativeParamBases"></param>
        /// <param name="passivityParamBases"></param>
        /// <param name="relation"></param>
        /// <param name="args">参数为空 即为项目加载时的信息</param>
        /// <param name="template"></param>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // A missing template also returns null, since every helper call below needs it.
            if (initiativeParamBases == null || relation == null || template == null)
            {
                return null;
            }

            var result = new List<ParamBase>();

            //项目加载时的信息计算
            if (args == null)
            {
                // On load with the flag still true from a table event, nothing is initialized and
                // the empty list at the end is returned.
                if (_isTableUpdate == false)
                {
                    result = SimpleRuleHelper.InitSimpleRules(template, true);
                    return result;
                }

            }
            else
            {
                if (args.Source == UpdateSource.Param)
                {
                    // 通过UI编辑表的值
                    var valueChanged = args as ValueChangedArgs;
                    ParamBase initiativeParam = valueChanged.CurrentParamBase;
                    InitiativeParam model = relation.InitiativeParamCollection.FirstOrDefault(x => x.ParamId == initiativeParam.Id);
                    result = SimpleRuleHelper.ApplySimpleRule(template, initiativeParam, false);
                    return result;
                }
                else if (args.Source == UpdateSource.Row)
                {
                    // 通过UI编辑表格的值
                    var rowValueChanged = args as RowValueChangedArgs;
                    ParamBase pb = rowValueChanged.CurrentRow.GetParamByParamId(rowValueChanged.ParamId);
                    // Compares the stored value with the incoming one through Equals, so the last
                    // argument to ApplySimpleRule is false when they differ and true when they
                    // match; for example, stored "3" and changed "3" gives true.
                    var valueChanged = !pb.Value.Equals(rowValueChanged.ChangedValue);
                    if (valueChanged)
                    {
                        result = SimpleRuleHelper.ApplySimpleRule(template, rowValueChanged.CurrentRow, pb, false);
                    }
                    else
                    {
                        result = SimpleRuleHelper.ApplySimpleRule(template, rowValueChanged.CurrentRow, pb, true);
                    }
                    return result;
                }
            }
            
            // Reached on load after a table event, and for any Source other than Param or Row; the
            // result is then an empty list, not null.
            return result;
        }
    }
}
