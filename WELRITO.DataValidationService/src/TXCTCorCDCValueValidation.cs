/*
 * Checks each row of the analog channel table, block 4, so that the value of parameter 89 is one
 * of the values allowed for the type chosen in parameter 91 of the same row. The allowed lists are
 * built in the constructor from the database range entries of parameter 89 and grouped under keys
 * "0" to "3". During validation, the row's type value is mapped to one of those keys through the
 * template's collection range for parameter 91. A value missing from the matching list marks
 * parameter 89 out of range, and earlier errors on 89 are cleared row by row first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.BusinessData;
using WELRITO.Data.BusinessData;
using WELRITO.DataBaseService;
using WELRITO.DataManager;
using DBService.DBData;
using DotNet.Language;

// ReSharper disable once CheckNamespace

namespace WELRITO.DataValidationService
{

    /// <summary>
    /// 通信－TX的CT\CDC值（应在模拟量表输入通道-属性参数）
    /// </summary>
    internal class TXCTCorCDCValueValidation : ValidationBase
    {
        public TXCTCorCDCValueValidation()
        {
            // Field initializers have already run, so _values exists and starts empty, and the
            // parse fills it once for this instance.
            if (!_values.Any())
            {
                ParseValues(_txCTCorCDCValueParamId);
            }
        }
        
        private readonly int _txCTCorCDCTypeParamId = 91;

        private readonly int _txCTCorCDCValueParamId = 89;

        private readonly int _analogChannelBlockId = 4;

        /// <summary>
        /// Maps a key produced by the type's collection range to the values allowed for parameter
        /// 89. It stays empty when parameter 89 is not found in the database.
        /// </summary>
        private Dictionary<string, List<string>> _values = new Dictionary<string, List<string>>();

        /// <summary>
        /// 检测数据和模板匹配的正确性
        /// </summary>
        /// <param name="data">数据</param>
        /// <param name="template">模板</param>
        public override void ValidationData(FileBusinessData data, TemplateBase template)
        {
            TableInformation analogInfo = data.TablesData.FirstOrDefault(p => p.BlockId == _analogChannelBlockId);
            if (analogInfo == null)
            {
                return;
            }
            // The definition of parameter 91 is looked up once for all rows, and the template must
            // supply it because its CollectionRange is read below.
            ParamBase txCTCorCDCTypeDef = template.GetParamBase(_txCTCorCDCTypeParamId, false);

            foreach (var paramGroupInformation in analogInfo.TableData)
            {
                var currentParamInfo = paramGroupInformation.ParamsData.FirstOrDefault(p => p.Id == _txCTCorCDCValueParamId);
                if (currentParamInfo == null)
                {
                    continue;
                }
                // Clearing each row's errors before checking means a run reports only its own
                // range errors for parameter 89.
                currentParamInfo.ValidationResult.ValidationErrors.Clear();

                var txCTCorCDCType = paramGroupInformation.ParamsData.FirstOrDefault(p => p.Id == _txCTCorCDCTypeParamId);
                if (txCTCorCDCType != null )
                {
                    if (txCTCorCDCTypeDef.CollectionRange != null)
                    {
                        // The row's type value is translated into a key, and an empty result skips
                        // the check for that row.
                        string itemValue = txCTCorCDCTypeDef.CollectionRange.GetRamData(txCTCorCDCType.Value);
                        if (!string.IsNullOrEmpty(itemValue))
                        {
                            List<string> values = null;
                            // A key absent from the dictionary, such as "4", also skips the check,
                            // so only keys "0" to "3" can raise an error. Example: key "1" with
                            // allowed values ["0.5"] and a value of "5" marks out of range.
                            if (_values.TryGetValue(itemValue, out values) && !values.Contains(currentParamInfo.Value))
                            {
                                currentParamInfo.ValidationResult.ValidationErrors.Add(DataValidationResultType.OutRange);
                            }   
                        }                        
                    }
                }
            }
        }

        private void ParseValues(int txCTCorCDCValueParamId)
        {
            DBParam dbParam = DataBaseAdapter.Instance.FindDbParam(txCTCorCDCValueParamId);
            if (dbParam == null)
            {
                return;
            }

            // All four keys are created even when no range entry parses, so a matched key with an
            // empty list rejects every value.
            _values.Add("0", new List<string> ());
            _values.Add("1", new List<string>());
            _values.Add("2", new List<string>());
            _values.Add("3", new List<string>());

            foreach (DbDefaultRangeValue item in dbParam.RangeIxsanix)
            {
                // An entry is used only when it splits on ',' into exactly two parts and the
                // second part splits on ':' into exactly two pieces, the last of which is kept.
                // Example: "a,b:1.5" keeps "1.5".
                string[] tmps = item.RangeValue.Split(',');
                if (2 == tmps.Length)
                {
                    string[] items=tmps[1].Split(':');
                    if (2 == items.Length)
                    {
                        string value = items[1];
                        // Every kept value goes under "0". A value with a dot after its first
                        // character, such as "1.5", also goes under "1". Any other value, such as
                        // "5" or ".5" (whose dot is at index 0), goes under "2" and "3".
                        _values["0"].Add(value);
                        if (value.IndexOf(".") > 0)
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
