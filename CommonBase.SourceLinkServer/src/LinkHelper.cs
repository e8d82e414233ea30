/*
 * Resolves the trigger for a link update by trying the shared CommonLinkHelper first, and builds a
 * parameter property trigger itself only for value changes whose parameter type it can find; it
 * also raises link configuration errors and maps the current UI language to a LanguageType.
 */
using System;
using CommonBase.BaseDefine;
using CommonBase.LinkBase;
using CommonBase.CommonLib;
using DotNet.Language;
using WELRITO.ErrorService;
using WELRITO.Data.BusinessData;

namespace CommonBase.SourceLinkServer
{
    class LinkHelper : InstanceBase<LinkHelper>
    {
        public TriggerBase GetTrigger(BaseSourceArgs args)
        {
            TriggerBase triggerBase = null;

            //从公共方法中尝试取得tri;
            triggerBase = CommonLinkHelper.Instance.GetTrigger(args);
            // A trigger from the common helper always wins; the code below runs only when that
            // helper returns null.
            if (triggerBase != null)
            {
                return triggerBase;
            }

            //如果commonlinkHelper未能取得trigger，尝试从此处进行扩展
            if (args.Source == UpdateSource.ValueChanged)
            {
                var iaargs = args as ValueChangedArgs;
                var paramType = ParamHelper.Instance.GetParamType(iaargs.CurrentParamBase.Id);

                // An unknown parameter type leaves the trigger null, and so does any source other
                // than a value change.
                if (paramType != null)
                {
                    // Table-attached, row and virtual parameters belong to a block, so their
                    // trigger also needs the block id looked up from the parameter id.
                    if (paramType == ParamType.TableAttachParam ||
                        paramType == ParamType.RowParam ||
                        paramType == ParamType.VirtualParam)
                    {
                        triggerBase = new TableParamPropertyTrigger(ParamHelper.Instance.GetBlockByParamId(iaargs.CurrentParamBase.Id).Value, iaargs.CurrentParamBase.Id, "Value", false);
                    }
                    else
                    {
                        triggerBase = new CommonParamPropertyTrigger(iaargs.CurrentParamBase.Id, "Value", false);
                    }
                }

            }

            return triggerBase;
        }


        public void ThrowLinkConfigError(SourceLinkItem linkItem, string methodName)
        {
            if (linkItem == null || methodName == null)
            {
                throw new ArgumentNullException("ThrowLinkConfigError Argument null!");
            }

            // Always throws; the message names the method and the link's block and parameter ids.
            throw new WELRITO.ErrorService.ErrorCodeException(1179648, methodName + " LinkConfigError ! Block ID : " + linkItem.BlockId + " Param ID : " + linkItem.ParamId);
        }

        public LanguageType GetCurrentLanguageType()
        {
            // Only the exact string "zh-CN" maps to Chinese; any other culture, such as "zh-TW",
            // falls back to English.
            return LanguagePackage.CurrentLanguageType == "zh-CN" ? LanguageType.Chinese : LanguageType.English;


        }
    }
}
