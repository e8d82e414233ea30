using WELRITO.Config;

namespace WELRITO.ImportExport
{
    /// <summary>
    /// Written for the build (missing class): an export type from ExportConfig.config, as ExportHelper.GetTableNames lists it.
    /// </summary>
    internal class ExportTypeExtend
    {
        internal ExportTypeExtend(ExportType exportType)
        {
            ExportType = exportType;
        }

        internal ExportType ExportType { get; private set; }
    }
}
