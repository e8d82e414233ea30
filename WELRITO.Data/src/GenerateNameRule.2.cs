/*
 * Computes the next numeric suffix for names that end in digits, where 'Table001' counts as 1.
 * Each overload takes names either directly or from a named property read through reflection, and
 * extracts the trailing number with ExtractSeqIndexFrom. It then combines the largest number with
 * a count supplied by the caller. The unbounded overloads always return one more than that result.
 * The bounded ones may skip the increment and, when the result passes max, fall back to GetNumber
 * to reuse the lowest free number in range.
 */
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Controls;

namespace WELRITO.Data
{
    public static class GenerateNameRule
    {
        /// <summary>
        /// Returns the next sequence index for 'Table001' like pattern names.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="collections"></param>
        /// <param name="count"></param>
        /// <param name="propertyName"></param>
        /// <returns></returns>
        public static int GenerateNameIndex<T>(System.Collections.Generic.IList<T> collections, int count, string propertyName)
        {
            // Takes the larger of count and the highest suffix, then adds one; names 'Table001'
            // and 'Table004' with count 2 give 5. A null or empty list gives 1.
            int result = 0;

            if (collections != null && collections.Count > 0)
            {
                var indexRes = from t in collections.Cast<T>()
                               let tmp = new { t = t, index = ExtractSeqIndexFrom(SetProperty(t, propertyName)) }
                               select tmp;
                int maxSeqenceNumberInCollection = indexRes.Max(a => a.index);
                result = count > maxSeqenceNumberInCollection ? count : maxSeqenceNumberInCollection;
            }
            //always increase once, not care the count or other message.
            result = result + 1;

            return result;
        }

        public static int GenerateNameIndex(System.Collections.Generic.IList<string> collections, int count, string propertyName, int min, int max)
        {
            int result = 0;

            if (collections != null && collections.Count > 0)
            {
                // The query is deferred, so Any, Max and Distinct each run the regex over the list
                // again.
                var indexRes = from t in collections
                               select ExtractSeqIndexFrom(t);
                var maxSeqenceNumberInCollection =
                            indexRes.Any() ?
                            indexRes.Max()
                            : 0;

                // Worked case: names 'A1' and 'A3' with count 2, min 1 and max 3 give a highest
                // suffix of 3 and a result of 3. Because min is nonzero the result becomes 4,
                // which passes max, so GetNumber returns the unused 2. With count 0 there is no
                // increment, so 'T5' gives 5. With min 0 and a highest suffix below count, count
                // itself is returned. A null or empty list gives 0.
                result = count > maxSeqenceNumberInCollection ? count : maxSeqenceNumberInCollection;
                if (count != 0)
                {
                    if (min != 0 || maxSeqenceNumberInCollection >= count || count == 0)
                    {
                        result++;
                    }
                }
                if (result > max)
                {
                    var distinctIndex = indexRes.Distinct();
                    result = GetNumber(distinctIndex, min, max);
                }
            }

            return result;
        }

        public static int GenerateNameIndex<T>(System.Collections.Generic.IList<T> collections, int count, string propertyName, int min, int max)
        {
            // Same rules as the string overload, with each name read from the property named by
            // propertyName.
            int result = 0;

            if (collections != null && collections.Count > 0)
            {
                var indexRes = from t in collections.Cast<T>()
                               let tmp = new { t = t, index = ExtractSeqIndexFrom(SetProperty(t, propertyName)) }
                               select tmp.index;
                var maxSeqenceNumberInCollection =
                            indexRes.Any() ?
                            indexRes.Max()
                            : 0;

                result = count > maxSeqenceNumberInCollection ? count : maxSeqenceNumberInCollection;
                if (count != 0)
                {
                    if (min != 0 || maxSeqenceNumberInCollection >= count || count == 0)
                    {
                        result++;
                    }
                }
                if (result > max)
                {
                    var distinctIndex = indexRes.Distinct();
                    result = GetNumber(distinctIndex, min, max);
                }
            }

            return result;
        }

        /// <summary>
        /// Scans min through max and returns the first number not already used; if every number in
        /// range is taken it returns 1, so {1,2,3} with range 1 to 3 gives 1.
        /// </summary>
        private static int GetNumber(System.Collections.Generic.IEnumerable<int> existNumber, int min, int max)
        {
            for (int i = min; i <= max; i++)
            {
                if (!existNumber.Contains(i))
                {
                    return i;
                }
            }
            return 1;
        }

        public static int GenerateNameIndex<T>(ItemCollection collections, string propertyName)
        {
            // Same as the first overload, with the item count of the WPF ItemCollection used as
            // count.
            int result = 0;

            if (collections != null && collections.Count > 0)
            {
                int count = collections.Count;
                var indexRes = from t in collections.Cast<T>()
                               let tmp = new { t = t, index = ExtractSeqIndexFrom(SetProperty(t, propertyName)) }
                               select tmp;
                int maxSeqenceNumberInCollection = indexRes.Max(a => a.index);
                result = count > maxSeqenceNumberInCollection ? count : maxSeqenceNumberInCollection;
            }
            //always increase once, not care the count or other message.
            result = result + 1;
            return result;
        }

        // Get the value of the named property as text.
        private static string SetProperty<T>(T t, string propertyName)
        {
            // The property must exist on the runtime type and hold a non-null value, or this
            // throws.
            return t.GetType().GetProperty(propertyName).GetValue(t, null).ToString();
        }
        private static int ExtractSeqIndexFrom(string title)
        {
            // Matches the run of digits at the end of the name, so 'Table001' gives 1. A name with
            // no trailing digits gives 0, and so does a run too large for int, because TryParse
            // then fails.
            string pattern = @"\d+$";
            var matchResult = from Match mac in Regex.Matches(title, pattern)
                              select mac;

            Match record = matchResult.LastOrDefault();

            int result = 0;
            if (record != null)
            {
                int.TryParse(record.Value, out result);
            }

            return result;
        }
    }
}
