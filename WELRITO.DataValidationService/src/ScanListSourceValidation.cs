/*
 * Validates the scan-list tables of block 619. The alias in each row (parameter -7) either names
 * the current channel, or it must match a digital channel alias (block 1, parameter 1) or an
 * analog channel alias (block 4, parameter 77), depending on the table's scan-type parameter 1186.
 * A mismatch marks the row with a NotFindSourceData item. A table in which no row names the
 * current channel gets a table-level item. _currentChanel is set at the start of each run and read
 * by ValidationRow, so ValidationRow depends on ValidationDataSource having set it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DotNet.Language;
using WELRITO.BusinessData;

namespace WELRITO.DataValidationService
{
    internal class ScanListSourceValidation : DataSourceValidationBase
    {
        /// <summary>
        /// Localized text for the current channel. It is filled on each run and shared by the row
        /// loop and ValidationRow.
        /// </summary>
        private string _currentChanel;

        private readonly int _digitalChannelBlockId = 1;//数字信道块ID。
        private readonly int _digitalChannelAliasParamId = 1;//数字信道别名参数ID。


        private readonly int _analogChannelBlockId = 4;//模拟信道块ID。
        private readonly int _analogChannelAliasParamId = 77;//模拟信道别名参数ID。

        private readonly int _scanTypeParamId = 1186;//扫描类型参数ID。
        private readonly int _scanListAliaseParamId = -7;//扫描表别名参数ID。

        private readonly string _galsaRexseCn = "普通";
        private readonly string _galsaRexseEn = "Normal";

        private readonly string _voteAliaseCn = "Vote";
        private readonly string _voteAliaseEn = "Vote";
        private readonly string _priorDigitalCH_ScanAliaseCn = "数字优选扫描";
        private readonly string _priorDigitalCH_ScanAliaseEn = "Prior Digital CH. Scan";

        public ScanListSourceValidation()
        {
            BlockId = 619;
        }

        public override void ValidationDataSource(FileBusinessData businessData, object destData = null, object sourceConfig = null)
        {
            // sourceConfig is not read below, yet a null value skips the whole check.
            if (businessData == null || sourceConfig == null)
                return;

            var table2DInformation =
                businessData.Table2DsData.FirstOrDefault(x => x.BlockId == BlockId);

            if (table2DInformation == null || table2DInformation.TablesData == null)
                return;

            // Read again on every run, so a change of language is picked up before rows are
            // compared.
            _currentChanel = LanguagePackage.FindKey("CurrentChanel");

            foreach (var tableInformation in table2DInformation.TablesData)
            {
                foreach (var row in tableInformation.TableData)
                {
                    var tmpScanListAliaseParam = row.ParamsData.FirstOrDefault(p => p.Id == _scanListAliaseParamId);

                    if (tmpScanListAliaseParam == null)
                        continue;

                    //如果是当前信道
                    if (_currentChanel == tmpScanListAliaseParam.Value)
                    {
                        // A current-channel row refers to no channel table, so a stale
                        // missing-source mark is dropped. Remove takes out only the first such
                        // item.
                        if (row.ValidationItems.Exists(p => p.Result == DataValidationResultType.NotFindSourceData))
                            row.ValidationItems.Remove(
                                row.ValidationItems.FirstOrDefault(p => p.Result == DataValidationResultType.NotFindSourceData));
                    }
                    else
                    {  //如果是非当前信道
                        // The scan type belongs to the table, not the row, so every row of one
                        // table is checked against the same channel block.
                        var tmpScanTypeParam = tableInformation.AttachParamInformations.FirstOrDefault(p => p.Id == _scanTypeParamId);
                        if (tmpScanTypeParam == null)
                            continue;

                        // A mark from an earlier run is cleared before the row is checked again, so
                        // a corrected row loses it and repeated runs never add a second one.
                        if (row.ValidationItems.Exists(p => p.Result == DataValidationResultType.NotFindSourceData))
                            row.ValidationItems.RemoveAll(p => p.Result == DataValidationResultType.NotFindSourceData);

                        // The scan type text is compared only with the constant for the active
                        // language. Any other language or scan type leaves the row unchecked after
                        // the clear above.
                        if ((LanguagePackage.CurrentLanguageType == "zh-CN" && _priorDigitalCH_ScanAliaseCn == tmpScanTypeParam.Value)
                            || (LanguagePackage.CurrentLanguageType == "en-US" && _priorDigitalCH_ScanAliaseEn == tmpScanTypeParam.Value))
                            ValidationScanListRowFormDigitalChannel(businessData, row);
                        else if ((LanguagePackage.CurrentLanguageType == "zh-CN" && _voteAliaseCn == tmpScanTypeParam.Value)
                            || (LanguagePackage.CurrentLanguageType == "en-US" && _voteAliaseCn == tmpScanTypeParam.Value))
                            ValidationScanListRowFormAnalogChannel(businessData, row);
                    }
                }

                // Runs after all rows of the table are processed. For example, a table whose rows
                // are aliased "CH1" and "CH2", neither equal to the current-channel text, gets one
                // table-level item. When some row matches, the existing table items are left as
                // they are.
                if (!tableInformation.TableData.Any(r => ValidationRow(r)))
                {
                    tableInformation.ValidationItems.Clear();
                    tableInformation.ValidationItems.Add(new ValidationItem
                    {
                        Result = DataValidationResultType.NotFindSourceData,
                        ErrorDescription = LanguagePackage.FindKey("MissingData") + LanguagePackage.FindKey("CurrentChanel")
                    });
                }
            }
        }

        private bool ValidationRow(ParamGroupInformation targetRow)
        {
            var tmpScanListAliaseParam = targetRow.ParamsData.FirstOrDefault(p => p.Id == _scanListAliaseParamId);

            if (tmpScanListAliaseParam == null)
                return false;

            return _currentChanel == tmpScanListAliaseParam.Value;
        }

        /// <summary>
        /// 验证信道扫描表中引用数字信道时，是否正确
        /// </summary>
        /// <param name="businessData"></param>
        /// <param name="rowInfo"></param>
        private void ValidationScanListRowFormDigitalChannel(FileBusinessData businessData,
                                                                               ParamGroupInformation rowInfo)
        {
            var tmpScanListAliaseParam = rowInfo.ParamsData.FirstOrDefault(p => p.Id == _scanListAliaseParamId);
            if (tmpScanListAliaseParam == null)
                return;

            // Digital channels are looked up in TablesData, not in Table2DsData where the scan
            // lists live. If there is no digital channel table at all, the row is marked.
            var tableInformation = businessData.TablesData.FirstOrDefault(x => x.BlockId == _digitalChannelBlockId);

            if (tableInformation == null)
            {
                rowInfo.ValidationItems.Add(new ValidationItem { Result = DataValidationResultType.NotFindSourceData });
                return;
            }

            // Takes the alias of each digital channel row and tests membership. For example,
            // channels "D1" and "D2" accept a row alias "D2" and mark "D3".
            var result =
                tableInformation.TableData.Select(p => p.ParamsData.FirstOrDefault(q => q.Id == _digitalChannelAliasParamId)).Select(p => p.Value);
            if (!result.Contains(tmpScanListAliaseParam.Value))
            {
                rowInfo.ValidationItems.Add(new ValidationItem { Result = DataValidationResultType.NotFindSourceData });
                return;
            }
        }

        /// <summary>
        /// 验证信道扫描表中引用虚拟模拟别名时，是否正确
        /// </summary>
        /// <param name="businessData"></param>
        /// <param name="rowInfo"></param>
        private void ValidationScanListRowFormAnalogChannel(FileBusinessData businessData,
                                                                              ParamGroupInformation rowInfo)
        {
            var tmpScanListAliaseParam = rowInfo.ParamsData.FirstOrDefault(p => p.Id == _scanListAliaseParamId);
            if (tmpScanListAliaseParam == null)
                return;

            // Same lookup as the digital case, but against the analog channel block 4 and alias
            // parameter 77.
            var tableInformation = businessData.TablesData.FirstOrDefault(x => x.BlockId == _analogChannelBlockId);

            if (tableInformation == null)
            {
                rowInfo.ValidationItems.Add(new ValidationItem { Result = DataValidationResultType.NotFindSourceData });
                return;
            }

            var result =
                tableInformation.TableData.Select(p => p.ParamsData.FirstOrDefault(q => q.Id == _analogChannelAliasParamId)).Select(p => p.Value);
            if (!result.Contains(tmpScanListAliaseParam.Value))
            {
                rowInfo.ValidationItems.Add(new ValidationItem { Result = DataValidationResultType.NotFindSourceData });
                return;
            }
        }
    }
}
