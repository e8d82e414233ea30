/*
 * Fills one column of an already-built business table, row by row, from a configured value. The
 * column is found by its alias in the first destination row, and the same index is then used in
 * every row. The value is either one fixed value or a numbered sequence built by
 * CreateIncreaseValues, which uses GetTextValueHead and GetDoubleValue to split off and count up
 * the trailing number. When SourceMap is set, filling is handed over to it and the configured
 * values are not used.
 */
using WELRITO.BusinessData;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.FileDataDefine;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace WELRITO.FileDataConvertService
{
    public class AddRowParamMap : RowParamMapBase
    {
        /// <summary>
        /// 值填充方式
        /// </summary>
        public ValueAddType AddType { get; set; }

        /// <summary>
        /// 中文值
        /// </summary>
        public string ValueCn { get; set; }

        /// <summary>
        /// 英文值
        /// </summary>
        public string ValueEn { get; set; }

        /// <summary>
        /// 映射表格行属性
        /// </summary>
        /// <param name="fileData">文件数据</param>
        /// <param name="tableData">当前映射的文件数据</param>
        /// <param name="destTableInfo">业务数据中，对应的表格业务数据</param>
        public override void MapRowParamData(FileData fileData, TableData tableData, TableInformation destTableInfo)
        {
            // Nothing is written when either side is missing or has no rows.
            if (tableData == null
                || !tableData.Rows.Any()
                || destTableInfo == null
                || !destTableInfo.TableData.Any())
            {
                return;
            }

            // Source row i is paired with destination row i by position, so the row counts must
            // match or nothing is written.
            if (tableData.Rows.Count != destTableInfo.TableData.Count)
            {
                return;
            }

            string toFillValue = null;
            ParamInformation toFillParam = null;

            // The language picks both the alias and the value. For any other language, or an empty
            // alias, toFillParam stays null and the method returns below.
            if (fileData.LanguageType == LanguageType.Chinese
                && !string.IsNullOrEmpty(this.DestAliasCn))
            {
                toFillParam = destTableInfo.TableData.FirstOrDefault().ParamsData.FirstOrDefault(p => p.Name == this.DestAliasCn);
                toFillValue = this.ValueCn;
            }
            else if (LanguageType.English == fileData.LanguageType
                && !string.IsNullOrEmpty(this.DestAliasEn))
            {
                toFillParam = destTableInfo.TableData.FirstOrDefault().ParamsData.FirstOrDefault(p => p.Name == this.DestAliasEn);
                toFillValue = this.ValueEn;
            }

            if (toFillParam == null)
            {
                return;
            }

            // The index comes from the first row only and is reused for every row. This relies on
            // all destination rows having the same parameter order.
            int paramIndex = destTableInfo.TableData.FirstOrDefault().ParamsData.IndexOf(toFillParam);

            // SourceMap takes precedence: it receives the first row's parameter and the method
            // returns, so AddType, ValueCn and ValueEn are not used.
            if (this.SourceMap != null)
            {
                this.SourceMap.MapSourceParamData(fileData, toFillParam, destTableInfo);
                
                return;
            }

            List<string> increaseValues = null;

            if (ValueAddType.Increase == this.AddType && toFillValue != null)
            {
                increaseValues = CreateIncreaseValues(toFillValue, tableData.Rows.Count);
            }

            // An Increase fill whose language value is null produces no list, so nothing is
            // written.
            if (ValueAddType.Increase == this.AddType && increaseValues == null)
            {
                return;
            }
            
            for (int i = 0; i < tableData.Rows.Count; i++)
            {
                toFillParam = destTableInfo.TableData[i].ParamsData[paramIndex];
                if (ValueAddType.FixedValue == this.AddType)
                {
                    // Every row gets the same value, including null if the configured value is
                    // null.
                    toFillParam.Value = toFillValue;
                }
                else
                {
                    toFillParam.Value = increaseValues[i];
                }
            }
        }

        /// <summary>
        /// 组建增量值列表
        /// </summary>
        /// <param name="startValue">起始值</param>
        /// <param name="count">需要创建的长度</param>
        /// <returns>结果值列表（如果起始值为数值，则第一位对应起始值）</returns>
        private List<string> CreateIncreaseValues(string startValue, int count)
        {
            List<string> result = new List<string>();
            if (count <= 0)
            {
                return result;
            }

            // The start value is always the first item unchanged; only the following items are
            // derived from it.
            result.Add(startValue);

            if (count <= 1)
            {
                return result;
            }

            string textHead = GetTextValueHead(startValue);
            // Only the trailing digits are counted up; a value with no trailing digits counts from
            // 0. For "A007" and a count of 3, the head is "A", the number is 7 and the width is 3,
            // giving "A007", "A008", "A009". "Item" with a count of 3 gives "Item", "Item1",
            // "Item2".
            double intValue = GetDoubleValue(startValue.Remove(0, textHead.Length), 0);

            int paramCountLength = startValue.Length - textHead.Length;
            for (int i = 1; i < count; i++)
            {
                intValue++;
                string toPadText = intValue.ToString();
                // Padding only widens a number, it never cuts one. For "99" and a count of 2, the
                // result is "99", "100".
                if (toPadText.Length < paramCountLength)
                {
                    toPadText = intValue.ToString().PadLeft(paramCountLength, '0');
                }
                result.Add(textHead + toPadText);
            }

            return result;
        }

        /// <summary>
        /// 获取字符串中的数字值前的字符串
        /// </summary>
        /// <param name="value">待处理字符串</param>
        /// <returns>字符串中的数字值前的字符串</returns>
        private string GetTextValueHead(string value)
        {
            string pattern = @"\d+$";
            MatchCollection mc = Regex.Matches(value, pattern);
            string result = string.Empty;

            if (mc == null || mc.Count <= 0)
            {
                result = value;
            }
            else
            {
                // The pattern is anchored at the end, so the last match is the run of trailing
                // digits.
                string intStringValue = mc[mc.Count - 1].Value;

                // 超过int最大位数不处理
                if (intStringValue.Length > 10)
                {
                    // With more than 10 trailing digits, only the last 10 are treated as the
                    // number and the rest stay in the head. For "X123456789012" the head is "X12".
                    intStringValue = intStringValue.Remove(10);
                }

                if (value.Length.Equals(intStringValue.Length))
                {
                    result = string.Empty;
                }
                else
                {
                    result = value.Remove(value.Length - intStringValue.Length);
                }
            }

            return result;
        }

        /// <summary>
        /// 转换获取double值
        /// </summary>
        /// <param name="value">待转换的值</param>
        /// <param name="defaultValue">转化失败情况下的默认值</param>
        /// <returns>转换后的值</returns>
        private double GetDoubleValue(object value, double defaultValue)
        {
            if (value == null || string.IsNullOrWhiteSpace(value.ToString()))
            {
                return defaultValue;
            }

            double result = defaultValue;
            // When parsing fails, TryParse sets result to 0, so the default value only applies to
            // null or blank input.
            double.TryParse(value.ToString(), out result);

            return result;
        }
    }
}
