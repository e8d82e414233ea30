/*
 * Plain result holder pairing a success flag with an error message.
 */
namespace WELRITO.PlugService
{
    public class ExecuteResult
    {
        public bool Result { get; set; }
        public string errMsg { get; set; }
    }
}
