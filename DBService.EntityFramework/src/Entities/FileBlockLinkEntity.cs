/*
 * Data row joining one FileEntity to one BlockEntity, with an index and a description. The integer
 * ids sit beside virtual references to the same two objects, so both should name the same rows.
 */
namespace DBService.Entities {
    public class FileBlockLinkEntity {
        public int fileblock_link_id {
            get;
            set;
        }
        public int file_id {
            get;
            set;
        }
        public int block_id {
            get;
            set;
        }
        public int index {
            get;
            set;
        }
        public string description {
            get;
            set;
        }

        public virtual BlockEntity Block
        {
            get;
            set;
        }

        public virtual FileEntity File
        {
            get;
            set;
        }
    }
}
