/*
 * Applies a property value to the table or tables of the block named by BlockId and can then empty
 * or trim their rows. The order per table is fixed: set Property to Value, clear all rows when
 * ClearAllRows is set, then enforce KeepSpecificRows. A table shorter than KeepSpecificRows goes
 * to the virtual DoAddSpecificData, which returns at once unless AddSpecificRows is set.
 */
using CommonBase.BaseDefine;
using CommonBase.CommonLinkServer.BaseImplement;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using Sharp.Common;
using static DBService.Common.EnumsDefine;
using WELRITO.DataManager;

namespace CommonBase.CommonLinkServer.Setters
{
    /// <summary>
    /// Block table参数属性设置
    /// </summary>
    public class TableAttributeSetterImpl : BaseSetterImplement
    {
        /// <summary>
        /// The defaults leave rows untouched: no clearing, and KeepSpecificRows -1 turns off
        /// trimming.
        /// </summary>
        private TableAttributeSetterImpl()
        {
            ClearAllRows = false;
            AddRowNumber = -1;
            AddSpecificRows = false;
            KeepSpecificRows = -1;
        }

        /// <summary>
        /// 是否清空所有行
        /// </summary>
        public bool ClearAllRows
        {
            set;
            get;
        }
        public bool AddSpecificRows
        {
            set;
            get;
        }
        public int AddRowNumber
        {
            set;
            get;
        }
        [System.ComponentModel.DefaultValue(-1)]
        public int KeepSpecificRows
        {
            set;
            get;
        }

        /// <summary>
        /// 设定值
        /// </summary>
        /// <param name="template"></param>
        /// <param name="args"></param>
        public override void ApplySetter(TemplateBase template, BaseSourceArgs args)
        {
            base.ApplySetter(template, args);
            // Without args the setter acts only during init.
            if (args == null && IsInit == false)
            {
                return;
            }
            DoNormalSetter(template);
        }

        #region 私有方法
        /// <summary>
        /// 根据blockId 构造下属所有列
        /// </summary>
        /// <param name="template"></param>
        private void DoNormalSetter(TemplateBase template)
        {
            // If no block is found for BlockId, the template is left unchanged.
            BlockData bd = BlockDataFactory.Instance.FindBlockData(BlockId, template);
            if (bd != null)
            {
                // TwoDimen blocks hold several tables in Table2D, and each one gets the same
                // Property and Value. Other blocks have a single Table.
                if (bd.BlockType == DBService.Common.EnumsDefine.BlockType.TwoDimen)
                {
                    foreach (TableParam tp in bd.Table2D.TableParams)
                    {
                        InstanceBase<ClassHelper>.Instance.SetPropertyValue(tp, Property, Value); 
                        DoClearRowsData(tp);
                        DoKeepSpecificRowsData(tp);
                    }
                }
                else
                {
                    TableParam tp = bd.Table;
                    InstanceBase<ClassHelper>.Instance.SetPropertyValue(tp, Property, Value); 
                    DoClearRowsData(tp);
                    DoKeepSpecificRowsData(tp);
                }
            }
        }

        private void DoClearRowsData(WELRITO.Data.BusinessData.TableParam tp)
        {
            if (ClearAllRows == true)
            {
                tp.RowParams.Clear();
            }
        }
        private void DoKeepSpecificRowsData(WELRITO.Data.BusinessData.TableParam tp)
        {
            // -1 means no row count is enforced.
            if (KeepSpecificRows != -1)
            {
                if (tp.RowParams.Count >= KeepSpecificRows)
                {
                    // Rows are removed from the end down to index KeepSpecificRows. For example, 5
                    // rows with KeepSpecificRows 3 removes indices 4 and 3, leaving 3 rows.
                    for (int i = tp.RowParams.Count - 1; i >= KeepSpecificRows; i--)
                    {
                        tp.RowParams.RemoveAt(i);
                    }
                    return;
                }
                else
                {
                    // Because clearing runs first, ClearAllRows with KeepSpecificRows 2 leaves 0
                    // rows and reaches this branch.
                    DoAddSpecificData(tp);
                    return;
                }
            }
            return;
        }
        /// <summary>
        /// 增加参数表格行
        /// </summary>
        protected virtual void DoAddSpecificData(WELRITO.Data.BusinessData.TableParam tp)
        {
            if (AddSpecificRows == false)
            {
                return;
            }
        }
        #endregion

    }
}
