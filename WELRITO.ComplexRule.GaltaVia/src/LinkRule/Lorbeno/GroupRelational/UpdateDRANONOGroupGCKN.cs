/*
 * Clears a passive column in a table block back to each cell's default value when the controlling
 * selection is affected. A value change always triggers the reset. A row deletion triggers it only
 * when the deleted index equals the row index held in the initiative selection parameter. A row
 * change triggers it only when the changed row is the selected one and its prefix or length cell
 * differs from the source row. Every path returns null, so the rule acts only by changing the
 * table's parameters in place.
 */
using CommonBase.BaseDefine;
using DBService.Common;
using WELRITO.ComplexRule;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.Data.DialService;
using WELRITO.DataManager;
using DBService;
using WELRITO.Special;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WELRITO.ComplexRule.LinkRule.Lorbeno.GroupRelational
{
    public class UpdateDRANONOGroupGCKN : ComlpexRuleBase
    {
        public override int GetLinkType()
        {
            return 4033;
        }
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.DRANONO;
        }

        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // All inputs are required; the template is also needed for the block lookup below.
            if (initiativeParamBases == null || passivityParamBases == null || relation == null || relation == null || args == null || template == null)
            {
                return null;
            }
            //被激方参数配置
            var passivityParamBaseConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0);
            if (passivityParamBaseConfig == null)
            {
                return null;
            }
            var passivityBlockDataEx = BlockDataFactory.Instance.FindBlockData(passivityParamBaseConfig.BlockId, template);
            // Only a Table block has RowParams, so any other block type ends the rule without
            // changes.
            if (passivityBlockDataEx == null || passivityBlockDataEx.BlockType != DBService.Common.EnumsDefine.BlockType.Table)
            {
                return null;
            }
            if (args is ValueChangedArgs)
            {
                //根据当前表格的行参数集合得到对应的被激参数集合
                passivityBlockDataEx.Table.RowParams.Select(row => row.GetParamByParamId(passivityParamBaseConfig.ParamId)).ToList()
                    .ForEach(x =>
                    {
                        x.Value = x.DefaultValue;
                    });
            }
            else if (args is DeleteRowArgs)
            {

                var e = args as DeleteRowArgs;
                //主叫网络选择配置
                var currentNetworkConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0);
                // The initiative Index 0 parameter holds a row index as text and must parse with
                // int.Parse; for example, value "2" with DeletedIndex 2 resets the column, while
                // DeletedIndex 3 leaves it unchanged.
                if (int.Parse(initiativeParamBases.FirstOrDefault(x => x.Id == currentNetworkConfig.ParamId).Value) == e.DeletedIndex)
                {


                    //根据当前表格的行参数集合得到对应的被激参数集合
                    passivityBlockDataEx.Table.RowParams.Select(row => row.GetParamByParamId(passivityParamBaseConfig.ParamId)).ToList()
                        .ForEach(x =>
                        {
                            x.Value = x.DefaultValue;
                        });
                }
            }
            else if (args is RowChangedArgs)
            {
                #region 处理事件
                //主叫网络选择配置
                var currentNetworkConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0);
                //前缀判断参数
                var paramPrefixConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1);
                //号码长度判断参数
                var paramLenConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2);
                // Index 0 is the row selection, Index 1 the prefix column and Index 2 the length
                // column; all three must be configured.
                if (paramPrefixConfig == null || paramLenConfig == null || currentNetworkConfig == null)
                {
                    return null;
                }

                var e = args as RowChangedArgs;
                var pre = e.SourceRow.GetParamByParamId(paramPrefixConfig.ParamId);
                var len = e.SourceRow.GetParamByParamId(paramLenConfig.ParamId);

                var prePb = initiativeParamBases.FirstOrDefault(x => x.Id == currentNetworkConfig.ParamId);

                // Selected row index taken from the initiative value, e.g. "1" gives 1.
                var changedRowIndex = int.Parse(prePb.Value);

                var changedRowIndexX = e.CurrentTable.RowParams.IndexOf(e.CurrentRow);
                // Only a change to the selected row matters: if the selection is 1 but CurrentRow
                // sits at position 3 of CurrentTable, nothing is reset.
                if (changedRowIndex != changedRowIndexX)
                {
                    return null;
                }

                var eprefix = e.CurrentRow.GetParamByParamId(paramPrefixConfig.ParamId);
                var elen = e.CurrentRow.GetParamByParamId(paramLenConfig.ParamId);


                if (pre == null || len == null || eprefix == null || elen == null)
                {
                    return null;
                }

                // The prefix and length are compared as strings between SourceRow and CurrentRow;
                // a difference in either one resets the passive column.
                if (pre.Value != eprefix.Value || len.Value != elen.Value)
                {
                    //根据当前表格的行参数集合得到对应的被激参数集合
                    passivityBlockDataEx.Table.RowParams.Select(row => row.GetParamByParamId(passivityParamBaseConfig.ParamId)).ToList()
                        .ForEach(x =>
                        {
                            x.Value = x.DefaultValue;
                        });
                }
                #endregion
            }
            return null;
        }
    }
}
