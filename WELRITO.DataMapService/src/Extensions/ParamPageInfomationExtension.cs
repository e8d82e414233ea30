/*
 * Reads the terminal-information group out of parsed parameter pages by matching group and
 * parameter names against the alias map in both Chinese and English. IsContainTerminalInfo only
 * reports whether such a group exists. GetTerminalInfo extracts the group's language, device type,
 * model number and RCDB version, then removes the group, and any page it empties, from the
 * caller's list. Because GetTerminalInfo changes that list, a later call no longer sees a group it
 * has already removed.
 */
using System;
using System.Collections.Generic;
using System.Linq;


using WELRITO.BusinessData;

namespace WELRITO.DataMapService.Extensions
{
    internal static class ParamPageInfomationExtension
    {
        /// <summary>
        /// Flattens the groups of every page and returns true as soon as one group name resolves to
        /// TerminalInformation in either language; an empty page list gives false.
        /// </summary>
        public static Boolean IsContainTerminalInfo(this List<ParamPageInformation> pages)
        {
          return  pages.SelectMany(x => x.GroupData).Any(x =>
            {
                var chineseAliasType = AliasMapHelper.Instance.GetTerminalDataType(x.GroupName, LanguageType.Chinese);
                var englishAliasType = AliasMapHelper.Instance.GetTerminalDataType(x.GroupName, LanguageType.English);
                if (englishAliasType.HasValue && englishAliasType.Value == TerminalDataAliasType.TerminalInformation)
                {
                    return true;
                }

                if (chineseAliasType.HasValue && chineseAliasType.Value == TerminalDataAliasType.TerminalInformation)
                {
                    return true;
                }
                return false;
            });

         
        }

        //从页数据中获取终端信息
        public static TerminalInformation GetTerminalInfo(this List<ParamPageInformation> pages)
        {
            var result = new TerminalInformation();
            //1.从所有页中查找终端信息组，然后读取语言、设备型号、型号编号、RCDB文档版本
            var paramGroupInfo = pages.SelectMany(x => x.GroupData);

            // Only the first matching group across all pages is used; a group name may be written
            // in either language, so both alias lookups are tried.
            var terminalDataGroup = paramGroupInfo.FirstOrDefault(x =>
           {
               var chineseAliasType = AliasMapHelper.Instance.GetTerminalDataType(x.GroupName, LanguageType.Chinese);
               var englishAliasType = AliasMapHelper.Instance.GetTerminalDataType(x.GroupName, LanguageType.English);
               if (englishAliasType.HasValue && englishAliasType.Value == TerminalDataAliasType.TerminalInformation)
               {
                   return true;
               }

               if (chineseAliasType.HasValue && chineseAliasType.Value == TerminalDataAliasType.TerminalInformation)
               {
                   return true;
               }
               return false;
           });
            // With no such group, an empty TerminalInformation is returned and the pages are left
            // unchanged.
            if (terminalDataGroup == null)
            {
                return result;
            }
            var languagePropertyInfo = terminalDataGroup.ParamsData.FirstOrDefault(x =>
            {
                var chineseAliasType = AliasMapHelper.Instance.GetTerminalDataType(x.Name, LanguageType.Chinese);
                var englishAliasType = AliasMapHelper.Instance.GetTerminalDataType(x.Name, LanguageType.English);
                if (englishAliasType.HasValue && englishAliasType.Value == TerminalDataAliasType.Language)
                {
                    return true;
                }

                if (chineseAliasType.HasValue && chineseAliasType.Value == TerminalDataAliasType.Language)
                {
                    return true;
                }
                return false;
            });
            //读取语言
            if (languagePropertyInfo == null)
            {
                // Without a language parameter the result stays empty and the group is not removed
                // from the pages.
                return result;
            }
            result.Language = languagePropertyInfo.Value;
            var languageType = LanguageType.English;
            // Only the exact value "zh-CN" selects Chinese aliases; "en-US", "zh-cn" or an empty
            // value all fall back to English.
            if ("zh-CN" == result.Language)
            {
                languageType = LanguageType.Chinese;
            }
            //根据语言获取相应的属性信息
            foreach (var item in terminalDataGroup.ParamsData)
            {
                // From here each parameter name is looked up only in the chosen language, so a
                // Chinese-named field in a group whose language is English is skipped.
                var aliasType = AliasMapHelper.Instance.GetTerminalDataType(item.Name, languageType);
                if (aliasType == null)
                {
                    continue;
                }
                switch (aliasType)
                {
                    case TerminalDataAliasType.DeviceType:
                        result.DeviceType = item.Value;
                        break;
                    case TerminalDataAliasType.ModelNumber:
                        result.ModeNumber = item.Value;
                        break;
                    case TerminalDataAliasType.RcdbVersion:
                        result.RcdbVersion = item.Value;
                        break;
                    default:
                        break;
                }
            }
            //页中移除整个组
            var temrinalInfoParamPage = pages.FirstOrDefault(x => x.GroupData.Contains(terminalDataGroup));
            // The removal acts on the caller's list, so later processing of these pages no longer
            // meets the terminal group.
            temrinalInfoParamPage.GroupData.Remove(terminalDataGroup);
            //不存在数据，则移除整个页
            if (!temrinalInfoParamPage.GroupData.Any())
            {
                // A page that held only the terminal group is dropped entirely.
                pages.Remove(temrinalInfoParamPage);
            }

            return result;
        }
        private static string GetValue(this ParamGroupInformation group, string propertyName)
        {
            // The name match is exact and case-sensitive; a missing parameter yields an empty
            // string rather than null.
            var result = group.ParamsData.FirstOrDefault(x => x.Name.Equals(propertyName));
            if (result == null)
            {
                return string.Empty;
            }
            return result.Value;
        }
    }
}
