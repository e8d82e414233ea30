/*
 * Checks every row of the MPT one-touch call table (block 809) and sets a row's contact type to
 * unknown when its contact ID is not in the loaded MPT1343 scheme plan; the rule is registered as
 * link type 8020. Both rule phases first resolve the protocol parameter at initiative index 11 and
 * the initiative block at relation index 0, and stop with null if either is missing. They then
 * load the scheme plan through the QueryMPT1343Scheme singleton and only after that call
 * UpdateTempalte, which asks that same singleton whether each contact is in the plan.
 */
using CommonBase.BaseDefine;
using WELRITO.Config;
using WELRITO.ComplexRule;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.Data.DialService;
using WELRITO.DataManager;
using WELRITO.Special;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Timers;
using WELRITO.ComplexRule.Helpers.Common;

namespace WELRITO.ComplexRule.LinkRule.MPT
{
    public class MPT1343ChangeOneTouchCallRule : ComlpexRuleBase
    {
        #region 公共方法

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.MPT;
        }

        public override int GetLinkType()
        {
            return 8020;
        }

        #endregion 公共方法

        #region 虚方法

        /// <summary>
        /// The parameter phase returns null on every path, so its only effect is the change it
        /// makes to the template's one-touch call table.
        /// </summary>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null || passivityParamBases == null || relation == null || args == null || template == null)
            {
                return null;
            }

            // 读取当前主动的协议方式
            InitiativeParam systemConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 11);

            if (systemConfig == null)
            {
                return null;
            }

            ParamBase systemParam = initiativeParamBases.FirstOrDefault(x => x.Id == systemConfig.ParamId);

            if (systemParam == null)
            {
                return null;
            }

            // The parameter's raw value is parsed into a DialRuleType, which is then passed on to
            // UpdateTempalte.
            DialRuleType currentDialRule = systemParam.Value.AnalyzingDialRuleType();

            // 读取主动的号码表
            BlockData initiativeBlockData = GetInitiativeBlockDataByRelationIndex(relation, initiativeParamBases, 0, template, false);

            if (initiativeBlockData == null)
            {
                return null;
            }

            // 加载制式配置
            InitMPT1343(template);
            // 更改模板数据
            UpdateTempalte(currentDialRule, template);
            return null;
        }

        protected override ICollection<BlockData> AppliedPassivityBlockRule(ICollection<ParamBase> initiativeParamBases, ICollection<BlockData> passivityBlockDatas, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null || passivityBlockDatas == null || relation == null || args == null || template == null)
            {
                return null;
            }

            // 读取当前主动的协议方式
            InitiativeParam systemConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 11);

            if (systemConfig == null)
            {
                return null;
            }

            ParamBase systemParam = initiativeParamBases.FirstOrDefault(x => x.Id == systemConfig.ParamId);

            if (systemParam == null)
            {
                return null;
            }

            DialRuleType currentDialRule = systemParam.Value.AnalyzingDialRuleType();

            // 读取主动表
            BlockData initiativeBlockData = GetInitiativeBlockDataByRelationIndex(relation, initiativeParamBases, 0, template, false);

            if (initiativeBlockData == null)
            {
                return null;
            }

            // 加载被动表参数
            template.FindParamBase(relation.PassivityBlockCollection.Select(x => x.ParamId).Distinct().ToList());

            // An event raised for any other block ends here with null, and the table is left
            // untouched.
            if (args.GetBlockId() != initiativeBlockData.ID)
            {
                return null;
            }

            // 加载制式配置
            InitMPT1343(template);
            // 更改模板数据
            UpdateTempalte(currentDialRule, template);
            // When the rule does act, it returns the passive block collection it was given,
            // unchanged.
            return passivityBlockDatas;
        }

        private void InitMPT1343(TemplateBase template)
        {
            QueryMPT1343Scheme.Instance.LoadSchemePlanTable(template);
        }

        #endregion 虚方法

        #region 算法

        /// <summary>
        /// These IDs select the one-touch call block and, in each of its rows, the contact-ID and
        /// contact-type columns.
        /// </summary>
        private int _MptOneTouchCallBlockId = 809;
        /// <summary>
        /// 联系人ID
        /// </summary>
        public int _MptContactId = 4181;

        /// <summary>
        /// 联系人类型
        /// </summary>
        public int _MptContactType = 4169;

        /// <summary>
        /// 制式包含
        /// </summary>
        /// <param name="currentDialRule"></param>
        /// <param name="template"></param>
        public void UpdateTempalte(DialRuleType currentDialRule, TemplateBase template)
        {
            BlockData mptOneTouchCallBlock = BlockDataFactory.Instance.FindBlockData(_MptOneTouchCallBlockId, template, false);
            TableTemplate mptOneTouchCallTemplate = mptOneTouchCallBlock.Table.DataTemplate;
            ObservableCollection<RowItemParam> rowParams = mptOneTouchCallBlock.Table.RowParams;

            // A table with no rows, or with a null row list, needs no change.
            if (rowParams == null || rowParams.Count() == 0)
            {
                return;
            }

            foreach (var rowParam in rowParams)
            {
                //获取联系人类型
                var ContactTypeParam = rowParam.GetParamByParamId(_MptContactType);
                //获取联系人ID，用于判断点击通信录中是否有某项，如没有则把联系人类型改为其他类型
                var ContactIDParam = rowParam.GetParamByParamId(_MptContactId);
                // The stored contact type is read as a 16-bit number and cast to DialIdType, so
                // its text must be numeric.
                DialIdType DialIdTypeValue = (DialIdType)Convert.ToInt16(ContactTypeParam.Value);
                // Rows that are already unknown are skipped, so a pass can only move rows to
                // unknown and never away from it.
                if (DialIdTypeValue!=DialIdType._UnknownId)//当快捷呼叫表当中的联系人类型不是未知类型，则进行下列操作
                {

                    // Membership is checked using the displayed contact ID (UiValue) together with
                    // the row's contact type.
                    bool IsInSchemePlanResult = QueryMPT1343Scheme.Instance.IsInSchemePlan(ContactIDParam.UiValue, DialIdTypeValue);
                    if (!IsInSchemePlanResult)
                    {
                        // The change goes through the row-change helper, with the value given as
                        // the integer text of _UnknownId.
                        TableRowHelper.Instance.InvokeRowValueChanged(template, rowParam, ContactTypeParam.Id, ((int)DialIdType._UnknownId).ToString());
                    }
                }

            }
        }
        #endregion 算法


    }
}
