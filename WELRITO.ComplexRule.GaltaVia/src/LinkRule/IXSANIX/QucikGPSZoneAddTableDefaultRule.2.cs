/*
 * Sets a default index in the first row of a table being added, for link type 2044 of the IXSANIX
 * product. The rule acts only when the update comes from an AddTable call and the added table
 * belongs to the block of the passive parameter at index 0. That parameter's Min value is the
 * starting index. GetRowIndexValue may shift the start for block 7. The value is written straight
 * into the added row, and the method always returns null instead of a changed collection.
 */
using WELRITO.Config;
using WELRITO.Data.BusinessData;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WELRITO.ComplexRule.LinkRule.IXSANIX
{
    /// <summary>
    /// ENS快速数字卫星联动添加时默认下标处理
    /// </summary>
    class QucikGPSZoneAddTableDefaultRule : ComlpexRuleBase
    {
        public override int GetLinkType()
        {
            return 2044;
        }

        public override LinkProductType  GetProdcutType()
        {
            return LinkProductType.IXSANIX;
        }

        /// <summary>
        /// 应用被动联动规则
        /// </summary>
        /// <param name="initiativeParamBases">主动联动参数集合</param>
        /// <param name="passivityParamBases">被动联动参数集合</param>
        /// <param name="relation">联动关系</param>
        /// <returns></returns>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, WELRITO.Config.ComplexLink relation, CommonBase.BaseDefine.BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null 
                || passivityParamBases == null 
                || relation == null 
                || !initiativeParamBases.Any()
                || !passivityParamBases.Any()
                || args == null
                )
            {
                return null;
            }

            // Only table additions are handled; any other update source leaves every parameter
            // unchanged.
            if (args.Source != CommonBase.BaseDefine.UpdateSource.AddTable)
            {
                return null;
            }

            var addTableArgs = args as CommonBase.BaseDefine.AddTableArgs;

            if (addTableArgs == null)
            {
                return null;
            }

            PassivityParam passivityParam = relation.PassivityParamCollection.FirstOrDefault(x=> x.Index == 0);

            // The added table must belong to the block that holds the passive parameter at index
            // 0, so other tables in the same AddTable event are ignored.
            if (addTableArgs.GetBlockId() != passivityParam.BlockId)
            {
                return null;
            }
            // The target parameter's Min, converted to int, is the starting value; for example, a
            // Min of 1 gives "1" unless the table is block 7.
            var minIndexValue = Convert.ToInt32(addTableArgs.AddTable.RowParams[0].GetParamByParamId(passivityParam.ParamId).Min);
                
            string indexValue = GetRowIndexValue(template,relation, minIndexValue, addTableArgs.AddTable);

            ParamBase pb = addTableArgs.AddTable.RowParams[0].GetParamByParamId(passivityParam.ParamId);

            addTableArgs.AddTable.RowParams[0].GetParamByParamId(relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 1).ParamId);

            // Setting Value on the row's own parameter is the rule's whole effect, because the
            // method returns null and reports no passive collection.
            pb.Value = indexValue;

            return null; 
        }

        /// <summary>
        /// Returns minIndex as a string, except for tables with BlockID 7. For those it finds the
        /// initiative parameter's block (relation index 0) in the given template and adds the
        /// position of that block's first row.
        /// </summary>
        private string GetRowIndexValue(TemplateBase template,WELRITO.Config.ComplexLink relation,int minIndex,TableParam table)
        {

            WELRITO.Config.InitiativeParam initiativeParam = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0);

            string result = minIndex.ToString();

            if (table.BlockID == 7)
            {
                // The lookup is scoped to the template passed in, so the block read here comes
                // from the same template the rule is applied to.
                WELRITO.Data.BlockData block = WELRITO.DataManager.BlockDataFactory.Instance.FindBlockData(initiativeParam.BlockId, template);

                System.Collections.Generic.List<RowItemParam> rowItemList = block.Table.RowParams.ToList();
                RowItemParam rowItemParam = rowItemList.FirstOrDefault();
                int rowIndex = rowItemList.IndexOf(rowItemParam);

                result = (minIndex + rowIndex).ToString();
                return result;
            }

            return result;
        }
    }
}
