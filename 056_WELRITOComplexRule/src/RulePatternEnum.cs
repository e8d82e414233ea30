namespace WELRITO.ComplexRule
{
    /// <summary>
    /// Values of ComlpexRuleBase.RulePattern that the rules set in their Calculate*RulePattern step and read in the
    /// same call. The numbers are those that PSTNToPABXRule.cs gives where its copy .2 names them.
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
