/*
 * Checks rows of two specific contact tables for a duplicate value in the edited parameter.
 * CanHandle tells callers whether a block id is one of them. CheckRepeat sends the work to the
 * trunking check or the PTE check according to the table's BlockID. Both checks first set the
 * parameter's validation result to Succeed, then scan the table's other rows and set it to Exist
 * on the first row with the same call type and the same value. The helper holds only fixed ids and
 * is reached through a lazily created shared instance.
 */
using WELRITO.Data.BusinessData;
using WELRITO.Data.DialService;

namespace WELRITO.Data
{
    public class TrunkingPrivateCallContactHelper
    {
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
        /// Fixed block and parameter ids. They decide which tables the helper handles and which
        /// parameters carry the call type, contact id and phone number.
        /// </summary>
        private readonly int _privateCallContactBlockId = 546;
        private readonly int _callTypeParamId = 280;
        private readonly int _contactIdParamId = 283;
        private readonly int _phoneNumberParamId = 1644;

        private readonly int PTEContactBlockId = 741;
        private readonly int PTECallTypeId = 3294;

        private TrunkingPrivateCallContactHelper()
        {

        }
        public bool CanHandle(int blockId)
        {
            if (_privateCallContactBlockId == blockId || blockId == PTEContactBlockId)
                return true;
            return false;
        }
        public void CheckRepeat(TableParam table, RowItemParam row, ParamBase param)
        {
            // A missing table, row or parameter leaves the validation result untouched.
            if (table == null || row == null || param == null)
                return;
            // Only the private call contact block uses its own call type id. Every other block,
            // including the PTE block, gets the PTE call type id.
            int typeId =  table.BlockID == _privateCallContactBlockId? _callTypeParamId: PTECallTypeId;
            if (table.BlockID == _privateCallContactBlockId)
                CheckTrunk(typeId, table, row, param);
            if (table.BlockID == PTEContactBlockId)
                CheckPTE(typeId, table, row, param);
        }

        private void CheckPTE(int typeId, TableParam table, RowItemParam XPTrow, ParamBase param)
        {
             param.ValidationResult.ErrorType = ErrorTypeEnum.Succeed;
             // The edited row's call type is compared with each other row's call type. The edited
             // row is skipped by reference, so it never matches itself.
             var paramType = XPTrow.GetParamByParamId(PTECallTypeId);

             foreach (RowItemParam row in table.RowParams)
             {
                 if (row != XPTrow)
                 {
                     var rowType = row.GetParamByParamId(PTECallTypeId);
                     var p = row.GetParamByParamId(param.Id);
                     // A duplicate needs equal call type values and the other row's raw Value
                     // equal to the edited parameter's current value as text. Rows that lack
                     // either parameter are skipped.
                     if (rowType != null && p != null && paramType.Value == rowType.Value && param.CurrentValue.ToString() == p.Value)
                     {
                         param.ValidationResult.ErrorType = ErrorTypeEnum.Exist;
                         return;
                     }
                 }
             }
        }
        private void CheckTrunk(int typeId, TableParam table, RowItemParam row, ParamBase param)
        {
            var paramType = row.GetParamByParamId(typeId);
            // A row with no call type parameter counts as Private. The switch below folds every
            // type other than PABX and PSTN into Private, so rows fall into only three groups.
            var rowDialIdType = paramType == null? DialIdType.Private:  paramType.Value.AnalyzingDialIdType();
            switch (rowDialIdType)
            {
                case DialIdType.Private:
                    break;
                case DialIdType.PABX:
                case DialIdType.PSTN:
                    break;
                default:
                    rowDialIdType = DialIdType.Private;
                    break;
            }
            param.ValidationResult.ErrorType = ErrorTypeEnum.Succeed;
            // Rows are compared only within the same group. In a Private group only the contact id
            // parameter is checked, and in a PABX or PSTN group only the phone number parameter.
            // For example, editing the phone number in a Private row makes the first clause false,
            // so no duplicate is reported. The same edit in a PSTN row gives true && (false ||
            // true), and the two values are compared as strings.
            foreach (RowItemParam indexRow in table.RowParams)
            {
                if (row != indexRow)
                {
                    var indexParamType = indexRow.GetParamByParamId(typeId);
                    var indexRowDialIdType = indexParamType == null ? DialIdType.Private : indexParamType.Value.AnalyzingDialIdType();
                    switch(indexRowDialIdType)
                    {
                        case DialIdType.Private:
                            break;
                        case DialIdType.PABX:
                        case DialIdType.PSTN:
                            break;
                        default:
                            indexRowDialIdType = DialIdType.Private;
                            break;
                    }
                    //if the same call type
                    if (indexRowDialIdType == rowDialIdType)
                    {
                        //if the contract is "private",then check id whether is existing,
                        //else if contract is not "private", then check phone number whether is existing
                        if ((rowDialIdType != DialIdType.Private || param.Id == _contactIdParamId) && ((rowDialIdType == DialIdType.Private || param.Id == _phoneNumberParamId)))
                        {
                            //check param whether is existing repeat
                            if (indexRow.GetParamByParamId(param.Id).CurrentValue.ToString() == param.CurrentValue.ToString())
                            {
                                // The first equal value ends the scan with Exist. If nothing
                                // matches, the earlier Succeed stands.
                                param.ValidationResult.ErrorType = ErrorTypeEnum.Exist;
                                return;
                            }
                        }
                    }

                }
            }
        }

        private static TrunkingPrivateCallContactHelper _instance = null;
        private static object _thisLock = new object();
    }
}
