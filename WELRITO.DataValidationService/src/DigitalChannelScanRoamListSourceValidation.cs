/*
 * Validates, for each digital-channel row, the parameter that names a scan list or roam list. It
 * checks that parameter against the row's scan/roam selector and against the names of the existing
 * scan-list or roam-list child tables. ValidationDataSource finds the channel table and loads the
 * localised "None" text. It then runs ValidationDigitalChannelRow on every row, which clears and
 * re-adds errors on the selector and the list-name parameter. The two lookup helpers add
 * NotFindSourceData when the named list does not exist.
 */
using WELRITO.BusinessData;
using System;
using DotNet.Language;
using System.Collections.Generic;
using System.Linq;

namespace WELRITO.DataValidationService
{
    internal class DigitalChannelScanRoamListSourceValidation : DataSourceValidationBase
    {
        /// <summary>
        /// Localised "None" text, refreshed on every ValidationDataSource call before any row is
        /// checked. The row methods compare against it, so they depend on that call order.
        /// </summary>
        private string _noneValue;

        /// <summary>
        /// 数字信道
        /// </summary>
        private readonly int _digitalChannelBlockId = 1;
        private readonly int _rxFrequencyParamId = 7;
        private readonly int _txFrequencyParamId = 8;

        /// <summary>
        /// 扫描漫游
        /// </summary>
        private readonly int _useScanListRoamListParamId = 29;

        /// <summary>
        /// 漫游列表成员列表
        /// </summary>
        private readonly int _roamListBlockId = 575;

        private readonly int _roamListAliaseParamId = -6;

        /// <summary>
        /// 扫描列表
        /// </summary>
        private readonly int _scanListBlockId = 619;

        /// <summary>
        /// 扫描列表 --列表别名的参数id
        /// </summary>
        private readonly int _scanListAliaseParamId = -7;
        //漫游列表别名
        private readonly string _roamListAliaseCn = "漫游列表";
        private readonly string _roamListAliaseEn = "Roam List";
        //扫描列表别名
        private readonly string _scanListAliaseCn = "扫描列表";
        private readonly string _scanListAliaseEn = "Scan List";
        /// <summary>
        /// ParamId is the row parameter holding the chosen scan or roam list name; here it is 19.
        /// </summary>
        public DigitalChannelScanRoamListSourceValidation()
        {
            ParamId = 19;
        }

        public override void ValidationDataSource(FileBusinessData businessData, object destData = null, object sourceConfig = null)
        {
            TableInformation digitalChannelTableInfo = businessData.TablesData
                .FirstOrDefault(x => x.BlockId == _digitalChannelBlockId);
            if (digitalChannelTableInfo == null)
            {
                return;
            }
            _noneValue = LanguagePackage.FindKey("None");

            foreach (var itemRow in digitalChannelTableInfo.TableData)
            {
                ValidationDigitalChannelRow(businessData, itemRow);
            }
        }
        private void ValidationDigitalChannelRow(FileBusinessData businessData,
            ParamGroupInformation rowInfo)
        {
            // Rows that are null or empty, or that lack any of the four needed parameters, are
            // left untouched, including any earlier errors.
            if (rowInfo == null || !rowInfo.ParamsData.Any())
            {
                return;
            }
            ParamInformation scanRoamListRowItem = rowInfo.ParamsData.FirstOrDefault(p => p.Id == _useScanListRoamListParamId);
            ParamInformation relevanceScanRoamListItem = rowInfo.ParamsData.FirstOrDefault(p => p.Id == ParamId);
            ParamInformation rxFrequencyParamInfo = rowInfo.ParamsData.FirstOrDefault(p => p.Id == _rxFrequencyParamId);
            ParamInformation txFrequencyParamInfo = rowInfo.ParamsData.FirstOrDefault(p => p.Id == _txFrequencyParamId);
            if (scanRoamListRowItem == null || relevanceScanRoamListItem == null ||
                rxFrequencyParamInfo == null || txFrequencyParamInfo == null)
            {
                return;
            }
            // Both parameters start each pass with no errors. Every outcome below re-adds only
            // what still fails, so ValueWrong and NotFindSourceData from earlier passes do not
            // linger.
            relevanceScanRoamListItem.ValidationResult.ValidationErrors.Clear();
            scanRoamListRowItem.ValidationResult.ValidationErrors.Clear();
            // Selector text is compared to the alias for the current UI language only. Under a
            // language other than zh-CN or en-US, neither alias branch matches and the row falls
            // to the final else.
            if (("zh-CN" == LanguagePackage.CurrentLanguageType && _roamListAliaseCn == scanRoamListRowItem.Value)
                   || ("en-US" == LanguagePackage.CurrentLanguageType && _roamListAliaseEn == scanRoamListRowItem.Value))
            {
                // Roam list chosen but equal receive and transmit frequencies: the selector is
                // wrong. A list name other than None is then also reported missing. With None,
                // only the selector error stays.
                if (rxFrequencyParamInfo.Value == txFrequencyParamInfo.Value)
                {
                    scanRoamListRowItem.ValidationResult.ValidationErrors.Add(DataValidationResultType.ValueWrong);
                    if (_noneValue != relevanceScanRoamListItem.Value)
                    {
                        relevanceScanRoamListItem.ValidationResult.ValidationErrors.Add(DataValidationResultType.NotFindSourceData);
                        return ;
                    }
                }

                else
                {
                    if (_noneValue == relevanceScanRoamListItem.Value)
                    {
                        return ;
                    }
                    ValidationScanRoamListFromRoamList(businessData, relevanceScanRoamListItem);
                }

            }
            else if (("zh-CN" == LanguagePackage.CurrentLanguageType && _scanListAliaseCn == scanRoamListRowItem.Value)
                 || "en-US" == LanguagePackage.CurrentLanguageType && _scanListAliaseEn == scanRoamListRowItem.Value)
            {
                if (_noneValue == relevanceScanRoamListItem.Value)
                {
                    return ;
                }
                ValidationScanRoamListFromScanList(businessData, relevanceScanRoamListItem);
            }
            else
            {
                // Selector neither roam nor scan list: when it is None, the list name must also be
                // None. Any other selector value is wrong and the list name is always flagged.
                if (_noneValue == scanRoamListRowItem.Value)
                {
                    if (_noneValue == relevanceScanRoamListItem.Value)
                    {
                        return ;
                    }
                    relevanceScanRoamListItem.ValidationResult.ValidationErrors.Add(DataValidationResultType.NotFindSourceData);
                }
                else
                {
                    scanRoamListRowItem.ValidationResult.ValidationErrors.Add(DataValidationResultType.ValueWrong);
                    relevanceScanRoamListItem.ValidationResult.ValidationErrors.Add(DataValidationResultType.NotFindSourceData);
                }

            }
        }
        /// <summary>
        /// Looks up the roam-list block and requires a child table named exactly like the parameter
        /// value. A missing block or name adds NotFindSourceData.
        /// </summary>
        private void ValidationScanRoamListFromRoamList(FileBusinessData businessData, ParamInformation scanRoamListParamInfo)
        {
            Table2DInformation roamListTable = businessData.Table2DsData
                .FirstOrDefault(x => x.BlockId == _roamListBlockId);
            if (roamListTable == null)
            {
                scanRoamListParamInfo.ValidationResult.ValidationErrors.Add(DataValidationResultType.NotFindSourceData);
                return ;
            }

            // Name matching uses List.Contains, so it is exact and case-sensitive. For example,
            // "roam 1" does not match a child table named "Roam 1".
            if (!roamListTable.TablesData.Select(p => p.Name).ToList().Contains(scanRoamListParamInfo.Value))
            {
                scanRoamListParamInfo.ValidationResult.ValidationErrors.Add(DataValidationResultType.NotFindSourceData);
                return ;
            }
        }

        /// <summary>
        /// Same as the roam-list lookup but against the scan-list block.
        /// </summary>
        private void ValidationScanRoamListFromScanList(FileBusinessData businessData, ParamInformation scanRoamListParamInfo)
        {
            Table2DInformation scanListTable = businessData.Table2DsData
                .FirstOrDefault(x => x.BlockId == _scanListBlockId);
            if (scanListTable == null)
            {
                scanRoamListParamInfo.ValidationResult.ValidationErrors.Add(DataValidationResultType.NotFindSourceData);
                return ;
            }

            if (!scanListTable.TablesData.Select(p => p.Name).ToList().Contains(scanRoamListParamInfo.Value))
            {
                scanRoamListParamInfo.ValidationResult.ValidationErrors.Add(DataValidationResultType.NotFindSourceData);
                return ;
            }
        }
    }
}
