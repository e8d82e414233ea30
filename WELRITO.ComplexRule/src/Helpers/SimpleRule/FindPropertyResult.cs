/*
 * Carries the outcome of a property lookup: whether the property exists and its value. A new
 * result starts with HasProperty true and a null Value. SetResult(false) also clears Value to an
 * empty string, while the two-argument overload stores both values as given.
 */
using WELRITO.Config;
using WELRITO.Data.BusinessData;
using WELRITO.Data;
using WELRITO.ComplexRule.Helpers.Common;
using WELRITO.DataManager;
using DotNet.Log4Net.LogBuilder;
using CommonBase.BaseDefine;

namespace WELRITO.ComplexRule.Helpers.SimpleRule
{
    public class FindPropertyResult
    {

        public FindPropertyResult()
        {
            HasProperty = true;
        }

        public bool HasProperty { get; set; }

        public string Value { get; set; }

        public void SetResult(bool hasProperty)
        {
            HasProperty = hasProperty;
            if (!hasProperty)
            {
                Value = string.Empty;
            }
        }

        public void SetResult(bool hasProperty, string value)
        {
            HasProperty = hasProperty;
            Value = value;
        }
    }

}
