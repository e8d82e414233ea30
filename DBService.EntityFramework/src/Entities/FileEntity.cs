/*
 * Data object for a file row, holding scalar columns and six navigation collections that point to
 * link, note and table rows. The constructor fills every collection with an empty HashSet, so a
 * new instance can be added to without null checks.
 */
namespace DBService.Entities {
    using System;
    using System.Collections.Generic;
    
    public class FileEntity {
    	
        /// <summary>
        /// HashSet keeps no order, and since these entity classes do not override Equals, it treats
        /// only the same instance as a duplicate. Any ordering must come from index fields on the
        /// linked rows.
        /// </summary>
        public FileEntity()
        {
            this.FileBlockLinks = new HashSet<FileBlockLinkEntity>();
            this.FileFolderLinks = new HashSet<FileFolderLinkEntity>();
            this.NoteFiles = new HashSet<NoteFileEntity>();
            this.ProductFileLinks = new HashSet<ProductFileLinkEntity>();
            this.TableTwoDimenLinkDatas = new HashSet<TableTwoDimenLinkDataEntity>();
            this.TableTwoDimenLinkDatas1 = new HashSet<TableTwoDimenLinkDataEntity>();
        }
    	

        public int file_id {
            get;
            set;
        }
        public int id {
            get;
            set;
        }
        public string name {
            get;
            set;
        }
        public int ap_no_read_flag {
            get;
            set;
        }
        public int cps_no_read_flag {
            get;
            set;
        }
        public string description {
            get;
            set;
        }
        public int file_type {
            get;
            set;
        }
        public int visible {
            get;
            set;
        }
        public int IsAttachMent {
            get;
            set;
        }
        public int fileexport_type {
            get;
            set;
        }
        /// <summary>
        /// Nullable, so null stays distinct from zero; reading .Value on a null region_ver throws.
        /// </summary>
        public Nullable<int> region_ver {
            get;
            set;
        }

        public virtual ICollection<FileBlockLinkEntity> FileBlockLinks
        {
            get;
            set;
        }

        public virtual ICollection<FileFolderLinkEntity> FileFolderLinks
        {
            get;
            set;
        }

        public virtual ICollection<NoteFileEntity> NoteFiles
        {
            get;
            set;
        }

        public virtual ICollection<ProductFileLinkEntity> ProductFileLinks
        {
            get;
            set;
        }

        /// <summary>
        /// This collection and TableTwoDimenLinkDatas1 hold the same element type through two
        /// separate relationships.
        /// </summary>
        public virtual ICollection<TableTwoDimenLinkDataEntity> TableTwoDimenLinkDatas
        {
            get;
            set;
        }

        public virtual ICollection<TableTwoDimenLinkDataEntity> TableTwoDimenLinkDatas1
        {
            get;
            set;
        }
    }
}
