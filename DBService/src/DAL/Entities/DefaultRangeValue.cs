namespace XMLStudio.DBService.DAL.Entities
{
    /// <summary>
    /// A row of the default_range_value table; each property is the column of the same name.
    /// </summary>
    public class DefaultRangeValue : global::DBService.Entities.DefaultRangeValueEntity
    {
    }
}
