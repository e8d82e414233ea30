/*
 * Base trigger: a TriggerType plus whether it fires before the change, with GetUniqueId encoding
 * both as a key that subclasses extend.
 */
namespace CommonBase.LinkBase
{
    public class TriggerBase
    {
        public TriggerBase(TriggerType type, bool isTriggerBeforeChanged = false)
        {
            TriggerType = type;
            IsTriggerBeforeChanged = isTriggerBeforeChanged;
        }

        public TriggerType TriggerType { get; private set; }

        public bool IsTriggerBeforeChanged { get; private set; }

        public virtual string GetUniqueId()
        {
            // Two-digit type number, then 0 or 1 for the flag: TableRowChange (6) fired before the
            // change gives 061.
            return ((int)TriggerType).ToString("00") + System.Convert.ToInt32(IsTriggerBeforeChanged).ToString();
        }
    }

    public enum TriggerType
    {
        CreatTemplate,
        Init,
        TableMove,
        TableRowMove,
        TableNumberChange,
        TableRowNumberChange,
        TableRowChange,
        TablePropertyChange,
        TableRowPropertyChange,
        TableParamPropertyChange,
        CommonParamPropertyChange
    }
}
