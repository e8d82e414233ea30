/*
 * Rule 2026 for MT products keeps group-selection parameters in step with the sub-tables of the
 * scan-group list block and the home-group list block. Each such parameter stores a 1-based
 * position into a block's TableParams, where "0" means none. UpdateParam rebuilds the parameter's
 * option range from the current table names and renumbers the stored value after a single delete,
 * a batch delete or a move. AppliedPassivityParamRule applies this to the dynamic scan list
 * parameter against the scan-group block. AppliedPassivityBlockRule applies it to the scan-group
 * and home-group columns of the sub-group block, both in its row template and in every existing
 * row.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using WELRITO.Data;
using WELRITO.Config;
using CommonBase.BaseDefine;
using WELRITO.Data.BusinessData;
using DBService.Common.EnumsDefine;
using G2CPS.DBService.Common.EnumsDefine;
using G2CPS.DBService.Config;
using WELRITO.DataBaseService;
using WELRITO.DataManager;
using DotNet.Log4Net;
using DotNet.Language;

namespace WELRITO.ComplexRule
{
    internal class ScanGroupListChangeRule : ComlpexRuleBase
    {
        /// <summary>
        /// The param rule goes on only if the passive params include this dynamic scan list id.
        /// </summary>
        private readonly int _dynamicScanListParamId = 2123;
        private readonly int _scanGroupListParamId = 3735;
        private readonly int _homeGroupListParamId = 5995;
        /// <summary>
        /// This block must be among the passive blocks. Its Table2D rows carry the two group
        /// columns, identified by the scan-group and home-group list param ids.
        /// </summary>
        private readonly int _subGroupBlockId = 545;
        private readonly int _scanGroupListBlockId = 786;
        private readonly int _homeGroupListBlockId = 890;

        public override int GetLinkType()
        {
            return 2026;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.MT;
        }

        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null || passivityParamBases == null || relation == null || !initiativeParamBases.Any() || !passivityParamBases.Any())
            {
                return null;
            }

            // Only null args or the sources 删除界面, 批量删除, 初始化, 移动界面 and 通道联动 get past this check.
            // Any other source leaves the parameter untouched.
            if(args != null && UpdateSource.删除界面 != args.Source && UpdateSource.批量删除 != args.Source && UpdateSource.初始化 != args.Source 
                && UpdateSource.移动界面 != args.Source && UpdateSource.通道联动 != args.Source)
            {
                return null;
            }

            // The change has to come from an initiative parameter that lives in the scan-group
            // list block.
            if (!relation.InitiativeParamCollection.Any(p => p.BlockId.Equals(_scanGroupListBlockId)))
            {
                return null;
            }

            if (!passivityParamBases.Any(p => p.Id.Equals(_dynamicScanListParamId)))
            {
                return null;
            }
            var passivityParam = passivityParamBases.FirstOrDefault(p => p.Id.Equals(_dynamicScanListParamId));
            var groupListBlock = BlockDataFactory.Instance.FindBlockData(_scanGroupListBlockId, template, false);

            if (null == groupListBlock)
            {
                return null;
            }

            // A false result, such as a value of "0" or a non-numeric value, reports nothing, even
            // though UpdateParam has already rebuilt the range.
            if (!UpdateParam(passivityParam, groupListBlock.Table2D.TableParams, args))
            {
                return null;
            }
            return new List<ParamBase> { passivityParam };
        }

        protected override ICollection<BlockData> AppliedPassivityBlockRule(ICollection<ParamBase> initiativeParamBases, ICollection<BlockData> passivityBlockDatas, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null || passivityBlockDatas == null || relation == null || !initiativeParamBases.Any() || !passivityBlockDatas.Any())
            {
                return null;
            }

            // These are the same source and origin checks as in the param rule, so both entry
            // points react to the same events.
            if (args != null && UpdateSource.删除界面 != args.Source && UpdateSource.批量删除 != args.Source && UpdateSource.初始化 != args.Source
                && UpdateSource.移动界面 != args.Source && UpdateSource.通道联动 != args.Source)
            {
                return null;
            }


            if (!relation.InitiativeParamCollection.Any(p => p.BlockId.Equals(_scanGroupListBlockId)))
            {
                return null;
            }

            // Both list blocks must exist in the template, because their sub-tables define the
            // option lists.
            var scanGroupBlock = BlockDataFactory.Instance.FindBlockData(_scanGroupListBlockId, template, false);
            if (null == scanGroupBlock)
            {
                return null;
            }

            var homeGroupBlock = BlockDataFactory.Instance.FindBlockData(_homeGroupListBlockId, template, false);
            if (null == homeGroupBlock)
            {
                return null;
            }

            BlockData subGroupBlock = null;
            // The sub-group block is found by id among the passive blocks and then fetched again
            // from the template through the factory.
            foreach (var block in passivityBlockDatas)
            {
                if (block.ID.Equals(_subGroupBlockId))
                {
                    subGroupBlock = BlockDataFactory.Instance.FindBlockData(block.ID, template, false);
                    break;
                }

            }

            if (null == subGroupBlock)
            {
                return null;
            }

            // Each source block is paired with the template column it feeds. The template column
            // and every existing row's copy of that column get the same update.
            Dictionary<BlockData, ParamBase> paramBasePairs = new Dictionary<BlockData, ParamBase>();
            paramBasePairs.Add(scanGroupBlock, subGroupBlock.Table2D.DataTemplate.GetParamByParamId(_scanGroupListParamId));
            paramBasePairs.Add(homeGroupBlock, subGroupBlock.Table2D.DataTemplate.GetParamByParamId(_homeGroupListParamId));

            foreach(var pair in paramBasePairs)
            {
                var param = pair.Value;
                var block = pair.Key;
                if (null == param)
                {
                    // A missing template column stops the rule with null, even if the first pair
                    // has already been updated.
                    return null;
                }

                // Args pass on only when they concern this block, so a delete in the home-group
                // block does not renumber the scan-group column. With null blockArgs, UpdateParam
                // only rebuilds the range.
                var blockArgs = null == args || args.GetBlockId().Equals(block.ID) ? args : null;
                UpdateParam(param, block.Table2D.TableParams, blockArgs);
                foreach (var table in subGroupBlock.Table2D.TableParams)
                {
                    foreach (var row in table.RowParams)
                    {
                        var rowParam = row.GetParamByParamId(param.Id);
                        if (null != rowParam)
                        {
                            UpdateParam(rowParam, block.Table2D.TableParams, blockArgs);
                        }
                    }
                }
            }
            
            return new List<BlockData> { subGroupBlock };
        }


        /// <summary>
        /// Returns true when param ends up holding a positive table position, after any
        /// renumbering. It returns false for null inputs or for a value of "0", a non-numeric value
        /// or a non-positive value.
        /// </summary>
        private bool UpdateParam(ParamBase param, System.Collections.ObjectModel.ObservableCollection<TableParam> tables, BaseSourceArgs args)
        {
            if(null == param || null == tables)
            {
                return false;
            }
            // Option keys are "0" for the localized None entry, then "1" to "n" for the n tables
            // by name. For example, tables A and B give {0: None, 1: A, 2: B}.
            var dic = new Dictionary<string, string>();
            dic.Add("0", LanguagePackage.FindKey("None"));
            for(int i = 0; i < tables.Count; i++)
            {
                if (!dic.ContainsKey((i + 1).ToString()))
                {
                    dic.Add((i + 1).ToString(), tables[i].Name);
                }
            }

            param.SetRange(dic, true);

            if (param.Value.Equals("0"))
            {
                return false;
            }
            var paramValue = GetInt(param.Value, 0);
            if(0 >= paramValue)
            {
                return false;
            }
            
            int index = paramValue;
            // With no args the range is refreshed and the stored value is kept.
            if (null == args)
            {
                return true;
            }
            if (UpdateSource.删除界面 == args.Source)
            {
                var deletedArg = args as DeleteTableArgs;
                // pos turns the 1-based value into the 0-based table index the args use. Deleting
                // the selected table resets the value to "0", and deleting an earlier table shifts
                // it down by one. For example, value 3 with DeletedIndex 0 becomes 2.
                int pos = index - 1;
                if (deletedArg.DeletedIndex.Equals(pos))
                {
                    param.SetRamValue("0", false);
                }else if(pos > deletedArg.DeletedIndex)
                {
                    param.SetRamValue((--index).ToString(), false);
                }

            }else if(UpdateSource.批量删除 == args.Source)
            {
                var deletedArg = args as BatchDeleteTableArgs;
                // Hits on the selected table are matched against the zero-based pos, and the
                // shift below counts deleted indexes that are lower than the zero-based pos; for
                // example, value 4 with deletes {0,1} becomes 2.
                if(deletedArg.DeletedIndexs.Count(p=>(p + 1).Equals(index)) > 0)
                {
                    param.SetRamValue("0", false);
                }
                else
                {
                    int pos = index - 1;
                    // When no lower index was deleted, the value is left unwritten.
                    var result = deletedArg.DeletedIndexs.Count(p => p < pos);
                    if(0 < result)
                    {
                        param.SetRamValue((index - result).ToString(), false);
                    }
                }

            }else if(UpdateSource.移动界面 == args.Source)
            {
                var movedArgs = args as Table2DMoveArgs;
                // toPos is the index where CurrentTable now sits in tables.
                int toPos = tables.IndexOf(movedArgs.CurrentTable);
                int pos = index - 1;
                // If the selected table moved, the value follows it to toPos + 1. A table moving
                // from after pos to at or before it pushes the selection back by one, and one
                // moving from before pos to at or after it pulls the selection forward. For
                // example, value 2 (pos 1) with a move from 3 to 0 becomes 3.
                if (movedArgs.PreviousPos.Equals(pos))
                {
                    param.SetRamValue((toPos + 1).ToString(), false);
                }else if(movedArgs.PreviousPos > pos && toPos <= pos)
                {
                    param.SetRamValue((++index).ToString(), false);
                }else if(movedArgs.PreviousPos < pos && toPos >= pos)
                {
                    param.SetRamValue((--index).ToString(), false);
                }

            }
            // The sources 初始化 and 通道联动 reach here with only the range rebuilt.
            return true;
        }
        /// <summary>
        /// Any parse failure yields defaultValue. For example, "abc" gives 0, which makes
        /// UpdateParam return false.
        /// </summary>
        private int GetInt(string value, int defaultValue)
        {
            int result = defaultValue;
            bool success = false;
            try
            {
                success = Int32.TryParse(value, out result);
            }
            catch
            {
            }
            return success ? result : defaultValue;
        }
    }
}
