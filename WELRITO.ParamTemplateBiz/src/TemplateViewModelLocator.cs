/*
 * Registers the template module's view models in the MvvmLight SimpleIoc container, points the
 * common ServiceLocator at that container, and exposes each view model as a property for view
 * bindings. Each property resolves through ServiceLocator, so repeated reads return the
 * container's cached instance of that type. The static Cleanup methods tear a view model down and
 * remove its registration. The constructor must have run before any property is read.
 */
using GalaSoft.MvvmLight.Ioc;
using CommonServiceLocator;
using GalaSoft.MvvmLight;
using WELRITO.ParamTemplateBiz.ViewModel;
using WELRITO.ParamControls;

namespace WELRITO.ParamTemplateBiz
{
    public class TemplateViewModelLocator
    {
        public TemplateViewModelLocator()
        {
            // Must come before any property read, since ServiceLocator.Current depends on this
            // provider.
            ServiceLocator.SetLocatorProvider(() => SimpleIoc.Default);

            // Registration alone creates nothing; SimpleIoc builds each instance on its first
            // GetInstance.
            SimpleIoc.Default.Register<TemplateViewModel>();
            SimpleIoc.Default.Register<CreateTemplateViewModel>();
            SimpleIoc.Default.Register<ReadFrequencyViewModel>();
            SimpleIoc.Default.Register<TableParamRowsBatchAddingCountSettingViewModel>();
            SimpleIoc.Default.Register<TaskInfoViewModel>();
            SimpleIoc.Default.Register<TemplateEditorViewModel>();
            SimpleIoc.Default.Register<InputPasswordViewModel>();
            SimpleIoc.Default.Register<ConvertTemplateViewModel>();
        }

        public TemplateEditorViewModel TemplateEditorView
        {
            get
            {
                return ServiceLocator.Current.GetInstance<TemplateEditorViewModel>();
            }
        }
        /// <summary>
        /// Each per-type Cleanup wrapper is a static entry point that only calls Cleanup&lt;T&gt;
        /// for its view model type.
        /// </summary>
        public static void CleanupTemplateEditorViewModel()
        {
            Cleanup<TemplateEditorViewModel>();
        }

        public TaskInfoViewModel TaskInfoView
        {
            get
            {
                return ServiceLocator.Current.GetInstance<TaskInfoViewModel>();
            }
        }

        public TemplateViewModel TemplatePageView
        {
            get
            {
                return ServiceLocator.Current.GetInstance<TemplateViewModel>();
            }
        }

        public CreateTemplateViewModel CreateTemplateView
        {
            get
            {
                return ServiceLocator.Current.GetInstance<CreateTemplateViewModel>();
            }
        }

        public ReadFrequencyViewModel ReadFrequencyView
        {
            get
            {
                return ServiceLocator.Current.GetInstance<ReadFrequencyViewModel>();
            }
        }

        public TableParamRowsBatchAddingCountSettingViewModel TableParamRowsBatchAddingCountSettingView
        {
            get
            {
                return ServiceLocator.Current.GetInstance<TableParamRowsBatchAddingCountSettingViewModel>();
            }
        }

        public InputPasswordViewModel InputPasswordViewModel
        {
            get
            {
                return ServiceLocator.Current.GetInstance<InputPasswordViewModel>();
            }
        }

        public ConvertTemplateViewModel ConvertTemplateView
        {
            get
            {
                return ServiceLocator.Current.GetInstance<ConvertTemplateViewModel>();
            }
        }

       

        public static void CleanupTaskInfoViewModel()
        {
            Cleanup<TaskInfoViewModel>();
        }
        public static void CleanupReadFrequencyViewModel()
        {
            Cleanup<ReadFrequencyViewModel>();
        }
        public static void CleanupCreateTemplateViewModel()
        {
            Cleanup<CreateTemplateViewModel>();
        }
        public static void CleanupTemplateViewModel()
        {
            Cleanup<TemplateViewModel>();
        }
        public static void CleanupTableParamRowsBatchAddingCountSettingViewModel()
        {
            Cleanup<TableParamRowsBatchAddingCountSettingViewModel>();
        }
        public static void CleanupInputPasswordViewModel()
        {
            Cleanup<InputPasswordViewModel>();
        }
        public static void Cleanup<T>()
            where T : ViewModelBase
        {
            // Types that are already unregistered are skipped, so a second call for the same type
            // returns without doing anything.
            if (!SimpleIoc.Default.IsRegistered<T>())
                return;

            // The instance is resolved before Unregister, because afterwards the container no
            // longer hands it out. Its Cleanup runs first, and then the registration and the
            // cached instance are removed from the container.
            T vm = ServiceLocator.Current.GetInstance<T>();
            if (vm != null)
                vm.Cleanup();
            SimpleIoc.Default.Unregister<T>();
        }
    }
}
