/*
 * Runs every import converter found by reflection over imported file data, so that each converter
 * copies its part of the file into a template, then hands the file's parameters to the link
 * service. One lazily created instance holds the converter list, built once. Each run first clears
 * the imported flags on the data the converters cover, then visits the converters in discovery
 * order, running each converter's dependencies before it. The imported flags on parameters, tables
 * and 2D tables record what has been converted so far, which keeps fully converted data from being
 * converted again when dependencies reach it a second time.
 */
using WELRITO.BusinessData;
using WELRITO.Data.BusinessData;
using WELRITO.Link.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace WELRITO.DataConvertService
{
    public class ImportConverterHelper
    {
        /// <summary>
        /// Double-checked locking: the inner null test stops two threads that both saw null from
        /// each creating an instance.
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

        /// <summary>
        /// Filled only by the constructor and read afterwards; its order sets the top-level
        /// visiting order and the order in which dependency matches are found.
        /// </summary>
        private List<ImportConvertBase> _converters = new List<ImportConvertBase>();
        private ImportConverterHelper()
        {
            // Only concrete subclasses of ImportConvertBase that have a public constructor without
            // parameters are created; any other type is skipped without notice.
            Assembly callingAssembly = Assembly.GetCallingAssembly();
            foreach (var type in (from x in callingAssembly.GetTypes() where x.IsSubclassOf(typeof(ImportConvertBase)) select x))
            {
                if (type.IsAbstract)
                {
                    continue;
                }

                // GetConstructors lists public instance constructors only, which matches what
                // Activator.CreateInstance(type) needs in order to succeed.
                if (type.GetConstructors().Any(delegate (ConstructorInfo p)
                {
                    return p.GetParameters().Any() == false;
                }))
                {
                    ImportConvertBase converter = Activator.CreateInstance(type) as ImportConvertBase;
                    if (converter != null)
                    {
                        this._converters.Add(converter);
                    }
                }
            }
        }

        /// <summary>
        /// Flags must be cleared before the loop, because a previous run over the same file data
        /// would otherwise leave them set and every check below would skip that data.
        /// </summary>
        public void DataImportConvert(FileBusinessData fileData, TemplateBase template)
        {
            ReSetDataImportState(fileData);
            foreach (ImportConvertBase converter in this._converters)
            {
                ImportData(fileData, template, converter);
            }

            // All file parameters are passed on, not only those a converter touched. Each one is
            // looked up in the template by id, and the array keeps the order of AllParams through
            // the index captured by the delegate. A file without parameters returns before the
            // link service is called.
            List<ParamInformation> allParams = fileData.AllParams.ToList();
            if (!allParams.Any())
            {
                return;
            }
            ParamBase[] paramBaseList = new ParamBase[allParams.Count];
            int i = 0;
            allParams.ForEach(delegate (ParamInformation p)
            {
                paramBaseList[i++] = template.GetParamBase(p.Id, false);
            });
            LinkService.Instance.ApplyTemplateParamBaseChanges(template, paramBaseList);
        }

        /// <summary>
        /// Depth-first: every converter matched by this converter's dependency items runs first,
        /// recursively, then this converter itself. A ParamId is used when present; otherwise a
        /// BlockId matches block-wide converters, those with that BlockId and no ParamIds. Example:
        /// a dependency on ParamId 7 runs each converter whose ParamIds contain 7 before this one.
        /// </summary>
        private void ImportData(FileBusinessData fileData, TemplateBase template, ImportConvertBase converter)
        {
            IEnumerable<ImportConvertBase> childItems = null;


            foreach (DependencyItem dependencyItem in converter.DependencyItems)
            {
                if (dependencyItem.ParamId != null)
                {
                    childItems = (childItems ?? Enumerable.Empty<ImportConvertBase>()).Concat(from p in this._converters
                                 where p.ParamIds != null && p.ParamIds.Contains(dependencyItem.ParamId.Value)
                                 select p);
                }
                else
                {
                    if (dependencyItem.BlockId != null)
                    {
                        childItems = (childItems ?? Enumerable.Empty<ImportConvertBase>()).Concat(from p in this._converters
                                     where p.BlockId != null && (p.ParamIds == null || p.ParamIds.Any() == false) && p.BlockId == dependencyItem.BlockId
                                     select p);
                    }
                }
            }


            if (childItems != null && childItems.Any())
            {
                foreach (ImportConvertBase childItem in childItems)
                {
                    ImportData(fileData, template, childItem);
                }
            }


            // A converter with a BlockId works on the table and on the 2D table of that block,
            // whichever the file holds, possibly both; one without a BlockId works on plain
            // parameters only and does nothing when it lists none.
            if (converter.BlockId != null)
            {
                TableInformation table = fileData.TablesData.FirstOrDefault((TableInformation p) => p.BlockId == converter.BlockId.Value);
                if (table != null)
                {
                    ConvertTableData(fileData, template, table, converter);
                }

                Table2DInformation table2D = fileData.Table2DsData.FirstOrDefault((Table2DInformation p) => p.BlockId == converter.BlockId.Value);
                if (table2D != null)
                {
                    ConvertTable2dData(fileData, template, table2D, converter);
                }
            }
            else
            {
                if (converter.ParamIds != null && converter.ParamIds.Any())
                {
                    ConvertCommonParamData(fileData, template, converter);
                }
            }
        }

        /// <summary>
        /// Runs the converter once when at least one matched parameter is still unimported, passing
        /// all matches, including those already imported, then flags every match. Example: ParamIds
        /// {1, 2} with 1 imported and 2 not gives one call with both, after which both are flagged;
        /// had both been flagged, no call is made.
        /// </summary>
        private void ConvertCommonParamData(FileBusinessData fileData, TemplateBase template, ImportConvertBase converter)
        {
            if (converter.ParamIds == null || converter.ParamIds.Any() == false)
            {
                return;
            }

            List<ParamInformation> allParams = (from p in fileData.AllParams
                                                where converter.ParamIds.Contains(p.Id)
                                                select p).ToList();
            if (!allParams.Any() || allParams.Exists((ParamInformation p) => p.HadImportToTemplate == false) == false)
            {
                return;
            }

            converter.ImportConvert(allParams, fileData, template);
            allParams.ForEach(delegate (ParamInformation p)
            {
                p.HadImportToTemplate = true;
            });
        }

        /// <summary>
        /// A converter without ParamIds converts the whole table once, guarded by the table's own
        /// flag. One with ParamIds still receives the whole table, but runs only while some of its
        /// parameters among the attached or column header parameters are unimported, and then flags
        /// just those unimported matches.
        /// </summary>
        private void ConvertTableData(FileBusinessData fileData, TemplateBase template, TableInformation sourceTable, ImportConvertBase converter)
        {
            if (converter.ParamIds == null || converter.ParamIds.Any() == false)
            {
                if (sourceTable.HadImportToTemplate == false)
                {
                    converter.ImportConvert(sourceTable, fileData, template);
                    sourceTable.HadImportToTemplate = true;
                }
                return;
            }

            List<ParamInformation> attachParamInfor = (from p in sourceTable.AttachParamInformations
                                                       where converter.ParamIds.Contains(p.Id) && p.HadImportToTemplate == false
                                                       select p).ToList();

            List<ParamInformation> columnHeaderParams = (from p in sourceTable.TableColumnHeader.ParamsData
                                                         where converter.ParamIds.Contains(p.Id) && p.HadImportToTemplate == false
                                                         select p).ToList();

            if (!attachParamInfor.Any() && !columnHeaderParams.Any())
            {
                return;
            }

            converter.ImportConvert(sourceTable, fileData, template);
            attachParamInfor.ForEach(delegate (ParamInformation p)
            {
                p.HadImportToTemplate = true;
            });
            columnHeaderParams.ForEach(delegate (ParamInformation p)
            {
                p.HadImportToTemplate = true;
            });
        }

        /// <summary>
        /// Same rules as ConvertTableData, but the parameter check reads only the first inner
        /// table, so parameters of later inner tables never decide whether the converter runs; with
        /// no inner tables a converter with ParamIds is not called.
        /// </summary>
        private void ConvertTable2dData(FileBusinessData fileData, TemplateBase template, Table2DInformation sourceTable2D, ImportConvertBase converter)
        {
            if (converter.ParamIds == null || converter.ParamIds.Any() == false)
            {
                if (sourceTable2D.HadImportToTemplate == false)
                {
                    converter.ImportConvert(sourceTable2D, fileData, template);
                    sourceTable2D.HadImportToTemplate = true;
                }
                return;
            }

            if (sourceTable2D.TablesData == null || sourceTable2D.TablesData.Any() == false)
            {
                return;
            }

            TableInformation table = sourceTable2D.TablesData.FirstOrDefault();
            List<ParamInformation> attachParamInfor = (from p in table.AttachParamInformations
                                                       where converter.ParamIds.Contains(p.Id) && p.HadImportToTemplate == false
                                                       select p).ToList();

            List<ParamInformation> columnHeaderParams = (from p in table.TableColumnHeader.ParamsData
                                                         where converter.ParamIds.Contains(p.Id) && p.HadImportToTemplate == false
                                                         select p).ToList();

            if (!attachParamInfor.Any() && !columnHeaderParams.Any())
            {
                return;
            }

            converter.ImportConvert(sourceTable2D, fileData, template);
            attachParamInfor.ForEach(delegate (ParamInformation p)
            {
                p.HadImportToTemplate = true;
            });
            columnHeaderParams.ForEach(delegate (ParamInformation p)
            {
                p.HadImportToTemplate = true;
            });
        }

        /// <summary>
        /// Clears exactly the flags the conversion methods test, chosen per converter the same way:
        /// table and 2D table flags for block-wide converters, matching file parameters for
        /// converters without a BlockId, and matching attached and column header parameters for
        /// converters with both.
        /// </summary>
        private void ReSetDataImportState(FileBusinessData fileData)
        {
            List<ParamInformation> allFileParams = fileData.AllParams;
            List<TableInformation> fileTables = fileData.TablesData;
            List<Table2DInformation> fileTable2ds = fileData.Table2DsData;


            foreach (ImportConvertBase converter in _converters)
            {

                if (converter.ParamIds == null || converter.ParamIds.Any() == false)
                {
                    if (converter.BlockId != null)
                    {
                        TableInformation table = fileTables.FirstOrDefault(delegate (TableInformation p)
                        {
                            int? pc = p.BlockId;
                            int? blockId = converter.BlockId;
                            // Amounts to equal block ids, since converter.BlockId is known to be
                            // non-null at this point.
                            return (pc.GetValueOrDefault() == blockId.GetValueOrDefault() && pc != null == (blockId != null));
                        });
                        if (table != null)
                        {
                            table.HadImportToTemplate = false;
                        }
                        Table2DInformation table2D = fileTable2ds.FirstOrDefault(delegate (Table2DInformation p)
                        {
                            int? pe = p.BlockId;
                            int? blockId = converter.BlockId;
                            return (pe.GetValueOrDefault() == blockId.GetValueOrDefault() && pe != null == (blockId != null));
                        });
                        if (table2D != null)
                        {
                            table2D.HadImportToTemplate = false;
                        }
                    }
                    continue;
                }

                if (converter.BlockId == null)
                {
                    List<ParamInformation> paramInformations = (from p in allFileParams
                                                                where converter.ParamIds.Contains(p.Id)
                                                                select p).ToList();
                    foreach (ParamInformation item in paramInformations)
                    {
                        item.HadImportToTemplate = false;
                    }
                    continue;
                }

                TableInformation paramTable = fileTables.FirstOrDefault(delegate (TableInformation p)
                {
                    int tableBlockId = p.BlockId;
                    int? blockId = converter.BlockId;
                    return (tableBlockId == blockId.GetValueOrDefault() && blockId != null);
                });
                if (paramTable != null)
                {
                    ReSetDataImportState(paramTable, converter);
                }

                Table2DInformation paramTable2D = fileTable2ds.FirstOrDefault(delegate (Table2DInformation p)
                {
                    int tableBlockId = p.BlockId;
                    int? blockId = converter.BlockId;
                    return (tableBlockId == blockId.GetValueOrDefault() && blockId != null);
                });
                if (paramTable2D != null)
                {
                    // Only the first inner table is reset, matching the single inner table that
                    // ConvertTable2dData checks.
                    if (paramTable2D.TablesData != null && paramTable2D.TablesData.Any())
                    {
                        paramTable = paramTable2D.TablesData.FirstOrDefault();
                        ReSetDataImportState(paramTable, converter);
                    }
                }

            }


        }

        /// <summary>
        /// Unlike the conversion methods, this tolerates null attached parameters or a null column
        /// header; the caller only reaches it with converter.ParamIds non-null and not empty.
        /// </summary>
        private void ReSetDataImportState(TableInformation table, ImportConvertBase converter)
        {
            if (table == null)
            {
                return;
            }
            if (table.AttachParamInformations != null)
            {
                List<ParamInformation> attachParamInfors = (from p in table.AttachParamInformations
                                                            where converter.ParamIds.Contains(p.Id)
                                                            select p).ToList();
                foreach (ParamInformation item in attachParamInfors)
                {
                    item.HadImportToTemplate = false;
                }
            }
            if (table.TableColumnHeader != null && table.TableColumnHeader.ParamsData != null)
            {
                List<ParamInformation> attachParamInfors = (from p in table.TableColumnHeader.ParamsData
                                                            where converter.ParamIds.Contains(p.Id)
                                                            select p).ToList();
                foreach (ParamInformation item in attachParamInfors)
                {
                    item.HadImportToTemplate = false;
                }
            }


        }

        private static ImportConverterHelper _instance = null;
        private static object _thisLock = new object();

    }
}
