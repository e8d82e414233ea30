/*
 * Computes an upper limit for each row's report order parameter from that row's report interval,
 * step and channel percentage. It then sets the parameter's range to 1 through that limit and
 * lowers the value if it is above the limit. When the time-mode value is "2", the computed limit
 * is replaced by a fixed 9000. The entry method decides which rows to recompute. On load, or when
 * the time-mode parameter itself changes, every row and the DataTemplate are recomputed. On a row
 * value change, only the edited row is.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CommonBase.BaseDefine;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using G2CPS.MetaData;

namespace WELRITO.ComplexRule.LinkRule
{
    /// <summary>
    /// 此规则用于设置"报单序号范围"
    /// 从变量内容算出"报单序号范围",设值给"报单序号"
    /// 变量说明：
    /// "报单序号范围"一与""报单时间间隔"和"报单间隔"的的值有关,
    /// 报单序号范围一共有两种情况:
    /// 一种是"报到一遍所用的序号数量",理论最大值为"9000";
    /// 另外一种是"用户自己设置的",最大数量是由报单周期决定.
    /// </summary>
    public class XPTQGPSSystem_reportOrderRule : ComlpexRuleBase
    {
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.XPT;
        }
        public override int GetLinkType()
        {
            return 2079;
        }
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, Data.BusinessData.TemplateBase template = null)
        {
            if (initiativeParamBases == null || passivityParamBases == null || relation == null || template == null) return null;
            if (args != null && args.Source != UpdateSource.RowValueChanged && args.Source != UpdateSource.ValueChanged) return null;
            var PassivityParam = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0);
            var Intervaltime = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2);
            var Step = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1);
            var PercentageOfChannel = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0);
            // The time-mode parameter is one shared value taken from the initiative parameters,
            // not from each row. A single change to it therefore affects the limit of every row.
            var TimeModePb = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 3).ParamId);
            var dict_BlockData = BlockDataFactory.Instance.FindBlockData(PassivityParam.BlockId, template);
            if (dict_BlockData == null || dict_BlockData.Table == null)
            {
                return null;
            }
            // The load path returns null, while both change paths return the passive parameters.
            if (args == null)  //加载时
            {
                foreach (var row in dict_BlockData.Table.RowParams)
                {
                    /*
                    * 从变量内容算出"报单序号范围",设值给"报单序号"
                    * "报单序号范围"一与""报单时间间隔"和"报单间隔"的的值有关,
                    * 报单序号范围一共有两种情况:
                    * 一种是"报到一遍所用的序号数量",理论最大值为"9000";
                    * 另外一种是"用户自己设置的",最大数量是由报单周期决定.
                    */
                    SetReportOrderRange(row, Intervaltime.ParamId, Step.ParamId, PassivityParam.ParamId, PercentageOfChannel.ParamId, TimeModePb);
                }
                SetReportOrderRange(dict_BlockData.Table.DataTemplate, Intervaltime.ParamId, Step.ParamId, PassivityParam.ParamId, PercentageOfChannel.ParamId, TimeModePb);
                return null;
            }
            else if (args.Source == UpdateSource.RowValueChanged)
            {
                var sargs = (RowValueChangedArgs)args;
                SetReportOrderRange(sargs.CurrentRow, Intervaltime.ParamId, Step.ParamId, PassivityParam.ParamId, PercentageOfChannel.ParamId, TimeModePb);
            }
            else if (args.Source == UpdateSource.ValueChanged && ((ValueChangedArgs)args).CurrentParamBase.Id == TimeModePb.Id)
            {
                foreach (var row in dict_BlockData.Table.RowParams)
                {
                    SetReportOrderRange(row, Intervaltime.ParamId, Step.ParamId, PassivityParam.ParamId, PercentageOfChannel.ParamId, TimeModePb);
                }
                SetReportOrderRange(dict_BlockData.Table.DataTemplate, Intervaltime.ParamId, Step.ParamId, PassivityParam.ParamId, PercentageOfChannel.ParamId, TimeModePb);
            }
            return passivityParamBases;
        }
        private void SetReportOrderRange(RowItemParam row, int ReportIntervalTimeID, int ReportStepID, int ReportOrderID, int PercentageOfChannelID, ParamBase TimeModePb)
        {
            var pb_ReportIntervalTimeID = row.GetParamByParamId(ReportIntervalTimeID);
            var pb_ReportOrder_Step = row.GetParamByParamId(ReportStepID);
            var pb_PercentageOfChannel = row.GetParamByParamId(PercentageOfChannelID);
            var pb_ReportOrderID = row.GetParamByParamId(ReportOrderID);

            // If any of the four parameters is missing from the row, that row keeps its current
            // range and value.
            if (pb_ReportIntervalTimeID == null || pb_ReportOrder_Step == null || pb_PercentageOfChannel == null || pb_ReportOrderID == null)
            {
                return;
            }

            double ReportIntervalTime = Convert.ToDouble(pb_ReportIntervalTimeID.Value);
            // The step value is scaled by 0.001 before the interval is divided by it.
            double ReportOrder_Step = Convert.ToDouble(pb_ReportOrder_Step.Value) * 0.001;
            double PercentageOfChannel = Convert.ToDouble(pb_PercentageOfChannel.Value);
            int maxValue = 1;
            if (TimeModePb.Value == "2")
            {
                maxValue = 9000;
            }
            else
            {
                // The expression reduces to interval / step * percentage / 100, and the int cast
                // truncates the result toward zero. Example: interval 60, step 100 (0.1 after
                // scaling) and percentage 50 give 600 - 600 * 0.5 = 300.
                maxValue = (int)((ReportIntervalTime / ReportOrder_Step) - ((ReportIntervalTime / ReportOrder_Step) * (1 - PercentageOfChannel * 0.01)));
            }
            SetParamBaseRangeService(pb_ReportOrderID, GetRangeString(1, maxValue, null, null));
            // Only a value above the new limit is changed, and it is lowered to exactly the limit.
            if (maxValue < int.Parse(pb_ReportOrderID.Value))
            {
                pb_ReportOrderID.Value = maxValue.ToString();
            }
        }
    }
}
