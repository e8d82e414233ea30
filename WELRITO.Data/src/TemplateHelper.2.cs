/*
 * Finds table definitions inside a template's param stores and classifies block ids. A block's
 * kind comes from DataBaseAdapter.FindBlock and is mapped to Common, one-dimensional or
 * two-dimensional. The result is cached on a lazily created singleton, and so is a miss.
 * GetTableDataTemplate uses that kind to choose between searching product files for a
 * one-dimensional TableParam or a Table2dParam, then returns that table's row data template.
 * GetMinimumNumberOfTableRow also relies on the kind before reading the block record. The GetTable
 * overload that takes a ParamBase finds the one-dimensional table nested in a two-dimensional one
 * that holds a given parameter instance.
 */
using System.Collections.Generic;
using System.Linq;
using WELRITO.Data.BusinessData;
using WELRITO.DataBaseService;
using WELRITO.Data.ProductDataService;

namespace WELRITO.Data
{
    public class TemplateHelper
    {
        private static TemplateHelper _instance = null;
        private static object _thisLock = new object();
        public static TemplateHelper Instance
        {
            get
            {
                // Double-checked locking: the outer test avoids the lock once the instance exists,
                // and the inner test stops two threads that both saw null from each creating one.
                if (_instance == null)
                {
                    lock (_thisLock)
                    {
                        if (_instance == null)
                        {
                            _instance = new TemplateHelper();
                        }
                    }
                }
                return _instance;
            }
        }

        /// <summary>
        /// Block kind by block id. A null value records a block that was not found or had an
        /// unmapped type, so that id is not queried again.
        /// </summary>
        readonly Dictionary<int, BlockType?> _blockTypes = new Dictionary<int, BlockType?>();

        private TemplateHelper() { }

        /// <summary>
        /// Flattens the product files of every param store and keeps those with a non-empty Tables
        /// list. It then returns the first table whose BlockID matches, or null.
        /// </summary>
        public TableParam GetTable(TemplateBase template, int blockId)
        {
            var tables = from p in template.ParamStores
                                .SelectMany(p => p.ProductFiles)
                         where p.Tables != null && p.Tables.Any()
                         select p;
            if (tables == null || !tables.Any())
            {
                return null;
            }
            return tables.SelectMany(p => p.Tables).FirstOrDefault(p => p.BlockID == blockId);
        }
        /// <summary>
        /// 获取二维表
        /// </summary>
        /// <param name="template"></param>
        /// <param name="blockId"></param>
        /// <returns></returns>
        public Table2dParam GetTable2d(TemplateBase template, int blockId)
        {
            // Each product file carries at most one Table2D, so this returns the two-dimensional
            // table of the first product file whose Table2D has the requested BlockID.
            var resultt = (from p in template.ParamStores
                        .SelectMany(p => p.ProductFiles)
                          where p.Table2D != null && p.Table2D.BlockID == blockId
                          select p).FirstOrDefault();
            if (resultt == null)
            {
                return null;
            }
            return resultt.Table2D;
        }

        public BlockType? GetBlockType(int blockId)
        {
            // Cached entries are returned directly, including null misses.
            if (_blockTypes.ContainsKey(blockId))
            {
                return _blockTypes[blockId];
            }
            var result = DataBaseAdapter.Instance.FindBlock(blockId);
            if (result == null)
            {
                // Caching the miss as null makes later calls for this id return null without
                // another lookup.
                _blockTypes.Add(blockId, null);
                return null;
            }
            BlockType? type = null;
            // Maps the stored number: 0 gives Common, 1, 3, 4 and 5 give OneDimen, and 2 gives
            // TwoDimen. Any other value stays null and is cached as null. For example, a block
            // stored with type 3 yields OneDimen.
            switch (result.BlockType)
            {
                case 0:
                    type = BlockType.Common;
                    break;
                case 1:
                case 3:
                    type = BlockType.OneDimen;
                    break;
                case 2:
                    type = BlockType.TwoDimen;
                    break;
                case 4:
                    type = BlockType.OneDimen;
                    break;
                case 5:
                    type = BlockType.OneDimen;
                    break;
                default:
                    break;
            }
            _blockTypes.Add(blockId, type);
            return type;
        }
        /// <summary>
        /// Returns null for a null template, for an unknown or Common block, or when the template
        /// has no table for the block.
        /// </summary>
        public RowItemParam GetTableDataTemplate(TemplateBase template, int blockId)
        {
            if (template == null)
            {
                return null;
            }
            //Get BlockInfo
            var blockType = TemplateHelper.Instance.GetBlockType(blockId);
            if (blockType == null || blockType == BlockType.Common)
            {
                //单参数或者没有找到
                return null;
            }
            if (BlockType.OneDimen == blockType)
            {
                //一维表
                var table = TemplateHelper.Instance.GetTable(template, blockId);
                if (table != null)
                {
                    return table.DataTemplate;
                }

            }
            else if (BlockType.TwoDimen == blockType)
            {
                //二维表
                var table = TemplateHelper.Instance.GetTable2d(template, blockId);
                if (table != null)
                {
                    return table.DataTemplate;
                }
            }
            return null;
        }
        /// <summary>
        /// 获取表格的最少数量
        /// </summary>
        /// <param name="blockId"></param>
        /// <returns></returns>
        public int? GetMinimumNumberOfTableRow(int blockId)
        {
            {
                // Only table blocks have a row minimum; Common or unknown blocks return null.
                var blockType = TemplateHelper.Instance.GetBlockType(blockId);
                if (blockType == null || blockType == BlockType.Common)
                {
                    //单参数或者没有找到
                    return null;
                }
                
                // Fetches the block record again, because the cache keeps only the block kind. The
                // result is null if no record is found.
                var block = DataBaseAdapter.Instance.FindBlock(blockId);
                if (block == null)
                {
                    return null;
                }

                return block.DefaultDataCountCps;
            }
        }
        /// <summary>
        /// Locates the one-dimensional table inside a template's two-dimensional table whose
        /// attached data contains this exact parameter instance.
        /// </summary>
        public TableParam GetTable(TemplateBase template, ParamBase pb)
        {
            TableParam tp = null;
            Table2dParam t2p = null;
            var paramstroes = template.FindParamStoresByParamId(pb.Id);

            foreach (var item in paramstroes)
            {
                // Only param stores with exactly two product files are searched. If several of
                // them carry a Table2D, the last one found is used.
                if (item.ProductFiles.Count == 2)
                {
                    foreach (var pf in item.ProductFiles)
                    {
                        if (pf.Table2D != null)
                            t2p = pf.Table2D;
                    }
                }
            }
            if (t2p != null)
            {
                // Matching is by UniqueId rather than Id. The break exits only the inner loop, so
                // a later table with a match replaces an earlier one.
                foreach (var item in t2p.TableParams)
                {
                    foreach (var attachedParam in item.AttachedData)
                    {
                        if (attachedParam.UniqueId == pb.UniqueId)
                        {
                            tp = item;
                            break;
                        }
                    }
                }
            }

            // Null when no two-file store has a Table2D or no nested table holds the parameter.
            return tp;
        }
    }
}
