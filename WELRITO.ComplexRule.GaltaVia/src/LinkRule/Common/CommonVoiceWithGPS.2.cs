/*
 * Turns the Index 1 passive parameter on or off from two initiative parameters, a switch at Index
 * 1 and a control at Index 2. When either of them is "0", the passive parameter is disabled and
 * its shown value is moved to the range entry with key "0". The rule returns null without changing
 * anything for updates whose source is not a block, when the inputs are empty, or when any of the
 * three parameters cannot be found.
 */
using AstUtility;
using CommonBase.BaseDefine;
using DotNet.Language;
using DotNet.Utilities;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Documents;

namespace WELRITO.ComplexRule.LinkRule.Common
{
    public class CommonVoiceWithGPS : ComlpexRuleBase
    {
        public override int GetLinkType()
        {
            return 14;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.Common;
        }

        protected override ICollection<ParamBase> AppliedPassivityParamRule(
            ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases,
            ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // The passive link list is checked here because the Index 1 entry is read from it
            // below.
            if (initiativeParamBases == null ||
               passivityParamBases == null ||
               relation == null ||
               !initiativeParamBases.Any() ||
               !passivityParamBases.Any() ||
               relation.PassivityParamCollection == null ||
               !relation.PassivityParamCollection.Any())
            {
                return null;
            }
            var GPSSwitchConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1);
            var GPSControlConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2);
            var VoiceWithGPSConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 1);

            var GPSSwitch = initiativeParamBases.FirstOrDefault(x => x.Id == GPSSwitchConfig.ParamId);
            var GPSControl = initiativeParamBases.FirstOrDefault(x => x.Id == GPSControlConfig.ParamId);
            var VoiceWithGPS = passivityParamBases.FirstOrDefault(x => x.Id == VoiceWithGPSConfig.ParamId);

            // A call with null args still passes; only a non-null args from a source other than a
            // block is rejected.
            if (args != null && args.Source != UpdateSource.Block)
            {
                return null;
            }

            if (GPSSwitch == null || GPSControl == null || VoiceWithGPS == null)
            {
                return null;
            }

            // Either value being "0" wins over the enabling branch below.
            if (GPSSwitch.Value.Equals("0") || GPSControl.Value.Equals("0"))
            {
                VoiceWithGPS.Enable = false;
                if (VoiceWithGPS.CollectionRange != null)
                { 
                    var rangeValues = VoiceWithGPS.CollectionRange.Values;
                    // The display text stored under key "0" becomes the shown value, so a disabled
                    // parameter shows its off choice.
                    var value = rangeValues.FirstOrDefault(x => x.Key == "0").Value; 
                    VoiceWithGPS.SetUIValue(value, false);
                }
            }
            else if (GPSSwitch.Value.Equals("1") || GPSControl.Value.Equals("2"))
            {
                VoiceWithGPS.Enable = true;
            }

            return passivityParamBases;
        }

    }
}
