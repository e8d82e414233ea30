/*
 * Loads the validation XML from the application base directory into a shared DataValidationConfig
 * and answers lookups over its three lists. The first read of Instance runs the private
 * constructor under a lock, and later reads return the same object, so the file is read once per
 * process and later edits to it are not picked up. If the file is missing or cannot be parsed, the
 * error is only logged and Config keeps an empty object whose lists are null.
 */
using LogBuilder = DotNet.Log4Net.LogBuilder;
using WELRITO.Data.DialService;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

namespace WELRITO.DataValidationService
{
    public class DataValidationConfigHelper
    {
        private const string xmlFilePath = "DataValidationConfig.config";

        public static DataValidationConfigHelper Instance
        {
            get
            {
                lock (_thisLock)
                {
                    if (_instance == null)
                    { 
                        _instance = new DataValidationConfigHelper();
                    }
                }
                return _instance;
            }
        }
        private static DataValidationConfigHelper _instance = null;
        private static object _thisLock = new object();

        private DataValidationConfig _config = new DataValidationConfig();
        private DataValidationConfigHelper()
        {
            string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, xmlFilePath);
            // A missing file is logged here, but the read below still runs; its failure is caught
            // and logged a second time.
            if (!File.Exists(file))
            {
                LogBuilder.Logger.Error(string.Format("Can not find the '{0}' file!", file));
            }
            try
            {
                using (var sr = new StreamReader(file))
                {
                    var serializer = new XmlSerializer(typeof(DataValidationConfig), typeof(DataValidationConfig).GetNestedTypes());
                    _config = serializer.Deserialize(sr) as DataValidationConfig;
                }
            }
            catch (Exception ex)
            {
                LogBuilder.Logger.Error("DataValidationConfigHelper error : " + ex.Message);
            }
        }

        public DataValidationConfig Config
        {
            get { return _config; }
        }

        public ParamDependencyItem GetParamDependencyItemByParamId(int id)
        {
            var item = Config.ParamDependencyItems.FirstOrDefault(p => p.ParamId == id);
            return item;
        }

        public TableDependencyItem GetTableDependencyItemByBlockId(int id)
        {
            var item = Config.TableMultiParamDependencyItems.FirstOrDefault(p => p.BlockId == id);
            return item;
        }

        public List<int> GetAllDialRuleTypeIds()
        {
            // One id per rule item, with duplicates kept.
            var ids = Config.DialRuleItems.Select(x => x.RuleParamId).ToList();
            return ids;
        }

        public List<int> GetAllBasicDialRuleItems()
        {
            // Commands (ParamId 4, BlockId 0), (4, 0) and (5, 12) give [4]: BlockId 0 marks a
            // basic command, and Distinct drops the repeat.
            var ids = Config.DialRuleItems.SelectMany(x => x.DialParams).Where(x => x.BlockId == 0)
                .Select(x => x.ParamId).Distinct().ToList();
            return ids;
        }

        public List<int> GetAllTableDialRuleItems()
        {
            // Same split as above but returns table ids: the same example gives [12].
            var ids = Config.DialRuleItems.SelectMany(x => x.DialParams).Where(x => x.BlockId != 0)
                .Select(x => x.BlockId).Distinct().ToList();
            return ids;
        }

        public DialRuleItem GetDialRuleItem(int id)
        {
            var item = Config.DialRuleItems.FirstOrDefault(x => x.RuleParamId == id);
            return item;
        }

        public DialParam GetDialParam(int id)
        {
            // Takes the first match across all rules in file order, so a ParamId shared by two
            // rules returns the first rule's command.
            var item = Config.DialRuleItems.SelectMany(x => x.DialParams).FirstOrDefault(x => x.ParamId == id);
            return item;
        }

        public DialRuleItem GetParentItemDialRuleItem(int id)
        {
            var item = Config.DialRuleItems.FirstOrDefault(x => x.DialParams.Select(p => p.ParamId).Contains(id));
            return item;
        }

        public List<int> GetAllDependencyParamIds()
        {
            // Negative BlockIds count here as well as 0.
            var ids = Config.ParamDependencyItems.Where(x => x.BlockId <= 0).Select(x => x.ParamId).ToList();
            return ids;
        }

        public List<int> GetAllSourceFromTables()
        {
            var ids1 = Config.TableMultiParamDependencyItems.Select(x => x.BlockId).ToList();
            // Table items with blocks [5, 6] and param items with blocks [0, 6, 7] give 6, 7 and
            // 5, each once.
            var ids2 = Config.ParamDependencyItems.Where(x => x.BlockId != 0).Select(x => x.BlockId).ToList();
            ids2.AddRange(ids1);
            return ids2.Distinct().ToList();
        }

        public List<int> GetAllSourceTables()
        {
            var ids1 = Config.TableMultiParamDependencyItems.SelectMany(x => x.LinkSources).Select(x => x.BlockId).ToList();
            // Each param item with a nonzero BlockId must carry a LinkSource, since its BlockId is
            // read with no null check.
            var ids2 = Config.ParamDependencyItems.Where(x => x.BlockId != 0)
                .Select(x => x.LinkSource).Select(x => x.BlockId).ToList();
            ids2.AddRange(ids1);
            return ids2.Distinct().ToList();
        }
    }
}
