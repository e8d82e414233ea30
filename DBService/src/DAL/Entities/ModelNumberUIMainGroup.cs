namespace XMLStudio.DBService.DAL.Entities
{
    /// <summary>
    /// A row of the model_number_ui_main_group table; each property is the column of the same name.
    /// </summary>
    public class ModelNumberUIMainGroup : global::DBService.Entities.ModelNumberUIMainGroup
    {
    }
}
