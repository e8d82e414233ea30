/*
 * Maps setter rule types to their opposite rule and to the action that applies each rule.
 * GetOpesiteRuleType pairs Add with ContinueRemove and AddKey with Remove in both directions.
 * GetProcessAction returns a SetterHelper call taking a template, a param and a value. Any other
 * rule type gives Normal from the first method and null from the second.
 */
using System;

using WELRITO.Data.BusinessData;
using WELRITO.Data;

using CommonBase.BaseDefine.Helpers;
using CommonBase.CommonLib;

namespace CommonBase.BaseDefine
{
    /// <summary>
    /// 赋值类型规则联动类
    /// 例如设置器规则Add的表达式为同比Remove，期初的时候，本类是据此产生器列表集合，各个逻辑之间不再相扰，所有
    /// 集合类型的设置器均获得这样的功能
    /// </summary>
    public class SetterRuleLink : InstanceBase<SetterRuleLink>
    {
        /// <summary>
        /// 转换到相反逻辑
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public SetterRuleType GetOpesiteRuleType(SetterRuleType type)
        {
            // Types outside the four listed cases, such as Normal itself, come back as Normal.
            SetterRuleType retType = SetterRuleType.Normal;
            switch (type)
            {
                case SetterRuleType.Add:
                    retType = SetterRuleType.ContinueRemove;
                    break;
                case SetterRuleType.ContinueRemove:
                    retType = SetterRuleType.Add;
                    break;
                case SetterRuleType.AddKey:
                    retType = SetterRuleType.Remove;
                    break;
                case SetterRuleType.Remove:
                    retType = SetterRuleType.AddKey;
                    break;
                default:
                    break;
            }
            return retType;
        }

        /// <summary>
        /// 根据类型获得调用逻辑
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public Action<TemplateBase, ParamBase, string> GetProcessAction(SetterRuleType type)
        {
            // Stays null for unlisted types, so a caller must check before invoking it.
            Action<TemplateBase, ParamBase, string> action = null;
            switch (type)
            {
                case SetterRuleType.Add:
                    action = SetterHelper.SetValue_Add;
                    break;
                case SetterRuleType.AddKey:
                    action = SetterHelper.SetValue_AddKey;
                    break;
                case SetterRuleType.Remove:
                    // The remove helpers take no template, so the lambda accepts and ignores it to
                    // fit the shared delegate shape.
                    action = (temp, pb, val) => { SetterHelper.Collection_RemoveKey(pb, val); };
                    break;
                case SetterRuleType.ContinueRemove:
                    action = (temp, pb, val) => { SetterHelper.Collection_ContinueRemoveKey(pb, val); ; };
                    break;
                default:
                    break;
            }
            return action;
        }
    }
}
