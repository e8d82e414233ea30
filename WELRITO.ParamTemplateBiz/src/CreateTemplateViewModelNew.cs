/*
 * Drives a template-creation dialog: the constructor wires the Cancel, Next, Previous and Save
 * commands and fills the permission choices. Each command looks up the open CreateTemplateViewNew
 * for this view model through MvvmManager and calls a method on it. Next passes the chosen
 * permission and name to the view, Previous broadcasts false and resets the view, and Save asks
 * the view to save. If no view is found, each command does nothing.
 */
using System.Windows;
using System.Windows.Input;
using WELRITO.ParamControls.Helpers;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using System.Collections.Generic;
using WELRITO.Data.BusinessData;
using WELRITO.ParamControls;
using DotNet.Language;
using System;

namespace WELRITO.ParamTemplateBiz
{
    public class CreateTemplateViewModelNew : ViewModelBase
    {
        #region Constructors

        public CreateTemplateViewModelNew()
        {
            CancelCommand = new RelayCommand(Cancel);
            NextCommand = new RelayCommand(NextStep);
            PreviousCommand = new RelayCommand(PreviousStep);
            SaveCommand = new RelayCommand(Save);

            // Runs after the commands are created so Permissions is filled before the view binds
            // to it.
            UpdatePermissionListSource();
        }

        #endregion

        #region Properties

        public ICommand CancelCommand
        {
            get;
            private set;
        }
        public ICommand NextCommand
        {
            get;
            private set;
        }
        public ICommand PreviousCommand
        {
            get;
            private set;
        }
        public ICommand SaveCommand
        {
            get;
            private set;
        }
       

  #endregion

        #region Event Handler

        private void OnTemplateEditorCtlLoadedCommand()
        {
        }

        #endregion
        #region confirm UI's command

        #region  protected properties

        /// <summary>
        /// Starts at full permission, matching the first entry added to Permissions.
        /// </summary>
        private TemplateOperatePermission _selectedPermission = TemplateOperatePermission.All;

        private Dictionary<TemplateOperatePermission, string> _permissions = new Dictionary<TemplateOperatePermission, string>();
        /// <summary>
        /// This setter raises PropertyChanged even when the value is unchanged, unlike Set.
        /// </summary>
        public TemplateOperatePermission SelectedPermission
        {
            get { return _selectedPermission; }
            set
            {
                _selectedPermission = value;
                RaisePropertyChanged(() => SelectedPermission);
            }
        }

        /// <summary>
        /// Replacing the dictionary raises a change; clearing it or adding entries in place does
        /// not.
        /// </summary>
        public Dictionary<TemplateOperatePermission, string> Permissions
        {
            get { return _permissions; }
            set
            {
                _permissions = value;
                RaisePropertyChanged(() => Permissions);
            }
        }
        #endregion

        /// <summary>
        /// 更新 权限选择框内容
        /// </summary>
        public void UpdatePermissionListSource()
        {
            // Clearing first lets this run again without Dictionary.Add throwing on an existing
            // key. The three permission levels get their labels from the language package.
            Permissions.Clear();
            Permissions.Add(TemplateOperatePermission.All, LanguagePackage.FindKey("PermissionALL"));
            Permissions.Add(TemplateOperatePermission.Modified, LanguagePackage.FindKey("PermissionNB"));
            Permissions.Add(TemplateOperatePermission.ApplyOnly, LanguagePackage.FindKey("PermissionAP"));
        }


        /// <summary>
        /// Defaults to the creation time as a 14-digit local timestamp from year down to seconds,
        /// so two dialogs get the same default name only when both are made within the same second.
        /// </summary>
        private string _templateName = DateTime.Now.ToString("yyyyMMddHHmmss");

        public string TemplateName
        {
            get { return _templateName; }
            set { Set(() => TemplateName, ref _templateName, value); }
        }



        /// <summary>
        /// 取消处理
        /// </summary>
        private void Cancel()
        {

            // The view is found by this view model's runtime type; when none is open, nothing is
            // closed.
            var view = MvvmManager.Instance.GetViewByVM<CreateTemplateViewNew>(this.GetType());
            if (view != null)
            {
                view.Close();
            }
        }

        /// <summary>
        /// 指导用户如何生成新的模板
        /// </summary>
        private void NextStep()
        {
            var view = MvvmManager.Instance.GetViewByVM<CreateTemplateViewNew>(this.GetType());

            if (view != null)
            {
                view.ShowTemplateMessage(true, SelectedPermission, TemplateName);
            }
        }

        /// <summary>
        /// 返回指导生成模板界面
        /// </summary>
        private void PreviousStep()
        {
            // Sends false to bool recipients registered under this token before the view is reset.
            Messenger.Default.Send<bool>(false, 1027);

            var view = MvvmManager.Instance.GetViewByVM<CreateTemplateViewNew>(this.GetType());

            if (view != null)
            {
                // Resets the view with full permission and an empty name, not the current
                // selections.
                view.ShowTemplateMessage(false, TemplateOperatePermission.All, "");
            }
        }

        private void Save()
        {
            var view = MvvmManager.Instance.GetViewByVM<CreateTemplateViewNew>(this.GetType());

            if (view != null)
            {
                // Saving is left to the view; this view model passes it no data.
                view.SaveTemplateMessage();
            }

        }

        #endregion
    }
}
