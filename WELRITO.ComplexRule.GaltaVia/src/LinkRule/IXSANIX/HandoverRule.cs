/*
 * Checks one edited parameter of a retain-type IXSANIX link against its related parameters and
 * reports which parameters it rewrote. The override finds five initiative and four passive
 * parameters by their Index in the link config and picks each display name for the current
 * language. It then runs the edited parameter through up to three checks in order: the
 * candidate/PDCH pair, the a3/a4 threshold pair, and the a5 switch. The first check that fires
 * raises a warning or adjusts a value, then returns. If no check fires, the result is null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommonBase.BaseDefine;
using DotNet.Language;
using WELRITO.Data.BusinessData;

namespace WELRITO.ComplexRule.LinkRule.IXSANIX
{
    /// <summary>
    /// Retain-type IXSANIX rule that ties a candidate count to PDCH and keeps two signal thresholds in
    /// order. It returns the parameters it changed, or null when nothing changes.
    /// </summary>
    public class HandoverRule : ComlpexRuleBase
    {
        /// <summary>
        /// Registers this rule with the rule engine as a retain relation, cast to its int code.
        /// </summary>
        public override int GetLinkType()
        {
            //保留关系
            return (int)RelationType.Retain;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.IXSANIX;
        }

        /// <summary>
        /// Returns null for a missing or empty parameter set, a null relation, a null template or a
        /// null args, so callers get null both for unusable input and for no change.
        /// </summary>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, WELRITO.Config.ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            //被动参数值调整为空则无影响
            if (initiativeParamBases == null || !initiativeParamBases.Any()
                || passivityParamBases == null || !passivityParamBases.Any()
                || relation == null || template == null)
            {
                return null;
            }

            if (args == null)
            {
                return null;
            }

            //获取主动参数
            ParamBase a1 = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).ParamId);
            // Each lookup reads the ParamId of the relation entry with the matching Index and
            // finds the parameter with that Id. If no entry has that Index, the ParamId access
            // throws; if no parameter matches, the result is null and the later member access
            // throws.
            ParamBase a2 = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1).ParamId);
            ParamBase a3 = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2).ParamId);
            ParamBase a4 = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 3).ParamId);
            ParamBase a5 = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 4).ParamId);

            // The Chinese alias is used only when the language is exactly "zh-CN"; every other
            // language gets the English alias.
            string a1_Name = LanguagePackage.CurrentLanguageType == "zh-CN" ? a1.AliasCn : a1.AliasEn;
            string a2_Name = LanguagePackage.CurrentLanguageType == "zh-CN" ? a2.AliasCn : a2.AliasEn;
            string a3_Name = LanguagePackage.CurrentLanguageType == "zh-CN" ? a3.AliasCn : a3.AliasEn;
            string a4_Name = LanguagePackage.CurrentLanguageType == "zh-CN" ? a4.AliasCn : a4.AliasEn;

            //获取被动参数
            ParamBase p1 = passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0).ParamId);
            ParamBase p2 = passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 1).ParamId);
            ParamBase p3 = passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 2).ParamId);
            ParamBase p4 = passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 3).ParamId);

            string p1_Name = LanguagePackage.CurrentLanguageType == "zh-CN" ? p1.AliasCn : p1.AliasEn;
            string p2_Name = LanguagePackage.CurrentLanguageType == "zh-CN" ? p2.AliasCn : p2.AliasEn;
            string p3_Name = LanguagePackage.CurrentLanguageType == "zh-CN" ? p3.AliasCn : p3.AliasEn;
            string p4_Name = LanguagePackage.CurrentLanguageType == "zh-CN" ? p4.AliasCn : p4.AliasEn;

            // Only value-change events are handled; any other args type, or an edit that left the
            // value empty, returns null.
            var itemChanged = args as ValueChangedArgs;
            if (itemChanged == null || itemChanged.CurrentParamBase.Value == "")
            {
                return null;
            }

            if (itemChanged.CurrentParamBase.Id == a2.Id)// PDCH
            {
                // Absolute values are compared, so signs are ignored: with p1 at -3 and a new
                // value of 5, 3 <= 5 holds.
                if (itemChanged.CurrentParamBase.Id == p2.Id//改变了PDCH
                    && Math.Abs(Convert.ToInt32(p1.Value)) <= Math.Abs(Convert.ToInt32(itemChanged.CurrentParamBase.Value)))
                {
                    //CandidateGSMTSC 值改变
                    int a2_Value = Convert.ToInt32(a2.Value);
                    // a1 becomes one more than a2's stored value, so a2 "7" gives a1 "8", and only
                    // a1 is returned as changed.
                    a1.SetRamValue((a2_Value + 1).ToString(), false);
                    return new List<ParamBase>() { a1 };
                }
            }
            else if (itemChanged.CurrentParamBase.Id == a1.Id)// CandidateGSMTSC 
            {
                // When the magnitude of a1's new value does not exceed p2's, for example 4 against
                // 6, a warning is raised and a1 is set to the args' ChangedValue.
                if (//修改了CandidateGSMTSC
                    (itemChanged.CurrentParamBase.Id == a1.Id
                    && Math.Abs(Convert.ToInt32(itemChanged.CurrentParamBase.Value)) <= Math.Abs(Convert.ToInt32(p2.Value)))
                    || (itemChanged.CurrentParamBase.Id == p2.Id //改变了PDCH
                     && Math.Abs(Convert.ToInt32(p1.Value)) <= Math.Abs(Convert.ToInt32(itemChanged.CurrentParamBase.Value)))
                )
                {
                    string errorMsg = string.Format(LanguagePackage.FindKey("CanNotLessThan"), a1_Name, a2_Name);
                    OnMessageHandler(new MessageEventArgs(errorMsg, MessageTypeEnum.Warning));
                    itemChanged.CurrentParamBase.SetRamValue(itemChanged.ChangedValue, false);
                    return new List<ParamBase>() { itemChanged.CurrentParamBase };
                }
            }

            // Runs only when the earlier branches did not return. It keeps the a3 value at or
            // below the p4 value, and the p3 value at or below the a4 value.
            if (itemChanged.CurrentParamBase.Id == a3.Id || itemChanged.CurrentParamBase.Id == a4.Id)// LowestAcceptableTCHLevel 
            {
                //屏蔽了 是否根据势力区分配判断下面的规则
                if (!a3.Enable)
                {
                    // A disabled a3 turns off the threshold ordering check and returns null
                    // without changing anything.
                    return null;
                }

                //最强信号门限 不得>最弱信号门限 
                if (itemChanged.CurrentParamBase.Id == a3.Id
                   && Convert.ToInt32(itemChanged.CurrentParamBase.Value) > Convert.ToInt32(p4.Value)
                   || itemChanged.CurrentParamBase.Id == a4.Id
                   && Convert.ToInt32(p3.Value) > Convert.ToInt32(itemChanged.CurrentParamBase.Value)
                   )
                {
                    // Because && binds tighter than ||, this fires in two cases: a3 set to 10
                    // while p4 is 5, or a4 set to 5 while p3 is 10.
                    string errorMsg = string.Format(LanguagePackage.FindKey("CanNotMoreThan"), a3_Name, a4_Name);
                    OnMessageHandler(new MessageEventArgs(errorMsg, MessageTypeEnum.Warning));
                    itemChanged.CurrentParamBase.SetRamValue(itemChanged.ChangedValue, false);
                    return new List<ParamBase>() { itemChanged.CurrentParamBase };
                }
            }

            // When a5 is anything other than "0" and p3 is above p4, p3 is pulled down to p4's
            // value (9 and 6 give p3 "6"), and the whole passive collection is returned.
            if (itemChanged.CurrentParamBase.Id == a5.Id
                 && itemChanged.CurrentParamBase.Value != "0"
                 && Convert.ToInt32(p3.Value) > Convert.ToInt32(p4.Value))
            {
                string errorMsg = string.Format(LanguagePackage.FindKey("CanNotMoreThan"), a3_Name, a4_Name);
                OnMessageHandler(new MessageEventArgs(errorMsg, MessageTypeEnum.Warning));
                p3.SetRamValue(p4.Value, false);
                return passivityParamBases;
            }

            return null;
        }
    }
}
