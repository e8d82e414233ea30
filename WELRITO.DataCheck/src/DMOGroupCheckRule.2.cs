/*
 * Checks each row of a table against the layout of a block, and splits a down-frequency value into
 * parts that are checked against other parameters. ApplyCheckRule takes the block id from the
 * rule's check block at index 0, turns each DataRow into a RowItemParam through that block, runs
 * IsValidData on it and collects every row into one TableInfo added to the result. The frequency
 * helpers take parameter ids from the rule's append params at indexes 1 to 4. They split the
 * frequency into a band, an offset step and a channel step count, and test each one against its
 * parameter with CheckRamValue.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using WELRITO.Config;
using DotNet.Log4Net.LogBuilder;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;

namespace WELRITO.DataCheck
{
    public class DMOGroupCheckRule : CheckRuleBase
    {
        public override int Rule
        {
            get { return 3001; }
        }

        /// <summary>
        /// 工作表格检查
        /// TEMPLATE 模板
        /// TableInformation 该Table类型的每组数据
        /// 根据检查规则，检查数据是否正确。
        /// 将数据是否正确。
        /// result 检查结果
        /// </summary>
        protected override void ApplyCheckRule(TemplateBase template, InterActionData.TableInformation table, DataCheckRule rule, WELRITO.DataCheck.CheckResult result)
        {
            // Any missing argument only logs and returns, so no TableInfo is added and
            // result.IsSuccess keeps whatever value the caller gave it.
            if (table == null || table.TableData == null || template == null || rule == null || result == null)
            {
                Logger.Error("DMOGroupCheckRule param Error");
                return;
            }

            IEnumerable<CheckBlock> blocks = from x in rule.CheckBlockCollection
                                             select x;
            // The check block at index 0 names the block whose layout is used to read the rows;
            // without one the rule has nothing to compare against.
            CheckBlock blockIdParamId = blocks.FirstOrDefault(x => x.Index == 0);
            // The append param at index 0 gives the id of the column whose values are grouped
            // below.
            AppendParam scrambleCodeRes = rule.AppendParamCollection.FirstOrDefault(x => x.Index == 0);

            //没有设置条件无需比较
            if (blockIdParamId == null)
                return;

            //====查找blockId=====
            BlockData blockData = BlockDataFactory.Instance.FindBlockData(blockIdParamId.BlockId, template, false);
            // An unknown block id ends the check quietly, again without adding a TableInfo.
            if (blockData == null)
                return;

            //DMO小群组检查
            var duplicateGroups = (from x in GetColumnValuesFromDataTable(table.TableData, scrambleCodeRes.ParamId)
                                   group x by x into y
                                   where y.Count() > 1
                                   select y.Key);

            //Check Info
            TableInfo tableInfo = new TableInfo(blockIdParamId.BlockId, table.Name);
            // Rows are walked in table order, so positions in tableInfo.Rows match the data table
            // except where a null row is skipped.
            foreach (DataRow row in table.TableData.Rows)
            {
                if (row == null)
                    continue;

                // The row's cells are mapped onto the parameters defined by blockData, which gives
                // IsValidData typed values to check.
                RowItemParam rowItemParam = DataRowToRowItem(row, blockData);

                //composition validation
                bool isValid = IsValidData(row, rowItemParam);

                // A failing row only clears IsSuccess; the loop goes on, so every invalid row gets
                // its own marks. Nothing here sets IsSuccess back to true, so one failure holds
                // for the whole result.
                if (!isValid)
                {
                    result.IsSuccess = false;
                }

                // Rows are added whether valid or not, so the table result carries every row along
                // with its per-parameter validation marks.
                tableInfo.Rows.Add(rowItemParam);
            }

            result.TableResult.Add(tableInfo);
        }

        /// <summary>
        /// Returns true and marks the row's group id parameter as Repeat when its UiValue is
        /// already in existGroupIds; otherwise nothing is marked. The lookup is a linear Contains
        /// over the sequence.
        /// </summary>
        private bool IsGroupIdRepeat(IEnumerable<string> existGroupIds, RowItemParam rowItem, int groupId)
        {
            ParamBase groupIdParam = rowItem.GetParamByParamId(groupId);
            if (existGroupIds.Contains(groupIdParam.UiValue))
            {
                SetValidateResult(groupIdParam, groupIdParam.UiValue, false, ErrorTypeEnum.Repeat);
                return true;
            }
            return false;
        }

        /// <summary>
        /// 首页发射频率检查
        /// </summary>
        /// <returns></returns>
        private bool FrequencyValidRule(RowItemParam rowItemParam, DataCheckRule rule, DataRow row)
        {
            // The append params at indexes 1 to 4 give the ids of the down frequency, channel
            // number, band and offset parameters, each looked up on the converted row.
            var downFrequencyParam = rule.AppendParamCollection.FirstOrDefault(x => x.Index == 1);
            var downFrequencyPB = rowItemParam.GetParamByParamId(downFrequencyParam.ParamId);

            var channelNoParam = rule.AppendParamCollection.FirstOrDefault(x => x.Index == 2);
            var channelNoPB = rowItemParam.GetParamByParamId(channelNoParam.ParamId);

            var freqBandParam = rule.AppendParamCollection.FirstOrDefault(x => x.Index == 3);
            var freqBandPB = rowItemParam.GetParamByParamId(freqBandParam.ParamId);

            var offsetParam = rule.AppendParamCollection.FirstOrDefault(x => x.Index == 4);
            var offsetPB = rowItemParam.GetParamByParamId(offsetParam.ParamId);

            // If the data table has no column for the down frequency, that parameter is marked
            // InConform with an empty value and the check fails.
            var colIndex = GetColoumIndex(row.Table, downFrequencyParam.ParamId);
            if (colIndex == -1)
            {
                SetValidateResult(downFrequencyPB, "", false, ErrorTypeEnum.InConform);
                return false;
            }
            // The trimmed cell text must pass ParamValueValid before any arithmetic, so text that
            // does not parse as a number stops here with ParamValueValid's own marking.
            string value = row[colIndex].ToString().Trim();
            bool isValidValue = ParamValueValid(value, downFrequencyPB);
            if (!isValidValue)
                return isValidValue;

            bool isExistChannel = true;
            var channelColIndex = GetColoumIndex(row.Table, channelNoParam.ParamId);
            if (channelColIndex == -1)
                isExistChannel = false;

            //external version 
            isValidValue = ExternalVersion(downFrequencyPB, channelNoPB, freqBandPB, offsetPB, value);

            // ExternalVersion parses downFrequencyPB.UiValue rather than the cell text; the text
            // is passed on only to be shown in error marks.
            return isValidValue;
        }

        //internal version 
        private void InternalVersion(ParamBase downFreqPB, ParamBase channelNoPB, ParamBase freqBandPB, ParamBase offsetPB, string frequencyValue)
        {
            // The band is the frequency divided by 100 and truncated toward zero, so
            // 412.5 gives 4 and the base of that channel is 400.
            int channelNo = (int)(double.Parse(downFreqPB.UiValue) / 100);
            // Every failure in this method is marked on the down frequency parameter, and the
            // method carries on after each one and stores no value.
            var channelValid = freqBandPB.CheckRamValue(channelNo.ToString());
            if (!channelValid)
            {
                SetValidateResult(downFreqPB, frequencyValue, false, ErrorTypeEnum.InConform);
            }

            int offsetStep = -1;
            double ramValue = -1;
            // Offsets are tried in step order 0, 1, 2, 3, and the first that leaves a whole number
            // of 0.025 steps wins. If none does, offsetStep stays -1 while ramValue is left at the
            // step 3 offset of 0.0125.
            for (int i = 0; i <= 3; i++)
            {
                // For 412.50625, step 0 gives 12.50625 / 0.025 = 500.25, which is not whole. Step
                // 1 gives (12.50625 - 0.00625) / 0.025 = 500, so step 1 is chosen.
                var result = (double.Parse(downFreqPB.UiValue) - (channelNo * 100) - GetOffset(i, ref ramValue)) / 0.025;
                // Rounding to six places first absorbs floating-point noise such as 499.9999999
                // before the comparison with the nearest integer.
                if (System.Math.Round(result, 6) == Convert.ToInt32(System.Math.Round(result)))
                {
                    offsetStep = i;
                    break;
                }
            }

            var offsetValid = offsetPB.CheckRamValue(offsetStep.ToString());
            if (!offsetValid)
            {
                SetValidateResult(downFreqPB, frequencyValue, false, ErrorTypeEnum.InConform);
            }

            // The step count uses the offset of the chosen step through ramValue. In the 412.50625
            // example it is 500, which is then checked against the channel number parameter.
            var lastSetHz = Math.Round((double.Parse(downFreqPB.UiValue) - (channelNo * 100) - ramValue) / 0.025);

            var channelNoValid = channelNoPB.CheckRamValue(lastSetHz.ToString());
            if (!channelNoValid)
            {
                SetValidateResult(downFreqPB, frequencyValue, false, ErrorTypeEnum.InConform);
            }
        }

        /// <summary>
        /// Does the same split as InternalVersion, but returns false at the first failing part.
        /// Each part that passes is written back with SetRamValue before the next is checked, so a
        /// later failure leaves the earlier parts already set.
        /// </summary>
        private bool ExternalVersion(ParamBase downFreqPB, ParamBase channelNoPB, ParamBase freqBandPB, ParamBase offsetPB, string frequencyValue)
        {
            int channelNo = (int)(double.Parse(downFreqPB.UiValue) / 100);
            var channelValid = freqBandPB.CheckRamValue(channelNo.ToString());
            if (!channelValid)
            {
                SetValidateResult(downFreqPB, frequencyValue, false, ErrorTypeEnum.InConform);
                return channelValid;
            }
            // The band is stored only after its check passes; for 412.5 the stored value is "4".
            freqBandPB.SetRamValue(channelNo.ToString(), false);

            int offsetStep = -1;
            double ramValue = -1;
            for (int i = 0; i <= 3; i++)
            {
                var result = (double.Parse(downFreqPB.UiValue) - (channelNo * 100) - GetOffset(i, ref ramValue)) / 0.025;
                if (System.Math.Round(result, 6) == Convert.ToInt32(System.Math.Round(result)))
                {
                    offsetStep = i;
                    break;
                }
            }

            // An offsetStep of -1, left when no offset matched, is passed to CheckRamValue like
            // any other step.
            var offsetValid = offsetPB.CheckRamValue(offsetStep.ToString());
            if (!offsetValid)
            {
                SetValidateResult(downFreqPB, frequencyValue, false, ErrorTypeEnum.InConform);
                return offsetValid;
            }
            offsetPB.SetRamValue(offsetStep.ToString(), false);

            var lastSetHz = Math.Round((double.Parse(downFreqPB.UiValue) - (channelNo * 100) - ramValue) / 0.025);

            var channelNoValid = channelNoPB.CheckRamValue(lastSetHz.ToString());
            if (!channelNoValid)
            {
                SetValidateResult(downFreqPB, frequencyValue, false, ErrorTypeEnum.InConform);
                return channelNoValid;
            }
            // The channel step count is stored last, after band and offset; Math.Round uses
            // banker's rounding for exact halves.
            channelNoPB.SetRamValue(lastSetHz.ToString(), false);

            return true;
        }


        /// <summary>
        /// getOffset
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        private double GetOffset(int val, ref double ramValue)
        {
            // Maps steps 0 to 3 to their offsets and also writes the offset into ramValue, so the
            // caller keeps the offset of the last step it tried. Any other step gives -1 in both.
            switch (val)
            {
                case 0:
                    ramValue = 0;
                    return (double)0;
                case 1:
                    ramValue = 0.00625;
                    return 0.00625;
                case 2:
                    ramValue = -0.00625;
                    return -0.00625;
                case 3:
                    ramValue = 0.0125;
                    return 0.0125;
            }
            ramValue = -1;
            return -1;
        }

        protected override void ApplyCheckRule(TemplateBase template, InterActionData.Table2DInformation table2D, DataCheckRule rule, CheckResult result)
        {

        }

        protected override void ApplyCheckRule(TemplateBase template, InterActionData.ParamGroupsInformation paramsData, DataCheckRule rule, CheckResult result)
        {

        }

    }
}
