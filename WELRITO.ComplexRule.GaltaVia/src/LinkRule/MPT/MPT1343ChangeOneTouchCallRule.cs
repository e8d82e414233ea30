/*
 * When the dial-rule system parameter changes, resets one-touch-call rows whose contact is no
 * longer in the MPT1343 scheme plan. There are two entry points, one per parameter and one per
 * block. Both read the dial rule from initiative index 11 and require the initiative block at
 * relation index 0. The block entry also requires that the event came from that block. Each then
 * loads the scheme plan and runs UpdateTempalte. UpdateTempalte scans one table and sets a row's
 * contact type to None when its contact id fails the plan check.
 */
using WELRITO.Config;
using WELRITO.ComplexRule.Helpers.Common;
using WELRITO.DataManager;
using System;
using System.Collections.Generic;
using System.Linq;
using CommonBase.BaseDefine;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.Data.DialService;
using WELRITO.Special;

namespace WELRITO.ComplexRule.LinkRule.MPT
{
    public class MPT1343ChangeOneTouchCallRule : ComlpexRuleBase
    {
        /// <summary>
        /// Block id of the table scanned by UpdateTempalte. The two public fields below are the
        /// parameter ids read from each of its rows.
        /// </summary>
        private int _MptOneTouchCallBlockId = 809;
        public int _MptContactId = 4181;
        public int _MptContactType = 4169;

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.MPT1343;
        }

        public override int GetLinkType()
        {
            return (int)LinkType.MPT1343_Passitivity_OneTouchCall_TypeChange;
        }

        /// <summary>
        /// Acts only when the system parameter and the initiative block at relation index 0 both
        /// exist, and returns null on every path.
        /// </summary>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null || passivityParamBases == null || relation == null || args == null|| template == null)
            {
                return null;
            }
            #region 取配置参数
            var systemConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 11);
            if (systemConfig == null)
            {
                return null;
            }
            var systemPb = initiativeParamBases.FirstOrDefault(x => x.Id == systemConfig.ParamId);
            //联动系统类型参数为空
            if (systemPb == null)
            {
                return null;
            }
            // The parsed rule is handed on to UpdateTempalte.
            DialRuleType currentDialRule = MPTDialExtend.AnalyzingDialRuleType(systemPb.Value);//当前拨号规则

            #endregion

            //拨号规则联动有效
            BlockData targetBlock = this.GetInitiativeBlockDataByRelationIndex(relation, initiativeParamBases, 0, template, false);
            if (targetBlock == null)
            {
                return null;
            }
            InitMPT1343(template);
            UpdateTempalte(currentDialRule, template);
            return null;
        }


        /// <summary>
        /// Same checks as the parameter entry, plus one more: the event's block id must equal the
        /// initiative block's ID, otherwise nothing changes.
        /// </summary>
        protected override ICollection<BlockData> AppliedPassivityBlockRule(ICollection<ParamBase> initiativeParamBases, ICollection<BlockData> passivityBlockDatas, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null || passivityBlockDatas == null || relation == null || args == null||template==null)
            {
                return null;
            }
            #region 取配置参数
            var systemConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 11);
            if (systemConfig == null)
            {
                return null;
            }
            var systemPb = initiativeParamBases.FirstOrDefault(x => x.Id == systemConfig.ParamId);
            //联动系统类型参数为空
            if (systemPb == null)
            {
                return null;
            }
            DialRuleType currentDialRule = MPTDialExtend.AnalyzingDialRuleType(systemPb.Value);//当前拨号规则

            #endregion
 

            //拨号规则联动有效
            BlockData targetBlock = this.GetInitiativeBlockDataByRelationIndex(relation, initiativeParamBases, 0, template, false);
            if (targetBlock == null)
            {
                return null;
            }
         
           template.FindParamBase(relation.PassivityBlockCollection.Select(x => x.ParamId).Distinct().ToList());
            if (args.GetBlockId() !=targetBlock.ID)
            {
                return null;
            }
            // The plan has to be loaded before UpdateTempalte, because IsInSchemePlan reads it.
            InitMPT1343(template);
            UpdateTempalte(currentDialRule, template);
            // Only this path returns the incoming blocks, and all other paths return null.
            return passivityBlockDatas;
        }

        /// <summary>
        /// Loads the template's scheme plan table into the QueryMPT1343Scheme singleton, which the
        /// row checks then query.
        /// </summary>
        private void InitMPT1343(TemplateBase template)
        {
            QueryMPT1343Scheme.Instance.LoadSchemePlanTable(template);
        }

        /// <summary>
        /// 规则修改模板
        /// </summary>
        public void UpdateTempalte(DialRuleType currentDialRule, TemplateBase template)
        {
            // The block and its Table are used without null checks, so the template must contain
            // this block.
            BlockData block = BlockDataFactory.Instance.FindBlockData(_MptOneTouchCallBlockId, template, false);
            RowItemParam tableParam = block.Table.DataTemplate;
            ICollection<RowItemParam> rowParams = block.Table.RowParams;
            // A null or empty row list leaves the table as it is.
            if (rowParams == null || rowParams.Count() == 0)
                return;
            foreach (var rowParam in rowParams)
            {
                ParamBase contactTypeBase = rowParam.GetParamByParamId(_MptContactType);
                ParamBase contactIdBase = rowParam.GetParamByParamId(_MptContactId);
                // The stored type is parsed before the cast, so "3" becomes 3, and a null string
                // converts to 0.
                DialIdType oldDialIdType = (DialIdType)Convert.ToInt16(contactTypeBase.Value);
                if (oldDialIdType == DialIdType.None)
                    continue;
                // A row whose contact UiValue is not in the plan under its current type gets
                // DialIdType.None, written as a numeric string through InvokeRowValueChanged. That
                // is the same form this loop parses back.
                if (!QueryMPT1343Scheme.Instance.IsInSchemePlan(contactIdBase.UiValue, oldDialIdType))
                {
                    TableRowHelper.Instance.InvokeRowValueChanged(template,rowParam, contactTypeBase.Id, ((int)DialIdType.None).ToString());
                }
            }
        }
    }
}
