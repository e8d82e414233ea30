/*
 * Checks a value parameter in each row of one block's table against a list of allowed values. The
 * list is chosen by a companion type parameter in the same row. The constructor reads the allowed
 * values once from the database parameter definition and sorts them under the keys "0" to "3".
 * ValidationData turns each row's type value into one of those keys through the template's
 * collection range. It then flags values missing from that key's list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.BusinessData;
using WELRITO.Data.BusinessData;
using WELRITO.DataBaseService;
using DBService.DBData;

namespace WELRITO.DataValidationService
{
    class RXCTCorCDCValueValidation : ValidationBase
    {
        private readonly int _rxCTCorCDCTypeParamId = 88;
        private readonly int _rxCTCorCDCValueParamId = 86;
        private readonly int _analogChannelBlockId = 4;
        /// <summary>
        /// Key is the mapped type value, and the list holds the permitted value strings for it. It
        /// stays empty when the database has no definition, which disables the check.
        /// </summary>
        private Dictionary<string, List<string>> _values = new Dictionary<string, List<string>>();

        public RXCTCorCDCValueValidation()
        {
            if (!_values.Any())
                ParseValues(_rxCTCorCDCValueParamId);
        }

        public override void ValidationData(FileBusinessData data, TemplateBase template)
        {
            var analogBlockTable = data.TablesData.FirstOrDefault(p => p.BlockId == _analogChannelBlockId);
            if (analogBlockTable == null)
                return;

            var rxCTCorCDCTypeParam = template.GetParamBase(_rxCTCorCDCTypeParamId, false);
            
            foreach (var table in analogBlockTable.TableData)
            {
                var rxCTCorCDCValueParam = table.ParamsData.FirstOrDefault(p => p.Id == _rxCTCorCDCValueParamId);
                if (rxCTCorCDCValueParam != null)
                {
                    // Earlier errors on the value parameter are cleared first, so each run reports
                    // only the current result.
                    rxCTCorCDCValueParam.ValidationResult.ValidationErrors.Clear();
                    var rxCTCorCDCTypeInfo = table.ParamsData.FirstOrDefault(p => p.Id ==_rxCTCorCDCTypeParamId);
                    if(rxCTCorCDCTypeInfo != null && rxCTCorCDCTypeParam.CollectionRange != null)
                    {
                        // Maps the row's type value to the key used in _values; an empty result
                        // skips the row.
                        string ramData = rxCTCorCDCTypeParam.CollectionRange.GetRamData(rxCTCorCDCTypeInfo.Value);
                        if(!string.IsNullOrEmpty(ramData))
                        {
                            List<string> extendData = null;
                            // Keys outside the four built in ParseValues produce no error.
                            if (_values.TryGetValue(ramData, out extendData))
                            {
                                if (!extendData.Contains(rxCTCorCDCValueParam.Value))
                                    rxCTCorCDCValueParam.ValidationResult.ValidationErrors.Add(DataValidationResultType.ByExtendAddRangeValDifference);
                            }
                        }
                    }

                }
            }
        }

        private void ParseValues(int rxCTCorCDCValueParamId)
        {
            var tableInfo = DataBaseAdapter.Instance.FindDbParam(rxCTCorCDCValueParamId);
            if (tableInfo == null)
                return;
            // Add throws if a key already exists, so this runs only once per fresh instance, from
            // the constructor.
            _values.Add("0", new List<string>());
            _values.Add("1", new List<string>());
            _values.Add("2", new List<string>());
            _values.Add("3", new List<string>());

            foreach (var range in tableInfo.RangeIxsanix)
            {
                // Only entries of the form "a,b:c" are used, where "c" is the text after the
                // single colon in the second comma part. For example, "5,x:0.5" yields "0.5".
                var valueRange = range.RangeValue.Split(',');
                if (2 == valueRange.Length)
                {
                    var paramValueInfo = valueRange[1].Split(':');
                    if (2 == paramValueInfo.Length)
                    {
                        var valueDefine = paramValueInfo[1];
                        _values["0"].Add(valueDefine);
                        // Every value goes under "0". A value with a dot after its first character
                        // also goes under "1", so "0.5" lands in "0" and "1". Any other value,
                        // such as "10", goes under "2" and "3".
                        if (valueDefine.IndexOf(".") > 0)
                            _values["1"].Add(valueDefine);
                        else
                        {
                            _values["2"].Add(valueDefine);
                            _values["3"].Add(valueDefine);
                        }
                    }
                }
            }
        }
    }
}
