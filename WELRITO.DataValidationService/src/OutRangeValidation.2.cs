/*
 * Validation step whose ValidationData accepts any data and template and changes nothing.
 */
using WELRITO.BusinessData;
using WELRITO.Data.BusinessData;
using WELRITO.Data.TimeSlot;

namespace WELRITO.DataValidationService
{
    class OutRangeValidation : ValidationBase
    {
        public override void ValidationData(FileBusinessData data, TemplateBase template)
        {
        }
    }
}
