/*
 * Keeps G2040 conventional zone channel tables from losing every real channel. Called without
 * args, it runs Init, which labels rows whose channel type is "255" as None. Called for a single
 * or batch row delete, it checks the table held in the args. If every remaining row has channel
 * type "255" and the model number's fourth character is not "6", it shows a localized warning and
 * reinserts the deleted rows at their old indexes. The method always returns null, so it acts only
 * through these side changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommonBase.BaseDefine;
using DotNet.Language;
using WELRITO.Config;
using WELRITO.Data.BusinessData;
using WELRITO.Data.Helpers;
using WELRITO.DataBaseService;
using WELRITO.DataManager;

namespace WELRITO.ComplexRule
{
    internal class ConventionalZoneNoneChannelRule : ComlpexRuleBase
    {
        #region ComlpexRuleBase Members

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.G2040;
        }

        public override int GetLinkType()
        {
            return (int)LinkType.ConventionalZoneChannelRule;
        }

        protected override ICollection<ParamBase> AppliedPassivityParamRule(
            ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases,
            Config.ComplexLink relation, CommonBase.BaseDefine.BaseSourceArgs args,
            Data.BusinessData.TemplateBase template = null)
        {
            if (initiativeParamBases == null || passivityParamBases == null
               || relation == null || !initiativeParamBases.Any() || !passivityParamBases.Any()) return null;
            // A null args is taken as the initialization call. Row edits and other sources fall
            // through and do nothing.
            if (args == null)
            {
                Init(relation, template);
            }
            else
            {
                if (UpdateSource.DeleteBlockData == args.Source || UpdateSource.BatchDeleteBlockData == args.Source)
                {

                    TableParam tableParam = null;
                    if (UpdateSource.DeleteBlockData == args.Source)
                    {
                        tableParam = (args as DeleteRowArgs).CurrentTable;
                    }
                    else if (UpdateSource.BatchDeleteBlockData == args.Source)
                    {
                        tableParam = (args as BatchDeleteRowArgs).CurrentTable;
                    }

                    // Channel type is read through the param id of the relation's index-0
                    // initiative entry, the same lookup Init uses.
                    var channelTypeParamId = relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 0).ParamId;
                    // This is false when no row remains, or when every row has channel type "255".
                    bool haveControlChannelCount = tableParam.RowParams.ToList().Exists(
                        p => p.GetParamByParamId(channelTypeParamId).Value != _noneChannelTypeValue);

                    //Zone6 Channel number is fixed
                    if (haveControlChannelCount==false && template.ModelNumber.Substring(3, 1) != "6")
                    {
                        // For example, a model number with "6" as its fourth character skips both
                        // the warning and the restore.
                        var msg = new MessageEventArgs(LanguagePackage.FindKey("KeepAtLeastOneNoNoneChannel"), MessageTypeEnum.Warning);
                        OnMessageHandler(msg);
                        RestoreDeletedRows(args);
                    }

                }
            }
            return null;
        }

        private void Init(Config.ComplexLink relation, Data.BusinessData.TemplateBase template)
        {
            // Only the relation's index-0 entries are used, both for the channel type and for the
            // param to relabel.
            var initiativeParam = relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 0);
            var passivityParam = relation.PassivityParamCollection.FirstOrDefault(e => e.Index == 0);
            var blockPare = BlockDataFactory.Instance.FindBlockData(initiativeParam.BlockId, template, false);
            if (blockPare == null || blockPare.Table2D == null || blockPare.Table2D.TableParams == null) return;

            var noneDescription = LanguagePackage.FindKey("None");
            foreach (var tableParam in blockPare.Table2D.TableParams)
            {
                foreach (var rowItemParam in tableParam.RowParams)
                {
                    if (rowItemParam.GetParamByParamId(initiativeParam.ParamId).Value == _noneChannelTypeValue)
                    {
                        var none = rowItemParam.GetParamByParamId(passivityParam.ParamId);
                        // Replaces the range with a single entry that maps the param's current
                        // value to the localized None text, so that value is shown as None.
                        none.SetRange(new Dictionary<string, string>() { { none.Value, noneDescription } }, true);
                        if (rowItemParam.VirtualParams.Any())
                        {
                            // Only the first virtual param of the row receives the None text.
                            rowItemParam.VirtualParams.FirstOrDefault().SetRamValue(noneDescription, false);
                        }
                    }
                }
            }
        }

        private bool RestoreDeletedRows(BaseSourceArgs args)
        {
            TableParam tableParam = null;
            // Sorted by index so the rows go back in ascending order and each lands where it was.
            // For example, deleting indexes 4 and 1 from rows a to f leaves a,c,d,f, and inserting
            // b at 1 then e at 4 rebuilds a to f. A repeated index makes Add throw.
            var deletedRows = new SortedDictionary<int, RowItemParam>();
            if (UpdateSource.DeleteBlockData == args.Source)
            {
                var deleteArgs = args as DeleteRowArgs;
                tableParam = deleteArgs.CurrentTable;
                deletedRows.Add(deleteArgs.DeletedIndex, deleteArgs.DeletedRow);
            }
            else if (UpdateSource.BatchDeleteBlockData == args.Source)
            {
                var batchArgs = args as BatchDeleteRowArgs;
                // Mismatched lists abort the restore with false and leave the table unchanged. The
                // caller ignores the result.
                if (batchArgs.DeletedIndexs.Count != batchArgs.DeletedRows.Count) return false;
                tableParam = batchArgs.CurrentTable;
                var indexs = batchArgs.DeletedIndexs.ToList();
                var rows = batchArgs.DeletedRows.ToList();
                for (int i = 0; i < batchArgs.DeletedIndexs.Count; i++)
                {
                    deletedRows.Add(indexs[i], rows[i]);
                }
            }

            foreach (var kvp in deletedRows)
            {
                tableParam.RowParams.Insert(kvp.Key, kvp.Value);
            }
            return true;
        }

        /// <summary>
        /// Channel type value meaning no channel, used by both Init and the delete check.
        /// </summary>
        private string _noneChannelTypeValue = "255";

        #endregion
    }
}
