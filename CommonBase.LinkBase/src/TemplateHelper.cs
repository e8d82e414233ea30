/*
 * Looks up table data in a template and block kinds in the database. GetTableDataTemplate ties the
 * parts together: it asks GetBlockType for the block's kind, then searches the template's product
 * files for a one-dimensional table through GetTable or a two-dimensional one through GetTable2d
 * with that block id, and returns its row template. Block kinds are cached per block id in the
 * shared Instance, so the kind lookup reads the database once per block id.
 */
using System.Collections.Generic;
using System.Linq;
using CommonBase.CommonLib;
using DBService.DBData;
using WELRITO.Data.BusinessData;
using WELRITO.Data.ProductDataService;
using WELRITO.DataBaseService;

namespace CommonBase.LinkBase
{
    public class TemplateHelper:InstanceBase<TemplateHelper>
    {
        /// <summary>
        /// Cache of block kinds by block id; a null value records a block that was missing or had
        /// an unmapped code, so it is not looked up again.
        /// </summary>
        private readonly Dictionary<int, BlockType?> _blockTypes = new Dictionary<int, BlockType?>();

        public TableParam GetTable(TemplateBase template, int blockId)
        {
            // Only product files with a non-empty Tables list are kept; if none exist the method
            // returns null, and FirstOrDefault also returns null when no table has the block id.
            var products = template.ParamStores.SelectMany(p => p.ProductFiles).Where(p => p.Tables != null && p.Tables.Any());
            if (products == null || !products.Any())
            {
                return null;
            }
            return products.SelectMany(p => p.Tables).FirstOrDefault(p => p.BlockID == blockId);
        }

        public Table2dParam GetTable2d(TemplateBase template, int blockId)
        {
            ProductFile jsonPath = template.ParamStores.SelectMany(p => p.ProductFiles).FirstOrDefault(p => p.Table2D != null && p.Table2D.BlockID == blockId);
            if (jsonPath == null)
            {
                return null;
            }
            return jsonPath.Table2D;
        }

        public BlockType? GetBlockType(int blockId)
        {
            if (_blockTypes.ContainsKey(blockId))
            {
                return _blockTypes[blockId];
            }
            DBBlock dbBlock = DataBaseAdapter.Instance.FindBlock(blockId);
            if (dbBlock == null)
            {
                _blockTypes.Add(blockId, null);
                return null;
            }
            BlockType? blockType = null;
            // Codes 1, 3, 4 and 5 all map to OneDimen, 2 to TwoDimen and 0 to Common; any other
            // code leaves the kind null, which is cached like a missing block.
            switch (dbBlock.BlockType)
            {
                case 0:
                    blockType = BlockType.Common;
                    break;
                case 1:
                    blockType = BlockType.OneDimen;
                    break;
                case 2:
                    blockType = BlockType.TwoDimen;
                    break;
                case 3:
                    blockType = BlockType.OneDimen;
                    break;
                case 4:
                    blockType = BlockType.OneDimen;
                    break;
                case 5:
                    blockType = BlockType.OneDimen;
                    break;
            }
            _blockTypes.Add(blockId, blockType);
            return blockType;
        }

        public RowItemParam GetTableDataTemplate(TemplateBase template, int blockId)
        {
            if (template == null)
            {
                return null;
            }
            var blockType = InstanceBase<TemplateHelper>.Instance.GetBlockType(blockId);
            if (blockType == BlockType.Common)
            {
                return null;
            }
            if (blockType == BlockType.OneDimen)
            {
                TableParam oneDimen = InstanceBase<TemplateHelper>.Instance.GetTable(template, blockId);
                if (oneDimen != null)
                {
                    return oneDimen.DataTemplate;
                }
            }
            else if (blockType == BlockType.TwoDimen)
            {
                Table2dParam twoDimen = InstanceBase<TemplateHelper>.Instance.GetTable2d(template, blockId);
                if (twoDimen != null)
                {
                    return twoDimen.DataTemplate;
                }
            }
            return null;
        }

        public int? GetMinimumNumberOfTableRow(int blockId)
        {
            BlockType? blockType = InstanceBase<TemplateHelper>.Instance.GetBlockType(blockId);
            // Missing, unknown and Common blocks have no row minimum; otherwise the block is
            // fetched again, because the cache stores only the kind, and its DefaultDataCountCps
            // is returned.
            if (!blockType.HasValue || blockType == BlockType.Common)
            {
                return null;
            }
            DBBlock dbBlock = DataBaseAdapter.Instance.FindBlock(blockId);
            if (dbBlock == null)
            {
                return null;
            }
            return new int?(dbBlock.DefaultDataCountCps);
        }
    }
}
