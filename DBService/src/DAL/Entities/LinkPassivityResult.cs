namespace XMLStudio.DBService.DAL.Entities
{
    /// <summary>
    /// A row of the link_passivity_result table; each property is the column of the same name.
    /// </summary>
    public class LinkPassivityResult : global::DBService.Entities.LinkPassivityResultEntity
    {
    }
}
