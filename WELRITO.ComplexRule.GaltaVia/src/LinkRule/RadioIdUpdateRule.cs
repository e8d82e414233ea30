/*
 * Tracks the current conventional, trunk and MPT radio IDs as one JSON record in the shared
 * TemplateCacheData.CacheData dictionary, under the CurrentRadioIdText key. It warns when that
 * triple matches an entry in the JSON list stored under RadioIdText. With no event, every
 * initiative parameter is written into the record. On a value change, the duplicate check runs
 * first on a local copy that already carries the new value, and then the record itself is updated.
 * In both the check and the update, initiative index 0 maps to Conventional, index 1 to Trunk, and
 * any other parameter to MPT.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DotNet.Serialize;
using DotNet.Utility;
using WELRITO.Config;
using WELRITO.Data.BusinessData;
using WELRITO.DataBaseService;
using WELRITO.DataManager;
using DBService.Common;
using CommonBase.BaseDefine;
using DotNet.Log4Net;
using DotNet.Language;

namespace WELRITO.ComplexRule.LinkRule
{
    /// <summary>
    /// Applies to every product type and reports duplicates through the base class message handler.
    /// </summary>
    public class RadioIdRepeatRule : ComlpexRuleBase
    {
        /// <summary>
        /// 获取联动的类型
        /// </summary>
        /// <returns></returns>
        public override int GetLinkType()
        {
            return 2101;
        }
        /// <summary>
        /// 获取龙脑 的类型
        /// </summary>
        /// <returns></returns>
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.ALLPRODUCT;
        }

        /// <summary>
        /// 被动参数联动规则
        /// </summary>
        /// <param name="initiativeParamBases">主动联动参数集合</param>
        /// <param name="passivityParamBases">被动联动参数集合</param>
        /// <param name="relation">联动关系，用于指定主被动关系，存在的话则直接应用，否则遍历获取指定</param>
        /// <param name="args">changed时间或修改数据信息</param>
        /// <param name="template">the template</param>
        /// <returns>联动后，有变化的被动参数集合</returns>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // An empty or missing argument, or no passive entries in the relation, stops the rule
            // before the cache is touched.
            if (initiativeParamBases == null || passivityParamBases == null || relation == null || !initiativeParamBases.Any() || !passivityParamBases.Any() || relation.PassivityParamCollection == null || !relation.PassivityParamCollection.Any() || template == null)
            {
                return null;
            }
            //初始化时更新所有RadioID
            if (args == null)
            {
                //更新所有RadioID
                foreach (ParamBase value in initiativeParamBases)
                {
                    // Each parameter overwrites only its own slot, so after the loop the record
                    // holds all three IDs. The passive parameters are not changed, so null is
                    // returned.
                    UpdateRadioID(value,relation);
                }
                return null;
            }

            //当改动的值
            var e = args as ValueChangedArgs;
            // Events other than value changes are ignored.
            if (e == null)
            {
                return null;
            }
            
            //当相互之间冲突情况时的警告
            WarnUpdateRadioIdParamValueChange(e,relation);

            //更新RadioID
            UpdateRadioID(e.CurrentParamBase,relation);

            // The passive collection is returned as is; the work is done in the cache and through
            // warnings.
            return passivityParamBases;
        }

        /// <summary>
        /// 获取已经存在的RadioIdList
        /// </summary>
        /// <returns></returns>
        private List<RadioIdItem> GetExitRadioIDs()
        {
            // With no cache or no stored list, the result is an empty list, so the duplicate check
            // finds nothing.
            if (TemplateCacheData.CacheData == null || !TemplateCacheData.CacheData.ContainsKey(TemplateCacheData.RadioIdText))
            {
                return new List<RadioIdItem>();
            }

            var radioIdItems = new List<RadioIdItem>();
            // If the stored list fails to deserialize, an empty list is used, so bad cache text
            // yields no warning instead of an exception.
            try
            {
                radioIdItems = JsonSerializerHelper.Instance.Deserialize<List<RadioIdItem>>(TemplateCacheData.CacheData[TemplateCacheData.RadioIdText]);
            }
            catch
            {
                radioIdItems = new List<RadioIdItem>();
            }
            return radioIdItems;
        }

        /// <summary>
        /// 更新的ID
        /// </summary>
        /// <param name="radioIdParam">触发ID</param>
        private void UpdateRadioID(ParamBase radioIdParam,ComplexLink relation)
        {
            //获取对象
            RadioIdItem radioItem = null;
            // The rule starts from the stored record so that the two slots not being changed keep
            // their values.
            if (TemplateCacheData.CacheData.ContainsKey(TemplateCacheData.CurrentRadioIdText))
            {
                radioItem = JsonSerializerHelper.Instance.Deserialize<RadioIdItem>(TemplateCacheData.CacheData[TemplateCacheData.CurrentRadioIdText]);
            }
            else
            {
                radioItem = new RadioIdItem();
            }

            //传入更改
            if (relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).ParamId == radioIdParam.Id)
            {
                // A parameter that matches neither index 0 nor index 1 is written to MPT,
                // including one that is not in the relation at all.
                radioItem.Conventional = radioIdParam.UiValue;
            }
            else if (relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1).ParamId == radioIdParam.Id)
            {
                radioItem.Trunk = radioIdParam.UiValue;
            }
            else
            {
                radioItem.MPT = radioIdParam.UiValue;
            }

            //序列化并存储
            string json = JsonSerializerHelper.Instance.Serialize(radioItem).ToString();
            // The cache is written only when the JSON differs, or added when the key is absent.
            if (TemplateCacheData.CacheData.ContainsKey(TemplateCacheData.CurrentRadioIdText))
            {
                if (TemplateCacheData.CacheData[TemplateCacheData.CurrentRadioIdText] != json)
                {
                    TemplateCacheData.CacheData[TemplateCacheData.CurrentRadioIdText] = json;
                }
            }
            else
            {
                TemplateCacheData.CacheData.Add(TemplateCacheData.CurrentRadioIdText, json);
            }

        }

        /// <summary>
        /// 当数据库中保存的数据和传入的参数有冲突时，返回警告
        /// </summary>
        /// <param name="valueChangedArgs"></param>
        /// <param name="relation"></param>
        private void WarnUpdateRadioIdParamValueChange(ValueChangedArgs valueChangedArgs,ComplexLink relation)
        {
           // Without a current record there is nothing to compare, so no warning is given.
           if (!TemplateCacheData.CacheData.ContainsKey(TemplateCacheData.CurrentRadioIdText)) return;
           // This copy takes the incoming value but is never stored; storing is left to
           // UpdateRadioID, which runs after this check.
           var radioItem= JsonSerializerHelper.Instance.Deserialize<RadioIdItem>(TemplateCacheData.CacheData[TemplateCacheData.CurrentRadioIdText]);

           if (relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).ParamId == valueChangedArgs.CurrentParamBase.Id)
           {
               radioItem.Conventional = valueChangedArgs.CurrentParamBase.UiValue;
           }
           else if (relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1).ParamId == valueChangedArgs.CurrentParamBase.Id)
           {
               radioItem.Trunk = valueChangedArgs.CurrentParamBase.UiValue;
           }
           else
           {
               radioItem.MPT = valueChangedArgs.CurrentParamBase.UiValue;
           }

            //获取列表
           var radioList = GetExitRadioIDs();
           if (radioList == null) return;
            foreach (var radio in radioList)
            {
                // A match needs all three IDs to be equal as strings, and two null fields count as
                // equal.
                if (radio.Conventional== radioItem.Conventional && 
                    radio.Trunk==radioItem.Trunk && 
                    radio.MPT==radioItem.MPT)
                {
                    // A space separates the alias from the localized "Duplicate" text only in
                    // en-US.
                    string space = LanguagePackage.CurrentLanguageType == "en-US" ? " " : "";
                    MessageEventArgs messageEvent = new MessageEventArgs(valueChangedArgs.CurrentParamBase.Alias + space + LanguagePackage.FindKey("Duplicate"), MessageTypeEnum.WarningMessage);
                    base.OnMessageHandler(messageEvent);
                    // Only one warning is raised, even when several stored entries match.
                    return;
                }
            }
        }
    }

    /// <summary>
    /// RadioId条目
    /// </summary>
    public class RadioIdItem
    {
        /// <summary>
        /// The three properties are serialized together as a single record, and the duplicate check
        /// compares all of them.
        /// </summary>
        public string Conventional { get; set; }
        public string Trunk { get; set; }
        public string MPT { get; set; }
    }
}
