/*
 * Sets which navigation buttons show; PrevAndNext (3) equals Prev (1) plus Next (2).
 */
using CommonBase.BaseDefine;
using WELRITO.Data;
using DBService.DBData;
using WELRITO.Service;

namespace WELRITO.ParamControls.ViewModels
{
    public enum PrevNextShowable
    {
        None = 0, Prev = 1, Next = 2, PrevAndNext = 3
    }
}
