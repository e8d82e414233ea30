namespace WELRITO.ParamControls
{
    /// <summary>
    /// A parameter's Visible value as GetUseable reads it: ALL is DBService's ParamVisible.IsVisible
    /// (shown in every version), CPS700 its DevelopmentVisible (shown in the CPS700 build only);
    /// the two dynamic values stand nowhere else and take values no ParamVisible uses.
    /// </summary>
    public enum ParameterAvaible
    {
        ALL = 0,
        CPS700 = 2,
        Dynamic = 100,
        CPS700Dynamic = 101,
    }

    /// <summary>
    /// The CPS build that LanguageSetting.CurrentCpsVersion names; the normal build is 1, as
    /// ParamBase reads it.
    /// </summary>
    public enum CPSVersion
    {
        Normal = 1,
        CPS700 = 2,
    }
}
