/*
 * Finds the tracked view of type T whose view-model has the same runtime type as vm, or null.
 */
using GalaSoft.MvvmLight;
using System.Windows;

namespace WELRITO.ParamControls.Helpers
{
    public static class MvvmExtend
    {
        public static T GetView<T>(this ViewModelBase vm)
            where T : FrameworkElement
        {
            return MvvmManager.Instance.GetViewByVM<T>(vm.GetType());
        }
    }
}
