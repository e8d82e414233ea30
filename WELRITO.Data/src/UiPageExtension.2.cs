/*
 * Extension methods on DbUiGroup that read its child groups and params without changing them:
 * gathering param ids from child groups of one type, listing those groups, picking a display name
 * by the current language, and resolving params through a TemplateBase.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using DBService.DBData;
using WELRITO.Data.BusinessData;
using WELRITO.Data.Language;
using Rcdb2CLR;

namespace WELRITO.Data
{
    public static class UiPageExtension
    {
        #region Group Extension

        /// <summary>
        /// 获取UiGroup的Child Params Id
        /// </summary>
        /// <param name="group">UiGroup</param>
        /// <param name="groupType">Child Group Type</param>
        /// <returns>返回指定类型的子Group的子Params Id list对象</returns>
        public static List<int> GetChildIds(this DbUiGroup group, GroupType groupType)
        {
            var groups = group.ChildGroups.Where(x => x.Type == groupType);
            // SelectMany flattens the matching groups' params into one id list; a group with no
            // params adds nothing, and repeated ids are kept.
            var paramIds = groups.SelectMany(x => x.ChildParams).Select(x => x.Id).ToList();
            return paramIds;
        }

        /// <summary>
        /// 获取UiGroup的子Group
        /// </summary>
        /// <param name="group">UiGroup</param>
        /// <param name="groupType">Child Group Type</param>
        /// <returns>返回指定类型的子Group list对象</returns>
        public static List<DbUiGroup> GetChildGroups(this DbUiGroup group, GroupType groupType)
        {
            var groups = group.ChildGroups.Where(x => x.Type == groupType);
            var childGroups = groups.ToList();
            return childGroups;
        }

        public static string GetName(this DbUiGroup uiGroup)
        {
            if (uiGroup == null) return "";
            // Any nonzero CurrentLanguage selects NameEn; only 0 selects NameCn.
            return LanguageSetting.CurrentLanguage != 0 ? uiGroup.NameEn : uiGroup.NameCn;
        }

        public static ICollection<ParamBase> GetParamBase(this DbUiGroup uiGroup, TemplateBase template)
        {
            // With no params and no child groups, an empty list is returned without calling the
            // template.
            if (!uiGroup.ChildParams.Any() && !uiGroup.ChildGroups.Any())
            {
                return new List<ParamBase>();
            }
            ICollection<int> paramIds = new List<int>();
            uiGroup.ChildParams.ToList().ForEach(x => paramIds.Add(x.Id));
            // Only one level is walked: params of the group's child groups are added, but
            // grandchild groups are not visited.
            uiGroup.ChildGroups.ToList().ForEach(x =>
            {
                // Child groups of any other type add none of their params.
                if (x.Type == GroupType.SelectEditBox || x.Type == GroupType.RadioSelect || x.Type == GroupType.GridView)
                {
                    x.ChildParams.ToList().ForEach(y => paramIds.Add(y.Id));
                }
            });
            // Ids reach FindParamBase in order: the group's own params first, then those of
            // qualifying child groups.
            var paramBaseIEnumerable = template.FindParamBase(paramIds);
            return paramBaseIEnumerable;
        }

        private static ParamBase CreateParamBase(DBParam dbParam)
        {
            // A null DBParam gives null instead of a ParamBase.
            if (dbParam == null) return null;
            var p = new ParamBase(dbParam);
            return p;
        }

        #endregion
    }
}
