/*
 * Edits a template for another view, with all exchanges going through the messenger on
 * MessengerDefine channels. A TemplateEdite message carrying a template and a port triggers the
 * work. The template is rebuilt into a new TemplateModel through ToTemplateBase, the listed
 * identifying fields are copied over, a default name is given if needed, and the copy is sent back
 * on TemplateEditceBack. The OK and program commands send that copy with the port on their own
 * channels, and cancel sends a close state. Cleanup disposes the copy and stops listening.
 */
using DotNet.Language;
using DotNet.Log4Net.LogBuilder;
using WELRITO.Data.BusinessData;
using WELRITO.Model;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using System;

namespace WELRITO.ParamTemplateBiz
{
    public class TemplateEditorViewModel : ViewModelBase
    {
        #region 属性

        private string _currentPort;

        public RelayCommand ExecuteTaskCommand { get; private set; }

        public RelayCommand SeachTerminalInfoCommand { get; private set; }

        public RelayCommand OutputReportCommand { get; private set; }

        public RelayCommand OKCommand { get; private set; }

        public RelayCommand CancelCommand { get; private set; }
        public RelayCommand ProgramCommand { get; private set; }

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
                this.RaisePropertyChanged(() => CurrentTemplateModel);
            }
        }

        /// <summary>
        /// The initial tip text is looked up in the language package by key when the view model is
        /// created.
        /// </summary>
        private string _loadTips = LanguagePackage.FindKey( "TemplateSaving");

        public string LoadTips
        {
            get
            {
                return _loadTips;
            }
            set
            {
                _loadTips = value;
                this.RaisePropertyChanged(() => LoadTips);
            }
        }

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
                this.RaisePropertyChanged(() => AllowShow);
            }
        }

        public string CurrentPort
        {
            get { return _currentPort; }
            set
            {
                _currentPort = value;
                this.RaisePropertyChanged(() => CurrentPort);
            }
        }

        #endregion

        public TemplateEditorViewModel()
        {
            // The registration stays active until Cleanup is called, so the instance keeps
            // handling edit requests for its whole life until then.
            Messenger.Default.Register<Tuple<TemplateModel, string>>(this, (int)MessengerDefine.TemplateEdite, MessengerTemplateEditor);
            OKCommand = new RelayCommand(OnOKCommand);
            CancelCommand = new RelayCommand(OnCancelCommand);
            ProgramCommand = new RelayCommand(Program);
        }





        private void MessengerTemplateEditor(Tuple<TemplateModel, string> tuple)
        {
            var templateModel = tuple.Item1;
            // The port is kept so the OK and program messages can send it back together with the
            // edited template.
            this.CurrentPort = tuple.Item2;
            // A new TemplateModel is built from the template's base form instead of reusing the
            // sender's instance; the five properties below are then set explicitly on the new
            // object.
            var templateBase = templateModel.ToTemplateBase();
            var nmd = new TemplateModel(templateBase);
            nmd.FilePath = templateModel.FilePath;
            nmd.ID = templateModel.ID;
            nmd.Size = templateModel.Size;
            nmd.SN = templateModel.SN;
            nmd.TEIorESN = templateModel.TEIorESN;
            CurrentTemplateModel = nmd;

            // A name that is null, empty or only whitespace is replaced by the product, an
            // underscore and a fourteen-digit local timestamp.
            if (string.IsNullOrWhiteSpace(CurrentTemplateModel.Name))
            {
                CurrentTemplateModel.Name = string.Format("{0}_{1}", CurrentTemplateModel.Product, DateTime.Now.ToString("yyyyMMddHHmmss"));
            }

            // Echoing the prepared copy lets the requesting side bind to the same object this
            // editor changes.
            Messenger.Default.Send(CurrentTemplateModel, (int)MessengerDefine.TemplateEditceBack);
        }


        private void OnOKCommand()
        {
            // The current model and port travel together as a tuple, matching the shape this class
            // receives on TemplateEdite.
            Messenger.Default.Send(Tuple.Create(CurrentTemplateModel, CurrentPort),(int)MessengerDefine.TemplateOk);
        }
        private void OnCancelCommand()
        {
            Messenger.Default.Send(TemplateCloseState.Cancel, (int)MessengerDefine.TemplateClose);
        }
        private void Program()
        {
            Messenger.Default.Send(Tuple.Create(CurrentTemplateModel, CurrentPort), (int)MessengerDefine.TemplateProdram);
        }


        public override void Cleanup()
        {
            base.Cleanup();
            // The model is disposed before the reference is cleared, and the messenger
            // registration is removed afterwards.
            CurrentTemplateModel.Dispose();
            CurrentTemplateModel = null;
            Messenger.Default.Unregister<Tuple<TemplateModel, string>>(this, (int)MessengerDefine.TemplateEdite, MessengerTemplateEditor);
            LogBuilder.Logger.Info("TemplateEditorViewModel Clean up");

        }
    }
}
