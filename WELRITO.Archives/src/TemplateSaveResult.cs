/*
 * Holds the outcome of a save check as a success flag and a message; the parameterless constructor
 * means success with an empty message.
 */
namespace WELRITO.Archives
{
    public class TemplateSaveResult
    {
        public string Message { get; set; }
        public bool IsSuccess { get; set; }

        public TemplateSaveResult() : this("", true)
        {

        }
        public TemplateSaveResult(string msg, bool isSuccess)
        {
            this.Message = msg;
            this.IsSuccess = isSuccess;
        }
    }
}
