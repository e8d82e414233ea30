/*
 * Imports rows of a subgroup two-dimensional table (block 545) from a Table2DInformation into the
 * template's matching block. ImportConvert first makes the destination have no more pages than the
 * source and no more rows per page than the source page, adding pages and rows where the source
 * has more. It then hands each row to ImportRowData. ImportRowData writes the contact ID parameter
 * according to the row's contact type, can ask for the row to be deleted, and sets the scan group
 * list parameter's choices from the page names of the scan group block (786). The constructor
 * records the parameters this import covers and the block and parameter it depends on.
 */
using WELRITO.BusinessData;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using System;
using System.Collections.Generic;
using System.Linq;
using DotNet.Language;
using WELRITO.TableAddHandle.RowData;
using WELRITO.DataIntegrityService;
using DotNet.Log4Net;
using DBService.Common.EnumsDefine;
using WELRITO.ErrorService;
using WELRITO.ErrorService.Common;
using ErrorManagementService.Common;

namespace WELRITO.DataConvertService
{
    /// <summary>
    /// 子群组
    /// </summary>
    class SubgroupImport : ImportConvertBase
    {
        private readonly int _scanGroupListBlockId = 786;//扫描组表BlockId
        private readonly int _contactIdParamId = 277;//呼叫类型表ID参数ID ParamId
        /// <summary>
        /// Contact type parameter. It is read from each source row to choose how the contact ID is
        /// written, and it is also registered as a dependency.
        /// </summary>
        private readonly int _contactTypeParamId = 278;

        private readonly int _scanGroupListParamId = 3735;//扫描组列表ParamId


        /// <summary>
        /// Sets the target block and the imported parameter IDs. It also declares two dependencies:
        /// the whole scan group block (null parameter ID) and the contact type parameter inside
        /// this same block.
        /// </summary>
        public SubgroupImport()
            : base()
        {
            BlockId = 545;
            this.ParamIds.Add(_contactIdParamId);
            this.ParamIds.Add(_scanGroupListParamId);
            DependencyItems.Add(new DependencyItem(_scanGroupListBlockId, null));
            DependencyItems.Add(new DependencyItem(this.BlockId, _contactTypeParamId));
        }

        /// <summary>
        /// Does nothing unless every argument is present, the source is a Table2DInformation, and
        /// both the scan group block and the destination block exist with Table2D data.
        /// </summary>
        public override void ImportConvert(object sourceData, FileBusinessData businessData, TemplateBase template)
        {
            if (sourceData == null
                || businessData == null || template == null)
            {
                return;
            }
            if (!(sourceData is Table2DInformation))
            {
                return;
            }

            //找到扫描组表的blockdata
            var scanGroupListBlock = BlockDataFactory.Instance.FindBlockData(_scanGroupListBlockId, template, false);
            if (scanGroupListBlock == null || scanGroupListBlock.Table2D == null)
            {
                return;
            }


            //目标block
            var destBlockData = BlockDataFactory.Instance.FindBlockData(BlockId.Value, template, false);
            if (destBlockData == null || destBlockData.Table2D == null)
            {
                return;
            }
            //sourceData
            var source = sourceData as Table2DInformation;

            // Drops pages from the end until the destination has no more pages than the source.
            // For example, 5 destination pages and 3 source pages leave pages 0 to 2.
            while (destBlockData.Table2D.TableParams.Count > source.TablesData.Count)
            {//删除多余page
                destBlockData.Table2D.TableParams.RemoveAt(destBlockData.Table2D.TableParams.Count - 1);
            }


            for (int i = 0; i < source.TablesData.Count; i++)
            {//遍历Page
                var pageData = source.TablesData[i];
                TableParam destTableParam = null;
                // Source pages beyond the destination's count get a new page from AddPage; earlier
                // ones reuse the existing page at the same index.
                if (i >= destBlockData.Table2D.TableParams.Count)
                {//新page
                    destTableParam = destBlockData.Table2D.AddPage(true);
                }
                else
                {//已有的，直接使用
                    destTableParam = destBlockData.Table2D.TableParams[i];

                }

                // Trims rows from the end so that the destination page has no more rows than the
                // source page before the rows are matched up.
                while (destTableParam.RowParams.Count > pageData.TableData.Count)
                {//删除多余Row
                    destTableParam.RowParams.RemoveAt(destTableParam.RowParams.Count - 1);
                }

                // j is the destination row index. It advances only when a row is kept, so after a
                // deletion the next source row is written into the same position.
                int j = 0;
                foreach (var rowData in pageData.TableData)
                {
                    RowItemParam destRow = null;
                    if (j >= destTableParam.RowParams.Count)
                    {//新Row
                        destRow = destTableParam.AddDefaultRow(true, null);
                    }
                    else
                    {
                        destRow = destTableParam.RowParams[j];
                    }
                    bool deleteCurrentRow = false;
                    ImportRowData(rowData, destRow, scanGroupListBlock, template, out deleteCurrentRow);
                    // Example: source rows A, B, C match destination rows 0 to 2. If B is flagged,
                    // row 1 is removed, C is written into the row now at index 1, and the page
                    // ends with two rows.
                    if (deleteCurrentRow)
                    {
                        destTableParam.RowParams.RemoveAt(j);
                    }
                    else
                    {
                        j++;
                    }

                }

            }
        }

        /// <summary>
        /// The flag starts false and is set only for a region-wide all call outside ParamBox
        /// templates. Any early return, including a missing contact type, also skips the scan group
        /// step at the end.
        /// </summary>
        private void ImportRowData(ParamGroupInformation sourceRow, RowItemParam destRow, BlockData scanGroupListBlock,
            TemplateBase template, out bool deleteDestRowState)
        {
            deleteDestRowState = false;
            if (sourceRow == null || destRow == null)
            {
                return;
            }
            /******【呼叫类型】参数ID为278**********/
            var contactTypeParam = sourceRow.GetParamInformation(_contactTypeParamId);
            // A source row without a contact type leaves the destination row unchanged.
            if (contactTypeParam == null)
            {
                return;
            }
            /******【呼叫ID】参数ID为277**********/
            if (contactTypeParam.Value == LanguagePackage.FindKey("AllCall"))
            {
                //全呼
                var allCallIdParam = sourceRow.GetParamInformation(_contactIdParamId);
                if (allCallIdParam == null)
                {
                    return;
                }
                //删除地域全呼(不是集群的情况，值如果是地域全呼就需要删除掉)
                if (!template.SubType.Equals(SubProductType.ParamBox.ToString()))
                {
                    // The alias is compared with a fixed literal for zh-CN or en-US only. In any
                    // other language a region-wide all call is not flagged.
                    if ((LanguagePackage.CurrentLanguageType == "zh-CN" && allCallIdParam.Value.Equals("地域全呼")) ||
                        (LanguagePackage.CurrentLanguageType == "en-US" && allCallIdParam.Value.Equals("All Call in Region")))
                    {
                        deleteDestRowState = true;
                        return;
                    }

                }



                // A missing contact ID parameter on the destination row ends the method before the
                // scan group step.
                var contactId = destRow.GetParamByParamId(_contactIdParamId);
                if (contactId == null)
                {
                    return;
                }
                // For an all call, the choices come from the all-call list for the parameter's
                // dial rule type, passed as its integer text. The source text is then set as the
                // UI value.
                contactId.SetUiType(ParamUiType.InputCommandCombox);
                contactId.SetRange(TrunkingCommonData.GetAllDialRuleCall(((int)contactId.DialRuleType).ToString(), template), true);
                contactId.SetUIValue(allCallIdParam.Value, false);

            }
            else if ((LanguagePackage.CurrentLanguageType == "zh-CN" && contactTypeParam.Value == "个人ID") ||
                      (LanguagePackage.CurrentLanguageType == "en-US" && contactTypeParam.Value == "Radio ID"))
            {
                //个人ID
                var contactIdServiceParam = sourceRow.GetParamInformation(_contactIdParamId);
                if (contactIdServiceParam == null)
                {
                    return;
                }

                // For a radio ID, the range holds one entry, key "0" mapped to the contact type
                // text. The contact ID itself is set as free text from the source.
                var contactId = destRow.GetParamByParamId(_contactIdParamId);
                if (contactId == null)
                {
                    return;
                }
                contactId.SetUiType(ParamUiType.InputCommandCombox);
                Dictionary<string, string> range = new Dictionary<string, string>();
                range.Add("0", contactTypeParam.Value);
                contactId.SetRange(range, true);
                contactId.SetUIValue(contactIdServiceParam.Value, false);

            }

            /******扫描组列表ParamId 为3735*******/
            var scanGroupListParam = sourceRow.GetParamInformation(_scanGroupListParamId);
            // A row with no scan group list in the source, or none on the destination row, keeps
            // its current scan group setting.
            if (scanGroupListParam == null)
            {
                return;
            }
            var scanGroupsParam = destRow.GetParamByParamId(_scanGroupListParamId);
            if (scanGroupsParam == null)
            {
                return;
            }
            // Key "0" is the localized None entry and keys "1" to "n" are the scan group page
            // names in page order. For example, pages G1 and G2 give {0: None, 1: G1, 2: G2}.
            Dictionary<string, string> scanGroups = new Dictionary<string, string>();
            scanGroups.Add("0", LanguagePackage.FindKey("None"));
            var scanGroupPageList = scanGroupListBlock.Table2D.TableParams;
            for (int i = 0; i < scanGroupPageList.Count; i++)
            {
                scanGroups.Add((i + 1).ToString(), scanGroupPageList[i].Name);
            }
            // The source value is applied as UI text against that range, so it should match None
            // or one of the current scan group page names.
            scanGroupsParam.SetUiType(ParamUiType.InputCommandCombox);
            scanGroupsParam.SetRange(scanGroups, true);
            scanGroupsParam.SetUIValue(scanGroupListParam.Value, false);

        }
    }
}
