/*
 * Affect classes naming what a link changes. TableAffect adds a block id to AffectBase, and its
 * subclasses fix the AffectType and add a property name and, for table parameters, a parameter id.
 * CommonParamPropertyAffect derives from AffectBase directly, carrying a parameter id but no block
 * id.
 */
namespace CommonBase.LinkBase
{
    public class TableAffect : AffectBase
    {
        /// <summary>
        /// Here the caller picks the AffectType, so any value can be stated, while each subclass
        /// fixes its own.
        /// </summary>
        public TableAffect(AffectType type, int blockId)
            : base(type)
        {
            this.BlockId = blockId;
        }

        public int BlockId { get; private set; }
    }

    public class TablePropertyAffect : TableAffect
    {
        public TablePropertyAffect(int blockId, string property)
            : base(AffectType.TablePropertyChange, blockId)
        {
            PropertyName = property;
        }

        public string PropertyName { get; private set; }
    }

    public class TableRowPropertyAffect : TableAffect
    {
        public TableRowPropertyAffect(int blockId, string property)
            : base(AffectType.TableRowPropertyChange, blockId)
        {
            PropertyName = property;
        }

        public string PropertyName { get; private set; }
    }

    public class TableParamPropertyAffect : TableAffect
    {
        public TableParamPropertyAffect(int blockId, int paramId, string property)
            : base(AffectType.TableParamPropertyChange, blockId)
        {
            ParamId = paramId;
            PropertyName = property;
        }

        public int ParamId { get; private set; }

        public string PropertyName { get; private set; }
    }

    public class CommonParamPropertyAffect : AffectBase
    {
        public CommonParamPropertyAffect(int paramId, string property)
            : base(AffectType.CommonParamPropertyChange)
        {
            ParamId = paramId;
            PropertyName = property;
        }

        public int ParamId { get; private set; }

        public string PropertyName { get; private set; }
    }
}
