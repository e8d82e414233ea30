/*
 * Keeps Web port values distinct within each of two groups of three IXSANIX port parameters. When
 * one port changes, AppliedPassivityParamRule finds the six ports by the Index of the relation's
 * initiative entries. It passes the changed port and the other two ports of its group to
 * CheckValue. CheckValue reports an error through OnMessageHandler when the changed port equals a
 * peer that is not deleted. It then sets the changed port to the event's ChangedValue and returns
 * it as the only affected parameter.
 */
namespace WELRITO.ComplexRule.LinkRule.IXSANIX
{
    using CommonBase.BaseDefine;
    using DotNet.Language;
    using WELRITO.Config;
    using WELRITO.Data;
    using WELRITO.Data.BusinessData;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// 协议关联规则类（Web端口变化规则）
    /// </summary>
    public class WebPortChangedRule : ComlpexRuleBase
    {
        #region ILinkRule成员

        /// <summary>
        /// 获取关联关系的枚举类型
        /// </summary>
        /// <returns>返回关联关系的枚举类型</returns>
        public override int GetLinkType()
        {
            return (int)EnumLinkRule.IXSANIXWebPortChanged;
        }

        /// <summary>
        /// 获取产品类型
        /// </summary>
        /// <returns>返回产品类型</returns>
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.IXSANIX;
        }

        /// <summary>
        /// 被动方参数关联规则函数
        /// </summary>
        /// <param name="initiativeParamBases">主动方参数基类集合</param>
        /// <param name="passivityParamBases">被动方参数基类集合</param>
        /// <param name="relation">协议关联关系类</param>
        /// <param name="args">产生关联的参数变化集合</param>
        /// <param name="template">模板数据</param>
        /// <returns>返回被关联更改的参数基类集合</returns>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // Returns null, meaning nothing was affected, when any input collection is missing or
            // empty. The passivity collections are only checked here and are not read afterwards.
            if (initiativeParamBases == null || passivityParamBases == null || relation == null
                || relation.PassivityParamCollection == null || !initiativeParamBases.Any() || !passivityParamBases.Any()
                || !relation.PassivityParamCollection.Any())
            {
                return null;
            }

            // A null entry in the initiative set would make the Id lookups below throw, so it ends
            // the rule as well.
            if (args == null || initiativeParamBases.Contains(null))
            {
                return null;
            }

            // Only a value-change event carries the changed parameter and ChangedValue that the
            // check needs, so any other argument type ends the rule.
            ValueChangedArgs valueArgs = args as ValueChangedArgs;
            if (valueArgs == null)
            {
                return null;
            }

            // The Index of a relation entry fixes a port's slot, with Index 0 to 5 giving port0 to
            // port5. Each port is the initiative parameter whose Id matches that entry's ParamId,
            // or null if none matches.
            ParamBase port0 = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).ParamId);
            ParamBase port1 = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1).ParamId);
            ParamBase port2 = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2).ParamId);
            ParamBase port3 = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 3).ParamId);
            ParamBase port4 = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 4).ParamId);
            ParamBase port5 = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 5).ParamId);

            // Holds the ports this rule rewrites; it stays empty and is returned empty when no
            // clash is found.
            ICollection<ParamBase> list = new List<ParamBase>();

            // The slot of the changed parameter picks its group: slots 0 to 2 are compared only
            // with each other, and slots 3 to 5 likewise. For example, a change on slot 4 compares
            // port4 with port3 and port5.
            int index = relation.InitiativeParamCollection.FirstOrDefault(u => u.ParamId == valueArgs.CurrentParamBase.Id).Index;
            switch (index)
            {
                case 0:
                    CheckValue(port0, port1, port2, valueArgs, list);
                    break;
                case 1:
                    CheckValue(port1, port0, port2, valueArgs, list);
                    break;
                case 2:
                    CheckValue(port2, port1, port0, valueArgs, list);
                    break;
                case 3:
                    CheckValue(port3, port4, port5, valueArgs, list);
                    break;
                case 4:
                    CheckValue(port4, port3, port5, valueArgs, list);
                    break;
                case 5:
                    CheckValue(port5, port4, port3, valueArgs, list);
                    break;
                // A slot outside 0 to 5 runs no check, so an empty list is returned.
                default:
                    break;
            }

            return list;
        }

        /// <summary>
        /// hold is the changed port, and check1 and check2 are its two peers. A peer marked deleted
        /// never counts as a clash, so a value shared only with deleted ports passes untouched.
        /// </summary>
        private void CheckValue(ParamBase hold, ParamBase check1, ParamBase check2, ValueChangedArgs valueArgs, ICollection<ParamBase> affectParamBases)
        {
            if ((hold.Value == check1.Value && !check1.IsDeleted) || (hold.Value == check2.Value && !check2.IsDeleted))
            {
                // On a clash, the message text is looked up under the WebPortErrorMessage key and
                // raised as an error before the port is rewritten.
                string retMsg = LanguagePackage.FindKey("WebPortErrorMessage");
                MessageEventArgs msgArgs = new MessageEventArgs(retMsg, MessageTypeEnum.Error);
                OnMessageHandler(msgArgs);
                // hold is set to the ChangedValue of the event and recorded in affectParamBases,
                // which becomes the rule's result.
                hold.Value = valueArgs.ChangedValue;
                affectParamBases.Add(hold);
            }
        }
        #endregion
    }
}
