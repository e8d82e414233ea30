using WELRITO.Data.Language;
using GalaSoft.MvvmLight.Ioc;
using Microsoft.Practices.ServiceLocation;
using WELRITO.Service;

namespace WELRITO.BaseMain
{
    /// <summary>
    /// Registers the main view model in the shared container; MainView hands out the same
    /// registered instance each time.
    /// </summary>
    public class ViewModelLocator
    {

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

        /// <summary>
        /// Unregisters first, so the following lookup can create a new instance and clean that one
        /// instead of the old one.
        /// </summary>
        public static void Cleanup()
        {
            SimpleIoc.Default.Unregister<MainViewViewModel>();
            ServiceLocator.Current.GetInstance<MainViewViewModel>().Cleanup();
        }

    }
}
