/*
 * Removes or updates links between one product and files; both calls return an int.
 */
using System.Collections.Generic;
using DBService.DBData;

namespace DBService.Services.ServiceInterface.ProductServices
{
    internal interface IProductFileLinkOperator
    {
        int DeleteProductFileLink(int productionId, List<int> fileIds);

        int UpdateProductFileLink(int productId, DBFile dbFile);
    }
}
