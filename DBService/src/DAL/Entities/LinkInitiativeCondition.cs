namespace XMLStudio.DBService.DAL.Entities
{
    /// <summary>
    /// A row of the link_initiative_condition table; each property is the column of the same name.
    /// </summary>
    public class LinkInitiativeCondition : global::DBService.Entities.LinkInitiativeConditionEntity
    {
    }
}
