/*
 * Exposes all links through one call, GetAllLinks, returning an IList of ILink.
 */
using System.Collections.Generic;

namespace CommonBase.LinkBase
{
    public interface ILinkManager
    {
        IList<ILink> GetAllLinks();
    }
}
