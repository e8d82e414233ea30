using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using WELRITO.ComplexRule.LinkRule;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using CommonBase.BaseDefine;
using DBService;
using DotNet.Utility;

namespace WELRITO.ComplexRule.LinkRule.IXSANIX
{
    /// <summary>
    /// Link rule for IXSANIX products. It keeps each row's voice-list choice within the voice lists
    /// that have a name. It keeps each row's home-channel choice within the channels of the chosen
    /// list, and refreshes both when the tables change.
    /// </summary>
    public class SourceRule_WithoutDefaultValue : ComlpexRuleBase
    {
        /// <summary>
        /// Reports which product type this rule belongs to, alongside the link type returned below.
        /// </summary>
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.IXSANIX_Product;
        }
        public override int GetLinkType()
        {
            return 2055;
        }

        /// <summary>
        /// All changes happen in place, through SetRamValue and SetRange on row parameters reached
        /// via the relation's blocks; the passed collections are not edited. The method returns
        /// null on missing input or on initialization and otherwise returns the passive collection
        /// as given.
        /// </summary>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null || passivityParamBases == null || relation == null || !initiativeParamBases.Any() || !passivityParamBases.Any())
            {
                return null;
            }

            // Block ids that each event's block is compared against: the row table holding the
            // voice-list choice (Index 3) and the block of the per-entry channel reference (Index
            // 0). FirstOrDefault(...).BlockId throws if the relation lacks either slot.
            int VoiceListBlockId = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 3).BlockId;
            int HomeChannelBlockId = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).BlockId;

            // The first initiative entry, whatever its Index, must resolve to a block with a 2D
            // table; otherwise the rule does nothing and returns null.
            BlockData VoiceListBlockData = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault().BlockId, template, false);
            if (VoiceListBlockData == null || VoiceListBlockData.Table2D == null || VoiceListBlockData.Table2D.TableParams == null)
            {
                return null;
            }

            // With no event arguments both ranges are built from scratch. The voice-list pass goes
            // first so the home-channel pass reads already repaired voice-list values.
            if (args == null)//initialize
            {
                UpdateVoiceListParam(initiativeParamBases, relation, template);
                UpdateHomeChannelParam(initiativeParamBases, relation, template);
                return null;
            }
            else//other events
            {
                if (args.Source == UpdateSource.ValueChange)
                {
                    RowValueChangedArgs source = args as RowValueChangedArgs;

                    // Only a change to the voice-list choice itself resets that row's home
                    // channel, because its old position would now point into a different list. The
                    // row comes from the event, and its home-channel slot is passive Index 1.
                    if (source.ParamId == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 3).ParamId)
                    {//VoiceList paramId is changed
                        //set Homechannel default Value
                        ParamBase HomeChannelPb = source.CurrentRow.GetParamByParamId(relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 1).ParamId);
                        HomeChannelPb.SetRamValue(HomeChannelPb.DefaultValue);

                        // The refresh runs after the reset and sets the default again if the
                        // default is not a valid position in the new list.
                        UpdateHomeChannelParam(initiativeParamBases, relation, template);
                    }
                    else if (args.GetBlockId() == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2).BlockId)
                    {//HomeChannel blockId is changed
                        UpdateHomeChannelParam(initiativeParamBases, relation, template);
                    }
                }
                else if (args.Source == UpdateSource.ProductChange)
                {//product change
                    // A product change only revalidates voice-list choices and returns early;
                    // home-channel ranges are left as they were.
                    UpdateVoiceListParam(initiativeParamBases, relation, template);
                    return passivityParamBases;
                }
                else if (args.Source == UpdateSource.CopyTable || args.Source == UpdateSource.PasteCell)
                {//copy or paste action     
                    // A paste into the row table can bring in new voice-list values, so those are
                    // checked first. The home-channel pass then runs for pastes into the row
                    // table, into the list entries or into the channel table.
                    if (args.GetBlockId() == VoiceListBlockId)
                    {
                        UpdateVoiceListParam(initiativeParamBases, relation, template);
                    }
                    if (args.GetBlockId() == VoiceListBlockId || args.GetBlockId() == HomeChannelBlockId || args.GetBlockId() == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2).BlockId)
                    {
                        UpdateHomeChannelParam(initiativeParamBases, relation, template);
                    }
                }
                else if (args.Source == UpdateSource.ImportBlockParam)
                {//import action
                    // An import into the list-entry block refreshes only the voice-list choices.
                    if (args.GetBlockId() == HomeChannelBlockId)
                    {
                        UpdateVoiceListParam(initiativeParamBases, relation, template);
                    }
                }
                else if (args.Source == UpdateSource.AddRow || args.Source == UpdateSource.InsertRow)
                {//adding or inserting new row
                    // Adding a row to any block other than the row block goes through the refresh
                    // that keeps each home channel on the channel it showed.
                    if (args.GetBlockId() != VoiceListBlockId)
                    {//以主动块的主键为主，主动块元素的变化，才会引起被动块值变化
                        Delete_UpdateHomeChannelParam(initiativeParamBases, relation, template);
                    }
                }
                else if (args.Source == UpdateSource.DeleteRow || args.Source == UpdateSource.DeleteRows)
                {//删除表格
                    // Deleting or moving lists shifts the positions that voice-list values refer
                    // to, so this variant follows each row's list by its displayed name.
                    if (args.GetBlockId() == HomeChannelBlockId)
                    {
                        DeleteOrMoveTable_UpdateVoiceListParam(initiativeParamBases, relation, template, args);
                    }
                }
                else if (args.Source == UpdateSource.MoveRow)
                {//平移表格
                    if (args.GetBlockId() == HomeChannelBlockId)
                    {
                        DeleteOrMoveTable_UpdateVoiceListParam(initiativeParamBases, relation, template, args);
                    }
                }
            }

            return passivityParamBases;
        }

        /// <summary>
        /// After lists are deleted or moved, points each row's voice-list value at the new position
        /// of the list name it showed; rows whose name is gone get a fallback position and a reset
        /// home channel. Example: lists A, B and C at positions 1 to 3, a row showing C, and B
        /// deleted: the dictionary becomes 1 to A and 2 to C, so the row's value becomes 2.
        /// </summary>
        private void DeleteOrMoveTable_UpdateVoiceListParam(ICollection<ParamBase> initiativeParamBases, ComplexLink relation, TemplateBase template, BaseSourceArgs args)
        {
            BlockData VoiceListBlockData = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(e => 1 == e.Index).BlockId, template, false);
            Table2dParam voiceTable = VoiceListBlockData.Table2D;

            BlockData HomeChannelBlockData = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(e => 3 == e.Index).BlockId, template, false);
            // Here HomeChannelParamId holds the voice-list parameter id (Index 3) and
            // VoiceListParamId the home-channel id (passive Index 1); HomeChannelBlockData is the
            // row table.
            int HomeChannelParamId = relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 3).ParamId;
            int VoiceListParamId = relation.PassivityBlockCollection.FirstOrDefault(y => y.Index == 1).ParamId;

            //get data
            Dictionary<string, string> dicVoice = new Dictionary<string, string>();
            // The key is the list's 1-based position as a string and the value is its name.
            // Unnamed lists are left out, so keys can have gaps: names A, empty and C give keys 1
            // and 3.
            for (int i = 0; i < voiceTable.TableParams.Count; i++)
            {
                string name = VoiceListBlockData.Table2D.TableParams[i].Name;
                if (!string.IsNullOrEmpty(name))
                {
                    if (!dicVoice.ContainsKey((i + 1).ToString()))
                    {
                        dicVoice.Add((i + 1).ToString(), name);
                    }
                }
            }

            // main
            List<RowItemParam> rowManPbs = new List<RowItemParam>();
            // The table's data template is refreshed together with every existing row.
            rowManPbs.Add(HomeChannelBlockData.Table.DataTemplate);
            rowManPbs.AddRange(HomeChannelBlockData.Table.RowParams);

            foreach (RowItemParam row in rowManPbs)
            {
                ParamBase VoiceListpb = row.GetParamByParamId(HomeChannelParamId);
                if (VoiceListpb != null)
                {
                    //VoiceList default Value
                    int defaultValue = int.Parse(VoiceListpb.DefaultValue);

                    // UiValue is the label the row displays. While that name still exists, the
                    // value becomes its current position; if two lists share the name, the lower
                    // position wins.
                    if (dicVoice.ContainsValue(VoiceListpb.UiValue))
                    {
                        //set Homechannel  value
                        VoiceListpb.SetRamValue(dicVoice.FirstOrDefault(x => x.Value.Equals(VoiceListpb.UiValue)).Key.ToString());
                    }
                    else
                    {
                        //set Homechannel default Value
                        ParamBase HomeChannelPb = row.GetParamByParamId(VoiceListParamId);
                        // The name is gone, so the home channel, which indexed into that list,
                        // goes back to its default before a fallback voice-list position is
                        // picked.
                        HomeChannelPb.SetRamValue(HomeChannelPb.DefaultValue);

                        int count = 0;
                        // A non-numeric stored value falls back to the default position.
                        if (!int.TryParse(VoiceListpb.Value, out count))
                        {//unkonwn value
                            count = defaultValue;
                        }

                        // Example: lists A, B and C with a row on B; deleting B leaves 1 to A and
                        // 2 to C, so the row keeps 2, which now names C.
                        if (args.Source == UpdateSource.DeleteRow)
                        {
                            // As for a batch delete, the old position is kept, now naming the list
                            // that took the deleted one's place, unless no named list is left there.
                            VoiceListpb.SetRamValue(dicVoice.ContainsKey(count.ToString()) ? count.ToString() : defaultValue.ToString());
                        }
                        else if (args.Source == UpdateSource.DeleteRows)
                        {
                            BatchDeleteTableArgs batchDeleteArgs = args as BatchDeleteTableArgs;
                            // For a batch delete, the first deleted 0-based index plus one becomes
                            // the new position: deleted indexes 1 and 3 give 2. If that is larger
                            // than the number of named lists, the default is used instead.
                            if (batchDeleteArgs.DeletedIndexs.FirstOrDefault() + 1 > dicVoice.Count)
                            {
                                VoiceListpb.SetRamValue(defaultValue.ToString());
                            }
                            else
                            {
                                VoiceListpb.SetRamValue((batchDeleteArgs.DeletedIndexs.FirstOrDefault() + 1).ToString());
                            }
                        }
                    }
                    // In this method the range is applied after the value, for every row that has
                    // the parameter, whether or not its name was found.
                    VoiceListpb.SetRange(dicVoice);
                }
            }
        }
        /// <summary>
        /// Like UpdateHomeChannelParam, but the home channel keeps the channel it showed where it
        /// can.
        /// </summary>
        private void Delete_UpdateHomeChannelParam(ICollection<ParamBase> initiativeParamBases, ComplexLink relation, TemplateBase template)
        {
            // Index 1 gives the 2D table of lists, Index 2 the channel table and its label
            // parameter, and Index 3 the row table. The per-entry channel reference (Index 0) is
            // read inside the loop.
            BlockData VoiceListBlockData = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(e => 1 == e.Index).BlockId, template, false);
            Table2dParam voiceTable = VoiceListBlockData.Table2D;

            BlockData HomeChannelBlockData = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(e => 2 == e.Index).BlockId, template, false);
            TableParam channelTable = HomeChannelBlockData.Table;
            int channelParamId = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2).ParamId;

            BlockData VoiceListIndexBlockData = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(e => 3 == e.Index).BlockId, template, false);
            int VoiceListIndexParamId = relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 3).ParamId;
            int homePassivityParamId = relation.PassivityBlockCollection.FirstOrDefault(y => y.Index == 1).ParamId;

            // main
            List<RowItemParam> rowManPbs = new List<RowItemParam>();
            rowManPbs.Add(VoiceListIndexBlockData.Table.DataTemplate);
            rowManPbs.AddRange(VoiceListIndexBlockData.Table.RowParams);

            foreach (RowItemParam rowMan in rowManPbs)
            {
                //get data
                Dictionary<string, string> dicVoice = new Dictionary<string, string>();
                // In each list entry, the Index 0 parameter holds a 1-based row number in the
                // channel table.
                int initiativeParamId = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).ParamId;

                ParamBase VoiceListIndexParam = rowMan.GetParamByParamId(VoiceListIndexParamId);
                int index = 0;
                if (VoiceListIndexParam != null && int.TryParse(VoiceListIndexParam.Value, out index) && index >= 1 && index <= voiceTable.TableParams.Count)
                {
                    // The index is 1-based. Values outside the list count are skipped above.
                    TableParam InitiativeBlockTmp = voiceTable.TableParams[index - 1];

                    if (InitiativeBlockTmp != null)
                    {
                        for (int index2 = 0; index2 < InitiativeBlockTmp.RowParams.Count; index2++)
                        {
                            // Each entry's Index 0 value must parse as a 1-based row number within
                            // the channel table, or int.Parse or the indexer throws. Example:
                            // entries pointing at channel rows 4 and 1 give key 1 with row 4's
                            // label and key 2 with row 1's label.
                            RowItemParam channelRow = channelTable.RowParams[int.Parse(InitiativeBlockTmp.RowParams[index2].GetParamByParamId(initiativeParamId).Value) - 1];

                            //get Homechannel Param
                            if (!dicVoice.ContainsKey((index2 + 1).ToString()))
                            {
                                dicVoice.Add((index2 + 1).ToString(), channelRow.GetParamByParamId(channelParamId).Value);
                            }
                        }

                        ParamBase HomeChannelPb = rowMan.GetParamByParamId(homePassivityParamId);
                        if (HomeChannelPb != null)
                        {
                            //set Homechannel  value
                            if (dicVoice.ContainsValue(HomeChannelPb.UiValue))
                            {
                                // The home channel follows its displayed label to that label's
                                // position within the list; when labels repeat, the first matching
                                // position wins. Rows whose voice-list index is out of range are
                                // skipped and keep their old value and range.
                                HomeChannelPb.SetRamValue(dicVoice.FirstOrDefault(x => x.Value.Equals(HomeChannelPb.UiValue)).Key.ToString());
                            }
                            else
                            {
                                HomeChannelPb.SetRamValue(HomeChannelPb.DefaultValue);
                            }

                            // 设置被动块的选值范围
                            HomeChannelPb.SetRange(dicVoice);
                        }

                    }


                }
            }
        }

        #region refresh method

        /// <summary>
        /// Revalidates each row's voice-list value against the named lists and sets them as its
        /// range. Example: lists named A, unnamed and C give keys 1 and 3, so a row holding 2 or
        /// null is reset to its default while a row holding 3 keeps it. Unlike the delete variant,
        /// values are kept by position, not followed by name.
        /// </summary>
        private void UpdateVoiceListParam(ICollection<ParamBase> initiativeParamBases, ComplexLink relation, TemplateBase template)
        {
            BlockData VoicelistBlockData = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(e => 1 == e.Index).BlockId, template, false);
            Table2dParam table2 = VoicelistBlockData.Table2D;

            BlockData encapsulationBlockData = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(e => 3 == e.Index).BlockId, template, false);
            int VoiceListParamId = relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 3).ParamId;

            //get datas
            Dictionary<string, string> dicVoicelist = new Dictionary<string, string>();
            for (int i = 0; i < table2.TableParams.Count; i++)
            {
                string name = VoicelistBlockData.Table2D.TableParams[i].Name;
                if (!string.IsNullOrEmpty(name))
                {
                    if (!dicVoicelist.ContainsKey((i + 1).ToString()))
                    {
                        dicVoicelist.Add((i + 1).ToString(), name);
                    }
                }
            }

            // main
            List<RowItemParam> encapsulationAdditionalPbs = new List<RowItemParam>();
            encapsulationAdditionalPbs.Add(encapsulationBlockData.Table.DataTemplate);
            encapsulationAdditionalPbs.AddRange(encapsulationBlockData.Table.RowParams);

            foreach (RowItemParam row in encapsulationAdditionalPbs)
            {
                ParamBase HomeChannelListIndexpb = row.GetParamByParamId(VoiceListParamId);
                if (HomeChannelListIndexpb != null)
                {
                    // 设置被动块的选值范围
                    ////20130808：11091114 【GU1.2.10】VoiceList参数被动更新后，选项发生了变化,“0”为一条没有名称的记录。
                    if (HomeChannelListIndexpb.Value == null || !dicVoicelist.ContainsKey(HomeChannelListIndexpb.Value))
                    {
                        // A value is valid only as a key, that is, the position of a named list;
                        // names are not accepted here.
                        HomeChannelListIndexpb.SetRamValue(HomeChannelListIndexpb.DefaultValue);
                    }
                    else
                    {
                        HomeChannelListIndexpb.SetRamValue(HomeChannelListIndexpb.Value);
                    }

                    // The range is applied after the value is settled, for the data template and
                    // each row.
                    HomeChannelListIndexpb.SetRange(dicVoicelist);
                }
            }
        }

        /// <summary>
        /// Rebuilds each row's home-channel range from the entries of its chosen list, keyed by
        /// 1-based entry position with the referenced channel's label as text. A value that is
        /// still a valid position is kept even if it now names another channel; anything else falls
        /// back to the default. Example: a chosen list with entries pointing at channel rows 4 and
        /// 1 gives keys 1 and 2, so a stored 3 is reset.
        /// </summary>
        private void UpdateHomeChannelParam(ICollection<ParamBase> initiativeParamBases, ComplexLink relation, TemplateBase template)
        {
            BlockData VoiceListBlockData = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(e => 1 == e.Index).BlockId, template, false);
            Table2dParam voiceTable = VoiceListBlockData.Table2D;

            BlockData HomeChannelBlockData = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(e => 2 == e.Index).BlockId, template, false);
            TableParam channelTable = HomeChannelBlockData.Table;
            int channelParamId = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2).ParamId;

            BlockData VoiceListIndexBlockData = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(e => 3 == e.Index).BlockId, template, false);
            int VoiceListIndexParamId = relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 3).ParamId;
            int homePassivityParamId = relation.PassivityBlockCollection.FirstOrDefault(y => y.Index == 1).ParamId;

            // main
            List<RowItemParam> rowManPbs = new List<RowItemParam>();
            rowManPbs.Add(VoiceListIndexBlockData.Table.DataTemplate);
            rowManPbs.AddRange(VoiceListIndexBlockData.Table.RowParams);

            foreach (RowItemParam rowMan in rowManPbs)
            {
                //get data
                Dictionary<string, string> dicVoice = new Dictionary<string, string>();
                int initiativeParamId = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).ParamId;

                ParamBase VoiceListIndexPb = rowMan.GetParamByParamId(VoiceListIndexParamId);
                int index = 0;
                // Indexes below 1 or above the list count are skipped.
                if (VoiceListIndexPb != null && int.TryParse(VoiceListIndexPb.Value, out index) && index >= 1 && index <= voiceTable.TableParams.Count)
                {
                    // The voice-list value is 1-based, so position 1 is element 0 of the 2D table.
                    TableParam voiceRow = voiceTable.TableParams[index - 1];

                    if (voiceRow != null)
                    {
                        for (int index2 = 0; index2 < voiceRow.RowParams.Count; index2++)
                        {
                            // The same precondition as in the delete-time variant holds: each
                            // entry's Index 0 value must be a 1-based row number inside the
                            // channel table.
                            RowItemParam channelRow = channelTable.RowParams[int.Parse(voiceRow.RowParams[index2].GetParamByParamId(initiativeParamId).Value) - 1];

                            //get Homechannel Param
                            if (!dicVoice.ContainsKey((index2 + 1).ToString()))
                            {
                                dicVoice.Add((index2 + 1).ToString(), channelRow.GetParamByParamId(channelParamId).Value);
                            }
                        }

                        // 设置被动块的选值范围
                        ParamBase pb = rowMan.GetParamByParamId(homePassivityParamId);
                        if (pb != null)
                        {
                            // Here the range is set before the value is checked, the reverse order
                            // of the delete-time variant.
                            pb.SetRange(dicVoice);

                            //20130808：11091114 【GU1.2.10】VoiceList参数被动更新后，选项发生了变化,“0”为一条没有名称的记录。
                            string defaultValue = pb.DefaultValue;
                            // Validity is checked against the keys, which are entry positions, not
                            // the channel labels.
                            if (pb.Value == null || !dicVoice.ContainsKey(pb.Value))
                            {
                                pb.SetRamValue(defaultValue);
                            }
                            else
                            {
                                pb.SetRamValue(pb.Value);
                            }
                        }
                    }
                }
            }
        }
        #endregion
    }
}
