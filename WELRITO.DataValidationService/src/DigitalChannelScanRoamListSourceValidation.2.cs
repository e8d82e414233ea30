/*
 * Validates the list chosen in each digital channel row (parameter ParamId, 19) against that row's
 * list-type cell (parameter 29). ValidationDataSource reads the localized "None" text into
 * _noneValue before it checks any row, and each row's checks rely on that value. Each row first
 * has the errors on both cells cleared. Its list-type text then selects a branch: a roam list is
 * rejected when the receive and transmit frequency texts are equal, and otherwise must name a
 * sub-table of block 575. A scan list must name a sub-table of block 619, and "None" requires the
 * list itself to be "None".
 */
using System.Linq;
using DotNet.Language;
using WELRITO.BusinessData;

namespace WELRITO.DataValidationService
{
    internal class DigitalChannelScanRoamListSourceValidation : DataSourceValidationBase
    {
        /// <summary>
        /// Localized "None" text, reassigned on every ValidationDataSource call before the row
        /// loop; every branch of the row check compares against it.
        /// </summary>
        private string _noneValue;

        /// <summary>
        /// Block and parameter ids used to find the channel table and the cells inside each of its
        /// rows.
        /// </summary>
        private readonly int _digitalChannelBlockId = 1;
        private readonly int _rxFrequencyParamId = 7;
        private readonly int _txFrequencyParamId = 8;

        private readonly int _useScanListRoamListParamId = 29;

        /// <summary>
        /// Block id of the 2D table whose sub-table Names are the accepted roam list choices.
        /// </summary>
        private readonly int _roamListBlockId = 575;
        private readonly int _roamListAliaseParamId = -6;

        private readonly int _scanListBlockId = 619;
        private readonly int _scanListAliaseParamId = -7;

        /// <summary>
        /// Matched against the list-type cell only when CurrentLanguageType is exactly "zh-CN" (Cn
        /// fields) or "en-US" (En fields); under any other language these never match.
        /// </summary>
        private readonly string _roamListAliaseCn = "漫游列表";
        private readonly string _roamListAliaseEn = "Roam List";

        private readonly string _scanListAliaseCn = "扫描列表";
        private readonly string _scanListAliaseEn = "Scan List";

        public DigitalChannelScanRoamListSourceValidation()
        {
            ParamId = 19;
        }

        public override void ValidationDataSource(FileBusinessData businessData, object destData = null, object sourceConfig = null)
        {
            // Without a channel table nothing is validated and errors left from earlier runs stay
            // on the cells.
            var tableInfo = businessData.TablesData.FirstOrDefault(x => x.BlockId == _digitalChannelBlockId);
            if (tableInfo == null)
            {
                return;
            }
            _noneValue = LanguagePackage.FindKey("None");
            foreach (var rowInfo in tableInfo.TableData)
            {
                ValidationDigitalChannelRow(businessData, rowInfo);
            }
        }

        private void ValidationDigitalChannelRow(FileBusinessData businessData, ParamGroupInformation rowInfo)
        {
            if (rowInfo == null || !rowInfo.ParamsData.Any())
            {
                return;
            }
            var useScanRoamListParamInfo = rowInfo.ParamsData.FirstOrDefault(p => p.Id == _useScanListRoamListParamId);
            var scanRoamListParamInfo = rowInfo.ParamsData.FirstOrDefault(p => p.Id == ParamId);
            var rxFrequencyParamInfo = rowInfo.ParamsData.FirstOrDefault(p => p.Id == _rxFrequencyParamId);
            var txFrequencyParamInfo = rowInfo.ParamsData.FirstOrDefault(p => p.Id == _txFrequencyParamId);
            // A row lacking any of the four cells is skipped before clearing, so its old errors
            // remain.
            if (useScanRoamListParamInfo == null || scanRoamListParamInfo == null || rxFrequencyParamInfo == null || txFrequencyParamInfo == null)
            {
                return;
            }
            // Cleared first because every branch below only adds errors; without this, repeated
            // validation would pile up duplicates.
            scanRoamListParamInfo.ValidationResult.ValidationErrors.Clear();
            useScanRoamListParamInfo.ValidationResult.ValidationErrors.Clear();
            if ((LanguagePackage.CurrentLanguageType == "zh-CN" && _roamListAliaseCn == useScanRoamListParamInfo.Value) || (LanguagePackage.CurrentLanguageType == "en-US" && _roamListAliaseEn == useScanRoamListParamInfo.Value))
            {
                // Plain string equality: "430.000" on both sides flags the row, while "430.0"
                // against "430.000" counts as different.
                if (rxFrequencyParamInfo.Value == txFrequencyParamInfo.Value)
                {
                    useScanRoamListParamInfo.ValidationResult.ValidationErrors.Add(DataValidationResultType.WRONGLOGIC);
                    if (_noneValue != scanRoamListParamInfo.Value)
                    {
                        scanRoamListParamInfo.ValidationResult.ValidationErrors.Add(DataValidationResultType.NONEXISTENT);
                    }
                }
                else
                {
                    // With distinct frequencies, a roam list of "None" is accepted without any
                    // lookup.
                    if (_noneValue == scanRoamListParamInfo.Value)
                    {
                        return;
                    }
                    ValidationScanRoamListFromRoamList(businessData, scanRoamListParamInfo);
                }
            }
            else if ((LanguagePackage.CurrentLanguageType == "zh-CN" && _scanListAliaseCn == useScanRoamListParamInfo.Value) ||
                     (LanguagePackage.CurrentLanguageType == "en-US" && _scanListAliaseEn == useScanRoamListParamInfo.Value))
            {
                if (_noneValue == scanRoamListParamInfo.Value)
                {
                    return;
                }
                ValidationScanRoamListFromScanList(businessData, scanRoamListParamInfo);
            }
            else if (_noneValue == useScanRoamListParamInfo.Value)
            {
                if (_noneValue == scanRoamListParamInfo.Value)
                {
                    return;
                }
                scanRoamListParamInfo.ValidationResult.ValidationErrors.Add(DataValidationResultType.NONEXISTENT);
            }
            else
            {
                useScanRoamListParamInfo.ValidationResult.ValidationErrors.Add(DataValidationResultType.WRONGLOGIC);
                scanRoamListParamInfo.ValidationResult.ValidationErrors.Add(DataValidationResultType.NONEXISTENT);
            }
        }

        /// <summary>
        /// Flags the list as NONEXISTENT when block 575 is absent or none of its sub-table Names
        /// equals the value exactly (case-sensitive).
        /// </summary>
        private void ValidationScanRoamListFromRoamList(FileBusinessData businessData, ParamInformation scanRoamListParamInfo)
        {
            var roamListTables = businessData.Table2DsData.FirstOrDefault(x => x.BlockId == _roamListBlockId);
            if (roamListTables == null)
            {
                scanRoamListParamInfo.ValidationResult.ValidationErrors.Add(DataValidationResultType.NONEXISTENT);
                return;
            }
            var aliases = roamListTables.TablesData.Select(p => p.Name).ToList();
            if (!aliases.Contains(scanRoamListParamInfo.Value))
            {
                scanRoamListParamInfo.ValidationResult.ValidationErrors.Add(DataValidationResultType.NONEXISTENT);
            }
        }

        /// <summary>
        /// Same check as the roam list lookup, but against the sub-table Names of block 619.
        /// </summary>
        private void ValidationScanRoamListFromScanList(FileBusinessData businessData, ParamInformation scanRoamListParamInfo)
        {
            var scanListTables = businessData.Table2DsData.FirstOrDefault(x => x.BlockId == _scanListBlockId);
            if (scanListTables == null)
            {
                scanRoamListParamInfo.ValidationResult.ValidationErrors.Add(DataValidationResultType.NONEXISTENT);
                return;
            }
            var aliases = scanListTables.TablesData.Select(p => p.Name).ToList();
            if (!aliases.Contains(scanRoamListParamInfo.Value))
            {
                scanRoamListParamInfo.ValidationResult.ValidationErrors.Add(DataValidationResultType.NONEXISTENT);
            }
        }
    }
}
