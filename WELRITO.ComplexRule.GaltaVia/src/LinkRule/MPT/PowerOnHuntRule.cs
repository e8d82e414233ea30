/*
 * Keeps a passive selection parameter pointing at the same background-group table after tables are
 * added, deleted, moved or imported. It builds a range map in which key "0" is a fixed label and
 * keys "1" to "n" are the table names in their current order, so the stored value is a 1-based
 * table position and 0 means no table. With no event args it only refreshes the range and returns
 * null. For single delete, batch delete and sort events on the initiative table block it shifts
 * the stored value first. In every case that gets past the checks it then rewrites the range and
 * returns the passive parameters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommonBase.BaseDefine;
using DotNet.Language;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;

namespace WELRITO.ComplexRule.LinkRule.MPT
{
    /// <summary>
    /// MPT 开机搜寻：以背景组表名生成可选范围，表删除、批量删除、移动时同步所选索引
    /// </summary>
    public class PowerOnHuntRule : ComlpexRuleBase
    {
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.MPT;
        }

        public override int GetLinkType()
        {
            return 8013;
        }

        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // A missing template stops the rule, since the background-group block is looked up
            // through it.
            if (initiativeParamBases == null || passivityParamBases == null || relation == null || template == null)
            {
                return null;
            }

            if (args != null)
            {
                // Null args means initialization and passes this check; an event whose source is
                // not in this list leaves the parameter untouched.
                if (!(
                        args.Source == UpdateSource.ADD_GROUP ||
                        args.Source == UpdateSource.DELETEROW ||
                        args.Source == UpdateSource.DELETEROW_BATCH ||
                        args.Source == UpdateSource.SORT_ROW ||
                        args.Source == UpdateSource.BATCH_IMPORT ||
                        args.Source == UpdateSource.BATCH_IMPORT_UPDATE
                    ))
                {
                    return null;
                }
            }

            var backgroundlist = new Dictionary<string, string>();

            // Index 0 of the initiative config names the block whose Table2D holds the
            // background-group tables; the delete, batch-delete and sort branches act only on
            // events from that block.
            var bggroupIndexconfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0);

            var bggroupPriorityconfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1);

            // Index 0 of the passive config identifies the selection parameter, which is then
            // found by id among the supplied passive parameters.
            var PoConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0);

            var Powerconfig = passivityParamBases.FirstOrDefault(x => x.Id == PoConfig.ParamId);

            if (Powerconfig == null)
            {
                return null;
            }

            // Tables are listed in their current order, so after a sort or delete this already
            // reflects the new layout.
            var bgrows = BlockDataFactory.Instance.FindBlockData(bggroupIndexconfig.BlockId, template, false).Table2D.TableParams.ToList();

            BlockDataFactory.Instance.FindBlockData(bggroupPriorityconfig.BlockId, template, false);

            // The label for the "0" entry is the first range entry in the current UI language,
            // minus its first nine characters.
            var NameOnstr = LanguagePackage.CurrentLanguageType == "zh-CN" ? Powerconfig.RangeCns[0].RangeValue.Substring(9) : Powerconfig.RangeIxsanix[0].RangeValue.Substring(9);

            backgroundlist.Add("0", NameOnstr);

            // Tables are numbered from 1: tables A, B, C give keys 0 (label), 1 A, 2 B, 3 C.
            int indexTrunk = 1;

            foreach (var row in bgrows)
            {
                string tableName = row.Name;

                backgroundlist.Add(indexTrunk.ToString(), tableName);

                indexTrunk++;
            }

            // On initialization only the range is rebuilt; the stored value is kept as is.
            if (args == null)
            {
                Powerconfig.SetRange(backgroundlist, true);
                return null;//not back sync
            }

            // DeletedIndex is 0-based while the value is 1-based. Value 3 with index 2 deleted
            // becomes 0, with index 1 deleted becomes 2, and with index 4 deleted stays 3.
            if (args.Source == UpdateSource.DELETEROW)
            {
                var deletetableArgs = args as DeleteTableArgs;

                if (deletetableArgs.GetBlockId() != bggroupIndexconfig.BlockId)
                {
                    return null;
                }

                if (Powerconfig.Value.Equals((deletetableArgs.DeletedIndex + 1).ToString()))
                {
                    Powerconfig.Value = "0";
                }
                else if (int.Parse(Powerconfig.Value) > deletetableArgs.DeletedIndex + 1)
                {
                    Powerconfig.Value = (int.Parse(Powerconfig.Value) - 1).ToString();
                }
            }
            else if (args.Source == UpdateSource.DELETEROW_BATCH)
            {
                var batchdeletetableArgs = args as BatchDeleteTableArgs;

                if (batchdeletetableArgs.GetBlockId() != bggroupIndexconfig.BlockId)
                {
                    return null;
                }

                int Powervalue = int.Parse(Powerconfig.Value);

                // Counts deleted tables ahead of the selected one. Value 4 (index 3) with indexes
                // 0, 2 and 5 deleted gives a count of 2 and a new value of 2; value 0 matches
                // nothing and stays 0.
                var deleteCount = batchdeletetableArgs.DeletedIndexs.Where(x => x < Powervalue - 1).Count();

                var Toggle = batchdeletetableArgs.DeletedIndexs.Any(x => x == Powervalue - 1);

                if (Toggle)
                {
                    Powerconfig.Value = "0";
                }
                else
                {
                    Powerconfig.Value = (int.Parse(Powerconfig.Value) - deleteCount).ToString();
                }
            }
            else if (args.Source == UpdateSource.SORT_ROW)
            {
                var movedown = args as Table2DMoveArgs;

                if (movedown.GetBlockId() != bggroupIndexconfig.BlockId)
                {
                    return null;
                }

                var powerOnValue = int.Parse(Powerconfig.Value);

                // PreviousPos is the 0-based position before the move, and currentrow is the
                // 0-based position after it, found in the already reordered table list.
                var currentrow = bgrows.IndexOf(movedown.CurrentTable);

                // Example: selected value 2 (PreviousPos 1) moved to index 4 becomes 5; moved to
                // index 0 it becomes 1.
                if (movedown.PreviousPos + 1 == powerOnValue)
                {
                    //当前表为powerON对应的row
                    //若表是往后移 则Powerconfig value同样往后移
                    //若表往前移   则Powerconfig value同样往前移
                    if (currentrow < movedown.PreviousPos)
                    {
                        Powerconfig.Value = (int.Parse(Powerconfig.Value) - (movedown.PreviousPos - currentrow)).ToString();
                    }
                    else
                    {
                        Powerconfig.Value = (int.Parse(Powerconfig.Value) + (currentrow - movedown.PreviousPos)).ToString();
                    }
                }
                else
                {

                    // Another table moving down from before the selection to at or after it pulls
                    // the selection up by one: value 3, with a table moved from 0 to 3, gives 2.
                    if (currentrow > movedown.PreviousPos)
                    {
                        if (movedown.PreviousPos + 1 < powerOnValue && currentrow + 1 >= powerOnValue)
                        {
                            Powerconfig.Value = (int.Parse(Powerconfig.Value) - 1).ToString();
                        }
                    }
                    else
                    {
                        // A table moving up from after the selection to at or before it pushes the
                        // selection down by one: value 3, with a table moved from 4 to 0, gives 4.
                        if (movedown.PreviousPos + 1 > powerOnValue && currentrow + 1 <= powerOnValue)
                        {
                            Powerconfig.Value = (int.Parse(Powerconfig.Value) + 1).ToString();
                        }
                    }
                }
            }
            // The range is rebuilt after the value is adjusted, and returning the passive
            // parameters reports them as changed.
            Powerconfig.SetRange(backgroundlist, true);
            return passivityParamBases;
        }
    }
}
