/*
 * Finds a product by its own id, a file id or a block id; LoadProducts returns an int and takes an
 * optional folder, while GetProducts returns an observable collection.
 */
using System.Collections.ObjectModel;
using DBService.DBData;

namespace DBService.Services.ServiceInterface.ProductServices
{
    internal interface IProductOperator
    {
        DBProduct FindProduct(int productId);

        DBProduct FindProductByFileId(int fileId);

        DBProduct FindProductByBlockId(int blockId);

        int LoadProducts();

        int LoadProducts(DBFolder dbFolder);

        ObservableCollection<DBProduct> GetProducts();
    }
}
