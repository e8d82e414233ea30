/*
 * Rebuilds FileFolders from the stored folder and folder-link records. Each folder record with a
 * nonzero sub_folder becomes a DBFolder, and its Files list is filled with entries already loaded
 * in Files, in link index order.
 */
using System.Linq;

namespace DBService.Services
{
    public partial class DBDataService : DBService.DBData.DBCoreData
    {
        #region About File and FileFolder
        /// <summary>
        /// Files must already be populated, because links are resolved against it; a link whose
        /// file_id matches nothing adds the default value.
        /// </summary>
        public void GetAllFileFolders()
        {
            // Clearing first makes repeated calls replace the list rather than append to it.
            this.FileFolders.Clear();
            
            System.Collections.Generic.List<XMLStudio.DBService.DAL.Entities.FileFolderLink> file_folder_link_Entities = this._entities.Query.QueryAllRecords<XMLStudio.DBService.DAL.Entities.FileFolderLink>().ToList();
            System.Collections.Generic.List<XMLStudio.DBService.DAL.Entities.FileFolder> file_folder_Entities = this._entities.Query.QueryAllRecords<XMLStudio.DBService.DAL.Entities.FileFolder>().ToList();
            foreach (var file_folder_Entity in file_folder_Entities)
            {
                // Records with sub_folder 0 are skipped and never reach FileFolders.
                if (file_folder_Entity.sub_folder == 0)
                {
                    continue;
                }

                DBService.DBData.DBFolder folder = new DBService.DBData.DBFolder();
                folder.FolderId = file_folder_Entity.file_folder_id;
                folder.SubFolder = file_folder_Entity.sub_folder;
                folder.Name = file_folder_Entity.name;
                folder.Index = file_folder_Entity.index;
                
                // Links with indexes 2, 0, 1 add files in order 0, 1, 2.
                foreach (var link in file_folder_link_Entities.Where(link => link.file_folder_id == folder.FolderId).OrderBy(link => link.index))
                {
                    folder.Files.Add(this.Files.FirstOrDefault(f => f.FileId == link.file_id));
                }

                FileFolders.Add(folder);
            }
        }
        #endregion
        
        #region About UIGroup
        /// <summary>
        /// Being static, this value is shared by every DBDataService instance.
        /// </summary>
        static int _CPSVersion = 1;
        #endregion
    }
}
