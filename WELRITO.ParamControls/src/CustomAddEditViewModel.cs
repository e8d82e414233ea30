/*
 * Backs a dialog that edits a table's row template before rows are added. SetDataContent stores
 * the template, table and view. OnSave checks the requested row count and every parameter, then
 * closes the view with a flag saying whether to add rows, and OnCancel closes it without adding.
 * While the dialog is open, the link and complex-link services send dependent parameter changes
 * back through two handlers, which refresh the edit panel and the current row. SetDataContent has
 * to run before a save or a link change arrives, because those paths read the table, template and
 * view it stores.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using WELRITO.Data.BusinessData;
using WELRITO.Link.Services;
using WELRITO.Data.Language;
using WELRITO.Controls;
using WELRITO.Config;
using DotNet.Language;
using WELRITO.ComplexRule;
using CommonBase.BaseDefine;


namespace WELRITO.ParamControls
{
    public class CustomAddEditViewModel : ViewModelBase
    {
        private int _canAddRowsCount;
        TableParam _table;
        RowItemParam _cureentRowItem;
        CustomAddEditView _editView;
        string _addRowsCountText = string.Empty;
        /// <summary>
        /// Defaults to one row. Null is allowed, and because comparisons with a null nullable are
        /// false, a null count passes both range checks in OnSave and closes with addNew true.
        /// </summary>
        private int? _addRowsCount = 1;
        WELRITO.Data.BusinessData.TemplateBase _currentTemplate;
        /// <summary>
        /// Clears any complex-link handlers still registered before adding this instance's own, so
        /// only this dialog reacts to complex-link changes. UnLoadLinkEventHandler undoes both
        /// subscriptions; removing via a new delegate works because delegates compare equal by
        /// target and method.
        /// </summary>
        public CustomAddEditViewModel()
        {
            this.SaveCommand = new RelayCommand<Object>(this.OnSave);
            this.CancelCommand = new RelayCommand<Object>(this.OnCancel);
            ComplexLinkService.Instance.ClearAppliedParamChangesHandler();
            LinkService.Instance.AppliedParamChangesHandler += new System.EventHandler(HandleLinkRelationAppliedParamChanges);
            ComplexLinkService.Instance.RegisterAppliedParamChangesHandler(HandleComloexLinkRelationAppliedParamChanges);
        }


        public ICommand SaveCommand { get; private set; }
        public ICommand CancelCommand { get; private set; }

        public int? AddRowsCount
        {
            get { return _addRowsCount; }
            set
            {
                if (_addRowsCount == value)
                    return;
                _addRowsCount = value;
                RaisePropertyChanged(() => AddRowsCount);
            }
        }
        public RowItemParam CurrentRowItem
        {
            get { return _cureentRowItem; }
            set
            {
                if (_cureentRowItem != value)
                {
                    _cureentRowItem = value;
                    RaisePropertyChanged(() => CurrentRowItem);
                }
            }
        }

        /// <summary>
        /// Gets the CurrentTable property.
        /// </summary>
        public TableParam CurrentTable
        {
            get { return _table; }
            private set
            {
                _table = value;
                RaisePropertyChanged(() => CurrentTable);
            }
        }
        /// <summary>
        /// The row being edited is the table's DataTemplate itself, not a copy. Passing
        /// IsCanBatchAdd as false hides the row-count input.
        /// </summary>
        public void SetDataContent(TemplateBase template,TableParam table, CustomAddEditView editView, bool IsCanBatchAdd= true)
        {
            _currentTemplate = template;
            CurrentTable = table;
            CurrentRowItem = table.DataTemplate;
            _editView = editView;
            if (!IsCanBatchAdd)
            {
                _editView.AddRowsInfo.Visibility = Visibility.Collapsed;
            }
            // The count of visible parameters sets the window size, and block IDs listed in
            // MaxWindowSupports pass true to ResetWindowSize.
            int visiableCount = CurrentRowItem.GetParamList().Where(x => x.Visiable).Count();
            if (SerializeConfig.Instance.Config.MaxWindowSupports.Contains(CurrentRowItem.BlockID))
            {
                _editView.ResetWindowSize(visiableCount, true);
            }
            else
            {
                _editView.ResetWindowSize(visiableCount, false);
            }
        }

        public void UnLoadLinkEventHandler()
        {
            LinkService.Instance.AppliedParamChangesHandler -= new System.EventHandler(HandleLinkRelationAppliedParamChanges);
            ComplexLinkService.Instance.ClearAppliedParamChangesHandler();
        }


        /// <summary>
        /// Checks run in order: the count above CurrentTable.CanAddRowsCount, the count below zero,
        /// parameter validation, then S35 channel capacity. Any failure shows a message and leaves
        /// the window open. For example, with CanAddRowsCount 5 a count of 6 shows OverMaxLength. A
        /// count of 0 passes and closes with addNew false.
        /// </summary>
        private void OnSave(object data)
        {
            if (AddRowsCount > CurrentTable.CanAddRowsCount)
            {
                AutoCloseWindow.ShowDialog(LanguagePackage.FindKey("OverMaxLength"), 100, 300);
                return;
            }
            if(AddRowsCount < 0)
            {
                AutoCloseWindow.ShowDialog(LanguagePackage.FindKey("LessThanMin"), 100, 300);
                return;
            }
            if (HasError(CurrentRowItem))
            {
                return;
            }
            if (HasS35ChannelError(CurrentRowItem))
            {
                return;
            }
            bool addNew = true;
            if(0 == AddRowsCount)
            {
                addNew = false;
            }
            Close(data, addNew);

        }

        /// <summary>
        /// Applies only to S35 model numbers on blocks 1 and 4. It reads parameter 6999 for block 1
        /// or 7000 for block 4 from the template and uses its value as an index into the SelChn
        /// block's table params. Free rows are MaxRow minus the rows present: MaxRow 16 with 14
        /// rows leaves 2, so adding 3 shows OverMaxCountTip with the parameter's UI value and 2. A
        /// missing parameter skips the check.
        /// </summary>
        private bool HasS35ChannelError(RowItemParam currentRowItem)
        {
            bool has = false;
            if (ModelNumberHelper.IsS35(_currentTemplate.ModelNumber))
            {
                if (CurrentTable.BlockID == 1 || CurrentTable.BlockID == 4)
                {
                    int id = CurrentTable.BlockID == 1  ? 6999 : 7000;
                    var item = CurrentTable.DataTemplate.GetParamByParamId(id);
                    if (item == null)
                    {
                        return false;
                    }
                    string tip = string.Empty;
                    // The value "65535" shows RegionNoneTip instead of looking up a channel table.
                    if(item.Value == "65535")
                    {
                        tip = LanguagePackage.FindKey("RegionNoneTip");
                        has = true;
                    }
                    else
                    {
                        var channelTable = WELRITO.DataManager.BlockDataFactory.Instance.FindBlockData((int)RegionIndex.SelChn, _currentTemplate).Table2D.TableParams[Convert.ToInt32(item.Value)];
                        int canAddCount = channelTable.MaxRow - channelTable.RowParams.Count;
                        if (canAddCount - AddRowsCount < 0)
                        {
                            tip = string.Format(LanguagePackage.FindKey("OverMaxCountTip"), item.UiValue, canAddCount);
                            has = true;
                        }
                    }
                    if (has)
                    {
                        AutoCloseWindow.ShowDialog(tip, 100, 300);
                    }
                }
            }
            return has;
        }

        private void OnCancel(object data)
        {
            Close(data,false);
        }

        /// <summary>
        /// Only a CustomAddEditView passed as the command parameter is closed; null or any other
        /// value leaves the window open.
        /// </summary>
        private void Close(object data,bool addNew)
        {
            if (data != null && data is CustomAddEditView)
            {
                (data as CustomAddEditView).Close(addNew);
            }
        }

        /// <summary>
        /// Stops at the first parameter whose ValidationResult or UIValidateResult fails. The UI
        /// error text is shown when both fail, prefixed with the Chinese alias under CN language
        /// and the English alias otherwise.
        /// </summary>
        private bool HasError(RowItemParam rowItemParam)
        {
            foreach (ParamBase item in rowItemParam.GetParamList())
            {
                ValidateResult httpResult = item.ValidationResult;
                ValidateResult uiResult = item.UIValidateResult;
                if (!httpResult.IsCorrect || !uiResult.IsCorrect)
                {
                    string errorString = !uiResult.IsCorrect ? uiResult.ErrorTypeString : httpResult.ErrorTypeString;
                    AutoCloseWindow.ShowDialog(string.Format("{0} {1}",LanguageSetting.CurrentLanguage == Language.CN? item.AliasCn : item.AliasEn,errorString), 100, 300);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Ignores events without affected parameters, events that TryHandle declines, and events
        /// arriving before SetDataContent has stored a view. Otherwise the helper updates controls
        /// under the edit panel, using GetAffectedUiDataContexts to select parameters.
        /// </summary>
        void HandleLinkRelationAppliedParamChanges(object sender, System.EventArgs e)
        {

            AppliedParamChangesEventArgs linkChanges = e as AppliedParamChangesEventArgs;
            if (linkChanges == null || linkChanges.AffectedParams == null || linkChanges.AffectedParams.Count == 0)
            {
                return;
            }
            if (!linkChanges.TryHandle())
            {
                return;
            }
            if (_editView == null)
            {
                return;
            }

            LinkRelationHelper.HandleLinkRelationAppliedParamChanges(_editView.EditParamsControl.ParentParams,
                linkChanges, GetAffectedUiDataContexts);
        }

        /// <summary>
        /// Returns the affected list unchanged for a RowItemParam data context and null for any
        /// other, so only row-bound controls get updates.
        /// </summary>
        static System.Collections.Generic.ICollection<ParamBase> GetAffectedUiDataContexts(object datacontext,
            System.Collections.Generic.ICollection<ParamBase> affectedParams)
        {
            if (!(datacontext is RowItemParam) || affectedParams == null)
            {
                return null;
            }
            return affectedParams;
        }

        /// <summary>
        /// The sender must be the changed ParamBase, and the args must carry ChangedValue. Links
        /// are evaluated against the table's DataTemplate when the current row has a different
        /// UniqueId, and against the current row otherwise. Both branches pass the same table and a
        /// true flag.
        /// </summary>
        void HandleComloexLinkRelationAppliedParamChanges(object sender, System.EventArgs e)
        {

            ParamBase param = sender as ParamBase;
            if (param == null)
            {
                return;
            }
            ComplexParamBaseChangedEventArgs args = null;
            if (e is ComplexParamBaseChangedEventArgs)
            {
                args = e as ComplexParamBaseChangedEventArgs;
            }
            if (args == null)
            {
                return;
            }

            System.Collections.Generic.List<LinkAffectedCollection> results = null;

            if (CurrentRowItem.UniqueId != CurrentTable.DataTemplate.UniqueId)
            {
                results = ComplexLinkService.Instance.TryAppliedLink(_currentTemplate, new RowValueChangedArgs(CurrentTable.DataTemplate, param.Id,
                         args.ChangedValue, CurrentTable,true));

            }
            else
            {
                results = ComplexLinkService.Instance.TryAppliedLink(_currentTemplate,  new RowValueChangedArgs(CurrentRowItem, param.Id,
                         args.ChangedValue, CurrentTable,true));
            }

            // For each result, the edit panel controls are refreshed first. Then each affected
            // value is copied by id into CurrentRowItem through SetRamValue, and ids the row lacks
            // are skipped.
            if (results != null && results.Count > 0)
            {
                results.ForEach(x =>
                {
                    LinkRelationHelper.ApplyLinkRelationUpdates(_editView.EditParamsControl.ParentParams, _currentTemplate, x.AffectedParamBases.ToArray());
                    // Copy the value in specified param to keep state
                    foreach (ParamBase item in x.AffectedParamBases.ToList())
                    {
                        ParamBase updatedItem = CurrentRowItem.GetParamByParamId(item.Id);
                        if (updatedItem != null)
                        {
                            updatedItem.SetRamValue(item.Value);
                        }
                    }
                });
            }
        }
    }
}
