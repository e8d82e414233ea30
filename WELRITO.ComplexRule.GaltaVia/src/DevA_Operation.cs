namespace WELRITO.ComplexRule
{
    /// <summary>
    /// Link types of the device operations that AuthorizationRelationRule names. 凭证授权关系 is the
    /// link type of the credential authorization relation (ComplexRule.AuthorizationRelationRule.cs, the
    /// other version of the same rule, returns 20125).
    /// </summary>
    public enum DevA_Operation
    {
        凭证授权关系 = 20125
    }
}
