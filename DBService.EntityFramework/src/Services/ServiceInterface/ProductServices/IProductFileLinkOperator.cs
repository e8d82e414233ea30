/*
 * Declares an internal contract that links DBFile records to a product id, removes links by file
 * ids and updates one linked file.
 */
using System.Collections.Generic;
using DBService.DBData;

namespace DBService.Services.ServiceInterface.ProductServices
{
    interface IProductFileLinkOperator
    {
        int AddProductFileLink(int productId, List<DBFile> dbFiles);
        int DeleteProductFileLink(int productionId, List<int> fileIds);
        int UpdateProductFileLink(int productId,DBFile dbFile);
    }
}
