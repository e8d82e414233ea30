/*
 * Keeps a preferred group list table, its association ID parameter and a FixedLAList column of a
 * passive table in step. The initiative entry with Index 0 gives the list table's block, the entry
 * with Index 1 gives the ID parameter, and the passive block entry with Index 2 gives the table
 * and FixedLAList parameter. The rule reacts in three cases: when a template opens (args is null),
 * when the ID parameter changes, and when rows are added to or deleted from the list table. In
 * each case it sets the list's edit permissions or the ID's Enable state, then calls
 * SetFixedLAListStatus. That call enables FixedLAList unless the ID value is "0". A non-empty list
 * always forces the ID to "0" and locks it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using CommonBase.BaseDefine;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;

namespace WELRITO.ComplexRule.LinkRule.Lorbeno.GroupRelational
{
    /// <summary>
    /// TMO优选组关联规则
    /// </summary>
    internal class DRANONOPreferredLARelationRule : ComlpexRuleBase
    {
        /// <summary>
        /// This is the default value of the FixedLAList template parameter that gets special
        /// handling in SetFixedLAListStatus.
        /// </summary>
        private string defautFolderValue = "4294967295";

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.Lorbeno;
        }

        public override int GetLinkType()
        {
            return 4243;
        }
        /// <summary>
        /// 关联文件夹是否启用FixedLA参数显示状态
        /// </summary>
        /// <param name="initiativeParamBases"></param>
        /// <param name="relation"></param>
        /// <param name="template"></param>
        /// <param name="FolderAssociatedFixedLAPB"></param>
        private void SetFixedLAListStatus(ICollection<ParamBase> initiativeParamBases, ComplexLink relation, TemplateBase template, ParamBase FolderAssociatedFixedLAPB)
        {
            // Only "0" disables the column, so "1" or any other text leaves it enabled.
            var status = true;
            if (FolderAssociatedFixedLAPB.Value == "0")
            {
                status = false;
            }
            // The passive block entry with Index 2 supplies both the table's block id and the
            // FixedLAList parameter id.
            var blockdata = BlockDataFactory.Instance.FindBlockData(relation.PassivityBlockCollection.FirstOrDefault(e => 2 == e.Index).BlockId, template, false);
            var tableParam = blockdata.Table;//被动表

            var FixedLAParamID = relation.PassivityBlockCollection.FirstOrDefault(e => 2 == e.Index).ParamId;//FixedLAList参数ID

            // Every existing row gets the same Enable state.
            foreach (var paramBase in tableParam.RowParams)//已添加行
                {
                    ParamBase FixedLAList = paramBase.GetParamByParamId(FixedLAParamID);
                    FixedLAList.Enable = status;
                }
            // The table's data template also gets the state, and its value is reset on every call,
            // whatever the status is.
            RowItemParam dataTemplate = tableParam.DataTemplate;//数据模板
            {
                ParamBase FixedLAContentList = dataTemplate.GetParamByParamId(FixedLAParamID);
                FixedLAContentList.Enable = status;
                {
                    string FixedLAValue = "";
                    if (FixedLAContentList.CollectionRange != null)
                    {
                        // This finds the display text for defautFolderValue in the collection
                        // range. With no range, the text stays empty.
                        FixedLAValue = FixedLAContentList.CollectionRange.GetUiValue(defautFolderValue);
                    }
                    // Example: if DefaultValue equals defautFolderValue and the range has no text
                    // for it, the RAM value becomes "-1". If the range lists it, or the default is
                    // any other value, the default itself is restored.
                    if (FixedLAContentList.DefaultValue == defautFolderValue && string.IsNullOrEmpty(FixedLAValue))
                    {
                        FixedLAContentList.SetRamValue("-1", false);
                    }
                else
                    {
                        FixedLAContentList.SetRamValue(FixedLAContentList.DefaultValue, false);
                    }
                }
            }
        }

        protected override ICollection<BlockData> AppliedPassivityBlockRule(ICollection<ParamBase> initiativeParamBases, ICollection<BlockData> passivityBlockDatas, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // Besides null or empty inputs, a null template also returns null, because every block
            // lookup below needs it.
            if (initiativeParamBases == null || !initiativeParamBases.Any() ||
                passivityBlockDatas == null || !passivityBlockDatas.Any() ||
                relation == null || template == null)
            {
                return null;
            }

            //变动关联设备ID
            var initateparamBase = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1).ParamId);
            // initateparamBase is the initiative parameter whose Id matches the ParamId of the
            // entry with Index 1. Null args marks a template being opened.
            if (args == null)
            {
                //模板打开时，设置参数状态
                var actdata = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(e => 0 == e.Index).BlockId, template, false);
                // The list table is made movable on open, whatever it contains.
                var actTableParam = actdata.Table;
                actTableParam.CanMove = true;
                //打开模板，优选组关联列表不为空，优选组关联ID下拉框为0，并且不允许编辑
                if (actTableParam.RowParams.Count > 0)
                {
                    // A list that has rows forces the ID to "0" and locks it, so after opening,
                    // rows and the value "1" never coexist.
                    initateparamBase.Value = "0";
                    initateparamBase.Enable = false;
                }
                else
                {
                    //模板打开时，级联对象设置FixLAList参数状态
                    if (initateparamBase.Value == "1")
                    {
                        // With an empty list and ID "1", every edit and add permission is switched
                        // off. With any other value, the permissions are left as they were.
                        actTableParam.IsAllowEdit = false;
                        actTableParam.CanUpdateRow = false;
                        actTableParam.CanAdd = false;
                        actTableParam.CanBatchAdd = false;
                        actTableParam.CanCustomAdd = false;
                    }
                }
                // FixedLAList follows the ID after any forcing above. Example: a list with rows
                // forces the ID to "0", which disables FixedLAList.
                SetFixedLAListStatus(initiativeParamBases, relation, template, initateparamBase);
            }
            else
            {
                if (args is ValueChangedArgs)
                {
                    var valueChangedArgs = args as ValueChangedArgs;
                    // Only a change to the entry with Index 1 is handled, and other parameter
                    // changes fall through to the return.
                    var currentParamID = valueChangedArgs.CurrentParamBase.Id;
                    //优选组关联ID为1时，列表不可编辑
                    if (currentParamID.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => 1 == x.Index).ParamId))
                    {
                        // Unlike on open, the permissions are set both ways here: "1" turns them
                        // all off and any other value turns them all back on.
                        var isCanEdit = true;
                        if (initateparamBase.Value == "1")
                        {
                            isCanEdit = false;
                        }
                        var passivityBlockData = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(e => 0 == e.Index).BlockId, template, false);
                        var tablePara = passivityBlockData.Table;
                        tablePara.IsAllowEdit = isCanEdit;
                        tablePara.CanUpdateRow = isCanEdit;
                        tablePara.CanAdd = isCanEdit;
                        tablePara.CanBatchAdd = isCanEdit;
                        tablePara.CanCustomAdd = isCanEdit;
                        SetFixedLAListStatus(initiativeParamBases, relation, template, initateparamBase);
                    }
                }
                else if (args is AddRowArgs || args is BatchAddRowArgs || args is DeleteRowArgs || args is BatchDeleteRowArgs)
                {
                    // dynamic lets the four row event types be treated alike through CurrentTable.
                    // Only events on the list table's block are handled.
                    dynamic rowArgs = args;
                    if (rowArgs.CurrentTable.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => 0 == x.Index).BlockId))
                    {
                        // An empty list unlocks the ID but keeps its value, and a non-empty list
                        // forces "0" and locks it again. Example: deleting the last row enables
                        // the ID while it is still "0".
                        bool isEmpty = !(rowArgs.CurrentTable.RowParams.Count > 0);
                        if (isEmpty)
                        {
                            initateparamBase.Enable = true;
                        }
                        else
                        {
                            initateparamBase.Value = "0";
                            initateparamBase.Enable = false;
                        }
                        SetFixedLAListStatus(initiativeParamBases, relation, template, initateparamBase);
                    }
                }
            }
            // passivityBlockDatas is returned as given, and all effects are in-place changes to
            // block data and parameters.
            return passivityBlockDatas;
        }
    }
}
