/*
 * Base for imported items with two flags, both true on construction: import into the template, and
 * display.
 */
namespace WELRITO.BusinessData
{
    public abstract class ImportDataBase
    {
        public ImportDataBase()
        {
            HadImportToTemplate = true;
            Display = true;
        }

        /// <summary>
        /// 是否导入到模板
        /// </summary>
        public bool HadImportToTemplate { get; set; }

        /// <summary>
        /// 是否显示
        /// </summary>
        public bool Display { get; set; }
    }
}
