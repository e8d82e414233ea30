/*
 * Copies a default-group choice from imported folder tables into the template's folder block, page
 * by page. Source tables come from the Table2DsData entry whose BlockId matches. The template
 * block first gets the same number of pages as the source. On each page, the pre-default group
 * parameter receives a choice list built from that page's own group id and group name rows. Its
 * value becomes the id of the group whose name equals the imported value, or -1 when there is no
 * match.
 */
using System.Linq;
using System.Collections.Generic;
using WELRITO.BusinessData;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using DotNet.Language;

namespace WELRITO.DataConvertService
{
    /// <summary>
    /// DMO PreDefaultGROUP文件夹中
    /// </summary>
    class DMOFloderPreDefaultGroupImport:ImportConvertBase
    {
        /// <summary>
        /// The converted parameter and both parameters it depends on are read from block 24.
        /// _noneValue is both the key and the stored value that mean no group is chosen.
        /// </summary>
        private readonly int _preDefaultGroupParamId = 151;
        private readonly int _groupIdParamId = 142;
        private readonly int _groupNameParamId = -13;
        private readonly int _noneValue = -1;

        public DMOFloderPreDefaultGroupImport()
            : base()
        {
            BlockId = 24;
            ParamIds.Add(_preDefaultGroupParamId);
            DependencyItems.Add(new DependencyItem(BlockId, _groupNameParamId));
            DependencyItems.Add(new DependencyItem(BlockId, _groupIdParamId));
        }

        /// <summary>
        /// 转换
        /// </summary>
        /// <param name="sourceData">要转换的数据</param>
        /// <param name="template">要转换成的模板</param>
        public override void ImportConvert(object sourceData, FileBusinessData businessData, TemplateBase template)
        {
            if (sourceData == null || businessData == null || template == null)
            {
                return;
            }

            // sourceData is only type-checked. The tables themselves are read from businessData's
            // entry for BlockId.
            if (!(sourceData is Table2DInformation))
            {
                return;
            }

            var source2DInfor = businessData.Table2DsData.FirstOrDefault(p => p.BlockId == BlockId);
            if (source2DInfor == null || source2DInfor.TablesData == null || !source2DInfor.TablesData.Any())
            {
                return;
            }

            BlockData block2D = BlockDataFactory.Instance.FindBlockData(BlockId.Value, template, false);
            if (block2D == null || block2D.Table2D == null || !block2D.Table2D.TableParams.Any())
            {
                return;
            }

            // Drops trailing template pages until there are no more than source tables. For
            // example, 5 template pages and 3 source tables leave pages 0 to 2.
            while (block2D.Table2D.TableParams.Count > source2DInfor.TablesData.Count)
            {
                block2D.Table2D.TableParams.RemoveAt(block2D.Table2D.TableParams.Count - 1);
            }

            for (int i = 0; i < source2DInfor.TablesData.Count; i++)
            {
                TableInformation source2D = source2DInfor.TablesData[i];
                TableParam block = null;
                // With fewer template pages than source tables, pages are added here. Source table
                // i always maps to template page i.
                if (i >= block2D.Table2D.TableParams.Count)
                {
                    block = block2D.Table2D.AddPage(true);
                }
                else
                {
                    block = block2D.Table2D.TableParams[i];
                }

                ParamInformation sourcePreDefaultGroupParam = source2D.AttachParamInformations.FirstOrDefault(p => p.Id == _preDefaultGroupParamId);
                if (sourcePreDefaultGroupParam != null)
                {
                    ParamBase blockBase = block.AttachedData.FirstOrDefault(p => p.Id == _preDefaultGroupParamId);
                    if (blockBase != null)
                    {
                        // The choice list is rebuilt for each page from that page's rows, so two
                        // pages can offer different groups.
                        var aliasDic = GetAliases(block);
                        blockBase.SetRange(aliasDic);
                        // The imported value is a group name, matched exactly against alias texts
                        // to recover its id key. For example, aliases {"-1": None, "7": Lobby} and
                        // source "Lobby" give "7". A source equal to the localized None text
                        // matches "-1".
                        var selectedItem = aliasDic.FirstOrDefault(p => p.Value == sourcePreDefaultGroupParam.Value);
                        // With no match, FirstOrDefault on the dictionary returns a default pair
                        // whose Value is null, so this branch stores -1.
                        if (string.IsNullOrEmpty(selectedItem.Value))
                        {
                            blockBase.Value = _noneValue.ToString();
                        }
                        else
                        {
                            blockBase.Value = selectedItem.Key.ToString();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Keys are group ids, not row positions, normalized through int, so "007" becomes "7".
        /// Rows with a missing or non-numeric id are skipped. A second row with the same id, or a
        /// row with id -1, repeats a key and is left out.
        /// </summary>
        private Dictionary<string, string> GetAliases(TableParam table)
        {
            Dictionary<string, string> result = new Dictionary<string, string>();
            result.Add(_noneValue.ToString(), LanguagePackage.FindKey("None"));
            if (table == null || !table.RowParams.Any())
            {
                return result;
            }

            foreach (RowItemParam item in table.RowParams)
            {
                ParamBase groupId = item.GetParamByParamId(_groupIdParamId);
                ParamBase groupName = item.GetParamByParamId(_groupNameParamId);
                if (groupId != null && groupName != null)
                {
                    int value = 0;
                    // Dictionary.Add throws on a repeated key, so the ContainsKey check is what
                    // lets duplicate ids pass without an exception.
                    if (int.TryParse(groupId.Value, out value) && !result.ContainsKey(value.ToString()))
                    {
                        // The alias text is the name's UiValue. ImportConvert matches the imported
                        // Value against these texts.
                        result.Add(value.ToString(), groupName.UiValue);
                    }
                }
            }

            return result;
        }
    }
}
