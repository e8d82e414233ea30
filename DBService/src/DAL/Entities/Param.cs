namespace XMLStudio.DBService.DAL.Entities
{
    /// <summary>
    /// A row of the param table; each property is the column of the same name.
    /// </summary>
    public class Param : global::DBService.Entities.ParamEntity
    {
    }
}
