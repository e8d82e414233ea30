/*
 * Limits the two home-station channel choices to the channels in the Fixed TSCC List table plus a
 * None option, and keeps the two choices from matching each other. It returns early if either
 * home-channel parameter or the list table is absent, or if the list is empty. It builds a channel
 * dictionary keyed and valued by channel number and clears the errors of each home channel whose
 * value is an option. Each home-channel template parameter then gets as its range the options
 * without the other channel's current value.
 */
using WELRITO.BusinessData;
using WELRITO.Data.BusinessData;
using System.Collections.Generic;
using System.Linq;

namespace WELRITO.DataValidationService.Validation.DataSourceValidation.Trunking
{
    /// <summary>
    /// 主场通道检验
    /// </summary>
    class HomeStationChannelValidation : ValidationBase
    {
        private int _FixedTSCCListTableID = 555;//Fixed TSCC List
        private int _HomeStationChannel1ParamID = 2115;
        private int _HomeStationChannel2ParamID = 2116;
        public int _ChannelNumberParamID = 333;

        /// <summary>
        /// 数据有效性验证
        /// </summary>
        /// <param name="data"></param>
        /// <param name="template"></param>
        public override void ValidationData(FileBusinessData data, TemplateBase template)
        {
            var homeStationChannel1 = data.AllParams.FirstOrDefault(p => p.Id == _HomeStationChannel1ParamID);
            var homeStationChannel2 = data.AllParams.FirstOrDefault(p => p.Id == _HomeStationChannel2ParamID);

            if (homeStationChannel1 == null || homeStationChannel2 == null)
                return;

            var fixedTSCCTable = data.TablesData.FirstOrDefault(p => p.BlockId == _FixedTSCCListTableID);//Fixed TSCC List

            if (fixedTSCCTable == null || !fixedTSCCTable.TableData.Any())
                return;

            // Key "0" holds the localized None text as its value, so ContainsValue below matches a
            // home channel that is set to None.
            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add("0", DotNet.Language.LanguagePackage.FindKey("None"));
            fixedTSCCTable.TableData.ForEach(table =>
            {
                var chanelParam = table.ParamsData.FirstOrDefault(p => p.Id == _ChannelNumberParamID).Value;
                // Keys are channel values, so a duplicate channel in the list, or "0", is kept once;
                // a list row that has no channel number parameter throws here.
                if (!dic.ContainsKey(chanelParam))
                {
                    dic.Add(chanelParam, chanelParam);
                }
            });

            // All errors of the parameter are cleared, not only channel errors, when its value is
            // one of the options.
            if (dic.ContainsValue(homeStationChannel1.Value))
            {
                homeStationChannel1.ValidationResult.ValidationErrors.Clear();
            }

            if (dic.ContainsValue(homeStationChannel2.Value))
            {
                homeStationChannel2.ValidationResult.ValidationErrors.Clear();
            }

            var homeChannel1Param = template.GetParamBase(_HomeStationChannel1ParamID);
            // Channel 2's value is removed before channel 1's range is set, so channel 1 cannot
            // pick it. Channel entries use the same text for key and value, so removing by the
            // value works. Example: with list channels 3 and 5 and channel 2 on 5, channel 1 gets
            // None and 3.
            if (homeStationChannel2.Value != DotNet.Language.LanguagePackage.FindKey("None"))
            {
                dic.Remove(homeStationChannel2.Value);
            }
            homeChannel1Param.SetRange(dic);

            var homeChannel2Param = template.GetParamBase(_HomeStationChannel2ParamID);
            // The removed channel is added back before channel 1's value is removed, so channel
            // 2's range keeps its own value but not channel 1's. Continuing the example with
            // channel 1 on 3, channel 2 gets None and 5.
            if (homeStationChannel2.Value != DotNet.Language.LanguagePackage.FindKey("None"))
            {
                dic.Add(homeStationChannel2.Value, homeStationChannel2.Value);
            }

            if (homeStationChannel1.Value != DotNet.Language.LanguagePackage.FindKey("None"))
            {
                dic.Remove(homeStationChannel1.Value);
            }
            
            homeChannel2Param.SetRange(dic);
        }
    }
}
