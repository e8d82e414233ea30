namespace XMLStudio.DBService.DAL.Entities
{
    /// <summary>
    /// A row of the ui_appearance_model table; each property is the column of the same name.
    /// </summary>
    public class UiAppearanceModel : global::DBService.Entities.UiAppearanceModelEntity
    {
    }
}
