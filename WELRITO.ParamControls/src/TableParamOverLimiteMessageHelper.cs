/*
 * Builds the localized over-limit message for a table block from maxCount and a block name, for
 * zh-CN or en-US; any other language gives an empty string. GetOverLimitMessage sends horizontal
 * and vertical tables to OneDimienMessage and integrated tables to TwoDLinkOneDMessage, while
 * TwoDimenMessage is called directly for integrated tables with an optional group name. Each
 * builder takes the block's name from the language-package text of its OverLimitRowConfig key, or
 * else from the block's Chinese or English alias. It joins that name with maxCount and the
 * "AlreadyHave" and "CountUnit" texts. Exceptions are logged and give an empty message, because
 * message is assigned only as the last step.
 */
using static DBService.Common.EnumsDefine;
using DotNet.Language;
using DotNet.Log4Net.LogBuilder;
using WELRITO.Config;
using WELRITO.DataBaseService;
using System;
using System.Collections.Generic;
using System.Linq;
using BlockDataCache = WELRITO.Data.BlockData;

namespace WELRITO.ParamControls
{
    public static class TableParamOverLimiteMessageHelper
    {
        /// <summary>
        /// Read through SerializeConfig.Instance on every access rather than held in a field.
        /// </summary>
        private static WELRITO.Config.Config CPSConfig
        {
            get { return SerializeConfig.Instance.Config; }
        }
        /// <param name="maxCount">各维度Max数值最大的</param>
        public static string GetOverLimitMessage(string languageType, BlockDataCache blockData, int maxCount)
        {
            string message = string.Empty;
            if (blockData == null)
            {
                return message;
            }
            // Block types other than the three table kinds leave the message empty.
            switch (blockData.BlockType)
            {
                case BlockType.HorizonTable:
                case BlockType.VerticalTable:
                    message = OneDimienMessage(languageType, blockData, maxCount);
                    break;
                case BlockType.IntegratedTable:
                    message = TwoDLinkOneDMessage(languageType, blockData, maxCount);
                    break;
            }
            return message;
        }

        private static string OneDimienMessage(string languageType, BlockDataCache blockData, int maxCount)
        {
            string space = " ";
            string message = string.Empty;
            if (blockData == null || (blockData.BlockType != BlockType.HorizonTable
                && blockData.BlockType != BlockType.VerticalTable))
            {
                return message;
            }
            try
            {
                string aliasName = string.Empty;
                // The first OverLimitRowConfig whose BlockId matches supplies the language-package
                // key for the block's name.
                OverLimitRowConfig overLimitRowConfig = CPSConfig.OverLimitRowConfigs.FirstOrDefault(x => x.BlockId == blockData.ID);
                if (overLimitRowConfig != null)
                {
                    aliasName = LanguagePackage.FindKey(overLimitRowConfig.Key);
                }
                // Covers both a missing config entry and a key whose text is blank. The fallback
                // alias starts with a space, which the later Trim calls remove, and any language
                // other than zh-CN takes the English alias.
                if (string.IsNullOrWhiteSpace(aliasName))
                {
                    aliasName = string.Format(" {0}", languageType == "zh-CN" ? blockData.AliasCn : blockData.AliasEn);
                }
                // zh-CN joins the parts with no spaces: the AlreadyHave text, "3", the CountUnit
                // text, then the name. en-US puts spaces between the parts and moves CountUnit to
                // the end: the AlreadyHave text, " 3 ", the name, " ", then the CountUnit text.
                if (languageType == "zh-CN")
                {
                    message = LanguagePackage.FindKey("AlreadyHave")
                        + maxCount.ToString()
                        + LanguagePackage.FindKey("CountUnit")
                        + aliasName.Trim();
                }
                else if (languageType == "en-US")
                {
                    message = LanguagePackage.FindKey("AlreadyHave")
                        + space + maxCount.ToString()
                        + space + aliasName.Trim() + space
                        + LanguagePackage.FindKey("CountUnit");
                }
            }
            catch (Exception ex)
            {
                LogBuilder.Logger.Error("OneDimienMessage error : " + ex.ToString());
            }
            return message;
        }

        private static string TwoDLinkOneDMessage(string languageType, BlockDataCache blockData, int maxCount)
        {
            string space = " ";
            string message = string.Empty;
            if (blockData == null || blockData.BlockType != BlockType.IntegratedTable)
            {
                return message;
            }
            try
            {
                string aliasName = string.Empty;
                OverLimitRowConfig overLimitRowConfig = CPSConfig.OverLimitRowConfigs.FirstOrDefault(x => x.BlockId == blockData.ID);
                if (overLimitRowConfig != null)
                {
                    aliasName = LanguagePackage.FindKey(overLimitRowConfig.Key);
                }
                if (string.IsNullOrWhiteSpace(aliasName))
                {
                    aliasName = string.Format(" {0}", languageType == "zh-CN" ? blockData.AliasCn : blockData.AliasEn);
                }
                var aliasList = new List<int>();
                // The block's complex rule in the virtual-params config lists its related blocks.
                // Without a rule the list stays empty, and so does the related name below.
                var rule = SerializeVirtualParamsConfig.Instance.Config.ComplexRuleCollection.FirstOrDefault(x => x.BlockID == blockData.ID);
                if (rule != null)
                {
                    aliasList = new List<int>(rule.RelatedBlockCollection.Select(x => x.BlockID));
                }
                string bizOneDName = string.Empty;
                // A single related block is named by its own OverLimitRowConfig key text or,
                // without a config entry, by its alias, which is empty if FindBlock returns null.
                // Unlike the main alias, there is no fallback when the key's text is blank.
                // Several related blocks share the "BizNameMember" text.
                if (aliasList.Count == 1)
                {
                    int blockId = aliasList.FirstOrDefault();
                    var oneDBlock = DataBaseAdapter.Instance.FindBlock(blockId);
                    var OverLimitRowConfig = CPSConfig.OverLimitRowConfigs.FirstOrDefault(x => x.BlockId == blockId);
                    if (OverLimitRowConfig != null)
                    {
                        bizOneDName = LanguagePackage.FindKey(OverLimitRowConfig.Key);
                    }
                    else
                    {
                        bizOneDName = oneDBlock == null ? string.Empty : string.Format(" {0}", languageType == "zh-CN" ? oneDBlock.AliasCn : oneDBlock.AliasEn);
                    }
                }
                else if (aliasList.Count > 1)
                {
                    bizOneDName = LanguagePackage.FindKey("BizNameMember");
                }
                // The zh-CN message names only the related blocks, not aliasName.
                if (languageType == "zh-CN")
                {
                    message = LanguagePackage.FindKey("AlreadyHave")
                        + maxCount.ToString()
                        + LanguagePackage.FindKey("CountUnit")
                        + bizOneDName.Trim();
                }
                else if (languageType == "en-US")
                {
                    // Example: maxCount 4, related name X and alias Y give "4 X exist in this Y
                    // already".
                    message = maxCount.ToString() + space + bizOneDName.Trim() + " exist in this " + aliasName.Trim() + " already";
                }
            }
            catch (Exception ex)
            {
                LogBuilder.Logger.Error("TwoDLinkOneDMessage error : " + ex.ToString());
            }
            return message;
        }

        /// <summary>
        /// 国际化2维表中的报错信息
        /// </summary>
        /// <param name="groupName">组名，如果是""则使用默认的该表的中文名简称</param>
        public static string TwoDimenMessage(string languageType, BlockDataCache blockData, int maxCount,string groupName="")
        {
            string space = " ";
            string message = string.Empty;
            if (blockData == null || blockData.BlockType != BlockType.IntegratedTable)
            {
                return message;
            }
            try
            {
                string aliasName = string.Empty;
                OverLimitRowConfig overLimitRowConfig = CPSConfig.OverLimitRowConfigs.FirstOrDefault(x => x.BlockId == blockData.ID);
                if (overLimitRowConfig != null)
                {
                    aliasName = LanguagePackage.FindKey(overLimitRowConfig.Key);
                }
                if (string.IsNullOrWhiteSpace(aliasName))
                {
                    // Only an exactly empty groupName falls back to the block alias; any other
                    // group name is used as given when no config name was found.
                    if (groupName!="")
                    {
                        aliasName = groupName;
                    }
                    else
                    {
                        aliasName = string.Format(" {0}", languageType == "zh-CN" ? blockData.AliasCn : blockData.AliasEn);
                    }
                }
                if (languageType == "zh-CN")
                {
                    message = LanguagePackage.FindKey("AlreadyHave")
                        + maxCount.ToString()
                        + LanguagePackage.FindKey("CountUnit")
                        + aliasName.Trim();
                }
                else if (languageType == "en-US")
                {
                    message = LanguagePackage.FindKey("AlreadyHave")
                        + space + maxCount.ToString()
                        + space + aliasName.Trim() + space
                        + LanguagePackage.FindKey("CountUnit");
                }
            }
            catch (Exception ex)
            {
                LogBuilder.Logger.Error("TwoDimenMessage error : " + ex.ToString());
            }
            return message;
        }
    }
}
