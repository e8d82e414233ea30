using System.Collections.Generic;
using System.Linq;
using WELRITO.Data;
using WELRITO.Data.BusinessData;

namespace WELRITO.DataManager
{
    /// <summary>
    /// Gives the block data of one block (DBBlock.Id) of a template: the block's basic params, its
    /// one-dimensional table or its two-dimensional table, taken from the product file of the
    /// template that holds the block. The data is the template's own (live) objects unless a copy
    /// is asked for.
    /// </summary>
    public class BlockDataFactory
    {
        private static readonly object _lock = new object();
        private static BlockDataFactory _instance;

        public static BlockDataFactory Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_lock)
                    {
                        if (_instance == null)
                        {
                            _instance = new BlockDataFactory();
                        }
                    }
                }
                return _instance;
            }
        }

        private BlockDataFactory()
        {
        }

        /// <summary>
        /// Returns null when there is no template or the template holds no such block.
        /// isClone gives a deep copy (BlockData.Clone) instead of the template's own data.
        /// </summary>
        public BlockData FindBlockData(int blockId, TemplateBase template, bool isClone = false)
        {
            if (template == null)
            {
                return null;
            }

            var paramStore = template.FindParamStoreByBlock(blockId);
            if (paramStore == null)
            {
                return null;
            }

            var productFile = paramStore.ProductFiles.FirstOrDefault(x => x.IsBlockIn(blockId));
            var dbBlock = productFile?.GetBlocks().FirstOrDefault(x => x.Id == blockId);
            if (BlockData.IsDbBlockNullOrEmpty(dbBlock))
            {
                return null;
            }

            var blockData = new BlockData(dbBlock, () =>
            {
                // Block types as BlockTypeBase counts them: 0 basic, 2 two-dimensional, 1/3/5 one-dimensional.
                if (BlockTypeBase.IsBlockTwoDimen(dbBlock.BlockType))
                {
                    return productFile.Table2D;
                }
                if (BlockTypeBase.IsBlockOneDimen(dbBlock.BlockType))
                {
                    return productFile.Tables.FirstOrDefault(x => x.BlockID == blockId);
                }
                return productFile.Params.Where(x => x.BlockID == blockId).ToList();
            });

            return isClone ? blockData.Clone() : blockData;
        }
    }
}
