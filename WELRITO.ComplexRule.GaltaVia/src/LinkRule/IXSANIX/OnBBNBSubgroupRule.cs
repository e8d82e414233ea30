using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.Config;
using WELRITO.ComplexRule.LinkRuleBase;
using WELRITO.DataManager;
using WELRITO.Data.BusinessData;
using CommonBase.BaseDefine;
using DotNet.Language;

namespace WELRITO.ComplexRule.LinkRule.IXSANIX
{
    /// <summary>
    /// Keeps two passive dimension selectors (indices 0 and 1) limited to the subgroups that rows
    /// of the dimension table actually reference. On a CPCreateCP update it instead writes the
    /// position of the selected dimension into further passive parameters.
    /// </summary>
    public class OnBBNBSubgroupRule : ComlpexRuleBase
    {

        /// <summary>
        /// Serves both as the key of the "None" choice and as the fallback selection when a stored
        /// value is not an integer.
        /// </summary>
        private readonly int _noneValue = -1;
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.ProductParameterTag;
        }

        public override int GetLinkType()
        {
            return 0x000009C5;
        }

        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases,
                                                                     ICollection<ParamBase> passivityParamBases,
                                                                     ComplexLink relation,
                                                                     BaseSourceArgs args,
                                                                     TemplateBase template = null)
        {

            // Missing or empty inputs yield null rather than the passive collection, so callers
            // get nothing to apply.
            if (initiativeParamBases == null || passivityParamBases == null || relation == null || !initiativeParamBases.Any() || !passivityParamBases.Any())
            {
                return null;
            }
            // With no event, the ranges are rebuilt unconditionally. Execution then falls through
            // every type test below and reaches the final return.
            if (args == null)
            {
                InitAndUpdate(initiativeParamBases, passivityParamBases, relation, template);
            }
            if (args is ValueChangedArgs)
            {
                // Only a change to the initiative parameter at index 0 triggers a rebuild; edits
                // to any other parameter leave the ranges as they are.
                if ((args as ValueChangedArgs).CurrentParamBase.Id.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).ParamId))
                {
                    InitAndUpdate(initiativeParamBases, passivityParamBases, relation, template);
                }
            }
            else if (args is RowChangedArgs)
            {
                // Row changes are matched by block: only rows of the index 0 block, the table set
                // holding the subgroups, cause a rebuild.
                if ((args as RowChangedArgs).CurrentTable.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).BlockId))
                {
                    InitAndUpdate(initiativeParamBases, passivityParamBases, relation, template);
                }
            }
            else if (args is AddTableArgs || args is DeleteTableArgs || args is BatchDeleteTableArgs)
            {
                // The table-level add and delete argument types are read through dynamic, so each
                // must expose CurrentTable2dParam. The lookup is resolved at run time, not checked
                // at compile time.
                if ((args as dynamic).CurrentTable2dParam.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).BlockId))
                {
                    InitAndUpdate(initiativeParamBases, passivityParamBases, relation, template);
                }
            }
            else if (args is AddRowArgs || args is DeleteRowArgs || args is BatchAddRowArgs || args is BatchDeleteRowArgs)
            {
                // Row additions and deletions are compared with the index 1 block, the dimension
                // table, because they change which subgroup positions are referenced.
                if ((args as dynamic).CurrentTable.BlockID.Equals(relation.InitiativeParamCollection.FirstOrDefault(x => 1 == x.Index).BlockId))
                {
                    InitAndUpdate(initiativeParamBases, passivityParamBases, relation, template);
                }
            }
            else if (args != null && args.Source == UpdateSource.CPCreateCP)
            {
                // Indices 2 and 3 are reset to "0" before the position at index 5 is computed.
                passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 2).ParamId).Value = "0";
                passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 3).ParamId).Value = "0";
                var passValue = passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 5).ParamId);
                var passKey = passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 6).ParamId);
                var dimensionBB = passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0).ParamId);
                var dimensionNB = passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 1).ParamId);
                var tx = BlockDataFactory.Instance.FindBlockData((uint)relation.InitiativeParamCollection.FirstOrDefault(e => 1 == e.Index).BlockId, template).Table;
                List<string> subgroupindex = new List<string>();
                // Collects the index 1 parameter of each dimension row in row order, so a list
                // position equals the row's ordinal. Rows lacking that parameter are skipped,
                // which shifts later positions down.
                tx.RowParams.ToList().ForEach(r =>
                {
                    ParamBase param = r.GetParamByParamId((int)relation.InitiativeParamCollection.FirstOrDefault(e => 1 == e.Index).ParamId);
                    if (param != null)
                    {
                        subgroupindex.Add(param.Value);
                    }
                });

                ParamBase PP = passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 4).ParamId);
                // The mode at index 4 chooses the source: "3" uses the BB dimension and "2" uses
                // the NB dimension. Any other value leaves indices 5 and 6 unchanged. For example,
                // with rows ["0","2","5"] and BB value "2", index 5 becomes "1". An absent value
                // gives "-1", matching _noneValue.
                if (PP.Value=="3")
                {
                    passValue.Value = subgroupindex.IndexOf(dimensionBB.Value).ToString();
                    passKey.Value = "0";
                }
                else if (PP.Value == "2") 
                {
                    passValue.Value = subgroupindex.IndexOf(dimensionNB.Value).ToString();
                    passKey.Value = "0";
                }
            }
            // Returns the same collection it received, with its elements modified in place.
            return passivityParamBases;
        }
        private void InitAndUpdate(ICollection<ParamBase> initiativeParamBases,
            ICollection<ParamBase> passivityParamBases,
            ComplexLink relation,
            TemplateBase template)
        {
            var tbll2d = BlockDataFactory.Instance.FindBlockData((uint)relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 0).BlockId, template).Table2D;
            var dimtable = BlockDataFactory.Instance.FindBlockData((uint)relation.InitiativeParamCollection.FirstOrDefault(e => 1 == e.Index).BlockId, template).Table;
            var parambase = passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0).ParamId);    //当前BB维度被依赖项
            List<string> subgroupindex = new List<string>();
            // Builds the same row-ordered list of referenced subgroup positions as the CPCreateCP
            // branch.
            dimtable.RowParams.ToList().ForEach(r =>
            {
                ParamBase param = r.GetParamByParamId((int)relation.InitiativeParamCollection.FirstOrDefault(e => 1 == e.Index).ParamId);
                if (param != null)
                {
                    subgroupindex.Add(param.Value);
                }
            });
            Dictionary<string, string> enumselect = new Dictionary<string, string>();
            // The "None" entry is added first, so it always leads the range even when no row
            // references a subgroup.
            enumselect.Add(_noneValue.ToString(), LanguagePackage.FindKey("None"));
            // Each table position that some row references becomes a choice keyed by that
            // position, with the table's name as its label. For example, tables A, B and C with
            // rows referencing "0" and "2" give {-1: None, 0: A, 2: C}.
            for (int index = 0; index < tbll2d.TableParams.Count; index++)
            {
                if (subgroupindex.Contains(index.ToString()))
                {
                    string name = tbll2d.TableParams[index].Name;
                    if (!enumselect.ContainsKey(name))
                    {
                        enumselect.Add(index.ToString(), name);
                    }
                }

            }
            int BBIndex;
            // A stored value that parses as an integer is carried over as is; anything else falls
            // back to -1.
            if (!int.TryParse(parambase.Value, out BBIndex))
            {
                BBIndex = _noneValue;
            }
            // The range is replaced before the value is written back, so the new value is set
            // against the rebuilt choices.
            parambase.SetRange(enumselect, true);
            parambase.SetRamValue(BBIndex.ToString(), false);
            var parambase1 = passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => 1 == x.Index).ParamId);//依赖项NB维度
            int NBIndex;
            if (!int.TryParse(parambase1.Value, out NBIndex))
            {
                NBIndex = _noneValue;
            }
            // The NB selector receives the identical range, so both dimensions offer the same
            // subgroups.
            parambase1.SetRange(enumselect, true);
            parambase1.SetRamValue(NBIndex.ToString(), false);
        }
    }
}
