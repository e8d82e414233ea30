/*
 * Rebuilds the system choices offered in two target tables from a system table, pairing each
 * system number with its alias. A value change in a non-default row, or a batch add, batch delete
 * or single delete, starts the rebuild; the delete and add paths also run when no args is given.
 * Both entry points read the relation: initiative Index 0 and 1 give the system block and its
 * number and alias columns. Passive Index 0 gives the terminal column and block, Index 1 the line
 * column and block, and Index 2 the line signaling-type column. SetParamBaseRanges then fills a
 * fresh dictionary for each target table, sets it as the column's range, and resets values that
 * fall outside it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommonBase.BaseDefine;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using DotNet.Language;

namespace WELRITO.ComplexRule
{
    /// <summary>
    /// 功能：
    ///     双音多频：系统参数.系统号 = 双音多频：复式终端参数.系统
    /// </summary>
    public class TwoToneSystemRule : ComlpexRuleBase
    {
        /// <summary>
        /// 直连链类型值（必须和配置文件中对应）
        /// </summary>
        /// <returns></returns>
        public override int GetLinkType()
        {
            return 20115;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.G2;
        }
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {

            if (initiativeParamBases == null || passivityParamBases == null)
            {
                return null;
            }
            if (relation == null)
            {
                return null;
            }

            if (!initiativeParamBases.Any() || !passivityParamBases.Any())
            {
                return null;
            }

            // Only row value changes continue; a change reported for the default row returns null.
            if (args == null || !(args is RowValueChangedArgs))
            {
                return null;
            }

            var currentArgs = args as RowValueChangedArgs;
            if (currentArgs.IsDefaultRow)
            {
                return null;
            }
            // 双音系统参数 系统号
            var systemIdParam = (from item in relation.InitiativeParamCollection where item.Index == 0 select item.ParamId).FirstOrDefault();
            // 双音系统参数 系统别名
            var systemAliasParam = (from item in relation.InitiativeParamCollection where item.Index == 1 select item.ParamId).FirstOrDefault();
            // The system block comes from the Index 0 entry, and the alias column at Index 1 is
            // read from that same block.
            var systemBlockId = (from item in relation.InitiativeParamCollection where item.Index == 0 select item.BlockId).FirstOrDefault();
            var systemBlock = BlockDataFactory.Instance.FindBlockData(systemBlockId, template);

            // 复式终端参数 系统
            var terminalParam = (from item in relation.PassivityParamCollection where item.Index == 0 select item.ParamId).FirstOrDefault();
            var terminalBlockId = (from item in relation.PassivityParamCollection where item.Index == 0 select item.BlockId).FirstOrDefault();
            var terminalBlock = BlockDataFactory.Instance.FindBlockData(terminalBlockId, template);

            // 线路参数 系统
            var lineParam = (from item in relation.PassivityParamCollection where item.Index == 1 select item.ParamId).FirstOrDefault();
            // 线路参数 信令类型
            var signalingTypeId = (from item in relation.PassivityParamCollection where item.Index == 2 select item.ParamId).FirstOrDefault();
            // The line block comes from the Index 1 entry, while the signaling-type column at
            // Index 2 is read from the line rows, so it must be a column of that block.
            var lineBlockId = (from item in relation.PassivityParamCollection where item.Index == 1 select item.BlockId).FirstOrDefault();
            var lineBlock = BlockDataFactory.Instance.FindBlockData(lineBlockId, template);

            // The table's DataTemplate is added to the copied rows so it gets the same range as
            // the existing terminal rows; the table itself is not changed.
            var terminalRows = new List<RowItemParam>(terminalBlock.Table.RowParams);
            terminalRows.Add(terminalBlock.Table.DataTemplate);
            // Terminal rows get only system entries, so an empty system table gives them an empty
            // range and a null value.
            var terminalRange = new Dictionary<string, string>();
            SetParamBaseRanges(systemBlock, terminalRows, systemIdParam, systemAliasParam, terminalParam, terminalRange);

            var lineRows = new List<RowItemParam>(lineBlock.Table.RowParams);
            lineRows.Add(lineBlock.Table.DataTemplate);
            // Only line rows whose signaling type value is "1" are updated; other lines keep their
            // range and value.
            lineRows = lineRows.Where(x => x.GetParamByParamId(signalingTypeId).Value == "1").ToList();
            // The "0" entry, shown as the localized None text, is added before any system entry. A
            // system number of "0" would then make Dictionary.Add throw.
            var lineRange = new Dictionary<string, string> { { "0", LanguagePackage.FindKey("None") } };
            SetParamBaseRanges(systemBlock, lineRows, systemIdParam, systemAliasParam, lineParam, lineRange);

            return new List<ParamBase>();
        }

        protected override ICollection<BlockData> AppliedPassivityBlockRule(ICollection<ParamBase> initiativeParamBases, ICollection<BlockData> passivityBlockDatas, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null || passivityBlockDatas == null)
            {
                return null;
            }
            if (relation == null)
            {
                return null;
            }
            if (!initiativeParamBases.Any() || !passivityBlockDatas.Any())
            {
                return null;
            }

            // A null args is let through. Any other args type besides batch add, batch delete or
            // single row delete returns null.
            if (args != null &&
                !(args is BatchAddRowArgs) &&
                !(args is BatchDeleteRowArgs) &&
                !(args is DeleteRowArgs))
            {
                return null;
            }

            // 双音系统参数 系统号
            var systemIdParam = (from item in relation.InitiativeParamCollection where item.Index == 0 select item.ParamId).FirstOrDefault();
            // 双音系统参数 系统别名
            var systemAliasParam = (from item in relation.InitiativeParamCollection where item.Index == 1 select item.ParamId).FirstOrDefault();
            var systemBlockId = (from item in relation.InitiativeParamCollection where item.Index == 0 select item.BlockId).FirstOrDefault();
            var systemBlock = BlockDataFactory.Instance.FindBlockData(systemBlockId, template);

            // 复式终端参数 系统
            var terminalParam = (from item in relation.PassivityBlockCollection where item.Index == 0 select item.ParamId).FirstOrDefault();
            var terminalBlockId = (from item in relation.PassivityBlockCollection where item.Index == 0 select item.BlockId).FirstOrDefault();
            var terminalBlock = BlockDataFactory.Instance.FindBlockData(terminalBlockId, template);

            // 线路参数 系统
            var lineParam = (from item in relation.PassivityBlockCollection where item.Index == 1 select item.ParamId).FirstOrDefault();
            // 线路参数 信令类型
            var signalingTypeId = (from item in relation.PassivityBlockCollection where item.Index == 2 select item.ParamId).FirstOrDefault();
            var lineBlockId = (from item in relation.PassivityBlockCollection where item.Index == 1 select item.BlockId).FirstOrDefault();
            var lineBlock = BlockDataFactory.Instance.FindBlockData(lineBlockId, template);

            var terminalRows = new List<RowItemParam>(terminalBlock.Table.RowParams);
            terminalRows.Add(terminalBlock.Table.DataTemplate);
            var terminalRange = new Dictionary<string, string>();
            SetParamBaseRanges(systemBlock, terminalRows, systemIdParam, systemAliasParam, terminalParam, terminalRange);

            var lineRows = new List<RowItemParam>(lineBlock.Table.RowParams);
            lineRows.Add(lineBlock.Table.DataTemplate);
            lineRows = lineRows.Where(x => x.GetParamByParamId(signalingTypeId).Value == "1").ToList();
            var lineRange = new Dictionary<string, string> { { "0", LanguagePackage.FindKey("None") } };
            SetParamBaseRanges(systemBlock, lineRows, systemIdParam, systemAliasParam, lineParam, lineRange);

            return new List<BlockData>();
        }

        /// <summary>
        /// The caller owns dic and may pre-seed it; this method adds one entry per system row and
        /// then applies the whole dictionary as the range of the target column in every given row.
        /// </summary>
        private void SetParamBaseRanges(BlockData systemBlock, List<RowItemParam> passivityRows, int systemIDId, int systemAliasId, int passivityParamId, Dictionary<string, string> dic)
        {
            // The alias column's Value, not its UiValue, becomes the display text of each choice.
            var systemRows = new List<RowItemParam>(systemBlock.Table.RowParams);
            foreach (var row in systemRows)
            {
                var idParam = row.GetParamByParamId(systemIDId);
                var aliasParam = row.GetParamByParamId(systemAliasId);
                // Dictionary.Add throws ArgumentException when two system rows share a number, or
                // when a number matches a pre-seeded key.
                dic.Add(idParam.Value, aliasParam.Value);
            }

            foreach (var row in passivityRows)
            {
                var param = row.GetParamByParamId(passivityParamId);
                param.SetRange(dic);
                // A value missing from the range is reset to the first dictionary entry; with an
                // empty dictionary the default pair is used, whose key is null.
                if (!dic.ContainsKey(param.Value))
                {
                    param.Value = dic.FirstOrDefault().Key;
                }
            }
        }
    }
}
