/*
 * Builds the view-side FileData for the import page from a FileBusinessData, keeping only pages,
 * tables and 2D tables whose Display flag is set. Convert creates one FileData and passes it to
 * three converters, each appending to its own collection. Groups and parameters are copied by name
 * and value, and each level's ValidationResult is derived from validation items and parameter
 * errors of the source; tables and 2D tables let their own validation items override the checks of
 * their contents.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Sharp.Common;
using WELRITO.BusinessData;
using WELRITO.DataViewService.Models;

namespace WELRITO.DataViewService.ViewModels
{
    #region Class ViewConvertHelper
    /// <summary>
    /// 
    /// </summary>
    public class ViewConvertHelper : InstanceBase<ViewConvertHelper>
    {
        #region Public Methods
        /// <summary>
        /// 转换为页面类
        /// </summary>
        /// <param name="data"></param>
        public FileData Convert(FileBusinessData data)
        {
            FileData fileData = new FileData();
            // The three source collections must be non-null, since each converter enumerates its
            // collection with foreach, which throws on null.
            ConvertPages(data.ParamPagesData,ref fileData);
            ConvertTables(data.TablesData,ref fileData);
            ConvertTable2ds(data.Table2DsData,ref fileData);

            return fileData;
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// 添加数据
        /// </summary>
        /// <param name="pages">参数页面集合</param>
        /// <param name="fileData">页面数据</param>
        private void ConvertPages(IEnumerable<ParamPageInformation> pages,ref FileData fileData)
        {
            foreach (var item in pages)
            {
                // Hidden pages are skipped, as are pages that ConvertPage turns into null because
                // none of their groups is displayed.
                if (item.Display)
                {
                    var page = ConvertPage(item);
                    //有参数
                    if (null != page)
                    {
                        fileData.ParamPagesData.Add(page);
                    }
                }
            }
        }

        /// <summary>
        /// 添加数据
        /// </summary>
        /// <param name="tables">表格集合</param>
        /// <param name="fileData">页面数据</param>
        private void ConvertTables(IEnumerable<TableInformation> tables, ref FileData fileData)
        {
            foreach (var item in tables)
            {
                if (item.Display)
                {
                    // Unlike pages, every displayed table is added, even one with no rows, because
                    // ConvertTable never returns null.
                    var table = ConvertTable(item);
                        fileData.TablesData.Add(table);
                }
            }
        }

        /// <summary>
        /// 添加数据
        /// </summary>
        /// <param name="table2ds">2维表格集合</param>
        /// <param name="fileData">页面数据</param>
        private void ConvertTable2ds(IEnumerable<Table2DInformation> table2ds, ref FileData fileData)
        {
            foreach (var item in table2ds)
            {
                if (item.Display)
                {
                    // Every displayed 2D table is added; its inner tables are converted without a
                    // Display check.
                    var table2D = ConvertTable2d(item);
                        fileData.Table2DsData.Add(table2D);
                }
            }
        }

        /// <summary>
        /// 转换为页面信息
        /// </summary>
        /// <param name="page">参数页面信息</param>
        /// <returns>页面类</returns>
        private ParamPageInfo ConvertPage(ParamPageInformation page)
        {
            //无参数组
            if (!page.GroupData.Any(group => group.Display))
            {
                // Example: a page whose groups all have Display false yields null and is left out
                // of FileData.
                return null;
            }
            var subPage = new ParamPageInfo();
            // Once the page qualifies, only groups whose Display flag is set are converted.
            foreach (var item in page.GroupData)
            {
                if (!item.Display)
                {
                    continue;
                }
                var group = ConvertToGroupInfo(item);
                subPage.GroupData.Add(group);
            }

            subPage.Name = page.PageName;


            //validation
            foreach (var item in page.GroupData)
            {
                // The page is marked invalid when any group, displayed or not, has validation
                // items or holds a parameter with validation errors; the loops only ever clear
                // Result, so stopping early changes nothing.
                if (item.ValidationItems.Any())
                {
                    subPage.ValidationResult.Result = false;
                    break;
                }
                foreach (var param in item.ParamsData)
                {
                    if (param.ValidationResult.ValidationErrors.Any())
                    {
                        subPage.ValidationResult.Result = false;
                        break;
                    }
                }
            }

            return subPage;
        }

        /// <summary>
        /// 设置Group Info
        /// </summary>
        /// <param name="group">组信息</param>
        /// <returns>组类</returns>
        private ParamGroupInfo ConvertToGroupInfo(ParamGroupInformation group)
        {
            var subGroup = new ParamGroupInfo();
            // A null group or one without parameters yields an empty ParamGroupInfo with no name,
            // no parameters and its ValidationResult left as constructed, so callers never receive
            // null.
            if (null == group || !group.ParamsData.Any())
            {
                return subGroup;
            }
            subGroup.GroupName = group.GroupName;
            //data
            var dataGroup = group.ParamsData.Select(x => ConvertToParamInfo(x));
            subGroup.ParamsData.Addrange(dataGroup);

            //validation
            subGroup.ValidationResult.ErrorStr = group.ValidationItems.Any() ? group.ValidationItems.FirstOrDefault().ErrorDescription : null;
            // Only the first validation item's description is kept; example: two items give the
            // first one's text and Result false, none gives null and true.
            subGroup.ValidationResult.Result = !group.ValidationItems.Any();

            return subGroup;
        }

        /// <summary>
        /// 设置Param Info
        /// </summary>
        /// <param name="pi">参数信息</param>
        /// <returns>参数类</returns>
        private ParamInfo ConvertToParamInfo(ParamInformation pi)
        {
            var data = new ParamInfo()
            {
                Name = pi.Name,
                Value = pi.Value
            };

            data.ValidationResult.ErrorStr = pi.ValidationResult.GetErrorDescription();
            // The parameter counts as valid exactly when GetErrorDescription returned null or an
            // empty string.
            data.ValidationResult.Result = string.IsNullOrEmpty(data.ValidationResult.ErrorStr);

            return data;
        }
        private TableInfo ConvertTable(TableInformation table)
        {
            var subTable = new TableInfo();
            subTable.Name = table.Name;

            //attch data
            var pageAttachGroup = table.AttachParams.Select(x => ConvertToGroupInfo(x));
            subTable.AttachData.Addrange(pageAttachGroup);

            //2018 6 29 update:有配置errorconfiginfo；当是前端和后端校验的时候，已经进行过校验
            ValidationTable(table,subTable);

            List<ParamGroupInfo> tableGroup = new List<ParamGroupInfo>();
            // Rows get 1-based indexes: the first group of TableData gets Index 1, the third Index
            // 3.
            for (int i = 0; i < table.TableData.Count; i++)
            {
                var groupInformation = ConvertToGroupInfo(table.TableData.ElementAt(i));
                groupInformation.Index = i + 1;
                tableGroup.Add(groupInformation);
            }
            if (table.TableData.Count == 0)
            {
                // A table with no rows still gets one group built from its column header, so the
                // column names can be shown; that group keeps its default Index.
                var groupInformation = ConvertToGroupInfo(table.TableColumnHeader);
                tableGroup.Add(groupInformation);
            }

            if (tableGroup.Count() == 0)
            {
                return subTable;
            }
            //head
            var firstGroup = tableGroup.FirstOrDefault();
            // Column names come from the first group's parameter names, that is from the first row
            // or, for an empty table, from the column header.
            var header = firstGroup.ParamsData.Select(p => p.Name);
            subTable.TableHeader.Addrange(header);
            if (1 == tableGroup.Count)
            {
                // A single group whose values are all null or empty counts as no data: only the
                // header is filled and TableData stays empty, as for a table with no rows whose
                // header carries no values.
                if (firstGroup.ParamsData.All(p => string.IsNullOrEmpty(p.Value)))
                {
                    return subTable;
                }
            }

            //data
            subTable.TableData.Addrange(tableGroup); ;

            return subTable;
        }
        /// <summary>
        /// When the source table has its own validation items, Result is set false with the first
        /// item's description; otherwise Result is only cleared for row groups with validation
        /// items, or row or attached parameters with validation errors, and ErrorStr is left
        /// untouched.
        /// </summary>
        private void ValidationTable(TableInformation table, TableInfo tableInfo)
        {
            //2018 6 29 update:有配置errorconfiginfo；当是前端和后端校验的时候，已经进行过校验
            if (!table.ValidationItems.Any())
            {
                //validation
                foreach (var group in table.TableData)
                {
                    if (group.ValidationItems.Any())
                    {
                        tableInfo.ValidationResult.Result = false;
                        break;
                    }
                    foreach (var param in group.ParamsData)
                    {
                        if (param.ValidationResult.ValidationErrors.Any())
                        {
                            tableInfo.ValidationResult.Result = false;
                            break;
                        }
                    }
                }

                foreach (var item in table.AttachParamInformations)
                {
                    if (item.ValidationResult.ValidationErrors.Any())
                    {
                        tableInfo.ValidationResult.Result = false;
                        break;
                    }
                }
            }
            else
            {
                tableInfo.ValidationResult.Result = false;
                // Inside this branch ValidationItems is non-empty, so ErrorStr is always the first
                // item's description.
                tableInfo.ValidationResult.ErrorStr = table.ValidationItems.Any() ? table.ValidationItems.FirstOrDefault().ErrorDescription : string.Empty;
            }
        }
        private Table2DInfo ConvertTable2d(Table2DInformation table2d)
        {
            var subTable2d = new Table2DInfo();
            subTable2d.Name = table2d.Name;
            // Each inner table is converted and validated by ConvertTable, whatever its Display
            // flag.
            foreach (var item in table2d.TablesData)
            {
                var table = ConvertTable(item);
                subTable2d.TablesData.Add(table);
            }

            //validation; 是role个layout的校验逻辑
            //2018 6 29 update:有配置errorconfiginfo；当是前端和后端校验的时候，已经进行过校验
            if (!table2d.ValidationItems.Any())
            {
                foreach (var item in subTable2d.TablesData)
                {
                    // One invalid inner table marks the 2D table invalid; nothing here sets Result
                    // back to true.
                    if (!item.ValidationResult.Result && subTable2d.ValidationResult.Result)
                    {
                        subTable2d.ValidationResult.Result = false;
                    }
                }
            }
            else
            {
                // Own validation items override the inner tables: Result becomes false and
                // ErrorStr takes the first item's description.
                subTable2d.ValidationResult.Result = false;
                subTable2d.ValidationResult.ErrorStr = table2d.ValidationItems.Any() ? table2d.ValidationItems.FirstOrDefault().ErrorDescription : string.Empty;
            }
            return subTable2d;
        }
        #endregion
    }
    #endregion
}
