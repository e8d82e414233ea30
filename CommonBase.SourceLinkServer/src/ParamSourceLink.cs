/*
 * Wraps a SourceLinkItem as a ParamLink source link and hands the work to a processor looked up
 * from that item. The constructor checks the item and passes any failure to LinkHelper's
 * ThrowLinkConfigError. ApplyLink has two modes: null args only initialises the processor for the
 * template, and non-null args forwards the call to it.
 */
using System.Collections.Generic;
using WELRITO.Data.BusinessData;
using CommonBase.CommonLib;
using CommonBase.BaseDefine;

namespace CommonBase.SourceLinkServer
{
    public class ParamSourceLink : SourceLinkBase
    {
        public ParamSourceLink(SourceLinkItem linkItem)
            : base(linkItem, SourceLinkType.ParamLink)
        {
            if (!InstanceBase<ParamLinkItemHelper>.Instance.VerifyParamSourceLink(linkItem))
            {
                InstanceBase<LinkHelper>.Instance.ThrowLinkConfigError(linkItem, "ParamSourceLink construct");
            }
        }

        public override IList<BaseSourceArgs> ApplyLink(TemplateBase template, BaseSourceArgs args)
        {
            // Null args means initialisation: the processor receives InitData and the caller
            // always gets an empty list, never null.
            if (args == null)
            {
                ParamSourceLinkProcessorBase linkProcessor = InstanceBase<SourceLinkProcessorHelper>.Instance.GetParamSourceLinkProcessor(LinkItem);
                if (linkProcessor != null)
                {
                    linkProcessor.InitData(template, LinkItem);
                }
                return new List<BaseSourceArgs>();
            }
            else
            {
                ParamSourceLinkProcessorBase linkProcessor = InstanceBase<SourceLinkProcessorHelper>.Instance.GetParamSourceLinkProcessor(LinkItem);
                if (linkProcessor != null)
                {
                    return linkProcessor.ApplyLink(template, LinkItem, args);
                }
                else
                {
                    // Without a processor for this item nothing is linked, and an empty list is
                    // returned.
                    return new List<BaseSourceArgs>();
                }
            }
        }
    }
}
