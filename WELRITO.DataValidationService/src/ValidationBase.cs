/*
 * Abstract base for validators that check a file's business data against a template through
 * ValidationData.
 */
using WELRITO.BusinessData;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;

namespace WELRITO.DataValidationService
{
    //数据校验基类
    internal abstract class ValidationBase
    {

        public abstract void ValidationData(FileBusinessData data, TemplateBase template);
    }
}
