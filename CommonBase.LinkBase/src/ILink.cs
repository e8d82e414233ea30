/*
 * Contract for a link: CanTrigger tests an update, ApplyLink applies it and returns a list of
 * BaseSourceArgs, and the other members report its triggers, initial affects and codes.
 */
using System.Collections.Generic;
using CommonBase.BaseDefine;
using WELRITO.Data.BusinessData;

namespace CommonBase.LinkBase
{
    public interface ILink
    {
        int LinkId { get; set; }

        bool CanTrigger(TemplateBase template, BaseSourceArgs args);

        IList<BaseSourceArgs> ApplyLink(TemplateBase template, BaseSourceArgs args);

        bool NeedExecuteAtInit(TemplateBase template);

        TriggerInformation GetTriggerInformation();

        AffectInformation GetInitAffectInformation();

        ICollection<string> UniqueCode();
    }
}
