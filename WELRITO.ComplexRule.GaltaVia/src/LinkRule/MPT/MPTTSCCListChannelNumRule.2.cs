/*
 * Keeps the channel-number cells of a table within the channel numbers that a product model can
 * use. Four driving values are read: RX and TX reference values, an ID used as channel offset, and
 * a frequency used as channel spacing. The model's TX and RX bands come from the database, and
 * each band yields the channel numbers 1 to 1023 whose computed frequency lies in it from both the
 * TX and the RX reference. The sorted union of these numbers becomes the allowed range of each
 * row's channel cell. Depending on the update source, rows are then initialised, deleted, removed
 * or moved to a valid channel that no row uses yet.
 */
namespace WELRITO.ComplexRule.LinkRule.MPT
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using CommonBase.BaseDefine;
    using WELRITO.ComplexRule;
    using WELRITO.ComplexRule.LinkRuleBase;
    using WELRITO.Config;
    using WELRITO.Data;
    using WELRITO.Data.BusinessData;
    using WELRITO.DataBaseService;
    using WELRITO.DataManager;
    using G2CPS.DBService;

    /// <summary>
    /// Holds no fields, so every call recomputes the channel list from its parameters and the
    /// template's model number.
    /// </summary>
    public class MPTTSCCListChannelNumRule : ComlpexRuleBase
    {
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.MPT;
        }

        public override int GetLinkType()
        {
            return 8017;
        }

        /// <summary>
        /// Returns null when inputs are missing, when the model's bands cannot be read, when the
        /// passive block has no table, or for copy and paste-class sources. Otherwise it returns
        /// the parameters produced by ApplyRxTxBaseFreqRange.
        /// </summary>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null || passivityParamBases == null || (relation == null) || (template == null) || !initiativeParamBases.Any() || !passivityParamBases.Any())
            {
                return null;
            }

            // The driving parameters are found by their Index in the relation: 3 is frequency, 0
            // the RX reference, 1 the TX reference and 2 the ID.
            var frequencyBase = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => 3 == x.Index).ParamId); // 频率
            var rxReferNoBase = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => 0 == x.Index).ParamId); // RX参考信道
            var txReferNoBase = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => 1 == x.Index).ParamId); // TX参考信道
            var idBase = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => 2 == x.Index).ParamId); // ID
            ICollection<ParamBase> paramBaseses = new List<ParamBase>();

            // The ID becomes the channel offset and the frequency the channel spacing in
            // GetValidChannelNo.
            var id = Convert.ToInt32(idBase.Value);
            // The shown value is parsed with the shared culture and scaled by 1000, so 12.5
            // becomes 12500; Convert.ToInt32 rounds the double rather than truncating it.
            var freq = Convert.ToInt32(((Convert.ToDouble(frequencyBase.GetUnChenkUIValue(frequencyBase.Value), NumberExtension.Culture)) * 1000));
            var rxReferNo = Convert.ToInt32(rxReferNoBase.Value);
            var txReferNo = Convert.ToInt32(txReferNoBase.Value);

            var freqTx = string.Empty;
            var freqRx = string.Empty;
            // Fails when the model number or its band text is shorter than seven characters.
            var flag = this.GetFreqRange(template.ModelNumber, ref freqTx, ref freqRx);
            if (!flag)
            {
                return null;
            }

            // This must run before the channel lists are built, because it may reset the RX and TX
            // reference values that GetValidReferChNo reads below.
            var rxTxParams = this.ApplyRxTxBaseFreqRange(initiativeParamBases, passivityParamBases, relation, args, template);
            foreach (var item in rxTxParams)
            {
                paramBaseses.Add(item);
            }

            // The channels are computed once against the TX bands and once against the RX bands.
            // Both lists must be non-empty, or the table is left untouched.
            var listChannelTx = this.GetValidReferChNo(rxReferNoBase, txReferNoBase, freqTx, id, freq).ToList();
            var listChannelRx = this.GetValidReferChNo(rxReferNoBase, txReferNoBase, freqRx, id, freq).ToList();

            if (!listChannelTx.Any() || !listChannelRx.Any())
            {
                return paramBaseses;
            }

            // Merges both lists, removes duplicates and sorts ascending, e.g. TX [3,1,2] and RX
            // [2,4] give [1,2,3,4].
            listChannelTx.AddRange(listChannelRx);
            var listChannel = listChannelTx.Distinct().ToList();
            listChannel.Sort((m, n) => m.CompareTo(n));

            // Key and value are both the channel number as text, and this map becomes each channel
            // cell's allowed range. The list is distinct, so Add never meets a duplicate key.
            Dictionary<string, string> dic = new Dictionary<string, string>();

            for (var count = 0; count < listChannel.Count; count++)
            {
                dic.Add(listChannel[count].ToString(), listChannel[count].ToString());
            }

            // The edited table belongs to the passive block with Index 0.
            var block = BlockDataFactory.Instance.FindBlockData(relation.PassivityBlockCollection.FirstOrDefault(e => e.Index == 0).BlockId, template, false);
            if (block == null || block.Table == null)
            {
                return null;
            }

            var tableParam = block.Table;
            // A null args means initial setup: each row's channel cell only receives the full
            // range.
            if (args == null)
            {
                #region Init

                for (var rowIndex = 0; rowIndex < block.Table.RowParams.Count; rowIndex++)
                {
                    var rowParamList = block.Table.RowParams[rowIndex].GetParamList();
                    // The channel cell is matched by the ParamId of the first passive entry,
                    // without filtering on Index.
                    var channelParam = rowParamList.FirstOrDefault(param => param.Id == relation.PassivityBlockCollection.FirstOrDefault().ParamId);
                    channelParam.SetRange(dic, false);
                }
                return paramBaseses;

                #endregion
            }

            if (args.Source == UpdateSource.Copy || args.Source == UpdateSource.PasteClass)
            {
                return null;
            }

            if (args.Source == UpdateSource.TableRowCellValueChanged)
            {
                #region 表头修改

                // After a cell edit, rows whose channel is no longer valid are deleted and the
                // ranges of the remaining rows are refreshed.
                var channelParamId = relation.PassivityBlockCollection.FirstOrDefault().ParamId;
                this.UpdateBaseFrequency(channelParamId, listChannel, dic, tableParam, template, relation);

                return paramBaseses;

                #endregion
            }

            if (args.Source == UpdateSource.AddRow)
            {
                #region 增加控件

                // A single added row is the last one, so it and the row before it are checked;
                // with 5 rows, indices 4 and 3 are checked.
                var index = tableParam.RowParams.Count - 1;
                var max = index - 1;
                this.AddControlChannel(relation, listChannel, dic, max, block, index);

                return paramBaseses;

                #endregion
            }

            if (args.Source == UpdateSource.BatchAddRow)
            {
                #region batch add

                var index = tableParam.RowParams.Count - 1;
                // With 10 rows and an AddCount of 3, rows 9 down to 6 are checked: the three new
                // rows plus the one before them.
                var max = index - (args as BatchAddRowArgs).AddCount;
                this.AddControlChannel(relation, listChannel, dic, max, block, index);

                return paramBaseses;

                #endregion
            }

            return paramBaseses;
        }

        private bool GetFreqRange(string modelNumber, ref string freqTx, ref string freqRx)
        {
            if (modelNumber.Length < 7)
            {
                return false;
            }

            // Both the model number and the looked-up band text must be at least seven characters
            // long. Spaces are removed and the text is split on ';'. With one entry, TX and RX
            // share that entry whole. With two or more, the first entry is TX and the second is
            // RX, each without its first three characters, and later entries are ignored.
            var model = DataBaseAdapter.Instance.GetModelNumber_NbFrequency(modelNumber);

            if (model.Length < 7)
            {
                return false;
            }

            var freqList = model.Replace(" ", "").Split(';').ToList();
            if (freqList.Count <= 1)
            {
                freqTx = freqRx = freqList[0];
            }
            else
            {
                freqTx = freqList[0].Substring(3);
                freqRx = freqList[1].Substring(3);
            }
            return true;
        }

        /// <summary>
        /// A band string may hold several ranges separated by '|'. Each parseable range adds the
        /// channels valid for both references within it, and unparseable ranges are skipped.
        /// Channels found in more than one range appear more than once, and the caller's Distinct
        /// removes the repeats.
        /// </summary>
        private IEnumerable<int> GetValidReferChNo(ParamBase rxFreqBase, ParamBase txFreqBase, string frequenceValue, int channelOffset, int channelSpace)
        {
            var referChNos = new List<int>();
            var frequence = frequenceValue.Split('|').ToList();
            foreach (var item in frequence)
            {
                var  minFreq = 0;
                var maxFreq = 0;
                var flag = this.GetFreqRange(item, ref minFreq, ref maxFreq);
                if (!flag)
                {
                    continue;
                }
                // This starts empty, so a range with no common channel adds nothing:
                // IsContainReferChNo leaves it unchanged whenever it returns false.
                IEnumerable<int> referChNo = new List<int>();
                this.IsContainReferChNo(rxFreqBase, txFreqBase, channelOffset, channelSpace, minFreq, maxFreq, ref referChNo);
                referChNos.AddRange(referChNo);
            }
            return referChNos;
        }

        /// <summary>
        /// Parses by fixed positions: characters 0-2 are the lower bound and 4-6 the upper bound,
        /// each multiplied by 1,000,000, and the character between them is not checked. For
        /// example, "400-470" gives 400,000,000 and 470,000,000. Text that is too short or not
        /// numeric makes Substring or Convert throw, and that is reported as false.
        /// </summary>
        private bool GetFreqRange(string frequence, ref int minFreq, ref int maxFreq)
        {
            if (string.IsNullOrWhiteSpace(frequence))
            {
                return false;
            }

            try
            {
                minFreq = Convert.ToInt32(frequence.Substring(0, 3)) * 1000000;
                maxFreq = Convert.ToInt32(frequence.Substring(4, 3)) * 1000000;
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary> 判断频率交集，返回交集参考信道号
        /// </summary>
        private bool IsContainReferChNo(ParamBase rxFreqBase, ParamBase txFreqBase, int channelOffset, int channelSpace, int minFreq, int maxFreq, ref IEnumerable<int> referChNo)
        {
            // The TX reference value serves as the base frequency here, and the RX value serves as
            // the base frequency below; both passes use the same offset, spacing and range.
            var baseFreq = Convert.ToInt32(txFreqBase.Value);
            var tChNo = this.GetValidChannelNo(minFreq, maxFreq, channelOffset, channelSpace, baseFreq);
            if (0 >= tChNo.Count)
            {
                return false;
            }

            baseFreq = Convert.ToInt32(rxFreqBase.Value);
            var rChNo = this.GetValidChannelNo(minFreq, maxFreq, channelOffset, channelSpace, baseFreq);
            if (0 >= rChNo.Count)
            {
                return false;
            }

            // Only channels valid from both references are kept. Intersect is lazy and is
            // enumerated when the caller runs AddRange.
            referChNo = rChNo.Intersect(tChNo);
            if (!referChNo.Any())
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Channel n has the frequency baseFreq + chSpace * (n - chOffset). Numbers 1 to 1023 are
        /// tried in order and kept when that frequency lies within [minFreq, maxFreq]. With a
        /// positive spacing the frequency rises with n, so the loop stops at the first frequency
        /// above maxFreq. E.g. base 400,000,000, spacing 12500, offset 1 and range 400,000,000 to
        /// 401,000,000 keep channels 1 to 81, and channel 82 (401,012,500) ends the loop.
        /// </summary>
        private List<int> GetValidChannelNo(int minFreq, int maxFreq, int chOffset, int chSpace, int baseFreq)
        {
            var listChNo = new List<int>();

            for (var count = 1; count <= 1023; count++)
            {
                if (minFreq <= (baseFreq + (chSpace * (count - chOffset))) && (baseFreq + (chSpace * (count - chOffset)) <= maxFreq))
                {
                    listChNo.Add(count);
                }

                if ((baseFreq + (chSpace * (count - chOffset))) > maxFreq)
                {
                    break;
                }
            }

            return listChNo;
        }

        /// <summary>
        /// 1、根据已产品基地最小频率、最大频率范围
        /// 2、根据TX与RX基地两个信道号，确定chOffset与chSpace
        /// 3、根据TX基准频率，获取有效信道号，储存在tList
        /// 4、根据RX基准频率，获取有效信道号，储存在rList
        /// 5、取两个集合交集，返回参考参考有效信道号列表
        /// </summary>
        private ICollection<ParamBase> ApplyRxTxBaseFreqRange(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null || passivityParamBases == null || (relation == null) || (template == null) || !initiativeParamBases.Any() || !passivityParamBases.Any())
            {
                return null;
            }

            var frequencyBase = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => 3 == x.Index).ParamId); // 频率
            var rxReferNoBase = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => 0 == x.Index).ParamId); // RX参考信道
            var txReferNoBase = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => 1 == x.Index).ParamId); // TX参考信道
            var idBase = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => 2 == x.Index).ParamId); // ID

            //计算交集通道号
            var id = Convert.ToInt32(idBase.Value);
            var freq = Convert.ToInt32(((Convert.ToDouble(frequencyBase.GetUnChenkUIValue(frequencyBase.Value), NumberExtension.Culture)) * 1000));
            var rxReferNo = Convert.ToInt32(rxReferNoBase.Value);
            var txReferNo = Convert.ToInt32(txReferNoBase.Value);

            var freqTx = string.Empty;
            var freqRx = string.Empty;
            var flag = this.GetFreqRange(template.ModelNumber, ref freqTx, ref freqRx);
            if (!flag)
            {
                return null;
            }

            // Uses the same channel computation as AppliedPassivityParamRule, but here it only
            // decides whether the current reference values can stay.
            var listChannelTx = this.GetValidReferChNo(rxReferNoBase, txReferNoBase, freqTx, id, freq).ToList();
            var listChannelRx = this.GetValidReferChNo(rxReferNoBase, txReferNoBase, freqRx, id, freq).ToList();
            // When a value change triggered the link and either list is empty, the changed
            // parameter is set to the args' ChangedValue. In every other case with an empty list,
            // both reference parameters return to their defaults.
            var valueArge = args as ValueChangedArgs;
            if (valueArge != null && valueArge.CurrentParamBase != null)
            {
                if (!listChannelTx.Any() || !listChannelRx.Any())
                {
                    var paramBaseBase = initiativeParamBases.FirstOrDefault(u => u.Id == valueArge.CurrentParamBase.Id);
                    paramBaseBase.SetRamValue(valueArge.ChangedValue, false);
                }
            }
            else
            {
                if (!listChannelTx.Any() || !listChannelRx.Any())
                {
                    rxReferNoBase.SetRamValue(rxReferNoBase.DefaultValue, false);
                    txReferNoBase.SetRamValue(txReferNoBase.DefaultValue, false);
                }
            }

            if (listChannelTx.Any() && listChannelRx.Any())
            {
                listChannelTx.AddRange(listChannelRx);
                var listChannel = listChannelTx.Distinct().ToList();
                listChannel.Sort((m, n) => m.CompareTo(n));
            }

            // Returns the collection it received; any reset values have been written into its
            // parameters.
            return initiativeParamBases;
        }

        private void UpdateBaseFrequency(int paramId, List<int> referChNo, Dictionary<string, string> dic, TableParam table, TemplateBase template, ComplexLink relation)
        {
            // Rows are scanned from last to first, so deleting a row does not shift the rows still
            // to be visited. Invalid rows are deleted through the link service with DeleteRowArgs
            // rather than removed directly.
            for (var rowIndex = table.RowParams.Count - 1; rowIndex >= 0; rowIndex--)
            {
                var rowItemParam = table.RowParams[rowIndex].GetParamList();
                var param = rowItemParam.FirstOrDefault(x => x.Id == paramId);
                var chNo = Convert.ToInt32(param.Value);
                // 行参考通道号, 串行
                if (!referChNo.Exists(item => item == chNo))
                {
                    var deleteRowArgs = new DeleteRowArgs(rowIndex, table.RowParams[rowIndex], table);
                    ComplexLinkService.Instance.TryAppliedLink(template, deleteRowArgs);
                }
            }

            // 还原数据，重新绘制表格
            if (!table.RowParams.Any())
            {
                // When every row was deleted, the table is rebuilt with one empty row. That row's
                // channel cell gets the full range and referChNo[0], the lowest valid channel,
                // which exists because the caller returned early on an empty list.
                var teamHuntchannelNumConfig = relation.PassivityBlockCollection.FirstOrDefault(e => e.Index == 1).ParamId;
                var block = BlockDataFactory.Instance.FindBlockData(relation.PassivityBlockCollection.FirstOrDefault(e => e.Index == 1).BlockId, template, false);
                table.AddEmptyRow();
                var firstRowParams = table.RowParams.FirstOrDefault().GetParamList();
                var param = firstRowParams.FirstOrDefault(p => p.Id == paramId); //重新绘制表格
                param.SetRange(dic, false);
                param.SetRamValue(referChNo[0].ToString(), false);
                // Each 2D table of the passive block with Index 1 gets an empty row whose Index-1
                // parameter is set to "0". An UpdateVirtualArgs for the first of these tables is
                // then applied.
                var tableParams = block.Table2D.TableParams.ToList();
                foreach (var item in tableParams)
                {
                    item.AddEmptyRow();
                    var itemParams = item.RowParams.FirstOrDefault().GetParamList();
                    var huntParam = itemParams.FirstOrDefault(p => p.Id == teamHuntchannelNumConfig);
                    huntParam.Value = "0";
                }
                if (tableParams.Any())
                {
                    ComplexLinkService.Instance.TryAppliedLink(template, new UpdateVirtualArgs(tableParams.FirstOrDefault()));
                }
                return;
            }

            // 触发行参考通道号后，绘制表格时行参考通道号范围已经确定，去除该行参数设置范围
            ParamBase firstParam = null;
            for (var rowIndex = table.RowParams.Count - 1; rowIndex >= 0; rowIndex--)
            {
                var rowParamList = table.RowParams[rowIndex].GetParamList();
                var param = rowParamList.FirstOrDefault(p => p.Id == paramId);
                // Every row is reset, since the valid channels can change while their number stays
                // the same. The first row, scanning from the end, takes the full dictionary, and
                // later rows reuse that row's range values.
                if (param != null)
                {
                    if (firstParam == null)
                    {
                        param.SetRange(dic, false);
                        firstParam = param;
                    }
                    else
                    {
                        if (firstParam.CollectionRange != null)
                        {
                            param.SetRange(firstParam.CollectionRange.Values, false);
                        }
                    }
                }
            }
        }

        private void AddControlChannel(ComplexLink relation, List<int> referChNo, Dictionary<string, string> dic, int count, BlockData x, int maxCount)
        {
            // Here count is the lowest row index to check and maxCount the highest, and rows are
            // visited from high to low. The first row handled becomes firstParam, and later valid
            // rows copy its range.
            ParamBase firstParam = null;
            for (var rowIndex = maxCount; rowIndex >= count && rowIndex >= 0; rowIndex--)
            {
                // Guards against indices beyond the current row count.
                if (rowIndex >= x.Table.RowParams.Count)
                {
                    continue;
                }

                var paramList = x.Table.RowParams[rowIndex].GetParamList();
                var param = paramList.FirstOrDefault(p => p.Id == relation.PassivityBlockCollection.FirstOrDefault().ParamId);
                var chNo = Convert.ToInt32(param.Value);
                // Holds the channel numbers of all rows and is evaluated lazily, so it reflects
                // earlier removals and reassignments when Except runs.
                var vs = x.Table.RowParams.SelectMany(s => s.GetParamList().Where(p => p.Id == relation.PassivityBlockCollection.FirstOrDefault().ParamId).Select(u => Convert.ToInt32(u.Value)));

                // A valid channel keeps its value and gets the range. An invalid channel's row is
                // removed when there are fewer valid channels than rows; otherwise the row moves
                // to the first valid channel no row uses. E.g. valid [1,2,3] with rows 1, 2, 9
                // turns row 9 into 3, while valid [1,2] with three rows removes the invalid row.
                if (referChNo.Exists(item => item == chNo))
                {
                    if (firstParam == null)
                    {
                        param.SetRange(dic, false);
                    }
                    else
                    {
                        if (firstParam.CollectionRange != null)
                        {
                            param.SetRange(firstParam.CollectionRange.Values, false);
                        }

                        param.SetRamValue(chNo.ToString(), false);
                    }
                }
                else if (referChNo.Count < x.Table.RowParams.Count)
                {
                    x.Table.RowParams.RemoveAt(rowIndex);
                    // Cleared so that a removed row never becomes firstParam.
                    param = null;
                }
                else
                {
                    // If every valid channel is already taken, the row keeps its value and range.
                    var diff = referChNo.Except(vs);
                    if (diff.Any())
                    {
                        param.SetRange(dic, false);
                        param.SetRamValue(diff.FirstOrDefault().ToString(), false);
                    }
                }

                if (firstParam == null)
                {
                    firstParam = param;
                }
            }
        }
    }
}
