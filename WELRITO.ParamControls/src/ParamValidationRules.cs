using System;
using System.Globalization;
using System.Linq;
using System.Windows.Controls;
using DotNet.Language;
using WELRITO.Data.BusinessData;
using ValidationResult = System.Windows.Controls.ValidationResult;

namespace WELRITO.ParamControls
{
    /// <summary>
    /// Rejects an empty cell.
    /// </summary>
    public class ParamNullableValidationRule : ValidationRule
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            return string.IsNullOrWhiteSpace(Convert.ToString(value))
                ? new ValidationResult(false, LanguagePackage.FindKey("CannotEmpty"))
                : ValidationResult.ValidResult;
        }
    }

    /// <summary>
    /// Checks a cell's text against the range of the parameter it edits (ParamBase.CheckUiValue).
    /// Every value passes until a parameter is set.
    /// </summary>
    public class ParamRangeValidationRule : ValidationRule
    {
        public ParamBase CurrentParamBase { get; set; }

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            if (CurrentParamBase == null || CurrentParamBase.CheckUiValue(Convert.ToString(value)))
            {
                return ValidationResult.ValidResult;
            }
            return new ValidationResult(false, LanguagePackage.FindKey("ParmaSize"));
        }
    }

    /// <summary>
    /// Rejects a value that another row of the same table already holds in column Index.
    /// Every value passes until a row is set.
    /// </summary>
    public class ParamUniqueValidationRule<T> : ValidationRule
    {
        public ParamUniqueValidationRule(int index)
        {
            Index = index;
        }

        public int Index { get; private set; }

        public ParamRowView CurrentRowView { get; set; }

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            if (CurrentRowView == null || CurrentRowView.ParentRowViews == null)
            {
                return ValidationResult.ValidResult;
            }
            string text = Convert.ToString(value);
            bool used = CurrentRowView.ParentRowViews.Any(row => row != CurrentRowView && row.ParamRow.Count > Index && row[Index].UiValue == text);
            return used ? new ValidationResult(false, LanguagePackage.FindKey("Exist")) : ValidationResult.ValidResult;
        }
    }
}
