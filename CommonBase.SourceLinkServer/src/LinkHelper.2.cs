/*
 * Gives shared link helpers: choosing the trigger for an update event, raising the link
 * configuration error, and mapping the UI language to a LanguageType. GetTrigger first asks
 * CommonLinkHelper and only for a parameter value change builds its own trigger on that
 * parameter's "Value" property.
 */
using CommonBase.BaseDefine;
using CommonBase.CommonLib;
using CommonBase.LinkBase;
using DotNet.Language;
using WELRITO.ErrorService;
using System;
namespace CommonBase.SourceLinkServer
{
    internal class LinkHelper : InstanceBase<LinkHelper>
    {
        public TriggerBase GetTrigger(BaseSourceArgs args)
        {
            TriggerBase tigger = null;
            tigger = InstanceBase<CommonLinkHelper>.Instance.GetTrigger(args);
            if (tigger != null)
            { return tigger; }
            // Any other update source, or a parameter with unknown type, gives a null trigger.
            if (args.Source == UpdateSource.ParamValueChanged)
            {
                ValueChangedArgs valueChangedArgs = args as ValueChangedArgs;
                ParamType? paramType = InstanceBase<ParamHelper>.Instance.GetParamType(valueChangedArgs.CurrentParamBase.Id);
                if (paramType != null)
                {
                    // Table-bound parameter types get a trigger that also carries their block.
                    if (paramType == ParamType.TableAttachParam || paramType == ParamType.RowParam || paramType == ParamType.VirtualParam)
                    {
                        // Value throws if such a parameter has no block.
                        int? block = InstanceBase<ParamHelper>.Instance.GetBlockByParamId(valueChangedArgs.CurrentParamBase.Id);
                        tigger = new TableParamPropertyTrigger(block.Value, valueChangedArgs.CurrentParamBase.Id, "Value", false);
                    }
                    else
                    {
                        tigger = new CommonParamPropertyTrigger(valueChangedArgs.CurrentParamBase.Id, "Value", false);
                    }
                }
            }
            return tigger;
        }
        /// <summary>
        /// Never returns: throws ArgumentNullException on null input, otherwise ErrorCodeException
        /// 1179648 naming the method, block and parameter.
        /// </summary>
        public void ThrowLinkConfigError(SourceLinkItem linkItem, string methodName)
        {
            if (linkItem == null || methodName == null)
            {
                throw new ArgumentNullException("ThrowLinkConfigError Argument null!");
            }
            throw new ErrorCodeException(1179648
                , methodName + " LinkConfigError ! Block ID : " + linkItem.BlockId + " Param ID : " + linkItem.ParamId);
        }
        public LanguageType GetCurrentLanguageType()
        {
            // Only the exact string "zh-CN" counts as Chinese; "zh-TW" or "en-US" both give
            // English.
            bool isChinese = LanguagePackage.CurrentLanguageType == "zh-CN";
            if (isChinese)
            {
                return LanguageType.Chinese;
            }
            return LanguageType.English;
        }
    }
}
