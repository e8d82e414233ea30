/*
 * Keeps a table of digital control channel numbers in step with a device's frequency bands and two
 * base-frequency parameters. AppliedPassivityParamRule reads the spacing, the two base values and
 * the channel offset from the initiative parameters. It gets the transmit and receive band strings
 * for the template's model number and collects the channel numbers from 1 to 1023 whose frequency
 * falls inside a band under both base values. The sorted union of transmit and receive channels
 * becomes a value-to-value dictionary that serves as the allowed range of the channel column in
 * the passive table. Depending on the update source, the rows then only get that range, are pruned
 * and refilled through UpdateBaseFrequency, or are checked and corrected after rows are added
 * through AddControlChannel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommonBase.BaseDefine;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataBaseService;
using WELRITO.DataManager;
using DBService;

namespace WELRITO.ComplexRule.LinkRule.MPT
{
    //数字控制信道-按整表添加
    public class MPTTSCCListChannelNumRule : ComlpexRuleBase
    {
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.GM;
        }
        public override int GetLinkType()
        {
            return 8017;
        }
        /// <summary>
        /// Returns null when an input is missing or empty, when the model number gives no band,
        /// when the channel table is missing, or when the source is LoadData or Download. Otherwise
        /// it returns the collection filled from ApplyRxTxBaseFreqRange, after adjusting the
        /// passive table as a side effect.
        /// </summary>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (null == initiativeParamBases || null == passivityParamBases || null == relation || null == template || 
                !initiativeParamBases.Any() || !passivityParamBases.Any())
                return null;
            // Initiative parameters are matched through the Index slots of the relation: slot 3
            // gives the spacing, slots 0 and 1 give the two base values that are later passed on
            // as the rx and tx bases, and slot 2 gives the channel offset. Every slot must be
            // present in the relation.
            var hopFBase = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => 3 == x.Index).ParamId);//信道间隔
            var hopSpacing = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).ParamId);//接收基频
            var baseChOffset = initiativeParamBases.FirstOrDefault(u => u.Id == (relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1)).ParamId);//发射基频
            ICollection<ParamBase> hoppingParams = new List<ParamBase>();
            //信道偏置
            var chOffset = Convert.ToInt32(initiativeParamBases.FirstOrDefault(u => u.Id == (relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2)).ParamId).Value);
            // The spacing is read as its UI value in NumberExtension.Culture and scaled by 1000 to
            // a whole step, so a value of 12.5 gives 12500.
            var points = Convert.ToInt32(Convert.ToDouble(hopFBase.GetUnChenkUIValue(hopFBase.Value), NumberExtension.Culture) * 1000);
            var baseChNo = Convert.ToInt32(baseChOffset.Value);
            var hopSpacingValue = Convert.ToInt32(hopSpacing.Value);

            String txFreq = string.Empty;
            String rxFreq = string.Empty;
            if (!GetFreqRange(template.ModelNumber, out txFreq, out rxFreq))
            {
                return null;
            }

            // This runs before the channel search because it may reset both base values to their
            // defaults, and the search below must see the reset values.
            foreach (var item in ApplyRxTxBaseFreqRange(initiativeParamBases, passivityParamBases, relation, args, template))
            {
                hoppingParams.Add(item);
            }

            var txReferChNo = GetValidReferChNo(hopSpacing, baseChOffset, txFreq, chOffset, points).ToList();
            var rxReferChNo = GetValidReferChNo(hopSpacing, baseChOffset, rxFreq, chOffset, points).ToList();
            // When either band yields no channel, the table is left untouched and only the
            // initiative parameters are returned.
            if (!txReferChNo.Any() || !rxReferChNo.Any())
                return hoppingParams;

            txReferChNo.AddRange(rxReferChNo);
            // Merging, de-duplicating and sorting turns tx [1,2,3] and rx [2,3,4] into [1,2,3,4],
            // so referChNo[0] is always the lowest channel. Distinct also keeps dic.Add below from
            // meeting a duplicate key.
            var referChNo = txReferChNo.Distinct().ToList();
            referChNo.Sort((m, n) => m.CompareTo(n));//使用集合的排序功
            System.Collections.Generic.Dictionary<string, string> dic = new Dictionary<string, string>();
            for (int i = 0; i < referChNo.Count; i++)
            {
                dic.Add(referChNo[i].ToString(), referChNo[i].ToString());
            }
            // Passive block slot 0 is the channel table, and the first passive block's ParamId
            // names its channel column.
            var blockData = BlockDataFactory.Instance.FindBlockData(relation.PassivityBlockCollection.FirstOrDefault(e => e.Index == 0).BlockId, template);
            if (null == blockData || null == blockData.Table)
            {
                return null;
            }
            var table = blockData.Table;
            // A null args marks initialization: every row only receives the allowed range and
            // keeps its value.
            if (null == args)
            {
                for (int j = 0; j < blockData.Table.RowParams.Count; j++)
                {
                    blockData.Table.RowParams[j].GetParamList().FirstOrDefault(param => param.Id == relation.PassivityBlockCollection.FirstOrDefault().ParamId).SetRange(dic, false);
                }
                return hoppingParams;/*说明是初始化了*/
            }
            // When data is loaded or downloaded, stored rows are not rechecked.
            if (UpdateSource.LoadData == args.Source || UpdateSource.Download == args.Source)/*如果说是Open本地*/
                return null;
            if (UpdateSource.TemplateChanged == args.Source)/*UI，自身赋值改变*/
            {
                var paramId = relation.PassivityBlockCollection.FirstOrDefault().ParamId;
                UpdateBaseFrequency(paramId, referChNo, dic, table, template, relation);
            }
            else if (UpdateSource.AddRow == args.Source)
            {
                // With 5 rows, maxCount is 4 and count is 3, so only the last two rows are
                // checked.
                int maxCount = table.RowParams.Count - 1;
                int count = maxCount - 1;
                AddControlChannel(relation, referChNo, dic, count, blockData, maxCount);
            }
            else if (UpdateSource.BatchAddRow == args.Source)
            {
                int maxCount = table.RowParams.Count - 1;
                // With 5 rows and AddCount 3, rows 4 down to 1 are checked, which covers the added
                // rows and the one above them.
                int count = maxCount - (args as BatchAddRowArgs).AddCount;
                AddControlChannel(relation, referChNo, dic, count, blockData, maxCount);
            }
            return hoppingParams;
        }

        //获取TX RX频段
        private Boolean GetFreqRange(String modelNumber, out String freqTx, out String freqRx)
        {
            freqTx = freqRx = String.Empty;
            if (modelNumber.Length < 7)
            {
                return false;
            }

            var nbFreq = DataBaseAdapter.Instance.GetModelNumber_NbFrequency(modelNumber);
            if (nbFreq.Length < 7)
            {
                return false;
            }

            var arrFreqRange = nbFreq.Replace(" ", "").Split(';').ToList();
            if (arrFreqRange.Count <= 1)
            {
                freqTx = freqRx = arrFreqRange[0];
            }
            else
            {
                freqTx = arrFreqRange[0].Substring(3);
                freqRx = arrFreqRange[1].Substring(3);
            }
            return true;
        }

        /// <summary>
        /// Each band string may hold several sub-bands separated by '|'. The channels valid in
        /// every parseable sub-band are concatenated in sub-band order, so the result can repeat
        /// numbers and is not sorted. Sub-bands that fail to parse are skipped.
        /// </summary>
        private IEnumerable<Int32> GetValidReferChNo(ParamBase rxFreqBase, ParamBase txFreqBase, String frequenceValue, Int32 chOffset, Int32 points)
        {
            var referChNo = new List<Int32>();
            var arrFreq = frequenceValue.Split('|').ToList();
            foreach (var freq in arrFreq)
            {
                Int32 minFreq = 0;
                Int32 maxFreq = 0;
                if (GetFreqRange(freq, out minFreq, out maxFreq))
                {
                    IEnumerable<Int32> rX = new List<Int32>();
                    IsContainReferChNo(rxFreqBase, txFreqBase, chOffset, points, minFreq, maxFreq, ref rX);
                    referChNo.AddRange(rX);
                }
            }
            return referChNo;
        }

        //获取频段转换值
        private Boolean GetFreqRange(String frequence, out Int32 minFreq, out Int32 maxFreq)
        {
            minFreq = maxFreq = 0;
            if (String.IsNullOrWhiteSpace(frequence))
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
                minFreq = maxFreq = 0;
                return false;
            }
        }

        //收发基频下均有效的信道
        private bool IsContainReferChNo(ParamBase rxFreqBase, ParamBase txFreqBase, Int32 chOffset, Int32 points, Int32 minFreq, Int32 maxFreq, ref IEnumerable<Int32> referChNo)
        {
            var baseFreq = Convert.ToInt32(txFreqBase.Value);
            var txValidChNo = GetValidChannelNo(minFreq, maxFreq, chOffset, points, baseFreq);
            if (0 >= txValidChNo.Count) return false;

            baseFreq = Convert.ToInt32(rxFreqBase.Value);
            var arrValidChNo = GetValidChannelNo(minFreq, maxFreq, chOffset, points, baseFreq);
            if (0 >= arrValidChNo.Count) return false;

            referChNo = arrValidChNo.Intersect(txValidChNo);
            if (!referChNo.Any()) return false;
            return true;
        }

        //获取有效信道范围
        private List<int> GetValidChannelNo(int minFreq, int maxFreq, int chOffset, int points, int baseFreq)
        {
            var validChNo = new List<int>();
            for (int j = 1; j <= 1023; ++j)
            {
                if (minFreq <= (baseFreq + points * (j - chOffset)) && (baseFreq + points * (j - chOffset)) <= maxFreq)
                {
                    validChNo.Add(j);
                }

                if (baseFreq + points * (j - chOffset) > maxFreq)
                {
                    break;
                }
            }
            return validChNo;
        }

        /// <summary>
        /// Uses the same slots and band lookup as the main method. It returns null on the same
        /// early exits, otherwise the initiative collection itself.
        /// </summary>
        private ICollection<ParamBase> ApplyRxTxBaseFreqRange(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (null == initiativeParamBases || null == passivityParamBases || null == relation || null == template ||
                !initiativeParamBases.Any() || !passivityParamBases.Any())
                return null;
            var hopFBase = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => 3 == x.Index).ParamId);//信道间隔
            var hopSpacing = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).ParamId);//接收基频
            var baseChOffset = initiativeParamBases.FirstOrDefault(u => u.Id == (relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1)).ParamId);//发射基频
            //信道偏置
            var chOffset = Convert.ToInt32(initiativeParamBases.FirstOrDefault(u => u.Id == (relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2)).ParamId).Value);
            var points = Convert.ToInt32(Convert.ToDouble(hopFBase.GetUnChenkUIValue(hopFBase.Value), NumberExtension.Culture) * 1000);
            var baseChNo = Convert.ToInt32(baseChOffset.Value);
            var hopSpacingValue = Convert.ToInt32(hopSpacing.Value);

            String txFreq = string.Empty;
            String rxFreq = string.Empty;
            if (!GetFreqRange(template.ModelNumber, out txFreq, out rxFreq))
            {
                return null;
            }

            var txReferChNo = GetValidReferChNo(hopSpacing, baseChOffset, txFreq, chOffset, points).ToList();
            var rxReferChNo = GetValidReferChNo(hopSpacing, baseChOffset, rxFreq, chOffset, points).ToList();

            var valueArge = args as ValueChangedArgs;
            // If a user edit leaves either band without a shared channel, the edited parameter is
            // written again with the changed value without validation. Other sources reset both
            // base values to their defaults instead.
            if (null != valueArge && null != valueArge.CurrentParamBase)
            {
                if (!txReferChNo.Any() || !rxReferChNo.Any())
                {
                    initiativeParamBases.FirstOrDefault(u => u.Id == valueArge.CurrentParamBase.Id).SetRamValue(valueArge.ChangedValue, false);
                }
            }
            else
            {
                if (!txReferChNo.Any() || !rxReferChNo.Any())
                {
                    hopSpacing.SetRamValue(hopSpacing.DefaultValue, false);
                    baseChOffset.SetRamValue(baseChOffset.DefaultValue, false);
                }
            }
            if (txReferChNo.Any() && rxReferChNo.Any())
            {
                txReferChNo.AddRange(rxReferChNo);
                var referChNo = txReferChNo.Distinct().ToList();
                referChNo.Sort((m, n) => m.CompareTo(n));//使用集合的排序功能 
            }
            return initiativeParamBases;
        }
        /// <summary>
        /// Works through the rows from the bottom up so that a row removed by the delete link does
        /// not shift the indexes still to be visited. Each row whose channel is not in referChNo is
        /// passed to ComplexLinkService as a DeleteRowArgs.
        /// </summary>
        private void UpdateBaseFrequency(int paramId, List<int> referChNo, Dictionary<string, string> dic, TableParam table, TemplateBase template, ComplexLink relation)
        {
            for (int i = table.RowParams.Count - 1; i >= 0; --i)
            {
                var paramBase = table.RowParams[i].GetParamList().FirstOrDefault(param => param.Id == (paramId));
                var chNo = Convert.ToInt32(paramBase.Value);
                if (!referChNo.Exists(item => item == chNo))
                {
                    DeleteRowArgs listArgs = new DeleteRowArgs(i, table.RowParams[i], table);
                    ComplexLinkService.Instance.TryAppliedLink(template, listArgs);
                }
            }
            // If no row is left, one row is rebuilt with the lowest valid channel. Passive block
            // slot 1 names a second block, and each of its 2D sub-tables gets an empty row whose
            // slot-1 parameter is set to "0".
            if (!table.RowParams.Any())
            {
                var TSCCListBaseControItem = BlockDataFactory.Instance.FindBlockData(relation.PassivityBlockCollection.FirstOrDefault(e => e.Index == 1).BlockId, template);
                var TeamHunchannelNumConfig = relation.PassivityBlockCollection.FirstOrDefault(e => e.Index == 1).ParamId;
                table.AddEmptyRow();
                var item = table.RowParams.FirstOrDefault();
                var tempPara = item.GetParamList().FirstOrDefault(param => param.Id == paramId);
                tempPara.SetRange(dic, false);
                tempPara.SetRamValue(referChNo[0].ToString(), false);
                var ChildParamList = TSCCListBaseControItem.Table2D.TableParams.ToList();
                foreach (var listItem in ChildParamList)
                {
                    listItem.AddEmptyRow();
                    //解决TSCC表，没有团队呼叫信道，添加行失败的问题
                    var tt = listItem.RowParams.FirstOrDefault().GetParamList().FirstOrDefault(param => param.Id == TeamHunchannelNumConfig);
                    tt.Value = "0";
                }
                if (ChildParamList.Any())
                    ComplexLinkService.Instance.TryAppliedLink(template, new UpdateVirtualArgs(ChildParamList.FirstOrDefault()));
            }
            else
            {
                ParamBase cacheParam = null;
                for (int i = table.RowParams.Count - 1; i >= 0; --i)
                {
                    var paramBase = table.RowParams[i].GetParamList().FirstOrDefault(param => param.Id == (paramId));
                    // Every row is refreshed, since the valid channels can change while their
                    // number stays the same. The first row from the bottom gets dic, and later
                    // ones reuse its range values.
                    if (null != paramBase)
                    {
                        if (null == cacheParam)
                        {
                            paramBase.SetRange(dic, false);
                            cacheParam = paramBase;
                        }
                        else
                        {
                            if (null != cacheParam.CollectionRange)
                                paramBase.SetRange(cacheParam.CollectionRange.Values, false);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Checks rows maxCount down to count. A row with a valid channel keeps it. An invalid row
        /// is removed while there are more rows than valid channels; otherwise it takes the first
        /// valid channel that no row uses yet. The first row that keeps a parameter takes dic, and
        /// later rows copy its range values.
        /// </summary>
        private void AddControlChannel(ComplexLink relation, List<int> referChNo, Dictionary<string, string> dic, int count, BlockData x, int maxCount)
        {
            ParamBase cacheParam = null;
            for (int i = maxCount; i >= count && i >= 0; --i)
            {
                // Rows removed earlier in this loop can leave i past the end, so those indexes are
                // skipped.
                if (i >= x.Table.RowParams.Count)
                    continue;
                ParamBase paramBase = x.Table.RowParams[i].GetParamList().FirstOrDefault(param => param.Id == (relation.PassivityBlockCollection.FirstOrDefault().ParamId));
                var currParamValue = Convert.ToInt32(paramBase.Value);
                // This query is lazy, so the Except below sees the table's current values,
                // including those changed in earlier iterations.
                var tableParams = x.Table.RowParams.SelectMany(s => s.GetParamList().Where(param => param.Id == relation.PassivityBlockCollection.FirstOrDefault().ParamId).Select(u => Convert.ToInt32(u.Value)));//获取表的值
                if (referChNo.Exists(item => item == currParamValue))
                {
                    if (null == cacheParam)
                    {
                        paramBase.SetRange(dic, false);
                    }
                    else
                    {
                        if (null != cacheParam.CollectionRange)
                        {
                            paramBase.SetRange(cacheParam.CollectionRange.Values, false);
                        }
                        // The value is written again after the range is replaced so that the row
                        // keeps its channel under the new range.
                        paramBase.SetRamValue(currParamValue.ToString(), false);
                    }
                }
                else
                {
                    // For example, with valid channels [1,2] and three rows, an invalid row is
                    // dropped. With valid [1,2,3,4] and rows [1,2,9], row 9 becomes 3.
                    if (referChNo.Count < x.Table.RowParams.Count)
                    {
                        x.Table.RowParams.RemoveAt(i);
                        paramBase = null;
                    }
                    else
                    {
                        var noExistCh = referChNo.Except(tableParams);
                        if (noExistCh.Any())
                        {
                            paramBase.SetRange(dic, false);
                            paramBase.SetRamValue(noExistCh.FirstOrDefault().ToString(), false);
                        }
                    }
                }
                // A removed row leaves paramBase null, so the next surviving row becomes the cache
                // instead.
                if (null == cacheParam)
                {
                    cacheParam = paramBase;
                }
            }
        }
    }
}
