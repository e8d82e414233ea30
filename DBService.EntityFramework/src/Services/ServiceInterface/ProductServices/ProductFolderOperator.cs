/*
 * Maintains a tree of product folders in ProductFolderEntities, where a folder's sub_folder value
 * holds the id of the folder it sits under and the root is the row with sub_folder 0 named
 * "RootProductFolder". Products are attached to folders through ProductFolderLinkEntities.
 * Deleting a folder walks the tree downward: it deletes each linked product through the product
 * operator, recurses into child folders, and only then removes the folder itself. The loading
 * methods convert entities into DBFolder and DBProduct objects, pulling in products or files
 * through the product operator and DBDataService. Write failures come back as DBErrorCode values,
 * and lookups that find nothing return null.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using DBService.Common;
using DBService.DBData;
using DBService.Entities;
using DBService.Services;
using DotNet.Log4Net.LogBuilder;

namespace DBService.Services.ServiceInterface.ProductServices
{
    internal class ProductFolderOperator : IProductFolderOperator
    {
        private readonly XMLStudioDataEntities _entities;
        private readonly IProductOperator _iProductOperator;
        private readonly DBDataService _dbDataService;
        private static ProductFolderOperator _productFolderOperator;

        /// <summary>
        /// Creates the instance on the first call and returns that same object on every later call.
        /// </summary>
        public static ProductFolderOperator GetInstance()
        {
            if (_productFolderOperator == null)
            {
                _productFolderOperator = new ProductFolderOperator();
            }
            return _productFolderOperator;
        }

        /// <summary>
        /// The context, the product operator and the data service are all fetched here once,
        /// through their own GetInstance or GetDataService accessors.
        /// </summary>
        private ProductFolderOperator()
        {
            _entities = XMLStudioDataEntities.GetInstance();
            _iProductOperator = ProductOperator.GetInstance();
            _dbDataService = DBDataService.GetDataService();
        }

        public int AddProductFolder(DBFolder productFolder)
        {
            try
            {
                var entityProductFolderQuery = from c in _entities.ProductFolderEntities
                                             where c.product_folder_id == productFolder.FolderId
                                             select c;
                // A folder whose FolderId already matches a stored row is rejected with
                // DB_OBJECT_EXIST before any conversion is attempted.
                if (entityProductFolderQuery.Any())
                {
                    return DBErrorCode.DB_OBJECT_EXIST;
                }
                var entity = DbDataConvert.ConvertToProductFolderEntity(productFolder);
                if (entity == null)
                {
                    return DBErrorCode.DB_OBJECT_INVALID;
                }
                _entities.ProductFolderEntities.Add(entity);
                _entities.SaveChanges();
                // After SaveChanges the entity's product_folder_id is copied back, so the caller's
                // DBFolder carries whatever key the saved row holds.
                productFolder.FolderId = entity.product_folder_id;
                return DBErrorCode.DB_SUCCESSFULLY;
            }
            catch (Exception ex)
            {
                LogBuilder.Logger.Error(string.Format("Error:\n{0}", ex));
                var argumentException = new ArgumentException("[Error]AddProductFolder exception: " + ex.Message);
                return DBErrorCode.DB_UNKNON_EXCEPTION;
            }
        }

        /// <summary>
        /// An unknown id returns DB_OBJECT_NOEXIST; any exception thrown during the cascade is
        /// logged and mapped to DB_UNKNON_EXCEPTION.
        /// </summary>
        public int DeleteProductFolder(int productFolderId)
        {
            try
            {
                var queryForAll =
                    from c in _entities.ProductFolderEntities
                    where c.product_folder_id == productFolderId
                    select c;
                if (!queryForAll.Any())
                {
                    return DBErrorCode.DB_OBJECT_NOEXIST;
                }
                var productFolderEntity = queryForAll.FirstOrDefault();
                if (productFolderEntity == null)
                {
                    return DBErrorCode.DB_OBJECT_INVALID;
                }
                var entity = queryForAll.FirstOrDefault();
                if (entity == null)
                {
                    return DBErrorCode.DB_OBJECT_INVALID;
                }
                // Products linked to this folder are deleted first. The first non-success result
                // from DeleteProduct is returned at once, before this folder or any of its
                // children is removed.
                var products = from c in _entities.ProductFolderLinkEntities
                          where c.product_folder_id == productFolderEntity.product_folder_id
                          select c;
                if (products.FirstOrDefault() != null)
                {
                    foreach (var productFolderLinkEntity in products)
                    {
                        // A link with no Product leaves iResult at 0, which is then checked
                        // against DB_SUCCESSFULLY like any other result.
                        var iResult = 0;
                        if (productFolderLinkEntity.Product != null)
                        {
                            iResult = _iProductOperator.DeleteProduct(productFolderLinkEntity.Product.id);
                        }
                        if (iResult != DBErrorCode.DB_SUCCESSFULLY)
                        {
                            return iResult;
                        }
                    }
                }

                // Clearing the navigation collection drops the folder's links in the context
                // before the folder row is removed.
                entity.ProductFolderLinks.Clear();

                var queryProductFolder =
                    from c in _entities.ProductFolderEntities
                    where c.sub_folder == productFolderEntity.product_folder_id
                    select c;
                if (queryProductFolder.Any())
                {
                    // ToList takes a snapshot of the children before recursing, because each
                    // recursive call removes rows and calls SaveChanges. Since each child is saved
                    // by its own call, children deleted before a failing sibling stay deleted.
                    foreach (var productFolderEntity1 in queryProductFolder.ToList())
                    {
                        var iResult = DeleteProductFolder(productFolderEntity1.product_folder_id);
                        if (iResult != DBErrorCode.DB_SUCCESSFULLY)
                        {
                            return iResult;
                        }
                    }
                }
                // The folder is removed last, after its products and every descendant. For folder
                // A holding child B, which holds grandchild C, C is saved away first, then B, then
                // A.
                _entities.ProductFolderEntities.Remove(entity);
                _entities.SaveChanges();
                return DBErrorCode.DB_SUCCESSFULLY;
            }
            catch (Exception ex)
            {
                LogBuilder.Logger.Error(string.Format("Error:\n{0}", ex));
                var argumentException = new ArgumentException("[Error]Delete BlockFolder exception: " + ex.Message);
                return DBErrorCode.DB_UNKNON_EXCEPTION;
            }
        }

        public int UpdateProductFolder(DBFolder productFolder)
        {
            try
            {
                var query = from c in _entities.ProductFolderEntities
                            where c.product_folder_id == productFolder.FolderId
                            select c;

                if (!query.Any())
                {
                    return DBErrorCode.DB_OBJECT_NOEXIST;
                }
                var entity = query.FirstOrDefault();
                if (entity == null)
                {
                    return DBErrorCode.DB_OBJECT_INVALID;
                }
                // All three fields are overwritten from productFolder, so moving a folder means
                // passing the new parent id in SubFolder.
                entity.sub_folder = productFolder.SubFolder;
                entity.name = productFolder.Name;
                entity.index = productFolder.Index;
                _entities.SaveChanges();
                return DBErrorCode.DB_SUCCESSFULLY;
            }
            catch (Exception ex)
            {
                LogBuilder.Logger.Error(string.Format("Error:\n{0}", ex));
                var argumentException = new ArgumentException("[Error]Update ProductFolder exception: " + ex.Message);
                return DBErrorCode.DB_UNKNON_EXCEPTION;
            }
        }

        public DBFolder GetRootProductFolder()
        {
            // If several rows match, the first one the query returns is used.
            var query = from c in _entities.ProductFolderEntities
                        where c.sub_folder == 0 && c.name == "RootProductFolder"
                        select c;

            if (!query.Any())
            {
                return null;
            }
            var entity = query.FirstOrDefault();
            if (entity == null)
            {
                return null;
            }
            var folder = DbDataConvert.Convert(entity);
            return folder;
        }

        /// <summary>
        /// Returns the folders whose sub_folder equals the parent's id. It returns null, not an
        /// empty collection, when the parent is missing, it has no children, or any child fails to
        /// convert, so callers must test for null.
        /// </summary>
        public ObservableCollection<DBFolder> LoadChildProductFolder(DBFolder parentFolder)
        {
            var query = from c in _entities.ProductFolderEntities
                        where c.product_folder_id == parentFolder.FolderId
                        select c;

            if (!query.Any())
            {
                return null;
            }

            var entityProductFolder = query.FirstOrDefault();
            if (entityProductFolder == null)
            {
                return null;
            }

            var queryProductFolder = from c in _entities.ProductFolderEntities
                                     where c.sub_folder == entityProductFolder.product_folder_id
                                     select c;
            if (!queryProductFolder.Any())
            {
                return null;
            }

            var dbFolders = new ObservableCollection<DBFolder>();
            foreach (var entity in queryProductFolder)
            {
                if (entity == null)
                {
                    return null;
                }
                var dbFolder = DbDataConvert.Convert(entity);
                if (dbFolder == null)
                {
                    return null;
                }
                // Only folders that DBCheckService reports as the last level get their products
                // loaded onto the DBFolder through the product operator.
                if (DBCheckService.CheckIsProductFolderTheLast(dbFolder))
                {
                    _iProductOperator.LoadProducts(dbFolder);
                }
                dbFolders.Add(dbFolder);
            }
            return dbFolders;
        }

        /// <summary>
        /// Builds DBProduct objects from the folder's links and loads each product's files through
        /// DBDataService. It returns null when the folder has no links or any link lacks a Product
        /// or fails to convert, discarding any products already built.
        /// </summary>
        public ObservableCollection<DBProduct> LoadChildProduct(DBFolder parentFolder)
        {
            var queryProductFolderLinkEntity = from c in _entities.ProductFolderLinkEntities
                                               where c.product_folder_id == parentFolder.FolderId
                                               select c;
            if (!queryProductFolderLinkEntity.Any())
            {
                return null;
            }
            var dbProducts = new ObservableCollection<DBProduct>();
            foreach (var linkEntity in queryProductFolderLinkEntity)
            {
                if (linkEntity == null)
                {
                    return null;
                }
                var entityProduction = linkEntity.Product;
                if (entityProduction == null)
                {
                    return null;
                }
                var product = DbDataConvert.Convert(entityProduction);
                if (product == null)
                {
                    return null;
                }
                _dbDataService.LoadFiles(product);
                dbProducts.Add(product);
            }
            return dbProducts;
        }
    }
}
