/*
 * Data object for a folder row with a name, an index and a sub_folder value. Its constructor
 * starts FileFolderLinks as an empty HashSet, so links to files can be added at once.
 */
namespace DBService.Entities {
    using System.Collections.Generic;
    
    public class FileFolderEntity {
    	
        public FileFolderEntity()
        {
            this.FileFolderLinks = new HashSet<FileFolderLinkEntity>();
        }
    	

        public int file_folder_id {
            get;
            set;
        }
        public int sub_folder {
            get;
            set;
        }
        public string name {
            get;
            set;
        }
        public int index {
            get;
            set;
        }

        public virtual ICollection<FileFolderLinkEntity> FileFolderLinks
        {
            get;
            set;
        }
    }
}
