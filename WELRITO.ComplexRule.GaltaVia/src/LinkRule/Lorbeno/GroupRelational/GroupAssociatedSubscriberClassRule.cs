/*
 * Keeps two on/off switches from both being on, and keeps each row's start and end values ordered
 * and clear of the ranges in the table's other rows. AppliedPassivityParamRule finds the
 * relation's initiative parameters by index: 0 and 1 are the switches, 3 and 4 are the start and
 * end columns. It then branches on the type of the arguments. A single-value change runs the
 * switch check, and a row change to the start or end column runs CheckGSSIValue and then
 * CheckIsOverlap. Both instance fields are cleared and refilled during each call, so their
 * contents reflect only the latest call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommonBase.BaseDefine;
using DotNet.Language;
using WELRITO.Config;
using WELRITO.ComplexRule;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;

namespace WELRITO.ComplexRule.LinkRule.Lorbeno.GroupRelational
{
    /// <summary>
    /// 组群关联用户等级规则
    /// </summary>
    public class GroupAssociatedSubscriberClassRule : ComlpexRuleBase
    {
        #region 变量
        /// <summary>
        /// 受影响参数
        /// </summary>
        List<ParamBase> affectedParamBases = new List<ParamBase>();

        /// <summary>
        /// Maps each row's start value to its end value; rows sharing a start value keep the
        /// larger end value.
        /// </summary>
        Dictionary<int, int> groupGSSI = new Dictionary<int, int>();
        #endregion

        #region 复杂规则属性方法
        /// <summary>
        /// 获取当前产品类型
        /// </summary>
        /// <returns></returns>
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.Lorbeno;
        }

        /// <summary>
        /// 获取当前产品关联种类
        /// </summary>
        /// <returns></returns>
        public override int GetLinkType()
        {
            return 4263;
        }
        #endregion

        #region 被动联动方法
        /// <summary>
        /// 被动联动
        /// </summary>
        /// <param name="initiativeParamBases">主动参数集合</param>
        /// <param name="passivityParamBases">被动参数参数集合</param>
        /// <param name="relation">复杂联动关系</param>
        /// <param name="args">传入参数</param>
        /// <param name="template">数据模板</param>
        /// <returns>发生变动的被动参数</returns>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(
            ICollection<ParamBase> initiativeParamBases,
            ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args
            , TemplateBase template = null)
        {
            #region 检查合法性
            // Any missing or empty collection returns null before the shared fields are reset.
            if (initiativeParamBases == null || passivityParamBases == null || relation == null ||
                !initiativeParamBases.Any() || !passivityParamBases.Any())
            {
                return null;
            }
            #endregion

            //开关互斥
            #region  2016-7-19

            //获取当前开关量
            var SwitchControlCallTimer = initiativeParamBases.FirstOrDefault(u => u.Id
                == relation.InitiativeParamCollection.FirstOrDefault(x => 0 == x.Index).ParamId);

            var SwitchUsageProhibited = initiativeParamBases.FirstOrDefault(u => u.Id
                == relation.InitiativeParamCollection.FirstOrDefault(x => 1 == x.Index).ParamId);

            var GTSSI = initiativeParamBases.FirstOrDefault(u => u.Id
                == relation.InitiativeParamCollection.FirstOrDefault(x => 3 == x.Index).ParamId);
            var GTSSIMask = initiativeParamBases.FirstOrDefault(u => u.Id
                == relation.InitiativeParamCollection.FirstOrDefault(x => 4 == x.Index).ParamId);

            // The fields are reset only after the null checks, so an early return leaves the
            // previous call's contents in place.
            affectedParamBases.Clear();

            groupGSSI.Clear();

            #region 2016-12-1 修改 组群关联用户类别规则
            // A plain value change handles only the switch conflict, and it returns the passive
            // collection even when nothing changed.
            if (args is ValueChangedArgs)
            {
                var args_ = args as ValueChangedArgs;

                var currentParaID = args_.CurrentParamBase.Id;

                // Any change to the index-0 switch while the index-1 switch holds "1" raises the
                // confirm. Cancel sets the switch just edited to "0", and confirm turns the other
                // switch off. Value and UiValue are both written so the stored value and the
                // displayed one agree.
                if (currentParaID == SwitchControlCallTimer.Id && SwitchUsageProhibited.Value == "1")
                {
                    // Display names follow the current language: Chinese aliases for "zh-CN",
                    // English aliases for any other language.
                    var msgUsageFun = LanguagePackage.CurrentLanguageType == "zh-CN" ? SwitchUsageProhibited.AliasCn : SwitchUsageProhibited.AliasEn;
                    var msgControlCallTimer = LanguagePackage.CurrentLanguageType == "zh-CN" ? SwitchControlCallTimer.AliasCn : SwitchControlCallTimer.AliasEn;
                    // The message names the switch just edited first and the switch that is
                    // already on second.
                    var message = string.Format(LanguagePackage.FindKey("SwitchMutex"), msgControlCallTimer, msgUsageFun);
                    MessageEventArgs msgArg = new MessageEventArgs(message, MessageTypeEnum.Confirm);
                    OnMessageHandler(msgArg);
                    if (msgArg.IsCancel)
                    {
                        SwitchControlCallTimer.Value = "0";
                        SwitchControlCallTimer.UiValue = SwitchControlCallTimer.GetUIValue("0");
                    }
                    else
                    {
                        SwitchUsageProhibited.Value = "0";
                        SwitchUsageProhibited.UiValue = SwitchUsageProhibited.GetUIValue("0");
                    }
                }
                else if (currentParaID == SwitchUsageProhibited.Id && SwitchControlCallTimer.Value == "1")
                {
                    var msgControlCallTimer = LanguagePackage.CurrentLanguageType == "zh-CN" ? SwitchControlCallTimer.AliasCn : SwitchControlCallTimer.AliasEn;
                    var msgUsageFun = LanguagePackage.CurrentLanguageType == "zh-CN" ? SwitchUsageProhibited.AliasCn : SwitchUsageProhibited.AliasEn;
                    var message = string.Format(LanguagePackage.FindKey("SwitchMutex"), msgUsageFun, msgControlCallTimer);
                    MessageEventArgs msgArg = new MessageEventArgs(message, MessageTypeEnum.Confirm);
                    OnMessageHandler(msgArg);
                    if (msgArg.IsCancel)
                    {
                        SwitchUsageProhibited.Value = "0";
                        SwitchUsageProhibited.UiValue = SwitchUsageProhibited.GetUIValue("0");
                    }
                    else
                    {
                        SwitchControlCallTimer.Value = "0";
                        SwitchControlCallTimer.UiValue = SwitchControlCallTimer.GetUIValue("0");
                    }
                }
                return passivityParamBases;
            }
            if (args is RowValueChangedArgs)
            {
                var rowArgs = args as RowValueChangedArgs;
                // Only edits to the start (index 3) or end (index 4) column are checked; an edit
                // to any other column returns the empty affected list.
                if (rowArgs.ParamId == relation.InitiativeParamCollection.FirstOrDefault(x => 3 == x.Index).ParamId
                    || rowArgs.ParamId == relation.InitiativeParamCollection.FirstOrDefault(x => 4 == x.Index).ParamId)
                {
                    // The order matters: the ordering check may overwrite the edited value before
                    // the overlap check reads both values.
                    CheckGSSIValue(initiativeParamBases, relation, rowArgs.CurrentRow, rowArgs.ParamId);
                    CheckIsOverlap(template, relation, rowArgs.CurrentRow, rowArgs.ParamId);
                    // The edited cell is reported as changed, and it is the cell CheckGSSIValue
                    // may have overwritten.
                    affectedParamBases.Add(rowArgs.CurrentRow.GetParamByParamId(rowArgs.ParamId));
                }
                // The returned list is the field itself, so the caller sees it emptied on the next
                // call.
                return affectedParamBases;
            }

            #endregion
            #endregion

            return passivityParamBases;
        }
        /// <summary>
        /// Enforces start &lt;= end on the row by overwriting the edited value with the other one.
        /// For example, with end 30, editing start to 50 reports an error and start becomes 30.
        /// With start 50, editing end to 30 makes end 50. Equal values pass. Both values go through
        /// int.Parse, which throws a FormatException on text that is not an integer.
        /// </summary>
        void CheckGSSIValue(ICollection<ParamBase> initiativeParamBases, ComplexLink relation, RowItemParam currentRow, int changeId)
        {
            var gSSI = currentRow.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => 3 == x.Index).ParamId);
            var gSSIMask = currentRow.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => 4 == x.Index).ParamId);
            var msggSSI = LanguagePackage.CurrentLanguageType == "zh-CN" ? gSSI.AliasCn : gSSI.AliasEn;
            var msggSSIMask = LanguagePackage.CurrentLanguageType == "zh-CN" ? gSSIMask.AliasCn : gSSIMask.AliasEn;
            int gssiValue = int.Parse(gSSI.Value);
            int gSSIMaskValue = int.Parse(gSSIMask.Value);
            if (changeId == gSSI.Id && gssiValue > gSSIMaskValue)
            {
                var message = string.Format(LanguagePackage.FindKey("BSctrlCallTimerMinErrorMessage"),
                    msggSSI, msggSSIMask);
                var messageErr = new MessageEventArgs(message, MessageTypeEnum.ErrorInfo);
                OnMessageHandler(messageErr);
                gSSI.Value = gSSIMask.Value;
                return;
            }
            else if (changeId == gSSIMask.Id && gssiValue > gSSIMaskValue)
            {
                var message = string.Format(LanguagePackage.FindKey("BSctrlCallTimerMinErrorMessage"),
                    msggSSI, msggSSIMask);
                var messageErr = new MessageEventArgs(message, MessageTypeEnum.ErrorInfo);
                OnMessageHandler(messageErr);
                gSSIMask.Value = gSSI.Value;
                return;
            }
        }
        //校验组群用户类别间是否重叠
        void CheckIsOverlap(TemplateBase template, ComplexLink relation, RowItemParam currentRow, int changeId)
        {
            bool isOverlap = false;

            var gSSI = currentRow.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => 3 == x.Index).ParamId);
            var gSSIMask = currentRow.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => 4 == x.Index).ParamId);

            int gssiValue = int.Parse(gSSI.Value);
            int gSSIMaskValue = int.Parse(gSSIMask.Value);
            // The rows to compare against come from the block that holds the index-3 parameter.
            var groupAssociatedSubscriberClass = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 3).BlockId, template, false);
            for (int i = 0; i < groupAssociatedSubscriberClass.Table.RowParams.Count; i++)
            {
                var rowitem = groupAssociatedSubscriberClass.Table.RowParams[i];
                if (ReferenceEquals(rowitem, currentRow))
                {
                    continue;
                }

                var groupssi = rowitem.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => 3 == x.Index).ParamId);
                var groupssimask = rowitem.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => 4 == x.Index).ParamId);
                // All rows except the current row are read, so it is compared only with the others.
                int startKey = int.Parse(groupssi.Value);
                int endValue = int.Parse(groupssimask.Value);
                int storedEnd;
                if (!groupGSSI.TryGetValue(startKey, out storedEnd) || storedEnd < endValue)
                {
                    groupGSSI[startKey] = endValue;
                }
            }

            // Each stored range is tested against the edited range, and the loop stops at the
            // first hit.
            foreach (var item in groupGSSI)
            {
                // All four tests use inclusive bounds. They catch the edited range lying inside
                // another, its end or its start falling inside another, or the edited range
                // covering another. For example, with another row at 100–200, an edit to 150–300
                // overlaps through its start, 200–300 overlaps because the bounds touch, and
                // 201–300 passes.
                if ((item.Key <= gssiValue && gSSIMaskValue <= item.Value) ||
                    (item.Key <= gSSIMaskValue && gSSIMaskValue <= item.Value) ||
                    (item.Key <= gssiValue && gssiValue <= item.Value) ||
                    ((item.Key >= gssiValue && gSSIMaskValue >= item.Value)))
                {
                    isOverlap = true;
                    break;
                }
            }
            // On overlap, both cells get an Other error carrying the GroupOverlap text. Otherwise
            // both are set to OK, which replaces any overlap mark left by an earlier edit.
            if (isOverlap)
            {
                var message = string.Format(LanguagePackage.FindKey("GroupOverlap"));
                var messageErr = new MessageEventArgs(message, MessageTypeEnum.ErrorInfo);
                OnMessageHandler(messageErr);
                gSSI.SetValidateResult(ErrorTypeEnum.Other);
                gSSI.ValidationResult.ErrorTypeString = LanguagePackage.FindKey("GroupOverlap");
                gSSIMask.SetValidateResult(ErrorTypeEnum.Other);
                gSSIMask.ValidationResult.ErrorTypeString = LanguagePackage.FindKey("GroupOverlap");
                return;
            }
            else
            {
                gSSI.SetValidateResult(ErrorTypeEnum.OK);
                gSSIMask.SetValidateResult(ErrorTypeEnum.OK);
            }
        }
        #endregion
    }
}
