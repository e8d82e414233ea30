/*
 * Distinguishes two model-number link kinds, named DB and UI.
 */
namespace DBService.Services
{
    public enum ModelNumberLinkType
    {
        DB,
        UI
    }
}
