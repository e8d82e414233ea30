/*
 * Moves DBParam objects into and out of the ParamEntities and IODefineEntities sets of one entity
 * context, through a single lazily created service instance. Parameters of type IO, SystemIO or
 * MemoryIO own a second row in IODefineEntities under the same param id. The writers keep that row
 * in step, and the readers serialize it into the returned DBParam's Extension. Private helpers
 * only stage rows, while the public writers stage a whole list and call SaveChanges once at the
 * end. Caught errors are logged and reported as DB_UNKNON_EXCEPTION, and readers return null
 * instead of an empty list.
 */
using DBService.DBData;
using DBService.Entities;
using DotNet.Log4Net.LogBuilder;
using System;
using System.Data;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using DBService.Common;

namespace DBService.Services.ServiceInterface
{
    public class DbParamsService : IDbParamsService
    {
        #region 单例模式

        /// <summary>
        /// Holds the one instance handed out by GetInstance; it stays null until the first call.
        /// </summary>
        private static DbParamsService _dbParamsService;

        /// <summary>
        /// Creates the instance on the first call and returns that same object afterwards; the
        /// private constructor leaves this as the only way to get one.
        /// </summary>
        public static DbParamsService GetInstance()
        {
            if (_dbParamsService == null)
                _dbParamsService = new DbParamsService();
            return _dbParamsService;
        }
        #endregion

        /// <summary>
        /// The context is obtained once, when the instance is built. Every query and SaveChanges in
        /// this class goes through it, so a save here also writes anything other code has staged on
        /// the same context.
        /// </summary>
        private readonly XMLStudioDataEntities _entities = XMLStudioDataEntities.GetInstance();

        private DbParamsService() { }

        /// <summary>
        /// Stages one parameter row without saving. It returns DB_OBJECT_INVALID for a null
        /// parameter or when conversion yields null, so a rejected row can be told apart from a
        /// staged one.
        /// </summary>
        private int AddParam(DBParam param)
        {
            try
            {
                if (param == null) return DBErrorCode.DB_OBJECT_INVALID;
                var entity = DbDataConvert.Convert(param);
                if (entity == null) return DBErrorCode.DB_OBJECT_INVALID;
                _entities.ParamEntities.Add(entity);
                return DBErrorCode.DB_SUCCESSFULLY;
            }
            catch (Exception e)
            {
                Logger.Error($"Error:\n{e}");
            }

            return DBErrorCode.DB_UNKNON_EXCEPTION;
        }

        /// <summary>
        /// Stages the I/O definition row for a parameter under the same rules as AddParam: no save,
        /// and DB_OBJECT_INVALID for null input or a null conversion.
        /// </summary>
        private int AddIODefineParam(DBParam ioDefineParam)
        {
            try
            {
                if (ioDefineParam == null) return DBErrorCode.DB_OBJECT_INVALID;
                var entity = DbDataConvert.Convert(ioDefineParam);
                if (entity == null) return DBErrorCode.DB_OBJECT_INVALID;
                _entities.IODefineEntities.Add(entity);               
                return DBErrorCode.DB_SUCCESSFULLY;
            }
            catch (Exception e)
            {
                Logger.Error($"Error:\n{e}");
            }

            return DBErrorCode.DB_UNKNON_EXCEPTION;
        }

        /// <summary>
        /// Adds a batch with one save. The caller's list is changed in place: each slot is replaced
        /// by a clone of its element, so after the call the list holds the copies that were staged,
        /// not the objects passed in. A null list returns DB_OBJECT_INVALID. A null element throws
        /// on Clone and ends in the catch block, so nothing from the batch is saved.
        /// </summary>
        public int AddParams(List<DBParam> paramList)
        {
            try
            {
                if (paramList == null) return DBErrorCode.DB_OBJECT_INVALID;

                for (int i = 0; i < paramList.Count; i++)
                {
                    paramList[i] = (DBParam)paramList[i].Clone();
                }

                foreach (var param in paramList)
                {
                    // The helpers' return codes are not checked, so an element that fails
                    // conversion is left out while the batch still reports success.
                    AddParam(param);

                    // These three types also get an I/O definition row; every other type gets only
                    // the parameter row.
                    if (param.ParamType == (int)DBParamType.IO || param.ParamType == (int)DBParamType.SystemIO || param.ParamType == (int)DBParamType.MemoryIO)
                    {
                        AddIODefineParam(param);
                    }
                }

                // One save for the whole batch: either every staged row is written, or the
                // exception is logged, nothing from this batch is saved and its rows are dropped.
                _entities.SaveChanges();

                return DBErrorCode.DB_SUCCESSFULLY;
            }
            catch (Exception e)
            {
                Logger.Error($"Error:\n{e}");
                // Drop the unsaved parameter and I/O definition rows, this batch's among them, from
                // the shared context so later saves do not retry them.
                foreach (var added in _entities.ParamEntities.Local.Where(x => _entities.Entry(x).State == System.Data.Entity.EntityState.Added).ToList())
                {
                    _entities.ParamEntities.Remove(added);
                }
                foreach (var added in _entities.IODefineEntities.Local.Where(x => _entities.Entry(x).State == System.Data.Entity.EntityState.Added).ToList())
                {
                    _entities.IODefineEntities.Remove(added);
                }
            }

            return DBErrorCode.DB_UNKNON_EXCEPTION;
        }

        /// <summary>
        /// Removes the parameter rows whose ids appear in the list, then saves. Ids with no row are
        /// ignored. Only when none match, an empty list included, does it return DB_OBJECT_NOEXIST.
        /// Rows in IODefineEntities are not touched here.
        /// </summary>
        public int DeleteParams(List<int> paramIdList)
        {
            try
            {
                if (paramIdList == null) return DBErrorCode.DB_OBJECT_INVALID;
                var entities = _entities.ParamEntities.Where(c => paramIdList.Contains(c.param_id));
                if (!entities.Any())
                    return DBErrorCode.DB_OBJECT_NOEXIST;
                foreach (var dbParamEntity in entities)
                {
                    _entities.ParamEntities.Remove(dbParamEntity);
                }

                _entities.SaveChanges();
                return DBErrorCode.DB_SUCCESSFULLY;
            }
            catch (Exception e)
            {
                Logger.Error($"Error:\n{e}");
            }

            return DBErrorCode.DB_UNKNON_EXCEPTION;
        }

        /// <summary>
        /// Updates in two passes and saves once. The first pass copies every field from the input
        /// onto parameter rows that already exist and passes over ids with no row. If no id matches
        /// at all, it returns DB_OBJECT_NodELETE before anything changes. The second pass rebuilds
        /// I/O definition rows: for IO, SystemIO and MemoryIO it removes the stored row and stages
        /// a fresh one from the input. For any other type it only removes the stored row, so
        /// changing a parameter away from an I/O type drops its definition.
        /// </summary>
        public int UpdateParams(List<DBParam> paramList)
        {
            try
            {
                if (paramList == null) return DBErrorCode.DB_OBJECT_INVALID;

                var paramIds = paramList.Select(c => c.ParamId).ToList();
                var entities = _entities.ParamEntities.Where(c => paramIds.Contains(c.param_id));
                if (!entities.Any())
                    return DBErrorCode.DB_OBJECT_NodELETE;
                foreach (var paramEntity in entities)
                {
                    // When the input holds several parameters with the same id, only the first
                    // one's values are written.
                    var param = paramList.FirstOrDefault(c => c.ParamId == paramEntity.param_id);
                    if (param == null) continue;
                    // Absent nullable values are stored as DBNull.Value rather than null; the cast
                    // to object gives both branches of each conditional one type.
                    paramEntity.default_value = param.DefaultValue == null ? (object)DBNull.Value : param.DefaultValue.Value;
                    paramEntity.description = param.Description;
                    paramEntity.extension = param.Extension == null ? (object)DBNull.Value : param.Extension.Value;
                    paramEntity.param_name = param.ParamName;
                    paramEntity.param_type = param.ParamType;
                    paramEntity.param_value = param.ParamValue == null ? (object)DBNull.Value : param.ParamValue.Value;
                    paramEntity.timestamp = param.Timestamp;
                    paramEntity.vendor = param.Vendor;
                    paramEntity.is_address_param = param.IsAddressParam;
                    paramEntity.input_output_type = param.InputOutputType;
                    paramEntity.is_low_valid = param.IsLowValid;
                    paramEntity.modularID = param.ModularID;
                    paramEntity.default_address = param.DefaultAddress == null ? (object)DBNull.Value : param.DefaultAddress.Value;
                    paramEntity.default_offset_address = param.DefaultOffsetAddress == null ? (object)DBNull.Value : param.DefaultOffsetAddress.Value;
                    paramEntity.current_offset_address = param.CurrentOffsetAddress == null ? (object)DBNull.Value : param.CurrentOffsetAddress.Value;
                   
                }

                foreach (var param in paramList)
                {
                    if (param.ParamType == (int)DBParamType.IO || param.ParamType == (int)DBParamType.SystemIO || param.ParamType == (int)DBParamType.MemoryIO)
                    {

                        // Only the first matching definition row is removed before the replacement
                        // is staged.
                        var ioDefineEntity = _entities.IODefineEntities.Where(c => param.ParamId == c.param_id);

                        if (ioDefineEntity.Any())
                        {
                            _entities.IODefineEntities.Remove(ioDefineEntity.FirstOrDefault());
                        }

                        var ioDefineParam = DbDataConvert.Convert(param);

                        // An id with no parameter row gets no rebuilt definition row, matching
                        // the first pass, which only changes rows that already exist.
                        var paramEntity = _entities.ParamEntities.Where(c => param.ParamId == c.param_id);
                        var storedParamEntity = paramEntity.FirstOrDefault();
                        // Existence is checked against ParamEntities again because this pass walks
                        // the input list, not the rows the first pass found.
                        if (storedParamEntity == null) continue;
                        storedParamEntity.current_offset_address = param.CurrentOffsetAddress == null ? (object)DBNull.Value : param.CurrentOffsetAddress.Value;


                        // The return code is ignored, so if conversion yields null the old
                        // definition row is still removed and no new one is staged.
                        AddIODefineParam(ioDefineParam);
                    }
                    else
                    {
                        // Non-I/O types keep no definition row, so any stored one is removed.
                        var ioDefineEntity = _entities.IODefineEntities.Where(c => param.ParamId == c.param_id);

                        if (ioDefineEntity.Any())
                        {
                            _entities.IODefineEntities.Remove(ioDefineEntity.FirstOrDefault());
                        }
                    }
                }
             
                _entities.SaveChanges();
                return DBErrorCode.DB_SUCCESSFULLY;
            }
            catch (Exception e)
            {
                Logger.Error($"Error:\n{e}");
            }

            return DBErrorCode.DB_UNKNON_EXCEPTION;
        }

        /// <summary>
        /// Returns converted parameters that match a predicate over ParamEntity. An I/O parameter
        /// with no definition row is left out of the result. When it has several, the loop
        /// overwrites Extension each time, so the last one that converts wins. Returns null when
        /// nothing matches, when every conversion fails, or on an exception.
        /// </summary>
        public List<DBParam> GetDbParams(Expression<Func<ParamEntity, bool>> predicate)
        {
            try
            {
                var paramEntities = _entities.ParamEntities.Where(predicate);
                if (!paramEntities.Any()) return null;

                var dbParams = new List<DBParam>();
                foreach (var paramEntity in paramEntities)
                {
                    var dbParam = DbDataConvert.Convert(paramEntity);
                    if (dbParam == null) continue;

                    if (dbParam.ParamType == (int) DBParamType.IO || dbParam.ParamType == (int)DBParamType.SystemIO || dbParam.ParamType == (int)DBParamType.MemoryIO)
                    {

                        var ioDefineEntities = _entities.IODefineEntities.Where(c => paramEntity.param_id == c.param_id);
                        if (!ioDefineEntities.Any())
                        {
                            continue;
                        }

                        foreach (var ioEntity in ioDefineEntities)
                        {
                            var ioParam = DbDataConvert.Convert(ioEntity);
                            if (ioParam == null)
                                continue;

                            // Replaces whatever Extension the parameter conversion set with the
                            // serialized I/O definition.
                            dbParam.Extension = DBService.Common.ObjectSerializePackage.Serialize(ioParam);
                        }
                    }
                    dbParams.Add(dbParam);
                }

                if (dbParams.Count == 0) return null;
                return dbParams;
            }
            catch (Exception e)
            {
                Logger.Error($"Error:\n{e}");
            }

            return null;
        }

        /// <summary>
        /// Returns every parameter, like GetDbParams with no filter, but with two differences. An
        /// I/O parameter without a definition row is still returned, keeping the Extension its
        /// conversion produced. Only the first definition row is read. A parameter whose definition
        /// row fails to convert is dropped from the result.
        /// </summary>
        public List<DBParam> GetAllDbParams()
        {
            try
            {
                var paramEntities = _entities.ParamEntities;
                if (!paramEntities.Any()) return null;

                var dbParams = new List<DBParam>();
                foreach (var paramEntity in paramEntities)
                {
                    var dbParam = DbDataConvert.Convert(paramEntity);
                    if (dbParam == null) continue;

                    if (dbParam.ParamType == (int) DBParamType.IO || dbParam.ParamType == (int)DBParamType.SystemIO || dbParam.ParamType == (int)DBParamType.MemoryIO)
                    {               
                        var ioDefineEntities = _entities.IODefineEntities.Where(c => c.param_id == paramEntity.param_id);

                        if (ioDefineEntities.Any())
                        {
                            var ioEntity = ioDefineEntities.FirstOrDefault();


                            var ioParam = DbDataConvert.Convert(ioEntity);
                            if (ioParam == null)
                                continue;

                            dbParam.Extension = DBService.Common.ObjectSerializePackage.Serialize(ioParam);
                        }
                    }
                    dbParams.Add(dbParam);
                }

                if (dbParams.Count == 0) return null;
                return dbParams;
            }
            catch (Exception e)
            {
                Logger.Error($"Error:\n{e}");
            }

            return null;
        }

        /// <summary>
        /// Writes whatever is staged on the context, whoever staged it. Unlike the other methods it
        /// catches nothing, so a failed save throws to the caller.
        /// </summary>
        public int SaveChanges()
        {
            _entities.SaveChanges();
            return DBErrorCode.DB_SUCCESSFULLY;
        }
    }
}
