/*
 * Lists the six public message topics, from ShowContent through InitImportViewModel.
 */
namespace WELRITO.DataViewService
{
    public enum MessageTopic
    {
        ShowContent,
        CloseWindow,
        ExportInfo,
        ImportInfo,
        InitExportViewModel,
        InitImportViewModel,
    }

}
