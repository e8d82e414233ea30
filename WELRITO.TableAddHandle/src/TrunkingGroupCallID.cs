/*
 * Generates unused values for parameter 291 under the P3, Flat or ZJ dial rules by asking the dial
 * object for successive group air ids, starting from the current value. Other rules give an empty
 * list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.Data.BusinessData;
using WELRITO.Data.DialService;
namespace WELRITO.TableAddHandle
{
    class TrunkingGroupCallID : ParamValueHandleBase
    {
        public TrunkingGroupCallID()
        {
            ParamId = 291;
        }

        public override List<string> GetNoRepeatParamValues(TemplateBase template, ParamBase param, SortedSet<string> usedValues, int addCount, double step = 1)
        {
            List<string> values = new List<string>();
            // Only parameter 291 is handled; any other parameter yields an empty list.
            if (param == null || this.ParamId != param.Id)
            {
                return values;
            }

            DialRuleType ruleType = param.DialRuleType;
            DialBase dialBase = DialBaseHelper.GetDialBase(ruleType);
            if (dialBase != null && ((dialBase is P3Dial) || (dialBase is FlatDial) || (dialBase is ZJDial)))
            {
                // The id type is forced to Group before stepping, and this assignment changes the
                // caller's parameter object.
                param.DialIdType = DialIdType.Group;
                int number = 0;
                string nextId = param.Value;
                // The current value leads the list when it is not already used.
                if (!usedValues.Contains(nextId))
                {
                    values.Add(nextId);
                    number += 1;
                }

                // Used ids are skipped, and stepping continues from them. An empty id from the
                // dial ends the list before addCount is reached.
                while (number < addCount)
                {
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
