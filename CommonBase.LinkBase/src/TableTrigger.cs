/*
 * Trigger classes whose GetUniqueId builds a string key by appending fields to TriggerBase's key:
 * TableTrigger adds the block id, the property triggers add the property name, and the parameter
 * triggers add the parameter id in parentheses. Each subclass constructor fixes the TriggerType;
 * only TableTrigger takes it from the caller.
 */
namespace CommonBase.LinkBase
{
    public class TableTrigger: TriggerBase
    {
        public TableTrigger(TriggerType type, int blockId, bool isTriggerBeforeChanged = false)
            : base(type, isTriggerBeforeChanged)
        {
            BlockId = blockId;
        }

        public int BlockId { get; private set; }

        /// <summary>
        /// Block 25 for a TableRowNumberChange fired after the change gives 05, then 0, then 25,
        /// that is 05025.
        /// </summary>
        public override string GetUniqueId()
        {
            return base.GetUniqueId() + BlockId;
        }
    }

    public class TablePropertyTrigger : TableTrigger
    {
        public TablePropertyTrigger(int blockId, string property, bool isTriggerBeforeChanged = false)
            : base(TriggerType.TablePropertyChange, blockId, isTriggerBeforeChanged)
        {
            PropertyName = property;
        }
        public string PropertyName { get; private set; }

        /// <summary>
        /// The property name follows the block id with no separator: block 3, property Visible and
        /// TablePropertyChange (7) give 0703Visible.
        /// </summary>
        public override string GetUniqueId()
        {
            return base.GetUniqueId() + PropertyName;
        }
    }

    public class TableRowPropertyTrigger : TableTrigger
    {
        public TableRowPropertyTrigger(int blockId, string property, bool isTriggerBeforeChanged = false)
            : base(TriggerType.TableRowPropertyChange, blockId, isTriggerBeforeChanged)
        {
            PropertyName = property;
        }

        public string PropertyName { get; private set; }

        public override string GetUniqueId()
        {
            return base.GetUniqueId() + PropertyName;
        }
    }

    /// <summary>
    /// Appends the property and then the parameter in parentheses: block 25, parameter 7, property
    /// Value gives 09025Value(7).
    /// </summary>
    public class TableParamPropertyTrigger : TableTrigger
    {
        public TableParamPropertyTrigger(int blockId, int paramId, string property, bool isTriggerBeforeChanged = false)
            : base(TriggerType.TableParamPropertyChange, blockId, isTriggerBeforeChanged)
        {
            ParamId = paramId;
            PropertyName = property;
        }

        public int ParamId { get; private set; }

        public string PropertyName { get; private set; }

        public override string GetUniqueId()
        {
            return base.GetUniqueId() + PropertyName + "(" + ParamId + ")";
        }
    }

    public class CommonParamPropertyTrigger : TriggerBase
    {
        public CommonParamPropertyTrigger(int paramId, string property, bool isTriggerBeforeChanged = false)
            : base(TriggerType.CommonParamPropertyChange, isTriggerBeforeChanged)
        {
            ParamId = paramId;
            PropertyName = property;
        }

        public int ParamId { get; private set; }

        public string PropertyName { get; private set; }

        /// <summary>
        /// No block id is included, so the key depends only on type, flag, property and parameter:
        /// parameter 4, property Value and CommonParamPropertyChange (10) give 100Value(4).
        /// </summary>
        public override string GetUniqueId()
        {
            return base.GetUniqueId() + PropertyName + "(" + ParamId + ")";
        }
    }
}
