/*
 * Keeps a drop-down column in a target table in step with the rows of a source table for TSFB
 * models under link type 4238. The options are a key-to-text map: one default entry, then one
 * entry per source row, keyed by its row position and carrying the source cell value as text.
 * Adding rows only refreshes the options of the affected target rows. Deleting source rows, or
 * editing the source column, also remaps each target cell to the key that now holds its old text.
 * The block rule handles add and delete events and the case with no event, and the param rule
 * handles cell edits.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using CommonBase.BaseDefine;
using DotNet.Language;
using G2CPS.Common;
using WELRITO.DataBaseService;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using WELRITO.Config;
using WELRITO.ComplexRule.LinkRule.Common;

#endregion

namespace WELRITO.ComplexRule.LinkRule.Lorbeno.GroupRelational
{
    public class LorbenoTableNetWorkOrMNIIndex_InitRule : ComlpexRuleBase
	{
		public override LinkProductType GetProdcutType()
		{
            return WELRITO.Data.LinkProductType.Lorbeno;
		}

        public override int GetLinkType()
        {
            return 4238;
        }

        protected override ICollection<BlockData> AppliedPassivityBlockRule(ICollection<ParamBase> initiativeParamBases, ICollection<BlockData> passivityBlockDatas, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
		{
			// Any missing input ends the rule with null before anything is read.
			if (initiativeParamBases == null || passivityBlockDatas == null || relation == null || template == null)
			{
				return null;
            }
            // A null args is let through and treated below as an initial fill; any event other
            // than a single or batch row add or delete is ignored.
            if (args != null
                && args.Source != UpdateSource.AddRow && args.Source != UpdateSource.BatchAddRow
                && args.Source != UpdateSource.DeleteRow && args.Source != UpdateSource.BatchDeleteRow)
			{
				return null;
			}
            // Only models whose protocol standard resolves to TSFB are handled; for any other
            // model the tables are left untouched.
            if(ModelNumberAdapter.Instance.GetModelNumber_NbProtocolStandard(template.ModelNumber) != SubProductType.TSFB)
            {
                return null;
            }
            // Index 0 of the initiative config names the source table block and the column whose
            // values become the option texts.
            InitiativeParam initialNet = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0);
            List<RowItemParam> SourceRows = BlockDataFactory.Instance.FindBlockData(initialNet.BlockId, template).Table.RowParams.ToList();
            if (SourceRows == null || SourceRows.Count == 0) { return null; }

            // Index 0 of the passivity config names the target table and its drop-down column.
            PassivityBlock relitionCellConfig = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 0);
            TableParam AimTable = BlockDataFactory.Instance.FindBlockData(relitionCellConfig.BlockId, template).Table;
            List<RowItemParam> AimTableRows = new List<RowItemParam>();
            // The data template row goes first so that rows created later get the same option
            // range; it is also the row whose Min decides the key offset below.
            AimTableRows.Add(AimTable.DataTemplate);
            AimTableRows.AddRange(AimTable.RowParams);
            if (AimTableRows == null || AimTableRows.Count == 0) { return null; }

            Dictionary<string, string> dic = new Dictionary<string, string>();
            // When the target column's Min is 1, keys start at 1 and the default is "0"; otherwise
            // keys start at 0 and the default is "-1". Either way the default key cannot match a
            // row key, so the later Add calls meet no duplicate key.
            if (Convert.ToInt32((AimTableRows[0].GetParamByParamId(relitionCellConfig.ParamId).Min)) == 1)
            {
                dic.Add("0", LanguagePackage.FindKey("DefaultOption"));
            }
            else
            {
                dic.Add("-1", LanguagePackage.FindKey("DefaultOption"));
            }
            // With no event, the whole target table, template row included, gets fresh options
            // without any value being changed, and null is returned.
            if (args == null)
            {
                Net_SelectNoChangedSetDic(SourceRows, AimTableRows, relation, dic);
                return null;
            }
            #region 添加一行
            // A row added to the source table adds an option, so every target row is refreshed; a
            // row added to the target table only needs its own options.
            if (args.Source == UpdateSource.AddRow)
            {
                AddRowArgs arg = args as AddRowArgs;
                if (arg.GetBlockId() == initialNet.BlockId)
                {
                    Net_SelectNoChangedSetDic(SourceRows, AimTableRows, relation, dic);
                }
                else if (arg.GetBlockId() == relitionCellConfig.BlockId)
                {
                    List<RowItemParam> tempList = new List<RowItemParam>();
                    tempList.Add(arg.CurrentRow);
                    Net_SelectNoChangedSetDic(SourceRows, tempList, relation, dic);
                }
            }
            #endregion
            #region 批量添加n行
            if (args.Source == UpdateSource.BatchAddRow)
            {
                var arg = args as BatchAddRowArgs;
                if (arg.GetBlockId() == initialNet.BlockId)
                {
                    Net_SelectNoChangedSetDic(SourceRows, AimTableRows, relation, dic);
                }
                else if (arg.GetBlockId() == relitionCellConfig.BlockId)
                {
                    List<RowItemParam> tempList = new List<RowItemParam>();
                    // Collects target entries from the last one down to index AddCount - 1, newest
                    // first. For example, 6 entries (the template plus 5 rows) with AddCount 3
                    // give indices 5, 4, 3 and 2.
                    for (int i = AimTableRows.Count() - 1; i >= (arg.AddCount - 1); i--)
                    {
                        tempList.Add(AimTableRows[i]);
                    }
                    Net_SelectNoChangedSetDic(SourceRows, tempList, relation, dic);
                }
            }
            #endregion 

            #region 删除一行
            // Deleting a source row shifts the keys of every row after it, so target cells must be
            // remapped and not just given new options; deletions in other tables are ignored.
            if (args.Source == UpdateSource.DeleteRow)
            {
                DeleteRowArgs arg = args as DeleteRowArgs;
                if (arg.GetBlockId() != initialNet.BlockId)
                {
                    return null;
                }
                Net_SelectChangedSetDic(SourceRows, AimTableRows, relation, dic);
            }
            #endregion

            #region 批量删除n行
            if (args.Source == UpdateSource.BatchDeleteRow)
            {
                BatchDeleteRowArgs arg = args as BatchDeleteRowArgs;
                if (arg.GetBlockId() != initialNet.BlockId)
                {
                    return null;
                }
                Net_SelectChangedSetDic(SourceRows, AimTableRows, relation, dic);
            }
            #endregion

            // Reached for every handled add or delete event, even when the row belonged to neither
            // table.
            return passivityBlockDatas;
        }
        /// <summary>
        /// 目标表格NetWorkName的下拉框内容设为MNI Index表格“Index”相同条目
        /// </summary>
        /// <param name="SourceRows"></param>
        /// <param name="AimTableRows"></param>
        /// <param name="relation"></param>
        /// <param name="dic"></param>
        private void Net_SelectChangedSetDic(List<RowItemParam> SourceRows, List<RowItemParam> AimTableRows, ComplexLink relation, Dictionary<string, string> dic)
        {
            // Fills the shared map from the source rows, then points each target cell at the key
            // whose text equals its current UiValue. With Min 1, source values A and B give {0:
            // default, 1: A, 2: B}; after A is deleted the map is {0: default, 1: B}, so a cell
            // showing B moves from key 2 to key 1.
            if (AimTableRows == null || AimTableRows.Count == 0) { return; }
            PassivityBlock relitionCellConfig = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 0);
            for (int i = 0; i < SourceRows.Count; i++)
            {
                ParamBase SourceRow = SourceRows[i].GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).ParamId);
                // A source row without the column stops the method before any target cell is
                // touched, leaving the map only partly filled.
                if (SourceRow == null) { return; }
                if (Convert.ToInt32((AimTableRows[0].GetParamByParamId(relitionCellConfig.ParamId).Min)) == 1)
                {
                    dic.Add((i + 1).ToString(), SourceRow.Value);//卡间关联表格内容：整张表格“Index”+1 ; TM800表格:不进行+1 
                }
                else
                {
                    dic.Add((i).ToString(), SourceRow.Value);
                }
            }

            foreach (var a in AimTableRows)
            {
                ParamBase param = a.GetParamByParamId(relitionCellConfig.ParamId);
                string NetWorkUI = param.UiValue;
                //原单元格值是否能在下拉框找到，找不到则设置要关联的下拉框值为default
                var x = dic.FirstOrDefault(q => q.Value.Equals(NetWorkUI));
                string tem = x.Key;
                // No option carries the cell's text and the cell is not already at the default, so
                // it is reset to the default key chosen by this row's own Min.
                if (tem == null && !NetWorkUI.Equals(LanguagePackage.FindKey("DefaultOption")))
                {
                    if (Convert.ToInt32(a.GetParamByParamId(relitionCellConfig.ParamId).Min) == 1)
                    {
                        param.Value = "0";
                    }
                    else
                    {
                        param.Value = "-1";
                    }
                    param.SetRange(dic, allowRangeOverrun: true);
                }
                else
                {
                    // A matched key is reused as is, which keeps the shown text even when its
                    // position has changed.
                    param.Value = tem.ToString();
                    param.SetRange(dic, allowRangeOverrun: true);
                }
            }
        }
        /// <summary>
        /// 目标表格NetWorkName的下拉框内容设为MNI Index表格“Index”相同条目
        /// </summary>
        /// <param name="SourceRows"></param>
        /// <param name="AimTableRows"></param>
        /// <param name="relation"></param>
        /// <param name="dic"></param>
        private void Net_SelectNoChangedSetDic(List<RowItemParam> SourceRows, List<RowItemParam> AimTableRows, ComplexLink relation, Dictionary<string, string> dic)
        {
            // Builds the same map as Net_SelectChangedSetDic but only replaces each target cell's
            // option range; stored values are left as they are.
            if (AimTableRows == null || AimTableRows.Count == 0) { return; }
            PassivityBlock relitionCellConfig = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 0);
            for (int i = 0; i < SourceRows.Count; i++)
            {
                ParamBase SourceRow = SourceRows[i].GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).ParamId);
                if (SourceRow == null) { return; }
                if (Convert.ToInt32((AimTableRows[0].GetParamByParamId(relitionCellConfig.ParamId).Min)) == 1)
                {
                    dic.Add((i + 1).ToString(), SourceRow.Value);//卡间关联表格内容：整张表格“Index”+1 ; TM800表格:不进行+1 
                }
                else
                {
                    dic.Add((i).ToString(), SourceRow.Value);
                }
            }

            foreach (var a in AimTableRows)
            {
                a.GetParamByParamId(relitionCellConfig.ParamId).SetRange(dic, allowRangeOverrun: true);
           }
        }

        /// <summary>
        /// Handles cell edits: it returns null for missing or empty input, passivityParamBases for
        /// any RowValueChangedArgs, and null for any other event.
        /// </summary>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null || initiativeParamBases.Any() == false || passivityParamBases == null || passivityParamBases.Any() == false
                || relation == null || template == null || args == null)
            {
                return null;
            }


            if (args is RowValueChangedArgs)
            {
                //修改左边表格
                InitiativeParam initialNet = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0);
                List<RowItemParam> SourceRows = BlockDataFactory.Instance.FindBlockData(initialNet.BlockId, template).Table.RowParams.ToList();
                if (SourceRows == null || SourceRows.Count == 0) { return null; }

                PassivityBlock relitionCellConfig = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 0);
                TableParam AimTable = BlockDataFactory.Instance.FindBlockData(relitionCellConfig.BlockId, template).Table;
                List<RowItemParam> AimTableRows = new List<RowItemParam>();
                AimTableRows.Add(AimTable.DataTemplate);
                AimTableRows.AddRange(AimTable.RowParams);
                if (AimTableRows == null || AimTableRows.Count == 0) { return null; }
                Dictionary<string, string> dic = new Dictionary<string, string>();
                if (Convert.ToInt32((AimTableRows[0].GetParamByParamId(relitionCellConfig.ParamId).Min)) == 1)
                {
                    dic.Add("0", LanguagePackage.FindKey("DefaultOption"));
                }
                else
                {
                    dic.Add("-1", LanguagePackage.FindKey("DefaultOption"));
                }

                #region 左边表格的网管名称改变，修改目标表格的关联项
                // Only an edit of the source column changes option texts, so only then are target
                // cells remapped; a cell whose text is no longer in the map falls back to the
                // default.
                if ((args as RowValueChangedArgs).ParamId.Equals(initialNet.ParamId))
                {
                    Net_SelectChangedSetDic(SourceRows, AimTableRows, relation, dic);
                }
                #endregion
                return passivityParamBases;
            }
            return null;
        }
    }
}
