/*
 * Copies the values held by a row's virtual parameters into the row's real parameters that have
 * the same ids.
 */
using System.Linq;

namespace WELRITO.ParamControls
{
    public static class RowItemParamExtend
    {
        public static void SaveAllVirtualParams(this WELRITO.Data.BusinessData.RowItemParam rowItem)
        {
            if (rowItem == null)
            {
                return;
            }
            // A null or empty virtual list leaves the row unchanged.
            if (rowItem.VirtualParams == null || !rowItem.VirtualParams.Any())
            {
                return;
            }
            foreach (var item in rowItem.VirtualParams)
            {

                // Each virtual parameter may carry an index part and a type part. Each part that
                // is present and whose id is found on the row is written. A missing part or
                // unknown id is skipped without error.
                if (item.IndexPb != null)
                {
                    var realParam = rowItem.GetParamByParamId(item.IndexPb.Id);
                    if (realParam != null)
                    {
                        realParam.SetRamValue(item.IndexPb.Value, false);
                    }
                }
                if (item.TypePb != null)
                {
                    var realParam = rowItem.GetParamByParamId(item.TypePb.Id);
                    if (realParam != null)
                    {
                        realParam.SetRamValue(item.TypePb.Value, false);
                    }
                }
            }
        }
    }
}
