/*
 * Keeps the rows of a passive one-touch table consistent with the rows of an initiative table they
 * refer to. The rule only reacts to events raised by the initiative block. It finds the passive
 * rows whose reference parameter holds the affected row's key, then reverts them through
 * UpdateRowValueHelper. The relation's Mode chooses the key. In Index mode the key is the row
 * position as a string. In Code mode it is the value of the initiative parameter. Editing a row
 * matters only in Code mode, and only when the key value actually changed. Deleting one row or a
 * batch of rows matters in both modes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommonBase.BaseDefine;
using static DBService.Common.EnumsDefine;
using BlockType = DBService.Common.EnumsDefine.BlockType;
using WELRITO.ComplexRule.Helpers;
using WELRITO.ComplexRule.Helpers.SimpleRule;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;

namespace WELRITO.ComplexRule.LinkRule
{
    public class OneTouchCallStatusMessageChangedRule : ComlpexRuleBase
    {
        /// <summary>
        /// The numeric values (Index = 0, Code = 1) are compared with relation.Mode.
        /// </summary>
        private enum ModelType
        {
            Index,
            Code
        }

        public override int GetLinkType()
        {
            return 13;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.NULL;
        }

        override protected ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation,
            BaseSourceArgs args, TemplateBase template = null)
        {
            if (relation == null ||
                initiativeParamBases == null ||
                passivityParamBases == null ||
                template == null || args == null)
            {
                return null;
            }

            #region 保证前缀参数的联动

            // Both the initiative parameter and its block are resolved from the relation entry at
            // index 0, and both must exist to go on.
            var initPb = GetInitiativePbByRelationIndex(relation, initiativeParamBases, 0);
            var initBlock = GetInitiativeBlockDataByRelationIndex(relation, initiativeParamBases, 0, template, false);
            #endregion
            #region 获取字头参数
            if (initPb == null || initBlock == null)
            {
                return null;
            }
            var passBlock = GetPassivityBlockDataByRelationIndex(relation, passivityParamBases, 0, template, false);
            var passPb = GetPassivityPbByRelationIndex(relation, passivityParamBases, 0);
            #endregion

            //判断是否是参数产生的变化
            if (args.GetBlockId() != initBlock.ID)
            {
                // Events coming from any other block, including the passive block itself, are
                // ignored.
                return null;
            }

            #region 初始化被联动参数

            if (args is RowChangedArgs)
            {
                // In Index mode a row edit changes no position, so no reference is affected.
                if (relation.Mode == (int)ModelType.Index)
                {
                    return null;
                }
                // Matching uses the value held in SourceRow. The rows found are reverted only when
                // SourceRow and CurrentRow hold different values for this parameter.
                string codeString = (args as RowChangedArgs).SourceRow.GetParamByParamId(initPb.Id).Value;
                List<RowItemParam> oneTouchRows = GetOneTouchRows(passBlock, passPb.Id, codeString);
                if (ValueIsChanged(args as RowChangedArgs, initPb.Id))
                {
                    UpdateRowValueHelper.Instance.RevertRowsValue(template, oneTouchRows);
                }
            }
            else if (args is DeleteRowArgs)
            {
                List<RowItemParam> rows = null;
                if (relation.Mode == (int)ModelType.Index)
                {
                    // For example, deleting row 3 reverts every passive row whose reference
                    // parameter holds "3".
                    rows = GetOneTouchRows(passBlock, passPb.Id, (args as DeleteRowArgs).DeletedIndex.ToString());
                }
                else
                {
                    rows = GetOneTouchRows(passBlock, passPb.Id, (args as DeleteRowArgs).DeletedRow.GetParamByParamId(initPb.Id).Value);
                }
                UpdateRowValueHelper.Instance.RevertRowsValue(template, rows);
            }
            else if (args is BatchDeleteRowArgs)
            {
                if (relation.Mode == (int)ModelType.Index)
                {
                    // Each deleted index is looked up and reverted on its own, so passive rows
                    // pointing at any of the deleted rows are caught.
                    foreach (int index in (args as BatchDeleteRowArgs).DeletedIndexs)
                    {
                        List<RowItemParam> rows = GetOneTouchRows(passBlock, passPb.Id, index.ToString());
                        UpdateRowValueHelper.Instance.RevertRowsValue(template, rows);
                    }
                }
                else
                {
                    foreach (RowItemParam row in (args as BatchDeleteRowArgs).DeletedRows)
                    {
                        List<RowItemParam> rows = GetOneTouchRows(passBlock, passPb.Id, row.GetParamByParamId(initPb.Id).Value);
                        UpdateRowValueHelper.Instance.RevertRowsValue(template, rows);
                    }
                }
            }
            #endregion
            // The effect comes from the reverted rows; the passive collection itself is returned
            // unchanged.
            return passivityParamBases;
        }


        /// <summary>
        /// Returns false when the args are missing or when either row lacks the parameter.
        /// Otherwise it compares the two values as strings, so "01" and "1" count as a change.
        /// </summary>
        private bool ValueIsChanged(RowChangedArgs args, int paramId)
        {
            if (args == null)
            {
                return false;
            }
            var param1 = args.SourceRow.GetParamByParamId(paramId);
            var param2 = args.CurrentRow.GetParamByParamId(paramId);
            if (param1 == null || param2 == null)
            {
                return false;
            }
            return !param1.Value.Equals(param2.Value);
        }

        /// <summary>
        /// Returns an empty list unless the block is a table with a Table object whose row template
        /// defines paramId. Because &amp;&amp; binds tighter than ||, the first test reads as
        /// "null, or neither TABLE nor TABLE2D".
        /// </summary>
        private List<RowItemParam> GetOneTouchRows(BlockData block, int paramId, string value)
        {
            var result = new List<RowItemParam>();
            if (block == null || block.BlockType != BlockType.TABLE && block.BlockType != BlockType.TABLE2D)
            {
                return result;
            }
            if (block.Table == null)
            {
                return result;
            }
            if (block.Table.DataTemplate.GetParamByParamId(paramId) == null)
            {
                return result;
            }

            // Rows are kept when the parameter value equals the key exactly, using an ordinal
            // string comparison.
            result = block.Table.RowParams.Where(x => x.GetParamByParamId(paramId).Value == value).ToList();
            return result;
        }

    }
}
