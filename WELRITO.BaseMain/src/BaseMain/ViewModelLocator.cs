/*
 * Registers MainViewViewModel in the SimpleIoc default container and makes that container the
 * ServiceLocator provider, so the MainView property resolves the view model from it. Cleanup calls
 * the view model's Cleanup and then unregisters it.
 */
namespace WELRITO.BaseMain
{
    using GalaSoft.MvvmLight;
    using CommonServiceLocator;
    using GalaSoft.MvvmLight.Ioc;


    /// <summary>
    /// 定义ViewModelLocator类作为在XAML的所有ViewModels资源。
    /// </summary>
    public class ViewModelLocator
    {
        /// <summary>
        /// 初始化视图模型定位器类的新实例。
        /// </summary>
        public ViewModelLocator()
        {
            ServiceLocator.SetLocatorProvider(() => SimpleIoc.Default);

            SimpleIoc.Default.Register<MainViewViewModel>();
        }

        public MainViewViewModel MainView
        {
            get
            {
                return ServiceLocator.Current.GetInstance<MainViewViewModel>();
            }
        }

        public static void Cleanup()
        {
            ServiceLocator.Current.GetInstance<MainViewViewModel>().Cleanup();
            SimpleIoc.Default.Unregister<MainViewViewModel>();
        }
    }
}
