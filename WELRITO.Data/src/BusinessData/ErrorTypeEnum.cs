/*
 * Declares three enums: validation results, four function kinds, and serializable UI number
 * formats numbered 0 to 4. In the validation results the aliases take the values of the base names
 * 0 to 6, and the extra codes sit at 7 to 11 and 100 to 104.
 */
using System;

namespace WELRITO.Data.BusinessData
{
    /// <summary>
    /// 错误类型
    /// </summary>
    public enum ErrorTypeEnum
    {
        Succeed = 0,
        CannotEmpty = 1,
        OverMax = 2,
        Exist = 3,
        OverLength = 4,
        UnknowError = 5,
        ValueError = 6,
        // the names the parameter editor (045) uses
        Normal = Succeed, None = Succeed, Correct = Succeed, NoError = Succeed, Null = CannotEmpty, Empty = CannotEmpty, EmptyError = CannotEmpty,
        /// <summary>
        /// Aliased names share one value, so Enum.ToString on such a value may return any of its
        /// names; compare values, not names.
        /// </summary>
        ErrorRange = OverMax, Range = OverMax, DuplicatedName = Exist, OtherError = UnknowError, ErrorValue = ValueError, ValueTypeError = ValueError,
        // with no counterpart above
        SettingValueLower = 100, FormatError, Regex, ErrorIncrease, CountSumHigher,
        // members the 056 rules use
        DUPLICATE = Exist, DuplicatedAlias = Exist, DuplicationError = Exist, EMPTY = CannotEmpty, Error = UnknowError,
        Formate = FormatError, GeneralError = UnknowError, IdUsed = Exist, IsNull = CannotEmpty, NullAlias = CannotEmpty,
        OK = Succeed, Other = UnknowError, OutLength = OverLength, OutOfRange = OverMax, OverMaxLength = OverLength,
        Repeat = Exist, Success = Succeed, ValueDup = Exist,
        /// <summary>
        /// ENotValidate sets the count to 7, so these five run from 7 to 11, just past ValueError.
        /// </summary>
        ENotValidate = 7, IsNotInFormationPlan, No_Validator, SendUniqueMcgNumberError, Warning,
        ValueSelectError = ValueError, // and 060's
    }

    /// <summary>
    /// 功能类型
    /// </summary>
    public enum FuncType
    {
        GetUserIdByAirID_Func = 0,
        GetCPSXSchedules = 1,
        DialIdIsUseable = 2,
        FuncReturn = 3
    }

    /// <summary>
    /// UI格式类型
    /// </summary>
    [Serializable]
    public enum UiFormatType
    {
        None = 0,
        IntComplement = 1,
        DecComplement = 2,
        // members the 056 rules use
        HexFormat = Hex, NORMAL = None,
        /// <summary>
        /// Hex follows FRACTION as 4, and HexFormat above takes that value; C# allows this forward
        /// reference inside an enum.
        /// </summary>
        FRACTION = 3, Hex,
    }
}
