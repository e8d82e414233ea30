/*
 * Turns parameter range descriptions into ControlRange<T> lists for value controls.
 * GetControlRanges reads strings in two text forms: a mapped range with stored (RAM) and shown
 * (UI) bounds plus a step, or a single stored value paired with shown text. The ParamBase overload
 * feeds the values of PBRanges into the dictionary overload, and that overload parses exactly like
 * the string-list overload. GetIncreaseRange instead builds ranges from IncreaseRangeBase objects,
 * taking their bounds and increment without any scaling.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using WELRITO.Controls;
using WELRITO.Data.BusinessData;

namespace WELRITO.ParamControls
{
    public class ParamRangeHelper
    {
        /// <summary>
        /// Returns null for a null parameter, whereas the dictionary and list overloads return an
        /// empty list for null input.
        /// </summary>
        public static IEnumerable<ControlRange<T>> GetControlRanges<T>(ParamBase paramBase) where T : struct, IFormattable, IComparable<T>
        {
            if (paramBase == null)return null;
            return GetControlRanges<T>(paramBase.PBRanges);
        }
        /// <summary>
        /// Dictionary keys are ignored, and ranges come out in the dictionary's enumeration order
        /// of its values.
        /// </summary>
        public static IEnumerable<ControlRange<T>> GetControlRanges<T>(Dictionary<int, string> pbRanges) where T: struct, IFormattable, IComparable<T>
        {
            IEnumerable<string> ranges = null;
            if (pbRanges == null)
            {
                ranges = new List<string>();
            }
            else
            {
                ranges = pbRanges.Select(x=>x.Value);
            }
            // Values in this form may contain no comma, and the step runs up to the next ']' or
            // the end of the string. Neither pattern is anchored, so text before 'RAM:' is
            // allowed. A string that matches neither pattern is skipped without adding an entry.
            string regexString =
                @"RAM:\[(?'minRam'[^,]+),(?'maxRam'[^,]+)\],UI:\[(?'minUi'[^,]+),(?'maxUi'[^,]+)\],Step:(?'step'[^\]]+)";
            string regexIncreaseString =
               @"RAM:(?'ram'[^,]+),UI:(?'Ui'.*)";

            Regex regex = new Regex(regexString);
            Regex regexIncrease = new Regex(regexIncreaseString);
            var returnValue = new List<ControlRange<T>>();

            foreach (var range in ranges)
            {
                // The bracketed form is tried first, and only its first match is used.
                var matches = regex.Matches(range);
                if (matches != null && matches.Count > 0)
                {
                    Match match = matches.Cast<Match>().FirstOrDefault();
                    // Values are parsed by Convert.ChangeType using the current culture. A value
                    // that does not parse as T throws, which ends the whole call.
                    T minRam = (T) Convert.ChangeType(match.Groups["minRam"].Value, typeof (T));
                    // maxRam and minUi are dynamic so the step arithmetic below is resolved at run
                    // time, since arithmetic operators cannot be applied to a generic T. When the
                    // RAM bounds are equal, integer types throw on the division and floating types
                    // give infinity or NaN.
                    dynamic maxRam = (T) Convert.ChangeType(match.Groups["maxRam"].Value, typeof (T));
                    dynamic minUi = (T) Convert.ChangeType(match.Groups["minUi"].Value, typeof(T));
                    var maxUi = (T)Convert.ChangeType(match.Groups["maxUi"].Value, typeof(T));
                    var step = (T)Convert.ChangeType(match.Groups["step"].Value, typeof(T));

                    // Min and Max hold the shown bounds, not the stored ones.
                    var controlRange = new ControlRange<T>()
                    {
                        Min = minUi,
                        Max = maxUi
                    };
                    // The stored step is converted to shown units by scaling it by the shown span
                    // over the stored span. RAM [0,1000], UI [0,100], Step 10 gives a shown step
                    // of 1. Multiplying before dividing keeps an integer T from truncating the
                    // span ratio to zero.
                    controlRange.Step = step * (maxUi - minUi) / (maxRam - minRam);
                    returnValue.Add(controlRange);
                }
                else
                {
                    // Single-value form: 'RAM:5,UI:Off' gives Min and Max both 5, Value 'Off' and
                    // a default Step. The UI text may contain commas because its group takes the
                    // rest of the string.
                    matches = regexIncrease.Matches(range);
                    if (matches != null && matches.Count > 0)
                    {
                        ControlRange<T> controlRange = new ControlRange<T>();
                        Match match = matches.Cast<Match>().FirstOrDefault();
                        controlRange.Value = match.Groups["Ui"].Value;
                        T ram = (T) Convert.ChangeType(match.Groups["ram"].Value, typeof (T));
                        controlRange.Min = controlRange.Max = ram;
                        returnValue.Add(controlRange);
                    }
                }
            }
            return returnValue;
        }
        /// <summary>
        /// Same parsing as the dictionary overload, applied to the strings directly. The step is
        /// scaled by the shown span over the stored span in the same way.
        /// </summary>
        public static IEnumerable<ControlRange<T>> GetControlRanges<T>(IEnumerable<string> ranges) where T : struct, IFormattable, IComparable<T>
        {
            if (ranges==null)ranges=new List<string>();
            string regexString =
                @"RAM:\[(?'minRam'[^,]+),(?'maxRam'[^,]+)\],UI:\[(?'minUi'[^,]+),(?'maxUi'[^,]+)\],Step:(?'step'[^\]]+)";
            string regexIncreaseString =
               @"RAM:(?'ram'[^,]+),UI:(?'Ui'.*)";

            Regex regex = new Regex(regexString);
            Regex regexIncrease=new Regex(regexIncreaseString);
            var returnValue=new List<ControlRange<T>>();
           
            foreach (var range in ranges)
            {
                var matches = regex.Matches(range);
                if (matches != null && matches.Count > 0)
                {
                    Match match = match = matches.Cast<Match>().FirstOrDefault();
                    T minRam = (T) Convert.ChangeType(match.Groups["minRam"].Value, typeof (T));
                    dynamic maxRam = (T) Convert.ChangeType(match.Groups["maxRam"].Value, typeof (T));
                    dynamic minUi = (T)Convert.ChangeType(match.Groups["minUi"].Value, typeof(T));
                    var maxUi = (T)Convert.ChangeType(match.Groups["maxUi"].Value, typeof(T));
                    var step = (T)Convert.ChangeType(match.Groups["step"].Value, typeof(T));

                    var controlRange = new ControlRange<T>()
                    {
                        Min = minUi,
                        Max = maxUi
                    };
                    controlRange.Step = step * (maxUi - minUi) / (maxRam - minRam);
                    returnValue.Add(controlRange);
                }
                else
                {
                    matches = regexIncrease.Matches(range);
                    if (matches != null && matches.Count > 0)
                    {
                        ControlRange<T> controlRange = new ControlRange<T>();
                        Match match = matches.Cast<Match>().FirstOrDefault();
                        controlRange.Value = match.Groups["Ui"].Value;
                        T ram = (T) Convert.ChangeType(match.Groups["ram"].Value, typeof (T));
                        controlRange.Min = controlRange.Max = ram;
                        returnValue.Add(controlRange);
                    }
                }
            }
            return returnValue;
        }
        public static IEnumerable<ControlRange<T>> GetIncreaseRange<T>(ParamBase param) where T : struct, IFormattable, IComparable<T>
        {
            // Returns null when no increase data is set. The list overload, by contrast, returns
            // an empty list for null or empty input.
            if (param.IncreaseRangeDatas==null)return null;
            return GetIncreaseRange<T>(param.IncreaseRangeDatas.GetUIRanges());
        }
        /// <summary>
        /// Each IncreaseRangeBase becomes one range whose Min, Max and Step are converted to T as
        /// given. The step is therefore taken to be in shown units already, unlike the scaled step
        /// of the RAM form.
        /// </summary>
        public static IEnumerable<ControlRange<T>> GetIncreaseRange<T>(IEnumerable<IncreaseRangeBase> ranges) where T : struct, IFormattable, IComparable<T>
        {
            if (ranges==null||ranges.Count()==0)return new List<ControlRange<T>>();
            var returnValue=new List<ControlRange<T>>();
            foreach (var increaseRangeBase in ranges)
            {
                // Min and Max are converted from their string form, while Increase.Value is handed
                // to Convert.ChangeType as it is. A value that cannot convert to T throws.
                T minUi = (T) Convert.ChangeType(increaseRangeBase.Min.Value.ToString(), typeof (T));
                T maxUi = (T)Convert.ChangeType(increaseRangeBase.Max.Value.ToString(), typeof(T));
                T step = (T) Convert.ChangeType(increaseRangeBase.Increase.Value, typeof (T));
                ControlRange<T> controlRange = new ControlRange<T>()
                {
                    Min = minUi, Max = maxUi
                };
                controlRange.Step = step;
                returnValue.Add(controlRange);
            }
            return returnValue;
        }
    }
}
