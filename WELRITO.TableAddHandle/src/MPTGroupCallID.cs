/*
 * Generates unused values for parameter 2974 under the MPT1343 or CPSX dial rules. Under MPT1343
 * only the current value can be returned. Under CPSX it steps through successive air ids with the
 * parameter's CPSX schedules and skips used ones. It stops when the dial gives an empty id or
 * repeats one, so a cyclic sequence cannot loop forever.
 */
using WELRITO.Data.BusinessData;
using WELRITO.Data.DialService;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WELRITO.TableAddHandle
{
    class MPTGroupCallID : ParamValueHandleBase
    {
        /// <summary>
        /// Id of the parameter looked up in the template before generation starts.
        /// </summary>
        private int _ignoreSchemeParamId = 2994;
        public MPTGroupCallID()
        {
            this.ParamId = 2974;
        }

        public override List<string> GetNoRepeatParamValues(TemplateBase template, ParamBase param, SortedSet<string> usedValues, int addCount, double step = 1)
        {
            List<string> values = new List<string>();
            if (param == null || this.ParamId != param.Id)
            {
                return values;
            }

            DialRuleType ruleType = param.DialRuleType;
            DialBase dialBase = DialBaseHelper.GetDialBase(ruleType);
            // Dial rules other than MPT1343 and CPSX give an empty list.
            if (dialBase == null || !(dialBase is MPT1343Dial || dialBase is CPSXDial))
            {
                return values;
            }

            int number = 0;
            string nextId = param.Value;
            if (!usedValues.Contains(nextId))
            {
                values.Add(nextId);
                number += 1;
            }
            string lastId = nextId;
            // Every id produced is recorded, so a sequence that returns to an earlier id ends the
            // loop.
            HashSet<string> seenIds = new HashSet<string> { nextId };
            ParamBase schemeParam = template.GetParamBase(_ignoreSchemeParamId, false);
            while (number < addCount)
            {
                // MPT1343 has no stepping here, so the result holds at most the current value.
                if (dialBase is MPT1343Dial)
                {
                    break;
                }
                List<CPSXSchedule> schedule = null;
                // The schedule delegate is optional. Without it, the dial is called with a null
                // schedule.
                if (param.GetCPSXSchedules != null)
                {
                    schedule = param.GetCPSXSchedules();
                }
                lastId = dialBase.GetNextAirId(lastId, param.DialIdType, schedule);
                if (string.IsNullOrEmpty(lastId) || !seenIds.Add(lastId))
                {
                    break;
                }

                // The current value is never added a second time, and ids already used or already
                // returned are skipped.
                if ((lastId != nextId) && !usedValues.Contains(lastId) && !values.Contains(lastId))
                {
                    values.Add(lastId);
                    number += 1;
                }
            }

            return values;
        }
    }
}
