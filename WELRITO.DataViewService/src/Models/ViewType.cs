/*
 * Declares ViewType inside the nested Models.Message namespace with four members. It has no access
 * modifier, so it is internal to its assembly.
 */
using WELRITO.DataViewService.Helpers;
namespace WELRITO.DataViewService.Models
{
    namespace Message
    {
        enum ViewType
        {
             ExportView,
             ImportView,
             OpenWait,
             CloseWait,
        }
    }
}
