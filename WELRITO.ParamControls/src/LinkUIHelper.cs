/*
 * Turns an applied-changes event into a queued UI update. The affected parameters are mapped to UI
 * data contexts through the supplied delegate and handed to
 * LinkRelationHelper.ApplyLinkRelationUpdates. The public entry uses a template as the data
 * source; the private one uses a ParamStore.
 */
using WELRITO.Data.BusinessData;
using WELRITO.Link;
using WELRITO.Link.Services;
using System.Windows.Controls;
using LinkAffectedCollection = CommonBase.BaseDefine.LinkAffectedCollection;
using System.Collections.Generic;
using System.Linq;

namespace WELRITO.ParamControls
{
    public class LinkUIHelper
    {
        public static System.Action<ICollection<LinkAffectedCollection>, bool> HandleComplexLinkAppliedParamChanges;
        /// <summary>
        /// Calls the delegate on the caller's thread with the template as data context. If the
        /// delegate returns null, nothing is queued.
        /// </summary>
        public static void HandleLinkRelationAppliedTemplateParamChanges(TemplateBase template, Panel container, AppliedParamChangesEventArgs e, System.Func<object, ICollection<ParamBase>, ICollection<ParamBase>> getAffectedUiDataContexts)
        {
            var args = e;
            if (args == null || args.AffectedParams == null || args.AffectedParams.Count == 0)
            {
                return;
            }

            var affectedUiDataContexts = getAffectedUiDataContexts(template, args.AffectedParams);
            if (affectedUiDataContexts == null)
            {
                return;
            }

            LinkRelationHelper.ApplyLinkRelationUpdates(container, template, affectedUiDataContexts.ToArray());
        }

        /// <summary>
        /// Same flow keyed by a ParamStore. When templateBase is left null, only single parameter
        /// controls are redrawn and tables are skipped.
        /// </summary>
        private static void HandleLinkRelationAppliedParamChanges(ParamStore paramstore, Panel container, AppliedParamChangesEventArgs e, System.Func<object, ICollection<ParamBase>, ICollection<ParamBase>> getAffectedUiDataContexts, TemplateBase templateBase = null)
        {
            var args = e;
            if (args == null || args.AffectedParams == null || args.AffectedParams.Count == 0)
            {
                return;
            }

            var affectedUiDataContexts = getAffectedUiDataContexts(paramstore, args.AffectedParams);
            if (affectedUiDataContexts == null)
            {
                return;
            }

            LinkRelationHelper.ApplyLinkRelationUpdates(container, templateBase, affectedUiDataContexts.ToArray());
        }

    }
}
