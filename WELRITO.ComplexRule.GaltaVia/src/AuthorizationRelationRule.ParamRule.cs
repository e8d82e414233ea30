/*
 * Reacts to a changed parameter in an authorization relation. It reads nine initiative parameters
 * in a fixed index order, adjusts their Enable and Value fields so the radio and pure-digital
 * modes exclude each other, and builds two dictionaries of 0/1 flags keyed by localized page and
 * category names. Which flags are written depends on whether the edited parameter is the radio
 * (index 0), the pure-digital one (index 1) or another one; the roam, encrypt and analog values
 * then add their own flags and call helper methods with the same template. For certain model
 * numbers, option "7" is also removed from a fixed set of parameters in block 50 before the flags
 * are raised through OnAuthorizationRelationHandler.
 */
using System.Collections.Generic;
using System.Linq;
using CommonBase.BaseDefine;
using WELRITO.Config;
using WELRITO.ComplexRule;
using DotNet.Language;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;

namespace WELRITO.ComplexRule
{
    public partial class AuthorizationRelationRule : ComlpexRuleBase
    {
        /// <summary>
        /// Returns null without raising anything when an input is missing or empty, when args is
        /// not a ValueChangedArgs, or when the template has no model number. Otherwise it returns
        /// passivityParamBases as passed in, without adding or removing entries.
        /// </summary>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases,
            ICollection<ParamBase> passivityParamBases, ComplexLink relation,
            BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null || passivityParamBases == null || relation == null ||
                !initiativeParamBases.Any() || !passivityParamBases.Any() || args == null)
            {
                return null;
            }
            // ValueChangedArgs is needed because its CurrentParamBase decides which of the three
            // branches below runs.
            var valueArgs = args as ValueChangedArgs;
            if(valueArgs == null)
            {
                return null;
            }
            if (template == null || string.IsNullOrEmpty(template.ModelNumber))
            {
                return null;
            }
            // Only the first character of ModelNumber is tested. When it is '3', the OneTouchCall
            // and Network page flags are forced to 1 at the end, overriding whatever the branches
            // chose.
            bool isTrunked = template.ModelNumber[0] == '3';
            // Each role is found by taking the relation entry with the given Index and matching
            // its ParamId against the initiative list. Index 0 is radio, 1 pure digital, 2 rssi, 3
            // roam, 4 and 5 the two GPS entries, 6 analog, 7 encrypt and 8 radio information, so
            // the relation's indexes define what each variable means.
            var radio = initiativeParamBases.FirstOrDefault(x =>
            relation.InitiativeParamCollection.FirstOrDefault(m => m.Index == 0).ParamId == x.Id);
            var pureDigital = initiativeParamBases.FirstOrDefault(x =>
            relation.InitiativeParamCollection.FirstOrDefault(m => m.Index == 1).ParamId == x.Id);
            var rssi = initiativeParamBases.FirstOrDefault(x =>
            relation.InitiativeParamCollection.FirstOrDefault(m => m.Index == 2).ParamId == x.Id);
            var roam = initiativeParamBases.FirstOrDefault(x =>
            relation.InitiativeParamCollection.FirstOrDefault(m => m.Index == 3).ParamId == x.Id);
            var gpsModel = initiativeParamBases.FirstOrDefault(x =>
            relation.InitiativeParamCollection.FirstOrDefault(m => m.Index == 4).ParamId == x.Id);
            var gpsNormal = initiativeParamBases.FirstOrDefault(x =>
            relation.InitiativeParamCollection.FirstOrDefault(m => m.Index == 5).ParamId == x.Id);
            var analog = initiativeParamBases.FirstOrDefault(x =>
            relation.InitiativeParamCollection.FirstOrDefault(m => m.Index == 6).ParamId == x.Id);
            var encrypt = initiativeParamBases.FirstOrDefault(x =>
            relation.InitiativeParamCollection.FirstOrDefault(m => m.Index == 7).ParamId == x.Id);
            var radioinformation = initiativeParamBases.FirstOrDefault(x =>
            relation.InitiativeParamCollection.FirstOrDefault(m => m.Index == 8).ParamId == x.Id);
            // Both dictionaries map a name from LanguagePackage.FindKey to an integer flag.
            // Because Add is used, each key may be written only once per call, except where the
            // trunked step below checks for the key first.
            var dictPageVisibility = new Dictionary<string, int>();
            var dictSkinVisibility = new Dictionary<string,int>();
            //射频信息显示
            if (radioinformation.Value == "1")
            {
                // The flag is the inverse of the value: "1" yields 0, and anything else, including
                // null, yields 1. Roam, Encrypt and AnalogService follow the same pattern below.
                dictSkinVisibility.Add(LanguagePackage.FindKey("RadioInformation"), 0);
            }
            else
            {
                dictSkinVisibility.Add(LanguagePackage.FindKey("RadioInformation"), 1);
            }
            // Only the parameter that was just edited drives a mode switch. The final else branch
            // only reflects the current state and changes no parameters.
            if (radio.Id == valueArgs.CurrentParamBase.Id)
            {
                if (radio.Value == "1")
                {
                    // If radio is "1" but PureDigitalOpen returns false, this branch writes no
                    // page flags and changes no parameters; the later roam, encrypt and analog
                    // steps still run.
                    if(PureDigitalOpen(template))
                    {
                        dictPageVisibility.Add(LanguagePackage.FindKey("AnalogSetting"), 1);
                        dictPageVisibility.Add(LanguagePackage.FindKey("AnalogChannel"), 1);
                        dictPageVisibility.Add(LanguagePackage.FindKey("AnalogEmergency"), 1);
                        dictPageVisibility.Add(LanguagePackage.FindKey("VoiceService"), 0);
                        dictPageVisibility.Add(LanguagePackage.FindKey("Network"), 0);
                        dictPageVisibility.Add(LanguagePackage.FindKey("DigitalChannel"), 0);
                        dictPageVisibility.Add(LanguagePackage.FindKey("DigitalEmergency"), 0);
                        dictPageVisibility.Add(LanguagePackage.FindKey("RadioAlias"), 0);
                        dictSkinVisibility.Add(LanguagePackage.FindKey("DigitalSetting"), 0);
                        dictSkinVisibility.Add(LanguagePackage.FindKey("Contacts"), 0);
                        //关联逻辑
                        pureDigital.Value = "0";
                        // Trace of turning radio on: analog becomes disabled and "0", and pure
                        // digital becomes "0". Further down this means TwoToneClose runs and
                        // AnalogService gets 1. OneTouchCall is not added because pure digital is
                        // now "0", unless the model is trunked.
                        analog.Enable = false;
                        analog.Value = "0";
                        rssi.Enable = true;
                        roam.Enable = true;
                        gpsModel.Enable = true;
                        gpsNormal.Enable = true;
                        encrypt.Enable = true;
                    }
                }
                else
                {
                    // Turning radio off only re-enables analog and writes 0 for the three analog
                    // pages; pure digital and its dependent options keep their current values.
                    analog.Enable = true;
                    PureDigitalClose(template);
                    dictPageVisibility.Add(LanguagePackage.FindKey("AnalogSetting"), 0);
                    dictPageVisibility.Add(LanguagePackage.FindKey("AnalogChannel"), 0);
                    dictPageVisibility.Add(LanguagePackage.FindKey("AnalogEmergency"), 0);
                }
            }
            else if (pureDigital.Id == valueArgs.CurrentParamBase.Id)
            {
                // Turning pure digital on clears and disables rssi, roam, both GPS options and
                // encryption. As a result, the later steps always take RoamClose and EncryptClose,
                // with Roam and Encrypt flags of 1.
                if (pureDigital.Value == "1")
                {
                    analog.Enable = true;

                    //关联逻辑
                    rssi.Enable = false;
                    roam.Enable = false;
                    gpsModel.Enable = false;
                    gpsNormal.Enable = false;
                    encrypt.Enable = false;

                    rssi.Value = "0";
                    roam.Value = "0";
                    gpsModel.Value = "0";
                    gpsNormal.Value = "0";
                    encrypt.Value = "0";

                    // PureAnalogOpen receives the analog parameter, so whatever value it leaves
                    // there decides the analog step below. Radio is then set to "0", mirroring how
                    // the radio branch clears pure digital.
                    PureAnalogOpen(template, analog);
                    radio.Value = "0";
                    dictPageVisibility.Add(LanguagePackage.FindKey("AnalogSetting"), 0);
                    dictPageVisibility.Add(LanguagePackage.FindKey("AnalogChannel"), 0);
                    dictPageVisibility.Add(LanguagePackage.FindKey("AnalogEmergency"), 0);
                    dictPageVisibility.Add(LanguagePackage.FindKey("VoiceService"), 1);
                    dictPageVisibility.Add(LanguagePackage.FindKey("Network"), 1);
                    dictPageVisibility.Add(LanguagePackage.FindKey("DigitalChannel"), 1);
                    dictPageVisibility.Add(LanguagePackage.FindKey("DigitalEmergency"), 1);
                    dictPageVisibility.Add(LanguagePackage.FindKey("RadioAlias"), 1);
                    dictSkinVisibility.Add(LanguagePackage.FindKey("DigitalSetting"), 1);
                    dictSkinVisibility.Add(LanguagePackage.FindKey("Contacts"), 1);
                }
                else
                {
                    // Turning pure digital off re-enables the five options but leaves their values
                    // unchanged.
                    rssi.Enable = true;
                    roam.Enable = true;
                    gpsModel.Enable = true;
                    gpsNormal.Enable = true;
                    encrypt.Enable = true;
                    PureAnalogClose(template, analog);
                    dictPageVisibility.Add(LanguagePackage.FindKey("VoiceService"), 0);
                    dictPageVisibility.Add(LanguagePackage.FindKey("Network"), 0);
                    dictPageVisibility.Add(LanguagePackage.FindKey("DigitalChannel"), 0);
                    dictPageVisibility.Add(LanguagePackage.FindKey("DigitalEmergency"), 0);
                    dictPageVisibility.Add(LanguagePackage.FindKey("RadioAlias"), 0);
                    dictSkinVisibility.Add(LanguagePackage.FindKey("DigitalSetting"), 0);
                    dictSkinVisibility.Add(LanguagePackage.FindKey("Contacts"), 0);
                }
            }
            else
            {
                // If both radio and pure digital are "1", only the analog pages are flagged. If
                // both are "0", no mode flags are written here.
                if (radio.Value == "1")
                {
                    dictPageVisibility.Add(LanguagePackage.FindKey("AnalogSetting"), 1);
                    dictPageVisibility.Add(LanguagePackage.FindKey("AnalogChannel"), 1);
                    dictPageVisibility.Add(LanguagePackage.FindKey("AnalogEmergency"), 1);
                }
                else if (pureDigital.Value == "1")
                {
                    dictPageVisibility.Add(LanguagePackage.FindKey("VoiceService"), 1);
                    dictPageVisibility.Add(LanguagePackage.FindKey("Network"), 1);
                    dictPageVisibility.Add(LanguagePackage.FindKey("DigitalChannel"), 1);
                    dictPageVisibility.Add(LanguagePackage.FindKey("DigitalEmergency"), 1);
                    dictPageVisibility.Add(LanguagePackage.FindKey("RadioAlias"), 1);
                    dictSkinVisibility.Add(LanguagePackage.FindKey("DigitalSetting"), 1);
                    dictSkinVisibility.Add(LanguagePackage.FindKey("Contacts"), 1);
                }
            }
            // Roam and encrypt are evaluated after the mode branches, so they see any values those
            // branches just reset to "0".
            if (roam.Value == "1")
            {
                RoamOpen(template);
                dictSkinVisibility.Add(LanguagePackage.FindKey("Roam"), 0);
            }
            else
            {
                RoamClose(template);
                dictSkinVisibility.Add(LanguagePackage.FindKey("Roam"), 1);
            }
            if (encrypt.Value == "1")
            {
                // Both encrypt helpers receive pureDigital and radio, carrying the mode values as
                // updated above.
                EncryptOpen(template, pureDigital, radio);
                dictPageVisibility.Add(LanguagePackage.FindKey("Encrypt"), 0);
            }
            else
            {
                EncryptClose(template, pureDigital, radio);
                dictPageVisibility.Add(LanguagePackage.FindKey("Encrypt"), 1);
            }
            if (analog.Value == "1")
            {
                TwoToneOpen(template);
                dictSkinVisibility.Add(LanguagePackage.FindKey("AnalogService"), 0);
                dictPageVisibility.Add(LanguagePackage.FindKey("OneTouchCall"), 0);
            }
            else
            {
                TwoToneClose(template, pureDigital);
                dictSkinVisibility.Add(LanguagePackage.FindKey("AnalogService"), 1);
                // OneTouchCall gets a 1 only when analog is off and pure digital is on. With both
                // off, no OneTouchCall key is added unless the trunked step adds it.
                if(pureDigital.Value == "1")
                {
                    dictPageVisibility.Add(LanguagePackage.FindKey("OneTouchCall"), 1);
                }
            }
            if(isTrunked)
            {
                // OneTouchCall and Network may already be present from the steps above, and
                // Dictionary.Add would throw on a duplicate key, so an existing entry is
                // overwritten instead.
                if(dictPageVisibility.ContainsKey(LanguagePackage.FindKey("OneTouchCall")))
                {
                    dictPageVisibility[LanguagePackage.FindKey("OneTouchCall")] = 1;
                }
                else
                {
                    dictPageVisibility.Add(LanguagePackage.FindKey("OneTouchCall"), 1);
                }
                if(dictPageVisibility.ContainsKey(LanguagePackage.FindKey("Network")))
                {
                    dictPageVisibility[LanguagePackage.FindKey("Network")] = 1;
                }
                else
                {
                    dictPageVisibility.Add(LanguagePackage.FindKey("Network"), 1);
                }
            }
            // Compares the two characters at positions 39 and 40 of ModelNumber; this relies on
            // the model number being at least 41 characters long.
            if (template.ModelNumber.Substring(39, 2) == "31")
            {
                var userBehavior = BlockDataFactory.Instance.FindBlockData(50, template, false);
                int[] paramKeys = {6105,6106,1466,1461,6124,6125,6126,6127,6128,6129,6468,6469};
                // Only parameters whose Id is one of the twelve listed keys are touched. The
                // filter is lazy, so Count() and the foreach each enumerate it.
                IEnumerable<ParamBase> lstParams = userBehavior.Params.Where(x => paramKeys.Contains(x.Id));
                if (lstParams != null && lstParams.Count() > 0)
                {
                    Dictionary<string, string> dictRange;
                    foreach (var param in lstParams)
                    {
                        // Parameters with no range, or an empty range, are skipped.
                        if (param.CollectionRange == null ||
                        param.CollectionRange.Values == null ||
                        param.CollectionRange.Values.Count == 0)
                        {
                            continue;
                        }
                        // The range is copied into a new dictionary so that Remove does not alter
                        // CollectionRange.Values directly. SetRange is called only when key "7"
                        // was present, so other parameters keep their range untouched.
                        dictRange = new Dictionary<string, string>(param.CollectionRange.Values);
                        if (dictRange.ContainsKey("7"))
                        {
                            dictRange.Remove("7");
                            param.SetRange(dictRange, true);
                        }
                    }
                }
            }
            // Raised on every call that passed the input checks. Handlers always receive at least
            // the RadioInformation, Roam and AnalogService category flags and the Encrypt page
            // flag, plus the trunked overrides where they apply.
            base.OnAuthorizationRelationHandler(new AuthorizationRelationEventArgs()
            {
                UiPageVisibilityRelation = dictPageVisibility,
                UiCatagoryVisibilityRelation = dictSkinVisibility,
                IsInit = false
            });
            return passivityParamBases;
        }

    }
}
