using System.Windows.Controls;

namespace WELRITO.Controls.Control
{
    /// <summary>
    /// Scroll viewer the parameter editor places its pages in (UIPageTemplateEditorCtl1's
    /// elementBox); tables size themselves to it and DataGridControl's template names one.
    /// Written from its callers: a plain ScrollViewer.
    /// </summary>
    public class UserScrollViewer : ScrollViewer
    {
    }
}

namespace WELRITO.Controls
{
    /// <summary>
    /// Scroll viewer of ExpandTabControl's template part PART_ScrollViewer: a plain ScrollViewer.
    /// </summary>
    public class TabControlScrollViewer : ScrollViewer
    {
    }
}
