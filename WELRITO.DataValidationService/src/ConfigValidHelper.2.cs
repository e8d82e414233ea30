/*
 * Checks, through a lazily created singleton, whether a table dependency item's link configuration
 * is usable before import. The checks run in order, and the first failure logs an error naming the
 * item's BlockId and returns false. They reject an empty link source list, a link source whose
 * block the template does not have, link blocks of mixed block types, and a key TableId parameter
 * with no other parameter beside it. True is returned only when every check passes.
 */
using System.Collections.Generic;
using System.Linq;
using DotNet.Log4Net.LogBuilder;
using WELRITO.DataBaseService;
using WELRITO.DataManager;
using WELRITO.Data.BusinessData;
using DotNet.Language;
using WELRITO.Data;

namespace WELRITO.DataValidationService
{
    public class ConfigValidHelper
    {
        private static ConfigValidHelper _instance = null;
        private static readonly object _thisLock = new object();

        /// <summary>
        /// Double-checked locking: the unlocked null test skips the lock once the instance exists,
        /// and the second test inside the lock stops two threads that both saw null from each
        /// creating an instance.
        /// </summary>
        public static ConfigValidHelper Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_thisLock)
                    {
                        if (_instance == null)
                        {
                            _instance = new ConfigValidHelper();
                        }
                    }
                }

                return _instance;
            }
        }

        private ConfigValidHelper()
        {
        }

        public bool CheckTableDependencyItemConfig(TableDependencyItem tableDependencyItem, 
            List<LinkSource> linkSources, List<DependencyParam> keyParams,
            TemplateBase template)
        {
            if (linkSources == null || !linkSources.Any())
            {
                string msg = string.Format("TableDependencyItem {0} config linkSources is wrong!",
                    tableDependencyItem.BlockId);
                Logger.Error("AppliedImportData Error:" + msg);
                return false;
            }

            List<BlockData> linkBlocks = new List<BlockData>();
            // A source whose block is not found adds null here, and such a config is rejected
            // before BlockType is read.
            linkSources.ForEach(x => linkBlocks.Add(BlockDataFactory.Instance.FindBlockData(x.BlockId,template)));
            if (linkBlocks.Any(x => x == null))
            {
                string msg = string.Format("TableDependencyItem {0} linkSources block is not found!",
                    tableDependencyItem.BlockId);
                Logger.Error("AppliedImportData Error:" + msg);
                return false;
            }
            // All linked blocks must share one BlockType; for example, two sources whose blocks
            // have different types give a distinct count of 2 and fail.
            if (linkBlocks.Select(x => x.BlockType).Distinct().Count() > 1)
            {
                string msg = string.Format("TableDependencyItem {0} linkSources  type is wrong!",
                    tableDependencyItem.BlockId);
                Logger.Error("AppliedImportData Error:" + msg);
                return false;
            }

            // Fails when a key parameter of link type TableId is present but the list holds
            // nothing else; for example, keyParams holding only that parameter has Count 1 and is
            // rejected, while any second parameter lets it pass.
            if (keyParams.FirstOrDefault(x => x.LinkType == LinkType.TableId && x.IsKeyParam) != null
                && keyParams.Count <= 1)
            {
                string msg = string.Format("TableDependencyItem {0} config less condition!",
                    tableDependencyItem.BlockId);
                Logger.Error("AppliedImportData Error:" + msg);
                return false;
            }

            return true;
        }
    }

}
