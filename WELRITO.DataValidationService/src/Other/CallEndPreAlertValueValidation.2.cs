/*
 * Flags the call-end pre-alert parameter (id 382) as Invalid when its integer value is not
 * strictly below the call total time parameter (id 458), and clears that error otherwise. Both
 * parameters are looked up in the file's flat parameter list. If either is missing or not an
 * integer, any earlier result is left as it is. A private helper turns a RAM value into its UI
 * text per language by parsing the parameter's range definitions from the database.
 */
using System.Collections.Generic;
using System.Linq;
using DBService.Common;
using WELRITO.BusinessData;
using WELRITO.Data.BusinessData;

namespace WELRITO.DataValidationService.Other
{
    class CallEndPreAlertValueValidation : ValidationBase
    {
        private readonly int _callEndPreAlertParamId = 382;
        private readonly int _callTotalTimeParamId = 458;

        public override void ValidationData(FileBusinessData data, TemplateBase template)
        {
            var callEndPreAlertParam = data.AllParams.FirstOrDefault(p => p.Id == _callEndPreAlertParamId);
            var callTotalTimeParam = data.AllParams.FirstOrDefault(p => p.Id == _callTotalTimeParamId);
            if (callEndPreAlertParam == null || callTotalTimeParam == null)
            {
                return;
            }
            int callEndPreAlertValue;
            int callTotalTimeValue;
            if (!int.TryParse(callEndPreAlertParam.Value, out callEndPreAlertValue) || !int.TryParse(callTotalTimeParam.Value, out callTotalTimeValue))
            {
                return;
            }
            // Equal counts as too late: pre-alert 30 with total 30 is marked Invalid, while
            // pre-alert 29 has the error removed.
            if (callEndPreAlertValue >= callTotalTimeValue)
            {
                // The Contains check stops Invalid from being recorded twice when validation runs
                // again on the same data.
                if (!callEndPreAlertParam.ValidationResult.ValidationErrors.Contains(DataValidationResultType.Invalid))
                {
                    callEndPreAlertParam.ValidationResult.AddValidationError(DataValidationResultType.Invalid);
                }
            }
            else
            {
                callEndPreAlertParam.ValidationResult.RemoveValidationError(DataValidationResultType.Invalid);
            }
        }
        /// <summary>
        /// Returns the UI text for ramValue keyed by "zh-CN" and "en-US". The result is empty when
        /// the parameter is not in the database. It has no "en-US" entry when no Chinese definition
        /// was parsed or no English definition contains the value.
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

            // One range object is passed by ref to every parse, so it is reused across iterations.
            // The first Chinese definition that contains the value supplies the text.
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
            // A null range here means no non-empty Chinese definition was parsed, so the English
            // lookup is skipped.
            if (range == null)
            {
                return dic;
            }
            // The same instance is emptied before the English definitions are parsed into it.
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
