/*
 * Wraps a row-link configuration item and hands the real work to a row link processor looked up
 * for that item. The constructor checks the item and reports a configuration error when the check
 * fails. ApplyLink with null args has the processor prepare its data for the template. With real
 * args it returns the processor's results.
 */
using System.Collections.Generic;
using WELRITO.Data.BusinessData;
using CommonBase.CommonLib;
using CommonBase.BaseDefine;

namespace CommonBase.SourceLinkServer
{
    public class RowSourceLink : SourceLinkBase
    {
        /// <summary>
        /// Invalid row link configuration is reported at construction, before any row is processed.
        /// </summary>
        public RowSourceLink(SourceLinkItem linkItem)
            :base(linkItem,SourceLinkType.RowLink)
        {
            if (!InstanceBase<RowLinkItemHelper>.Instance.VerifyRowSourceLink(linkItem))
            {
                InstanceBase<LinkHelper>.Instance.ThrowLinkConfigError(linkItem, "RowSourceLink construct");
            }
        }


        public override IList<BaseSourceArgs> ApplyLink(TemplateBase template, BaseSourceArgs args)
        {
            // Null args means initialisation only; the processor's data is prepared and an empty
            // list is returned.
            if (args == null)
            {
                RowSourceLinkProcessorBase linkProcessor = InstanceBase<SourceLinkProcessorHelper>.Instance.GetRowSourceLinkProcessor(LinkItem);
                if (linkProcessor != null)
                {
                    linkProcessor.InitData(template, LinkItem);
                }
                return new List<BaseSourceArgs>();
            }
            else
            {
                // The processor is looked up again from LinkItem on every call, since this object
                // keeps no reference to it.
                RowSourceLinkProcessorBase linkProcessor = InstanceBase<SourceLinkProcessorHelper>.Instance.GetRowSourceLinkProcessor(LinkItem);
                if (linkProcessor != null)
                {
                    return linkProcessor.ApplyLink(template, LinkItem, args);
                }
                else
                {
                    // When no processor exists for this item, the link yields no results instead
                    // of failing.
                    return new List<BaseSourceArgs>();
                }
            }
        }
    }
}
