using System;

namespace XMLStudio.DBService.DAL.Entities
{
    /// <summary>
    /// A row of the link_record table; each property is the column of the same name.
    /// </summary>
    public class LinkRecord : global::DBService.Entities.LinkRecordEntity
    {
    }
}
