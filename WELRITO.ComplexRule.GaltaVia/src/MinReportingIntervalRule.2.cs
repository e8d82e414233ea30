/*
 * Keeps a minimum reporting interval list and two dependent interval lists consistent for link
 * type 4013 on product E_Y500T. When switch slot 2 or 3 is "1", passive slot 1 is enabled and the
 * reporting list loses any 88-minute option; otherwise passive slot 1 is disabled and an 88 option
 * is added. Passive slot 1 (when enabled) and passive slot 0 are then narrowed to choices no
 * shorter than the selected reporting interval. GetTimeSpan turns interval texts into seconds,
 * OrdeyByTime orders them, and _timeInterval carries passive slot 0's base list between calls.
 */
using CommonBase.BaseDefine;
using WELRITO.Config;
using WELRITO.Data.BusinessData;
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.ComplexRule;
using WELRITO.Data;
using System.Text.RegularExpressions;
using DotNet.Utilities;
/*
 * USG子网 -> 联动最小汇报间隔
 */
namespace WELRITO.ComplexRule
{
    public class MinReportingIntervalRule : ComlpexRuleBase
    {
        /// <summary>
        /// Unit suffixes mapped to their length in seconds; GetTimeSpan scans the text for these
        /// keys.
        /// </summary>
        private Dictionary<string, int> _timeSpan = new Dictionary<string, int>();
        private const int DefaultValue = 0;
        private const string _select = "1";
        /// <summary>
        /// 88 × 60, the seconds GetTimeSpan gives for "88min", used to recognise the 88 option.
        /// </summary>
        private const int SecondsEightyEight = 5280;
        private const string MinuteEightyEight = "88";

        /// <summary>
        /// Sorted copy of passive slot 0's choices, kept between calls and refreshed only under the
        /// check made before that slot is filtered.
        /// </summary>
        private Dictionary<string, string> _timeInterval;

        public MinReportingIntervalRule()
        {
            _timeSpan.Add("小时", 3600);
            _timeSpan.Add("分", 60);
            _timeSpan.Add("秒", 1);
            _timeSpan.Add("h", 3600);
            _timeSpan.Add("min", 60);
            _timeSpan.Add("m", 60);
            _timeSpan.Add("sec", 1);
            _timeSpan.Add("s", 1);
        }

        #region overwrite
        public override int GetLinkType()
        {
            int num = 4013;
            return num;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.E_Y500T;
        }
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null || passivityParamBases == null || relation == null || !initiativeParamBases.Any() || !passivityParamBases.Any())
            {
                return null;
            }

            // Initiative slot 0 is the reporting interval list; slots 2 and 3 are switches
            // compared with "1". Passive slots 0 and 1 are the interval lists narrowed below.
            ParamBase methodA = initiativeParamBases.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 0).ParamId);
            ParamBase methodB = initiativeParamBases.ToList().Find(x => x.Id == relation.InitiativeParamCollection.Find(e => e.Index == 2).ParamId);
            ParamBase methodC = initiativeParamBases.ToList().Find(x => x.Id == relation.InitiativeParamCollection.Find(e => e.Index == 3).ParamId);
            
            ParamBase methodE = passivityParamBases.FirstOrDefault(x => x.Id == relation.PassivityParamCollection.FirstOrDefault(y => y.Index == 0).ParamId);
            ParamBase methodF = passivityParamBases.FirstOrDefault(x => x.Id == relation.PassivityParamCollection.FirstOrDefault(y => y.Index == 1).ParamId);

            //最小汇报间隔的值根据数值大小排序
            var SortMinimumReportingInterval = methodA.CollectionRange.Values.OrderBy(x => x.Key).ToDictionary(o => o.Key, p => p.Value);

            var dependParamBaseList = new List<ParamBase> { methodA, methodE, methodF };

            var valueChangedEventArgs = args as ValueChangedArgs;
            // Seconds come from the displayed UiValue, while Value holds the range key.
            var methodAValue = GetTimeSpan(methodA.UiValue);
            if (methodB.Value.Equals(_select) || methodC.Value.Equals(_select))
            {
                methodF.Enable = true;

                //先根据从小到大排序
                var foreachMinRatioOrder = OrdeyByTime(SortMinimumReportingInterval, true);
                // The reporting list is ordered by seconds without the 5280-second entry; its
                // choice is reset to the shortest entry if it was 88 minutes, or if switch slot 2
                // or 3 caused the change and it now exceeds passive slot 1's interval.
                methodA.SetRange(foreachMinRatioOrder, true);
                //检测间隔取值范围要求：不等于值对88 且检测间隔重上报间隔值小
                if (methodAValue == SecondsEightyEight || (valueChangedEventArgs != null && valueChangedEventArgs.CurrentParamBase != null && (valueChangedEventArgs.CurrentParamBase.Id == relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 2).ParamId && methodAValue > GetTimeSpan(methodF.UiValue) || valueChangedEventArgs.CurrentParamBase.Id == relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 3).ParamId && methodAValue > GetTimeSpan(methodF.UiValue))))
                {
                    methodA.Value = foreachMinRatioOrder.Keys.First().ToString();
                    methodAValue = GetTimeSpan(methodA.UiValue);
                }
                // No cached base is passed, so passive slot 1 is filtered from its current range,
                // e.g. with 60 s selected, "30s", "1min", "5min" keep only "1min" and "5min".
                this.SetTimeInterval(methodF, methodAValue);
            }
            else
            {
                // Keys are strings, so Max picks the last key in text order and + 1 appends "1",
                // e.g. "5" gives "51"; the 88 entry, carrying the unit of that key's text, is
                // added only if the key is absent.
                var keys = SortMinimumReportingInterval.Keys.ToList();
                var m_key = keys.Max();
                var m_keys = m_key + 1;
                if (!SortMinimumReportingInterval.ContainsKey(m_keys))
                {
                    var unit = GetUnit(SortMinimumReportingInterval[m_key]);
                    var value = MinuteEightyEight + unit;
                    SortMinimumReportingInterval.Add(m_keys, value);
                }
                methodF.Enable = false;
                methodA.SetRange(this.OrdeyByTime(SortMinimumReportingInterval));
            }

            // The cache is refreshed when args is not a ValueChangedArgs or when initiative slot 1
            // triggered the call; other changes reuse the earlier snapshot.
            if (valueChangedEventArgs == null || (valueChangedEventArgs != null && valueChangedEventArgs.CurrentParamBase != null && valueChangedEventArgs.CurrentParamBase.Id == relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 1).ParamId))
            {
                 _timeInterval = methodE.CollectionRange.Values.OrderBy(x => x.Key).ToDictionary(o => o.Key, p => p.Value);
            }
            //检测间隔的值根据数值大小排序
            this.SetTimeInterval(methodE, methodAValue, _timeInterval);

            return dependParamBaseList;
        }
        #endregion overwrite

        // 手动取设计师提供默认的值
        private void SetTimeInterval(ParamBase timeIntervalPB, int minInterval, Dictionary<string, string> defaultTimeInterval = null)
        {
            // A null or empty default falls back to the parameter's current range sorted by key.
            Dictionary<string, string> timeInterval = null; 
            if (defaultTimeInterval == null || !defaultTimeInterval.Any())
            {
                //检测间隔的值根据数值大小排序
                timeInterval = timeIntervalPB.CollectionRange.Values.OrderBy(x => x.Key).ToDictionary(o => o.Key, p => p.Value);
            }
            else
            {
                timeInterval = defaultTimeInterval;
            }

            Dictionary<string, string> newTimeInterval = new Dictionary<string, string>();
            foreach (var pb in timeInterval)
            {
                if (GetTimeSpan(pb.Value) >= minInterval)
                {
                    newTimeInterval.Add(pb.Key, pb.Value);
                }
            }
            //重新设置跟随联动的上拉列表数值
            timeIntervalPB.SetRange(OrdeyByTime(newTimeInterval));

            // A value no longer offered is replaced by the first kept entry; if nothing is kept,
            // the old value stays.
            if (!newTimeInterval.ContainsKey(timeIntervalPB.Value) && newTimeInterval.Count > 0)
            {
                //选择列表中的第一个项
                timeIntervalPB.Value = newTimeInterval.FirstOrDefault().Key.ToString();
            }
        }

        private Dictionary<string, string> OrdeyByTime(Dictionary<string, string> times, bool EnableDetectionInterval = false)
        {
            // Pairs each key with its seconds and text, sorts by seconds and refills a new
            // dictionary in that order; with the flag set, entries worth 5280 seconds are left
            // out.
            List<Tuple<string, int, string>> nums = new List<Tuple<string, int, string>>();
            foreach (var item in times)
            {
                var newItem = new Tuple<string, int, string>(item.Key, GetTimeSpan(item.Value), item.Value);
                nums.Add(newItem);
            }
            var newTime = nums.OrderBy(x => x.Item2);

            {
                var sortMinimumReportingInterval = new Dictionary<string, string>();
                foreach (var valueTuple in newTime)
                {
                    if (EnableDetectionInterval && valueTuple.Item2 == SecondsEightyEight)
                    {
                        //最小汇报间隔已经是88了就不再送去枚举了
                    }
                    else
                    {
                        sortMinimumReportingInterval.Add(valueTuple.Item1, valueTuple.Item3);
                    }
                }
                return sortMinimumReportingInterval;
            }
        }
        
        private int GetTimeSpan(string time)
        {
            // Adds up each unit part found, e.g. "1min30s" gives 60 + 30 = 90; text with no known
            // unit gives 0.
            int sec = 0;
            foreach (var item in _timeSpan)
            {
                if (time.Contains(item.Key))
                {
                    GetTime(item.Key, item.Value, ref time, ref sec);
                }
            }
            return sec;
        }

        private void GetTime(string format, int interval, ref string time, ref int sec)
        {
            // The found unit is swapped for "h" so one split character serves every unit; the
            // number before it is scaled and the text after it becomes the remainder, e.g. "1.5小时"
            // gives 5400.
            time = time.Replace(format, "h");
            // 拿着这个字符切割
            var minStrings = time.Split('h');
            if (minStrings.Count() > 0)
            {
                time = minStrings[1];
                sec += (int)(double.Parse(minStrings[0]) * interval);
            }
        }

        private string GetUnit(string value)
        {
            string regexPartten = "\\d+";
            MatchCollection mc = Regex.Matches(value, regexPartten);
            string unit = string.Empty;
            if (mc != null && mc.Count > 0)
            {
                // The last digit run is taken as the number and that many characters are cut from
                // the front, e.g. "30min" gives "min"; all-digit or digit-free text gives an empty
                // unit.
                string numEndValue = mc[mc.Count - 1].Value;
                if (value.Length.Equals(numEndValue.Length))
                {
                    unit = string.Empty;
                }
                else
                {
                    unit = value.Remove(0, numEndValue.Length);
                }
            }
            return unit;
        }
    }
}
