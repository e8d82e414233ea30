// ====================================================
// Product     : CPS
// Project     : CPS
// File        : DataValidationConfigHelper.cs
// Creation    : 2016-08-31
// Description : 参数依赖集合帮助类
// =====================================================
using DotNet.Log4Net.LogBuilder;
using WELRITO.Data.BusinessData;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

namespace WELRITO.DataValidationService
{
    /// <summary>
    /// Lazily created holder of the validation configuration. The XML file is read once, when
    /// Instance is first used, and all queries then run over that one object.
    /// </summary>
    public class DataValidationConfigHelper
    {
        // xml文件路径
        private const string xmlFilePath = "DataValidationConfig.config";

        #region 内部类和变量
        /// <summary>
        /// 当前配置对象
        /// </summary>
        public static DataValidationConfigHelper Instance
        {
            // Double-checked locking: the null test inside the lock keeps two threads from both
            // running the constructor and reading the file twice.
            get
            {
                if (_instance == null)
                {
                    lock (_thisLock)
                    {
                        if (_instance == null)
                        {
                            _instance = new DataValidationConfigHelper();
                        }
                    }
                }

                return _instance;
            }
        }

        private static DataValidationConfigHelper _instance = null;

        private static object _thisLock = new object();
        #endregion 内部类和变量

        #region 基类变量
        // 验证配置对象
        private DataValidationConfig _config = new DataValidationConfig();
        #endregion 基类变量

        #region 构造函数
        private DataValidationConfigHelper()
        {
            // The file is looked up next to the application base directory, not the current
            // working directory.
            var fullName = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, xmlFilePath);

            // A missing file is only logged. The read below then fails and is caught, so
            // construction still finishes.
            if (!File.Exists(fullName))
            {
                Logger.Error(string.Format("Can not find the '{0}' file!", fullName));
            }

            try
            {
                using (var sr = new StreamReader(fullName))
                {
                    var serializer = new XmlSerializer(typeof(DataValidationConfig), typeof(DataValidationConfig).GetNestedTypes());
                    // Replaces the empty default config only when the whole file deserializes.
                    _config = (DataValidationConfig)serializer.Deserialize(sr);
                }
            }
            catch (Exception e)
            {
                // On any read or parse error the instance keeps the empty DataValidationConfig
                // from the field initializer, with all three lists null, and it is never reloaded.
                Logger.Error("DataValidationConfigHelper error : " + e.Message);
                return;
            }
        }
        #endregion 构造函数

        #region  属性
        /// <summary>
        /// Every caller shares this same object; a change made through it is seen by all later
        /// queries.
        /// </summary>
        public DataValidationConfig Config
        {
            get
            {
                return _config;
            }
        }
        #endregion 属性

        #region  方法

        /// <summary>
        /// First item with this ParamId, or null when there is none.
        /// </summary>
        public ParamDependencyItem GetParamDependencyItemByParamId(int id)
        {
            return Config.ParamDependencyItems.FirstOrDefault(p => p.ParamId == id);
        }


        /// <summary>
        /// First table item with this BlockId, or null.
        /// </summary>
        public TableDependencyItem GetTableDependencyItemByBlockId(int id)
        {
            return Config.TableMultiParamDependencyItems.FirstOrDefault(p => p.BlockId == id);
        }

        /// <summary>
        /// One id per rule, in file order; repeated ids are kept.
        /// </summary>
        public List<int> GetAllDialRuleTypeIds()
        {
            return Config.DialRuleItems.Select(x => x.RuleParamId).ToList();
        }

        /// <summary>
        /// ParamIds of dial parameters with BlockId 0, without repeats. For params (10, block 0),
        /// (10, block 0) and (11, block 5) the result is [10].
        /// </summary>
        public List<int> GetAllBasicDialRuleItems()
        {
            return Config.DialRuleItems.SelectMany(x => x.DialParams)
                .Where(x => x.BlockId == 0).Select(x => x.ParamId).Distinct().ToList();
        }

        /// <summary>
        /// Returns BlockIds, not ParamIds. For the params in the example above the result is [5].
        /// </summary>
        public List<int> GetAllTableDialRuleItems()
        {
            return Config.DialRuleItems.SelectMany(x => x.DialParams)
                .Where(x => x.BlockId != 0).Select(x => x.BlockId).Distinct().ToList();
        }

        public DialRuleItem GetDialRuleItem(int id)
        {
            return Config.DialRuleItems.FirstOrDefault(x => x.RuleParamId == id);
        }

        /// <summary>
        /// Searches every rule and matches on ParamId alone, so a parameter listed in two rules or
        /// blocks returns the first one found.
        /// </summary>
        public DialParam GetDialParam(int id)
        {
            return Config.DialRuleItems.SelectMany(x => x.DialParams).FirstOrDefault(x => x.ParamId == id);
        }

        /// <summary>
        /// Rule whose DialParams contain the given ParamId; the first such rule wins.
        /// </summary>
        public DialRuleItem GetParentItemDialRuleItem(int id)
        {
            return Config.DialRuleItems.FirstOrDefault(x => x.DialParams.Select(p => p.ParamId).Contains(id));
        }

        /// <summary>
        /// Uses BlockId &lt;= 0, so negative block ids count as basic here, while the dial queries
        /// test == 0.
        /// </summary>
        public List<int> GetAllDependencyParamIds()
        {
            return Config.ParamDependencyItems.Where(x => x.BlockId <= 0).Select(x => x.ParamId).ToList();
        }

        /// <summary>
        /// Blocks that depend on others. For table items 869 and parameter items with blocks 0, 5
        /// and 869, the result is [869, 5]; negative BlockIds are included.
        /// </summary>
        public List<int> GetAllSourceFromTables()
        {
            var list = Config.TableMultiParamDependencyItems.Select(x => x.BlockId).ToList();

            list.AddRange(Config.ParamDependencyItems.Where(x => x.BlockId != 0).Select(x => x.BlockId).ToList());

            return list.Distinct().ToList();
        }

        /// <summary>
        /// Blocks that others read from: every LinkSource of the table items, plus the LinkSource
        /// of each parameter item with a non-zero BlockId.
        /// </summary>
        public List<int> GetAllSourceTables()
        {
            var tableList = Config.TableMultiParamDependencyItems
                .SelectMany(x => x.LinkSources).Select(x => x.BlockId).ToList();

            tableList.AddRange(Config.ParamDependencyItems.Where(x => x.BlockId != 0).Select(x => x.LinkSource).Select(x => x.BlockId).ToList());

            return tableList.Distinct().ToList();
        }
        #endregion 方法
    }
}
