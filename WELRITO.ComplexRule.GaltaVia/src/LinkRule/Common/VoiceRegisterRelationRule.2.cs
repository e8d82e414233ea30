/*
 * Registered as link type 15, the rule narrows the choices of a passive voice-register parameter
 * to the options switched on by four initiative flag parameters. Each flag whose value is "1"
 * keeps the range entry with its matching key. On initialization, or on any event that is not a
 * ValueChangedArgs, the rule stores the parameter's current range and then filters it. On a value
 * change, the rule first requires at least two flags to stay on; otherwise it warns and sets the
 * changed flag back to "1".
 */
using System.Collections.Generic;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using CommonBase.BaseDefine;
using System.Linq;
using DotNet.Language;

namespace WELRITO.ComplexRule.LinkRule.Common
{
    /// <summary>
    /// VoiceRegisterValues holds the range captured on the non-value-change path, and value changes
    /// filter this stored copy rather than the range the parameter currently shows.
    /// </summary>
    public class VoiceRegisterRelationRule : ComlpexRuleBase
    {
        /*0-禁止登录，1-优先登录NB，2-优先登录BB，3-仅允许登录NB，4-仅允许登录BB*/
        private Dictionary<string, string> VoiceRegisterValues=new  Dictionary<string, string>();
        public override int GetLinkType()
        {
            /*0-禁止登录，1-优先登录NB，2-优先登录BB，3-仅允许登录NB，4-仅允许登录BB*/
            return 15;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.G2All;
        }

        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases,
                                                                            ComplexLink relation, BaseSourceArgs args,
                                                                            TemplateBase template = null)
        {

            if (initiativeParamBases == null || passivityParamBases == null || relation == null ||
                !initiativeParamBases.Any() ||
                !passivityParamBases.Any() || relation.PassivityParamCollection == null || !relation.PassivityParamCollection.Any())
            {
                return null;
            }
            var NBPriorityConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1);
            var BBPriorityConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2);
            var OnlyNBConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 3);
            var OnlyBBConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 4);
            var VoiceRegisterConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 1);
            var NB_Priority = initiativeParamBases.FirstOrDefault(x => x.Id == NBPriorityConfig.ParamId);
            var BB_Priority = initiativeParamBases.FirstOrDefault(x => x.Id == BBPriorityConfig.ParamId);
            var OnlyNB = initiativeParamBases.FirstOrDefault(x => x.Id == OnlyNBConfig.ParamId);
            var OnlyBB = initiativeParamBases.FirstOrDefault(x => x.Id == OnlyBBConfig.ParamId);
            var VoiceRegister = passivityParamBases.FirstOrDefault(x => x.Id == VoiceRegisterConfig.ParamId);
            // Insertion order fixes the keys as NB priority "0", BB priority "1", only NB "2" and
            // only BB "3". These keys are matched against the keys of the voice-register range.
            Dictionary<string, ParamBase> parambases=new Dictionary<string, ParamBase>();
            parambases.Add("0", NB_Priority);
            parambases.Add("1", BB_Priority);
            parambases.Add("2",OnlyNB);
            parambases.Add("3",OnlyBB);

            var rowValueChanged = args as ValueChangedArgs;
            if (args == null||rowValueChanged==null)
            {
                VoiceRegisterValues= VoiceRegister.CollectionRange.Values.ToDictionary(o => o.Key, p => p.Value);
                var index = GetVoiceRegisterRange(parambases);
                SetVoiceRegisterRange(VoiceRegister,index);
            }
            else
            {
                
                var checkAllowed=CheckAllowed(parambases);
                // Fewer than two flags at "1" is refused. For example, turning one off while only
                // two were on leaves a count of 1, so the message is raised and that flag is
                // restored.
                if (checkAllowed<2)
                {
                    // The alias in the message follows the current UI language: the Chinese alias
                    // for zh-CN and the English alias otherwise.
                    var aliascn = LanguagePackage.CurrentLanguageType == "zh-CN"
                              ? VoiceRegister.AliasCn
                              : VoiceRegister.AliasEn;
                    var message = string.Format(LanguagePackage.FindKey("MoreThenTwo"), aliascn);

                    OnMessageHandler(new MessageEventArgs(message,MessageTypeEnum.Question));
                    // The flag matching the parameter that raised the event is set back to "1" and
                    // returned as the only changed parameter; the range is not recomputed on this
                    // path.
                    var param = parambases.FirstOrDefault(x => x.Value.Id == rowValueChanged.CurrentParamBase.Id).Value;
                    param.SetRamValue("1",false);
                    return new List<ParamBase>() { param };
                    
                }
                var index = GetVoiceRegisterRange(parambases);
                SetVoiceRegisterRange(VoiceRegister, index);
            }
            return null;
        }

        /// <summary>
        /// Only a value of exactly "1" counts as on.
        /// </summary>
        private int CheckAllowed(Dictionary<string,ParamBase> parambases)
        {
            int result = 0;
            foreach (var paramBase in parambases)
            {
                if (paramBase.Value.Value == "1")
                    result++;
            }
            return result;
        }

        /// <summary>
        /// Returns the keys of the flags at "1" in insertion order, for example "0" and "3" when NB
        /// priority and only BB are on.
        /// </summary>
        private List<string> GetVoiceRegisterRange(Dictionary<string,ParamBase> parambases)
        {
            List<string> result=new List<string>();
            foreach (var paramBase in parambases)
            {
                if (paramBase.Value.Value=="1")
                    result.Add(paramBase.Key);
            }

            return result;
        }
        private void SetVoiceRegisterRange(ParamBase VoiceRegister, List<string> index)
        {
            var range =
                VoiceRegisterValues.Where(x => index.Contains(x.Key)).ToDictionary(o => o.Key, p => p.Value);
            
            var selectedValue = VoiceRegister.Value;
             VoiceRegister.SetRange(range, true);
            // If the selected value has left the new range, the smallest remaining key becomes the
            // value. For range keys "1" and "3" and a value of "0", the value becomes "1". An
            // empty range keeps the old value.
            if (!range.ContainsKey(selectedValue) && range.Count > 0)
            {
                var rang = range.Keys.ToList();
                rang.Sort();
                VoiceRegister.SetRamValue(rang[0], false);
            }

             
        }
    }
}
