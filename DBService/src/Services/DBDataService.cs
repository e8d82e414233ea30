/*
 * Loads block, parameter and file records from the database into the in-memory Blocks and Files
 * collections and links them together. CpsLoadBlocks rebuilds Blocks from Block records and takes
 * each block's folder index and file index from the link tables. Cps_LoadCpsParam builds the
 * parameter list with its ranges, and CpsLoadAllBlockParams attaches those parameters to the
 * loaded blocks. CpsLoadFileBlocks then attaches blocks to files in stored order. Both linking
 * steps find blocks only in Blocks, so CpsLoadBlocks must run first. Failures come back as a
 * LoadResult with IsLoadSuccess false rather than as thrown exceptions.
 */
using XMLStudio.DBService.DAL.Entities;
using DBService.DBData;
using System.Windows.Forms;
using System.Linq;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System;

namespace DBService.Services
{
    public  partial class DBDataService:DBCoreData
    {
        private List<ProductFileLink> allProductFileLinks;
        private ModelNumberRuleTypeInfo _curmodelnumberruletypeinfo;
        private List<UiModelCategoryLink> allUiModelCategoryLinks;
        private List<UiCategoriesLink> allUiCategoriesLinks;
        private List<UiCategoryPageLink> allUiCategoryPageLinks;
        private List<UiPageGroupLink> allUiPageGroupLinks;
        private List<UiGroupParamLink> allUiGroupParamLinks;
        private List<UiGroupBlockLink> allUiGroupBlockLinks;
        private List<UiGroupsLink> allUiGroupsLinks;
        private static DBDataService _dbDataService;
        bool UiSwitchOpen = false;
        /// <summary>
        /// 加载CPS的所有的块
        /// </summary>
        /// <returns></returns>
        private LoadResult CpsLoadBlocks()
        {
            var result = new LoadResult();
            var dbOperation = DbOperation.GetInstance();
            var allBlocksTemp = dbOperation.Query.QueryAllRecords<Block>();
            // An empty Block table returns a failure with an empty exception bag. The check runs
            // before Blocks.Clear, so the previously loaded blocks stay in place.
            if (!allBlocksTemp.Any())
            {
                return new LoadResult
                {
                    IsLoadSuccess = false,
                    ExceptionDetails = new ConcurrentBag<Exception>()
                };
            }

            try
            {
                Blocks.Clear();
                var folderBlockLinks = dbOperation.Query.QueryAllRecords<BlockFolderLink>();
                IEnumerable<FileBlockLink> fileBlockLinks = dbOperation.Query.QueryAllRecords<FileBlockLink>();
                foreach (Block entityBlock in allBlocksTemp)
                {
                    if (entityBlock != null)
                    {
                        var dBlock = entityBlock.Convert();
                        // FirstOrDefault uses only the first matching link. A block that has
                        // several folder links, or several file links below, gets the index of the
                        // first one found.
                        var folder = folderBlockLinks.FirstOrDefault(x => x.block_id == entityBlock.block_id);
                        if (folder != null)
                        {
                            dBlock.FolderIndex = folder.index;
                        }

                        var fileBlockLink = fileBlockLinks.FirstOrDefault(x => x.block_id == entityBlock.block_id);
                        if (fileBlockLink != null)
                        {
                            dBlock.Index = fileBlockLink.index;
                        }

                        this.Blocks.Add(dBlock);
                    }
                }
            }

            catch (Exception ec)
            {
                // Blocks was already cleared, so after an exception it may hold only the blocks
                // converted before the failure.
                result.IsLoadSuccess = false;
                result.ExceptionDetails = new ConcurrentBag<Exception>();
                result.ExceptionDetails.Add(ec);
                return result;
            }
            return new LoadResult();
        }

        /// <summary>
        /// 将参数与Block连接起来
        /// </summary>
        /// <param name="dbParams"></param>
        /// <returns></returns>
        private LoadResult CpsLoadAllBlockParams(List<DBParam> dbParams)
        {
            var loadResult = new LoadResult();
            // Blocks must already be loaded. If it is empty, this returns a failure without
            // touching any parameter.
            if (!Blocks.Any())
            {
                return new LoadResult
                {
                    IsLoadSuccess = false,
                    ExceptionDetails = new ConcurrentBag<Exception>()
                };
            }
            // Clearing every block's parameters first keeps repeated loads from adding the same
            // parameter twice.
            foreach (var item in Blocks)
            {
                item.ClearParams();
            }

            try
            {
                var dbOperation = DbOperation.GetInstance();
                var allParamBlockLinks = dbOperation.Query.QueryAllRecords<BlockParamLink>();
                foreach (var paramBlockLinkEntity in allParamBlockLinks)
                {
                    if (paramBlockLinkEntity != null)
                    {
                        var param = dbParams.FirstOrDefault(x => x.ParamId == paramBlockLinkEntity.param_id);
                        // Links whose param_id is not in dbParams are skipped.
                        if (param == null) continue;
                        // Index is written before the block lookup, so it changes even when the
                        // linked block is missing. If one parameter has links with index 3 and
                        // then 5, the object in dbParams ends with Index 5.
                        param.Index = paramBlockLinkEntity.index;  //entity数据库保存序号
                        var block = Blocks.FirstOrDefault(x => x.BlockId == paramBlockLinkEntity.block_id);
                        if (block == null) continue;
                        block.AddParam(param);
                    }
                    
                }
            }
            catch (Exception ec)
            {
                loadResult.IsLoadSuccess = false;
                loadResult.ExceptionDetails = new ConcurrentBag<Exception>();
                loadResult.ExceptionDetails.Add(ec);
                return loadResult;
            }
            return new LoadResult();
            
        }

        /// <summary>
        /// ----------加载参数----------
        /// </summary>
        /// <returns></returns>
        private LoadResult Cps_LoadCpsParam(ref List<DBParam> dbParams, bool isSynchronismRange = true, bool isSynchronismDefaultValue = true )
        {
            // The list is passed by ref so a null argument can be replaced with a new list. A
            // non-null list is cleared in place, so it is empty from this point even if loading
            // fails.
            if (dbParams == null)
            {
                dbParams = new List<DBParam>();
            }
            else
            {
                dbParams.Clear();
            }

            var dbOperation = DbOperation.GetInstance();
            var paramEntities = dbOperation.Query.QueryAllRecords<Param>();
            var allDefaultRangeValues = dbOperation.Query.QueryAllRecords<DefaultRangeValue>();
            // Range rows are grouped by param_id once, so each parameter can find its ranges with
            // a dictionary lookup instead of scanning every row. For example, rows for param 4, 9
            // and 4 become {4: two rows, 9: one row}.
            Dictionary<int, List<DefaultRangeValue>> dicDefaultRangeValues = new Dictionary<int, List<DefaultRangeValue>>();
            allDefaultRangeValues.ToList().ForEach(range =>
            {
                if (dicDefaultRangeValues.ContainsKey(range.param_id))
                    dicDefaultRangeValues[range.param_id].Add(range);
                else
                    dicDefaultRangeValues.Add(range.param_id, new List<DefaultRangeValue>() { range });
                
            });//过滤出区间参数
            if (!paramEntities.Any())
            {
                return new LoadResult
                {
                    IsLoadSuccess = false,
                    ExceptionDetails = new ConcurrentBag<Exception>()
                };
            }
            try
            {
                List<DBParam> dbParamTemps = new List<DBParam>();
                paramEntities.ToList().ForEach(entityParam =>
                {
                    // Entities for which CreateBasicParam returns null are left out of the result.
                    DBParam dbParam = CreateBasicParam(entityParam);
                    if (dbParam != null)
                    {
                        // Default-value synchronisation runs before the ranges are loaded. Range
                        // synchronisation runs after LoadParamRanges, because it works on the
                        // ranges just attached.
                        if (isSynchronismDefaultValue) 
                            CpsParamDefaultValueSynchronism(dbParam);
                        // A parameter with no range rows gets null passed to LoadParamRanges.
                        var defaultRange = dicDefaultRangeValues.ContainsKey(dbParam.ParamId) ? dicDefaultRangeValues[dbParam.ParamId] : null;
                        LoadParamRanges(defaultRange, dbParam);
                        if (isSynchronismRange)
                            CpsParamRangeSynchronism(dbParam);
                        dbParamTemps.Add(dbParam);
                    }
                   
                });
                // Parameters are collected in a temporary list and appended only after every
                // entity is processed. If an exception occurs, dbParams stays empty instead of
                // partly filled.
                dbParams.AddRange(dbParamTemps);
            }
            catch (Exception ec)
            {
                return new LoadResult
                {
                    IsLoadSuccess = false,
                    ExceptionDetails = new ConcurrentBag<Exception>
                    {
                        ec
                    }
                };
            }
            return new LoadResult();
            
        }

        /// <summary>
        /// 加载文件关联文件块
        /// </summary>
        private void CpsLoadFileBlocks()
        {
            #region 方案2--速度快
            // Every file is emptied first, so a file with no FileBlockLink rows ends up with no
            // blocks.
            foreach (var dbFile in Files)
            {
                dbFile.Clear();
            }
            var dbOperation = DbOperation.GetInstance();
            var fileBlockLinks = dbOperation.Query.QueryAllRecords<FileBlockLink>();
            // Grouping by file_id lets each file be looked up once. Groups whose file is not in
            // Files are skipped.
            var groupByFileBlockLinks = fileBlockLinks.GroupBy(x => x.file_id);
            foreach (var fileBlockEntity in groupByFileBlockLinks)
            {
                var file = Files.FirstOrDefault(x => x.FileId == fileBlockEntity.Key);
                if (file == null) continue;
                // Blocks are added in ascending stored index order, so link indices 2, 0, 1 add
                // blocks in the order 0, 1, 2. Links to blocks that are not in Blocks are skipped.
                var sortFileBlockEntities = fileBlockEntity.OrderBy(x => x.index);
                foreach (var item in sortFileBlockEntities)
                {
                    var dbBlock = Blocks.FirstOrDefault(x => x.BlockId == item.block_id);
                    if (dbBlock == null) continue;
                    file.AddBlock(dbBlock);
                }
            }
            #endregion
        }
    }
}
