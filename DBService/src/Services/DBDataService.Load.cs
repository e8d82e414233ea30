/*
 * Builds the in-memory model of the database and reloads or looks up parts of it later. Load reads
 * the stored version and picks a version mapper. It then fills blocks, files, products and
 * parameters in staged background tasks and gathers each stage's failures into one LoadResult. The
 * other methods rebuild blocks and files on demand from the entity query layer, turning entities
 * into DB objects through DbDataConvert. Entities carry both an id and a key such as block_id,
 * file_id or param_id, and the lookups differ in which one they match. Blocks must be filled
 * before files, because a file's block list is resolved through FindBlock over Blocks.
 */
using DBService.DBData;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Linq;
using System.Text.RegularExpressions;
using XMLStudio.DBService.DAL;
using XMLStudio.DBService.DAL.Entities;

namespace DBService.Services
{
    public partial class DBDataService : DBCoreData
    {
        /// <summary>
        /// 加载数据服务
        /// </summary>
        /// <param name="isSynchronismRange">是否同步中英文范围值</param>
        /// <param name="isSynchronismDefaultValue">是否同步中英文默认值</param>
        /// <param name="isSwitchVersion">是否切换版本</param>
        public LoadResult Load(bool isSynchronismRange = true, bool isSynchronismDefaultValue = true, bool isSwitchVersion = true)
        {
            // Any exception ends in the catch below, including one thrown inside a task, which
            // Task.WaitAll rethrows wrapped in an AggregateException.
            try
            {
                CpsLoadRcdbVersion();
                String rcdbVersion = CurrRcdbVersion;
                rcdbVersion = Regex.Replace(rcdbVersion, @"[^0-9]+", "");
                // Only the digits of the version are kept. For example, if they form 3200000, that
                // is at least 3007000 and below 3501000, so the V36 mapper is chosen. A version
                // with no digits, or with more than fit in an int, makes int.Parse throw, and the
                // catch turns that into a failed result.
                var version = int.Parse(rcdbVersion);
                //老版本 251  31版本 3.6版本  4.0版本
                if (version < 2501000)
                {
                    CommonData.dbVersionMapperType = CpsDbVersionMapperType.V251;
                }
                else if (version < 3007000)
                {
                    CommonData.dbVersionMapperType = CpsDbVersionMapperType.V250;
                }
                else if (version < 3501000)
                {
                    //3.6
                    CommonData.dbVersionMapperType = CpsDbVersionMapperType.V36;
                }
                else
                {
                    //4.0
                    CommonData.dbVersionMapperType = CpsDbVersionMapperType.V40;
                }
                // Both load tasks below report into this one result through SetException, so they
                // may add to it at the same time.
                LoadResult result = new LoadResult();
                // Runs alongside the parameter load. Blocks are loaded first within this task,
                // ahead of files and products.
                var task1 = Task.Factory.StartNew(() =>
                {
                    LoadResult dbToStudioResult = CpsLoadBlocks();
                    SetException(dbToStudioResult, result);
                    LoadResult fileResult = CpsLoadFiles();
                    SetException(fileResult, result);
                    LoadResult productResult = CpsLoadProducts();
                    SetException(productResult, result);
                    GetGloableUiSwitch();
                });

                // The lambda captures this variable, so a list that Cps_LoadCpsParam assigns
                // through ref is the one task3 sees after the wait.
                List<DBParam> myParams = new List<DBParam>();
                var task2 = Task.Factory.StartNew(() =>
                {
                    LoadResult paramResult = Cps_LoadCpsParam(ref myParams, isSynchronismRange, isSynchronismDefaultValue);
                    SetException(paramResult, result);
                });

                // Task3 needs both the loaded blocks and the parameter list, so it must not start
                // before both tasks finish.
                Task.WaitAll(task1, task2);

                var task3 = Task.Factory.StartNew(() =>
                {
                    // Block parameters, product files and file block lists are loaded in this
                    // order on one thread, after the first stage.
                    CpsLoadAllBlockParams(myParams);
                    CpsLoadProductFile();

                    CpsLoadFileBlocks();
                });
                Task.WaitAll(task3);
                // Tasks 4, 5 and 6 only start after task3 and run in parallel with one another.
                var task4 = Task.Factory.StartNew(() =>
                {
                    LoadLinkRelation();
                });
                var task5 = Task.Factory.StartNew(() =>
                {
                    LoadModelTypeRule();
                    LoadDimensionConfigs();
                });
                var task6 = Task.Factory.StartNew(() =>
                {
                    // When isSwitchVersion is false, UI data is always loaded. Otherwise it is
                    // loaded only for the V36 and V40 mappers.
                    if (!isSwitchVersion)
                    {
                        lazyLoadUiData();
                        return;
                    }
                    if (CommonData.dbVersionMapperType == CpsDbVersionMapperType.V36 ||
                        CommonData.dbVersionMapperType == CpsDbVersionMapperType.V40)
                    {
                        lazyLoadUiData();
                    }
                });
                Task.WaitAll(task4, task5, task6);
                return result;
            }
            catch (Exception e)
            {
                // Failed stage results gathered in result are lost on this path; only the caught
                // exception is returned.
                DotNet.Log4Net.LogBuilder.Logger.Error(string.Format("Cps_TestLoad Error:{0}", e));
                return new LoadResult()
                {
                    IsLoadSuccess = false,
                    ExceptionDetails = new ConcurrentBag<Exception>()
                    {
                        { e }
                    }
                };
            }
        }

        public void LoadModelTypeRule()
        {
            ModelType = GetModelNumberRuleModelType();
            ProductType = GetModelNumberRuleProductType();
        }

        /// <summary>
        /// blockId is matched against DBBlock.Id through FindBlock. The link lookup then uses the
        /// block's BlockId key. Returns null when the block or its file link is missing.
        /// </summary>
        public DBFile GetFileByBlockId(int blockId)
        {
            // Load the blocks if it's not loaded already.
            if (!Blocks.Any())
            {
                LazyLoadBlocks();
            }

            DBBlock currentBlock = FindBlock(blockId);
            if (currentBlock == null)
            {
                return null;
            }

            var entityFileBlockLink = _entities.Query.QueryAllRecords<FileBlockLink>().FirstOrDefault(x => x.block_id == currentBlock.BlockId);
            if (entityFileBlockLink == null)
            {
                return null;
            }

            // Files are loaded only after Blocks is filled, since LoadFiles resolves each file's
            // blocks from Blocks.
            if (!Files.Any())
            {
                LoadFiles();
            }

            return Files.FirstOrDefault(x => x.FileId == entityFileBlockLink.file_id);
        }

        /// <summary>
        /// Returns -1 and leaves Blocks unchanged when storage has no blocks. Otherwise it replaces
        /// the whole list, skips null entities and returns 0.
        /// </summary>
        public Int32 LazyLoadBlocks()
        {
            var entityBlocks = _entities.Query.QueryAllRecords<Block>();
            if (!entityBlocks.Any())
            {
                return -1;
            }
            Blocks.Clear();
            foreach (var v_entityBlock in entityBlocks)
            {
                if (v_entityBlock == null)
                {
                    continue;
                }

                var dbBlock = DbDataConvert.Convert(v_entityBlock);

                Blocks.Add(dbBlock);
            }

            return 0;
        }

        /// <summary>
        /// When only one of RangeCns and RangeIxsanix has entries, copies of them are added to the
        /// other with LanguageType 1 for English or 0 for Chinese. When both are empty or both are
        /// filled, nothing changes.
        /// </summary>
        private void CpsParamRangeSynchronism(DBParam dbParam)
        {
            // cnHasRange tests RangeIxsanix and enHasRange tests RangeCns; the branches below go
            // by these flags.
            bool cnHasRange = dbParam.RangeIxsanix.Any();
            bool enHasRange = dbParam.RangeCns.Any();
            if (enHasRange)
            {
                if (cnHasRange)
                {
                    return;
                }
            }
            //中文有范围值，英文没有范围值,英文添加中文范围值
            if (enHasRange)
            {
                // For example, three entries in RangeCns and none in RangeIxsanix give three new
                // RangeIxsanix entries with LanguageType 1. This matches how LoadParamRanges sorts
                // language 1 into RangeIxsanix.
                foreach (DbDefaultRangeValue v_defaultRangeValue in dbParam.RangeCns)
                {
                    var newCopyDefaultRange = new DbDefaultRangeValue();
                    newCopyDefaultRange.Copy(v_defaultRangeValue);
                    newCopyDefaultRange.LanguageType = 1; //语言类型 中文:0 英文:1 
                    dbParam.RangeIxsanix.Add(newCopyDefaultRange);
                }
                return;
            }
            if (cnHasRange)
            {
                foreach (DbDefaultRangeValue v_defaultRangeValue in dbParam.RangeIxsanix)
                {
                    var newCopyDefaultRange = new DbDefaultRangeValue();
                    newCopyDefaultRange.Copy(v_defaultRangeValue);
                    newCopyDefaultRange.LanguageType = 0; //语言类型 中文:0 英文:1
                    dbParam.RangeCns.Add(newCopyDefaultRange);
                }
            }
        }
        /// <summary>
        /// Null and "" both count as empty. When only one side is set, it is copied to the other.
        /// For example, DefaultValueCn null with DefaultValueEn "5" leaves both "5". When both are
        /// set, neither changes.
        /// </summary>
        private void CpsParamDefaultValueSynchronism(DBParam dbParam)
        {
            bool CnDefaultValueEmpty = string.IsNullOrEmpty(dbParam.DefaultValueCn);
            bool EnDefaultValueEmpty = string.IsNullOrEmpty(dbParam.DefaultValueEn);
            //都为空：不处理
            if (CnDefaultValueEmpty)
            {
                if (EnDefaultValueEmpty)
                {
                    return;
                }
            }

            //英文有默认值，中文没有默认值：中文添加英文默认值
            if (CnDefaultValueEmpty)
            {
                dbParam.DefaultValueCn = dbParam.DefaultValueEn;
                return;
            }

            //中文有默认值，英文没有默认值：添加英文中文默认值
            if (EnDefaultValueEmpty)
            {
                dbParam.DefaultValueEn = dbParam.DefaultValueCn;
            }
        }
        /// <summary>
        /// Merges a failed stage into the overall result: its non-null exceptions are added and
        /// result is marked failed. Successful sources and null arguments leave result untouched.
        /// </summary>
        private void SetException(LoadResult source, LoadResult result)
        {
            if (result == null || source == null)
            {
                return;
            }
            if (!source.IsLoadSuccess)
            {
                // ToList takes a snapshot of the source's exceptions before they are added one by
                // one to result.
                source.ExceptionDetails.ToList().ForEach(x =>
                {
                    if (x != null)
                    {
                        result.ExceptionDetails.Add(x);
                    }
                });
                result.IsLoadSuccess = false;
            }
        }
        /// <summary>
        /// Adds one converted child parameter per parent-child link, in link index order. Each
        /// child gets its own ranges. Links whose child param_id has no entity are skipped. Params
        /// and DefaultRangeValues are read whenever links exist.
        /// </summary>
        public void SetChildMembers(IEnumerable<ParamParamLink> ParamParamLinkParents, DBParam newDbParam, IEnumerable<Param> Params, IEnumerable<DefaultRangeValue> DefaultRangeValues)
        {
            if (ParamParamLinkParents != null && ParamParamLinkParents.Any())
            {
                var orderParents = ParamParamLinkParents.OrderBy(x => x.index);
                foreach (var paramParamLinkParent in orderParents)
                {
                    //当前子成员参数ID
                    int memberId = paramParamLinkParent.param_child_id;
                    Param entityParamMember = Params.FirstOrDefault(x => x.param_id == memberId);
                    if (entityParamMember == null)
                    {
                        continue;
                    }
                    DBParam dbMember = DbDataConvert.Convert(entityParamMember);

                    // Ranges are matched on the child's ParamId key, not its Id.
                    var correctRange = DefaultRangeValues.Where(x => x.param_id == dbMember.ParamId);

                    LoadParamRanges(correctRange, dbMember);

                    if (dbMember != null)
                    {
                        newDbParam.ChildMembers.Add(dbMember);
                        ParamsWithChildMembers.Add(dbMember);
                    }
                }
            }
        }
        /// <summary>
        /// Returns null for a null entity, otherwise the converted DBParam.
        /// </summary>
        private DBParam CreateBasicParam(Param entityParam)
        {
            if (entityParam == null)
            {
                return null;
            }
            DBParam newDbParam = DbDataConvert.Convert(entityParam);
            return newDbParam;
        }

        #region QueryOperateRecord

        /// <summary>
        /// Matches on the ParamId key and returns the stored instance, or null when Params is null
        /// or empty.
        /// </summary>
        public DBParam FindParam(int paramId)
        {
            if (Params == null || !Params.Any())
            {
                return null;
            }
            var result = Params.Where(c => c.ParamId == paramId);

            return result.FirstOrDefault();
        }
        private void LoadParamRanges(IEnumerable<DefaultRangeValue> CorrrePbDefaultRangeValues, DBParam newDbParam)
        {
            if (CorrrePbDefaultRangeValues == null || newDbParam == null)
            {
                return;
            }
            // Both lists are cleared even when no ranges are passed, so an empty input leaves the
            // parameter with no ranges. A null input returns before this and leaves them as they
            // were.
            newDbParam.RangeCns.Clear();
            newDbParam.RangeIxsanix.Clear();
            if (CorrrePbDefaultRangeValues.Count() > 0)
            {
                var orderRanges = CorrrePbDefaultRangeValues.OrderBy(x => x.Index).ToList();
                foreach (var defaultRange in orderRanges)
                {
                    var dbDefaultRang = DbDataConvert.Convert(defaultRange);
                    if (dbDefaultRang != null)
                    {
                        // Language 1 goes to RangeIxsanix and 0 to RangeCns. Ranges with any other
                        // LanguageType are dropped. Within each list, order follows Index.
                        if (dbDefaultRang.LanguageType == 1)
                        {
                            newDbParam.RangeIxsanix.Add(dbDefaultRang);
                        }
                        if (dbDefaultRang.LanguageType == 0)
                        {
                            newDbParam.RangeCns.Add(dbDefaultRang);
                        }
                    }

                }
            }
        }
        /// <summary>
        /// Returns -1 and leaves Files unchanged when storage has no files. Otherwise it rebuilds
        /// Files with each file's notes and ordered blocks, and returns 0.
        /// </summary>
        public Int32 LoadFiles()
        {
            var entityFiles = _entities.Query.QueryAllRecords<File>().ToList();
            var entityNotes = _entities.Query.QueryAllRecords<NoteFile>().ToList();
            if (entityFiles.FirstOrDefault() == null)
            {
                return -1;
            }
            Files.Clear();
            foreach (var v_entityFile in entityFiles)
            {
                if (v_entityFile != null)
                {
                    var dbFile = DbDataConvert.Convert(v_entityFile);

                    var notesFirst = entityNotes.Where(x => x.file_id == v_entityFile.file_id);
                    if (notesFirst != null && notesFirst.Count() > 0)
                    {
                        foreach (var note in notesFirst)
                        {
                            var dbNote = DbDataConvert.Convert(note);
                            if (dbNote != null)
                            {
                                dbFile.Notes.Add(dbNote);
                            }
                        }
                    }
                    // Resolves the file's blocks through FindBlock over Blocks, so Blocks must
                    // already be loaded or each file ends up with no blocks.
                    LazyLoadBlocks(dbFile);

                    Files.Add(dbFile);
                }
            }
            return 0;
        }

        /// <summary>
        /// Returns -1 and leaves the file's blocks as they were when it has no links. Otherwise it
        /// replaces them with the linked blocks sorted by link index. For example, links with index
        /// 2, 0 and 1 add the blocks in the order 0, 1, 2.
        /// </summary>
        public Int32 LazyLoadBlocks(DBFile dbFile)
        {
            var links = _entities.Query.QueryAllRecords<FileBlockLink>().Where(link => link.file_id == dbFile.FileId).OrderBy(i => i.index).ToList();
            if (!links.Any())
            {
                return -1;
            }
            var entityBlocks = _entities.Query.QueryAllRecords<Block>();

            var orderedBlocks = new List<DBBlock>();
            foreach (var block in links)
            {
                // The link holds the block_id key, but FindBlock matches on id, so the block
                // entity is used to map one to the other.
                var id = entityBlocks
                    .FirstOrDefault(x => x.block_id == block.block_id).id;
                // FindBlock returns a new DBBlock, so the Index set here lands on the file's own
                // instance and not on the entry in Blocks.
                var dbBlock = FindBlock(id);
                if (dbBlock != null)
                {
                    dbBlock.Index = block.index;
                    orderedBlocks.Add(dbBlock);
                }
            }

            dbFile.Clear();
            foreach (var dbBlock in orderedBlocks.OrderBy(x => x.Index))
            {
                dbFile.AddBlock(dbBlock);
            }
            return 0;
        }
         
        /// <summary>
        /// Reloads a file by its Id from storage, with notes and ordered blocks. It then copies the
        /// result into the given object, so anyone holding dbFile sees the refreshed data. A null
        /// argument or unknown Id changes nothing.
        /// </summary>
        public void LazyLoadFile(DBFile dbFile)
        {
            if (dbFile == null)
            {
                return;
            }
            var entityFile = _entities.Query.QueryAllRecords<File>().FirstOrDefault(x => x.id == dbFile.Id);
            if (entityFile == null)
            {
                return;
            }
            var newFile = DbDataConvert.Convert(entityFile);
            var entityNotes = _entities.Query.QueryAllRecords<NoteFile>();
            var notes = entityNotes.Where(x => x.file_id == entityFile.file_id);
            if (notes != null && notes.Count() > 0)
            {
                foreach (var note in notes)
                {
                    var dbNote = DbDataConvert.Convert(note);
                    if (dbNote != null)
                    {
                        newFile.Notes.Add(dbNote);
                    }
                }
            }
            LazyLoadBlocks(newFile);
            dbFile.CopyFile(newFile);
        }

        /// <summary>
        /// Matches on the FileId key and returns the stored instance, or null when Files is null or
        /// empty.
        /// </summary>
        private DBFile FindDBFile(int fileId)
        {
            if (Files == null || Files.Count <= 0)
            {
                return null;
            }
            DBFile result = null;
            foreach (var v_file in Files)
            {
                if (v_file.FileId == fileId)
                {
                    result = v_file;
                    break;
                }
            }
            return result;
        }
        #endregion

        /// <summary>
        /// 根据参数ID查找参数:新建参数时使用
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public DBParam FindDbParam(int id)
        {
            // Matches on Id and returns a new DBParam built from the match rather than the stored
            // instance, or null when nothing matches.
            var tempParam = Params.FirstOrDefault(x => x.Id == id);
            if (tempParam == null)
            {
                return null;
            }
            return new DBParam(tempParam);
        }

        /// <summary>
        /// Find the block instance that also has the parameter
        /// </summary>
        /// <param name="paramId">
        /// </param>
        /// <returns>
        /// </returns>
        public DBBlock GetBlockByParamId(int paramId)
        {
            // paramId is matched against the entity id. Its param_id key then selects the first
            // block link, whose block_id picks the block.
            var entityParam = _entities.Query.QueryAllRecords<Param>().FirstOrDefault(x => x.id == paramId);
            if (entityParam == null)
            {
                return null;
            }
            var paramKeyId = entityParam.param_id;
            var entityBlock = _entities.Query.QueryAllRecords<BlockParamLink>().FirstOrDefault(x => x.param_id == paramKeyId);


            if (entityBlock == null)
            {
                return null;
            }
            // Returns the stored block from Blocks, not a new instance as FindBlock does.
            return Blocks.FirstOrDefault(x => x.BlockId == entityBlock.block_id);
        }
        /// <summary>
        /// Matches on Id and returns a new DBBlock built from the stored one, so changes to the
        /// result do not reach Blocks. Returns null when nothing matches.
        /// </summary>
        public DBBlock FindBlock(int blockId)
        {
            DBBlock result = null;
            var block = Blocks.FirstOrDefault(x => x.Id == blockId);
            if (block == null)
            {
                return result;
            }
            result = new DBBlock(block);
            return result;
        }
        /// <summary>
        /// Matches on Id, unlike FindDBFile, which matches on FileId. Returns the stored instance
        /// or null.
        /// </summary>
        public DBFile FindeFile(int fileId)
        {
            DBFile result = null;
            foreach (var v_file in Files)
            {
                if (v_file.Id == fileId)
                {
                    result = v_file;
                    break;
                }
            }
            return result;
        }
        /// <summary>
        /// Returns the folder whose FolderId equals the given folder's SubFolder value, or null
        /// when none does.
        /// </summary>
        private DBFolder FindParentFolder(DBFolder folder, List<DBFolder> folders)
        {
            var result = folders.FirstOrDefault(x => x.FolderId == folder.SubFolder);
            return result;
        }
    }
}
