/*
 * Moves business data in both directions between display names and ids using the shared
 * AliasMapHelper. MapBusinessDataIds resolves names to ids for a language and template type and
 * prunes whatever does not resolve. MapBusinessDataAliases renames entries from their ids.
 * ToSheetList flattens pages, tables and two-dimensional tables into SheetInfo objects and appends
 * a terminal information sheet. Tables keep header columns and row cells aligned by position, so
 * every removal or rename of a header column is repeated at the same index in each row.
 */
using System;
using System.Linq;
using WELRITO.BusinessData;
using WELRITO.Plug.Excle.IService;
using System.Collections.Generic;


namespace WELRITO.DataMapService.Extensions
{
    public static class BusinessDataExtend
    {
        public static void MapBusinessDataIds(this FileBusinessData data,TemplateType templateType)
        {
            if (data == null) return;
            var languageType = LanguageType.English;
            // Language is matched exactly: only "zh-CN" selects Chinese, and any other value,
            // including "zh-cn" or null, falls back to English.
            if ("zh-CN"==data.TerminalData.Language)
            {
                languageType = LanguageType.Chinese;
            }
            else
            {
                languageType = LanguageType.English;
            }
            // Pages, tables and two-dimensional tables are each mapped in place, and unresolved
            // entries are removed along the way.
            data.ParamPagesData.MapPageParamIds(languageType, templateType);
            data.TablesData.MapTablesDataIds(languageType, templateType);
            data.Table2DsData.MapTable2dsDataIds(languageType, templateType);
            
        }

        public static void MapBusinessDataAliases(this FileBusinessData data)
        {
            if (data == null) return;
            // DataMapServer.MapToFileData runs this renaming before ToSheetList, so the sheets
            // carry the alias names.
            data.ParamPagesData.MapParamAliases();
            data.TablesData.MapTableAliases();
            data.Table2DsData.MapTable2dAliases();
            
        }

        public static List<SheetInfo> ToSheetList(this FileBusinessData data)
        {
            List<SheetInfo> result = new List<SheetInfo>();
            if (data == null) return result;
            // Sheets are emitted in a fixed order: parameter pages, then tables, then
            // two-dimensional tables, and last the terminal information sheet.
            data.ParamPagesData.ForEach(page => 
            {
                result.Add(page.ToSheet());
            });
            data.TablesData.ForEach(table => 
            {
                result.Add(table.ToSheet());
            });
            data.Table2DsData.ForEach(table2d => 
            {
                result.Add(table2d.ToSheet());
            });
            
            // The terminal sheet and its single group are both named with the TerminalInformation
            // alias. The group carries four parameters named by their own aliases: device type,
            // model number, RcdbVersion and language.
            var terminalGroup = new Group(AliasMapHelper.Instance.GetTerminalDataAlias(TerminalDataAliasType.TerminalInformation));
            terminalGroup.ParamInfos.Add(new ParamInfo
            {
                Name = AliasMapHelper.Instance.GetTerminalDataAlias(TerminalDataAliasType.DeviceType),
                Value = data.TerminalData.DeviceType
            });
            terminalGroup.ParamInfos.Add(new ParamInfo
            {
                Name = AliasMapHelper.Instance.GetTerminalDataAlias(TerminalDataAliasType.ModelNumber),
                Value = data.TerminalData.ModeNumber
            });
            terminalGroup.ParamInfos.Add(new ParamInfo
            {
                Name = AliasMapHelper.Instance.GetTerminalDataAlias(TerminalDataAliasType.RcdbVersion),
                Value = data.TerminalData.RcdbVersion
            });
            terminalGroup.ParamInfos.Add(new ParamInfo
            {
                Name = AliasMapHelper.Instance.GetTerminalDataAlias(TerminalDataAliasType.Language),
                Value = data.TerminalData.Language
            });
            var terminalGroups = new Groups();
            terminalGroups.GroupList.Add(terminalGroup);
            var terminalPage = new SheetInfo
            {
                Name = AliasMapHelper.Instance.GetTerminalDataAlias(TerminalDataAliasType.TerminalInformation),
                SheetType = SheetType.Normal,
                SheetData = terminalGroups
            };
            result.Add(terminalPage);
            return result;
        }


        private static void MapParamAliases(this List<ParamPageInformation> pages)
        {
            if (pages == null || !pages.Any()) return;
            // Only pages with at least one group contribute, and their groups are gathered into
            // one list so that MapGroupAliases reaches every parameter.
            var groups = pages.Where(p=>p.GroupData!=null&&p.GroupData.Any()).SelectMany(x => x.GroupData).ToList();
            groups.MapGroupAliases();
        }

        private static void MapGroupAliases(this List<ParamGroupInformation> groups)
        {
            groups.ForEach(g =>
            {
                g.ParamsData.ForEach(p => 
                {
                    // A parameter whose id has no alias keeps its current name.
                    var name = AliasMapHelper.Instance.GetParamAlias(p.Id);
                    if (!String.IsNullOrEmpty(name))
                    {
                        p.Name = name;
                    }
                });
            });
        }


        private static void MapTableAliases(this List<TableInformation> tables)
        {
            if (tables == null) return;
            tables.ForEach(t => 
            {
                t.MapTableAlias();
            });
        }

        private static void MapTableAlias(this TableInformation table, bool isOneDemin = true)
        {
            // A table with no header columns is left untouched, including its name.
            if (table == null || table.TableColumnHeader == null || !table.TableColumnHeader.ParamsData.Any()) return;

            // Only standalone tables are renamed from their BlockId; tables inside a
            // two-dimensional table pass false and keep their own names.
            if (isOneDemin)
            {
                var name = AliasMapHelper.Instance.GetTableAlias(table.BlockId);
                if (!String.IsNullOrEmpty(name))
                {
                    table.Name = name;
                }
            }
            
            // Without data rows the method returns here, so the header columns and attached
            // parameters keep their names.
            if (!table.TableData.Any())return;
            // Header column i and cell i of every row describe the same parameter, so a rename is
            // copied into each row. For example, if header column 1 has id 7 and id 7's alias is
            // "Speed", header[1] and cell 1 of every row become "Speed". Rows need at least as
            // many cells as the header.
            for (int i = 0; i < table.TableColumnHeader.ParamsData.Count; i++) 
            {
                var param = table.TableColumnHeader.ParamsData[i];
                var paramName = AliasMapHelper.Instance.GetParamAlias(param.Id);
                if (!String.IsNullOrEmpty(paramName))
                {
                    table.TableColumnHeader.ParamsData[i].Name = paramName;//同步更新Header
                    table.TableData.ForEach(p=> 
                    {
                        p.ParamsData[i].Name = paramName;//同步更新表格数据
                    });
                }
            }
            // Attached parameter groups are renamed by id, the same way as page parameters.
            table.AttachParams.MapGroupAliases();
        }

        private static void MapTable2dAliases(this List<Table2DInformation> table2ds)
        {
            if (table2ds == null) return;
            table2ds.ForEach(t =>
            {
                t.MapTable2dAlias();
            });
        }


        private static void MapTable2dAlias(this Table2DInformation table2d)
        {
            if (table2d == null) return;
            // The two-dimensional table itself takes the alias of its BlockId.
            var name = AliasMapHelper.Instance.GetTableAlias(table2d.BlockId);
            if (!String.IsNullOrEmpty(name))
            {
                table2d.Name = name;
            }
            foreach (var table in table2d.TablesData)
            {
                // Each inner table receives the outer BlockId and is aliased with isOneDemin
                // false, so only its columns and attached groups are renamed.
                table.BlockId = table2d.BlockId;
                table.MapTableAlias(false);
            }
        }



        

        private static void MapPageParamIds(this List<ParamPageInformation> pages, LanguageType languageType,TemplateType templateType)
        {
            if (pages == null || !pages.Any()) return;
            // Page parameters are resolved with no block id, unlike attached table parameters,
            // which pass their table's BlockId.
            var groups = pages.Where(p=>p.GroupData!=null&&p.GroupData.Any()).SelectMany(x => x.GroupData).ToList();
            groups.MapGroupParamIds(languageType, templateType);
        }

        private static void MapGroupParamIds(this List<ParamGroupInformation> groups, LanguageType languageType, TemplateType templateType, int? blockId = null)
        {
            // The index advances only when nothing was removed, so the element that slides into a
            // freed slot is examined next. For example, with params [X, Y, Z] and Y unknown: j=0
            // keeps X, j=1 removes Y, j=1 again keeps Z, leaving [X, Z] with ids set.
            for (int i = 0; i < groups.Count; )
            {
                var group = groups[i];
                for (int j = 0; j < group.ParamsData.Count; )
                {
                    var param = group.ParamsData[j];
                    var id = AliasMapHelper.Instance.GetParamId(param.Name, languageType,templateType, blockId,false);
                    if (!id.HasValue)
                    {
                        group.ParamsData.RemoveAt(j);
                        continue;
                    }
                    param.Id = id.Value;
                    j++;
                }
                // A group whose parameters were all dropped is removed from the list being walked.
                if (!group.ParamsData.Any())
                {
                    groups.RemoveAt(i);
                    continue;
                }
                i++;
            }
        }

        private static void MapTablesDataIds(this List<TableInformation> tables, LanguageType languageType, TemplateType templateType)
        {
            if (tables == null) return;
            for (int i = 0; i < tables.Count; )
            {
                // A null entry, or a table whose name does not resolve to a block id, is removed
                // from the list.
                if (!tables[i].MapTableDataIds(languageType, templateType))
                {
                    tables.RemoveAt(i);
                    continue;
                }
                i++;
            }
        }

        private static bool MapTableDataIds(this TableInformation table, LanguageType languageType, TemplateType templateType, bool isOneDemin=true)
        {
            if (table == null) return false;
            // Standalone tables resolve their BlockId from their name; inner tables of a
            // two-dimensional table already carry the outer BlockId.
            if (isOneDemin)
            {
                var blockId = AliasMapHelper.Instance.GetBlockId(table.Name, languageType, templateType);
                if (!blockId.HasValue)
                {
                    return false;
                }
                table.BlockId = blockId.Value;
            }
            // A table without a header is kept but flagged with a NoTableHeadeDemines validation
            // item and given an empty header, and its attached parameters are not mapped.
            if (table.TableColumnHeader == null) 
            {
                var item=new ValidationItem();
                item.Result = DataValidationResultType.NoTableHeadeDemines;
                table.ValidationItems.Add(item);
                table.TableColumnHeader = new ParamGroupInformation();
                return true;
            }
            // Column ids are resolved within the table's block. An unresolved column is removed
            // from the header and at the same index from every row, so positions stay aligned. For
            // example, header [A, B, C] with B unknown becomes [A, C], and each row loses its
            // second cell.
            for (int i = 0; i < table.TableColumnHeader.ParamsData.Count; )
            {
                var param = table.TableColumnHeader.ParamsData[i];
                var paramId = AliasMapHelper.Instance.GetParamId(param.Name, languageType, templateType, table.BlockId, true);
                if (!paramId.HasValue)
                {
                    table.TableColumnHeader.ParamsData.RemoveAt(i);
                    table.TableData.ForEach(p =>
                    {
                        p.ParamsData.RemoveAt(i);
                    });
                    continue;
                }
                table.TableColumnHeader.ParamsData[i].Id = paramId.Value;
                table.TableData.ForEach(p =>
                {
                    p.ParamsData[i].Id = paramId.Value;
                });
                i++;
            }
            // Rows are cleared when no column survived, since no cell can then be matched to a
            // header.
            if (!table.TableColumnHeader.ParamsData.Any())
            {
                table.TableData.Clear();
            }
            // Attached parameters are resolved within the table's block, and groups left empty are
            // removed from AttachParams itself.
            table.AttachParams.MapGroupParamIds(languageType,templateType, table.BlockId);
            return true;
        }

        private static void MapTable2dsDataIds(this List<Table2DInformation> table2ds, LanguageType languageType, TemplateType templateType)
        {
            if (table2ds == null) return;
            for (int i = 0; i < table2ds.Count; )
            {
                // A two-dimensional table is dropped only when its own name fails to resolve; its
                // inner tables stay in TablesData whatever MapTableDataIds returns for them.
                if (!table2ds[i].MapTable2dDataIds(languageType, templateType))
                {
                    table2ds.RemoveAt(i);
                    continue;
                }
                i++;
            }
        }

        private static bool MapTable2dDataIds(this Table2DInformation table2d, LanguageType languageType, TemplateType templateType)
        {
            if (table2d == null) return false;
            var blockId = AliasMapHelper.Instance.GetBlockId(table2d.Name, languageType, templateType);
            if (!blockId.HasValue)
            {
                return false;
            }
            table2d.BlockId = blockId.Value;
            foreach (var table in table2d.TablesData)
            {
                table.BlockId = table2d.BlockId;
                table.MapTableDataIds(languageType, templateType, false);
            }
            return true;
        }

        private static SheetInfo ToSheet(this ParamPageInformation page)
        {
            SheetInfo sheet = new SheetInfo();
            // A null page still yields a SheetInfo, with its fields left at their defaults.
            if (page == null) return sheet;
            sheet.Name = page.PageName;
            Groups sheetGroups = new Groups();
            // Only names and values are copied, so ids do not reach the sheet.
            page.GroupData.ForEach(x => 
            {
                var group = new Group(x.GroupName);
                x.ParamsData.ForEach(param =>
                {
                    var paramInfo = new ParamInfo { Name = param.Name, Value = param.Value };
                    group.ParamInfos.Add(paramInfo);
                });
                sheetGroups.GroupList.Add(group);
            });
            sheet.SheetData = sheetGroups;
            sheet.SheetType = SheetType.Normal;
            return sheet;
        }

        private static SheetInfo ToSheet(this TableInformation table)
        {
            SheetInfo sheet = new SheetInfo();
            if (table == null) return sheet;
            WELRITO.Plug.Excle.IService.Table sheetTable = new WELRITO.Plug.Excle.IService.Table();
            sheet.Name = table.Name;
            

            
            Groups attchGroups = new Groups();
            table.AttachParams.ForEach(x =>
            {
                var group = new Group(x.GroupName);
                x.ParamsData.ForEach(param =>
                {
                    var paramInfo = new ParamInfo { Name = param.Name, Value = param.Value };
                    group.ParamInfos.Add(paramInfo);
                });
                attchGroups.GroupList.Add(group);
            });
            sheetTable.AttachGroups = attchGroups;

            // The header row comes first with rowIndex 0, and data rows are numbered from 1.
            sheetTable.HeaderItems = GetRowData(table.TableColumnHeader);
            for (int i = 0; i < table.TableData.Count; i++)
            {
                sheetTable.RowItems.Add(GetRowData(table.TableData[i], i+1));
            }
            sheet.SheetData = sheetTable;
            sheet.SheetType = SheetType.Table;

            return sheet;
        }

        private static ParamInfo[] GetRowData(ParamGroupInformation row, int rowIndex = 0)
        {
            // Every row starts with an index cell. The header's index cell carries the localized
            // "Index" name and no value, and a data row's carries its row number as the value and
            // no name.
            ParamInfo paramItem = new ParamInfo();
            if (rowIndex == 0)
            {
                paramItem.Name = DotNet.Language.LanguagePackage.FindKey("Index");
            }
            else
            {
                paramItem.Value = rowIndex.ToString();
            }

            List<ParamInfo> paramItems = new List<ParamInfo>();
            paramItems.Add(paramItem);
            // After the index cell, header cells copy names only and data cells copy values only.
            // For example, the third data row (rowIndex 3) with values 10 and 20 gives cells with
            // values "3", 10 and 20 and no names.
            row.ParamsData.ForEach(param=>
            {
                paramItem = new ParamInfo();
                if (rowIndex == 0)
                {
                    paramItem.Name = param.Name;
                }
                else
                {
                    paramItem.Value = param.Value;
                }
                paramItems.Add(paramItem);
            });
            return paramItems.ToArray();
        }

        private static SheetInfo ToSheet(this Table2DInformation table2d)
        {
            SheetInfo sheet = new SheetInfo();
            if (table2d == null) return sheet;
            Table2D sheetTable = new Table2D();
            sheet.Name = table2d.Name;

            // Each inner table goes through the table ToSheet, and only its Table payload is kept,
            // named after the inner table. A null inner table yields no Table payload and is
            // skipped.
            table2d.TablesData.ForEach(x =>
            {
                var sheetInfo = x.ToSheet();
                if (sheetInfo.SheetData is WELRITO.Plug.Excle.IService.Table)
                {
                    var table = (sheetInfo.SheetData as WELRITO.Plug.Excle.IService.Table);
                    table.Name = sheetInfo.Name;
                    sheetTable.Tables.Add(table);
                }
            });
            sheet.SheetType = SheetType.Table2D;
            sheet.SheetData = sheetTable;
            return sheet;
        }
    }
}
