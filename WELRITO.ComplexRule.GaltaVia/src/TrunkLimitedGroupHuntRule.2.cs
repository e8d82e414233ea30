/*
 * Keeps a set of related switch parameters and one timer parameter consistent with each other
 * whenever they are first loaded or one of them is changed. AppliedPassivityParamRule checks its
 * inputs, then sends a load (no args) to Init and a change made from Self to Update. Both paths
 * map configuration entries to live parameters by matching ParamId to Id, change Value, Enable and
 * range in place, and return the parameters they touched. The timer's range is set through
 * SetBackgroundHuntTimerRange, whose lower bound is 540 or 180 depending on qBackgroundHuntStatus.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using CommonBase.BaseDefine;
using WELRITO.Data.BusinessData;
using WELRITO.Config;

namespace WELRITO.ComplexRule
{
    //局数据属性-有限中继群
    [Export(typeof(IComplexRuleBase))]
    public class TrunkLimitedGroupHuntRule : ComlpexRuleBase
    {
        /// <summary>
        /// GetLinkType and GetProdcutType both return constants that identify this rule and never
        /// depend on input.
        /// </summary>
        public override int GetLinkType()
        {
            return 3029;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.TORTAVIA;
        }

        /// <summary>
        /// Returns null, not an empty collection, when any input collection is null or empty or
        /// when the change came from a source other than Self; a null args value means the
        /// parameters are being loaded rather than edited.
        /// </summary>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases,
              ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null || passivityParamBases == null || relation == null || !initiativeParamBases.Any()
                || !passivityParamBases.Any() || relation.PassivityParamCollection == null || !relation.PassivityParamCollection.Any())
            {
                return null;
            }
            if (args != null && args.Source != UpdateSource.Self)
            {
                return null;
            }
            if (args == null)
            {
                return Init(initiativeParamBases, passivityParamBases, relation);
            }
            else
            {
                // Update reads CurrentParamBase from this cast result to decide which rule branch
                // applies.
                ValueChangedArgs changArgs = args as ValueChangedArgs;
                return Update(initiativeParamBases, passivityParamBases, relation, changArgs);
            }
        }
        /// <summary>
        /// 更新主动参数界面
        /// </summary>
        /// <param name="initiativeParamBases">主动参数</param>
        /// <param name="passivityParamBases">被动参数</param>
        /// <param name="relation">复杂规则配置信息</param>
        /// <param name="valueChangedArgs">改变参数</param>
        /// <returns>被动参数集合</returns>
        ICollection<ParamBase> Update(ICollection<ParamBase> initiativeParamBases,
            ICollection<ParamBase> passivityParamBases, ComplexLink relation, ValueChangedArgs valueChangedArgs)
        {
            // Only parameters this change actually touched are collected and returned.
            List<ParamBase> changeParamBases = new List<ParamBase>();
            // The Index values 0 to 6 in the configuration fix the role of each initiative
            // parameter, so reordering those indexes in configuration changes which parameter each
            // rule below acts on.
            InitiativeParam groupSubscriberStatusConfig = relation.InitiativeParamCollection.FirstOrDefault(q => q.Index == 0);
            InitiativeParam groupAttachmentConfig = relation.InitiativeParamCollection.FirstOrDefault(q => q.Index == 1);
            InitiativeParam autoSelectAvailableSiteConfig = relation.InitiativeParamCollection.FirstOrDefault(q => q.Index == 2);
            InitiativeParam enhancedBackgroundHuntConfig = relation.InitiativeParamCollection.FirstOrDefault(q => q.Index == 3);
            InitiativeParam limitedGroupHuntConfig = relation.InitiativeParamCollection.FirstOrDefault(q => q.Index == 4);
            InitiativeParam backgroundHuntStatusConfig = relation.InitiativeParamCollection.FirstOrDefault(q => q.Index == 5);
            InitiativeParam qBackgroundHuntStatusConfig = relation.InitiativeParamCollection.FirstOrDefault(q => q.Index == 6);

            // Each of these lookups is used below without a null check, so every indexed
            // configuration entry and its matching parameter must be present.
            ParamBase groupSubscriber = initiativeParamBases.FirstOrDefault(p => p.Id == groupSubscriberStatusConfig.ParamId);
            ParamBase groupAttachment = initiativeParamBases.FirstOrDefault(p => p.Id == groupAttachmentConfig.ParamId);
            ParamBase autoSelectAvailableSite = initiativeParamBases.FirstOrDefault(p => p.Id == autoSelectAvailableSiteConfig.ParamId);
            ParamBase enhancedBackgroundHunt = initiativeParamBases.FirstOrDefault(p => p.Id == enhancedBackgroundHuntConfig.ParamId);
            ParamBase limitedGroupHunt = initiativeParamBases.FirstOrDefault(p => p.Id == limitedGroupHuntConfig.ParamId);
            ParamBase backgroundHuntStatus = initiativeParamBases.FirstOrDefault(p => p.Id == backgroundHuntStatusConfig.ParamId);
            ParamBase qBackgroundHuntStatus = initiativeParamBases.FirstOrDefault(p => p.Id == qBackgroundHuntStatusConfig.ParamId);
            // Exactly one branch runs, chosen by which parameter the user just changed; a change
            // to any other parameter returns an empty list.
            if (valueChangedArgs.CurrentParamBase.Id == groupSubscriberStatusConfig.ParamId ||
                valueChangedArgs.CurrentParamBase.Id == groupAttachmentConfig.ParamId)
            {
                // When both group parameters are "0", limited group hunt is forced to "0" and
                // locked; otherwise it is unlocked but keeps whatever value it had, and it is
                // reported either way.
                if (groupSubscriber.Value == "0" && groupAttachment.Value == "0")
                {
                    limitedGroupHunt.Value = "0";
                    limitedGroupHunt.Enable = false;
                }
                else
                {
                    limitedGroupHunt.Enable = true;
                }
                changeParamBases.Add(limitedGroupHunt);
            }
            else if (valueChangedArgs.CurrentParamBase.Id == autoSelectAvailableSiteConfig.ParamId ||
                valueChangedArgs.CurrentParamBase.Id == enhancedBackgroundHuntConfig.ParamId)
            {
                // Example: auto select already "1", enhanced hunt switched to "1", limited group
                // hunt "0", so limited group hunt is turned on to "1".
                if (autoSelectAvailableSite.Value == "1" && enhancedBackgroundHunt.Value == "1" && limitedGroupHunt.Value == "0")
                {
                    limitedGroupHunt.Value = "1";
                    changeParamBases.Add(limitedGroupHunt);
                }

            }
            else if (valueChangedArgs.CurrentParamBase.Id == limitedGroupHuntConfig.ParamId)
            {
                // The reverse direction: when the user switches limited group hunt to "0" while
                // both other switches are "1", auto select is cleared instead, so the three never
                // end up as 1, 1, 0.
                if (autoSelectAvailableSite.Value == "1" && enhancedBackgroundHunt.Value == "1" && limitedGroupHunt.Value == "0")
                {
                    autoSelectAvailableSite.Value = "0";
                    changeParamBases.Add(autoSelectAvailableSite);
                }
            }
            else if (valueChangedArgs.CurrentParamBase.Id == backgroundHuntStatusConfig.ParamId)
            {
                // Turning background hunt on unlocks enhanced hunt and the timer. Example:
                // qBackgroundHuntStatus "1" gives min 180 and a timer value of 200 is kept; with
                // "0" the min is 540, so 200 is reset to 540.
                if (backgroundHuntStatus.Value == "1")
                {
                    enhancedBackgroundHunt.Enable = true;
                    changeParamBases.Add(enhancedBackgroundHunt);
                    ParamBase backgroundHuntTimer = FindBackgroundHuntTimer(passivityParamBases, relation);
                    backgroundHuntTimer.Enable = true;
                    SetBackgroundHuntTimerRange(backgroundHuntTimer, qBackgroundHuntStatus.Value == "0" ? 540 : 180);
                    changeParamBases.Add(backgroundHuntTimer);
                }
                else
                {
                    // The range is reset to the 540 minimum before the timer is locked, so its
                    // stored value stays within 540 to 10800 while disabled.
                    ParamBase backgroundHuntTimer = FindBackgroundHuntTimer(passivityParamBases, relation);
                    SetBackgroundHuntTimerRange(backgroundHuntTimer, 540);
                    backgroundHuntTimer.Enable = false;
                    enhancedBackgroundHunt.Enable = false;
                    changeParamBases.Add(backgroundHuntTimer);
                    changeParamBases.Add(enhancedBackgroundHunt);
                }
            }
            else if (valueChangedArgs.CurrentParamBase.Id == qBackgroundHuntStatusConfig.ParamId)
            {
                // Enhanced hunt is unlocked whenever this status is "1"; the timer minimum drops
                // to 180 only if background hunt is also on.
                if (qBackgroundHuntStatus.Value == "1")
                {
                    enhancedBackgroundHunt.Enable = true;
                    changeParamBases.Add(enhancedBackgroundHunt);
                    if (backgroundHuntStatus.Value == "1")
                    {
                        ParamBase backgroundHuntTimer = FindBackgroundHuntTimer(passivityParamBases, relation);
                        SetBackgroundHuntTimerRange(backgroundHuntTimer, 180);
                        changeParamBases.Add(backgroundHuntTimer);
                    }
                }
                else if (backgroundHuntStatus.Value == "0")
                {
                    enhancedBackgroundHunt.Enable = false;
                    changeParamBases.Add(enhancedBackgroundHunt);
                }
                else if (backgroundHuntStatus.Value == "1")
                {
                    ParamBase backgroundHuntTimer = FindBackgroundHuntTimer(passivityParamBases, relation);
                    SetBackgroundHuntTimerRange(backgroundHuntTimer, 540);
                    changeParamBases.Add(backgroundHuntTimer);
                }
            }
            return changeParamBases;
        }
        /// <summary>
        /// 初始化被动参数界面
        /// </summary>
        /// <param name="relation">复杂规则对象</param>
        /// <returns>被动参数集合</returns>
        ICollection<ParamBase> Init(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation)
        {
            // Unlike Update, every rule is applied in turn, since on load there is no single
            // changed parameter to branch on.
            List<ParamBase> changeParamBases = new List<ParamBase>();
            {
                InitiativeParam groupSubscriberStatusConfig = relation.InitiativeParamCollection.FirstOrDefault(q => q.Index == 0);
                InitiativeParam groupAttachmentConfig = relation.InitiativeParamCollection.FirstOrDefault(q => q.Index == 1);
                InitiativeParam autoSelectAvailableSiteConfig = relation.InitiativeParamCollection.FirstOrDefault(q => q.Index == 2);
                InitiativeParam enhancedBackgroundHuntConfig = relation.InitiativeParamCollection.FirstOrDefault(q => q.Index == 3);
                InitiativeParam limitedGroupHuntConfig =relation.InitiativeParamCollection.FirstOrDefault(q => q.Index == 4);
                InitiativeParam backgroundHuntStatusConfig = relation.InitiativeParamCollection.FirstOrDefault(q => q.Index == 5);
                InitiativeParam qBackgroundHuntStatusConfig = relation.InitiativeParamCollection.FirstOrDefault(q => q.Index == 6);

                ParamBase groupSubscriber = initiativeParamBases.FirstOrDefault(p => p.Id == groupSubscriberStatusConfig.ParamId);
                ParamBase groupAttachment = initiativeParamBases.FirstOrDefault(p => p.Id == groupAttachmentConfig.ParamId);
                ParamBase autoSelectAvailableSite = initiativeParamBases.FirstOrDefault(p => p.Id == autoSelectAvailableSiteConfig.ParamId);
                ParamBase enhancedBackgroundHunt = initiativeParamBases.FirstOrDefault(p => p.Id == enhancedBackgroundHuntConfig.ParamId);
                ParamBase limitedGroupHunt = initiativeParamBases.FirstOrDefault(p => p.Id == limitedGroupHuntConfig.ParamId);
                ParamBase backgroundHuntStatus = initiativeParamBases.FirstOrDefault(p => p.Id == backgroundHuntStatusConfig.ParamId);
                ParamBase qBackgroundHuntStatus = initiativeParamBases.FirstOrDefault(p => p.Id == qBackgroundHuntStatusConfig.ParamId);

                // The order matters: this block may set limited group hunt to "0", and the next
                // block can then raise it to "1". Example: both group parameters "0", auto select
                // and enhanced hunt "1" gives limited group hunt "1" but locked, listed twice.
                if (groupSubscriber.Value == "0" && groupAttachment.Value == "0")
                {
                    limitedGroupHunt.Value = "0";
                    limitedGroupHunt.Enable = false;
                    changeParamBases.Add(limitedGroupHunt);
                }
                if (autoSelectAvailableSite.Value == "1" && enhancedBackgroundHunt.Value == "1" && limitedGroupHunt.Value == "0")
                {
                    limitedGroupHunt.Value = "1";
                    changeParamBases.Add(limitedGroupHunt);
                }
                // Same as the background hunt branch in Update, but the timer's Enable is not
                // changed here, only its range.
                if (backgroundHuntStatus.Value == "1")
                {
                    enhancedBackgroundHunt.Enable = true;
                    changeParamBases.Add(enhancedBackgroundHunt);
                    ParamBase backgroundHuntTimer = FindBackgroundHuntTimer(passivityParamBases, relation);
                    SetBackgroundHuntTimerRange(backgroundHuntTimer, qBackgroundHuntStatus.Value == "0" ? 540 : 180);
                    changeParamBases.Add(backgroundHuntTimer);
                }
                else
                {
                    // When background hunt is off, the timer and enhanced hunt are locked without
                    // changing the timer range, and qBackgroundHuntStatus is reported alongside
                    // them.
                    ParamBase backgroundHuntTimer = FindBackgroundHuntTimer(passivityParamBases, relation);
                    backgroundHuntTimer.Enable = false;
                    enhancedBackgroundHunt.Enable = false;
                    changeParamBases.Add(backgroundHuntTimer);
                    changeParamBases.Add(qBackgroundHuntStatus);
                    changeParamBases.Add(enhancedBackgroundHunt);
                }
            }
            return changeParamBases;
        }
        /// <summary>
        /// 查找后台搜索定时器被动参数
        /// </summary>
        ParamBase FindBackgroundHuntTimer(ICollection<ParamBase> passivityParamBases, ComplexLink relation)
        {
            // The timer is the passivity parameter configured at Index 3; that entry must exist
            // because its ParamId is read directly.
            return passivityParamBases.FirstOrDefault(p => p.Id == relation.PassivityParamCollection.FirstOrDefault(q => q.Index == 3).ParamId);
        }
        /// <summary>
        /// 设置后台搜索定时器取值范围
        /// </summary>
        void SetBackgroundHuntTimerRange(ParamBase backgroundHuntTimer, int min)
        {
            // Only the minimum varies by caller; the maximum is fixed at 10800 and the default at
            // "540".
            backgroundHuntTimer.Min = min;
            backgroundHuntTimer.Max = 10800;
            backgroundHuntTimer.DefaultValue = "540";
            // A value outside the new range is replaced by 540. Example: UiValue "300" is reset
            // under min 540 but kept under min 180.
            if (Convert.ToInt32(backgroundHuntTimer.UiValue) < min || Convert.ToInt32(backgroundHuntTimer.UiValue) > 10800)
            {
                backgroundHuntTimer.SetUIValue("540", false);
            }
        }
    }
}
