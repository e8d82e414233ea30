/*
 * Validates each roam list row (alias cell -6) of the 2D block 575 against the digital channel
 * table (block 1). It first collects the channel aliases in row order and reads the localized
 * "CurrentChanel" text. A roam row naming the current channel always passes. Any other row must
 * name a channel whose quick GPS cell is "Off" and whose receive and transmit texts differ, or it
 * gets one NONEXISTENT item; a passing row loses that item. After its rows are checked, each
 * sub-table that has no current-channel row has all its validation items replaced by a single
 * WRONGLOGIC item. Nothing runs when sourceConfig is null.
 */
using System.Collections.Generic;
using System.Linq;
using DotNet.Language;
using WELRITO.BusinessData;

namespace WELRITO.DataValidationService
{
    internal class RoamListSourceValidation : DataSourceValidationBase
    {
        private readonly int _digitalChannelBlockId = 1;
        private readonly int _channelAliaseParamId = 1;
        private readonly int _rxFrequencyParamId = 7;
        private readonly int _txFrequencyParamId = 8;
        /// <summary>
        /// Channel-row cell that must read the localized "Off" text for the channel to be allowed
        /// in a roam list.
        /// </summary>
        private readonly int _quickGPSParamId = 4019;
        private readonly int _roamListAliaseParamId = -6;
        /// <summary>
        /// Set before any row is checked; both ValidationRow overloads compare alias cells with it.
        /// </summary>
        private string _currentChanel;

        /// <summary>
        /// Compared only under "zh-CN" or "en-US"; under any other language the quick GPS check
        /// never flags a row.
        /// </summary>
        private readonly string _offCn = "关闭";
        private readonly string _offEn = "Off";
        public RoamListSourceValidation()
        {
            BlockId = 575;
        }

        public override void ValidationDataSource(FileBusinessData businessData, object destData = null, object sourceConfig = null)
        {
            if (businessData == null || sourceConfig == null)
            {
                return;
            }
            var curTable = businessData.Table2DsData.FirstOrDefault(x => x.BlockId == BlockId);
            if (curTable == null || curTable.TablesData == null)
            {
                return;
            }

            // Built parallel to TableData so an alias index maps back to its channel row; a
            // missing alias adds null to keep positions aligned. Rows [A, no alias, B] give [A,
            // null, B], so alias B finds index 2, which is TableData[2].
            var digitalChannelAliases = new List<string>();
            var digitalChannelTable = businessData.TablesData.FirstOrDefault(x => x.BlockId == _digitalChannelBlockId);
            if (digitalChannelTable == null || digitalChannelTable.TableData == null)
            {
                return;
            }
            // An empty channel table leaves the list empty, so every roam row not naming the
            // current channel is flagged.
            if (digitalChannelTable.TableData.Any())
            {
                foreach (var rowInfo in digitalChannelTable.TableData)
                {
                    var aliases = rowInfo.ParamsData.FirstOrDefault(q => q.Id == _channelAliaseParamId);
                    if (aliases == null)
                    {
                        digitalChannelAliases.Add(null);
                        continue;
                    }
                    digitalChannelAliases.Add(aliases.Value);
                }
            }

            _currentChanel = LanguagePackage.FindKey("CurrentChanel");
            foreach (var full2DCTable in curTable.TablesData)
            {
                foreach (var item in full2DCTable.TableData)
                {
                    ValidationRow(item, digitalChannelTable, digitalChannelAliases);
                }
                // When a current-channel row exists, the table's existing ValidationItems are left
                // unchanged; otherwise they are replaced by one WRONGLOGIC item whose text joins
                // the two localized messages.
                if (!full2DCTable.TableData.Any(r => ValidationRow(r)))
                {
                    full2DCTable.ValidationItems.Clear();
                    var validationItem = new ValidationItem();
                    validationItem.Result = DataValidationResultType.WRONGLOGIC;
                    validationItem.ErrorDescription = LanguagePackage.FindKey("MissingData") + LanguagePackage.FindKey("CurrentChanel");
                    full2DCTable.ValidationItems.Add(validationItem);
                }
            }
        }

        /// <summary>
        /// True only when the row has an alias cell equal to the current-channel text; rows without
        /// the cell count as false.
        /// </summary>
        private bool ValidationRow(ParamGroupInformation targetRow)
        {
            var curAliase = targetRow.ParamsData.FirstOrDefault(p => p.Id == _roamListAliaseParamId);
            if (curAliase == null)
            {
                return false;
            }
            return _currentChanel == curAliase.Value;
        }

        /// <summary>
        /// Keeps at most one NONEXISTENT item per row: every Add is guarded by Exists, so removing
        /// the first match clears it.
        /// </summary>
        private void ValidationRow(ParamGroupInformation targetRow, TableInformation digitalChannelTable, List<string> digitalChannelAliases)
        {
            var curAliase = targetRow.ParamsData.FirstOrDefault(p => p.Id == _roamListAliaseParamId);
            if (curAliase == null)
            {
                return;
            }
            // A current-channel entry needs no matching channel row and drops any earlier
            // NONEXISTENT.
            if (_currentChanel == curAliase.Value)
            {
                if (targetRow.ValidationItems.Exists(p => p.Result == DataValidationResultType.NONEXISTENT))
                {
                    targetRow.ValidationItems.Remove(targetRow.ValidationItems.FirstOrDefault(p => p.Result == DataValidationResultType.NONEXISTENT));
                }
                return;
            }

            if (!digitalChannelAliases.Contains(curAliase.Value))
            {
                if (!targetRow.ValidationItems.Exists(p => p.Result == DataValidationResultType.NONEXISTENT))
                {
                    var validationItem = new ValidationItem();
                    validationItem.Result = DataValidationResultType.NONEXISTENT;
                    targetRow.ValidationItems.Add(validationItem);
                }
                return;
            }

            // Contains already succeeded, so the index is valid; with duplicate aliases, IndexOf
            // picks the first channel row.
            var index = digitalChannelAliases.IndexOf(curAliase.Value);
            var dctRowInfo = digitalChannelTable.TableData[index];
            var qgpsValue = dctRowInfo.ParamsData.FirstOrDefault(p => p.Id == _quickGPSParamId);
            // A channel without a quick GPS cell skips this check and goes on to the frequency
            // test.
            if (qgpsValue != null)
            {
                if ((LanguagePackage.CurrentLanguageType == "zh-CN" && _offCn != qgpsValue.Value) || (LanguagePackage.CurrentLanguageType == "en-US" && _offEn != qgpsValue.Value))
                {
                    if (!targetRow.ValidationItems.Exists(p => p.Result == DataValidationResultType.NONEXISTENT))
                    {
                        var validationItem = new ValidationItem();
                        validationItem.Result = DataValidationResultType.NONEXISTENT;
                        targetRow.ValidationItems.Add(validationItem);
                    }
                    return;
                }
            }
                
            var rxValue = dctRowInfo.ParamsData.FirstOrDefault(p => p.Id == _rxFrequencyParamId);
            var txValue = dctRowInfo.ParamsData.FirstOrDefault(p => p.Id == _txFrequencyParamId);
            // If either frequency cell is missing, the equality test is skipped and the row
            // passes.
            if (rxValue != null && txValue != null)
            {
                if (rxValue.Value == txValue.Value)
                {
                    if (!targetRow.ValidationItems.Exists(p => p.Result == DataValidationResultType.NONEXISTENT))
                    {
                        var validationItem = new ValidationItem();
                        validationItem.Result = DataValidationResultType.NONEXISTENT;
                        targetRow.ValidationItems.Add(validationItem);
                    }
                    return;
                }
            }
            // Every check passed, so any NONEXISTENT left from an earlier run is removed.
            if (targetRow.ValidationItems.Exists(p => p.Result == DataValidationResultType.NONEXISTENT))
            {
                targetRow.ValidationItems.Remove(targetRow.ValidationItems.FirstOrDefault(p => p.Result == DataValidationResultType.NONEXISTENT));
            }
        }
    }
}
