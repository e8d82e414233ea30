/*
 * Narrows a trunking link's passive channel table to the channel numbers whose frequencies fit the
 * device's Tx and Rx bands at the same time. AppliedPassivityParamRule is the entry point. It
 * reads the Rx and Tx base frequencies, channel offset, channel spacing and hunt plan through the
 * relation's index-keyed parameter list, and gets band strings for the template's model number
 * from the database. It turns each band into channel numbers with GetValidReferChNo,
 * IsContainReferChNo and GetValidChannelNo, and keeps only the channels valid in both directions.
 * It then re-ranges, deletes or adds table rows according to the update source. In mode 0 it first
 * calls ApplyRxTxBaseFreqRange, which can restore or reset the base frequencies when no channel is
 * common to both directions.
 */
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using DBService.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using CommonBase.BaseDefine;
using DotNet.Language;

namespace WELRITO.ComplexRule
{
    /// <summary>
    /// 跳频trunking
    /// </summary>
    class TrunkHuntRule : ComlpexRuleBase
    {
        /// <summary>
        /// Returns the fixed product type Trunkair on every call.
        /// </summary>
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.Trunkair;
        }
        /// <summary>
        /// Returns the fixed link type code 3002 on every call.
        /// </summary>
        public override int GetLinkType()
        {
            return 3002;
        }

        /// <summary>
        /// Returns null for missing input, a model number without a usable band, a missing passive
        /// block, or a delete source. Otherwise it returns a list whose first two entries are the
        /// home-station channel parameters, followed by any parameters from the mode-0 step.
        /// Initiative indexes map as 0 Rx base, 1 Tx base, 2 offset, 3 spacing and 4 hunt plan.
        /// Passive indexes map as 0 table block and 1 and 2 home-station channels. The table's
        /// channel column is the ParamId of the first passive entry.
        /// </summary>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(
            ICollection<ParamBase> initiativeParamBases,
            ICollection<ParamBase> passivityParamBases,
            ComplexLink relation,
            BaseSourceArgs args,
            TemplateBase template = null)
        {
            // The template is required because its ModelNumber drives the band lookup, so a null
            // template stops the rule before any parameter is read.
            if(initiativeParamBases == null
                || passivityParamBases == null
                || relation == null
                || template == null
                || !initiativeParamBases.Any()
                || !passivityParamBases.Any())
            {
                return null;
            }

            //得到匹配规则
            //***得到主动方信道间隔的参数
            ParamBase channelSpaceParam = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => 3 == x.Index).ParamId);
            //***得到主动方Rx基准频率的参数
            ParamBase rxBaseFreq = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => 0 == x.Index).ParamId);

            //***得到主动方Tx基准频率的参数
            ParamBase txBaseFreq = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => 1 == x.Index).ParamId);
            //***得到主动方信道偏移的参数
            int channelOffset = Convert.ToInt32(initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => 2 == x.Index).ParamId).Value);

            //***得到主动方跳频方案的参数
            InitiativeParam huntPlanConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 4);
            // The hunt plan's value "0" is the only case in which UpdateBaseFrequency rebuilds the
            // home-station channel ranges.
            ParamBase huntPlan = initiativeParamBases.FirstOrDefault(x => x.Id == huntPlanConfig.ParamId);

            //***得到被动方主台信道参数
            ParamBase homeStationChannel1 = passivityParamBases.FirstOrDefault(x => x.Id == relation.PassivityBlockCollection.FirstOrDefault(u => u.Index == 1).ParamId);
            // Either home-station parameter may be null when no matching Id exists, and
            // UpdateBaseFrequency checks both before it uses them.
            ParamBase homeStationChannel2 = passivityParamBases.FirstOrDefault(x => x.Id == relation.PassivityBlockCollection.FirstOrDefault(u => u.Index == 2).ParamId);

            // A List is used so that parameters returned by the mode-0 step can be appended after
            // the two home-station entries.
            ICollection<ParamBase> collections = new List<ParamBase> { homeStationChannel1, homeStationChannel2 };

            // The spacing's UI value is parsed with NumberExtension.Culture, multiplied by 1000
            // and rounded to an int. For example, "12.5" becomes 12500, which GetValidChannelNo
            // adds once per channel step.
            int channelSpace = Convert.ToInt32(Convert.ToDouble(channelSpaceParam.GetUnChenkUIValue(channelSpaceParam.Value), NumberExtension.Culture) * 1000d);
            Convert.ToInt32(rxBaseFreq.Value);
            Convert.ToInt32(txBaseFreq.Value);

            //用于获取频段
            string rangeTx;
            string rangeRx;
            bool isContainFreq;

            // On success rangeTx and rangeRx hold band strings, each possibly several bands joined
            // by '|'. A model number or database string shorter than 7 characters ends the rule
            // with null.
            isContainFreq = GetFreqRange(template.ModelNumber, out rangeTx, out rangeRx);
            if (!isContainFreq)
            {
                return null;
            }
            //跳频方式（0:普通跳频,1:快速跳频）
            if(relation.Mode == 0)
            {
                // The items come back from ApplyRxTxBaseFreqRange after it may have rolled back or
                // reset a base frequency. They are appended so the caller also receives those
                // changed initiative parameters.
                var items = ApplyRxTxBaseFreqRange(initiativeParamBases, passivityParamBases, relation, args, template);
                foreach (var item in items)
                {
                    collections.Add(item);
                }
            }

            // Each list holds the channel numbers from 1 to 4094 whose frequency, base + space *
            // (channel - offset), falls inside any band of that direction. Overlapping bands can
            // repeat a number.
            List<int> upchNoList = GetValidReferChNo(txBaseFreq, rangeTx, channelOffset, channelSpace).ToList();
            List<int> downchNoList = GetValidReferChNo(rxBaseFreq, rangeRx, channelOffset, channelSpace).ToList();

            //参照频点可选频率交集
            var upDownRange = downchNoList.Intersect(upchNoList);
            // When Tx and Rx share no channel the table is left as it is, and only the parameters
            // gathered so far are returned.
            if (!upDownRange.Any())
            {
                return collections;
            }

            // The list is sorted ascending, so referChNo[0] is the lowest common channel, which
            // UpdateBaseFrequency gives to a freshly added row.
            List<int> referChNo = upDownRange.Distinct().ToList();
            referChNo.Sort((m, n) => m.CompareTo(n));
            Dictionary<string, string> dictionary = new Dictionary<string, string>();
            for (int i = 0; i < referChNo.Count; i++)
            {
                // Each channel maps to its own string as both key and display text. The keys are
                // unique because referChNo is distinct.
                dictionary.Add(referChNo[i].ToString(), referChNo[i].ToString());
            }

            //被动表
            BlockData block = BlockDataFactory.Instance.FindBlockData(relation.PassivityBlockCollection.FirstOrDefault(e => e.Index == 0).BlockId, template);
            // Parameters may already have been changed by the mode-0 step even when this check
            // returns null.
            if (block == null || block.Table == null)
            {
                return null;
            }
            TableParam table = block.Table;

            if (args == null)
            {
                // With no args every row's channel parameter, and the table template's parameter,
                // receive the new option range. Current values are left unchanged.
                for (int i = 0; i < block.Table.RowParams.Count; i++)
                {
                    var rparamBases = block.Table.RowParams[i].GetParamList();
                    // The channel column is looked up through the first entry of
                    // PassivityBlockCollection, whatever its Index is.
                    var paramBase = rparamBases.FirstOrDefault(param => param.Id == relation.PassivityBlockCollection.FirstOrDefault().ParamId);
                    paramBase.SetRange(dictionary);
                    ParamBase templateParam = block.Table.DataTemplate.GetParamByParamId(relation.PassivityBlockCollection.FirstOrDefault().ParamId);
                    templateParam.SetRange(dictionary);
                }
                return collections;
            }

            // Single and batch row deletions return null before any row is re-ranged.
            if (args.Source == UpdateSource.DeleteRow || args.Source == UpdateSource.BatchDeleteRow)
            {
                return null;
            }

            if (args.Source == UpdateSource.ValueChanged)
            {
                int paramId = relation.PassivityBlockCollection.FirstOrDefault().ParamId;
                // A value change revalidates every row against the new channel list and refreshes
                // the home-station options.
                UpdateBaseFrequency(template, paramId, referChNo, dictionary, table, huntPlan, homeStationChannel1, homeStationChannel2);
            }
            else if (args.Source == UpdateSource.AddRow)
            {
                // maxCount is the index of the last row and count is the row before it, so
                // AddControlChannel visits the new row and its predecessor. For example, with 5
                // rows it visits rows 4 and 3.
                int maxCount = table.RowParams.Count - 1;
                int count = maxCount - 1;
                AddControlChannel(relation, referChNo, dictionary, count, block, maxCount);
            }
            else if (args.Source == UpdateSource.BatchAddRow)
            {
                int maxCount = table.RowParams.Count - 1;
                // count steps back AddCount rows from the last index. For example, 5 rows with
                // AddCount 3 give rows 4 down to 1, which are the added rows plus the one before
                // them. AddControlChannel clamps a negative count to 0.
                int count = maxCount - (args as BatchAddRowArgs).AddCount;
                AddControlChannel(relation, referChNo, dictionary, count, block, maxCount);
            }

            return collections;
        }

        /// <summary>
        /// Applies the same input checks as the parameter rule, then returns the passive blocks
        /// unchanged, or null.
        /// </summary>
        protected override ICollection<BlockData> AppliedPassivityBlockRule(
            ICollection<ParamBase> initiativeParamBases,
            ICollection<BlockData> passivityBlockDatas,
            ComplexLink relation,
            BaseSourceArgs args,
            TemplateBase template = null)
        {
            if(initiativeParamBases == null
                || passivityBlockDatas == null
                || relation == null
                || template == null
                || !initiativeParamBases.Any()
                || !passivityBlockDatas.Any())
            {
                return null;
            }

            return passivityBlockDatas;
        }

        /// <summary>
        /// 参照频点改变后，改变表格
        /// </summary>
        /// <param name="template">模板</param>
        /// <param name="paramId">被动表参数ID</param>
        /// <param name="referChNo">新对应的channel号</param>
        /// <param name="dictionary">channel号范围</param>
        /// <param name="table">被动表</param>
        /// <param name="huntPlanPB">跳频方案</param>
        /// <param name="homeStationChannel1">主台信道1</param>
        /// <param name="homeStationChannel2">主台信道2</param>
        private void UpdateBaseFrequency(
            TemplateBase template,
            int paramId,
            List<int> referChNo,
            Dictionary<string, string> dictionary,
            TableParam table,
            ParamBase huntPlanPB,
            ParamBase homeStationChannel1,
            ParamBase homeStationChannel2)
        {
            // The localized "None" label is the display text for key "0" in both home-station
            // option maps, where "0" means no channel chosen.
            string none = LanguagePackage.FindKey("None");
            List<string> stationChannel = new List<string>();
            List<string> stationChannel1 = new List<string>();
            Dictionary<string, string> dic1 = new Dictionary<string, string>();
            Dictionary<string, string> dic2 = new Dictionary<string, string>();
            dic1.Add("0", none);
            dic2.Add("0", none);

            // Rows are visited from last to first, so if a delete request removes row i, the
            // indexes of rows still to be visited stay the same.
            for (int i = table.RowParams.Count - 1; i >= 0; i--)
            {
                var rparamBases = table.RowParams[i].GetParamList();
                var paramBase = rparamBases.FirstOrDefault(param => param.Id == paramId);
                // Convert.ToInt32 throws if a row's channel value is not an integer string.
                int chNo = Convert.ToInt32(paramBase.Value);
                bool ishad = referChNo.Exists(item => { return item == chNo; });

                //chNo在referchNo中没有地方找到,删掉
                if (!ishad)
                {
                    var arg = new DeleteRowArgs(i, table.RowParams[i], table);

                    // A row whose channel is no longer valid is handed to
                    // ComplexLinkService.TryAppliedLink as a DeleteRowArgs for index i, instead of
                    // being removed from RowParams here.
                    ComplexLinkService.Instance.TryAppliedLink(template, arg);
                }
            }

            //参数设置
            ParamBase templateParam = table.DataTemplate.GetParamByParamId(paramId);
            // The table template's parameter receives the same range as the rows handled below.
            templateParam.SetRange(dictionary);

            // When no rows are left, a single row is added, set to the lowest common channel. Then
            // an UpdateVirtualArgs for the first TableParam of block 826's 2D table is applied
            // through the link service.
            if (!table.RowParams.Any())
            {
                table.AddEmptyRow();

                //设置首位参数值
                var paramBases = table.RowParams.FirstOrDefault().GetParamList();
                var paramBase = paramBases.FirstOrDefault(param2 => param2.Id == paramId);
                paramBase.SetRange(dictionary);
                // referChNo cannot be empty here, because the caller returns before this method
                // when the Tx/Rx intersection is empty.
                paramBase.SetRamValue(referChNo[0].ToString());
                //参照频点添加后，影响到控信道表，对控信道表进行修改
                int before = 826;
                var block = BlockDataFactory.Instance.FindBlockData(before, template);
                var tableParam = block.Table2D.TableParams.FirstOrDefault();

                ComplexLinkService.Instance.TryAppliedLink(template, new UpdateVirtualArgs(tableParam));
            }
            else
            {
                // Only rows whose range is missing or holds other channels get updated. The first
                // such row, counting from the end, gets the new dictionary, and the rest copy its
                // range.
                ParamBase firstUpdatedParam = null;
                for (int i = table.RowParams.Count - 1; i >= 0; i--)
                {
                    var rparamBases = table.RowParams[i].GetParamList();
                    var paramBase = rparamBases.FirstOrDefault(param2 => param2.Id == paramId);
                    // SequenceEqual compares keys in order, so a range holding the same channels
                    // in a different order still counts as different and is replaced.
                    if (paramBase.CollectionRange == null || !paramBase.CollectionRange.Values.Keys.SequenceEqual(dictionary.Keys))
                    {
                        if (firstUpdatedParam == null)
                        {
                            paramBase.SetRange(dictionary);
                            firstUpdatedParam = paramBase;
                        }
                        else
                        {
                            if (firstUpdatedParam.CollectionRange != null)
                            {
                                // If the first updated parameter has no CollectionRange after
                                // SetRange, the later differing rows keep their old range.
                                paramBase.SetRange(firstUpdatedParam.CollectionRange.Values);
                            }
                        }
                    }
                }
            }

            //主台信道范围
            if (huntPlanPB.Value.Equals("0") && homeStationChannel1 != null && homeStationChannel2 != null)
            {
                // Each row's channel value is collected twice, so each home station's option list
                // can exclude the channel the other station has chosen.
                foreach (var row in table.RowParams)
                {
                    var paramBase = row.GetParamByParamId(paramId);
                    stationChannel.Add(paramBase.Value);
                    stationChannel1.Add(paramBase.Value);
                }
                List<string> channel1Options = stationChannel.Distinct().ToList();
                List<string> channel2Options = stationChannel1.Distinct().ToList();
                // string.CompareTo sorts the numeric strings as text, so for example "10" comes
                // before "9" in the option lists.
                channel1Options.Sort((m, n) => m.CompareTo(n));
                channel2Options.Sort((m, n) => m.CompareTo(n));
                // A nonzero station-1 channel that no row holds resets both stations to "0".
                // Otherwise that channel is removed from station 2's options. For example, with
                // rows 3, 5, 7 and station 1 on 5, station 2 can choose from 3 and 7.
                if (!homeStationChannel1.Value.Equals("0") && !channel2Options.Remove(homeStationChannel1.Value))
                {
                    homeStationChannel1.Value = "0";
                    homeStationChannel2.Value = "0";
                }
                // Works the same way in reverse, but only station 2 is reset. If the previous step
                // already reset station 2 to "0", this check is skipped.
                if (!homeStationChannel2.Value.Equals("0") && !channel1Options.Remove(homeStationChannel2.Value))
                {
                    homeStationChannel2.Value = "0";
                }
                for (int i = 0; i < channel1Options.Count; i++)
                {
                    // Key "0" already holds the None entry, so a row channel value of "0" would
                    // make Add throw.
                    dic1.Add(channel1Options[i], channel1Options[i].ToString());
                }
                for (int i = 0; i < channel2Options.Count; i++)
                {
                    dic2.Add(channel2Options[i], channel2Options[i].ToString());
                }
                // Station 2 can be edited only while station 1 has a channel other than "0".
                if (!homeStationChannel1.Value.Equals("0"))
                {
                    homeStationChannel2.Enable = true;
                }
                else
                {
                    homeStationChannel2.Enable = false;
                }
                homeStationChannel1.SetRange(dic1, true);
                homeStationChannel2.SetRange(dic2, true);
            }
        }


        /// <summary>
        /// 控制信道开启后添加相关信道
        /// </summary>
        /// <param name="relation">约束关系</param>
        /// <param name="referChNo">允许的信道范围</param>
        /// <param name="dictionary">传入频点</param>
        /// <param name="count">从第几行添加</param>
        /// <param name="x">表格数据</param>
        /// <param name="maxCount">行最大值</param>
        private void AddControlChannel(ComplexLink relation, List<int> referChNo, Dictionary<string, string> dictionary, int count, BlockData x, int maxCount)
        {
            // Holds the parameter of the first surviving visited row, counting from the end. Later
            // valid rows copy its range instead of receiving a fresh one.
            ParamBase cnSameTime = null;
            // Precondition: maxCount must be a valid row index. Because removal at index i only
            // shifts rows above i, the lower indexes still to be visited stay valid.
            for (int i = maxCount; i >= Math.Max(count, 0); i--)
            {
                var rparamBases = x.Table.RowParams[i].GetParamList();
                var paramBase = rparamBases.FirstOrDefault(param => param.Id == relation.PassivityBlockCollection.FirstOrDefault().ParamId);
                int chNo = Convert.ToInt32(paramBase.Value);

                var x1 = x.Table.RowParams;
                if (referChNo.Exists(item => { return item == chNo; }))
                {
                    if (cnSameTime == null)
                    {
                        // The first valid row receives the freshly built range and keeps its
                        // current channel.
                        paramBase.SetRange(dictionary);
                    }
                    else
                    {
                        if (cnSameTime.CollectionRange != null)
                        {
                            paramBase.SetRange(cnSameTime.CollectionRange.Values);
                        }
                        // Later valid rows copy the first row's range, and their current channel
                        // is written back through SetRamValue.
                        paramBase.SetRamValue(chNo.ToString());
                    }
                }
                else
                {
                    // An invalid row is removed directly from RowParams when there are fewer valid
                    // channels than rows. For example, 3 channels and 4 rows cause a removal.
                    // Otherwise the row is given an unused channel.
                    if (referChNo.Count < x.Table.RowParams.Count)
                    {
                        x.Table.RowParams.RemoveAt(i);
                        paramBase = null;
                    }
                    else
                    {
                        // Except keeps referChNo's ascending order, so the lowest channel not held
                        // by any row is chosen. For example, with channels {1,2,3} and rows 1, 3,
                        // 9, row 9 becomes 2.
                        var c = referChNo.Except(x1.SelectMany(s => s.GetParamList().Where(param => param.Id == relation.PassivityBlockCollection.FirstOrDefault().ParamId).Select(u => Convert.ToInt32(u.Value))));
                        // If every valid channel is already in use, the invalid value is left in
                        // place.
                        if (c.Any())
                        {
                            paramBase.SetRange(dictionary);
                            paramBase.SetRamValue(c.FirstOrDefault().ToString());
                        }
                    }
                }
                if (cnSameTime == null)
                {
                    // After a removal paramBase is null, so cnSameTime stays unset and the next
                    // row visited takes its place.
                    cnSameTime = paramBase;
                }
            }
        }

        /// <summary>
        /// 普通跳频,根据RxTx最小频点,最大频点交集影响TxChannel,RxChannel范围
        /// </summary>
        /// <param name="initiativeParamBases"></param>
        /// <param name="passivityParamBases"></param>
        /// <param name="relation"></param>
        /// <param name="args"></param>
        /// <param name="template"></param>
        /// <returns></returns>
        private ICollection<ParamBase> ApplyRxTxBaseFreqRange(
            ICollection<ParamBase> initiativeParamBases,
            ICollection<ParamBase> passivityParamBases,
            ComplexLink relation,
            BaseSourceArgs args,
            TemplateBase template = null)
        {
            // Uses the same input guards and parameter lookups as AppliedPassivityParamRule, then
            // computes the Tx/Rx channel intersection on its own.
            if (initiativeParamBases == null
                   || passivityParamBases == null
                   || relation == null
                   || template == null
                   || !initiativeParamBases.Any()
                   || !passivityParamBases.Any())
            {
                return null;
            }

            //得到匹配规则
            //***得到主动方信道间隔的参数
            ParamBase channelSpaceParam = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => 3 == x.Index).ParamId);
            //***得到主动方Rx基准频率的参数
            ParamBase rxBaseFreq = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => 0 == x.Index).ParamId);

            //***得到主动方Tx基准频率的参数
            ParamBase txBaseFreq = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => 1 == x.Index).ParamId);
            //***得到主动方信道偏移的参数
            int channelOffset = Convert.ToInt32(initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => 2 == x.Index).ParamId).Value);

            // Same conversion as the caller: the UI spacing times 1000, rounded to an int.
            int channelSpace = Convert.ToInt32(Convert.ToDouble(channelSpaceParam.GetUnChenkUIValue(channelSpaceParam.Value), NumberExtension.Culture) * 1000d);
            Convert.ToInt32(rxBaseFreq.Value);
            Convert.ToInt32(txBaseFreq.Value);

            //用于获取频段
            string rangeTx;
            string rangeRx;
            bool isContainFreq;
            isContainFreq = GetFreqRange(template.ModelNumber, out rangeTx, out rangeRx);
            if (!isContainFreq)
            {
                return null;
            }

            List<int> upchNoList;
            List<int> downchNoList;

            upchNoList = GetValidReferChNo(txBaseFreq, rangeTx, channelOffset, channelSpace).ToList();
            downchNoList = GetValidReferChNo(rxBaseFreq, rangeRx, channelOffset, channelSpace).ToList();

            //参照频点可选频率交集
            var t_UpDownRange = downchNoList.Intersect(upchNoList);


            //跳频区间改变，改变主动方的值范围
            var changArgs = args as ValueChangedArgs;
            // For a value change on a known parameter, an empty intersection writes
            // changArgs.ChangedValue into the initiative parameter with the same Id.
            if (changArgs != null && changArgs.CurrentParamBase != null)
            {

                if (!t_UpDownRange.Any())
                {
                    var paramBase = initiativeParamBases.FirstOrDefault(u => u.Id == changArgs.CurrentParamBase.Id);
                    paramBase.SetRamValue(changArgs.ChangedValue);
                }


            }
            else if (!t_UpDownRange.Any())
            {
                // For any other source, including null args, an empty intersection resets both
                // base frequencies to their DefaultValue.
                rxBaseFreq.SetRamValue(rxBaseFreq.DefaultValue);
                txBaseFreq.SetRamValue(txBaseFreq.DefaultValue);

            }

            // The full initiative collection is returned whether or not anything changed, and the
            // caller appends all of it.
            return initiativeParamBases;
        }

        /// <summary>
        /// 指定的起始频点用信道位置判断，是否在当前范围内，在范围内的话RederChikeNo可用
        /// </summary>
        /// <param name="freqBase"></param>
        /// <param name="channelOffset"></param>
        /// <param name="channelSpace"></param>
        /// <param name="minFreq"></param>
        /// <param name="maxFreq"></param>
        /// <param name="referChNo"></param>
        /// <returns></returns>
        private bool IsContainReferChNo(ParamBase freqBase, int channelOffset, int channelSpace, int minFreq, int maxFreq, ref IEnumerable<int> referChNo)
        {
            //起始参照频点
            int freq = Convert.ToInt32(freqBase.Value);
            //合法信道位置
            List<int> validChNo = GetValidChannelNo(minFreq, maxFreq, channelOffset, channelSpace, freq);
            // On an empty result the method returns false and leaves referChNo as it was passed
            // in. GetValidReferChNo passes an empty list, so nothing is added.
            if (0 >= validChNo.Count)
            {
                return false;
            }
            // The caller's sequence is replaced with the computed list of channel numbers.
            referChNo = validChNo;
            return true;
        }
        /// <summary>
        /// 传入要是用的频段的时候做的位置转换合法性的判断位置处理
        /// </summary>
        /// <param name="freqBase"></param>
        /// <param name="frequenceValue"></param>
        /// <param name="channelOffset"></param>
        /// <param name="channelSpace"></param>
        /// <returns></returns>
        private IEnumerable<int> GetValidReferChNo(ParamBase freqBase, string frequenceValue, int channelOffset, int channelSpace)
        {
            List<int> referChNoValue1 = new List<int>();
            // Each '|'-separated band is parsed on its own, and bands that fail to parse are
            // skipped. Results are concatenated in band order without sorting or removing
            // duplicates.
            List<string> frequenceValues = frequenceValue.Split('|').ToList();

            foreach (string item in frequenceValues)
            {
                int minFreq = 0;
                int maxFreq = 0;
                bool isContainFreq = GetFreqRange(item, out minFreq, out maxFreq);
                if (isContainFreq)
                {
                    IEnumerable<int> refer = new List<int>();
                    IsContainReferChNo(freqBase, channelOffset, channelSpace, minFreq, maxFreq, ref refer);
                    referChNoValue1.AddRange(refer);
                }
            }
            return referChNoValue1;
        }

        /// <summary>
        /// 设置波段范围
        /// </summary>
        /// <param name="passivityParam">参数</param>
        /// <param name="modifyMinFreq">最小波段</param>
        /// <param name="modifyMaxFreq">最大波段</param>
        private void SetFreqParamBase(ParamBase passivityParam, int modifyMinFreq, int modifyMaxFreq)
        {
            // Builds a range string with RAM limits in integer units and UI limits divided by
            // 1,000,000 and formatted with up to six decimals. For example, 400000000 shows as 400
            // in the UI part.
            string resultFreqRangeRxTx = string.Format("RAM:[{0},{1}],UI:[{2:###.######}, {3:###.######}], Step:5", modifyMinFreq, modifyMaxFreq, modifyMinFreq / 1000000.0f, modifyMaxFreq / 1000000.0f);
            passivityParam.SetRange(new List<string> { resultFreqRangeRxTx }, true);
            passivityParam.ReSetRange();
            // After the range is reset, the current value is clamped into it: below the minimum it
            // becomes the minimum, and above the maximum it becomes the maximum.
            if (Convert.ToInt32(passivityParam.Value) < modifyMinFreq)
            {
                passivityParam.Value = modifyMinFreq.ToString();
            }
            if (Convert.ToInt32(passivityParam.Value) > modifyMaxFreq)
            {
                passivityParam.Value = modifyMaxFreq.ToString();
            }
        }

        /// <summary>
        /// 通过productCode获取FreqRangeRange
        /// </summary>
        /// <param name="modelNumber"></param>
        /// <param name="freqTx"></param>
        /// <param name="freqRx"></param>
        /// <returns></returns>
        private bool GetFreqRange(string modelNumber, out string freqTx, out string freqRx)
        {
            // Model numbers shorter than 7 characters fail without a database call, and both
            // outputs are set to empty strings.
            if (7 > modelNumber.Length)
            {
                freqTx = freqRx = string.Empty;
                return false;
            }
            string freqci = DBDataService.GetDataService().GetModelNumber_NbFrequency(modelNumber);
            if (freqci.Length < 7)
            {
                freqTx = freqRx = string.Empty;
                return false;
            }
            // Spaces are stripped and the string is split on ';'. Split always yields at least one
            // element, so freqs[0] exists.
            var freqs = freqci.Replace(" ", "").Split(';').ToList();
            if (freqs.Count <= 1)
            {
                // A single entry is used unchanged for both Tx and Rx.
                freqTx = freqRx = freqs[0];
                return true;
            }

            // With two or more entries the first is Tx and the second is Rx, each with its first
            // three characters dropped. Any later entries are ignored.
            freqTx = freqs[0].Substring(3);
            freqRx = freqs[1].Substring(3);
            return true;
        }


        /// <summary>
        /// 解析频段的最小、最大频率
        /// </summary>
        /// <param name="frequence"></param>
        /// <param name="minFreq"></param>
        /// <param name="maxFreq"></param>
        /// <returns></returns>
        private bool GetFreqRange(string frequence, out int minFreq, out int maxFreq)
        {
            // Characters 0–2 give the minimum and characters 4–6 give the maximum, each multiplied
            // by 1,000,000. For example, "400-470" gives 400000000 and 470000000, which fit in an
            // int.
            minFreq = maxFreq = 0;
            if (string.IsNullOrWhiteSpace(frequence))
            {
                return false;
            }

            // A string that is too short or not numeric throws inside the try block. The catch
            // returns false with both limits set to 0.
            try
            {
                minFreq = Convert.ToInt32(frequence.Substring(0, 3)) * 1000000;
                maxFreq = Convert.ToInt32(frequence.Substring(4, 3)) * 1000000;
                return true;
            }
            catch (Exception)
            {
                minFreq = 0;
                maxFreq = 0;
                return false;
            }
        }

        /// <summary>
        /// 通过设备Type设备一个RPlayAreaType
        /// </summary>
        /// <param name="modelNumber"></param>
        /// <param name="minFreq"></param>
        /// <param name="maxFreq"></param>
        /// <returns></returns>
        [Obsolete("请使用新的数据表基础信息")]
        private bool GetFreqRangxe(string modelNumber, out int minFreq, out int maxFreq)
        {
            // This variant is marked Obsolete. It reads the whole database string as one band
            // without splitting on ';', using the same character positions as the string overload.
            minFreq = maxFreq = 0;
            if (7 > modelNumber.Length)
            {
                return false;
            }
            string freqci = DBDataService.GetDataService().GetModelNumber_NbFrequency(modelNumber);
            if (freqci.Length < 7)
            {
                return false;
            }
            freqci = freqci.Replace(" ", "");
            minFreq = Convert.ToInt32(freqci.Substring(0, 3)) * 1000000;
            maxFreq = Convert.ToInt32(freqci.Substring(4, 3)) * 1000000;
            return true;
        }
        /// <summary>
        /// 传入最大最小范围，计算有效的channelNo
        /// </summary>
        /// <param name="minFreq"></param>
        /// <param name="maxFreq"></param>
        /// <param name="chOffset"></param>
        /// <param name="chSpace"></param>
        /// <param name="baseFreq"></param>
        /// <returns></returns>
        private List<int> GetValidChannelNo(int minFreq, int maxFreq, int chOffset, int chSpace, int baseFreq)
        {
            // Channel i has frequency base + space * (i - offset). For example, base 400000000,
            // space 12500, offset 0 and a band of 400–401 MHz give channels 1 to 80, and the loop
            // stops at 81. If the spacing is zero or negative the loop never breaks early and runs
            // to 4094.
            List<int> result = new List<int>();
            for (int i = 1; i <= 4094; i++)
            {
                if (minFreq <= (baseFreq + (chSpace * (i - chOffset)))
                    && (baseFreq + (chSpace * (i - chOffset))) <= maxFreq)
                {
                    result.Add(i);
                }
                if (baseFreq + (chSpace * (i - chOffset)) > maxFreq)
                {
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// 得到两个范围的交集
        /// </summary>
        /// <param name="range1"></param>
        /// <param name="range2"></param>
        /// <returns></returns>
        private List<int> TwoRangeHasIntersection(List<int> range1, List<int> range2)
        {
            // A null or empty input returns null rather than an empty list.
            if (range1 == null || range2 == null)
            {
                return null;
            }
            if (range1.Count == 0 || range2.Count == 0)
            {
                return null;
            }
            List<int> resultRange = new List<int>();

            // Keeps the items of range1 that also occur in range2, in range1's order. Duplicates
            // within range1 are kept.
            foreach (int item in range1)
            {
                if (range2.FindIndex(delegate(int x) { return x == item; }) >= 0)
                {
                    resultRange.Add(item);
                }
            }
            return resultRange;
        }
    }
}
