/*
 * Collects what an import check found missing and turns it into one display string.
 * DataIntegrityServer fills three collections during CheckDataIntegrity: missing parameter ids,
 * missing table block ids, and, for each table block, the key parameter ids it lacks. GetShowText
 * resolves each id to a Chinese or English alias through the template and block data. It joins
 * names with two spaces, puts each table's key parameters on their own line after that table's
 * alias, and adds a localized heading in front. The result is empty when nothing was missing or no
 * name could be resolved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common = DBService.Common;
using Data = WELRITO.Data;
using LP = DotNet.Language.LanguagePackage;
using BD = WELRITO.Data.BusinessData;
using DM = WELRITO.DataManager;

namespace WELRITO.DataIntegrityService
{
    /// <summary>
    /// 数据完整性验证(导出)错误
    /// </summary>
    public class DataIntegrityError
    {
        /// <summary>
        /// 参数列表
        /// </summary>
        private SortedSet<int> _missingParams = new SortedSet<int>();

        /// <summary>
        /// Block ids of required tables that the imported data lacks; the sorted set keeps ids
        /// unique and ascending for display.
        /// </summary>
        private SortedSet<int> _missingTables = new SortedSet<int>();

        /// <summary>
        /// Keyed by table block id. CheckTableKeyParams replaces the value each time it checks a
        /// block, so the latest check wins, and a block can map to an empty set.
        /// </summary>
        private Dictionary<int, SortedSet<int>> _missingKeyParams = new Dictionary<int, SortedSet<int>>();

        public SortedSet<int> MissingParams
        {
            get
            {
                return _missingParams;
            }
        }

        public SortedSet<int> MissingTables
        {
            get
            {
                return _missingTables;
            }
        }

        public Dictionary<int, SortedSet<int>> MissingKeyParams
        {
            get
            {
                return _missingKeyParams;
            }
        }

        /// <summary>
        /// 该方法用于显示错误信息
        /// </summary>
        /// <returns></returns>
        public string GetShowText(BD.TemplateBase template, string language)
        {
            // Separator between names on the same line; sections are separated by
            // Environment.NewLine instead.
            string newline = "  ";

            string str = string.Empty;
            foreach (int paramId in MissingParams)
            {
                // While str is still empty, no separator is written. So an alias that resolves to
                // "" adds nothing, and the next name does not start with a stray separator.
                // Example: missing params 5 and 9 with aliases "A" and "B" give "A  B".
                if (string.IsNullOrEmpty(str))
                {
                    str += GetParamAlias(template, paramId, language);
                    continue;
                }
                str = str + newline + GetParamAlias(template, paramId, language);
            }

            // Table aliases continue on the same line after the parameter aliases, with the same
            // separator rule.
            foreach (int tableID in MissingTables)
            {
                if (string.IsNullOrEmpty(str))
                {
                    str += GetTableAlias(template, tableID, language);
                    continue;
                }
                str = str + newline + GetTableAlias(template, tableID, language);
            }

            string keyParam = string.Empty;
            foreach (var keyPair in MissingKeyParams)
            {
                // Empty sets, which are written for tables with no missing key parameters, produce
                // no heading.
                if (keyPair.Value.Any())
                {
                    List<string> keyAliasList = GetTableParamAliases(template, keyPair.Key, keyPair.Value.ToList(), language);
                    // If none of the ids resolve in that table's data template, the table's
                    // heading is also left out.
                    if (keyAliasList.Any())
                    {
                        if (string.IsNullOrEmpty(keyParam))
                        {
                            // Each table is formatted as "alias:" followed by its parameter
                            // aliases, each preceded by two spaces, for example "T:  P1  P2";
                            // later tables start on a new line.
                            keyParam = keyParam + GetTableAlias(template, keyPair.Key, language) + ":";
                        }
                        else
                        {
                            keyParam = keyParam + Environment.NewLine + GetTableAlias(template, keyPair.Key, language) + ":";
                        }
            
                        foreach (string keyAlias in keyAliasList)
                        {
                            keyParam = keyParam + newline + keyAlias;
                        }
                    }
                }  
            }

            string showText = string.Empty;

            // Three cases combine the parts; when both are empty, showText stays empty.
            if (!string.IsNullOrEmpty(str) && string.IsNullOrEmpty(keyParam))    //只显示参数和模块
            {
                showText = str;
            }
            else if (string.IsNullOrEmpty(str) && !string.IsNullOrEmpty(keyParam))    //只显示模块摘要参数
            {
                showText = keyParam;
            }
            else if (!string.IsNullOrEmpty(str) && !string.IsNullOrEmpty(keyParam))  //参数和模块摘要参数都显示
            {
                showText = str + Environment.NewLine + keyParam;
            }

            if (!string.IsNullOrEmpty(showText))
            {
                // The heading is added only when there is content, so an empty return means there
                // is nothing to report.
                showText = LP.FindKey("MissingData") + Environment.NewLine + showText;
            }
            
            return showText;
        }

        /// <summary>
        /// 参数获取显示文字
        /// </summary>
        /// <param name="template"></param>
        /// <param name="paramId"></param>
        /// <param name="language"></param>
        /// <returns></returns>
        private string GetParamAlias(BD.TemplateBase template, int paramId, string language)
        {
            string paramAlias = string.Empty;

            if (template == null)
            {
                return paramAlias;
            }

            // An id the template does not know gives an empty alias instead of an exception.
            BD.ParamBase param = BD.TemplateExtension.GetParamBase(template, paramId, false);

            if (param == null)
            {     
                return paramAlias;
            }

            // Only the exact string "zh-CN" selects the Chinese alias; any other value, null
            // included, selects English.
            if ("zh-CN" == language)
            {
                paramAlias = param.AliasCn;
            }
            else
            {
                paramAlias = param.AliasEn;
            }

            return paramAlias;
        }

        /// <summary>
        /// 表格获取显示文字
        /// </summary>
        /// <param name="blockId"></param>
        /// <param name="language"></param>
        /// <returns></returns>
        private string GetTableAlias(BD.TemplateBase template, int blockId, string language)
        {
            string tableAlias = string.Empty;

            if (template == null)
            {
                return tableAlias;
            }

            // A block that cannot be found in the template gives an empty alias.
            Data.BlockData block = DM.BlockDataFactory.Instance.FindBlockData(blockId, template, false);

            if (block == null)
            {
                return tableAlias;
            }

            if ("zh-CN" == language)
            {
                tableAlias = block.AliasCn;
            }
            else
            {
                tableAlias = block.AliasEn;
            }

            return tableAlias;
        }

        /// <summary>
        /// 表格参数获取显示文字
        /// </summary>
        /// <param name="blockId"></param>
        /// <param name="paramIds"></param>
        /// <param name="language"></param>
        /// <returns></returns>
        private List<string> GetTableParamAliases(BD.TemplateBase template, int blockId, List<int> paramIds, string language)
        {
            List<string> paramAliases = new List<string>();

            // Returns an empty list when there is no template or there are no ids, so the caller
            // skips that table.
            if (template == null || paramIds  == null|| !paramIds.Any())
            {
                return paramAliases;
            }

            Data.BlockData block = DM.BlockDataFactory.Instance.FindBlockData(blockId, template, false);

            if (block == null)
            {
                return paramAliases;
            }

            IEnumerable<BD.ParamBase> paramList = null;
            IEnumerable<BD.ParamBase> virtualParamList = null;

            // Only one-dimension (also fixed) and two-dimension table blocks are searched. Any other block type
            // yields no names.
            if (Common.EnumsDefine.BlockType.OneDimen == block.BlockType || Common.EnumsDefine.BlockType.FixedOneDimen == block.BlockType)
            {
                // Filtering keeps the data template's order, not the order of paramIds. In the
                // result, ordinary parameters come before virtual ones.
                paramList = block.Table.DataTemplate.GetParamList().Where(p => paramIds.Contains(p.Id));
                virtualParamList = block.Table.DataTemplate.GetVirtualParamList().Where(p => paramIds.Contains(p.Id));
            }
            else if (Common.EnumsDefine.BlockType.TwoDimen == block.BlockType)
            {
                paramList = block.Table2D.DataTemplate.GetParamList().Where(p => paramIds.Contains(p.Id));
                virtualParamList = block.Table2D.DataTemplate.GetVirtualParamList().Where(p => paramIds.Contains(p.Id));
            }

            // Still null when the block is neither a one-dimension nor a two-dimension table type.
            if (paramList != null)
            {
                foreach (BD.ParamBase item in paramList)
                {
                    if ("zh-CN" == language)
                    {
                        paramAliases.Add(item.AliasCn);
                    }
                    else
                    {
                        paramAliases.Add(item.AliasEn);
                    }
                }
            }

            if (virtualParamList != null)
            {
                foreach (BD.ParamBase item in virtualParamList)
                {
                    if ("zh-CN" == language)
                    {
                        paramAliases.Add(item.AliasCn);
                    }
                    else
                    {
                        paramAliases.Add(item.AliasEn);
                    }
                }
            }

            return paramAliases;
        }
    }
}
