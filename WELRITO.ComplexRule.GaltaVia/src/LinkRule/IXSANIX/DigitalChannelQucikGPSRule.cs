/*
 * Handles a quick-GPS rule on group-call rows for a special-purpose radio product. It acts only
 * during a batch refresh of group-call rows, and only when the watched parameter of a row is
 * changed to the off value. The group-call table is the one in the block of the relation's first
 * initiative parameter, and the rule counts how many of its rows hold the off value. If none do,
 * it raises a warning and writes the off value into the current row. In that case it returns the
 * passive parameters unchanged, as the affected set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using CommonBase.BaseDefine;
using DotNet.Language;
using WELRITO.ComplexRule;
using WELRITO.Config;
using WELRITO.Controls;
using WELRITO.Data.BusinessData;
using WELRITO.Data.DialService;
using WELRITO.DataManager;

namespace WELRITO.ComplexRule.LinkRule.IXSANIX
{
    /// <summary>
    /// 数字快速GPS规则
    /// </summary>
    public class DigitalChannelQucikGPSRule : ComlpexRuleBase
    {
        #region Private Members

        /// <summary>
        /// GPS off 的数值
        /// </summary>
        private readonly int _gpsOffValue;

        /// <summary>
        /// GPS on 的数值
        /// </summary>
        private readonly int _gpsOnValue = 1;

        #endregion

        #region ComlpexRuleBase Members

        /// <summary>
        /// 获取业务类型
        /// </summary>
        /// <returns>业务类型</returns>
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.Radios_SpecialPurpose;
        }

        /// <summary>
        /// 规则类型
        /// </summary>
        /// <returns>规则类型</returns> 
        public override int GetLinkType()
        {
            return 2043;
        }

        /// <summary>
        /// 被动参数关联逻辑
        /// </summary>
        /// <param name="initiativeParamBases">主动参数</param>
        /// <param name="passivityParamBases">被动参数</param>
        /// <param name="relation">复杂规则</param>
        /// <param name="args">传输参数</param>
        /// <param name="template">当前模板</param>
        /// <returns>被关联的参数集合</returns>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            //传入的参数不正确则不作处理
            if (initiativeParamBases == null || passivityParamBases == null || relation == null || template == null)
            {
                return null;
            }

            if (args == null)
            {
                return null;
            }

            //不是从组通话行数据批量刷新，则返回null
            if (UpdateSource.BATCH_REFRESH_GROUP_CALL != args.Source)
            {
                return null;
            }

            // Initiative entry Index 0 names the watched block and parameter, and its block's
            // table is the group-call table that is scanned below.
            InitiativeParam initiativeParam = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0);
            TableParam groupCall = BlockDataFactory.Instance.FindBlockData(initiativeParam.BlockId, template, false).Table;
            if (!groupCall.RowParams.Any())
                return null;

            //必须是行属性值变化消息
            RowValueChangedArgs valueArgs = args as RowValueChangedArgs;
            // The rule acts only on a change to this exact block and parameter whose new value is
            // the off value. _gpsOffValue has no initializer, so it is 0 and compares as "0". Args
            // that pass the source check are treated as RowValueChangedArgs.
            if (valueArgs.GetBlockId() != initiativeParam.BlockId || valueArgs.ParamId != initiativeParam.ParamId || valueArgs.ChangedValue != _gpsOffValue.ToString())
            {
                return null;
            }

            string _gpsOffValueStr = _gpsOffValue.ToString();
            // This counts the rows whose watched parameter equals "0". For example, with three
            // rows valued "1", "1" and "1" the count is 0, and the warning path runs.
            int rowsCount = groupCall.RowParams.Count(x => x.GetParamByParamId(valueArgs.ParamId).Value.Equals(_gpsOffValueStr));
            if (rowsCount == 0)
            {
                //弹窗提示
                MessageEventArgs e = new MessageEventArgs(LanguagePackage.FindKey("QuickGPSMsg"), MessageTypeEnum.Warning);
                // The warning text comes from language key QuickGPSMsg and is raised through the
                // base message handler before the row value is written.
                OnMessageHandler(e);
                //将当前数据值改为Off
                valueArgs.CurrentRow.GetParamByParamId(valueArgs.ParamId).Value = _gpsOffValue.ToString();
            }
            // Every change that reaches this point returns the passive parameters, whether or not
            // it raised a warning.
            return passivityParamBases;
        }
        #endregion
    }
}
