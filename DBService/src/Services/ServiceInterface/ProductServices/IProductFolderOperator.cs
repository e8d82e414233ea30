/*
 * Manages product folders as a tree: add, delete and update folders, fetch the root, then walk
 * down with the child-folder and child-product loaders.
 */
using System.Collections.ObjectModel;
using DBService.DBData;

namespace DBService.Services.ServiceInterface.ProductServices
{
    internal interface IProductFolderOperator
    {
        int AddProductFolder(DBFolder productFolder);
        int DeleteProductFolder(int productFolderId);
        int UpdateProductFolder(DBFolder productFolder);
        /// <summary>
        /// 获得根文件夹
        /// </summary>
        DBFolder GetRootProductFolder();

        ObservableCollection<DBFolder> LoadChildProductFolder(DBFolder parentFolder);

        ObservableCollection<DBProduct> LoadChildProduct(DBFolder parentFolder);
    }
}
