/*
 * Carries a single read-write integer Result and nothing else.
 */
using WELRITO.Protocol.AppProtocol;
using WELRITO.Protocal.Basic;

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
