/*
 * Imports a two-dimensional table of rows into the template block given by BlockId, reshaping its
 * pages and rows to match the input. For each page, the target is trimmed or extended to the
 * input's table and row counts. Each input row is then written by ImportRowData into the output
 * row at the current position. ImportRowData sets the contact ID param's choice range from the
 * contact type and drops rows holding the region all call on non-trunking templates. It then
 * rebuilds the scan group param's range from the pages of the scan group list block before setting
 * the scan group value.
 */
using System.Collections.Generic;
using System.Linq;
using DotNet.Language;
using WELRITO.BusinessData;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;

namespace WELRITO.DataConvertService
{
    internal class SubgroupImport : ImportConvertBase
    {
        /// <summary>
        /// The pages of this block supply the names offered as choices for the scan group param.
        /// </summary>
        private readonly int _scanGroupListBlockId = 786;
        private readonly int _contactIdParamId = 277;//呼叫ID 
        private readonly int _contactTypeParamId = 278;  //呼叫属性
        private readonly int _scanGroupListParamId = 3735; //扫描组 


        public SubgroupImport()
        {
            BlockId = 545;
            // ParamIds lists only the contact ID and scan group params. The contact type is read
            // from the input but is only named as a dependency.
            ParamIds.Add(_contactIdParamId);   //呼叫ID 
            ParamIds.Add(_scanGroupListParamId);   //扫描组   

            DependencyItems.Add(new DependencyItem(_scanGroupListBlockId, null));
            DependencyItems.Add(new DependencyItem(BlockId, _contactTypeParamId));
        }

        public override void ImportConvert(object sourceData, FileBusinessData businessData, TemplateBase template)
        {
            // A null argument, or input that is not a Table2DInformation, leaves the template
            // unchanged.
            if (sourceData == null || businessData == null || template == null) return;
            if (!(sourceData is Table2DInformation)) return;

            // Both blocks must exist and have a 2D table before anything is changed.
            var scanGroupListBlock = BlockDataFactory.Instance.FindBlockData(_scanGroupListBlockId, template, false);
            if (scanGroupListBlock == null || scanGroupListBlock.Table2D == null) return;

            var block = BlockDataFactory.Instance.FindBlockData(BlockId.Value, template, false);
            if (block == null || block.Table2D == null) return;

            var inPutData = sourceData as Table2DInformation;
            //删除默认表
            while (block.Table2D.TableParams.Count > inPutData.TablesData.Count)
            {
                // Surplus pages are removed from the end so the page count never exceeds the
                // input's. Any missing pages are added below with AddPage.
                block.Table2D.TableParams.RemoveAt(block.Table2D.TableParams.Count - 1);
            }

            for (int table = 0; table < inPutData.TablesData.Count; table++)
            {
                var inTable = inPutData.TablesData[table];
                TableParam outTable = null;

                if (table >= block.Table2D.TableParams.Count)
                {
                    outTable = block.Table2D.AddPage(true);
                }
                else
                {
                    outTable = block.Table2D.TableParams[table];
                }

                //删除默认行
                while (outTable.RowParams.Count > inTable.TableData.Count)
                {
                    // Rows follow the same pattern: extra trailing rows are removed here, and
                    // AddDefaultRow fills any shortfall below.
                    outTable.RowParams.RemoveAt(outTable.RowParams.Count - 1);
                }

                //导入行数据
                int inRowIndex = 0; //遍历原数据变量

                // inRowIndex counts output rows, not input rows. A deleted row is removed at that
                // index and the index stays put, so the next input row lands in the row that moved
                // up. For example, with 3 input rows and the second one deleted, the third is
                // written at index 1 and the page ends with 2 rows.
                foreach (ParamGroupInformation inRow in inTable.TableData)
                {
                    RowItemParam outRow = null;

                    if (inRowIndex >= outTable.RowParams.Count)
                    {
                        outRow = outTable.AddDefaultRow(true);
                    }
                    else
                    {
                        outRow = outTable.RowParams[inRowIndex];
                    }

                    bool deleteDestRowState;
                    ImportRowData(inRow, outRow, scanGroupListBlock, template, out deleteDestRowState);
                    if (deleteDestRowState)
                    {
                        outTable.RowParams.RemoveAt(inRowIndex);
                    }
                    else
                    {
                        inRowIndex++;
                    }
                }
            }
        }

        private void ImportRowData(ParamGroupInformation sourceRow, RowItemParam destRow, BlockData scanGroupListBlock, TemplateBase template, out bool deleteDestRowState)
        {
            // The flag is cleared first, so every early return reports that the row is kept.
            deleteDestRowState = false;
            if (sourceRow == null || destRow == null) return;

            //呼叫属性
            var sourceContactTypeParam = sourceRow.GetParamInformation(_contactTypeParamId);
            // Without a contact type the row keeps its defaults, and the scan group below is not
            // set either.
            if (sourceContactTypeParam == null) return;

            //呼叫ID
            //全呼
            if (sourceContactTypeParam.Value == LanguagePackage.FindKey("AllCall"))
            {
                // All call. On non-trunking templates, an input ID equal to the region all call
                // text of the current language (zh-CN or en-US) marks the row for deletion.
                // Otherwise the range comes from TrunkingCommonData for the param's dial rule
                // type, and then the input value is set. A missing contact ID here also skips the
                // scan group.
                var inContactIdParam = sourceRow.GetParamInformation(_contactIdParamId);
                if (inContactIdParam == null)
                {
                    return;
                }
                if (!template.SubType.Equals(SubProductType.Trunking.ToString()))
                {

                    if ((LanguagePackage.CurrentLanguageType == "zh-CN" && inContactIdParam.Value.Equals("地域全呼")) || (LanguagePackage.CurrentLanguageType == "en-US" && inContactIdParam.Value.Equals("All Call in Region")))
                    {
                        deleteDestRowState = true;
                        return;
                    }
                }

                var outContactIdParam = destRow.GetParamByParamId(_contactIdParamId);
                if (outContactIdParam == null) return;

                outContactIdParam.SetUiType(ParamUiType.UiIntRangesType);
                outContactIdParam.SetRange(TrunkingCommonData.GetAllDialRuleCall(((int)outContactIdParam.DialRuleType).ToString(), template), true);
                outContactIdParam.SetUIValue(inContactIdParam.Value, false);
            }
            else if ((LanguagePackage.CurrentLanguageType == "zh-CN" && sourceContactTypeParam.Value == "个人ID") || (LanguagePackage.CurrentLanguageType == "en-US" && sourceContactTypeParam.Value == "Radio ID"))
            {
                // Radio ID text is matched only for zh-CN or en-US. The range becomes a single
                // entry, key "0", labelled with the contact type text, before the input ID is set.
                // Any other contact type leaves the contact ID untouched and goes straight to the
                // scan group.
                var inContactIdParam = sourceRow.GetParamInformation(_contactIdParamId);
                if (inContactIdParam == null)
                {
                    return;
                }

                var outContactIdParam = destRow.GetParamByParamId(_contactIdParamId);
                if (outContactIdParam == null)
                {
                    return;
                }

                outContactIdParam.SetUiType(ParamUiType.UiIntRangesType);
                Dictionary<string, string> range = new Dictionary<string, string>();
                range.Add("0", sourceContactTypeParam.Value);
                outContactIdParam.SetRange(range, true);
                outContactIdParam.SetUIValue(inContactIdParam.Value, false);
            }

            //扫描组
            var inSubNetIdParam = sourceRow.GetParamInformation(_scanGroupListParamId);
            // The range maps "0" to the None label and each scan group list page to its 1-based
            // position; for example, pages A and B give {"0": None, "1": A, "2": B}. The value is
            // set only after this range is in place.
            if (inSubNetIdParam == null) return;

            var outSubNetIdParam = destRow.GetParamByParamId(_scanGroupListParamId);
            if (outSubNetIdParam == null) return;

            var scanGroupRange = new Dictionary<string, string>();
            scanGroupRange.Add("0", LanguagePackage.FindKey("None"));
            var scanGroupListParams = scanGroupListBlock.Table2D.TableParams;
            for (int i = 0; i < scanGroupListParams.Count; i++)
            {
                scanGroupRange.Add((i + 1).ToString(), scanGroupListParams[i].Name);
            }

            outSubNetIdParam.SetUiType(ParamUiType.UiIntRangesType);
            outSubNetIdParam.SetRange(scanGroupRange, true);
            outSubNetIdParam.SetUIValue(inSubNetIdParam.Value, false);
        }
    }
}
