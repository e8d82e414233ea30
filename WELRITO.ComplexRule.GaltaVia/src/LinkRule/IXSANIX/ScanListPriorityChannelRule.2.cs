/*
 * Keeps the two scan priority channel choices of each scan list consistent with the scan channels
 * that list contains, when a row changes in the open wave list table. AppliedPassivityParamRule
 * walks each table parameter of the block bound to passivity index 0. It seeds two option
 * dictionaries with a None entry under key "0" and a current channel entry under key "65535", and
 * lets SetPriorityRange append one numbered option per usable scan row, taking fresh text from the
 * edited row when that row is the one referenced. The flag SetPriorityRange returns decides
 * whether the stored priority values are remapped by their shown text or checked by key. Each
 * priority's resulting key is then pruned from the other's options before both dictionaries are
 * installed as the parameters' ranges.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using CommonBase.BaseDefine;
using DotNet.Language;

namespace WELRITO.ComplexRule.LinkRule.IXSANIX
{
    /// <summary>
    /// 扫描波道优先级逻辑类（涉及到四个参数：扫描波道数量参数、波道空选参数、扫描波道优先级1参数、扫描波道优先级2参数）
    /// </summary>
    public class ScanListPriorityChannelRule : ComlpexRuleBase
    {
        private const string DigitalChannel = "0";
        private const string AnalogChannel = "1";


        /// <summary>
        /// 获取联动类型
        /// </summary>
        /// <returns></returns>
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.OpenWaveLink;
        }

        /// <summary>
        /// 获取规则名称
        /// </summary>
        /// <returns></returns>
        public override int GetLinkType()
        {
            // Constant link type id returned on every call.
            return 2032;
        }

        /// <summary>
        /// 主动--被动
        /// </summary>
        /// <param name="initiativeParamBases">主动参数</param>
        /// <param name="passivityParamBases">被动参数</param>
        /// <param name="relation">当前联动</param>
        /// <param name="args"></param>
        /// <param name="template"></param>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // Any missing input, including the template, ends the rule with null and touches no
            // parameter; the template is required because every block lookup below resolves
            // against it.
            if (initiativeParamBases == null || passivityParamBases == null || relation == null || template == null)
            {
                return null;
            }
            // Only changes raised from the IXSANIX open wave list table are handled; any other
            // source, or no args, leaves the priorities as they are.
            if (args == null || args.Source != UpdateSource.IXSANIXOpenWaveListTable)
            {
                return null;
            }

            //扫描波道数量参数
            PassivityParam tablecountParam = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0);
            // The block of the passivity parameter at index 0 holds a 2D table; each of its
            // TableParams is one scan list whose two priority ranges are rebuilt on their own in
            // the loop below.
            BlockData tablecountBlockData = BlockDataFactory.Instance.FindBlockData(tablecountParam.BlockId, template, false);
            List<TableParam> tablecountAttachTableParams = tablecountBlockData.Table2D.TableParams.ToList();

            //波道空选字符串
            string none = LanguagePackage.FindKey("None");

            //当前通道
            string currentChannel = LanguagePackage.FindKey("CurrentChanel");

            #region 获取原始值

            // RowChangedArgs carries the changed block id and row that SetPriorityRange uses to
            // substitute fresh option text; for any other args type this is null.
            RowChangedArgs rowChangedArgs = args as RowChangedArgs;

            if (tablecountAttachTableParams != null)
            {
                foreach (TableParam tableParam in tablecountAttachTableParams)
                {
                    //用于保存可以设置的扫描波道优先级的范围
                    Dictionary<string, string> PriorityChannel1dic = new Dictionary<string, string>();
                    Dictionary<string, string> PriorityChannel2dic = new Dictionary<string, string>();

                    // Key "0" (None) and key "65535" (current channel) are fixed options in both
                    // ranges; scan rows are appended under keys counting up from "1", so they
                    // never collide with "0".
                    PriorityChannel1dic.Add("0", none);
                    PriorityChannel2dic.Add("0", none);
                    PriorityChannel1dic.Add("65535", currentChannel);
                    PriorityChannel2dic.Add("65535", currentChannel);

                    //扫描波道优先级1
                    ParamBase Pri1Param = tableParam.AttachedData.FirstOrDefault(x => x.Id == relation.PassivityParamCollection.FirstOrDefault(u => u.Index == 2).ParamId);
                    //扫描波道优先级的UI值
                    string Pri1Ui = Pri1Param.UiValue;

                    //扫描波道优先级2
                    ParamBase Pri2Param = tableParam.AttachedData.FirstOrDefault(x => x.Id == relation.PassivityParamCollection.FirstOrDefault(u => u.Index == 3).ParamId);

                    //扫描波道优先级的UI值
                    string Pri2Ui = Pri2Param.UiValue;

                    //保存扫描波道优先级范围的字典
                    bool isInitializationVirtualPara = SetPriorityRange(tableParam, PriorityChannel1dic, PriorityChannel2dic, rowChangedArgs, relation, template);

                    #endregion

                    #region //扫描波道优先级1与扫描波道优先级2逻辑

                    //如果当前值不等于0
                    if (!Pri1Param.Value.Equals("0"))
                    {
                        //扫描波道优先级1的值不在扫描波道优先级2的选择范围中
                        if (!PriorityChannel2dic.ContainsValue(Pri1Ui) && isInitializationVirtualPara != false)
                        {
                            // When the text is not found, FirstOrDefault gives a null key, so
                            // priority 2's value falls back to None here.
                            Pri1Param.Value = "0";

                            // Priority 1 is cleared because its previously shown text is no longer
                            // offered to priority 2; priority 2 is then re-keyed by its text.
                            // Pri2Ui was read before SetPriorityRange ran, so it is the text under
                            // the old numbering, and an excluded row shifts the keys of every row
                            // after it.
                            var PreChannel1KeyValue = PriorityChannel2dic.FirstOrDefault(x => x.Value.Equals(Pri2Ui));
                            //原始值键值
                            string Pri2Key = PreChannel1KeyValue.Key;
                            Pri2Param.Value = Pri2Key ?? "0";
                        }
                        //扫描波道优先级1的值在扫描波道优先级2的选择范围中
                        else if (PriorityChannel2dic.ContainsValue(Pri1Ui) && isInitializationVirtualPara != false)
                        {
                            //得到原始值为扫描波道优先级1的值对应的键值
                            var PriKeyValue = PriorityChannel1dic.FirstOrDefault(x => x.Value.Equals(Pri1Ui));
                            //原始值键值
                            string Pri1Key = PriKeyValue.Key;
                            // Both ranges hold identical entries at this point because
                            // SetPriorityRange fills them together, so the lookup yields the new
                            // key for the same text; e.g. if text X had key "3" and an earlier row
                            // was excluded, X now has key "2" and priority 1 becomes "2".
                            Pri1Param.Value = Pri1Key;
                            //扫描波道优先级2范围中删除
                            PriorityChannel2dic.Remove(Pri1Key);
                        }
                        //否则（找不到原始值过滤的键值）
                        else if (!isInitializationVirtualPara)
                        {
                            // With no excluded row the numbering is unchanged, so the stored key
                            // is trusted: removing it from priority 2's range both hides that
                            // channel there and shows it still exists; if the key is gone,
                            // priority 1 falls back to None.
                            if (!PriorityChannel2dic.Remove(Pri1Param.Value))
                            {
                                Pri1Param.Value = "0";
                            }
                        }
                    }

                    //如果当前值不为0
                    if (!Pri2Param.Value.Equals("0"))
                    {
                        //如果扫描波道优先级2的值不在扫描波道优先级1的选择范围中
                        if (!PriorityChannel1dic.ContainsValue(Pri2Ui) && isInitializationVirtualPara != false)
                        {
                            // Mirror of the priority 1 block with the roles swapped; priority 1's
                            // range has not been pruned by the block above, so its re-keying here
                            // sees every option.
                            Pri2Param.Value = "0";

                            var PreChannel2KeyValue = PriorityChannel1dic.FirstOrDefault(x => x.Value.Equals(Pri1Ui));
                            //原始值键值
                            string Pri1Key = PreChannel2KeyValue.Key;
                            Pri1Param.Value = Pri1Key ?? "0";
                        }
                        else if (PriorityChannel1dic.ContainsValue(Pri2Ui) && isInitializationVirtualPara != false)
                        {
                            //得到原始值为扫描波道优先级2的值对应的键值
                            var PriKeyValue = PriorityChannel2dic.FirstOrDefault(x => x.Value.Equals(Pri2Ui));
                            //原始值键值
                            string Pri2Key = PriKeyValue.Key;
                            // The key chosen for priority 2 is removed from priority 1's range so
                            // the same channel is not offered there.
                            Pri2Param.Value = Pri2Key;
                            //扫描波道优先级1范围中删除
                            PriorityChannel1dic.Remove(Pri2Key);
                        }
                        else if (!isInitializationVirtualPara)
                        {
                            // Same key check as for priority 1: a key missing from priority 1's
                            // range means that channel is no longer listed, so priority 2 becomes
                            // None.
                            if (!PriorityChannel1dic.Remove(Pri2Param.Value))
                            {
                                Pri2Param.Value = "0";
                            }
                        }
                    }

                    #endregion

                    //设置范围
                    Pri1Param.SetRange(PriorityChannel1dic, true);
                    // Ranges are applied only after both blocks ran, since the second block can
                    // still change priority 1's value and prune its range.
                    Pri2Param.SetRange(PriorityChannel2dic, true);
                }
            }
            // Priorities are changed in place on the attached parameters of each scan list, so
            // every path returns null.
            return null;
        }

        /// <summary>
        /// 设置扫描波道优先级的选择范围
        /// </summary>
        /// <param name="table">table参数</param>
        /// <param name="PriorityChannel1dic">保存扫描波道优先级1范围的字典</param>
        /// <param name="PriorityChannel2dic">保存扫描波道优先级2范围的字典</param>
        /// <param name="valueArgs">事件参数</param>
        /// <param name="relation">联动关系</param>
        /// <param name="template">模板类型</param>
        private bool SetPriorityRange(TableParam table, Dictionary<string, string> PriorityChannel1dic, Dictionary<string, string> PriorityChannel2dic, RowChangedArgs valueArgs, ComplexLink relation, TemplateBase template)
        {
            // Set to true once a scan row is left out of the ranges; the caller then matches
            // priorities by shown text instead of by key.
            bool initiateParam = false; //获取修改的事件特定参数是否初始化

            // Option key for the next usable scan row; it advances only for rows that are added,
            // so keys stay consecutive. E.g. rows pointing at channels 4, 65535 and 7 produce keys
            // "1" and "2".
            int count = 1;

            //扫描波道
            PassivityParam Pri1Param = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0);
            //扫描波道类型
            PassivityParam Pri2Param = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 1);

            // Pri1Param and Pri2Param here are the passivity descriptors at index 0 and 1, used to
            // read each row's scan channel and scan channel type, not the caller's priority
            // parameters.
            List<RowItemParam> PriorityChannelTableRowParamList = table.RowParams.ToList();

            //波道类型参数
            InitiativeParam channelType = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 4);

            //波道数据表
            InitiativeParam channelTableBlockParam = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0);
            //获取波道数据表
            BlockData channelTable = BlockDataFactory.Instance.FindBlockData(channelTableBlockParam.BlockId, template, false);
            // Rows of the channel table; a scan channel value n refers to row n-1 in this list.
            List<RowItemParam> channelTableRowParamList = channelTable.Table.RowParams.ToList();

            //扫描波道类型为1时对应的数据表
            InitiativeParam PriorityChannelTableBlockParam = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2);
            //获取该数据表
            BlockData PriorityChannelTable = BlockDataFactory.Instance.FindBlockData(PriorityChannelTableBlockParam.BlockId, template, false);
            // Rows of the table used by scan rows of type "1"; their 1-based positions are
            // compared with scan channel values the same way.
            List<RowItemParam> PriorityChannelTableRows = PriorityChannelTable.Table.RowParams.ToList();

            //循环当前的几行数据
            foreach (RowItemParam row in PriorityChannelTableRowParamList)
            {
                //根据用户选择的扫描表项的数量获得扫描波道参数
                string currentScanChannel = row.GetVirtualParamList().FirstOrDefault().Value;

                // The row's first virtual parameter supplies the option text; a row without that
                // text adds no option and consumes no key.
                if (currentScanChannel != null)
                {
                    // Pri2Param1 holds the row's type: "0" points into the channel table, "1" into
                    // the table at initiative index 2. A scan channel of "65535" adds nothing
                    // below because the caller already seeds that option.
                    ParamBase currentScanChanParameterParam = row.GetParamByParamId(Pri1Param.ParamId);
                    ParamBase Pri2Param1 = row.GetParamByParamId(Pri2Param.ParamId);

                    //扫描波道不为当前通道时，初始化当前可选择优先级
                    if (!currentScanChanParameterParam.Value.Equals("65535"))
                    {
                        //波道数据表改变，且该行扫描波道类型为0、对应波道的类型为1时，不加入选择范围
                        if (!(valueArgs.GetBlockId() == channelTableBlockParam.BlockId && Pri2Param1.Value.Equals("0") && channelTableRowParamList[int.Parse(currentScanChanParameterParam.Value) - 1].GetParamByParamId(channelType.ParamId).Value.Equals("1")))
                        {
                                //优先级1和优先级2的选择范围都加入该扫描波道
                                PriorityChannel1dic.Add(count.ToString(), currentScanChannel);
                                // A row is excluded only while the channel table itself is edited,
                                // the row has type "0" and the referenced channel's type is "1";
                                // short-circuit && means the scan channel is parsed as a row
                                // number only after the first two checks pass. Otherwise the
                                // option is added with the row's current text and may be
                                // overwritten below.
                                PriorityChannel2dic.Add(count.ToString(), currentScanChannel);
                                if (Pri2Param1.Value.Equals("0"))
                                {
                                    //判断是否为当前表格的值改变
                                    if (valueArgs.GetBlockId() != channelTableBlockParam.BlockId)
                                    {
                                        // An edit in another block cannot change this channel's
                                        // text, so the option just added is kept.
                                        count++;
                                        continue;
                                    }
                                    else
                                    {
                                        //当前改变行的对应参数
                                        ParamBase channelSpecParam = valueArgs.CurrentRow.GetParamByParamId(channelTableBlockParam.ParamId);

                                        //判断是否为修改的在参数
                                        int index = (channelTableRowParamList.IndexOf(valueArgs.CurrentRow) + 1);
                                        // Position of the edited row in the channel table, 1-based
                                        // to match scan channel values; e.g. editing the third
                                        // channel row gives 3, which only a scan channel of "3"
                                        // matches.
                                        if (!(currentScanChanParameterParam.Value.Equals(index.ToString())))
                                        {
                                            count++;
                                            continue;
                                        }

                                        // 说明当前行改变且影响到了该扫描波道
                                        else
                                        {
                                            // The option under the same key is overwritten in both
                                            // ranges with the edited row's value for the channel
                                            // table's ParamId, so the option reflects this edit.
                                            PriorityChannel1dic[count.ToString()] = channelSpecParam.Value;
                                            PriorityChannel2dic[count.ToString()] = channelSpecParam.Value;
                                        }
                                    }
                                }
                                else if (Pri2Param1.Value.Equals("1"))
                                {
                                    // Type "1" rows follow the same pattern against the table at
                                    // initiative index 2.
                                    if (valueArgs.GetBlockId() != PriorityChannelTableBlockParam.BlockId)
                                    {
                                        count++;
                                        continue;
                                    }
                                    else
                                    {

                                        ParamBase Pri2ParamThird = valueArgs.CurrentRow.GetParamByParamId(PriorityChannelTableBlockParam.ParamId);

                                        //判断是否为修改的在参数
                                        int index = (PriorityChannelTableRows.IndexOf(valueArgs.CurrentRow) + 1);
                                        if (!(currentScanChanParameterParam.Value.Equals(index.ToString())))
                                        {
                                            count++;
                                            continue;
                                        }
                                        else
                                        {
                                            // Same key as the option just added, so its text is
                                            // replaced rather than a second entry created.
                                            PriorityChannel1dic[count.ToString()] = Pri2ParamThird.Value;
                                            PriorityChannel2dic[count.ToString()] = Pri2ParamThird.Value;
                                        }
                                    }
                                }
                                // Reached after an overwrite, or for a type other than "0" and
                                // "1", whose option keeps its text.
                                count++;
                        }
                        else
                        {
                            // Excluded row: no option is added and count does not advance, so
                            // every later row gets a key one lower than it would otherwise.
                            initiateParam = true;                            
                        }
                    }
                }
            }
            // True when at least one row was excluded during this call.
            return initiateParam;
        }
    }
}
