/*
 * Builds the display and export shape of a template (pages, groups, tables and two-dimensional
 * tables) as FileBusinessData objects. Parameter pages go through ConvertToPages, then
 * ConvertToPage, then ConvertToGroup, which turn each parameter ID into a ParamInformation with a
 * localized name and its UI value. Tables go through ConvertTables and ConvertTable, which look up
 * the BlockData for each table's block ID and choose between one TableInformation and a
 * Table2DInformation holding one TableInformation per page. ConvertToTable and GetRowGroups apply
 * the export filter and the virtual-parameter override. GetGroup is the shared step that turns
 * parameters into a group.
 */
using DBService.Common.EnumsDefine;
using DotNet.Language;
using DotNet.Log4Net;
using WELRITO.BusinessData;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataConvertService.ConvertResult;
using WELRITO.DataIntegrityService;
using WELRITO.DataManager;
using WELRITO.ErrorService;
using WELRITO.TableAddHandle.RowData;
using Sharp.Common;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WELRITO.DataConvertService.Helper
{
    public class FileDataConvertHelper : InstanceBase<FileDataConvertHelper>
    {
        #region Private Method

        /// <summary>
        /// A null page gives null, which ConvertToPages drops; otherwise one group is built per
        /// ParamGroup, in the page's order.
        /// </summary>
        private ParamPageInformation ConvertToPage(TemplateBase template, ParamPage paramPage)
        {
            if (paramPage == null)
            {
                return null;
            }

            var page = new ParamPageInformation();
            // FindNameKey throws an ErrorCodeException when the key has no text, so a page with an
            // unknown name key stops the whole conversion.
            page.PageName = FindNameKey(paramPage.NameKey);
            paramPage.ParamGroups.ForEach(pg =>
            {
                page.GroupData.Add(ConvertToGroup(template, pg));
            });

            return page;
        }

        /// <summary>
        /// A null group gives null. Parameters are added in the order of paramGroup.Params, each
        /// resolved through the template by ID.
        /// </summary>
        private ParamGroupInformation ConvertToGroup(TemplateBase template, ParamGroup paramGroup)
        {
            if (paramGroup == null)
            {
                return null;
            }

            ParamGroupInformation group = new ParamGroupInformation();
            group.GroupName = FindNameKey(paramGroup.NameKey);
            paramGroup.Params.ForEach(paramId =>
            {
                // The parameter is read from the template rather than from the group, so the value
                // exported is whatever the template currently holds for that ID.
                ParamBase paramBase = template.GetParamBase(paramId, false);
                group.ParamsData.Add(new ParamInformation()
                {
                    Name = GetName(paramBase),
                    Value=paramBase.UiValue,
                    Id=paramBase.Id
                });
            });

            return group;
        }

        /// <summary>
        /// Converts a Table or Combination block as a single table. The block's own Table supplies
        /// the rows, and its localized alias becomes the table name.
        /// </summary>
        private void AddTable(BlockData blockData, Table paramTable,ref FileBusinessData data)
        {
            if (paramTable == null || blockData == null)
            {
                throw new Exception("");
            }

            string name = GetName(blockData);
            TableInformation tableInformation = ConvertToTable(blockData.Table, paramTable,name);
            data.TablesData.Add(tableInformation);
        }

        /// <summary>
        /// Converts a Table2D block into one TableInformation per page of blockData.Table2D,
        /// keeping page order.
        /// </summary>
        private void AddTable2d(BlockData blockData, Table paramTable, ref FileBusinessData data)
        {
            if (paramTable == null || blockData == null || data == null)
            {
                throw new Exception("");
            }

            Table2DInformation table2d = new Table2DInformation();
            table2d.Name = GetName(blockData);
            var tableParams = blockData.Table2D.TableParams;
            foreach (var tableParam in tableParams)
            {
                // The alias from GetName(tableParam) is only the fallback name for the page's
                // attached-parameter group. The next line replaces the table name with the page's
                // own Name.
                TableInformation pageTable = ConvertToTable(tableParam, paramTable,GetName(tableParam));
                pageTable.Name = tableParam.Name;
                table2d.TablesData.Add(pageTable);
            }

            // The block ID is set on the 2D wrapper as well as on every page table, because
            // ConvertToTable copies it too.
            table2d.BlockId = paramTable.BlockId;
            data.Table2DsData.Add(table2d);
        }

        /// <summary>
        /// Fills a TableInformation from one TableParam in three parts: visible attached
        /// parameters, data rows, and a column header built from the row template. The row and
        /// header parts use the export list of paramTable.
        /// </summary>
        private TableInformation ConvertToTable(TableParam tableParam,Table paramTable,string tableName="")
        {
            if (tableParam == null || paramTable == null)
            {
                throw new Exception("");
            }

            TableInformation table = new TableInformation();
            table.Name = tableName;
            table.BlockId = paramTable.BlockId;
            // Only attached parameters marked Visiable are kept. The export list does not filter
            // them.
            IEnumerable<ParamBase> attachedParams = tableParam.AttachedData.Where(x => x.Visiable);
            ParamGroupInformation attachParamGroup = GetGroup(attachedParams);
            // An attach group is added only when at least one visible attached parameter exists.
            // It takes the table name when it has no name of its own.
            if(attachParamGroup!=null && attachParamGroup.ParamsData.Any())
            {
                attachParamGroup.GroupName=string.IsNullOrEmpty(attachParamGroup.GroupName)?table.Name : attachParamGroup.GroupName;
                table.AttachParams.Add(attachParamGroup);
            }

          
          var rowGroups=GetRowGroups(tableParam.RowParams,paramTable.ExportParams);
            // TableData is replaced only when there is at least one row. An empty table keeps
            // whatever TableData the new TableInformation already holds.
            if(rowGroups.Any())
            {
                table.TableData = rowGroups;
            }
            // The DataTemplate row is wrapped in a one-item list so the header goes through the
            // same filtering and virtual override as data rows. FirstOrDefault takes that single
            // group.
            List<RowItemParam> columnHeaders = new List<RowItemParam>();
            columnHeaders.Add(tableParam.DataTemplate);
            rowGroups=GetRowGroups(columnHeaders, paramTable.ExportParams);
            table.TableColumnHeader = rowGroups.FirstOrDefault();

            return table;
        }

        /// <summary>
        /// Returns one entry per input row, in order. A row whose filtered list ends up empty adds
        /// a null entry, because GetGroup returns null, so entry positions still match row
        /// positions.
        /// </summary>
        private List<ParamGroupInformation> GetRowGroups(IEnumerable<RowItemParam> rows,List<int> exportParamIds)
        {
            if (rows == null)
            {
                return null;
            }
            var groups = new List<ParamGroupInformation>();
            foreach (var row in rows)
            {

                List<ParamBase> paramBases;
                // With no export list, every visible parameter is kept; with one, exactly the
                // listed IDs are kept whatever their visibility.
                if (exportParamIds == null || !exportParamIds.Any())
                {
                    paramBases=row.GetParamList().Where(p => p.Visiable).ToList();
                }
                else
                {
                     paramBases = row.GetParamList().Where(p => exportParamIds.Contains(p.Id)).ToList();
                }
               
                // Virtual parameters bypass the filter and replace any kept parameter with the
                // same ID. For example, kept IDs {5, 7} with virtual {7} become {5, 7}, with the
                // virtual 7 moved to the end.
                var virtualParams= row.GetVirtualParamList();
                foreach(var param in virtualParams)
                {
                    if(paramBases.Exists(p=>p.Id==param.Id))
                    {
                        paramBases.RemoveAll(p => p.Id == param.Id);
                    }
                    paramBases.Add(param);
                }
                ParamGroupInformation group = GetGroup(paramBases);
                groups.Add(group);
            }
            return groups;
        }

        /// <summary>
        /// Returns null for null or empty input, otherwise one ParamInformation per parameter in
        /// input order.
        /// </summary>
        private ParamGroupInformation GetGroup(IEnumerable<ParamBase> @params)
        {
            if (@params == null || !@params.Any())
            {
                return null; ;
            }
            ParamGroupInformation paramGroup = new ParamGroupInformation();
            if (@params == null || !@params.Any())
            {
                return paramGroup;
            }
            foreach(var param in @params)
            {
                var paramInformation = new ParamInformation()
                {
                    Id = param.Id,
                    Name = GetName(param),
                    Value = param.UiValue
                };
                paramGroup.ParamsData.Add(paramInformation);
            }
            return paramGroup;
        }
        #endregion

        #region Public method
        /// <summary>
        /// Looks up localized text for a key and treats a missing or empty result as an error,
        /// raised with code 1048578.
        /// </summary>
        public string FindNameKey(string nameKey)
        {
            string name = LanguagePackage.FindKey(nameKey);
            if (string.IsNullOrEmpty(name))
            {
                throw new ErrorCodeException(1048578, "");
            }
            return name;
        }

        /// <summary>
        /// A null parameter gives an empty string. Only zh-CN selects AliasCn; every other language
        /// type uses AliasEn.
        /// </summary>
        public string GetName(ParamBase parambase)
        {
            string name = string.Empty;
            if (parambase == null)
            {
                return name;
            }
            if (LanguagePackage.CurrentLanguageType== "zh-CN")
            {
                name = parambase.AliasCn;
            }
            else
            {
                name = parambase.AliasEn;
            }
            return name;

        }

        /// <summary>
        /// Same language rule as the ParamBase overload: AliasCn for zh-CN, otherwise AliasEn, with
        /// an empty string for a null block.
        /// </summary>
        public string GetName(BlockData blockData)
        {
            string name = string.Empty;
            if (blockData == null)
            {
                return name;
            }
            if (LanguagePackage.CurrentLanguageType == "zh-CN")
            {
               return blockData.AliasCn;
            }
            else
            {
                return blockData.AliasEn;
            }
           
        }

        /// <summary>
        /// Pages that convert to null are skipped, so the result can have fewer items than the
        /// input.
        /// </summary>
        public IEnumerable<ParamPageInformation> ConvertToPages(TemplateBase template, IEnumerable<ParamPage> paramPages)
        {

            var pages = new List<ParamPageInformation>();
            foreach (var p in paramPages)
            {
                var page = ConvertToPage(template, p);
                if(page!=null)
                pages.Add(page);
            }

            return pages;

        }

        /// <summary>
        /// The block ID of paramTable is resolved to the template's BlockData, and its BlockType
        /// decides the output list.
        /// </summary>
        public void ConvertTable(TemplateBase template,Table paramTable, ref FileBusinessData data)
        {
              if (paramTable == null || template == null)
            {
                throw new Exception("");
            }

            var blockData = BlockDataFactory.Instance.FindBlockData(paramTable.BlockId,template, false);
                // Table and Combination append to data.TablesData and Table2D appends to
                // data.Table2DsData. Any other block type is skipped without error.
                switch (blockData.BlockType)
                {

                    case DBService.Common.EnumsDefine.BlockType.Table:
                    case DBService.Common.EnumsDefine.BlockType.Combination:
                        AddTable(blockData, paramTable, ref data);
                        break;
                    case DBService.Common.EnumsDefine.BlockType.Table2D:
                        AddTable2d(blockData, paramTable, ref data);
                        break;
                    default:
                        break;
                }
          
        }

        /// <summary>
        /// Tables are converted in input order and appended to the same data object, so its lists
        /// keep that order.
        /// </summary>
        public void ConvertTables(TemplateBase template,IEnumerable<Table> paramTables, ref FileBusinessData data)
        {
            if (paramTables==null  || template== null)
            {
                throw new Exception("");
            }
            foreach (var paramTable in paramTables)
            {
                ConvertTable(template, paramTable, ref data);
            }
        }
        #endregion
    }
}
