/*
 * Maintains a home-group parameter and the virtual parameters of a VHF_PACKAGE table block; the
 * rule's link type is 6004. When rows are deleted, DeleteRow finds the table whose folder entry
 * matches the home-folder value. It gathers the numbers of the deleted entries, removes those keys
 * from the home-group range and resets the selection if it was removed; related table rows are
 * then deleted through LinkRuleService. Adding tables or rows and updating a template rebuild
 * virtual parameters for that table only. Table deletions, value edits and pre-save checks do
 * nothing. Any other event rebuilds every virtual parameter of the passive block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using CommonBase.BaseDefine;
using WELRITO.ComplexRule.Helpers;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;

namespace WELRITO.ComplexRule
{
    public class UpdateDRANONOHomeGroupRule : VirtualUpdateComplexBase
    {

        public override int GetLinkType()
        {
            return 6004;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.VHF_PACKAGE;
        }

        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases,
            ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (relation == null || initiativeParamBases == null || passivityParamBases == null || !initiativeParamBases.Any())
            {
                return null;
            }

            // Value edits and the pre-save check need no range or virtual parameter work.
            if (args is RowValueChangedArgs || args is CheckCurrentRowBeforeSaveArgs)
            {
                return null;
            }

            // With only one passive parameter there is neither a group nor a folder to work on, so
            // the rule stops.
            if (1 == passivityParamBases.Count)
            {
                return null;
            }

            if (args is DeleteRowArgs || args is BatchDeleteRowArgs)
            {
                // Passive index 3 is the parameter whose range gets trimmed, and index 2 supplies
                // the folder number used to pick the table.
                var homeGrp = passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => 3 == x.Index).ParamId);
                var homeFloder = passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => 2 == x.Index).ParamId);
                if (homeGrp != null && homeFloder != null)
                {
                    DeleteRow(homeGrp, homeFloder, args, relation, template);
                }

                //删除对应Block的行
                LinkRuleService.Instance.DeleteRelateTableRow(template, args, relation);

                // The result holds the group parameter even when it was not found and is therefore
                // null.
                return new List<ParamBase> {homeGrp};
            }

            //内置挡位数据只支持固定个数的增加/删除/更改
            if (args is AddTableArgs)
            {
                // A new table gets its virtual parameters set up right away, so its rows start out
                // complete.
                LinkRuleService.Instance.InitTableVirtualParams(template, relation, (args as AddTableArgs).AddTable);
                return null;
            }
            
            if (args is BatchAddRowArgs)
            {
                LinkRuleService.Instance.InitTableVirtualParams(template, relation, (args as BatchAddRowArgs).CurrentTable);
                return null;
            }

            if (args is UpdateVirtualArgs)
            {
                //模板被更改，如果内置挡位里的虚拟参数还存在的话，也得更新
                foreach (var param in (args as UpdateVirtualArgs).CurrentTable.RowParams)
                {
                    // Old virtual entries with Id -65535 are removed before rebuilding, so
                    // repeated updates do not pile up duplicates.
                    param.VirtualParams.RemoveAll(p => p.Id == -65535);
                }
                LinkRuleService.Instance.InitTableVirtualParams(template, relation, (args as UpdateVirtualArgs).CurrentTable);
                
                return null;
            }
            // Deleting whole tables needs no work from this rule.
            if (args is DeleteTableArgs || args is BatchDeleteTableArgs)
            {
                return null;
            }
            
            // Every remaining event rebuilds all virtual parameters of the block named by the
            // first passive entry.
            LinkRuleService.Instance.InitAllVirtualParams(template, relation, relation.PassivityParamCollection.FirstOrDefault().BlockId);
            
            return null;
        }

        /// <summary>
        /// Trims the group's option range after one or more rows are deleted, and clears the
        /// selected value if it pointed at a removed entry.
        /// </summary>
        private void DeleteRow(ParamBase dranonoHomeGroupParam, ParamBase dranonoHomeFloderParam, BaseSourceArgs args, ComplexLink complexLink, TemplateBase template)
        {
            if (!(args is DeleteRowArgs) && !(args is BatchDeleteRowArgs))
            {
                return;
            }
            
            // The tables searched come from the block of passive index 0.
            var block = BlockDataFactory.Instance.FindBlockData(complexLink.PassivityParamCollection.FirstOrDefault(e => e.Index == 0).BlockId,
                template, false);

            var noList = noneValue;
            // A folder value that is not a number becomes -1, and any negative folder number ends
            // the method.
            if (!int.TryParse(dranonoHomeFloderParam.Value, out noList))
            {
                noList = noneValue;
            }

            if (noList < 0)
            {
                return;
            }
            
            TableParam pageTableParam = null;
            // Every table must carry an attached entry with Id DRANONOStaticFolderID. The loop does
            // not break, so the last matching table wins.
            foreach (var tableParam in block.Table2D.TableParams)
            {
                // Compares the folder number as a string; for example, folder 2 matches an
                // attached value of "2".
                if (tableParam.AttachedData.FirstOrDefault(x => x.Id == DRANONOStaticFolderID).Value.Equals(noList.ToString()))
                {
                    pageTableParam = tableParam;
                }
            }

            if (pageTableParam == null)
            {
                return;
            }
            
            List<int> deleteIndexs = new List<int>();
            if (args is DeleteRowArgs)
            {
                var inArg = args as DeleteRowArgs;
                var result = 0;
                string value = null;

                // Which column holds the deleted entry's number depends on the source block. Rows
                // from the initiative block use passive index 4's parameter, and rows from the
                // passive block use passive index 0's. Values that do not parse as numbers are
                // skipped.
                if (inArg.GetBlockId() == complexLink.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).BlockId)
                {
                    value = inArg.DeletedRow.GetParamByParamId(complexLink.PassivityParamCollection.FirstOrDefault(x => x.Index == 4).ParamId).Value;
                }
                else if (inArg.GetBlockId() == complexLink.PassivityParamCollection.FirstOrDefault(x => x.Index == 0).BlockId)
                {
                    value = inArg.DeletedRow.GetParamByParamId(complexLink.PassivityParamCollection.FirstOrDefault(x => x.Index == 0).ParamId).Value;
                }

                if (int.TryParse(value, out result))
                {
                    deleteIndexs.Add(result);
                }                
            }
            else if (args is BatchDeleteRowArgs)
            {
                var inArg = args as BatchDeleteRowArgs;
                // Batch deletes follow the same column choice as single deletes, adding one number
                // for each row that parses.
                if (inArg.GetBlockId() == complexLink.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).BlockId)
                {
                    inArg.DeletedRows.ToList().ForEach(x =>
                    {
                        int result = 0;
                        if (int.TryParse(x.GetParamByParamId(complexLink.PassivityParamCollection.FirstOrDefault(u => u.Index == 4).ParamId).Value, out result))
                        {
                            deleteIndexs.Add(result);
                        }
                    });
                }
                else if (inArg.GetBlockId() == complexLink.PassivityParamCollection.FirstOrDefault(x => x.Index == 0).BlockId)
                {
                    inArg.DeletedRows.ToList().ForEach(x =>
                    {
                        int result = 0;
                        if (int.TryParse(x.GetParamByParamId(complexLink.PassivityParamCollection.FirstOrDefault(u => u.Index == 0).ParamId).Value, out result))
                        {
                            deleteIndexs.Add(result);
                        }
                    });
                }
            }

            // With nothing to remove, the range and selection stay as they are.
            if (!deleteIndexs.Any())
            {
                return;
            }

            if (dranonoHomeGroupParam.CollectionRange == null)
            {
                return;
            }

            var range = dranonoHomeGroupParam.CollectionRange.Values;
            if (range == null || !range.Any())
            {
                return;
            }
            // Keys are sorted as strings, so "10" comes before "2". Each key must parse as an int.
            // For example, a range {"1","2","3"} with 2 deleted becomes {"1","3"}.
            var keys = range.Keys.ToList();
            keys.Sort();
            var newRange = new Dictionary<string, string>();
            for (int i = 0; i < keys.Count; i++)
            {
                if (!deleteIndexs.Contains(int.Parse(keys[i])))
                {
                    newRange.Add(keys[i], range[keys[i]]);
                }
            }

            // The trimmed dictionary replaces the whole range.
            dranonoHomeGroupParam.SetRange(newRange,true);

            var noNewList = -1;
            // If the current value does not parse, TryParse overwrites the -1 with 0, and 0 is
            // written back.
            int.TryParse(dranonoHomeGroupParam.Value, out noNewList);
            if (deleteIndexs.Contains(noNewList))
            {
                noNewList = noneValue;
            }

            // A selection that pointed at a deleted entry becomes -1 (noneValue).
            dranonoHomeGroupParam.SetRamValue(noNewList.ToString(), false);
        }

        /// <summary>
        /// Marks "no folder" or "no selection" throughout DeleteRow.
        /// </summary>
        private readonly int noneValue = -1;
        /// <summary>
        /// Id of the attached entry on each table that holds its folder number.
        /// </summary>
        private readonly int DRANONOStaticFolderID = 4513;
    }
}
