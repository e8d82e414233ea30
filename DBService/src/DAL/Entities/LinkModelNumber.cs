namespace XMLStudio.DBService.DAL.Entities
{
    /// <summary>
    /// A row of the link_model_number table; each property is the column of the same name.
    /// </summary>
    public class LinkModelNumber : global::DBService.Entities.LinkModelNumberEntity
    {
    }
}
