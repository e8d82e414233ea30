/*
 * Maps an update event to a trigger that links can be matched against. GetTrigger reads
 * args.Source, casts args to the matching argument class, and wraps that class's block id in a
 * TableTrigger, or in a TableParamPropertyTrigger for value edits. The class is used through the
 * InstanceBase Instance and keeps no state of its own.
 */
using CommonBase.BaseDefine;
using CommonBase.CommonLib;

namespace CommonBase.LinkBase
{
    public class CommonLinkHelper: InstanceBase<CommonLinkHelper>
    {

        /// <summary>
        /// Adding or deleting rows, singly or in batch, gives TableRowNumberChange; adding or
        /// deleting tables gives TableNumberChange; row changes give TableRowChange; the move cases
        /// give TableMove or TableRowMove. Any source not listed returns null, so callers must
        /// check the result. Each cast uses as, so args must be of the class that matches its
        /// Source; otherwise the cast yields null and GetBlockId throws NullReferenceException.
        /// </summary>
        public TriggerBase GetTrigger(BaseSourceArgs args)
        {
            TriggerBase trigger = null;
            switch (args.Source)
            {
                case UpdateSource.AddRow:
                    AddRowArgs temp1 = args as AddRowArgs;
                    trigger = new TableTrigger(TriggerType.TableRowNumberChange, temp1.GetBlockId());
                    break;
                case UpdateSource.BatchAddRow:
                    BatchAddRowArgs temp2 = args as BatchAddRowArgs;
                    trigger = new TableTrigger(TriggerType.TableRowNumberChange, temp2.GetBlockId());
                    break;
                case UpdateSource.DeleteRow:
                    DeleteRowArgs temp3 = args as DeleteRowArgs;
                    trigger = new TableTrigger(TriggerType.TableRowNumberChange, temp3.GetBlockId());
                    break;
                case UpdateSource.BatchDeleteRow:
                    BatchDeleteRowArgs temp4 = args as BatchDeleteRowArgs;
                    trigger = new TableTrigger(TriggerType.TableRowNumberChange, temp4.GetBlockId());
                    break;
                case UpdateSource.AddTable:
                    AddTableArgs temp5 = args as AddTableArgs;
                    trigger = new TableTrigger(TriggerType.TableNumberChange, temp5.GetBlockId());
                    break;
                case UpdateSource.DeleteTable:
                    DeleteTableArgs temp6 = args as DeleteTableArgs;
                    trigger = new TableTrigger(TriggerType.TableNumberChange, temp6.GetBlockId());
                    break;
                case UpdateSource.BatchDeleteTable:
                    BatchDeleteTableArgs temp7 = args as BatchDeleteTableArgs;
                    trigger = new TableTrigger(TriggerType.TableNumberChange, temp7.GetBlockId());
                    break;
                case UpdateSource.RowChanged:
                    RowChangedArgs temp8 = args as RowChangedArgs;
                    trigger = new TableTrigger(TriggerType.TableRowChange, temp8.GetBlockId());
                    break;
                case UpdateSource.CheckCurrentRowBeforeSave:
                    CheckCurrentRowBeforeSaveArgs temp9 = args as CheckCurrentRowBeforeSaveArgs;
                    // The pre-save check is the only case marked as firing before the change,
                    // which sets the flag digit in the trigger's unique id to 1 instead of 0.
                    trigger = new TableTrigger(TriggerType.TableRowChange, temp9.GetBlockId(), true);
                    break;
                case UpdateSource.RowValueChanged:
                    RowValueChangedArgs temp10 = args as RowValueChangedArgs;
                    // A value edit in one table parameter becomes a property trigger on that block
                    // and parameter with the property name Value, so its unique id matches only
                    // triggers built for the Value property of that same parameter.
                    trigger = new TableParamPropertyTrigger(temp10.GetBlockId(), temp10.ParamId, "Value");
                    break;
                case UpdateSource.Table2DMove:
                    Table2DMoveArgs temp11 = args as Table2DMoveArgs;
                    trigger = new TableTrigger(TriggerType.TableMove, temp11.GetBlockId());
                    break;
                case UpdateSource.TableMoveDown:
                    TableMoveDownArgs temp12 = args as TableMoveDownArgs;
                    trigger = new TableTrigger(TriggerType.TableRowMove, temp12.GetBlockId());
                    break;
                case UpdateSource.TableMoveUp:
                    TableMoveUpArgs temp13 = args as TableMoveUpArgs;
                    trigger = new TableTrigger(TriggerType.TableRowMove, temp13.GetBlockId());
                    break;
                case UpdateSource.TableMove:
                    TableMoveArgs temp17 = args as TableMoveArgs;
                    trigger = new TableTrigger(TriggerType.TableMove, temp17.GetBlockId());
                    break;
                case UpdateSource.RowMove:
                    RowMoveArgs temp16 = args as RowMoveArgs;
                    trigger = new TableTrigger(TriggerType.TableRowMove, temp16.GetBlockId());
                    break;
            }
            return trigger;
        }
    }
}
