using System;

namespace XMLStudio.DBService.DAL.Entities
{
    /// <summary>
    /// A row of the link_main table; each property is the column of the same name.
    /// </summary>
    public class LinkMain : global::DBService.Entities.LinkMainEntity
    {
    }
}
