/*
 * Checks whether an edited value in a contact table row repeats a value in another row of the same
 * call type. Only two blocks are handled: a private-call contact block and a PTE contact block.
 * CanHandle tells callers whether a block id is one of these, and CheckRepeat then dispatches by
 * block id. The outcome is written into the edited parameter's ValidationResult, which is set to
 * Succeed first and to Exist when another row clashes.
 */
using WELRITO.Data.DialService;
using WELRITO.Data.BusinessData;
namespace WELRITO.Data
{
    /// <summary>
    /// 分析指定的电话号码是私网用户呼叫还是PABX用户呼叫还是PSTN用户呼叫
    /// </summary>
    public class TrunkingPrivateCallContactHelper
    {

        static TrunkingPrivateCallContactHelper _instance = null;
        static readonly object _thisLock = new object();
        public static TrunkingPrivateCallContactHelper Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_thisLock)
                    {
                        if (_instance == null)
                        {
                            _instance = new TrunkingPrivateCallContactHelper();
                        }
                    }
                }
                return _instance;
            }
        }

        /// <summary>
        /// Fixed ids this helper recognises. The first four belong to the private-call contact
        /// block, and the PTE ids to the PTE contact table.
        /// </summary>
        private readonly int _privateCallContactBlockId = 546;
        private readonly int _callTypeParamId = 280;
        private readonly int _contactIdParamId = 283;
        private readonly int _phoneNumberParamId = 1644;
        private readonly int PTEContactBlockId = 741; //PTE联系人表
        private readonly int PTECallTypeId = 3294;    //PTE呼叫类型
        private TrunkingPrivateCallContactHelper() { }

        public bool CanHandle(int blockId)
        {
            if (_privateCallContactBlockId == blockId || blockId==PTEContactBlockId)
            {
                return true;
            }
            return false;
        }

        public void CheckRepeat(TableParam table, RowItemParam row, ParamBase param)
        {
            // Null arguments leave the validation result untouched, and so does a block id
            // matching neither branch below.
            if (table == null || row == null || param == null)
            {
                return;
            }
            // Selects the call-type parameter id that belongs to the table's block.
            var typeParamId = table.BlockID == _privateCallContactBlockId ? _callTypeParamId : PTECallTypeId;

            if (table.BlockID == _privateCallContactBlockId)
            {
                CheckTrunk(typeParamId, table, row, param);
            }

            if (table.BlockID == PTEContactBlockId)
            {
                CheckPTE(typeParamId, table, row, param);
            }

        }

        private void CheckPTE(int typeId, TableParam table, RowItemParam XPTrow, ParamBase param)
        {
            // Flags Exist when another row has an equal call-type value and its value for param.Id
            // equals the edited parameter's CurrentValue. Other rows are compared by their stored
            // Value.
            param.ValidationResult.ErrorType = ErrorTypeEnum.Succeed;
            var XPTTypeParam = XPTrow.GetParamByParamId(PTECallTypeId);
            foreach (RowItemParam row in table.RowParams)
            {
                // Reference comparison skips the edited row itself.
                if (row != XPTrow)
                {
                    var temParam = row.GetParamByParamId(PTECallTypeId);
                    var temParam2 = row.GetParamByParamId(param.Id);
                    if (temParam != null && temParam2 != null && XPTTypeParam.Value == temParam.Value && param.CurrentValue.ToString() == temParam2.Value)
                    {
                        param.ValidationResult.ErrorType = ErrorTypeEnum.Exist;
                        break;
                    }
                }
            }
        }

        private void CheckTrunk(int typeId, TableParam table, RowItemParam row, ParamBase param)
        {
            var typeParam = row.GetParamByParamId(typeId);
            // A row with no call-type parameter counts as Private. Any analysed type other than
            // Private, PABX or PSTN is folded into Private, so an unrecognised type is grouped
            // with private calls.
            var dialType = typeParam == null ? DialIdType.Private : TrunkingDialExtend.AnalyzingDialIdType(typeParam.Value);
            switch (dialType)
            {
                case DialIdType.Private:
                case DialIdType.PABX:
                case DialIdType.PSTN:
                    break;
                default:
                    dialType = DialIdType.Private;
                    break;
            }

            param.ValidationResult.ErrorType = ErrorTypeEnum.Succeed;
            foreach (RowItemParam iRow in table.RowParams)
            {
                if (row != iRow)
                {
                    var iTypeParam = iRow.GetParamByParamId(typeId);
                    // Other rows are normalised the same way, so both sides compare on the same
                    // three categories.
                    var iDialType = iTypeParam == null ? DialIdType.Private : TrunkingDialExtend.AnalyzingDialIdType(iTypeParam.Value);
                    switch (iDialType)
                    {
                        case DialIdType.Private:
                        case DialIdType.PABX:
                        case DialIdType.PSTN:
                            break;
                        default:
                            iDialType = DialIdType.Private;
                            break;
                    }

                    if (iDialType == dialType)
                    {
                        // Private rows clash only on the contact id parameter, and PABX or PSTN
                        // rows only on the phone number parameter; edits to other parameters are
                        // skipped. For example, two PSTN rows with the same number give Exist, but
                        // a Private row and a PSTN row with that number do not, because their
                        // types differ.
                        if (iDialType == DialIdType.Private && param.Id != _contactIdParamId)
                        {
                            continue;
                        }
                        if (iDialType != DialIdType.Private && param.Id != _phoneNumberParamId)
                        {
                            continue;
                        }
                        var rowParam = iRow.GetParamByParamId(param.Id);
                        // Unlike the PTE check, both sides are compared through
                        // CurrentValue.ToString().
                        if (rowParam.CurrentValue.ToString() == param.CurrentValue.ToString())
                        {
                            param.ValidationResult.ErrorType = ErrorTypeEnum.Exist;
                            break;
                        }
                    }
                }
            }
        }

    }
}
