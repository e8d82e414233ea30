/*
 * Gathers a template block's rows as RowInfo wrappers and writes edited rows or single cell values
 * back into the template, then passes a change description to ComplexLinkService so linked rules
 * run. GetBlockRows supplies the RowInfo objects, and SaveRowAndApplyRule later swaps a RowInfo's
 * CloneRow in for its TargetRow. InvokeRowValueChanged edits a row's parameter value in place. The
 * only state is the single instance, created on first access.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.DataManager;
using WELRITO.Data;
using WELRITO.ComplexRule;
using WELRITO.Data.BusinessData;
using DBService.Common;
using CommonBase.BaseDefine;


namespace WELRITO.ComplexRule.Helpers.Common {
    public class TableRowHelper {
        /// <summary>
        /// Created lazily by Instance; the private constructor makes Instance the only way to
        /// obtain it.
        /// </summary>
        static TableRowHelper _instance;
        public static TableRowHelper Instance {
            get {
                if (_instance == null) {
                    _instance = new TableRowHelper();
                }
                return _instance;
            }
        }
        private TableRowHelper() {

        }

        /// <summary>
        /// Returns an empty list when the block is not found, has no Table and no Table2D, or has
        /// type None. A Group block yields the rows of every table in Table2D, then one entry for
        /// Table's DataTemplate if Table exists. Any other block yields Table's rows, then its
        /// DataTemplate, so a three-row table gives four entries.
        /// </summary>
        public List<RowInfo> GetBlockRows(TemplateBase template, int blockId) {
            List<RowInfo> rows = new List<RowInfo>();
            var blockData = BlockDataFactory.Instance.FindBlockData(blockId, template, false);
            if (blockData == null) {
                return rows;
            }
            if (blockData.Table2D == null && blockData.Table == null) {
                return rows;
            }
            if (blockData.BlockType == EnumsDefine.BlockType.None) {
                return rows;
            }
            if (blockData.BlockType == EnumsDefine.BlockType.Group) {
                foreach (var table in blockData.Table2D.TableParams) {
                    table.RowParams.ToList().ForEach(
                        (row) => {
                            RowInfo ri = new RowInfo(table, row);
                            rows.Add(ri);
                        }
                    );
                }
                //添加group行
                if (blockData.Table != null) {
                    RowInfo ri = new RowInfo(blockData.Table, blockData.Table.DataTemplate);
                    rows.Add(ri);
                }
            } else {
                blockData.Table.RowParams.ToList().ForEach(
                        (row) => {
                            RowInfo ri = new RowInfo(blockData.Table, row);
                            rows.Add(ri);
                        }
                    );
                RowInfo rinfo = new RowInfo(blockData.Table, blockData.Table.DataTemplate);
                rows.Add(rinfo);
            }
            return rows;
        }

        public void SaveRowAndApplyRule(TemplateBase template, RowInfo rowInfo) {
            if (rowInfo.TargetRow == null) {
                return;
            }
            // IndexOf gives -1 when TargetRow is not in RowParams, and the range check turns that
            // into an early return.
            int indx = rowInfo.ParentTable.RowParams.IndexOf(rowInfo.TargetRow);
            if (indx < 0 || indx >= rowInfo.ParentTable.RowParams.Count) {
                return;
            }
            // The clone takes the original's position, so callers still holding TargetRow no
            // longer hold a row that is in the table.
            rowInfo.ParentTable.RowParams[indx] = rowInfo.CloneRow;

            RowChangedArgs args = new RowChangedArgs(rowInfo.ParentTable, rowInfo.CloneRow, rowInfo.TargetRow);
            // Rules run only after the table already holds the clone; the args carry both the new
            // and the old row.
            ComplexLinkService.Instance.TryAppliedLink(template, args);
        }

        public void InvokeRowValueChanged(TemplateBase template, Data.BusinessData.RowItemParam row, int paramId, string value) {
            var target = row.GetParamByParamId(paramId);
            if (target == null) return;
            // The old value is read before assignment so the change args can report it.
            string oldvalue = target.Value;
            target.Value = value;
            RowValueChangedArgs rowValueChangedArgs = new RowValueChangedArgs(row, paramId, oldvalue, null, false, RowValueChangedOperate.ValueChange);
            ComplexLinkService.Instance.TryAppliedLink(template, rowValueChangedArgs);
        }

    }
}
