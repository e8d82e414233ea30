namespace WELRITO.Data
{
    /// <summary>
    /// Extra data a dial rule attaches to a parameter (ParamBase.UiAttachInformation);
    /// MPT1343DialRuleAttachInfo is the one kind there is.
    /// </summary>
    public interface IParamBaseAttachInfo
    {
    }
}
