/*
 * Maps each update source to the trigger way it belongs to. Value changes map to Init; row and
 * table additions and deletions, and row changes, map to Confirm. Virtual-param refreshes, moves
 * and table queries each map to their own way.
 */
using CommonBase.CommonLib;

namespace CommonBase.BaseDefine
{
    /// <summary>
    ///（新的Source数据源更新源） 由更新源构造的源参数，与促发方式相关联
    /// </summary>
    public class TriggerUpdateLink:InstanceBase<TriggerUpdateLink>
    {
        /// <summary>
        /// 更新源所属促发方式
        /// 25.8：初始值修获准是第一个更新源，
        /// </summary>
        /// <param name="src"></param>
        /// <returns></returns>
        public TriggerWay UpdateSourceBelongTiggerWay(UpdateSource src)
        {
            // Also the result for every source without a case, such as InsertRow, Table2DMove or
            // TemplateSave, so those behave like value changes.
            TriggerWay way = TriggerWay.Init;
            switch (src)
            {
                case UpdateSource.ValueChanged:
                case UpdateSource.RowValueChanged:
                    way = TriggerWay.Init;
                    break;
                case UpdateSource.AddRow:
                case UpdateSource.BatchAddRow:
                case UpdateSource.DeleteRow:
                case UpdateSource.BatchDeleteRow:
                    // The two Confirm groups are split only for grouping; both produce the same
                    // result.
                    way = TriggerWay.Confirm;
                    break;
                case UpdateSource.AddTable:
                case UpdateSource.DeleteTable:
                case UpdateSource.BatchDeleteTable:
                case UpdateSource.RowChanged:
                    way = TriggerWay.Confirm;
                    break;
                case UpdateSource.UpdateVirtualParams:
                    way = TriggerWay.UpdateVirtualParams;
                    break;
                case UpdateSource.RowMove:
                case UpdateSource.TableMove:
                    // Only RowMove and TableMove are listed; TableMoveUp and TableMoveDown are
                    // absent and fall to Init.
                    way = TriggerWay.Move;
                    break;
                case UpdateSource.QueryTableData:
                    way = TriggerWay.QueryTableData;
                    break;
                default:
                    break;
            }
            return way;
        }
    }
}
