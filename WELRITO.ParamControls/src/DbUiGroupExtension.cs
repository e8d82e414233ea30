using System.Runtime.CompilerServices;
using DBService.DBData;

namespace WELRITO.ParamControls
{
    /// <summary>
    /// The Portuguese name of a UI group, which the table controls number with the group's other
    /// names when they add a row group. DBService's DbUiGroup has no such column; the name is kept
    /// beside each group for as long as the group lives.
    /// </summary>
    public static class DbUiGroupExtension
    {
        private static readonly ConditionalWeakTable<DbUiGroup, string> PtNames = new ConditionalWeakTable<DbUiGroup, string>();

        extension(DbUiGroup group)
        {
            public string NamePt
            {
                get { string name; return PtNames.TryGetValue(group, out name) ? name : null; }
                set { PtNames.Remove(group); if (value != null) PtNames.Add(group, value); }
            }
        }
    }
}
