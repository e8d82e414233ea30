/*
 * Checks each row of the table with block id 4 so that parameter 86 holds a value allowed for the
 * type chosen in parameter 88 of the same row. The constructor reads parameter 86's ranges from
 * the database once and sorts their values into four lists keyed by the type's RAM value, "0" to
 * "3". ValidationData converts each row's type text to that RAM key through the template's
 * collection range, then looks the row's value up in the matching list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.BusinessData;
using WELRITO.Data.BusinessData;
using WELRITO.DataBaseService;

namespace WELRITO.DataValidationService
{
    /// <summary>
    /// 数字通道,模拟通道（辐射、信发）RXCTCor和CDC的范围按照类型参数的选定值为依据
    /// </summary>
    class RXCTCorCDCValueValidation : ValidationBase
    {
        private readonly int _rxCTCorCDCTypeParamId = 88;
        private readonly int _rxCTCorCDCValueParamId = 86;
        private readonly int _analogChannelBlockId = 4;

        /// <summary>
        /// Stays empty when the database has no parameter 86, in which case no row is ever flagged.
        /// </summary>
        Dictionary<string, List<string>> _values = new Dictionary<string, List<string>>();

        public RXCTCorCDCValueValidation()
        {
            if (!_values.Any())
            {
                ParseValues(_rxCTCorCDCValueParamId);
            }
        }

        public override void ValidationData(FileBusinessData data, TemplateBase template)
        {
            TableInformation analogChannelTableInformation = data.TablesData.FirstOrDefault(p => p.BlockId == _analogChannelBlockId);

            if (analogChannelTableInformation == null)
            {
                return;
            }
            // The collection range of the template's parameter 88 translates a row's displayed
            // type text into its RAM key.
            ParamBase paramBase = template.GetParamBase(_rxCTCorCDCTypeParamId, false);
            foreach (ParamGroupInformation paramGroupInformation in analogChannelTableInformation.TableData)
            {
                ParamInformation valueParam =
                    paramGroupInformation.ParamsData.FirstOrDefault(p => p.Id == _rxCTCorCDCValueParamId);
                if (valueParam != null)
                {
                    // All errors of the value parameter are cleared, not only DataWrong, so each
                    // run rebuilds its result from scratch.
                    valueParam.ValidationResult.ValidationErrors.Clear();
                    ParamInformation typeParam =
                      paramGroupInformation.ParamsData.FirstOrDefault(p => p.Id == _rxCTCorCDCTypeParamId);
                    if (typeParam != null && paramBase.CollectionRange != null)
                    {
                        string key = paramBase.CollectionRange.GetRamData(typeParam.Value);
                        if (!string.IsNullOrEmpty(key))
                        {
                            List<string> validValue = null;
                            // A key other than the four lists built in ParseValues leaves the
                            // value unchecked.
                            if (_values.TryGetValue(key, out validValue))
                            {
                                if (!validValue.Contains(valueParam.Value))
                                {
                                    valueParam.ValidationResult.ValidationErrors.Add(DataValidationResultType.DataWrong);
                                }
                            }
                        }
                    }
                }
            }
        }

        private void ParseValues(int rxCTCorCDCValueParamId)
        {
            DBService.DBData.DBParam valueDbParam = DataBaseAdapter.Instance.FindDbParam(rxCTCorCDCValueParamId);
            if (valueDbParam == null)
            {
                return;
            }

            _values.Add("0", new List<string>());
            _values.Add("1", new List<string>());
            _values.Add("2", new List<string>());
            _values.Add("3", new List<string>());


            foreach (var defaultRangeValue in valueDbParam.RangeIxsanix)
            {
                // An entry is used only when it splits into exactly two parts on a comma and its
                // second part splits into exactly two on a colon; the text after the colon is the
                // value.
                var valuePair = defaultRangeValue.RangeValue.Split(',');
                if (2 != valuePair.Length)
                {
                    continue;
                }
                var realPair = valuePair[1].Split(':');
                if (2 != realPair.Length)
                {
                    continue;
                }

                string realValue = realPair[1];

                // Every parsed value is allowed for key "0".
                _values["0"].Add(realValue);


                // Example: "12.5" goes into lists "0" and "1", while "7" goes into "0", "2" and
                // "3"; a dot at the very first position counts as no dot.
                if (realValue.IndexOf(".") > 0)
                {
                    _values["1"].Add(realValue);
                }
                else
                {
                    _values["2"].Add(realValue);
                    _values["3"].Add(realValue);
                }
            }

        }
    }
}
