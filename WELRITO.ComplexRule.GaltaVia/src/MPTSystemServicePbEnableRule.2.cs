/*
 * Works out which MPT-related parameters may be edited, using the values of five initiative
 * parameters that the link relation locates by Index position. AppliedPassivityParamRule reads the
 * authority (index 0) and service (index 1) values and turns them into an open flag.
 * SetMPTGPSPbEnable then checks the index-2 switch. SetChildPbEnable sets Enable on initiative
 * indices 3 and 4 and on passive indices 0 and 4 through 11. Changes are made in place on the
 * ParamBase objects passed in, so the collection returned is the caller's own.
 */
using CommonBase.BaseDefine;
using WELRITO.ComplexRule;
using WELRITO.Config;
using WELRITO.Data.BusinessData;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WELRITO.ComplexRule
{
    /// <summary>
    /// MPT系统业务相关参数可配性关联
    /// </summary>
    public class MPTSystemServicePbEnableRule : ComlpexRuleBase
    {
        #region 获取链路类型

        /// <summary>
        /// 获取规则对应的产品类型
        /// </summary>
        /// <returns>LinkProductType</returns>
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.MPT;
        }

        /// <summary>
        /// 获取当前链路规则的类型
        /// </summary>
        /// <returns>类型</returns>
        public override int GetLinkType()
        {
            return 8025;
        }

        #endregion 获取链路类型

        #region 被动可配参数的可配性联动

        /// <summary>
        /// Turns the authority and service values into an open flag and passes it to
        /// SetMPTGPSPbEnable. An authority value other than "0", "1" or "2" leaves every Enable
        /// flag as it was.
        /// </summary>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // A null input stops the rule before any lookup, so no Enable flag is touched. The
            // template must be non-null to get past this check.
            if (initiativeParamBases == null || passivityParamBases == null || relation == null || template == null)
            {
                return null;
            }
            //主动授权
            var authorityConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0);
            // Each relation entry maps an Index position to a ParamId. The parameter itself is
            // then found by Id among the supplied initiative values.
            var authority = initiativeParamBases.FirstOrDefault(x => x.Id == authorityConfig.ParamId);
            //主动业务允许
            var serviceConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1);
            var service = initiativeParamBases.FirstOrDefault(x => x.Id == serviceConfig.ParamId);
            //数据更新时改变参数的可配性，网管不改变
            if (args != null && args.Source != UpdateSource.Database)
                return null;
            // Only a null args or a database update reaches this point. For example, authority "1"
            // with service "0" gives a closed flag, while authority "2" opens whatever the service
            // value is.
            if (authority.Value.Equals("0"))
            {
                //不授权则不允许
                SetMPTGPSPbEnable(initiativeParamBases, passivityParamBases, relation, false);
            }
            else if (authority.Value.Equals("1"))
            {
                if (service.Value.Equals("1"))
                {
                    //业务允许则可配置
                    SetMPTGPSPbEnable(initiativeParamBases, passivityParamBases, relation, true);
                }
                else
                {
                    //业务不允许则不可配置
                    SetMPTGPSPbEnable(initiativeParamBases, passivityParamBases, relation, false);
                }
            }
            else if (authority.Value.Equals("2"))
            {
                //自动授权则可配置
                SetMPTGPSPbEnable(initiativeParamBases, passivityParamBases, relation, true);
            }
            // With null args the flags have still been changed in place, but null is returned
            // instead of the collection.
            if (args == null)
            {
                return null;
            }
            else
            {
                // This is the caller's own passive collection, whose items now carry the updated
                // Enable flags.
                return passivityParamBases;
            }
        }

        /// <summary>
        /// 设置关联参数可配性
        /// </summary>
        /// <param name="initiativeParamBases">主动参数集合</param>
        /// <param name="passivityParamBases">被动参数集合</param>
        /// <param name="relation">关联对象</param>
        /// <param name="isOpen">是否打开</param>
        private void SetMPTGPSPbEnable(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, bool isOpen)
        {
            // The index-2 initiative parameter is the switch for the children. If it is not among
            // the supplied values, nothing is changed.
            var initiative = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2).ParamId);
            if (null == initiative)
            {
                return;
            }
            // When open, the switch itself becomes editable, and its own value decides whether its
            // children open. For example, switch value "0" leaves the switch editable but locks
            // every child.
            if (isOpen)
            {
                initiative.Enable = true;

                //启用则判定子项的可配性
                if (initiative.Value.Equals("1"))
                {
                    SetChildPbEnable(initiativeParamBases, passivityParamBases, relation, true);
                }
                else
                {
                    SetChildPbEnable(initiativeParamBases, passivityParamBases, relation, false);
                }
            }
            else
            {
                // A closed flag locks the switch and forces every child closed, whatever the
                // switch value is.
                initiative.Enable = false;

                //禁用时所有子项可配性为false
                SetChildPbEnable(initiativeParamBases, passivityParamBases, relation, false);
            }
        }

        /// <summary>
        /// 设置子项的参数可配性
        /// </summary>
        /// <param name="initiativeParamBases">主动参数集合</param>
        /// <param name="passivityParamBases">被动参数集合</param>
        /// <param name="relation">关联对象</param>
        /// <param name="isOpen">是否打开</param>
        private void SetChildPbEnable(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, bool isOpen)
        {
            // Children are found the same way: by Index in the relation, then by Id. Initiative
            // indices 3 and 4 and passive indices 0 and 4 to 11 are set here; passive indices 1 to
            // 3 are not touched by this rule.
            var initiative1 = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 3).ParamId);
            var initiative2 = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 4).ParamId);

            var passivity1 = passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0).ParamId);
            var passivity2 = passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 4).ParamId);
            var passivity3 = passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 5).ParamId);
            var passivity4 = passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 6).ParamId);
            var passivity5 = passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 7).ParamId);
            var passivity6 = passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 8).ParamId);
            var passivity7 = passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 9).ParamId);
            var passivity8 = passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 10).ParamId);
            var passivity9 = passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 11).ParamId);
            // Open enables the two sub-switches and seven passive items without condition. The
            // last two passive items depend on the sub-switch values.
            if (isOpen)
            {
                initiative1.Enable = true;
                initiative2.Enable = true;
                passivity1.Enable = true;
                passivity2.Enable = true;
                passivity3.Enable = true;
                passivity4.Enable = true;
                passivity5.Enable = true;
                passivity6.Enable = true;
                passivity7.Enable = true;
                // Passive index 10 follows initiative index 4: value "1" enables it, and any other
                // value disables it.
                if (initiative2.Value.Equals("1"))
                {
                    passivity8.Enable = true;
                }
                else
                {
                    passivity8.Enable = false;
                }
                // Passive index 11 follows initiative index 3 the same way. For example, index 3 =
                // "1" and index 4 = "0" leaves index 11 enabled and index 10 disabled.
                if (initiative1.Value.Equals("1"))
                {
                    passivity9.Enable = true;
                }
                else
                {
                    passivity9.Enable = false;
                }
            }
            else
            {
                // Closed disables every child whatever the sub-switch values are, so the next open
                // works out passive indices 10 and 11 again from the current values.
                initiative1.Enable = false;
                initiative2.Enable = false;
                passivity1.Enable = false;
                passivity2.Enable = false;
                passivity3.Enable = false;
                passivity4.Enable = false;
                passivity5.Enable = false;
                passivity6.Enable = false;
                passivity7.Enable = false;
                passivity8.Enable = false;
                passivity9.Enable = false;
            }
        }

        #endregion 被动可配参数的可配性联动
    }
}
