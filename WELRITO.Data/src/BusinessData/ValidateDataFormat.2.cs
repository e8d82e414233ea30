/*
 * Checks whether a string is blank and reports CannotEmpty in the returned ValidateResult when it
 * is. Under the PT3X product type the check is turned off, so blank text passes.
 */
namespace WELRITO.Data.BusinessData
{
    /// <summary>
    /// 数据格式验证
    /// </summary>
    public class ValidateDataFormat
    {
        /// <summary>
        /// 验证字符串
        /// </summary>
        /// <param name="text">输入值</param>
        /// <param name="isAllowValueEmpty">是否允许为空</param>
        /// <returns>验证结果</returns>
        public static ValidateResult ValidateString(string text, bool isAllowValueEmpty = false)
        {
            string productType = CurProductTypeManager.GetCurProductType();
            // The product type is compared as a string, so it must equal the name of PT3X exactly.
            // When it does, the caller's isAllowValueEmpty flag is overridden.
            if (productType == ProductType.PT3X.ToString())
            {
                isAllowValueEmpty = true;
            }

            ValidateResult result = new ValidateResult();
            if (!isAllowValueEmpty)
            {
                if (text == null || string.IsNullOrEmpty(text) || string.IsNullOrWhiteSpace(text))
                {
                    // 值为空时返回错误信息
                    result.ErrorType = ErrorTypeEnum.CannotEmpty;
                }
            }
            return result;
        }

    }
}
