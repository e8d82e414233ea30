/*
 * Exported through MEF as the ILinkManager, it turns each loaded SourceLink configuration item
 * into a link object: param links become ParamSourceLink and row links become RowSourceLink.
 */
using System.ComponentModel.Composition;
using System.Collections.Generic;
using CommonBase.LinkBase;
using CommonBase.CommonLib;
using DotNet.Log4Net.LogBuilder;

namespace CommonBase.SourceLinkServer
{
    /// <summary>
    /// 联动盒
    /// </summary>
    [Export(typeof(ILinkManager))]
    public class SourceLinkManager : ILinkManager
    {
        /// <summary>
        /// 获取所有联动关系类
        /// </summary>
        /// <returns></returns>
        public IList<ILink> GetAllLinks()
        {
            // A new list is built on every call.
            var links = new List<ILink>();
            if (SourceLinkConfigHelper.Instance.SourceLinkItems == null)
            {
                return links;
            }

            foreach (SourceLinkItem sourceLink in SourceLinkConfigHelper.Instance.SourceLinkItems)
            {
                var type = SourceLinkItemHelper.Instance.GetSourceLinkType(sourceLink);
                // Items whose link type cannot be determined are skipped without logging.
                if (type == null)
                {
                    continue;
                }
                try
                {
                    switch (type.Value)
                    {
                        case SourceLinkType.ParamLink:
                            links.Add(new ParamSourceLink(sourceLink));
                            break;
                        case SourceLinkType.RowLink:
                            links.Add(new RowSourceLink(sourceLink));
                            break;
                    }
                }
                catch
                {
                    // A failing constructor is logged with both IDs, and only that item is
                    // skipped.
                    Logger.Error("SourceLinkManager GetAllLinks creat SourceLink error ! Block ID : " + sourceLink.BlockId.ToString() + " Param ID : " + sourceLink.ParamId.ToString());
                }
            }

            return links;
        }
    }
}
