namespace XMLStudio.DBService.DAL.Entities
{
    /// <summary>
    /// A row of the ui_group_block_link table; each property is the column of the same name.
    /// </summary>
    public class UiGroupBlockLink
    {
        public int Id { get; set; }
        public int GroupId { get; set; }
        public int BlockId { get; set; }
        public int Index { get; set; }
    }
}
