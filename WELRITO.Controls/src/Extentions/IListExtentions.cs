using System.Collections;

namespace WELRITO.Controls.Extentions
{
    /// <summary>
    /// Skip and Take for untyped lists (the tab pager's items, the table's visible rows), giving
    /// a new list. Written from its callers.
    /// </summary>
    public static class IListExtentions
    {
        public static IList IListSkip(this IList list, int count)
        {
            var result = new ArrayList();
            for (int i = count < 0 ? 0 : count; i < list.Count; i++)
                result.Add(list[i]);
            return result;
        }

        public static IList IListTake(this IList list, int count)
        {
            var result = new ArrayList();
            for (int i = 0; i < count && i < list.Count; i++)
                result.Add(list[i]);
            return result;
        }
    }
}
