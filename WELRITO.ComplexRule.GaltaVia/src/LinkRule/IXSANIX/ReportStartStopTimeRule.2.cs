/*
 * Keeps a link's report start time, stop time and reporting interval consistent. Each is held as
 * separate parameter objects: year, month, day, hour, minute and second for the times, and day,
 * hour, minute and second for the interval. AppliedPassivityParamRule finds the sixteen parameters
 * by their index in the link relation. When called with no args it fills in defaults; on a value
 * change it checks the ordering of the two times and trims the interval. PraseTime is the shared
 * step that turns six parameters into a DateTime, and the other helpers read and write the
 * parameters' Value and UiValue directly. Every path returns null, so results show up only as
 * changes to those parameter objects.
 */
namespace WELRITO.ComplexRule.LinkRule.IXSANIX
{
    #region using

    using System;
    using System.Collections.Generic;
    using System.Linq;
    using CommonBase.BaseDefine;
    using DotNet.Language;
    using DotNet.Log4Net.LogBuilder;
    using WELRITO.Config;
    using WELRITO.ComplexRule.LinkRule;
    using WELRITO.Data.BusinessData;
    using WELRITO.DataManager;

    #endregion

    /// <summary>
    /// 上报起始时间
    /// </summary>
    public class ReportStartStopTimeRule : ComlpexRuleBase
    {
        #region Overrides of ComlpexRuleBase

        /// <summary>
        /// 返回被控连接的业务类型
        /// </summary>
        /// <returns></returns>
        public override int GetLinkType()
        {
            return 2038;
        }

        /// <summary>
        /// 产品类型
        /// </summary>
        /// <returns></returns>
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.G2;
        }

        /// <summary>
        ///  [0]起始时间beginDate[年]
        ///  [1]起始时间beginDate[月]
        ///  [2]起始时间beginDate[日]
        ///  [3]起始时间beginDate[小时]
        ///  [4]起始时间beginDate[分]
        ///  [5]起始时间beginDate[秒]
        ///  [6]停止时间endDate[年]
        ///  [7]停止时间endDate[月]
        ///  [8]停止时间endDate[日]
        ///  [9]停止时间endDate[小时]
        /// [10]停止时间endDate[分]
        /// [11]停止时间endDate[秒]
        /// [12]数据上报间隔[日]
        /// [13]数据上报间隔[小时]
        /// [14]数据上报间隔[分]
        /// [15]数据上报间隔[秒]
        /// </summary>
        /// <param name="args"></param>
        /// <param name="initiativeParamBases"></param>
        /// <param name="passivityParamBases"></param>
        /// <param name="relation"></param>
        /// <param name="template"></param>
        /// <returns></returns>
        #region Overrides of ComlpexRuleBase

        private void UpdateInitDateTime(ParamBase YearPb, ParamBase MonthPb, ParamBase DayPb, ParamBase HourPb,
        ParamBase MinutePb, ParamBase SecondPb, bool isStartTime)
        {
            // defaultTime is default(DateTime), 0001-01-01 00:00:00, which is also what PraseTime
            // yields when a parameter is null or its text does not parse.
            DateTime defaultTime = new DateTime();
            DateTime info = PraseTime(YearPb, MonthPb, DayPb, HourPb, MinutePb, SecondPb);
            // Defaults are written only when the stored time is unreadable (or literally the
            // minimum date) and all six parameters exist; a valid existing time is left untouched.
            if (defaultTime.Equals(info) && YearPb != null && MonthPb != null && DayPb != null
                && HourPb != null && MinutePb != null && SecondPb != null)
            {
                if (isStartTime)
                {
                    // The logged value is the minimum date, not the text the parameters held,
                    // because info came from the failed parse.
                    Logger.Info(string.Format("修改上传开始时间:{0}", info));
                    // Start falls back to 2000-01-01 00:00:00, written as strings into the
                    // parameters' Value, not their UI value.
                    YearPb.Value = "2000";
                    MonthPb.Value = "01";
                    DayPb.Value = "01";
                    HourPb.Value = "00";
                    MinutePb.Value = "00";
                    SecondPb.Value = "00";
                }
                else
                {
                    Logger.Info(string.Format("修改上传结束时间:{0}", info));
                    // Stop falls back to 2037-12-31 23:59:59, the same values ResetStopDateTime
                    // writes.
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
        /// Overwrites the stop time with 2037-12-31 23:59:59 without any check of its own; the
        /// caller decides when this applies.
        /// </summary>
        private void ResetStopDateTime(ParamBase YearPb, ParamBase MonthPb, ParamBase DayPb, ParamBase HourPb, ParamBase MinutePb, ParamBase SecondPb)
        {
            DateTime endTime = PraseTime(YearPb, MonthPb, DayPb, HourPb, MinutePb, SecondPb);
            // The log records the stop time being replaced, read before the overwrite below.
            Logger.Info(string.Format("修改上传结束时间:{0}", endTime));
            YearPb.Value = "2037";
            MonthPb.Value = "12";
            DayPb.Value = "31";
            HourPb.Value = "23";
            MinutePb.Value = "59";
            SecondPb.Value = "59";
        }

        /// <summary>
        /// Joins the six Values as "year-month-day hour:minute:second" and parses them, so
        /// "2021","3","9","8","5","0" gives 2021-03-09 08:05:00. Any null parameter or unparsable
        /// text yields the minimum DateTime, which callers treat as "not set".
        /// </summary>
        private DateTime PraseTime(ParamBase YearPb, ParamBase MonthPb, ParamBase DayPb, ParamBase HourPb, ParamBase MinutePb, ParamBase SecondPb)
        {
            DateTime result = new DateTime();
            if (YearPb != null && MonthPb != null && DayPb != null && HourPb != null && MinutePb != null && SecondPb != null)
            {
                string strTime = string.Format("{0}-{1}-{2} {3}:{4}:{5}",
                YearPb.Value,
                MonthPb.Value,
                DayPb.Value,
                HourPb.Value,
                MinutePb.Value,
                SecondPb.Value);
                // TryParse leaves result at the minimum DateTime on failure, so both returns give
                // the same value.
                if (!DateTime.TryParse(strTime, out result))
                {
                    return result;
                }
            }
            return result;
        }

        /// <summary>
        /// Handles a value change when the start is not earlier than the stop. It writes
        /// args.ChangedValue into the changed parameter's Value and UI value. It raises an error
        /// message only if the changed parameter shares its Chinese alias with one of the two
        /// parameters passed in.
        /// </summary>
        private void JudgeSmallPb(DateTime startTime, DateTime stopTime, ValueChangedArgs valueArgs,
            ParamBase startTimePb, ParamBase stopTimePb)
        {
                // Equal times count as invalid too; two unparsable times both read as the minimum
                // date and also land here.
                if (startTime >= stopTime)
                {
                    // Value and UI are set before the alias check, so this happens whether or not
                    // a message follows.
                    valueArgs.CurrentParamBase.Value = valueArgs.ChangedValue;
                    valueArgs.CurrentParamBase.SetUIValue(valueArgs.ChangedValue, false);
                    // Matching is by AliasCn, not Id, so the message appears only when the change
                    // came from a parameter whose alias matches startTimePb or stopTimePb (the two
                    // year parameters in the one caller).
                    if (valueArgs.CurrentParamBase.AliasCn == startTimePb.AliasCn || valueArgs.CurrentParamBase.AliasCn == stopTimePb.AliasCn)
                    {
                        // Names shown in the message follow the UI language: the Chinese alias for
                        // "zh-CN", the English alias otherwise.
                        string startStr = LanguagePackage.CurrentLanguageType == "zh-CN" ? startTimePb.AliasCn : startTimePb.AliasEn;
                        string stopStr = LanguagePackage.CurrentLanguageType == "zh-CN" ? stopTimePb.AliasCn : stopTimePb.AliasEn;
                        // The "CanNotMoreThan" text from the language package receives the start
                        // name as {0} and the stop name as {1}.
                        string message = string.Format(LanguagePackage.FindKey("CanNotMoreThan"), startStr, stopStr);
                        OnMessageHandler(new MessageEventArgs(message, MessageTypeEnum.Error));
                    }
                }
            
        }
        
        /// <summary>
        /// Keeps the reporting interval no longer than the span between start and stop. When the
        /// span is shorter and the edit was to an interval field, the edited value stays in that
        /// field's UI. Any other edit rewrites the UI values of all four interval fields with the
        /// span itself.
        /// </summary>
        private void SetReportIntervalTime(DateTime startTime, DateTime endTime, ValueChangedArgs args,
            ParamBase ReportIntervalDayPb, 
            ParamBase ReportIntervalHourPb, 
            ParamBase ReportIntervalMinutePb, 
            ParamBase ReportIntervalSecondPb, 
            ICollection<ParamBase> initiativeParamBases, ComplexLink relation)
        {
            // All four interval parameters and the args are needed; otherwise nothing changes.
            if (ReportIntervalDayPb == null || ReportIntervalHourPb == null || ReportIntervalMinutePb == null || ReportIntervalSecondPb == null || args == null) return;

            // Negative when the stop is before the start.
            TimeSpan usedTimeSpan = endTime - startTime;
            // Formatted as "d.h:m:s", e.g. 1.2:30:0. An hour above 23, a minute or second above
            // 59, or any non-numeric part makes TryParse fail, which leaves the interval at
            // TimeSpan.Zero.
            string strReportIntervalTime = string.Format("{0}.{1}:{2}:{3}", ReportIntervalDayPb.Value, ReportIntervalHourPb.Value, ReportIntervalMinutePb.Value, ReportIntervalSecondPb.Value);
            TimeSpan reportIntervalTime = new TimeSpan();
            TimeSpan.TryParse(strReportIntervalTime, out reportIntervalTime);
            // Example: start 2020-01-01 00:00:00 and stop 2020-01-02 03:04:05 give a span of
            // 1.03:04:05; an interval of 2.0:0:0 is longer, so this branch runs.
            if (usedTimeSpan < reportIntervalTime)
            {
                // Compares by Id to tell whether the change came from one of the four interval
                // fields.
                if (args.CurrentParamBase.Id == ReportIntervalDayPb.Id || args.CurrentParamBase.Id == ReportIntervalHourPb.Id || args.CurrentParamBase.Id == ReportIntervalMinutePb.Id || args.CurrentParamBase.Id == ReportIntervalSecondPb.Id)
                {
                    // Only the UI value is set here; Value is not touched.
                    args.CurrentParamBase.UiValue = args.ChangedValue;
                  
                }
                else if (usedTimeSpan >= TimeSpan.Zero)
                {
                    // Continuing the example, the UI shows 1 day, 3 hours, 4 minutes and 5
                    // seconds. This runs only for a non-negative span, so a stop before the start
                    // changes nothing.
                    ReportIntervalDayPb.UiValue = usedTimeSpan.Days.ToString();
                    ReportIntervalHourPb.UiValue = usedTimeSpan.Hours.ToString();
                    ReportIntervalMinutePb.UiValue = usedTimeSpan.Minutes.ToString();
                    ReportIntervalSecondPb.UiValue = usedTimeSpan.Seconds.ToString();
                }
            }
        }

        /// <summary>
        /// For each index 0 to 15 it takes the ParamId from relation.InitiativeParamCollection,
        /// then the parameter with that Id from initiativeParamBases, giving null if no parameter
        /// has that Id. The results are passed to the helpers, which change the parameters in
        /// place.
        /// </summary>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases,
            ICollection<ParamBase> passivityParamBases, ComplexLink relation,
            BaseSourceArgs args,
            TemplateBase template = null)
        {
            // Returns null before any lookup when either parameter collection is null or empty, or
            // the relation or its passivity list is missing or empty.
            if (initiativeParamBases == null || passivityParamBases == null || relation == null ||!initiativeParamBases.Any()
                || !passivityParamBases.Any() || relation.PassivityParamCollection == null || !relation.PassivityParamCollection.Any())
            {
                return null;
            }

            //起始时间beginDate[年]
            ParamBase beginDateYearPb = initiativeParamBases.FirstOrDefault(u => u.Id ==
                                                                        relation.InitiativeParamCollection.FirstOrDefault(
                                                                            x => x.Index == 0).ParamId);
            //起始时间beginDate[月]
            ParamBase beginDateMonthPb = initiativeParamBases.FirstOrDefault(u => u.Id ==
                                                                        relation.InitiativeParamCollection.FirstOrDefault(
                                                                            x => x.Index == 1).ParamId);
            //起始时间beginDate[日]
            ParamBase beginDateDayPb = initiativeParamBases.FirstOrDefault(u => u.Id ==
                                                                        relation.InitiativeParamCollection.FirstOrDefault(
                                                                            x => x.Index == 2).ParamId);
            //起始时间beginDate[小时]
            ParamBase beginDateHourPb = initiativeParamBases.FirstOrDefault(u => u.Id ==
                                                                        relation.InitiativeParamCollection.FirstOrDefault(
                                                                            x => x.Index == 3).ParamId);
            //起始时间beginDate[分]
            ParamBase beginDateMinutePb = initiativeParamBases.FirstOrDefault(u => u.Id ==
                                                                        relation.InitiativeParamCollection.FirstOrDefault(
                                                                            x => x.Index == 4).ParamId);
            //起始时间beginDate[秒]
            ParamBase beginDateSecondPb = initiativeParamBases.FirstOrDefault(u => u.Id ==
                                                                        relation.InitiativeParamCollection.FirstOrDefault(
                                                                            x => x.Index == 5).ParamId);

            //停止时间endDate[年]
            ParamBase endDateYearPb = initiativeParamBases.FirstOrDefault(u => u.Id ==
                                                                        relation.InitiativeParamCollection.FirstOrDefault(
                                                                            x => x.Index == 6).ParamId);
            //停止时间endDate[月]
            ParamBase endDateMonthPb = initiativeParamBases.FirstOrDefault(u => u.Id ==
                                                                        relation.InitiativeParamCollection.FirstOrDefault(
                                                                            x => x.Index == 7).ParamId);
            //停止时间endDate[日]
            ParamBase endDateDayPb = initiativeParamBases.FirstOrDefault(u => u.Id ==
                                                                        relation.InitiativeParamCollection.FirstOrDefault(
                                                                            x => x.Index == 8).ParamId);
            //停止时间endDate[小时]
            ParamBase endDateHourPb = initiativeParamBases.FirstOrDefault(u => u.Id ==
                                                                        relation.InitiativeParamCollection.FirstOrDefault(
                                                                            x => x.Index == 9).ParamId);
            //停止时间endDate[分]
            ParamBase endDateMinutePb = initiativeParamBases.FirstOrDefault(u => u.Id ==
                                                                        relation.InitiativeParamCollection.FirstOrDefault(
                                                                            x => x.Index == 10).ParamId);
            //停止时间endDate[秒]
            ParamBase endDateSecondPb = initiativeParamBases.FirstOrDefault(u => u.Id ==
                                                                        relation.InitiativeParamCollection.FirstOrDefault(
                                                                            x => x.Index == 11).ParamId);

            //数据上报间隔[日]dataGatherTime
            ParamBase dataGatherTimeDayPb = initiativeParamBases.FirstOrDefault(u => u.Id ==
                                                                         relation.InitiativeParamCollection.FirstOrDefault(
                                                                             x => x.Index == 12).ParamId);
            //数据上报间隔[小时]dataGatherTime
            ParamBase dataGatherTimeHourPb = initiativeParamBases.FirstOrDefault(u => u.Id ==
                                                                         relation.InitiativeParamCollection.FirstOrDefault(
                                                                             x => x.Index == 13).ParamId);
            //数据上报间隔[分]dataGatherTime
            ParamBase dataGatherTimeMinutePb = initiativeParamBases.FirstOrDefault(u => u.Id ==
                                                                         relation.InitiativeParamCollection.FirstOrDefault(
                                                                             x => x.Index == 14).ParamId);
            //数据上报间隔[秒]dataGatherTime
            ParamBase dataGatherTimeSecondPb = initiativeParamBases.FirstOrDefault(u => u.Id ==
                                                                         relation.InitiativeParamCollection.FirstOrDefault(
                                                                             x => x.Index == 15).ParamId);
            // A null args means no single value changed, so the stored values are normalised
            // instead of validated.
            if (args == null)
            {
                // Defaults are filled first, so the parses below see valid times when the stored
                // ones were unreadable.
                UpdateInitDateTime(beginDateYearPb, beginDateMonthPb, beginDateDayPb, beginDateHourPb, beginDateMinutePb, beginDateSecondPb, true);
                UpdateInitDateTime(endDateYearPb, endDateMonthPb, endDateDayPb, endDateHourPb, endDateMinutePb, endDateSecondPb, false);
                var startTime = PraseTime(beginDateYearPb, beginDateMonthPb, beginDateDayPb, beginDateHourPb, beginDateMinutePb, beginDateSecondPb);
                var stopTime = PraseTime(endDateYearPb, endDateMonthPb, endDateDayPb, endDateHourPb, endDateMinutePb, endDateSecondPb);
                // Example: start and stop both 2024-06-01 08:00:00 give a zero-length window, so
                // the stop is pushed out to 2037-12-31 23:59:59.
                if (startTime == stopTime)
                {
                    ResetStopDateTime(endDateYearPb, endDateMonthPb, endDateDayPb, endDateHourPb, endDateMinutePb, endDateSecondPb);
                }
                return null;
            }
            // Argument types other than ValueChangedArgs are ignored.
            var valueArgs = args as ValueChangedArgs;
            if (valueArgs == null)
                return null;

            var start = PraseTime(beginDateYearPb, beginDateMonthPb, beginDateDayPb, beginDateHourPb,
                beginDateMinutePb, beginDateSecondPb);
            var stop = PraseTime(endDateYearPb, endDateMonthPb, endDateDayPb, endDateHourPb, endDateMinutePb,
                endDateSecondPb);

            // Ordering is checked against the times as they stood when the rule was called.
            JudgeSmallPb(start, stop, valueArgs, beginDateYearPb, endDateYearPb);
            // Parsed again because JudgeSmallPb may have rewritten the changed parameter's Value,
            // and the interval check must use the times after that step.
            var startTime11 = PraseTime(beginDateYearPb, beginDateMonthPb, beginDateDayPb, beginDateHourPb,
                beginDateMinutePb, beginDateSecondPb);
            var stopTime11 = PraseTime(endDateYearPb, endDateMonthPb, endDateDayPb, endDateHourPb, endDateMinutePb,
                endDateSecondPb);

            // The interval is adjusted only when the start-year parameter exists and its Id is
            // 3225; otherwise this rule checks ordering only.
            if (beginDateYearPb != null && beginDateYearPb.Id==3225)
            {
                SetReportIntervalTime(startTime11, stopTime11, valueArgs, dataGatherTimeDayPb, dataGatherTimeHourPb, dataGatherTimeMinutePb, dataGatherTimeSecondPb, initiativeParamBases, relation);
            }
            return null;
        }

        #endregion

        #endregion
    }
}
