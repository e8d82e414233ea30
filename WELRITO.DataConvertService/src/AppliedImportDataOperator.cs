/*
 * Applies a parsed import file onto a template in a fixed sequence of passes, all driven by
 * AppliedImportDatas. Plain page params come first, then dial rule and dial item params, then 1D
 * and 2D table contents, then dial params inside tables. After those come the multi-param table
 * dependencies, and last the dependency params, which derive values by locating a source row or
 * sub-table. Later passes read what earlier passes wrote into the template, such as row values and
 * sub-table names, so the order of passes matters. Only two passes can change the returned result
 * code; the others log or skip whatever they cannot map.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.DataConvertService.ConvertResult;
using WELRITO.DataConvertService.Helper;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using WELRITO.BusinessData;
using WELRITO.DataValidationService;
using WELRITO.DataBaseService;
using static DBService.Common.EnumsDefine;
using BlockType = DBService.Common.EnumsDefine.BlockType;
using LinkType = WELRITO.DataValidationService.LinkType;
using DBService.DBData;
using DotNet.Log4Net.LogBuilder;

namespace WELRITO.DataConvertService
{
    /// <summary>
    /// Each instance works on one import. Calling AppliedImportDatas a second time would rerun
    /// every pass on the same template and keep the earlier result code, because _importResult is
    /// never reset.
    /// </summary>
    class AppliedImportDataOperator
    {
        /// <summary>
        /// The four static id lists are read from the validation config once for the type, not once
        /// per import, and every instance shares them.
        /// </summary>
        private static List<int> _allDialRuleTypeIds = DataValidationConfigHelper.Instance.GetAllDialRuleTypeIds();

        /// <summary>
        /// Dependency param ids. They are one of the lists handed to GetExceptList in
        /// AppliedNormalParams, and they are the lookup set for FindParamBase in
        /// AppliedDependencyParams.
        /// </summary>
        private static List<int> _allDependencyParamIds = DataValidationConfigHelper.Instance.GetAllDependencyParamIds();

        /// <summary>
        /// Dial item param ids outside tables. AppliedBasicDialParams only acts on imported params
        /// whose id is in this list.
        /// </summary>
        private static List<int> _allDialItemParamIds = DataValidationConfigHelper.Instance.GetAllBasicDialRuleItems();

        /// <summary>
        /// Block ids of tables that hold dial params. AppliedOnlyDialTables walks this list rather
        /// than the import's table list, so a configured block that is absent from the import is
        /// found in the template and then skipped.
        /// </summary>
        private static List<int> _allDialItemTableIds = DataValidationConfigHelper.Instance.GetAllTableDialRuleItems();

        /// <summary>
        /// The import holds page params (ParamPagesData and AllParams), 1D tables (TablesData) and
        /// 2D tables (Table2DsData), and each table is keyed by BlockId.
        /// </summary>
        FileBusinessData _importData;

        /// <summary>
        /// Every pass reads its block and param objects from this template and writes values into
        /// them.
        /// </summary>
        TemplateBase _template;

        /// <summary>
        /// Filled in the constructor with the BlockId of each imported 1D table, in import order.
        /// Duplicate ids are kept.
        /// </summary>
        private List<int> _allImport1DTableIds = new List<int>();

        /// <summary>
        /// Filled in the constructor with the BlockId of each imported 2D table, in import order.
        /// </summary>
        private List<int> _allImport2DTableIds = new List<int>();

        /// <summary>
        /// Starts as Success. Only the two SetParamUiValues calls receive it by ref, so the table
        /// and dependency passes never change it.
        /// </summary>
        ConvertResultCode _importResult = ConvertResultCode.Success;

        /// <summary>
        /// Only captures the inputs and precomputes the imported block id lists; nothing is applied
        /// until AppliedImportDatas runs. The template is taken by ref, but only its current value
        /// is stored, so assigning _template later would not reach the caller's variable.
        /// </summary>
        internal AppliedImportDataOperator(FileBusinessData data, ref TemplateBase template)
        {
            _importData = data;

            _template = template;

            _allImport1DTableIds = _importData.TablesData.Select(x => x.BlockId).ToList();

            _allImport2DTableIds = _importData.Table2DsData.Select(x => x.BlockId).ToList();
        }

        /// <summary>
        /// Runs every pass in a fixed order and returns the accumulated code. The table passes fill
        /// rows before the dial-table and dependency passes read them. AppliedNormal2DTables sets
        /// the sub-table names that the 2D lookup in SetDependencyParamByImportData matches
        /// against. GetRowSourceFrom2DTable and GetSourceTableRow read index values that the row
        /// import wrote. Moving a pass earlier would make those reads see the template's previous
        /// values.
        /// </summary>
        internal ConvertResultCode AppliedImportDatas()
        {
            AppliedNormalParams();

            // Dial rule type params are applied before dial item params. AppliedBasicDialParams
            // then calls AnalySizeDialRuleType with the template after these values are in it.
            AppliedDialRuleParams();

            AppliedBasicDialParams();

            AppliedNormal1DTables();

            AppliedNormal2DTables();

            // Dial tables run after the normal table passes. ImportDialTableDatas only walks
            // template rows that already exist, and some of those rows are added by
            // ImportNormalTableDatas.
            AppliedOnlyDialTables();

            AppliedDependencyTables();

            // Dependency params run last. Their 2D route compares import values with sub-table
            // names that AppliedNormal2DTables has just set.
            AppliedDependencyParams();

            return _importResult;
        }

        /// <summary>
        /// Walks every ParamDependencyItem in the config, not only those present in the import.
        /// Items targeting page params take their import value from the first param with the same
        /// id across all pages and groups. Items targeting a table block are applied per template
        /// row, or per 2D sub-table when the target is an attach param.
        /// </summary>
        private void AppliedDependencyParams()
        {
            //第一轮处理基础参数依赖
            List<ParamDependencyItem> dependenciItems = DataValidationConfigHelper.Instance.Config.ParamDependencyItems.ToList();


            // A BlockId of zero or below marks a page param. A positive id names the table block
            // that holds the target.
            List<ParamDependencyItem> basicDependenciItems = dependenciItems.Where(x => x.BlockId <= 0).ToList();

            // Loaded once for all dependency ids. A page item whose param is not in the template
            // gets null from the lookup below, and SetExtendValue treats that as nothing to do.
            ICollection<ParamBase> paramBase = _template.FindParamBase(_allDependencyParamIds);

            List<ParamDependencyItem> tableParamDependencyItems = dependenciItems.Where(x => x.BlockId > 0).ToList();

            foreach (ParamDependencyItem basicDependencyItem in basicDependenciItems)
            {
                // If the import lacks this param, importData is null and SetExtendValue returns
                // true, so the template value is kept.
                ParamInformation importData = _importData.ParamPagesData.SelectMany(x => x.GroupData).SelectMany(x => x.ParamsData).FirstOrDefault(x => x.Id == basicDependencyItem.ParamId);

                ParamBase currentParam = paramBase.FirstOrDefault(x => x.Id == basicDependencyItem.ParamId);

                // Page params have no import table context, so null is passed as the table.
                SetDependencyParamByImportData(importData, currentParam, basicDependencyItem, null);
            }
            //第二轮处理表格行参数上的依赖
            foreach (ParamDependencyItem tableDependencyItem in tableParamDependencyItems)
            {
                Data.BlockData blockData = BlockDataFactory.Instance.FindBlockData(tableDependencyItem.BlockId, _template, false);

                // Blocks missing from the template and basic blocks are skipped. Only 1D, fixed 1D
                // and 2D blocks are handled below.
                if (blockData == null || blockData.BlockType == BlockType.Basic)
                {
                    continue;
                }

                if (blockData.BlockType == BlockType.OneDimen || blockData.BlockType == BlockType.FixedOneDimen)
                {
                    // May be null when the import has no table for this block.
                    // SetDependencyParamInTableRow then returns at once.
                    TableInformation importTableData = _importData.TablesData.FirstOrDefault(x => x.BlockId == blockData.ID);

                    SetDependencyParamInTableRow(importTableData, tableDependencyItem, blockData.Table);
                }
                else if (blockData.BlockType == BlockType.TwoDimen)
                {
                    Table2DInformation importTable2DInformation = _importData.Table2DsData.FirstOrDefault(x => x.BlockId == blockData.ID);

                    if (importTable2DInformation != null)
                    {
                        // Decides once per item whether the target is an attach param found in
                        // AttachDataTemplate or a row param. The loop below takes the same branch
                        // for every sub-table.
                        ParamBase attachTemplateParam = blockData.Table2D.AttachDataTemplate.FirstOrDefault(x => x.Id == tableDependencyItem.ParamId);

                        // Walks the template sub-tables in order and pairs each one with the
                        // import sub-table at tableIndex. In the attach branch the counter
                        // advances only when the template sub-table has the attach param.
                        int tableIndex = 0;
                        foreach (TableParam tableParam in blockData.Table2D.TableParams)
                        {
                            if (attachTemplateParam == null)
                            {
                                TableInformation importTable = importTable2DInformation.TablesData[tableIndex];

                                SetDependencyParamInTableRow(importTable, tableDependencyItem, blockData.Table2D.TableParams[tableIndex]);

                                tableIndex++;
                            }
                            else
                            {
                                // Import attach params are grouped, so they are flattened before
                                // matching by id. The paired import sub-table is passed along as
                                // the context for same-block source lookups.
                                ParamInformation importAttachParam = importTable2DInformation.TablesData[tableIndex].AttachParams.SelectMany(x => x.ParamsData).FirstOrDefault(x => x.Id == tableDependencyItem.ParamId);

                                ParamBase attachParam = tableParam.AttachedData.FirstOrDefault(x => x.Id == tableDependencyItem.ParamId);

                                if (attachParam != null)
                                {
                                    SetDependencyParamByImportData(importAttachParam, attachParam, tableDependencyItem, importTable2DInformation.TablesData[tableIndex]);

                                    tableIndex++;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Applies one dependency item to every row of one template table, reading the import value
        /// from the import row at the same position. Rows whose param list lacks the target id are
        /// skipped.
        /// </summary>
        private void SetDependencyParamInTableRow(TableInformation importTableData, ParamDependencyItem paramDependencyItem, TableParam table)
        {
            if (importTableData == null)
            {
                return;
            }
            // Template row i is paired with import row i. Default rows past the imported ones are
            // left as they are.
            for (int i = 0; i < table.RowParams.Count && i < importTableData.TableData.Count; i++)
            {
                RowItemParam rowItemParam = table.RowParams[i];
                ParamBase dependencyParam = rowItemParam.GetParamByParamId(paramDependencyItem.ParamId);

                if (dependencyParam != null)
                {
                    // If the import row lacks the param, this is null and SetExtendValue returns
                    // true, so that row keeps its value.
                    ParamInformation importParamInfo = importTableData.TableData[i].ParamsData.FirstOrDefault(x => x.Id == dependencyParam.Id);

                    SetDependencyParamByImportData(importParamInfo, dependencyParam, paramDependencyItem, importTableData);
                }
            }
        }

        /// <summary>
        /// Resolves one target param from its import value. It tries three routes in order: a fixed
        /// ExtendValues mapping, then a source row in the same import table, then a source in the
        /// link source block (an imported 1D table or a template 2D sub-table). Each route writes
        /// with SetRamValue; a route that finds no source leaves the param as it was. The table
        /// argument is the import table holding the target, or null for page params.
        /// </summary>
        private void SetDependencyParamByImportData(ParamInformation importParamInfo, ParamBase dependencyParam,
            ParamDependencyItem tableDependencyItem, TableInformation table)
        {
            //先处理单一参数的依赖表的情况（已转换成枚举）
            if (SetExtendValue(importParamInfo, dependencyParam, tableDependencyItem))
            {
                return;
            }
            // Past the SetExtendValue call, importParamInfo and dependencyParam are both non-null,
            // because SetExtendValue returns true whenever either of them is null.
            LinkSource linkSources = tableDependencyItem.LinkSource;
            // For the same-block CurrentTable case, the source row is searched in the passed
            // import table. The table row and 2D attach-param paths pass one. With the null of a
            // page param, GetParamSourceTableRow returns null and nothing is set.
            if (tableDependencyItem.BlockId == linkSources.BlockId && tableDependencyItem.ShowData.ShowType == ShowType.TableName)
            {
                ParamGroupInformation tableSource = GetParamSourceTableRow(tableDependencyItem, importParamInfo, table);

                SetDependencyParramFromTable(tableSource, tableDependencyItem, table, dependencyParam);

                return;
            }


            // The link source block is looked up in the template to learn its type. For 1D
            // sources, however, the rows are then taken from the import data.
            Data.BlockData linkSourceBlock = BlockDataFactory.Instance.FindBlockData(linkSources.BlockId, _template, false);

            if (linkSourceBlock == null || linkSourceBlock.BlockType == BlockType.Basic)
            {
                return;
            }

            if (linkSourceBlock.BlockType == BlockType.OneDimen || linkSourceBlock.BlockType == BlockType.FixedOneDimen)
            {
                // The source rows are searched in the imported copy of the link table. If that
                // block is not in the import, linkTable is null and nothing is set.
                TableInformation linkTable = _importData.TablesData.FirstOrDefault(x => x.BlockId == linkSourceBlock.ID);

                ParamGroupInformation tableSource = GetParamSourceTableRow(tableDependencyItem, importParamInfo, linkTable);

                SetDependencyParramFromTable(tableSource, tableDependencyItem, linkTable, dependencyParam);
            }
            else if (linkSourceBlock.BlockType == BlockType.TwoDimen)
            {
                TableParam sourceTable = null;

                // A 2D source is resolved only for ShowType.ParamValue, by matching the import value
                // exactly to a sub-table Name. Any other show type, or a name not present, leaves
                // the param untouched.
                if (tableDependencyItem.ShowData.ShowType == ShowType.ParamValue)
                {
                    sourceTable = linkSourceBlock.Table2D.TableParams.FirstOrDefault(x => x.Name == importParamInfo.Value);
                }

                //如果不存在表名
                if (sourceTable == null)
                {
                    return;
                }
                if (tableDependencyItem.OrientateData.LinkType == LinkType.TableName)
                {
                    // TableName orientation stores the matched sub-table's name, which equals the
                    // import value because that is how the sub-table was found.
                    dependencyParam.SetRamValue(sourceTable.Name, false);
                }
                else if (tableDependencyItem.OrientateData.LinkType == LinkType.TableIndex)
                {
                    // Example: with sub-tables A, B and C, import value "C" and StartIndex 1,
                    // IndexOf gives 2 and the stored value is "3".
                    int sourceTableIndex = linkSourceBlock.Table2D.TableParams.IndexOf(sourceTable) + tableDependencyItem.OrientateData.StartIndex;

                    // The param's range must contain the stored key, so a missing key is added
                    // with the sub-table name as its text. The existing entries are first copied
                    // into a new dictionary, so the Values object read here is not modified in
                    // place.
                    if (dependencyParam.CollectionRange == null || !dependencyParam.CollectionRange.ContainsRamValue(sourceTableIndex.ToString()))
                    {
                        var keyValues = dependencyParam.CollectionRange == null ? new Dictionary<string, string>() : new Dictionary<string, string>(dependencyParam.CollectionRange.Values);
                        keyValues.Add(sourceTableIndex.ToString(), sourceTable.Name);

                        dependencyParam.SetRange(keyValues, true);
                    }
                    dependencyParam.SetRamValue(sourceTableIndex.ToString(), false);
                }
                else if (tableDependencyItem.OrientateData.LinkType == LinkType.ParamValue)
                {
                    // The orientation param id belongs to the LinkParam whose LinkIndex equals
                    // OrientateData.LinkIndex. Its value is read from the template sub-table's
                    // attach data, not from the import.
                    int orientateParamId = tableDependencyItem.LinkSource.LinkParams.FirstOrDefault(p => p.LinkIndex == tableDependencyItem.OrientateData.LinkIndex).ParamId;

                    ParamBase orientateAttachParam = sourceTable.AttachedData.FirstOrDefault(p => p.Id == orientateParamId);
                    //判断单表是否已经存在该值，如果不存在则添加到枚举定义中
                    if (dependencyParam.CollectionRange == null || !dependencyParam.CollectionRange.ContainsRamValue(orientateAttachParam.Value))
                    {

                        // The attach value must parse as an Int32, or Int32.Parse throws. The key
                        // added to the range is the parsed number's text.
                        int attachValue = Int32.Parse(orientateAttachParam.Value);
                        var keyValues = dependencyParam.CollectionRange == null ? new Dictionary<string, string>() : new Dictionary<string, string>(dependencyParam.CollectionRange.Values);
                        keyValues.Add(attachValue.ToString(), sourceTable.Name);
                        dependencyParam.SetRange(keyValues, true);
                    }
                    dependencyParam.SetRamValue(orientateAttachParam.Value, false);
                }
            }
        }

        /// <summary>
        /// Writes the target from an import source row that has already been located. RowIndex
        /// stores the row's position plus StartIndex. ParamValue copies the value of the row param
        /// linked through OrientateData.LinkIndex. Any other link type, or a null input, writes
        /// nothing.
        /// </summary>
        private void SetDependencyParramFromTable(ParamGroupInformation sourceRow, ParamDependencyItem basicDependencyItem, TableInformation table,
            ParamBase currentParam)
        {
            //LinkType = 3表格行
            if (sourceRow == null || currentParam == null || basicDependencyItem == null || table == null)
            {
                return;
            }

            if (basicDependencyItem.OrientateData.LinkType == LinkType.RowIndex)
            {
                int index = table.TableData.IndexOf(sourceRow);

                // The table passed in is the import table the row was found in. Example: a source
                // that is the fourth import row (index 3) with StartIndex 1 stores "4".
                currentParam.SetRamValue((index + basicDependencyItem.OrientateData.StartIndex).ToString(),false);
            }
            else if (basicDependencyItem.OrientateData.LinkType == LinkType.ParamValue)
            {
                // The linked source param id comes from the LinkParams entry whose LinkIndex
                // equals OrientateData.LinkIndex. Its value is then read from the source row's
                // import params.
                int sourceParamId = basicDependencyItem.LinkSource.LinkParams.FirstOrDefault(x => x.LinkIndex == basicDependencyItem.OrientateData.LinkIndex).ParamId;

                ParamInformation extendDependencyParamInfo = sourceRow.ParamsData.FirstOrDefault(x => x.Id == sourceParamId);
                currentParam.SetRamValue(extendDependencyParamInfo.Value,false);
            }
        }

        /// <summary>
        /// A true result tells the caller to stop. That happens when either input is null, or when
        /// the import value matched an ExtendValue and was mapped. The result is false only when
        /// both inputs exist and no mapping applies, which includes an item with no ExtendValues at
        /// all.
        /// </summary>
        private bool SetExtendValue(ParamInformation importParamInfo, ParamBase currentParam, ParamDependencyItem dependencyItem)
        {
            if (importParamInfo == null || currentParam == null)
            {
                return true;
            }

            List<ExtendValue> extendValues = dependencyItem.ExtendValues.ToList();

            if (extendValues.Any())
            {
                // The import value is trimmed before comparing, while UiValue is compared as
                // stored. Example: an import value of " On " matches an entry whose UiValue is
                // "On", and the target receives that entry's Value.
                if (extendValues.Select(x => x.UiValue).Contains(importParamInfo.Value.Trim()))
                {
                    ExtendValue extendValue = extendValues.FirstOrDefault(x => x.UiValue == importParamInfo.Value.Trim());

                    currentParam.SetRamValue(extendValue.Value,false);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Finds the import row that a dependency points at. The RowIndex show type takes the row
        /// at ShowData.LinkIndex and ignores the import value. The TableName show type searches for
        /// a row whose key link param equals the import value and which passes the filter
        /// conditions. Any other show type, or a null input, yields null.
        /// </summary>
        private ParamGroupInformation GetParamSourceTableRow(ParamDependencyItem basicDependencyItem, ParamInformation importParamInfo,
            TableInformation linkTable)
        {
            if (basicDependencyItem == null || linkTable == null || importParamInfo == null)
            {
                return null;
            }

            ParamGroupInformation sourceRow = null;

            if (basicDependencyItem.ShowData.ShowType == ShowType.RowIndex)
            {
                // ShowData.LinkIndex is used directly as a zero-based position in the import rows.
                sourceRow = linkTable.TableData[basicDependencyItem.ShowData.LinkIndex];
            }

            else if (basicDependencyItem.ShowData.ShowType == ShowType.TableName)
            {
                // LinkParams without a LinkIndex are filter conditions rather than keys. Entries
                // with ParamId 0 are ignored, and for a repeated ParamId the first filter list
                // wins.
                IEnumerable<LinkParam> sourceDicCondition = basicDependencyItem.LinkSource.LinkParams.Where(x => !x.LinkIndex.HasValue);

                Dictionary<int, List<string>> conditionValues = new Dictionary<int, List<string>>();

                foreach (var paramValue in sourceDicCondition)
                {
                    if (paramValue.ParamId == 0)
                    {
                        continue;
                    }
                    if (!conditionValues.ContainsKey(paramValue.ParamId))
                    {
                        conditionValues.Add(paramValue.ParamId, paramValue.FilterValues);
                    }
                }
                // The key link param is the one whose LinkIndex equals ShowData.LinkIndex. Without
                // it no row can be matched, so null is returned.
                LinkParam keyLinkParam = basicDependencyItem.LinkSource.LinkParams.FirstOrDefault(x => x.LinkIndex == basicDependencyItem.ShowData.LinkIndex);

                if (keyLinkParam == null)
                {
                    return sourceRow;
                }
                //找到这一行
                Func<IEnumerable<ParamInformation>, bool> IsInSource = (@params) => { return @params.Any(param => param.Id == keyLinkParam.ParamId && param.Value == importParamInfo.Value); };

                // The filters are satisfied when any one row param matches its own filter list;
                // not all filters need to match. Example: filters {5:["A"], 6:["X"]} accept a row
                // where param 5 is "A" even if param 6 is "Y". With no filters every row passes.
                Func<IEnumerable<ParamInformation>, bool> IsInDicCondition = (@params) => {
                    if (!conditionValues.Any())
                    {
                        return true;
                    }
                    return @params.Any(param => conditionValues.ContainsKey(param.Id) && conditionValues[param.Id].Contains(param.Value));
                };
                // The first row that passes both checks wins. The key value comparison is exact,
                // with no trimming.
                sourceRow = linkTable.TableData.FirstOrDefault(row => {
                    var @params = row.ParamsData;
                    return IsInSource(@params) && IsInDicCondition(@params);
                });
            }
            return sourceRow;
        }

        /// <summary>
        /// Handles the page params that no special pass owns. GetExceptList receives the import's
        /// own ids first, then the dial rule type, dial item and dependency id lists, each of which
        /// a later pass applies on its own. A null result means nothing is applied here.
        /// </summary>
        private void AppliedNormalParams()
        {
            List<int> normalParamIds = ImportConvertHelper.Instance.GetExceptList<int>(new List<int>[] { _importData.AllParamIds, _allDialRuleTypeIds, _allDialItemParamIds, _allDependencyParamIds });

            if (normalParamIds == null)
            {
                return;
            }

            // SetParamUiValues receives every imported param along with the id list, and it may
            // update _importResult by ref.
            ImportConvertHelper.Instance.SetParamUiValues(_importData.AllParams, normalParamIds, _template, ref _importResult);
        }

        private void AppliedDialRuleParams()
        {
            if (_allDialRuleTypeIds == null)
            {
                return;
            }
            // Dial rule type values go through the same helper, so a failure here also reaches the
            // result code.
            ImportConvertHelper.Instance.SetParamUiValues(_importData.AllParams, _allDialRuleTypeIds, _template, ref _importResult);
        }

        /// <summary>
        /// For each imported page param listed as a dial item, the template param is switched to
        /// the flat dial UI type. When both the dial param config and its parent dial rule item
        /// exist, DialRuleType and DialIdType are derived against the template and the import value
        /// is written. Without those configs the UI type still changes, but no value is set.
        /// </summary>
        private void AppliedBasicDialParams()
        {

            if (_allDialItemParamIds == null || !_allDialItemParamIds.Any())
            {
                return;
            }
            // The template params for all dial item ids are fetched once, before the loop.
            ICollection<ParamBase> paramBases = _template.FindParamBase(_allDialItemParamIds);

            foreach (ParamInformation importData in _importData.AllParams)
            {
                if (_allDialItemParamIds.Contains(importData.Id))
                {
                    ParamBase currentParamBase = paramBases.FirstOrDefault(x => x.Id == importData.Id);

                    if (currentParamBase != null)
                    {
                        currentParamBase.SetUiType(ParamUiType.UiFlatDialType);

                        DialParam dialParamConfig = DataValidationConfigHelper.Instance.GetDialParam(importData.Id);

                        DialRuleItem parentDialRuleItem = DataValidationConfigHelper.Instance.GetParentItemDialRuleItem(importData.Id);

                        if (parentDialRuleItem != null && dialParamConfig != null)
                        {
                            currentParamBase.DialRuleType = ImportConvertHelper.Instance.AnalySizeDialRuleType(parentDialRuleItem, _template);

                            currentParamBase.DialIdType = ImportConvertHelper.Instance.AnalySizeDialIdType(dialParamConfig, parentDialRuleItem, _template);

                            currentParamBase.SetUIValueWithoutLink(importData.Value);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Fills each imported 1D table into the template block with the same id. Ids that resolve
        /// to nothing, or to a basic or 2D block, are logged and skipped. When the import repeats a
        /// block id, every repetition uses the first matching import table.
        /// </summary>
        private void AppliedNormal1DTables()
        {
            //处理常规基础1D似表格参数
            foreach (int noraml1DTableId in _allImport1DTableIds)
            {
                BlockData noramlTable1D = BlockDataFactory.Instance.FindBlockData(noraml1DTableId, _template, false);
                if (noramlTable1D == null || noramlTable1D.BlockType == BlockType.Basic || noramlTable1D.BlockType == BlockType.TwoDimen)
                {
                    Logger.Debug("Convert import data Error:AppliedNormal1DTables cannot find block,blockId is " + noraml1DTableId);
                }
                else
                {
                    TableInformation currentTable = _importData.TablesData.FirstOrDefault(x => x.BlockId == noraml1DTableId);
                    ImportNormalTableDatas(currentTable, noramlTable1D.Table);
                }
            }
        }

        /// <summary>
        /// Fills each imported 2D table, one template sub-table per import sub-table. Block ids
        /// that resolve to nothing, or to a basic or 1D block, are logged and skipped.
        /// </summary>
        private void AppliedNormal2DTables()
        {
            foreach (int noraml2DTableId in _allImport2DTableIds)
            {
                var normalTable2DTable = BlockDataFactory.Instance.FindBlockData(noraml2DTableId, _template, false);
                if (normalTable2DTable == null || normalTable2DTable.BlockType == BlockType.Basic || normalTable2DTable.BlockType == BlockType.OneDimen || normalTable2DTable.BlockType ==
                    BlockType.FixedOneDimen)
                {
                    Logger.Debug("Convert import data Error:AppliedNormal2DTables cannot find block,blockId is " + noraml2DTableId);
                }
                else
                {
                    Table2DInformation currentTable2DInformation = _importData.Table2DsData.FirstOrDefault(x => x.BlockId == noraml2DTableId);

                    if (currentTable2DInformation != null)
                    {
                        // When the import has fewer sub-tables than the template, the template's
                        // later sub-tables keep their current contents.
                        int index = 0;
                        foreach (TableInformation tableInformation in currentTable2DInformation.TablesData)
                        {
                            // Import sub-tables map to template sub-tables by position. Import
                            // sub-tables past the template's last one are skipped.
                            if (index == normalTable2DTable.Table2D.TableParams.Count)
                            {
                                break;
                            }
                            TableParam currentTable = normalTable2DTable.Table2D.TableParams[index];

                            ImportNormalTableDatas(tableInformation, currentTable);

                            index += 1;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Applies the dial params inside tables for every configured dial table block. For each
        /// block it takes the dial param ids configured for that block and splits them into those
        /// found among the attach params and those found in the row template. Both lists then go to
        /// ImportDialTableDatas, once for a 1D table or once per paired 2D sub-table. Blocks absent
        /// from the import are skipped.
        /// </summary>
        private void AppliedOnlyDialTables()
        {
            if (_allDialItemTableIds == null)
            {
                return;
            }
            foreach (int dialItemTableId in _allDialItemTableIds)
            {
                Data.BlockData currentBlock = BlockDataFactory.Instance.FindBlockData(dialItemTableId, _template, false);

                if (currentBlock == null || currentBlock.BlockType == BlockType.Basic)
                {
                    continue;
                }
                if (currentBlock.BlockType == BlockType.TwoDimen)
                {
                    Table2DInformation currentDataTable = _importData.Table2DsData.FirstOrDefault(x => x.BlockId == currentBlock.ID);

                    //需要导入
                    if (currentDataTable != null)
                    {
                        // For 2D blocks the ids are checked against the shared AttachDataTemplate
                        // and DataTemplate, not against each sub-table.
                        List<ParamBase> attachParamList = currentBlock.Table2D.AttachDataTemplate;

                        List<int> dialParamsInAttach =
                            DataValidationConfigHelper.Instance.Config.DialRuleItems.SelectMany(x => x.DialParams).Where(x => x.BlockId == dialItemTableId)
                            .Select(x => x.ParamId).ToList().FindAll(x => (attachParamList.Select(p => p.Id)).Contains(x));

                        List<ParamBase> rowParamList = currentBlock.Table2D.DataTemplate.GetParamList();
                        List<int> dialParamsInRow =
                            DataValidationConfigHelper.Instance.Config.DialRuleItems.SelectMany(x => x.DialParams).Where(x => x.BlockId == dialItemTableId)
                            .Select(x => x.ParamId).ToList().FindAll(x => (rowParamList.Select(p => p.Id)).Contains(x));

                        // Import sub-table i feeds template sub-table i. Import sub-tables past the
                        // template's last one are skipped.
                        for (int i = 0; i < currentDataTable.TablesData.Count && i < currentBlock.Table2D.TableParams.Count; i++)
                        {
                            TableInformation table = currentDataTable.TablesData[i];

                            TableParam table2DParam = currentBlock.Table2D.TableParams[i];

                            ImportDialTableDatas(table, table2DParam, dialParamsInAttach, dialParamsInRow, _template);
                        }
                    }
                }
                else
                {
                    TableInformation currentDataTable = _importData.TablesData.FirstOrDefault(x => x.BlockId == currentBlock.ID);

                    if (currentDataTable != null)
                    {
                        TableParam table = currentBlock.Table;

                        // 1D blocks are checked against the table's own AttachedData and
                        // DataTemplate.
                        List<ParamBase> attachParamList = currentBlock.Table.AttachedData;

                        List<int> dialParamsInAttach =
                            DataValidationConfigHelper.Instance.Config.DialRuleItems.SelectMany(x => x.DialParams).Where(x => x.BlockId == dialItemTableId)
                            .Select(x => x.ParamId).ToList().FindAll(x => (attachParamList.Select(p => p.Id)).Contains(x));

                        List<ParamBase> rowParamList = currentBlock.Table.DataTemplate.GetParamList();
                        List<int> dialParamsInRow =
                            DataValidationConfigHelper.Instance.Config.DialRuleItems.SelectMany(x => x.DialParams).Where(x => x.BlockId == dialItemTableId)
                            .Select(x => x.ParamId).ToList().FindAll(x => (rowParamList.Select(p => p.Id)).Contains(x));

                        ImportDialTableDatas(currentDataTable, table, dialParamsInAttach, dialParamsInRow, _template);
                    }
                }
            }
        }

        /// <summary>
        /// Applies each multi-param table dependency to the imported rows of its target block. That
        /// is the single 1D table, or each 2D sub-table paired by position with the import
        /// sub-table at the same index. Null items, unknown blocks and basic blocks are skipped.
        /// </summary>
        private void AppliedDependencyTables()
        {
            List<TableDependencyItem> TableMultiParamDependencyItems = DataValidationConfigHelper.Instance.Config.TableMultiParamDependencyItems;

            if (TableMultiParamDependencyItems == null || !TableMultiParamDependencyItems.Any())
            {
                return;
            }

            foreach (TableDependencyItem tableDependencyItem in TableMultiParamDependencyItems)
            {
                if (tableDependencyItem != null)
                {
                    Data.BlockData blockData = BlockDataFactory.Instance.FindBlockData(tableDependencyItem.BlockId, _template, false);

                    if (blockData == null || blockData.BlockType == BlockType.Basic)
                    {
                        continue;
                    }

                    if (blockData.BlockType == BlockType.FixedOneDimen || blockData.BlockType == BlockType.OneDimen)
                    {
                        TableInformation tableImportData = _importData.TablesData.FirstOrDefault(x => x.BlockId == blockData.ID);

                        // A null tableImportData, meaning the block is not in the import, makes
                        // SetDependencyTable return at once.
                        SetDependencyTable(tableDependencyItem, blockData.Table, tableImportData);
                    }
                    else if (blockData.BlockType == BlockType.TwoDimen)
                    {
                        Table2DInformation table2DImportData = _importData.Table2DsData.FirstOrDefault(x => x.BlockId == blockData.ID);

                        if (table2DImportData != null)
                        {
                            List<TableInformation> tablesData = table2DImportData.TablesData;

                            for (int i = 0; i < tablesData.Count && i < blockData.Table2D.TableParams.Count; i++)
                            {
                                SetDependencyTable(tableDependencyItem, blockData.Table2D.TableParams[i], tablesData[i]);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Copies one import table into one template table: attach params by id, then rows by
        /// position, then the table name. Attach params missing from the template are logged and
        /// skipped.
        /// </summary>
        private void ImportNormalTableDatas(TableInformation tableInformation, TableParam currentTable)
        {
            if (tableInformation == null || currentTable == null)
            {
                return;
            }

            foreach (ParamInformation attachParamInformation in tableInformation.AttachParamInformations)
            {
                ParamBase attachParam = currentTable.AttachedData.FirstOrDefault(x => x.Id == attachParamInformation.Id);

                if (attachParam == null)
                {
                    Logger.Debug("Convert import data Error:AddTableDatas cannot find attach param " + attachParamInformation.Id);
                }
                else
                {
                    attachParam.SetUIValueWithoutLink(attachParamInformation.Value);
                }
            }

            int rowIndex = 0;
            // Null import rows are skipped without using up a template row, so the next non-null
            // row takes that slot. Example: import rows [r0, null, r2] fill template rows 0 and 1.
            foreach (ParamGroupInformation rowData in tableInformation.TableData)
            {
                if (rowData != null)
                {
                    // A template table with no rows gets MaxRow default rows just before the first
                    // non-null row is written. Import rows beyond the template's row count are
                    // dropped. Example: an empty template with MaxRow 5 and seven import rows
                    // keeps only the first five.
                    if (currentTable.RowParams.Count == 0)
                    {
                        currentTable.AddDefaultRows(currentTable.MaxRow);
                    }
                    if (rowIndex == currentTable.RowParams.Count)
                    {
                        break;
                    }
                    RowItemParam rowItemParam = currentTable.RowParams[rowIndex];

                    ImportConvertHelper.Instance.SetRowData(rowItemParam, rowData);

                    rowIndex++;
                }
            }

            DBParam nameDbParam = null;

            // The name length limit comes from the database. A 2D link whose TwoDimenBlockId
            // equals this table's block id names a 1D name param, and that param's Len caps the
            // name.
            DBTableTwoDlink table2DLink = DataBaseAdapter.Instance.Table2DLinkDatas.FirstOrDefault(x => x.TwoDimenBlockId == currentTable.BlockID);

            if (table2DLink != null)
            {
                nameDbParam = DataBaseAdapter.Instance.FindDbParam(table2DLink.OneDimennameparamid);
            }

            // Example: with Len 8, the name "ABCDEFGHIJ" is stored as "ABCDEFGH", and a name
            // exactly 8 long passes through Substring unchanged. Without a link or a param, the
            // full name is kept.
            if (nameDbParam != null && tableInformation.Name.Length >= nameDbParam.Len)
            {
                currentTable.Name = tableInformation.Name.Substring(0, nameDbParam.Len);
                return;
            }
            currentTable.Name = tableInformation.Name;
        }

        /// <summary>
        /// Writes the dial params of one table. For each template attach param whose id is a dial
        /// attach id, SetDialParam receives that id with the whole template attach list and the
        /// whole import attach list. Rows work the same way, row by paired row. An empty id list
        /// skips its part; any null argument skips everything.
        /// </summary>
        private void ImportDialTableDatas(TableInformation tableInfo, TableParam currentTable, List<int> dialParamsInAttach, List<int> dialParamsInRow, TemplateBase template)
        {
            if (tableInfo == null || currentTable == null || dialParamsInAttach == null || dialParamsInRow == null || template == null)
            {
                return;
            }

            List<ParamBase> attachParams = currentTable.AttachedData;

            if (dialParamsInAttach.Any())
            {
                foreach (ParamBase dialParam in attachParams.Where(x => dialParamsInAttach.Contains(x.Id)).ToList())
                {
                    List<ParamInformation> attachInformations = tableInfo.AttachParamInformations;

                    ImportConvertHelper.Instance.SetDialParam(dialParam.Id, attachParams, attachInformations, template);
                }
            }

            if (dialParamsInRow.Any())
            {
                // Template row i reads import row i. Default rows that the normal import added past
                // the imported ones are left as they are.
                for (int i = 0; i < currentTable.RowParams.Count && i < tableInfo.TableData.Count; i++)
                {
                    List<ParamBase> rowParams = currentTable.RowParams[i].GetParamList();

                    foreach (ParamBase dialParam in rowParams.Where(x => dialParamsInRow.Contains(x.Id)).ToList())
                    {
                        List<ParamInformation> rowInformations = tableInfo.TableData[i].ParamsData;

                        ImportConvertHelper.Instance.SetDialParam(dialParam.Id, rowParams, rowInformations, template);
                    }
                }
            }
        }


        /// <summary>
        /// Checks the dependency config with ConfigValidHelper, then picks the 1D or 2D strategy
        /// from the block type of the first link source. The other link sources do not influence
        /// which strategy runs. A null import table, template table or template stops the work.
        /// </summary>
        private void SetDependencyTable(TableDependencyItem tableDependencyItem, TableParam table, TableInformation tableImportData)
        {
            if (tableDependencyItem == null || table == null || tableImportData == null || _template == null)
            {
                return;
            }
            List<DependencyParam> keyParams = tableDependencyItem.DependencyParams.Where(x => x.IsKeyParam).ToList();

            List<LinkSource> linkSources = tableDependencyItem.LinkSources;
            List<Data.BlockData> linkBlocks = new List<BlockData>();

            if (!ConfigValidHelper.Instance.CheckTableDependencyItemConfig(tableDependencyItem, linkSources, keyParams, _template))
            {
                return;
            }
            linkSources.ForEach(x => { linkBlocks.Add(BlockDataFactory.Instance.FindBlockData(x.BlockId, _template, false)); });

            BlockType sourceType = linkBlocks.FirstOrDefault().BlockType;

            if (sourceType == BlockType.OneDimen || sourceType == BlockType.FixedOneDimen)
            {
                SetTableDataFromTableSource(tableDependencyItem, table, tableImportData);
            }

            else if (sourceType == BlockType.TwoDimen)
            {
                SetTableDataFromTable2DSource(tableDependencyItem, table, tableImportData);
            }
        }


        /// <summary>
        /// For each template row paired with an import row, locates a source sub-table in a 2D link
        /// block. It then writes each TableId dependency param with the ParamValues entry for the
        /// chosen block id, and writes the TableIndex and TableName params from the sub-table.
        /// </summary>
        private void SetTableDataFromTable2DSource(TableDependencyItem tableDependencyItem, TableParam table, TableInformation tableImportData)
        {
            List<Data.BlockData> linkBlocks = new List<BlockData>();

            List<DependencyParam> dependencyParams = tableDependencyItem.DependencyParams;

            tableDependencyItem.LinkSources.ForEach(x => { linkBlocks.Add(BlockDataFactory.Instance.FindBlockData(x.BlockId, _template, false)); });

            int rowIndex = 0;
            foreach (RowItemParam rowItemParam in table.RowParams)
            {
                rowIndex += 1;
                // Template row n reads import row n. Default rows past the imported ones have no
                // import row to link from.
                if (rowIndex > tableImportData.TableData.Count)
                {
                    break;
                }
                ParamGroupInformation importRowData = tableImportData.TableData[rowIndex - 1];
                if (rowItemParam != null)
                {
                    Data.BlockData sourceBlock;

                    TableParam sourceTable;

                    GetSourceTable(rowItemParam, tableDependencyItem, importRowData, out sourceBlock, out sourceTable);

                    if (sourceBlock != null && sourceTable != null)
                    {
                        // TableId params record which link block supplied the row. A block id with
                        // no configured ParamValue leaves the param unchanged.
                        foreach (var extendParamConfig in dependencyParams.Where(x => x.LinkType == LinkType.TableId).ToList())
                        {
                            var extendParam = rowItemParam.GetParamByParamId(extendParamConfig.ParamId);

                            if (extendParam == null)
                            {
                                continue;
                            }
                            ParamValue paramValue = extendParamConfig.ParamValues.FirstOrDefault(x => x.BlockId == sourceBlock.ID);
                            if (paramValue != null)
                            {
                                extendParam.SetRamValue(paramValue.Value,false);
                            }
                        }
                        // The chosen block's full sub-table list is passed along so that
                        // TableIndex values can be computed from positions in it.
                        SetTableRowDataFromSource2DTable(sourceTable, dependencyParams, rowItemParam, sourceBlock.Table2D.TableParams.ToList());
                    }
                }
            }
        }

        /// <summary>
        /// Chooses the link block and sub-table for one row. Without a TableId param the first link
        /// block is used. With a TableId key param, the first block that
        /// ImportConvertHelper.GetSourceBlock accepts for this import row is used. With a non-key
        /// TableId param, blocks are tried in order and the first that yields a sub-table wins.
        /// Outputs that cannot be resolved stay null.
        /// </summary>
        private void GetSourceTable(RowItemParam rowItemParam, TableDependencyItem tableDependencyItem, ParamGroupInformation importRowData, out BlockData sourceBlock, out TableParam sourceTable)
        {
            List<Data.BlockData> linkBlocks = new List<BlockData>();

            List<DependencyParam> dependencyParams = tableDependencyItem.DependencyParams;

            List<DependencyParam> keyParams = dependencyParams.Where(x => x.IsKeyParam).ToList();

            tableDependencyItem.LinkSources.ForEach(x => { linkBlocks.Add(BlockDataFactory.Instance.FindBlockData(x.BlockId, _template, false)); });

            sourceBlock = null;

            sourceTable = null;

            DependencyParam tableIdKeyParamConfig = dependencyParams.FirstOrDefault(x => x.LinkType == LinkType.TableId);

            if (tableIdKeyParamConfig == null)
            {
                sourceBlock = linkBlocks.FirstOrDefault();
                if (sourceBlock == null)
                {
                    return;
                }
                // Sub-table resolution uses only the key params; the non-key dependency params are
                // written afterwards from the result.
                sourceTable = GetRowSourceFrom2DTable(keyParams, rowItemParam, sourceBlock.Table2D.TableParams.ToList(), importRowData);
            }
            else
            {
                if (tableIdKeyParamConfig.IsKeyParam)
                {
                    sourceBlock = linkBlocks.FirstOrDefault(x => ImportConvertHelper.Instance.GetSourceBlock(importRowData, tableIdKeyParamConfig, x));
                    if (sourceBlock == null)
                    {
                        return;
                    }
                    sourceTable = GetRowSourceFrom2DTable(keyParams, rowItemParam, sourceBlock.Table2D.TableParams.ToList(), importRowData);
                }
                else
                {
                    foreach (Data.BlockData block in linkBlocks)
                    {
                        sourceTable = GetRowSourceFrom2DTable(keyParams, rowItemParam, block.Table2D.TableParams.ToList(), importRowData);

                        if (sourceTable != null)
                        {
                            sourceBlock = block;
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Writes every dependency param the row contains, key params included, from the chosen
        /// sub-table. TableIndex stores the sub-table's position in tables plus StartIndex, or just
        /// StartIndex when the sub-table is not in the list. TableName stores the sub-table's name.
        /// Other link types are left alone.
        /// </summary>
        private void SetTableRowDataFromSource2DTable(TableParam sourceTable, List<DependencyParam> dependencyParams, RowItemParam rowItemParam, List<TableParam> tables)
        {
            if (sourceTable == null || dependencyParams == null || rowItemParam == null)
            {
                return;
            }

            foreach (DependencyParam dependencyParam in dependencyParams)
            {
                if (dependencyParam != null)
                {
                    ParamBase currentParam = rowItemParam.GetParamByParamId(dependencyParam.ParamId);

                    if (currentParam == null)
                    {
                        continue;
                    }
                    if (dependencyParam.LinkType == LinkType.TableIndex)
                    {
                        // Example: a sub-table at position 1 with StartIndex 1 gives "2".
                        int index = tables.IndexOf(sourceTable) == -1 ? dependencyParam.StartIndex : tables.IndexOf(sourceTable) + dependencyParam.StartIndex;
                        currentParam.SetRamValue(index.ToString(),false);
                    }

                    else if (dependencyParam.LinkType == LinkType.TableName)
                    {
                        currentParam.SetRamValue(sourceTable.Name,false);
                    }
                }
            }
        }

        /// <summary>
        /// Resolves a sub-table from the key params. A TableIndex key reads the index from the
        /// template row's own value. A TableName key then replaces that result with the sub-table
        /// whose Name equals the import row's name value, which is null when no name matches. If
        /// the import row lacks the name param, the index result stands.
        /// </summary>
        private TableParam GetRowSourceFrom2DTable(List<DependencyParam> keyParams, RowItemParam rowItemParam, List<TableParam> tables, ParamGroupInformation paramGroup)
        {
            if (keyParams == null || rowItemParam == null || tables == null || paramGroup == null)
            {
                return null;
            }

            DependencyParam indexKeyParams = keyParams.FirstOrDefault(x => x.LinkType == LinkType.TableIndex);

            DependencyParam tableNameConfig = keyParams.FirstOrDefault(x => x.LinkType == LinkType.TableName);

            TableParam sourceTable = null;
            if (indexKeyParams != null)
            {
                // The index comes from the template row's own value, already written by the row
                // import, minus StartIndex. A value of "3" with StartIndex 1 selects tables[2].
                // A value below StartIndex, such as a default 0, selects none.
                int index = Convert.ToInt32(rowItemParam.GetParamByParamId(indexKeyParams.ParamId).Value) - indexKeyParams.StartIndex;

                if (index >= 0 && index < tables.Count)
                {
                    sourceTable = tables[index];
                }
            }

            if (tableNameConfig != null)
            {
                ParamInformation importName = paramGroup.ParamsData.FirstOrDefault(x => x.Id == tableNameConfig.ParamId);

                if (importName == null)
                {
                    return sourceTable;
                }
                sourceTable = tables.FirstOrDefault(x => x.Name == importName.Value);
            }

            return sourceTable;
        }

        /// <summary>
        /// The 1D counterpart of SetTableDataFromTable2DSource. For each paired row it locates a
        /// source row in a 1D link block, writes the TableId params from ParamValues, then writes
        /// the RowIndex and ParamValue params using that block's LinkSource.
        /// </summary>
        private void SetTableDataFromTableSource(TableDependencyItem tableDependencyItem, TableParam table, TableInformation tableImportData)
        {
            List<DependencyParam> dependencyParams = tableDependencyItem.DependencyParams;

            List<LinkSource> linkSources = tableDependencyItem.LinkSources;

            List<Data.BlockData> linkBlocks = new List<BlockData>();

            linkSources.ForEach(x => { linkBlocks.Add(BlockDataFactory.Instance.FindBlockData(x.BlockId, _template, false)); });

            int rowIndex = 0;
            foreach (RowItemParam rowItemParam in table.RowParams)
            {
                rowIndex += 1;

                // Default rows past the imported ones have no import row to link from.
                if (rowIndex > tableImportData.TableData.Count)
                {
                    break;
                }
                ParamGroupInformation importRowData = tableImportData.TableData[rowIndex - 1];

                if (rowItemParam != null)
                {
                    Data.BlockData sourceBlock;

                    RowItemParam sourceRow;

                    GetSourceRow(tableDependencyItem, importRowData, rowItemParam, out sourceBlock, out sourceRow);

                    if (sourceBlock != null && sourceRow != null)
                    {
                        foreach (var extendParamConfig in dependencyParams.Where(x => x.LinkType == LinkType.TableId).ToList())
                        {
                            var extendParam = rowItemParam.GetParamByParamId(extendParamConfig.ParamId);

                            if (extendParam == null)
                            {
                                continue;
                            }
                            ParamValue paramValue = extendParamConfig.ParamValues.FirstOrDefault(x => x.BlockId == sourceBlock.ID);

                            if (paramValue != null)
                            {
                                extendParam.SetRamValue(paramValue.Value,false);
                            }
                        }
                        // The LinkSource matching the chosen block supplies the LinkParams used
                        // for ParamValue copying. If none matches, SetTableRowDataFromSourceTable
                        // does nothing.
                        LinkSource linkSource = linkSources.FirstOrDefault(x => x.BlockId == sourceBlock.ID);

                        SetTableRowDataFromSourceTable(dependencyParams, rowItemParam, sourceBlock, sourceRow, linkSource);
                    }
                }
            }
        }

        /// <summary>
        /// Uses the same block selection as GetSourceTable, but resolves a row of the block's 1D
        /// template table through GetSourceTableRow instead of a sub-table.
        /// </summary>
        private void GetSourceRow(TableDependencyItem tableDependencyItem, ParamGroupInformation importRowData, RowItemParam rowItemParam, out Data.BlockData sourceBlock, out RowItemParam sourceRow)
        {
            List<Data.BlockData> linkBlocks = new List<BlockData>();

            List<DependencyParam> dependencyParams = tableDependencyItem.DependencyParams;

            var keyParams = dependencyParams.Where(x => x.IsKeyParam).ToList();

            tableDependencyItem.LinkSources.ForEach(x => { linkBlocks.Add(BlockDataFactory.Instance.FindBlockData(x.BlockId, _template, false)); });

            sourceBlock = null;

            sourceRow = null;

            DependencyParam tableIdKeyParamConfig = dependencyParams.FirstOrDefault(x => x.LinkType == LinkType.TableId);

            if (tableIdKeyParamConfig == null)
            {
                sourceBlock = linkBlocks.FirstOrDefault();
                if (sourceBlock == null)
                {
                    return;
                }
                sourceRow = GetSourceTableRow(importRowData, keyParams, rowItemParam, sourceBlock.Table, tableDependencyItem);
            }
            else
            {
                if (tableIdKeyParamConfig.IsKeyParam)
                {
                    sourceBlock = linkBlocks.FirstOrDefault(x => ImportConvertHelper.Instance.GetSourceBlock(importRowData, tableIdKeyParamConfig, x));
                    if (sourceBlock == null)
                    {
                        return;
                    }
                    sourceRow = GetSourceTableRow(importRowData, keyParams, rowItemParam, sourceBlock.Table, tableDependencyItem);
                }
                else
                {
                    foreach (Data.BlockData block in linkBlocks)
                    {
                        sourceRow = GetSourceTableRow(importRowData, keyParams, rowItemParam, block.Table, tableDependencyItem);

                        if (sourceRow != null)
                        {
                            sourceBlock = block;
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Writes the row's dependency params from a source template row. RowIndex stores the
        /// source row's position plus StartIndex, or just StartIndex when the row is not found.
        /// ParamValue copies the UiValue of the source param linked through the LinkParam with the
        /// same LinkIndex.
        /// </summary>
        private void SetTableRowDataFromSourceTable(List<DependencyParam> dependencyParams, RowItemParam rowItemParam, Data.BlockData sourceBlock, RowItemParam sourceRow, LinkSource linkSources)
        {
            if (dependencyParams == null || rowItemParam == null || sourceBlock == null || linkSources == null)
            {
                return;
            }
            foreach (DependencyParam dependencyParam in dependencyParams)
            {
                if (dependencyParam != null)
                {
                    ParamBase currentParam = rowItemParam.GetParamByParamId(dependencyParam.ParamId);

                    if (currentParam == null)
                    {
                        continue;
                    }
                    if (dependencyParam.LinkType == LinkType.RowIndex)
                    {
                        // Example: a source row at position 4 with StartIndex 0 gives "4".
                        int index = sourceBlock.Table.RowParams.IndexOf(sourceRow) == -1 ? dependencyParam.StartIndex : sourceBlock.Table.RowParams.IndexOf(sourceRow) + dependencyParam.StartIndex;
                        currentParam.SetRamValue(index.ToString(),false);
                    }

                    else if (dependencyParam.LinkType == LinkType.ParamValue)
                    {
                        LinkParam linkParam = linkSources.LinkParams.FirstOrDefault(x => x.LinkIndex == dependencyParam.LinkIndex);

                        if (linkParam == null)
                        {
                            continue;
                        }
                        ParamBase sourceTemp = sourceRow.GetParamByParamId(linkParam.ParamId);

                        if (sourceTemp == null)
                        {
                            continue;
                        }
                        // An int-range combo param is switched to the string UI type before the
                        // source text is written into it.
                        if (currentParam.UiType == ParamUiType.UiIntRangesComboxType)
                        {
                            currentParam.SetUiType(ParamUiType.UiStringType);
                        }
                        currentParam.SetUIValueWithoutLink(sourceTemp.UiValue);
                    }
                }
            }
        }

        /// <summary>
        /// Finds the source template row for one target row. A RowIndex key param selects the row
        /// by position, using the target row's own value. Otherwise the key values from the import
        /// row and the linked source param ids go to ImportConvertHelper.GetSourceRow, together
        /// with the LinkParams that have no LinkIndex as filters. Returns null when inputs are
        /// missing or when the item has no LinkSource for the source table's block.
        /// </summary>
        private RowItemParam GetSourceTableRow(ParamGroupInformation paramGroup, List<DependencyParam> keyParams, RowItemParam currentRow, TableParam sourceTable, TableDependencyItem tableDependencyItem)
        {
            if (paramGroup == null || keyParams == null || currentRow == null || tableDependencyItem == null)
            {
                return null;
            }

            // The LinkSource is chosen by the source table's BlockID, so key matching follows
            // whichever link block is being tried.
            LinkSource linkSource = tableDependencyItem.LinkSources.FirstOrDefault(x => x.BlockId == sourceTable.BlockID);

            if (linkSource == null)
            {
                return null;
            }
            RowItemParam sourceRow = null;

            DependencyParam indexKeyParams = keyParams.FirstOrDefault(x => x.LinkType == LinkType.RowIndex);

            if (indexKeyParams != null)
            {
                // This follows the same rule as for sub-tables. Value "3" with StartIndex 1 picks
                // RowParams[2], and a value below StartIndex picks none.
                int index = Convert.ToInt32(currentRow.GetParamByParamId(indexKeyParams.ParamId).Value) - indexKeyParams.StartIndex;

                if (index >= 0 && index < sourceTable.RowParams.Count)
                {
                    sourceRow = sourceTable.RowParams[index];
                }
                return sourceRow;
            }
            else
            {
                var keyParamIds = keyParams.Select(x => x.ParamId);

                List<string> keyValues = paramGroup.ParamsData.Where(x => keyParamIds.Contains(x.Id)).Select(x => x.Value).ToList();

                // The two lists are built independently. keyValues follow the import row's param
                // order, while sourceParamIds follow LinkParams order and include only entries
                // whose LinkIndex matches some key param's LinkIndex.
                List<int> sourceParamIds = linkSource.LinkParams.Where(l => l.LinkIndex.HasValue && keyParams.Exists(p => p.LinkIndex == l.LinkIndex)).Select(x => x.ParamId).ToList();

                List<LinkParam> dicDependency = linkSource.LinkParams.Where(x => !x.LinkIndex.HasValue).ToList();

                sourceRow = ImportConvertHelper.Instance.GetSourceRow(sourceTable, sourceParamIds, keyValues, dicDependency);

                return sourceRow;
            }
        }

    }

}
