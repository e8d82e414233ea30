/*
 * Runs the data-source checks on a file's business data. The constructor scans the calling
 * assembly for concrete subclasses of DataSourceValidationBase and keys each instance by its
 * ParamId or, failing that, by its BlockId. ValidationData first walks the configured parameter
 * and table dependency items through one shared base-class instance. It then runs each registered
 * subclass over the whole data set. Both dictionaries are filled once, during construction, and
 * are only read afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using LogBuilder = DotNet.Log4Net.LogBuilder;
using WELRITO.BusinessData;
using WELRITO.Data.BusinessData;
using WELRITO.DataBaseService;

namespace WELRITO.DataValidationService
{
    class DataSourceValidation : ValidationBase
    {
        /// <summary>
        /// Plain base-class instance used for every configuration-driven item; it is created
        /// separately, after the scan, so it is never one of the registered subclass instances.
        /// </summary>
        private DataSourceValidationBase _commonDataSourceValidation;
        /// <summary>
        /// Registered subclasses keyed by ParamId; the first type found for an id keeps the slot.
        /// </summary>
        Dictionary<int, DataSourceValidationBase> _paramSourceValidation = new Dictionary<int, DataSourceValidationBase>();
        Dictionary<int, DataSourceValidationBase> _blockSourceValidation = new Dictionary<int, DataSourceValidationBase>();

        public DataSourceValidation()
            : base()
        {
            //获取调用方程序集
            Assembly assembly = Assembly.GetCallingAssembly();
            //找到所有“DataSourceValidation”的非抽象实现，并注册到数据源校验集合
            assembly.GetTypes().Where(x => x.IsSubclassOf(typeof(DataSourceValidationBase))).ToList().ForEach(x =>
            {
                //不加载抽象类
                if (!x.IsAbstract)
                {
                    // Each concrete subclass needs a parameterless constructor for this call.
                    var instance = Activator.CreateInstance(x) as DataSourceValidationBase;
                    if (instance != null && instance.ParamId != null)
                    {
                        // A type whose ParamId is already taken is not dropped: it falls through
                        // to the BlockId registration below. A type with both ids set is therefore
                        // registered by parameter when possible and by block otherwise.
                        if (!_paramSourceValidation.ContainsKey(instance.ParamId.Value))
                        {
                            _paramSourceValidation.Add(instance.ParamId.Value, instance);
                            // Returning from the lambda ends only this type's iteration, so the
                            // scan continues with the next type.
                            return;
                        }
                    }

                    if (instance != null && instance.BlockId != null)
                    {
                        if (!_blockSourceValidation.ContainsKey(instance.BlockId.Value))
                        {
                            _blockSourceValidation.Add(instance.BlockId.Value, instance);
                        }
                    }
                }
            });

            _commonDataSourceValidation = new DataSourceValidationBase();
        }

        public override void ValidationData(FileBusinessData data,TemplateBase template)
        {
            // Any exception from here on is logged and ends the whole pass, so items after a
            // failing one are not checked.
            try
            {
                //获取参数列表
                List<ParamInformation> paramList = data.ParamPagesData.SelectMany(p => p.GroupData).SelectMany(m => m.ParamsData).ToList();

                //根据配置文件校验参数
                foreach (var paramSourceItem in DataValidationConfigHelper.Instance.Config.ParamDependencyItems)
                {
                    // The configured parameter is searched across all groups on all pages; when it
                    // exists, the parameter check takes precedence over the item's BlockId.
                    ParamInformation param = paramList.FirstOrDefault(x => x.Id == paramSourceItem.ParamId);
                    //按照参数进行校验
                    if (param != null)
                    {
                        _commonDataSourceValidation.ValidationDataSource(data, param, paramSourceItem);
                        continue;
                    }
                    //按照表格进行校验
                    if (paramSourceItem.BlockId != 0)
                    {
                        // When both a one-dimensional and a 2D table carry the block id, only the
                        // one-dimensional table is checked.
                        TableInformation table = data.TablesData.FirstOrDefault(x => x.BlockId == paramSourceItem.BlockId);
                        Table2DInformation table2D = data.Table2DsData.FirstOrDefault(x => x.BlockId == paramSourceItem.BlockId);
                        if (table != null)
                        {
                            _commonDataSourceValidation.ValidationDataSource(data, table, paramSourceItem);
                            continue;
                        }
                        if (table2D != null)
                        {
                            _commonDataSourceValidation.ValidationDataSource(data, table2D, paramSourceItem);
                            continue;
                        }
                    }
                }

                foreach (var tableSourceItem in DataValidationConfigHelper.Instance.Config.TableMultiParamDependencyItems)
                {
                    TableInformation table = data.TablesData.FirstOrDefault(x => x.BlockId == tableSourceItem.BlockId);
                    Table2DInformation table2D = data.Table2DsData.FirstOrDefault(x => x.BlockId == tableSourceItem.BlockId);
                    if (table != null)
                    {
                        _commonDataSourceValidation.ValidationDataSource(data, table, tableSourceItem);
                        continue;
                    }
                    if (table2D != null)
                    {
                        _commonDataSourceValidation.ValidationDataSource(data, table2D, tableSourceItem);
                        continue;
                    }
                }

                //按照集合独立校验
                foreach (var paramSource in _paramSourceValidation)
                {
                    // Parameter-keyed validators receive only the file data, with no parameter and
                    // no configuration item.
                    paramSource.Value.ValidationDataSource(data,null,null);
                }

                foreach (var blockSource in _blockSourceValidation)
                {
                    // The matching table dependency item is passed along, or null when the
                    // configuration lists none for this block id.
                    TableDependencyItem tableSourceItem =
                        DataValidationConfigHelper.Instance.Config.TableMultiParamDependencyItems.FirstOrDefault(
                            x => x.BlockId == blockSource.Key);

                    blockSource.Value.ValidationDataSource(data, null, tableSourceItem);
                }
            }
            catch (Exception exception)
            {
                // Message and stack trace are logged together; the caller sees no exception.
                LogBuilder.Logger.Error(string.Format("ValidationData Error :{0}:{1}", exception.Message, exception.StackTrace));
            }
        }
    }
}
