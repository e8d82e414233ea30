/*
 * Copies a changed channel alias into the choice lists of a two-dimensional priority table. A row
 * change in the block of the first initiative setting counts as channel type "0" and reads the
 * row's id and alias through the third and first settings. A change anywhere else counts as type
 * "1" and uses the fourth and second settings. For each table entry whose type column (third
 * passive setting) matches, the display text stored under that id in both priority ranges (first
 * two passive settings) is replaced with the alias.
 */
using System.Collections.Generic;
using System.Linq;
using CommonBase.BaseDefine;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;

namespace WELRITO.ComplexRule.LinkRule.PDC
{
    public class ChAliasChangePriorityChRule : ComlpexRuleBase
    {
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.AD;
        }

        public override int GetLinkType()
        {
            return 9006;
        }

        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (args == null || initiativeParamBases == null || passivityParamBases == null || relation == null || !initiativeParamBases.Any() || !passivityParamBases.Any())
            {
                return null;
            }

            InitiativeParam chAliasConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0);
            InitiativeParam dChAliasConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1);
            InitiativeParam chIdConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2);
            InitiativeParam dChIdConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 3);
            PassivityParam ChTypeConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 2);

            // The current row is read from RowChangedArgs, so other event kinds stop here before
            // any block is looked up.
            if (!(args is RowChangedArgs))
            {
                return null;
            }

            PassivityParam PriorityCh1Config = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0);
            PassivityParam PriorityCh2Config = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 1);

            BlockData blockData = BlockDataFactory.Instance.FindBlockData(PriorityCh1Config.BlockId, template, false);

            if (blockData.Table2D.TableParams == null || blockData.Table2D.TableParams.Count <= 0)
            {
                return null;
            }

            RowItemParam currentRow = (args as RowChangedArgs).CurrentRow;
            string chType;
            ParamBase idParam;
            ParamBase aliasParam;

            if (args.GetBlockId() == chAliasConfig.BlockId)
            {
                chType = "0";
                idParam = currentRow.GetParamByParamId(chIdConfig.ParamId);
                aliasParam = currentRow.GetParamByParamId(chAliasConfig.ParamId);
            }
            else
            {
                chType = "1";
                idParam = currentRow.GetParamByParamId(dChIdConfig.ParamId);
                aliasParam = currentRow.GetParamByParamId(dChAliasConfig.ParamId);
            }

            foreach (TableParam tableParam in blockData.Table2D.TableParams)
            {
                // Entries of the other channel type are skipped, so an alias from one block only
                // updates priority lists marked with that block's type.
                if (tableParam.AttachedData.FirstOrDefault(x => x.Id == ChTypeConfig.ParamId).Value != chType)
                {
                    continue;
                }

                ParamBase priorityCh1Param = tableParam.AttachedData.FirstOrDefault(x => x.Id == PriorityCh1Config.ParamId);
                ParamBase priorityCh2Param = tableParam.AttachedData.FirstOrDefault(x => x.Id == PriorityCh2Config.ParamId);

                // Only keys that already exist are edited; an id missing from a range gets no new
                // entry. Example: renaming id "4" to "Gate" turns the range entry "4" -> "Old"
                // into "4" -> "Gate", and the parameters' Value fields are not touched.
                if (priorityCh1Param.CollectionRange.Values.Keys.Contains(idParam.Value) && priorityCh1Param.CollectionRange.Values[idParam.Value] != aliasParam.Value)
                {
                    priorityCh1Param.CollectionRange.Values[idParam.Value] = aliasParam.Value;
                }

                if (priorityCh2Param.CollectionRange.Values.Keys.Contains(idParam.Value) && priorityCh2Param.CollectionRange.Values[idParam.Value] != aliasParam.Value)
                {
                    priorityCh2Param.CollectionRange.Values[idParam.Value] = aliasParam.Value;
                }
            }

            // The changes live in the ranges edited above; the caller receives null here instead
            // of passivityParamBases.
            return null;
        }
    }
}
