/*
 * Describes what a link changes: an AffectBase carries only its AffectType, and subclasses add the
 * block, parameter or property being changed.
 */
namespace CommonBase.LinkBase
{
    public class AffectBase
    {
        public AffectBase(AffectType type)
        {
            AffectType = type;
        }

        public AffectType AffectType { get; private set; }
    }

    public enum AffectType
    {
        TableNumberChange,
        TableRowNumberChange,
        TableRowChange,
        TablePropertyChange,
        TableRowPropertyChange,
        TableParamPropertyChange,
        CommonParamPropertyChange
    }
}
