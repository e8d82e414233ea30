/*
 * Applies a rule chosen by SetType to the target parameters, passing the configured Value. The
 * rule action is fetched from SetterRuleLink each time the setter runs. During init it is applied
 * only when GetInitConditionResult passes, and outside init only when args are present.
 */
using CommonBase.BaseDefine;
using CommonBase.CommonLib;
using CommonBase.CommonLinkServer.BaseImplement;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using System;

namespace CommonBase.CommonLinkServer.Setters
{
    public class RangeAttributeSetterImpl : BaseSetterImplement
    {
        /// <summary>
        /// 默认值
        /// </summary>
        public string DefaultValue
        {
            get;
            set;
        }

        public SetterRuleType SetType
        {
            get;
            set;
        }

        protected Action<TemplateBase, ParamBase, string> CommonActionSetter
        {
            get;
            set;
        }
        /// <summary>
        /// 设定值
        /// </summary>
        /// <param name="template"></param>
        /// <param name="args"></param>
        override public void ApplySetter(TemplateBase template, BaseSourceArgs args)
        {
            base.ApplySetter(template, args);
            if (args == null && IsInit == false)
            {
                return;
            }

            // Init calls go through the init condition, while normal calls apply the rule
            // directly.
            if (IsInit)
            {
                DoInitSetter(template);
            }
            else
            {
                DoCommonSetter(template);
            }
        }

        #region 私有方法

        private void DoCommonSetter(TemplateBase template)
        {
            // The action is looked up on every call and kept in CommonActionSetter; a SetType with
            // no registered action makes the setter do nothing.
            CommonActionSetter = InstanceBase<SetterRuleLink>.Instance.GetProcessAction(SetType);
            if (CommonActionSetter != null)
            {
                // The three callbacks are identical, so every parameter the base DoCommonSetter
                // hands over gets the same rule with the template and Value.
                DoCommonSetter(template, (pb) =>
                {
                    CommonActionSetter(template, pb, Value);
                }, (pb) =>
                {
                    CommonActionSetter(template, pb, Value);
                }, (pb) =>
                {
                    CommonActionSetter(template, pb, Value);
                });
            }
            else
            {
                return;
            }
        }

        #endregion

        protected void DoInitSetter(WELRITO.Data.BusinessData.TemplateBase template)
        {
            if (GetInitConditionResult(template) == true)
            {
                DoCommonSetter(template);
            }
        }

    }
}
