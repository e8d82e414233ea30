/*
 * Keeps a byte-count parameter in step with a string parameter in the same row by writing twice
 * the string's character count. AppliedPassivityParamRule takes the source and target param ids
 * from the relation's Index 0 entries. It then updates either the table's data template and every
 * row of the initiative block, or only the row carried by a RowValueChangedArgs. SetRowData does
 * the measuring and writing for each row. In block 808 the source can switch per row to the Index
 * 2 parameter. The rule returns the passive collection, or null when inputs, configuration or the
 * row's mode parameter are missing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommonBase.BaseDefine;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;

namespace WELRITO.ComplexRule.LinkRule
{
    /// <summary>
    /// 设置Unicode名称长度
    /// </summary>
    public class SetUnicodeStringByteCountRule : ComlpexRuleBase
    {
        public override int GetLinkType()
        {
            return 12;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.NULL;
        }

        /// <summary>
        /// In this block the name to measure depends on the row's tactical mode parameter.
        /// </summary>
        const int trunkingOnetouchBlockId = 808;

        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, 
            ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template=null)
        {

            if (initiativeParamBases == null || passivityParamBases == null || relation == null ||
                  !initiativeParamBases.Any() || !passivityParamBases.Any())
            {
                return null;
            }

            if (template == null)
            {
                // Unlike some sibling rules, a null template stops this rule before any block
                // lookup.
                return null;
            }

            var initPb = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0);
            var initPb1 = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2);
            var passPb = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0);

            // Initiative Index 1 gives that mode parameter and must exist whenever block 808 is
            // processed.
            var tactictalMode = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1);

            // Index 0 on both sides is required, while Index 2 is optional and only matters in
            // block 808.
            if (initPb == null || passPb == null)
            {
                return null;
            }

            // With no args, the data template and every row are recalculated; with args, only the
            // current row of a value change is.
            if (args == null)
            {
                var initBlock = BlockDataFactory.Instance.FindBlockData(initPb.BlockId, template, false);

                // Because && binds tighter than ||, each half checks for null before reading
                // BlockType. A block that is not a table skips all updates but still returns the
                // passive collection.
                if (initBlock != null && initBlock.BlockType == DBService.Common.EnumsDefine.BlockType.TABLE || initBlock != null && initBlock.BlockType == DBService.Common.EnumsDefine.BlockType.TABLE2D)
                {
                    var table = initBlock.Table;

                    var dataTemplate = table.DataTemplate;
                
                    // The data template always uses the plain Index 0 pair and never gets the
                    // block 808 mode switch.
                    SetRowData(dataTemplate, initPb.ParamId, passPb.ParamId);

                    foreach (var row in initBlock.Table.RowParams)
                    {
                        // The ids are reset on every row, so one row's switch to Index 2 does not
                        // carry over to later rows.
                        var initParamId = initPb.ParamId;
                        var passParamId = passPb.ParamId;

                        if (initBlock.ID == trunkingOnetouchBlockId)
                        {
                            var paramBase = row.GetParamByParamId(tactictalMode.ParamId);
                            if (paramBase == null)
                            {
                                // Rows without the mode parameter are skipped and keep their old
                                // count.
                                continue;
                            }
                            // When the mode value is "10" and Index 2 exists, the length is taken
                            // from the Index 2 parameter instead of Index 0.
                            if (paramBase.Value.Equals("10") && initPb1 != null)
                            {
                                initParamId = initPb1.ParamId;
                            }
                        }

                        SetRowData(row, initParamId, passParamId);
                    }
                }
            }
            else
            {
                // Other argument types change nothing, yet still fall through to return the
                // passive collection.
                if (args is RowValueChangedArgs)
                {
                    var initParamId = initPb.ParamId;
                    var passParamId = passPb.ParamId;

                    var rowChangedArgs = args as RowValueChangedArgs;
                    // This path reads the block id from the event, while the full pass compares
                    // initBlock.ID.
                    if (rowChangedArgs.GetBlockId() == trunkingOnetouchBlockId)
                    {
                        var paramBase = rowChangedArgs.CurrentRow.GetParamByParamId(tactictalMode.ParamId);
                        if (paramBase == null)
                        {
                            // Returns null without updating when the mode parameter is absent.
                            return null;
                        }
                        if (paramBase.Value.Equals("10") && initPb1 != null)
                        {
                            initParamId = initPb1.ParamId;
                        }
                    }

                    SetRowData(rowChangedArgs.CurrentRow, initParamId, passParamId);
                }
            }
            return passivityParamBases;
        }

        /// <summary>
        /// Writes the length of one row's source value into that row's target parameter. A missing
        /// row, source or target leaves the target untouched.
        /// </summary>
        private void SetRowData(RowItemParam row, int sourceParamId, int targetParamId)
        {
            if (row == null)
            {
                return;
            }
            var sourceParam = row.GetParamByParamId(sourceParamId);

            var targetParam = row.GetParamByParamId(targetParamId);

            if (sourceParam == null || targetParam == null)
            {
                return;
            }

            //Unicode的单字符串占2个Bytes，64个Unicode字符串 = 128 Bytes。
            var code = string.Format("{0}", sourceParam.Value.Length * 2);

            // Example: a source value of "Radio" has 5 characters, so "10" is written. Length
            // counts UTF-16 code units, so a surrogate pair counts as two characters, or 4 bytes.
            targetParam.SetRamValue(code, false);
        }
    }
}
