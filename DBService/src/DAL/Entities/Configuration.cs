namespace XMLStudio.DBService.DAL.Entities
{
    /// <summary>
    /// A row of the configuration table; each property is the column of the same name.
    /// </summary>
    public class Configuration : global::DBService.Entities.ConfigurationEntity
    {
    }
}
