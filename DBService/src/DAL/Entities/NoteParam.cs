using System;

namespace XMLStudio.DBService.DAL.Entities
{
    /// <summary>
    /// A row of the note_param table; each property is the column of the same name.
    /// </summary>
    public class NoteParam : global::DBService.Entities.NoteParamEntity
    {
    }
}
