/*
 * Loads the CPS data set from the XMLStudioDataEntities database into the service's in-memory
 * Blocks, Files and parameter lists. Each loader opens its own context, reads the entity rows,
 * converts them, and attaches data taken from link tables: folder, file and product indexes,
 * notes, child members and ranges. Parameters are attached to blocks that are already loaded, and
 * file-block links join loaded Files to loaded Blocks. So CpsLoadBlocks and Cps_LoadCpsParam must
 * run before CpsLoadAllBlockParams, and CpsLoadFiles and CpsLoadBlocks before CpsLoadFileBlocks. A
 * failed load returns IsLoadSuccess false, with an empty exception bag when the table has no rows
 * or the one logged exception otherwise.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DBService.DBData;
using DBService.Entities;

namespace DBService.Services {
    public partial class DBDataService : DBCoreData {
        private static DBDataService _dbDataService;
        private int _counter1;
        private int _counter2;
        private int _counter3;
        private int _counter4;
        private bool _flag;

        #region cps file db data

        /// <summary>
        /// Rebuilds Blocks from BlockEntities. The empty-table check comes before Blocks.Clear, so
        /// an empty table returns failure and leaves the previous Blocks untouched.
        /// </summary>
        private LoadResult CpsLoadBlocks() {
            using (var entityDb = new XMLStudioDataEntities()) {
                var entityBlock = entityDb.BlockEntities.ToList();
                if (!entityBlock.Any())
                    return new LoadResult { IsLoadSuccess = false, ExceptionDetails = new System.Collections.Concurrent.ConcurrentBag<System.Exception>() };
                try {
                    Blocks.Clear();
                    // Both link tables are read into lists once, so the per-block lookups below
                    // run in memory rather than as separate queries.
                    var entityFolders = entityDb.BlockFolderLinkEntities.ToList();
                    var entityFiles = entityDb.FileBlockLinkEntities.ToList();
                    foreach (var parseBlock in entityBlock) {
                        //non 1:1 parse
                        if (parseBlock == null)
                            continue;
                        var block = parseBlock.Convert();
                        //Block Folder Name
                        var folder = entityFolders.FirstOrDefault(x => x.block_id == parseBlock.index);
                        if (folder != null)
                            block.FolderIndex = folder.index;
                        // When a file link exists, it overwrites the Index that Convert produced
                        // with the link row's index. Blocks with no file link keep the converted
                        // value.
                        var fileLink = entityFiles.FirstOrDefault(x => x.block_id == parseBlock.index);
                        if (fileLink != null)
                            block.Index = fileLink.index;
                        Blocks.Add(block);
                        
                    }
                } catch (Exception ex) {
                    // An exception part-way through the loop leaves Blocks holding only the blocks
                    // added before the failure.
                    DotNet.Log4Net.LogBuilder.Logger.Error($"Error:\n{ex}");
                    return new LoadResult { IsLoadSuccess = false, ExceptionDetails = new System.Collections.Concurrent.ConcurrentBag<System.Exception>(new[]{ex}) };
                }
            }
            return new LoadResult();
        }

        /// <summary>
        /// Needs Blocks to be loaded first and returns failure if it is empty. Every block's
        /// parameters are cleared before relinking, so calling it again does not add duplicates.
        /// </summary>
        private LoadResult CpsLoadAllBlockParams(List<DBParam> dbParams) {
            if (!Blocks.Any())
                return new LoadResult { IsLoadSuccess = false, ExceptionDetails = new System.Collections.Concurrent.ConcurrentBag<System.Exception>() };
            foreach (var block in Blocks) {
                block.ClearParams();
            }
            using (var entityDb = new XMLStudioDataEntities()) {
                try {
                    // Streams the link table straight from the context. Links whose Param
                    // navigation is null are skipped, as are links whose param_id matches no
                    // DBParam SelfID.
                    foreach (var paramBlockLinkEntity in entityDb.BlockParamLinkEntities) {
                        if (paramBlockLinkEntity == null || paramBlockLinkEntity.Param == null)
                            continue;
                        var dbParam = dbParams.FirstOrDefault(p => p.SelfID == paramBlockLinkEntity.param_id);
                        if (dbParam == null) continue;
                        // The link row's index becomes the parameter's Index before the parameter
                        // is added to the block whose SelfID equals block_id. A link to an unknown
                        // block is ignored.
                        dbParam.Index = paramBlockLinkEntity.index;
                        var dbBlock = Blocks.FirstOrDefault(p => p.SelfID == paramBlockLinkEntity.block_id);
                        dbBlock?.AddParam(dbParam);
                    }
                }
                catch (Exception ex) {
                    DotNet.Log4Net.LogBuilder.Logger.Error($"Error:\n{ex}");
                    return new LoadResult { IsLoadSuccess = false, ExceptionDetails = new System.Collections.Concurrent.ConcurrentBag<System.Exception>(new[]{ex}) };
                }
            }
            return new LoadResult();
        }
        /// <summary>
        /// 從DB讀入所有param
        /// </summary>
        /// <param name="dbParams"></param>
        /// <param name="isSynchronism"></param>
        private LoadResult Cps_LoadCpsParam(ref List<DBParam>dbParams, bool isSynchronism = true) {
            // Through ref, a null list is replaced and a supplied list is emptied. Because this
            // happens before the empty-table check, the caller gets an empty list even when the
            // result is a failure.
            if (dbParams == null)
                dbParams = new List<DBParam>();
            else
                dbParams.Clear();
            using (var entityDb = new XMLStudioDataEntities()) {
                // This stays a query, so Any and the foreach below each run against the database.
                var entityParams = entityDb.ParamEntities.Select(c => c);
                if (!entityParams.Any())
                    return new LoadResult{IsLoadSuccess = false, ExceptionDetails = new System.Collections.Concurrent.ConcurrentBag<Exception>()};
                try {
                    foreach (var paramEntity in entityParams) {
                        var basicParam = CreateBasicParam(paramEntity);
                        // CreateBasicParam returns null for entities that are not basic params,
                        // and those are left out of dbParams.
                        if (basicParam == null)
                            continue;//非basic param scipper
                        //所有basic param都轉成1對1的dbParam
                        CpsParamDefaultValueSynchronism(basicParam);
                        // Ranges are loaded before CpsParamRangeSynchronism so that the
                        // synchronism works on the ranges just read. Passing isSynchronism false
                        // keeps the ranges as they are stored.
                        LoadParamRanges(paramEntity, basicParam);
                        if (isSynchronism)
                            CpsParamRangeSynchronism(basicParam);
                        // Clearing first means the members come only from this entity's parent
                        // links.
                        basicParam.ChildMembers.Clear();
                        if (paramEntity.ParamParamLinkParents != null && paramEntity.ParamParamLinkParents.Any()) {//有子members
                            // Members are added in ascending link index order. For example, links
                            // with index 2, 0 and 1 give members in the order 0, 1, 2.
                            var memberEntities = paramEntity.ParamParamLinkParents.OrderBy(x => x.index).ToList();//按順序解析
                            foreach (var memberEntity in memberEntities) {
                                var member = memberEntity.ParamChild.Convert();
                                LoadParamRanges(memberEntity.ParamChild, member);
                                if (member == null) continue;
                                // The default flag and position come from the link row, not from
                                // the child param entity.
                                member.ParamMemberIsDefault = memberEntity.is_default;
                                member.ParamMemberIndex = memberEntity.index;
                                basicParam.ChildMembers.Add(member);
                            }
                        }
                        dbParams.Add(basicParam);
                    }
                }
                catch (Exception ex) {
                    DotNet.Log4Net.LogBuilder.Logger.Error($"Error:\n{ex}");
                    return new LoadResult{ IsLoadSuccess = false, ExceptionDetails = new System.Collections.Concurrent.ConcurrentBag<Exception>(new[]{ex}) };
                }
            }
            return new LoadResult();
        }

        /// <summary>
        /// 從DB抓File並轉換Block Xml
        /// </summary>
        private void CpsLoadFileBlocks() {
            // Clears every existing file's contents but keeps the Files list itself. It then
            // re-adds blocks from FileBlockLinkEntities grouped by file_id.
            try {
                foreach (var dbFile in Files) {
                    dbFile.Clear();
                }
                using (var entityDb = new XMLStudioDataEntities()) {
                    var dicBlocks = entityDb.FileBlockLinkEntities.GroupBy(x => x.file_id);
                    foreach (var fileBlockEntity in dicBlocks) {
                        var file = Files.FirstOrDefault(p => p.SelfID == fileBlockEntity.Key);
                        if (file == null)
                            continue;
                        // Blocks are added in link index order. Links to a file or block not found
                        // in memory are skipped.
                        foreach (var item in fileBlockEntity.OrderBy(x => x.index)) {
                            var block = Blocks.FirstOrDefault(p => p.SelfID == item.block_id);
                            if (block == null) continue;
                            file.AddBlock(block);
                        }
                    }
                }
            } catch (Exception ex) {
                // Errors are only logged and nothing is returned, so a caller cannot tell a failed
                // load from a file with no blocks.
                DotNet.Log4Net.LogBuilder.Logger.Error($"CpsLoadFileBlocks Error:{ex}");
            }
        }
        /// <summary>
        /// Rebuilds Files from FileEntities. As with blocks, the empty check comes before
        /// Files.Clear, so the previous Files stay in place when the table is empty.
        /// </summary>
        private LoadResult CpsLoadFiles() {
            using (var entityDb = new XMLStudioDataEntities()) {
                var entityFiles = entityDb.FileEntities.ToList();
                //出現例外錯誤直接當作未成功處理，須進行回應
                if (!entityFiles.Any())
                    return new LoadResult { IsLoadSuccess = false, ExceptionDetails = new System.Collections.Concurrent.ConcurrentBag<Exception>() };
                try {
                    var fileFolderLinkEntities = entityDb.FileFolderLinkEntities.ToList();
                    var productFileLinkEntities = entityDb.ProductFileLinkEntities.ToList();
                    Files.Clear();
                    foreach (var entityFile in entityFiles) {

                        //non 1:1 parse
                        if (entityFile == null)
                            continue;
                        var file = entityFile.CpsConvert();
                        //File Folder Name
                        var folder = fileFolderLinkEntities.FirstOrDefault(x => x.file_id == entityFile.index);
                        if (folder != null)
                            file.FolderIndex = folder.index;

                        // The product link is matched on File_id against the file's index, and the
                        // link row's index becomes ProductIndex.
                        var productIndex = productFileLinkEntities.FirstOrDefault(x => x.File_id == entityFile.index);
                        if (productIndex != null)
                            file.ProductIndex = productIndex.index;

                        // Notes are converted one by one, and any that convert to null are left
                        // out of the file's Notes.
                        if (entityFile.NoteFiles != null && entityFile.NoteFiles.Count > 0) {
                            foreach (var noteFile in entityFile.NoteFiles) {
                                var note = noteFile.Convert();
                                if (note == null)
                                    continue;
                                file.Notes.Add(note);
                            }
                        }

                        Files.Add(file);
                    }
                } catch (Exception ex) {
                    DotNet.Log4Net.LogBuilder.Logger.Error($"Error:\n{ex}");
                    return new LoadResult { IsLoadSuccess = false, ExceptionDetails = new System.Collections.Concurrent.ConcurrentBag<Exception>(new[]{ex}) };
                }
                
            }
            return new LoadResult();
        }
        #endregion
    }
}
