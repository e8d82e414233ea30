namespace XMLStudio.DBService.DAL.Entities
{
    /// <summary>
    /// A row of the link_passivity_param table; each property is the column of the same name.
    /// </summary>
    public class LinkPassivityParam : global::DBService.Entities.LinkPassivityParamEntity
    {
    }
}
