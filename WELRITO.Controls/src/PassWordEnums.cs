namespace WELRITO.Controls
{
    /// <summary>
    /// What the password dialog is opened for (PassWordBoxHelper.Show). Written from its callers,
    /// which name the two modes under two names each: a password typed for the template
    /// (ChangePassWord, EditTPD: no device check) or one checked against the radio
    /// (CheckPassWord, PassCheck).
    /// </summary>
    public enum PopWinFun
    {
        ChangePassWord,
        CheckPassWord,
        EditTPD = ChangePassWord,
        PassCheck = CheckPassWord
    }

    /// <summary>
    /// How the password dialog closed (PassWordWindow.Result) and what a password check came to.
    /// Written from its callers: OK pressed (ResultOk; read as Confirm, OK and SetPass), the
    /// forgot-password reset chosen (ResultReset; read as NeedResetDevice), closed or cancelled
    /// (None), and the check's own outcomes NoSet, RightPass and EnterUpgradeStateSuccess.
    /// </summary>
    public enum PassWordResult
    {
        None,
        ResultOk,
        ResultReset,
        NoSet,
        RightPass,
        EnterUpgradeStateSuccess,
        Confirm = ResultOk,
        OK = ResultOk,
        SetPass = ResultOk,
        NeedResetDevice = ResultReset
    }
}
