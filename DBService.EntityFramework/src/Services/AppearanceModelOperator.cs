/*
 * Adds, finds, updates, deletes, lists and reorders UI appearance models in the `_entities`
 * context inherited from OperatorBase, converting between DbAppearanceModel and
 * UiAppearanceModelEntity through DbDataConvert. Each model has an Id that must be unique and an
 * OnlyId that the store assigns on save. Each model also has an Index that sets its display
 * position. LoadAppearanceModels sorts by Index, MoveUp and MoveDown swap Index with a neighbour
 * after CanMove checks the bounds, and deletion closes the gap by shifting higher Index values
 * down before the single SaveChanges. The add, update, delete and move methods return DBErrorCode
 * values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DBService.Common;
using DBService.DBData;
using DBService.Entities;
using DotNet.Log4Net.LogBuilder;
using WELRITO.LanguageLib;

namespace DBService.Services
{
    #region 系统外观模式相关操作

    /// <summary>
    ///     外观模式相关操作
    /// </summary>
    internal class AppearanceModelOperator : OperatorBase, IAppearanceModelOperator
    {
        /// <summary>
        /// Values for the moveType argument of CanMove; any value other than Up is handled as Down.
        /// </summary>
        private const int Up = 0;
        private const int Down = 1;
        /// <summary>
        /// Lazily created instance handed out by GetInstance; the public constructor still allows
        /// separate instances.
        /// </summary>
        private static AppearanceModelOperator _appearanceModelOperator;

        /// <summary>
        ///     构造函数
        /// </summary>
        public AppearanceModelOperator()
        {
        }

        /// <summary>
        ///     获取实例
        /// </summary>
        /// <returns>实例</returns>
        public static AppearanceModelOperator GetInstance()
        {
            // The first call creates the instance, and every later call returns that same object.
            if (_appearanceModelOperator == null)
                _appearanceModelOperator = new AppearanceModelOperator();
            return _appearanceModelOperator;
        }

        /// <summary>
        /// 添加外观模式
        /// </summary>
        /// <param name="dbAppearanceModel">外观模式实例</param>
        /// <returns>DBErrorCode</returns>
        public int AddAppearanceModel(DbAppearanceModel dbAppearanceModel)
        {
            // The duplicate check uses the caller-visible Id, not OnlyId, and runs before any
            // conversion.
            var appearanceModels =
                _entities.UiAppearanceModelEntities
                    .Where(x => x.Id == dbAppearanceModel.Id);
            if (appearanceModels.Any())
                return DBErrorCode.DB_OBJECT_EXIST;

            var appearanceModel = DbDataConvert.Convert(dbAppearanceModel);
            if (appearanceModel == null)
                return DBErrorCode.DB_OBJECT_INVALID;
            _entities.UiAppearanceModelEntities.Add(appearanceModel);
            try
            {
                _entities.SaveChanges();
                // The OnlyId that the store assigned is copied back into the caller's object,
                // because UpdateAppearanceModel finds rows by OnlyId.
                dbAppearanceModel.OnlyId = appearanceModel.OnlyId;
                return DBErrorCode.DB_SUCCESSFULLY;
            }
            catch (Exception ee)
            {
                Logger.Error(String.Format("Error:\n{0}", ee));
                // The entity that failed to save is taken out of the set, so a later SaveChanges
                // on the same context does not try to insert it again.
                _entities.UiAppearanceModelEntities.Remove(appearanceModel);
                var ex =
                    new ArgumentException("[Error]Add DbAppearanceModel exception: " + ee.Message);
                return DBErrorCode.DB_UNKNON_EXCEPTION;
            }
        }

        /// <summary>
        ///     查找外观模式
        /// </summary>
        /// <param name="appearanceModelId">外观模式Id</param>
        /// <returns>外观模式</returns>
        public DbAppearanceModel FindAppearanceModel(int appearanceModelId)
        {
            var model = _entities.UiAppearanceModelEntities.FirstOrDefault(x => x.Id == appearanceModelId);
            if (model == null)
                return null;
            return DbDataConvert.Convert(model);
        }

        /// <summary>
        ///     删除外观模式
        /// </summary>
        /// <param name="appearanceModel">外观模式</param>
        /// <returns>DBErrorCode</returns>
        public int DeleteAppearanceModel(DbAppearanceModel appearanceModel)
        {
            var appearanceModels =
                _entities.UiAppearanceModelEntities
                    .Where(x => x.Id == appearanceModel.Id);
            if (!appearanceModels.Any())
                return DBErrorCode.DB_OBJECT_EXIST;
            // Categories linked to this model by OnlyId are deleted one by one through
            // CategoryOperator; the first failure returns its code and leaves the model row
            // untouched.
            var categoryOperator = new CategoryOperator();
            var categorys =
                _entities.UiModelCategoryLinkEntities
                    .Where(x => x.ModelOnlyId == appearanceModel.OnlyId);
            if (categorys.FirstOrDefault() != null)
            {
                foreach (var data in categorys)
                {
                    var entity =
                        _entities.UiCategoryEntities
                            .FirstOrDefault(x => x.Id == data.CategoryId);
                    var category = DbDataConvert.Convert(entity);
                    var ret = categoryOperator.DeleteCategory(category);
                    if (ret != DBErrorCode.DB_SUCCESSFULLY)
                        return ret;
                }
            }
            // Removing the row and shifting the other Index values are both written by the one
            // SaveChanges below; for example, deleting Index 2 from 0,1,2,3,4 leaves 0,1,2,3.
            var model = appearanceModels.FirstOrDefault();
            _entities.UiAppearanceModelEntities.Remove(model);
            //更新序列号
            UpdateIndexAfterDelete(model);
            _entities.SaveChanges();
            return DBErrorCode.DB_SUCCESSFULLY;
        }

        /// <summary>
        ///     更新外观模式
        /// </summary>
        /// <param name="dbAppearanceModel">外观模式实例</param>
        /// <returns>DBErrorCode</returns>
        public int UpdateAppearanceModel(DbAppearanceModel dbAppearanceModel)
        {
            // The row is found by OnlyId, so its Id can be changed. The duplicate check leaves
            // this row out, so a row with OnlyId 7 can keep Id 3, but changing it to Id 5 fails if
            // another row already has Id 5.
            var appearanceModel = _entities.UiAppearanceModelEntities
                        .FirstOrDefault(x => x.OnlyId == dbAppearanceModel.OnlyId);
            if (appearanceModel == null)
                return DBErrorCode.DB_OBJECT_NOEXIST;
            //更新id重复
            var modelIds = _entities.UiAppearanceModelEntities.Where(x => 
                                                                        x.OnlyId != appearanceModel.OnlyId)
                                                                       .Select(m => m.Id);
            if (modelIds.Contains(dbAppearanceModel.Id))
                return DBErrorCode.DB_OBJECT_EXIST;
            appearanceModel.Id = dbAppearanceModel.Id;
            appearanceModel.NameCn = dbAppearanceModel.NameCn;
            appearanceModel.NameEn = dbAppearanceModel.NameEn;
            appearanceModel.ProductId = dbAppearanceModel.ProductId;
            // The Index is stored as given, and no other rows are shifted, so the caller must
            // supply the position it intends.
            appearanceModel.Index = dbAppearanceModel.Index;
            appearanceModel.DescriptionCn = dbAppearanceModel.DescriptionCn;
            appearanceModel.DescriptionEn = dbAppearanceModel.DescriptionEn;
            appearanceModel.Visible = dbAppearanceModel.Visible;
            _entities.SaveChanges();
            return DBErrorCode.DB_SUCCESSFULLY;
        }

        /// <summary>
        ///     上移
        /// </summary>
        /// <param name="dbAppearanceModel">外观模式</param>
        /// <returns>DBErrorCode</returns>
        public int MoveUp(DbAppearanceModel dbAppearanceModel)
        {
            if (dbAppearanceModel == null)
                return DBErrorCode.DB_OBJECT_INVALID;
            // CanMove checks the Index supplied by the caller, while the swap below uses the
            // stored Index of the row with the same Id.
            if (!CanMove(dbAppearanceModel, Up))
                return DBErrorCode.DB_FAILED;
            var currentModel = _entities.UiAppearanceModelEntities
                                        .FirstOrDefault(x => x.Id == dbAppearanceModel.Id);
            if (currentModel == null)
                return DBErrorCode.DB_FAILED;
            // The neighbour is the row whose Index is one lower, and the two values are swapped;
            // for example, current 3 and neighbour 2 become 2 and 3.
            var nextModel = _entities.UiAppearanceModelEntities
                                        .FirstOrDefault(x => x.Index == (currentModel.Index - 1));
            if (currentModel == null || nextModel == null)
                return DBErrorCode.DB_FAILED;
            currentModel.Index -= 1;
            nextModel.Index += 1;
            _entities.SaveChanges();
            return DBErrorCode.DB_SUCCESSFULLY;
        }

        /// <summary>
        ///     下移
        /// </summary>
        /// <param name="dbAppearanceModel">外观模式</param>
        /// <returns>DBErrorCode</returns>
        public int MoveDown(DbAppearanceModel dbAppearanceModel)
        {
            if (dbAppearanceModel == null)
                return DBErrorCode.DB_OBJECT_INVALID;
            if (!CanMove(dbAppearanceModel, Down))
            {
                return DBErrorCode.DB_FAILED;
            }
            var currentModel = _entities.UiAppearanceModelEntities
                                        .FirstOrDefault(x => x.Id == dbAppearanceModel.Id);
            if (currentModel == null)
                return DBErrorCode.DB_FAILED;
            // The neighbour is the row whose Index is one higher; for example, current 1 and
            // neighbour 2 become 2 and 1.
            var nextModel = _entities.UiAppearanceModelEntities
                                            .FirstOrDefault(x => x.Index == (currentModel.Index + 1));
            if (currentModel == null || nextModel == null)
                return DBErrorCode.DB_FAILED;
            currentModel.Index += 1;
            nextModel.Index -= 1;
            _entities.SaveChanges();
            return DBErrorCode.DB_SUCCESSFULLY;
        }

        /// <summary>
        ///     加载
        /// </summary>
        /// <returns>外观模式列表</returns>
        public ICollection<DbAppearanceModel> LoadAppearanceModels()
        {
            var modelList = new List<DbAppearanceModel>();
            // Rows are sorted ascending by Index, so the list comes back in display order; an
            // empty table gives an empty list.
            var allModels =
                _entities.UiAppearanceModelEntities
                    .OrderBy(x => x.Index);

            foreach (var model in allModels)
            {
                if (model == null)
                    continue;
                modelList.Add(DbDataConvert.Convert(model));
            }
            var retList = modelList;
            return retList;
        }
        /// <summary>
        /// 删除后更新序列
        /// </summary>
        /// <returns>errors</returns>
        private int UpdateIndexAfterDelete(UiAppearanceModelEntity entity)
        {
            // 存于内存
            var model = _entities.UiAppearanceModelEntities.ToList();
            if (model == null)
                return DBErrorCode.DB_OBJECT_NOEXIST;
            // Each loaded row with an Index above the deleted one drops by one. The changes are
            // made only on tracked entities and are saved by the caller's SaveChanges.
            var nowIndex = entity.Index;
            //并行
            Parallel.ForEach(model, modelentity =>
            {
                if (modelentity.Index > nowIndex)
                {
                    modelentity.Index -= 1;
                }
            });
            return DBErrorCode.DB_SUCCESSFULLY;
        }

        /// <summary>
        /// 可否移动
        /// </summary>
        /// <returns>可否移动</returns>
        private bool CanMove(DbAppearanceModel dbAppearanceModel, int moveType)
        {
            if (dbAppearanceModel == null)
                return false;
            // Moving up is allowed for any Index other than 0.
            if (moveType == Up)
                return dbAppearanceModel.Index != 0 ? true : false;
            else
            {   var indexs = _entities.UiAppearanceModelEntities.Select(x => x.Index).ToList();
                // Moving down compares against the largest stored Index; Max on an empty list
                // throws InvalidOperationException.
                var maxNum = indexs.Max();
                return dbAppearanceModel.Index != maxNum ? true : false; 
            }
        }
        #endregion
    }
}
