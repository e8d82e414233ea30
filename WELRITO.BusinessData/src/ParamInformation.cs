/*
 * One imported parameter: its Id, name, entered text value and rule fields, plus a result object
 * that collects its validation errors. DeepClone produces an independent copy.
 */
namespace WELRITO.BusinessData
{
    /// <summary>
    /// 描述一个参数，包括Id,输入值等信息
    /// </summary>
    public class ParamInformation : ImportDataBase
    {
        private ParamValidationResult _validationResult;

        public ParamInformation()
        {
            this.Id = 0;
            this.Name = string.Empty;
            this.Value = string.Empty;

            // Created once here and exposed without a setter, so every error for this parameter
            // goes into this single object.
            _validationResult = new ParamValidationResult();

            this.RuleType = 0;
            this.RuleObject = string.Empty;
        }

        /// <summary>
        /// 参数Id
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// 名称
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 值
        /// </summary>
        public string Value { get; set; }

        /// <summary>
        /// 验证结果信息
        /// </summary>
        public ParamValidationResult ValidationResult
        {
            get
            {
                return _validationResult;
            }
        }

        /// <summary>
        /// 规则类型
        /// </summary>
        public int RuleType { get; set; }

        /// <summary>
        /// 规则对象
        /// </summary>
        public string RuleObject { get; set; }

        /// <summary>
        /// 深拷贝
        /// </summary>
        public ParamInformation DeepClone()
        {
            // The clone gets a fresh, empty ParamValidationResult from its constructor, so errors
            // recorded on this parameter are not carried over.
            return new ParamInformation()
            {
                Id = this.Id,
                Name = this.Name,
                Value = this.Value,
                RuleType = this.RuleType,
                RuleObject = this.RuleObject,
                HadImportToTemplate = this.HadImportToTemplate
            };
        }
    }
}
