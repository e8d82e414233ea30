/*
 * Deletes entries from a passive table block when a changed row's number moves from the
 * SpecialDialId type to any other type. The change must arrive as RowChangedArgs, since the old
 * number comes from SourceRow and the new one from CurrentRow. In every table of the block's
 * Table2D, rows whose configured column equals the old number are removed. Any other change leaves
 * the tables untouched.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommonBase.BaseDefine;
using WELRITO.Data.BusinessData;
using WELRITO.Data.DialService;
using WELRITO.Data.GroupService;
using WELRITO.Config;
using WELRITO.DataManager;

namespace WELRITO.ComplexRule
{
    /// <summary>
    /// 离线通话联动规则
    /// </summary>
    public class ConventionalContactSaveRule : ComlpexRuleBase
    {
        public override int GetLinkType()
        {
            return 2021;
        }

        /// <summary>
        /// 指定产品型号
        /// </summary>
        /// <returns></returns>
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.G2CPSConventional;
        }

        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null || passivityParamBases == null || relation == null || !initiativeParamBases.Any() || !passivityParamBases.Any() || args == null)
            {
                return null;
            }
            // Only row-change events carry both the old and new rows, so any other argument type
            // returns null.
            var item = args as RowChangedArgs;
            if (item == null)
            {
                return null;
            }
            var initiativeDialTypeDef = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0);//主动链通话类型定义
            var initiativeDialNoTypeDef = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1);//主动链通话号码定义
            if (initiativeDialTypeDef == null || initiativeDialNoTypeDef == null)
            {
                return null;
            }
            var sourceContactType = item.SourceRow.GetParamByParamId(initiativeDialTypeDef.ParamId);//源本地通讯录类型
            var sourceContactNo = item.SourceRow.GetParamByParamId(initiativeDialNoTypeDef.ParamId);
            var currentContactNo = item.CurrentRow.GetParamByParamId(initiativeDialNoTypeDef.ParamId);

            // Deletion happens only on a move away from SpecialDialId. Special to special, or
            // ordinary to special, changes nothing and still returns passivityParamBases.
            if (sourceContactNo.Value.AnalyzingDialIdType() == DialIdType.SpecialDialId && currentContactNo.Value.AnalyzingDialIdType() != DialIdType.SpecialDialId)
            {
                var passivierOfflineCall = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 0);
                if (passivierOfflineCall == null)
                {
                    return null;
                }
                var contactAllTable = BlockDataFactory.Instance.FindBlockData(passivierOfflineCall.BlockId, template, false);//未定通讯录表
                if (contactAllTable == null)
                {
                    return null;
                }
                // Every table parameter in the two-dimensional table is scanned, so a matching row
                // is removed from each table that contains it.
                foreach (var tableParam in contactAllTable.Table2D.TableParams)
                {
                    // The match value is the source row's contact number param,
                    // compared with the passive block's ParamId column.
                    DelteTableRows(tableParam, passivierOfflineCall, sourceContactNo);
                }
            }
            return passivityParamBases;
        }

        /// <summary>
        /// Rows match when their text in the column given by the block's ParamId equals the old
        /// number's text exactly. The matches are copied into a list first, so removing them does
        /// not change the sequence being enumerated.
        /// </summary>
        private static void DelteTableRows(TableParam tableParam, PassivityBlock rxListBlockConfig, ParamBase sourceIdPb)
        {
            var table = tableParam.RowParams;
            var itemReom = table.Where(x => x.GetParamByParamId(rxListBlockConfig.ParamId).Value == sourceIdPb.Value).ToList();//根据离线ID找到表行

            foreach (var row in itemReom)//删除
            {
                table.Remove(row);
            }
        }
    }
}
