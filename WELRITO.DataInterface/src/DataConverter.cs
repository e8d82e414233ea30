/*
 * Turns an export request, made of parameter pages and tables picked by block ID, into a
 * FileContentData by reading parameter metadata and values from a TemplateBase. GetFileContentData
 * is the entry point. It fills the parameter groups, then sends each requested table to the
 * one-dimensional path or the two-dimensional path, depending on whether its BlockId matches a
 * TableParam in the product files' Tables or a product file's Table2D. Last, it copies terminal
 * fields from the template. Both table paths share Convert2DataTable, which builds one column per
 * header and one row per row item. The converter keeps no state, so a single shared instance
 * serves every caller.
 */
using WELRITO.Data.BusinessData;
using WELRITO.InterActionData;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;

namespace WELRITO.DataInterface
{
    public class DataConverter
    {
        private DataConverter() {}
        /// <summary>
        /// Created once when the type is initialised; the private constructor keeps it the only
        /// instance.
        /// </summary>
        static readonly DataConverter _instance = new DataConverter();

        public static DataConverter Instance
        {
            get {return  _instance; }
        }

        /// <summary>
        /// A requested table whose BlockId matches no template table is dropped without error, and
        /// one matching both a 1D and a 2D block appears in both sections.
        /// </summary>
        public FileContentData GetFileContentData(TemplateBase templateBase, ExportContent exportContent)
        {
            if (templateBase == null)
            {
                throw new ArgumentNullException("templateBase");
            }

            if (exportContent == null)
            {
                throw new ArgumentNullException("exportContent");
            }

            FileContentData fileData = new FileContentData();

            //参数页信息
            var paramPages = exportContent.ParamPages;
            fileData.ParamGroupsData = this.GetParamGroupsInformation(templateBase, paramPages);
            // The 1D block IDs come from every TableParam of every product file in all parameter
            // stores; Distinct only removes repeats.
            var oneLists = templateBase.ParamStores
                                       .SelectMany(x => x.ProductFiles)
                                       .SelectMany(x => x.Tables)
                                       .ToList();
            var all1DBlockIds = oneLists.Select(x => x.BlockID).Distinct();
            // This is a deferred query, and GetTablesInformation filters by the same IDs again, so
            // this pre-filter does not change the result.
            var all1DTables = exportContent.Tables.Where(x => all1DBlockIds.Contains(x.BlockId));
            //一维表信息
            fileData.TablesData = this.GetTablesInformation(templateBase, all1DTables);


            // Product files without a two-dimensional table have a null Table2D and are skipped.
            var twoLists = templateBase.ParamStores
                                       .SelectMany(x => x.ProductFiles)
                                       .Select(x => x.Table2D)
                                       .Where(x => x != null)
                                       .ToList();
            var all2DBlockIds = twoLists.Select(x => x.BlockID).Distinct();
            var all2DTables = exportContent.Tables.Where(x => all2DBlockIds.Contains(x.BlockId));
            //二维表信息
            fileData.Table2DsData = this.GetTable2DsInformation(templateBase, all2DTables);
            if (fileData != null)
            {
                // The Language recorded here is the same current language code that picks English
                // or Chinese aliases in the conversions below.
                fileData.TerminalData.RcdbVersion = templateBase.RcdbVersion;
                fileData.TerminalData.ModeNumber = templateBase.ModelNumber;
                fileData.TerminalData.Language = DotNet.Language.LanguagePackage.CurrentLanguageType;
                fileData.TerminalData.DeviceType = templateBase.Product;
            }
            return fileData;
        }
        /// <summary>
        /// Yields one ParamGroupInformation per group of every page, in page order and then group
        /// order; a page with no groups contributes nothing.
        /// </summary>
        public ParamGroupsInformation GetParamGroupsInformation(TemplateBase templateBase, IEnumerable<ParamPageContent> paramPageContents)
        {
            if (templateBase == null)
            {
                throw new ArgumentNullException("templateBase");
            }

            if (paramPageContents == null)
            {
                throw new ArgumentNullException("paramPageContents");
            }

            ParamGroupsInformation paramGroupsInformation = new ParamGroupsInformation();
            // Ids from all pages are gathered so the template is searched once rather than per
            // group.
            List<int> allParamIds = paramPageContents.SelectMany(x => x.ParamGroups).SelectMany(x => x.Params).ToList();
            // Hidden parameters are dropped here with no per-request override, unlike tables. The
            // query is deferred and is re-run for each group.
            var allParamBases = templateBase.FindParamBase(allParamIds).Where(x => x.Visiable == true);
            foreach (var paramPage in paramPageContents)
            {
                var paramGroupInfo = this.Convert(paramPage,allParamBases);
                paramGroupsInformation.AddRange(paramGroupInfo);
            }
            return paramGroupsInformation;
        }

        /// <summary>
        /// Results are keyed by BlockId, and content tables outside the template's 1D blocks are
        /// ignored.
        /// </summary>
        public TablesInformation GetTablesInformation(TemplateBase templateBase, IEnumerable<TableContent> tableContents)
        {
            if (templateBase == null)
            {
                throw new ArgumentNullException("templateBase");
            }

            if (tableContents == null)
            {
                throw new ArgumentNullException("tableContents");
            }


            var tablesInformation = new TablesInformation();
            var oneLists = templateBase.ParamStores
                                       .SelectMany(x => x.ProductFiles)
                                       .SelectMany(x => x.Tables)
                                       .ToList();
            var oneBlockIds = oneLists.Select(x => x.BlockID).Distinct();
            foreach (var table in tableContents.Where(x => oneBlockIds.Contains(x.BlockId)))
            {
                // When several TableParams share a BlockID, the first one found supplies both the
                // column list and the rows.
                var checkedPara = oneLists.FirstOrDefault(x => x.BlockID == table.BlockId);
                if (checkedPara != null)
                {
                    TableInformation tableInformation = new TableInformation();
                    tableInformation.Name = table.Name;
                    // TableDataColunms describes the columns as a parameter group named after the
                    // content table, and TableData holds the row values.
                    tableInformation.TableDataColunms = Convert(table.Name, checkedPara, table);
                    tableInformation.TableData = Convert2DataTable(checkedPara, table);
                    tablesInformation.Add(table.BlockId, tableInformation);
                }
            }

            return tablesInformation;
        }
        /// <summary>
        /// Same pattern as GetTablesInformation, applied to Table2D blocks, and each result holds
        /// one TableInformation per sub-table.
        /// </summary>
        public Table2DsInformation GetTable2DsInformation(TemplateBase templateBase, IEnumerable<TableContent> tableContents)
        {
            if (templateBase == null)
            {
                throw new ArgumentNullException("templateBase");
            }

            if (tableContents == null)
            {
                throw new ArgumentNullException("tableContents");
            }

            var table2DsInformation = new Table2DsInformation();
            var twoLists = templateBase.ParamStores
                                       .SelectMany(x => x.ProductFiles)
                                       .Select(x => x.Table2D)
                                       .Where(x=>x!=null).ToList();
            var twoBlockIds = twoLists.Select(x => x.BlockID).Distinct();
            foreach (var table in tableContents.Where(x => twoBlockIds.Contains(x.BlockId)))
            {
                var checkedPara = twoLists.FirstOrDefault(x => x.BlockID == table.BlockId);
                if (checkedPara != null)
                {
                    Table2DInformation table2dInformation = new Table2DInformation();
                    table2dInformation.Name = table.Name;
                    var tabesData = Convert(checkedPara, table).ToList();
                    table2dInformation.TablesData = tabesData;
                    table2DsInformation.Add(table.BlockId, table2dInformation);
                }
            }

            return table2DsInformation;
        }


        /// <summary>
        /// 转换参数
        /// </summary>
        /// <param name="paramPage"></param>
        /// <param name="paramBases"></param>
        /// <returns></returns>
        private IEnumerable<ParamGroupInformation> Convert(ParamPageContent paramPage,IEnumerable<ParamBase> paramBases)
        {
            // Builds one group per ParamGroupContent of the page, each carrying the page name.
            var paramGroupInformations = new List<ParamGroupInformation>();
            foreach (var paramGroup in paramPage.ParamGroups)
            {
                // Membership is tested by Id, so parameters follow paramBases order rather than
                // the order of group.Params. An id listed twice still yields one entry, and ids
                // that were hidden or not found do not appear.
                var allParamBases = paramBases.Where(x => paramGroup.Params.Contains(x.Id));
                var paramGroupInformation = this.Convert(paramPage.Name,paramGroup.Name, allParamBases);
                paramGroupInformations.Add(paramGroupInformation);
            }
            return paramGroupInformations;
        }

        /// <summary>
        /// Shared builder: each ParamBase becomes a ParamInformation carrying its Id, its localized
        /// name and its UiValue.
        /// </summary>
        private ParamGroupInformation Convert(string pageName, string name, IEnumerable<ParamBase> paramBases)
        {
            ParamGroupInformation paramGroupInformation = new ParamGroupInformation();
            paramGroupInformation.PageName = pageName;
            paramGroupInformation.Name = name;
            foreach (var paramBase in paramBases)
            {
                ParamInformation paramInformation = new ParamInformation();
                paramInformation.Id = paramBase.Id;
                // AliasEn is used only when the current language is exactly en-US; any other
                // language gets AliasCn.
                paramInformation.Name = DotNet.Language.LanguagePackage.CurrentLanguageType == "en-US" ? paramBase.AliasEn : paramBase.AliasCn;
                paramInformation.Value = paramBase.UiValue;
                paramGroupInformation.ParamsData.Add(paramInformation);
            }

            return paramGroupInformation;
        }

        /// <summary>
        /// 转换表格参数
        /// </summary>
        /// <param name="tableParam"></param>
        /// <returns></returns>
        private ParamGroupInformation Convert(string name,TableParam tableParam,TableContent table)
        {
            // Describes a table's columns as a parameter group with an empty page name, listing
            // template parameters first and then every virtual parameter.
            var paramBases = tableParam.DataTemplate.GetParamList();
            // A parameter is kept if its Visiable flag is set and its Visible code is 0, 3 or 4,
            // or if its Id is in the request's ParamIds whatever its flags. For example, a hidden
            // parameter with Id 7 is kept when ParamIds contains 7.
            paramBases = paramBases.Where(x =>
                (x.Visiable && (x.Visible == 0 || x.Visible == 3 || x.Visible == 4 ))|| table.ParamIds.Contains(x.Id)).ToList();
            var paramGroupInfo = this.Convert("",name, paramBases);
            var virtualParams = tableParam.DataTemplate.VirtualParams;
            // Virtual parameters are appended with no visibility filter.
            var virtualParamInformations = this.Convert(virtualParams);
            paramGroupInfo.ParamsData.AddRange(virtualParamInformations);
            return paramGroupInfo;
        }

        /// <summary>
        /// Builds the value grid: columns for template parameters, then columns for virtual
        /// parameters, and one row per RowItemParam.
        /// </summary>
        private DataTable Convert2DataTable(TableParam tableParam, TableContent table)
        {
            // Column selection checks only Visiable or the requested ids, without the Visible
            // codes used for TableDataColunms, so the two column sets can differ.
            var paramBases = tableParam.DataTemplate.GetParamList().Where(x => x.Visiable || table.ParamIds.Contains(x.Id));

            DataTable dt = new DataTable();
            List<string> columns = new List<string>();
            
           
            foreach (var paramBase in paramBases)
            {
                var header = DotNet.Language.LanguagePackage.CurrentLanguageType == "en-US" ? paramBase.AliasEn : paramBase.AliasCn;
                columns.Add(header);
            }
            // Column names are the localized headers. Two parameters sharing a header, or a
            // virtual header equal to a parameter header, would clash because DataTable rejects
            // duplicate column names.
            columns.ForEach(x => dt.Columns.Add(new DataColumn(x)));
            
            var virtualParams = tableParam.DataTemplate.VirtualParams;
            List<string> virtualColumns = new List<string>();
            foreach (var paramBase in virtualParams)
            {
                var header = DotNet.Language.LanguagePackage.CurrentLanguageType == "en-US" ? paramBase.AliasEn : paramBase.AliasCn;
                virtualColumns.Add(header);
            }
            virtualColumns.ForEach(x => dt.Columns.Add(new DataColumn(x)));
            // One DataRow is added per row item, in RowParams order.
            foreach (RowItemParam rowItemParam in tableParam.RowParams)
            {
                // Each row's own parameter list is filtered by the same rule as the columns.
                var tempParam = rowItemParam.GetParamList().Where(x=>x.Visiable|| table.ParamIds.Contains(x.Id));
                DataRow dr = dt.NewRow();
                columns.ForEach(header =>
                {
                    // Cells are matched by name against either alias, so they land in the right
                    // column whichever language built the headers. The first match wins, and a
                    // column with no match stays DBNull.
                    var param = tempParam.FirstOrDefault(x => x.AliasCn == header||x.AliasEn==header);
                    if (param!=null)
                    {
                        dr[header] = param.UiValue;
                    }
                });

                virtualColumns.ForEach(virHeader =>
                {
                    // Virtual cells are matched by alias in the same way, taking Value from the
                    // row's own virtual parameters without a visibility filter.
                    var virtualParam = rowItemParam.VirtualParams.FirstOrDefault(x =>x.AliasCn==virHeader||x.AliasEn==virHeader);
                    if (virtualParam != null)
                    {
                        dr[virHeader] = virtualParam.Value;
                    }
                });
                dt.Rows.Add(dr);
               
            }
            return dt;
        }

        /// <summary>
        /// 转换虚参
        /// </summary>
        /// <param name="virtualParams"></param>
        /// <returns></returns>
        private IEnumerable<ParamInformation> Convert(IEnumerable<VirtualParam> virtualParams)
        {
            // Each virtual parameter becomes a ParamInformation holding its stored Value and
            // localized name; an empty input gives an empty list.
            var paramInformations = new List<ParamInformation>();
            foreach (var virtualParam in virtualParams)
            {
                ParamInformation paramInformation = new ParamInformation();
                paramInformation.Id = virtualParam.Id;
                paramInformation.Value = virtualParam.Value;
                paramInformation.Name = DotNet.Language.LanguagePackage.CurrentLanguageType == "en-US" ?  virtualParam.AliasEn: virtualParam.AliasCn;
                paramInformations.Add(paramInformation);
            }

            return paramInformations;
        }

        /// <summary>
        /// 转换二维表
        /// </summary>
        /// <param name="tempTable2D"></param>
        /// <param name="table"></param>
        /// <returns></returns>
        private IEnumerable<TableInformation> Convert(Table2dParam tempTable2D, TableContent table)
        {
            // A two-dimensional block yields one TableInformation per TableParam, each named after
            // that sub-table rather than the content table.
            var tableInformations = new List<TableInformation>();
            foreach (var tableParam in tempTable2D.TableParams)
            {
                TableInformation tableInformation = new TableInformation();
                tableInformation.Name = tableParam.Name;
                tableInformation.TableDataColunms = this.Convert("", tableParam, table);
                // Attached parameters use the same Visiable-or-requested rule and form a group
                // with empty page and group names.
                var attachedParams = tableParam.AttachedData.Where(x => x.Visiable || table.ParamIds.Contains(x.Id));
                tableInformation.AttacParamsData = this.Convert("", "", attachedParams);
                // The same TableContent's ParamIds apply to every sub-table of the block.
                tableInformation.TableData = this.Convert2DataTable(tableParam,table);

                tableInformations.Add(tableInformation);
            }

            return tableInformations;
        }
    }
}
