/*
 * Fills one destination column across every row of a converted table, either with one fixed value
 * or with values counting up from a start value. MapRowParamData picks the alias and value for the
 * file's language, finds the column's position in the first destination row, and writes that
 * position in each row; a set SourceMap takes over instead. CreateIncreaseValues splits the start
 * value into a text head and numeric tail with GetTextValueHead, then counts the tail up.
 */
using System.Collections.Generic;
using System.Linq;
using WELRITO.BusinessData;
using WELRITO.FileDataDefine;
namespace WELRITO.FileDataConvertService
{
    public class AddRowParamMap : RowParamMapBase
    {
        public ValueAddType AddType { get; set; }
        public string ValueCn { get; set; }
        public string ValueEn { get; set; }

        public override void MapRowParamData(FileData fileData, TableData tableData, TableInformation destTableInfo)
        {
            // Nothing is written unless both tables exist and have rows, and the row counts must
            // match because source row i drives destination row i.
            if (tableData == null || !tableData.Rows.Any() || destTableInfo == null || !destTableInfo.TableData.Any())
            {
                return;
            }

            if (tableData.Rows.Count != destTableInfo.TableData.Count)
            {
                return;
            }

            string value = null;
            ParamInformation param = null;
            if (fileData.LanguageType == LanguageType.Chinese && !string.IsNullOrEmpty(DestAliasCn))
            {
                // The column is looked up by name in the first destination row only; its index is
                // reused for every row, so all rows must list params in the same order.
                param = destTableInfo.TableData.FirstOrDefault().ParamsData.FirstOrDefault(p => p.Name == DestAliasCn);
                value = ValueCn;
            }
            else if (LanguageType.English == fileData.LanguageType && !string.IsNullOrEmpty(DestAliasEn))
            {
                param = destTableInfo.TableData.FirstOrDefault().ParamsData.FirstOrDefault(p => p.Name == DestAliasEn);
                value = ValueEn;
            }

            if (param == null)
            {
                return;
            }

            int index = destTableInfo.TableData.FirstOrDefault().ParamsData.IndexOf(param);
            if (SourceMap != null)
            {
                // A set SourceMap takes precedence, and the fixed or increasing value is never
                // written in that case.
                SourceMap.MapSourceParamData(fileData, param, destTableInfo);
                return;
            }

            List<string> values = null;
            if (ValueAddType.IncreaseValue == AddType)
            {
                values = CreateIncreaseValues(value, tableData.Rows.Count);
            }

            // A null list here means a null start value with more than one row, so the whole map
            // is skipped.
            if (ValueAddType.IncreaseValue == AddType && values == null)
            {
                return;
            }

            for (int i = 0; i < tableData.Rows.Count; i++)
            {
                param = destTableInfo.TableData[i].ParamsData[index];
                if (ValueAddType.FixedValue == AddType)
                {
                    param.Value = value;
                }
                else
                {
                    param.Value = values[i];
                }
            }
        }

        private List<string> CreateIncreaseValues(string startValue, int count)
        {
            List<string> values = new List<string>();
            if (count <= 0)
            {
                return values;
            }

            // The start value itself is always the first entry, even when it is null and only one
            // value is needed.
            values.Add(startValue);
            if (count <= 1)
            {
                return values;
            }

            if (startValue == null)
            {
                return null;
            }

            string valueHead = GetTextValueHead(startValue);
            double value = GetDoubleValue(startValue.Remove(0, valueHead.Length), 0);

            int valueLength = startValue.Length - valueHead.Length;
            // Example: start "A009" with count 3 gives head "A", number 9 and width 3, producing
            // "A009", "A010", "A011"; a start with no trailing digits such as "X" gives "X", "X1",
            // "X2" because the empty tail parses to 0.
            for (int i = 1; i < count; i++)
            {
                value++;
                string addValue = value.ToString();
                if (addValue.Length < valueLength)
                {
                    // Zero padding keeps the original digit width, while a wider number, such as
                    // 10 after "A9", is kept as is.
                    addValue = value.ToString().PadLeft(valueLength, '0');
                }

                values.Add(valueHead + addValue);
            }

            return values;
        }

        private string GetTextValueHead(string value)
        {
            string reg = @"\d+$";
            System.Text.RegularExpressions.MatchCollection matches = System.Text.RegularExpressions.Regex.Matches(value, reg);
            string reslut = string.Empty;
            if (matches == null || matches.Count <= 0)
            {
                reslut = value;
            }
            else
            {
                // Example: "AB123456789012" ends in 12 digits, which are cut to a length of 10, so
                // the head becomes "AB12" and only the last ten characters are counted.
                string lastMatch = matches[matches.Count - 1].Value;
                if (lastMatch.Length > 10)
                {
                    lastMatch = lastMatch.Remove(10);
                }

                if (value.Length.Equals(lastMatch.Length))
                {
                    reslut = string.Empty;
                }
                else
                {
                    reslut = value.Remove(value.Length - lastMatch.Length);
                }
            }

            return reslut;
        }

        private double GetDoubleValue(object value, double defaultValue)
        {
            // Null, blank or unparsable text yields 0 here, because TryParse sets result to 0 on
            // failure, which equals the default the caller passes.
            if (value == null || string.IsNullOrWhiteSpace(value.ToString()))
            {
                return defaultValue;
            }

            double result = defaultValue;
            double.TryParse(value.ToString(), out result);

            return result;
        }
    }
}
