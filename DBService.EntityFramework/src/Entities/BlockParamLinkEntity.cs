/*
 * A link row that joins one BlockEntity to one ParamEntity, with its own id and an index value. It
 * keeps foreign-key ints next to virtual navigation references, and the block side appears in
 * BlockEntity.BlockParamLinks.
 */
namespace DBService.Entities
{
    public class BlockParamLinkEntity
    {
        #region fields

        private int _blockParamLinkId;
        private int _blockId;
        private int _paramId;
        private int _index;
        private BlockEntity _block;
        private ParamEntity _param;
        #endregion

        #region properties
        public int blockparam_link_id 
        {
            get => _blockParamLinkId; 
            set => _blockParamLinkId = value;
        }
        public int block_id 
        {
            get => _blockId;
            set => _blockId = value;
        }
        public int param_id 
        {
            get => _paramId;
            set => _paramId = value;
        }
        public int index 
        {
            get => _index;
            set => _index = value;
        }

        /// <summary>
        /// Virtual so that Entity Framework proxies can override them. Assigning Block or Param
        /// does not change block_id or param_id in this class.
        /// </summary>
        public virtual BlockEntity Block 
        {
            get => _block; 
            set => _block = value;
        }
        public virtual ParamEntity Param 
        {
            get => _param; 
            set => _param = value;
        }
        #endregion
    }
}
