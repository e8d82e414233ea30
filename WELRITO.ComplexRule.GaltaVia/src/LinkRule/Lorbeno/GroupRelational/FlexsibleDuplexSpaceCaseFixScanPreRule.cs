/*
 * Clears duplex-spacing values of "7" from three blocks after the user confirms a change in the
 * UI. AppliedPassivityParamRule acts only on a UI change to the relation's index-0 initiative
 * parameter, and it asks for confirmation through OnMessageHandler. If the user accepts, it visits
 * the passive blocks at indices 0, 2 and 1 in that order. For each block,
 * DeleteFlexsibleDuplexSpaceRow first drops table rows whose duplex-spacing value is "7", and then
 * SetDuplexSpaceDefault changes a "7" in that block's data template to "2".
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
    /// 灵活双工间隔情景修正前关联规则
    /// </summary>
    public class FlexsibleDuplexSpaceCaseFixScanPreRule : ComlpexRuleBase
    {
        #region 重载方法
        #region 获取当前产品关联种类
        public override int GetLinkType()
        {
            return 4236;
        }

        /// <summary>
        /// 获取当前产品类型
        /// </summary>
        /// <returns></returns>
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.Lorbeno;
        }
        #endregion

        #region 被动联动删除灵活双工值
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
            ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args,
            TemplateBase template = null)
        {
            #region 检查传入参数有效性
            // Missing or empty inputs, or a relation with no passive parameters, return null and
            // change nothing.
            if (initiativeParamBases == null || passivityParamBases == null || relation == null
                || !initiativeParamBases.Any() || !passivityParamBases.Any())
            {
                return null;
            }
            if (relation.PassivityParamCollection == null || !relation.PassivityParamCollection.Any())
            {
                return null;
            }
            #endregion

            if (args == null)
            {
                return null;
            }
            // Only edits made in the UI lead to the confirmation; updates from any other source
            // return null.
            if (args.Source != UpdateSource.UiChanged)
            {
                return null;
            }

            var currentArg = args as ValueChangedArgs;

            // The id comes from the initiative collection's index-0 entry, whatever the local's
            // name says; a change to any other parameter leaves the blocks alone.
            var passivityId = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).ParamId;
            if (currentArg.CurrentParamBase.Id != passivityId)
            {
                return null;
            }

            // IsCancel is read straight after this call, so the handler has to answer the confirm
            // before it returns.
            var message = new MessageEventArgs(LanguagePackage.FindKey("FlexsibleDuplexSpaceMsg"), MessageTypeEnum.Confirm);
            OnMessageHandler(message);

            if (message.IsCancel)
            {
                // Declining writes ChangedValue back into the edited parameter and leaves all
                // blocks untouched, but the full passive collection is still returned.
                currentArg.CurrentParamBase.SetRamValue(currentArg.ChangedValue, false);
                return passivityParamBases;
            }

            // Each passive block entry gives both the block to load from the template and the id
            // of its duplex-spacing parameter.
            var blockData = BlockDataFactory.Instance.FindBlockData(
                relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 0).BlockId,
                template, false);
            var duplexSpaceId = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 0).ParamId;

            // Rows are handled before the template value, and both helpers return at once on a
            // null block.
            DeleteFlexsibleDuplexSpaceRow(blockData, duplexSpaceId);

            SetDuplexSpaceDefault(blockData, duplexSpaceId);

            var blockData_Two = BlockDataFactory.Instance.FindBlockData(
                relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 2).BlockId,
                template, false);
            var duplexSpaceId_Two = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 2).ParamId;

            DeleteFlexsibleDuplexSpaceRow(blockData_Two, duplexSpaceId_Two);

            SetDuplexSpaceDefault(blockData_Two, duplexSpaceId_Two);

            var blockData_Three = BlockDataFactory.Instance.FindBlockData(
                relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 1).BlockId,
                template, false);
            var duplexSpaceId_Three = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 1).ParamId;

            DeleteFlexsibleDuplexSpaceRow(blockData_Three, duplexSpaceId_Three);

            SetDuplexSpaceDefault(blockData_Three, duplexSpaceId_Three);

            return passivityParamBases;
        }
        /// <summary>
        /// Works on the block's data template, not its rows: a value of exactly "7" becomes "2",
        /// while any other value, a missing block or a missing parameter leaves it as it is.
        /// </summary>
        private void SetDuplexSpaceDefault(BlockData Block, int DuplexSpacingId)
        {
            if (Block == null)
            {
                return;
            }
            var Param = Block.Table.DataTemplate.GetParamByParamId(DuplexSpacingId);
            if (Param == null)
            {
                return;
            }
            else
            {
                if (Param.Value.Equals("7"))
                {
                    Param.Value = "2";
                }
            }
        }
        private void DeleteFlexsibleDuplexSpaceRow(BlockData Block, int DuplexSpacingId)
        {
            if (Block == null)
            {
                return;
            }
            // The rows are copied to a list, so removing from Table.RowParams inside the loop does
            // not change the sequence being enumerated.
            List<RowItemParam> rowParams = Block.Table.RowParams.ToList();
            if (rowParams.Count == 0 || rowParams == null)
            {
                return;
            }
            foreach (RowItemParam rowParam in rowParams)
            {
                var duplexSpaceParam = rowParam.GetParamByParamId(DuplexSpacingId);
                // A row without the parameter ends the whole scan, so the rows after it are not
                // checked.
                if (duplexSpaceParam == null)
                {
                    return;
                }
                // Only an exact string match of "7" removes a row, so values such as "07" or " 7"
                // stay.
                if (duplexSpaceParam.Value.Equals("7"))
                {
                    Block.Table.RowParams.Remove(rowParam);
                }
            }
        }
        #endregion
        #endregion
    }
}
