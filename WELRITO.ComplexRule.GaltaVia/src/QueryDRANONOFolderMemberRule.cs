/*
 * Link rule of type 7005 that narrows and augments the candidates offered from the toned folder
 * list for a channel edit. FilterSource checks that the relation, the calling table and the source
 * block all fit this link. It then strips candidates whose index is already used in block 36's
 * table or in other rows of the current table, keeping the row being edited selectable.
 * ChangeRowData attaches to each candidate a virtual text-box parameter copied from the fourth
 * passive block's parameter, pairing source and result rows by position.
 */
using System.Collections.Generic;
using System.Linq;
using CommonBase.BaseDefine;
using WELRITO.Data.BusinessData;
using WELRITO.Config;
using WELRITO.DataManager;
using DotNet.Language;
using WELRITO.Special;
using System;
using WELRITO.Data;

namespace WELRITO.ComplexRule
{
    public class QueryDRANONOFolderMemberRule : VirtualComlpexRuleBase
    {
        public override int GetLinkType()
        {
            return 7005;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.DMRDMOFolder;
        }

        /// <summary>
        /// 将当前表(Toned 文件夹)的行，转换为备选键列表
        /// </summary>
        /// <param name="args"></param>
        /// <param name="sourceRows"></param>
        /// <param name="template"></param>
        /// <param name="relation"></param>
        /// <returns></returns>
        protected override List<RowItemParam> ChangeRowData(QueryTableDataArgs args, List<CanUseItem> sourceRows, TemplateBase template, ComplexLink relation)
        {
            List<RowItemParam> resultRows = base.ChangeRowData(args, sourceRows, template, relation);

            // Index 3 is read below, so at least four passive blocks are required, and positional
            // pairing needs equal row counts.
            if (relation.PassivityBlockCollection.Count < 4
                || resultRows.Count != sourceRows.Count)
            {
                return resultRows;
            }

            int rxZoneIndexParamId = relation.PassivityBlockCollection[3].ParamId;
            for (int i = 0; i < resultRows.Count; i++)
            {
                CanUseItem sourceRow = sourceRows[i];
                RowItemParam resultRow = resultRows[i];

                ParamBase rxZoneIndex = sourceRow.SourceItem.GetParamByParamId(rxZoneIndexParamId);
                // Stops at the first source row without the parameter; that row and all later rows
                // get no virtual parameter.
                if (rxZoneIndex == null) { break; }

                // 创建虚对象，并添加至备选键的参数集里面
                VirtualParam vParam = new VirtualParam();
                vParam.Id = -65535;
                vParam.Visiable = true;
                vParam.UiType = ParamUiType.TextBox;
                vParam.AliasCn = rxZoneIndex.AliasCn;
                vParam.AliasEn = rxZoneIndex.AliasEn;
                vParam.UiValue = rxZoneIndex.UiValue;
                resultRow.VirtualParams.Add(vParam);
            }

            return resultRows;
        }


        /// <summary>
        /// 筛选Toned File中的数据，在Rx Zone Index列表中移除已经存在的zone（如果已经有可用的Indicate Tone通道在使用）
        /// 因为需要支持Zone编辑时，当行数据必须是在选中的列表中
        /// 故过滤时排除选中行
        /// </summary>
        protected override List<CanUseItem> FilterSource(TemplateBase template, ComplexLink relation, QueryTableDataArgs args, List<CanUseItem> source)
        {
            // A null source is replaced by an empty list, so the result is never null.
            if (source == null)
            {
                source = new List<CanUseItem>();
            }

            if (!source.Any())
            {
                return source;
            }

            // 当前的PB是DMO Toned Folder
            if (relation.LinkType != GetLinkType())
            {
                // This and the next two rejections return a new empty list, so no candidates are
                // offered for a mismatched relation, calling table or source block.
                return new List<CanUseItem>();
            }

            // 检查传进来的表是否是Channel Edit，如果不是，则返回空列表
            if (!relation.InitiativeParamCollection.Exists(p => p.BlockId == args.GetBlockId()))
            {
                return new List<CanUseItem>();
            }

            // 检查结果表是否是背景扫描列表，如果不是，则返回空列表
            int sourcrBockId = source[0].SourceItem.BlockID;
            // Only the first row's block is checked; the whole source list is taken to come from
            // that one block.
            if (!relation.PassivityBlockCollection.Exists(p => p.BlockId == sourcrBockId))
            {
                return new List<CanUseItem>();
            }

            // Guard tour channel list erroneously links with DMO Toned Folder list,
            // 原因是对TMO Toned Folder和 Gurad Tour Channel List建立了关联关系
            // 所以给用户的感觉是：Gurad Tour Channel List会根据TMO Toned Folder过滤可选的值，目前只需要隔离一下就行了
            if (!relation.PassivityBlockCollection.Exists(p => p.BlockId != sourcrBockId))
            {
                // When every passive block is the source block, there is no other table to filter
                // against, so the source comes back unfiltered.
                return source;
            }

            // get filtrate ids
            int filterParamId = relation.PassivityBlockCollection
                                    .FirstOrDefault(p => p.BlockId == BgGroupBlockId)
                                    .ParamId;

            // The filter parameter id is the one configured for block 36 among the passive blocks,
            // and the same block's table is fetched from the template to be scanned with it.
            TableParam rxZoneTable = TemplateHelper.Instance.GetTable(template, BgGroupBlockId);
            // 检查背景扫描列表中是否包含指定的Zone索引（TO 2 TMO文件夹），有则删掉
            FilterRows(source, rxZoneTable, template, BgGroupBlockId, filterParamId);
            // 检查Tone Folder中是否包含指定的Zone索引（TO 1 TMO文件夹）。如果存在，并且当前当前行的索引是当前行，则不删除，否则删掉行。
            FilterRows(source, args.CurrentTable, template, relation.InitiativeParamCollection.FirstOrDefault().BlockId,
                relation.InitiativeParamCollection.FirstOrDefault().ParamId, args.CurrentRow);
            // Both passes remove items from source in place, so the returned list is the caller's
            // list, shortened.
            return source;
        }

        /// <summary>
        /// 检查给定的表中是否包含筛选参数(Index)，有则移除Index对应的行
        /// </summary>
        /// <param name="rows">数据源</param>
        /// <param name="table">指定的表</param>
        /// <param name="template">数据模型</param>
        /// <param name="filterBockId">模块ID</param>
        /// <param name="filterParamId">筛选参数ID</param>
        /// <param name="currentRowItem">当前选中行</param>
        private void FilterRows(List<CanUseItem> rows, TableParam table, TemplateBase template, int filterBockId, int filterParamId, RowItemParam currentRowItem = null)
        {
            // Takes the filter parameter's value from each table row and removes every candidate
            // whose Index equals it, skipping the row equal to currentRowItem. Example: rows hold
            // 2 and 5 and the row holding 5 is current; candidates with Index 2 are removed, Index
            // 5 survives. A null or empty table removes nothing.
            if (table == null
                || table.RowParams == null
                || !table.RowParams.Any())
            {
                return;
            }
            List<ParamBase> tableParams = table.RowParams[0].GetParamList();
            // Only the first row's parameter list is checked for the filter id; all rows are
            // assumed to share that layout.
            if (!tableParams.Any() || !tableParams.Exists(p => p.Id == filterParamId))
            {
                return;
            }
            foreach (var row in table.RowParams)
            {
                if (currentRowItem != null && row.Equals(currentRowItem))
                {
                    // 跳过当前行
                    continue;
                }
                ParamBase filterParam = row.GetParamList().FirstOrDefault(p => p.Id == filterParamId);
                rows.RemoveAll(r => r.Index.Equals(filterParam.Value));
            }
        }

        // 特殊ID
        private readonly int BgGroupBlockId = 36;
    }
}
