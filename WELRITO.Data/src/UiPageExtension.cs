/*
 * Extension methods on DbUiGroup that read its child groups and parameters. GetChildIds and
 * GetChildGroups filter the direct child groups by type. GetName picks the Chinese or English name
 * from the current language setting. GetParamBase gathers parameter ids from the group and its
 * parameter-type child groups, then asks the template for the matching ParamBase objects.
 */
using System.Collections.Generic;
using System.Linq;
using WELRITO.Data.BusinessData;
using WELRITO.Data.Language;
using DBService.DBData;

namespace WELRITO.Data
{
    public static class UiPageExtension
    {
        /// <summary>
        /// 返回子组中的参数Id集合
        /// </summary>
        public static List<int> GetChildIds(this DbUiGroup group,GroupType groupType)
        {
            // Only one level of child groups is read; their own child groups are not searched.
            return group.ChildGroups.Where(x => x.Type == groupType).SelectMany(x => x.ChildParams).Select(x=>x.Id).ToList();
        }

		/// <summary>
        /// 返回指定类型的所有子组
        /// </summary>
        public static List<DbUiGroup> GetChildGroups(this DbUiGroup group, GroupType groupType)
        {
            return group.ChildGroups.Where(x => x.Type == groupType).ToList();
        }

		/// <summary>
		/// 返回UI组显示名称
		/// </summary>
		public static string GetName(this DbUiGroup uiGroup)
		{
			if (uiGroup == null)
			{
				return "";
			}
			// Any language other than CN falls back to the English name.
			if (LanguageSetting.CurrentLanguage == Language.Language.CN)
			{
				return uiGroup.NameCn;
			}
			return uiGroup.NameEn;
		}

		/// <summary>
		/// 获取参数组所有参数
		/// </summary>
		/// <param name="uiGroup"></param>
		/// <param name="template"></param>
		/// <returns></returns>
		public static ICollection<ParamBase> GetParamBase(this DbUiGroup uiGroup, TemplateBase template)
		{
			if (!uiGroup.ChildParams.Any() && !uiGroup.ChildGroups.Any())
			{
				return new List<ParamBase>();
			}
			ICollection<int> paramIds = new List<int>();
			uiGroup.ChildParams.ToList().ForEach(x => paramIds.Add(x.Id));
			// Ids come from the group's own parameters plus those of direct child groups of type
			// Param, SpecialParam or TitleParam. Other group types and deeper levels are left out,
			// and duplicate ids are kept.
			uiGroup.ChildGroups.ToList().ForEach(x =>
				                                     {
					                                     if (x.Type == GroupType.Param||x.Type==GroupType.SpecialParam||x.Type==GroupType.TitleParam)
						                                     x.ChildParams.ToList().ForEach(y => paramIds.Add(y.Id));
				                                     });
			return template.FindParamBase(paramIds);
		}

		private static ParamBase CreateParamBase(DBParam dbParam)
		{
			// A null database parameter gives null instead of a ParamBase.
			if (dbParam == null)
			{
				return null;
			}
			return new ParamBase(dbParam);
		}
    }
}
