/*
 * Picks a value for an attached-data item of a new table row that no existing row already uses.
 * GetUsedValues gathers the values stored under the item's Id in every row of the 2D table.
 * availableValue then either searches numeric ranges through the two GetAvailableValue overloads
 * or appends a counter to the last row's text. Each helper rebuilds the used set on every call, so
 * it sees the table as it stands at that moment.
 */
using WELRITO.Data.BusinessData;
using System;
using System.Collections.Generic;
using System.Linq;
using DotNet.Language;

namespace WELRITO.Data.Helpers
{
    public class DefaultAttachDataOperation
    {
        /// <summary>
        /// 获得attached data中已使用的value
        /// </summary>
        /// <param name="table2D"></param>
        /// <param name="pb"></param>
        /// <returns></returns>
        internal static HashSet<string> GetUsedValues(Table2dParam table2D, ParamBase pb)
        {
            // Returns an empty set when the item, the table or the row list is null; rows without
            // attached data, or without an entry of this Id, add nothing.
            HashSet<string> existValues = new HashSet<string>();
            if (pb == null || table2D == null || table2D.TableParams == null)
            {
                return existValues;
            }
            foreach (var t in table2D.TableParams)
            {
                //遍历每一个tableparam
                if (t.AttachedData != null)
                {
                    ParamBase find = t.AttachedData.FirstOrDefault(x => (x.Id == pb.Id));
                    if (find != null)
                    {
                        //包括了有些不可选的情况
                        existValues.Add(find.Value);
                    }
                }
            }
            return existValues;
        }


        internal static string availableValue(Table2dParam table2D, ParamBase pb,int tableCount)
        {
            //pb是 table2d中tableparam中的一项， attachedData中的一项
            //pb.Value 如果是数字或者空 就根据IncreaseRangeDatas找
            //找到pb.IncreaseRangeDatas中对应的区间 , 根据List<IncreaseRangeDataPair> Ranges 属性中的Min max属性
            //否则在最后一个tableparam中对应项的值后面加上序号
            bool isValueInt = false;
            string oldValue = null;
            if (pb == null ||
                table2D == null ||
                table2D.TableParams == null ||
                table2D.TableParams.Count() <= 0)
            {
                return null;
            }
            int valueInt = 0;
            // pb.Value must not be null, because it is trimmed before any check; a numeric or
            // empty value takes the range path.
            if (int.TryParse(pb.Value.Trim(), out valueInt))
            {
                isValueInt = true;
            }
            if (isValueInt || pb.Value == string.Empty)
            {
                if (pb.IncreaseRangeDatas != null && pb.IncreaseRangeDatas.Ranges.Any())
                {
                    // Ranges are tried in their stored order and the first free number wins; if
                    // every range is full the loop ends and null is returned.
                    foreach (var increaseRange in pb.IncreaseRangeDatas.Ranges)
                    {
                       oldValue = GetAvailableValue(table2D, pb, increaseRange);
                        if (oldValue != null)
                        {
                            return oldValue;
                        }
                    }
                }
                else
                {
                    oldValue = GetAvailableValue(table2D, pb);
                }
            }
            else
            {
                HashSet<string> existValues = GetUsedValues(table2D, pb);
                var selectedTable = table2D.TableParams.LastOrDefault();
                var oldPark = selectedTable.AttachedData.FirstOrDefault(x => (x.Id == pb.Id));
                if (oldPark == null)
                {
                    return null;
                }
                // The counter starts at tableCount + 1 and rises until the text is unused, e.g.
                // last row "Zone", tableCount 3 and used {"Zone4"} give "Zone5".
                int i = tableCount+1;
                while(true)
                {
                    oldValue = oldPark.Value + i.ToString();
                    if (!existValues.Contains(oldValue))
                    {
                        break;
                    }
                    i++;
                }
               
               
            }
            return oldValue;
        }

        internal static string GetAvailableValue(Table2dParam table2D, ParamBase pb, IncreaseRangeData range)
        {
            string oldValue = null;
            HashSet<string> existValues = GetUsedValues(table2D, pb);
            // Min is inclusive and Max exclusive: with Min 1 and Max 4, used "1" and "2" give "3",
            // and if "3" is also used the result is null.
            for (uint i = uint.Parse(range.RamData.Min.Value.ToString()); i < uint.Parse(range.RamData.Max.Value.ToString()); i++)
            {
                if (!existValues.Contains(i.ToString()))
                {
                    oldValue = i.ToString();
                    break;
                }
            }
            return oldValue;
        }
        internal static string GetAvailableValue(Table2dParam table2D, ParamBase pb)
        {
            HashSet<string> existValues = GetUsedValues(table2D, pb);
            string oldValue = null;
            // The scan starts at 0 and has no upper bound; it always ends because the used set is
            // finite.
            for (int i = 0; ; i++)
            {
                if (!existValues.Contains(i.ToString()))
                {
                    oldValue = i.ToString();
                    break;
                }
            }
            return oldValue;
        }
    }
}
