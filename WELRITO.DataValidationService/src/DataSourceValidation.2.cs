/*
 * Runs the data-source dependency checks on a loaded file. The constructor scans an assembly for
 * concrete validator types and files them by parameter id or block id. ValidationData then works
 * in three passes. First it handles the configured parameter dependencies, then the table
 * multi-parameter dependencies, both through one shared base validator. Last it calls each
 * discovered validator. All three passes sit inside one try block, so an exception stops any
 * remaining pass.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using WELRITO.BusinessData;
using WELRITO.Data.BusinessData;
using LogBuilder = DotNet.Log4Net.LogBuilder;

namespace WELRITO.DataValidationService
{
    class DataSourceValidation : ValidationBase
    {
        /// <summary>
        /// Validators keyed by ParamId; when two types report the same ParamId, only the first one
        /// found is kept here.
        /// </summary>
        Dictionary<int, DataSourceValidationBase> _paramSourceValidation = new Dictionary<int, DataSourceValidationBase>();
        /// <summary>
        /// Validators keyed by BlockId; the first type found for a block id wins and later ones are
        /// dropped.
        /// </summary>
        Dictionary<int, DataSourceValidationBase> _blockSourceValidation = new Dictionary<int, DataSourceValidationBase>();
        /// <summary>
        /// Base-class instance that handles every config-driven dependency item in ValidationData.
        /// </summary>
        DataSourceValidationBase _commonDataSourceValidation;

        public DataSourceValidation()
        {
            // GetCallingAssembly gives the assembly of the method that called this constructor, so
            // only validator subclasses defined there are discovered.
            var currentAssembly = Assembly.GetCallingAssembly();
            var types = currentAssembly.GetTypes().Where(x => x.IsSubclassOf(typeof(DataSourceValidationBase)));
            types.ToList().ForEach(x=>
                {
                    if (!x.IsAbstract)
                    {
                        // Each type needs a parameterless constructor; if it lacks one, Activator
                        // throws and construction of this class fails.
                        var instance = Activator.CreateInstance(x) as DataSourceValidationBase;
                        // A type with a ParamId not yet registered goes to the parameter map. A
                        // type whose ParamId is already taken but which also has a BlockId falls
                        // through to the block map.
                        if (instance != null && instance.ParamId != null && !_paramSourceValidation.ContainsKey((int)instance.ParamId))
                        {
                            _paramSourceValidation.Add((int)instance.ParamId, instance);
                        }
                        else if (instance != null && instance.BlockId != null)
                        {
                            if (!_blockSourceValidation.ContainsKey((int)instance.BlockId))
                                _blockSourceValidation.Add((int)instance.BlockId, instance);
                        }
                    }
                }
            );
            // Created after the scan and kept apart from both maps, so it is never called in the
            // extended pass.
            _commonDataSourceValidation = new DataSourceValidationBase();
        }

        public override void ValidationData(FileBusinessData data, TemplateBase template)
        {
            try
            {
                #region Regular dependency verification
                // Flattens pages, then groups, then parameters into one list, so each config item
                // can be looked up by Id alone.
                List<ParamInformation> allParam = data.ParamPagesData.SelectMany(p => p.GroupData).SelectMany(m => m.ParamsData).ToList();
                foreach (var paramSourceItem in DataValidationConfigHelper.Instance.Config.ParamDependencyItems)
                {
                    // Only the first parameter with a matching Id is validated.
                    var currentSourceParam = allParam.FirstOrDefault(x => x.Id == paramSourceItem.ParamId);
                    if (currentSourceParam != null)
                    {
                        _commonDataSourceValidation.ValidationDataSource(data, currentSourceParam, paramSourceItem);
                    }
                    else if (paramSourceItem.BlockId != 0)
                    {
                        // When a block id matches both a regular table and a 2D table, the regular
                        // table takes precedence.
                        var currentSourceTable = data.TablesData.FirstOrDefault(x => x.BlockId == paramSourceItem.BlockId);
                        var current2dTable = data.Table2DsData.FirstOrDefault(x => x.BlockId == paramSourceItem.BlockId);
                        if (currentSourceTable != null)
                        {
                            _commonDataSourceValidation.ValidationDataSource(data, currentSourceTable, paramSourceItem);
                        }
                        else if (current2dTable != null)
                        {
                            _commonDataSourceValidation.ValidationDataSource(data, current2dTable, paramSourceItem);
                        }
                    }
                }
                #endregion

                #region Table dependency validation
                // Uses the same precedence as above; items whose block matches neither kind of
                // table are skipped without any report.
                foreach (var tableSourceItem in DataValidationConfigHelper.Instance.Config.TableMultiParamDependencyItems)
                {
                    var currentTable = data.TablesData.FirstOrDefault(x => x.BlockId == tableSourceItem.BlockId);
                    var current2dTable = data.Table2DsData.FirstOrDefault(x => x.BlockId == tableSourceItem.BlockId);
                    if (currentTable != null)
                    {
                        _commonDataSourceValidation.ValidationDataSource(data, currentTable, tableSourceItem);
                    }
                    else if (current2dTable != null)
                    {
                        _commonDataSourceValidation.ValidationDataSource(data, current2dTable, tableSourceItem);
                    }
                }
                #endregion
                
                #region Extended dependency validation
                foreach (var paramSource in _paramSourceValidation)
                {
                    // Parameter-keyed validators get null source and config, so they must find
                    // their own data in the file.
                    paramSource.Value.ValidationDataSource(data, null, null);
                }

                foreach (var blockSource in _blockSourceValidation)
                {
                    // The config item may be null when no table multi-parameter entry uses this
                    // block id.
                    var sourceItem = DataValidationConfigHelper.Instance.Config.TableMultiParamDependencyItems.FirstOrDefault(x => x.BlockId == blockSource.Key);
                    blockSource.Value.ValidationDataSource(data, null, sourceItem);
                }
                #endregion
            }
            catch (Exception ex)
            {
                // The exception is only logged and not rethrown, so the caller sees a normal
                // return with partial validation.
                LogBuilder.Logger.Error(string.Format("ValidationData Error :{0}:{1}", ex.Message, ex.StackTrace));
            }
        }
    }
}
