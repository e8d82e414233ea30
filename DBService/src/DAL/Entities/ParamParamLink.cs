namespace XMLStudio.DBService.DAL.Entities
{
    /// <summary>
    /// A row of the param_param_link table; each property is the column of the same name.
    /// </summary>
    public class ParamParamLink : global::DBService.Entities.ParamParamLinkEntity
    {
    }
}
