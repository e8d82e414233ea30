/*
 * Keeps an in-memory cache of DBProduct objects alongside the product rows in the shared
 * XMLStudioDataEntities context, and runs product add, find, update, delete and load operations
 * against both. Writes go to the database first and then to the cache, so a failed save leaves the
 * cache unchanged. Two keys are in play: Id is matched against the entity's id column, while
 * ProductId mirrors product_id, which AddProduct reads back after saving and which UpdateProduct
 * and every link table use. Find methods search only the cache, so LoadProducts must fill it
 * first.
 */
#region using

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using DBService.Common;
using DBService.DBData;
using DBService.Entities;
using DotNet.Log4Net.LogBuilder;

#endregion

namespace DBService.Services.ServiceInterface.ProductServices
{
    internal class ProductOperator : IProductOperator
    {
        #region Instance Creation

        /// <summary>
        /// Single shared instance, created on the first GetInstance call and reused afterwards.
        /// </summary>
        private static ProductOperator _productOperator;
        private readonly XMLStudioDataEntities _entities = XMLStudioDataEntities.GetInstance();
        private readonly DBDataService _dbDataService = DBDataService.GetDataService();
        /// <summary>
        /// Cache returned by GetProducts and filled by LoadProducts and AddProduct; lookups by Id,
        /// file or block read only from here.
        /// </summary>
        private readonly ObservableCollection<DBProduct> _products;

        private ProductOperator()
        {
            _products = new ObservableCollection<DBProduct>();
        }

        /// <summary>
        /// Creates the instance on the first call and returns that same object on every later call;
        /// there is no locking around the check.
        /// </summary>
        public static ProductOperator GetInstance()
        {
            if (_productOperator == null)
                _productOperator = new ProductOperator();
            return _productOperator;
        }

        #endregion

        #region CRUD

        /// <summary>
        /// Returns a DBErrorCode value instead of throwing: zero Id, an existing row with the same
        /// id, or a failed conversion each stop before anything is written.
        /// </summary>
        public int AddProduct(DBProduct dbProduct)
        {
            try
            {
                if (dbProduct.Id == 0)
                    return DBErrorCode.DB_BUSSINESSID_ISZERO;

                var noteProducts = _entities.ProductEntities.Where(c => c.id == dbProduct.Id);
                //如果存在，不再进行添加
                if (noteProducts.Any())
                    return DBErrorCode.DB_OBJECT_EXIST;

                var productEntity = DbDataConvert.Convert(dbProduct);

                if (productEntity == null)
                    return DBErrorCode.DB_OBJECT_INVALID;

                _entities.ProductEntities.Add(productEntity);
                // ProductId is copied back only after SaveChanges, so it carries the product_id
                // the saved entity holds; the same dbProduct object, not a copy, then goes into
                // the cache.
                _entities.SaveChanges();

                //Sync Id to dbProduct's ProductId
                dbProduct.ProductId = productEntity.product_id;

                _products.Add(dbProduct);

                return DBErrorCode.DB_SUCCESSFULLY;
            }
            catch (System.Exception ex)
            {
                // Any exception from the query, conversion or save is logged and reported as
                // DB_UNKNON_EXCEPTION; the product is not added to the cache in that case.
                Logger.Error(string.Format("Error:\n{0}", ex));
                var dbException = new ArgumentException("[Error]Add Product exception: " + ex.Message);
                return DBErrorCode.DB_UNKNON_EXCEPTION;
            }
        }

        /// <summary>
        /// Returns null when the Id is not in the cache, even if the row exists in the database. A
        /// match is copied so the cached object is not altered, then refreshed from the database
        /// with its notes and files.
        /// </summary>
        public DBProduct FindProduct(int productId)
        {
            DBProduct product = null;

            foreach (DBProduct item in _products)
            {
                //Find whether the item exist in cache.
                if (item.Id == productId)
                {
                    product = new DBProduct();
                    product.CopyProduct(item);
                    this.LazyLoadProduct(product);
                    break;
                }
            }
            return product;
        }

        /// <summary>
        /// Returns a copy of the first cached product whose Files contain fileId, or null. Unlike
        /// FindProduct, it does not reload notes or files from the database.
        /// </summary>
        public DBProduct FindProductByFileId(int fileId)
        {
            //根据 ID 获得制定的数据
            DBProduct product = null;

            foreach (DBProduct dbProduct in _products)
            {
                if (!dbProduct.Files.Any(f => f.Id == fileId))
                    continue;

                product = new DBProduct();
                product.CopyProduct(dbProduct);
                return product;
            }

            return product;
        }

        /// <summary>
        /// Flattens the blocks of all files of each cached product; for example, a block with Id 7
        /// in the second file of a product returns a copy of that product. Returns null when no
        /// block matches.
        /// </summary>
        public DBProduct FindProductByBlockId(int blockId)
        {
            DBProduct product = null;

            foreach (var dbProduct in _products)
            {
                if (!dbProduct.Files.SelectMany(x => x.Blocks).Any(b => b.Id == blockId))
                    continue;

                product = new DBProduct();
                product.CopyProduct(dbProduct);
                return product;
            }

            return product;
        }

        /// <summary>
        /// Overwrites product in place with the database state: base fields, each convertible note,
        /// and the files loaded by DBDataService. Returns without change when product is null or no
        /// row has its Id.
        /// </summary>
        public void LazyLoadProduct(DBProduct product)
        {
            if (product == null)
                return;
            var productEntity = _entities.ProductEntities.FirstOrDefault(x => x.id == product.Id);
            if (productEntity == null)
                return;

            var dbProduct = DbDataConvert.Convert(productEntity);

            if (productEntity.NoteProducts != null && productEntity.NoteProducts.Count > 0)
            {  
                foreach (var item in productEntity.NoteProducts)
                {
                    var note = DbDataConvert.Convert(item);
                    if (note == null)
                        continue;
                    dbProduct.Notes.Add(note);
                }
            }

            _dbDataService.LoadFiles(dbProduct);

            product.CopyProduct(dbProduct);
        }

        /// <summary>
        /// Deletes by Id and returns a DBErrorCode. File, note and folder link rows are matched
        /// through product_id and marked for removal before the product row itself.
        /// </summary>
        public int DeleteProduct(int productId)
        {
            int ret;
            try
            {
                var findProducts = _entities.ProductEntities.Where(c => c.id == productId);
                if (!findProducts.Any())
                    return DBErrorCode.DB_OBJECT_NOEXIST;

                var deleteProduct = findProducts.FirstOrDefault();

                if (deleteProduct == null)
                    return DBErrorCode.DB_OBJECT_INVALID;

                //ProductFileLinks
                var findProductFileLinks = _entities.ProductFileLinkEntities
                    .Where(c => c.product_id == deleteProduct.product_id);
                if (findProductFileLinks.FirstOrDefault() != null)
                {
                    foreach (var item in findProductFileLinks)
                    {
                        _entities.ProductFileLinkEntities.Remove(item);
                    }
                }

                //NoteProducts
                var findNoteProducts = _entities.NoteProductEntities
                    .Where(c => c.product_id == deleteProduct.product_id);
                if (findNoteProducts.FirstOrDefault() != null)
                {
                    foreach (var item in findNoteProducts)
                    {
                        _entities.NoteProductEntities.Remove(item);
                    }
                }

                //ProductFolderLink
                var findProductFolderLink = _entities.ProductFolderLinkEntities
                    .Where(c => c.product_id == deleteProduct.product_id);
                if (findProductFolderLink.FirstOrDefault() != null)
                {
                    foreach (var item in findProductFolderLink)
                    {
                        _entities.ProductFolderLinkEntities.Remove(item);
                    }
                }

                deleteProduct.ProductFileLinks.Clear();
                _entities.ProductEntities.Remove(deleteProduct);
                // One SaveChanges commits the link removals and the product removal together; the
                // cache entry goes only after that save succeeds.
                _entities.SaveChanges();

                var dbProduct =  _products.FirstOrDefault(x => x.Id == productId);
                if(dbProduct != null)
                    _products.Remove(dbProduct);

                ret = DBErrorCode.DB_SUCCESSFULLY;
            }
            catch (System.Exception ex)
            {
                Logger.Error(string.Format("Error:\n{0}", ex));
                ret = DBErrorCode.DB_UNKNON_EXCEPTION;

                // The same exception is logged a second time with an operation-specific prefix.
                Logger.Error(string.Format("DeleteProduct Error:\n{0}", ex));
            }
            return ret;
        }

        /// <summary>
        /// Looks the row up by ProductId, not Id, so the caller must pass a product that was added
        /// or loaded before; Id must still be non-zero, and it overwrites the stored id.
        /// </summary>
        public int UpdateProduct(DBProduct dbProduct)
        {
            try
            {
                if (dbProduct.Id == 0)
                    return DBErrorCode.DB_BUSSINESSID_ISZERO;

                var findProducts = _entities.ProductEntities.Where(c => c.product_id == dbProduct.ProductId);
                if (!findProducts.Any())
                    return DBErrorCode.DB_OBJECT_NOEXIST;

                var updateProduct = findProducts.FirstOrDefault();

                if (updateProduct == null)
                    return DBErrorCode.DB_OBJECT_INVALID;

                //更新 Product 基本内容
                updateProduct.id = dbProduct.Id;
                updateProduct.nameEn = dbProduct.NameEn;
                updateProduct.nameCn = dbProduct.NameCn;
                updateProduct.type = dbProduct.ProductType;
                updateProduct.description = dbProduct.Description;

                var folderProductEntity = _entities.ProductFolderLinkEntities
                    .FirstOrDefault(x => x.product_id == dbProduct.ProductId);
                // A product with no folder link fails here after the basic fields are set but
                // before anything is saved, so those edits are undone in the shared context and
                // do not go out with the next SaveChanges.
                if (folderProductEntity == null)
                {
                    _entities.Entry(updateProduct).CurrentValues.SetValues(_entities.Entry(updateProduct).OriginalValues);
                    return DBErrorCode.DB_FAILED;
                }
                // Only the index of the first folder link found for this product is updated.
                folderProductEntity.index = dbProduct.FolderIndex;
                // This save commits the base fields and folder index before notes are synced, so a
                // failure inside SynchronousNotes leaves these changes stored and returns
                // DB_UNKNON_EXCEPTION.
                _entities.SaveChanges();

                //更新 note 相关内容
                SynchronousNotes(updateProduct, dbProduct);

                //更新缓存列表
                var product = _products.FirstOrDefault(x => x.ProductId == dbProduct.ProductId);
                // The cached entry is matched by ProductId and overwritten with the caller's data,
                // including its notes and files.
                if (product != null)
                {
                    product.CopyProduct(dbProduct);
                }

                return DBErrorCode.DB_SUCCESSFULLY;
            }
            catch (System.Exception ex)
            {
                Logger.Error(string.Format("Error:\n{0}", ex));
                int ret = DBErrorCode.DB_UNKNON_EXCEPTION;
                var dbException = new ArgumentException("[Error]Update Product exception: " + ex.Message);
                return ret;
            }
        }

        /// <summary>
        /// Returns -1 and leaves the current cache untouched when the table has no rows; otherwise
        /// it clears the cache and rebuilds it from every row with notes and files, returning 0.
        /// </summary>
        public int LoadProducts()
        {
            var productEntities = from c in _entities.ProductEntities select c;
            if (productEntities.FirstOrDefault() == null)
                return -1;

            _products.Clear();
            foreach (var item in productEntities)
            {
                if (item == null)
                    continue;
                var dbProduct = DbDataConvert.Convert(item);
                if (item.NoteProducts != null && item.NoteProducts.Count > 0)
                {
                    foreach (var noteProduct in item.NoteProducts)
                    {
                        var note = DbDataConvert.Convert(noteProduct);
                        if (note == null)
                            continue;
                        dbProduct.Notes.Add(note);
                    }
                }

                _dbDataService.LoadFiles(dbProduct);

                _products.Add(dbProduct);
            }
            return 0;
        }

        /// <summary>
        /// Fills the given folder, not the shared cache. Returns -1 when the folder has no links or
        /// none of the linked products exist; the folder is cleared only once at least one product
        /// is found.
        /// </summary>
        public int LoadProducts(DBFolder dbProductFolder)
        {
            var productFolderLinkEntities = from c in _entities.ProductFolderLinkEntities
                                     where c.product_folder_id == dbProductFolder.FolderId
                                     select c.product_id;

            //进行具体查询
            if (!productFolderLinkEntities.Any())
                return -1;

            List<ProductEntity> productFolderEntities = new List<ProductEntity>();
            foreach (var productId in productFolderLinkEntities)
            {
                // Links whose product row no longer exists are skipped.
                var productFolder = _entities.ProductEntities.FirstOrDefault(x => x.product_id == productId);
                if (productFolder == null)
                    continue;
                productFolderEntities.Add(productFolder);
            }

            if (!productFolderEntities.Any())
                return -1;

            //重新组织 ProductFolder
            dbProductFolder.ClearProduct();

            foreach (var item in productFolderEntities)
            {
                if (item == null)
                    continue;
                var dbProduct = DbDataConvert.Convert(item);
                if (dbProduct == null)
                    continue;

                if (item.NoteProducts != null && item.NoteProducts.Count > 0)
                {
                    foreach (var noteProduct in item.NoteProducts)
                    {
                        var note = DbDataConvert.Convert(noteProduct);
                        if (note == null)
                            continue;
                        dbProduct.Notes.Add(note);
                    }
                }

                _dbDataService.LoadFiles(dbProduct);

                dbProductFolder.AddProduct(dbProduct);
            }

            return 0;
        }

        /// <summary>
        /// Returns the live cache itself, so callers that add or remove items change what the find
        /// methods see.
        /// </summary>
        public ObservableCollection<DBProduct> GetProducts()
        {
            return _products;
        }

        #endregion

        #region Private Functions

        /// <summary>
        /// Makes the stored note rows match dbProduct.Notes by note_id: new ids are added, missing
        /// ids removed, and remaining ones updated. For example, stored {1, 2} and incoming {2, 3}
        /// add 3, remove 1, and rewrite 2 only if one of its fields differs.
        /// </summary>
        private void SynchronousNotes(ProductEntity productEntity, DBProduct dbProduct)
        {
            //获取与当前数据库交叉的 NoteProductEntities
            var noteBlockEntities = _entities.NoteProductEntities
                .Where(c => c.product_id == productEntity.product_id).ToList();
            List<NoteProductEntity> newNotes = new List<NoteProductEntity>();
            foreach (var x in dbProduct.Notes)
            {
                var note = DbDataConvert.ConvertToNoteProduct(x, dbProduct.ProductId);
                if (note == null)
                    continue;
                newNotes.Add(note);
            }

            //将新的 Note 添加到 Entity 中
            foreach (var note in newNotes)
            {
                if (note == null)
                    continue;
                if (noteBlockEntities.Select(x => x.note_id).Contains(note.note_id))
                    continue;
                productEntity.NoteProducts.Add(note);
            }


            //将删除的 Note 从 Entity 中删除
            var noteProductEntities = new List<NoteProductEntity>(productEntity.NoteProducts.ToList());
            foreach (var noteBlockEntity in noteProductEntities)
            {
                if (newNotes.Select(x => x.note_id).Contains(noteBlockEntity.note_id))
                    continue;
                _entities.NoteProductEntities.Remove(
                    productEntity.NoteProducts.FirstOrDefault(x => x.note_id == noteBlockEntity.note_id));
            }
            // Additions and removals are saved before the update pass, so the query below sees the
            // rows as they now stand.
            _entities.SaveChanges();

            //更新 Entity 中已变化的 Note
            var noteEntities = _entities.NoteProductEntities
                   .Where(c => c.product_id == productEntity.product_id);
            foreach (var noteProductEntity in noteEntities)
            {
                var newNote = newNotes.FirstOrDefault(x => x.note_id == noteProductEntity.note_id);
                if (newNote == null)
                    continue;
                // A true result means all compared fields already match, so the row is left as it
                // is; only rows with at least one difference are rewritten.
                if (CheckProductNoteChanged(newNote, noteProductEntity))
                    continue;
                noteProductEntity.product_id = newNote.product_id;
                noteProductEntity.name = newNote.name;
                noteProductEntity.time = newNote.time;
                noteProductEntity.detail_content = newNote.detail_content;
            }
            _entities.SaveChanges();
        }

        /// <summary>
        /// Returns true only when product_id, name, time and detail_content are all equal, and
        /// false as soon as one of them differs.
        /// </summary>
        private bool CheckProductNoteChanged(NoteProductEntity local, NoteProductEntity entity)
        {
            if (local.product_id != entity.product_id)
                return false;
            if (local.name != entity.name)
                return false;
            if (local.time != entity.time)
                return false;
            if (local.detail_content != entity.detail_content)
                return false;

            return true;
        }

        #endregion
    }
}
