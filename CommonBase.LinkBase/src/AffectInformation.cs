/*
 * Collects AffectBase entries in a list that starts empty on construction.
 */
using System.Collections.Generic;

namespace CommonBase.LinkBase
{
    public class AffectInformation
    {
        public AffectInformation()
        {
            Affects = new List<AffectBase>();
        }

        public List<AffectBase> Affects { get; set; }
    }
}
