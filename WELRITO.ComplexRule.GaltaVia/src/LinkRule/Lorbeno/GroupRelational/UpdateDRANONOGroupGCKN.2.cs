/*
 * Resets one column of a table block to its default values when the current group selection may no
 * longer match the table. The column is the passive parameter at relation index 0, read from the
 * table block that the template holds for it. A value change resets the whole column every time.
 * Deleting the row whose index equals the selected group id also resets it. Editing the selected
 * row resets it only when that row's downlink or uplink parameter changed. Changes are made in
 * place on the table rows, and the method returns null on every path.
 */
using CommonBase.BaseDefine;
using WELRITO.Config;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using System.Collections.Generic;
using System.Linq;

namespace WELRITO.ComplexRule.LinkRule.Lorbeno.GroupRelational
{
    /// <summary>
    /// 根据TMO当前选择的分组更新链动参数值
    /// </summary>
    public class UpdateDRANONOGroupGCKN : ComlpexRuleBase
    {
        public override int GetLinkType()
        {
            return 4033;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.G2 | LinkProductType.Lorbeno;
        }

        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation,
            BaseSourceArgs args, TemplateBase template = null)
        {
            // Every input, args and template included, must be present; the block cannot be looked
            // up without a template.
            if (initiativeParamBases == null || passivityParamBases == null || relation == null || relation == null || args == null || template == null)
            {
                return null;
            }
            var passivityParamBaseConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0);
            if (passivityParamBaseConfig == null)
            {
                return null;
            }

            var blockData = BlockDataFactory.Instance.FindBlockData(passivityParamBaseConfig.BlockId, template);
            // Only table blocks have rows to reset, so any other block type ends the rule.
            if (blockData == null || blockData.BlockType != DBService.Common.EnumsDefine.BlockType.Table)
            {
                return null;
            }

            if (args is ValueChangedArgs)
            {
                // Takes the configured parameter from every row; the list is materialised so
                // ForEach can copy each row's DefaultValue into its Value.
                var passivityTableRows = blockData.Table.RowParams.Select(row => row.GetParamByParamId(passivityParamBaseConfig.ParamId)).ToList();
                passivityTableRows.ForEach(x => x.Value = x.DefaultValue);
            }
            else if (args is DeleteRowArgs)
            {
                var deleteRowEventArgs = args as DeleteRowArgs;
                var currentNetworkConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0);
                // The selected group is stored as an integer string in the active parameter at
                // index 0 and compared directly with the deleted index; for example, the value "2"
                // matches DeletedIndex 2.
                var currentNetworkId = int.Parse(initiativeParamBases.FirstOrDefault(x => x.Id == currentNetworkConfig.ParamId).Value);
                if (currentNetworkId == deleteRowEventArgs.DeletedIndex)
                {
                    var passivityTableRows = blockData.Table.RowParams.Select(row => row.GetParamByParamId(passivityParamBaseConfig.ParamId)).ToList();
                    passivityTableRows.ForEach(x => x.Value = x.DefaultValue);
                }
            }
            else if (args is RowChangedArgs)
            {
                // Active configuration indexes 1 and 2 name the downlink and uplink parameters
                // inside each row.
                var currentNetworkConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0);
                var downLinkIp = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1);
                var upLinkIp = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2);
                if (downLinkIp == null || upLinkIp == null || currentNetworkConfig == null)
                {
                    return null;
                }
                var evnetArgs = args as RowChangedArgs;
                //当前修改掉行的下行链路参数和上行链路参数
                var originDownip = evnetArgs.SourceRow.GetParamByParamId(downLinkIp.ParamId);
                // These values from SourceRow are compared below with the same parameters of
                // CurrentRow.
                var originUpip = evnetArgs.SourceRow.GetParamByParamId(upLinkIp.ParamId);
                var currentNetId = int.Parse(initiativeParamBases.FirstOrDefault(x => x.Id == currentNetworkConfig.ParamId).Value);
                // The row's position in the table serves as the group id, so edits to any row
                // other than the selected group's row never reset the column.
                var currentRowIndex = evnetArgs.CurrentTable.RowParams.IndexOf(evnetArgs.CurrentRow);
                if (currentNetId != currentRowIndex)
                {
                    return null;
                }
                var currentDownip = evnetArgs.CurrentRow.GetParamByParamId(downLinkIp.ParamId);
                var currentUpip = evnetArgs.CurrentRow.GetParamByParamId(upLinkIp.ParamId);
                if (originDownip == null || originUpip == null || currentDownip == null || currentUpip == null)
                {
                    return null;
                }
                // Values are compared as strings, so a change in either link parameter is enough
                // to reset the column, while an unchanged pair leaves it as it is.
                if (originDownip.Value != currentDownip.Value || originUpip.Value != currentUpip.Value)
                {
                    var passivityTableRows = blockData.Table.RowParams.Select(row => row.GetParamByParamId(passivityParamBaseConfig.ParamId))
                        .ToList();
                    passivityTableRows.ForEach(x => x.Value = x.DefaultValue);
                }
            }
            return null;
        }
    }
}
