/*
 * Keeps conventional zone tables consistent with the none channel type, code 255. On file open,
 * when args is null, each none row's passive parameter and its first virtual parameter are labeled
 * with the localized None text. On single or batch row deletion, it checks that at least one
 * remaining row has a real channel type; if none does, it reports an error and reinserts the
 * deleted rows. Every path returns null, so no changed passive parameters are ever reported.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommonBase.BaseDefine;
using DotNet.Language;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.Data.DialService;
using WELRITO.Data.Global;
using WELRITO.Data.Helpers;
using WELRITO.Data.ValueBaseP;
using WELRITO.DataManager;
using G2CPS.Modules.Language;
 
namespace WELRITO.ComplexRule
{
    /// <summary>
    /// 常规防区之间需要保持的信道的联动关系
    /// </summary>
    internal class ConventionalZoneNoneChannelRule : ComlpexRuleBase
    {
        private string _noneChannelTypeValue = "255";

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.Conventional_Zone_NoneChannel;
        }

        public override int GetLinkType()
        {
            return 2087; 
        }

        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, 
            BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null || passivityParamBases == null || relation == null
                || !initiativeParamBases.Any() || !passivityParamBases.Any())
            {
                return null;
            }

            if (args == null) //打开文件的时候，被动项初始化
            {
                Init(relation, template);
            }
            else            //点击添加防区行、删除防区行的时候
            {
                // Only deletions are checked; adding rows and any other source fall through to
                // return null.
                if (args.Source == UpdateSource.DeleteRowArgs
                    || args.Source == UpdateSource.BatchDeleteRowArgs)
                {
                    TableParam table = null;
                    if (UpdateSource.DeleteRowArgs == args.Source)
                    {
                        table = ((DeleteRowArgs)args).CurrentTable;
                    }
                    else if (UpdateSource.BatchDeleteRowArgs == args.Source)
                    {
                        table = ((BatchDeleteRowArgs)args).CurrentTable;
                    }

                    // The channel type is the first initiative item, and its ParamId is looked up
                    // in each remaining row of the table the deletion came from.
                    int channelTypeParamId = relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 0).ParamId;
                    // Rows are checked after the deletion, so if every remaining row is 255 (for
                    // example after deleting the only row that is not none), the deletion is
                    // rolled back.
                    bool isExistOther = table.RowParams.ToList().Exists(p => p.GetParamByParamId(channelTypeParamId).Value != _noneChannelTypeValue);

                    if (isExistOther)
                    {
                        return null;
                    }

                    // The error is raised before the rows are put back. The message key asks the
                    // user to keep at least one channel that is not none.
                    MessageEventArgs message = new MessageEventArgs(LanguagePackage.FindKey("KeepAtLeastOneNoNoneChannel"), MessageTypeEnum.Error);
                    OnMessageHandler(message);

                    RestoreDeletedRows(args);
                }
            }
            return null;
        }

        private void Init(ComplexLink relation, TemplateBase template)
        {
            InitiativeParam initPayam = relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 0);
            PassivityParam pasPayam = relation.PassivityParamCollection.FirstOrDefault(e => e.Index == 0);
            // If the block or its 2D table is missing, the rows are left as they are.
            BlockData blockData = BlockDataFactory.Instance.FindBlockData(initPayam.BlockId, template, false);

            if (blockData == null || blockData.Table2D == null || blockData.Table2D.TableParams == null)
            {
                return;
            }

            string noneStr = LanguagePackage.FindKey("None");
            foreach (var table in blockData.Table2D.TableParams)
            {
                foreach (var row in table.RowParams)
                {
                    ParamBase initBase = row.GetParamByParamId(initPayam.ParamId);

                    // 为 None
                    if (initBase.Value == _noneChannelTypeValue)
                    {
                        ParamBase relative = row.GetParamByParamId(pasPayam.ParamId);
                        // The range becomes a single entry keyed by the current value and labeled
                        // None, so that value is the only choice and it shows as None.
                        relative.SetRange(new Dictionary<string, string>() { { relative.Value, noneStr } }, isSetRamValue: true);

                        // Row的意义参数也应该为 None
                        if (row.VirtualParams.Any())
                        {
                            // Only the first virtual parameter is set, and only when the row has
                            // any.
                            row.VirtualParams.FirstOrDefault().SetRamValue(noneStr, false);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 复原删除的防区行
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        private bool RestoreDeletedRows(BaseSourceArgs args)
        {

            TableParam table = null;
            // A SortedDictionary orders the deleted rows by their original index. Inserting them
            // in ascending order puts each one back at its old position: after deleting indexes 4
            // and 1, rows are reinserted at 1 and then at 4.
            SortedDictionary<int, RowItemParam> deletedRows = new SortedDictionary<int, RowItemParam>();
            if (UpdateSource.DeleteRowArgs == args.Source)
            {
                DeleteRowArgs drArgs = args as DeleteRowArgs;
                table = drArgs.CurrentTable;
                deletedRows.Add(drArgs.DeletedIndex, drArgs.DeletedRow);
            }
            else if (UpdateSource.BatchDeleteRowArgs == args.Source)
            {
                BatchDeleteRowArgs bdrArgs = args as BatchDeleteRowArgs;
                // Mismatched index and row counts cannot be paired, so nothing is restored and
                // false is returned.
                if (bdrArgs.DeletedIndexs.Count != bdrArgs.DeletedRows.Count)
                {
                    return false;
                }
                table = bdrArgs.CurrentTable;

                List<int> index = bdrArgs.DeletedIndexs.ToList();
                List<RowItemParam> rows = bdrArgs.DeletedRows.ToList();
                // Indexes and rows are paired by their position in the two collections.
                for (int i = 0; i < bdrArgs.DeletedIndexs.Count; i++)
                {
                    deletedRows.Add(index[i], rows[i]);
                }
            }

            foreach (var deletedRow in deletedRows)
            {
                table.RowParams.Insert(deletedRow.Key, deletedRow.Value);
            }

            return true;
        }
    }
}
