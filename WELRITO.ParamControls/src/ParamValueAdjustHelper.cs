using System.Collections.Generic;
using WELRITO.Data.BusinessData;

namespace WELRITO.ParamControls
{
    /// <summary>
    /// Brings the values of new table rows into their ranges before they are shown or linked: a
    /// value out of its parameter's range takes the default of the current language, as the editor's
    /// combo boxes do (DataUnitControlFactory). The rows of a batch (isBatch) are adjusted the same way.
    /// </summary>
    public static class ParamValueAdjustHelper
    {
        public static void Adjust(TemplateBase template, List<RowItemParam> rows, bool isBatch)
        {
            foreach (var row in rows)
            {
                foreach (var param in row.GetParamList())
                {
                    if (param != null && !param.IsRamValueInRange(param.Value))
                    {
                        param.Value = param.DefaultValue;
                    }
                }
            }
        }
    }
}
