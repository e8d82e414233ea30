/*
 * Keeps a column of a target table pointing at a value that exists in a source table, finding
 * everything by the link's Index values. The passivity block with Index 1 is the source and its
 * ParamId is the source column, the passivity block with Index 0 is the target, and the initiative
 * parameter with Index 0 names the target column. With no args every target table is rechecked,
 * and with AddTableArgs only the newly added table is filled. Changes are made in place, and the
 * method returns null in every case.
 */
using System.Collections.Generic;
using System.Linq;
using CommonBase.BaseDefine;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;

namespace WELRITO.ComplexRule
{
    public class HomeGroupAddRule : ComlpexRuleBase
    {
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.BEP_TRBO;
        }


        public override int GetLinkType()
        {
            return 3034;
        }


        protected override ICollection<BlockData> AppliedPassivityBlockRule(ICollection<ParamBase> initiativeParamBases,
            ICollection<BlockData> passivityBlockDatas, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {

            if (initiativeParamBases == null
                || passivityBlockDatas == null
                || relation == null
                || !initiativeParamBases.Any()
                || !passivityBlockDatas.Any()) return null;

            // Full recheck: for each table of the target block, an empty source clears all of its
            // rows. Otherwise only the first row is checked, and if its value matches no source
            // row it is reset to the first source row's value. For example, with source values 3
            // and 7, a target first row of 5 becomes 3, while a target of 7 is kept.
            if (args == null)
            {
                var tableDataSource = BlockDataFactory.Instance.FindBlockData(
                    relation.PassivityBlockCollection.FirstOrDefault(e => (1 == e.Index)).BlockId, template).Table;


                foreach (var tableParam in BlockDataFactory.Instance.FindBlockData(
                    relation.PassivityBlockCollection.FirstOrDefault(e => e.Index == 0).BlockId, template)
                                                           .Table2D.TableParams)
                {
                    if (!tableDataSource.RowParams.Any())
                    {
                        tableParam.RowParams.Clear();
                    }
                    else if (tableParam.RowParams.Any())
                    {
                        var rowItemParam = tableParam.RowParams.FirstOrDefault();
                        var destroyParam = rowItemParam.GetParamByParamId(
                            relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 0).ParamId);

                        var dataSourceRow = tableDataSource.RowParams.FirstOrDefault(
                            p => p.GetParamByParamId(
                                relation.PassivityBlockCollection.FirstOrDefault(e => (1 == e.Index)).ParamId).Value.
                                     Equals(destroyParam.Value));


                        if (dataSourceRow == null)
                        {
                            var sourceParam = tableDataSource.RowParams.FirstOrDefault().GetParamByParamId(
                                relation.PassivityBlockCollection.FirstOrDefault(e => (1 == e.Index)).ParamId);

                            destroyParam.SetRamValue(sourceParam.Value, false);
                        }
                    }
                }
            }else if (args is AddTableArgs) {
                var tableDataSource = BlockDataFactory.Instance.FindBlockData(
                    relation.PassivityBlockCollection.FirstOrDefault(e => (1 == e.Index)).BlockId, template).Table;

                var tableArgs = args as AddTableArgs;
                if (!tableDataSource.RowParams.Any())
                {
                    tableArgs.AddTable.RowParams.Clear();
                }
                else if (tableArgs.AddTable.RowParams.Any())
                {
                    var sourceParam = tableDataSource.RowParams.FirstOrDefault()
                        .GetParamByParamId(
                            relation.PassivityBlockCollection.FirstOrDefault(e => (1 == e.Index)).ParamId);

                    var destroyParam = tableArgs.AddTable.RowParams.FirstOrDefault()
                        .GetParamByParamId(
                            relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 0).ParamId);
                    destroyParam.SetRamValue(sourceParam.Value, false);
                }

            }

            return null;
        }
    }
}
