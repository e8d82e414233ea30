namespace XMLStudio.DBService.DAL.Entities
{
    /// <summary>
    /// A row of the model_number_default_group_link table; each property is the column of the same name.
    /// </summary>
    public class ModelNumberDefaultGroupLink : global::DBService.Entities.ModelNumberDefaultGroupLinkEntity
    {
    }
}
