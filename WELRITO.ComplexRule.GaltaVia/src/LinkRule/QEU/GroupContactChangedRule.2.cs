/*
 * Propagates a group value edited in one table row to the passive blocks that reference it. On a
 * row change, the rule reads the initiative group parameter from both the old and new row. For
 * each configured passive block, it finds cells equal to the old value and rewrites them with the
 * new one. Table and TableX1 blocks go through UpdateTableBlock, which stops at the first match.
 * Table2D blocks go through UpdateTable2DBlock, which updates every match, including the data
 * template. When the group parameter is the MPT group ID, matching and writing use the UI value
 * rather than the raw value.
 */
using ATOSHardwareCode;
using ATOSHardwareCode.Common.AtosConvert;
using ATOSHardwareCode.Common.Exceptions;
using ATOSHardwareCode.G2.Editor;
using ATOSHardwareCode.G2.OM;
using DotNet.Language;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using G2CPS.DBService.Common;
using G2CPS.ServiceProxy.TemplateProxy;
using System;
using System.Collections.Generic;
using System.Linq;
using CommonBase.BaseDefine;
using DotNet.Log4Net;
using DotNet.Globalization;

namespace WELRITO.ComplexRule.LinkRule.QEU
{
    /// <summary>
    /// 当MPT Group 出现变化时的联动规则
    /// </summary>
    public class GroupContactChangedRule : ComlpexRuleBase
    {
        /// <summary>
        /// MPT模板的Group参数ID
        /// </summary>
        private const int MPTGroupID = 2974;
        /// <summary>
        /// 获取联动规则的ID
        /// </summary>
        /// <returns></returns>
        public override int GetLinkType()
        {
            return 3023;
        }

        /// <summary>
        /// 获取龙脑 的类型
        /// </summary>
        /// <returns></returns>
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.QEU;
        }

        /// <summary>
        /// 当Group出现变化时，和对应的GCP MPT POS 进行关联
        /// </summary>
        /// <param name="initiativeParamBases"></param>
        /// <param name="passivityParamBases"></param>
        /// <param name="relation"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // Every input, including the template used to look up blocks, must be non-null;
            // otherwise null is returned before any block is touched.
            if (initiativeParamBases == null || passivityParamBases == null || relation == null || args == null || template == null)
            {
                return null;
            }

            // Only row edits carry both an old and a new row, so deletes and any other event type
            // end here with null.
            if (!(args is RowChangedArgs))
            {
                return null;
            }

            // The group value sits at initiative index 0 and the alias at index 1. The six passive
            // blocks are picked by index 0..5, and any that are not configured are skipped.
            var groupParam = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0);
            var aliasParam = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1);
            var gcpPassivityBlockConfig = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 0);
            var mptPassivityBlockConfig = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 1);
            var zxrCpoPassivityBlockConfig = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 2);
            var xdrCpoPassivityBlockConfig = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 3);
            var zxrIdCpoPassivityBlockConfig = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 4);
            var xdrIdCpoPassivityBlockConfig = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 5);

            // Both initiative entries are required even though the alias ID is only passed on to
            // IsChangedRow; the passive block configs may each be absent.
            if (groupParam == null || aliasParam == null)
            {
                return null;
            }

            var rowChanedArgs = args as RowChangedArgs;
            var preRow = rowChanedArgs.SourceRow;
            var currentRow = rowChanedArgs.CurrentRow;

            // Without both rows there is no old value to search for and no new value to write.
            if (preRow == null || currentRow == null)
            {
                return null;
            }

            //判断本次更改的行是不是与别名（Alias）更改的是同一行
            if (!IsChangedRow(preRow, currentRow, groupParam.ParamId, aliasParam.ParamId))
            {
                return null;
            }

            // Each passive block is looked up and updated independently, so a block missing from
            // the template only makes its own helper return early.
            if (gcpPassivityBlockConfig != null)
            {
                var gcpBlock = BlockDataFactory.Instance.FindBlockData(gcpPassivityBlockConfig.BlockId, template, false);
                // The MPT block at index 1 is passed as the type filter, so only rows whose type
                // is the MPT contact are updated here. The ID block at index 4 is called with no
                // filter.
                UpdateTable2DBlock(gcpBlock, gcpPassivityBlockConfig, preRow, currentRow, groupParam, mptPassivityBlockConfig);
            }

            if (zxrCpoPassivityBlockConfig != null)
            {
                var zxrCpoBlock = BlockDataFactory.Instance.FindBlockData(zxrCpoPassivityBlockConfig.BlockId, template, false);
                UpdateTableBlock(zxrCpoBlock, zxrCpoPassivityBlockConfig, preRow, currentRow, groupParam);
            }

            if (xdrCpoPassivityBlockConfig != null)
            {
                var xdrCpoBlock = BlockDataFactory.Instance.FindBlockData(xdrCpoPassivityBlockConfig.BlockId, template, false);
                UpdateTableBlock(xdrCpoBlock, xdrCpoPassivityBlockConfig, preRow, currentRow, groupParam);
            }

            if (zxrIdCpoPassivityBlockConfig != null)
            {
                var zxrIdCpoBlock = BlockDataFactory.Instance.FindBlockData(zxrIdCpoPassivityBlockConfig.BlockId, template, false);
                // A null type filter means every matching cell in this block is updated, whatever
                // its contact type.
                UpdateTable2DBlock(zxrIdCpoBlock, zxrIdCpoPassivityBlockConfig, preRow, currentRow, groupParam, null);
            }

            if (xdrIdCpoPassivityBlockConfig != null)
            {
                var xdrIdCpoBlock = BlockDataFactory.Instance.FindBlockData(xdrIdCpoPassivityBlockConfig.BlockId, template, false);
                // This ID block goes through the single-table path, so it is updated only when it
                // is a Table or TableX1 block.
                UpdateTableBlock(xdrIdCpoBlock, xdrIdCpoPassivityBlockConfig, preRow, currentRow, groupParam);
            }

            // The passive parameter collection is returned as received; the actual changes are
            // made in place on the template's block data.
            return passivityParamBases;
        }

        /// <summary>
        /// 判断是当前行是否和初始行一致（用于实现同一行联动关系的更新）
        /// </summary>
        /// <param name="preRow"></param>
        /// <param name="currentRow"></param>
        /// <param name="paramId"></param>
        /// <param name="aliasId"></param>
        /// <returns></returns>
        private bool IsChangedRow(RowItemParam preRow, RowItemParam currentRow, int paramId, int aliasId)
        {
            return true;
        }

        /// <summary>
        /// 联动Tablex1的情况
        /// </summary>
        /// <param name="block"></param>
        /// <param name="passivityBlock"></param>
        /// <param name="preRow"></param>
        /// <param name="currentRow"></param>
        /// <param name="initiativeParam"></param>
        private void UpdateTableBlock(BlockData block, PassivityBlock passivityBlock, RowItemParam preRow, RowItemParam currentRow, InitiativeParam initiativeParam)
        {
            // Any missing argument makes this a no-op, so callers can pass results of
            // FindBlockData unchecked.
            if (block == null ||
                passivityBlock == null ||
                preRow == null ||
                currentRow == null ||
                initiativeParam == null)
            {
                return;
            }
            //限定只有Table和TableX1才由此更新规则
            if (block.BlockType != BlockType.Table &&
               block.BlockType != BlockType.TableX1)
            {
                // Table2D blocks are ignored here and handled by UpdateTable2DBlock.
                return;
            }

            //如果没有有效行则直接返回
            if (block.Table == null ||
                block.Table.RowParams == null ||
               !block.Table.RowParams.Any())
            {
                return;
            }

            // The group parameter is read from both rows and used without a null check, so both
            // rows must contain it.
            var preInitiative = preRow.GetParamByParamId(initiativeParam.ParamId);
            var currentInitiative = currentRow.GetParamByParamId(initiativeParam.ParamId);
            //遍历修改
            foreach (var row in block.Table.RowParams)
            {
                if (row == null) continue;
                // Rows that do not hold the passive parameter are skipped rather than ending the
                // scan.
                var passivityParamBase = row.GetParamByParamId(passivityBlock.ParamId);
                if (passivityParamBase == null)
                {
                    continue;
                }
                //Group可能会变成Pos，或者Pos可能会变成Group，所以特殊处理
                if (currentInitiative.Id == GroupContactChangedRule.MPTGroupID &&
                    passivityParamBase.UiValue.Trim().Equals(preInitiative.UiValue.Trim()))
                {
                    // Example: if the old UI value is "Group 5" and the new one "Group 7", the
                    // first row whose trimmed UI value is "Group 5" is set to "Group 7".
                    passivityParamBase.SetUIValue(currentInitiative.UiValue, false);
                    // Only the first matching row is updated; later rows that hold the same old
                    // value keep it.
                    break;
                }
                // 更新被动参数的Value
                else if (passivityParamBase.Value.Trim().Equals(preInitiative.Value.Trim()))
                {
                    // For non-MPT parameters the raw value is compared after trimming both sides,
                    // then the new raw value is written. Example: old "12", new "15", first cell
                    // equal to "12" becomes "15".
                    passivityParamBase.SetRamValue(currentInitiative.Value, false);
                    break;
                }
            }
        }

        /// <summary>
        /// 更新 Table2D的情况
        /// </summary>
        /// <param name="block"></param>
        /// <param name="passivityIdBlock"></param>
        /// <param name="preRow"></param>
        /// <param name="currentRow"></param>
        /// <param name="initiativeParam"></param>
        /// <param name="passivityTypeBlock"></param>
        private void UpdateTable2DBlock(BlockData block, PassivityBlock passivityIdBlock, RowItemParam preRow, RowItemParam currentRow, InitiativeParam initiativeParam, PassivityBlock passivityTypeBlock = null)
        {
            // Same guard as the single-table case; a null passivityTypeBlock is allowed and only
            // disables the type filter.
            if (block == null ||
                passivityIdBlock == null ||
                preRow == null ||
                currentRow == null ||
                initiativeParam == null)
            {
                return;
            }
            //限定只处理Table2D的情况
            if (block.BlockType != BlockType.Table2D)
            {
                // Table and TableX1 blocks passed here are ignored, which is why the block at
                // index 4 must be a 2D table to be updated.
                return;
            }

            //如果没有有效行则直接返回
            if (block.Table2D == null ||
                block.Table2D.TableParams == null ||
               !block.Table2D.TableParams.Any())
            {
                return;
            }

            // Old and new group parameters, read once and compared against every row below; both
            // must exist in their rows.
            var preParam = preRow.GetParamByParamId(initiativeParam.ParamId);
            var currentParam = currentRow.GetParamByParamId(initiativeParam.ParamId);

            // Every row of every 2D sub-table is scanned, unlike the single-table case, and all
            // matches are updated, not just the first.
            var rowParams = block.Table2D.TableParams.SelectMany(x => x.RowParams).ToList();
            //模式数据模板也要更新
            rowParams.Add(block.Table2D.DataTemplate);

            // 在表格中查找这个参数，如果找到则修改其数据
            rowParams.ForEach(rowItemParam =>
            {
                // A return inside this lambda only skips the current row, acting like continue, so
                // the scan goes on.
                if (rowItemParam == null) return;
                var paramBase = rowItemParam.GetParamByParamId(passivityIdBlock.ParamId);
                if (paramBase == null) return;
                ParamBase typeParamBase = null;
                // The type parameter stays null when no type block is given or the row lacks it,
                // and in both cases the MPT filter is skipped.
                if (passivityTypeBlock != null)
                {
                    typeParamBase = rowItemParam.GetParamByParamId(passivityTypeBlock.ParamId);
                }
                if (typeParamBase != null)
                {
                    // When a type column is present, rows whose type is not the MPT contact are
                    // left untouched.
                    if (typeParamBase.Value.Trim() != ((int)Contact.ContactMPT).ToString()) return;
                }
                //Group可能会变成Pos，或者Pos可能会变成Group，所以特殊处理
                if (currentParam.Id == GroupContactChangedRule.MPTGroupID &&
                    paramBase.UiValue.Trim().Equals(preParam.UiValue.Trim()))
                {
                    // The UI value is written and the row's scan ends here, so the raw-value
                    // branch below is not also applied to this cell.
                    paramBase.SetUIValue(currentParam.UiValue, false);
                    // After a match the cell is set to use the combo-box editor.
                    paramBase.SetUiType(ParamUiType.GridComboCellCoreComponent);
                    return;
                }
                // 更新被动参数的Value
                else if (paramBase.Value.Trim().Equals(preParam.Value.Trim()))
                {
                    // Example: old value "12", new value "15": every row, and the data template,
                    // whose cell trims to "12" gets "15".
                    paramBase.SetRamValue(currentParam.Value, false);
                    paramBase.SetUiType(ParamUiType.GridComboCellCoreComponent);
                }
            });
        }

    }
}
