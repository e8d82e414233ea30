/*
 * Generates up to addCount unused values for parameter 73 when rows are added. Under the P3
 * internal table rule it scans the numeric id range from P3InnerTableParam, starting at the
 * current value and wrapping at the top. Under other rules it asks a P3 or ZJ dial object for
 * successive air ids. The current value is returned first when it is not already used.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.Data.BusinessData;
using WELRITO.Data.DialService;
namespace WELRITO.TableAddHandle
{
    class ConventionalCallID : ParamValueHandleBase
    {
        public ConventionalCallID()
        {
            this.ParamId = 73;
        }

        public override List<string> GetNoRepeatParamValues(TemplateBase template, ParamBase param, SortedSet<string> usedValues, int addCount, double step = 1)
        {
            List<string> values = new List<string>();
            // The handler answers only for its own parameter id; any other parameter gets an empty
            // list.
            if (param == null || this.ParamId != param.Id)
            {
                return values;
            }

            int number = 0;
            if (param.DialRuleType == DialRuleType.P3InternalTable)
            {
                // P3InnerTableParam is built here only to read the allowed id bounds. int.Parse
                // needs the current value to be a plain decimal integer and throws otherwise.
                Special.P3InnerTableParam callData = new Special.P3InnerTableParam(1, param, int.Parse(param.Value), (int)param.DialIdType, null);
                int id_min = callData.CallIdMin;
                int id_max = callData.CallIdMax;
                int nextId = int.Parse(param.Value);
                // A current value outside the bounds restarts the scan at the minimum.
                if (nextId < id_min || nextId > id_max)
                {
                    nextId = id_min;
                }

                if (!usedValues.Contains(nextId.ToString()))
                {
                    values.Add(nextId.ToString());
                    number += 1;
                }

                // Counts upward, wrapping from the max back to the min, and skips used ids until
                // addCount ids are found or every id in the span has been checked once.
                long scanned = 0;
                // The difference is taken in long so that bounds near the int limits cannot
                // overflow. Example: with min 1, max 5, current 4, used {5} and addCount 3, 4 is
                // kept and 5 is skipped. Wrapping then gives 1 and 2, so the result is 4, 1, 2.
                long span = (long)id_max - id_min;
                while (number < addCount && scanned < span)
                {
                    scanned += 1;
                    nextId += 1;
                    if (nextId > id_max)
                    {
                        nextId = id_min;
                    }
                    if (!usedValues.Contains(nextId.ToString()))
                    {
                        values.Add(nextId.ToString());
                        number += 1;
                    }
                }

            }
            else
            {
                //计算自动生成的id
                DialRuleType ruleType = param.DialRuleType;
                DialBase dialBase = DialBaseHelper.GetDialBase(ruleType);
                // Other rules are served only by P3 or ZJ dial objects. Any other rule yields an
                // empty list, without even the current value.
                if (dialBase == null || (!(dialBase is P3Dial) && !(dialBase is ZJDial)))
                {
                    return values;
                }

                string nextId = param.Value;
                if (!usedValues.Contains(nextId))
                {
                    values.Add(nextId);
                    number += 1;
                }

                // Each step asks the dial for the id after the previous one, whether or not that
                // one was used, so used ids are passed over. An empty id from the dial ends the
                // list early.
                while (number < addCount)
                {
                    //CPSX不没有考虑第二合作伙伴的ID不冲突情况。
                    //P3的业余对讲和ASIR没有考虑两个对讲的配置不可能相同
                    nextId = dialBase.GetNextAirId(nextId, param.DialIdType, null);
                    if (string.IsNullOrEmpty(nextId))
                    {
                        break;
                    }

                    if (!usedValues.Contains(nextId))
                    {
                        values.Add(nextId);
                        number += 1;
                    }
                }
            }

            return values;
        }
    }
}
