/*
 * Keeps the upper bound of a report-order parameter in each row of a table block in line with
 * three values in the same row (interval time, report step and channel percentage) and with one
 * shared time-mode parameter. AppliedPassivityParamRule resolves the parameter ids by their index
 * in the relation and finds the block that holds the passive parameter. It then picks the rows to
 * recompute. On the first call (args null) it recomputes every row and the table's data template.
 * On a row edit it recomputes only that row. On a value change it recomputes every row again, but
 * only when the changed value is the time mode. SetReportOrderRange computes a count, sets the
 * range 1..count and lowers a current value that lies above it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using CommonBase.BaseDefine;
using WELRITO.DataManager;

namespace WELRITO.ComplexRule.LinkRule
{
    /// <summary>
    /// 汇报次序范围的复杂规则
    /// </summary>
    public class XPTQGPSSystem_reportOrderRule : ComlpexRuleBase
    {
        /// <summary>
        /// 获取复杂规则所属的产品类型
        /// </summary>
        /// <returns></returns>
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.XPT;
        }

        /// <summary>
        /// 获取复杂规则的类型
        /// </summary>
        /// <returns></returns>
        public override int GetLinkType()
        {
            return 2079;
        }
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases,
            global::WELRITO.Config.ComplexLink relation, CommonBase.BaseDefine.BaseSourceArgs args, TemplateBase template = null)
        {
            // The template is required because the block lookup below depends on it.
            if (initiativeParamBases == null || passivityParamBases == null || relation == null || template == null)
            {
                return null;
            }
            // A null args means the first pass. Apart from that, only row-changed and
            // value-changed events go on.
            if (args != null && args.Source != UpdateSource.TableDataRowChanged && args.Source != UpdateSource.ValueChanged)
            {
                return null;
            }
            PassivityParam pa_reportOrderRange_min = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0);
            InitiativeParam ip_intervalTime = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2);
            InitiativeParam ip_triggerCount = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1);
            InitiativeParam ip_PercentageOfChannelConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0);
            // The time mode comes from the initiative parameters passed in rather than from a row,
            // so a single value applies to every row.
            ParamBase upb_TimeMode = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 3).ParamId);
            BlockData blockData_reportOrderRange = BlockDataFactory.Instance.FindBlockData(pa_reportOrderRange_min.BlockId,template);
            if (blockData_reportOrderRange == null || blockData_reportOrderRange.Table == null)
            {
                return null;
            }
            //设置 报告次序范围
            if (args == null)//第一次进入，需要进行所有的列表行进行操作
            {
                foreach (var row in blockData_reportOrderRange.Table.RowParams)
                {
                    //间隔时间  汇报步长 路面通道占比
                    SetReportOrderRange(row, ip_intervalTime.ParamId, ip_triggerCount.ParamId, pa_reportOrderRange_min.ParamId, ip_PercentageOfChannelConfig.ParamId, upb_TimeMode);
                }
                // The table's data template row receives the same range as the existing rows.
                SetReportOrderRange(blockData_reportOrderRange.Table.DataTemplate, ip_intervalTime.ParamId, ip_triggerCount.ParamId, pa_reportOrderRange_min.ParamId, ip_PercentageOfChannelConfig.ParamId, upb_TimeMode);
            }
            else
            {
                if (args.Source == UpdateSource.TableDataRowChanged)//列表行被修改
                {
                    RowValueChangedArgs rva = args as RowValueChangedArgs;
                    SetReportOrderRange(rva.CurrentRow, ip_intervalTime.ParamId, ip_triggerCount.ParamId, pa_reportOrderRange_min.ParamId, ip_PercentageOfChannelConfig.ParamId, upb_TimeMode);
                }
                else if (args.Source == UpdateSource.ValueChanged)//单行参数被修改
                {
                    ValueChangedArgs vca = args as ValueChangedArgs;
                    if (vca.CurrentParamBase.Id == upb_TimeMode.Id)//只有时间模式被修改了，才通知所有的列表行
                    {
                        foreach (var row in blockData_reportOrderRange.Table.RowParams)
                        {
                            SetReportOrderRange(row, ip_intervalTime.ParamId, ip_triggerCount.ParamId, pa_reportOrderRange_min.ParamId, ip_PercentageOfChannelConfig.ParamId, upb_TimeMode);
                        }
                        SetReportOrderRange(blockData_reportOrderRange.Table.DataTemplate, ip_intervalTime.ParamId, ip_triggerCount.ParamId, pa_reportOrderRange_min.ParamId, ip_PercentageOfChannelConfig.ParamId, upb_TimeMode);
                    }
                }
                // Any event path returns the passive parameters, even when no row was touched. The
                // first pass falls through to return null.
                return passivityParamBases;
            }
            return null;
        }

        private void SetReportOrderRange(RowItemParam row, int ReportIntervalTimeID, int ReportStepID, int ReportOrderID, int PercentageOfChannelID, ParamBase TimeModePb)
        {
            ParamBase reportInTl = row.GetParamByParamId(ReportIntervalTimeID);
            ParamBase reportStep = row.GetParamByParamId(ReportStepID);
            ParamBase pct = row.GetParamByParamId(PercentageOfChannelID);
            ParamBase reportOrder = row.GetParamByParamId(ReportOrderID);
            // A row that lacks any of the four parameters keeps its current range and value.
            if (reportInTl == null || reportStep == null || pct == null || reportOrder == null)
            {
                return;
            }
            double tlValue = Convert.ToDouble(reportInTl.Value);//间隔时间tl
            // The step is scaled by 0.001 before it is divided into the interval.
            double stepValue = Convert.ToDouble(reportStep.Value) * 0.001;//汇报步长Ts

            double pctValue = Convert.ToDouble(pct.Value);//路面通道占比
            int tcountValue = 1;//窄带语音业务持续时间所触发的次数T1
            // With time mode "2" the count is fixed and the row's own values are not used.
            if (TimeModePb.Value == "2")//时间模式采用秒:9000
            {
                tcountValue = 9000;
            }
            else
            {
                // The expression equals tl/step * pct/100, truncated toward zero by the cast. For
                // example, interval 10, raw step 500 (0.5 after scaling) and 50 percent give 20 -
                // 20*0.5 = 10.
                tcountValue = (int)(tlValue / stepValue - tlValue / stepValue * (1 - pctValue * 0.01));
            }

            //范围 1-Tcount
            SetParamBaseRangeService(reportOrder, GetRangeString(1, tcountValue));

            // Only the upper bound is enforced here. The current value is parsed as an integer,
            // and if it exceeds the count it is lowered to the count.
            if (tcountValue < int.Parse(reportOrder.Value))
            {
                reportOrder.Value = tcountValue.ToString();
            }
        }
    }
}
