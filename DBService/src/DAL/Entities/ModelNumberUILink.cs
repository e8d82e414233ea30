namespace XMLStudio.DBService.DAL.Entities
{
    /// <summary>
    /// A row of the model_number_ui_link table; each property is the column of the same name.
    /// </summary>
    public class ModelNumberUILink : global::DBService.Entities.ModelNumberUILink
    {
    }
}
