/*
 * Checks each row of the table with block id 1. When parameter 38 shows the display text for RAM
 * value "2", parameter 3934 must show the display text for RAM value "1": parameter 38 is marked
 * DataWrong if it does not, and that error is cleared if it does. The display texts are looked up
 * once, in the constructor, from the parameter database, one per language. They are compared with
 * each row's Value text, so the terminal's Language decides which text counts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.BusinessData;
using WELRITO.Data.BusinessData;
using WELRITO.DataBaseService;

namespace WELRITO.DataValidationService.Other
{
    /// <summary>
    /// “通话中发射是否允许”参数的优先打断值与位置7参数的取值（ON|OFF）
    /// </summary>
    class InCallTXAdmitValueValidation : ValidationBase
    {

        readonly int _inCallTXAdmitParamId = 38;
        readonly int _priorityInterruptEncodeParamId = 3934;
        readonly int _digitalChannelBlockId = 1;

        /// <summary>
        /// Maps a language code to its display text; GetUiValues fills it with at most the keys
        /// zh-CN and en-US.
        /// </summary>
        private Dictionary<string, string> _priorityInterruptTexts;
        private Dictionary<string, string> _onTexts;

        readonly string _priorityInterruptRamValue = "2";
        readonly string _onRamValue = "1";

        public InCallTXAdmitValueValidation()
        {
            if (_priorityInterruptTexts == null)
            {
                _priorityInterruptTexts = GetUiValues(_inCallTXAdmitParamId, _priorityInterruptRamValue);
            }

            if (_onTexts == null)
            {
                _onTexts = GetUiValues(_priorityInterruptEncodeParamId, _onRamValue);
            }
        }
        public override void ValidationData(FileBusinessData data, TemplateBase template)
        {
            TableInformation digitalChannelTableInformation = data.TablesData.FirstOrDefault(p => p.BlockId == _digitalChannelBlockId);

            //没有找到数字通道页或者数字通道页为空
            if (digitalChannelTableInformation == null || !digitalChannelTableInformation.TableData.Any())
            {
                return;
            }

            // Both parameters must exist in the first row; otherwise no row is checked.
            ParamInformation inCallTXAdmitParamInformation =
                digitalChannelTableInformation.TableData.FirstOrDefault().ParamsData.FirstOrDefault(
                    p => p.Id == _inCallTXAdmitParamId);


            ParamInformation priorityInterruptEncodeInformation =
                digitalChannelTableInformation.TableData.FirstOrDefault().ParamsData.FirstOrDefault(
                    p => p.Id == _priorityInterruptEncodeParamId);

            //没有找到“通话中发射是否允许”和“位置7”参数
            if (inCallTXAdmitParamInformation == null || priorityInterruptEncodeInformation == null)
            {
                return;
            }

            // Parameter positions come from the first row only and are reused for every row, so
            // all rows are expected to list their parameters in the same order.
            int inCallTXAdmitParamIndex = digitalChannelTableInformation.TableData.FirstOrDefault().ParamsData.IndexOf(inCallTXAdmitParamInformation);

            int priorityInterruptEncodeParamIndex =
                digitalChannelTableInformation.TableData.FirstOrDefault().ParamsData.IndexOf(
                    priorityInterruptEncodeInformation);

            foreach (var paramGroupInformation in digitalChannelTableInformation.TableData)
            {
                // ElementAt returns whatever parameter sits at that position, whatever its id, and
                // throws when the row is shorter than the index.
                inCallTXAdmitParamInformation = paramGroupInformation.ParamsData.ElementAt(inCallTXAdmitParamIndex);
                if (inCallTXAdmitParamInformation != null)
                {

                    // The terminal language must be a key of the map, either zh-CN or en-US; the
                    // indexer throws for any other value, and also when the database lookup
                    // produced no text for that language.
                    String priorityInterrupUiValue = _priorityInterruptTexts[data.TerminalData.Language];
                    // Rows whose value is not the priority-interrupt text are left untouched,
                    // including any DataWrong set on them earlier.
                    if (inCallTXAdmitParamInformation.Value.Equals(priorityInterrupUiValue))
                    {
                        priorityInterruptEncodeInformation = paramGroupInformation.ParamsData.ElementAt(priorityInterruptEncodeParamIndex);

                        if (priorityInterruptEncodeInformation != null)
                        {
                            String onUiValue = _onTexts[data.TerminalData.Language];
                            if (!priorityInterruptEncodeInformation.Value.Equals(onUiValue))
                            {
                                if (!inCallTXAdmitParamInformation.ValidationResult.ValidationErrors.Contains(DataValidationResultType.DataWrong))
                                {
                                    inCallTXAdmitParamInformation.ValidationResult.AddValidationError(DataValidationResultType.DataWrong);
                                }
                            }
                            else
                            {
                                // Matching text removes a DataWrong added by an earlier run, so
                                // running again after an edit clears the mark.
                                inCallTXAdmitParamInformation.ValidationResult.RemoveValidationError(DataValidationResultType.DataWrong);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds the language map for one RAM value. The first RangeCns entry whose parsed
        /// collection contains the value supplies the zh-CN text, then RangeIxsanix is scanned the
        /// same way for en-US. An unknown parameter id yields an empty map.
        /// </summary>
        private Dictionary<string, string> GetUiValues(int paramId, string ramValue)
        {
            Dictionary<string, string> returnValue = new Dictionary<string, string>();
            DBService.DBData.DBParam paramOfDb = DataBaseAdapter.Instance.FindDbParam(paramId);
            if (paramOfDb == null)
            {
                return returnValue;
            }

            // One CollectionRange object is passed by reference to every parse call and reused
            // across both loops.
            CollectionRange collectionRange = null;
            foreach (var rangeDefault in paramOfDb.RangeCns)
            {
                if (string.IsNullOrEmpty(rangeDefault.RangeValue))
                {
                    continue;
                }

                RangeParser.ParseCollectionRange(rangeDefault.RangeValue,
                    (DBService.Common.EnumsDefine.DataUnitType)paramOfDb.DataUnitType,
                    ref collectionRange);

                if (collectionRange != null)
                {
                    if (collectionRange.ContainsRamValue(ramValue))
                    {
                        returnValue.Add("zh-CN", collectionRange.GetUiValue(ramValue));
                        break;
                    }
                }
            }

            // If no RangeCns entry produced a collection, RangeIxsanix is not read and the map
            // stays empty.
            if (collectionRange == null)
            {
                return returnValue;
            }

            // Emptied before the second pass, which parses into this same object.
            collectionRange.Clear();


            foreach (var rangeDefault in paramOfDb.RangeIxsanix)
            {
                if (string.IsNullOrEmpty(rangeDefault.RangeValue))
                {
                    continue;
                }

                RangeParser.ParseCollectionRange(rangeDefault.RangeValue,
                    (DBService.Common.EnumsDefine.DataUnitType)paramOfDb.DataUnitType,
                    ref collectionRange);

                if (collectionRange.ContainsRamValue(ramValue))
                {
                    returnValue.Add("en-US", collectionRange.GetUiValue(ramValue));
                    break;
                }
            }
            return returnValue;
        }
    }
}
