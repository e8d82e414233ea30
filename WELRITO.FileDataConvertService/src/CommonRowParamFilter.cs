/*
 * Decides whether a table row is filtered by finding one of the row's params through the alias
 * list for the file's language and testing its display value against a configured condition.
 * RowBeFiltered returns false only when such a param exists and IsMatchCondition accepts it; a
 * missing row, missing param or failed condition all return true. The condition can be set
 * membership, string equality or a numeric comparison, each using the filter value for the file's
 * language.
 */
using System.Linq;
using WELRITO.FileDataDefine;
namespace WELRITO.FileDataConvertService
{
    public class CommonRowParamFilter : RowParamFilterBase
    {
        public string FilterValueCn { get; set; }
        public string FilterValueEn { get; set; }
        public ValueFilterType FilterType { get; set; }

        public override bool RowBeFiltered(FileData fileData, TableData tableData, System.Collections.Generic.List<ParamData> rowData)
        {
            if (rowData == null || !rowData.Any())
            {
                return true;
            }

            ParamData param = null;
            // AliasCn and AliasEn each hold several aliases; the first param whose Alias appears
            // in the list for the file's language is tested, and any other language never finds a
            // param.
            if (fileData.LanguageType == LanguageType.Chinese && AliasCn != null && AliasCn.Any())
            {
                param = rowData.FirstOrDefault(p => AliasCn.Contains(p.Alias));
            }
            else if (LanguageType.English == fileData.LanguageType && AliasEn != null && AliasEn.Any())
            {
                param = rowData.FirstOrDefault(p => AliasEn.Contains(p.Alias));
            }

            if (param == null)
            {
                return true;
            }

            if (!IsMatchCondition(param, fileData.LanguageType))
            {
                return true;
            }

            return false;
        }

        private bool IsMatchCondition(ParamData param, LanguageType languageType)
        {
            if (param == null)
            {
                return false;
            }

            // Languages other than Chinese and English fall back to the English filter value.
            string value = FilterValueEn;
            if (languageType == LanguageType.Chinese)
            {
                value = FilterValueCn;
            }
            else if (LanguageType.English == languageType)
            {
                value = FilterValueEn;
            }

            if (ValueFilterType.Include == FilterType || ValueFilterType.OutCollection == FilterType)
            {
                // The filter value is a pipe-separated list, so "A|B" includes a display value of
                // "B" and excludes "C"; matching is exact and case-sensitive.
                var filterArray = value.Split(new char[] { '|' }).ToList();
                if (ValueFilterType.Include == FilterType && filterArray.Contains(param.DisplayValue))
                {
                    return true;
                }

                if (ValueFilterType.OutCollection == FilterType && !filterArray.Contains(param.DisplayValue))
                {
                    return true;
                }
            }
            else if (ValueFilterType.Equal == FilterType || ValueFilterType.NotEqual == FilterType)
            {
                // Equality uses ordinal string comparison on the display value, with no trimming
                // or numeric reading, so "1.0" does not equal "1".
                if (ValueFilterType.Equal == FilterType && value == param.DisplayValue)
                {
                    return true;
                }

                if (ValueFilterType.NotEqual == FilterType && value != param.DisplayValue)
                {
                    return true;
                }
            }
            else
            {
                // Every remaining filter type is a numeric comparison; if either side fails to
                // parse as a double the condition is not met, so the row is filtered.
                double paramValue = 0;
                if (!double.TryParse(param.DisplayValue, out paramValue))
                {
                    return false;
                }

                double filterValue = 0;
                if (!double.TryParse(value, out filterValue))
                {
                    return false;
                }

                if (ValueFilterType.MoreThan == FilterType && paramValue > filterValue)
                {
                    return true;
                }

                if (ValueFilterType.MoreThanAndEqual == FilterType && paramValue >= filterValue)
                {
                    return true;
                }

                if (ValueFilterType.LessThan == FilterType && paramValue < filterValue)
                {
                    return true;
                }

                if (ValueFilterType.LessThanAndEqual == FilterType && paramValue <= filterValue)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
