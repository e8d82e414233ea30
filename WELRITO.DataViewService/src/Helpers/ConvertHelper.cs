/*
 * Converts template data into FileBusinessData information objects for the import and export
 * views, resolving display names through the language package. ConvertToPages walks pages, then
 * groups, then parameter ids, looking up each id in the template. ConvertTables finds each table's
 * block: one-dimensional blocks become a TableInformation and all other non-Basic blocks a
 * Table2DInformation, both added into the data passed by ref. A table holds its visible attached
 * parameters as one group, plus one group per row built from the row's parameters and virtual
 * parameters. Null arguments to the table methods throw an Exception with an empty message.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using WELRITO.BusinessData;
using WELRITO.DataManager;
using WELRITO.Data.BusinessData;
using DotNet.Language;
using WELRITO.Data;
using WELRITO.DataIntegrityService;
using WELRITO.DataViewService.Models;
using Sharp.Common;

namespace WELRITO.DataViewService.Helpers
{
    public class ConvertHelper : InstanceBase<ConvertHelper>
    {
        /// <summary>
        /// Builds one unselected node per item, in input order. Each node keeps the item as
        /// TreeData and is named by its translated NameKey.
        /// </summary>
        public ObservableCollection<TreeNodeBase> ConvertListItemsToTreeNodes(IEnumerable<ExportItem> items)
        {
            ObservableCollection<TreeNodeBase> treenodes = new ObservableCollection<TreeNodeBase>();
            foreach (var item in items)
            {
                TreeNodeBase treenode = new TreeNodeBase
                {
                    Name = FindNameKey(item.NameKey),
                    IsSelected = false,
                    TreeData = item
                };
                treenodes.Add(treenode);
            }
            return treenodes;
        }

        public string FindNameKey(string nameKey)
        {
            // If the language package finds no text, the key itself is used. For example, an
            // untranslated key shows as the raw key string.
            string name = LanguagePackage.FindKey(nameKey);
            if(string.IsNullOrEmpty(name))
                name = nameKey;
            return name;
        }

        public string GetName(ParamBase parambase)
        {
            string name = string.Empty;
            if (parambase == null)
            {
                return name;
            }
            // Only an exact "zh-CN" selects AliasCn. Every other language type takes AliasEn, and
            // a null parameter gives an empty string.
            if (LanguagePackage.CurrentLanguageType == "zh-CN")
            {
                name = parambase.AliasCn;
            }
            else
            {
                name = parambase.AliasEn;
            }
            return name;
        }

        public string GetName(BlockData blockData)
        {
            string name = string.Empty;
            if (blockData == null)
            {
                return name;
            }
            // Uses the same language rule for blocks as for parameters.
            if (LanguagePackage.CurrentLanguageType == "zh-CN")
            {
                return blockData.AliasCn;
            }
            else
            {
                return blockData.AliasEn;
            }
        }


        #region ExportItem To FileBusInessData
        /// <summary>
        /// 转换一个页面
        /// </summary>
        /// <param name="paramPage"></param>
        /// <returns></returns>
        private ParamPageInformation ConvertToPage(TemplateBase template, ParamPage paramPage)
        {
            // A null page yields null, which ConvertToPages then leaves out.
            if(paramPage == null)
            {
                return null;
            }
            ParamPageInformation page = new ParamPageInformation();
            
            page.PageName = FindNameKey(paramPage.NameKey);

            // Groups keep their template order.
            paramPage.ParamGroups.ForEach(pg =>
            {
                page.GroupData.Add(ConvertToGroup(template, pg));
            });
            return page;
        }

        /// <summary>
        /// 转换多个页面
        /// </summary>
        /// <param name="paramPages"></param>
        /// <returns></returns>
        public IEnumerable<ParamPageInformation> ConvertToPages(TemplateBase template, IEnumerable<ParamPage> paramPages)
        {
            List<ParamPageInformation> pages = new List<ParamPageInformation>();
            // Pages keep their input order. Pages that convert to null are dropped, so the result
            // can be shorter than the input.
            foreach (var paramPage in paramPages)
            {
                ParamPageInformation p = ConvertToPage(template, paramPage);
                if (p != null)
                {
                    pages.Add(p);
                }
            }
            return pages;
        }

        /// <summary>
        /// 转换一个页面的 组
        /// </summary>
        /// <param name="paramGroup"></param>
        /// <returns></returns>
        private ParamGroupInformation ConvertToGroup(TemplateBase template, ParamGroup paramGroup)
        {
            if (paramGroup == null)
            {
                return null;
            }
            ParamGroupInformation group = new ParamGroupInformation();
            
            group.GroupName = FindNameKey(paramGroup.NameKey);
            

            // Parameter ids are processed in order. Each found parameter contributes its localized
            // alias as the name and its Value as is.
            paramGroup.Params.ForEach(paramId =>
            {
                // A parameter id that GetParamBase does not resolve leaves tp null, and that id
                // is skipped.
                var tp = template.GetParamBase(paramId, false);
                if (tp == null)
                {
                    return;
                }
                group.ParamsData.Add(new ParamInformation()
                {
                    Name = GetName(tp),
                    Value = tp.Value
                });
            });
            return group;
        }

        public void ConvertTable(TemplateBase template, Table paramTable, ref FileBusinessData data )
        {
            // Both arguments are required.
            if (paramTable == null || template == null)
            {
                throw new Exception("");
            }
            var block = BlockDataFactory.Instance.FindBlockData(paramTable.BlockId, template, false);
            // OneDimen and FixedOneDimen become a single table built from block.Table. Basic adds
            // nothing, and any other block type is handled as 2D.
            switch(block.BlockType)
            {
                case DBService.Common.EnumsDefine.BlockType.OneDimen:
                case DBService.Common.EnumsDefine.BlockType.FixedOneDimen:
                    AddTable(block, paramTable, ref data);
                    break;
                case DBService.Common.EnumsDefine.BlockType.Basic:
                    break;
                default :
                    AddTable2d(block, paramTable, ref data);
                    break;
            }
        }

        public void ConvertTables(TemplateBase template, IEnumerable<Table> paramTables, ref FileBusinessData data)
        {
            if (paramTables == null || template == null)
            {
                throw new Exception("");
            }
            // Tables are added in order into the same data. If one throws, the tables converted
            // before it stay added.
            foreach (var t in paramTables)
            {
                ConvertTable(template, t, ref data);
            }
        }

        void AddTable(BlockData blockData, Table paramTable, ref FileBusinessData data)
        {
            if (paramTable == null || blockData == null)
            {
                throw new Exception("");
            }
            // The table is named after the block and built from the block's own TableParam.
            string tableName = this.GetName(blockData);
            TableInformation table = ConvertToTable(blockData.Table, paramTable, tableName);
            data.TablesData.Add(table);
        }

        void AddTable2d(BlockData blockData, Table paramTable, ref FileBusinessData data)
        {
            if (paramTable == null || blockData == null || data == null)
            {
                throw new Exception("");
            }
            Table2DInformation table2D = new Table2DInformation();
            table2D.Name = GetName(blockData);
            var tableParams = blockData.Table2D.TableParams;
            // The same paramTable is used for every TableParam in the 2D block. Each resulting
            // table is named by that TableParam's alias.
            foreach (TableParam tableParam in tableParams)
            {
                TableInformation table = ConvertToTable(tableParam, paramTable, GetName(tableParam));
                table2D.TablesData.Add(table);
            }
            data.Table2DsData.Add(table2D);
        }



       /// <summary>
       /// 转换一个Table至一个表（添加参数组，添加矩阵数据）
       /// </summary>
       /// <param name="tableParam"></param>
       /// <returns></returns>
        private TableInformation ConvertToTable(TableParam tableParam, Table paramTable,string tableName = "")
        {
            if (paramTable == null || tableParam == null)
            {
                throw new Exception("");
            }

            TableInformation tableinfo = new TableInformation();
            tableinfo.Name = tableName;
            {
                //添加附加参数
                IEnumerable<ParamBase> visibleParams = tableParam.AttachedData.Where(x=>x.Visiable);
                // GetGroup returns null when there are no visible parameters, and then no attached
                // group is added.
                ParamGroupInformation paramgroup = GetGroup(visibleParams);
                if (paramgroup != null)
                {
                    // GetGroup never sets GroupName, so an empty name falls back to the table's
                    // name.
                    paramgroup.GroupName = string.IsNullOrEmpty(paramgroup.GroupName) ? tableinfo.Name : paramgroup.GroupName; 
                    tableinfo.AttachParams.Add(paramgroup);
                }
            }

            //添加矩阵数据
            {
                // A null RowParams leaves TableData as the TableInformation default.
                var groups = GetRowGroups(tableParam.RowParams);
                if (groups != null)
                {
                    tableinfo.TableData = groups;
                }
            }
            return tableinfo;
        }


        /// <summary>
        /// 参数集转参数组集
        /// </summary>
        /// <param name="parambases"></param>
        /// <returns></returns>
        private ParamGroupInformation GetGroup(IEnumerable<ParamBase> parambases)
        {
            // Returns null when no item is visible; otherwise it copies only the visible items,
            // skipping hidden and null ones.
            if (parambases == null)
            {
                return null;
            }
            ParamGroupInformation groupinfo = new ParamGroupInformation();

            // Null entries are filtered out here as well as hidden ones.
            var visableItems = parambases.Where(x => x != null && x.Visiable);
            // An input with no visible, non-null item returns null rather than an empty group. For
            // example, three hidden parameters give null.
            if (visableItems == null || !visableItems.Any())
            {
                return null;
            }

            foreach (var tempparam in visableItems)
            {
                ParamInformation param = new ParamInformation
                {
                    Id = tempparam.Id,
                    Name = GetName(tempparam),
                    Value = tempparam.Value
                };
                groupinfo.ParamsData.Add(param);
            }
            return groupinfo;
        }

        /// <summary>
        /// 转换矩阵数据
        /// </summary>
        /// <param name="rows"></param>
        /// <returns></returns>
        private List<ParamGroupInformation> GetRowGroups(IEnumerable<RowItemParam> rows)
        {
            if (rows == null)
            {
                return null;
            }
            List<ParamGroupInformation> rowGroups = new List<ParamGroupInformation>();
            // One entry is added per row, even when it is null, so rowGroups lines up index for
            // index with rows.
            foreach (var row in rows)
            {
                var list = row.GetParamList();
                // Virtual parameters come after the row's ordinary parameters in the group.
                list.AddRange(row.GetVirtualParamList());
                var group = GetGroup(list);

                rowGroups.Add(group);
            }
            return rowGroups;
        }

        #endregion

    }
}
