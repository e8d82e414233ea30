/*
 * Finds and deletes entries in a FileData by alias, choosing the Chinese or English alias list
 * from the file's LanguageType. Each method first returns early on a missing or empty collection,
 * then runs at most one language branch. Any other language, or a null or empty alias list for the
 * active language, gives null or no change. Matching uses exact string equality and List.Contains,
 * and lookups act only on the first matching group. The helper is used through the shared
 * InstanceBase instance and keeps no state of its own.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace WELRITO.FileDataDefine
{
    public class FileDataHelper : InstanceBase<FileDataHelper>
    {
        /// <summary>
        /// The group alias must match exactly, and only the first group with that alias is
        /// searched. Inside it, the first param whose alias is in the candidate list wins, so for
        /// candidates ["Rate","Speed"] the result is whichever comes first in the group's Params,
        /// not in the candidate list.
        /// </summary>
        public ParamData GetParam(FileData fileData, string groupAliasEn, string groupAliasCn, List<string> aliaseEn, List<string> aliaseCn)
        {
            // fileData itself must be non-null; only its Groups list is checked here.
            if (null == fileData.Groups || !fileData.Groups.Any())
            {
                return null;
            }

            ParamData targetParam = null;
            // A Chinese file never falls back to the English aliases, even when the Chinese list
            // is empty.
            if (LanguageType.Chinese == fileData.LanguageType 
                && groupAliasCn != null && aliaseCn != null && aliaseCn.Any())
            {                
                GroupData targetGroup = fileData.Groups.FirstOrDefault(p => groupAliasCn == p.Alias);
                if (null != targetGroup)
                {
                    targetParam = targetGroup.Params.FirstOrDefault(p => aliaseCn.Contains(p.Alias));
                }
            }
            else if (LanguageType.English == fileData.LanguageType 
                && groupAliasEn != null && aliaseEn != null && aliaseEn.Any())
            {
                GroupData targetGroup = fileData.Groups.FirstOrDefault(p => groupAliasEn == p.Alias);
                if (null != targetGroup)
                {
                    targetParam = targetGroup.Params.FirstOrDefault(p => aliaseEn.Contains(p.Alias));
                }
            }

            return targetParam;
        }

        /// <summary>
        /// Same alias matching as GetParam, but over the file's top-level tables with no group
        /// step.
        /// </summary>
        public TableData GetTable(FileData fileData, List<string> aliaseEn, List<string> aliaseCn)
        {
            if (null == fileData.Tables || !fileData.Tables.Any())
            {
                return null;
            }

            TableData targetTable = null;
            if (LanguageType.Chinese == fileData.LanguageType 
                && aliaseCn != null && aliaseCn.Any())
            {
                targetTable = fileData.Tables.FirstOrDefault(p => aliaseCn.Contains(p.Alias));
            }
            else if (LanguageType.English == fileData.LanguageType 
                && aliaseEn != null && aliaseEn.Any())
            {
                targetTable = fileData.Tables.FirstOrDefault(p => aliaseEn.Contains(p.Alias));
            }

            return targetTable;
        }

        /// <summary>
        /// Only the outer TableData2D alias is matched; the inner tables are not searched.
        /// </summary>
        public TableData2D GetTable2D(FileData fileData, List<string> aliaseEn, List<string> aliaseCn)
        {
            if (null == fileData.Table2Ds || !fileData.Table2Ds.Any())
            {
                return null;
            }

            TableData2D targetTable2D = null;
            if (LanguageType.Chinese == fileData.LanguageType 
                && aliaseCn != null && aliaseCn.Any())
            {
                targetTable2D = fileData.Table2Ds.FirstOrDefault(p => aliaseCn.Contains(p.Alias));
            }
            else if (LanguageType.English == fileData.LanguageType 
                && aliaseEn != null && aliaseEn.Any())
            {
                targetTable2D = fileData.Table2Ds.FirstOrDefault(p => aliaseEn.Contains(p.Alias));
            }

            return targetTable2D;
        }

        /// <summary>
        /// Searches the table's own Params, not the cells in Rows. The language is passed in
        /// because a TableData does not carry one.
        /// </summary>
        public ParamData GetTableAttactParam(TableData tableData, List<string> aliaseEn, List<string> aliaseCn, LanguageType languageType)
        {
            if (null == tableData || null == tableData.Params || !tableData.Params.Any())
            {
                return null;
            }

            ParamData targetParam = null;
            if (LanguageType.Chinese == languageType 
                && aliaseCn != null && aliaseCn.Any())
            {
                targetParam = tableData.Params.FirstOrDefault(p => aliaseCn.Contains(p.Alias));
            }
            else if (LanguageType.English == languageType 
                && aliaseEn != null && aliaseEn.Any())
            {
                targetParam = tableData.Params.FirstOrDefault(p => aliaseEn.Contains(p.Alias));
            }

            return targetParam;
        }

        /// <summary>
        /// Removes every matching param in the first group with the given alias, not just the first
        /// match. Other groups that share the alias are left as they are.
        /// </summary>
        public void DeleteParam(FileData fileData, string groupAliasEn, string groupAliasCn, List<string> aliaseEn, List<string> aliaseCn)
        {
            if (null == fileData.Groups || !fileData.Groups.Any())
            {
                return;
            }

            if (LanguageType.Chinese == fileData.LanguageType
                && groupAliasCn != null && aliaseCn != null && aliaseCn.Any())
            {
                GroupData targetGroup = fileData.Groups.FirstOrDefault(p => groupAliasCn == p.Alias);
                if (null != targetGroup)
                {
                    targetGroup.Params.RemoveAll(p => aliaseCn.Contains(p.Alias));
                }
            }
            else if (LanguageType.English == fileData.LanguageType
                && groupAliasEn != null && aliaseEn != null && aliaseEn.Any())
            {
                GroupData targetGroup = fileData.Groups.FirstOrDefault(p => groupAliasEn == p.Alias);
                if (null != targetGroup)
                {
                    targetGroup.Params.RemoveAll(p => aliaseEn.Contains(p.Alias));
                }
            }
        }
    }
}
