/*
 * Keeps the template being edited and exchanges TemplateModel objects with other parts of the
 * program through the MvvmLight messenger. When a TemplateReady message arrives, it builds a fresh
 * model from the incoming one, publishes it as CurrentTemplateModel and sends it back on
 * TemplateLoadFinished. The OK command sends the current model on TemplateSave, and the Cancel
 * command sends true on CloseTempCommand. The constructor registers for TemplateReady and Cleanup
 * removes that registration, so Cleanup must run before the instance is dropped.
 */
using System;
using System.Collections.Generic;
using DotNet.Language;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using WELRITO.Data.BusinessData;
using WELRITO.Model;
using WELRITO.Service;
using WELRITO.Protocol;

namespace WELRITO.ParamTemplateBiz
{
    /// <summary>
    /// Define the current rule page selected record struct
    /// </summary>
    public struct PageRecord
    {
        /// <summary>
        /// Because this is a struct, a default PageRecord has a null SelectDictionary, and copies
        /// of a record share the same dictionary reference.
        /// </summary>
        private int __Index;
        private bool __IsSelectAll;
        private Dictionary<string, bool> __SelectDictionary;

        private int Index
        {
            get { return __Index; }
            set { __Index = value; }
        }

        private bool IsSelectAll
        {
            get { return __IsSelectAll; }
            set { __IsSelectAll = value; }
        }

        public Dictionary<string, bool> SelectDictionary
        {
            get { return __SelectDictionary; }
            set { __SelectDictionary = value; }
        }
    }

    public class TemplateEditorViewModel : ViewModelBase
    {
        #region Commands property
        /// <summary>
        /// Execute Task Command
        /// </summary>
        public RelayCommand ExecuteTaskCommand { get; private set; }

        /// <summary>
        /// Seach Terminal Info Command
        /// </summary>
        public RelayCommand SeachTerminalInfoCommand { get; private set; }

        /// <summary>
        /// Output Report Command
        /// </summary>
        public RelayCommand OutputReportCommand { get; private set; }

        /// <summary>
        /// OK Command
        /// </summary>
        public RelayCommand OKCommand { get; private set; }

        /// <summary>
        /// Cancel Command
        /// </summary>
        public RelayCommand CancelCommand { get; private set; }

        #endregion Commands property

        /// <summary>
        /// Template Model
        /// </summary>
        private TemplateModel _currentTemplateModel = new TemplateModel();
        public TemplateModel CurrentTemplateModel
        {
            get
            {
                return _currentTemplateModel;
            }
            set
            {
                _currentTemplateModel = value;
                // Raises a change notification on every assignment, even when the same instance is
                // set again, so bound views always rebind.
                this.RaisePropertyChanged<TemplateModel>(() => this.CurrentTemplateModel);
            }
        }
        /// <summary>
        /// 显示荣誉加载界面
        /// </summary>
        private string _loadTips = LanguagePackage.FindKey("TemplateSaving");
        public string LoadTips
        {
            get
            {
                return _loadTips;
            }
            set
            {
                _loadTips = value;
                this.RaisePropertyChanged<String>(() => this.LoadTips);
            }
        }

        /// <summary>
        /// 显示荣誉加载界面
        /// </summary>
        private bool _allowShow = false;
        public bool AllowShow
        {
            get
            {
                return _allowShow;
            }
            set
            {
                _allowShow = value;
                // Raised on every set, so a binding that drives a loading overlay updates even if
                // the value does not change.
                this.RaisePropertyChanged<Boolean>(() => this.AllowShow);
            }
        }

        public TemplateEditorViewModel()
        {
            // Tokens are enum values cast to int, so the sender of TemplateReady must cast the
            // same member to match.
            Messenger.Default.Register<TemplateModel>(this, (int)TemplateMessageId.TemplateReady, MessengerTemplateEditor);
            OKCommand = new RelayCommand(OnOKCommand);
            CancelCommand = new RelayCommand(OnCancelCommand);
        }

        /// <summary>
        /// 接收最新得模板
        /// </summary>
        /// <param name="e"></param>
        private void MessengerTemplateEditor(TemplateModel e)
        {
            // The template is rebuilt through TemplateBase instead of reusing e, so the editor
            // works on its own instance rather than the sender's.
            TemplateBase templateBase = e.ToTemplateBase();
            TemplateModel model = new TemplateModel(templateBase);
            // Copy the identifying fields from the incoming model onto the rebuilt one.
            model.FilePath = e.FilePath;
            model.ID = e.ID;
            model.Size = e.Size;
            model.SN = e.SN;
            model.TEIorESN = e.TEIorESN;
            // Assigned through the property so bindings point at the new model before listeners
            // learn that loading has finished.
            CurrentTemplateModel = model;
            Messenger.Default.Send<TemplateModel>(CurrentTemplateModel, (int)TemplateMessageId.TemplateLoadFinished);
        }
        /// <summary>
        /// 模板编辑窗口发出的模板保存消息
        /// </summary>
        private void OnOKCommand()
        {
            Console.WriteLine("TemplateMessageId.TemplateSave");
            // Sends the same instance the editor is bound to, so the receiver sees every edit made
            // in place.
            Messenger.Default.Send<TemplateModel>(CurrentTemplateModel, (int)TemplateMessageId.TemplateSave);
        }

        /// <summary>
        /// 执行取消操作
        /// </summary>
        private void OnCancelCommand()
        {
            Messenger.Default.Send<bool>(true, (int)EventMessageId.CloseTempCommand);
        }

        /// <summary>
        /// Cleanup
        /// </summary>
        public override void Cleanup()
        {
            // Undoes only the constructor's TemplateReady registration.
            Messenger.Default.Unregister<TemplateModel>(this, (int)TemplateMessageId.TemplateReady, MessengerTemplateEditor);
        }

    }
}
