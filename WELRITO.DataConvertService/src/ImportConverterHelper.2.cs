/*
 * Finds every non-abstract ImportConvertBase subclass with a parameterless constructor by
 * reflection, creates one instance of each, and runs them all over imported file data.
 * DataImportConvert first clears the HadImportToTemplate flags on the data each converter targets.
 * It then runs each converter, after first running the converters named by its DependencyItems.
 * The flags stop a parameter or table from being converted twice, even when one converter is
 * reached both as a dependency and from the main loop. Finally, the template counterpart of every
 * file parameter is passed to LinkService in one batch.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using WELRITO.BusinessData;
using WELRITO.Data.BusinessData;
using WELRITO.Link.Services;

namespace WELRITO.DataConvertService
{
    public class ImportConverterHelper
    {
        #region Constructor

        private ImportConverterHelper()
        {
            // The types come from the assembly returned by Assembly.GetCallingAssembly. A type
            // whose instance cannot be created as ImportConvertBase is skipped.
            var executingAssembly = Assembly.GetCallingAssembly();

            var types =
                executingAssembly.GetTypes()
                                 .Where(x => x.IsSubclassOf(typeof(ImportConvertBase)))
                                 .Where(x => !x.IsAbstract && x.GetConstructors().Any(p => !p.GetParameters().Any()));

            foreach (var type in types)
            {
                var convert = Activator.CreateInstance(type) as ImportConvertBase;
                if (convert != null)
                {
                    _converters.Add(convert);
                }
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Double-checked locking, so the reflection scan in the constructor runs only once per
        /// process.
        /// </summary>
        public static ImportConverterHelper Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_thisLock)
                    {
                        if (_instance == null)
                        {
                            _instance = new ImportConverterHelper();
                        }
                    }
                }
                return _instance;
            }
        }

        private readonly List<ImportConvertBase> _converters = new List<ImportConvertBase>();

        #endregion

        #region Methods

        /// <summary>
        /// The flags must be reset first; otherwise data left flagged by an earlier import would be
        /// skipped by every converter.
        /// </summary>
        public void DataImportConvert(FileBusinessData fileData, TemplateBase template)
        {
            ReSetDataImportState(fileData);
            foreach (var converter in _converters)
            {
                ImportData(fileData, template, converter);
            }

            // With no parameters, the method returns before LinkService is called. Otherwise the
            // array keeps the order of AllParams: the third file parameter maps to paramArray[2].
            var formatParams = fileData.AllParams.ToList();
            if (!formatParams.Any())
            {
                return;
            }

            var paramArray = new ParamBase[formatParams.Count];
            var index = 0;
            formatParams.ForEach(p => paramArray[index++] = template.GetParamBase(p.Id,false));

            LinkService.Instance.ApplyTemplateParamBaseChanges(template, paramArray);
        }

        /// <summary>
        /// A converter with a BlockId converts the block's table and 2D table. A converter with
        /// only ParamIds converts loose parameters. A converter with neither does nothing itself,
        /// though its dependencies still run.
        /// </summary>
        private void ImportData(FileBusinessData fileData, TemplateBase template, ImportConvertBase converter)
        {
            IEnumerable<ImportConvertBase> converterer = null;
            // Matches from every dependency item are collected, so the converters for all items in
            // DependencyItems run first.
            foreach (var dependencyItem in converter.DependencyItems)
            {
                // A ParamId dependency matches any converter whose ParamIds contain that id.
                if (dependencyItem.ParamId != null)
                {
                    converterer =
                        (converterer ?? Enumerable.Empty<ImportConvertBase>()).Concat(_converters.Where(
                            p => p.ParamIds != null && p.ParamIds.Contains(dependencyItem.ParamId.Value)));
                }
                else if (dependencyItem.BlockId != null)
                {
                    // A BlockId dependency matches only whole-block converters, meaning the same
                    // block with no or empty ParamIds.
                    converterer =
                        (converterer ?? Enumerable.Empty<ImportConvertBase>()).Concat(_converters.Where(
                            p =>
                            p.BlockId.HasValue && (p.ParamIds == null || !p.ParamIds.Any()) &&
                            p.BlockId == dependencyItem.BlockId));
                }
            }

            if (converterer != null)
            {
                // The Concat chain is lazy, so it is built into an array once before the recursive
                // calls.
                var enumerable = converterer as ImportConvertBase[] ?? converterer.ToArray();
                if (enumerable.Any())
                {
                    foreach (var importConvertBase in enumerable)
                    {
                        ImportData(fileData, template, importConvertBase);
                    }
                }
            }

            if (converter.BlockId != null)
            {
                var blockData = fileData.TablesData.FirstOrDefault(p => p.BlockId == converter.BlockId.Value);
                if (blockData != null)
                {
                    ConvertTableData(fileData, template, blockData, converter);
                }

                var block2DData = fileData.Table2DsData.FirstOrDefault(p => p.BlockId == converter.BlockId.Value);
                if (block2DData != null)
                {
                    ConvertTable2dData(fileData, template, block2DData, converter);
                }
            }
            else if (converter.ParamIds != null && converter.ParamIds.Any())
            {
                ConvertCommonParamData(fileData, template, converter);
            }
        }

        /// <summary>
        /// The converter runs if at least one of its parameters is still unflagged, and then
        /// receives all of them. Example: with ParamIds {1, 2}, parameter 1 already flagged and 2
        /// not, both are passed and both end up flagged.
        /// </summary>
        private void ConvertCommonParamData(FileBusinessData fileData, TemplateBase template, ImportConvertBase converter)
        {
            if (converter.ParamIds == null || !converter.ParamIds.Any())
            {
                return;
            }

            // Matching is done against AllParams of the file data, not against any table.
            var sourceParams = fileData.AllParams.Where(p => converter.ParamIds.Contains(p.Id)).ToList();
            if (!sourceParams.Any() || !sourceParams.Exists(p => !p.HadImportToTemplate))
            {
                return;
            }

            converter.ImportConvert(sourceParams, fileData, template);
            sourceParams.ForEach(p => p.HadImportToTemplate = true);
        }

        /// <summary>
        /// A whole-table converter runs once per table, guarded by the table's own flag. A
        /// parameter converter runs when any matching attached or column-header parameter is
        /// unflagged, and it receives the whole table.
        /// </summary>
        private void ConvertTableData(FileBusinessData fileData, TemplateBase template, TableInformation sourceTable, ImportConvertBase converter)
        {
            if (converter.ParamIds == null || !converter.ParamIds.Any())
            {
                if (!sourceTable.HadImportToTemplate)
                {
                    converter.ImportConvert(sourceTable, fileData, template);
                    sourceTable.HadImportToTemplate = true;
                }
                return;
            }

            var sourceParams =
                sourceTable.AttachParamInformations.Where(p => converter.ParamIds.Contains(p.Id))
                           .Where(p => !p.HadImportToTemplate)
                           .ToList();
            var headerParmas =
                sourceTable.TableColumnHeader.ParamsData.Where(p => converter.ParamIds.Contains(p.Id))
                           .Where(p => !p.HadImportToTemplate)
                           .ToList();

            if (!sourceParams.Any() && !headerParmas.Any())
            {
                return;
            }

            // Only the parameters that were unflagged before the call are flagged afterward.
            converter.ImportConvert(sourceTable, fileData, template);
            sourceParams.ForEach(p => p.HadImportToTemplate = true);
            headerParmas.ForEach(p => p.HadImportToTemplate = true);
        }

        /// <summary>
        /// This follows the same two modes as ConvertTableData. For parameter converters, however,
        /// only the first table in TablesData is checked for unflagged parameters, while the
        /// converter receives the whole 2D table.
        /// </summary>
        private void ConvertTable2dData(FileBusinessData fileData, TemplateBase template, Table2DInformation sourceTable2D, ImportConvertBase converter)
        {
            if (converter.ParamIds == null || !converter.ParamIds.Any())
            {
                if (!sourceTable2D.HadImportToTemplate)
                {
                    converter.ImportConvert(sourceTable2D, fileData, template);
                    sourceTable2D.HadImportToTemplate = true;
                }
                return;
            }

            // Without inner tables there are no parameters to check, so a parameter converter does
            // not run.
            if (sourceTable2D.TablesData == null || !sourceTable2D.TablesData.Any())
            {
                return;
            }

            var sourceTable = sourceTable2D.TablesData.FirstOrDefault();
            var sourceParams =
                sourceTable.AttachParamInformations.Where(p => converter.ParamIds.Contains(p.Id))
                           .Where(p => !p.HadImportToTemplate)
                           .ToList();
            var headerParmas =
                sourceTable.TableColumnHeader.ParamsData.Where(p => converter.ParamIds.Contains(p.Id))
                           .Where(p => !p.HadImportToTemplate)
                           .ToList();

            if (!sourceParams.Any() && !headerParmas.Any())
            {
                return;
            }

            converter.ImportConvert(sourceTable2D, fileData, template);
            sourceParams.ForEach(p => p.HadImportToTemplate = true);
            headerParmas.ForEach(p => p.HadImportToTemplate = true);
        }

        /// <summary>
        /// Which flags are cleared depends on the converter's shape. Block-only converters clear
        /// the flags of the block's table and 2D table. Parameter-only converters clear matching
        /// parameters in AllParams. Converters with both clear matching parameters in the block's
        /// table and in the first table of its 2D table.
        /// </summary>
        private void ReSetDataImportState(FileBusinessData fileData)
        {
            var allParams = fileData.AllParams;
            var tables = fileData.TablesData;
            var table2Ds = fileData.Table2DsData;
            foreach (var converter in _converters)
            {
                if (converter.ParamIds == null || !converter.ParamIds.Any())
                {
                    if (converter.BlockId != null)
                    {
                        var table = tables.FirstOrDefault(p => p.BlockId == converter.BlockId);
                        if (table != null)
                        {
                            table.HadImportToTemplate = false;
                        }
                        var table2D = table2Ds.FirstOrDefault(p => p.BlockId == converter.BlockId);
                        if (table2D != null)
                        {
                            table2D.HadImportToTemplate = false;
                        }
                    }
                }
                else if (converter.BlockId == null)
                {
                    var toReSetParams =
                        allParams.Where(
                            p =>
                            converter.ParamIds.Contains(p.Id)).ToList();
                    toReSetParams.ForEach(p => p.HadImportToTemplate = false);
                }
                else
                {
                    var toReSetTable = tables.FirstOrDefault(p => p.BlockId == converter.BlockId);
                    if (toReSetTable != null)
                    {
                        ReSetDataImportState(toReSetTable, converter);
                    }
                    var toReSetTable2D = table2Ds.FirstOrDefault(p => p.BlockId == converter.BlockId);
                    // The 2D table's own flag is left alone here; only the parameters of its first
                    // inner table are reset.
                    if (toReSetTable2D != null && toReSetTable2D.TablesData != null && toReSetTable2D.TablesData.Any())
                    {
                        toReSetTable = toReSetTable2D.TablesData.FirstOrDefault();
                        ReSetDataImportState(toReSetTable, converter);
                    }
                }

            }
        }

        /// <summary>
        /// It is only reached for converters with non-empty ParamIds. It tolerates a null table, a
        /// null parameter list or a null column header.
        /// </summary>
        private void ReSetDataImportState(TableInformation table, ImportConvertBase converter)
        {
            if (table == null)
            {
                return;
            }

            if (table.AttachParamInformations != null)
            {
                var sourceParams =
                    table.AttachParamInformations.Where(p => converter.ParamIds.Contains(p.Id)).ToList();
                sourceParams.ForEach(p => p.HadImportToTemplate = false);
            }

            if (table.TableColumnHeader != null && table.TableColumnHeader.ParamsData != null)
            {
                var headerParmas =
                    table.TableColumnHeader.ParamsData.Where(p => converter.ParamIds.Contains(p.Id)).ToList();
                headerParmas.ForEach(p => p.HadImportToTemplate = false);
            }
        }

        #endregion

        #region Fields

        private static ImportConverterHelper _instance = null;

        private static readonly object _thisLock = new object();

        #endregion
    }
}
