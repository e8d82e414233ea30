/*
 * After import, brings the template's folder pages of block 25 into line with the imported folder
 * list and maps each folder's pre-default group parameter 157 from a group name to a group id.
 * ImportConvert first trims surplus target pages from the end, then appends pages when the import
 * has more. For each folder, GetAliases builds an id-to-name range from that target page's rows,
 * using group id parameter 234 and group name parameter -15. The imported value is matched against
 * those names, giving the matching id or -1 for None.
 */
using WELRITO.BusinessData;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WELRITO.DataConvertService
{
    /// <summary>
    /// 导入后转换
    /// </summary>
    internal class DRANONOFloderPreDefaultGroupImport : ImportConvertBase
    {
        /// <summary>
        /// 参数ID
        /// </summary>
        private readonly int _preDefaultGroupParamId = 157;

        /// <summary>
        /// 参数ID
        /// </summary>
        private readonly int _groupIdParamId = 234;

        /// <summary>
        /// 参数ID
        /// </summary>
        private readonly int _groupNameParamId = -15;

        /// <summary>
        /// 参数ID
        /// </summary>
        private readonly int _noneValue = -1;

        /// <summary>
        /// 子类实现构造函数
        /// </summary>
        public DRANONOFloderPreDefaultGroupImport()
        {
            // The same block id is used to find both the imported folder list and the target
            // block, and for both row dependencies.
            BlockId = 25;
            ParamIds.Add(_preDefaultGroupParamId);
            DependencyItems.Add(new DependencyItem(BlockId, _groupNameParamId));
            DependencyItems.Add(new DependencyItem(BlockId, _groupIdParamId));
        }

        /// <summary>
        /// 子列实现转换
        /// </summary>
        public override void ImportConvert(Object sourceData, FileBusinessData businessData, TemplateBase template)
        {
            if (sourceData == null || businessData == null || template == null)
            {
                return;
            }

            // Only the type of sourceData is checked; the folder list itself is taken from
            // businessData by BlockId.
            if (!(sourceData is Table2DInformation))
            {
                return;
            }

            Table2DInformation sourceFolderList = businessData.Table2DsData.FirstOrDefault(p => p.BlockId == BlockId);
            if (sourceFolderList == null || sourceFolderList.TablesData == null
                || !sourceFolderList.TablesData.Any())
            {
                return;
            }

            BlockData targetFolderList = BlockDataFactory.Instance.FindBlockData(BlockId.Value, template, false);
            // The target block must already have at least one page; otherwise nothing is changed.
            if (targetFolderList == null || targetFolderList.Table2D == null
                || !targetFolderList.Table2D.TableParams.Any())
            {
                return;
            }

            // Surplus pages are removed from the end. For example, 4 target pages and 2 imported
            // folders remove pages 3 and 2.
            while (targetFolderList.Table2D.TableParams.Count > sourceFolderList.TablesData.Count)
            {
                targetFolderList.Table2D.TableParams.RemoveAt(targetFolderList.Table2D.TableParams.Count - 1);
            }

            for (int index = 0; index < sourceFolderList.TablesData.Count; index++)
            {
                TableInformation sourceFolder = sourceFolderList.TablesData[index];

                TableParam targetFolder = null;

                // Pages are paired with imported folders by position, and a new page is appended
                // when the target runs out.
                if (index >= targetFolderList.Table2D.TableParams.Count)
                {
                    targetFolder = targetFolderList.Table2D.AddPage();
                }
                else
                {
                    targetFolder = targetFolderList.Table2D.TableParams[index];
                }

                // A folder changes only when its imported attached parameters include 157 and its
                // target page also carries that parameter.
                ParamInformation sourcePreDefaultGroupParam = sourceFolder.AttachParamInformations.FirstOrDefault(p => p.Id == _preDefaultGroupParamId);
                if (sourcePreDefaultGroupParam != null)
                {
                    ParamBase targetPreDefaultGroupParam = targetFolder.AttachedData.FirstOrDefault(p => p.Id == _preDefaultGroupParamId);
                    if (targetPreDefaultGroupParam != null)
                    {
                        // Choices come from the target page's current rows, not from the imported
                        // rows.
                        Dictionary<string, string> newSelectGroupAlisaes = GetAliases(targetFolder);
                        targetPreDefaultGroupParam.SetRange(newSelectGroupAlisaes);
                        // With no matching name, FirstOrDefault yields a default pair whose Value
                        // is null, which the test below turns into -1. An imported None text also
                        // matches the first entry and gives -1.
                        var keyValuePair = newSelectGroupAlisaes.FirstOrDefault(p => p.Value == sourcePreDefaultGroupParam.Value);
                        if (string.IsNullOrEmpty(keyValuePair.Value))
                        {
                            targetPreDefaultGroupParam.Value = _noneValue.ToString();
                        }
                        else
                        {
                            targetPreDefaultGroupParam.Value = keyValuePair.Key.ToString();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 获取选项别名字典
        /// </summary>
        /// <param name="table">表参数</param>
        /// <returns>选项别名字典</returns>
        private Dictionary<string, string> GetAliases(TableParam table)
        {
            // Builds the choice range from the page's rows. The key is the parsed group id and the
            // text is the row's group name UiValue, with None always placed first.
            Dictionary<string, string> aliasesDictionary = new Dictionary<string, string>();

            // The None entry always comes first under key -1. A row whose group id parses to -1
            // is left out below.
            aliasesDictionary.Add(_noneValue.ToString(), DotNet.Language.LanguagePackage.FindKey("None"));

            if (table == null
                || !table.RowParams.Any())
            {
                // A null table or a table without rows gives a range holding only None.
                return aliasesDictionary;
            }

            foreach (RowItemParam row in table.RowParams)
            {
                ParamBase groupIdParam = row.GetParamByParamId(_groupIdParamId);
                ParamBase groupNameParam = row.GetParamByParamId(_groupNameParamId);
                // Rows lacking either parameter are skipped. For example, rows (id "3", name
                // "Pump") and (id "x", name "Fan") give {-1:None, 3:Pump}.
                if (groupIdParam != null
                    && groupNameParam != null)
                {
                    int groupId = 0;
                    // Rows whose group id is not an integer are left out. A group id that appears
                    // twice keeps its first entry.
                    if (int.TryParse(groupIdParam.Value, out groupId)
                        && !aliasesDictionary.ContainsKey(groupId.ToString()))
                    {
                        aliasesDictionary.Add(groupId.ToString(), groupNameParam.UiValue);
                    }
                }
            }

            return aliasesDictionary;
        }
    }
}
