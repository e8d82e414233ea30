using System;

namespace XMLStudio.DBService.DAL.Entities
{
    /// <summary>
    /// A row of the operate_log table; each property is the column of the same name.
    /// </summary>
    public class OperateLog : global::DBService.Entities.OperateLogEntity
    {
    }
}
