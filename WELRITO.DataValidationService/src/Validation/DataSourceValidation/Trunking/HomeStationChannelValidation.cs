/*
 * Fills the allowed choices of the two home-station channel parameters from the channel numbers in
 * block 555, and clears a parameter's errors when its value is among those choices. The choice
 * list starts with "0" mapped to the localized "None" text, then adds each row's channel number.
 * Each channel's list leaves out the other channel's current value, so the two are not offered the
 * same channel. Nothing happens when either parameter or the table is missing, or when the table
 * has no rows.
 */
namespace WELRITO.DataValidationService.Validation.DataSourceValidation.Trunking
{
    using System.Collections.Generic;
    using System.Linq;
    using WELRITO.BusinessData;
    using WELRITO.DataManager;
    using WELRITO.Data.BusinessData;

    using DotNet.Language;



    internal class  HomeStationChannelValidation:ValidationBase
    {
        /// <summary>
        /// Block and parameter IDs that locate the channel table and the two home-channel
        /// parameters.
        /// </summary>
        private int _FixedTSCCListTableID = 555;
        private int _HomeStationChannel1ParamID = 2115;
        private int _HomeStationChannel2ParamID = 2116;

        public int _ChannelNumberParamID = 333;

        public HomeStationChannelValidation()
        {

        }
        #region IValidation 成员

        public override void ValidationData(FileBusinessData data, WELRITO.Data.BusinessData.TemplateBase template)
        {
            ParamInformation _HomeStationChannel1Param = data.AllParams.FirstOrDefault(p => p.Id == _HomeStationChannel1ParamID);
            ParamInformation _HomeStationChannel2Param = data.AllParams.FirstOrDefault(p => p.Id == _HomeStationChannel2ParamID);
            if (_HomeStationChannel1Param == null || _HomeStationChannel2Param == null)
                return;
            TableInformation tabel = data.TablesData.FirstOrDefault(p => p.BlockId == _FixedTSCCListTableID);
            if (tabel == null || !tabel.TableData.Any())
                return;
            // Keys and values hold the same channel text, except for "0", whose value is the
            // localized "None". ContainsValue below therefore also matches a parameter that shows
            // "None".
            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add("0", LanguagePackage.FindKey("None"));
            tabel.TableData.ForEach(table =>
                {
                    string value = table.ParamsData.FirstOrDefault(p => p.Id == _ChannelNumberParamID).Value;
                 // A repeated channel number, or "0", is kept only once.
                 if (!dic.ContainsKey(value))
                     dic.Add(value, value);
                });
          
            //homechannel1
            if (dic.ContainsValue(_HomeStationChannel1Param.Value))
            {
                _HomeStationChannel1Param.ValidationResult.ValidationErrors.Clear();
            }
            //homechannel2
            if (dic.ContainsValue(_HomeStationChannel2Param.Value))
            {
                _HomeStationChannel2Param.ValidationResult.ValidationErrors.Clear();
            }

            // Example: with rows "3" and "5", channel 1 at "3" and channel 2 at "5", channel 1
            // gets {0, 3}. After "5" is added back and "3" removed, channel 2 gets {0, 5}.
            ParamBase homeStationChannel1Base = template.GetParamBase(_HomeStationChannel1ParamID, false);
            if (_HomeStationChannel2Param.Value != LanguagePackage.FindKey("None"))
            {
                dic.Remove(_HomeStationChannel2Param.Value);
            }
            homeStationChannel1Base.SetRange(dic, true);

            ParamBase homeStationChannel2Base = template.GetParamBase(_HomeStationChannel2ParamID, false);
            if (_HomeStationChannel2Param.Value != LanguagePackage.FindKey("None"))
            {
                dic.Add(_HomeStationChannel2Param.Value, _HomeStationChannel2Param.Value);
            }
            if (_HomeStationChannel1Param.Value != LanguagePackage.FindKey("None"))
            {
                dic.Remove(_HomeStationChannel1Param.Value);
            }
            homeStationChannel2Base.SetRange(dic, true);
        }

        #endregion
    }
}
