/*
 * Declares an internal contract over a DBFolder tree: folders are added, removed by id and
 * updated, the root is fetched, and a folder's child folders and products load as observable
 * collections.
 */
using System.Collections.ObjectModel;
using DBService.DBData;

namespace DBService.Services.ServiceInterface.ProductServices
{
    interface IProductFolderOperator
    {
        int AddProductFolder(DBFolder productFolder);
        int DeleteProductFolder(int productFolderId);
        int UpdateProductFolder(DBFolder productFolder);
        DBFolder GetRootProductFolder();
        ObservableCollection<DBFolder> LoadChildProductFolder(DBFolder parentFolder);
        ObservableCollection<DBProduct> LoadChildProduct(DBFolder parentFolder);
    }
}
