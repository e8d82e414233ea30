/*
 * Byte-backed choice between the AllTemplate and DiffTemplate modes, numbered 0 and 1.
 */
namespace WELRITO.Model
{
    public enum TemplateType : byte
    {
        AllTemplate = 0,
        DiffTemplate=1,
    }
}
