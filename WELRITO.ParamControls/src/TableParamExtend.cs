/*
 * Extension methods on TableParam that choose which template params a grid shows. GetUsableParams
 * returns the template's visible, non-null params sorted by UIindex. GetUsableVirtualParams
 * returns the template's virtual param list. GetUiUsableIds filters a UI group's label and virtual
 * child ids against the template's visible, non-deleted params.
 */
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using System.Linq;
using DBService.DBData;
using System;
using System.Collections.Generic;

namespace WELRITO.ParamControls
{
    public static class TableParamExtend
    {
        /// <summary>
        /// 获取所有显示的表属性列表
        /// </summary>
        /// <returns></returns>
        public static List<ParamBase> GetUsableParams(this TableParam table)
        {
            var resultUsableParams = new List<ParamBase>();
            // A null table or template gives an empty list, not null, so callers can enumerate the
            // result directly.
            if (table == null || table.DataTemplate == null)
            {
                return resultUsableParams;
            }
            var lstAttachedParams = table.DataTemplate.GetParamList();
            if (lstAttachedParams == null || !lstAttachedParams.Any())
            {
                return resultUsableParams;
            }
            // Only null and invisible entries are dropped here; IsDeleted is not checked.
            var usableParams = lstAttachedParams.FindAll(x => x != null && x.Visiable);
            // OrderBy is stable, so params with equal UIindex keep their template order.
            resultUsableParams = usableParams.OrderBy(p => p.UIindex).ToList();
            return resultUsableParams;
        }

        /// <summary>
        /// 获取所有显示的虚拟表属性
        /// </summary>
        /// <returns></returns>
        public static List<VirtualParam> GetUsableVirtualParams(this TableParam table)
        {
            var resultUsableParams = new List<VirtualParam>();
            if (table == null || table.DataTemplate == null)
            {
                return resultUsableParams;
            }
            var lstAttachedParams = table.DataTemplate.GetVirtualParamList();
            if (lstAttachedParams == null || !lstAttachedParams.Any())
            {
                return resultUsableParams;
            }
            // No visibility filter is applied, and the list from GetVirtualParamList is returned
            // itself, not a copy.
            var usableParams = lstAttachedParams;
            resultUsableParams = usableParams;
            return resultUsableParams;
        }


        /// <summary>
        /// The result keeps the group's order: label ids first, then virtual ids, not UIindex. An
        /// id passes only if it is a visible, non-deleted param in the template.
        /// </summary>
        public static List<int> GetUiUsableIds(this TableParam table, DbUiGroup uiGroup)
        {
            List<int> labelIds = uiGroup.GetChildIds(GroupType.UI_LABEL);
            labelIds.AddRange(uiGroup.GetChildIds(GroupType.UI_VIRTUAL));
            // This ordering does not shape the result, because the Where below keeps labelIds'
            // order. Example: labelIds 7, 3, 9 with 9 hidden gives 7, 3.
            var allUsableParams = table.DataTemplate.GetParamList().Where(x => x != null && x.Visiable && !x.IsDeleted).OrderBy(x => x.UIindex).Select(x => x.Id).ToList();
            return labelIds.Where(x => allUsableParams.Contains(x)).ToList();
        }
    }
}
