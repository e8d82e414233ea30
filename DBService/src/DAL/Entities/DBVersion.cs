namespace XMLStudio.DBService.DAL.Entities
{
    /// <summary>
    /// A row of the db_version table; each property is the column of the same name.
    /// </summary>
    public class DBVersion : global::DBService.Entities.DBVersionEntity
    {
    }
}
