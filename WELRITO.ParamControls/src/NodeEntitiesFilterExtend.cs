using System;
using System.Linq;
using DBService.DBData;
using WELRITO.Data;
using WELRITO.Data.BusinessData;

namespace WELRITO.ParamControls
{
    /// <summary>
    /// The search over the page tree and the group filters of a page: which groups a template's
    /// permission or the group's visibility leaves out, and which pages and parameters match a
    /// search text.
    /// </summary>
    public static class NodeEntitiesFilterExtend
    {
        /// <summary>
        /// True when the template's permission leaves the group out, by the rule of the page tree
        /// (UIPageNodeEntityFactory): a customer template shows groups of PermissionType 0, a
        /// technical one those of PermissionType 1, ALL shows every group.
        /// </summary>
        public static bool FilterGroupByPermission(DbUiGroup group, TemplateOperatePermission permission)
        {
            if (permission == TemplateOperatePermission.ALL)
            {
                return false;
            }
            return !((permission == TemplateOperatePermission.CUSTOMER_PERMISSION && group.PermissionType == 0)
                || (permission == TemplateOperatePermission.TECHNICAL_PERMISSION && group.PermissionType == 1));
        }

        /// <summary>
        /// True for a group that is visible in no version (ParamVisible.UnVisible).
        /// </summary>
        public static bool FilterGroupByVisible(DbUiGroup group)
        {
            return group.Visible == (int)DBService.Common.EnumsDefine.ParamVisible.UnVisible;
        }

        /// <summary>
        /// Reports through call the page of node when its name holds filter, and each usable
        /// parameter of the page whose alias holds it (case ignored), then searches the child nodes.
        /// </summary>
        public static void FilterSingleNodeEntity(this UIPageNodeEntity node, TemplateBase template, string filter, Action<SearchResult> call)
        {
            if (node == null || string.IsNullOrEmpty(filter))
            {
                return;
            }
            if (node.Tag != null)
            {
                if (Contains(node.Name, filter))
                {
                    call(new SearchResult(node.Path));
                }
                foreach (var group in node.Tag.Groups)
                {
                    foreach (var param in group.GetParamBase(template).Where(p => p != null && p.Visiable && Contains(p.Alias, filter)))
                    {
                        call(new SearchResult(node.Path, param));
                    }
                }
            }
            if (node.Nodes != null)
            {
                foreach (var child in node.Nodes.ToList())
                {
                    child.FilterSingleNodeEntity(template, filter, call);
                }
            }
        }

        private static bool Contains(string text, string filter)
        {
            return text != null && text.IndexOf(filter, StringComparison.OrdinalIgnoreCase) >= 0;
        }
    }
}
