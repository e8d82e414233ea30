/*
 * An entity for a block folder, with an id, a sub_folder number, a name and an index, plus the
 * link rows that tie blocks to this folder. Its relationship to blocks runs through
 * BlockFolderLinkEntity rather than a direct collection of blocks.
 */
using System.Collections.Generic;

namespace DBService.Entities
{
    public class BlockFolderEntity
    {
        #region fields
        private int _blockFolderId;
        private int _subFolder;
        private string _name;
        private int _index;
        private ICollection<BlockFolderLinkEntity> _blockFolderLinks;
        #endregion

        #region properties
        public int block_folder_id 
        {
            get => _blockFolderId; 
            set => _blockFolderId = value; 
        }
        public int sub_folder 
        {
            get => _subFolder; 
            set => _subFolder = value; 
        }
        public string name 
        {
            get => _name;
            set => _name = value;
        }
        public int index 
        {
            get => _index;
            set => _index = value;
        }

        public virtual ICollection<BlockFolderLinkEntity> BlockFolderLinks 
        {
            get => _blockFolderLinks; 
            set => _blockFolderLinks = value;
        }
        #endregion

        #region constructor
        public BlockFolderEntity() 
        { 
            // Starting with an empty HashSet keeps BlockFolderLinks non-null on new instances, so
            // links can be added before the folder is saved or loaded.
            this.BlockFolderLinks = new HashSet<BlockFolderLinkEntity>();
        }
        #endregion
    }
}
