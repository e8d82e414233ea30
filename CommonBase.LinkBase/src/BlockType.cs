/*
 * Kinds of block that TemplateHelper.GetBlockType maps database block codes onto.
 */
namespace CommonBase.LinkBase
{
    public enum BlockType
    {
        Common,
        OneDimen,
        TwoDimen
    }
}
