/*
 * Generates unused values for parameter 1644 under the P3, Flat or ZJ dial rules, and only for the
 * individual or group trunking id types. It steps from the current value through the dial's
 * successive ids and passes the parameter's IsCustomizedPhoneDial value along.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.Data.BusinessData;
using WELRITO.Data.DialService;
namespace WELRITO.TableAddHandle
{
    class TrunkingPrivatePhoneNum : ParamValueHandleBase
    {
        public TrunkingPrivatePhoneNum()
        {
            ParamId = 1644;
        }

        public override List<string> GetNoRepeatParamValues(TemplateBase template, ParamBase param, SortedSet<string> usedValues, int addCount, double step = 1)
        {
            List<string> values = new List<string>();
            // Parameters with any other id get an empty list.
            if (param == null || this.ParamId != param.Id)
            {
                return values;
            }

            DialRuleType ruleType = param.DialRuleType;
            DialBase dialBase = DialBaseHelper.GetDialBase(ruleType);
            // Any other dial rule returns an empty list, without even the current value.
            if (dialBase == null || (!(dialBase is P3Dial) && !(dialBase is FlatDial) && !(dialBase is ZJDial)))
            {
                return values;
            }

            // Other id types are not stepped here and give an empty list.
            if (WELRITO.Data.DialService.DialIdType.IndivudualTrunking != param.DialIdType
                && WELRITO.Data.DialService.DialIdType.GroupTrunking != param.DialIdType)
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

            while (number < addCount)
            {
                // The third argument here is the parameter's IsCustomizedPhoneDial value, where
                // the other handlers pass null or a schedule.
                nextId = dialBase.GetNextAirId(nextId, param.DialIdType, param.IsCustomizedPhoneDial);
                if (string.IsNullOrEmpty(nextId))
                {
                    break;
                }

                // Used ids are passed over, and stepping continues from them. An empty id from the
                // dial ends the list early.
                if (!usedValues.Contains(nextId))
                {
                    values.Add(nextId);
                    number += 1;
                }
            }

            return values;
        }
    }
}
