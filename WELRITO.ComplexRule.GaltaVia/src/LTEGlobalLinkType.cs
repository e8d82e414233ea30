namespace WELRITO.ComplexRule
{
    /// <summary>
    /// The link types of the MPT1343 network rules, as their numbered copies give them
    /// (MPT1343NetworkCauseAccessRule.2, MPT1343NetworkChangedRule.2).
    /// </summary>
    public enum LTEGlobalLinkType
    {
        LteNetworkChanged = 8011,
        LteNetworkCauseAccess = 8016
    }
}
