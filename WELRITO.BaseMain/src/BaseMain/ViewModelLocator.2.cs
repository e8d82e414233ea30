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
        /// Cleans the registered instance first, then unregisters it, since afterwards the container
        /// no longer holds it.
        /// </summary>
        public static void Cleanup()
        {
            ServiceLocator.Current.GetInstance<MainViewViewModel>().Cleanup();
            SimpleIoc.Default.Unregister<MainViewViewModel>();
        }

    }
}
