/*
 * Tracks ISSI values in the shared TemplateCacheData.CacheData dictionary and warns when a user
 * enters one that is already listed. On initialization (null args), each initiative parameter's
 * UiValue is stored under a "current" key. On a ValueChangedArgs event, the new UiValue is first
 * compared with the stored list for its kind (DMO or DRANONO), then stored. Initiative index 0 is
 * treated as the DMO ISSI and index 1 as the DRANONO ISSI. The duplicate check only warns and
 * never reverts the value.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using CommonBase.BaseDefine;
using WELRITO.Config;
using WELRITO.Data.BusinessData;
using WELRITO.Data;
using DotNet.Language;
using DotNet.Serialize;

namespace WELRITO.ComplexRule.LinkRule.Lorbeno.SingleRule
{
    /// <summary>
    /// Issi 值重读判断 会话
    /// </summary>
    public class IssiRepeatRule : ComlpexRuleBase
    {
        /// <summary>
        /// 获取关联类型
        /// </summary>
        /// <returns></returns>
        public override int GetLinkType()
        {
            return 4268;
        }

        /// <summary>
        /// 获取产品类型
        /// </summary>
        /// <returns></returns>
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.Lorbeno;
        }

        /// <summary>    
        /// 应用规则 至 被动参数项。
        /// </summary>    
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null || passivityParamBases == null || relation == null || initiativeParamBases.Any() == false || passivityParamBases.Any() == false || relation.PassivityParamCollection == null || relation.PassivityParamCollection.Any() == false)
            {
                return null;
            }

            // The initialization path only refreshes the cache and returns null.
            if (args == null)   // 初始化、打开工程通道或会话界面
            {
                foreach (ParamBase issiParam in initiativeParamBases) // issiParam
                {
                    UpdateIssi(issiParam, relation);
                }
                return null;
            }            

            ValueChangedArgs valueChangedArgs = args as ValueChangedArgs;  // ISSI参数改变
            if (valueChangedArgs == null)
            {
                return null;
            }
            //UI值变更时，检查填写Issi是否与其他通道冲突
            WarnIssiParamValueChange(valueChangedArgs, relation);  //重复提示信息
            // The value is stored even after a duplicate warning, so the cache always holds the
            // latest entry.
            UpdateIssi(valueChangedArgs.CurrentParamBase, relation);
            
            return passivityParamBases;
        }

        /// <summary>
        /// 获取存在的DMO或者TMO的ISSI集合
        /// </summary>
        /// <param name="isDmo"></param>
        /// <returns></returns>
        private List<string> GetExitIssis(bool isDmo)
        {

            // A missing or empty cache gives an empty list, so no duplicate is reported.
            if (TemplateCacheData.CacheData == null || TemplateCacheData.CacheData.Any() == false)
            {
                return new List<string>();
            }
            // The list is read from the DRANONO key unless isDmo selects the DMO key.
            string issiText = TemplateCacheData.DranonoIssiText;
            if (isDmo)
            {
                issiText = TemplateCacheData.DmoIssiText;
            }
            if (TemplateCacheData.CacheData.ContainsKey(issiText)==false)
            {
                return new List<string>();
            }
            List<string> exitIssis = null;
            try
            {
                // The cached entry is a JSON array of strings. Any deserialization failure is
                // caught below and treated as an empty list.
                exitIssis = JsonSerializerHelper.Instance.Deserialize<List<string>>(TemplateCacheData.CacheData[issiText]);
            }
            catch
            {
                exitIssis = new List<string>();
            }
            return exitIssis;

        }

        /// <summary>
        /// 将Issi参数的值存入缓存中
        /// </summary>
        /// <param name="issiParam"></param>
        /// <param name="relation"></param>
        private void UpdateIssi(ParamBase issiParam,ComplexLink relation)
        {
            // The cache is written with an indexer when the key exists and with Add otherwise, so
            // repeated calls overwrite rather than throw.
            string text = TemplateCacheData.DranonoCurrentIssiText;
            // Initiative index 0 is stored under the DMO current key and any other parameter under
            // the DRANONO current key.
            if (relation.InitiativeParamCollection.FirstOrDefault(x => x.Index==0).ParamId == issiParam.Id)
            {
                text = TemplateCacheData.DmoCurrentIssiText;
            }
            if (TemplateCacheData.CacheData.ContainsKey(text))
            {
                TemplateCacheData.CacheData[text] = issiParam.UiValue;
            }
            else
            {
                TemplateCacheData.CacheData.Add(text, issiParam.UiValue);
            }
            
        }

        /// <summary>
        /// Issi 值被改变时的提示信息
        /// </summary>
        /// <param name="valueChangedArgs"></param>
        private void WarnIssiParamValueChange(ValueChangedArgs valueChangedArgs,ComplexLink relation)
        {
            // The list stays null when the changed parameter is neither index 0 nor 1, and then no
            // warning is raised.
            List<string> exitIssis = null;
            // Index 0 is checked against the DMO list and index 1 against the DRANONO list; a
            // parameter matching neither is not checked.
            if (relation.InitiativeParamCollection.FirstOrDefault(x =>x.Index==0).ParamId == valueChangedArgs.CurrentParamBase.Id)
            {
                exitIssis = GetExitIssis(true);
            }
            else if(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1).ParamId == valueChangedArgs.CurrentParamBase.Id)
            {
                exitIssis = GetExitIssis(false);
            }

            // Matching is by exact UiValue string. The warning text is the parameter's alias
            // followed by the localized duplicate text.
            if (exitIssis != null && exitIssis.Contains(valueChangedArgs.CurrentParamBase.UiValue))
            {
                // 已经存在相同的ISSI
                MessageEventArgs msgArgs = new MessageEventArgs(valueChangedArgs.CurrentParamBase.Alias + LanguagePackage.FindKey("Duplicate"), MessageTypeEnum.Warm);
                OnMessageHandler(msgArgs);
            }
        }

    }
}
