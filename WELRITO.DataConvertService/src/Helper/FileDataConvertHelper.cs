/*
 * Converts a template's file-format data into display structures: pages of parameter groups,
 * one-dimensional tables, and two-dimensional tables built from several sub-tables. ConvertToPages
 * walks each page and its groups, resolves display names through the language package, and takes
 * each parameter's UI value from the template. ConvertTable and ConvertTables look up the block
 * for a table's BlockId and dispatch on its block type. The result is appended to the TablesData
 * or Table2DsData list of the FileBusinessData that is passed in. Both table paths share
 * ConvertToTable, which builds the attached parameter group, the row groups and the column header
 * through GetRowGroups and GetGroup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.BusinessData;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataConvertService.ConvertResult;
using WELRITO.DataIntegrityService;
using WELRITO.DataManager;
using DBService.Common;
using DotNet.Language;
using Sharp.Common;
using WELRITO.ErrorService;
using BlockType = DBService.Common.EnumsDefine.BlockType;


namespace WELRITO.DataConvertService.Helper
{
    /// <summary>
    /// 将文件格式数据转成界面显示格式的帮助类，通过Find前缀的方法查找key对应的值
    /// 通过Convert前缀的方法将文件格式数据转换成界面显示格式数据
    /// 返回的数据格式如：
    /// List<PageData>[显示前端界面的页签]-> List<GroupData>[页面显示的组]-> List<ParamProperty>[页签显示的参数，应该包含参数数据类型，真实值，显示值]
    /// List<FullTable>[页面显示的表格，以父块Id组织，一个父块包含很多表格]-> List<rowGroups>[包括粘合的参数组--源数据是RowItem类型]-dateTable
    /// List<2DTable>[显示多张表的立体表格，参数组由表格组合而成，源数据为RowItem]
    /// 一般Str类型和数字类型的参数放在参数组里面，体现到界面就是在页签的控件参数上，或者自动生成的参数子页签里
    /// 数据表格类型放在FullTable或2DTable中,体现到界面就是以表格的形式显示
    /// </summary>
    public class FileDataConvertHelper :InstanceBase<FileDataConvertHelper>
    {
        /// <summary>
        /// Error code thrown when the language package has no text for a name key.
        /// </summary>
        private const int CannotFoundNameMappingKeyErrorCode = 1048578;
        /// <summary>
        /// Compared with LanguagePackage.CurrentLanguageType; any other language, such as "zh-TW",
        /// selects the English alias.
        /// </summary>
        private const string ZhLanguageType = "zh-CN";

        /// <summary>
        /// A null or empty lookup result throws, so converting a page or group stops on the first
        /// missing key instead of leaving a blank name.
        /// </summary>
        public string FindNameKey(string nameKey)
        {
            var name = LanguagePackage.FindKey(nameKey);
            if (string.IsNullOrEmpty(name))
            {
                throw new ErrorCodeException(CannotFoundNameMappingKeyErrorCode, "");
            }
            return name;
        }

        /// <summary>
        /// A null parameter gives an empty string; otherwise the Chinese alias is returned only for
        /// an exact "zh-CN" match.
        /// </summary>
        public string GetName(ParamBase parambase)
        {
            var name = string.Empty;
            if (parambase == null)
            {
                return name;
            }
            if (LanguagePackage.CurrentLanguageType == ZhLanguageType)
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
        /// Same language rule as the parameter overload, applied to a block's aliases.
        /// </summary>
        public string GetName(BlockData blockData)
        {
            var name = string.Empty;
            if (blockData == null)
            {
                return name;
            }
            if (LanguagePackage.CurrentLanguageType == ZhLanguageType)
            {
                return blockData.AliasCn;
            }
            return blockData.AliasEn;
        }

        /// <summary>
        /// A null page returns null, which ConvertToPages filters out; groups are converted in
        /// their stored order, and a null group adds a null entry to GroupData.
        /// </summary>
        private ParamPageInformation ConvertToPage(TemplateBase template, ParamPage paramPage)
        {
            if (paramPage == null)
            {
                return null;
            }
            var page = new ParamPageInformation();
            page.PageName = FindNameKey(paramPage.NameKey);
            paramPage.ParamGroups.ForEach(
                pg => page.GroupData.Add(ConvertToGroup(template, pg)));
            return page;
        }

        /// <summary>
        /// Output keeps input order and drops pages that convert to null; exceptions from
        /// FindNameKey propagate to the caller.
        /// </summary>
        public IEnumerable<ParamPageInformation> ConvertToPages(TemplateBase template, IEnumerable<ParamPage> paramPages)
        {
            var pages = new List<ParamPageInformation>();
            foreach (var paramPage in paramPages)
            {
                var page = ConvertToPage(template, paramPage);
                if (page != null)
                {
                    pages.Add(page);
                }
            }
            return pages;
        }

        /// <summary>
        /// Each parameter id is resolved with GetParamBase(paramId, false), and ParamsData follows
        /// the order of Params.
        /// </summary>
        private ParamGroupInformation ConvertToGroup(TemplateBase template, ParamGroup paramGroup)
        {
            if (paramGroup == null)
            {
                return null;
            }
            var group = new ParamGroupInformation();
            group.GroupName = FindNameKey(paramGroup.NameKey);
            paramGroup.Params.ForEach(paramId =>
                                          {
                                              var param = template.GetParamBase(paramId, false);
                                              group.ParamsData.Add(
                                                  new ParamInformation
                                                      {
                                                          Name = GetName(param),
                                                          Value = param.UiValue,
                                                          Id = param.Id
                                                      });
                                          });
            return group;
        }

        /// <summary>
        /// Only the lists inside data are added to; block types other than OneDimen, FixedOneDimen
        /// and TwoDimen match no case and add nothing.
        /// </summary>
        public void ConvertTable(TemplateBase template,Table paramTable, ref FileBusinessData data)
        {
            if(paramTable == null || template == null)
            {
                throw new Exception("");
            }
            var blockData = BlockDataFactory.Instance.FindBlockData(paramTable.BlockId, template, false);
            switch(blockData.BlockType)
            {
                case BlockType.OneDimen:
                case BlockType.FixedOneDimen:
                    AddTable(blockData, paramTable, ref data);
                    break;
                case BlockType.TwoDimen:
                    AddTable2d(blockData, paramTable, ref data);
                    break;    
            }
        }



        /// <summary>
        /// Tables are converted in sequence order, and a null entry in the sequence makes
        /// ConvertTable throw.
        /// </summary>
        public void ConvertTables(TemplateBase template, IEnumerable<Table> paramTables, ref FileBusinessData data)
        {
            if ((paramTables == null) || (template == null))
            {
                throw new Exception("");
            }
            foreach(var paramTable in paramTables)
            {
                ConvertTable(template, paramTable, ref data);
            }
        }

        /// <summary>
        /// A one-dimensional block holds a single TableParam, which becomes one TableInformation
        /// named with the block's localized alias.
        /// </summary>
        private void AddTable(BlockData blockData, Table paramTable, ref FileBusinessData data)
        {
            if (paramTable == null || blockData == null)
            {
                throw new Exception("");
            }
            var tableName = GetName(blockData);
            var table = ConvertToTable(blockData.Table, paramTable, tableName);
            data.TablesData.Add(table);
        }

        /// <summary>
        /// Each TableParam of the block's Table2D becomes one sub-table; the outer object carries
        /// the block's localized name and the table's BlockId.
        /// </summary>
        private void AddTable2d(BlockData blockData, Table paramTable, ref FileBusinessData data)
        {
            if (paramTable == null || blockData == null || data == null)
            {
                throw new Exception("");
            }
            var table2d = new Table2DInformation();
            table2d.Name = GetName(blockData);
            foreach(var tableParam in blockData.Table2D.TableParams)
            {
                var tableInfo = ConvertToTable(tableParam, paramTable, GetName(tableParam));
                // Replaces the localized alias with TableParam.Name, but only after ConvertToTable
                // has used the alias as the fallback name of the attached group.
                tableInfo.Name = tableParam.Name;
                table2d.TablesData.Add(tableInfo);
            }
            table2d.BlockId = paramTable.BlockId;
            data.Table2DsData.Add(table2d);
        }

        private TableInformation ConvertToTable(TableParam tableParam, Table paramTable, string tableName = "")
        {
            if(tableParam == null || paramTable == null)
            {
                throw new Exception("");
            }
            var tableInformation = new TableInformation();
            tableInformation.Name = tableName;
            tableInformation.BlockId = paramTable.BlockId;
            // Only visible attached parameters form the attached group.
            var attachParams = tableParam.AttachedData.Where(
                x => x.Visiable);
            var paramGroup = GetGroup(attachParams);
            // GetGroup returns null when no attached parameter is visible, and an empty group is
            // never added.
            if(paramGroup != null)
            {
               if(paramGroup.ParamsData.Any())
               {
                   // An attached group without its own name takes the table name, so it still has
                   // a label in the display.
                   paramGroup.GroupName = string.IsNullOrEmpty(paramGroup.GroupName) ? tableInformation.Name : paramGroup.GroupName;
                   tableInformation.AttachParams.Add(paramGroup);
               }
            }
            // One group per RowParams entry; TableData is assigned only when at least one row
            // exists and otherwise keeps its initial value.
            var rowGroups = GetRowGroups(tableParam.RowParams, paramTable.ExportParams);
            if(rowGroups.Any())
                tableInformation.TableData = rowGroups;
            // DataTemplate is wrapped in a one-element list so the header gets the same export or
            // visibility filtering as the rows; the single resulting group becomes the column
            // header.
            var header = new List<RowItemParam>();
            header.Add(tableParam.DataTemplate);
            //应该将数据部分的导出参数放到columnHeader
            rowGroups = GetRowGroups(header, paramTable.ExportParams);
            tableInformation.TableColumnHeader = rowGroups.FirstOrDefault();
            return tableInformation;
        }

        /// <summary>
        /// Builds one group per row. With no export ids it keeps visible parameters; with export
        /// ids it keeps listed ids whatever their visibility. Virtual parameters are then merged
        /// in, and the list count always equals the row count. Example: row ids 1,2,3 with export
        /// [1,3] and a virtual id 3 gives 1 followed by virtual 3. A row left with no parameters
        /// contributes a null group.
        /// </summary>
        private List<ParamGroupInformation> GetRowGroups(IEnumerable<RowItemParam> rows,List<int> exportParamIds )
        {
            if(rows == null)
            {
                return null;
            }
            var rowGroups = new List<ParamGroupInformation>();
            foreach(var row in rows)
            {
                List<ParamBase> paramInRow = null;
                if(exportParamIds == null || !exportParamIds.Any())
                {
                    paramInRow = row.GetParamList().Where(p=>p.Visiable).ToList();
                }
                else
                {
                    paramInRow = row.GetParamList().Where(p=>exportParamIds.Contains(p.Id)).ToList();
                }
                foreach (var param in row.GetVirtualParamList())
                {

                    // Removing before appending replaces a same-id parameter with its virtual
                    // version and moves it to the end of the row.
                    if(paramInRow.Exists(p=>p.Id == param.Id))
                    {
                        paramInRow.RemoveAll(p=>p.Id == param.Id);
                    }
                    paramInRow.Add(param);
                }
                var rowGroup = GetGroup(paramInRow);
                rowGroups.Add(rowGroup);
            }
            return rowGroups;
        }


        /// <summary>
        /// Maps each parameter to its id, localized name and UiValue. Null or empty input returns
        /// null instead of an empty group, which is why callers check for null.
        /// </summary>
        private ParamGroupInformation GetGroup(IEnumerable<ParamBase> @params)
        {
            if (@params == null || !@params.Any())
            {
                return null;
            }
            var group = new ParamGroupInformation();
            foreach (var param in @params)
            {
                var paramInformation = new ParamInformation
                                           {
                                               Id = param.Id,
                                               Name = GetName(param),
                                               Value = param.UiValue
                                           };
                group.ParamsData.Add(paramInformation);
            }
            return group;
        }
    }
}
