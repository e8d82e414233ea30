/*
 * Declares an internal contract for DBProduct records: add, update, delete by id, lookup by
 * product, file or block id, and loading with or without a folder.
 */
using System.Collections.ObjectModel;
using DBService.Common;
using DBService.DBData;
using System.Data.Entity;
using DBService.DBUtils;

namespace DBService.Services.ServiceInterface.ProductServices
{
  interface IProductOperator
    {
        int AddProduct(DBProduct dbProduct);
        DBProduct FindProduct(int productId);
        DBProduct FindProductByFileId(int fileId);
        DBProduct FindProductByBlockId(int blockId);
        int DeleteProduct(int productId);
        int UpdateProduct(DBProduct dbProduct);
        /// <summary>
        /// Neither LoadProducts overload returns products; in this contract only GetProducts
        /// returns a product collection.
        /// </summary>
        int LoadProducts();
        int LoadProducts(DBFolder dbFolder);
        ObservableCollection<DBProduct> GetProducts();
    }
}
