/*
 * A validator whose ValidationData override does nothing and leaves the data unchanged.
 */
using WELRITO.BusinessData;
using WELRITO.Data.BusinessData;

namespace WELRITO.DataValidationService
{
    internal class OutRangeValidation : ValidationBase
    {
        public override void ValidationData(FileBusinessData data, TemplateBase template)
        {
        }
    }
}
