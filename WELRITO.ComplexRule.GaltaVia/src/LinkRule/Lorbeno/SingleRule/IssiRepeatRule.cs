using System.Linq;
using DotNet.Language;
using WELRITO.Config;
using System.Collections.Generic;
using CommonBase.BaseDefine;
using DotNet.Serialize;
using WELRITO.Data.BusinessData;

namespace WELRITO.ComplexRule.LinkRule.Lorbeno.SingleRule
{
    /// <summary>
    /// ISSI重复值检查
    /// </summary>
    public class IssiRepeatRule : ComlpexRuleBase
    {
        public override int GetLinkType()
        {
            return 4268;
        }
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.单询呼TFTSB无线补丁站;
        }

        /// <summary>
        /// Raises an error message when a DMO or DRANONO ISSI value is already in the stored ISSI list
        /// in the template cache, then records the current value under its own cache key.
        /// </summary>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // 检查入参是否正确
            if (initiativeParamBases == null || passivityParamBases == null || relation == null || 
                !initiativeParamBases.Any() || !passivityParamBases.Any() || 
                relation.PassivityParamCollection == null || !relation.PassivityParamCollection.Any())
            {
                return null;
            }

            // With no args each ISSI is only recorded, and no warning is raised.
            if (args == null)
            {
                //初始化模板数据时更新当前DMO值和TMO值到应用程序缓存中
                foreach (ParamBase paramBase in initiativeParamBases)
                {
                    UpdateIssi(paramBase, relation);
                }
                return null;
            }

            // Other event types leave the cache as it is.
            ValueChangedArgs valueChangedArgs = args as ValueChangedArgs;

            if (valueChangedArgs == null)
            {
                return null;
            }

            //值改变时判断是否与已有值一致
            WarnIssiParamValueChange(valueChangedArgs, relation);

            //更新当前DMO值和TMO值到应用程序缓存中
            UpdateIssi(valueChangedArgs.CurrentParamBase, relation);

            return passivityParamBases;
        }

        /// <summary>
        /// Returns the stored ISSI list for DMO or DRANONO. An empty cache, a missing key or an entry
        /// that fails to deserialize as a JSON string list all give an empty list.
        /// </summary>
        private List<string> GetExitIssis(bool isDmo)
        {
            if (TemplateCacheData.CacheData == null || !TemplateCacheData.CacheData.Any())
            {
                return new List<string>();
            }
            string issiText = TemplateCacheData.DranonoIssiText;
            if (isDmo)
            {
                issiText = TemplateCacheData.DmoIssiText;
            }

            if (!TemplateCacheData.CacheData.ContainsKey(issiText))
            {
                return new List<string>();
            }

            List<string> b = null;
            try
            {
                b = JsonSerializerHelper.Instance.Deserialize<List<string>>(TemplateCacheData.CacheData[issiText]);
            }
            catch
            {
                b = new List<string>();
            }
           
            return b;
        }

        /// <summary>
        /// The index-0 parameter writes under the DMO current key. Any other parameter writes under
        /// the DRANONO current key. An existing entry is overwritten with the UiValue.
        /// </summary>
        private void UpdateIssi(ParamBase issiParam, ComplexLink relation)
        {
            string issiText = TemplateCacheData.DranonoCurrentIssiText;
            if (relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).ParamId == issiParam.Id)
            {
                issiText = TemplateCacheData.DmoCurrentIssiText;
            }

            if (TemplateCacheData.CacheData.ContainsKey(issiText))
            {
                TemplateCacheData.CacheData[issiText] = issiParam.UiValue;
            }
            else
            {
                TemplateCacheData.CacheData.Add(issiText, issiParam.UiValue);
            }
        }

        /// <summary>
        /// Parameters other than index 0 or 1 leave issis null and raise no message. The match is
        /// an exact string comparison on UiValue.
        /// </summary>
        private void WarnIssiParamValueChange(ValueChangedArgs valueChangedArgs, ComplexLink relation)
        {
            List<string> issis = null;
            if (relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).ParamId == valueChangedArgs.CurrentParamBase.Id)
            {
                issis = GetExitIssis(true);
            }
            else if (relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1).ParamId == valueChangedArgs.CurrentParamBase.Id)
            {
                issis = GetExitIssis(false);
            }
            if ((issis != null) && issis.Contains(valueChangedArgs.CurrentParamBase.UiValue))
            {
                // The message is the parameter alias followed by the localized duplicate text. It
                // is only reported, and the value is not changed.
                MessageEventArgs e = new MessageEventArgs(valueChangedArgs.CurrentParamBase.Alias + LanguagePackage.FindKey("Duplicate"), MessageTypeEnum.Error);
                OnMessageHandler(e);
            }
        }

    }
}
