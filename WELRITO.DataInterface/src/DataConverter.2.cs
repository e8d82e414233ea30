/*
 * Builds an export model from a template and a selection of what to export: parameter pages become
 * grouped name/value lists, and one-dimensional and two-dimensional tables become column
 * descriptions plus DataTable grids. GetFileContentData drives the conversion, splitting the
 * requested tables by whether their block id belongs to a template 1D table or a 2D table; the
 * public Get methods can also be called alone. The private Convert overloads build on one another,
 * naming each entry in English or Chinese by the current language package and appending virtual
 * parameters after ordinary ones. Every call reads the template afresh and keeps nothing between
 * calls.
 */
using System;
using System.Data;
using System.Linq;
using System.Collections.Generic;
using System.Diagnostics.Contracts;
using WELRITO.Data.ProductDataService;
using WELRITO.Data.BusinessData;
using WELRITO.InterActionData;
using DotNet.Language;

namespace WELRITO.DataInterface
{
    /// <summary>
    /// Stateless converter reached only through Instance, since its constructor is private.
    /// </summary>
    public class DataConverter
    {
        /// <summary>
        /// Returns the one instance created at type initialisation; it holds no per-call data, so
        /// all callers share it.
        /// </summary>
        public static DataConverter Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// Private so that Instance is the only way to obtain a converter.
        /// </summary>
        private DataConverter() {}
        
        /// <summary>
        /// Throws ArgumentNullException when either argument is null, then fills parameter groups,
        /// 1D tables and 2D tables in that order, and finally stamps the terminal data with
        /// template version, model number, current language and product.
        /// </summary>
        public FileContentData GetFileContentData(TemplateBase templateBase, ExportContent exportContent)
        {
            if (null == templateBase)
            {
                throw new ArgumentNullException("templateBase");
            }
            if (null == exportContent)
            {
                throw new ArgumentNullException("exportContent");
            }

            FileContentData fileContentData = new FileContentData();
            var paramPages = exportContent.ParamPages;

            fileContentData.ParamGroupsData = GetParamGroupsInformation(templateBase, paramPages); //属性
            // Collects every 1D table of every product file in every store; a requested table
            // whose BlockId is not among them skips the 1D pass. E.g. template 1D ids {5, 7} and
            // requested {5, 9}: only block 5 reaches GetTablesInformation.
            var tables = templateBase.ParamStores.SelectMany(x => x.ProductFiles).SelectMany(x => x.Tables).ToList();
            var all1DBlockIds = tables.Select(x => x.BlockID).Distinct();
            var export1DTableContents = exportContent.Tables.Where(x => all1DBlockIds.Contains(x.BlockId));
            fileContentData.TablesData = this.GetTablesInformation(templateBase, export1DTableContents);    //表格
            
            // Product files without a 2D table yield null here and are dropped before their
            // BlockID is read.
            var table2Ds = templateBase.ParamStores.SelectMany(x => x.ProductFiles).Select(x => x.Table2D).Where(x => x != null).ToList();
            var all2DBlockIds = table2Ds.Select(x => x.BlockID).Distinct();
            // A block id present in both the 1D and 2D sets would be passed to both passes.
            var export2DTableContents = exportContent.Tables.Where(x => all2DBlockIds.Contains(x.BlockId));
            fileContentData.Table2DsData = this.GetTable2DsInformation(templateBase,export2DTableContents);

            if (null != fileContentData)
            {
                // Writes into the TerminalData object that FileContentData already exposes rather
                // than assigning a new one.
                fileContentData.TerminalData.RcdbVersion = templateBase.RcdbVersion;
                fileContentData.TerminalData.ModeNumber = templateBase.ModelNumber;
                fileContentData.TerminalData.Language = LanguagePackage.CurrentLanguageType;
                fileContentData.TerminalData.DeviceType = templateBase.Product;
            }

            return fileContentData;
        }

        /// <summary>
        /// Looks up the ids named in every group of every page in a single FindParamBase call,
        /// keeps only visible parameters, then converts page by page, so groups come out in page
        /// order and, within a page, in group order.
        /// </summary>
        public ParamGroupsInformation GetParamGroupsInformation(TemplateBase templateBase, IEnumerable<ParamPageContent> paramPageContents)
        {
            if (null == templateBase)
            {
                throw new ArgumentNullException("templateBase");
            }
            if (null == paramPageContents)
            {
                throw new ArgumentNullException("paramPageContents");
            }

            ParamGroupsInformation paramGroupsInformation = new ParamGroupsInformation();
            var paramBaseIds = paramPageContents.SelectMany(x => x.ParamGroups).SelectMany(x => x.Params).ToList();
            // The Where is deferred, so the visibility filter runs again each time a group filters
            // this sequence in Convert.
            var paramBases = templateBase.FindParamBase(paramBaseIds).Where(x => x.Visiable);
            IEnumerable<ParamGroupInformation> paramGroupsData;
            foreach(var ppc in paramPageContents)
            {
                paramGroupsData = this.Convert(ppc, paramBases);
                paramGroupsInformation.AddRange(paramGroupsData);
            }
            return paramGroupsInformation;
        }

        /// <summary>
        /// Produces one TableInformation per requested 1D table, keyed by block id; a requested
        /// table whose block id matches no template 1D table is skipped.
        /// </summary>
        public TablesInformation GetTablesInformation(TemplateBase templateBase, IEnumerable<TableContent> tableContents)
        {
            if (null == templateBase)
            {
                throw new ArgumentNullException("templateBase");
            }
            if (null == tableContents)
            {
                throw new ArgumentNullException("tableContents");
            }
            TablesInformation tablesInformation = new TablesInformation();
            var tableParams = templateBase.ParamStores.SelectMany(x => x.ProductFiles).SelectMany(x => x.Tables).ToList();
            var all1DBlockIds = tableParams.Select(x => x.BlockID).Distinct();
            var export1DTableContents = tableContents.Where(x => all1DBlockIds.Contains(x.BlockId));

            foreach (var table in export1DTableContents)
            {
                // When several template tables share a block id, the first in store and file order
                // is used.
                var tempTable1D = tableParams.FirstOrDefault(x => x.BlockID == table.BlockId);
                if (null != tempTable1D)
                {
                    TableInformation tableInformation = new TableInformation();
                    tableInformation.Name = table.Name;
                    // The column description and the filled grid are built from the same template
                    // table and content.
                    tableInformation.TableDataColunms = Convert(table.Name, tempTable1D, table);
                    tableInformation.TableData = Convert2DataTable(tempTable1D, table);
                    tablesInformation.Add(table.BlockId, tableInformation);
                }
            }
            return tablesInformation;
        }

        /// <summary>
        /// Same shape as GetTablesInformation but for 2D tables: each match becomes a
        /// Table2DInformation holding one TableInformation per inner TableParam.
        /// </summary>
        public Table2DsInformation GetTable2DsInformation(TemplateBase templateBase, IEnumerable<TableContent> tableContents)
        {
            if (null == templateBase)
            {
                throw new ArgumentNullException("templateBase");
            }
            if (null == tableContents)
            {
                throw new ArgumentNullException("tableContents");
            }
            Table2DsInformation table2DsInformation = new Table2DsInformation();
            var table2Ds = templateBase.ParamStores.SelectMany(x => x.ProductFiles).Select(x => x.Table2D).Where(x => x != null).ToList();
            var all2DBlockIds = table2Ds.Select(x => x.BlockID).Distinct();
            var export2DTableContents = tableContents.Where(x => all2DBlockIds.Contains(x.BlockId));

            foreach (var table in export2DTableContents)
            {
                var tempTable2D = table2Ds.FirstOrDefault(x => x.BlockID == table.BlockId);
                if (null != tempTable2D)
                {
                    Table2DInformation table2DInformation = new Table2DInformation();
                    table2DInformation.Name = table.Name;
                    // ToList materialises the inner tables once, so the stored list is not rebuilt
                    // on each read.
                    var tableInformationData = Convert(tempTable2D, table).ToList();
                    table2DInformation.TablesData = tableInformationData;

                    table2DsInformation.Add(table.BlockId, table2DInformation);
                }
            }

            return table2DsInformation;
        }

        /// <summary>
        /// Builds one ParamGroupInformation per group of the page, giving each group only the
        /// parameters whose id it lists; a group whose ids are all hidden still appears, with an
        /// empty ParamsData.
        /// </summary>
        private IEnumerable<ParamGroupInformation> Convert(ParamPageContent paramPage, IEnumerable<ParamBase> paramBases)
        {
            List < ParamGroupInformation> paramGroupInformation = new List<ParamGroupInformation>();
            foreach (var paramGroup in paramPage.ParamGroups)
            {
                // Order follows paramBases, not the order of ids within the group.
                var tempParamBases = paramBases.Where(x => paramGroup.Params.Contains(x.Id));
                var temp = Convert(paramPage.Name, paramGroup.Name, tempParamBases);
                paramGroupInformation.Add(temp);
            }
            return paramGroupInformation;
        }

        /// <summary>
        /// Turns parameters into id/name/value entries; the name is AliasEn only when the current
        /// language is exactly "en-US", AliasCn for any other language, and the value is UiValue.
        /// </summary>
        private ParamGroupInformation Convert(string pageName, string name, IEnumerable<ParamBase> paramBases)
        {
            ParamGroupInformation paramGroupInformation = new ParamGroupInformation();
            paramGroupInformation.PageName = pageName;
            paramGroupInformation.Name = name;
            foreach (ParamBase param in paramBases)
            {
                ParamInformation paramInfo = new ParamInformation();
                paramInfo.Id = param.Id;
                paramInfo.Name = LanguagePackage.CurrentLanguageType == "en-US" ? param.AliasEn : param.AliasCn;
                paramInfo.Value = param.UiValue;
                paramGroupInformation.ParamsData.Add(paramInfo);
            }
            return paramGroupInformation;
        }

        /// <summary>
        /// Describes a table's columns: template parameters that are visible and carry a Visible
        /// code of 0, 3 or 4, plus any parameter listed in ParamIds regardless of visibility,
        /// followed by all virtual parameters. The page name is empty because table columns belong
        /// to no page.
        /// </summary>
        private ParamGroupInformation Convert(string name, TableParam tableParam, TableContent table)
        {
            var paramBases = tableParam.DataTemplate.GetParamList();
            paramBases = paramBases.Where(x => (x.Visiable && (x.Visible == 0 || x.Visible == 3 || x.Visible == 4))
                                               || table.ParamIds.Contains(x.Id)).ToList();
            ParamGroupInformation paramGroupInformation = this.Convert("", name, paramBases);
            var virtualParams = tableParam.DataTemplate.VirtualParams;
            var paramInformations = Convert(virtualParams);
            paramGroupInformation.ParamsData.AddRange(paramInformations);
            return paramGroupInformation;
        }

        /// <summary>
        /// Builds a grid with one column per displayed alias, ordinary parameters first and virtual
        /// ones after, and one row per entry in RowParams. Its column filter checks only Visiable
        /// or ParamIds, so it can hold columns that the description built by Convert leaves out by
        /// Visible code. Column names must be distinct, since DataColumnCollection rejects a
        /// duplicate name.
        /// </summary>
        private DataTable Convert2DataTable(TableParam tableParam, TableContent table)
        {
            //行表头
            var paramList = tableParam.DataTemplate.GetParamList().Where(x => x.Visiable || table.ParamIds.Contains(x.Id));

            DataTable dataTable = new DataTable();
            var columnHearies = new List<string>();
            foreach (var paramBase in paramList)
            {
                var name = LanguagePackage.CurrentLanguageType == "en-US" ? paramBase.AliasEn : paramBase.AliasCn;
                columnHearies.Add(name);
            }

            //添加列
            columnHearies.ForEach(x => dataTable.Columns.Add(new DataColumn(x)));

            //虚拟参数表头
            var virtualParams = tableParam.DataTemplate.VirtualParams;
            var virHeaderList = new List<string>();
            foreach (var virParam in virtualParams)
            {
                var virName = LanguagePackage.CurrentLanguageType == "en-US" ? virParam.AliasEn : virParam.AliasCn;
                virHeaderList.Add(virName);
            }

            //添加虚拟列数据
            virHeaderList.ForEach(x => dataTable.Columns.Add(new DataColumn(x)));

            //行表头
            foreach (var rowItemParam in tableParam.RowParams)
            {
                // Each row repeats the visibility filter on its own parameter list, so a cell
                // stays DBNull when that row's parameter is hidden and not requested.
                var paramItemList = rowItemParam.GetParamList().Where(x => x.Visiable || table.ParamIds.Contains(x.Id));

                // NewRow gives a row with the table's schema; cells are set by header name and the
                // row is appended only after all are filled.
                DataRow dr = dataTable.NewRow();
                //普通列
                columnHearies.ForEach(delegate(string header)
                {
                    //参数键值对.
                    var paramBase = paramItemList.FirstOrDefault(x => x.AliasCn == header || x.AliasEn == header);
                    // Matching on either alias lets a header built in one language find its
                    // parameter, e.g. header "Speed" matches a parameter whose AliasEn is "Speed"
                    // whatever its AliasCn; the first match wins.
                    if (null != paramBase)
                    {
                        // Ordinary cells take UiValue, whereas virtual cells below take Value.
                        dr[header] = paramBase.UiValue;
                    }
                });
                //虚拟列
                virHeaderList.ForEach(delegate(string virHeader)
                {
                    //参数键值对.
                    var paramBase = rowItemParam.VirtualParams.FirstOrDefault(x => x.AliasCn == virHeader || x.AliasEn == virHeader);
                    // Virtual columns come from the template, so a row lacking one of them leaves
                    // that cell as DBNull.
                    if (null != paramBase)
                    {
                        dr[virHeader] = paramBase.Value;
                    }
                });
                dataTable.Rows.Add(dr);
            }
            return dataTable;
        }

        /// <summary>
        /// Maps virtual parameters to entries in input order, naming them by the same en-US rule as
        /// ordinary parameters.
        /// </summary>
        private IEnumerable<ParamInformation> Convert(IEnumerable<VirtualParam> virtualParams)
        {
            List<ParamInformation> output = new List<ParamInformation>();
            foreach (VirtualParam vp in virtualParams)
            {
                ParamInformation paramInformation = new ParamInformation()
                {
                    Id = vp.Id,
                    Value = vp.Value,
                    Name = LanguagePackage.CurrentLanguageType == "en-US" ? vp.AliasEn : vp.AliasCn
                };
                output.Add(paramInformation);
            }
            return output;
        }

        /// <summary>
        /// Expands a 2D table into one TableInformation per inner TableParam, each with column
        /// description, attached parameters and grid; the same TableContent and its ParamIds apply
        /// to every inner table.
        /// </summary>
        private IEnumerable<TableInformation> Convert(Table2dParam tempTable2D, TableContent table)
        {
            var output = new List<TableInformation>();
            foreach (TableParam tableParam in tempTable2D.TableParams)
            {
                TableInformation tableInfo = new TableInformation();
                tableInfo.Name = tableParam.Name;
                tableInfo.TableDataColunms = Convert("", tableParam, table);
                var attachedData = tableParam.AttachedData.Where(x => x.Visiable || table.ParamIds.Contains(x.Id));
                // Attached parameters are grouped with empty page and group names.
                tableInfo.AttacParamsData = Convert("", "", attachedData);
                tableInfo.TableData = Convert2DataTable(tableParam, table);
                output.Add(tableInfo);
            }
            return output;
        }

        #region singleton

        /// <summary>
        /// Created with the class, before the first read of Instance.
        /// </summary>
        private static readonly DataConverter _instance = new DataConverter();

        #endregion
    }
}
