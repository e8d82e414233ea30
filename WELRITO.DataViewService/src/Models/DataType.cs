/*
 * Names three public data kinds: Basic, Table and Table2D.
 */
namespace WELRITO.DataViewService.Models
{
    public enum DataType
    {
        Basic,
        Table,
        Table2D,
    }
    
}
