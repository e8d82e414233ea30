/*
 * Filters a parameter list into a new list, dropping null entries and using a mode flag to choose
 * which others to keep.
 */
using System.Collections.Generic;
using WELRITO.Data.BusinessData;

namespace WELRITO.ParamControls
{
    public static class ParamFilter
    {
        public static List<ParamBase> GetUsableParamList(List<ParamBase> paramBases, bool isMultiRow = false)
        {
            // Multi-row mode keeps entries with Visiable set and ignores IsDeleted; the other mode
            // keeps every entry whose IsDeleted is false.
            var usableParamList = isMultiRow
                ? paramBases.FindAll(x => x != null && x.Visiable)
                : paramBases.FindAll(x => x != null && !x.IsDeleted);

            return usableParamList;
        }
    }
}
