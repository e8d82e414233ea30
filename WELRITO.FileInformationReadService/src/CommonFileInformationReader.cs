/*
 * Recognizes workbooks described by the XML configuration: it loads all sheets, then tries each
 * configured InformationItem in order and returns the first that matches. An item matches when
 * every configured table appears as a sheet name under one consistent language, and when the
 * version text found in the item's version table matches its regex. The language found while
 * checking tables decides which aliases locate the version sheet and version label, and the regex
 * match becomes the reported version.
 */
namespace WELRITO.FileInformationReadService
{
    using System.Collections.Generic;
    using NPOI.SS.UserModel;
    using System.Linq;
    using System.Text.RegularExpressions;
    using WELRITO.FileDataDefine;

    /// <summary>
    /// 常规类型的离线检索文件(即DAS和DMS支持的数据类型)的文件内容读取实现
    /// </summary>
    public class CommonFileInformationReader : IFileInformationReader
    {
        /// <summary>
        /// 获取文件内容信息
        /// </summary>
        /// <returns>文件内容相关信息</returns>
        public FileInformation GetFileInformation(string filePath, ref IList<ISheet> sheets)
        {
            sheets = ExcelHelper.GetSheets(filePath);
            if (sheets == null || !sheets.Any())
            {
                return null;
            }

            // InformationItems stays null when the configuration file could not be read, so no
            // item can match.
            if (FileInformationReadConfigHelper.Instance.Config.InformationItems == null)
            {
                return null;
            }

            //如果启用一组配置验证成功则返回相关信息，否则继续验证。
            foreach (var informationItem in FileInformationReadConfigHelper.Instance.Config.InformationItems)
            {
                // Items are tried in configuration order, so an earlier item that also fits a file
                // wins over later ones.
                var fileInformation = GetFileInformation(sheets, informationItem);
                if (fileInformation != null)
                {
                    return fileInformation;
                }
            }

            //如果配置均验证失败返回空
            return null;
        }

        /// <summary>
        /// 获取文件内容信息
        /// </summary>
        /// <param name="sheets"></param>
        /// <param name="informationItem">文件内容相关配置</param>
        /// <returns>文件内容相关信息</returns>
        private FileInformation GetFileInformation(IList<ISheet> sheets, InformationItem informationItem)
        {            
            IList<string> sheetNames = new List<string>();
            foreach (var sheet in sheets)
            {
                sheetNames.Add(sheet.SheetName);
            }

            // The language is fixed only by the first found table whose Chinese and English
            // aliases differ; until then a table may match either alias. If every table has equal
            // aliases, the language stays English, which then picks the English version aliases.
            var isMixLanguageModel = false;
            var informationLanguageType = LanguageType.English;

            //如果表格名称不在配置中则直接返回空
            foreach (var table in informationItem.Tables)
            {
                // Once the language is fixed, each later table must appear under that language's
                // alias. Example: tables A (Cn "A1", En "A2") and B (Cn "B1", En "B2") with sheets
                // "A1" and "B2": A fixes Chinese, then B needs "B1", so the item fails.
                if (isMixLanguageModel)
                {
                    if (informationLanguageType == LanguageType.Chinese 
                        && !sheetNames.Contains(table.AliasCn))
                    {
                        return null;
                    }
                    else if (informationLanguageType == LanguageType.English 
                            && !sheetNames.Contains(table.AliasEn))
                    {
                        return null;
                    }

                    continue;
                }

                //先判断支持的符合的语言类型，再验证表格中是否包含配置中全部中英文的别名。
                if (sheetNames.Contains(table.AliasCn))
                {
                    //如果中文和英文名称不相同
                    if (table.AliasCn != table.AliasEn)
                    {
                        isMixLanguageModel = true;
                        informationLanguageType = LanguageType.Chinese;
                    }

                    continue;
                }
                else if (sheetNames.Contains(table.AliasEn))
                {
                    //如果中文和英文名称不相同
                    if (table.AliasCn != table.AliasEn)
                    {
                        isMixLanguageModel = true;
                        informationLanguageType = LanguageType.English;
                    }

                    continue;
                }
                else
                {
                    // A table found under neither alias rules out this item.
                    return null;
                }
            }

            //如果版本不符合配置的正则表达式，返回空
            var version = GetVersion(sheets, informationItem, informationLanguageType);
            // An item with no usable version is rejected even though all its tables were found.
            if (string.IsNullOrEmpty(version))
            {
                return null;
            }

            //返回文件内容相关信息
            return new FileInformation
            { 
                GenerationType = informationItem.GenerationType, 
                DataTypes = informationItem.DataTypes, 
                VersionMatchRegex = informationItem.VersionInfo.MatchRegex, 
                Version = version 
            };
        }

        /// <summary>
        /// 获取版本信息
        /// </summary>
        /// <param name="sheets"></param>
        /// <param name="informationItem">文件内容相关配置</param>
        /// <param name="languageType">中英文</param>
        /// <returns></returns>
        private string GetVersion(IList<ISheet> sheets, InformationItem informationItem, LanguageType languageType)
        {
            //  如果没有配置不能获得版本信息，返回空
            if (string.IsNullOrEmpty(informationItem.VersionInfo.MatchRegex))
            {
                // Without a regex no version can be validated, so such an item never matches.
                return null;
            }

            //  如果包含版本信息的表格序号不在Tabells的范围内，返回空
            if (informationItem.VersionInfo.TableIndex < 0 || informationItem.VersionInfo.TableIndex >= informationItem.Tables.Count)
            {
                // TableIndex selects an entry of the item's Tables list, not a sheet position in
                // the workbook.
                return null;
            }

            var tableName = string.Empty;
            var versionAlias = string.Empty;

            //如果包含版本信息的配置需要根据当前文件的语言类型。
            if (languageType == LanguageType.Chinese)
            {
                versionAlias = informationItem.VersionInfo.AliasCn;
                tableName = informationItem.Tables[informationItem.VersionInfo.TableIndex].AliasCn;
            }
            else if (LanguageType.English == languageType)
            {
                versionAlias = informationItem.VersionInfo.AliasEn;
                tableName = informationItem.Tables[informationItem.VersionInfo.TableIndex].AliasEn;
            }
      
            // The table check above has already confirmed a sheet with this alias exists in the
            // detected language.
            var sheet = sheets.FirstOrDefault(p => p.SheetName == tableName);
            var version = GetVersion(sheet, versionAlias);
            if (string.IsNullOrEmpty(version))
            {
                return null;
            }

            //如果包含版本信息不符合配置中的正则表达式，则返回空
            var regex = new Regex(informationItem.VersionInfo.MatchRegex);
            if (!regex.IsMatch(version))
            {
                return null;
            }

            //返回正则的表达式匹配的值
            version = regex.Match(version).Value;
            return version;
        }

        /// <summary>
        /// 按版本信息标识从sheet中获取版本信息
        /// </summary>
        /// <param name="sheet"></param>
        /// <param name="versionAlias"></param>
        /// <returns></returns>
        private string GetVersion(ISheet sheet, string versionAlias)
        {             
            //如果包含版本信息的表格中没有包含相关的版本信息项，则返回空
            var version = string.Empty;
            // Rows are turned into cell texts and searched for the version label; the first row
            // yielding a label ends the search, and an empty string comes back if none does.
            for (var i = sheet.FirstRowNum; i <= sheet.LastRowNum; i++)
            {
                var row = sheet.GetRow(i);
                List<string> values = ExcelHelper.GetRowValues(row);
                if (values == null)
                {
                    continue;
                }

                //获取当前行中版本信息标识的下标
                var versionIndex = -1;
                //判断版本信息获取方式为包含和相当，分别处理。
                var ignoreVersionIndex = false;
                // An exact cell match is told apart from a cell that only starts with the label;
                // the index ends on the last matching cell, and once a prefix match is seen the
                // row is read in prefix mode.
                for (var j = 0; j < values.Count; j++)
                {
                    if (values[j] == versionAlias)
                    {
                        versionIndex = j;
                    }
                    else if (values[j].StartsWith(versionAlias))
                    {
                        versionIndex = j;
                        ignoreVersionIndex = true;
                    }
                }

                //如果版本信息的别名在当前行不包含，则处理下一行
                if (versionIndex < 0) 
                {
                    continue;
                }

                //如果版本信息获取方式是相等，则现在的下一列值即为版本信息。
                if (!ignoreVersionIndex)
                {
                    // In exact mode the label must sit in the next-to-last column so the value is
                    // the row's final cell: ["Version", "3.2"] gives "3.2", while ["Version",
                    // "3.2", "x"] is skipped.
                    if (versionIndex + 2 != values.Count)
                    {
                        continue;
                    }

                    version = values[versionIndex + 1];
                    break;
                }
                
                //如果版本信息获取方式是包含，则当前列值的内容包含版本信息及较多的其余信息。
                var fullVersion = values[versionIndex];
                // In prefix mode the version is the trimmed text after the label in the same cell:
                // label "Version" in cell "Version 3.2" gives "3.2".
                version = fullVersion.Substring(fullVersion.IndexOf(versionAlias) + versionAlias.Length).Trim();    
                break;             
            }

            return version;
        }
    }
}
