/*
 * Rule 3026 for KFB products keeps the group column of the home-group 2D table pointing at a value
 * that exists in the scan-group table. Passive block Index 1 is the scan-group table, and its
 * ParamId names the value column there. Passive block Index 0 is the home-group 2D table, and
 * initiative param Index 0 names the checked column in home-group rows. Null args check every
 * home-group sub-table, AddTableArgs checks only the added table, and other args change nothing.
 * The method returns null on every path, so all changes happen in place on the blocks found in the
 * template.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using WELRITO.Data;
using WELRITO.Config;
using CommonBase.BaseDefine;
using WELRITO.Data.BusinessData;
using DBService.Common.EnumsDefine;
using G2CPS.DBService.Config;
using WELRITO.DataManager;
using DotNet.Log4Net;
using WELRITO.DataBaseService;

namespace WELRITO.ComplexRule
{
    public class ScanGroupAddRule : ComlpexRuleBase
    {
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.KFB;
        }

        public override int GetLinkType()
        {
            return 3026;
        }

        protected override ICollection<BlockData> AppliedPassivityBlockRule(ICollection<ParamBase> initiativeParamBases, ICollection<BlockData> passivityBlockDatas, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // Empty or missing inputs stop the rule before any block lookup.
            if (initiativeParamBases == null || passivityBlockDatas == null || relation == null || !initiativeParamBases.Any() || !passivityBlockDatas.Any())
            {
                return null;
            }
            
            if (args == null)
            {
                // Both blocks are fetched from the template through the factory rather than taken
                // from passivityBlockDatas.
                var scanBlock = BlockDataFactory.Instance.FindBlockData(relation.PassivityBlockCollection.FirstOrDefault(e => 1 == e.Index).BlockId, template, false);
                var scanGroupTable = scanBlock.Table;
                var homeGroupBlock = BlockDataFactory.Instance.FindBlockData(relation.PassivityBlockCollection.FirstOrDefault(e => 0 == e.Index).BlockId, template, false);
                var homeGroupTable2d = homeGroupBlock.Table2D;
                foreach (var table in homeGroupTable2d.TableParams)
                {
                    // When the scan-group table has no rows there is no group to reference, so
                    // each home-group sub-table loses all of its rows.
                    if (!scanGroupTable.RowParams.Any())
                    {
                        table.RowParams.Clear();
                        continue;
                    }

                    if (!table.RowParams.Any())
                    {
                        continue;
                    }
                    // Only the first row of each sub-table is checked. For example, if it holds a
                    // value that no scan-group row has in the Index 1 column, it is reset to the
                    // value in the first scan-group row.
                    var checkRow = table.RowParams.FirstOrDefault();
                    var checkParam = checkRow.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(e => 0 == e.Index).ParamId);
                    var scanGroupRow = scanGroupTable.RowParams.FirstOrDefault(p=>p.GetParamByParamId(relation.PassivityBlockCollection.FirstOrDefault(e => 1 == e.Index).ParamId).Value.Equals(checkParam.Value));
                    if(null == scanGroupRow)
                    {
                        var defaultParam = scanGroupTable.RowParams.FirstOrDefault().GetParamByParamId(relation.PassivityBlockCollection.FirstOrDefault(e => 1 == e.Index).ParamId);
                        checkParam.SetRamValue(defaultParam.Value, false);
                    }
                }
            }
            else if(args is AddTableArgs)
            {
                var scanBlock = BlockDataFactory.Instance.FindBlockData(relation.PassivityBlockCollection.FirstOrDefault(e => 1 == e.Index).BlockId, template, false);
                var scanGroupTable = scanBlock.Table;
                var addTableArg = args as AddTableArgs;
                
                // A newly added table has its rows cleared when no scan group exists. Otherwise
                // its first row takes the first scan-group row's value, without any match check.
                if (!scanGroupTable.RowParams.Any())
                {
                    addTableArg.AddTable.RowParams.Clear();
                }
                else if (addTableArg.AddTable.RowParams.Any())
                {
                    var checkRow = addTableArg.AddTable.RowParams.FirstOrDefault();
                    var checkParam = checkRow.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(e => 0 == e.Index).ParamId);
                    var scanGroupRow = scanGroupTable.RowParams.FirstOrDefault();
                    var defaultParam = scanGroupRow.GetParamByParamId(relation.PassivityBlockCollection.FirstOrDefault(e => 1 == e.Index).ParamId);
                    checkParam.SetRamValue(defaultParam.Value, false);
                }

            }

            return null;
        }
    }
}
