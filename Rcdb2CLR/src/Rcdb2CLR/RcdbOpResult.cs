/*
 * Defines the result codes that Rcdb2CLR operations report, as named integers. Zero means success,
 * three small positive values stand apart, and a run of negative values from -1 down to -58 names
 * specific failures and parameter errors.
 */
namespace Rcdb2CLR
{
    /// <summary>
    /// Every member has an explicit value, so an integer code and a member convert to each other by
    /// cast, and renumbering a member would change what an existing code means.
    /// </summary>
    public enum RcdbOpResult
    {
        /// <summary>
        /// OK is zero, which is also default(RcdbOpResult), so an unset field of this type reads as
        /// OK.
        /// </summary>
        OK = 0,
        Load_new_fail = 1,
        Block_not_exit = 2,
        GetRegion_fail = 3,
        /// <summary>
        /// The negative codes begin here and are numbered downward in order.
        /// </summary>
        Load_File_Fial_DataEx = -1,
        Load_File_Fial_DataTooLong = -2,
        Rcdb_Not_initailed = -3,
        Rcdb_GetRegionID_Fail = -4,
        Rcdb_GetBlockCount_Fail = -5,
        Rcdb_GetBlockIdList_Fail = -6,
        Rcdb_GetBlockSize_Fail = -7,
        Rcdb_GetBlockData_Fail = -8,
        Rcdb_GetBlockData_ParamError = -9,
        Rcdb_ReadNodePtr_BasicBlock_Fail = -10,
        Rcdb_SetBlockData_ParamError = -11,
        Rcdb_WriteNodePtr_Fail = -12,
        Rcdb_GetChildCount_Fail = -13,
        Rcdb_GetMaxChildCount_Fail = -14,
        Rcdb_GetRcdbNodeDataSize_Fail = -15,
        Rcdb_GetBlockIeData_ParamError = -16,
        Rcdb_ReadNodePtr_1dIe_Fail = -17,
        Rcdb_SetBlockIeData_ParamError = -18,
        Rcdb_WriteNodePtr_1dIe_Fail = -19,
        Rcdb_DeleteNode_1dIe_Fail = -20,
        Rcdb_AddOneNode_1dIe_Fail = -21,
        Rcdb_AddOneNode_1dMulteIe_Fail = -22,
        Rcdb_GetChildCount_Oe_Fail = -23,
        RCDB_GetChildCount_2dIe_Fail = -24,
        Rcdb_GetMaxChildCount_2dOe_Fail = -25,
        Rcdb_GetMaxChildCount_2dIe_Fail = -26,
        Rcdb_GetRcdbNodeDataSize_2dIe_Fail = -27,
        Rcdb_GetBlockIeData_2dIe_ParamError = -28,

        /// <summary>
        /// No member has the value -29, so a cast of -29 gives an unnamed value whose ToString is
        /// just the number.
        /// </summary>
        Rcdb_ReadNodePtr_2dIe_Fail = -30,
        Rcdb_SetBlockIeData_2dIe_ParamError = -31,
        Rcdb_WriteNodePtr_2dIe_Fail = -32,
        Rcdb_DeleteNode_2dOe_Fail = -33,
        Rcdb_DeleteNode_2dIe_Fail = -34,
        Rcdb_AddOneNode_2dIe_Fail = -35,
        Rcdb_AddOneNode_2dMulteIe_Fail = -36,
        /// <summary>
        /// From -37 on, most codes refine an earlier failure with a more specific cause, such as an
        /// over-count or a buffer length mismatch.
        /// </summary>
        Rcdb_GetBlockIeData_ParamError_ieOverCount = -37,
        Rcdb_DeleteNode_1dIe_ParamError = -38,
        Rcdb_DeleteNode_1dIe_ParamError_ieOverCount = -39,
        Rcdb_SetBlockData_ParamError_BufferLenNotEqualBlockSize = -40,
        Rcdb_SetBlockIeData_ParamError_BufferLenNotEqualBlockSize = -41,
        Rcdb_AddOneNode_1dIe_Fail_BlockFull = -42,
        Rcdb_AddOneNode_1dIe_Fail_BufferLenNotEqualIeSize = -43,
        Rcdb_AddOneNode_1dIe_Fail_TooManyData= -44,
        Rcdb_AddOneNode_1dIe_Fail_SomeBufferLenNotEqualIeSize = -45,
       Rcdb_2dBlockOp_Fail_oeOverCount = -46,
       Rcdb_GetBlockIeData_2dIe_Fail_ieOverCount = -47,
       Rcdb_SetBlockIeData_2dIe_Fail_ieOverCount = -48,
       Rcdb_DeleteNode_2dOe_ParamError = -49,
       Rcdb_DeleteNode_2dIe_ParamError_ieOverCount = -50,
       Rcdb_AddOneNode_2dIe_Fail_OeFull = -51,
       Rcdb_AddOneNode_2dIe_Fail_BufferLenNotEqualIeSize = -52,
       Rcdb_AddOneNode_2dIe_Fail_TooManyData = -53,
       Rcdb_AddOneNode_2dIe_Fail_SomeBufferLenNotEqualIeSize = -54,
       Rcdb_DeleteNode_2dOe_ParamError_oeOverCount = -55,
       Rcdb_DeleteNode_2dIe_ParamError = -56,
       Rcdb_AddOneNode_2dOe_Fail = -57,
       /// <summary>
       /// C# accepts duplicate enum values without complaint, so a new code needs a value not used
       /// above, such as -59.
       /// </summary>
       Rcdb_Param_NotNew = -58
    }
}
