/*
 * Loads products, their ordered file lists and the current version text into shared in-memory
 * collections, and answers lookups against those collections (Products, Files, Blocks, Params,
 * LinkRelations, DimenLinkTable). The loaders open their own short-lived XMLStudioDataEntities
 * context. The UI switch and the Update methods work through the shared _entities context.
 * CpsLoadProductFile matches link rows against Products and Files, so both must be filled before
 * it runs. The Update methods only change tracked entities and return a DBErrorCode value; nothing
 * is written until SaveChanges is called on that same context.
 */
using DBService.Common;
using DBService.DBData;
using DBService.DBData.LinkRelationOnly;
using DBService.Entities;
using DBService.Enums;
using DBService.ModelsForCps;
using DotNet.Log4Net.LogBuilder;
using WELRITO.LanguageLib;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;

namespace DBService.Services
{
    public partial class DBDataService : DBCoreData
    {
        #region Cps 非操作私有方法 加载类
        
        /// <summary>
        /// Rebuilds the file list of every product already in Products from the product-file link
        /// table. Products and Files must already be loaded, because link rows whose product or
        /// file id is not found in them are skipped silently.
        /// </summary>
        private void CpsLoadProductFile()
        {
            try
            {
                // Each product's files are cleared first so a reload does not append duplicates to
                // lists left from an earlier load.
                foreach (var item in Products)
                {
                    var product = item;
                    product.ClearFiles();
                }

                using (var db = new XMLStudioDataEntities())
                {
                    // Link rows are grouped by product id, so each product is looked up once
                    // rather than once per link row.
                    foreach (var productFileLinkEntity in db.ProductFileLinkEntities.GroupBy(x => x.product_id))
                    {
                        var product = Products.FirstOrDefault(x => x.Id == productFileLinkEntity.Key);
                        if (product == null) continue;
                        //按Index排序 添加顺序
                        foreach (var item in
                            productFileLinkEntity.OrderBy(x => x.index))
                        {
                            var file = Files.FirstOrDefault(x => x.Id == item.file_id);
                            if (file == null) continue;
                            product.AddFile(file);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Errors are only logged, so products handled before the failure keep their new
                // files and later ones stay empty.
                Logger.Error(string.Format("{0}{1}", "CpsLoadProductFile Error:", e));
            }
        }

        /// <summary>
        /// Replaces the contents of Products with every product row, each converted and given its
        /// converted notes.
        /// </summary>
        private LoadResult CpsLoadProducts()
        {
            using (var db = new XMLStudioDataEntities())
            {
                var products = from c in db.ProductEntities
                               select c;
                // An empty product table returns a failure with an empty exception bag, and
                // Products is left untouched rather than cleared.
                if (products.FirstOrDefault() == null)
                {
                    return new LoadResult()
                    {
                        IsLoadSuccess = false,
                        ExceptionDetails = new ConcurrentBag<Exception>()
                    };
                }
                try
                {
                    // From here Products is cleared and refilled in place. An exception part-way
                    // leaves it holding only the products converted so far.
                    Products.Clear();
                    foreach (var product in products)
                    {
                        if (product == null) continue;
                        var dbProduct = DbDataConvert.Convert(product);
                        if (product.NoteProducts != null && product.NoteProducts.Count > 0)
                        {
                            foreach (var noteProductEntity in product.NoteProducts)
                            {
                                var dbNote = DbDataConvert.Convert(noteProductEntity);
                                // Notes whose conversion yields null are dropped, so a product can
                                // end up with fewer notes than its rows.
                                if (dbNote == null) continue;
                                dbProduct.Notes.Add(dbNote);
                            }
                        }

                        Products.Add(dbProduct);
                    }
                }
                catch (Exception e)
                {
                    Logger.Error(string.Format("{0}\n{1}", "Error:", e));
                    return new LoadResult()
                    {
                        IsLoadSuccess = false,
                        ExceptionDetails = new ConcurrentBag<Exception>() { e }
                    };
                }
            }

            // The success path returns a default-constructed LoadResult; no failure is flagged on
            // it here.
            return new LoadResult();
        }

        /// <summary>
        /// 加载版本信息
        /// </summary>
        private int CpsLoadRcdbVersion()
        {
            // Returns 0 when a version record is found and -1 otherwise. A missing record empties
            // CurrRcdbVersion, while an exception logs and leaves its previous value in place.
            try
            {
                var dbVersion = GetCurrentVersion();
                if (dbVersion == null)
                {
                    CurrRcdbVersion = string.Empty;
                    return -1;
                }

                CurrRcdbVersion = dbVersion.RcdbVersion;
                return 0;
            }
            catch (Exception e)
            {
                Logger.Error(string.Format("{0}{1}", "CpsLoadRcdbVersion Error:", e));
                return -1;
            }
        }
        #endregion

        #region Cps 非操作公开方法

        /// <summary>
        /// 检查二维码规则拓扑图中是否存在参数Id
        /// </summary>
        /// <param name="blockId">BlockId（规则ID）</param>
        /// <returns>返回对应Block下的对应二维码规则 参数</returns>
        public DBBlock CpsFindRelationBlock(int blockId)
        {
            // Blocks is searched in memory, so the result reflects the last load rather than the
            // current database.
            var block = Blocks.FirstOrDefault(x => x.Id == blockId);
            DBTableTwoDlink result;
            DBTableTwoDlink result2;
            // An unknown blockId returns null. Dimension and Branch
            // blocks map from the link side to CsBlockId, and Link blocks map the other way.
            // FormulaCalc and any other type return null.
            if (block == null) return null;
            switch (block.BlockType)
            {
                //Branch & Dimension
                case (int)EnumRuleType.Dimension:
                case (int)EnumRuleType.Branch:
                    // Returns null if no row in DimenLinkTable matches.
                    result = DimenLinkTable.FirstOrDefault(x => x.LinkBlockId == blockId);
                    // Null is also returned when the partner id stored in the link row is not
                    // present in Blocks.
                    return result == null ? null : Blocks.FirstOrDefault(x => x.Id == result.CsBlockId);

                //Link
                case (int)EnumRuleType.Link:
                    result2 = DimenLinkTable.FirstOrDefault(x => x.CsBlockId == blockId);
                    return result2 == null ? null : Blocks.FirstOrDefault(x => x.Id == result2.LinkBlockId);

                case (int)EnumRuleType.FormulaCalc:
                    break;
            }

            return null;
        }

        /// <summary>
        /// 获取参数Id在二维码规则拓扑中的Block 修改二维码规则的对应关系
        /// </summary>
        /// <param name="paramIds">参数Id</param>
        /// <returns>包含参数Id对应的二维码规则的Dictionary</returns>
        public Dictionary<int, DBBlock> CpsGetParentBlock(List<int> paramIds)
        {
            // A null or empty list returns null, not an empty dictionary, so callers must check
            // for null.
            if (paramIds == null || !paramIds.Any()) return null;

            // Every requested id gets a key: unknown params or params whose block is not loaded
            // map to null. Duplicate ids make Dictionary.Add throw, which is caught here and turns
            // the whole call into null.
            try
            {
                var result = new Dictionary<int, DBBlock>();
                foreach (var paramId in paramIds)
                {
                    // The block is found through the param's own BlockId, unlike
                    // CpsGetBlockByParamId, which scans each block's Params list.
                    var param = Params.FirstOrDefault(x => x.ParamId == paramId);
                    if (param == null)
                    {
                        result.Add(paramId, null);
                        continue;
                    }

                    var block = Blocks.FirstOrDefault(x => x.Id == param.BlockId);
                    if (block == null)
                    {
                        result.Add(paramId, null);
                        continue;
                    }

                    result.Add(paramId, block);
                }


                return result;
            }
            catch (Exception e)
            {
                Logger.Error(string.Format("{0}\n{1}", "Error:", e));
                return null;
            }
        }

        /// <summary>
        /// 根据机型号获取所有参数
        /// </summary>
        /// <param name="modelNumber">机型号</param>
        /// <returns>所有参数</returns>
        public List<DBParam> CpsGetParamsByModelNumber(string modelNumber)
        {
            // Passes straight through to GetParamsByModelNumber, whose behaviour defines the
            // result.
            return GetParamsByModelNumber(modelNumber);
        }

        /// <summary>
        /// 根据机型号 获取改机型号下允许访问的UI页面
        /// </summary>
        /// <param name="modelNumber">机型号</param>
        /// <param name="productId">产品Id</param>
        /// <returns>机型号下允许访问的UI页面</returns>
        public List<DbUiPage> CpsGetUiPagesByModelNumber(string modelNumber, int productId)
        {
            // Passes straight through to GetUiPagesByModelNumber with both arguments unchanged.
            return GetUiPagesByModelNumber(modelNumber, productId);
        }

        /// <summary>
        /// 根据机型号 获取改机型号下允许访问对应的 关系UI页面
        /// </summary>
        /// <param name="modelNumber">机型号</param>
        /// <param name="productId">产品Id</param>
        /// <returns>机型号下允许访问的UI页面</returns>
        public List<DbUiCategory> CpsGetUiCategorysByModelNumber(string modelNumber, int productId)
        {
            // Passes straight through to GetUiCategorysByModelNumber with both arguments
            // unchanged.
            return GetUiCategorysByModelNumber(modelNumber, productId);
        }

        /// <summary>
        /// 根据BlockId查找File
        /// </summary>
        /// <param name="blockId">BlockId</param>
        /// <returns>File</returns>
        public DBFile CpsGetFileByBlockId(int blockId)
        {
            // Returns the first file in Files order whose Blocks contains the id, or null if none
            // does. Other files holding the same block are ignored.
            var file = Files.FirstOrDefault(c => c.Blocks.FirstOrDefault(x => x.Id == blockId) != null);
            return file;
        }

        /// <summary>
        /// 根据Id查找Files下的block 的对应文件
        /// </summary>
        /// <param name="blockId">BlockId</param>
        /// <returns>tmpFiles</returns>
        public ObservableCollection<DBFile> CpsFindBlockFile(int blockId)
        {
            // Unlike CpsGetFileByBlockId, collects every file that contains the block. The result
            // is an empty collection, never null, when no file matches.
            var tmpFiles = Files.Where(c => c.Blocks.FirstOrDefault(x => x.Id == blockId) != null).ToList();
            var results = new ObservableCollection<DBFile>();
            tmpFiles.ForEach(x => results.Add(x));
            return results;
        }

        /// <summary>
        /// 根据ParamId查找Blocks下的block
        /// </summary>
        /// <param name="paramId">ParamId</param>
        /// <returns>Block</returns>
        public DBBlock CpsGetBlockByParamId(int paramId)
        {
            // Returns the first block in Blocks order whose Params list contains the id, or null.
            var block = Blocks.FirstOrDefault(c => c.Params.FirstOrDefault(x => x.ParamId == paramId) != null);
            return block;
        }

        /// <summary>
        /// 读取已加载机型号名称
        /// </summary>
        public string CpsGetCurrentRcdbVersion()
        {
            // Returns the value set by CpsLoadRcdbVersion. It is empty after a load that found no
            // version record.
            return CurrRcdbVersion;
        }

        /// <summary>
        /// 关联规则查询 根据被动参数查询主动参数[用于填写二维码表格DataGrid中的关联数据]
        /// </summary>
        /// <param name="linkPassivityParamId">被动参数</param>
        /// <returns>主动参数</returns>
        public DBParam CpsGetResultParam(int linkPassivityParamId)
        {
            // Null if no passive-param entry matches the given id.
            var result = LinkRelations.SelectMany(x => x.PassivityParams).FirstOrDefault(x => x.LinkPassivityParamId == linkPassivityParamId)?.PassivityParam;
            // Passive entries of all LinkRelations are flattened in list order, so the first match
            // wins if an id appears under more than one relation. The PassivityParam of that entry
            // is what is returned.
            return result;
        }

        /// <summary>
        /// UI从后台加载页面数据 暂时没有
        /// </summary>
        public int CpsLazyLoadUiPageDetail(DbUiPage uiPage, bool isCpsGet = false)
        {
            return 0;
        }

        /// <summary>
        /// 获取Category下的所有页面
        /// </summary>
        public List<DbUiPage> CpsGetCategoryUiPages(DbUiCategory category)
        {
            // Returns a new list sorted by Index, so reordering it does not affect category.Pages.
            // A null category throws.
            return category.Pages.OrderBy(x => x.Index).ToList();
        }

        #endregion

        #region Ui 非操作 主开关

        /// <summary>
        /// 获取UI总开关 初始化用
        /// </summary>
        public bool GetGloableUiSwitch()
        {
            // UiSwitchOpen is reset to false first, so a missing configuration row with key 0, or
            // any exception, reports the switch as closed.
            try
            {
                UiSwitchOpen = false;
                var ent = _entities.ConfigurationEntities.FirstOrDefault(x => x.key == 0);
                if (ent != null)
                {
                    if (NumberBoolConverter.NumberToBool(ent.value))//true 才是开启
                    {
                        UiSwitchOpen = true;
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Error(string.Format("{0}\n{1}", "Error:", e));
            }
            return UiSwitchOpen;
        }
        /// <summary>
        /// 设置UI总开关
        /// </summary>
        public void SetGloableUiSwitch(bool isOpen)
        {
            // Inserts the key-0 configuration row on first use and otherwise updates its value in
            // place.
            var ent = _entities.ConfigurationEntities.FirstOrDefault(x => x.key == 0);
            if (ent == null)
            {
                var xx = new ConfigurationEntity()
                {
                    key = 0,
                    value = NumberBoolConverter.BoolToNumber(isOpen)
                };
                _entities.ConfigurationEntities.Add(xx);
            }
            else
            {
                ent.value = NumberBoolConverter.BoolToNumber(isOpen);
            }

            // SaveChanges on the shared context also commits any other pending changes tracked by
            // _entities, such as those left by the Update methods. An exception here propagates
            // and leaves UiSwitchOpen unchanged.
            _entities.SaveChanges();

            UiSwitchOpen = isOpen;
        }

        /// <summary>
        /// 过滤内部Flag状态为1 的参数
        /// </summary>
        /// <param name="dbParamIds">待过滤参数</param>
        /// <returns>过滤后的参数列表</returns>
        //剔除文件参数 
        public List<int> FilterCpsNoRead(List<int> dbParamIds)
        {
            // Removes from the input every param id belonging to a block of a file flagged
            // YesCpsNotRead. Example: if flagged files hold params 5 and 6, the input [4, 5, 7, 5]
            // becomes [4, 7]. Duplicates of kept ids stay, and order is preserved.
            var results = new List<int>();
            var ignoreParamIds = new List<int>() { };
            // A null input yields an empty list here. FilterCpsNoReadParamId instead returns null
            // for the same input.
            if (dbParamIds == null) return results;
            try
            {
                Files.ToList().ForEach(file =>
                {
                    if (file.CpsNoReadFlag == (int)CpsNoRead.YesCpsNotRead)
                    {
                        var blocks = file.Blocks;
                        blocks.ToList().ForEach(block =>
                        {
                            var paramIds = block.Params.Select(x => x.ParamId).ToList();
                            ignoreParamIds.AddRange(paramIds);
                        });
                    }
                });

                results = dbParamIds.Where(x => !ignoreParamIds.Contains(x)).ToList();
            }
            catch (Exception)
            {
                // On any exception the unfiltered input is returned, so callers may receive ids
                // that should have been excluded.
                return dbParamIds;
            }

            return results;
        }

        /// <summary>
        /// 过滤内部Flag状态为1 的参数
        /// </summary>
        /// <param name="dbParamIds">待过滤参数</param>
        /// <returns>过滤后的参数列表</returns>
        private List<int> FilterCpsNoReadParamId(List<int> dbParamIds)
        {
            List<int> results;

            try
            {
                // Same filter as FilterCpsNoRead written as one query. A null input makes Where
                // throw, and the catch then returns that null.
                var ignoreParamIds = Files.Where(f => f.CpsNoReadFlag == (int)CpsNoRead.YesCpsNotRead).
                    SelectMany(r => r.Blocks).SelectMany(b => b.Params).Select(x => x.ParamId).ToList();//剔除不读取的值
                results = dbParamIds.Where(x => !ignoreParamIds.Contains(x)).ToList();
            }
            catch (Exception)
            {
                results = dbParamIds;
            }
            return results;
        }
        #endregion

        #region 数据库操作类

        /// <summary>
        /// Commits everything the Update methods changed on _entities and returns the number of
        /// state entries written. Those methods never save on their own.
        /// </summary>
        public int SaveChanges()
        {
            return _entities.SaveChanges();
        }

        /// <summary>
        /// Copies non-empty, changed Chinese and English names from each CommonData onto the param
        /// row whose id equals ParamId, stamping modifytime. Items with no matching row are
        /// skipped.
        /// </summary>
        public int UpdateParams(ICollection<CommonData> paramCollection)
        {
            int result;
            try
            {
                foreach (var commondata in paramCollection)
                {
                    // The query runs twice, once for Any and once for FirstOrDefault, so each item
                    // costs two database round trips.
                    var paramEntities =
                        this._entities.ParamEntities.Where(x => x.id == commondata.ParamId);
                    if (paramEntities.Any() == false)
                    {
                        continue;
                    }

                    var param = paramEntities.FirstOrDefault();
                    if (param == null)
                    {
                        continue;
                    }

                    // An empty or null new name never overwrites a stored alias, so a name cannot
                    // be cleared through this method.
                    if (param.alias_cn != commondata.NameCnCom && string.IsNullOrEmpty(commondata.NameCnCom) == false)
                    {
                        param.alias_cn = commondata.NameCnCom;
                        param.modifytime = DateTime.Now;
                    }

                    if (param.alias_en != commondata.NameEnCom && string.IsNullOrEmpty(commondata.NameEnCom) == false)
                    {
                        param.alias_en = commondata.NameEnCom;
                        param.modifytime = DateTime.Now;
                    }
                }

                // Success is reported even when no row matched. The caller still has to call
                // SaveChanges for anything to persist.
                result = DBErrorCode.DB_SUCCESSFULLY;
            }
            catch (Exception e)
            {
                // A null collection or a failing query lands here. Changes made to earlier items
                // stay tracked in the context and would be saved by a later SaveChanges.
                Logger.Error(string.Format("{0}\n{1}", "Error:", e));
                var ae = new ArgumentException("[Error]UpdateParams exception: " + e.Message);
                result = DBErrorCode.DB_UNKNON_EXCEPTION;
            }

            return result;
        }

        /// <summary>
        /// Renames the part after the "UI:" marker in default range value rows whose id equals
        /// OnlyId, using only NameCnCom.
        /// </summary>
        public int UpdateUiRanges(ICollection<CommonData> rangeCollection)
        {
            int result = 0;
            try
            {
                foreach (var commondata in rangeCollection)
                {
                    var defaultRangeValuesEntities =
                        this._entities.DefaultRangeValueEntities.Where(
                            x => x.default_range_value_id == commondata.OnlyId);
                    if (defaultRangeValuesEntities.Any() == false)
                    {
                        continue;
                    }

                    var defaultRangeValueEntity = defaultRangeValuesEntities.FirstOrDefault();
                    if (defaultRangeValueEntity == null)
                    {
                        continue;
                    }

                    // Splits the stored text after the first "UI:" and replaces only the part
                    // after it. Example: "A UI:Old" with name "New" becomes "A UI:New". A value
                    // without "UI:" has no part to replace and is left as it is.
                    var str = "UI:";
                    // A row whose range_value is null throws here. The catch then stops the loop
                    // and reports the unknown-exception code for the whole batch.
                    var index = defaultRangeValueEntity.range_value.IndexOf(str);
                    if (index < 0)
                    {
                        continue;
                    }
                    var name1 = defaultRangeValueEntity.range_value.Substring(0, index + str.Length);
                    var name2 = defaultRangeValueEntity.range_value.Substring(index + str.Length);
                    // Example: stored "A UI:Old" with NameCnCom "Old" is left unchanged, so
                    // modifytime is only stamped when the text really changes.
                    if (name2 != commondata.NameCnCom && string.IsNullOrEmpty(commondata.NameCnCom) == false)
                    {
                        name2 = commondata.NameCnCom;
                        defaultRangeValueEntity.range_value = name1 + name2;
                        defaultRangeValueEntity.modifytime = DateTime.Now;
                    }
                }

                // As with UpdateParams, success only means the tracked entities were edited;
                // SaveChanges must follow.
                result = DBErrorCode.DB_SUCCESSFULLY;
            }
            catch (Exception e)
            {
                Logger.Error(string.Format("{0}\n{1}", "Error:", e));
                var ae = new ArgumentException("[Error]UpdateUiRanges exception: " + e.Message);
                result = DBErrorCode.DB_UNKNON_EXCEPTION;
            }

            return result;
        }

        /// <summary>
        /// Applies the same "UI:" rename as UpdateUiRanges to model-number range group link rows
        /// whose link id equals OnlyId.
        /// </summary>
        public int UpdateMNRelations(ICollection<CommonData> modelNumberChangeCollection)
        {
            int result = 0;
            try
            {
                foreach (var commondata in modelNumberChangeCollection)
                {
                    var modelNumberRangeGroupLink =
                        this._entities.ModelNumberRangeGroupLinkEntities.Where(
                            x => x.model_number_range_group_link_id == commondata.OnlyId);
                    if (modelNumberRangeGroupLink.Any() == false) continue;
                    var modelNumberRangeGroup = modelNumberRangeGroupLink.FirstOrDefault();
                    // Despite its name, this variable holds the model-number link row itself, not
                    // a default range value row.
                    var defaultRangeValueEntity = modelNumberRangeGroup;
                    if (defaultRangeValueEntity == null) continue;

                    // Same "UI:" split as in UpdateUiRanges, applied to the model-number link
                    // row's range_value. The text before and including the marker is kept
                    // unchanged, and a value without the marker is left as it is.
                    var str = "UI:";
                    var index = defaultRangeValueEntity.range_value.IndexOf(str);
                    if (index < 0) continue;
                    var name1 = defaultRangeValueEntity.range_value.Substring(0, index + str.Length);
                    var name2 = defaultRangeValueEntity.range_value.Substring(index + str.Length);
                    if (name2 != commondata.NameCnCom && string.IsNullOrEmpty(commondata.NameCnCom) == false)
                    {
                        name2 = commondata.NameCnCom;
                        defaultRangeValueEntity.range_value = name1 + name2;
                        defaultRangeValueEntity.modifytime = DateTime.Now;
                    }
                }

                // Reports success even if every item was skipped. Edits persist only through a
                // later SaveChanges.
                result = DBErrorCode.DB_SUCCESSFULLY;
            }
            catch (Exception e)
            {
                // As in the other Update methods, edits made before the exception remain tracked
                // on _entities.
                Logger.Error(string.Format("{0}\n{1}", "Error:", e));
                var ae = new ArgumentException("[Error]UpdateMNRelations exception: " + e.Message);
                result = DBErrorCode.DB_UNKNON_EXCEPTION;
            }

            return result;
        }
        #endregion
    }
}
