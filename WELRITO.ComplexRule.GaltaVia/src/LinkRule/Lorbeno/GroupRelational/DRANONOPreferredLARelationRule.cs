/*
 * Links a folder-associated flag parameter (the initiative entry with Index 1) to two things:
 * whether the group table (the initiative block with Index 0) can be edited, and whether the
 * fixed-LA column (the passive block with Index 2) is enabled and what value it holds.
 * AppliedPassivityBlockRule takes one of three paths: null args on initialization,
 * ValueChangedArgs when the flag is edited, and row add or delete args on the group table. Each
 * path first sets the flag and the table permissions, then calls SetFixedLAListStatus so the
 * fixed-LA column follows the flag's final value.
 */
using CommonBase.BaseDefine;
using WELRITO.Config;
using WELRITO.Controls;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WELRITO.ComplexRule.LinkRule.Lorbeno.GroupRelational
{
    class DRANONOPreferredLARelationRule : ComlpexRuleBase
    {
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.LorbenoGroupRelational;
        }
        public override int GetLinkType()
        {
            return 4243;
        }

        /// <summary>
        /// Enables the fixed-LA column unless the flag is "0". For example, a flag of "1" enables
        /// the column and "0" disables it. The same state is set on every existing row and on the
        /// table's DataTemplate parameter, and then that template parameter's RAM value is reset.
        /// </summary>
        private void SetFixedLAListStatus(ICollection<ParamBase> initiativeParamBases, ComplexLink relation, TemplateBase template, ParamBase FolderAssociatedFixedLAPB)
        {
            bool isEnabled = true;
            if ("0" == FolderAssociatedFixedLAPB.Value)
            {
                isEnabled = false;
            }
            // The passive entry with Index 2 supplies both the block that holds the table and the
            // parameter id of the column inside it.
            TableParam FixedLATableParam = BlockDataFactory.Instance.FindBlockData(relation.PassivityBlockCollection.FirstOrDefault(e => 2 == e.Index).BlockId, template).Table;
            int fixedLAIndex = relation.PassivityBlockCollection.FirstOrDefault(e => 2 == e.Index).ParamId;
            foreach (RowItemParam row in FixedLATableParam.RowParams)
            {
                row.GetParamByParamId(fixedLAIndex).Enable = isEnabled;
            }
            ParamBase param = FixedLATableParam.DataTemplate.GetParamByParamId(fixedLAIndex);
            param.Enable = isEnabled;
            string s = "";
            if (null != param.CollectionRange)
            {
                s = param.CollectionRange.GetUiValue(defautFolderValue);
            }
            // The value is set to "-1" only when the default equals defautFolderValue and the
            // collection range gives no UI text for it (or there is no range). Otherwise the
            // template falls back to its own default value.
            if (param.DefaultValue == defautFolderValue && string.IsNullOrEmpty(s))
            {
                param.SetRamValue("-1");
            }
            else
            {
                param.SetRamValue(param.DefaultValue);
            }
        }

        // 被动页签被动区块关联规则
        protected override ICollection<BlockData> AppliedPassivityBlockRule(ICollection<ParamBase> initiativeParamBases, ICollection<BlockData> passivityBlockDatas, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // If any input is missing, the method returns null instead of the passive blocks.
            if ((null == initiativeParamBases) || (!initiativeParamBases.Any()) || (null == passivityBlockDatas) || (!passivityBlockDatas.Any()) || (null == relation) || (null == template))
            {
                return null;
            }
            // Finds the flag by matching parameter ids against the initiative entry with Index 1.
            ParamBase FolderAssociatedFixedLAPB = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1).ParamId);
            if (null == args)
            {
                TableParam ToroursTable = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 0).BlockId, template).Table;  //扭面组区块
                ToroursTable.CanMove = true;
                // When the group table already has rows, the flag is forced to "0" and locked, so
                // SetFixedLAListStatus then disables the fixed-LA column.
                if (ToroursTable.RowParams.Count > 0)  //扭面组区块有扭面组行(数据从基线里拿出)
                {
                    FolderAssociatedFixedLAPB.Value = "0";
                    FolderAssociatedFixedLAPB.Enable = false;
                }
                else  //扭面组区块没有扭面组行(数据在molist里)
                {
                    // When there are no rows and the flag is "1", all editing and adding on the
                    // group table is switched off. Any other flag value leaves the table
                    // permissions as they are.
                    if (FolderAssociatedFixedLAPB.Value == "1")
                    {
                        ToroursTable.IsAllowEdit = false;
                        ToroursTable.CanUpdateRow = false;
                        ToroursTable.CanAdd = false;
                        ToroursTable.CanBatchAdd = false;
                        ToroursTable.CanCustomAdd = false;
                    }
                }
                SetFixedLAListStatus(initiativeParamBases, relation, template, FolderAssociatedFixedLAPB);
            }
            else if (args is ValueChangedArgs)
            {
                
                int currenPbId = (args as ValueChangedArgs).CurrentParamBase.Id;
                // Value changes on any other parameter fall through and return the passive blocks
                // untouched.
                if (currenPbId.Equals(relation.InitiativeParamCollection.FirstOrDefault( x => 1 == x.Index).ParamId))
                {
                    // A flag of "1" locks the group table; "0" or any other value makes it
                    // editable again.
                    bool isEnabled = (FolderAssociatedFixedLAPB.Value == "1") ? false : true;
                    TableParam ToroursTable = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 0).BlockId, template).Table;  //扭面组区块
                    ToroursTable.IsAllowEdit = isEnabled;
                    ToroursTable.CanUpdateRow = isEnabled;
                    ToroursTable.CanAdd = isEnabled;
                    ToroursTable.CanBatchAdd = isEnabled;
                    ToroursTable.CanCustomAdd = isEnabled;
                    //被动页签按钮的限制必须在被动页签按钮更新前
                    SetFixedLAListStatus(initiativeParamBases, relation, template, FolderAssociatedFixedLAPB);
                }
            }
            else if (args is AddRowArgs || args is BatchAddRowArgs || args is DeleteRowArgs || args is BatchDeleteRowArgs)  //增加 删除扭面组时
            {
                // dynamic lets the four argument types be read through the same CurrentTable
                // member. An argument without that member would throw at runtime.
                dynamic bodyArgs = args;
                int toroursBlockId = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).BlockId;
                if (bodyArgs.CurrentTable.BlockID.Equals(toroursBlockId))
                {
                    // Once the last row is removed, the flag becomes editable again but keeps its
                    // current value.
                    if (!(bodyArgs.CurrentTable.RowParams.Count > 0))
                    {
                        FolderAssociatedFixedLAPB.Enable = true;
                    }
                    else
                    {
                        FolderAssociatedFixedLAPB.Value = "0";
                        FolderAssociatedFixedLAPB.Enable = false;
                    }
                    SetFixedLAListStatus(initiativeParamBases, relation, template, FolderAssociatedFixedLAPB);
                }
            }
            return passivityBlockDatas;
        }

        /// <summary>
        /// This value is compared with the fixed-LA parameter's default and is also passed to
        /// CollectionRange.GetUiValue.
        /// </summary>
        private String defautFolderValue = "4294967295";
    }
}
