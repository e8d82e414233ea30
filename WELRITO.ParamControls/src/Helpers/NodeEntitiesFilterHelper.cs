/*
 * Runs a search over page node entities in parallel and gathers hits into
 * SearchResultViewModel.ResultItems. Init builds one unstarted task per node that calls
 * FilterSingleNodeEntity with Call as the result callback. Start starts them all and blocks until
 * each has finished. Call locks ViewModel and hands each result to the UI dispatcher, so ViewModel
 * must be set before Start, since locking a null reference throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using WELRITO.Data.BusinessData;
using WELRITO.ParamControls.ViewModels;
using WELRITO.ParamControls.Extentions;
using DotNet.Log4Net.LogBuilder;
using System.Windows;

namespace WELRITO.ParamControls.Helpers
{
    public class NodeEntitiesFilterHelper
    {
        static NodeEntitiesFilterHelper _nodeFilterHelper;
        public static NodeEntitiesFilterHelper NodeFilterHelper
        {
            get
            {
                if (_nodeFilterHelper == null)
                {
                    _nodeFilterHelper = new NodeEntitiesFilterHelper();
                }
                return _nodeFilterHelper;
            }
            set
            {
                _nodeFilterHelper = value;
            }
        }
        TaskManager manager;
        public NodeEntitiesFilterHelper()
        {

        }

        /// <summary>
        /// Each call replaces the task manager, so tasks from an earlier Init that were never
        /// started are dropped.
        /// </summary>
        public void Init(ICollection<UIPageNodeEntity> nodes, TemplateBase currentTemplate, string filter)
        {
            manager = new TaskManager();
            var nodeList = nodes.ToList();//不能备直接修改 只能在新的列表上操作
            for(int i=0;i<nodeList.Count;i++)
            {
                // The node travels as the task's state argument, so each task sees its own node
                // rather than the shared loop index.
                manager.Tasks.Add(new Task((node) =>
                {
                    if (node != null && node is UIPageNodeEntity)
                    {
                        (node as UIPageNodeEntity).FilterSingleNodeEntity(currentTemplate, filter, Call);
                    }
                }, nodeList[i]));
            }
        }

        public SearchResultView View { get; set; }
        public SearchResultViewModel ViewModel { get; set; }

        public void Call(SearchResult result)
        {

            lock (this.ViewModel)
            {
                // The lock only covers queueing; the add runs later on the UI thread, so items can
                // still arrive after Start has returned.
                System.Threading.ThreadPool.QueueUserWorkItem((a) =>
                {
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        try
                        {
                            if (!this.ViewModel.ResultItems.Contains(result))
                            {
                                // A result counts as a duplicate when an item has the same Url and
                                // both have no parameter, or the same Url and parameters with the
                                // same Id. Duplicates and any exception are dropped silently.
                                if (!this.ViewModel.ResultItems.Any(ret => (ret.Url == result.Url && ret.paramBase == null && result.paramBase == null) ||
                                        (ret.Url == result.Url && ret.paramBase != null && result.paramBase != null && ret.paramBase.Id == result.paramBase.Id)))
                                {
                                    this.ViewModel.ResultItems.Add(result);
                                }
                            }
                        }
                        catch (Exception e)
                        {

                        }
                    }), null);
                });
            }

        }

        /// <summary>
        /// Returns at once if Init was never called. Otherwise it blocks the caller until every
        /// task has completed, faulted or been cancelled, then empties the task list.
        /// </summary>
        public void Start()
        {
            if (manager == null)
            {
                return;
            }
            manager.Start();
            bool Mark = true;
            while (Mark)
            {
                if (manager.Tasks.Where(p => !p.IsCompleted).Count() == 0)
                {
                    Mark = false;
                }
            }
            EndCallBack();

        }

        /// <summary>
        /// After clearing, a second Start without a new Init starts nothing and returns at once.
        /// </summary>
        private void EndCallBack()
        {
            manager.Tasks.Clear();
        }
    }
}
