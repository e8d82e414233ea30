namespace XMLStudio.DBService.DAL.Entities
{
    /// <summary>
    /// A row of the link_initiative_param table; each property is the column of the same name.
    /// </summary>
    public class LinkInitiativeParam : global::DBService.Entities.LinkInitiativeParamEntity
    {
    }
}
