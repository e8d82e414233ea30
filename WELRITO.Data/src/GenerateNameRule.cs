/*
 * Derives the next free sequence number for a name from the digits at the end of existing names,
 * read either from strings directly or, by reflection, from a named property of each item. Each
 * overload takes the highest trailing number found, compares it with a given or counted item
 * count, and steps one past the larger. The bounded overloads fall back to the lowest unused
 * number in [min, max] when that step goes past max.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using System.Text.RegularExpressions;
using System.Windows.Controls;

namespace WELRITO.Data
{
    public static class GenerateNameRule
    {
        /// <summary>
        /// The result is one past the larger of count and the highest suffix, and 1 when both are 0
        /// or the list is empty; e.g. names "A3" and "B7" with count 5 give 8.
        /// </summary>
        public static int GenerateNameIndex<T>(IList<T> collections, int count,string propertyName)
        {
            var max = 0;
            if (collections != null && collections.Count > 0)
            {
                var nameCount = (from d in collections.Cast<T>()
                                 let item = new { index = ExtractSeqIndexFrom(SetProperty(d, propertyName)) }
                                 select item.index).Max();
                max = count > nameCount ? count : nameCount;
            }

            return max == 0? 1 : max + 1;
        }

        /// <summary>
        /// Returns 0 for a null or empty list. Names "P1", "P2" and "P5" with count 3, min 1 and
        /// max 5 give a highest suffix of 5 and number 5. That steps to 6 because min is nonzero,
        /// and 6 exceeds max, so the gap search returns 3.
        /// </summary>
        public static int GenerateNameIndex(IList<string> collections, int count, string propertyName, int min,int max)
        {
            var number = 0;

            if (collections != null && collections.Count > 0)
            {
                var nameNumbers = from t in collections let number1 = new { index = ExtractSeqIndexFrom(t) } select number1.index;
                var maxNumber = nameNumbers.Any() == true ?  nameNumbers.Max() : 0;
                number = count > maxNumber ? count : maxNumber;

                // The step past the larger value happens only when count is nonzero and either min
                // is nonzero or the highest suffix is at least count; otherwise the larger value
                // itself is returned.
                if (count != 0)
                {
                    if (min != 0 || maxNumber >= count || count == 0)
                    {
                        number++;
                    }
                }

                if (number > max)
                {
                    number = GetNumber(nameNumbers.Distinct(), min, max);
                }
            }

            return number;
        }

        /// <summary>
        /// Same steps as the string overload, with each name read through the named property of the
        /// item.
        /// </summary>
        public static int GenerateNameIndex<T>(IList<T> collections, int count, string propertyName, int min, int max)
        {
            var number = 0;

            if (collections != null && collections.Count > 0)
            {
                var nameNumbers = from t in collections.Cast<T>()
                    let number1 = new {index = ExtractSeqIndexFrom(SetProperty(t, propertyName))}
                    select number1.index;
                var maxNumber = nameNumbers.Any() == true ? nameNumbers.Max() : 0;
                number = count > maxNumber ? count : maxNumber;

                if (count != 0)
                {
                    if (min != 0 || maxNumber >= count || count == 0)
                    {
                        number++;
                    }
                }

                if (number > max)
                {
                    number = GetNumber(nameNumbers.Distinct(), min, max);
                }
            }

            return number;
        }

        /// <summary>
        /// Scans from min to max in order and returns the first value absent from the existing
        /// numbers; when every value in the range is taken it returns 1.
        /// </summary>
        private static int GetNumber(IEnumerable<int> existNumber, int min, int max)
        {
            for (var i = min; i <= max; i++)
            {
                if (!existNumber.Contains(i))
                {
                    return i;
                }
            }

            return 1;
        }

        /// <summary>
        /// Here count is the number of items in the control's collection, so three items suffixed
        /// 1, 2 and 9 give 10; an empty or null collection gives 1.
        /// </summary>
        public static int GenerateNameIndex<T>(ItemCollection collections, string propertyName)
        {
            var max = 0;
            if (collections != null && collections.Count > 0)
            {
                var count = collections.Count;
                var nameCount = (from d in collections.Cast<T>()
                                 let item = new { index = ExtractSeqIndexFrom(SetProperty(d,propertyName))}
                                 select item.index).Max();
                max = count > nameCount ? count : nameCount;
            }

            return max + 1;
        }

        /// <summary>
        /// Reads the named public property by reflection and converts it with ToString, so the
        /// property must exist and hold a non-null value on every item.
        /// </summary>
        private static string SetProperty<T>(T t,string propertyName)
        {
            return t.GetType().GetProperty(propertyName).GetValue(t, null).ToString();
        }

        private static int ExtractSeqIndexFrom(string title)
        {
            var pattern = @"\d+$";//匹配字符串尾部
            // The pattern is anchored to the end, so at most one match exists: "Item12" yields 12
            // and "Item" yields 0. Digits too large for an int also leave 0 because TryParse
            // fails.
            var match = Regex.Matches(title, pattern).Cast<Match>().Select(mac => mac).LastOrDefault();
            var seqIndex = 0;
            if (match != null)
            {
                Int32.TryParse(match.Value, out seqIndex);
            }
            return seqIndex;
        }
    }
}
