using System.Collections.Generic;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.Data.DialService;
using WELRITO.Data.XMLStructData;

namespace WELRITO.DataManager
{
    /// <summary>
    /// Trunking data read from the template for the rules (056), checks (037) and imports (040),
    /// which name it in the WELRITO.DataManager namespace.
    /// </summary>
    public static class TrunkingCommonData
    {
        private static readonly int[] AllCallParamIds =
        {
            CallServiceStruct.AllCallInStation, CallServiceStruct.AllCallInArea,
            CallServiceStruct.AllCallInRegion, CallServiceStruct.AllCallInSystem
        };

        /// <summary>
        /// The template's all-call IDs (block 558: station, area, region, system) as the range of a
        /// contact ID under a dial rule (the rule's number as text): air ID to the rule's all-call
        /// dial number. An ID the rule cannot dial is left out; an unknown rule gives none.
        /// </summary>
        public static Dictionary<string, string> GetAllDialRuleCall(string dialRuleType, TemplateBase template)
        {
            var result = new Dictionary<string, string>();
            int ruleType;
            if (template == null || !int.TryParse(dialRuleType, out ruleType))
            {
                return result;
            }
            DialBase dial = DialBaseHelper.GetDialBase((DialRuleType)ruleType);
            if (dial == null)
            {
                return result;
            }
            foreach (int paramId in AllCallParamIds)
            {
                ParamBase airId = template.GetParamBase(paramId);
                string dialId = null;
                if (airId != null && !string.IsNullOrEmpty(airId.Value) && !result.ContainsKey(airId.Value)
                    && dial.CalcDialId(airId.Value, DialIdType.NormalAll, true, ref dialId) == (int)EResult.Succeed)
                {
                    result.Add(airId.Value, dialId);
                }
            }
            return result;
        }
    }
}
