/*
 * Validates every roam-list member row against the digital-channel table. A member must either be
 * the localised "current channel" entry, or name an existing digital channel whose quick GPS is
 * off and whose receive and transmit frequencies differ. ValidationDataSource builds an alias list
 * aligned with the channel rows and loads the current-channel text into a field. It then runs the
 * three-argument ValidationRow on every member and the one-argument overload to test whether a
 * child table contains the current channel. Errors are kept as ValidationItems on rows and child
 * tables.
 */
using WELRITO.BusinessData;
using System;
using DotNet.Language;
using System.Collections.Generic;
using System.Linq;

namespace WELRITO.DataValidationService
{
    internal class RoamListSourceValidation : DataSourceValidationBase
    {
        /// <summary>
        /// 数字信道
        /// </summary>
        private readonly int _digitalChannelBlockId = 1;
        /// <summary>
        /// 数字信道 ------别名
        /// </summary>
        private readonly int _channelAliaseParamId = 1;
        private readonly int _rxFrequencyParamId = 7;
        private readonly int _txFrequencyParamId = 8;
        /// <summary>
        /// 数字信道 ------GPS
        /// </summary>
        private readonly int _quickGPSParamId = 4019;
        private readonly string _offCn = "关闭";
        private readonly string _offEn = "Off";


        private readonly int _roamListAliaseParamId = -6;

        /// <summary>
        /// Localised "current channel" text; both ValidationRow overloads compare against it, so it
        /// must be set before they run.
        /// </summary>
        private  string _currentChanel;
        /// <summary>
        /// BlockId selects the two-dimensional roam-list table whose child tables are validated.
        /// </summary>
        public RoamListSourceValidation()
        {
            BlockId = 575;
        }

        public override void ValidationDataSource(FileBusinessData businessData, object destData = null, object sourceConfig = null)
        {
            // A null sourceConfig stops validation although its value is otherwise unused here.
            if (businessData == null || sourceConfig == null)
            {
                return ;
            }
            Table2DInformation roamListTableInfo = businessData.Table2DsData
                .FirstOrDefault(x => x.BlockId == BlockId);
            if (roamListTableInfo == null || roamListTableInfo.TablesData == null)
            {
                return;
            }
            // One entry per channel row, with null for rows lacking an alias. The list's indexes
            // therefore match TableData, and IndexOf on it can be used directly as a row index
            // later.
            List<string> digitalChannelAliases = new List<string>();
            TableInformation digitalChannelTableInfo = businessData.TablesData
                .FirstOrDefault(x => x.BlockId == _digitalChannelBlockId);
            if (digitalChannelTableInfo == null || digitalChannelTableInfo.TableData == null)
            {
                return;
            }
            if (digitalChannelTableInfo.TableData.Any())
            {
                foreach (var itemRow in digitalChannelTableInfo.TableData)
                {
                    ParamInformation aliasParamInfo = itemRow.ParamsData
                         .FirstOrDefault(p => p.Id == _channelAliaseParamId);
                    if (aliasParamInfo == null)
                    {
                        digitalChannelAliases.Add(null);
                        continue;
                    }
                    digitalChannelAliases.Add(aliasParamInfo.Value);
                }
            }

            _currentChanel = LanguagePackage.FindKey("CurrentChanel");
            foreach (var itemChildTable in roamListTableInfo.TablesData)
            {
                foreach (var itemRow in itemChildTable.TableData)
                {
                    ValidationRow(itemRow, digitalChannelTableInfo, digitalChannelAliases);
                }
                // A child table with no row naming the current channel gets all its existing
                // ValidationItems replaced by a single ValueWrong item. A table that does include
                // it keeps its items unchanged.
                if (!itemChildTable.TableData.Any(r => ValidationRow(r)))
                {
                    itemChildTable.ValidationItems.Clear();
                    ValidationItem error = new ValidationItem();
                    error.Result = DataValidationResultType.ValueWrong;
                    error.ErrorDescription = LanguagePackage.FindKey("MissingData") + LanguagePackage.FindKey("CurrentChanel");
                    itemChildTable.ValidationItems.Add(error);
                }
            }
        }

        /// <summary>
        /// True when the row's member alias equals the current-channel text; a row without that
        /// parameter counts as false.
        /// </summary>
        private bool ValidationRow(ParamGroupInformation targetRow)
        {
            ParamInformation roamListSlaveAliaseParamInfo = targetRow.ParamsData
                .FirstOrDefault(p => p.Id == _roamListAliaseParamId);
            if (roamListSlaveAliaseParamInfo == null)
            {
                return false;
            }
            return _currentChanel == roamListSlaveAliaseParamInfo.Value;
        }

        /// <summary>
        /// Keeps at most one NotFindSourceData item per row from this method. It adds one only when
        /// none exists, and removes the first one once the member becomes valid.
        /// </summary>
        private void ValidationRow(ParamGroupInformation targetRow, TableInformation digitalChannelTable, List<string> digitalChannelAliases)
        {
            ParamInformation roamListSlaveAliaseParamInfo = targetRow.ParamsData
                 .FirstOrDefault(p => p.Id == _roamListAliaseParamId);
            if (roamListSlaveAliaseParamInfo == null)
            {
                return;
            }
            // The current-channel entry is always valid, so any missing-source error is cleared.
            if (_currentChanel == roamListSlaveAliaseParamInfo.Value)
            {
                if (targetRow.ValidationItems.Exists(p => p.Result == DataValidationResultType.NotFindSourceData))
                {
                    targetRow.ValidationItems.Remove(targetRow.ValidationItems.FirstOrDefault(p => p.Result == DataValidationResultType.NotFindSourceData));
                }

                return;
            }
            if (!digitalChannelAliases.Contains(roamListSlaveAliaseParamInfo.Value))
            {
                if (!targetRow.ValidationItems.Exists(p => p.Result == DataValidationResultType.NotFindSourceData))
                {
                    ValidationItem validationItem = new ValidationItem();
                    validationItem.Result = DataValidationResultType.NotFindSourceData;
                    targetRow.ValidationItems.Add(validationItem);
                }
                return;
            }
            else
            {
                // With duplicate channel aliases, IndexOf picks the first matching channel row;
                // later rows with the same alias are never checked.
                int settedRoamListIndex = digitalChannelAliases.IndexOf(roamListSlaveAliaseParamInfo.Value);
                ParamGroupInformation settedRoamListNameRow = digitalChannelTable.TableData[settedRoamListIndex];
                ParamInformation gpsInfo = settedRoamListNameRow.ParamsData.FirstOrDefault(p => p.Id == _quickGPSParamId);
                if (gpsInfo != null)
                {
                    // GPS must read as off in the current language. Under a language other than
                    // zh-CN or en-US this check never fails, and a missing GPS parameter skips it.
                    if (("zh-CN" == LanguagePackage.CurrentLanguageType && _offCn != gpsInfo.Value)
                           || "en-US" == LanguagePackage.CurrentLanguageType && _offEn != gpsInfo.Value)
                    {
                        if (!targetRow.ValidationItems.Exists(p => p.Result == DataValidationResultType.NotFindSourceData))
                        {
                            ValidationItem validationItem = new ValidationItem();
                            validationItem.Result = DataValidationResultType.NotFindSourceData;
                            targetRow.ValidationItems.Add(validationItem);
                        }
                        return;
                    }
                }

                ParamInformation rxFrequencyParamInfo = settedRoamListNameRow.ParamsData.FirstOrDefault(p => p.Id == _rxFrequencyParamId);
                ParamInformation txFrequencyParamInfo = settedRoamListNameRow.ParamsData.FirstOrDefault(p => p.Id == _txFrequencyParamId);
                // Equal receive and transmit frequencies make the channel unusable as a roam
                // member; the check is skipped if either frequency parameter is absent.
                if (rxFrequencyParamInfo != null && txFrequencyParamInfo != null && rxFrequencyParamInfo.Value == txFrequencyParamInfo.Value)
                {
                    if (!targetRow.ValidationItems.Exists(p => p.Result == DataValidationResultType.NotFindSourceData))
                    {
                        ValidationItem validationItem = new ValidationItem();
                        validationItem.Result = DataValidationResultType.NotFindSourceData;
                        targetRow.ValidationItems.Add(validationItem);
                    }
                    return;
                }
                // All checks passed, so a missing-source error from an earlier run is removed.
                if (targetRow.ValidationItems.Exists(p => p.Result == DataValidationResultType.NotFindSourceData))
                {
                    targetRow.ValidationItems.Remove(targetRow.ValidationItems.FirstOrDefault(p => p.Result == DataValidationResultType.NotFindSourceData));
                }
            }


        }
    }
}
