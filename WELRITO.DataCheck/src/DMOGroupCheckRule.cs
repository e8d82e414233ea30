/*
 * Checks one table of group rows for rule 3001. ApplyCheckRule finds check block 0 in the template
 * and turns each DataRow into a RowItemParam with DataRowToRowItem. It validates each row and
 * collects all of them into one TableInfo added to result.TableResult. The frequency helpers split
 * a downlink frequency into a band, an offset index and a channel number and check each against
 * its parameter. ExternalVersion also stores the accepted values as RAM values. The
 * two-dimensional and parameter-group overloads do nothing for this rule.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.InterActionData;
using DotNet.Language;
using System.Data;
using WELRITO.DataManager;
using LogBuilder = DotNet.Log4Net.LogBuilder;

namespace WELRITO.DataCheck
{
    public class DMOGroupCheckRule : CheckRuleBase
    {
        #region CheckRuleBase Member
        public override int Rule
        {
            get
            {
                return 3001;
            }
        }

        protected override void ApplyCheckRule(TemplateBase template, TableInformation table, DataCheckRule rule, CheckResult result)
        {
            // Missing input is logged and ends the check without adding any TableInfo.
            if (table == null || table.TableData == null || template == null || rule == null || result == null)
            {
                LogBuilder.Logger.Error("DMOGroupCheckRule param Error");
                return;
            }

            //get set value
            CheckBlock block0 = (from x in (rule.CheckBlockCollection.Select(x => x)) where x.Index == 0 select x).FirstOrDefault();
            AppendParam groupIDAppendParam = (from x in rule.AppendParamCollection where x.Index == 0 select x).FirstOrDefault();

            // Without check block 0 or its template block, the method returns silently, unlike the
            // logged input check above.
            if (block0 == null)
            {
                return;
            }
            BlockData block = BlockDataFactory.Instance.FindBlockData(block0.BlockId, template, false);
            if (block == null)
            {
                return;
            }

            //重复性检查
            //外置版本，暂时没有检查
            var tableData = GetColumnValuesFromDataTable(table.TableData, groupIDAppendParam.ParamId);
            // Collects group ids that appear more than once; for example, column values 1, 2, 2
            // yield 2.
            var check1 = tableData
               .GroupBy(x => x)
               .Where(x => x.Count() > 1)
               .Select(x => x.Key);

            // All rows share one TableInfo named after the input table.
            TableInfo info = new TableInfo(block0.BlockId,table.Name);

            foreach (DataRow row in table.TableData.Rows)
            {
                if (row == null)
                {
                    continue;
                }

                RowItemParam rowItem = DataRowToRowItem(row, block);

                // An invalid row fails the whole result but is still added to the TableInfo.
                if (!IsValidData(row, rowItem))
                {
                    result.IsSuccess = false;
                }
                info.Rows.Add(rowItem);
            }

            result.TableResult.Add(info);
        }

        //重复性检查
        bool IsGroupIdRepeat(IEnumerable<string> existGroupIds,RowItemParam rowItem,int groupId)
        {
            // Returns true and marks the param with an Exist error when its UI value is already in
            // existGroupIds.
            ParamBase oReferNoPB = rowItem.GetParamByParamId(groupId);
            if (existGroupIds.Contains(oReferNoPB.UiValue))
            {
                SetValidateResult(oReferNoPB, oReferNoPB.UiValue, false, ErrorTypeEnum.Exist);
                return true;
            }
            return false;
        }

        //频率对应关系检查
        bool FrequencyValidRule(RowItemParam rowItemParam, DataCheckRule rule, DataRow row)
        {
            // Append params 1 to 4 give the param ids of the downlink frequency, channel number,
            // band and offset within the row.
            AppendParam frequencyAP = (from x in rule.AppendParamCollection where x.Index == 1 select x).FirstOrDefault();
            ParamBase downFreqPB = rowItemParam.GetParamByParamId(frequencyAP.ParamId);
            AppendParam channelNoAP = (from x in rule.AppendParamCollection where x.Index == 2 select x).FirstOrDefault();
            ParamBase channelNoPB = rowItemParam.GetParamByParamId(channelNoAP.ParamId);
            AppendParam freqBandAP = (from x in rule.AppendParamCollection where x.Index == 3 select x).FirstOrDefault();
            ParamBase freqBandPB = rowItemParam.GetParamByParamId(freqBandAP.ParamId);
            AppendParam offsetAP = (from x in rule.AppendParamCollection where x.Index == 4 select x).FirstOrDefault();
            ParamBase offsetPB = rowItemParam.GetParamByParamId(offsetAP.ParamId);

            // The frequency column must be present; otherwise the frequency param gets a
            // ValueError with an empty value.
            int columnIndex = GetColoumIndex(row.Table, frequencyAP.ParamId);
            if (columnIndex == -1)
            {
                SetValidateResult(downFreqPB, "", false, ErrorTypeEnum.ValueError);
                return false;
            }
            string frequencyValue = row[columnIndex].ToString().Trim();
            // The raw frequency text is validated first, and the relation checks run only if it
            // passes.
            Boolean result = ParamValueValid(frequencyValue, downFreqPB);
            if (!result)
                return result;
            //外置版本没有参数数据包，忽略该检查
            bool ignoreCheck = true;
            columnIndex = GetColoumIndex(row.Table, channelNoAP.ParamId);
            if (columnIndex == -1)
                ignoreCheck = false;
            // The returned result is the one produced by ExternalVersion.
            result = ExternalVersion(downFreqPB, channelNoPB, freqBandPB, offsetPB, frequencyValue);
            return result;
        }

        //内置版本对应关系检查
        void InternalVersion(ParamBase downFreqPB, ParamBase channelNoPB, ParamBase freqBandPB, ParamBase offsetPB, string frequencyValue)
        {
            // Uses the same derivation as ExternalVersion, but it only marks errors, carries on
            // after each failure and writes no RAM values.
            int group = (int)double.Parse(downFreqPB.UiValue) / 100; //设置组
            if (!freqBandPB.CheckRamValue(group.ToString()))
            {
                SetValidateResult(downFreqPB, frequencyValue, false, ErrorTypeEnum.ValueError);
            }
            int ramOffsetValue = -1;
            double ramValue = -1;
            for (int i = 0; i <= 3; i++)
            {
                double channelIndex = (double.Parse(downFreqPB.UiValue) - group * 100 - GetOffset(i, ref ramValue)) / 0.025;
                if ((Math.Round(channelIndex, 6)) == Convert.ToInt32(Math.Round(channelIndex)))
                {
                    ramOffsetValue = i;
                    break;
                }
            }
            if (!offsetPB.CheckRamValue(ramOffsetValue.ToString()))
            {
                SetValidateResult(downFreqPB, frequencyValue, false, ErrorTypeEnum.ValueError);
            }
           int currentChannel = (int)Math.Round((double.Parse(downFreqPB.UiValue) - group * 100 - ramValue) / 0.025);//当前频道号

            if (!channelNoPB.CheckRamValue(currentChannel.ToString()))
            {
                SetValidateResult(downFreqPB, frequencyValue, false, ErrorTypeEnum.ValueError);
            }
        }
        //外置版本对应关系检查
        bool ExternalVersion(ParamBase downFreqPB, ParamBase channelNoPB, ParamBase freqBandPB, ParamBase offsetPB, string frequencyValue)
        {
            // The band is the whole hundreds of the frequency: (int)415.0375 is 415, and integer
            // division by 100 gives 4.
            int group = (int)double.Parse(downFreqPB.UiValue) / 100; //设置组
            bool result = freqBandPB.CheckRamValue(group.ToString());
            if (!result)
            {
                SetValidateResult(downFreqPB, frequencyValue, false, ErrorTypeEnum.ValueError);
                return result;
            }
            //外置版本设置Ram值，原因：DM0GroupSetting有很多使用了周波数属性的参数，它们需要IndexPB的值有效
            freqBandPB.SetRamValue(group.ToString(), false);
            int ramOffsetValue = -1;
            double ramValue = -1;
            // Tries offsets 0, +0.00625, -0.00625 and +0.0125 in that order and keeps the first
            // that leaves a whole number of 0.025 steps. For 415.0375 the remainder is 15.0375,
            // giving 601.5, 601.25, 601.75 and then 601 steps, so the offset index is 3. If none
            // fits, the index stays -1 and ramValue keeps the last offset tried.
            for (int i = 0; i <= 3; i++)
            {
                double channelIndex = (double.Parse(downFreqPB.UiValue) - group * 100 - GetOffset(i, ref ramValue)) / 0.025;
                // Rounding to six places absorbs floating error from the division before comparing
                // with the nearest integer.
                if ((Math.Round(channelIndex, 6)) == Convert.ToInt32(Math.Round(channelIndex)))
                {
                    ramOffsetValue = i;
                    break;
                }
            }
            result = offsetPB.CheckRamValue(ramOffsetValue.ToString());
            if (!result)
            {
                SetValidateResult(downFreqPB, frequencyValue, false, ErrorTypeEnum.ValueError);
                return result;
            }
            //外置版本设置Ram值，原因：DM0GroupSetting有很多使用了位移偏置属性的参数，它们需要IndexPB的值有效
            offsetPB.SetRamValue(ramOffsetValue.ToString(), false);
            // ramValue holds the offset chosen by the loop, so the example gives (15.0375 -
            // 0.0125) / 0.025 = 601.
            int currentChannel = (int)Math.Round((double.Parse(downFreqPB.UiValue) - group * 100 - ramValue) / 0.025);//当前频道号

            result = channelNoPB.CheckRamValue(currentChannel.ToString());
            if (!result)
            {
                SetValidateResult(downFreqPB, frequencyValue, false, ErrorTypeEnum.ValueError);
                return result;
            }
            //外置版本没有实现同步机制，修改了数据后必须要设置以下Ram值确保index pb的值有效
            //频道号- 属性区间:无效，属性连接:“DNへのダウン周波数値”属性（IndexPb）实际上非db接口:<周波数Index 値>，能否存储，但有检查规则
            //设置UI值无法实现绑定，只能设置Ram值
            channelNoPB.SetRamValue(currentChannel.ToString(), false);
            // Reached only after band, offset and channel have all passed and been written.
            return true;
        }

        //按内置、外置顺序排列的偏移量
        double GetOffset(int val, ref double ramValue)
        {
            // Maps an offset index to its frequency offset and also copies it into ramValue; any
            // index outside 0 to 3 gives -1.
            switch (val)
            {
                case 0:
                    ramValue = 0;
                    return 0;
                case 1:
                    ramValue = 0.00625;
                    return 0.00625;
                case 2:
                    ramValue = -0.00625;
                    return -0.00625;
                case 3:
                    ramValue = 0.0125;
                    return 0.0125;
                default:
                    ramValue = -1;
                    return -1;
            }
        }

        /// <summary>
        /// Two-dimensional data is not checked by this rule.
        /// </summary>
        protected override void ApplyCheckRule(TemplateBase template, Table2DInformation table2D, DataCheckRule rule, CheckResult result)
        {
            return;
        }

        /// <summary>
        /// Parameter groups are not checked by this rule.
        /// </summary>
        protected override void ApplyCheckRule(TemplateBase template, ParamGroupsInformation paramsData, DataCheckRule rule, CheckResult result)
        {
            return;
        }
        #endregion
    }
}
