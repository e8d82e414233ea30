using System.Collections.Generic;
using WELRITO.Link;

namespace WELRITO.ParamControls
{
    /// <summary>
    /// Get Sortws column 
    /// </summary>
    public interface IGetSortColumnIds
    {
        /// <summary>
        /// Sort column Ids callBack
        /// </summary>
        /// <param name="message"></param>
        void SortColumnIdsCallBack(RequestDataMessage<IEnumerable<int>> message);
    }

    /// <summary>
    /// Get UI Page
    /// </summary>
    public interface IUIData
    {
        /// <summary>
        /// Set UI Page
        /// </summary>
        /// <param name="uipage"></param>
        void SetUiPage(DBService.DBData.DbUiPage uipage);
    }
    /// <summary>
    /// The values are explicit, so reordering or adding members leaves the existing numbers
    /// unchanged. Casting any other number yields a value matching no member.
    /// </summary>
    public enum ParamName
    {
        DChCallId = 4190,

        AChCallId = 4258,
    }
}
