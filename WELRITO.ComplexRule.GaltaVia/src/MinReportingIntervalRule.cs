/*
 * Ties a controller's telemetering interval to two dependent interval parameters, cycle
 * interpolation and cycle time interval, whose options are filtered to durations no shorter than
 * the telemetering interval. Interval texts such as "1小时30分" or "5min" are turned into seconds by
 * GetTimeSpan and sorted by OrdeyByTime. When initiative parameter index 2 or 3 holds "1", the
 * 88-minute telemetering option is withheld and the cycle time interval parameter is enabled.
 * Otherwise an 88-minute option is appended and that parameter is disabled. Fields cache full
 * option lists between calls, so filtering can start again from every option.
 */
using WELRITO.Config;
using WELRITO.Data.BusinessData;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using CommonBase.BaseDefine;
namespace WELRITO.ComplexRule
{
    public class MinReportingIntervalRule : ComlpexRuleBase
    {
        const int DefaultValue = 0;
        /// <summary>
        /// Full option list of the cycle interpolation parameter, kept across calls.
        /// SetTimeInterval narrows the parameter's range, and this copy lets a shorter minimum
        /// bring back options that were dropped earlier.
        /// </summary>
        Dictionary<string, string> _timeInterval;
        /// <summary>
        /// Full option list of the cycle time interval parameter, captured on the first call and
        /// again on any call without ValueChangedArgs.
        /// </summary>
        Dictionary<string, string> _cycleTimeInterval;
        Dictionary<string,int> _timeSpan = new Dictionary<string,int>();
        const string _select = "1";
        /// <summary>
        /// 88 minutes in seconds (88 × 60 = 5280).
        /// </summary>
        const int SecondsEightyEight=5280;
        const string MinuteEightyEight = "88";

        /// <summary>
        /// GetTimeSpan visits these units in the order added here, larger units first. "1h30min"
        /// therefore takes 3600 from "h", then 1800 from "min", for 5400. If "min" came first, the
        /// text would become "1h30h" and parse wrongly.
        /// </summary>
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

        public override int GetLinkType()
        {
            return 4013;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.Controller;
        }
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args,TemplateBase template = null)
        {
            // Returns null and changes nothing when a collection or the relation is missing or
            // empty.
            if (initiativeParamBases == null || passivityParamBases == null || relation == null || !initiativeParamBases.Any() || !passivityParamBases.Any())
                return null;

            // Parameters are found by Index in the relation: initiative 0 is the telemetering
            // interval, and 2 and 3 are compared with "1". Passive 0 is cycle interpolation and 1
            // is cycle time interval.
            ParamBase telemeteringIntervalPBInitiative = initiativeParamBases.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 0).ParamId);
            ParamBase detectionIntervalPBInitiative = initiativeParamBases.ToList().Find(x => x.Id == relation.InitiativeParamCollection.Find(e => e.Index == 2).ParamId);
            ParamBase enableDetectionIntervalParamBase = initiativeParamBases.ToList().Find(x => x.Id == relation.InitiativeParamCollection.Find(e => e.Index == 3).ParamId);
            ParamBase cycleInterpolationParamBase = passivityParamBases.FirstOrDefault(x => x.Id == relation.PassivityParamCollection.FirstOrDefault(y => y.Index == 0).ParamId);
            ParamBase CycleTimeIntervalParamBase = passivityParamBases.FirstOrDefault(x => x.Id == relation.PassivityParamCollection.FirstOrDefault(y => y.Index == 1).ParamId);

            // Keys are ordered as strings, not numbers.
            Dictionary<string, string> telemeteringInterval = telemeteringIntervalPBInitiative.CollectionRange.Values.OrderBy(x => x.Key).ToDictionary(o => o.Key, p => p.Value);
            ICollection<ParamBase> results = new List<ParamBase>() { telemeteringIntervalPBInitiative, cycleInterpolationParamBase, CycleTimeIntervalParamBase };

            ValueChangedArgs args1 = args as ValueChangedArgs;

            // Text with no known unit yields 0, so nothing is filtered out later.
            int minInterval = GetTimeSpan(telemeteringIntervalPBInitiative.UiValue);

            if (detectionIntervalPBInitiative.Value.Equals(_select) || enableDetectionIntervalParamBase.Value.Equals(_select))
            {
                CycleTimeIntervalParamBase.Enable = true;
                // Passing true drops any option lasting 5280 s, so 88 minutes can't be offered in
                // this branch.
                Dictionary<string, string> defaultTemeteringInterval = OrdeyByTime(telemeteringInterval, true);
                telemeteringIntervalPBInitiative.SetRange(defaultTemeteringInterval, true);
                // Resets telemetering when it is 88 minutes, which was just withheld, or when
                // parameter index 2 or 3 just changed and telemetering exceeds the current cycle
                // time interval.
                if (
                    (minInterval == SecondsEightyEight)
                     || (args1 != null && args1.CurrentParamBase != null && args1.CurrentParamBase.Id == relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 2).ParamId && minInterval > GetTimeSpan(CycleTimeIntervalParamBase.UiValue))
                     || (args1 != null && args1.CurrentParamBase != null && args1.CurrentParamBase.Id == relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 3).ParamId && minInterval > GetTimeSpan(CycleTimeIntervalParamBase.UiValue))
                   )
                {
                     var unit = defaultTemeteringInterval[defaultTemeteringInterval.Keys.First()];
                     // The first key of the duration-sorted map is the shortest interval, and
                     // minInterval follows the new UiValue.
                     telemeteringIntervalPBInitiative.Value = defaultTemeteringInterval.Keys.First().ToString();
                     minInterval = GetTimeSpan(telemeteringIntervalPBInitiative.UiValue);
                    
                }
                if (_cycleTimeInterval == null || args1 == null)
                {
                    _cycleTimeInterval = CycleTimeIntervalParamBase.CollectionRange.Values.OrderBy(x => x.Key).ToDictionary(o => o.Key, p => p.Value);
                }
                SetTimeInterval(CycleTimeIntervalParamBase, minInterval, _cycleTimeInterval);
            }
            else
            {
                // Max is a string comparison, and `max + 1.ToString()` concatenates, so max "5"
                // gives newKey "51", not "6".
                var max = telemeteringInterval.Keys.ToList().Max();
                var newKey = max + 1.ToString();
                // The 88 option is added only if that key is free and no option already lasts 5280
                // s, so repeated calls add it once.
                if (!telemeteringInterval.ContainsKey(newKey) && !telemeteringInterval.Values.Any(v => GetTimeSpan(v) == SecondsEightyEight))
                {
                    // The unit comes from the max-key option. For example, "60min" gives "min" and
                    // the value "88min", which parses back to 5280 s.
                    var unit = GetUnit(telemeteringInterval[max]);
                    var value = MinuteEightyEight + unit;
                    telemeteringInterval.Add(newKey, value);
                }
                CycleTimeIntervalParamBase.Enable = false;

                telemeteringIntervalPBInitiative.SetRange(OrdeyByTime(telemeteringInterval), true);
            }
            // Refreshes the cache without ValueChangedArgs or when initiative index 1 triggered
            // the change. While the cache is still null, SetTimeInterval reads the parameter's
            // current range instead.
            if (args1 == null || (args1 != null && args1.CurrentParamBase != null && args1.CurrentParamBase.Id == relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 1).ParamId))
            {
                _timeInterval = cycleInterpolationParamBase.CollectionRange.Values.OrderBy(x => x.Key).ToDictionary(o => o.Key, p => p.Value);
            }
            SetTimeInterval(cycleInterpolationParamBase, minInterval,_timeInterval);
            
            return results;
        }

        /// <summary>
        /// Filters the source list (the cache, or the parameter's own range when the cache is null
        /// or empty) to entries of at least minInterval seconds. It then installs them sorted by
        /// duration. For example, 300 with "30s", "5min", "10min" keeps "5min" and "10min".
        /// </summary>
        private void SetTimeInterval(ParamBase timeIntervalPB, int minInterval, Dictionary<string,string> defaultTimeInterval=null)
        {
            Dictionary<string, string> timeInterval = null;

            if (defaultTimeInterval == null || !defaultTimeInterval.Any())
            {
                timeInterval = timeIntervalPB.CollectionRange.Values.OrderBy(x => x.Key).ToDictionary(o => o.Key, p => p.Value);
            }
            else
            {
                timeInterval = defaultTimeInterval;
            }
            Dictionary<string, string> filterdTimeInterval2 = new Dictionary<string, string>();
            foreach (var p in timeInterval)
            {
                if (GetTimeSpan(p.Value) >= minInterval)
                {
                    filterdTimeInterval2.Add(p.Key, p.Value);
                }
            }

            timeIntervalPB.SetRange(OrdeyByTime(filterdTimeInterval2), true);

            // A value no longer offered is replaced by the first kept entry in source key order,
            // which is not necessarily the shortest. When nothing is kept, the value stays
            // unchanged.
            if (!filterdTimeInterval2.ContainsKey(timeIntervalPB.Value) && filterdTimeInterval2.Count > 0)
            {
                timeIntervalPB.Value = filterdTimeInterval2.FirstOrDefault().Key.ToString();
            }
        }

        /// <summary>
        /// OrderBy is stable, so equal durations keep their input order. The flag skips entries
        /// lasting 5280 s.
        /// </summary>
        private Dictionary<string, string> OrdeyByTime(Dictionary<string, string> times, bool EnableDetectionInterval=false)
        {

            List<Tuple<string, int, string>> timespans = new List<Tuple<string, int, string>>();
            foreach (var value in times)
            {
                Tuple<string, int, string> tuple = new Tuple<string, int, string>(value.Key, GetTimeSpan(value.Value), value.Value);
                timespans.Add(tuple);
            }

            var temp = timespans.OrderBy(x => x.Item2);

            Dictionary<string, string> result = new Dictionary<string, string>();
            foreach (var t in temp)
            {
                if ((EnableDetectionInterval) && (t.Item2 == SecondsEightyEight))
                    continue;
                else
                    result.Add(t.Item1, t.Item3);
            }

            return result;

        }

        /// <summary>
        /// Sums number × unit seconds for each unit found, so "1小时30分" gives 3600 + 1800 = 5400. It
        /// returns 0 when no unit matches.
        /// </summary>
        private int GetTimeSpan(string time)
        {
            int sec = DefaultValue;
            foreach (var pair in _timeSpan)
            {
                if (time.Contains(pair.Key))
                {
                    GetTime(pair.Key, pair.Value, ref time, ref sec);
                }
            }
            return sec;

        }

        /// <summary>
        /// Replaces the unit with "h" and splits on it. The part before is the number, and the part
        /// after becomes the text still to parse. For example, "5min" becomes "5h", adds 300 and
        /// leaves "", so the later "m" finds nothing. The number is parsed as a double and
        /// truncated after scaling.
        /// </summary>
        private void GetTime(string format, int interval, ref string time, ref int sec)
        {
            time = time.Replace(format, "h");
            var temp = time.Split('h');
            if (temp.Count() > 0)
            {
                time = temp[1];
                sec = sec + (int)(double.Parse((temp[0] as string))*interval);
            }

        }

        /// <summary>
        /// Takes the last run of digits and removes that many characters from the start of the
        /// value, so "60min" gives "min". All digits, or no digits at all, gives an empty unit.
        /// </summary>
        private string GetUnit(string value)
        {
            var matchpattern = "\\d+";
            var temp=Regex.Matches(value, matchpattern);
            string unit=string.Empty;
            if (temp!=null && temp.Count > 0)
            {
                var number = temp[temp.Count-1].Value;
                if (value.Length.Equals(number.Length))
                {
                    unit=string.Empty;

                }
                else
                {
                    unit = value.Remove(0, number.Length);
                }
                
            }
            return unit;
 
        }

    }
}
