/*
 * Extension helpers for ParamBase that pick a title by language, filter usable parameters, and
 * expand PBRanges text into a map from RAM values to UI values. GetPBRanges picks int, long or
 * double arithmetic from the runtime type of Max and passes the range strings to GetAllItems,
 * which parses each one through GetItemsByRangeString. A string is read either as a single pair by
 * GetStr or as a stepped range by GetRangeStr. IsOverRange rejects ranges of more than 20000
 * steps, and RangeParseInfo.GetRangeDic then builds the entries.
 */
using LanguageType = XMLStudio.DBService.DAL.Entities.LanguageType;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using WELRITO.Data.Language;
using WELRITO.ComplexRule;

namespace WELRITO.ParamControls
{
    public static class ParamBaseHelper
    {
        public static string GetUITitle(this ParamBase pb)
        { 
            // Any language other than CN falls back to the English alias.
            if (LanguageSetting.CurrentLanguage != LanguageType.CN)
                return pb.AliasEn;
            return pb.AliasCn;           
        }

        public static List<ParamBase> GetUsableParams(this List<ParamBase> paramBases)
        {
            var list = new List<ParamBase>();
            // Null or empty input gives a new empty list, not null.
            if (paramBases == null || !paramBases.Any())
                return list;

            list = paramBases.FindAll(x => x != null && x.Visiable);

            return list;
        }


        public static bool GetUseable(this ParamBase parambase)
        {
            bool result=false;
            // && binds tighter than ||, so Enable matters only in the ALL case. Dynamic and
            // CPS700Dynamic count as usable whatever Enable is, and CPS700 counts only while the
            // current CPS version is CPS700.
            if (parambase.Visible == (int)ParameterAvaible.ALL && parambase.Enable
                      || (LanguageSetting.CurrentCpsVersion == (int)CPSVersion.CPS700 && parambase.Visible == (int)ParameterAvaible.CPS700)
                      || parambase.Visible == (int)ParameterAvaible.Dynamic
                      || parambase.Visible == (int)ParameterAvaible.CPS700Dynamic)
            {
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Merges the entries of all range strings into one dictionary and stops at the first
        /// string that IsOverRange rejects. The caller then sees true through the ref flag and
        /// keeps only the entries from earlier strings.
        /// </summary>
        static Dictionary<IComparable, IComparable> GetAllItems<T>(List<string> rangeStrs, ref bool isOverrange) where T : IComparable, IFormattable, IConvertible, IComparable<T>
        {            
            var result = new Dictionary<IComparable, IComparable>();
            foreach (var str in rangeStrs)
            {
                try
                {
                    var items = GetItemsByRangeString<T>(str, ref isOverrange);
                    if (isOverrange)
                        break;
                    // A RAM key already added by an earlier string makes Add throw; the catch
                    // below logs it, so the rest of that string's entries are dropped.
                    items.ToList().ForEach(x =>
                    { result.Add(x.Key, x.Value); });
                }
                catch (Exception ex)
                {
                    // A string that fails to parse is written to the console and skipped, and the
                    // loop goes on with the next one.
                    Console.Write(ex.Message);
                }
            }

            return result;
        }

        public static Dictionary<IComparable, IComparable> GetPBRanges(this ParamBase paramBase, ref bool isOverrange)
        {
            // Max must be non-null because its runtime type picks the arithmetic. UInt32 is
            // handled as int, and any type other than int, uint, double or long gives an empty map
            // with the flag left unchanged.
            var type = paramBase.Max.GetType();
            var dict = new Dictionary<IComparable, IComparable>();

            if (paramBase.PBRanges == null)
                return dict;
            var strs = paramBase.PBRanges.Values.ToList();
            if (type == typeof(int) || type == typeof(UInt32))
            {
                dict = GetAllItems<int>(strs, ref isOverrange);
            } 
            else if (type == typeof(double))
            {
                dict = GetAllItems<double>(strs, ref isOverrange);
            }
            else if (type == typeof(Int64))
            {
                dict = GetAllItems<long>(strs, ref isOverrange);
            }

            return dict;
        }

        static Dictionary<IComparable, IComparable> GetItemsByRangeString<T>(string rangeStr, ref bool isOverrange)
            where T : IComparable, IFormattable, IConvertible, IComparable<T>
        {
            var result = new Dictionary<IComparable, IComparable>();
            RangeParseInfo info = null;
            // The "step" test ignores case and selects the stepped format; any other string is
            // read as a single pair.
            if (rangeStr.ToLower().Contains("step"))
            {
                info = GetRangeStr(rangeStr);
            }
            else
            {
                info = GetStr(rangeStr);
            }
            isOverrange = IsOverRange(info);
            if(!isOverrange)
                info.GetRangeDic<T>().ToList().ForEach(x => { result.Add(x.Key, x.Value); });
          
            return result;
        }

     

        static bool IsOverRange(RangeParseInfo info)
        {
            // A set Ram marks a single pair, which is never over range. GetStr always sets Ram,
            // even to an empty string when nothing matches, so only GetRangeStr results reach the
            // parsing below.
            if (info.Ram != null)
                return false;
            
            var ramMax=double.Parse(info.RamMax);
            var ramMin=double.Parse(info.RamMin);
            var uiMax = double.Parse(info.UIMax);
            var uiMin = double.Parse(info.UIMin);
            var stepRam = double.Parse(info.RamStep);
            // (uiMax - uiMin) / stepUI reduces to (ramMax - ramMin) / stepRam, the number of
            // steps: RAM [0,1000] with step 1 and UI [0,100] give a UI step of 0.1, and 100 / 0.1
            // = 1000. A step of 0 makes the ratio infinite when the UI span is positive, so that
            // range counts as over range.
            var stepUI = (uiMax - uiMin) / (ramMax - ramMin) * stepRam;
            if ((uiMax - uiMin) / stepUI > 20000)
                return true;
            return false; 
        }

        /// <summary>
        /// Reads the stepped format, for example "RAM:[0,10],UI:[0,100],Step:5", into RamMin,
        /// RamMax, UIMin, UIMax and RamStep. A pattern that fails to match gives empty group
        /// values, so its fields become empty strings and the later parsing throws.
        /// </summary>
        static RangeParseInfo GetRangeStr(string text)
        {
            var info = new RangeParseInfo();
            var ramMaxPattern = @"RAM:\[(?'min'[^,]+),(?'max'[^\]]+)\]";
            var uiMaxPattern = @"UI:\[(?'min'[^,]+),(?'max'[^\]]+)\]";
            var stepPattern = @"Step:(?'step'[^\]]+)";
            var ramReg = new Regex(ramMaxPattern);
            var uiReg = new Regex(uiMaxPattern);
            var stepReg = new Regex(stepPattern);
            var ramMatch = ramReg.Match(text);
            var uiMatch = uiReg.Match(text);
            var stepMatch = stepReg.Match(text);

            if (ramMatch != null && uiMatch != null && stepMatch != null)
            {
                info.RamMax = ramMatch.Groups["max"].Value;
                info.RamMin = ramMatch.Groups["min"].Value;
                info.UIMax = uiMatch.Groups["max"].Value;
                info.UIMin = uiMatch.Groups["min"].Value;
                info.RamStep = stepMatch.Groups["step"].Value;
            }

           

            return info;
        }

        /// <summary>
        /// Reads the single-pair format: RAM takes the text up to the first comma, and UI takes the
        /// text up to a closing bracket or the end, so "RAM:3,UI:abc" gives Ram "3" and UI "abc".
        /// </summary>
        static RangeParseInfo GetStr(string text)
        {
            var info= new RangeParseInfo();

            var ramPattern = @"RAM:(?'ram'[^\,]+)";
            var uiPattern = @"UI:(?'ui'[^\]]+)";

            var ramReg = new Regex(ramPattern);
            var uiReg = new Regex(uiPattern);

            var ramMatch = ramReg.Match(text);
            var uiMatch = uiReg.Match(text);

            if (ramMatch != null && uiMatch != null)
            {
                info.Ram = ramMatch.Groups["ram"].Value;
                info.UI = uiMatch.Groups["ui"].Value;
            }
            return info;
        }


      

    }


    /// <summary>
    /// Parsed form of one range string. Ram and UI serve single pairs, and the other five fields
    /// serve stepped ranges; all stay as text until GetRangeDic parses them for T.
    /// </summary>
    class RangeParseInfo
    {
        public string Ram { get; set; }
        public string UI { get; set; }

        public string RamMax { get; set; }
        public string RamMin { get; set; }
        public string UIMax { get; set; }
        public string UIMin { get; set; }
       
        public string RamStep { get; set; }

        public Dictionary<IComparable, IComparable> GetRangeDic<T>() where T : IComparable, IFormattable, IConvertible, IComparable<T>
        {
            var result = new Dictionary<IComparable, IComparable>();

            // Only int, long and the floating-point types are handled; any other T returns an
            // empty map.
            if (typeof(T) == typeof(int) || typeof(T) == typeof(Int32))
            {
                result = GetRangeDicInt();
            }
            else if (typeof(T) == typeof(Int64)||typeof(T)==typeof(long))
            {
                result = GetRangeDicLong();
            }
            else if (typeof(T) == typeof(double) || typeof(T) == typeof(float) || typeof(T) == typeof(decimal))
            {
                result = GetRangeDicDouble();

            }

            return result;
        }

        private Dictionary<IComparable, IComparable> GetRangeDicInt()
        {
            var dic = new Dictionary<IComparable, IComparable>();
            if (!string.IsNullOrEmpty(Ram))
            {
                // A single pair maps the parsed RAM value to the UI text itself, so map values can
                // be either strings or numbers.
                var value = Int32.Parse(Ram);
                dic.Add(value, UI);
                return dic;
            }
           
            
            var ramMax = Int32.Parse(RamMax);
            var ramMin = Int32.Parse(RamMin);
            var uiMax = Int32.Parse(UIMax);
            var uiMin = Int32.Parse(UIMin);
            var stepRam = Int32.Parse(RamStep);
            var stepUI = (uiMax - uiMin)/(ramMax - ramMin) * stepRam;
            var go = true;
            var startRam = ramMin;
            var startUI = uiMin;
            // Each pass adds the current point before stepping, and the loop stops once RAM passes
            // ramMax, so ramMax is included only when the span is a multiple of the step: RAM
            // [0,10], UI [0,100] and step 4 give 0 to 0, 4 to 40 and 8 to 80.
            while (go)
            {
                dic.Add(startRam, startUI);
                startRam = startRam + stepRam;
                // Each UI value is recomputed from ramMin instead of adding a step, so integer
                // truncation does not build up. The product is taken in long so it cannot overflow
                // int before the division.
                startUI = uiMin + (int)((long)(startRam - ramMin) * (uiMax - uiMin) / (ramMax - ramMin));
                if (startRam > ramMax)
                    go = false;
            }
            return dic;
        }

        private Dictionary<IComparable, IComparable> GetRangeDicLong()
        {
            var dic = new Dictionary<IComparable, IComparable>();

            if (!string.IsNullOrEmpty(Ram))
            {
                var value = long.Parse(Ram);
                dic.Add(value, UI);
                return dic;
            }

            var ramMax = long.Parse(RamMax);
            var ramMin = long.Parse(RamMin);
            var uiMax = long.Parse(UIMax);
            var uiMin = long.Parse(UIMin);
            var stepRam = long.Parse(RamStep);
            var stepUI = (uiMax - uiMin) / (ramMax - ramMin) * stepRam;
            var go = true;
            var startRam = ramMin;
            var startUI = uiMin;
            while (go)
            {
                dic.Add(startRam, startUI);
                startRam = startRam + stepRam;
                startUI = uiMin + (startRam - ramMin) * (uiMax - uiMin) / (ramMax - ramMin);
                if (startRam > ramMax)
                    go = false;
            }

            return dic;
        }

        private Dictionary<IComparable, IComparable> GetRangeDicDouble()
        {
            var dic = new Dictionary<IComparable, IComparable>();
            if (!string.IsNullOrEmpty(Ram))
            {
                var value = double.Parse(Ram);
                dic.Add(value, UI);
                return dic;
            }

            var ramMax = double.Parse(RamMax );
            var ramMin = double.Parse(RamMin );
            var uiMax = double.Parse(UIMax);
            var uiMin = double.Parse(UIMin);
            var stepRam = double.Parse( RamStep );
            var stepUI = (uiMax - uiMin) / (ramMax - ramMin) * stepRam;
            var go = true;
            var startRam = ramMin;
            var startUI = uiMin;
            while (go)
            {
                dic.Add(startRam, startUI);
                startRam = startRam + stepRam;
                // Unlike the integer versions, the double version adds stepUI on each pass instead
                // of recomputing from ramMin.
                startUI = startUI + stepUI;
                if (startRam > ramMax)
                    go = false;
            }

            return dic;
        }
    }


}
