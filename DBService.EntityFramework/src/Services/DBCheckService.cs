/*
 * Answers whether a folder is a leaf in one of three folder tables: block, file or product. Each
 * method looks up the row whose id equals FolderId, then searches the same table for any row whose
 * sub_folder equals that id; the folder counts as last only when its row exists and no such row is
 * found.
 */
using System.Linq;
using DBService.DBData;
using DBService.Entities;

namespace DBService.Services
{
    public class DBCheckService
    {
        /// <summary>
        /// One instance from GetInstance is held by the type and shared by all three methods.
        /// </summary>
        private static readonly XMLStudioDataEntities Entities = XMLStudioDataEntities.GetInstance();
        /// <summary>
        /// 检查数据库folder是否是该blockfolder下属最后一节
        /// </summary>
        /// <param name="dbFolder"></param>
        /// <returns></returns>
        public static bool CheckIsBlockFolderTheLast(DBFolder dbFolder)
        {
            // A null folder and an id with no matching row both return false, so false does not by
            // itself mean the folder has sub-folders.
            if (dbFolder == null) return false;
            var folder = from c in Entities.BlockFolderEntities
                         where c.block_folder_id == dbFolder.FolderId
                         select c;
            if (!folder.Any()) return false;
            var entityFolder = folder.FirstOrDefault();
            if (entityFolder == null) return false;
            // Rows whose sub_folder holds this folder's id are treated as its children; for folder
            // id 5, a single row with sub_folder 5 makes the result false.
            var subFolders = from c in Entities.BlockFolderEntities
                             where c.sub_folder == entityFolder.block_folder_id
                             select c;
            return !subFolders.Any();
        }
        /// <summary>
        /// 检查数据库folder是否是该filefolder下属最后一节
        /// </summary>
        /// <param name="dbFolder"></param>
        /// <returns></returns>
        public static bool CheckIsFileFolderTheLast(DBFolder dbFolder)
        {
            // This follows the same steps as the block-folder check, using FileFolderEntities and
            // file_folder_id.
            if (dbFolder == null) return false;
            var folder = from c in Entities.FileFolderEntities
                         where c.file_folder_id == dbFolder.FolderId
                         select c;
            if (!folder.Any()) return false;
            var entityFolder = folder.FirstOrDefault();
            if (entityFolder == null) return false;
            var subFolders = from c in Entities.FileFolderEntities
                             where c.sub_folder == entityFolder.file_folder_id
                             select c;
            return !subFolders.Any();
        }
        /// <summary>
        /// 检查数据库folder是否是该productfolder下属最后一节
        /// </summary>
        /// <param name="dbFolder"></param>
        /// <returns></returns>
        public static bool CheckIsProductFolderTheLast(DBFolder dbFolder)
        {
            // This follows the same steps as the block-folder check, using ProductFolderEntities
            // and product_folder_id.
            if (dbFolder == null) return false;
            var folder = from c in Entities.ProductFolderEntities
                         where c.product_folder_id == dbFolder.FolderId
                         select c;
            if (!folder.Any()) return false;
            var entityFolder = folder.FirstOrDefault();
            if (entityFolder == null) return false;
            var subFolders = from c in Entities.ProductFolderEntities
                             where c.sub_folder == entityFolder.product_folder_id
                             select c;
            return !subFolders.Any();
        }
    }
}
