/*
 * Links a voice-with-GPS passive parameter to two GPS initiative parameters, and acts only when
 * args is null or its Source is BaseData. The relation's initiative entries at Index 1 and 2 and
 * its passive entry at Index 1 give the ParamIds. Those ids pick the actual parameters out of the
 * collections passed in. If either GPS value is "0", the passive parameter is disabled and shown
 * with the label of its range key "0". Otherwise, a switch value of "1" or a control value of "2"
 * enables it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.Data;
using CommonBase.BaseDefine;
using WELRITO.Config;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;

namespace WELRITO.ComplexRule.LinkRule.Common
{
    public class CommonVoiceWithGPS : ComlpexRuleBase
    {

        public override int GetLinkType()
        {
            //通话提醒功能(+GPS)
            return 14;
        }

        public override LinkProductType GetProdcutType()
        {
            //十万级：特殊处理，配置文件中有项目级指定机型
            return LinkProductType.TVS100K_IXSANIX;
        }

        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // Each missing or empty input ends the rule with null before any lookup is made.
            if ((initiativeParamBases == null) || (passivityParamBases == null) ||
                (relation == null) || !initiativeParamBases.Any() || !passivityParamBases.Any() ||
                (relation.PassivityParamCollection == null) || !relation.PassivityParamCollection.Any())
            {
                return null;
            }

            // Each config entry is found by its Index, and its ParamId is then matched against the
            // Id of the parameters passed in.
            InitiativeParam GPSSwitchConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1);
            InitiativeParam GPSControlConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2);

            PassivityParam VoiceWithGPSConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 1);

            ParamBase GPSSwitchParam = initiativeParamBases.FirstOrDefault(x => x.Id == GPSSwitchConfig.ParamId);
            ParamBase GPSControlParam = initiativeParamBases.FirstOrDefault(x => x.Id == GPSControlConfig.ParamId);

            ParamBase VoiceWithGPSParam = passivityParamBases.FirstOrDefault(x => x.Id == VoiceWithGPSConfig.ParamId);

            //不是初始化
            if ((args != null) && (args.Source != UpdateSource.BaseData))
            {
                return null;
            }

            // If any of the three parameters is absent from the passed collections, nothing is
            // changed.
            if ((GPSSwitchParam == null) || (GPSControlParam == null) || (VoiceWithGPSParam == null))
            {
                return null;
            }

            // The "0" test runs first, so a "0" on either side wins. For example, switch "1" with
            // control "0" disables the parameter. Switch "2" with control "1" matches neither
            // branch and leaves Enable unchanged.
            if (GPSSwitchParam.Value.Equals("0") || GPSControlParam.Value.Equals("0"))
            {
                //禁止提供GPS数据传输（就不允许勾选，否则置灰，当选中禁用时，视为无效）
                VoiceWithGPSParam.Enable = false;

                //当值为1时按原页面默认值传输；当值为0则GPS数据不传输
                if (VoiceWithGPSParam.CollectionRange != null)
                {
                    // The display value comes from the range entry whose key is "0".
                    string DisableValue = VoiceWithGPSParam.CollectionRange.Values.FirstOrDefault(x => x.Key == "0").Value;
                    VoiceWithGPSParam.SetUIValue(DisableValue, false);
                }
                
            }
            else if (GPSSwitchParam.Value.Equals("1") || GPSControlParam.Value.Equals("2"))
            {
                //开启
                VoiceWithGPSParam.Enable = true;
            }


            // The passive collection is returned even when neither branch changed anything.
            return passivityParamBases;
        }
    }
}
