namespace WELRITO.Controls
{
    /// <summary>
    /// Outcome of validating an input value against its range, format, emptiness and step.
    /// </summary>
    public enum ValidationResult
    {
        Succeed,    //成功
        OverMin,    //小于最小
        OverMax,    //大于最大
        ErrorFormat,//格式错误
        CanNotEmpty,//不能为空
        UnKnowError,//未知错误
        ErrorStep,  //步长错误
        // the names the parameter editor (045) uses
        Correct = Succeed, Small = OverMin, SmallerThanMinValue = OverMin, Big = OverMax, BiggerThanMaxValue = OverMax, Invalid = ErrorFormat, NotInteger = ErrorFormat,
        Empty = CanNotEmpty, NotSameIncrese = ErrorStep, SumBiggerThanMaxValue = 100, // with no counterpart above
    }

    /// <summary>
    /// MessageBox的返回按钮
    /// </summary>
    public enum CMessageBoxResult
    {
        None,
        OK,
        Cancel,
        Yes,
        No
    }

    /// <summary>
    /// MessageBox的图片
    /// </summary>
    public enum CMessageBoxImage
    {
        None,
        OK,
        Error,
        Question,
        Warning,
        // the names the screens (045, 058, 059) use
        Waring = Warning, Exclamation = Warning, Hand = Error,
        Information = OK, // and 047's
    }

    /// <summary>
    /// MessageBox的显示的按钮
    /// </summary>
    public enum CMessageBoxButton
    {
        OK,
        OKCancel,
        YesNO,
        YesNoCancel,
        YesNo = YesNO, // the name the screens (045, 058, 059) use
    }

    /// <summary>
    /// DateTimeSelectControl的可视类型
    /// </summary>
    public enum ViewType
    {
        Day,
        Month,
        Year,
        YearRange,
    }
}
