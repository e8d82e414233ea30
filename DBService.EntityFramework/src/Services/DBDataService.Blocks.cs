/*
 * Runs block-centred queries and edits for the partial data service. It mixes direct reads of the
 * entity context _entities with the cached Blocks, Files, BlockFolders and Products lists, and
 * some of those caches are loaded only when first used. Lookups walk link tables to move between
 * blocks, files, parameters and folders, and they return null or empty results when a link is
 * missing. LoadDimensionConfigs rebuilds DimenLinkTable, which IsExitDimenRelation then reads, so
 * that check finds nothing until a load has run. SwitchSqlSource replaces _entities with a context
 * over another database file, and AddBlock saves a block with its parameters and notes before
 * adding a copy to the Blocks cache.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DBService.DBData;
using DBService.Entities;
using DBService.Common;
using System.Data.Objects;
using System.Data.EntityClient;
using System.Data.SqlClient;
using System.Data.Entity;
using LogBuilder = DotNet.Log4Net.LogBuilder;

namespace DBService.Services
{
    public partial class DBDataService : DBCoreData
    {
        /// <summary>
        /// Collects every block_id in the file-block link table and returns null if any block id
        /// occurs in more than one link, otherwise the full list. For example, ids 3, 5, 3 give
        /// null, while 3, 5, 7 give [3, 5, 7]. The query is deferred, so each loop step queries the
        /// link table again.
        /// </summary>
        public List<int> GetHasExistInFileBlockIdList()
        {
            var frombloks = from x in this._entities.FileBlockLinkEntities select x.block_id;
            foreach (int blockid in frombloks)
            {
                var removes = from x in frombloks where x == blockid select x;
                if (removes.Count() > 1)
                    return null;
            }
            return frombloks.ToList();
        }

        public DBFile GetFileByBlockId(int blockId)
        {
            // Blocks is filled lazily on first use, and FindBlock reads only that cache, so
            // without this load an empty cache would make every lookup return null.
            if (!Blocks.Any()) LazyLoadBlocks();
            var currentBlock = this.FindBlock(blockId);
            if (currentBlock == null) return null;

            // The link row connects the block's BlockId key to a file_id, and when a block has
            // several links only the first one found is used.
            var entityFileBlockLink = _entities.FileBlockLinkEntities.FirstOrDefault(x => x.block_id == currentBlock.BlockId);
            if (entityFileBlockLink == null) return null;
            if (!Files.Any()) LoadFiles();
            // The file is matched in the Files cache by FileId, which is loaded just above if
            // empty, and null comes back when no cached file has that key.
            return Files.FirstOrDefault(x => x.FileId == entityFileBlockLink.file_id);
        }

        /// <summary>
        /// acquire block attribute by parameter key
        /// </summary>
        /// <param name="paramId">parameter key</param>
        /// <returns></returns>
        public DBBlock GetBlockByParamId(int paramId)
        {
            // Takes two hops: the parameter row found by its id supplies param_id, which selects
            // the block-param link, whose block_id is then matched in the Blocks cache. Blocks is
            // not loaded here, so an empty cache yields null.
            var paramEntity = _entities.ParamEntities.FirstOrDefault(x => x.id == paramId);
            if (paramEntity == null) return null;
            var paramDorpId = paramEntity.param_id;
            var entityBlock = _entities.BlockParamLinkEntities.FirstOrDefault(x => x.param_id == paramDorpId);
            if (entityBlock == null) return null;
            return Blocks.FirstOrDefault(x => x.BlockId == entityBlock.block_id);
        }
        /// <summary>
        /// Find DBBlock by block id.
        /// </summary>
        /// <param name="blockId"></param>
        /// <returns>The first(or default) specified block.</returns>
        public DBBlock FindBlock(int blockId)
        {
            DBBlock result = null;
            // On a hit the caller gets a new DBBlock built from the cached one rather than the
            // cached instance itself, and a miss returns null.
            DBBlock lotusblockInCache = Blocks.FirstOrDefault(x => x.BlockId == blockId);
            if (lotusblockInCache == null) return result;
            result = new DBBlock(lotusblockInCache);
            return result;
        }
        /// <summary>
        /// Find DBFile by file id.
        /// </summary>
        /// <param name="fileId"></param>
        /// <returns>The first(or default) specified file.</returns>
        public DBFile FindeFile(int fileId)
        {
            DBFile file = null;
            // Matches on Id and returns the cached instance itself, or null when no file has that
            // Id.
            foreach (var f in Files)
            {
                if (f.Id == fileId)
                {
                    file = f;
                    break;
                }
            }
            return file;
        }
        /// <summary>
        /// For the files whose id is in idList, builds a flat list of nodes. Each block linked to a
        /// folder becomes a Block node under that folder, and the folder chain above it is walked
        /// up to the root, with each folder added once as a Folder node that points at its parent.
        /// </summary>
        public List<FolderBlockStructure> GetFolderBlockStructures(List<int> idList)
        {
            var FolderBlockStructures = new List<FolderBlockStructure>();
            // x.File.id is matched against idList, so idList holds file ids, not block ids.
            var blocks = _entities.FileBlockLinkEntities.Where(x => idList.Contains(x.File.id)).Select(y => y.Block).ToList();
            var  blockIds = blocks.Select(x => x.block_id).ToList();

            var BlockFolderLinks = _entities.BlockFolderLinkEntities.Where(x => blockIds.Contains(x.block_id)).ToList();
            if (!BlockFolders.Any())
            {
                LoadBlockFolders();
            }
            var folders = new List<DBFolder>(BlockFolders.ToList());
            foreach (var entityBlockFolderLink in BlockFolderLinks)
            {
                var block = blocks.FirstOrDefault(x => x.block_id == entityBlockFolderLink.block_id);

                var currentFolder = folders.FirstOrDefault(x => x.FolderId == entityBlockFolderLink.folder_id);
                // If any link refers to a block outside this set or a folder missing from the
                // cache, the whole result is dropped and an empty list is returned, not a partial
                // tree.
                if (block == null || currentFolder == null) return new List<FolderBlockStructure>();
                var structure = new FolderBlockStructure(block.id, block.alias_en, block.alias_cn, currentFolder.FolderId, FolderBlockStructure.StructureType.Block);
                FolderBlockStructures.Add(structure);

                // Example: a block sits under folder C, C is under B, and B is a root. The nodes
                // are Block(parent C), C(parent B) and B(parent null). A second block under C adds
                // only its own node, since C and B are already present by ID.
                while (true)
                {
                    var parentFolder = FindParentFolder(currentFolder, folders);
                    if (parentFolder == null)
                    {
                        structure = new FolderBlockStructure(currentFolder.FolderId, currentFolder.Name, null, FolderBlockStructure.StructureType.Folder);
                        if (!FolderBlockStructures.Any(x => x.ID == structure.ID)) FolderBlockStructures.Add(structure);
                        break;
                    }
                    structure = new FolderBlockStructure(currentFolder.FolderId, currentFolder.Name, parentFolder.FolderId, FolderBlockStructure.StructureType.Folder);
                    if (!FolderBlockStructures.Any(x => x.ID == structure.ID)) FolderBlockStructures.Add(structure);
                    currentFolder = parentFolder;
                }
            }
            return FolderBlockStructures;
        }
        private DBFolder FindParentFolder(DBFolder folder, List<DBFolder> folders)
        {
            // A root folder's ParentId matches no FolderId, which returns null and ends the upward
            // walk.
            return folders.FirstOrDefault(x => x.FolderId == folder.ParentId);
        }
        public List<UIDBTableTwoDlink> LoadDimensionConfigs()
        {
            // DimenLinkTable is emptied first and refilled only after every row is processed, so
            // an exception leaves it empty while the partial list is still returned.
            DimenLinkTable.Clear();
            var UIDBTableTwoDlinks = new List<UIDBTableTwoDlink>();
            try
            {
                var tables = _entities.TableTwoDLinkDataEntities.Select(c => c);
                if (tables.FirstOrDefault() == null) return UIDBTableTwoDlinks;
                // These locals hide the cached Files and Blocks properties, so the lookups below
                // use raw entity rows by their file_id, block_id and param_id keys.
                var Files = _entities.FileEntities.ToList();
                var Blocks = _entities.BlockEntities.ToList();
                var Params = _entities.ParamEntities.ToList();

                // When link rows exist but any of the three tables is empty, null is returned
                // instead of a list.
                if (!Files.Any() || !Blocks.Any() || !Params.Any()) return null;

                foreach (var node in tables)
                {
                    if (node == null) continue;
                    var newDBTableTwoDlink = DbDataConvert.Convert(node);
                    if (newDBTableTwoDlink == null) continue;
                    var oneDimenFile = Files.FirstOrDefault(x => x.file_id == node.one_dimen_file_id);
                    var twoDimenFile = Files.FirstOrDefault(x => x.file_id == node.two_dimen_file_id);
                    var oneDimenBlock = Blocks.FirstOrDefault(x => x.block_id == node.one_dimen_block_id);
                    var twoDimenBlock = Blocks.FirstOrDefault(x => x.block_id == node.two_dimen_block_id);
                    var oneDimennameparam = Params.FirstOrDefault(x => x.param_id == node.one_dimenname_param_id);
                    // Rows whose files, blocks or name parameter cannot all be resolved are
                    // skipped, and the rest of the load continues.
                    if (oneDimenFile == null || twoDimenFile == null || oneDimenBlock == null || twoDimenBlock == null || oneDimennameparam == null) continue;
                    newDBTableTwoDlink.OneDimenFile = DbDataConvert.Convert(oneDimenFile);
                    newDBTableTwoDlink.TwoDimenFile = DbDataConvert.Convert(twoDimenFile);
                    newDBTableTwoDlink.OneDimenBlock = DbDataConvert.Convert(oneDimenBlock);
                    newDBTableTwoDlink.TwoDimenBlock = DbDataConvert.Convert(twoDimenBlock);
                    newDBTableTwoDlink.OneDimennameparam = DbDataConvert.Convert(oneDimennameparam);
                    var productFileLinkEntity = this._entities.ProductFileLinkEntities.Where(x => x.file_id == newDBTableTwoDlink.TwoDimenFile.FileId).FirstOrDefault();
                    // ProductName takes the product of the first product link for the
                    // two-dimension file; a file with no product link, or a link whose product is
                    // not in Products, leaves ProductName null.
                    var product = productFileLinkEntity == null ? null : Products.FirstOrDefault(x => x.ProductId == productFileLinkEntity.product_id);
                    newDBTableTwoDlink.ProductName = product == null ? null : product.NameEn;
                    UIDBTableTwoDlinks.Add(newDBTableTwoDlink);
                }
                UIDBTableTwoDlinks.ForEach(x => DimenLinkTable.Add(x.DbTableTwoDIDlink));
            }
            catch (Exception ex)
            {
                LogBuilder.Logger.Error(string.Format("LoadDimensionConfigs Error:{0}", ex.ToString()));
            }
            return UIDBTableTwoDlinks;
        }
        /// <summary>
        /// Given a block's entity id, returns the block on the other side of its two-dimension
        /// link, converted from the entity. The lookup here matches the id column, while the link
        /// rows use block_id.
        /// </summary>
        public DBBlock FindRelationBlock(int blockId)
        {
            try
            {
                var blockFind = _entities.BlockEntities.FirstOrDefault(x => x.id == blockId);
                if (blockFind == null) return null;
                BlockEntity entityTargetBlock = null;
                var link = new TableTwoDLinkDataEntity();
                // One-dimension and one-dimension-name blocks find their link by
                // one_dimen_block_id and return the two-dimension side. Two-dimension blocks go
                // the other way, and any other type has no partner.
                switch (blockFind.block_type)
                {
                    case (int)DBBlockType.OneDimen:
                    case (int)DBBlockType.OneDimenname:
                        link = _entities.TableTwoDLinkDataEntities.FirstOrDefault(x => x.one_dimen_block_id == blockFind.block_id);
                        // A block of a linking type with no link row has no partner, so null is
                        // returned.
                        if (link == null) return null;
                        entityTargetBlock = _entities.BlockEntities.FirstOrDefault(x => x.block_id == link.two_dimen_block_id);
                        break;
                    case (int)DBBlockType.TwoDimen:
                        link = _entities.TableTwoDLinkDataEntities.FirstOrDefault(x => x.two_dimen_block_id == blockFind.block_id);
                        if (link == null) return null;
                        entityTargetBlock = _entities.BlockEntities.FirstOrDefault(x => x.block_id == link.one_dimen_block_id);
                        break;
                    case (int)DBBlockType.CountryLanguage:
                    default:
                        entityTargetBlock = null;
                        break;
                }
                return entityTargetBlock == null ? null : DbDataConvert.Convert(entityTargetBlock);
            }
            catch (Exception ex)
            {
                LogBuilder.Logger.Error(string.Format("Error:\n{0}", ex));
                // Unlike LoadDimensionConfigs and AddBlock, which return a value after logging,
                // this method logs the failure and rethrows it to the caller.
                throw;
            }
        }
        public bool IsExitDimenRelation(int blockId)
        {
            // Reads only the in-memory DimenLinkTable, so false is returned until
            // LoadDimensionConfigs has filled it.
            if (this.DimenLinkTable == null || !this.DimenLinkTable.Any()) return false;

            bool isExit = false;
            var node = new DBTableTwoDlink();
            // Two-dimension block ids are checked first, then one-dimension ids, and the result is
            // true if either side matches.
            foreach (var x in DimenLinkTable)
            {
                node = x;
                if (node.TwoDimenBlockId == blockId)
                {
                    isExit = true;
                    break;
                }
            }
            if (isExit)
                return isExit;
            foreach (var x in DimenLinkTable)
            {
                node = x;
                if (node.OneDimenBlockId == blockId)
                {
                    isExit = true;
                    break;
                }
            }
            return isExit;
        }

        /// <summary>
        /// Points the service at another database file. path becomes the data source of a provider
        /// connection string, which is wrapped with the embedded model metadata into an entity
        /// connection string. The cached lists are left as they were.
        /// </summary>
        internal void SwitchSqlSource(string path)
        {
            string PROVIDER_NAME = "System.Data.SqlServerCe.4.0";
            SqlConnectionStringBuilder sqlBuilder = new SqlConnectionStringBuilder();
            sqlBuilder.DataSource = path;

            EntityConnectionStringBuilder entityBuilder = new EntityConnectionStringBuilder();
            entityBuilder.Provider = PROVIDER_NAME;
            entityBuilder.ProviderConnectionString = sqlBuilder.ToString();
            entityBuilder.Metadata = @"res://*/Entities.XMLStudioEntityModel.csdl|res://*/Entities.XMLStudioEntityModel.ssdl|res://*/Entities.XMLStudioEntityModel.msl";
            string connectionString = entityBuilder.ToString();
            _entities = new XMLStudioDataEntities(connectionString);
        }

        /// <summary>
        /// Returns a DBErrorCode value, which is DB_SUCCESSFULLY only after the block, all its
        /// parameters and its notes have been saved.
        /// </summary>
        public int AddBlock(DBBlock block)
        {
            int lotusError;
            try
            {
                var findLotusBlock = from c in _entities.BlockEntities where c.id == block.Id select c;
                // An existing row with the same Id is reported before the zero-Id check.
                if (findLotusBlock.Any()) return DBErrorCode.DB_OBJECT_EXIST;
                if (block.Id == 0) return DBErrorCode.DB_BUSSINESSID_ISZERO;
                var newBlockEntity = DbDataConvert.Convert(block);
                if (newBlockEntity == null) return DBErrorCode.DB_OBJECT_INVALID;
                _entities.BlockEntities.Add(newBlockEntity);
                // The first save gives the entity its generated block_id, which is copied back to
                // block.BlockId before the parameters are linked.
                _entities.SaveChanges();
                block.BlockId = newBlockEntity.block_id;

                // On a null or failing parameter the block and the params already linked to it
                // are deleted again before the error is returned, so a retry can add it anew.
                foreach (var Param in block.Params)
                {
                    if (Param == null) { DeleteBlock(block.Id); return DBErrorCode.DB_OBJECT_INVALID; }
                    var err = AddParam(block.Id, Param);
                    if (err != DBErrorCode.DB_SUCCESSFULLY) { DeleteBlock(block.Id); return err; }
                }
                foreach (var x in block.Notes)
                {
                    DBLinkService.AddBlockNote(block.Id, x);
                }
                _entities.SaveChanges();
                // The cache gets a separate DBBlock filled by CopyBlock, which is added only after
                // the final save succeeds.
                DBBlock dbBlockInCache = new DBBlock();
                dbBlockInCache.CopyBlock(block);
                Blocks.Add(dbBlockInCache);
                lotusError = DBErrorCode.DB_SUCCESSFULLY;
            }
            catch (Exception ex)
            {
                LogBuilder.Logger.Error(string.Format("Error:\n{0}", ex));
                // Any exception, including one from a save, is logged and mapped to
                // DB_UNKNON_EXCEPTION.
                lotusError = DBErrorCode.DB_UNKNON_EXCEPTION;
            }
            return lotusError;
        }
    }
}
