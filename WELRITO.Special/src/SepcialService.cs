/*
 * Static entry point that hands out the special-handling services, plus SpecialResult, the success
 * flag and message those services return. The import, add and check services are created lazily on
 * first access and reused afterwards.
 */
namespace WELRITO.Special
{
    public class SepcialService
    {
        public static ImportService ImportManage
        {
            get { return ImportService.Instance; }
        }

        public static ClearService ClearManage
        {
            get { return ClearService.Instance; }
        }

        public static DeleteService DeleteManage
        {
            get { return DeleteService.Instance; }
        }

        public static Adds.AddService AddManage
        {
            get
            {
                return Adds.AddService.Instance;
            }
        }

        public static Checks.CheckService CheckManage
        {
            get
            {
                return Checks.CheckService.Instance;
            }
        }

    }

    /// <summary>
    /// A new result counts as success with an empty message. A service sets IsSucesses to false and
    /// fills Msg to explain a refusal, as AddScanList does.
    /// </summary>
    public class SpecialResult
    {
        public SpecialResult()
        {
            IsSucesses = true;
            Msg = "";
        }

        public bool IsSucesses { get; set; }

        public string Msg { get; set; }
    }
}
