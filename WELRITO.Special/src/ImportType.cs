/*
 * Block IDs that select an import routine in ImportService, plus an internal enum of template
 * kinds.
 */
namespace WELRITO.Special
{
    public enum ImportType
    {
        GCK = 12,
        /// <summary>
        /// 导入apk
        /// </summary>
        APK = 831,
    }

     enum TemplateType
    {
        IXSANIX=0,
        QEU,
        Lorbeno,
        RVM,
    }
}
