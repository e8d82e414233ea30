namespace XMLStudio.DBService.DAL.Entities
{
    /// <summary>
    /// A row of the model_number_main_group table; each property is the column of the same name.
    /// </summary>
    public class ModelNumberMainGroup : global::DBService.Entities.ModelNumberMainGroupEntity
    {
    }
}
