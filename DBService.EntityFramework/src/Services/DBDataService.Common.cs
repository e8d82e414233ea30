/*
 * Fills cached DBParam objects with ranges, notes and child members read from the _entities
 * ParamEntities rows, and runs whole-database loading. The Lazy* methods find each row's cached
 * object by param_id through FindParam and rebuild its lists in place. LoadParamRanges is the
 * shared step that sorts range values by language into RangeCns and RangeIxsanix. Load and
 * FlashBurnLoadind run loaders on thread-pool tasks in dependent stages and turn a failure into a
 * failed LoadResult, while LoadInternal runs a smaller set one after another. The two Synchronism
 * helpers copy a Chinese or English value to the other language when only that one is present.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DBService.CpsDBData;
using DBService.DBData;
using DBService.DBTableEntity;
using DBService.Entities;
using DBService.Common;
using DotNet.Log4Net.LogBuilder;

namespace DBService.Services
{
    public partial class DBDataService : DBCoreData
    {
        /// <summary>
        /// 加载CPS相关参数
        /// </summary>
        public void LazyLoadCpsParam(bool isSynchronism = true)
        {
            // The query is not materialised, so Any and the foreach below each enumerate the
            // source separately.
            var cpsParams =
                _entities.ParamEntities.Select(c => c);

            if (!cpsParams.Any()) return;

            foreach (var pm in cpsParams)
            {
                // Only rows whose param_id already has a cached DBParam in Params are processed;
                // rows with no match are skipped, so nothing new is added to Params here.
                DBParam dbParam = FindParam(pm.param_id);
                if (dbParam == null) continue;

                // Defaults are synchronised before the ranges are loaded and regardless of
                // isSynchronism; that flag only controls the range step below, which must come
                // after LoadParamRanges because that method clears both range lists.
                CpsParamDefaultValueSynchronism(dbParam);

                //加载参数范围
                LoadParamRanges(pm, dbParam);
                //描述参数与默认值同步
                if (isSynchronism)
                    CpsParamRangeSynchronism(dbParam);

                //加载成员参数
                dbParam.ChildMembers.Clear();
                // Child members are rebuilt from scratch on every call: the list was just cleared
                // and each link yields a freshly converted DBParam, not the cached one for that
                // child id.
                if (pm.ParamParamLinkParents != null && pm.ParamParamLinkParents.Any())
                {
                    // Children keep the order of link.index, e.g. links with index 2, 0, 1 give
                    // ChildMembers in the order 0, 1, 2.
                    var orderedParamLinks = pm.ParamParamLinkParents.OrderBy(x => x.index);
                    foreach (var link in orderedParamLinks)
                    {
                        // LoadParamRanges returns at once for a null object, so calling it before
                        // the null check is harmless; children get ranges but no default or range
                        // synchronism and no notes.
                        var newDbParam = DbDataConvert.Convert(link.ParamChild);
                        LoadParamRanges(link.ParamChild, newDbParam);
                        if (newDbParam == null) continue;

                        // The link row, not the child parameter row, carries whether this member
                        // is the default and its position in the parent.
                        newDbParam.ParamMemberIsDefault = link.is_default;
                        newDbParam.ParamMemberIndex = link.index;

                        dbParam.ChildMembers.Add(newDbParam);
                    }
                }
            }
        }

        /// <summary>
        /// Same pass as LazyLoadCpsParam but with no default-value or range synchronism, so each
        /// parameter keeps exactly the language entries stored in the database.
        /// </summary>
        public void LazyLoadParamToCheck()
        {
            var cpsParams =
                _entities.ParamEntities.Select(c => c);

            if (!cpsParams.Any()) return;

            foreach (var pm in cpsParams)
            {
                DBParam dbParam = FindParam(pm.param_id);
                if (dbParam == null) continue;

                //加载参数范围
                LoadParamRanges(pm, dbParam);
                //加载成员参数
                dbParam.ChildMembers.Clear();
                if (pm.ParamParamLinkParents != null && pm.ParamParamLinkParents.Any())
                {
                    var orderedParamLinks = pm.ParamParamLinkParents.OrderBy(x => x.index);
                    foreach (var link in orderedParamLinks)
                    {
                        var newDbParam = DbDataConvert.Convert(link.ParamChild);
                        LoadParamRanges(link.ParamChild, newDbParam);
                        if (newDbParam == null) continue;

                        newDbParam.ParamMemberIsDefault = link.is_default;
                        newDbParam.ParamMemberIndex = link.index;

                        dbParam.ChildMembers.Add(newDbParam);
                    }
                }
            }
        }

        /// <summary>
        /// 加载所有参数
        /// </summary>
        public void LazyLoadParams()
        {
            // Reloads every cached parameter that has a database row; each match costs a second
            // lookup by id inside LazyLoadParam.
            var dbParams =
                _entities.ParamEntities.Select(c => c);
            if (!dbParams.Any()) return;

            foreach (var paramEntity in dbParams)
            {
                DBParam currentDbParam = FindParam(paramEntity.param_id);
                if (currentDbParam == null) continue;
                // LazyLoadParam does not reassign its ref argument, so currentDbParam still refers
                // to the cached object that was updated in place.
                LazyLoadParam(ref currentDbParam);
            }
        }

        /// <summary>
        /// CPS参数描述参数与默认值同步
        /// </summary>
        /// <param name="dbParam"></param>
        private void CpsParamRangeSynchronism(DBParam dbParam)
        {
            // RangeIxsanix holds the English-language entries and RangeCns the Chinese ones, as
            // split by LoadParamRanges.
            var hasEnRanges = dbParam.RangeIxsanix.Any();
            var hasCnRanges = dbParam.RangeCns.Any();

            // Nothing changes when both languages already have ranges; when neither has any, both
            // branches below are skipped as well.
            if (hasCnRanges && hasEnRanges) return;

            DbDefaultRangeValue newDbDefRangeValue;
            // Example: three Chinese ranges and no English ones produce three copies in
            // RangeIxsanix, each marked English, so both lists end with three entries.
            if (hasCnRanges)        //合并CN到英文
            {
                foreach (var cn in dbParam.RangeCns)
                {
                    newDbDefRangeValue = new DbDefaultRangeValue();
                    newDbDefRangeValue.Copy(cn);
                    //copy为了生成一个新的对象，不会与原本的对象产生关联
                    newDbDefRangeValue.LanguageType = (int)LanguageType.English;
                    dbParam.RangeIxsanix.Add(newDbDefRangeValue);
                }
            }
            else if (hasEnRanges)       //合并英文到CN
            {
                foreach (var en in dbParam.RangeIxsanix)
                {
                    newDbDefRangeValue = new DbDefaultRangeValue();
                    newDbDefRangeValue.Copy(en);
                    newDbDefRangeValue.LanguageType = (int)LanguageType.Chinese;
                    dbParam.RangeCns.Add(newDbDefRangeValue);
                }
            }
        }

        /// <summary>
        /// CPS参数默认值同步
        /// </summary>
        /// <param name="dbParam"></param>
        private void CpsParamDefaultValueSynchronism(DBParam dbParam)
        {
            // Despite the names, each flag is true when that language's default is null or empty;
            // when both are empty there is nothing to copy.
            var existDefaultValueCn = string.IsNullOrEmpty(dbParam.DefaultValueCn);
            var existDefaultValueEn = string.IsNullOrEmpty(dbParam.DefaultValueEn);
            if (existDefaultValueCn && existDefaultValueEn)
                return;

            // Example: DefaultValueCn empty and DefaultValueEn "5" leaves both as "5"; when both
            // are filled neither branch runs and they may differ.
            if (existDefaultValueCn)        //合并英文到CN
            {
                dbParam.DefaultValueCn = dbParam.DefaultValueEn;
            }
            else if (existDefaultValueEn)   //合并CN到英文
            {
                dbParam.DefaultValueEn = dbParam.DefaultValueCn;
            }
        }

        /// <summary>
        /// Merges a failed source result into result: every exception detail is appended and result
        /// is marked failed. A successful source, or a null on either side, leaves result
        /// untouched.
        /// </summary>
        private void SetException(LoadResult source, LoadResult result)
        {
            if (result == null || source == null)
                return;
            if (!source.IsLoadSuccess)
            {
                source.ExceptionDetails.ToList().ForEach(err => result.ExceptionDetails.Add(err));
                result.IsLoadSuccess = false;
            }
        }

        /// <summary>
        /// Runs the loaders in stages: parameters, parameter ranges, blocks and the UI switch with
        /// version run first; constraints wait for both parameter tasks; products and file blocks
        /// wait for blocks and constraints; relation and UI loading waits for those. The final wait
        /// also joins the early database task.
        /// </summary>
        public LoadResult Load()
        {
            var loadResult = new LoadResult();
            Logger.Info("Load begin");
            // Task.WaitAll throws an AggregateException when any awaited task faulted, so a
            // failure in any stage lands in the catch below and the later stages are not started.
            try
            {
                //加载参数及其范围
                var taskParams = Task.Factory.StartNew(() =>
                                           {
                                               LoadParams();
                                           });
                List<DBParam> myParams = new List<DBParam>();
                // myParams is captured by the closure; the WaitAll before taskConstrains
                // guarantees this assignment has finished before LoadConstrainsWithUsing reads it.
                var taskPreParams = Task.Factory.StartNew(() =>
                {
                    myParams = LoadParamAndRange();
                });
                var taskBlocks = Task.Factory.StartNew(() =>
                                           {
                                               LoadBlocks();
                                           });
                // This task is not awaited until the last WaitAll, so it overlaps every stage in
                // between.
                var taskDataBases = Task.Factory.StartNew(() => 
                {
                    GetGloableUiSwitch();
                    CpsLoadRcdbVersion();
                });
                Task.WaitAll(taskParams, taskPreParams);
                // Constraints start only after both parameter tasks complete, then must finish
                // together with the block task before products are loaded.
                var taskConstrains = Task.Factory.StartNew(() =>
                {
                    LoadConstrainsWithUsing(ref myParams);
                });
                //加载约束
                Task.WaitAll(taskBlocks, taskConstrains);

                //加载产品
                var taskCpsProducts = Task.Factory.StartNew(() =>
                                           {
                                               CpsLoadProductFile();
                                           });
                var taskFileBlock = Task.Factory.StartNew(() =>
                {
                    CpsLoadFileBlocks();
                });
                // Relation, model-type rule, dimension and UI loading start only after products
                // and file blocks have both finished.
                Task.WaitAll(taskCpsProducts, taskFileBlock);
                //加载联动
                //块属性联动
                var taskRelationManagement = Task.Factory.StartNew(() =>
                                           {
                                               LoadLinkRelation();
                                               LoadModelTypeRule();
                                               LoadDimensionConfigs();
                                               lazyLoadUiData();
                                           });
                Task.WaitAll(taskDataBases, taskRelationManagement);
            }
            catch (Exception exception)
            {
                // The logged and returned exception is the one thrown by WaitAll or by a loader on
                // this thread, so task failures arrive wrapped in an AggregateException.
                Logger.Error(string.Format("Load Error:\n{0}", exception));
                // A failure returns a new result holding the single caught exception instead of
                // loadResult.
                return new LoadResult { IsLoadSuccess = false, ExceptionDetails = new ConcurrentBag<Exception> { exception } };
            }
            Logger.Info("Load end");
            // On success the LoadResult created at the start is returned as constructed, with
            // whatever default state LoadResult has.
            return loadResult;
        }

        /// <summary>
        /// 内部加载，不使用多线程，同步加载
        /// </summary>
        /// <returns></returns>
        public int LoadInternal()
        {
            // Runs one step at a time on the calling thread with no try/catch, so any exception
            // reaches the caller and the later steps are skipped.
            GetGloableUiSwitch();

            LazyLoadBlocks();
            LazyLoadAllBlockParams();
            LazyLoadCpsParam();

            LoadFiles();
            LoadProducts();

            LoadLinkRelation();

            // The result is 0 whenever the method returns; failures surface only as exceptions.
            return 0;
        }

        /// <summary>
        /// Follows the same stages as Load but without the UI switch, relation, model-type rule and
        /// UI loading; dimension configs are loaded in the file-block task instead of a final
        /// stage.
        /// </summary>
        public LoadResult FlashBurnLoadind()
        {
            LoadResult result = new LoadResult();
            try
            {
                //加载参数及其范围
                var taskParams = Task.Factory.StartNew(() =>
                {
                    LoadParams();
                });
                List<DBParam> myParams = new List<DBParam>();
                var taskPreParams = Task.Factory.StartNew(() =>
                {
                    myParams = LoadParamAndRange();
                });
                var taskBlocks = Task.Factory.StartNew(() =>
                {
                    LoadBlocks();
                });
                var taskDataBases = Task.Factory.StartNew(() =>
                {
                    CpsLoadRcdbVersion();
                });
                Task.WaitAll(taskParams, taskPreParams);
                var taskConstrains = Task.Factory.StartNew(() =>
                {
                    LoadConstrainsWithUsing(ref myParams);
                });
                // As in Load, constraints wait for both parameter tasks, and products start only
                // once blocks and constraints are done.
                Task.WaitAll(taskBlocks, taskConstrains);

                //加载产品
                var taskCpsProducts = Task.Factory.StartNew(() =>
                {
                    CpsLoadProductFile();
                });
                var taskFileBlock = Task.Factory.StartNew(() =>
                {
                    CpsLoadFileBlocks();
                   // Runs after CpsLoadFileBlocks on the same task, so the wait below covers both.
                   LoadDimensionConfigs();
                });
                Task.WaitAll(taskCpsProducts, taskFileBlock);
            }
            catch (Exception exception)
            {
                Logger.Error(string.Format("Error:\n{0}", exception));
                return new LoadResult { IsLoadSuccess = false, ExceptionDetails = new ConcurrentBag<Exception> { exception } };
            }
            return result;
        }

        /// <summary>
        /// Appends converted children in link.index order to newDbParam and also to
        /// ParamsWithChildMembers; neither list is cleared first, so calling it twice for the same
        /// parameter adds the children again. Member index and default flag are not set here.
        /// </summary>
        public void SetChildMembers(ParamEntity entityParam, DBParam newDbParam)
        {
            if (entityParam.ParamParamLinkParents != null && entityParam.ParamParamLinkParents.Any())
            {
                var orderedParamLinks = entityParam.ParamParamLinkParents.OrderBy(x => x.index);
                foreach (var link in orderedParamLinks)
                {
                    var childParam = DbDataConvert.Convert(link.ParamChild);
                    LoadParamRanges(link.ParamChild, childParam);
                    if (childParam == null) continue;

                    newDbParam.ChildMembers.Add(childParam);
                    ParamsWithChildMembers.Add(childParam);
                }
            }
        }

        /// <summary>
        /// 更新block和param的link
        /// </summary>
        /// <param name="dbParam"></param>
        private void UpdateDbLink(ref DBParam dbParam)
        {
            // Calls UpdateLinkFlag twice: first with Excitation or NoLink depending on whether any
            // initiative link row has this param_id, then with Respond or NoLink from the passive
            // link rows; how the two calls combine depends on UpdateLinkFlag.
            if (dbParam == null) return;
            var paramId = dbParam.ParamId;
            var excitationParams = _entities.LinkInitiativeParamEntities.Where(x => x.param_id == paramId);
            dbParam.UpdateLinkFlag(excitationParams.Any() ? (int)LinkFlags.Excitation : (int)LinkFlags.NoLink);
            var responseParams = _entities.LinkPassivityParamEntities.Where(x => x.param_id == paramId);
            dbParam.UpdateLinkFlag(responseParams.Any() ? (int)LinkFlags.Respond : (int)LinkFlags.NoLink);
        }

        /// <summary>
        /// Returns a new converted DBParam built from the first row with this id, not the cached
        /// instance in Params, or null when no row exists.
        /// </summary>
        public DBParam CreateParam(int paramId)
        {
            var objList = _entities.ParamEntities.Where(c => paramId == c.param_id);
            if (!objList.Any()) return null;
            var obj = objList.FirstOrDefault();

            return CreateBasicParam(obj);
        }

        /// <summary>
        /// Converts one entity with no ranges, notes or children, and returns null for a null
        /// entity.
        /// </summary>
        private DBParam CreateBasicParam(ParamEntity entityParam)
        {
            if (entityParam == null) return null;

            var newParam = DbDataConvert.Convert(entityParam);

            return newParam;
        }

        /// <summary>
        /// 查找特定参数的引用
        /// </summary>
        /// <param name="paramId"></param>
        /// <returns></returns>
        public DBParam FindParam(int paramId)
        {
            // Linear search over the cached Params list; null means the list is null or empty or
            // no parameter has this id, and with duplicate ids the first one wins.
            if (Params == null || !Params.Any())
                return null;

            var allParams = Params.Where(c => paramId == c.ParamId);
            return allParams.FirstOrDefault();
        }

        /// <summary>
        /// 加载多个参数的值
        /// </summary>
        /// <param name="dbParams"></param>
        /// <returns></returns>
        public int LazyLoadMultiParams(List<DBParam> dbParams)
        {
            // Any exception is swallowed and reported as DB_UNKNON_EXCEPTION; parameters already
            // updated by an earlier pass stay updated.
            try
            {
                if (dbParams == null || !dbParams.Any())
                    return DBErrorCode.DB_NoData;
                // All rows are fetched in one query by the list of ids; ids without a row are left
                // unchanged.
                var paramIds = dbParams.Select(x => x.ParamId).ToList();
                var entityParams =
                    _entities.ParamEntities.Where(c => paramIds.Contains(c.param_id)).ToList();

                if (!entityParams.Any())
                    return DBErrorCode.DB_NoData;

                //加载参数描述                
                foreach (var entityParam in entityParams)
                {
                    // Each row updates the first DBParam with its id, so a second entry with the
                    // same ParamId is not touched.
                    var dbParam = dbParams.FirstOrDefault(c => c.ParamId == entityParam.param_id);
                    if (dbParam == null)
                        return DBErrorCode.DB_OBJECT_INVALID;
                    LoadParamRanges(entityParam, dbParam);
                }

                //注释
                foreach (var entityParam in entityParams)
                {
                    var dbParam = dbParams.FirstOrDefault(c => c.ParamId == entityParam.param_id);
                    if (dbParam == null)
                        return DBErrorCode.DB_OBJECT_INVALID;
                    // Notes are cleared and rebuilt from NoteParams, skipping any that convert to
                    // null; a row without notes ends with an empty list.
                    dbParam.Notes.Clear();
                    if (entityParam.NoteParams != null && entityParam.NoteParams.Count > 0)
                    {
                        foreach (var noteParam in entityParam.NoteParams)
                        {
                            var newDbNote = DbDataConvert.Convert(noteParam);
                            if (newDbNote == null) continue;
                            dbParam.Notes.Add(newDbNote);
                        }
                    }
                }
                //加载成员参数
                foreach (var entityParam in entityParams)
                {
                    var dbParam = dbParams.FirstOrDefault(c => c.ParamId == entityParam.param_id);
                    if (dbParam == null)
                        return DBErrorCode.DB_OBJECT_INVALID;
                    // The children are rebuilt exactly as in LazyLoadCpsParam: fresh objects
                    // ordered by link.index with ranges, the default flag and the member index
                    // set.
                    dbParam.ChildMembers.Clear();
                    if (entityParam.ParamParamLinkParents != null && entityParam.ParamParamLinkParents.Any())
                    {
                        var orderedParamLinks = entityParam.ParamParamLinkParents.OrderBy(x => x.index);
                        foreach (var link in orderedParamLinks)
                        {
                            // 转换数据信息
                            var newDbParam = DbDataConvert.Convert(link.ParamChild);
                            LoadParamRanges(link.ParamChild, newDbParam);            //范围
                            if (newDbParam == null) continue;
                            
                            newDbParam.ParamMemberIsDefault = link.is_default;
                            newDbParam.ParamMemberIndex = link.index;

                            dbParam.ChildMembers.Add(newDbParam);
                        }
                    }
                }
            }
            catch
            {
                // The error code is the only trace of the exception; nothing is logged here.
                return DBErrorCode.DB_UNKNON_EXCEPTION;
            }

            return DBErrorCode.DB_SUCCESSFULLY;
        }

        /// <summary>
        /// 加载参数的值
        /// </summary>
        /// <param name="currentDbParam"></param>
        public void LazyLoadParam(ref DBParam currentDbParam)
        {
            // Reloads one parameter in place from its first database row: ranges, then notes, then
            // child members. A null argument or an id without a row leaves it unchanged.
            if (currentDbParam == null) return;
            var paramId = currentDbParam.ParamId;
            var paramEnums = _entities.ParamEntities.Where(c => paramId == c.param_id);
            if (!paramEnums.Any()) return;
            var entityParam = paramEnums.FirstOrDefault();
            if (entityParam == null) return;

            //加载参数描述
            LoadParamRanges(entityParam, currentDbParam);

            //注释
            currentDbParam.Notes.Clear();
            // Notes are rebuilt the same way as in LazyLoadMultiParams; the clear above means an
            // entity without notes leaves the list empty.
            if (entityParam.NoteParams != null && entityParam.NoteParams.Count > 0)
            {
                foreach (var noteParam in entityParam.NoteParams)
                {
                    var newDbNote = DbDataConvert.Convert(noteParam);
                    if (newDbNote == null) continue;
                    currentDbParam.Notes.Add(newDbNote);
                }
            }

            //加载成员参数
            currentDbParam.ChildMembers.Clear();
            if (entityParam.ParamParamLinkParents != null && entityParam.ParamParamLinkParents.Any())
            {
                // ToList materialises the sorted links once before the loop converts each child.
                var orderedParamLinks = entityParam.ParamParamLinkParents.OrderBy(x => x.index).ToList();
                foreach (var link in orderedParamLinks)
                {
                    // 转换数据信息
                    var newDbParam = DbDataConvert.Convert(link.ParamChild);
                    LoadParamRanges(link.ParamChild, newDbParam);
                    if (newDbParam == null) continue;

                    newDbParam.ParamMemberIsDefault = link.is_default;
                    newDbParam.ParamMemberIndex = link.index;

                    currentDbParam.ChildMembers.Add(newDbParam);
                }
            }
        }

        /// <summary>
        /// 加载参数范围
        /// </summary>
        /// <param name="entityParam"></param>
        /// <param name="newDbParam"></param>
        private void LoadParamRanges(ParamEntity entityParam, DBParam newDbParam)
        {
            // A null on either side leaves the target untouched, which makes calls with a child
            // that failed to convert harmless.
            if (entityParam == null || newDbParam == null)
                return;
            // Both lists are emptied first, so reloading never duplicates entries; ranges copied
            // in by an earlier synchronism are dropped as well.
            newDbParam.RangeCns.Clear();
            newDbParam.RangeIxsanix.Clear();
            if (entityParam.DefaultRangeValues != null && entityParam.DefaultRangeValues.Count > 0)
            {
                // Entries are added in ascending Index order, so both language lists keep the
                // stored order.
                var orderRangeValues = entityParam.DefaultRangeValues.OrderBy(x => x.Index).ToList();
                foreach (var rangeValue in orderRangeValues)
                {
                    var newDbDefRangeValue = DbDataConvert.Convert(rangeValue);
                    if (newDbDefRangeValue == null) continue;

                    // Entries whose LanguageType is neither English nor Chinese are put in neither
                    // list and so are dropped.
                    if (newDbDefRangeValue.LanguageType == (int)LanguageType.English)
                        newDbParam.RangeIxsanix.Add(newDbDefRangeValue);
                    if (newDbDefRangeValue.LanguageType == (int) LanguageType.Chinese)
                        newDbParam.RangeCns.Add(newDbDefRangeValue);
                }
            }
        }
    }
}
