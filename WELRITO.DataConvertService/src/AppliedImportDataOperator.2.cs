/*
 * Applies one imported file's data onto a loaded template, writing imported values into the
 * template's parameters and tables. The constructor keeps the import data and template and records
 * the block ids of the imported 1D and 2D tables. AppliedImportDatas then runs eight passes in a
 * fixed order: plain parameters, dial rule type parameters, basic dial parameters, 1D tables, 2D
 * tables, dial-only tables, table dependencies and parameter dependencies. The dependency passes
 * run last because they read template rows and sub-tables that the table passes have already
 * filled. All passes share _importResult, which only the helper's SetParamUiValues receives by
 * reference, and that value is the result returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DBService.Common.EnumsDefine;
using DBService.DBData;
using DotNet.Log4Net.LogBuilder;
using WELRITO.BusinessData;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.Data.BusinessData.ParamsData;
using WELRITO.DataBaseService;
using WELRITO.DataConvertService.Helper;
using WELRITO.DataIntegrityService.Helper;
using WELRITO.DataManager;
using WELRITO.DataValidationService;

namespace WELRITO.DataConvertService
{
    /// <summary>
    /// 单个导入文件转换处理类
    /// </summary>
    class AppliedImportDataOperator
    {
        /// <summary>
        /// Static, so it is read from the validation config once and shared by every instance;
        /// AppliedDialRuleParams checks it for null, so the config may return none.
        /// </summary>
        private readonly static List<int> _allDialRuleTypeIds =
            DataValidationConfigHelper.Instance.GetAllDialRuleTypeIds();

        /// <summary>
        /// Parameter ids that take part in dependencies; they are kept out of the plain-parameter
        /// pass and are looked up in the template by AppliedDependencyParams.
        /// </summary>
        private readonly static List<int> _allDependencyParamIds =
            DataValidationConfigHelper.Instance.GetAllDependencyParamIds();

        /// <summary>
        /// Parameter ids of basic dial rule items; AppliedBasicDialParams applies only imported
        /// parameters whose id is in this list.
        /// </summary>
        private readonly static List<int> _allDialItemParamIds =
             DataValidationConfigHelper.Instance.GetAllBasicDialRuleItems();

        /// <summary>
        /// Block ids of tables holding dial rule items; AppliedOnlyDialTables walks every id here,
        /// whether or not the import contains that block.
        /// </summary>
        private readonly static List<int> _allDialItemTableIds =
             DataValidationConfigHelper.Instance.GetAllTableDialRuleItems();

        /// <summary>
        /// Filled by the constructor in the order of TablesData; a block id that appears twice is
        /// kept twice.
        /// </summary>
        private List<int> _allImport1DTableIds = new List<int>();
        /// <summary>
        /// Filled by the constructor in the order of Table2DsData.
        /// </summary>
        private List<int> _allImport2DTableIds = new List<int>();

        /// <summary>
        /// Source of every imported value; only read, never written, by this class.
        /// </summary>
        private FileBusinessData _importData;

        /// <summary>
        /// Starts as Success and is passed by reference into SetParamUiValues, so only the two
        /// parameter passes can change it; table and dependency passes log or skip without touching
        /// it.
        /// </summary>
        private ConvertResult.ConvertResultCode _importResult = ConvertResult.ConvertResultCode.Success;

        /// <summary>
        /// Target of every pass; parameters, blocks and tables are all found through this template.
        /// </summary>
        private TemplateBase _template;
        /// <summary>
        /// 工程文件导入数据应用处理类
        /// </summary>
        /// <param name="data">转换用的中间数据</param>
        internal AppliedImportDataOperator(FileBusinessData data, ref TemplateBase template)
        {
            // The import data is kept as given, so the id lists built below reflect it only as it
            // is at construction.
            _importData = data;

            _template = template;

            // Only block ids are kept here; each pass later finds the matching table again by id
            // with FirstOrDefault, so duplicate ids apply the first entry twice.
            _allImport1DTableIds = (from x in _importData.TablesData select x.BlockId).ToList();
            // Same projection for 2D tables, whose sub-tables are paired by position later.
            _allImport2DTableIds = (from x in _importData.Table2DsData select x.BlockId).ToList();
        }

        /// <summary>
        /// 开始数据转换
        /// </summary>
        internal ConvertResult.ConvertResultCode AppliedImportDatas()
        {
            // 通用参数
            AppliedNormalParams();

            // 设定拨码参数
            AppliedDialRuleParams();

            // 基本拨码参数
            AppliedBasicDialParams();

            //应用普通1D表
            AppliedNormal1DTables();

            //应用普通2D表
            AppliedNormal2DTables();

            //应用纯拨码参数表
            AppliedOnlyDialTables();
            
            //应用表联动关系
            AppliedDependencyTables();

            //应用联动关系
            AppliedDependencyParams();

            // Holds Success unless a SetParamUiValues call changed it during the first two passes.
            return _importResult;
        }

        /// <summary>
        /// Applies every imported parameter that has no dial or dependency role, leaving those ids
        /// to the later passes.
        /// </summary>
        private void AppliedNormalParams()
        {
            // The import's parameter ids come first, followed by the three config lists; the dial
            // type, dial item and dependency ids are handled by their own passes, so they are
            // given here to narrow the set.
            var normalParamIds = ImportConvertHelper.Instance.GetExceptList(new[]
                {_importData.AllParamIds, _allDialRuleTypeIds, _allDialItemParamIds, _allDependencyParamIds});
            // A null result means there is nothing plain to apply.
            if (normalParamIds == null)
            {
                return;
            }

            // Values are applied through the helper, which may lower _importResult through the
            // reference.
            ImportConvertHelper.Instance.SetParamUiValues(_importData.AllParams, normalParamIds, _template, ref _importResult);
        }

        // 应用拨码类型参数 抛弃已经导入是数据 按照当前项赋值
        private void AppliedDialRuleParams()
        {
            // With no dial rule type ids configured there is nothing to apply.
            if (_allDialRuleTypeIds == null)
            {
                return;
            }

            //已经在BUG#152812比较连接改变匹配的中统一处理为当前项
            ImportConvertHelper.Instance.SetParamUiValues(_importData.AllParams, _allDialRuleTypeIds,_template,ref _importResult);
        }

        // 应用基本拨码参数 以当前值赋值
        private void AppliedBasicDialParams()
        {
            // Returning early on an empty list also avoids a pointless template lookup.
            if (_allDialItemParamIds == null || !_allDialItemParamIds.Any())
            {
                return;
            }

            // The template parameters are fetched once, so each imported parameter below is
            // matched in this list rather than searched for in the template.
            var tempParams = _template.FindParamBase(_allDialItemParamIds);
            // Every imported parameter is visited; those not in the dial item list are skipped.
            foreach (var importData in _importData.AllParams)
            {
                //获取该ID的拨码参数
                if (!_allDialItemParamIds.Contains(importData.Id))
                {
                    continue;
                }

                // An imported dial parameter that the template lacks is skipped.
                var currentParam = tempParams.FirstOrDefault(x => x.Id == importData.Id);

                if (currentParam == null)
                    continue;

                // Set before the config checks below, so the parameter becomes a dial control even
                // when those checks later skip the value.
                currentParam.SetUiType(ParamUiType.DialNumber); // 强制设定成拨盘控制

                // Dial config for this parameter; combined with the parent rule item below to
                // derive the rule and id types.
                var dialParamInfo = DataValidationConfigHelper.Instance.GetDialParam(importData.Id);
                //设定对应拨码关系

                var parentItemDialRuleItem = DataValidationConfigHelper.Instance.GetParentItemDialRuleItem(
                    importData.Id);

                // Both configs are needed; if either is missing, the value and the dial types are
                // left as they were.
                if (parentItemDialRuleItem == null || dialParamInfo == null)
                {
                    continue;
                }

                // Rule type and id type are derived from the parent rule item against the current
                // template before the value is written.
                currentParam.DialRuleType = ImportConvertHelper.Instance.AnalySizeDialRuleType(parentItemDialRuleItem, _template);
                currentParam.DialIdType = ImportConvertHelper.Instance.AnalySizeDialIdType(
                    dialParamInfo, parentItemDialRuleItem, _template);
                    
                // The value is written without triggering links, so dependent parameters are not
                // recalculated here; the dependency passes set them explicitly later.
                currentParam.SetUIValueWithoutLink(importData.Value);
            }
        }


        /// <summary>
        /// 应用m*n1D表
        /// </summary>
        private void AppliedNormal1DTables()
        {
            // Ids come from the constructor, so only tables present in the import are applied.
            foreach (var noraml1DTableId in _allImport1DTableIds)
            {
                var block = BlockDataFactory.Instance.FindBlockData(noraml1DTableId, _template,false);
                // Only Table and ParamTable blocks are accepted here; a missing block or a Param
                // or Table2D block is logged and skipped.
                if (block == null || block.BlockType==BlockType.Param || block.BlockType == BlockType.Table2D)
                {
                    LogBuilder.Logger.Debug(string.Format("Convert import data Error:AppliedNormal1DTables cannot find block,blockId is {0}", noraml1DTableId));
                    continue;
                }
                // The first imported table with this id supplies the data; ImportNormalTableDatas
                // returns on null.
                var tableData = _importData.TablesData.FirstOrDefault(x => x.BlockId == noraml1DTableId);
                // Fills the template table's attached params, rows and name from the imported
                // table.
                ImportNormalTableDatas(tableData, block.Table);
            }
        }

        /// <summary>
        /// 应用2D表以及1d*n表
        /// </summary>
        private void AppliedNormal2DTables()
        {
            // Each imported 2D block is applied to the template block with the same id.
            foreach (var noraml2DTableId in _allImport2DTableIds)
            {
                var currentBlock = BlockDataFactory.Instance.FindBlockData(noraml2DTableId, _template,false);
                // Only Table2D blocks are handled here. Param and one-dimensional block types are
                // logged and skipped.
                if (currentBlock == null || currentBlock.BlockType == BlockType.Param || currentBlock.BlockType==BlockType.Table || currentBlock.BlockType == BlockType.ParamTable)
                {
                    LogBuilder.Logger.Debug(string.Format("Convert import data Error:AppliedNormal2DTables cannot find block,blockId is {0}", noraml2DTableId));
                    continue;
                }
                // The first imported entry for the block is used.
                var table2DData = _importData.Table2DsData.FirstOrDefault(x => x.BlockId == noraml2DTableId);
                // Cannot be null in practice since the id came from the same list, but the check
                // keeps the lookup safe to reorder.
                if (table2DData == null)
                {
                    continue;
                }
                // Position counter shared between the imported sub-tables and the template's
                // TableParams.
                var tableIndex = 0;
                foreach (var tableData in table2DData.TablesData)
                {
                    // Imported sub-tables are matched to the template's TableParams by position,
                    // not by name. The first imported table fills TableParams[0], and so on.
                    // Imported sub-tables past the template's last one are skipped.
                    if (tableIndex == currentBlock.Table2D.TableParams.Count)
                        break;
                    var currentTable = currentBlock.Table2D.TableParams[tableIndex];

                    // Each sub-table is filled the same way as a 1D table, including attached
                    // params and name.
                    ImportNormalTableDatas(tableData, currentTable);
                    
                    // Advanced only after a sub-table is applied, so it always equals the number
                    // of pairs handled.
                    tableIndex++;
                }
            }
        }

        /// <summary>
        /// 应用纯拨码参数表
        /// </summary>
        private void AppliedOnlyDialTables()
        {
            //没有表纯拨码参数
            if (_allDialItemTableIds == null)
            {
                // No dial tables configured means there is nothing to apply.
                return;
            }

            // Driven by config rather than by the import, so blocks the import lacks are skipped
            // by the data lookups below.
            foreach (var dialItemTableId in _allDialItemTableIds)
            {
                // Param blocks and missing blocks are skipped; Table2D blocks take the first
                // branch and every other kind the second.
                var currentBlock = BlockDataFactory.Instance.FindBlockData(dialItemTableId,_template,false);
                //纯参数表有误
                if (currentBlock == null || currentBlock.BlockType == BlockType.Param)
                {
                    continue;
                }

                //处理2d表
                if (currentBlock.BlockType == BlockType.Table2D)
                {
                    // The imported 2D data is matched by the template block's id.
                    var table2DData = _importData.Table2DsData.FirstOrDefault(x => x.BlockId == currentBlock.ID);
                    if (table2DData == null)
                    {
                        continue;
                    }

                    // Attached parameters are shared by the sub-tables of a 2D block and come from
                    // its attach template.
                    var attachParamList = currentBlock.Table2D.AttachDataTemplate;

                    // Collects the ids of dial params configured for this block across all dial
                    // rule items, keeping only those present in the attach template; for example
                    // config ids 10, 11, 12 against an attach template with 11 gives [11]. An id
                    // configured in several items appears more than once.
                    var dialAttachParamIds =
                        DataValidationConfigHelper.Instance.Config.DialRuleItems.SelectMany(x => x.DialParams)
                                             .Where(x => x.BlockId == dialItemTableId)
                                             .Select(x => x.ParamId)
                                             .ToList()
                                             .FindAll(x => attachParamList.Select(p => p.Id).Contains(x));

                    // Row parameters come from the 2D data template, which describes one row of
                    // every sub-table.
                    var rowParamList = currentBlock.Table2D.DataTemplate.GetParamList();
                    // Same selection as above, filtered to ids present in a row instead.
                    var dialRowParamIds =
                        DataValidationConfigHelper.Instance.Config.DialRuleItems.SelectMany(x => x.DialParams)
                                             .Where(x => x.BlockId == dialItemTableId)
                                             .Select(x => x.ParamId)
                                             .ToList()
                                             .FindAll(x => rowParamList.Select(p => p.Id).Contains(x));

                    // Each imported sub-table is paired by position with the template's
                    // TableParams entry of the same index. Imported sub-tables past the template's
                    // last one are skipped.
                    for (var i = 0; i < table2DData.TablesData.Count && i < currentBlock.Table2D.TableParams.Count; i++)
                    {
                        // Imported sub-table at the same position as the template sub-table below.
                        var tableData = table2DData.TablesData[i];
                        var currentTable = currentBlock.Table2D.TableParams[i];

                        // Dial values are applied on top of the data the normal 2D pass already
                        // wrote.
                        ImportDialTableDatas(tableData, currentTable, dialAttachParamIds, dialRowParamIds, _template);
                    }
                }
                else
                {
                    //处理1D表
                    var tableData = _importData.TablesData.FirstOrDefault(x => x.BlockId == currentBlock.ID);
                    if (tableData == null)
                    {
                        continue;
                    }

                    // A 1D block has a single table, so there is no per-sub-table pairing.
                    var currentTable = currentBlock.Table;

                    // For a 1D table the attached parameters are taken from the table itself.
                    var attachParamList = currentBlock.Table.AttachedData;

                    // Ids of dial params configured for this block that are also attached
                    // parameters of the table.
                    var dialAttachParamIds =
                        DataValidationConfigHelper.Instance.Config.DialRuleItems.SelectMany(x => x.DialParams)
                                             .Where(x => x.BlockId == dialItemTableId)
                                             .Select(x => x.ParamId)
                                             .ToList()
                                             .FindAll(x => attachParamList.Select(p => p.Id).Contains(x));

                    // Row parameters are read from the table's own data template.
                    var rowParamList = currentBlock.Table.DataTemplate.GetParamList();
                    // Ids of dial params configured for this block that occur in a row.
                    var dialRowParamIds =
                        DataValidationConfigHelper.Instance.Config.DialRuleItems.SelectMany(x => x.DialParams)
                                             .Where(x => x.BlockId == dialItemTableId)
                                             .Select(x => x.ParamId)
                                             .ToList()
                                             .FindAll(x => rowParamList.Select(p => p.Id).Contains(x));
                    
                        // One call covers the whole 1D table.
                        ImportDialTableDatas(tableData, currentTable, dialAttachParamIds, dialRowParamIds, _template);
                }
            }
        }

        /// <summary>
        /// 应用表联动
        /// </summary>
        private void AppliedDependencyTables()
        {
            // Each configured table dependency describes how rows of one table take values from
            // linked tables.
            var dependencyItems = DataValidationConfigHelper.Instance.Config.TableMultiParamDependencyItems;

            // Nothing configured means no table links to apply.
            if (dependencyItems == null || !dependencyItems.Any())
            {
                return;
            }
            #region 设定表数据
           
            // Items are applied in config order; a later item may overwrite values an earlier one
            // set on the same rows.
            foreach (var dependencyItem in dependencyItems)
            {
                // Null config entries are tolerated and skipped.
                if (dependencyItem == null)
                    continue;

                // The target block comes from the template; missing blocks and Param blocks have
                // no rows to link.
                var blockData = BlockDataFactory.Instance.FindBlockData(dependencyItem.BlockId,_template,false);
                if (blockData == null || blockData.BlockType == BlockType.Param)
                {
                    continue;
                }

                if (blockData.BlockType == BlockType.ParamTable || blockData.BlockType == BlockType.Table)
                {
                    // May be null when the import has no data for this table; SetDependencyTable
                    // then returns.
                    var currentTable = _importData.TablesData.FirstOrDefault(x => x.BlockId == blockData.ID);

                    // The template table receives values derived from the imported rows of the
                    // same table.
                    SetDependencyTable(dependencyItem, blockData.Table, currentTable);
                }
                else if (blockData.BlockType == BlockType.Table2D)
                {
                    // Imported 2D data for the block; without it the item is skipped.
                    var table2D = _importData.Table2DsData.FirstOrDefault(x => x.BlockId == blockData.ID);

                    if (table2D != null)
                    {
                        var tables = table2D.TablesData;

                        // Sub-tables are paired by position, stopping at the shorter of the two
                        // lists.
                        for (var i = 0; i < tables.Count && i < blockData.Table2D.TableParams.Count; i++)
                        {
                            // Each sub-table is linked with its own imported rows.
                            SetDependencyTable(dependencyItem, blockData.Table2D.TableParams[i], tables[i]);
                        }
                    }
                }
            }

            #endregion
        }

        /// <summary>
        ///  应用参数联动
        /// </summary>
        private void AppliedDependencyParams()
        {
            //所有无表格参数联动参数

            var paramDependencyItems = DataValidationConfigHelper.Instance.Config.ParamDependencyItems.ToList();

            // Items with BlockId zero or below belong to parameters outside any table; items with
            // a positive BlockId belong to a table.
            var basicDependencyItems = paramDependencyItems.Where(x => x.BlockId <= 0).ToList();
            
            // Template parameters for all dependency ids, fetched once for the basic items below.
            var tempParams = _template.FindParamBase(_allDependencyParamIds);

            // Table items are resolved block by block in the second loop.
            var tableDependencyItems = paramDependencyItems.Where(x => x.BlockId > 0).ToList();
           
            //处理基本参数联动
            foreach (var basicDependencyItem in basicDependencyItems)
            {
                // The imported value is the first parameter with this id across every page and
                // group of the import.
                var paramInfo =
                    _importData.ParamPagesData.SelectMany(x => x.GroupData).SelectMany(x => x.ParamsData).FirstOrDefault(
                        x => x.Id == basicDependencyItem.ParamId);

                // Either value may be null; SetExtendValue then reports the item as handled and
                // nothing is written.
                var param = tempParams.FirstOrDefault(x => x.Id == basicDependencyItem.ParamId);

                // No table is passed, so a same-block row-value item finds no source row and sets
                // nothing.
                SetDependencyParamByImportData(paramInfo, param, basicDependencyItem);
            }

            //处理表的联动参数
            foreach (var tableDependencyItem in tableDependencyItems)
            {
                // The target block comes from the template; missing blocks and Param blocks are
                // skipped.
                var blockData =
                    BlockDataFactory.Instance.FindBlockData(tableDependencyItem.BlockId, _template, false);

                if(blockData==null || blockData.BlockType == BlockType.Param)
                    continue;

                if (blockData.BlockType == BlockType.ParamTable ||
                    blockData.BlockType == BlockType.Table)
                {
                    // Imported data of the same 1D table, used row by row.
                    var currentTable = _importData.TablesData.FirstOrDefault(x => x.BlockId == blockData.ID);

                    // Each template row takes its dependent value from the imported row at the
                    // same position.
                    SetDependencyParamInTableRow(currentTable, tableDependencyItem, blockData.Table);
                }
                else if (blockData.BlockType == BlockType.Table2D)
                {
                    // Imported 2D data for the block; without it the item is skipped.
                    var table2D = _importData.Table2DsData.FirstOrDefault(x => x.BlockId == blockData.ID);

                    if (table2D != null)
                    {
                        // A match in the attach template means the dependent parameter is attached
                        // to each sub-table; no match means it lives in the rows.
                        var currentTableDependencyParam =
                            blockData.Table2D.AttachDataTemplate.FirstOrDefault(
                                x => x.Id == tableDependencyItem.ParamId);

                        // Position shared between the template sub-tables and the imported
                        // sub-tables.
                        var index = 0;
                        foreach (var table in blockData.Table2D.TableParams)
                        {
                            //如果是表内行参数的联动参数
                            if (currentTableDependencyParam == null)
                            {
                                // Imported sub-table at the same position as the current template
                                // sub-table.
                                var currentTableData = table2D.TablesData[index];

                                // Row parameters of the sub-table are handled like a 1D table.
                                SetDependencyParamInTableRow(currentTableData, tableDependencyItem,
                                                             blockData.Table2D.TableParams[index]);
                                // Moves to the next pair of sub-tables.
                                index++;
                            }
                            //如果是附带参数联动参数
                            else
                            {
                                // The imported attached value is looked up by id across all
                                // attached groups of the imported sub-table.
                                var paramInfo =
                                    table2D.TablesData[index].AttachParams.SelectMany(x => x.ParamsData).FirstOrDefault(
                                        x => x.Id == tableDependencyItem.ParamId);

                                // The template's attached parameter of this sub-table receives the
                                // value.
                                var param = table.AttachedData.FirstOrDefault(x => x.Id == tableDependencyItem.ParamId);

                                if (param == null)
                                    continue;

                                // The imported sub-table is passed so a same-block row-value link
                                // can search its rows.
                                SetDependencyParamByImportData(paramInfo, param, tableDependencyItem,
                                                               table2D.TablesData[index]);
                                index++;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 设定表内参数联动
        /// </summary>
        /// <param name="importTableData"></param>
        /// <param name="paramDependencyItem"></param>
        /// <param name="table"></param>
        private void SetDependencyParamInTableRow(TableInformation importTableData, ParamDependencyItem paramDependencyItem, TableParam table)
        {
            // Without imported data there are no rows to read from.
            if (importTableData == null)
                return;

            // Import rows are paired with template rows by position, so row i of the template
            // reads row i of the imported table. Default rows past the imported ones are left as
            // they are.
            for (var i = 0; i < table.RowParams.Count && i < importTableData.TableData.Count; i++)
            {
                // Template row that will receive the dependent value.
                var rowItemParam = table.RowParams[i];
                // Rows lacking the dependent parameter are skipped.
                var dependencyParam = rowItemParam.GetParamByParamId(paramDependencyItem.ParamId);
                if (dependencyParam != null)
                {
                    // The imported value is taken by id from the imported row at the same
                    // position; it may be null, which ends the work for this row.
                    var paramInfo = importTableData.TableData[i].ParamsData.FirstOrDefault(x => x.Id == dependencyParam.Id);

                    SetDependencyParamByImportData(paramInfo, dependencyParam, paramDependencyItem, importTableData);
                }
            }
        }

        /// <summary>
        /// Sets one dependent parameter from its imported value: extend values win first, then the
        /// source is found by link source and show type, and the written value depends on the link
        /// type.
        /// </summary>
        private void SetDependencyParamByImportData(ParamInformation importParamInfo, ParamBase dependencyParam, ParamDependencyItem tableDependencyItem, TableInformation table = null)
        {  
            // Also returns when the imported info or the parameter is null, since SetExtendValue
            // reports those as handled.
            if(SetExtendValue(importParamInfo,dependencyParam,tableDependencyItem))
            {
                return;
            }

            // The link source names the block whose rows or sub-tables the imported value refers
            // to.
            var linkSource = tableDependencyItem.LinkSource;

            //如果是本表内联动,且显示类型为拨码时,不考虑联动类型
            if (tableDependencyItem.BlockId == linkSource.BlockId &&
                tableDependencyItem.ShowData.ShowType == ShowType.RowValue)
            {
                // For a link inside the same block the source row is searched in the table passed
                // by the caller, which is the imported table holding the row.
                var sourceRow = GetParamSourceTableRow(tableDependencyItem, importParamInfo, table);

                // The dependent value is then taken from that row by row number or attached-param
                // link.
                SetDependencyParramFromTable(sourceRow, tableDependencyItem, table, dependencyParam);

                return;
            }

            // Links to another block find that block in the template to learn its kind.
            var linkSourceBlock = BlockDataFactory.Instance.FindBlockData(linkSource.BlockId, _template, false);
            if (linkSourceBlock == null || linkSourceBlock.BlockType == BlockType.Param)
                return;

            // A 1D source is resolved against that block's imported rows, not the template rows.
            if (linkSourceBlock.BlockType == BlockType.Table || linkSourceBlock.BlockType == BlockType.ParamTable)
            {
                var linkSourceTableData =
                    _importData.TablesData.FirstOrDefault(x => x.BlockId == linkSourceBlock.ID);

                // Null when the import lacks the source table; the next call then does nothing.
                var sourceRow = GetParamSourceTableRow(tableDependencyItem, importParamInfo, linkSourceTableData);

                SetDependencyParramFromTable(sourceRow, tableDependencyItem, linkSourceTableData, dependencyParam);

                return;
            }

            if (linkSourceBlock.BlockType == BlockType.Table2D)
            {
                // A 2D source is only resolved when the show type is table name; any other show
                // type leaves this null and the method returns.
                TableParam sourceTable = null;
                if (tableDependencyItem.ShowData.ShowType == ShowType.TableName)
                {
                    // The imported value is compared with each sub-table name, and the first exact
                    // match is used.
                    sourceTable =
                        linkSourceBlock.Table2D.TableParams.FirstOrDefault(
                            x => x.Name == importParamInfo.Value);
                }

                if (sourceTable == null)
                    return;

                //如果是表名连接类型
                if (tableDependencyItem.OrientateData.LinkType == LinkType.TableName)
                {
                    // Table-name linking writes the sub-table's name as the value.
                    dependencyParam.SetRamValue(sourceTable.Name,false);
                }
                //如果是表号连接类型
                else if (tableDependencyItem.OrientateData.LinkType == LinkType.TableLink)
                {
                    // The value is the sub-table's position plus StartIndex; for the third
                    // sub-table with StartIndex 1 this gives 3.
                    var tableIndex =
                        linkSourceBlock.Table2D.TableParams.IndexOf(sourceTable) + tableDependencyItem.OrientateData.StartIndex;

                    // The value must be a choice in the parameter's range, so a missing index is
                    // added before it is set.
                    if (dependencyParam.CollectionRange == null || !dependencyParam.CollectionRange.ContainsRamValue(tableIndex.ToString()))
                    {
                        //添加对应关系到子表格
                        var addDic = dependencyParam.CollectionRange == null
                            ? new Dictionary<string, string>()
                            : new Dictionary<string, string>(dependencyParam.CollectionRange.Values);
                        // The new entry maps the index text to the sub-table name; the dictionary
                        // is a copy, so the existing range is only changed through SetRange.
                        addDic.Add(tableIndex.ToString(),sourceTable.Name);
                        dependencyParam.SetRange(addDic, true);
                    }

                    // Written as a RAM value without firing links.
                    dependencyParam.SetRamValue(tableIndex.ToString(),false);
                }
                //如果是附带参数连接类型
                else if (tableDependencyItem.OrientateData.LinkType == LinkType.AttachParamLink)
                {
                    // The link parameter whose LinkIndex equals the orientation's LinkIndex names
                    // the attached parameter to read.
                    var orientateParamId =
                        tableDependencyItem.LinkSource.LinkParams.FirstOrDefault(
                            p => p.LinkIndex == tableDependencyItem.OrientateData.LinkIndex).ParamId;

                    // The attached parameter is read from the template sub-table, so it holds the
                    // value written by the 2D pass.
                    var orientateParam = sourceTable.AttachedData.FirstOrDefault(p => p.Id == orientateParamId);

                    if (dependencyParam.CollectionRange == null || !dependencyParam.CollectionRange.ContainsRamValue(orientateParam.Value))
                    {
                        //添加对应关系到子表格
                        var tableIndex = int.Parse(orientateParam.Value);
                        var addDic = dependencyParam.CollectionRange == null
                            ? new Dictionary<string, string>()
                            : new Dictionary<string, string>(dependencyParam.CollectionRange.Values);
                        // The range gains the pair of the parsed index and the sub-table name.
                        addDic.Add(tableIndex.ToString(), sourceTable.Name);
                        dependencyParam.SetRange(addDic, true);
                    }

                    // The attached value itself becomes the RAM value.
                    dependencyParam.SetRamValue(orientateParam.Value, false);
                }
            }
        }

        /// <summary>
        /// Writes a value derived from a source row into the dependent parameter, according to the
        /// item's orientation link type; other link types write nothing.
        /// </summary>
        private void SetDependencyParramFromTable(ParamGroupInformation sourceRow,ParamDependencyItem basicDependencyItem,
            TableInformation table,ParamBase currentParam)
        {
            //链接类型
            if (sourceRow == null || currentParam == null || basicDependencyItem == null || table == null)
            {
                // Any missing input means nothing to derive.
                return;
            }

            //如果是行号连接类型
            if (basicDependencyItem.OrientateData.LinkType == LinkType.RowLink)
            {
                // Position of the source row among the imported rows; row index 4 with StartIndex
                // 1 writes 5.
                var rowIndex = table.TableData.IndexOf(sourceRow);
                currentParam.SetRamValue((rowIndex + basicDependencyItem.OrientateData.StartIndex).ToString(),false);
            }
            //如果是附带参数连接类型
            else if (basicDependencyItem.OrientateData.LinkType == LinkType.AttachParamLink)
            {
                // The link parameter whose LinkIndex matches the orientation names the parameter
                // to copy from the row.
                var sourceParamId =
                    basicDependencyItem.LinkSource.LinkParams.FirstOrDefault(
                        x => x.LinkIndex == basicDependencyItem.OrientateData.LinkIndex).ParamId;

                // The value is read from the source row's own parameters, matched by id.
                var sourceParam = sourceRow.ParamsData.FirstOrDefault(x => x.Id == sourceParamId);

                // The source value is copied as the RAM value without firing links.
                currentParam.SetRamValue(sourceParam.Value,false);
            }
        }

        /// <summary>
        /// 获取外部显示联动
        /// </summary>
        /// <param name="importParamInfo"></param>
        /// <param name="currentParam"></param>
        /// <param name="dependencyItem"></param>
        /// <returns></returns>
        private bool SetExtendValue(ParamInformation importParamInfo, ParamBase currentParam, ParamDependencyItem dependencyItem)
        {
            // True here means handled, so callers stop without writing anything when data is
            // missing.
            if (importParamInfo == null || currentParam == null)
            {
                return true;
            }

            //外部显示联动值
            var extendValues = dependencyItem.ExtendValues.ToList();

            // Extend values map displayed import values to stored values; with none configured the
            // caller goes on to the link logic.
            if (extendValues.Any())
            {
                // The import value is trimmed before comparison, so an imported " OFF " matches a
                // UiValue of "OFF".
                if(extendValues.Select(x=>x.UiValue).Contains(importParamInfo.Value.Trim()))
                {
                    // The first matching entry wins when several share a UiValue.
                    var extendValue = extendValues.FirstOrDefault(x => x.UiValue == importParamInfo.Value.Trim());
                    // Its stored Value becomes the RAM value; for a mapping of "OFF" to "0", "0"
                    // is written.
                    currentParam.SetRamValue(extendValue.Value,false);
                    return true;
                }
            }
            // False lets the caller resolve the value through the link source.
            return false;
        }

        /// <summary>
        /// 根据联动参数中取其他参数 
        /// </summary>
        /// <param name="basicDependencyItem"></param>
        /// <param name="importParamInfo"></param>
        /// <param name="linkTable"></param>
        /// <returns></returns>
        private ParamGroupInformation GetParamSourceTableRow(ParamDependencyItem basicDependencyItem, ParamInformation importParamInfo, TableInformation linkTable)
        {
            // Any missing input yields no row.
            if (basicDependencyItem == null || linkTable == null || importParamInfo == null)
            {
                return null;
            }

            // Stays null for show types other than row number and row value.
            ParamGroupInformation importRow = null;

            // 如果是拨码类型取行序号
            if (basicDependencyItem.ShowData.ShowType  == ShowType.RowNumber)
            {
                // Row number takes the row at the configured LinkIndex directly and does not read
                // the imported value; the index must lie within the imported rows.
                importRow = linkTable.TableData[basicDependencyItem.ShowData.LinkIndex];
            }
            // 如果是链接源值类型 
            else if (basicDependencyItem.ShowData.ShowType == ShowType.RowValue)
            {
                // 找找除链接值参数和当前值参数以外的条件过滤参数  有当前值筛选条件的
                var conditionParams = from x in basicDependencyItem.LinkSource.LinkParams
                                      where !x.LinkIndex.HasValue
                                      select x;

                // Maps a filter param id to its allowed values.
                var conditionValues = new Dictionary<int, List<string>>();
                foreach (var conditionParam in conditionParams)
                {
                    // Id 0 is ignored, and for a repeated id only the first filter list is kept.
                    if (conditionParam.ParamId != 0 && !conditionValues.ContainsKey(conditionParam.ParamId))
                    {
                        conditionValues.Add(conditionParam.ParamId, conditionParam.FilterValues);
                    }
                }

                // 取出链接值参数
                var keyLinkParam = basicDependencyItem.LinkSource.LinkParams.FirstOrDefault(
                    x => x.LinkIndex == basicDependencyItem.ShowData.LinkIndex);
                // Without the key link param the row cannot be matched, so null is returned.
                if (keyLinkParam == null)
                {
                    return importRow;
                }

                // 查看是否匹配链接值
                Func<IEnumerable<ParamInformation>, bool> isInSource = (@params) => @params.Any(param => param.Id == keyLinkParam.ParamId && param.Value == importParamInfo.Value);

                // 判断匹配条件
                Func<IEnumerable<ParamInformation>, bool> isInDicCondition = conditionValues.Any() ? 
                    new Func<IEnumerable<ParamInformation>,bool>((@params) => { return @params.Any(param => conditionValues.ContainsKey(param.Id) && conditionValues[param.Id].Contains(param.Value));}) : 
                       (@params => true) ;
                
                // The first imported row meeting both tests is the source row.
                importRow = linkTable.TableData.FirstOrDefault(row =>
                    {
                        var rowParams = row.ParamsData;
                        return isInSource(rowParams) && isInDicCondition(rowParams);
                    });
            }
            
            // Null when no row matched or the show type has no row lookup.
            return importRow;
        }


        /// <summary>
        /// Copies one imported table into a template table: attached parameters by id, rows by
        /// position, then the table name.
        /// </summary>
        private void ImportNormalTableDatas(TableInformation tableInformation, TableParam currentTable)
        {
            // Either side missing means nothing to copy.
            if (tableInformation == null || currentTable == null)
            {
                return;
            }

            //附带参数
            foreach (var paramGroupInformation in tableInformation.AttachParamInformations)
            {
                // Attached parameters are matched by id; imported ones the template lacks are
                // logged and skipped.
                var attachParam = currentTable.AttachedData.FirstOrDefault(x => x.Id == paramGroupInformation.Id);
                if (attachParam == null)
                {
                    LogBuilder.Logger.Debug(string.Format("Convert import data Error:AddTableDatas cannot find attach param {0}",
                        paramGroupInformation.Id));
                    continue;
                }
                // Written without firing links; the dependency passes handle linked values.
                attachParam.SetUIValueWithoutLink(paramGroupInformation.Value);
            }

            //具体的表格数据
            int index = 0;
            foreach (var paramGroupInformation in tableInformation.TableData)
            {
                // A null imported row is skipped without advancing, so the next imported row fills
                // the same template row.
                if (paramGroupInformation == null)
                {
                    continue;
                }

                // An empty template table first gets MaxRow default rows, so this happens once per
                // table.
                if (currentTable.RowParams.Count == 0)
                {
                    currentTable.AddDefaultRows(currentTable.MaxRow);
                }
                
                // Imported rows past the template's row count are dropped; with MaxRow 8 and 10
                // imported rows, 8 are applied.
                if (index == currentTable.RowParams.Count)
                {
                    break;
                }
              
                var itemParam = currentTable.RowParams[index];
                // The helper copies the imported row values into the template row.
                ImportConvertHelper.Instance.SetRowData(itemParam, paramGroupInformation);
                // The next imported row goes to the next template row.
                index++;
            }
            {
                // Name parameter of the 1D table linked to this block, when one is configured.
                DBParam blockName = null;
                // Finds the 2D link whose two-dimensional block id equals this table's block.
                var linkTable = WELRITO.DataBaseService.DataBaseAdapter.Instance.Table2DLinkDatas.FirstOrDefault(x => x.TwoDimenBlockId == currentTable.BlockID);
                if(linkTable != null)
                {
                    //查询表名的Block
                    blockName = DataBaseAdapter.Instance.FindDbParam(linkTable.OneDimennameparamid);
                }
                // A name at least as long as the name parameter's Len is cut to Len; with Len 8,
                // "ABCDEFGHIJ" becomes "ABCDEFGH".
                if (blockName != null && tableInformation.Name.Length >= blockName.Len)
                {
                    currentTable.Name = tableInformation.Name.Substring(0, blockName.Len);
                }
                else
                {
                    // Shorter names, or tables with no link config, keep the imported name
                    // unchanged.
                    currentTable.Name = tableInformation.Name;
                }
            }
        }

        /// <summary>
        /// Applies dial parameters to a table already filled by the normal pass: first the attached
        /// area, then each row.
        /// </summary>
        private void ImportDialTableDatas(TableInformation tableInfo, TableParam currentTable, List<int> dialParamsInAttach, List<int> dialParamsInRow, TemplateBase template)
        {
            // Any missing input means nothing is applied.
            if (tableInfo == null || currentTable == null || dialParamsInAttach == null ||
                dialParamsInRow == null || template == null)
            {
                return;
            }
            //参数附带区
            var attachData = currentTable.AttachedData;

            // An empty id list skips the attached area.
            if (dialParamsInAttach.Any())
            {
                // Only attached parameters whose id is configured as a dial param are handled.
                var existAttachDialParams = attachData.Where(x => dialParamsInAttach.Contains(x.Id)).ToList();

                foreach (var param in existAttachDialParams)
                {
                    //附带参数的拨数参数 只会存在单个且 不存在拨数参数类型
                    var importRowInformation = tableInfo.AttachParamInformations;
					// The helper gets the whole attached list and all imported attached groups, so
					// it can read related values besides this parameter.
					ImportConvertHelper.Instance.SetDialParam(param.Id, attachData, importRowInformation, template);
                }
            }

            //表内部
            if (dialParamsInRow.Any())
            {
                // The template row i reads imported row i. Default rows that the normal import
                // added past the imported ones are left as they are.
                for (int i = 0; i < currentTable.RowParams.Count && i < tableInfo.TableData.Count; i++)
                {
                    // Template row at the same position as the imported row.
                    var rowParam = currentTable.RowParams[i];
                    // Full parameter list of the row, handed to the helper as the context for each
                    // dial param.
                    var rowData = rowParam.GetParamList();

                    // Only row parameters whose id is configured as a dial param are handled.
                    var existRowDialParams = rowData.Where(x => dialParamsInRow.Contains(x.Id)).ToList();

                    foreach (var param in existRowDialParams)
                    {
                        // Imported values of the row at the same position.
                        var tableRowData = tableInfo.TableData[i].ParamsData;
						// Each dial param is set from the imported row with the template row as
						// context.
						ImportConvertHelper.Instance.SetDialParam(param.Id, rowData, tableRowData, template);
                    }
                }
            }
        }

        /// <summary>
        /// 设定表联动
        /// </summary>
        /// <param name="table"></param>
        private void SetDependencyTable(TableDependencyItem tableDependencyItem, TableParam table, TableInformation tableImportData)
        {
            // Any missing input means the item is skipped.
            if (tableDependencyItem == null || table == null || tableImportData == null || _template == null)
            {
                return;
            }

            var dependencyParams = tableDependencyItem.DependencyParams;
            // Key params are those used to locate the source row or sub-table.
            var keyParams = dependencyParams.Where(x => x.IsKeyParam).ToList();
            
            var linkSources = tableDependencyItem.LinkSources;

            //得到链接的所有表格
            var linkBlocks = new List<BlockData>();

            // The item's config is checked against the template first; a failed check skips the
            // item before any link block is looked up.
            if (!ConfigValidHelper.Instance.CheckTableDependencyItemConfig(tableDependencyItem, linkSources, keyParams, _template))
            {
                return;
            }

            // Link blocks are collected in the order of LinkSources.
            linkSources.ForEach(x => linkBlocks.Add(BlockDataFactory.Instance.FindBlockData(x.BlockId, _template, false)));

            // Only the first link block's kind decides whether the 1D or 2D path handles the item.
            var linkBlock = linkBlocks.FirstOrDefault();

            if (linkBlock.BlockType == BlockType.ParamTable || linkBlock.BlockType == BlockType.Table)
            {
                // Each row takes values from a row of a linked 1D table.
                SetTableDataFromTableSource(tableDependencyItem, table, tableImportData);
            }
            else if (linkBlock.BlockType == BlockType.Table2D)
            {
                // Each row takes values from a sub-table of a linked 2D block.
                SetTableDataFromTable2DSource(tableDependencyItem, table, tableImportData);
            }
        }
        /// <summary>
        /// 设定2d表的表联动
        /// </summary>
        /// <param name="tableDependencyItem"></param>
        /// <param name="table"></param>
        /// <param name="tableImportData"></param>
        private void SetTableDataFromTable2DSource(TableDependencyItem tableDependencyItem, TableParam table, TableInformation tableImportData)
        {
            // Fills each template row's dependent params from the sub-table of a linked 2D block
            // that the row points to.
            var linkBlocks = new List<BlockData>();
            var dependencyParams = tableDependencyItem.DependencyParams;

            var linkSources = tableDependencyItem.LinkSources;

            //得到链接的所有表格
            linkSources.ForEach(x => linkBlocks.Add(BlockDataFactory.Instance.FindBlockData(x.BlockId, _template, false)));

            // One-based counter of the template rows visited.
            var index = 0;
            //遍历表
            foreach (var rowItemParam in table.RowParams)
            {
                ParamGroupInformation importRowData;
                // Incremented before the check, so index - 1 is the current row's position.
                index++;
                //遍历该表内的每行

                // Default rows past the imported ones have no import row to link from.
                if (index > tableImportData.TableData.Count)
                    break;
                // With 3 imported rows and 5 template rows, rows 1 to 3 are linked and the loop
                // stops at the fourth.
                importRowData = tableImportData.TableData[index - 1];
                // A null template row still consumes its imported row.
                if (rowItemParam == null)
                    continue;
                BlockData sourceBlock;
                TableParam sourceTable;

                // Finds both the linked 2D block and its sub-table for this row.
                GetSourceTable(rowItemParam, tableDependencyItem, importRowData, out sourceBlock, out sourceTable);

                // Rows with no resolvable source are left as they are.
                if (sourceBlock == null || sourceTable == null)
                    continue;

                // RamValue params get a fixed value chosen by which source block was found.
                var ramValueParams = dependencyParams.Where(x => x.LinkType == LinkType.RamValue).ToList();

                foreach (var ramValueParam in ramValueParams)
                {
                    var dependencyParam = rowItemParam.GetParamByParamId(ramValueParam.ParamId);

                    if (dependencyParam == null)
                    {
                        continue;
                    }
                    var paramValues = ramValueParam.ParamValues;
                    // The configured value for the found block is used; with none, the param is
                    // left unchanged.
                    var value = paramValues.FirstOrDefault(x => x.BlockId == sourceBlock.ID);
                    if (value != null)
                    {
                        // Written without firing links.
                        dependencyParam.SetRamValue(value.Value, false);
                    }
                }

                //设定内部行数据
                SetTableRowDataFromSource2DTable(sourceTable, dependencyParams, rowItemParam, sourceBlock.Table2D.TableParams.ToList());
            }
        }
        /// <summary>
        /// 获取其来源2d表
        /// </summary>
        /// <param name="rowItemParam"></param>
        /// <param name="tableDependencyItem"></param>
        /// <param name="sourceBlock"></param>
        /// <param name="sourceTable"></param>
        private void GetSourceTable(RowItemParam rowItemParam, TableDependencyItem tableDependencyItem, ParamGroupInformation importRowData, out BlockData sourceBlock, out TableParam sourceTable)
        {
            // Chooses the linked 2D block and its sub-table for one row by one of three
            // strategies.
            var linkBlocks = new List<BlockData>();
            var dependencyParams = tableDependencyItem.DependencyParams;
            var keyParams = dependencyParams.Where(x => x.IsKeyParam).ToList();

            var linkSources = tableDependencyItem.LinkSources;

            //得到链接的所有表格
            linkSources.ForEach(x => linkBlocks.Add(BlockDataFactory.Instance.FindBlockData(x.BlockId, _template, false)));

            // Both outputs start null, so every early return reports nothing found.
            sourceBlock = null;
            sourceTable = null;
            // The first RamValue param decides the strategy: none uses the first linked block, a
            // key one lets the helper pick the block from the imported row, and a non-key one
            // tries each block in turn.
            var tableIdKeyParamConfig = dependencyParams.FirstOrDefault(x => x.LinkType == LinkType.RamValue);
            if (tableIdKeyParamConfig == null)//通过行号确定来源表
            {
                // Without a RamValue param the first linked block is the source.
                sourceBlock = linkBlocks.FirstOrDefault();
                if (sourceBlock == null)
                    return;
                //如果是联动到2d表一般是取实例表，是2d表到2d表的
                sourceTable = GetRowSourceFrom2DTable(keyParams, rowItemParam, sourceBlock.Table2D.TableParams.ToList(), importRowData);
            }
            else if (tableIdKeyParamConfig.IsKeyParam)//链接参数设定的值确定来源表
            {
                // The helper tests each linked block against the imported row and the RamValue
                // config; the first match is the source.
                sourceBlock = linkBlocks.FirstOrDefault(x => ImportConvertHelper.Instance.GetSourceBlock(importRowData, tableIdKeyParamConfig, x));
                if (sourceBlock == null)
                    return;
                sourceTable = GetRowSourceFrom2DTable(keyParams, rowItemParam, sourceBlock.Table2D.TableParams.ToList(), importRowData);
            }
            else//遍历所有对应的表格
            {
                // Blocks are tried in LinkSources order, and the first that yields a sub-table
                // wins.
                foreach (var blockData in linkBlocks)
                {
                    sourceTable = GetRowSourceFrom2DTable(keyParams, rowItemParam, blockData.Table2D.TableParams.ToList(), importRowData);

                    if (sourceTable != null)
                    {
                        sourceBlock = blockData;
                        break;
                    }
                }
            }
        }
         /// <summary>
         /// 设定2d表数据联动
         /// </summary>
         /// <param name="sourceTable"></param>
         /// <param name="dependencyParams"></param>
         /// <param name="rowItemParam"></param>
         /// <param name="tables"></param>
        private void SetTableRowDataFromSource2DTable(TableParam sourceTable, List<DependencyParam> dependencyParams, RowItemParam rowItemParam, List<TableParam> tables)
        {
            // Any missing input means nothing is set.
            if (sourceTable == null || dependencyParams == null ||rowItemParam == null)
            {
                return;
            }

            foreach (var dependencyParam in dependencyParams)
            {
                if (dependencyParam == null)
                    continue;

                // Dependency params the row lacks are skipped.
                var param = rowItemParam.GetParamByParamId(dependencyParam.ParamId);

                if (param != null)
                {
                    //定位类型不同做不同的处理
                    //表号类型
                    if (dependencyParam.LinkType == LinkType.TableLink)
                    {
                        // Position of the source sub-table plus StartIndex; position 2 with
                        // StartIndex 1 gives 3, and a sub-table not in the list gives StartIndex.
                        var rowIndex = (tables.IndexOf(sourceTable) == -1 ? (dependencyParam.StartIndex) : (dependencyParam.StartIndex + tables.IndexOf(sourceTable)));

                        param.SetRamValue(rowIndex.ToString(),false);
                    }
                    else if (dependencyParam.LinkType == LinkType.TableName)
                    {
                        // Table-name linking writes the sub-table's name.
                        param.SetRamValue(sourceTable.Name,false);
                    }
                }
            }
        }

        /// <summary>
        /// Picks the sub-table a row refers to, by table number from the row's key param, by table
        /// name from the imported row, or both.
        /// </summary>
        private TableParam GetRowSourceFrom2DTable(List<DependencyParam> keyParams, RowItemParam rowItemParam, List<TableParam> tables, ParamGroupInformation paramGroup)
        {
            // Any missing input yields no table.
            if (keyParams == null || rowItemParam == null || tables == null || paramGroup == null)
            {
                return null;
            }

            // Key param whose value is a table number.
            var keyParam = keyParams.FirstOrDefault(x => x.LinkType == LinkType.TableLink);

            // Key param whose imported value is a table name.
            var tableNameConfig = keyParams.FirstOrDefault(x => x.LinkType == LinkType.TableName);

            TableParam sourceTable = null;

            //如果配置中有链接参数的连接方式为表编号
            if (keyParam != null)
            {
                // The value comes from the template row, which the table passes have already
                // filled.
                var keyParamEntity = rowItemParam.GetParamByParamId(keyParam.ParamId);

                //得到表索引
                var rowIndex = Convert.ToInt32(keyParamEntity.Value) - keyParam.StartIndex;

                // A value of 3 with StartIndex 1 gives position 2; positions outside the list
                // leave no table.
                if (rowIndex >= 0 && rowIndex < tables.Count)
                {
                    sourceTable = tables[rowIndex];
                }
            }

            //如果配置中有该参数与表格名的对应关系 以对应关系为准
            if (tableNameConfig != null)
            {
                // The name is read from the imported row, not the template row.
                var importName = paramGroup.ParamsData.FirstOrDefault(x => x.Id == tableNameConfig.ParamId);

                //获取导入数据中对应的表格名
                if (importName == null)
                {
                    // Without an imported name the table-number result stands.
                    return sourceTable;
                }
                // A name config overrides the number result, even to null when no sub-table has
                // that name.
                sourceTable = tables.FirstOrDefault(x => x.Name == importName.Value);
            }

            return sourceTable;
        }
        /// <summary>
        /// 设定1d表数据联动
        /// </summary>
        /// <param name="tableDependencyItem"></param>
        /// <param name="table"></param>
        private void SetTableDataFromTableSource(TableDependencyItem tableDependencyItem, TableParam table, TableInformation tableImportData)
        {
            // Fills each template row's dependent params from the row of a linked 1D table that it
            // points to.
            var dependencyParams = tableDependencyItem.DependencyParams;

            //得到导入表格的连接数据
            var linkSources = tableDependencyItem.LinkSources;

            //得到链接的所有表格
            var linkBlocks = new List<BlockData>();
            // Link blocks are collected in LinkSources order.
            linkSources.ForEach(x => linkBlocks.Add(BlockDataFactory.Instance.FindBlockData(x.BlockId, _template, false)));

            // One-based counter of the template rows visited.
            var index = 0;
            //遍历表
            foreach (var rowItemParam in table.RowParams)
            {
                ParamGroupInformation importRowData;
                // Incremented before the check, so index - 1 is the current row's position.
                index++;
                //遍历该表内的每行
               
                // Default rows past the imported ones have no import row to link from.
                if (index > tableImportData.TableData.Count)
                    break;
                // The imported row at the same position as the template row.
                importRowData = tableImportData.TableData[index - 1];
                // A null template row still consumes its imported row.
                if (rowItemParam == null)
                    continue;
                BlockData sourceBlock;
                RowItemParam sourceRow;

                // Finds the linked 1D block and its source row for this row.
                GetSourceRow(tableDependencyItem, importRowData, rowItemParam, out sourceBlock, out sourceRow);

                // Rows with no resolvable source are left as they are.
                if (sourceBlock == null || sourceRow == null)
                    continue;

                //表ID取值： 制定参数值类型 

                var ramValueParams = dependencyParams.Where(x => x.LinkType == LinkType.RamValue).ToList();
                foreach (var ramValueParam in ramValueParams)
                {
                    // RamValue params the row lacks are skipped.
                    var dependencyParam = rowItemParam.GetParamByParamId(ramValueParam.ParamId);

                    if (dependencyParam == null)
                    {
                        continue;
                    }
                    var paramValues = ramValueParam.ParamValues;
                    // The configured value for the found block is used; with none, the param is
                    // left unchanged.
                    var value = paramValues.FirstOrDefault(x => x.BlockId == sourceBlock.ID);
                    if (value != null)
                    {
                        // Written without firing links.
                        dependencyParam.SetRamValue(value.Value, false);
                    }
                }

                // The link source config of the found block supplies the link params for
                // attached-param links.
                var source = tableDependencyItem.LinkSources.FirstOrDefault(x => x.BlockId == sourceBlock.ID);

                //设定内部行数据
                SetTableRowDataFromSourceTable(dependencyParams, rowItemParam, sourceBlock, sourceRow, source);
            }
        }


        /// <summary>
        /// 获取联动表的其中一行
        /// </summary>
        /// <param name="tableDependencyItem"></param>
        /// <param name="importRowData"></param>
        /// <param name="rowItemParam"></param>
        /// <param name="sourceBlock"></param>
        /// <param name="sourceRow"></param>
        private void GetSourceRow(TableDependencyItem tableDependencyItem, ParamGroupInformation importRowData, RowItemParam rowItemParam, out BlockData sourceBlock, out RowItemParam sourceRow)
        {
            // Chooses the linked 1D block and its source row for one row, using the same three
            // strategies as GetSourceTable.
            var linkBlocks = new List<BlockData>();
            var dependencyParams = tableDependencyItem.DependencyParams;
            var keyParams = dependencyParams.Where(x => x.IsKeyParam).ToList();

            var linkSources = tableDependencyItem.LinkSources;

            //得到链接的所有表格
            linkSources.ForEach(x => linkBlocks.Add(BlockDataFactory.Instance.FindBlockData(x.BlockId, _template, false)));

            // Both outputs start null, so every early return reports nothing found.
            sourceBlock = null;
            sourceRow = null;
            // The first RamValue param decides the strategy: none uses the first linked block, a
            // key one lets the helper pick the block, and a non-key one tries each block.
            var tableIdKeyParamConfig = dependencyParams.FirstOrDefault(x => x.LinkType == LinkType.RamValue);
            if (tableIdKeyParamConfig == null)//通过行号确定来源表
            {
                // Without a RamValue param the first linked block is the source.
                sourceBlock = linkBlocks.FirstOrDefault();
                if (sourceBlock == null)
                    return;

                // The source row is searched in that block's template table.
                sourceRow = GetSourceTableRow(importRowData, keyParams, rowItemParam, sourceBlock.Table, tableDependencyItem);

            }
            else if (tableIdKeyParamConfig.IsKeyParam)//链接参数设定的值确定来源表
            {
                // The helper tests each linked block against the imported row; the first match is
                // the source.
                sourceBlock = linkBlocks.FirstOrDefault(x => ImportConvertHelper.Instance.GetSourceBlock(importRowData, tableIdKeyParamConfig, x));
                if (sourceBlock == null)
                    return;
                sourceRow = GetSourceTableRow(importRowData, keyParams, rowItemParam, sourceBlock.Table, tableDependencyItem);
            }
            else//遍历所有对应的表格
            {
                // Blocks are tried in LinkSources order, and the first that yields a row wins.
                foreach (var blockData in linkBlocks)
                {
                    sourceRow = GetSourceTableRow(importRowData, keyParams, rowItemParam, blockData.Table, tableDependencyItem);

                    if (sourceRow != null)
                    {
                        sourceBlock = blockData;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// 设定表内的行数据
        /// </summary>
        /// <param name="dependencyParams"></param>
        /// <param name="rowItemParam"></param>
        /// <param name="sourceBlock"></param>
        /// <param name="sourceRow"></param>
        /// <param name="linkSources"></param>
        private void SetTableRowDataFromSourceTable(List<DependencyParam> dependencyParams,RowItemParam rowItemParam,
                                                       BlockData sourceBlock, RowItemParam sourceRow, LinkSource linkSources)
        {
            // Any missing input means nothing is set; sourceRow is not checked here because
            // callers already skip a null row.
            if (dependencyParams == null || rowItemParam == null || sourceBlock == null || linkSources == null)
            {
                return;
            }
                
            foreach (var dependencyParam in dependencyParams)
            {
                if (dependencyParam == null)
                    continue;

                // Dependency params the row lacks are skipped.
                var param = rowItemParam.GetParamByParamId(dependencyParam.ParamId);

                if (param != null)
                {
                    //定位类型不同做不同的处理
                    //行号类型
                    if (dependencyParam.LinkType == LinkType.RowLink)
                    {
                        // Position of the source row plus StartIndex; position 4 with StartIndex 1
                        // gives 5, and a row not in the table gives StartIndex.
                        var rowIndex = (sourceBlock.Table.RowParams.IndexOf(sourceRow) == -1 ? (dependencyParam.StartIndex) : (dependencyParam.StartIndex + sourceBlock.Table.RowParams.IndexOf(sourceRow)));

                        // Written without firing links.
                        param.SetRamValue(rowIndex.ToString(),false);
                    }
                        //如果是附带参数连接类型 
                    else if (dependencyParam.LinkType == LinkType.AttachParamLink)
                    {
                        //找到link的值
                        var linkParam =
                            linkSources.LinkParams.FirstOrDefault(
                                x => x.LinkIndex ==  dependencyParam.LinkIndex);

                        // Without a link param for this LinkIndex there is nothing to copy.
                        if (linkParam == null)
                            continue;

                        // The value is read from the source row in the template, by the link
                        // param's id.
                        var keyParam = sourceRow.GetParamByParamId(linkParam.ParamId);

                        if (keyParam != null)
                        {
                            //由于机器的编辑模式  默认装填全部值对装填 不能做全显示后的隐藏 
                            if (param.UiType == ParamUiType.ComboxEditor)
                            {
                                // An editable combo box is turned into a plain combo box before
                                // the value is set.
                                param.SetUiType(ParamUiType.Combox);                                
                            }
                            // The source row's UI value is copied without firing links.
                            param.SetUIValueWithoutLink(keyParam.UiValue);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 得到联动关系的行
        /// </summary>
        /// <param name="paramGroup"></param>
        /// <param name="keyParams"></param>
        /// <param name="currentRow"></param>
        /// <param name="sourceTable"></param>
        /// <returns></returns>
        private RowItemParam GetSourceTableRow(ParamGroupInformation paramGroup, List<DependencyParam> keyParams, RowItemParam currentRow,
            TableParam sourceTable, TableDependencyItem tableDependencyItem)
        {
            // Any missing input yields no row.
            if (paramGroup == null || keyParams == null || currentRow == null || tableDependencyItem == null)
            {
                return null;
            }

            //z找到对应联动表格配置
            var linkSources = tableDependencyItem.LinkSources.FirstOrDefault(x => x.BlockId == sourceTable.BlockID);

            // A source table without link config for its block yields no row.
            if (linkSources == null)
                return null;

            RowItemParam sourceRow = null;

            // A key param of row-number type decides the row directly.
            var indexKeyParam = keyParams.FirstOrDefault(x => x.LinkType == LinkType.RowLink);

            //如果配置中有链接参数的连接方式为行编号
            if (indexKeyParam != null)
            {
                // The value comes from the template row, which the table passes have already
                // filled.
                var keyParamEntity = currentRow.GetParamByParamId(indexKeyParam.ParamId);

                //得到行索引
                var rowIndex = Convert.ToInt32(keyParamEntity.Value) - indexKeyParam.StartIndex;

                // A value of 3 with StartIndex 1 selects position 2; positions outside the table
                // leave no row.
                if (rowIndex >= 0 && rowIndex < sourceTable.RowParams.Count)
                {
                    sourceRow = sourceTable.RowParams[rowIndex];
                }

                // Row-number matching returns here, so value matching below is not tried.
                return sourceRow;
            }

            //报警代码用的行匹配方式
            var paramIds = keyParams.Select(x => x.ParamId);

            // Imported values of all key params, in the order they appear in the imported row.
            var currentParamValues = paramGroup.ParamsData.Where(x => paramIds.Contains(x.Id))
                .Select(x => x.Value).ToList();

            // Ids of link params whose LinkIndex matches some key param; these are the columns
            // compared with the imported values.
            var linkParamIds =
                linkSources.LinkParams.Where(
                    l => l.LinkIndex != null && keyParams.Exists(p => p.LinkIndex == l.LinkIndex)).Select(
                    x => x.ParamId).ToList();

            // Link params without a LinkIndex are passed as the remaining criteria of the match.
            var targetParamIds =
                linkSources.LinkParams.Where(l => l.LinkIndex == null).ToList();

            // The helper finds the row of the source table whose linked values match.
            sourceRow = ImportConvertHelper.Instance.GetSourceRow(sourceTable, linkParamIds, currentParamValues, targetParamIds);

            return sourceRow;
        }

    }
}
