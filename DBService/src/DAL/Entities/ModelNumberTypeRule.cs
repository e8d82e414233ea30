namespace XMLStudio.DBService.DAL.Entities
{
    /// <summary>
    /// A row of the model_number_type_rule table; each property is the column of the same name.
    /// </summary>
    public class ModelNumberTypeRule : global::DBService.Entities.ModelNumberTypeRuleEntity
    {
    }
}
