namespace WELRITO.BaseMain
{
    /// <summary>
    /// The program: BaseApp does the start-up work, StartupUri opens the splash (InitializeView).
    /// </summary>
    public partial class App : BaseApp
    {
    }
}
