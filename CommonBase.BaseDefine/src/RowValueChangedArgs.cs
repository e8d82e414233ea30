/*
 * Signals that one param's value changed inside a table row, tagged RowValueChanged. It stores the
 * row, the param id and the new value, plus an optional table, a default-row flag and an operation
 * defaulting to All. Its block id is taken from the row, not the table, because the table argument
 * may be null.
 */
using System.Linq;

using WELRITO.Data.BusinessData;

namespace CommonBase.BaseDefine
{
    /// <summary>
    /// 行中的参数值改变,代表
    /// </summary>
    public class RowValueChangedArgs : BaseSourceArgs, IAffectedParamBase, IAffectedRow, IAffectedBlockId
    {
        /// <summary>
        /// 是否是默认行值改变
        /// </summary>
        public bool IsDefaultRow { get; private set; }
        /// <summary>
        /// 改变的当前行
        /// </summary>
        public RowItemParam CurrentRow { get; private set; }
        /// <summary>
        /// 行改变的值
        /// </summary>
        public int ParamId { get; private set; }
        /// <summary>
        /// 改变本值,这里属于通用的赋值逻辑的值，在MDA-MDT中不会用到这里
        /// </summary>
        public string ChangedValue { get; private set; }
        /// <summary>
        /// 当前表格
        /// </summary>
        public TableParam CurrentTable { get; private set; }
        /// <summary>
        /// 与上一次发出的RowChanged中的值不同的参数，通常一个换行会影响到 AddRow,修改子项，最后换行等
        /// </summary>
        public ParamBase CurrentParamBase { get { return CurrentRow.GetParamByParamId(ParamId); } }
        /// <summary>
        /// 行值改变操作
        /// </summary>
        public RowValueChangedOperate Operate { get; private set; }

        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="row"></param>
        /// <param name="pid"></param>
        /// <param name="changedValue"></param>
        public RowValueChangedArgs(RowItemParam row, int pid, string changedValue, TableParam table = null, bool isDefaultRow = false,RowValueChangedOperate operate=RowValueChangedOperate.All)
        {
            // Only stored; nothing in this class filters on it.
            IsDefaultRow = isDefaultRow;
            CurrentRow = row;
            ParamId = pid;
            CurrentTable = table;
            ChangedValue = changedValue;
            Source = UpdateSource.RowValueChanged;
            Operate = operate;
        }

        public override int GetBlockId()
        {
            // Uses the row's BlockID, so this works even when no table was passed.
            return CurrentRow.BlockID;
        }

        public int GetParamId()
        {
            return ParamId;
        }

        /// <summary>
        /// 判断源
        /// 默认行，在发出更新的时候，是将默认行的值加入到被更新的表格中去，因而要排除对默认行的操作
        /// </summary>
        /// <returns></returns>
        public override string UniqueCode()
        {
            // Joins the block and param ids with an underscore: block 12 and param 7 give "12_7".
            // Two changes to the same param in the same block therefore share a code whatever the
            // row.
            return string.Format("{0}_{1}", CurrentRow.BlockID, ParamId);
        }
    }
}
