/*
 * A validation rule for Ecll3 tables, keyed to a value parameter and a transform-mode parameter in
 * each row. It marks the source value KeySame when another row repeats both its value and its
 * mode. It also caps how many rows the table may still add, based on whether the new-row template
 * and any existing row use the BasedOnDataBusiness mode. CalculateRowItemRulePattern must run
 * before AppliedPassivityParamRule, because it sets the _isApply flag that the second method
 * checks.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using CommonBase.BaseDefine;

using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.Data.Entities;
using WELRITO.DataManager;

namespace WELRITO.ComplexRule
{
    /// <summary>
    /// 数字业务转换配合的联动组。
    /// </summary>
    public class DigitalServicesConvContactRule : ComlpexRuleBase
    {
        /// <summary>
        /// Instance state shared between the two overrides; it stays at its last value until
        /// CalculateRowItemRulePattern runs again.
        /// </summary>
        private bool _isApply;
        /// <summary>
        /// 获取组ID。
        /// </summary>
        /// <returns>组ID</returns>
        public override int GetLinkType()
        {
            return (int)InnerLinkTypeEnum.DigitalServicesConvContactRule;
        }
        /// <summary>
        /// 获取联动组适用的协议。
        /// </summary>
        /// <returns>协议类型。</returns>
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.Ecll3;
        }
        public override void CalculateRowItemRulePattern(Config.ComplexLink relation, CommonBase.BaseDefine.RowValueChangedArgs e)
        {
            // A row-change call with arguments turns the rule on; a call with null turns it off,
            // and AppliedPassivityParamRule then returns null.
            _isApply = e != null;
        }
        #region 处理联动组联动逻辑
        /// <summary>
        /// 处理联动组联动逻辑
        /// </summary>
        /// <param name="initiativeParamBases">主动参数列表。</param>
        /// <param name="passivityParamBases">被动参数列表。</param>
        /// <param name="relation">联动关系。</param>
        /// <param name="args">引用类型参数。</param>
        /// <param name="template">对联动组块的数据处理，实际是数据块的存储位置。</param>
        /// <returns>参数列表。</returns>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, Config.ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null || passivityParamBases == null || relation == null ||
              !initiativeParamBases.Any() || !passivityParamBases.Any())
            {
                return null;
            }
            if (!this._isApply)
            {
                return null;
            }
            // The value and the mode are found in the passive list by the ids of the initiative
            // entries with Index 0 and Index 1; both entries must exist in the configuration.
            ParamBase sourceParam = passivityParamBases.ToList().Find(x => x.Id == relation.InitiativeParamCollection.Find(a => a.Index == 0).ParamId);
            ParamBase sourceMode = passivityParamBases.ToList().Find(x => x.Id == relation.InitiativeParamCollection.Find(a => a.Index == 1).ParamId);
            // The result is reset before the scan, so a KeySame left from an earlier call is
            // cleared unless a duplicate is found again.
            sourceParam.SetValidateResult(ErrorTypeEnum.NoError);
            BlockData Block = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.Find(x => x.Index == 0).BlockId, template);
            #region 联动关系的判断
            if (Block == null || Block.Table == null || Block.Table.RowParams == null)
            {
                return null;
            }
            var table = Block.Table;
            var isSameParam = false;
            // These are the parameters of the table's DataTemplate; isSameParam becomes true when
            // the source parameter is the template's own parameter and not one of a row's.
            var dataParam = table.DataTemplate.GetParamByParamId(sourceParam.Id);
            var modeParam = table.DataTemplate.GetParamByParamId(sourceMode.Id);
            if (modeParam.UniqueId == sourceMode.UniqueId || dataParam.UniqueId == sourceParam.UniqueId)
            {
                isSameParam = true;
            }
            // For a row edit, the changed row must still be in its table; an index of -1 stops the
            // rule before the row count is changed.
            if (!isSameParam && args is RowValueChangedArgs)
            {
                var rowArgs = args as RowValueChangedArgs;
                var index = rowArgs.CurrentTable.RowParams.IndexOf(rowArgs.CurrentRow);
                if (index < 0)
                {
                    return null;
                }
            }
            // Modes are compared as the enum's integer in string form, so a row is counted only if
            // its stored Value is exactly that number as text.
            var isSelectedDataBusiness = false;
            foreach (var rowItemParam in table.RowParams)
            {
                var rowParam = rowItemParam.GetParamByParamId(sourceParam.Id);
                var rowMode = rowItemParam.GetParamByParamId(sourceMode.Id);
                if (((int)DataEmergencyBaseSetInfo.TransPattern.BasedOnDataBusiness).ToString() == rowMode.Value)
                {
                    isSelectedDataBusiness = true;
                }
                // A duplicate is another row with both the same value and the same mode. The row
                // holding the source parameters is skipped. No check is made while adding rows.
                // A match marks KeySame; the scan goes on so every row's mode is counted.
                if (rowMode.UniqueId != sourceMode.UniqueId && rowParam.UniqueId != sourceParam.UniqueId &&
                    !(args is AddRowArgs) && !(args is BatchAddRowArgs) &&
                    rowParam.Value == sourceParam.Value && rowMode.Value == sourceMode.Value)
                {
                    sourceParam.SetValidateResult(ErrorTypeEnum.KeySame);
                    continue;
                }
            }
            // The cap depends on the template's mode. Example: if the template is
            // BasedOnDataBusiness and no row uses it yet, SetCanAddRowsCount(1) allows one more
            // row; once a row uses it, the count becomes 0. Any other template mode passes null.
            if (((int)DataEmergencyBaseSetInfo.TransPattern.BasedOnDataBusiness).ToString() == modeParam.Value)
            {
                if (isSelectedDataBusiness)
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
            #endregion
            // The initiative list is returned, not the passive one.
            return initiativeParamBases;
        }
        #endregion
    }
}
