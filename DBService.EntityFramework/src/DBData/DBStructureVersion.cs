/*
 * Exposes the current database structure version text as a shared static field.
 */
namespace DBService.DBData
{
    public class DBStructureVersion
    {
        public static string CurrentDbStructureVersion = "V2016.08.16";
    }
}
