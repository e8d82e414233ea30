/*
 * Collects the TriggerBase entries a link reports, in a list that starts empty.
 */
using System.Collections.Generic;

namespace CommonBase.LinkBase
{
    public class TriggerInformation
    {
        public TriggerInformation()
        {
            Triggers = new List<TriggerBase>();
        }

        public List<TriggerBase> Triggers { get; set; }
    }
}
