/*
 * Loads files, products, their notes and their link indices from the local database into the
 * shared in-memory collections Files and Products, and answers lookups over the in-memory Blocks,
 * Params, Files, DimenLinkTable, UiGroups and LinkRelations. CpsLoadProductFile matches
 * product-file links against both Files and Products and silently drops anything not found, so
 * CpsLoadFiles and CpsLoadProducts must have filled those collections first. The block-folder and
 * configuration lookups query the database directly through _entities rather than the cached
 * collections. Most failures are absorbed: loaders return a LoadResult carrying the exception, and
 * lookups fall back to null, empty or default values.
 */
namespace DBService.Services
{
    using DBService.Common;
    using DBService.DBData;
    using DBService.DBData.LinkRelationOnly;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using XMLStudio.DBService.DAL.Entities;

    public partial class DBDataService : DBCoreData
    {
        /// <summary>
        /// load file's datas from local database
        /// </summary>
        /// <returns></returns>
        private LoadResult CpsLoadFiles()
        {
            DbOperation dbOperation = DbOperation.GetInstance();

            // This query sits outside the try block, so a failure while reading the File table
            // propagates to the caller instead of becoming a failed LoadResult.
            var filesEntity = dbOperation.Query.QueryAllRecords<File>().ToList();

            // An empty File table is reported as a failed load with an empty exception bag, and
            // Files is left as it was rather than cleared.
            if (!filesEntity.Any())
            {
                return new LoadResult
                {
                    IsLoadSuccess = false,
                    ExceptionDetails = new System.Collections.Concurrent.ConcurrentBag<Exception>()
                };
            }

            try
            {
                // Each link and note table is read once in full and then searched in memory for
                // every file, so each file costs a scan of every list.
                var filesFoldersEntity = dbOperation.Query.QueryAllRecords<FileFolderLink>().ToList();
                var productsFilesEntity = dbOperation.Query.QueryAllRecords<ProductFileLink>().ToList();
                var notefileEntity = dbOperation.Query.QueryAllRecords<NoteFile>().ToList();

                // Clearing happens inside the try, so an exception partway through the loop leaves
                // Files holding only the files converted so far.
                Files.Clear();
                foreach (File entityFile in filesEntity)
                {
                    if (entityFile == null) continue;
                    var file = entityFile.CpsConvert();

                    // Only the first folder link for a file is used; without a link, FolderIndex
                    // keeps whatever value CpsConvert gave it.
                    var folderIndex = filesFoldersEntity.FirstOrDefault(x => x.file_id == entityFile.file_id);
                    if (folderIndex != null)
                    {
                        file.FolderIndex = folderIndex.index;
                    }

                    // As with folders, only the first product link supplies ProductIndex, even if
                    // the file is linked to several products.
                    var productIndex = productsFilesEntity.FirstOrDefault(x => x.file_id == entityFile.file_id);
                    if (productIndex != null)
                    {
                        file.ProductIndex = productIndex.index;
                    }

                    var fileNotes = notefileEntity.Where(x => x.file_id == entityFile.file_id);
                    if (fileNotes != null && fileNotes.Count() > 0)
                    {
                        foreach (var fileNote in fileNotes)
                        {
                            // Notes whose conversion returns null are skipped, so a file can end
                            // up with fewer notes than NoteFile rows.
                            var note = DbDataConvert.Convert(fileNote);
                            if (note != null)
                            {
                                file.Notes.Add(note);
                            }
                        }
                    }

                    Files.Add(file);
                }
            }
            catch (Exception ex)
            {
                return new LoadResult
                {
                    IsLoadSuccess = false,
                    ExceptionDetails = new System.Collections.Concurrent.ConcurrentBag<Exception> { ex }
                };
            }

            // A default-constructed LoadResult is the success path, as opposed to the explicit
            // IsLoadSuccess = false of both failure paths.
            return new LoadResult();
        }

        /// <summary>
        /// load products files data from local db
        /// </summary>
        private void CpsLoadProductFile()
        {
            //foreach, clear firtst
            foreach (DBProduct product in Products)
            {
                // Files are removed from every product first so that calling this again does not
                // add the same files twice.
                product.ClearFiles();
            }

            var dbOperation = DbOperation.GetInstance(); 
            // The links are kept in the allProductFileLinks field as well as used here, so it
            // reflects the table as of the last call.
            allProductFileLinks = dbOperation.Query.QueryAllRecords<ProductFileLink>().ToList();

            // Groups whose product_id has no product in Products are skipped entirely.
            var groupsEntity = allProductFileLinks.GroupBy(x => x.product_id);
            foreach (var productFileLinkEntity in groupsEntity)
            {
                //DBProduct 
                var productEntity = Products.FirstOrDefault(x => x.ProductId == productFileLinkEntity.Key);
                if (productEntity != null)
                {
                    //order by entity index
                    var filesEntity = productFileLinkEntity.OrderBy(x => x.index);
                    foreach (var item in filesEntity)
                    {
                        //DBFile
                        var fileEntity = Files.FirstOrDefault(x => x.FileId == item.file_id);
                        if (fileEntity != null)
                        {
                            productEntity.AddFile(fileEntity);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// load products from local db
        /// </summary>
        private LoadResult CpsLoadProducts()
        {
            DbOperation dbOperation = DbOperation.GetInstance();
            var productsEntity = dbOperation.Query.QueryAllRecords<Product>(); // current Model
            var noteProductEntity = dbOperation.Query.QueryAllRecords<NoteProduct>();

            // An empty Product table returns a failed result with an empty exception bag and
            // leaves Products uncleared, mirroring CpsLoadFiles.
            if (productsEntity.FirstOrDefault() == null)
            {
                return new LoadResult
                {
                    IsLoadSuccess = false,
                    ExceptionDetails = new System.Collections.Concurrent.ConcurrentBag<Exception>()
                };
            }
            try
            {
                // Products is cleared inside the try, so an exception in conversion leaves it
                // partly rebuilt.
                Products.Clear();
                foreach (Product entityProduct in productsEntity)
                {
                    if (entityProduct == null) continue;
                    var product = entityProduct.Convert();

                    var productNotes = noteProductEntity.Where(x => x.product_id == entityProduct.product_id);
                    if (productNotes != null && productNotes.Count() > 0)
                    {
                        foreach (var productNote in productNotes)
                        {
                            // As with file notes, null conversions are skipped.
                            var note = DbDataConvert.Convert(productNote);
                            if (note != null)
                            {
                                product.Notes.Add(note);
                            }
                        }
                    }
                    Products.Add(product);
                }
            }
            catch (Exception ex)
            {
                return new LoadResult
                {
                    IsLoadSuccess = false,
                    ExceptionDetails = new System.Collections.Concurrent.ConcurrentBag<Exception> { ex }
                };
            }
            return new LoadResult();
        }

        /// <summary>
        /// load current rcdbversion from local database
        /// </summary>
        private int CpsLoadRcdbVersion()
        {
            // A missing version row yields an empty CurrRcdbVersion and -1; otherwise the stored
            // version is cached and 0 is returned.
            var version = GetCurrentVersion();
            if (version == null)
            {
                CurrRcdbVersion = string.Empty;
                return -1;
            }

            CurrRcdbVersion = version.RcdbVersion;
            return 0;
        }

        /// <summary>
        /// Returns the partner block through DimenLinkTable: one-dimensional and combined blocks
        /// are matched by OneDimenBlockId and yield the TwoDimenBlockId block, two-dimensional
        /// blocks the reverse; for example, two-dimensional block 7 with link {One 3, Two 7} yields
        /// block 3. It returns null for an unknown id, a missing link, another block type, or a
        /// partner absent from Blocks.
        /// </summary>
        public DBBlock CpsFindRelationBlock(int blockId)
        {
            var myBlock = Blocks.FirstOrDefault(x => x.Id == blockId);
            DBTableTwoDlink link = null;
            if (myBlock == null) return null;
            switch (myBlock.BlockType)
            {
                case BlockType.OneDimenBlock:
                case BlockType.BothBlock:
                    link = DimenLinkTable.FirstOrDefault(x => x.OneDimenBlockId == blockId);
                    return link == null ? null : Blocks.FirstOrDefault(x => x.Id == link.TwoDimenBlockId);
                case BlockType.TwoDimenBlock:
                    link = DimenLinkTable.FirstOrDefault(x => x.TwoDimenBlockId == blockId);
                    return link == null ? null : Blocks.FirstOrDefault(x => x.Id == link.OneDimenBlockId);
                default:
                    return null;
            }
        }
        /// <summary>
        /// Returns null for null or empty input and for any exception, which is logged. Because
        /// Dictionary.Add throws on repeated keys, an input such as [4, 4] ends in the catch and
        /// yields null rather than a one-entry map.
        /// </summary>
        public Dictionary<int, DBBlock> CpsGetParentBlock(List<int> paramIds)
        {
            if (paramIds == null || !paramIds.Any()) return null;
            try
            {
                Dictionary<int, DBBlock> results = new Dictionary<int, DBBlock>();
                foreach (int paramId in paramIds)
                {
                    var dbParam = Params.FirstOrDefault(x => x.Id == paramId);

                    // An id with no entry in Params still gets a key, mapped to null, so the
                    // caller can tell which ids failed.
                    if (dbParam == null)
                    {
                        results.Add(paramId, null);
                        continue;
                    }

                    // When a param belongs to several blocks, only the first block in Blocks order
                    // is returned.
                    var dbBlock = Blocks.FirstOrDefault(x => x.Params.Select(p => p.Id).Contains(paramId));
                    if (dbBlock == null)
                    {
                        results.Add(paramId, null);
                    }
                    else
                    {
                        results.Add(paramId, dbBlock);
                    }
                }

                return results;
            }
            catch (Exception ex)
            {
                DotNet.Log4Net.LogBuilder.Logger.Error($"GetParentBlock Error:\n{ex}");
                return null;
            }
        }

        //Begin CPS
        public List<DBParam> CpsGetParamsByModelNumber(string modelNumber)
        {
            // These Cps-prefixed methods only forward to the shared implementations without
            // changing arguments or results.
            return GetParamsByModelNumber(modelNumber);
        }

        public List<DbUiPage> CpsGetUiPagesByModelNumber(string modelNumber, int productId)
        {
            return GetUiPagesByModelNumber(modelNumber, productId);
        }

        public List<DbUiCategory> CpsGetUiCategorysByModelNumber(string modelNumber, int productId)
        {
            return GetUiCategorysByModelNumber(modelNumber, productId);
        }

        public DBFile CpsGetFileByBlockId(int blockId)
        {
            // Returns only the first file in Files order that holds the block, or null;
            // CpsFindBlockFile returns every such file.
            DBFile result = Files.FirstOrDefault(f => f.Blocks.Select(b => b.Id).ToList().Contains(blockId));
            return result;
        }

        public System.Collections.ObjectModel.ObservableCollection<DBFile> CpsFindBlockFile(int blockId)
        {
            System.Collections.ObjectModel.ObservableCollection<DBFile> results = new System.Collections.ObjectModel.ObservableCollection<DBFile>();
            // Every file containing the block is gathered in Files order into a new collection, so
            // changes to the result do not touch Files.
            var files = Files.Where(f => f.Blocks.Select(b => b.Id).ToList().Contains(blockId)).ToList();
            files.ForEach(f =>
              {
                  if (f!=null)
                  {
                      results.Add(f);
                  }
              }
            );
            return results;
        }

        public DBBlock CpsGetBlockByParamId(int paramId)
        {
            DBBlock result = Blocks.FirstOrDefault(f => f.Params.Select(b => b.Id).ToList().Contains(paramId));
            return result;
        }

        public string CpsGetCurrentRcdbVersion()
        {
            return CurrRcdbVersion;
        }

        public DBParam CpsGetResultParam(int linkPassivityParamId)
        {
            // All passive params of all link relations are flattened and the first with a matching
            // LinkPassivityParamId wins; the null-conditional returns null when none match.
            var param = LinkRelations.SelectMany(x => x.PassivityParams).FirstOrDefault(r => r.LinkPassivityParamId == linkPassivityParamId)?.PassivityParam;
            return param;
        }

        public int CpsLazyLoadUiPageDetail(DbUiPage uiPage, bool isCpsGet = false)
        {
            //This is for CPS 8.20.3. UiPage should have load from XML.
            return 0;
        }


        /// <summary>
        /// CPS Get the UI page for the current category
        /// </summary>
        /// <param name="category"></param>
        /// <returns></returns>
        public List<DbUiPage> CpsGetCategoryUiPages(DbUiCategory category)
        {
            // Returns a new list sorted by Index; the category's own Pages collection is not
            // reordered.
            return category.Pages.OrderBy(x => x.Index).ToList();
        }

        /// <summary>
        /// get block folders string by paramid, maxcount: two
        /// </summary>
        /// <param name="paramid"></param>
        /// <returns></returns>
        public string CpsGetBlockFoldersByParam(int paramid)
        {
            // The block is found through its in-memory Params by Id, but the folder link is then
            // queried by block.BlockId.
            DBBlock block = Blocks.FirstOrDefault(f => f.Params.Select(b => b.Id).ToList().Contains(paramid));
            if (block == null) return string.Empty;
            string results = string.Empty;

            DbOperation.GetInstance();

            try
            {
                BlockFolderLink folderlinkEntity = _entities.Query.QueryByFields<BlockFolderLink>(new
                {
                    block_id = block.BlockId
                }).FirstOrDefault();
                // No folder link or no starting folder gives an empty string.
                if (folderlinkEntity == null) return results;

                var fistFolderEntity = _entities.Query.QueryByFields<BlockFolder>(new
                {
                    block_folder_id = folderlinkEntity.block_folder_id
                }).FirstOrDefault();
                if (fistFolderEntity == null) return results;

                List<string> subfolders = new List<string>();
                // The chain is followed through sub_folder until a folder with sub_folder 0; each
                // name is recorded before moving on, so the name of that last folder is never
                // collected. A missing folder anywhere in the chain discards everything and
                // returns an empty string.
                while (fistFolderEntity.sub_folder != 0)
                {
                    subfolders.Add(fistFolderEntity.name);
                    var nextfolderEntity = _entities.Query.QueryByFields<BlockFolder>(new
                    {
                        block_folder_id = fistFolderEntity.sub_folder
                    }).FirstOrDefault();
                    if (nextfolderEntity == null) return results;

                    fistFolderEntity = nextfolderEntity;
                }

                // The two last collected names are joined, deepest first: chain A→B→C(sub 0)
                // collects [A, B] and gives "B|A"; A→B(sub 0) collects [A] and gives "A|"; a
                // starting folder with sub_folder 0 collects nothing and gives "".
                int count = subfolders.Count;
                switch (count)
                {
                    case 0:
                        break;
                    case 1:
                        results = subfolders[0] + "|" + string.Empty;
                        break;
                    default:
                        results = subfolders[count - 1] + "|" + subfolders[count - 2];
                        break;
                }
            }
            catch (Exception)
            {
                // results is only assigned after all queries succeed, so any exception here yields
                // an empty string.
                return results;
            }

            return results;
        }

        #region UI group
        /// <summary>
        /// get configuration value
        /// </summary>
        /// <param name="Key">configuration key </param>
        /// <param name="defaultret">the default value to return if key is not found</param>
        /// <returns></returns>
        public int GetConfigurationValue(int Key, int defaultret)
        {
            // defaultret is returned when no row has the key or the query throws; only the first
            // matching row is read.
            int mret = defaultret;
            try
            {
                Configuration configuration = _entities.Query.QueryByFields<Configuration>(new
                {
                    key = Key
                }).FirstOrDefault();
                if (configuration != null)
                {
                    mret = configuration.value;
                }
            }
            catch (Exception)
            {
                return mret;
            }

            return mret;
        }

        /// <summary>
        /// get all UIgroups by block id
        /// </summary>
        /// <param name="blockid">associated block id of groups</param>
        /// <returns></returns>
        public List<DbUiGroup> GetDbUiGroupsByBlockid(int blockid)
        {
            // Filters the cached UiGroups into a new list, in cache order; an unknown block id
            // gives an empty list.
            return UiGroups.Where(group => group.BlockId == blockid).ToList();
        }

        /// <summary>
        /// if global ui group switch open ,reference from localdatabase configurations table item
        /// </summary>
        /// <returns></returns>
        public bool GetGloableUiSwitch()
        {
            try
            {
                // The flag is reset first so that a missing row or an exception leaves the switch
                // closed; the outcome is also cached in UiSwitchOpen.
                UiSwitchOpen = false;
                DbOperation dbopt = DbOperation.GetInstance();
                // Unlike GetConfigurationValue, every configuration row is loaded and filtered in
                // memory for key 0.
                Configuration configuration = dbopt.Query.QueryAllRecords<Configuration>().FirstOrDefault(x => x.key == 0);
                if (configuration != null)
                {
                    // Only a true result from NumberToBool opens the switch; any other value
                    // leaves it false.
                    if (NumberBoolConverter.NumberToBool(configuration.value, 0) == true)
                    {
                        UiSwitchOpen = true;
                    }
                }
            }
            catch (Exception)
            {
                return UiSwitchOpen;
            }

            return UiSwitchOpen;
        }
        #endregion

        /// <summary>
        /// filter paramids which mark "do not read to device"
        /// </summary>
        /// <param name="dbParamIds"></param>
        /// <returns></returns>
        public List<int> FilterCpsNoRead(List<int> dbParamIds)
        {
            List<int> results = new List<int>();

            List<int> ignoreParamIds = new List<int>();
            // A null list gives an empty result, while an exception below returns the input list
            // unfiltered.
            if (dbParamIds == null) return results;
            try
            {
                // The ignore list holds the Id of every param in every block of each file whose
                // CpsNoReadFlag is 1.
                ignoreParamIds = Files.
                    Where(x => x.CpsNoReadFlag == 1).
                    SelectMany(m => m.Blocks).
                    SelectMany(n => n.Params)
                    .Select(P => P.Id).ToList();

                // Input order and duplicates are kept: input [4, 9, 4] with 9 ignored gives [4,
                // 4].
                results = dbParamIds.Where(x => !ignoreParamIds.Contains(x)).ToList();
            }
            catch (Exception)
            {
                return dbParamIds;
            }

            return results;
        }
    }
}
