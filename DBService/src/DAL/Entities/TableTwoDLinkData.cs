namespace XMLStudio.DBService.DAL.Entities
{
    /// <summary>
    /// A row of the table_two_d_link_data table; each property is the column of the same name.
    /// </summary>
    public class TableTwoDLinkData : global::DBService.Entities.TableTwoDLinkDataEntity
    {
    }
}
