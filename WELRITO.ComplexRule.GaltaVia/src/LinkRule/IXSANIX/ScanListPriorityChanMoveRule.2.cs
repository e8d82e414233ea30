/*
 * Rebuilds the choice lists of two table-attached parameters when a row of a watched table is
 * moved up or down, and then reselects each parameter's earlier displayed text under its new key.
 * AppliedPassivityParamRule filters on the update source and the moved table's block, then hands
 * off to MoveSetRange for a move up or MoveDownRange for a move down; the two methods have
 * identical bodies. Each builds two dictionaries from fixed entries plus one numbered entry per
 * qualifying row. It then removes from each list the text currently shown by the other parameter,
 * installs both lists and maps each parameter back to its old text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.Data;
using WELRITO.DataManager;
using WELRITO.Config;
using WELRITO.Data.BusinessData;
using WELRITO.DataBaseAccess;
using CommonBase.BaseDefine;
using DotNet.Utility;

using DotNet.Language;

using WELRITO.ComplexRule.LinkRuleBase;

namespace WELRITO.ComplexRule.LinkRule.IXSANIX
{
    public class ScanListPriorityChanMoveRule : ComlpexRuleBase
    {
        /// <summary>
        /// 获得类型
        /// </summary>
        /// <returns></returns>
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.IXSANIX;
        }
        /// <summary>
        /// 获得联动类型
        /// </summary>
        /// <returns></returns>
        public override int GetLinkType()
        {
            return 2035;
        }
        /// <summary>
        /// Every path returns null, so the rule's effect comes only from the SetRange and Value
        /// changes made inside the move helpers. The template argument defaults to null but is
        /// required here, because it is used to locate the block data.
        /// </summary>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(
            ICollection<ParamBase> initiativeParamBases,
            ICollection<ParamBase> passivityParamBases,
            ComplexLink relation,
            BaseSourceArgs args,TemplateBase template = null)
        {
            if (initiativeParamBases == null || passivityParamBases == null || relation == null || template == null)
            {
                return null;
            }
            // Only table row moves are handled; any other update source leaves the parameters
            // untouched.
            if (args.Source != UpdateSource.TABLERULE_MOVEUP &&  args.Source != UpdateSource.TABLERULE_MOVEDOWN  )
            {
                return null;
            }
            // Initparam.Param1 of the relation supplies the block id that both the block lookup
            // and the move-event filter below compare against.
            InitiativeParam topParamInitiativeParam = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == (int)Initparam.Param1);
            WELRITO.Data.BlockData blockData = BlockDataFactory.Instance.FindBlockData(topParamInitiativeParam.BlockId, template);

            List<TableParam> tableParams = blockData.Table2D.TableParams.ToList();
            if(args.Source == UpdateSource.TABLERULE_MOVEUP)
            {
            TableMoveUpArgs moveUpArgs = args as TableMoveUpArgs;
            List<RowItemParam> rowItemParams = moveUpArgs.CurrentTable.RowParams.ToList();
            // A move in a table that belongs to another block is ignored, so only the table tied
            // to this relation triggers a rebuild.
            if (moveUpArgs.GetBlockId() != topParamInitiativeParam.BlockId)
            {
                return null;
            }

            MoveSetRange(moveUpArgs, relation);
            }else if(args.Source == UpdateSource.TABLERULE_MOVEDOWN)
            {
                 // The down-move args are cast separately because the down helper takes
                 // TableMoveDownArgs; otherwise the filtering matches the up branch.
                 TableMoveDownArgs moveUpArgs = args as TableMoveDownArgs;
            
            if (moveUpArgs.GetBlockId() != topParamInitiativeParam.BlockId)
            {
                return null;
            }

            MoveDownRange(moveUpArgs, relation);
            }
            return null;
        }
        /// <summary>
        /// Rebuilds the lists after a move down; its steps match MoveSetRange, so a change to one
        /// should be mirrored in the other.
        /// </summary>
        private void MoveDownRange(TableMoveDownArgs MoveArgs, ComplexLink relation)
        {
            Dictionary<String, String> HpChannelListBefore = new Dictionary<String, String>();
            Dictionary<String, String> SectorChannelListBefore = new Dictionary<String, String>();
            List<RowItemParam> rowItemParams = MoveArgs.CurrentTable.RowParams.ToList();

            String NoneString = LanguagePackage.FindKey("None");  
            String CurrentChannel = LanguagePackage.FindKey("CurrentChanel");
            // Both lists start with fixed keys "0" and "65535", labelled from the language package
            // keys "None" and "CurrentChanel"; row entries then take keys from 1 upward.
            HpChannelListBefore.Add("0", NoneString);
            SectorChannelListBefore.Add("0", NoneString);
            HpChannelListBefore.Add("65535", CurrentChannel);
            SectorChannelListBefore.Add("65535", CurrentChannel);

            PassivityParam topParamPassivityParam = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == (int)Passparam.Param3);
            PassivityParam middleParamPassivityParam = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == (int)Passparam.Param4);
            // Passparam.Param1 and Param2 name the two parameters, looked up by id in the table's
            // AttachedData rather than in a row.
            ParamBase HpChanel = MoveArgs.CurrentTable.AttachedData.FirstOrDefault(x => x.Id == relation.PassivityParamCollection.FirstOrDefault(u=>u.Index == (int)Passparam.Param1).ParamId);
            ParamBase SectorChannel = MoveArgs.CurrentTable.AttachedData.FirstOrDefault(x => x.Id == relation.PassivityParamCollection.FirstOrDefault(u=>u.Index == (int)Passparam.Param2).ParamId);
            int ChannelListIndex = 1;
            InitiativeParam ModelParam = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == (int)Initparam.Param1);
            InitiativeParam ChannelListParam = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == (int)Initparam.Param2);
            var ModelType = MoveArgs.CurrentRow.GetVirtualParamList().FirstOrDefault().Value;
            // Rows are numbered in their current order, which is why a move changes which key
            // belongs to which text.
            foreach (RowItemParam RowItemParams in rowItemParams)
            {
                String StringChannelListType = RowItemParams.GetVirtualParamList().FirstOrDefault().Value;
                
                    // Rows whose first virtual param has a null Value add no entry.
                    if (StringChannelListType != null)
                    {
                        var ParamModelType = RowItemParams.GetParamByParamId(ModelParam.ParamId);
                        var ParamChannelListType = RowItemParams.GetParamByParamId(ChannelListParam.ParamId);
                        // Rows whose model parameter value is "65535" are skipped without using up
                        // an index. For example, with rows A, B and C where B's model value is
                        // "65535", both lists get 1→A and 2→C.
                        if (!ParamModelType.Value.Equals("65535"))
                        {
                            HpChannelListBefore.Add(ChannelListIndex.ToString(), StringChannelListType);
                            SectorChannelListBefore.Add(ChannelListIndex.ToString(), StringChannelListType);
                            ChannelListIndex++;
                        }
                    }
               
            }
            // The displayed texts are read before the ranges are replaced, so the later matching
            // uses the text that was shown before the rebuild.
            var HpChanelUiValue = HpChanel.UiValue;
            var SectorChannelUiValue = SectorChannel.UiValue;

            // Unless the Sector parameter's value is "0", its shown text is removed from the Hp
            // list, which keeps the two parameters on different entries. First throws if no entry
            // carries that text.
            if (SectorChannel.Value != "0")
            {
                var Id = HpChannelListBefore.Where(q => q.Value.Equals(SectorChannelUiValue)).Select(x => x.Key).ToList().First();
                HpChannelListBefore.Remove(Id);
            }
            // The same exclusion in the other direction: the Hp parameter's shown text is taken
            // out of the Sector list unless Hp's value is "0".
            if (HpChanel.Value != "0")
            {
                var Id = SectorChannelListBefore.Where(q=>q.Value.Equals(HpChanelUiValue)).Select(x=>x.Key).ToList().First();
                SectorChannelListBefore.Remove(Id);
            }

            HpChanel.SetRange(HpChannelListBefore);
            SectorChannel.SetRange(SectorChannelListBefore);

            // Each parameter's Value is set to the key that now carries its old text. In the
            // example, if Sector showed C, its value becomes "2" even if C had a different key
            // before the move. When several entries share the text, the first match is used.
            var Num = SectorChannelListBefore.Where(q => q.Value.Equals(SectorChannelUiValue)).Select(x=>x.Key).ToList();
            SectorChannel.Value = Num.First().ToString();
            var H = HpChannelListBefore.Where(q=>q.Value.Equals(HpChanelUiValue)).Select(x=>x.Key).ToList();
            HpChanel.Value = H.First().ToString();

        }
            /// <summary>
            /// Rebuilds the lists after a move up. It follows the same steps as MoveDownRange:
            /// fixed entries, numbered row entries, mutual exclusion and reselection by displayed
            /// text.
            /// </summary>
            private void MoveSetRange(TableMoveUpArgs MoveArgs, ComplexLink relation)
        {
            Dictionary<String, String> HpChannelListBefore = new Dictionary<String, String>();
            Dictionary<String, String> SectorChannelListBefore = new Dictionary<String, String>();
            List<RowItemParam> rowItemParams = MoveArgs.CurrentTable.RowParams.ToList();

            String NoneString = LanguagePackage.FindKey("None");  
            String CurrentChannel = LanguagePackage.FindKey("CurrentChanel");
            // The fixed "0" and "65535" entries are added before any row entry, so the numbered
            // keys starting at 1 cannot collide with them.
            HpChannelListBefore.Add("0", NoneString);
            SectorChannelListBefore.Add("0", NoneString);
            HpChannelListBefore.Add("65535", CurrentChannel);
            SectorChannelListBefore.Add("65535", CurrentChannel);

            PassivityParam topParamPassivityParam = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == (int)Passparam.Param3);
            PassivityParam middleParamPassivityParam = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == (int)Passparam.Param4);
            ParamBase HpChanel = MoveArgs.CurrentTable.AttachedData.FirstOrDefault(x => x.Id == relation.PassivityParamCollection.FirstOrDefault(u=>u.Index == (int)Passparam.Param1).ParamId);
            ParamBase SectorChannel = MoveArgs.CurrentTable.AttachedData.FirstOrDefault(x => x.Id == relation.PassivityParamCollection.FirstOrDefault(u=>u.Index == (int)Passparam.Param2).ParamId);
            int ChannelListIndex = 1;
            InitiativeParam ModelParam = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == (int)Initparam.Param1);
            InitiativeParam ChannelListParam = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == (int)Initparam.Param2);
            var ModelType = MoveArgs.CurrentRow.GetVirtualParamList().FirstOrDefault().Value;
            // Each row that qualifies adds its first virtual param text to both lists under the
            // same running index.
            foreach (RowItemParam RowItemParams in rowItemParams)
            {
                String StringChannelListType = RowItemParams.GetVirtualParamList().FirstOrDefault().Value;
                
                    if (StringChannelListType != null)
                    {
                        var ParamModelType = RowItemParams.GetParamByParamId(ModelParam.ParamId);
                        var ParamChannelListType = RowItemParams.GetParamByParamId(ChannelListParam.ParamId);
                        // A model value of "65535" excludes the row and leaves ChannelListIndex
                        // unchanged, so the remaining keys stay contiguous.
                        if (!ParamModelType.Value.Equals("65535"))
                        {
                            HpChannelListBefore.Add(ChannelListIndex.ToString(), StringChannelListType);
                            SectorChannelListBefore.Add(ChannelListIndex.ToString(), StringChannelListType);
                            ChannelListIndex++;
                        }
                    }
               
            }
            var HpChanelUiValue = HpChanel.UiValue;
            var SectorChannelUiValue = SectorChannel.UiValue;

            // Removes the Sector parameter's shown text from the Hp list when Sector is not "0";
            // this throws if no entry has that text.
            if (SectorChannel.Value != "0")
            {
                var Id = HpChannelListBefore.Where(q => q.Value.Equals(SectorChannelUiValue)).Select(x => x.Key).ToList().First();
                HpChannelListBefore.Remove(Id);
            }
            if (HpChanel.Value != "0")
            {
                var Id = SectorChannelListBefore.Where(q=>q.Value.Equals(HpChanelUiValue)).Select(x=>x.Key).ToList().First();
                SectorChannelListBefore.Remove(Id);
            }

            // Both ranges are installed before either Value is reassigned, so each new key is one
            // that exists in the installed list.
            HpChanel.SetRange(HpChannelListBefore);
            SectorChannel.SetRange(SectorChannelListBefore);

            // Reselects by text rather than by the old key, because the row move may have
            // renumbered the entries.
            var Num = SectorChannelListBefore.Where(q => q.Value.Equals(SectorChannelUiValue)).Select(x=>x.Key).ToList();
            SectorChannel.Value = Num.First().ToString();
            var H = HpChannelListBefore.Where(q=>q.Value.Equals(HpChanelUiValue)).Select(x=>x.Key).ToList();
            HpChanel.Value = H.First().ToString();

        }
     }
}
