/*
 * Keeps a flexible channel-plan table for the MPT product consistent. Each row holds a start and
 * end channel within 1–1023, plus receive and transmit base frequencies and increments.
 * AppliedPassivityParamRule dispatches on the argument type. No args initialises the table. A
 * change to the first initiative param switches between the table and five single-value params. A
 * start/end edit is checked for start ≤ end. Row edits, additions and deletions shift neighbouring
 * rows so each row's start follows the previous row's end. After channels move,
 * UpdateChannelNumberParamValueRange narrows each row's start and end ranges, and
 * UpdateBaseFrequencyParamValueRange narrows the base frequencies to the model's band.
 */
using CommonBase.BaseDefine;
using DotNet.Language;
using WELRITO.Config;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WELRITO.ComplexRule.LinkRule.MPT
{
    /// <summary>
    ///  柔性TSCC规划
    ///  TSCC sets, 1–1023, step 1
    /// </summary>
    public class MPTFlexibleTSCCPlanRule : ComlpexRuleBase
    {
        /// <summary>
        /// Divisor that turns RAM frequency values into the UI figures written in the
        /// base-frequency range text; for example 400012500 becomes 400.0125.
        /// </summary>
        const int _unitStep = 1000000;
        /// <summary>
        /// Lowest channel of the plan: the first row's start is pinned to it, and every full-span
        /// channel range text begins here.
        /// </summary>
        int _startChannelNumber = 1;
        /// <summary>
        /// Highest channel of the plan: the last row's end is pinned to it, and newly added rows
        /// are numbered downward from it.
        /// </summary>
        int _endChannelNumber = 1023;
        /// <summary>
        /// Value of the initiative index-0 param that disables the table and enables the five
        /// single-value params; the test is a string comparison, so any other value enables the
        /// table.
        /// </summary>
        string _disableFlexibleControlChannel = "0";  //3.8f

        /// <summary>
        /// Receive base-frequency RAM bounds cached from the param's first RAM range. Both start at
        /// 0, and UpdateBaseFrequencyParamValueRange reads them while min equals max.
        /// </summary>
        int _rxBaseFrequencyMinRamValue;
        int _rxBaseFrequencyMaxRamValue;
        /// <summary>
        /// Transmit counterparts of the receive bounds above, filled the same way and kept for
        /// later calls on this instance.
        /// </summary>
        int _txBaseFrequencyMinRamValue;
        int _txBaseFrequencyMaxRamValue;

        /// <summary>
        /// 获得产品类型
        /// </summary>
        /// <returns></returns>
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.MPT;
        }
        /// <summary>
        /// 获得关系类型
        /// </summary>
        /// <returns></returns>
        public override int GetLinkType()
        {
            return 8015;
        }

        /// <summary>
        /// 应用被动参数的规则
        /// </summary>
        /// <param name="initiativeParamBases">主动参数集合</param>
        /// <param name="passivityParamBases">被动参数集合</param>
        /// <param name="relation">关系配置类</param>
        /// <param name="args">BaseArgs类</param>
        /// <param name="template">模板配置类</param>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // Missing collections, relation or template give null. A missing args is not rejected
            // here, because it selects the initialisation path below.
            if (initiativeParamBases == null || passivityParamBases == null || relation == null || template == null)
            {
                return null;
            }
            // No event args means a first pass: channel ends are pinned and ranges built before
            // the enable state is set.
            if (args == null)
            {
                #region 初始化多条目

                // Must run before UpdateTSCCState so the table's ranges are in place whatever the
                // switch value is.
                InitTSCCParams(template, relation);

                var tableParam = UpdateTSCCState(template, relation);

                #endregion
            }
            else if (args is ValueChangedArgs)//值改变引起
            {
                // Every single-value change refreshes the Enable flags, but only a change to the
                // switch param returns the table to the caller.
                var tableParam = UpdateTSCCState(template, relation);

                var valueChanged = args as ValueChangedArgs;
                if (valueChanged != null)
                {
                    // Index 0 of the initiative collection is the switch whose value decides
                    // between table and single params.
                    if (valueChanged.CurrentParamBase.Id == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).ParamId)
                    {
                        return new List<ParamBase>() { tableParam };
                    }
                }
            }
            else if (args is RowValueChangedArgs)//值改变引起
            {
                var changedArgs = args as RowValueChangedArgs;
                // Only edits to initiative params 1 to 4 in a row are handled; edits to other
                // columns fall through to the null return.
                if (changedArgs.ParamId.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1).ParamId) ||
                   changedArgs.ParamId.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2).ParamId) ||
                   changedArgs.ParamId.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 3).ParamId) ||
                   changedArgs.ParamId.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 4).ParamId))
                {
                    var resultList = new List<ParamBase>();
                    // Params 1 and 2 are the channel columns; they are validated first, and only
                    // an accepted edit updates the channel ranges.
                    if (changedArgs.ParamId.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1).ParamId) ||
                       changedArgs.ParamId.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2).ParamId))
                    {
                        resultList.AddRange(this.SetChannelNumberParamValue(relation, changedArgs));
                        // SetChannelNumberParamValue returns one param when start exceeds end and
                        // two when the edit is accepted. The single reverted param is returned at
                        // once, with no range rebuild.
                        if (resultList.Count <= 1)
                        {
                            return resultList;
                        }
                        this.UpdateChannelNumberParamValueRange(template, relation, changedArgs.CurrentRow);
                    }
                    // For every watched edit the row's base-frequency ranges are rebuilt, because
                    // they depend on the channel span and the increments; the rx and tx params are
                    // returned together.
                    resultList.AddRange(this.UpdateBaseFrequencyParamValueRange(changedArgs.CurrentRow, relation, template.ModelNumber));
                    return resultList;
                }
            }
            else if (args is RowChangedArgs)
            {
                var rowChangedArgs = args as RowChangedArgs;
                // Compares the row before and after the change and moves the neighbouring rows'
                // boundaries to match.
                this.RowChangedHandle(template, relation, rowChangedArgs);
            }
            else if (args is AddRowArgs)
            {
                // Single and batch adds share one handler, which reads the row count from the args
                // type.
                this.AddRowHandle(template, relation, args);
            }
            else if (args is BatchAddRowArgs)
            {
                this.AddRowHandle(template, relation, args);
            }
            else if (args is DeleteRowArgs)
            {
                // Single and batch deletes share one handler; by then the table already holds only
                // the remaining rows.
                this.DeleteRowHandle(template, relation, args);
            }
            else if (args is BatchDeleteRowArgs)
            {
                this.DeleteRowHandle(template, relation, args);
            }
            return null;
        }

        /// <summary>
        /// Switches the UI between table mode and single-value mode and returns the table, found
        /// through the block that holds passive param 5. A switch value of "0" disables the table
        /// and enables passive params 0–4; any other value does the reverse.
        /// </summary>
        TableParam UpdateTSCCState(TemplateBase template, ComplexLink relation)
        {
            //根据是否有值值是否='0'，调整界面显示
            var indexParamBase = template.GetParamBase(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).ParamId,false);
            // The table is found through the block of passive param 5, the start-channel column,
            // which is the same lookup used by every row-handling method.
            var initiativeTableParam = BlockDataFactory.Instance.FindBlockData(relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 5).BlockId, template).Table;

            #region 6.5f
            var channelBaseFrequency = template.GetParamBase(relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0).ParamId, false);
            var bandWidth = template.GetParamBase(relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 1).ParamId, false);
            var rxBaseFrequency = template.GetParamBase(relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 2).ParamId, false);
            var rxUserFrequency = template.GetParamBase(relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 3).ParamId, false);
            var txBaseFrequency = template.GetParamBase(relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 4).ParamId, false);
            #endregion
            // The two branches set opposite Enable flags, so exactly one of the table or the five
            // single params is editable at a time.
            if (indexParamBase.Value.Equals(_disableFlexibleControlChannel))
            {
                initiativeTableParam.Enable = false;
                //6.5f
                channelBaseFrequency.Enable = true;
                bandWidth.Enable = true;
                rxBaseFrequency.Enable = true;
                rxUserFrequency.Enable = true;
                txBaseFrequency.Enable = true;
            }
            else
            {
                initiativeTableParam.Enable = true;
                //6.5f
                channelBaseFrequency.Enable = false;
                bandWidth.Enable = false;
                rxBaseFrequency.Enable = false;
                rxUserFrequency.Enable = false;
                txBaseFrequency.Enable = false;
            }
            return initiativeTableParam;
        }

        /// <summary>
        /// 设置使用频道值
        /// </summary>
        /// <param name="relation">关系配置类</param>
        /// <param name="changedArgs">值改变引起的复杂规则消息类</param>
        List<ParamBase> SetChannelNumberParamValue(ComplexLink relation, RowValueChangedArgs changedArgs)
        {
            // Checks the edited row's start (passive 5) and end (passive 6) channels. A row with
            // start equal to end is accepted as a single-channel row. When start exceeds end, a
            // localised warning is raised and only the edited param is returned, after
            // args.ChangedValue is written back into it.
            var args = changedArgs;
            var currentRow = args.CurrentRow;
            var startChannelName = currentRow.GetParamByParamId(relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 5).ParamId);
            var endChannelName = currentRow.GetParamByParamId(relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 6).ParamId);
            var startNumber = int.Parse(startChannelName.Value);
            var endNumber = int.Parse(endChannelName.Value);

            var resultList = new List<ParamBase>();
            // Only start > end is rejected; e.g. start 300 and end 300 passes and returns both
            // params.
            if (startNumber > endNumber)
            {
                string messageFormst = null;
                // The warning key depends on which side was edited: a raised start uses
                // "CanNotMoreThan", a lowered end uses "CanNotLessThan".
                if (startChannelName.Id == args.ParamId)
                {
                    messageFormst = LanguagePackage.FindKey("CanNotMoreThan");
                }
                else
                {
                    messageFormst = LanguagePackage.FindKey("CanNotLessThan");
                }
                string message = null;
                // Only the exact "zh-CN" language uses the Chinese aliases; any other language
                // gets the English aliases.
                if (LanguagePackage.CurrentLanguageType == "zh-CN")
                {
                    message = string.Format(messageFormst, startChannelName.AliasCn, endChannelName.AliasCn);
                }
                else
                {
                    message = string.Format(messageFormst, startChannelName.AliasEn, endChannelName.AliasEn);
                }
                var messageEventArgs = new MessageEventArgs(message, MessageTypeEnum.Warring);
                this.OnMessageHandler(messageEventArgs);
                //需要额外处理，保留老值
                var currentParam = args.CurrentRow.GetParamByParamId(args.ParamId);
                // The one-item list is the rejection signal that AppliedPassivityParamRule checks
                // through its count.
                currentParam.SetRamValue(args.ChangedValue);
                resultList.Add(currentParam);
                return resultList;
            }
            else
            {
                // Returning both channel params tells the caller the edit was accepted and ranges
                // must be rebuilt.
                resultList.Add(startChannelName);
                resultList.Add(endChannelName);
                return resultList;
            }
        }
        /// <summary>
        /// 增加数据条目的函数
        ///        新增条目的起止频道在表格末端接续，步进1，最后一条的结束频道为最大频道
        /// </summary>
        /// <param name="template"></param>
        /// <param name="relation"></param>
        /// <param name="args"></param>
        private void AddRowHandle(TemplateBase template, ComplexLink relation, BaseSourceArgs args)
        {
            // A single add counts one row, and a batch add uses its AddCount; other args leave the
            // table null and return early.
            TableParam addTableParam = null;
            var addCount = 0;
            if (args is AddRowArgs)
            {
                addTableParam = (args as AddRowArgs).CurrentTable;
                addCount = 1;
            }
            else if (args is BatchAddRowArgs)
            {
                var batchArgs = args as BatchAddRowArgs;
                addTableParam = batchArgs.CurrentTable;
                addCount = batchArgs.AddCount;
            }
            // New rows are assumed to be the last addCount rows, so a count larger than the table
            // is ignored.
            if (addTableParam == null || (addCount) > addTableParam.RowParams.Count)
            {
                return;
            }
            // Walks only the appended rows at the table's tail, from the first new row to the
            // last.
            for (var rowCount = addTableParam.RowParams.Count - (addCount); rowCount < addTableParam.RowParams.Count; rowCount++)
            {
                var row = addTableParam.RowParams[rowCount];
                var startChannelName = row.GetParamByParamId(relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 5).ParamId);
                var endChannelName = row.GetParamByParamId(relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 6).ParamId);

                // The full 1–1023 span is set before the values are written so they fall inside
                // the range the params hold. UpdateChannelNumberParamValueRange then narrows it
                // once the neighbours are known.
                var collectionText = string.Format("RAM:[{0},{1}],UI:[{2}, {3}], Step:1", this._startChannelNumber, this._endChannelNumber, this._startChannelNumber, this._endChannelNumber);
                startChannelName.SetRange(new List<string> { collectionText }, true);
                endChannelName.SetRange(new List<string> { collectionText }, true);

                // Each new row gets one channel counted back from 1023. With 5 rows, two of them
                // new, row 3 gets 1023 − 2 + 1 = 1022 and row 4 gets 1023.
                var channelValue = this._endChannelNumber - (addTableParam.RowParams.Count - rowCount) + 1;
                startChannelName.SetRamValue(channelValue.ToString());
                // Only the final row's end is pinned to the top channel; the other new rows start
                // and end on the same channel.
                if (addTableParam.RowParams.Count - 1 == rowCount)
                {
                    endChannelName.SetRamValue(this._endChannelNumber.ToString());
                }
                else
                {
                    endChannelName.SetRamValue(channelValue.ToString());
                }
                this.UpdateChannelNumberParamValueRange(template, relation, row);

                #region 5.7f 增加初始化处理
                UpdateBaseFrequencyParamValueRange(row, relation, template.ModelNumber);
                #endregion
            }

            // The previous row's end is pulled down to just below the first new row. E.g.
            // [1–500],[501–1023] plus one row gives [1–500],[501–1022],[1023–1023].
            this.ForwardSetChannelNumberParamValue(template, relation, addTableParam.RowParams[addTableParam.RowParams.Count - addCount]);
        }
        /// <summary>
        /// 删除数据条目的函数
        /// </summary>
        /// <param name="template">模板配置类</param>
        /// <param name="relation">关系配置类</param>
        /// <param name="args">BaseArgs类</param>
        private void DeleteRowHandle(TemplateBase template, ComplexLink relation, BaseSourceArgs args)
        {
            // Only the two delete args types supply a table; anything else returns with no change.
            TableParam currentTable = null;
            if (args is DeleteRowArgs)
            {
                currentTable = (args as DeleteRowArgs).CurrentTable;
            }
            else if (args is BatchDeleteRowArgs)
            {
                currentTable = (args as BatchDeleteRowArgs).CurrentTable;
            }
            if (currentTable == null)
            {
                return;
            }
            // Re-links the surviving rows. Each row's end becomes the next row's start minus one,
            // so the gap left by a removed row is absorbed by the row before it. E.g. deleting the
            // middle of [1–100],[101–200],[201–1023] makes the first row 1–200.
            foreach (var row in currentTable.RowParams)
            {
                var startChannelName = row.GetParamByParamId(relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 5).ParamId);
                var endChannelName = row.GetParamByParamId(relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 6).ParamId);
                // Full span first, so the new start and end values written below fit the param's
                // range before it is narrowed again.
                var collectionText = string.Format("RAM:[{0},{1}],UI:[{2}, {3}], Step:1", this._startChannelNumber, this._endChannelNumber, this._startChannelNumber, this._endChannelNumber);
                startChannelName.SetRange(new List<string> { collectionText }, true);
                endChannelName.SetRange(new List<string> { collectionText }, true);
                var index = currentTable.RowParams.IndexOf(row);
                // The first surviving row is pinned to start at channel 1, even when the old first
                // row was the one deleted.
                if (index == 0)
                {
                    startChannelName.SetRamValue(this._startChannelNumber.ToString());
                }
                // The last row ends at 1023 and finishes the loop, since it has no following row
                // to read.
                if (currentTable.RowParams.IndexOf(row) == (currentTable.RowParams.Count - 1))
                {

                    endChannelName.SetRamValue(this._endChannelNumber.ToString());

                    //更改范围和， 判断开始大于结束
                    this.UpdateChannelNumberParamValueRange(template, relation, row);
                    UpdateBaseFrequencyParamValueRange(row, relation, template.ModelNumber);
                    return;
                }
                var targetEndChannel = int.Parse(endChannelName.Value);
                // Reads the following row's start, which this pass has not changed.
                var nextStartValue = int.Parse(currentTable.RowParams[index + 1].GetParamByParamId(relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 5).ParamId).Value) - 1;
                endChannelName.SetRamValue(nextStartValue.ToString());
                //更改范围和， 判断开始大于结束    
                this.UpdateChannelNumberParamValueRange(template, relation, row);
                UpdateBaseFrequencyParamValueRange(row, relation, template.ModelNumber);
            }
        }
        /// <summary>
        /// 处理条目改变的函数
        /// </summary>
        /// <param name="template">模板配置类</param>
        /// <param name="relation">关系配置类</param>
        /// <param name="args">条目改变的BaseArgs类</param>
        private void RowChangedHandle(TemplateBase template, ComplexLink relation, RowChangedArgs args)
        {
            #region 中间行值改变，影响前面或后面行，一定范围
            // The variable end holds the index-5 (start channel) value and start holds the index-6
            // (end channel) value. A changed start adjusts the previous row, and a changed end
            // adjusts the next row.
            var end = args.CurrentRow.GetParamByParamId(relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 5).ParamId).Value;
            var endSource = args.SourceRow.GetParamByParamId(relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 5).ParamId).Value;
            if (!end.Equals(endSource))
            {
                // Both checks can fire for the same row, moving the rows on each side of it.
                this.ForwardSetChannelNumberParamValue(template, relation, args.CurrentRow);
            }
            var start = args.CurrentRow.GetParamByParamId(relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 6).ParamId).Value;
            var startSource = args.SourceRow.GetParamByParamId(relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 6).ParamId).Value;
            if (!start.Equals(startSource))
            {
                this.BackwardSetChannelNumberParamValue(template, relation, args.CurrentRow);
            }
            #endregion
        }
        /// <summary>
        /// 正向设置具有关联性的值的函数
        /// </summary>
        /// <param name="template">模板配置类</param>
        /// <param name="relation">关系配置类</param>
        /// <param name="row">条目行</param>
        private void ForwardSetChannelNumberParamValue(TemplateBase template, ComplexLink relation, RowItemParam row)
        {
            // Makes the previous row end one channel before this row's start. If that end drops
            // below the previous row's own start, the start is lowered too and the same step
            // repeats on the row above it. E.g. with rows [1–100],[101–200],[201–300], moving row
            // 2's start to 90 makes row 1 [89–89] and row 0 [1–88].
            var collctionTable = BlockDataFactory.Instance.FindBlockData(relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 5).BlockId, template).Table;
            var currentStart = int.Parse(row.GetParamByParamId(relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 5).ParamId).Value);
            var currentIndex = collctionTable.RowParams.IndexOf(row);
            // The first row, or a row not found in the table, has no predecessor to adjust.
            if (currentIndex <= 0)
            {
                return;
            }
            var previousRow = collctionTable.RowParams[currentIndex - 1];
            var previousEnd = previousRow.GetParamByParamId(relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 6).ParamId);
            var previousEndValue = int.Parse(previousEnd.Value);
            var changeValue = currentStart - 1;
            // Already adjacent: no values or ranges change.
            if (previousEndValue == changeValue)
            {
                return;
            }
            //由前向后判断， 切断就修改结束值
            var collectionText = string.Format("RAM:[{0},{1}],UI:[{2}, {3}], Step:1", this._startChannelNumber, this._endChannelNumber, this._startChannelNumber, this._endChannelNumber);
            // Full span first so the new end value, which may lie outside the previous row's
            // narrowed range, fits when written.
            previousEnd.SetRange(new List<string> { collectionText }, true);
            previousEnd.SetRamValue(changeValue.ToString());
            // Only a downward move can overlap the previous row; an upward move just extends its
            // end to close the gap.
            if (previousEndValue > changeValue)
            {
                var previousStart = previousRow.GetParamByParamId(relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 5).ParamId);
                if (int.Parse(previousStart.Value) > changeValue)
                {
                    previousStart.SetRange(new List<string> { collectionText }, true);
                    previousStart.SetRamValue(changeValue.ToString());
                    // Recursion stops at the first row, or as soon as a row's start already lies
                    // at or below its new end.
                    this.ForwardSetChannelNumberParamValue(template, relation, previousRow);

                }
            }
            // The previous row's ranges and base frequencies are rebuilt after its boundaries
            // change, including the non-overlapping case.
            this.UpdateChannelNumberParamValueRange(template, relation, previousRow);
            UpdateBaseFrequencyParamValueRange(previousRow, relation, template.ModelNumber);
        }
        /// <summary>
        /// 后向设置具有关联性的值
        /// </summary>
        /// <param name="template">模板配置类</param>
        /// <param name="relation">关系配置类</param>
        /// <param name="row">条目行</param>
        private void BackwardSetChannelNumberParamValue(TemplateBase template, ComplexLink relation, RowItemParam row)
        {
            // Mirror of ForwardSetChannelNumberParamValue for the following row: its start becomes
            // this row's end plus one. If that passes the following row's end, the end is raised
            // as well and the step repeats downward. Here previousRow is the next row in the
            // table.
            var collctionTable = BlockDataFactory.Instance.FindBlockData(relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 5).BlockId, template).Table;
            var currentEnd = int.Parse(row.GetParamByParamId(relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 6).ParamId).Value);
            var currentIndex = collctionTable.RowParams.IndexOf(row);
            // The last row, or a row not found in the table, has no successor to adjust.
            if (currentIndex >= collctionTable.RowParams.Count - 1)
            {
                return;
            }
            var previousRow = collctionTable.RowParams[currentIndex + 1];
            var previousStart = previousRow.GetParamByParamId(relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 5).ParamId);
            var previousStartValue = int.Parse(previousStart.Value);
            // E.g. this row ending at 250 gives the next row a start of 251.
            var changeValue = currentEnd + 1;
            if (previousStartValue == changeValue)
            {
                return;
            }
            var collectionText = string.Format("RAM:[{0},{1}],UI:[{2}, {3}], Step:1", this._startChannelNumber, this._endChannelNumber, this._startChannelNumber, this._endChannelNumber);
            previousStart.SetRange(new List<string> { collectionText }, true);
            previousStart.SetRamValue(changeValue.ToString());
            // Only an upward move of this row's end can overlap the next row; a downward move just
            // pulls the next start back to close the gap.
            if (previousStartValue < changeValue)
            {
                var previousEnd = previousRow.GetParamByParamId(relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 6).ParamId);
                if (int.Parse(previousEnd.Value) < changeValue)
                {
                    previousEnd.SetRange(new List<string> { collectionText }, true);
                    previousEnd.SetRamValue(changeValue.ToString());
                    // Recursion stops at the last row, or when a row's end already lies at or
                    // above its new start.
                    this.BackwardSetChannelNumberParamValue(template, relation, previousRow);
                }
            }
            this.UpdateChannelNumberParamValueRange(template, relation, previousRow);
            UpdateBaseFrequencyParamValueRange(previousRow, relation, template.ModelNumber);
        }

        void UpdateAllChannelNumberParamValueRange(TemplateBase template, ComplexLink relation)
        {
            var collctionTable = BlockDataFactory.Instance.FindBlockData(relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 5).BlockId, template).Table;
            foreach (var row in collctionTable.RowParams)
            {
                this.UpdateChannelNumberParamValueRange(template, relation, row);
            }
        }

        /// <summary>
        /// 更新具有关联性设置值参数值范围的函数
        /// </summary>
        /// <param name="template">模板配置类</param>
        /// <param name="relation">关系配置类</param>
        /// <param name="row">条目行</param>
        private void UpdateChannelNumberParamValueRange(TemplateBase template, ComplexLink relation, RowItemParam row)
        {
            // Narrows the row's start and end ranges from its position, reserving one channel for
            // each other row. Start may range from rowIndex + 1 up to the row's end, and end from
            // the row's start up to 1023 − (Count − 1 − rowIndex). The first row's start is fixed
            // at 1 and the last row's end at 1023.
            var collctionTable = BlockDataFactory.Instance.FindBlockData(relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 5).BlockId, template).Table;
            var rowIndex = collctionTable.RowParams.IndexOf(row);

            var startChannelName = row.GetParamByParamId(relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 5).ParamId);
            var endChannelName = row.GetParamByParamId(relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 6).ParamId);
            // Values are parsed as ushort here, unlike the int parses elsewhere.
            var start = ushort.Parse(startChannelName.Value);
            var end = ushort.Parse(endChannelName.Value);

            var validMin = string.Empty;
            var min = this._startChannelNumber;
            var max = this._endChannelNumber;
            // Row 0's start range collapses to [1,1], so the plan always begins at channel 1.
            if (rowIndex == 0)      //只限制了最小频道最大频道，没有联系相邻两个范围
            {
                min = this._startChannelNumber;
                max = this._startChannelNumber;
            }
            else
            {
                //填最大值
                min = (ushort)(rowIndex + 1);
                max = end;
            }
            // E.g. for row 1 of 3 with end 600 the start range is [2,600].
            validMin = string.Format("RAM:[{0},{1}],UI:[{2}, {3}], Step:1", min, max, min, max);
            startChannelName.SetRange(new List<string> { validMin }, true);

            var validMax = string.Empty;
            var max2 = this._endChannelNumber;
            var min2 = this._startChannelNumber;
            if ((collctionTable.RowParams.Count - 1) == rowIndex)
            {
                max2 = this._endChannelNumber;
                min2 = this._endChannelNumber;
            }
            else
            { 
                max2 = start;
                // E.g. for row 1 of 3 the end bound is 1023 − 3 + 1 + 1 = 1022, leaving channel
                // 1023 for the last row.
                min2 = (ushort)(this._endChannelNumber - collctionTable.RowParams.Count + rowIndex + 1);
            }
            // max2 is written first, so it is the lower bound (the row's start) and min2 the upper
            // one.
            validMax = string.Format("RAM:[{0},{1}],UI:[{2}, {3}], Step:1", max2, min2, max2, min2);
            endChannelName.SetRange(new List<string> { validMax }, true);
            // Values are clamped one way only: start is raised to its lower bound, and end is
            // lowered to its upper bound.
            if (start < min)
            {
                startChannelName.SetRamValue(min.ToString());
            }
            if (end > min2)
            {
                endChannelName.SetRamValue(min2.ToString());
            }
        }
        /// <summary>
        /// 初始化多条目的函数
        /// </summary>
        /// <param name="template">模板配置类</param>
        /// <param name="relation">关系配置类</param>
        private void InitTSCCParams(TemplateBase template, ComplexLink relation)
        {
            // Stretches the table to span the whole plan, lowering the first row's start to 1 and
            // raising the last row's end to 1023. Then every row's channel and base-frequency
            // ranges are rebuilt. Values already inside those ends are left as they are.
            var collctionTable = BlockDataFactory.Instance.FindBlockData(relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 5).BlockId, template).Table;
            var firsRow = collctionTable.RowParams.FirstOrDefault();
            var firstStartChannelName = firsRow.GetParamByParamId(relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 5).ParamId);
            if (int.Parse(firstStartChannelName.Value) > this._startChannelNumber)
            {
                firstStartChannelName.SetRamValue(this._startChannelNumber.ToString());
            }
            var lastRow = collctionTable.RowParams.LastOrDefault();
            var lastEndChannelName = lastRow.GetParamByParamId(relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 6).ParamId);
            if (int.Parse(lastEndChannelName.Value) < this._endChannelNumber)
            {
                lastEndChannelName.SetRamValue(this._endChannelNumber.ToString());
            }
            foreach (var rowItem in collctionTable.RowParams)
            {
                UpdateChannelNumberParamValueRange(template, relation, rowItem);
                UpdateBaseFrequencyParamValueRange(rowItem, relation, template.ModelNumber);
            }
        }

        /// <summary>
        /// Limits a row's receive and transmit base frequencies so the top channel stays inside the
        /// model's band. The upper limit is the band maximum minus span × increment, clamped to the
        /// cached param bounds. Out-of-range values are moved to the nearest bound. Returns the rx
        /// and tx params, or an empty list when the model has no band.
        /// </summary>
        List<ParamBase> UpdateBaseFrequencyParamValueRange(RowItemParam row, ComplexLink relation, string modeNumber)
        {
            #region init ram range
            var resultList = new List<ParamBase>();
            var minBaseFrequencyValue = 0;
            var maxBaseFrequencyValue = 0;
            // Step written into the range text for both base-frequency params.
            var unitStep = 5;
            // The model's band fills the two bounds; an unknown model leaves the row's base
            // frequencies untouched.
            if (!ModelNumberAdapter.Instance.GetModelNumber_NbFrequency(modeNumber, ref minBaseFrequencyValue, ref maxBaseFrequencyValue))
            {
                return resultList;
            }
            #endregion

            var startChannelName = row.GetParamByParamId(relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 5).ParamId);
            var endChannelName = row.GetParamByParamId(relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 6).ParamId);
            var rxBaseFrequency = row.GetParamByParamId(relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 7).ParamId);
            var rxIncrement = row.GetParamByParamId(relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 8).ParamId);
            var txBaseFrequency = row.GetParamByParamId(relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 9).ParamId);
            var txIncrement = row.GetParamByParamId(relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 10).ParamId);

            var startChannelNumber = int.Parse(startChannelName.Value);
            var endChannelNumber = int.Parse(endChannelName.Value);
            var rxBaseFrequencyValue = int.Parse(rxBaseFrequency.Value);
            // The increment's UI value is scaled by 1000 and truncated to an int, e.g. "12.5"
            // gives 12500.
            var rxIngrStep = (int)(double.Parse(rxIncrement.UiValue) * 1000.0);
            var txBaseFrequencyValue = int.Parse(txBaseFrequency.Value);
            var txIngrStep = (int)(double.Parse(txIncrement.UiValue) * 1000.0);

            // Filled only while min equals max, which includes the initial 0/0, so later calls
            // reuse the bounds from that first read.
            if (rxBaseFrequency.IncreaseRangeDatas != null && _rxBaseFrequencyMinRamValue == _rxBaseFrequencyMaxRamValue)
            {
                var rxRange = rxBaseFrequency.IncreaseRangeDatas.GetRamRanges().FirstOrDefault();
                _rxBaseFrequencyMinRamValue = int.Parse(rxRange.Min.Value.ToString());
                _rxBaseFrequencyMaxRamValue = int.Parse(rxRange.Max.Value.ToString());
            }
            if (txBaseFrequency.IncreaseRangeDatas != null && _txBaseFrequencyMinRamValue == _txBaseFrequencyMaxRamValue)
            {
                var txRange = txBaseFrequency.IncreaseRangeDatas.GetRamRanges().FirstOrDefault();
                _txBaseFrequencyMinRamValue = int.Parse(txRange.Min.Value.ToString());
                _txBaseFrequencyMaxRamValue = int.Parse(txRange.Max.Value.ToString());
            }

            // Number of increments between the row's bottom and top channel; a single-channel row
            // gives 0 and leaves the band maximum unreduced.
            var unitCount = endChannelNumber - startChannelNumber;
            var uiFormat = "###.######";

            #region 当前行的接收基准频率范围设置

            // The base is the row's bottom channel, so its lower bound is the band's minimum. The
            // upper bound moves down by span × increment, which keeps base + span × increment, the
            // row's top channel, inside the model band. The bounds are then clamped to the param's
            // own range. Example: channels 1–11 with increment 12500 lower the upper bound by
            // 125000.
            var minRxRamBaseFrequencyValue = minBaseFrequencyValue;
            if (minRxRamBaseFrequencyValue < _rxBaseFrequencyMinRamValue)
            {
                minRxRamBaseFrequencyValue = _rxBaseFrequencyMinRamValue;
            }
            var maxRxRamBaseFrequencyValue = maxBaseFrequencyValue - unitCount * rxIngrStep;
            if (maxRxRamBaseFrequencyValue > _rxBaseFrequencyMaxRamValue)
            {
                maxRxRamBaseFrequencyValue = _rxBaseFrequencyMaxRamValue;
            }
            // UI bounds are the RAM bounds divided by 1,000,000 and formatted with "###.######",
            // so trailing zeros and a bare decimal point are dropped.
            var rxBaseFrequencyCollectionText = string.Format("RAM:[{0},{1}],UI:[{2:" + uiFormat + "}, {3:" + uiFormat + "}], Step:" + unitStep, minRxRamBaseFrequencyValue, maxRxRamBaseFrequencyValue, minRxRamBaseFrequencyValue / (double)_unitStep, maxRxRamBaseFrequencyValue / (double)_unitStep);

            rxBaseFrequency.SetRange(new List<string> { rxBaseFrequencyCollectionText }, true);
            // The lower bound is checked first, so if the bounds cross, a value below the minimum
            // is raised to the minimum.
            if (rxBaseFrequencyValue < minRxRamBaseFrequencyValue)
            {
                rxBaseFrequency.SetRamValue(minRxRamBaseFrequencyValue.ToString());
            }
            else if (rxBaseFrequencyValue > maxRxRamBaseFrequencyValue)
            {
                rxBaseFrequency.SetRamValue(maxRxRamBaseFrequencyValue.ToString());
            }
            #endregion

            #region 发射同理

            // Transmit uses the same band minimum, cached tx bounds and its own increment.
            var minTxRamBaseFrequencyValue = minBaseFrequencyValue;
            if (minTxRamBaseFrequencyValue < _txBaseFrequencyMinRamValue)
            {
                minTxRamBaseFrequencyValue = _txBaseFrequencyMinRamValue;
            }
            // E.g. span 10 with increment 25000 lowers the transmit upper bound by 250000.
            var maxTxRamBaseFrequencyValue = maxBaseFrequencyValue - unitCount * txIngrStep;
            if (maxTxRamBaseFrequencyValue > _txBaseFrequencyMaxRamValue)
            {
                maxTxRamBaseFrequencyValue = _txBaseFrequencyMaxRamValue;
            }
            var txBaseFrequencyCollectionText = string.Format("RAM:[{0},{1}],UI:[{2:" + uiFormat + "}, {3:" + uiFormat + "}], Step:" + unitStep, minTxRamBaseFrequencyValue, maxTxRamBaseFrequencyValue, minTxRamBaseFrequencyValue / (double)_unitStep, maxTxRamBaseFrequencyValue / (double)_unitStep);

            txBaseFrequency.SetRange(new List<string> { txBaseFrequencyCollectionText }, true);
            if (txBaseFrequencyValue < minTxRamBaseFrequencyValue)
            {
                txBaseFrequency.SetRamValue(minTxRamBaseFrequencyValue.ToString());
            }
            else if (txBaseFrequencyValue > maxTxRamBaseFrequencyValue)
            {
                txBaseFrequency.SetRamValue(maxTxRamBaseFrequencyValue.ToString());
            }
            #endregion
            // Both params are returned even when unchanged, so callers refresh both.
            resultList.Add(rxBaseFrequency);
            resultList.Add(txBaseFrequency);
            return resultList;
        }
    }
}
