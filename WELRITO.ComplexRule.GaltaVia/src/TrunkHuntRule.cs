/*
 * Keeps a trunk-hunt table's channel column, and two linked channel parameters, in line with the
 * frequency bands allowed for the template's model number, for the CPS product.
 * AppliedPassivityParamRule finds the linked parameters by their configured index and gets the
 * model's Tx and Rx band strings through GetFreqRange. It turns each band into channel numbers
 * with GetValidReferChNo and GetValidChannelNo, and keeps only the channels valid in both bands;
 * those become the choice list for the table's channel column. The update source then decides the
 * rest: a database change runs UpdateBaseFrequency over the whole table, added rows run
 * AddControlChannel on the new rows, and template loads return before the table is touched. When
 * the relation's mode is 0, ApplyRxTxBaseFreqRange runs first and may put the base values back.
 */
using System;
using System.Collections.Generic;
using System.Linq;


using WELRITO.Data;
using WELRITO.Config;
using CommonBase.BaseDefine;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using DBService.Services;
using DotNet.Language;
using System.Windows;
using System.Windows.Controls;
namespace WELRITO.ComplexRule
{
    /// <summary>
    /// 迁出载波规则
    /// </summary>
    class TrunkHuntRule : ComlpexRuleBase
    {
        /// <summary>
        /// cps程序使用的规则
        /// </summary>
        /// <returns></returns>
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.CPS;
        }

        public override int GetLinkType()
        {
            return 3002;
        }

        /// <summary>
        /// 实现应用主动关联参数的规则
        /// </summary>
        /// <param name="initiativeParamBases">被动关联Txchannel</param>
        /// <param name="passivityParamBases">主动关联FreqTx</param>
        /// <param name="relation">规则关联配置</param>
        /// <param name="args">错误消息</param>
        /// <param name="template">所修改的模版</param>
        /// <returns>被修改的参数</returns>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args,
            TemplateBase template = null)
        {
            // Any missing input or empty collection returns null before any lookup; template
            // defaults to null, but a null template still ends the rule here.
            if (initiativeParamBases == null || passivityParamBases == null || relation == null || template == null || initiativeParamBases.Any() == false || passivityParamBases.Any() == false)
            {
                return null;
            }
            // Initiative parameters are found by the Index of their entry in
            // relation.InitiativeParamCollection, not by position in initiativeParamBases: 0 and 1
            // give the two base values, 2 the value later passed as the channel offset, 3 the step
            // and 4 the hunt-plan selector. The configuration must hold an entry for each index 0
            // to 4, because .ParamId is read straight from each match.
            ParamBase RxFreq = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => 3 == x.Index).ParamId);
            ParamBase ParaSetType = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).ParamId);
            ParamBase TrunkHuntTxCH = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => 1 == x.Index).ParamId);
            int ChannelSpacing = Convert.ToInt32(initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => 2 == x.Index).ParamId).Value);
            InitiativeParam HuntPlanConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 4);//配置文件
            ParamBase HuntPlanPB = initiativeParamBases.FirstOrDefault(x => x.Id == HuntPlanConfig.ParamId);            //下拉框
            // Passivity entries 1 and 2 name the two channel parameters handed to
            // UpdateBaseFrequency; entry 0 names the table block, while the table column is taken
            // from the first entry in the collection.
            ParamBase AdaptiveChannelTx = passivityParamBases.FirstOrDefault(x => x.Id == relation.PassivityBlockCollection.FirstOrDefault(u => u.Index == 1).ParamId);

            ParamBase AdaptiveChannelRx = passivityParamBases.FirstOrDefault(x => x.Id == relation.PassivityBlockCollection.FirstOrDefault(u => u.Index == 2).ParamId);
            // RxTxParams is the list of changed parameters returned to the caller; it starts with
            // these two, and holds null if either lookup finds nothing.
            ICollection<ParamBase> RxTxParams = new List<ParamBase>() { AdaptiveChannelTx, AdaptiveChannelRx };
            //被动关联参数.
            int FreqRxstep = Convert.ToInt32(Convert.ToDouble(RxFreq.GetUnChenkUIValue(RxFreq.Value), NumberExtension.Culture) * 1000);
            int Optional = Convert.ToInt32(ParaSetType.Value);
            int Zero = Convert.ToInt32(TrunkHuntTxCH.Value);
            string FreqTRange = string.Empty;
            string FreqRRange = string.Empty;
            // Both band strings come from the model number; a model number or database entry
            // shorter than 7 characters ends the rule with null.
            if (GetFreqRange(template.ModelNumber, ref FreqTRange, ref FreqRRange) == false)
            {
                return null;
            }
            // With Mode 0 the base values are checked first and may be reset, and every initiative
            // parameter is added to the returned list.
            if (relation.Mode == 0)
            {
                foreach (ParamBase item in ApplyRxTxBaseFreqRange(initiativeParamBases, passivityParamBases, relation, args, template))
                {
                    RxTxParams.Add(item);
                }
            }

            //根据并机型号获得Tx
            List<int> ValidReferChTxNo = GetValidReferChNo(TrunkHuntTxCH, FreqTRange, ChannelSpacing, FreqRxstep).ToList();

            // Channel numbers are built from index 1's value over the Tx band and from index 0's
            // value over the Rx band, and only numbers present in both are kept; Intersect also
            // drops repeats when ranges overlap. With no shared channel the table is left as it
            // is.
            IEnumerable<int> ReferTxChNo = GetValidReferChNo(ParaSetType, FreqRRange, ChannelSpacing, FreqRxstep).Intersect(ValidReferChTxNo);
            if (ReferTxChNo.Any() == false)
            {
                return RxTxParams;
            }
            // Sorted ascending, so dic lists the choices in numeric order and ParamValueRange[0]
            // is the lowest channel, the one a fresh row gets; key and display text are the same
            // number, e.g. channels 3, 1, 2 give entries 1, 2, 3.
            List<int> ParamValueRange = ReferTxChNo.Distinct().ToList();
            ParamValueRange.Sort((m, n) => m.CompareTo(n));
            Dictionary<string, string> dic = new Dictionary<string, string>();
            for (int i = 0; i < ParamValueRange.Count; ++i)
            {
                dic.Add(ParamValueRange[i].ToString(), ParamValueRange[i].ToString());
            }
            // Without the block or its table, null is returned even though Mode 0 may already have
            // reset base values.
            BlockData TrunkHuntTable = BlockDataFactory.Instance.FindBlockData(relation.PassivityBlockCollection.FirstOrDefault(e => e.Index == 0).BlockId, template, false);
            if (TrunkHuntTable == null || TrunkHuntTable.Table == null)
            {
                return null;
            }
            TableParam table = TrunkHuntTable.Table;
            // Without arguments only ranges are refreshed: each row's channel cell and the
            // column's template parameter get dic, while values stay and no row is removed.
            if (args == null)
            {
                for (int i = 0; i < TrunkHuntTable.Table.RowParams.Count; ++i)
                {
                    TrunkHuntTable.Table.RowParams[i].GetParamList()
                            .FirstOrDefault(param => param.Id == relation.PassivityBlockCollection.FirstOrDefault().ParamId)
                            .SetRange(dic, false);
                    TrunkHuntTable.Table.DataTemplate.GetParamByParamId(relation.PassivityBlockCollection.FirstOrDefault().ParamId).SetRange(dic, false);
                }
                return RxTxParams;
            }

            // Template loads return here, so the stored channel values stay exactly as loaded.
            if (args.Source == UpdateSource.LoadTemplate || args.Source == UpdateSource.LoadLocalTemplate)
            {
                return null;
            }
            if (args.Source == UpdateSource.DataBase)//如果是更改主动关联参数
            {
                // A change to the source parameters re-checks every row against the new channel
                // list and rebuilds the choices of the two channel parameters.
                int paramId = relation.PassivityBlockCollection.FirstOrDefault().ParamId;
                UpdateBaseFrequency(template, paramId, ParamValueRange, dic, table, HuntPlanPB, AdaptiveChannelTx, AdaptiveChannelRx);
            }
            else if (args.Source == UpdateSource.AddRow)//如果是增加行
            {
                // paramCounts is the last row's index and colmunIndex the one before it, so
                // AddControlChannel visits the new row and its neighbour; e.g. with 5 rows it
                // visits indexes 4 and 3, and with 1 row only index 0.
                int paramCounts = table.RowParams.Count - 1;
                int colmunIndex = Math.Max(paramCounts - 1, 0);
                AddControlChannel(relation, ParamValueRange, dic, colmunIndex, TrunkHuntTable, paramCounts);
            }
            else if (args.Source == UpdateSource.BatchAddRow)
            {
                int paramCounts = table.RowParams.Count - 1;
                // For a batch the window covers the AddCount new rows plus the row before them,
                // e.g. 10 rows and AddCount 3 give indexes 9 down to 6; if AddCount equals the row
                // count the start clamps to 0. args must be a BatchAddRowArgs here.
                int colmunIndex = Math.Max(paramCounts - (args as BatchAddRowArgs).AddCount, 0);
                AddControlChannel(relation, ParamValueRange, dic, colmunIndex, TrunkHuntTable, paramCounts);
            }
            return RxTxParams;
        }

        /// <summary>
        ///  实现应用被动关联块的规则
        /// </summary>
        /// <param name="initiativeParamBases">被动关联参数</param>
        /// <param name="passivityBlockDatas">主动关联参数</param>
        /// <param name="relation">规则关联配置</param>
        /// <param name="args">错误消息</param>
        /// <param name="template">所修改的模版</param>
        /// <returns>被修改的块</returns>
        protected override ICollection<BlockData> AppliedPassivityBlockRule(ICollection<ParamBase> initiativeParamBases, ICollection<BlockData> passivityBlockDatas, ComplexLink relation, BaseSourceArgs args,
          TemplateBase template = null)
        {
            if (initiativeParamBases == null || passivityBlockDatas == null || relation == null || template == null || initiativeParamBases.Any() == false || passivityBlockDatas.Any() == false)
            {
                return null;
            }
            // Blocks pass through unchanged once the inputs are present; the table itself is
            // edited from AppliedPassivityParamRule.
            return passivityBlockDatas;
        }


        /// <summary>
        /// 更加频率基础值结算关联的被动关联参数
        /// </summary>
        /// <param name="template">关联的模版，用来添加关联被动关联参数</param>
        /// <param name="table">修改的列表</param>
        /// <param name="referChNo">改变参数</param>
        /// <param name="dic">可以范围值</param>
        private void UpdateBaseFrequency(TemplateBase template, int paramId, List<int> referChNo, Dictionary<string, string> dic, TableParam table, ParamBase HuntPlanPB, ParamBase HomeStationChannel1, ParamBase HomeStationChannel2)
        {
            // Both choice lists for the channel parameters start with key 0 shown as the localized
            // None text, so 0 stands for no channel.
            string NoneString = LanguagePackage.FindKey("None");
            List<string> UsedTxFreqlist = new List<string>();
            List<string> UsedRxFreqlist = new List<string>();
            Dictionary<string, string> TxDic = new Dictionary<string, string>();
            Dictionary<string, string> RxDic = new Dictionary<string, string>();
            TxDic.Add("0", NoneString);
            RxDic.Add("0", NoneString);
            // Each row whose channel is not in referChNo goes to the link service as a
            // DeleteRowArgs instead of being removed here; walking from the last row down keeps
            // the indexes still to visit valid if a row is taken out.
            for (int i = table.RowParams.Count - 1; i >= 0; --i)
            {
                var param = table.RowParams[i].GetParamList().FirstOrDefault(e => e.Id == paramId);
                int paramZeroIndex = Convert.ToInt32(param.Value);
                if (referChNo.Exists(item => item == paramZeroIndex) == false)
                {
                    DeleteRowArgs delegmentArgs = new DeleteRowArgs(i, table.RowParams[i], table);
                    ComplexLinkService.Instance.TryAppliedLink(template, delegmentArgs);
                }
            }
            table.DataTemplate.GetParamByParamId(paramId).SetRange(dic, false);
            // If no row is left, one empty row is added with the lowest valid channel; referChNo
            // has at least one item here, since the caller returns early when no channel is
            // shared.
            if (table.RowParams.Any() == false)
            {
                table.AddEmptyRow();
                var Param = table.RowParams.FirstOrDefault().GetParamList().FirstOrDefault(param => param.Id == paramId);
                Param.SetRange(dic, false);
                Param.SetRamValue(referChNo[0].ToString(), false);
                // 更改Channel移动值
                int virtualGetBlockDataByTableId = 826;
                TableParam virtualOffsetTable = BlockDataFactory.Instance.FindBlockData(virtualGetBlockDataByTableId, template, false).Table2D.TableParams.FirstOrDefault();
                ComplexLinkService.Instance.TryAppliedLink(template, new UpdateVirtualArgs(virtualOffsetTable));
            }
            else
            {
                // If DefaultParam's range is still null after SetRange, later differing rows keep
                // their old range.
                ParamBase DefaultParam = null;
                for (int i = table.RowParams.Count - 1; i >= 0; --i)
                {
                    var param = table.RowParams[i].GetParamList().FirstOrDefault(e => e.Id == paramId);
                    // The range entries are compared, so a row whose range holds the same channels
                    // is left alone. The first other row from the end gets dic, and the rest copy
                    // its range.
                    if (param.CollectionRange == null || !param.CollectionRange.Values.Keys.SequenceEqual(dic.Keys))
                    {
                        if (DefaultParam == null)
                        {
                            param.SetRange(dic, false);
                            DefaultParam = param;
                        }
                        else if (DefaultParam.CollectionRange != null)
                        {
                            param.SetRange(DefaultParam.CollectionRange.Values, false);
                        }
                    }
                }
            }

            // Hunt plan value 0 with both channel parameters present rebuilds their choices from
            // the channels now in the table; any other plan leaves them as they are.
            if (HuntPlanPB.Value.Equals("0") == true && HomeStationChannel1 != null && HomeStationChannel2 != null)
            {
                // Both lists get the same value from each row, so they start identical and differ
                // only by what is removed below.
                foreach (var row in table.RowParams)
                {
                    ParamBase param = row.GetParamByParamId(paramId);
                    UsedTxFreqlist.Add(param.Value);
                    UsedRxFreqlist.Add(param.Value);
                }
                List<string> TxReferChNo = UsedTxFreqlist.Distinct().ToList();
                List<string> RxReferChNo = UsedRxFreqlist.Distinct().ToList();
                // Sorting compares strings, so 10 comes before 2 and 9, e.g. rows 9, 10, 2 give
                // 10, 2, 9 in both lists.
                TxReferChNo.Sort((m, n) => m.CompareTo(n));
                RxReferChNo.Sort((m, n) => m.CompareTo(n));
                // The first parameter's channel is removed from the second parameter's list, so
                // the two cannot hold the same channel; if that channel is no longer in the table,
                // both are set to 0.
                if (HomeStationChannel1.Value.Equals("0") == false)
                {
                    if (RxReferChNo.Remove(HomeStationChannel1.Value) == false)
                    {
                        HomeStationChannel1.Value = "0";
                        HomeStationChannel2.Value = "0";
                    }
                }
                // Likewise the second parameter's channel is removed from the first one's list,
                // and only the second is set to 0 if its channel is gone from the table; after the
                // reset above this check is skipped.
                if (HomeStationChannel2.Value.Equals("0") == false)
                {
                    if (TxReferChNo.Remove(HomeStationChannel2.Value) == false)
                    {
                        HomeStationChannel2.Value = "0";
                    }
                }

                for (int i = 0; i < TxReferChNo.Count; ++i)
                {
                    TxDic.Add(TxReferChNo[i], TxReferChNo[i].ToString());
                }
                for (int i = 0; i < RxReferChNo.Count; ++i)
                {
                    RxDic.Add(RxReferChNo[i], RxReferChNo[i].ToString());
                }
                // The second parameter can be edited only while the first holds a channel other
                // than 0.
                if (HomeStationChannel1.Value.Equals("0") == false)
                {
                    HomeStationChannel2.Enable = true;
                }
                else
                {
                    HomeStationChannel2.Enable = false;
                }
                // Each list holds 0 plus every table channel except the other parameter's pick,
                // e.g. table channels 1, 2, 3 with the first on 2 and the second on 3 give the
                // first 0, 1, 2 and the second 0, 1, 3.
                HomeStationChannel1.SetRange(TxDic, true);
                HomeStationChannel2.SetRange(RxDic, true);
            }
        }



        /// <summary>
        /// 添加RX移动频率
        /// </summary>
        /// <param name="relation">配置文件</param>
        /// <param name="referChNo">可用值</param>
        /// <param name="dic">可用范围</param>
        /// <param name="count">改变的行</param>
        /// <param name="x">block块</param>
        private void AddControlChannel(ComplexLink relation, List<int> referChNo, Dictionary<string, string> dic, int count, BlockData x, int maxCount)
        {
            // paramBase is the first row kept while counting down from maxCount; later rows copy
            // its range so the whole window shares one list.
            ParamBase paramBase = null;
            // Rows run from maxCount down to count, so RemoveAt never shifts a row still to be
            // visited.
            for (int i = maxCount; i >= count; --i)
            {
                ParamBase controlParam = x.Table.RowParams[i].GetParamList().FirstOrDefault(param => param.Id == relation.PassivityBlockCollection.FirstOrDefault().ParamId);
                int chNo = Convert.ToInt32(controlParam.Value);
                // Channels is a deferred query over every row's channel value, so when Except
                // enumerates it, rows removed earlier in the loop no longer count.
                var Channels = x.Table.RowParams.SelectMany(s =>
                s.GetParamList().Where(param => param.Id == relation.PassivityBlockCollection.FirstOrDefault().ParamId).Select(u => Convert.ToInt32(u.Value)));
                // A row already holding a valid channel keeps it: the first such row gets dic,
                // later ones take paramBase's range and have their own value written back.
                if (referChNo.Exists(item => item == chNo))
                {
                    if (paramBase == null)
                    {
                        controlParam.SetRange(dic, false);
                    }
                    else
                    {
                        if (paramBase.CollectionRange != null)
                        {
                            controlParam.SetRange(paramBase.CollectionRange.Values, false);
                        }
                        controlParam.SetRamValue(chNo.ToString(), false);
                    }
                }
                else
                {
                    // An invalid channel removes the row only when there are more rows than valid
                    // channels, e.g. 3 channels and 4 rows; otherwise it moves to the lowest
                    // channel no row uses yet, e.g. rows 1, 2, 7 with channels 1, 2, 3 turn 7 into
                    // 3, and it stays as it is if every channel is taken.
                    if (referChNo.Count < x.Table.RowParams.Count)
                    {
                        x.Table.RowParams.RemoveAt(i);
                        controlParam = null;
                        continue;
                    }

                    IEnumerable<int> referControlChannels = referChNo.Except(Channels);
                    if (referControlChannels.Any())
                    {
                        controlParam.SetRange(dic, false);//范围
                        controlParam.SetRamValue(referControlChannels.FirstOrDefault().ToString(), false);

                    }
                }
                // Set from the first row kept; a removed row never gets here because of the
                // continue above.
                if (paramBase == null)
                {
                    paramBase = controlParam;
                }
            }
        }


        /// <summary>
        /// 应用正反向链路的收发频率联动规则
        /// </summary>
        /// <param name="initiativeParamBases">参数集合</param>
        /// <param name="passivityParamBases">关联的参数集合</param>
        /// <param name="relation">关联配置文件</param>
        /// <param name="args">消息参数</param>
        /// <param name="template">关联的模版</param>
        /// <returns>返回被修改的参数集合</returns>
        private ICollection<ParamBase> ApplyRxTxBaseFreqRange(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args,
            TemplateBase template = null)
        {
            // Repeats the guard and channel calculation of AppliedPassivityParamRule, which calls
            // this only for Mode 0 and only after those same checks have passed.
            if (initiativeParamBases == null || passivityParamBases == null || relation == null || template == null || initiativeParamBases.Any() == false || passivityParamBases.Any() == false)
            {
                return null;
            }
            ParamBase RxFreq = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => 3 == x.Index).ParamId);
            ParamBase ParaSetType = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).ParamId);
            ParamBase TrunkHuntTxCH = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => 1 == x.Index).ParamId);
            int ChannelSpacing = Convert.ToInt32(initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => 2 == x.Index).ParamId).Value);
            int FreqRxstep = Convert.ToInt32(Convert.ToDouble(RxFreq.GetUnChenkUIValue(RxFreq.Value), NumberExtension.Culture) * 1000);
            int Optional = Convert.ToInt32(ParaSetType.Value);
            int Zero = Convert.ToInt32(TrunkHuntTxCH.Value);
            string FreqTRange = string.Empty;
            string FreqRRange = string.Empty;
            if (GetFreqRange(template.ModelNumber, ref FreqTRange, ref FreqRRange) == false)
            {
                return null;
            }
            //根据并机型号获得Tx
            List<int> ValidReferChTxNo = GetValidReferChNo(TrunkHuntTxCH, FreqTRange, ChannelSpacing, FreqRxstep).ToList();

            IEnumerable<int> ReferTxChNo = GetValidReferChNo(ParaSetType, FreqRRange, ChannelSpacing, FreqRxstep).Intersect(ValidReferChTxNo);
            // After a value change with no shared channel, the event's ChangedValue is written
            // into the initiative parameter with the same Id; without such an event, both base
            // values go back to their defaults instead.
            ValueChangedArgs valueArge = args as ValueChangedArgs;
            if (valueArge != null && valueArge.CurrentParamBase != null)
            {
                if (ReferTxChNo.Any() == false)
                {
                    initiativeParamBases.FirstOrDefault(u => u.Id == valueArge.CurrentParamBase.Id).SetRamValue(valueArge.ChangedValue, false);
                }
            }
            else if (ReferTxChNo.Any() == false)
            {
                ParaSetType.SetRamValue(ParaSetType.DefaultValue, false);
                TrunkHuntTxCH.SetRamValue(TrunkHuntTxCH.DefaultValue, false);
            }
            // The whole initiative collection is returned, changed or not, and the caller adds all
            // of it to its result list.
            return initiativeParamBases;
        }

        /// <summary>
        /// 判断参考范围时否包含该信道
        /// </summary>
        /// <param name="freqBase">基础频率</param>
        /// <param name="channelOffset">信道偏移</param>
        /// <param name="channelSpace">信道间隔</param>
        /// <param name="minFreq">频率范围</param>
        /// <param name="maxFreq">频率范围</param>
        /// <param name="referChNo"></param>
        /// <returns></returns>
        private bool IsContainReferChNo(ParamBase freqBase, int channelOffset, int channelSpace, int minFreq, int maxFreq, ref IEnumerable<int> referChNo)
        {
            // The parameter's value is read as the base frequency, an integer in the same unit as
            // minFreq and maxFreq.
            int baseFreq = Convert.ToInt32(freqBase.Value);
            List<int> validRange = GetValidChannelNo(minFreq, maxFreq, channelOffset, channelSpace, baseFreq);
            // An empty result leaves referChNo as passed in and returns false; GetValidReferChNo
            // ignores the flag and appends whatever referChNo then holds.
            if (0 >= validRange.Count)
            {
                return false;
            }
            referChNo = validRange;
            return true;
        }
        /// <summary>
        /// 根据频率范围获取有效信道
        /// </summary>
        /// <param name="freqBase">基础频率</param>
        /// <param name="frequenceValue">频率范围</param>
        /// <param name="channelOffset">信道偏移</param>
        /// <param name="channelSpace">信道间隔</param>
        /// <returns></returns>
        private IEnumerable<int> GetValidReferChNo(ParamBase freqBase, string frequenceValue, int channelOffset, int channelSpace)
        {
            List<int> ValidReferChNo = new List<int>();
            // The band string may hold several ranges separated by |; channels from each range are
            // appended in order, so numbers can repeat when ranges overlap, and a range that fails
            // to parse adds nothing.
            List<string> FreqyenceList = frequenceValue.Split('|').ToList();
            foreach (string item in FreqyenceList)
            {
                int minFreq = 0;
                int maxFreq = 0;
                if (GetFreqRange(item, ref minFreq, ref maxFreq))
                {
                    IEnumerable<int> referChNo = new List<int>();
                    IsContainReferChNo(freqBase, channelOffset, channelSpace, minFreq, maxFreq, ref referChNo);
                    ValidReferChNo.AddRange(referChNo);
                }
            }
            return ValidReferChNo;
        }

        /// <summary>
        /// 修改频率参数的上下限
        /// </summary>
        /// <param name="passivityParam"></param>
        /// <param name="modifyMinFreq"></param>
        /// <param name="modifyMaxFreq"></param>
        private void SetFreqParamBase(ParamBase passivityParam, int modifyMinFreq, int modifyMaxFreq)
        {
            // The range text carries the raw limits and the same limits divided by 1e6 for
            // display, e.g. 400000000 and 470000000 show as 400 and 470, with a step of 5.
            string FreqRange = string.Format("RAM:[{0},{1}],UI:[{2:###.######}, {3:###.######}], Step:5", modifyMinFreq, modifyMaxFreq, modifyMinFreq / 1e6f, modifyMaxFreq / 1e6f);
            passivityParam.SetRange(new List<string>() { FreqRange }, true);
            passivityParam.ReSetRange();

            // After the range is reset, the current value is clamped into the new limits and
            // written back as a plain integer string.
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
        /// 获取某个并机型号设置工作的频率范围
        /// </summary>
        /// <param name="modelNumber"></param>
        /// <param name="freqTx"></param>
        /// <param name="freqRx"></param>
        /// <returns></returns>
        private bool GetFreqRange(string modelNumber, ref string freqTx, ref string freqRx)
        {
            // A model number or database entry shorter than 7 characters gives false and leaves
            // both outputs unchanged.
            if (7 > modelNumber.Length)
            {
                return false;
            }
            string frequence = DBService.Services.DBDataService.GetDataService().GetModelNumber_NbFrequency(modelNumber);//NB_FREQUENCY
            if (frequence.Length < 7)
            {
                return false;
            }
            // Spaces are removed and the entry is split on ;. A single part serves as both Tx and
            // Rx; otherwise the first part without its first three characters is Tx, the second
            // likewise is Rx, and any further parts are ignored.
            List<string> freqList = frequence.Replace(" ", "").Split(';').ToList();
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
        /// 获取某个并机型号设置工作的频率范围
        /// </summary>
        /// <param name="frequence"></param>
        /// <param name="minFreq"></param>
        /// <param name="maxFreq"></param>
        /// <returns></returns>
        private bool GetFreqRange(string frequence, ref int minFreq, ref int maxFreq)
        {
            // Characters 0 to 2 and 4 to 6 are read as whole numbers and multiplied by 1,000,000,
            // so 400-470 gives 400000000 and 470000000, whatever sits at index 3. Short or
            // non-numeric text returns false, and minFreq may already be set when only the max
            // part fails.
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
        /// <summary>
        /// Reads the model's database entry as one range with the same three-digit layout as the
        /// string overload, without splitting on ; or |, and without catching parse errors.
        /// </summary>
        private bool GetFreqRangxe(string modelNumber, ref int minFreq, ref int maxFreq)
        {
            if (7 > modelNumber.Length)
            {
                return false;
            }
            string frequence = DBService.Services.DBDataService.GetDataService().GetModelNumber_NbFrequency(modelNumber);//NB_FREQUENCY
            if (frequence.Length < 7)
            {
                return false;
            }
            frequence = frequence.Replace(" ", "");
            minFreq = Convert.ToInt32(frequence.Substring(0, 3)) * 1000000;
            maxFreq = Convert.ToInt32(frequence.Substring(4, 3)) * 1000000;
            return true;
        }
        /// <summary>
        /// 获取有效的信道范围
        /// </summary>
        /// <param name="minFreq"></param>
        /// <param name="maxFreq"></param>
        /// <param name="chOffset"></param>
        /// <param name="chSpace"></param>
        /// <param name="baseFreq"></param>
        /// <returns></returns>
        private List<int> GetValidChannelNo(int minFreq, int maxFreq, int chOffset, int chSpace, int baseFreq)
        {
            List<int> validrange = new List<int>();
            // Channel i has frequency baseFreq + chSpace * (i - chOffset), checked for i from 1 to
            // 4094, and the loop stops at the first frequency above maxFreq. E.g. base 469950000,
            // space 25000, offset 1 and max 470000000 give channels 1, 2, 3 at 469950000,
            // 469975000 and 470000000, and channel 4 ends the loop. Frequencies below minFreq are
            // skipped without stopping, and the early stop relies on chSpace being positive.
            for (int i = 1; i <= 4094; i++)
            {
                if (minFreq <= (baseFreq + chSpace * (i - chOffset)) && (baseFreq + chSpace * (i - chOffset)) <= maxFreq)
                {
                    validrange.Add(i);
                }
                if ((baseFreq + chSpace * (i - chOffset)) > maxFreq)
                {
                    break;
                }
            }
            return validrange;
        }

        /// <summary>
        /// 判断两个数据是否有相交
        /// </summary>
        /// <param name="range1"></param>
        /// <param name="range2"></param>
        /// <returns>相交返回相交的个数</returns>
        private List<int> TwoRangeHasIntersection(List<int> range1, List<int> range2)
        {
            // Null or empty input returns null rather than an empty list.
            if (range1 == null || range2 == null)
            {
                return null;
            }
            if (range1.Count == 0 || range2.Count == 0)
            {
                return null;
            }
            // The result is the list of range1 items found in range2, not a count, in range1's
            // order and keeping range1's repeats, e.g. [1, 2, 2, 5] and [2, 5] give [2, 2, 5].
            List<int> intersection = new List<int>();
            foreach (int item in range1)
            {
                if (0 <= range2.FindIndex(x => x == item))
                {
                    intersection.Add(item);
                }
            }
            return intersection;
        }




    }

}
