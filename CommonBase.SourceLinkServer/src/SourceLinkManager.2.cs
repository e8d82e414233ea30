/*
 * Builds the link objects exported through MEF as the ILinkManager. Each configured item is turned
 * into a ParamSourceLink or a RowSourceLink according to its classified type, and items that
 * cannot be classified are skipped. A failure while building one link is logged with the item's
 * ids and only that item is dropped, so the other links are still returned. When the configuration
 * failed to load, an empty list is returned rather than null.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;

using CommonBase.LinkBase;
using CommonBase.CommonLib;
using DotNet.Log4Net.LogBuilder;

namespace CommonBase.SourceLinkServer
{
    /// <summary>
    /// 关联管理类。
    /// </summary>
    [Export(typeof(ILinkManager))]
    public class SourceLinkManager : ILinkManager
    {
        /// <summary>
        /// 获取关联对象列表。
        /// </summary>
        public IList<ILink> GetAllLinks()
        {
            List<ILink> links = new List<ILink>();
            // A null list means configuration loading failed; callers still get an empty list.
            if (SourceLinkConfigHelper.Instance.SourceLinkItems == null)
            {
                return links;
            }

            foreach (var item in SourceLinkConfigHelper.Instance.SourceLinkItems)
            {
                SourceLinkType? type = SourceLinkItemHelper.Instance.GetSourceLinkType(item);
                // Items that SourceLinkItemHelper cannot classify produce no link.
                if (!type.HasValue)
                {
                    continue;
                }

                try
                {
                    // 逻辑全部转移到ParamSourceLink或者RowSourceLink
                    if (SourceLinkType.ParamLink == type.Value)
                    {
                        // A type other than ParamLink or RowLink produces no link.
                        links.Add(new ParamSourceLink(item));
                    }
                    else if (SourceLinkType.RowLink == type.Value)
                    {
                        links.Add(new RowSourceLink(item));
                    }
                }
                catch
                {
                    // The catch-all logs the item's ids and moves on, so a single bad item is left
                    // out of the result.
                    Logger.Error("SourceLinkManager GetAllLinks creat SourceLink error ! Block ID : " + item.BlockId + " Param ID : " + item.ParamId);
                    continue;
                }
            }

            return links;
        }
    }
}
