namespace WELRITO.DataValidationService
{
    /// <summary>
    /// Base for whole-file validators that check business data against a template.
    /// </summary>
    abstract class ValidationBase
    {
        /// <summary>
        /// 校验数据
        /// </summary>
        /// <param name="data">要校验的数据</param>
        /// <param name="template">模板数据</param>
        public abstract void ValidationData(BusinessData.FileBusinessData data, Data.BusinessData.TemplateBase template);
    }
}
