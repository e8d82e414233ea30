/*
 * Keeps a list of search results sorted by Url and lets a result be opened in the parent
 * ParamEditorViewModel. Every change to the list triggers a re-sort and a ResultItems
 * notification. Clicking a path asks the parent to check the node for that result's Url.
 */
using GalaSoft.MvvmLight;
using WELRITO.Data;
using WELRITO.DataManager;
using WELRITO.Data.BusinessData;
using GalaSoft.MvvmLight.Command;
using System.Windows;
using System.Collections.Specialized;
using System;
using System.Windows.Input;
using System.Windows.Controls;
using DotNet.Language;

namespace WELRITO.ParamControls.ViewModels
{
  public  class SearchResultViewModel:ViewModelBase
    {
        public SearchResultViewModel()
        {
            this.PathClickCommand = new RelayCommand<SearchResult>(PathClick);
            this.ResultItems.CollectionChanged += ResultItems_CollectionChanged;
        }
        private void ResultItems_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Url.CompareTo orders results by the current culture's string comparison.
            this.ResultItems.Sort((x,x1)=> {
                return x.Url.CompareTo(x1.Url);
            });
            this.RaisePropertyChanged("ResultItems");
        }
        public FrameworkElement ParentView { get;set;}
        public ParamEditorViewModel ParentViewModel { get; set; }
        private NotifyList<SearchResult> _resultItems;
        public NotifyList<SearchResult> ResultItems
        {
            get
            {
                if (_resultItems == null)
                {
                    _resultItems = new NotifyList<SearchResult>();
                }
                return _resultItems;
            }
            set
            {
                _resultItems = value;
                this.RaisePropertyChanged("ResultItems");
            }
        }
        public ICommand PathClickCommand { get; private set; }
        private void PathClick(SearchResult searchResult)
        {
            if (this.ParentViewModel != null)
            {
                // A result with neither a name nor a parameter clears the parent's Filter before
                // its node is checked; without a ParentViewModel, a click does nothing.
                if (string.IsNullOrEmpty(searchResult.Name)&&searchResult.paramBase ==null)
                {
                    this.ParentViewModel.Filter = "";
                }
                this.ParentViewModel.SetNodeChecked(searchResult.Url);
            }
        }
    }
}
