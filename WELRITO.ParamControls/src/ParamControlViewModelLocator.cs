/*
 * Makes MVVM Light's SimpleIoc the container behind ServiceLocator.Current, registers the
 * parameter-control view models, and hands out shared instances through properties. The
 * constructor must run before any property or cleanup call resolves a type. Cleanup<T> ends a view
 * model's life: it calls Cleanup on the instance and removes the registration, so the type cannot
 * be resolved again until it is registered once more.
 */
using System.Security;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using CommonServiceLocator;

namespace WELRITO.ParamControls
{
    public class ParamControlViewModelLocator
    {
        public ParamControlViewModelLocator()
        {
            // The properties and Cleanup<T> resolve through ServiceLocator.Current, which works
            // only once this provider is set.
            ServiceLocator.SetLocatorProvider(() => SimpleIoc.Default);

            SimpleIoc.Default.Register<TableParamRowsBatchAddingCountSettingViewModel>();
            SimpleIoc.Default.Register<EditTableParamNameViewModel>();
            SimpleIoc.Default.Register<ParamEditorViewModel>();
        }

        public TableParamRowsBatchAddingCountSettingViewModel TableParamRowsBatchAddingCountSettingView
        {
            get { return ServiceLocator.Current.GetInstance<TableParamRowsBatchAddingCountSettingViewModel>(); }
        }

        public ParamEditorViewModel ParamEditorView
        {
            get
            {
                return ServiceLocator.Current.GetInstance<ParamEditorViewModel>();
            }
        }

        public static void CleanupTableParamRowsBatchAddingCountSettingViewModel()
        {
            Cleanup<TableParamRowsBatchAddingCountSettingViewModel>();
        }

		public static void CleanupEditTableParamNameViewModel()
		{
			Cleanup<EditTableParamNameViewModel>();
		}

        public static void Cleanup<T>() where T : ViewModelBase
        {
            // Returns quietly when the type is not registered, so a second cleanup call for the
            // same type does nothing.
            if (!SimpleIoc.Default.IsRegistered<T>())
            {
                return;
            }

            var viewModel = ServiceLocator.Current.GetInstance<T>();
            if (viewModel != null)
            {
                viewModel.Cleanup();
            }

            SimpleIoc.Default.Unregister<T>();
        }
    }
}
