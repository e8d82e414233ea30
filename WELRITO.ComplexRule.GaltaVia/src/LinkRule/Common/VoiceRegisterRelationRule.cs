/*
 * Keeps the voice register parameter's range in step with four initiative flags. The flag at Index
 * 1 maps to range key "0", Index 2 to "1", Index 3 to "2", and Index 4 to "3". On load, or with
 * args that are not a ValueChangedArgs, the full range is cached in VoiceRegisterValues and then
 * filtered to the keys whose flag is "1". On a value change, fewer than two flags at "1" gets an
 * error message. The changed flag is then set back to "1" and returned alone. Otherwise the range
 * is filtered again from the cache.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.Data;
using CommonBase.BaseDefine;
using WELRITO.Config;
using WELRITO.Data.BusinessData;
using DotNet.Language;
namespace WELRITO.ComplexRule.LinkRule.Common
{
    public class VoiceRegisterRelationRule : ComlpexRuleBase
    {

        /// <summary>
        /// Holds the full key-to-label map of the passive range. It is copied on the load path and
        /// read by SetVoiceRegisterRange. Until the first copy it is empty, so filtering then
        /// yields an empty range.
        /// </summary>
        Dictionary<string, string> VoiceRegisterValues = new Dictionary<string, string>();
        public override int GetLinkType()
        {
            return 15;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.TVS_IXSANIX;
        }

        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if ((initiativeParamBases == null) || (passivityParamBases == null) ||
                (relation == null) || !initiativeParamBases.Any() || !passivityParamBases.Any() ||
                (relation.PassivityParamCollection == null) || !relation.PassivityParamCollection.Any())
            {
                return null;
            }


            InitiativeParam NBPriorityConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1);
            InitiativeParam BBPriorityConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2);
            InitiativeParam OnlyNBConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 3);
            InitiativeParam OnlyBBConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 4);

            // The passive entry at Index 1 gives the ParamId of the voice register parameter.
            PassivityParam VoiceRegisterConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 1);

            ParamBase NBPriorityParam = initiativeParamBases.FirstOrDefault(x => x.Id == NBPriorityConfig.ParamId);
            ParamBase BBPriorityParam = initiativeParamBases.FirstOrDefault(x => x.Id == BBPriorityConfig.ParamId);
            ParamBase OnlyNBParam = initiativeParamBases.FirstOrDefault(x => x.Id == OnlyNBConfig.ParamId);
            ParamBase OnlyBBParam = initiativeParamBases.FirstOrDefault(x => x.Id == OnlyBBConfig.ParamId);
            ParamBase VoiceRegisterParam = passivityParamBases.FirstOrDefault(x => x.Id == VoiceRegisterConfig.ParamId);
            // Each dictionary key is the range key its flag controls. For example, if the flags
            // under "1" and "3" are "1", the range offers only keys "1" and "3".
            Dictionary<string, ParamBase> ParamBases = new Dictionary<string, ParamBase>();
            ParamBases.Add("0", NBPriorityParam);
            ParamBases.Add("1", BBPriorityParam);
            ParamBases.Add("2", OnlyNBParam);
            ParamBases.Add("3", OnlyBBParam);

            ValueChangedArgs rowValueChanged = args as ValueChangedArgs;

            //初始化或配置文件改变
            if (args == null || (rowValueChanged == null))
            {

                VoiceRegisterValues = VoiceRegisterParam.CollectionRange.Values.ToDictionary(o => o.Key, p => p.Value);
                var range = GetVoiceRegisterRange(ParamBases);
                SetVoiceRegisterRange(VoiceRegisterParam, range);
                return null;
            }

            // At least two flags must stay at "1". For example, flags 1,0,0,0 after a change give
            // a count of 1, so the change is rejected. The range is not recomputed on this path.
            if ((CheckAllowed(ParamBases)) < 2)
            {

                // The alias shown is the Chinese one when the current language is "zh-CN", and the
                // English one otherwise.
                string name = LanguagePackage.CurrentLanguageType == "zh-CN" ? VoiceRegisterParam.AliasCn : VoiceRegisterParam.AliasEn;
                string Message = string.Format(LanguagePackage.FindKey("MoreThenTwo"), name);
                OnMessageHandler(new MessageEventArgs(Message, MessageTypeEnum.Error));

                // The flag whose Id matches the changed parameter is the one restored to "1".
                var item = ParamBases.FirstOrDefault(x => x.Value.Id == rowValueChanged.CurrentParamBase.Id).Value;
                item.SetRamValue("1",false);
                return new List<ParamBase> { item};
            }

            // An accepted change filters the range again from the cached full map, not from the
            // current range.
            var index = GetVoiceRegisterRange(ParamBases);
            SetVoiceRegisterRange(VoiceRegisterParam,index);
            return null;

        }

        /// <summary>
        /// Only the exact string "1" counts. Any other value counts as off.
        /// </summary>
        private int CheckAllowed(Dictionary<string, ParamBase> parambases)
        {
            int count = 0;
            foreach (var param in parambases)
            {
                if (param.Value.Value == "1")
                {
                    count++;
                }
            }
            return count;
        }

        /// <summary>
        /// The keys come back in dictionary order, which does not matter because the caller uses
        /// them only for Contains.
        /// </summary>
        private List<string> GetVoiceRegisterRange(Dictionary<string, ParamBase> parambases)
        {
            List<string> indexs = new List<string>();
            foreach (var param in parambases)
            {
                if (param.Value.Value == "1")
                {
                    indexs.Add(param.Key);
                }
            }
            return indexs;
        }

        private void SetVoiceRegisterRange(ParamBase VoiceRegister,List<string> index)
        {
            // The entries kept retain their cached labels. Keys that are not in the cache are
            // dropped even if their flag is "1".
            Dictionary<string,string> NewRange= VoiceRegisterValues.Where(x => index.Contains(x.Key)).ToDictionary(o => o.Key, p => p.Value);
            // The old value is captured before SetRange so it can be tested against the new range.
            var oldvalue = VoiceRegister.Value;
            VoiceRegister.SetRange(NewRange,true);
            // When the current value is no longer offered, it falls back to the smallest remaining
            // key. For example, keys "3" and "1" give "1". When no key remains, the value is kept.
            if (NewRange.Count > 0 && !NewRange.ContainsKey(oldvalue))
            {
                List<string> chachedIndex = NewRange.Keys.ToList();
                chachedIndex.Sort();
                VoiceRegister.SetRamValue(chachedIndex[0], false);
            }
        }
    }
}
