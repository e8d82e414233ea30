/*
 * Keeps one shared registry that pairs view types with view-model types. It also tracks each live
 * view together with the view-model set as its DataContext. CreateView builds both through
 * Activator, records the pair and hooks Unloaded, so the pair is cleaned up and dropped when the
 * view leaves the tree. LoadView always gives a fresh instance after unloading a tracked one,
 * GetView reuses a tracked one, and GetViewByVM only looks up. Dispose drops the shared instance,
 * so the next Instance access starts again from the four fixed pairs.
 */
using DotNet.Log4Net.LogBuilder;
using System;
using System.Collections.Generic;
using System.Linq;
using GalaSoft.MvvmLight;
using System.Windows;

namespace WELRITO.ParamControls.Helpers
{
    public class MvvmManager : IDisposable
    {
        private static MvvmManager _instance;

        public static MvvmManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new MvvmManager();
                }
                return _instance;
            }
            private set
            {
                _instance = value;
            }
        }

        /// <summary>
        /// View type to view-model type; because LoadMap uses Dictionary.Add, each view type
        /// appears once.
        /// </summary>
        private Dictionary<Type, Type> _views;
        /// <summary>
        /// Live view instances mapped to the view-model created or supplied for them.
        /// </summary>
        private Dictionary<FrameworkElement, ViewModelBase> singleMap;

        private MvvmManager()
        {
            this._views = new Dictionary<Type, Type>();
            this.singleMap = new Dictionary<FrameworkElement, ViewModelBase>();
            LoadMap();
        }

        private void LoadMap()
        {
            this._views.Add(typeof(UpdateTableParamView), typeof(ViewModels.UpdateTableParamViewModel));
            this._views.Add(typeof(SearchResultView), typeof(ViewModels.SearchResultViewModel));
            this._views.Add(typeof(UIPageTemplateEditorCtl1), typeof(ParamEditorViewModel));
            this._views.Add(typeof(CustomAddEditView), typeof(CustomAddEditViewModel));
        }

        /// <summary>
        /// The first registration for a view type wins; later ones for the same type are ignored.
        /// </summary>
        public void AddViewMap(Type viewType, Type vmType)
        {
            if (this._views == null)
            {
                this._views = new Dictionary<Type, Type>();
            }
            if (!this._views.ContainsKey(viewType))
            {
                this._views.Add(viewType, vmType);
            }

        }

        public T LoadView<T>() where T : FrameworkElement
        {
            // Matches exact runtime types, so subclasses of T are not counted; only the first
            // tracked match is unloaded.
            if (this.singleMap.Where(p => p.Key.GetType() == typeof(T)).Count() > 0)
            {
                UnLoadView<T>();
            }
            return CreateView<T>();
        }

        public T GetView<T>() where T : FrameworkElement 
        {
            var result = singleMap.Where(p => p.Key.GetType() == typeof(T));
            if (result.Count() > 0)
            {
                return (T)result.FirstOrDefault().Key;
            }
            return CreateView<T>();
        }

        public T GetViewByVM<T>(Type vmType) where T : FrameworkElement
        {
            var result = singleMap.Where(p => p.Value.GetType() == vmType && p.Key.GetType() == typeof(T));
            if (result.Count() > 0)
            {
                return (T)result.FirstOrDefault().Key;
            }
            return null;
        }

        /// <summary>
        /// FirstOrDefault on a dictionary yields a pair with null key and value when nothing
        /// matches, hence both null checks.
        /// </summary>
        protected void UnLoadView<T>()
        {
            Logger.Debug("UnLoadView:" + typeof(T).ToString());
            var Result = singleMap.Where(p => p.Key.GetType() == typeof(T)).FirstOrDefault();
            if (Result.Value != null) Result.Value.Cleanup();
            else
            {
                Logger.Debug("UnLoadView:" + typeof(T).ToString() + "is null...");
            }
            if (Result.Key != null && singleMap.ContainsKey(Result.Key))
            {
                singleMap.Remove(Result.Key);
            }

        }

        /// <summary>
        /// T must be registered and have a public parameterless constructor. For an unregistered T,
        /// GetViewModelType returns null and Activator.CreateInstance throws ArgumentNullException.
        /// </summary>
        protected T CreateView<T>() where T : FrameworkElement
        {
            var ele = (FrameworkElement)Activator.CreateInstance(typeof(T));
            var vm = (ViewModelBase)Activator.CreateInstance(this.GetViewModelType(typeof(T)));
            ele.DataContext = vm;
            this.singleMap.Add(ele, vm);
            // When the view leaves the tree, its own tracked pair is dropped and its
            // view-model cleaned up.
            ele.Unloaded += new RoutedEventHandler((s, e) => { if (singleMap.ContainsKey(ele)) { singleMap[ele].Cleanup(); singleMap.Remove(ele); } return; });
            return (T)ele;
        }

        protected Type GetViewModelType(Type t)
        {
            var iviewTypes = this._views.Where(p => p.Key == t);
            if (iviewTypes.Count() > 0)
            {
                return iviewTypes.FirstOrDefault().Value;
            }
            return null;
        }
        /// <summary>
        /// Ignores null arguments and registers an unknown view type with vm's type. The pair is
        /// tracked only when the registered view-model type equals vm's type, and any tracked T
        /// already paired with that type is removed first. For example, a view registered with one
        /// view-model type and passed another is left untracked.
        /// </summary>
        public void AddSingleMap<T, K>(T element, K vm)
            where T : FrameworkElement
            where K : ViewModelBase
        {
            if (element == null || vm == null)
            {
                return;
            }
            if (!this._views.ContainsKey(element.GetType()))
            {
                this._views.Add(element.GetType(), vm.GetType());
            }

            if (this._views[element.GetType()].Equals(vm.GetType()))
            {
                var item = this.GetViewByVM<T>(vm.GetType());
                if (item != null)
                {
                    this.singleMap.Remove(item);
                }

                this.singleMap.Add(element, vm);
            }
        }


        public void Dispose()
        {
            Instance = null;
            GC.Collect();
        }
    }
}
