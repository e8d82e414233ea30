/*
 * Keeps an in-memory list of products read from the database, each filled with its notes and
 * files, and answers lookups from that list. The parameterless LoadProducts must run first: the
 * list starts empty and the finders only search it, returning new DBProduct objects filled by
 * CopyProduct. FindProduct also reloads its copy from the database through LazyLoadProduct, while
 * the file and block finders return the cached state. The folder overload of LoadProducts fills a
 * DBFolder instead of the shared list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using DBService.DBData;
using XMLStudio.DBService.DAL.Entities;

namespace DBService.Services.ServiceInterface.ProductServices
{
    partial class ProductOperator : IProductOperator
    {
        private readonly DbOperation _entities = DbOperation.GetInstance();
        private readonly DBDataService _dbDataService = DBDataService.GetDataService();

        /// <summary>
        /// Filled only by the parameterless LoadProducts and returned as-is by GetProducts; the
        /// finders read it but never change it.
        /// </summary>
        private readonly ObservableCollection<DBProduct> _products;


        private ProductOperator()
        {
            _products = new ObservableCollection<DBProduct>();
        }

        /// <summary>
        /// Created on the first GetInstance call and reused afterwards; the private constructor
        /// leaves GetInstance as the only way to get an instance.
        /// </summary>
        private static ProductOperator _productOperator;

        /// <summary>
        /// 获取ProductOperaor工厂
        /// </summary>
        /// <returns></returns>
        public static ProductOperator GetInstance()
        {
            if (_productOperator == null)
            {
                _productOperator = new ProductOperator();
            }
            return _productOperator;
        }

        /// <summary>
        /// 按编号查询产品
        /// </summary>
        /// <param name="productId"></param>
        /// <returns></returns>
        public DBProduct FindProduct(int productId)
        {

            // Returns null when no cached product has this Id, including before LoadProducts has
            // run.
            DBProduct result = null;
            foreach (var product in _products)
            {
                if (product.Id == productId)
                {
                    result = new DBProduct();
                    result.CopyProduct(product);
                    // The copy is then overwritten from the database, so the result can differ
                    // from the cached entry if the data changed since loading.
                    LazyLoadProduct(result);
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// 按文件编号查询产品
        /// </summary>
        /// <param name="fileId"></param>
        /// <returns></returns>
        public DBProduct FindProductByFileId(int fileId)
        {
             
            DBProduct result = null;
            foreach (var product in _products)
            {
                // Matches on any file of the product; the first product holding the file is used
                // and its copy is not reloaded.
                if (product.Files.Any(f => f.Id == fileId))
                {
                    DBProduct dbProduct = new DBProduct();
                    dbProduct.CopyProduct(product);
                    result = dbProduct;
                    break;
                }
            }
            return result;

        }

        /// <summary>
        /// 按模块编号查询产品
        /// </summary>
        /// <param name="blockId"></param>
        /// <returns></returns>
        public DBProduct FindProductByBlockId(int blockId)
        {
            
            DBProduct result = null;
            foreach (var product in _products)
            {
                // Blocks are flattened across all files of the product, so a block is found no
                // matter which file holds it.
                var dbBlocks = product.Files.SelectMany(x => x.Blocks);
                if (dbBlocks.Any(b => b.Id == blockId))
                {
                    DBProduct dbProduct = new DBProduct();
                    dbProduct.CopyProduct(product);
                    result = dbProduct;
                    break;
                }
            }
            return result;
          
        }

        /// <summary>
        /// 延迟加载产品下的关系表
        /// </summary>
        /// <param name="product"></param>
        public void LazyLoadProduct(DBProduct product)
        {
            // Refreshes product in place from the database. The entity is found by its id and its
            // notes by product_id, files are loaded by LoadFiles, and the result is copied back
            // onto the object passed in. A null product, or an id with no matching row, leaves
            // product unchanged.
            if (product == null)
            {
                return;
            }
            var entityProduct = _entities.Query.QueryAllRecords<Product>().FirstOrDefault(x => x.id == product.Id);
            if (entityProduct == null)
            {

                return;
            }
            var tempProduct = entityProduct.Convert();
            var notes = _entities.Query.QueryAllRecords<NoteProduct>()
                .Where(x => x.product_id == entityProduct.product_id);
            if (notes != null && notes.Count() > 0)
            {
                foreach (var note in notes)
                {
                    var tempNote = note.Convert();
                    if (tempNote != null)
                    {
                        tempProduct.Notes.Add(tempNote);
                    }
                }
            }
            
            _dbDataService.LoadFiles(tempProduct);
            product.CopyProduct(tempProduct);
            
        }

        /// <summary>
        /// 加载所有产品
        /// </summary>
        /// <returns></returns>
        public int LoadProducts()
        {
            // Both tables are read once up front; notes are then matched to each product by
            // product_id.
            var products = _entities.Query.QueryAllRecords<Product>();
            var allNotes = _entities.Query.QueryAllRecords<NoteProduct>();
            #region test20130508

            // With no product rows the method returns -1 before clearing, so the existing list
            // stays as it was; 0 means the list was rebuilt.
            if (products.FirstOrDefault() == null)
            {
                return -1;
            }
            // The list is cleared and refilled rather than replaced, so the collection returned by
            // GetProducts is the same object before and after a reload.
            _products.Clear();
            foreach (var entityProduct in products)
            {
                if (entityProduct != null)
                {
                    DBProduct tempProduct = entityProduct.Convert();
                    var notes = allNotes.Where(x => x.product_id == entityProduct.product_id);
                    if (notes != null && notes.Count() > 0)
                    {
                        foreach (var note in notes)
                        {
                            var tempNote = note.Convert();
                            if (tempNote != null)
                            {
                                tempProduct.Notes.Add(tempNote);
                            }
                        }
                    }
                    // Files are attached before the product is added to the list, so anything
                    // watching the collection sees it fully loaded.
                    _dbDataService.LoadFiles(tempProduct);
                    _products.Add(tempProduct);
                }


            }
            #endregion

            return 0;
        }


        /// <summary>
        /// 加载产品文件夹下面的产品
        /// </summary>
        /// <param name="dbProductFolder"></param>
        /// <returns></returns>
        public int LoadProducts(DBFolder dbProductFolder)
        {
            // Links are matched on FolderId and yield product_id values, which are then looked up
            // one by one in the Product table.
            var ids = _entities.Query.QueryAllRecords<ProductFolderLink>()
                .Where(x => x.product_folder_id == dbProductFolder.FolderId).Select(x => x.product_id);
            if (!ids.Any())
            {
                return -1;
            }
            List<Product> productList = new List<Product>();
            foreach (var productId in ids)
            {
                // Ids with no matching product row are dropped.
                Product product =
                    _entities.Query.QueryAllRecords<Product>().FirstOrDefault(x => x.product_id == productId);
                if (product!=null)
                {
                    productList.Add(product);
                }
            }
           
            // Both -1 returns come before ClearProduct, so a folder with no links or no existing
            // products keeps its current contents.
            if (!productList.Any())
            {
                return -1;
            }
            // Only the folder is refilled; the shared _products list is left untouched.
            dbProductFolder.ClearProduct();
            var allNotes = _entities.Query.QueryAllRecords<NoteProduct>();
            foreach (var entityProduct in productList)
            {
                if (entityProduct != null)
                {
                    var notes = allNotes.Where(x => x.product_id == entityProduct.product_id);
                    DBProduct tempProduct = entityProduct.Convert();
                    if (tempProduct != null)
                    {
                        if (notes != null && notes.Count() > 0)
                        {
                            foreach (var note in notes)
                            {
                                var tempNote = note.Convert();
                                if (tempNote != null)
                                {
                                    tempProduct.Notes.Add(tempNote);
                                }
                            }
                        }
                        _dbDataService.LoadFiles(tempProduct);
                        dbProductFolder.AddProduct(tempProduct);
                    }
                }

            }
            
            return 0;
        }

        /// <summary>
        /// 获取所有产品
        /// </summary>
        /// <returns></returns>
        public ObservableCollection<DBProduct> GetProducts()
        {      
            // Returns the cached collection itself, so any change a caller makes to it also
            // changes what the finders search.
            return _products;
        }

        //产品Note数据未发生变化时，return true
        private bool CheckProductNoteChanged(NoteProduct local, NoteProduct entity)
        {
            // Compares exactly four fields and returns false at the first mismatch; fields other
            // than product_id, name, time and detail_content are ignored.
            if (local.product_id != entity.product_id)
            {
                return false;
            }
            if (local.name != entity.name)
            {
                return false;
            }
            if (local.time != entity.time)
            {
                return false;
            }
            if (local.detail_content != entity.detail_content)
            {
                return false;
            }


            return true;
               
        }
    }
}
