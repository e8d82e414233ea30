/*
 * Entry point for pre-delete validation. It casts table.BlockID to DeleteType and hands the table
 * and selected indexes to the matching block-specific handler, returning that handler's
 * SpecialResult. A null table or null index list, or a block ID with no matching case, returns a
 * new SpecialResult unchanged. Adding a rule for another block means adding a DeleteType value and
 * a case here.
 */
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using System.Collections.Generic;

namespace WELRITO.Special
{
    public class DeleteService
    {
        private static DeleteService _instance;
        internal static DeleteService Instance
        {
            get
            {
                if (_instance == null) 
                    _instance = new DeleteService();
                return _instance;
            }
        }

        public SpecialResult Delete(TemplateBase template, TableParam table, List<int> selectIndexs)
        {
            SpecialResult result = new SpecialResult();
            if (table == null || selectIndexs == null)
            {
                return result;
            }
            // The cast relies on each DeleteType value being numerically equal to the block ID it
            // stands for.
            switch ((DeleteType)table.BlockID)
            {
                case DeleteType.DigitalChannel:
                    result = DeleteDigitalChannel.Delete(template, table, selectIndexs);
                    break;
                case DeleteType.ChannelList:
                    result = DeleteChannelList.Delete(template, table, selectIndexs);
                    break;
                case DeleteType.ScanList:
                    result = DeleteScanList.Delete(template, table, selectIndexs);
                    break;
                case DeleteType.XPTRoamList:
                    result = DeleteXPTRoamListChannel.Delete(template, table, selectIndexs);
                    break;
                case DeleteType.GroupCall:
                    result = TrunkGroupContactDeleteLimit.Delete(template, table, selectIndexs);
                    break;
                case DeleteType.MPTGroupCall:
                    result = MPTGroupContactDeleteLimit.Delete(template, table, selectIndexs);
                    break;
                default:
                    break;
            }
            return result; 
        }
    }
}
