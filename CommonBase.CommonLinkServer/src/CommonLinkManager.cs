/*
 * Exposes the configured links through the exported ILinkManager and builds a fresh CommonLinkBase
 * for each top-level configured item on every call.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using CommonBase.BaseDefine;
using CommonBase.CommonLib;
using CommonBase.LinkBase;
using WELRITO.Data.BusinessData;

namespace CommonBase.CommonLinkServer
{
    [Export(typeof(ILinkManager))]
    public class CommonLinkManager : ILinkManager
    {
        /// <summary>
        /// Read on each access, so the next GetAllLinks call picks up a Reload.
        /// </summary>
        private CommonLinkConfig Config => InstanceBase<CommonLinkConfigHelper>.Instance.Config;

        public IList<ILink> GetAllLinks()
        {
            var result = new List<ILink>();
            // A null configuration or item list yields an empty list rather than null.
            if (Config == null || Config.CommonLinkItems == null)
            {
                return result;
            }
            foreach (var linkItem in Config.CommonLinkItems)
            {
                var commonlink = new CommonLinkBase(linkItem);
                result.Add(commonlink);
            }
            return result;
        }
    }
}
