namespace XMLStudio.DBService.DAL.Entities
{
    /// <summary>
    /// A row of the model_number_description table; each property is the column of the same name.
    /// </summary>
    public class ModelNumberDescription : global::DBService.Entities.ModelNumberDescriptionEntity
    {
    }
}
