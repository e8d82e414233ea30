/*
 * Each parameter check gets a fixed integer code by casting the EnumsDefine.ErrorType member it
 * reports, so a code read back can be cast to that ErrorType again. Checks that differ only by
 * language come as a CN and EN pair pointing at two separate ErrorType members, while a few checks
 * share one member. The fields are const, so their values are copied into any code that reads them
 * when that code is compiled; changing an ErrorType value needs those readers rebuilt too.
 */
using static DBService.Common.EnumsDefine;

namespace DBService.Common
{
    /// <summary>
    /// The error codes that CheckCollection records for a parameter. A code indexes
    /// EnumDatas.ErrorTypes, so each is the EnumsDefine.ErrorType it reports.
    /// </summary>
    public static class ParamErrorTypes
    {
        /// <summary>
        /// Each default-value check has a separate code for each language, so a Chinese and an
        /// English failure of the same kind are recorded apart.
        /// </summary>
        public const int Default_Value_CN_EN_Not_Matched = (int)ErrorType.DefaultValueError;
        public const int Default_Value_OverFlow_CN = (int)ErrorType.CnDefaultValueOverFlowError;
        public const int Default_Value_OverFlow_EN = (int)ErrorType.EnDefaultValueOverFlowError;
        public const int Default_Value_Out_Of_Range_CN = (int)ErrorType.CnOutOfValueError;
        public const int Default_Value_Out_Of_Range_EN = (int)ErrorType.EnOutOfValueError;
        public const int Default_Value_UnNumeric_CN = (int)ErrorType.CnDefaultValueTypeError;
        public const int Default_Value_UnNumeric_EN = (int)ErrorType.EnDefaultValueTypeError;
        public const int Default_Value_Hex_CN = (int)ErrorType.CnDefaultValueHexTypeError;
        public const int Default_Value_Hex_EN = (int)ErrorType.EnDefaultValueHexTypeError;
        /// <summary>
        /// Storage range codes map to the Ram members of ErrorType and UI range codes to the Ui
        /// members, each split by point, min or max value and by hex or non-numeric text.
        /// </summary>
        public const int Range_Count_Not_Matched = (int)ErrorType.RangeMatchError;
        public const int Union_Param_No_Child = (int)ErrorType.ChildMemberError;
        public const int Range_Analysis_Error = (int)ErrorType.AnalysisError;
        public const int Range_StoragePointValue_Hex = (int)ErrorType.RamHexTypeError;
        public const int Range_StoragePointValue_UnNumeric = (int)ErrorType.RamValueTypeError;
        public const int Range_StorageRangeMinValue_Hex = (int)ErrorType.RamMinHexTypeError;
        public const int Range_StorageRangeMinValue_UnNumeric = (int)ErrorType.RamMinValueTypeError;
        public const int Range_UiRangeMinValue_Hex = (int)ErrorType.UiMinHexTypeError;
        public const int Range_UiRangeMinValue_UnNumeric = (int)ErrorType.UiMinValueTypeError;
        public const int Range_StorageRangeMaxValue_Hex = (int)ErrorType.RamMaxHexTypeError;
        public const int Range_StorageRangeMaxValue_UnNumeric = (int)ErrorType.RamMaxValueTypeError;
        public const int Range_UiRangeMaxValue_Hex = (int)ErrorType.UiMaxHexTypeError;
        public const int Range_StorageMaxAndMin_UINoMax = (int)ErrorType.UiMaxValueTypeError;
        /// <summary>
        /// The two min-greater-than-max codes stay apart, RamLogicError for the storage range and
        /// UiLogicError for the UI range.
        /// </summary>
        public const int Range_MinValue_Greater_Than_MaxValue = (int)ErrorType.RamLogicError;
        public const int Range_UiMinValue_Greater_Than_MaxValue = (int)ErrorType.UiLogicError;
        public const int Range_StoragePointValue_OverFlow = (int)ErrorType.RamKeyValueOverFlowError;
        public const int Range_StorageRangeMinValue_OverFlow = (int)ErrorType.RamRangeMinValueOverFlowError;
        public const int Range_StorageRangeMaxValue_OverFlow = (int)ErrorType.RamRangeMaxValueOverFlowError;
        /// <summary>
        /// Each language has a plain and a ui duplicate code; the ui code maps to the Range member
        /// of ErrorType, not the Key member.
        /// </summary>
        public const int Range_Key_Value_Duplicates_CN = (int)ErrorType.CnKeyHaveDuplicatesError;
        public const int Range_Key_Value_Duplicates_ui_CN = (int)ErrorType.CnRangeHaveDuplicatesError;
        public const int Range_Key_Value_Duplicates_EN = (int)ErrorType.EnKeyHaveDuplicatesError;
        public const int Range_Key_Value_Duplicates_ui_EN = (int)ErrorType.EnRangeHaveDuplicatesError;
        /// <summary>
        /// Both range-type checks map to ErrorType.RangeError, so a recorded code cannot tell an
        /// enum range from a point range.
        /// </summary>
        public const int Range_Enum_Type_Error = (int)ErrorType.RangeError;
        public const int Range_PointRange_Type_Error = (int)ErrorType.RangeError;
        /// <summary>
        /// The five step-value codes map to five separate ErrorType members, so each step failure
        /// can be told apart in the record.
        /// </summary>
        public const int Range_StepValue_And_MinAndMax_No_Logic = (int)ErrorType.RamStepSetError;
        public const int Range_StepValue_Ram_No_Matched = (int)ErrorType.StepSymbolError;
        public const int Range_StepValue_UnNumeric = (int)ErrorType.RamStepTypeError;
        public const int Range_StepValue_Hex = (int)ErrorType.RamStepHexTypeError;
        public const int Range_Less_Than_Equal_Zero_StepValue = (int)ErrorType.RamStepZeroError;
        /// <summary>
        /// These alias codes exist only for English, each with its own En member of ErrorType.
        /// </summary>
        public const int EN_ParamAlias_Error = (int)ErrorType.AliasEnError;
        public const int Range_Value_Duplicates_CN = (int)ErrorType.CnValueHaveDuplicatesError;
        public const int Range_Value_Duplicates_EN = (int)ErrorType.EnValueHaveDuplicatesError;
        public const int EN_DefaultValueAlias_Error = (int)ErrorType.EnDefaultError;
        public const int EN_PreFixAlias_Error = (int)ErrorType.EnPreFixError;
        public const int EN_KeyAlias_Error = (int)ErrorType.EnKeyValueError;
        public const int EN_UnitAlias_Error = (int)ErrorType.EnUnitError;
    }

    /// <summary>
    /// Repair codes, indexing EnumDatas.RepairTypes (EnumsDefine.RepairType): UserRepair is an
    /// error the user must repair, i.e. not repaired.
    /// </summary>
    public static class ParamRepairTypes
    {
        public const int UserRepair = (int)RepairType.No;
    }
}
