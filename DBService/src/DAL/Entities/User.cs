using System;

namespace XMLStudio.DBService.DAL.Entities
{
    /// <summary>
    /// A row of the user table; each property is the column of the same name.
    /// </summary>
    public class User : global::DBService.Entities.UserEntity
    {
    }
}
