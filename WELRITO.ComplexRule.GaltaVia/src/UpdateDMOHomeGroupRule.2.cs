/*
 * Keeps a passive DMO home group parameter in step with linked trunk tables for an OMC link rule.
 * AppliedPassivityParamRule first filters the incoming event. On row deletions it calls DeleteRow
 * and then has LinkRuleService remove related table rows. On table additions and virtual updates
 * it rebuilds virtual parameters through LinkRuleService. DeleteRow gathers the trunk indexes held
 * by the deleted rows, reading a column chosen by the initiative block the rows came from, and
 * drops those indexes from the group parameter's value range.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.Config;
using WELRITO.ComplexRule.LinkRuleBase;
using WELRITO.DataManager;
using G2CPS.DBService.Context;
using WELRITO.Data.Trunk;
using CommonBase.BaseDefine;


namespace WELRITO.ComplexRule
{
    /// <summary>
    /// Link rule keyed by GetLinkType and GetProdcutType; all of its work happens inside
    /// AppliedPassivityParamRule.
    /// </summary>
    public class UpdateDMOHomeGroupRule : VirtualUpdateComplexBase
    {
        /// <summary>
        /// Marks a missing or unparsable index; DeleteRow stops as soon as the folder index is
        /// below zero.
        /// </summary>
        private readonly int noneValue = -1;

        #region 联动规则一些基础定义
        /// <summary>
        /// The enum value cast to int is the id this rule is matched under.
        /// </summary>
        public override int GetLinkType()
        {
            return (int)GaltaViaType.InitUpdateDMOHomeGroup;
        }


        /// <summary>
        /// 所属产品类型
        /// </summary>
        /// <returns></returns>
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.OMC;
        }
        #endregion

        /// <summary>
        /// 应用规则计算
        /// </summary>
        /// <param name="initiativeParamBases">联动主动方的参数，与这个规则相关的联动主动方的参数取出来的集合，一条联动关系，只包含一条规则（联动主体）,没用到，取其中主体值</param>
        /// <param name="passivityParamBases">联动被动方的参数，与这个规则相关的联动被动方的参数取出来的集合，只包含一个块的参数集合</param>
        /// <param name="relation">一条联动关系，一个主要联动规则（联动主体）</param>
        /// <param name="args">事件参数，描述被修改参数、修改事件类型等</param>
        /// <param name="template"></param>
        /// <returns>更新后的参数集合，通过事件参数，对界面其他表格进行更新</returns>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // An empty initiative collection is treated like a null one, and null means no
            // parameters were updated.
            if (relation == null || initiativeParamBases == null || passivityParamBases == null || !initiativeParamBases.Any())
                return null;
            // Cell edits and pre-save checks never change this rule's data.
            if (args is RowValueChangedArgs || args is CheckCurrentRowBeforeSaveArgs)
                return null;

            // A passive block with exactly one parameter is skipped before any delete or virtual
            // handling.
            if (1 == passivityParamBases.Count)
            {
                return null;
            }

            if (args is DeleteRowArgs || args is BatchDeleteRowArgs)
            {
                // Each lookup reads ParamId straight from the relation entry found for the index,
                // so the relation must contain both the folder and group indexes.
                // dmoHomeGroupParam ends up holding the folder-index parameter, and
                // dmoHomeFloderParam holds the group-index one.
                var dmoHomeGroupParam = passivityParamBases.FirstOrDefault(u => { return u.Id == relation.PassivityParamCollection.FirstOrDefault(x => { return (int)DMO_HomeGroup.DMO_HomeFolderIndex == x.Index; }).ParamId; });
                var dmoHomeFloderParam = passivityParamBases.FirstOrDefault(u => { return u.Id == relation.PassivityParamCollection.FirstOrDefault(x => { return (int)DMO_HomeGroup.DMO_HomeGroupIndex == x.Index; }).ParamId; });
                // The arguments are passed crosswise, so inside DeleteRow dmoHomeGroupParam is the
                // group-index parameter and dmoHomeFloderParam is the folder-index parameter.
                if (dmoHomeGroupParam != null && dmoHomeFloderParam != null)
                    DeleteRow(dmoHomeFloderParam, dmoHomeGroupParam, args, relation, template);
                // Related-table rows are deleted even when the two parameters were not found.
                LinkRuleService.Instance.DeleteRelateTableRow(template, args, relation);
                // The single returned entry is the group-index parameter and may be null.
                return new List<ParamBase>() { dmoHomeFloderParam };
            }
            else
            {
                // Add and update events rebuild virtual parameters only for the affected table.
                // Table deletions do nothing. Any other event rebuilds them for the whole block of
                // the first passive parameter.
                if (args is AddTableArgs)
                    LinkRuleService.Instance.InitTableVirtualParams(template, relation, (args as AddTableArgs).AddTable);
                else if (args is BatchAddRowArgs)
                    LinkRuleService.Instance.InitTableVirtualParams(template, relation, (args as BatchAddRowArgs).CurrentTable);
                else if (args is UpdateVirtualArgs)
                {
                    // Every row first loses its virtual parameters with id -65534, so the table
                    // holds none of them when InitTableVirtualParams runs.
                    var table = (args as UpdateVirtualArgs).CurrentTable;
                    foreach (var row in table.RowParams)
                        row.VirtualParams.RemoveAll((p) => { return p.Id == -65534; });
                    LinkRuleService.Instance.InitTableVirtualParams(template, relation, (args as UpdateVirtualArgs).CurrentTable);
                }
                else if (args is DeleteTableArgs || args is BatchDeleteTableArgs)
                { }
                else
                    LinkRuleService.Instance.InitAllVirtualParams(template, relation, relation.PassivityParamCollection.FirstOrDefault().BlockId);

                // Non-delete events report no updated parameters.
                return null;
            }



        }

        #region 联动更新

        /// <summary>
        /// Works only on the two delete event kinds and only when the folder parameter holds a
        /// non-negative integer.
        /// </summary>
        private void DeleteRow(ParamBase dmoHomeGroupParam, ParamBase dmoHomeFloderParam, BaseSourceArgs args, ComplexLink relation, TemplateBase template)
        {
            if (!(args is DeleteRowArgs) && !(args is BatchDeleteRowArgs))
                return;

            // Block data is resolved from the passive parameter at index 0 and the current
            // template.
            var blockData = BlockDataFactory.Instance.FindBlockData(relation.PassivityParamCollection.FirstOrDefault(e => { return 0 == e.Index; }).BlockId, template, false);

            int currentFloderIndex = this.noneValue;
            // A non-numeric folder value leaves -1 and ends the method at the next check.
            if (!int.TryParse(dmoHomeFloderParam.Value, out currentFloderIndex))
                currentFloderIndex = noneValue;

            if (currentFloderIndex < 0)
                return;

            var foldee_Id = relation.PassivityParamCollection.FirstOrDefault(x => { return x.Index == 4; }).ParamId;
            var dmoHomeFolderTable = blockData.Table2D.TableParams.FirstOrDefault(x => { return x.AttachedData.FirstOrDefault(u => { return u.Id == foldee_Id; }).Value.Equals(currentFloderIndex.ToString()); });

            // Collects the trunk indexes read from the deleted rows; rows whose value is missing
            // or non-numeric add nothing.
            List<int> deleteIndexs = new List<int>();
            if (args is DeleteRowArgs)
            {
                var deleteArgs = args as DeleteRowArgs;
                int deleteTrunkIndex = 0;
                // The block the rows were deleted from picks the column. Rows from the trunk-index
                // block supply the DMO_TrunkIndex column, and rows from the trunk group info block
                // supply passive index 0.
                if (deleteArgs.GetBlockId() == relation.InitiativeParamCollection.FirstOrDefault(x => { return x.Index == (int)MP_DMO_MultipleLocation.TrunkGroupInfo_Trunk_Index; }).BlockId)
                {
                    var deleteTrunkIndexParam = deleteArgs.DeletedRow.GetParamByParamId(relation.PassivityParamCollection.FirstOrDefault(x => { return x.Index == (int)DMO_HomeGroup.DMO_TrunkIndex; }).ParamId);
                    if (deleteTrunkIndexParam != null && int.TryParse(deleteTrunkIndexParam.Value, out deleteTrunkIndex))
                        deleteIndexs.Add(deleteTrunkIndex);
                }
                else if (deleteArgs.GetBlockId() == relation.InitiativeParamCollection.FirstOrDefault(x => { return x.Index == (int)TrunkGroup2DMO.TrunkGroupInfo_Index; }).BlockId)
                {
                    var deleteTrunkIndexParam = deleteArgs.DeletedRow.GetParamByParamId(relation.PassivityParamCollection.FirstOrDefault(x => { return x.Index == 0; }).ParamId);
                    if (deleteTrunkIndexParam != null && int.TryParse(deleteTrunkIndexParam.Value, out deleteTrunkIndex))
                        deleteIndexs.Add(deleteTrunkIndex);
                }
            }
            else if (args is BatchDeleteRowArgs)
            {
                var deleteArges = args as BatchDeleteRowArgs;
                if (deleteArges.GetBlockId() == relation.InitiativeParamCollection.FirstOrDefault(x => { return x.Index == (int)MP_DMO_MultipleLocation.TrunkGroupInfo_Trunk_Index; }).BlockId)
                {
                    // Same per-row reading as the single-row case, applied to every deleted row.
                    deleteArges.DeletedRows.ToList().ForEach((x) =>
                    {
                        int deleteTrunkIndex = 0;
                        var deleteTrunkIndexParam = x.GetParamByParamId(relation.PassivityParamCollection.FirstOrDefault(u => { return u.Index == (int)DMO_HomeGroup.DMO_TrunkIndex; }).ParamId);
                        if (deleteTrunkIndexParam != null && int.TryParse(deleteTrunkIndexParam.Value, out deleteTrunkIndex))
                            deleteIndexs.Add(deleteTrunkIndex);
                    });
                }
                else if (deleteArges.GetBlockId() == relation.InitiativeParamCollection.FirstOrDefault(x => { return x.Index == (int)TrunkGroup2DMO.TrunkGroupInfo_Index; }).BlockId)
                {
                    foreach (var deleteRow in deleteArges.DeletedRows)
                    {
                        int deleteTrunkIndex = 0;
                        var deleteTrunkIndexParam = deleteRow.GetParamByParamId(relation.PassivityParamCollection.FirstOrDefault(x => { return x.Index == 0; }).ParamId);
                        if (deleteTrunkIndexParam != null && int.TryParse(deleteTrunkIndexParam.Value, out deleteTrunkIndex))
                            deleteIndexs.Add(deleteTrunkIndex);
                    }
                }
            }

            // With no indexes collected, the range is left as it is.
            if (!deleteIndexs.Any())
                return;

            // The range is only rebuilt when the parameter has a non-empty value dictionary.
            if (dmoHomeGroupParam.CollectionRange == null)
                return;
            var dmoValues = dmoHomeGroupParam.CollectionRange.Values;
            if (dmoValues == null || !dmoValues.Any())
                return;
            // Keys are sorted as strings, so "10" comes before "2". Each key is read with
            // int.Parse, so a non-numeric key throws. For example, range {"1":"A","2":"B","3":"C"}
            // with deleted index 2 becomes {"1":"A","3":"C"}.
            var keys = dmoValues.Keys.ToList();
            keys.Sort();
            var newDMOValues = new Dictionary<string, string>();
            for (int i = 0; i < keys.Count; i++)
            {
                if (!deleteIndexs.Contains(int.Parse(keys[i])))
                    newDMOValues.Add(keys[i], dmoValues[keys[i]]);
            }
            // The filtered dictionary replaces the parameter's previous range.
            dmoHomeGroupParam.SetRange(newDMOValues, true);
            int currentValue = -1;
            int.TryParse(dmoHomeGroupParam.Value, out currentValue);

            if (deleteIndexs.Contains(currentValue))
                currentValue = noneValue;
        }

        #endregion
    }
}
