/*
 * Checks a report start time and end time, each held as six text parameters from year to second,
 * and the report interval's four fields against the span between them. With no args
 * (initialization), AppliedPassivityParamRule fills start and end times that don't parse with
 * fixed defaults, and moves the end to its default when both times are equal. On a value change,
 * it warns when the start isn't before the end. When the start-year parameter's Id is 3225, it
 * also trims the interval's UI fields to the span. PraseTime turns each group of six parameters
 * into a DateTime and is called again after every step that may write values.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.Config;
using CommonBase.BaseDefine;
using LogBuilder = DotNet.Log4Net.LogBuilder;
using DotNet.Language;

namespace WELRITO.ComplexRule.LinkRule.IXSANIX
{
    /// <summary>
    /// 上报开始结束时间联动规则
    /// </summary>
    /// <remarks>
    /// 本规则依赖：
    /// 1、开始时间和结束时间联动
    /// 2、判断”开始上报时间“不能大于”结束上报时间“
    /// </remarks>
    public class ReportStartStopTimeRule : ComlpexRuleBase
    {
        public override int GetLinkType()
        {
            return 2038;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.IXSANIX;
        }

        /// <summary>
        /// 被动参数规则初始化规则
        /// </summary>
        /// <param name="relation"></param>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // Null or empty inputs end the rule. It returns null on every path and acts only by
            // writing parameter values.
            if (initiativeParamBases == null || passivityParamBases == null || relation == null
                || !initiativeParamBases.Any() || !passivityParamBases.Any()
                || relation.PassivityParamCollection == null || !relation.PassivityParamCollection.Any())
            {
                return null;
            }
            // Initiative entries with Index 0 to 15 name, in order: start year to second, end year
            // to second, then interval day, hour, minute and second. A parameter not found in
            // initiativeParamBases is null here, and PraseTime then gives the default DateTime for
            // its group.
            ParamBase YearPb = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).ParamId);
            ParamBase MonthPb = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1).ParamId);
            ParamBase DayPb = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2).ParamId);
            ParamBase HourPb = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 3).ParamId);
            ParamBase MinutePb = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 4).ParamId);
            ParamBase SecondPb = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 5).ParamId);
            ParamBase EndYearPb = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 6).ParamId);
            ParamBase EndMonthPb = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 7).ParamId);
            ParamBase EndDayPb = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 8).ParamId);
            ParamBase EndHourPb = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 9).ParamId);
            ParamBase EndMinutePb = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 10).ParamId);
            ParamBase EndSecondPb = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 11).ParamId);
            ParamBase ReportIntervalDayPb = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 12).ParamId);
            ParamBase ReportIntervalHourPb = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 13).ParamId);
            ParamBase ReportIntervalMinutePb = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 14).ParamId);
            ParamBase ReportIntervalSecondPb = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 15).ParamId);

            //初始化
            if (args == null)
            {
                //初始化上传开始时间和上传结束时间
                UpdateInitDateTime(YearPb, MonthPb, DayPb, HourPb, MinutePb, SecondPb, true);
                // End fields that don't form a valid time become 2037-12-31 23:59:59, just as the
                // start fields became 2000-01-01 00:00:00 above.
                UpdateInitDateTime(EndYearPb, EndMonthPb, EndDayPb, EndHourPb, EndMinutePb, EndSecondPb, false);
                DateTime initStartDatetime = PraseTime(YearPb, MonthPb, DayPb, HourPb, MinutePb, SecondPb);
                DateTime initStopDatetime = PraseTime(EndYearPb, EndMonthPb, EndDayPb, EndHourPb, EndMinutePb, EndSecondPb);
                // Compares the values as written by the two calls above. When start and end are
                // equal, the end is moved to 2037-12-31 23:59:59 whatever it held.
                if (initStartDatetime == initStopDatetime)
                {
                    ResetStopDateTime(EndYearPb, EndMonthPb, EndDayPb, EndHourPb, EndMinutePb, EndSecondPb);
                }
                return null;
            }
            // After initialization only value changes are handled; args of any other type end the
            // rule.
            ValueChangedArgs currentArgs = args as ValueChangedArgs;
            if (currentArgs == null)
            {
                return null;
            }
            // The times are read before JudgeSmallPb, which may write the changed value into its
            // parameter. They are read again afterwards so the interval check sees that value.
            DateTime startTime = PraseTime(YearPb, MonthPb, DayPb, HourPb, MinutePb, SecondPb);
            DateTime stopTime = PraseTime(EndYearPb, EndMonthPb, EndDayPb, EndHourPb, EndMinutePb, EndSecondPb);
            //修改上报开始时间和上报结束时间的日期值
            JudgeSmallPb(startTime, stopTime, currentArgs, YearPb, EndYearPb);
            DateTime refrehStartTime = PraseTime(YearPb, MonthPb, DayPb, HourPb, MinutePb, SecondPb);
            DateTime refrehStopTime = PraseTime(EndYearPb, EndMonthPb, EndDayPb, EndHourPb, EndMinutePb, EndSecondPb);
            // The interval fields are only checked when the start-year parameter's Id is 3225.
            if (YearPb != null && YearPb.Id == 3225)
            {
                //修改上报频度
                SetReportIntervalTime(refrehStartTime, refrehStopTime, currentArgs,
                             ReportIntervalDayPb, ReportIntervalHourPb, ReportIntervalMinutePb, ReportIntervalSecondPb,
                             initiativeParamBases, relation);
            }
            return null;
        }

        /// <summary>
        /// 初始化上传时间
        /// </summary>
        /// <param name="isStartTime"></param>
        private void UpdateInitDateTime(ParamBase YearPb, ParamBase MonthPb, ParamBase DayPb, ParamBase HourPb, ParamBase MinutePb, ParamBase SecondPb, bool isStartTime)
        {
            // new DateTime() equals DateTime.MinValue, which PraseTime returns when parsing fails
            // or a parameter is null. Only that case, with all six parameters present, is
            // overwritten with a default.
            DateTime initDateTime = new DateTime();
            DateTime currentDateTime = PraseTime(YearPb, MonthPb, DayPb, HourPb, MinutePb, SecondPb);
            if (initDateTime.Equals(currentDateTime) && YearPb != null && MonthPb != null && DayPb != null
                && HourPb != null && MinutePb != null && SecondPb != null)
            {
                if (isStartTime)
                {
                    LogBuilder.Logger.Info(string.Format("修改上传开始时间:{0}", currentDateTime));
                    // Values are written as text with leading zeros, which PraseTime joins into
                    // "2000-01-01 00:00:00".
                    YearPb.Value = "2000";
                    MonthPb.Value = "01";
                    DayPb.Value = "01";
                    HourPb.Value = "00";
                    MinutePb.Value = "00";
                    SecondPb.Value = "00";
                }
                else
                {
                    LogBuilder.Logger.Info(string.Format("修改上传结束时间:{0}", currentDateTime));
                    YearPb.Value = "2037";
                    MonthPb.Value = "12";
                    DayPb.Value = "31";
                    HourPb.Value = "23";
                    MinutePb.Value = "59";
                    SecondPb.Value = "59";
                }
            }
        }

        /// <summary>
        /// 重置结束时间
        /// 适用于开始时间和结束时间初始化相同
        /// </summary>
        private void ResetStopDateTime(ParamBase YearPb, ParamBase MonthPb, ParamBase DayPb, ParamBase HourPb, ParamBase MinutePb, ParamBase SecondPb)
        {
            // The current end time is read only for the log line. The six fields are then
            // overwritten whatever they held.
            DateTime currentDateTime = PraseTime(YearPb, MonthPb, DayPb, HourPb, MinutePb, SecondPb);
            LogBuilder.Logger.Info(string.Format("修改上传结束时间:{0}", currentDateTime));
            YearPb.Value = "2037";
            MonthPb.Value = "12";
            DayPb.Value = "31";
            HourPb.Value = "23";
            MinutePb.Value = "59";
            SecondPb.Value = "59";
        }

        private DateTime PraseTime(ParamBase YearPb, ParamBase MonthPb, ParamBase DayPb, ParamBase HourPb, ParamBase MinutePb, ParamBase SecondPb)
        {
            DateTime dt = new DateTime();
            if (YearPb != null && MonthPb != null && DayPb != null
                && HourPb != null && MinutePb != null && SecondPb != null)
            {
                // Joins the six values as "Y-M-D h:m:s", so 2037, 12, 31, 23, 59, 59 gives
                // "2037-12-31 23:59:59", and parses it with DateTime.TryParse under the current
                // culture. A failed parse leaves dt at DateTime.MinValue.
                DateTime.TryParse(string.Format("{0}-{1}-{2} {3}:{4}:{5}",
                            YearPb.Value, MonthPb.Value, DayPb.Value,
                            HourPb.Value, MinutePb.Value, SecondPb.Value), out dt);
                return dt;
            }
            return dt;
        }

        /// <summary>
        /// 修改上报开始时间和上报结束时间的日期值
        /// </summary>
        /// <param name="startTime"></param>
        /// <param name="stopTime"></param>
        /// <param name="valueArgs"></param>
        private void JudgeSmallPb(DateTime startTime, DateTime stopTime, ValueChangedArgs valueArgs,
            ParamBase startTimePb, ParamBase stopTimePb)
        {
            // Equal times also trigger this branch, so the start must be strictly before the end.
            // The changed value is still written to the current parameter's value and UI value, so
            // the entry stays while the warning is shown.
            if (startTime >= stopTime)
            {
                valueArgs.CurrentParamBase.Value = valueArgs.ChangedValue;
                valueArgs.CurrentParamBase.SetUIValue(valueArgs.ChangedValue, false);
                // The warning is only raised when the changed parameter's Chinese alias matches
                // that of the start-year or end-year parameter passed in. A change to another
                // field, such as the month, writes its value with no message.
                if (valueArgs.CurrentParamBase.AliasCn == startTimePb.AliasCn ||
                        valueArgs.CurrentParamBase.AliasCn == stopTimePb.AliasCn)
                {
                    //修改ValueChangedArgs不合法时候， 好像这个值还是会显示在界面上面
                    string startTimePbAlias = LanguagePackage.CurrentLanguageType ==
                             "zh-CN" ? startTimePb.AliasCn : startTimePb.AliasEn;
                    string stopTimePbAlias = LanguagePackage.CurrentLanguageType
                             == "zh-CN" ? stopTimePb.AliasCn : stopTimePb.AliasEn;
                    // CanNotMoreThan is formatted with the start alias as {0} and the end alias as
                    // {1}. Each alias is Chinese when the current language is zh-CN and English
                    // otherwise.
                    string msg = string.Format(LanguagePackage.FindKey("CanNotMoreThan"),
                        startTimePbAlias, stopTimePbAlias);
                    OnMessageHandler(new MessageEventArgs(msg, MessageTypeEnum.Warning));
                }
            }
        }

        /// <summary>
        /// 设置上报频度
        /// </summary>
        /// <param name="startTime">上传开始时间</param>
        /// <param name="endTime">上传结束时间</param>
        /// <param name="args">上传事件</param>
        /// <param name="ReportIntervalDayPb">上传频度的天参数</param>
        /// <param name="ReportIntervalHourPb">上传频度的小时参数</param>
        /// <param name="ReportIntervalMinutePb">上传频度的分钟参数</param>
        /// <param name="ReportIntervalSecondPb">上传频度的秒参数</param>
        /// <param name="initiativeParamBases"></param>
        /// <param name="relation">Link规则</param>
        private void SetReportIntervalTime(DateTime startTime, DateTime endTime, ValueChangedArgs args,
            ParamBase ReportIntervalDayPb, ParamBase ReportIntervalHourPb, ParamBase ReportIntervalMinutePb, ParamBase ReportIntervalSecondPb,
            ICollection<ParamBase> initiativeParamBases, ComplexLink relation)
        {
            if (ReportIntervalDayPb == null || ReportIntervalHourPb == null || ReportIntervalMinutePb == null ||
                 ReportIntervalSecondPb == null || args == null)
            {
                return;
            }
            //上传时间差
            TimeSpan timeRange = endTime - startTime;
            //载入界面值的时间
            string tsStr = string.Format("{0}.{1}:{2}:{3}", ReportIntervalDayPb.Value,
                  ReportIntervalHourPb.Value, ReportIntervalMinutePb.Value, ReportIntervalSecondPb.Value);
            //上传频度的时间
            TimeSpan viewTimeRange = new TimeSpan();
            // The four fields are joined as "d.h:m:s", so 2, 3, 4, 5 gives "2.3:4:5" (two days and
            // 03:04:05). If the text doesn't parse, viewTimeRange is TimeSpan.Zero.
            TimeSpan.TryParse(tsStr, out viewTimeRange);
            // Acts only when the interval is longer than the report span. For example, a start of
            // 2000-01-01 00:00:00 and an end of 2000-01-02 06:30:15 give a span of 1.06:30:15, so
            // an interval of 2 days is too long.
            if (timeRange < viewTimeRange)
            {
                // While one of the interval fields is being edited, only that field's UI value
                // takes the entered value, and the other fields stay as they are.
                if (args.CurrentParamBase.Id == ReportIntervalDayPb.Id || args.CurrentParamBase.Id == ReportIntervalHourPb.Id ||
                    args.CurrentParamBase.Id == ReportIntervalMinutePb.Id || args.CurrentParamBase.Id == ReportIntervalSecondPb.Id)
                {
                    //修改值不合法的话还显示在界面上
                    args.CurrentParamBase.UiValue = args.ChangedValue;
                }
                else if (timeRange >= TimeSpan.Zero)
                {
                    // Otherwise, when the span isn't negative, the UI fields take the span's
                    // parts: the 1.06:30:15 span above gives "1", "6", "30" and "15". Only UiValue
                    // is set, not Value.
                    ReportIntervalDayPb.UiValue = timeRange.Days.ToString();
                    ReportIntervalHourPb.UiValue = timeRange.Hours.ToString();
                    ReportIntervalMinutePb.UiValue = timeRange.Minutes.ToString();
                    ReportIntervalSecondPb.UiValue = timeRange.Seconds.ToString();
                }
            }
        }
    }
}
