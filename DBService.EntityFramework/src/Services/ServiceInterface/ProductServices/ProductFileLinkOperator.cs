/*
 * Creates, deletes and re-indexes the rows in ProductFileLinkEntities that tie a product id to
 * file ids, each link carrying an index taken from DBFile.ProductIndex. Every method first checks
 * FileEntities for the files it refers to. It then changes the link set on the context held in
 * _entities, calls SaveChanges once, and reports the outcome as a DBErrorCode value instead of
 * throwing. The class is reached only through GetInstance, since the constructor is private.
 */
using System;
using System.Linq;
using DBService.Common;
using DBService.DBData;
using DBService.Entities;

namespace DBService.Services.ServiceInterface.ProductServices
{
    internal class ProductFileLinkOperator : IProductFileLinkOperator
    {
        private readonly XMLStudioDataEntities _entities = XMLStudioDataEntities.GetInstance();
        private static ProductFileLinkOperator _productFileLinkOperator;

        private ProductFileLinkOperator()
        {
        }

        /// <summary>
        /// Creates the instance on the first call and returns that same object on every later call.
        /// </summary>
        public static ProductFileLinkOperator GetInstance()
        {
            if (_productFileLinkOperator == null)
            {
                _productFileLinkOperator = new ProductFileLinkOperator();
            }
            return _productFileLinkOperator;
        }

        public int AddProductFileLink(int productId, System.Collections.Generic.List<DBFile> dbFiles)
        {
            // The requested ids are used inside the query, so only files that exist are linked:
            // for ids {3, 7, 9} where only 3 and 9 exist, links are added for 3 and 9, 7 is
            // skipped, and the call still reports success.
            var fileIdList = dbFiles.Select(x => x.FileId);
            var fileQuery = from c in _entities.FileEntities
                            where fileIdList.Contains(c.file_id)
                            select c;

            // DB_OBJECT_NOEXIST is returned only when none of the requested ids match a stored
            // file.
            if (!fileQuery.Any())
            {
                return DBErrorCode.DB_OBJECT_NOEXIST;
            }
            var addedEntities = new System.Collections.Generic.List<ProductFileLinkEntity>();
            try
            {
                foreach (var fileEntity in fileQuery)
                {
                    var entity = new ProductFileLinkEntity();
                    entity.product_id = productId;
                    entity.file_id = fileEntity.file_id;
                    // The index comes from the first DBFile with this id, so an id listed twice in
                    // dbFiles yields one link that uses the first entry's ProductIndex.
                    var file = dbFiles.FirstOrDefault(x => x.FileId == fileEntity.file_id);
                    if (file == null)
                    {
                        return DBErrorCode.DB_OBJECT_NOEXIST;
                    }
                    entity.index = file.ProductIndex;
                    _entities.ProductFileLinkEntities.Add(entity);
                    addedEntities.Add(entity);
                }
                // All new links are written in this one SaveChanges call after the loop.
                _entities.SaveChanges();
                return DBErrorCode.DB_SUCCESSFULLY;
            }
            catch (Exception ex)
            {
                var argumentException = new ArgumentException("[Error]Add ProductFileLink Failed", ex);
                DotNet.Log4Net.LogBuilder.Logger.Error(argumentException.ToString());
                // Removing the still-pending additions from the set keeps a later SaveChanges on
                // this context from inserting them again.
                foreach (var added in addedEntities)
                {
                    _entities.ProductFileLinkEntities.Remove(added);
                }
                return DBErrorCode.DB_UNKNON_EXCEPTION;
            }
        }

        public int DeleteProductFileLink(int productionId, System.Collections.Generic.List<int> fileIds)
        {
            var fileQuery = from c in _entities.FileEntities
                            where fileIds.Contains(c.file_id)
                            select c;

            // One matching file is enough to pass this check; requested file ids with no link to
            // the product are simply not removed, and an empty match still saves and reports
            // success.
            if (!fileQuery.Any())
            {
                return DBErrorCode.DB_OBJECT_NOEXIST;
            }

            var entityQuery = from x in _entities.ProductFileLinkEntities
                              where x.product_id == productionId && fileIds.Contains(x.file_id)
                              select x;
            foreach (var entity in entityQuery)
            {
                _entities.ProductFileLinkEntities.Remove(entity);
            }

            try
            {
                _entities.SaveChanges();
                return DBErrorCode.DB_SUCCESSFULLY;
            }
            catch (Exception)
            {
                var argumentException = new ArgumentException("[Error]Add ProductFileLink Failed");
                return DBErrorCode.DB_UNKNON_EXCEPTION;
            }
        }

        public int UpdateProductFileLink(int productId, DBFile dbFile)
        {
            if (dbFile == null)
            {
                return DBErrorCode.DB_OBJECT_INVALID;
            }

            var fileQuery = from c in _entities.FileEntities
                            where c.file_id == dbFile.FileId
                            select c;
            if (!fileQuery.Any())
            {
                return DBErrorCode.DB_OBJECT_NOEXIST;
            }

            var fileEntity = fileQuery.FirstOrDefault();
            if (fileEntity == null)
            {
                return DBErrorCode.DB_OBJECT_INVALID;
            }

            // A missing link yields DB_OBJECT_INVALID, distinct from the DB_OBJECT_NOEXIST
            // returned when the file itself is absent; only the index of an existing link is
            // changed.
            var entity = _entities.ProductFileLinkEntities.FirstOrDefault(x => x.product_id == productId && x.file_id == dbFile.FileId);
            if (entity == null)
            {
                return DBErrorCode.DB_OBJECT_INVALID;
            }
            entity.index = dbFile.ProductIndex;

            try
            {
                _entities.SaveChanges();
                return DBErrorCode.DB_SUCCESSFULLY;
            }
            catch (Exception)
            {
                var argumentException = new ArgumentException("[Error]Add ProductFileLink Failed");
                return DBErrorCode.DB_UNKNON_EXCEPTION;
            }
        }
    }
}
