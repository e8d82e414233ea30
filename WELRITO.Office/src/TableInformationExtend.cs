/*
 * Holds one table read back from a DataModel, with its kind, its 2D block name and the dictionary
 * id. It starts as a plain Table.
 */
namespace WELRITO.Office
{
    using WELRITO.InterActionData;

    internal class TableInformationExtend
    {
        public TableInformationExtend()
        {
            this.TableInfo = new TableInformation();
            this.TableType = TableEnmu.Table;
        }

        public TableInformation TableInfo { get; set; }

        public TableEnmu TableType { get; set; }

        public string Name { get; set; }

        public int ID { get; set; }

        public enum TableEnmu
        {
            Table,
            Table2D
        }
    }
}
