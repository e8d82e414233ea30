namespace WELRITO.ComplexRule
{
    /// <summary>
    /// Values of ComlpexRuleBase.RulePattern that the rules set in their Calculate*RulePattern step and read in the
    /// same call. The first four are the numbers PSTNToPABXRule.cs gives where its copy .2 names them; the others
    /// (DigitalEncryptRule, TrunkingEmergencyRule) are only told apart within their own rule.
    /// </summary>
    public static class RulePatternEnum
    {
        public const int Nothing = 0;
        public const int TypeIdChranged = 1;
        public const int UIChanged = 2;
        public const int WhleTableIsUpdate = 3;

        public const int Normal = 0;
        public const int SelChanged = 1;
        public const int ParamExtended = 2;

        public const int RuleUnValid = 0;
        public const int RuleValid = 1;
    }
}
