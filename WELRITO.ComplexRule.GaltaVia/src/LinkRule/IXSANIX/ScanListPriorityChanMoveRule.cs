/*
 * Keeps two linked choice parameters attached to a table in step when a table row is moved up or
 * down. AppliedPassivityParamRule checks the move source and the moved block. It then hands a move
 * up to MoveSetRange and a move down to MoveDownRange. Both methods rebuild the choice lists from
 * the rows' new order and hide from each parameter the entry the other has chosen. They then
 * re-point each selection at its old text under its new key. The parameters are edited in place,
 * and the rule itself returns null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.ComplexRule;
using WELRITO.Data.BusinessData;
using CommonBase.BaseDefine;
using WELRITO.DataManager;
using DotNet.Log4Net;
using DotNet.Language;

namespace WELRITO.ComplexRule.LinkRule.IXSANIX
{
    public class ScanListPriorityChanMoveRule : ComlpexRuleBase
    {
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.Equipment;
        }

        public override int GetLinkType()
        {
            return 2035;
        }

        /// <summary>
        /// Returns null in every case; its effect is the in-place update done by the helper it
        /// calls.
        /// </summary>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases,
            ICollection<ParamBase> passivityParamBases, Config.ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // The template is needed to resolve the initiative block, so a call without one does
            // nothing.
            if (initiativeParamBases == null || passivityParamBases == null || relation == null || template == null)
                return null;

            // Only row moves renumber the list, so every other update source is ignored.
            if (args.Source != UpdateSource.TableMoveUp && args.Source != UpdateSource.TableMoveDown)
                return null;

            // Passive index 0 of the relation names the block whose table rows are being moved.
            var initiativeParam = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0);

            var initiativeBlock = BlockDataFactory.Instance.FindBlockData(initiativeParam.BlockId, template);
            var initiativeTableParams = initiativeBlock.Table2D.TableParams.ToList();

            if (args.Source == UpdateSource.TableMoveUp)
            {
                var op = args as TableMoveUpArgs;
                var rowItemParams = op.CurrentTable.RowParams.ToList();
                //是不是为同一个channel备列表内的搬移

                if (op.GetBlockId() != initiativeParam.BlockId)
                    return null;                     

                // The block check keeps moves in other tables from rewriting these ranges.
                MoveSetRange(op, relation);                

            }
            else if (args.Source == UpdateSource.TableMoveDown)
            {
                var op = args as TableMoveDownArgs;

                if (op.GetBlockId() != initiativeParam.BlockId)
                    return null;               

                // Does the same as the move-up branch, with the move-down argument type.
                MoveDownRange(op, relation);
            }

            return null;
        }

        /// <summary>
        /// Rebuilds the ranges after a move down. The steps match MoveSetRange, and only the
        /// argument type differs.
        /// </summary>
        private void MoveDownRange(TableMoveDownArgs MoveArgs, Config.ComplexLink relation)
        {
            // Each dictionary maps a stored key to its display text. The range built here for the
            // first parameter is dicTrueFalse, and the range for the second is dicFalseTrue.
            Dictionary<string, string> dicTrueFalse = new Dictionary<string, string>();

            Dictionary<string, string> dicFalseTrue = new Dictionary<string, string>();
            var rowItemParams = MoveArgs.CurrentTable.RowParams.ToList();
            string sNone = LanguagePackage.FindKey("None");
            string sThisChannel = LanguagePackage.FindKey("CurrentChanel");
            // Both lists share the fixed keys "0" (localized None) and "65535" (localized current
            // channel) ahead of the row entries.
            dicTrueFalse.Add("0", sNone);
            dicFalseTrue.Add("0", sNone);
            dicTrueFalse.Add("65535", sThisChannel);
            dicFalseTrue.Add("65535", sThisChannel);


            var AirChannelValueANParam = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 2);
            var AirChannelValueALSParam = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 3);

            //push_to_talk_priority
            ParamBase pttvalueAN = MoveArgs.CurrentTable.AttachedData.FirstOrDefault(x =>
                x.Id == relation.PassivityParamCollection.FirstOrDefault(u => u.Index == 0).ParamId);
            //push_to_talk_with_specific_Tx_chan
            ParamBase pttvalueALS = MoveArgs.CurrentTable.AttachedData.FirstOrDefault(x =>
    x.Id == relation.PassivityParamCollection.FirstOrDefault(u => u.Index == 1).ParamId);


            // Row keys are positional and start at 1, so a row's key changes whenever the row
            // moves.
            int index = 1;

            var initiativeParamd1 = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0);
            var initiativeParamd2 = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1);
            string channelvalue = MoveArgs.CurrentRow.GetVirtualParamList().FirstOrDefault().Value; 
            // Rows are read in their order after the move. For example, rows A,B,C moved to B,A,C
            // give B key 1 and A key 2.
            foreach (var rowP in rowItemParams)
            {
                string value = rowP.GetVirtualParamList().FirstOrDefault().Value;
                if (value != null)
                {
                    var param1 = rowP.GetParamByParamId(initiativeParamd1.ParamId);
                    var param2 = rowP.GetParamByParamId(initiativeParamd2.ParamId);
                    // A row whose first initiative parameter is already 65535 gets no numbered
                    // entry and does not use up an index.
                    if (param1.Value.Equals("65535"))
                    {
                        continue;
                    }
                    dicTrueFalse.Add(index.ToString(), value);
                    dicFalseTrue.Add(index.ToString(), value);
                    index++;
                }
            }

            // The display texts are captured before SetRange. After the keys shift, the text is
            // the only thing that still identifies the old choice.
            string valueTempTF = pttvalueAN.UiValue;
            string valueTempTS = pttvalueALS.UiValue;


            // When the second parameter has a real choice, that text is dropped from the first
            // parameter's list, so both cannot pick the same row.
            if (pttvalueALS.Value != "0")
            {
                string remove = dicTrueFalse.Where(q => q.Value.Equals(valueTempTS)).Select(x => x.Key).ToList().First();
                dicTrueFalse.Remove(remove);
            }

            // The same removal runs the other way. A value of "0" (None) removes nothing, so None
            // stays in both lists.
            if (pttvalueAN.Value != "0")
            {
                string remove = dicFalseTrue.Where(q => q.Value.Equals(valueTempTF)).Select(x => x.Key).ToList().First();
                dicFalseTrue.Remove(remove);
            }

            // SetRange receives the dictionaries after the removals, so each range leaves out the
            // other's current pick.
            pttvalueAN.SetRange(dicTrueFalse, true);

            pttvalueALS.SetRange(dicFalseTrue, true);


            // The old text is looked up in the new range to find its new key. If B was key 2 and
            // is now first, the stored value becomes "1". First throws when no entry carries that
            // text. When two rows show the same text, the lowest key wins.
            var v2 = dicFalseTrue.Where(q => q.Value.Equals(valueTempTS)).Select(x => x.Key).ToList();

            pttvalueALS.Value = (v2.First()).ToString();

            
            var v4 = dicTrueFalse.Where(q => q.Value.Equals(valueTempTF)).Select(x => x.Key).ToList();

            pttvalueAN.Value = (v4.First()).ToString();

           
        }

        /// <summary>
        /// Rebuilds the ranges after a move up, using the same keys and cross-removal as
        /// MoveDownRange.
        /// </summary>
        private void MoveSetRange(TableMoveUpArgs MoveArgs, Config.ComplexLink relation)
        {
            Dictionary<string, string> dicTrueFalse = new Dictionary<string, string>();

            Dictionary<string, string> dicFalseTrue = new Dictionary<string, string>();
            var rowItemParams = MoveArgs.CurrentTable.RowParams.ToList();
            string sNone = LanguagePackage.FindKey("None");
            string sThisChannel = LanguagePackage.FindKey("CurrentChanel");
            dicTrueFalse.Add("0", sNone);
            dicFalseTrue.Add("0", sNone);
            dicTrueFalse.Add("65535", sThisChannel);
            dicFalseTrue.Add("65535", sThisChannel);


            var AirChannelValueANParam = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 2);
            var AirChannelValueALSParam = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 3);

            //push_to_talk_priority
            ParamBase pttvalueAN = MoveArgs.CurrentTable.AttachedData.FirstOrDefault(x =>
                x.Id == relation.PassivityParamCollection.FirstOrDefault(u => u.Index == 0).ParamId);
            //push_to_talk_with_specific_Tx_chan
            ParamBase pttvalueALS = MoveArgs.CurrentTable.AttachedData.FirstOrDefault(x =>
    x.Id == relation.PassivityParamCollection.FirstOrDefault(u => u.Index == 1).ParamId);


            int index = 1;

            var initiativeParamd1 = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0);
            var initiativeParamd2 = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1);
            string channelvalue = MoveArgs.CurrentRow.GetVirtualParamList().FirstOrDefault().Value;
            foreach (var rowP in rowItemParams)
            {
                string value = rowP.GetVirtualParamList().FirstOrDefault().Value;
                if (value != null)
                {
                    var param1 = rowP.GetParamByParamId(initiativeParamd1.ParamId);
                    var param2 = rowP.GetParamByParamId(initiativeParamd2.ParamId);
                    // Rows already marked 65535 are skipped here too, so the numbering stays the
                    // same as in the move-down path.
                    if (param1.Value.Equals("65535"))
                    {
                        continue;
                    }
                    dicTrueFalse.Add(index.ToString(), value);
                    dicFalseTrue.Add(index.ToString(), value);
                    index++;
                }
            }

            // Read before the ranges are replaced, because the selection is matched by text and
            // not by the key that is about to shift.
            string valueTempTF = pttvalueAN.UiValue;
            string valueTempTS = pttvalueALS.UiValue;


            // Excludes the second parameter's pick from the first parameter's range, unless that
            // pick is None.
            if (pttvalueALS.Value != "0")
            {
                string remove = dicTrueFalse.Where(q => q.Value.Equals(valueTempTS)).Select(x => x.Key).ToList().First();
                dicTrueFalse.Remove(remove);
            }

            if (pttvalueAN.Value != "0")
            {
                string remove = dicFalseTrue.Where(q => q.Value.Equals(valueTempTF)).Select(x => x.Key).ToList().First();
                dicFalseTrue.Remove(remove);
            }

            pttvalueAN.SetRange(dicTrueFalse, true);

            pttvalueALS.SetRange(dicFalseTrue, true);


            // Restores the second selection by its text under the new key. This needs the text to
            // survive in dicFalseTrue.
            var v2 = dicFalseTrue.Where(q => q.Value.Equals(valueTempTS)).Select(x => x.Key).ToList();

            pttvalueALS.Value = (v2.First()).ToString();


            // Restores the first selection the same way, from dicTrueFalse.
            var v4 = dicTrueFalse.Where(q => q.Value.Equals(valueTempTF)).Select(x => x.Key).ToList();

            pttvalueAN.Value = (v4.First()).ToString();
        }
    }
}
