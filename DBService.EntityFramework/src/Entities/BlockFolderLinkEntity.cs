/*
 * A link row that joins one BlockEntity to one BlockFolderEntity, with its own id and an index
 * value. It carries both the foreign-key ints and the matching navigation references, which mirror
 * the BlockFolderLinks collections on both ends.
 */
namespace DBService.Entities
{
    public class BlockFolderLinkEntity
    {
        #region fields

        private int _blockFolderLinkId;
        private int _blockId;
        private int _blockFolderId;
        private int _index;
        private BlockEntity _block;
        private BlockFolderEntity _blockFolder;
        #endregion

        #region properties
        public int blockfolder_link_id 
        {
            get => _blockFolderLinkId;
            set => _blockFolderLinkId = value;
        }
        public int block_id 
        {
            get => _blockId; 
            set => _blockId = value; 
        }
        public int block_folder_id 
        {
            get => _blockFolderId;
            set => _blockFolderId = value;
        }
        public int index 
        {
            get => _index; 
            set => _index = value;
        }

        /// <summary>
        /// The id ints and the navigation references are independent properties here. Setting Block
        /// does not update block_id, and setting block_id does not update Block.
        /// </summary>
        public virtual BlockEntity Block 
        {
            get => _block; 
            set => _block = value;
        }
        public virtual BlockFolderEntity BlockFolder 
        {
            get => _blockFolder; 
            set => _blockFolder = value; 
        }
        #endregion
    }
}
