/*
 * An entity for a block row, holding scalar columns and six navigation collections to link and
 * data entities. The constructor gives every collection an empty HashSet, so new instances can
 * collect related rows before any loading happens. The navigation properties are virtual, which
 * lets Entity Framework's runtime proxies override them. The scalar properties are plain
 * pass-throughs with no validation or notification, and the link entities refer back here through
 * their own block_id and Block members.
 */
using System;
using System.Collections.Generic;

namespace DBService.Entities
{
    public class BlockEntity
    {
        #region fields

        /// <summary>
        /// Each backing field is reached only through its property. No setter checks its value, so
        /// any int, including a negative one, is stored as given.
        /// </summary>
        private int _blockId;
        private int _id;
        private string _aliasEn;
        private string _aliasCn;
        private int _blockType;
        private int _size;
        private int _xLength;
        private int _yLength;
        private int _deleteFlag;
        private int _defaultCount;
        private int _visible;
        /// <summary>
        /// These three are Nullable&lt;int&gt;, so they can hold null as distinct from 0; the other
        /// int fields default to 0.
        /// </summary>
        private Nullable<int> _defalutCountCps;
        private Nullable<int> _blockVer;
        private Nullable<int> _isAssist;
        private ICollection<BlockFolderLinkEntity> _blockFolderLinks;
        private ICollection<BlockParamLinkEntity> _blockParamLinks;
        private ICollection<FileBlockLinkEntity> _fileBlockLinks;
        private ICollection<NoteBlockEntity> _noteBlocks;
        private ICollection<TableTwoDimenLinkDataEntity> _tableTwoDimenLinkDatas;
        /// <summary>
        /// Two collections of the same element type, which point to two separate relationships with
        /// TableTwoDimenLinkDataEntity. Swapping them changes which relation each one loads.
        /// </summary>
        private ICollection<TableTwoDimenLinkDataEntity> _tableTwoDimenLinkDatas1;
        #endregion

        #region properties
        public int block_id 
        {
            get => _blockId; 
            set => _blockId = value; 
        }
        public int id 
        {
            get => _id; 
            set => _id = value; 
        }
        public string alias_en 
        {
            get => _aliasEn;
            set => _aliasEn = value;
        }
        public string alias_cn 
        {
            get => _aliasCn; 
            set => _aliasCn = value; 
        }
        public int block_type 
        {
            get => _blockType; 
            set => _blockType = value;
        }
        public int size 
        {
            get => _size; 
            set => _size = value; 
        }
        public int x_length 
        {
            get => _xLength;
            set => _xLength = value;
        }
        public int y_length 
        {
            get => _yLength;
            set => _yLength = value;
        }
        public int delete_flag 
        {
            get => _deleteFlag;
            set => _deleteFlag = value;
        }
        public int default_count 
        {
            get => _defaultCount;
            set => _defaultCount = value;
        }
        public int visible 
        {
            get => _visible;
            set => _visible = value;
        }
        public Nullable<int> defalut_count_cps 
        {
            get => _defalutCountCps;
            set => _defalutCountCps = value;
        }
        public Nullable<int> block_ver 
        {
            get => _blockVer; 
            set => _blockVer = value;
        }
        public Nullable<int> isassist 
        {
            get => _isAssist;
            set => _isAssist = value;
        }

        /// <summary>
        /// The navigation collections are virtual so that Entity Framework proxy subclasses can
        /// override them, for example to load related rows lazily. Making them non-virtual would
        /// stop that override.
        /// </summary>
        public virtual ICollection<BlockFolderLinkEntity> BlockFolderLinks 
        {
            get => _blockFolderLinks; 
            set => _blockFolderLinks = value;
        }
        public virtual ICollection<BlockParamLinkEntity> BlockParamLinks 
        {
            get => _blockParamLinks; 
            set => _blockParamLinks = value;
        }
        public virtual ICollection<FileBlockLinkEntity> FileBlockLinks 
        {
            get => _fileBlockLinks; 
            set => _fileBlockLinks = value;
        }
        public virtual ICollection<NoteBlockEntity> NoteBlocks 
        {
            get => _noteBlocks; 
            set => _noteBlocks = value; 
        }
        public virtual ICollection<TableTwoDimenLinkDataEntity> TableTwoDimenLinkDatas 
        {
            get => _tableTwoDimenLinkDatas; 
            set => _tableTwoDimenLinkDatas = value; 
        }
        public virtual ICollection<TableTwoDimenLinkDataEntity> TableTwoDimenLinkDatas1 
        {
            get => _tableTwoDimenLinkDatas1; 
            set => _tableTwoDimenLinkDatas1 = value; 
        }
        #endregion

        #region constructor
        /// <summary>
        /// Initializing with HashSet means Add works on a newly created block without null checks.
        /// Duplicate detection relies on the element type's Equals and GetHashCode. Assigning a
        /// collection through a setter replaces this empty set.
        /// </summary>
        public BlockEntity() 
        {
            this.BlockFolderLinks = new HashSet<BlockFolderLinkEntity>();
            this.BlockParamLinks = new HashSet<BlockParamLinkEntity>();
            this.FileBlockLinks = new HashSet<FileBlockLinkEntity>();
            this.NoteBlocks = new HashSet<NoteBlockEntity>();
            this.TableTwoDimenLinkDatas = new HashSet<TableTwoDimenLinkDataEntity>();
            this.TableTwoDimenLinkDatas1 = new HashSet<TableTwoDimenLinkDataEntity>();
        }
        #endregion
    }
}
