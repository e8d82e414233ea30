/*
 * Tokens that pair Messenger registrations with the sends meant for them.
 */
namespace WELRITO.FileDataPretreatmentService.Pretreatment.PretreatmenterViewModel
{
    public enum MessageInfo
    {
        TotalCntIsOver,
        TopIsOver,
        ChooseClose,
    }
}
