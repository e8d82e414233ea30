/*
 * Holds a single integer Result for a response.
 */
namespace WELRITO.Protocol.AppProtocol
{
    public class ReponseBase
    {
        public int Result
        {
            get;
            set;
        }
    }
}
