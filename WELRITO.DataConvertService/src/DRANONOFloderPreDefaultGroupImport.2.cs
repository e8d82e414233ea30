/*
 * Rebuilds the pre-default-group parameter attached to each page of the folder list table, block
 * 25. ImportConvert first makes the template block hold exactly as many pages as the imported
 * table, dropping pages from the end or adding new ones. Then, page by page, it turns parameter
 * 157 into a choice. GetAliases builds that choice from the page's own rows, mapping each group id
 * in column 234 to its group name in column -15, plus -1 for None. The imported value is matched
 * against those names, and the matching id is stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.BusinessData;
using WELRITO.DataManager;
using WELRITO.Data.BusinessData;
using DotNet.Language;

namespace WELRITO.DataConvertService
{
    internal class DRANONOFloderPreDefaultGroupImport : ImportConvertBase
    {
        readonly int _preDefaultGroupParamId = 157;
        readonly int _groupIdParamId = 234;
        readonly int _groupNameParamId = -15;
        readonly int _noneValue = -1;

        public DRANONOFloderPreDefaultGroupImport()
        {
            BlockId = 25;
            ParamIds.Add(_preDefaultGroupParamId);

            //from FileFolderGroupList.(Table2d)
            DependencyItems.Add(new DependencyItem(BlockId, _groupNameParamId));
            DependencyItems.Add(new DependencyItem(BlockId, _groupIdParamId));
        }

        public override void ImportConvert(object sourceData, FileBusinessData businessData, WELRITO.Data.BusinessData.TemplateBase template)
        {
            if (null == sourceData || null == businessData || null == template)
                return;

            // sourceData only gates the call by its type; the table actually read is looked up in
            // businessData by BlockId.
            if (!(sourceData is Table2DInformation))
                return;

            var sourceTable = businessData.Table2DsData.FirstOrDefault(p => p.BlockId == BlockId);
            if (null == sourceTable || null == sourceTable.TablesData || !sourceTable.TablesData.Any())
                return;

            //find blockdata FileFolderGroupList.
           var blockData = BlockDataFactory.Instance.FindBlockData(BlockId.Value, template, false);
            // The template block must already have at least one page; otherwise nothing is resized
            // or set.
            if (null == blockData || null == blockData.Table2D || !blockData.Table2D.TableParams.Any())
                return;

            // Pages are matched by position. With 3 source pages, a block of 5 loses its last two
            // pages, and a block of 1 gets two new pages in the loop below.
            while (blockData.Table2D.TableParams.Count > sourceTable.TablesData.Count)
            {
                blockData.Table2D.TableParams.RemoveAt(blockData.Table2D.TableParams.Count - 1);
            }

            //create tablePage
            for (var i = 0; i < sourceTable.TablesData.Count; i++)
            {
                var sourceTableData = sourceTable.TablesData[i];
                TableParam destTablePageData = null;
                if (i >= blockData.Table2D.TableParams.Count)
                {
                    destTablePageData = blockData.Table2D.AddPage(true);
                }
                else
                {
                    destTablePageData = blockData.Table2D.TableParams[i];
                }

                var sourcePreDefaultGroupParam = sourceTableData.AttachParamInformations.FirstOrDefault(p => p.Id == _preDefaultGroupParamId);
                // A page whose source or template copy lacks parameter 157 keeps its current
                // value.
                if (null != sourcePreDefaultGroupParam)
                {
                    var refPreDefaultGroupParam = destTablePageData.AttachedData.FirstOrDefault(p => p.Id == _preDefaultGroupParamId);
                    if (null != refPreDefaultGroupParam)
                    {
                        //get choice alias
                        var aliases = GetAliases(destTablePageData);
                        refPreDefaultGroupParam.SetRange(aliases, true);
                        //set value to sourceId
                        var item = aliases.FirstOrDefault(p => p.Value == sourcePreDefaultGroupParam.Value);
                        if (string.IsNullOrEmpty(item.Value))
                        {
                            refPreDefaultGroupParam.Value = _noneValue.ToString();
                        }
                        else
                        {
                            refPreDefaultGroupParam.Value = item.Key.ToString();
                        }
                    }
                }
            }
        }

        private Dictionary<string, string> GetAliases(TableParam table)
        {
            var result = new Dictionary<string, string>();
            result.Add(_noneValue.ToString(), LanguagePackage.FindKey("None"));
            if (null == table || !table.RowParams.Any())
                return result;

            foreach (var rowItem in table.RowParams)
            {
                var idParam = rowItem.GetParamByParamId(_groupIdParamId);
                var aliasParam = rowItem.GetParamByParamId(_groupNameParamId);
                if (null == idParam || null == aliasParam)
                    continue;
                // Ids are parsed and then formatted again, so a text id of 07 becomes key 7, and
                // ids that are not integers are skipped.
                int id = 0;
                // A second row with the same id, or a row whose id is -1, is left out.
                if (int.TryParse(idParam.Value, out id) && !result.ContainsKey(id.ToString()))
                {
                    // The value is UiValue, the displayed text of the name parameter, which is
                    // what the source value is matched against.
                    result.Add(id.ToString(), aliasParam.UiValue);
                }
            }
            return result;
        }
    }
}
