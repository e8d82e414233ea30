/*
 * Wires a set of view models into the process-wide MvvmLight SimpleIoc container and hands them
 * out to views through instance properties. The constructor has to run before any property is
 * read, because it points the service locator at the container and registers every type the
 * getters resolve. Static cleanup methods release one view model at a time through the generic
 * Cleanup, which calls the view model's Cleanup and removes its type from the container.
 */
using CommonBase.BaseDefine;
using GalaSoft.MvvmLight;
using WELRITO.ParamControls;
using WELRITO.ParamTemplateBiz.ViewModel;
using Rcdb2CLR.MasterData;
namespace WELRITO.ParamTemplateBiz
{
    public class TemplateViewModelLocator
    {
        public TemplateViewModelLocator()
        {

            // ServiceLocator.Current is static, so this sets the provider for the whole process,
            // and it makes the getters (through ServiceLocator) and Cleanup (through
            // SimpleIoc.Default directly) use the same container.
            Microsoft.Practices.ServiceLocation.ServiceLocator.SetLocatorProvider(() => GalaSoft.MvvmLight.Ioc.SimpleIoc.Default);

            // Registering only records the types; SimpleIoc creates an instance on first request
            // and injects constructor dependencies from this container.
            GalaSoft.MvvmLight.Ioc.SimpleIoc.Default.Register<ViewModel.TemplateViewModel>();
            GalaSoft.MvvmLight.Ioc.SimpleIoc.Default.Register<ViewModel.ReadFrequencyViewModel>();
            GalaSoft.MvvmLight.Ioc.SimpleIoc.Default.Register<WELRITO.ParamControls.TableParamRowsBatchAddingCountSettingViewModel>();
            GalaSoft.MvvmLight.Ioc.SimpleIoc.Default.Register<ViewModel.TaskInfoViewModel>();
            GalaSoft.MvvmLight.Ioc.SimpleIoc.Default.Register<CreateTemplateViewModelNew>();
            GalaSoft.MvvmLight.Ioc.SimpleIoc.Default.Register<ViewModel.TemplateEditorViewModel>();
            GalaSoft.MvvmLight.Ioc.SimpleIoc.Default.Register<ViewModel.InputPasswordViewModel>();
            GalaSoft.MvvmLight.Ioc.SimpleIoc.Default.Register<DevicePageViewModel>();

        }
        /// <summary>
        /// 新的模板对象。
        /// </summary>
        public CreateTemplateViewModelNew CreateTemplateViewNew
        {
            get
            {
                // SimpleIoc caches the default instance, so repeated reads return the same view
                // model until its type is cleaned up.
                return Microsoft.Practices.ServiceLocation.ServiceLocator.Current.GetInstance<CreateTemplateViewModelNew>();
            }
        }
        public static void CleanupCreateTemplateViewModelNew()
        {
            Cleanup<CreateTemplateViewModelNew>();
        }

        public TemplateEditorViewModel TemplateEditorView
        {
            get
            {
                return Microsoft.Practices.ServiceLocation.ServiceLocator.Current.GetInstance<TemplateEditorViewModel>();
            }
        }
        public static void CleanupTemplateEditorViewModel()
        {
            Cleanup<TemplateEditorViewModel>();
        }

        /// <summary>
        /// 任务统计显示的对象
        /// </summary>
        public TaskInfoViewModel TaskInfoView
        {
            get
            {
                return Microsoft.Practices.ServiceLocation.ServiceLocator.Current.GetInstance<TaskInfoViewModel>();
            }
        }


        public TemplateViewModel TemplatePageView
        {
            get
            {
                return Microsoft.Practices.ServiceLocation.ServiceLocator.Current.GetInstance<TemplateViewModel>();
            }

        }

        public DevicePageViewModel DevicePageView
        {
            get
            {
                return Microsoft.Practices.ServiceLocation.ServiceLocator.Current.GetInstance<DevicePageViewModel>();
            }
        }




        /// <summary>
        /// 读取频率view的vm
        /// </summary>
        public ReadFrequencyViewModel ReadFrequencyView
        {
            get
            {
                return Microsoft.Practices.ServiceLocation.ServiceLocator.Current.GetInstance<ReadFrequencyViewModel>();
            }
        }

        /// <summary>
        /// 用来设置表格列表数据增加的方式的Viewmodel
        /// </summary>
        public TableParamRowsBatchAddingCountSettingViewModel TableParamRowsBatchAddingCountSettingView
        {
            get
            {
                return Microsoft.Practices.ServiceLocation.ServiceLocator.Current
                    .GetInstance<TableParamRowsBatchAddingCountSettingViewModel>();
            }
        }


        public InputPasswordViewModel InputPasswordViewModel
        {
            get { return Microsoft.Practices.ServiceLocation.ServiceLocator.Current.GetInstance<InputPasswordViewModel>(); }
        }



        public static void CleanupTaskInfoViewModel()
        {
            Cleanup<TaskInfoViewModel>();
        }

        public static void CleanupReadFrequencyViewModel()
        {
            Cleanup<ReadFrequencyViewModel>();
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

        /// <summary>
        /// Releases the container's instance of T and removes T's registration, so a later getter
        /// for T will not find it unless T is registered again.
        /// </summary>
        public static void Cleanup<T>() where T : ViewModelBase
        {
            // The registration check makes the call a no-op for a type that was never registered
            // or is already cleaned up, so calling a cleanup method twice does nothing the second
            // time.
            bool bRegisterOK = GalaSoft.MvvmLight.Ioc.SimpleIoc.Default.IsRegistered<T>();

            if (false == bRegisterOK)
                return;

            // If no view model of this type has been requested yet, this call creates one only so
            // that it can be cleaned up.
            T ch = Microsoft.Practices.ServiceLocation.ServiceLocator.Current.GetInstance<T>();

            if (null != ch)
                ch.Cleanup();

            // Unregistering also drops the cached instance, so a fresh view model is built if T is
            // registered and requested again.
            GalaSoft.MvvmLight.Ioc.SimpleIoc.Default.Unregister<T>();
        }

    }
}
