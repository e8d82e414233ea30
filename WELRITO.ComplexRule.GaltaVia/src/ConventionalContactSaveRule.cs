/*
 * Deletes the rows in a list block that referred to a contact, when a saved row change turns that
 * contact's id from a telephone-type value into another type. The row change arrives as
 * RowChangedArgs, which carry the row before and after the edit. The relation's initiative entries
 * name the type and id columns, and its first passive block names the list block and the column to
 * match. Every table of that 2D block is scanned for rows holding the old id.
 */
namespace WELRITO.ComplexRule
{
    using CommonBase.BaseDefine;
    using WELRITO.Config;
    using WELRITO.Data.BusinessData;
    using WELRITO.Data.DialService;
    using WELRITO.DataManager;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// 常规联系人保存联动规则类
    /// </summary>
    public class ConventionalContactSaveRule : ComlpexRuleBase
    {
        /// <summary>
        /// 获取联动规则类型
        /// </summary>
        /// <returns>联动规则类型</returns>
        public override int GetLinkType()
        {
            return 2021;
        }

        /// <summary>
        /// 获取联动规则产品类型
        /// </summary>
        /// <returns>联动规则产品类型</returns>
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.DM_GROUP_CONTACT_SAVE_RULE;
        }

        /// <summary>
        /// 应用联动规则包含数据类型转换的函数 PassivityParams
        /// </summary>
        /// <param name="initiativeParamBases">主动参数</param>
        /// <param name="passivityParamBases">从动参数</param>
        /// <param name="relation">关系配置对象</param>
        /// <param name="args">更新参数</param>
        /// <param name="template">模板对象</param>
        /// <returns>对应的从动参数</returns>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null || passivityParamBases == null || relation == null || initiativeParamBases.Any() == false || passivityParamBases.Any() == false || args == null)
            {
                return null;
            }
            // Only row-change updates apply, because both the old and the new row are needed;
            // other argument types return null.
            RowChangedArgs rowChangedArgs = args as RowChangedArgs;
            if (rowChangedArgs == null)
            {
                return null;
            }

            // Initiative Index 0 is the contact type column and Index 1 the contact id column;
            // either missing aborts the rule.
            var type = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0);
            var idParams = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1);
            if (type == null || idParams == null)
            {
                return null;
            }
            var sourceType = rowChangedArgs.SourceRow.GetParamByParamId(type.ParamId);
            var sourceId = rowChangedArgs.SourceRow.GetParamByParamId(idParams.ParamId);
            var currentId = rowChangedArgs.CurrentRow.GetParamByParamId(idParams.ParamId);
            // Both ids are parsed by ConventionalDialExtend.AnalyzingDialIdType. Rows are removed
            // only when the old id parses as Tel and the new one does not; a Tel-to-Tel edit or
            // any non-Tel start changes nothing.
            if (ConventionalDialExtend.AnalyzingDialIdType(sourceId.Value) == DialIdType.Tel && ConventionalDialExtend.AnalyzingDialIdType(currentId.Value) != DialIdType.Tel)
            {
                var rxListBlockConfig = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 0);
                if (rxListBlockConfig == null)
                {
                    return null;
                }
                var rxListBlock = BlockDataFactory.Instance.FindBlockData(rxListBlockConfig.BlockId, template, false);
                if (rxListBlock == null)
                {
                    return null;
                }
                // Every table in the block's Table2D is cleared of rows holding the old id, not
                // just the first table.
                foreach (var tableParam in rxListBlock.Table2D.TableParams)
                {
                    DelteTableRows(tableParam, rxListBlockConfig, sourceId);
                }
            }
            return passivityParamBases;
        }

        private static void DelteTableRows(TableParam tableParam, PassivityBlock rxListBlockConfig, ParamBase sourceIdPb)
        {
            var rowParams = tableParam.RowParams;
            // The matches are copied with ToList before removal, so removing from RowParams does
            // not disturb the enumeration. Each row whose configured column equals the old id
            // value is removed, including duplicates.
            foreach (var rowItemParam in rowParams.Where(x => x.GetParamByParamId(rxListBlockConfig.ParamId).Value == sourceIdPb.Value).ToList())
            {
                rowParams.Remove(rowItemParam);
            }
        }
    }
}
