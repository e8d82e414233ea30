/*
 * Data row placing one FileEntity in one FileFolderEntity at a given index. file_id and
 * file_folder_id sit beside the File and FileFolder references and should name the same rows.
 */
namespace DBService.Entities {
    public class FileFolderLinkEntity {
        public int filefolder_link_id {
            get;
            set;
        }
        public int file_id {
            get;
            set;
        }
        public int file_folder_id {
            get;
            set;
        }
        public int index {
            get;
            set;
        }

        public virtual FileEntity File
        {
            get;
            set;
        }

        public virtual FileFolderEntity FileFolder
        {
            get;
            set;
        }
    }
}
