/*
 * Marks the parameter with id 382 as DataWrong when its integer value is greater than or equal to
 * that of parameter 458, both looked up among all parameters of the file. If either parameter is
 * missing, or either value does not parse as an integer, the check ends without a mark. The error
 * is only ever added here, never removed.
 */
using System;
using System.Linq;
using WELRITO.BusinessData;
using WELRITO.Data.BusinessData;
using WELRITO.DataBaseService;

namespace WELRITO.DataValidationService.Other
{
    /// <summary>
    ///“全呼结束提醒时间”（ON|OFF|URADIO）的取值小于“呼叫时限”的数值
    /// </summary>
    class CallEndPreAlertValueValidation : ValidationBase
    {

        readonly int _callEndPreAlertParamId = 382;
        readonly int _callTotalTimeParamId = 458;

        public override void ValidationData(FileBusinessData data, TemplateBase template)
        {
            ParamInformation callEndPreAlertParamInformation =
                  data.AllParams.FirstOrDefault(
                      p => p.Id == _callEndPreAlertParamId);


            ParamInformation callTotalTimeInformation =
                data.AllParams.FirstOrDefault(
                    p => p.Id == _callTotalTimeParamId);

            //没有找到“全呼结束提醒时间”和“呼叫时限”参数
            if (callEndPreAlertParamInformation == null || callTotalTimeInformation == null)
            {
                return;
            }

            int callEndPreValue = 0, callTotalValue = 0;

            //是数字直接拿数字进行判断，如果不是默认返回，不触发提醒。
            if (!int.TryParse(callEndPreAlertParamInformation.Value, out callEndPreValue)
                || !int.TryParse(callTotalTimeInformation.Value, out callTotalValue))
            {
                return;
            }

            // Example: a value of 30 against a limit of 30 is flagged, while 29 is not. The
            // Contains check keeps DataWrong from being listed twice.
            if (callEndPreValue >= callTotalValue && !callEndPreAlertParamInformation.ValidationResult.ValidationErrors.Contains(
                                    DataValidationResultType.DataWrong))
            {
                callEndPreAlertParamInformation.ValidationResult.AddValidationError(DataValidationResultType.DataWrong);
            }
        }
    }
}
