/*
 * Checks each row of the digital channel table (block 1). A row whose parameter 38 shows the UI
 * text of RAM value "2" is marked Invalid unless parameter 3934 shows the UI text of RAM value
 * "1"; when it does, Invalid is removed. Both texts are resolved per language from the database
 * once, in the constructor, through GetUiValues. The parameter positions are taken from the first
 * row and applied to every row, so all rows must share one parameter order.
 */
using System.Collections.Generic;
using System.Linq;
using DBService.Common;
using WELRITO.BusinessData;
using WELRITO.Data.BusinessData;

namespace WELRITO.DataValidationService.Other
{
    class InCallTXAdmitValueValidation : ValidationBase
    {
        private readonly int _inCallTXAdmitParamId = 38;
        private readonly int _priorityInterruptEncodeParamId = 3934;
        private readonly int _digitalChannelBlockId = 1;

        private readonly string _priorityInterruptRamValue = "2";
        private readonly string _onRamValue = "1";

        /// <summary>
        /// Maps language names to display texts. GetUiValues only ever fills the keys "zh-CN" and
        /// "en-US".
        /// </summary>
        private Dictionary<string, string> _priorityInterruptTexts;
        private Dictionary<string, string> _onTexts;

        /// <summary>
        /// Doing the database lookups here means each ValidationData call compares strings only.
        /// </summary>
        public InCallTXAdmitValueValidation()
        {
            if (_priorityInterruptTexts == null)
            {
                _priorityInterruptTexts = GetUiValues(_inCallTXAdmitParamId, _priorityInterruptRamValue);
            }
            if (_onTexts == null)
            {
                _onTexts = GetUiValues(_priorityInterruptEncodeParamId, _onRamValue);
            }
        }
        public override void ValidationData(FileBusinessData data, TemplateBase template)
        {
            // Nothing is checked when block 1 is absent or has no rows.
            var digitalChannelData = data.TablesData.FirstOrDefault(p => p.BlockId == _digitalChannelBlockId);
            if (digitalChannelData == null || !digitalChannelData.TableData.Any())
            {
                return;
            }
            // Parameters are searched by id in the first row only. Later rows are read by
            // position.
            var inCallTXAdmitParam = digitalChannelData.TableData.FirstOrDefault().ParamsData.FirstOrDefault(p => p.Id == _inCallTXAdmitParamId);
            var priorityInterruptEncodeParam = digitalChannelData.TableData.FirstOrDefault().ParamsData.FirstOrDefault(p => p.Id == _priorityInterruptEncodeParamId);
            if (inCallTXAdmitParam == null || priorityInterruptEncodeParam == null)
            {
                return;
            }
            // If a later row has fewer parameters than these positions, ElementAt throws
            // ArgumentOutOfRangeException.
            int indexInCallTXAdmit = digitalChannelData.TableData.FirstOrDefault().ParamsData.IndexOf(inCallTXAdmitParam);
            int indexPriorityInterruptEncodeParam = digitalChannelData.TableData.FirstOrDefault().ParamsData.IndexOf(priorityInterruptEncodeParam);

            foreach (var parameters in digitalChannelData.TableData)
            {
                inCallTXAdmitParam = parameters.ParamsData.ElementAt(indexInCallTXAdmit);
                if (inCallTXAdmitParam == null)
                {
                    continue;
                }
                // The indexer throws KeyNotFoundException if the terminal language is not a key,
                // for example when no English text was found for the value.
                var priorityInterruptText = _priorityInterruptTexts[data.TerminalData.Language];
                if (!inCallTXAdmitParam.Value.Equals(priorityInterruptText))  // UI中的值与“优先打断”的UI值不等，结束此次循环
                {
                    // Rows skipped here keep any Invalid mark they already had. Only rows set to
                    // the priority-interrupt text are re-evaluated.
                    continue;
                }
                priorityInterruptEncodeParam = parameters.ParamsData.ElementAt(indexPriorityInterruptEncodeParam);
                if (priorityInterruptEncodeParam == null)
                {
                    continue;
                }
                // The same per-language lookup is done for the "on" text of parameter 3934, with
                // the same KeyNotFoundException risk.
                var onText = _onTexts[data.TerminalData.Language];
                // The Contains check keeps Invalid from being added twice; the else branch removes
                // it only when the encode option is on.
                if (!priorityInterruptEncodeParam.Value.Equals(onText))
                {
                    if (!inCallTXAdmitParam.ValidationResult.ValidationErrors.Contains(DataValidationResultType.Invalid))
                    {
                        inCallTXAdmitParam.ValidationResult.AddValidationError(DataValidationResultType.Invalid);
                    }
                }
                else
                {
                    inCallTXAdmitParam.ValidationResult.RemoveValidationError(DataValidationResultType.Invalid);
                }
            }
        }


        /// <summary>
        /// Parses the Chinese range definitions (RangeCns) until one contains ramValue and stores
        /// its UI text under "zh-CN". It then reuses the cleared range object for the English
        /// definitions (RangeIxsanix) and stores the match under "en-US".
        /// </summary>
        private System.Collections.Generic.Dictionary<string, string> GetUiValues(int paramId, string ramValue)
        {
            System.Collections.Generic.Dictionary<string, string> dic = new System.Collections.Generic.Dictionary<string, string>();
            DBService.DBData.DBParam dbParam = WELRITO.DataBaseService.DataBaseAdapter.Instance.FindDbParam(paramId);
            if (dbParam == null)
            {
                return dic;
            }
            EnumsDefine.DataUnitType paramType = (EnumsDefine.DataUnitType)dbParam.DataUnitType;

            WELRITO.Data.BusinessData.CollectionRange range = null;
            foreach (DBService.DBData.DbDefaultRangeValue rangeCN in dbParam.RangeCns)
            {
                if (string.IsNullOrEmpty(rangeCN.RangeValue))
                {
                    continue;
                }
                WELRITO.Data.BusinessData.RangeParser.ParseCollectionRange(rangeCN.RangeValue, paramType, ref range);
                if (range != null && range.ContainsRamValue(ramValue))
                {
                    dic.Add("zh-CN", range.GetUiValue(ramValue));
                    break;
                }
            }
            // A range that is still null means no Chinese definition was parsed, so no English
            // text is looked up.
            if (range == null)
            {
                return dic;
            }
            range.Clear();
            foreach (DBService.DBData.DbDefaultRangeValue rangeEN in dbParam.RangeIxsanix)
            {
                if (string.IsNullOrEmpty(rangeEN.RangeValue))
                {
                    continue;
                }
                WELRITO.Data.BusinessData.RangeParser.ParseCollectionRange(rangeEN.RangeValue, paramType, ref range);
                if (range.ContainsRamValue(ramValue))
                {
                    dic.Add("en-US", range.GetUiValue(ramValue));
                    break;
                }
            }
            return dic;
        }
    }
}
