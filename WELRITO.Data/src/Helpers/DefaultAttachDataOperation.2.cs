/*
 * Chooses a value for a parameter being added to a 2D table so that it does not repeat a value the
 * same parameter already holds in the table's rows. GetUsedValues collects those values by
 * matching the parameter Id in each row's attached data. availableValue then chooses a strategy.
 * Integer or empty values take the lowest free number, drawn from the increase ranges in order
 * when any exist, or else counted up from 0. Other text gets a numeric suffix appended. The used
 * set is rebuilt on every lookup, so each result reflects the table at the time of the call.
 */
using WELRITO.Data.BusinessData;
using System.Collections.Generic;
using System.Linq;

namespace WELRITO.Data.Helpers
{
    /// <summary>
    /// 附属数据 -- 缺省操作类
    /// 
    /// 但如果是使用树上的加参数功能，则会自动去取已用的值，过滤掉
    /// </summary>
    public class DefaultAttachDataOperation
    {
        #region internal

        /// <summary>
        /// 获取指定附属数据下已存在的数据
        /// </summary>
        /// <param name="table2D"></param>
        /// <param name="pb"></param>
        /// <returns></returns>
        internal static HashSet<string> GetUsedValues(Table2dParam table2D, ParamBase pb)
        {
            HashSet<string> result = new HashSet<string>();

            // Missing input gives an empty set, so every candidate value then counts as free.
            if (pb == null || table2D == null || table2D.TableParams == null)
            {
                return result;
            }

            foreach (var tb in table2D.TableParams)
            {
                if (tb.AttachedData != null)
                {
                    // Per row, only the first attached entry whose Id matches the parameter is
                    // counted.
                    var ap = tb.AttachedData.FirstOrDefault(x => x.Id == pb.Id);
                    if (ap != null)
                    {
                        result.Add(ap.Value);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// 获取可用的值
        /// </summary>
        /// <param name="table2D"></param>
        /// <param name="pb"></param>
        /// <param name="tableCount"></param>
        /// <returns></returns>
        internal static string availableValue(Table2dParam table2D, ParamBase pb, int tableCount)
        {
            bool value = false;

            if (pb == null || table2D == null || table2D.TableParams == null || table2D.TableParams.Count() <= 0)
            {
                return null;
            }

            string avaiableValue = null;

            // Trimming lets a value such as " 5 " count as an integer. Only whether the parse
            // succeeds matters here; the parsed number is not used.
            if (int.TryParse(pb.Value.Trim(), out int tmpValue))
            {
                value = true;
            }

            //-- 属性的值是数字不为空，且有范围时，采用新的计算方式
            if (value || pb.Value == string.Empty)
            {
                if (pb.IncreaseRangeDatas != null && pb.IncreaseRangeDatas.Ranges.Any())
                {
                    // Ranges are tried in order and the first range with a free number wins. If no
                    // range has one, the loop ends and null is returned.
                    foreach (var range in pb.IncreaseRangeDatas.Ranges)
                    {
                        avaiableValue = GetAvailableValue(table2D, pb, range);
                        if (avaiableValue != null)
                        {
                            return avaiableValue;
                        }
                    }
                }
                else
                {
                    avaiableValue = GetAvailableValue(table2D, pb);
                }
            }
            else
            {
                HashSet<string> usedSet = GetUsedValues(table2D, pb);

                // The base text is taken from this parameter's entry in the last row's attached
                // data. If that row has no such entry, the method returns null.
                var firstAp = table2D.TableParams.LastOrDefault().AttachedData;

                // 找到第一个附属的数据 value
                var valueTemp = firstAp.FirstOrDefault(x => x.Id == pb.Id);
                if (valueTemp == null)
                {
                    return null;
                }

                // Suffixes start at tableCount + 1 and climb until one is unused. For example,
                // base "Axis" with tableCount 2 and used {"Axis3"} gives "Axis4".
                int mlp = tableCount + 1;
                while (true)
                {
                    avaiableValue = valueTemp.Value + mlp.ToString();

                    if (usedSet.Contains(avaiableValue))
                    {
                        mlp++;
                        continue;
                    }

                    else
                    {
                        break;
                    }
                }
            }

            return avaiableValue;
        }

        /// <summary>
        /// 属性的值是整数且有范围时，采用新的计算方式
        /// 
        /// 属性的值是数字不为空，且有范围时使用
        /// 如果有多个范围，如果第一次找不到可用的值，那么用哪个范围表继续往下计算
        /// </summary>
        /// <param name="table2D"></param>
        /// <param name="pb"></param>
        /// <param name="range"></param>
        /// <returns></returns>
        internal static string GetAvailableValue(Table2dParam table2D, ParamBase pb, IncreaseRangeData range)
        {
            string result = null;
            HashSet<string> usedSet = GetUsedValues(table2D, pb);

            // Scans from Min up to but not including Max. With Min 1 and Max 4, used {"1","2"}
            // returns "3", while used {"1","2","3"} returns null. Both bounds pass through
            // ToString and uint.Parse, so they must render as non-negative integers.
            for (uint index = uint.Parse(range.RamData.Min.Value.ToString()); index < uint.Parse(range.RamData.Max.Value.ToString()); index++)
            {
                if (!usedSet.Contains(index.ToString()))
                {
                    result = index.ToString();
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// 计算当前这个属性可以用的值
        /// </summary>
        /// <param name="table2D"></param>
        /// <param name="pb"></param>
        /// <returns></returns>
        internal static string GetAvailableValue(Table2dParam table2D, ParamBase pb)
        {
            HashSet<string> usedSet = GetUsedValues(table2D, pb);

            string result = null;
            // The loop has no upper bound and ends at the first decimal string not in the used
            // set. For example, used {"0","1","3"} gives "2".
            for (int index = 0; ; index++)
            {
                if (!usedSet.Contains(index.ToString()))
                {
                    result = index.ToString();
                    break;
                }
            }
            return result;
        }
        #endregion
    }
}
