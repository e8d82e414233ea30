/*
 * Checks each row of block 4 so that the value of parameter 89 is one of the values allowed for
 * the type chosen in parameter 91 of the same row. The constructor reads the allowed values once
 * from the database range list of parameter 89 and sorts them into lists under the keys "0" to
 * "3". During validation, the row's type value is mapped through the template parameter's
 * CollectionRange to one of these keys. A key with no list, or an empty mapping, leaves the value
 * unchecked.
 */
using System;
using System.Collections.Generic;
using WELRITO.BusinessData;
using WELRITO.DataBaseService;
using WELRITO.DataManager;
using WELRITO.DBService.DBData.DeviceImagery;
using System.Linq;
using WELRITO.Data.BusinessData;

namespace WELRITO.DataValidationService
{
    class TXCTCorCDCValueValidation:ValidationBase
    {
        private readonly int _txCTCorCDCTypeParamId = 91;
        private readonly int _txCTCorCDCValueParamId = 89;
        
        private readonly int _analogChannelBlockId = 4;

        Dictionary<string, List<string>> _values = new Dictionary<string, List<string>>();

        public TXCTCorCDCValueValidation()
        {
            if (!_values.Any())
            {
                ParseValues(_txCTCorCDCValueParamId);
            }
        }
        public override void ValidationData(FileBusinessData data, TemplateBase template)
        {
            var analogChannelBlockTableInfo =
               data.TablesData.FirstOrDefault(p => p.BlockId == _analogChannelBlockId);

            if (analogChannelBlockTableInfo == null)
            {
                return;
            }

            var paramBase = template.GetParamBase(_txCTCorCDCTypeParamId);

            foreach (var paramGroupInformation in analogChannelBlockTableInfo.TableData)
            {
                var txCTCorCDCValueParam = paramGroupInformation.ParamsData.FirstOrDefault(p => p.Id == _txCTCorCDCValueParamId);
                if (txCTCorCDCValueParam != null)
                {
                    // Errors from an earlier run are cleared first, so a corrected value loses its
                    // ParamValueError.
                    txCTCorCDCValueParam.ValidationResult.ValidationErrors.Clear();
                    var txCTCorCDCTypeParam = paramGroupInformation.ParamsData.FirstOrDefault(p => p.Id == _txCTCorCDCTypeParamId);
                    if (txCTCorCDCTypeParam != null && paramBase.CollectionRange != null)
                    {
                        var typeValue = paramBase.CollectionRange.GetRamData(txCTCorCDCTypeParam.Value);
                        if (!string.IsNullOrEmpty(typeValue))
                        {
                            List<string> datas = null;
                            // An unknown key skips the check rather than failing the value; if
                            // parameter 89 was not in the database, the dictionary stays empty and
                            // nothing is ever flagged.
                            if (_values.TryGetValue(typeValue,out datas))
                            {
                                if (!datas.Contains(txCTCorCDCValueParam.Value))
                                {
                                    txCTCorCDCValueParam.ValidationResult.ValidationErrors.Add(DataValidationResultType.ParamValueError);
                                }
                            }
                        }
                    }
                }
            }
        }
        private void ParseValues(int txCTCorCDCValueParamId)
        {
            var param = DataBaseAdapter.Instance.FindDbParam(txCTCorCDCValueParamId);
            if (param == null)
            {
                return;
            }

            _values.Add("0", new List<string>());
            _values.Add("1", new List<string>());
            _values.Add("2", new List<string>());
            _values.Add("3", new List<string>());

            foreach (var item in param.RangeIxsanix)
            {
                // Only entries of the form 'a,b:c' are used: exactly one comma, then exactly one
                // colon in the second part, with the text after the colon as the value; for
                // example, 'x,y:2.5' yields 2.5.
                var row = item.RangeValue.Split(',');
                if (2 == row.Length)
                {
                    var cols = row[1].Split(':');
                    if (2 == cols.Length)
                    {
                        var value = cols[1];
                        _values["0"].Add(value);

                        // Every value goes under key 0. A value with a dot after its first
                        // character also goes under 1, and any other value goes under 2 and 3, so
                        // '2.5' lands in 0 and 1, while '10' or '.5' land in 0, 2 and 3.
                        if (value.IndexOf(".")> 0)
                        {
                            _values["1"].Add(value);
                        }
                        else
                        {
                            _values["2"].Add(value);
                            _values["3"].Add(value);
                        }
                    }
                }
            }
        }
    }
}
