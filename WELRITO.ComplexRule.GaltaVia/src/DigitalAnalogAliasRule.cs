/*
 * Keeps the alias values of linked rows distinct across a set of blocks. When rows are added
 * singly or in a batch, or a table is queried with IncludeSelf set, the names already held by the
 * passive blocks are gathered with the affected rows left out. Each affected alias is then
 * renumbered by its trailing digits until it clashes with none of those names. When a row value
 * changes, the edited alias is instead compared with each initiative block's table and flagged as
 * duplicated, without being renamed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.ComplexRule;
using WELRITO.Data.BusinessData;
using WELRITO.Config;
using CommonBase.BaseDefine;
using WELRITO.Data;
using WELRITO.Special;
using WELRITO.DataBaseService;
using WELRITO.DataManager;
using System.Text.RegularExpressions;

namespace WELRITO.ComplexRule
{
    /// <summary>
    /// 遥测与遥信间控区规则,加载时调整名称
    /// 遥测与遥信间控区规则,新增时调整名称
    /// </summary>
    public class DigitalAnalogAliasRule : ComlpexRuleBase
    {
        public override int GetLinkType()
        {
            return 2008;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.G2;
        }

        /// <summary>
        /// Returns null or an empty list in every path; its effect is the renaming or validation
        /// result written onto the alias parameter.
        /// </summary>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null ||
                passivityParamBases == null ||
                relation == null ||
                !initiativeParamBases.Any() ||
                !passivityParamBases.Any())
            {
                return null;
            }

            switch (args)
            {
                case QueryTableDataArgs _:

                    var queryArgs = args as QueryTableDataArgs;
                    var paramId = relation.PassivityParamCollection.FirstOrDefault(x => x.BlockId == queryArgs.GetBlockId()).ParamId;
                    var currAlias = queryArgs.CurrentRow.GetParamByParamId(paramId);

                    // currAlias is read before this check, but when IncludeSelf is false nothing
                    // is adjusted.
                    if (!queryArgs.IncludeSelf)
                    {
                        return new List<ParamBase>();
                    }

                    var iBlockDatas = relation.PassivityParamCollection.Select(x => BlockDataFactory.Instance.FindBlockData(x.BlockId, template, false)).ToList();
                    // The current row goes into the exclusion list so its own alias is not
                    // gathered as an existing name and counted as a clash with itself.
                    var newRows = new List<RowItemParam>(){queryArgs.CurrentRow };
                    var names = GetBlockNames(iBlockDatas, relation, newRows).ToList();

                    InitiativeParam initiativeParam = relation.InitiativeParamCollection.FirstOrDefault(x => x.BlockId == args.GetBlockId());
                    AdjustAlias(currAlias, initiativeParam, names, queryArgs.CurrentTable, newRows, currAlias.ParamId);
                    return new List<ParamBase>();
            }

            var modifyArgs = args as RowValueChangedArgs;
            if (modifyArgs == null)
            {
                return null;
            }

            var srcParamBase = modifyArgs.CurrentRow.GetParamByParamId(modifyArgs.ParamId);
            if (srcParamBase == null)
            {
                return null;
            }

            // Initiative blocks are checked in turn. A missing block or table ends the whole check
            // with null, and the first duplicate found stops the loop with the error left on
            // srcParamBase.
            for (var i = 0; i < relation.InitiativeParamCollection.Count; i++)
            {
                var block = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection[i].BlockId, template, false);
                if (block == null || block.Table == null || block.Table.RowParams == null)
                {
                    return null;
                }

                // -5 marks that the relation has no passive entry for this block, and such a block
                // is skipped.
                var param = -5;
                // TiggerWay 7 takes the parameter id from the passive parameter list; any other
                // value takes it from the passive block list.
                if (relation.TiggerWay == 7)
                {
                    param = relation.PassivityParamCollection.FirstOrDefault(x => x.BlockId == block.ID)?.ParamId ?? -5;
                }
                else
                {
                    param = relation.PassivityBlockCollection.FirstOrDefault(x => x.BlockId == block.ID)?.ParamId ?? -5;
                }
                
                if (param != -5)
                {
                    // ModifyRow mode only flags a clash, so the edited value is not rewritten
                    // here.
                    if (!CheckAliasAvailable(srcParamBase, block, param, ControlType.ModifyRow))
                    {
                        break;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Renames newly added aliases against the names in the passive blocks and returns the
        /// passive blocks. Args of any other type fall through the switch and also get the blocks
        /// back.
        /// </summary>
        protected override ICollection<BlockData> AppliedPassivityBlockRule(ICollection<ParamBase> initiativeParamBases, 
            ICollection<BlockData> passivityBlockDatas, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null ||
                passivityBlockDatas == null ||
                relation == null ||
                !initiativeParamBases.Any() ||
                !passivityBlockDatas.Any() ||
                args == null)
            {
                return null;
            }

            // The initiative parameter whose block matches the event's block supplies the
            // parameter id read from the new rows.
            var initiativePatam = relation.InitiativeParamCollection.FirstOrDefault(x => x.BlockId == args.GetBlockId());
            if (initiativePatam == null)
            {
                return null;
            }

            var blocks = passivityBlockDatas.ToList();
            var newRows = new List<RowItemParam>();

            switch (args)
            {
                case AddRowArgs _:

                    var addArgs = args as AddRowArgs;
                    var newRow = addArgs.CurrentRow;
                    var newTable = addArgs.CurrentTable;
                    if (newRow == null)
                    {
                        return null;
                    }

                    var newAlias = newRow.GetParamByParamId(initiativePatam.ParamId);
                    var names = GetBlockNames(blocks, relation, new List<RowItemParam>() { newRow });
                    AdjustAlias(newAlias, initiativePatam, names, newTable, new List<RowItemParam>() { newRow }, initiativePatam.ParamId);

                    break;
                // The new rows are taken to be the last AddCount rows of the table; with 10 rows
                // and AddCount 3 they are indices 7, 8 and 9.
                case BatchAddRowArgs _:
                    var batchArgs = args as BatchAddRowArgs;
                    var batchTable = batchArgs.CurrentTable;
                    var addCnt = batchArgs.AddCount;
                    // When the table holds no more rows than were added, nothing is renamed and
                    // null is returned.
                    if (batchTable.RowParams.Count <= addCnt)
                    {
                        return null;
                    }
                    for (var i = batchTable.RowParams.Count - addCnt; i < batchTable.RowParams.Count; i++)
                    {
                        newRows.Add(batchTable.RowParams[i]);
                    }

                    // All new rows are excluded here, so the list holds only names that existed
                    // before the batch.
                    var batchNames = GetBlockNames(blocks, relation, newRows).ToList();

                    for (var i = batchTable.RowParams.Count - addCnt; i < batchTable.RowParams.Count; i++)
                    {
                        var row = batchTable.RowParams[i];
                        var alias = row.GetParamByParamId(initiativePatam.ParamId);
                        AdjustAlias(alias, initiativePatam, batchNames, batchTable, newRows, initiativePatam.ParamId);
                        // Appending each settled alias makes later rows in the same batch avoid
                        // it. Two new rows both named "AI1", against an existing "AI1", become
                        // "AI2" and then "AI3".
                        batchNames.Add(alias.Value);
                        newRows.Remove(row);
                    }
                    break;
            }


            return passivityBlockDatas;
        }

        /// <summary>
        /// 调整别名
        /// </summary>
        private bool AdjustAlias(ParamBase alias, InitiativeParam param, IEnumerable<string> allNames, TableParam table, List<RowItemParam> newRows, int paramId)
        {
            // A null alias reports failure. With no existing names there is nothing to clash with,
            // so the alias is accepted without even the blank check.
            if (alias == null)
            {
                return false;
            }

            if (!allNames.Any())
            {
                return true;
            }

            var res = CheckAliasAvailableNew(allNames, alias, ControlType.AddRow, table, newRows, paramId);
            return res;
        }

        private bool CheckAliasAvailableNew(IEnumerable<string> names, ParamBase alias, ControlType cType, TableParam table, List<RowItemParam> newRows, int paramId)
        {
            // A blank alias gets the NullAlias result; otherwise any earlier result is cleared
            // before the comparison.
            if (string.IsNullOrWhiteSpace(alias.UiValue))
            {
                alias.SetValidateResult(ErrorTypeEnum.NullAlias);
                return false;
            }

            alias.SetValidateResult();

            if (names == null)
            {
                return true;
            }
            // Names are compared after trimming, so "AI1 " and "AI1" count as the same.
            var same = names.Where(x => x.Trim() == alias.Value.Trim());
            if (!same.Any())
            {
                return true;
            }

            // ModifyRow never renames; it only reports the duplicate.
            if (cType == ControlType.ModifyRow)
            {
                alias.SetValidateResult(ErrorTypeEnum.DuplicatedAlias);
                return false;
            }

            // index is the trailing number of the matched name. indexLen is its digit count only
            // when the alias itself ends in digits, so preFix is the alias with that number cut
            // off.
            var index = ExtractSeqIndexFrom(same.FirstOrDefault());
            var indexLen = Regex.IsMatch(alias.Value, @"\d+$") ? index.ToString().Length : 0;
            var preFix = alias.Value.Substring(0, alias.Value.Length - indexLen);
            // Only names with the same prefix are considered, and among them only the longest
            // ones. For "AI3" with names "AI3", "AI5" and "AI12", the longest group is just
            // "AI12".
            var builds = names.OrderBy(x => x.Length).Where(x => x.StartsWith(preFix)).ToList();
            var len = builds.LastOrDefault().Length;
            var once = builds.Where(x => x.Length == len).ToList();

            // Sorting equal-length names in descending case-insensitive order puts the largest
            // number first when the numbers have the same width. In the example above max becomes
            // 12 and the alias becomes "AI13".
            once.Sort(delegate (string m, string n)
            {
                return string.Compare(n, m, StringComparison.OrdinalIgnoreCase);
            });

            var max = ExtractSeqIndexFrom(once.FirstOrDefault());

            // When the longest names carry a smaller number or none, counting continues from the
            // alias's own number. "AI9" against "AI9" and "AIxy" has max 0 and becomes "AI10".
            // "Temp" against only "Temp" has index 0 and max 0 and becomes "Temp1".
            if (index > max)
            {
                alias.Value = alias.Value.Substring(0, alias.Value.Length - indexLen) + (index + 1).ToString();
            }
            else
            {
                alias.Value = alias.Value.Substring(0, alias.Value.Length - indexLen) + (max + 1).ToString();
            }

            // The chosen number can still collide with a name outside the longest group. "AI3"
            // against "AI3", "AI4" and "AIxy" first becomes "AI4", and this pass moves it to
            // "AI5".
            CorrectValidedAlias(names, alias);
            return true;
        }

        /// <summary>
        /// Uses exact Contains without trimming and recurses until the value is absent from names.
        /// The value ends in digits here because the caller has just appended a number, so each
        /// step replaces that number with the next one.
        /// </summary>
        private void CorrectValidedAlias(IEnumerable<string> names, ParamBase alias)
        {
            if (names.Contains(alias.Value))
            {
                var max = ExtractSeqIndexFrom(alias.Value);
                alias.Value = alias.Value.Substring(0, alias.Value.Length - max.ToString().Length) + (max + 1).ToString();
                CorrectValidedAlias(names, alias);
            }
        }

        /// <summary>
        /// Concatenates the aliases of every block, duplicates included. The parameter id comes
        /// from the passive block list when it has entries and from the passive parameter list
        /// otherwise.
        /// </summary>
        private IEnumerable<string> GetBlockNames(List<BlockData> listBlock, ComplexLink relation, ICollection<RowItemParam> newRows = null)
        {
            if (listBlock == null || relation == null)
            {
                return new List<string>();
            }

            var all = new List<string>();
            for (var i = 0; i < listBlock.Count; i++)
            {
                var block = listBlock[i];
                var paramId = -1;
                if (relation.PassivityBlockCollection != null && relation.PassivityBlockCollection.Count > 0)
                {
                    paramId = relation.PassivityBlockCollection.FirstOrDefault(x => x.BlockId == block.ID).ParamId;
                }
                else
                {
                    paramId = relation.PassivityParamCollection.FirstOrDefault(x => x.BlockId == block.ID).ParamId;
                }
                var names = GetBlockParamAlias(block, paramId, newRows);
                all.AddRange(names);
            }
            return all;
        }

        /// <summary>
        /// Reads the alias at paramId from each row of the block, skipping the rows in newRows. The
        /// result is lazy and is enumerated by the caller's AddRange.
        /// </summary>
        private IEnumerable<string> GetBlockParamAlias(BlockData block, int paramId, ICollection<RowItemParam> newRows = null)
        {
            if (block == null)
            {
                return new List<string>();
            }

            var names = block.Table.RowParams.Where(x => !newRows.Contains(x)).Select(x => x.GetParamByParamId(paramId)).Select(x => x.Value);
            return names;
        }

        /// <summary>
        /// Row-by-row variant used by the value-changed path. A row whose trimmed value matches and
        /// whose UniqueId differs is a clash; the UniqueId test keeps the alias from matching its
        /// own parameter.
        /// </summary>
        private bool CheckAliasAvailable(ParamBase alias, BlockData block, int paramId, ControlType cType)
        {
            if (string.IsNullOrWhiteSpace(alias.UiValue))
            {
                alias.SetValidateResult(ErrorTypeEnum.NullAlias);
                return false;
            }

            alias.SetValidateResult();

            if (block == null ||
                block.Table == null ||
                block.Table.RowParams == null)
            {
                return true;
            }

            var rows = block.Table.RowParams.ToList();
            for (var i = 0; i < rows.Count; i++)
            {
                var row = rows[i];
                var param = row.GetParamByParamId(paramId);
                if (alias.Value.Trim() == param.Value.Trim() && alias.UniqueId != param.UniqueId)
                {
                    if (cType == ControlType.AddRow)
                    {
                        var max = ExtractSeqIndexFrom(param.Value);
                        alias.Value = alias.Value.Substring(0, alias.Value.Length - max.ToString().Length) + (max + 1).ToString();
                        // After a rename in AddRow mode the scan restarts from the first row,
                        // since the new value may match a row already passed.
                        i = -1;
                    }
                    else if (cType == ControlType.ModifyRow)
                    {
                        alias.SetValidateResult(ErrorTypeEnum.DuplicatedAlias);
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Returns the number formed by the digits at the end of title, or 0 when there are none;
        /// "AI12" gives 12 and "Temp" gives 0.
        /// </summary>
        private int ExtractSeqIndexFrom(string title)
        {
            var pattern = @"\d+$";
            var match = Regex.Matches(title, pattern).Cast<Match>().Select(mac => mac).LastOrDefault();
            var number = 0;
            if (match != null)
            {
                // The pattern is anchored at the end, so there is at most one match. A digit run
                // too long for int fails TryParse and leaves number at 0.
                int.TryParse(match.Value, out number);
            }

            return number;
        }
    }
}
