/*
 * Looks up table data for parameter blocks inside a template, through one lazily created shared
 * instance. GetBlockType asks the database adapter for a block and maps its numeric type to a
 * BlockType. It caches the result per block id, including null for missing or unmapped blocks.
 * GetTableDataTemplate uses that type to choose between the one-dimensional and the
 * two-dimensional table search and returns the matching row template. Table searches walk every
 * product file of every parameter store in the template.
 */
using System.Collections.Generic;
using System.Linq;
using WELRITO.Data.BusinessData;
using WELRITO.Data.ProductDataService;

namespace WELRITO.Data
{
    public class TemplateHelper
    {
        /// <summary>
        /// The outer null test skips the lock once the instance exists. The inner test stops two
        /// threads that both passed the outer test from each building an instance.
        /// </summary>
        public static TemplateHelper Instance
        {
            get
            {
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
        /// Maps block id to its mapped type. A stored null means the block was missing or its type
        /// had no mapping, so the database is not asked about that block again.
        /// </summary>
        private readonly Dictionary<int, BlockType?> _blockTypes = new Dictionary<int, BlockType?>();

        private TemplateHelper()
        {

        }
        public TableParam GetTable(TemplateBase template, int blockId)
        {
            // Only product files with at least one table take part. The first table among them
            // whose BlockID matches is returned, or null if there is none.
            var productFiles = from p in template.ParamStores.SelectMany(p => p.ProductFiles) where p.Tables != null && p.Tables.Any() select p;
            if (productFiles == null || !productFiles.Any())
                return null;
            return productFiles.SelectMany(p => p.Tables).FirstOrDefault(p => p.BlockID == blockId);
        }

        public Table2dParam GetTable2d(TemplateBase template, int blockId)
        {
            // Returns the Table2D of the first product file whose two-dimensional table has this
            // block id.
            ProductFile productFile = template.ParamStores.SelectMany(p => p.ProductFiles).FirstOrDefault(p => p.Table2D != null && p.Table2D.BlockID == blockId);
            if (productFile == null)
                return null;
            return productFile.Table2D;
        }

        public BlockType? GetBlockType(int blockId)
        {
            if (_blockTypes.ContainsKey(blockId))
                return _blockTypes[blockId];
            var dbBlock = WELRITO.DataBaseService.DataBaseAdapter.Instance.FindBlock(blockId);
            if (dbBlock == null)
            {
                _blockTypes.Add(blockId, null);
                return null;
            }
            BlockType? type = null;
            // Several database types collapse to OneDimen: the CPS multiple-table type and the
            // duplex and drone one-dimensional types all map to it. Any other value leaves type
            // null, and that null is cached too.
            switch (dbBlock.BlockType)
            {
                case (int)DBService.Common.EnumsDefine.BlockType.CommonBlock:
                    type = BlockType.Common;
                    break;
                case (int)DBService.Common.EnumsDefine.BlockType.OneDimensionBlock:
                    type = BlockType.OneDimen;
                    break;
                case (int)DBService.Common.EnumsDefine.BlockType.TwoDimensionBlock:
                    type = BlockType.TwoDimen;
                    break;
                case (int)DBService.Common.EnumsDefine.BlockType.OneDimensionBlock_CPSMultipleTable:
                    type = BlockType.OneDimen;
                    break;
                case (int)DBService.Common.EnumsDefine.BlockType.ConventionalDuplexDuplexOneDimensionBlock:
                case (int)DBService.Common.EnumsDefine.BlockType.ConventionalAeroDroneOneDimensionBlock:
                    type = BlockType.OneDimen;
                    break;
            }

            _blockTypes.Add(blockId, type);
            return type;
        }

        public RowItemParam GetTableDataTemplate(TemplateBase template, int blockId)
        {
            if (template == null)
                return null;
            BlockType? blockType = Instance.GetBlockType(blockId);
            // Common blocks and blocks with an unknown type have no row template.
            if (blockType == null || (int)blockType == (int)BlockType.Common)
                return null;
            if ((int)blockType == (int)BlockType.OneDimen)
            {
                TableParam table = Instance.GetTable(template, blockId);
                if (table != null)
                    return table.DataTemplate;
            }
            else if ((int)blockType == (int)BlockType.TwoDimen)
            {
                Table2dParam table2d = Instance.GetTable2d(template, blockId);
                if (table2d != null)
                    return table2d.DataTemplate;
            }
            return null;
        }

        public int? GetMinimumNumberOfTableRow(int blockId)
        {
            BlockType? blockType = Instance.GetBlockType(blockId);
            if (blockType == null || (int)blockType == (int)BlockType.Common)
                return null;
            // The block is fetched again because the type cache keeps only the mapped type, not
            // the database block that holds the default row count.
            var dbBlock = WELRITO.DataBaseService.DataBaseAdapter.Instance.FindBlock(blockId);
            if (dbBlock == null)
                return null;
            return dbBlock.DefaultDataCountCps;
        }

        public TableParam GetTable(TemplateBase template, ParamBase pb)
        {
            TableParam table = null;
            Table2dParam table2d = null;
            foreach (ParamStore store in template.FindParamStoresByParamId(pb.Id))
            {
                // Only stores with exactly two product files are searched. If several of them hold
                // a Table2D, the last one seen is used.
                if (store.ProductFiles.Count == 2)
                    foreach (ProductFile pf in store.ProductFiles)
                        if (pf.Table2D != null)
                            table2d = pf.Table2D;
            }
            if (table2d != null)
            {
                foreach (TableParam tp in table2d.TableParams)
                {
                    foreach (ParamBase p in tp.AttachedData)
                    {
                        if (p.UniqueId == pb.UniqueId)
                        {
                            table = tp;
                            // This break leaves only the inner loop. The scan goes on through
                            // later TableParams, so the last one holding a parameter with the same
                            // UniqueId is returned.
                            break;
                        }
                    }
                }
            }
            return table;
        }

        private static TemplateHelper _instance = null;
        private static object _thisLock = new object();
    }
}
