/*
 * Splits text parameter values into a prefix and a trailing number, parses loosely typed values as
 * doubles, and checks whether a candidate table row duplicates an existing row.
 * RowRepeatDataBase.GetRepeatRowDataIds drives the row check. It gathers every parameter id named
 * in the unique-item groups and uses GetUsedValues to collect each id's values from the table rows
 * in row order. It then reads the candidate row's values for the same ids and calls
 * HaveRepeatRowData once per group. A group is reported by its first id when some existing row
 * matches the candidate on every id of that group.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using WELRITO.Data.BusinessData;

namespace WELRITO.TableAddHandle
{
    class CommomHelper
    {
        /// <summary>
        /// Returns the part of value before its trailing digit run. A value with no trailing digits
        /// comes back whole, and an all-digit value gives an empty head. At most the last 10
        /// characters count as the number, so "AB123456789012" gives the head "AB12".
        /// </summary>
        internal static string GetTextValueHead(string value)
        {
            string pattern = @"\d+$";
            MatchCollection m = Regex.Matches(value, pattern);
            string strHead = string.Empty;
            if (m == null || m.Count <= 0)
            {
                strHead = value;
                return strHead;
            }

            string strNum = string.Empty;
            strNum = m[m.Count - 1].Value;

            if (strNum.Length > 10)//限制超过10位直接算字符串
            {
                strNum = strNum.Remove(10);//值是数值类型。
            }

            if (value.Length.Equals(strNum.Length))
            {
                strHead = string.Empty;
            }
            else
            {
                strHead = value.Remove(value.Length - strNum.Length);
            }

            return strHead;
        }

        /// <summary>
        /// 将对象转换为double类型。
        /// </summary>
        /// <remark>
        /// 无法转像时返回默认值。
        /// </remark>
        internal static double GetDoubleValue(object value, double defaultValue)
        {
            // Null or whitespace input returns defaultValue before any parsing is tried.
            if (value == null || string.IsNullOrWhiteSpace(value.ToString()))
            {
                return defaultValue;
            }

            double doubleValue = defaultValue;
            double.TryParse(value.ToString(), out doubleValue);
            return doubleValue;
        }

        /// <summary>
        /// Maps each requested id to the prefix of its value in the table's data template, for
        /// example "CH" for "CH12". An id is kept only when its parameter exists there, is of ASCII
        /// string or BCD type, and has a non-empty prefix.
        /// </summary>
        internal static Dictionary<int, string> GetParamsHead(TableParam table, ICollection<int> ids)
        {
            Dictionary<int, string> dic = new Dictionary<int, string>();

            foreach (int id in ids)
            {
                ParamBase param = table.DataTemplate.GetParamByParamId(id);
                if (param == null)
                {
                    continue;
                }

                if (DBService.Common.EnumsDefine.DataUnitType.AsciiString != param.ParamDataUnitType
                   && DBService.Common.EnumsDefine.DataUnitType.BCD != param.ParamDataUnitType)
                {
                    continue;
                }

                string headStr = CommomHelper.GetTextValueHead(param.Value);
                if (!string.IsNullOrEmpty(headStr))
                {
                    dic.Add(id, headStr);
                }
            }
            return dic;
        }

        /// <summary>
        /// 获取表格已经被使用的值。
        /// </summary>
        internal static Dictionary<int, List<string>> GetUsedValues(TableParam table, HashSet<int> ids)
        {
            Dictionary<int, List<string>> usedValues = new Dictionary<int, List<string>>();
            // An empty id set returns an empty map before any row is visited.
            if (!ids.Any())
            {
                return usedValues;
            }

            // Rows are walked in table order, so each id's list holds its values in that order. A
            // row without the parameter adds nothing to that id's list.
            foreach (RowItemParam row in table.RowParams)
            {
                foreach (int id in ids)
                {
                    ParamBase param = row.GetParamByParamId(id);
                    if (param == null)
                    {
                        continue;
                    }

                    if (!usedValues.ContainsKey(id))
                    {
                        usedValues.Add(id, new List<string>());
                    }
                    usedValues[id].Add(param.Value);
                }
            }

            return usedValues;
        }

    }

    /// <summary>
    /// Base duplicate-row detector. GetRepeatRowDataIds is virtual so a subclass can replace the
    /// comparison for its own block.
    /// </summary>
    class RowRepeatDataBase : IRowRepeatData
    {
        /// <summary>
        /// 比较根据区分条件，区分项目是否有重复的行数据。
        /// </summary>
        /// <param name="usedValues">根据代表行的区分项生成的codelist</param>
        /// <param name="valueDic">代表行的codelist</param>
        /// <returns></returns>
        public bool HaveRepeatRowData(
            Dictionary<int, List<string>> usedValues,
            Dictionary<int, string> valueDic,
            List<int> uniqueItem)
        {
            // Any null or empty input means no repeat is reported.
            if (usedValues == null || !usedValues.Any())
            {
                return false;
            }
            if (valueDic == null || !valueDic.Any())
            {
                return false;
            }

            if (uniqueItem == null || !uniqueItem.Any())
            {
                return false;
            }

            // The number of existing rows compared is the length of the first id's list in
            // usedValues. Each i picks the i-th collected value for every id of the group.
            int index = usedValues.FirstOrDefault().Value.Count;
            for (int i = 0; i < index; i++)
            {
                List<int> repeats = new List<int>();
                bool bIdMissing = false;
                foreach (int keyId in uniqueItem)
                {
                    // If any id of the group lacks either collected values or a candidate value,
                    // the whole comparison stops and returns false.
                    if (!usedValues.ContainsKey(keyId)
                        || !valueDic.ContainsKey(keyId))
                    {
                        bIdMissing = true;
                        break;
                    }

                    // An id counts as matching only when the stored and candidate values are equal
                    // and non-empty, so two blank values never make a row a repeat.
                    if ((usedValues[keyId][i] == valueDic[keyId])
                        && !string.IsNullOrEmpty(usedValues[keyId][i])
                        && !repeats.Contains(keyId))
                    {
                        repeats.Add(keyId);
                    }
                    else
                    {
                        continue;
                    }
                }

                if (bIdMissing)
                {
                    break;
                }

                // A row repeats the candidate only when every id of the group matched. Example:
                // for group {73, 116}, an existing row has 73="10" and 116="5", and the candidate
                // has 73="10" and 116="6". Only 73 matches, so the next row is tried.
                if (repeats.Any() && !uniqueItem.Any(p => !repeats.Contains(p)))
                {
                    return true;
                }

            }
            return false;
        }

        /// <summary>
        /// MPTGroupCallRowRepeat sets this to 724 in its constructor.
        /// </summary>
        public virtual int BlockId { get; set; }

        public RowRepeatDataBase()
        {

        }

        /// <summary>
        /// Returns the first id of each unique-item group for which an existing row of table
        /// matches row. The list is empty when the table is null or has no rows, when row belongs
        /// to a different block than the table, or when there are no groups.
        /// </summary>
        public virtual List<int> GetRepeatRowDataIds(TableParam table,
            RowItemParam row, List<List<int>> uniqueItems,
            ref string meg, ref bool IsContinue)
        {
            List<int> repeatedRowIds = new List<int>();
            if (table == null || !table.RowParams.Any())
            {
                return repeatedRowIds;
            }

            if (table.BlockID != row.BlockID)
            {
                return repeatedRowIds;
            }

            if (!uniqueItems.Any())
            {
                return repeatedRowIds;
            }
            // Ids shared between groups are collected once, so each id's values are gathered a
            // single time for all groups.
            var allIds = uniqueItems.SelectMany(p => p);
            HashSet<int> ids = new HashSet<int>();
            allIds.ToList().ForEach(p =>
            {
                if (!ids.Contains(p))
                {
                    ids.Add(p);
                }
            });

            Dictionary<int, List<string>> usedValues = CommomHelper.GetUsedValues(table, ids);

            // Holds the candidate's value for every id the row has. An id missing from the row is
            // left out, which makes HaveRepeatRowData return false for any group that uses it.
            Dictionary<int, string> valueDic = new Dictionary<int, string>();
            //取值不同的项目数量
            foreach (int i in ids)
            {
                ParamBase param = row.GetParamByParamId(i);
                if (param == null)
                {
                    continue;
                }

                if (valueDic.ContainsKey(i))
                {
                    continue;
                }
                valueDic.Add(i, param.Value);
            }

            // Groups are tested independently, so several group ids can be returned for one
            // candidate.
            foreach (List<int> uniqueItem in uniqueItems)
            {
                if (HaveRepeatRowData(usedValues, valueDic, uniqueItem))
                {
                    repeatedRowIds.Add(uniqueItem.FirstOrDefault());
                }
            }
            return repeatedRowIds;
        }


    }
}
