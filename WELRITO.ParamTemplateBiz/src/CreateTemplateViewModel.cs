/*
 * Backs a dialog for creating a parameter template: the user picks a model number and an rcdb
 * version, moves on to the editor, then programs, saves or cancels. Every command first calls
 * dlgGetView to reach the dialog and does nothing if the delegate is unset or returns null.
 * NextToEditor checks both list selections and copies them into SelectedG2ModelName,
 * SelectedRcdbVersion and CurrentModelNumber. BackToSelect and Program later read this state
 * without querying the lists again. Program writes TemplateName and TemplateDesc into the dialog's
 * current template and sends it over the messenger.
 */
using WELRITO.Controls;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using WELRITO.Model;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using DotNet.Language;
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Input;

namespace WELRITO.ParamTemplateBiz
{
    public class CreateTemplateViewModel : ViewModelBase
    {
        /// <summary>
        /// Must be assigned by whoever owns the dialog before any command is run; until then every
        /// command returns at once.
        /// </summary>
        public Func<CreateTemplateView> dlgGetView;

        public ICollection<G2ModelNumber> ModelNumbers
        {
            // Read from the factory singleton on every get, so no property change is raised for it
            // here.
            get { return ModelNumberFactory.Instance.ModelNumbers; }
        }

        Dictionary<string,string> _rcdbVersionModelNumbers;

        public Dictionary<string, string> RcdbVersionModelNumbers
        {
            get { return _rcdbVersionModelNumbers; }
            set 
            {
                _rcdbVersionModelNumbers = value;
                RaisePropertyChanged(() => RcdbVersionModelNumbers);
            }
        }

        G2ModelNumber _selectedG2ModelName = null;

        public G2ModelNumber SelectedG2ModelName
        {
            get { return _selectedG2ModelName; }
            set 
            {
                _selectedG2ModelName = value;
                base.RaisePropertyChanged(() => SelectedG2ModelName);
            }
        }

        string _selectedRcdbVersion;

        public string SelectedRcdbVersion
        {
            get { return _selectedRcdbVersion; }
            set 
            {
                _selectedRcdbVersion = value;
                RaisePropertyChanged(() => SelectedRcdbVersion);
            }
        }

        string _templateName;

        public string TemplateName
        {
            get { return _templateName; }
            set 
            {
                _templateName = value;
                RaisePropertyChanged(() => TemplateName);
            }
        }

        string _templateDesc;

        public string TemplateDesc
        {
            get { return _templateDesc; }
            set 
            {
                _templateDesc = value;
                RaisePropertyChanged(() => TemplateDesc);
            }
        }

        string _currentModelNumber;

        public string CurrentModelNumber
        {
            get { return _currentModelNumber; }
            set
            {
                _currentModelNumber = value;
                RaisePropertyChanged(() => CurrentModelNumber);
            }
        }


        public ICommand NextToEditorCommand { get; private set; }
        public ICommand BackToSelectCommand { get; private set; }
        public ICommand ProgramCommand { get; private set; }
        public ICommand SaveCommand { get; private set; }
        public ICommand CancelCommand { get; private set; }
        public CreateTemplateViewModel()
        {
            this.CancelCommand = new GalaSoft.MvvmLight.Command.RelayCommand(this.Cancel);
            this.NextToEditorCommand = new GalaSoft.MvvmLight.Command.RelayCommand(this.NextToEditor);
            this.BackToSelectCommand = new GalaSoft.MvvmLight.Command.RelayCommand(this.BackToSelect);
            this.ProgramCommand = new GalaSoft.MvvmLight.Command.RelayCommand(this.Program);
            this.SaveCommand = new GalaSoft.MvvmLight.Command.RelayCommand(this.Save);
        }

        private void NextToEditor()
        {
            if (dlgGetView == null) return;
            CreateTemplateView dialog = dlgGetView();
            if (dialog != null)
            {
                // The model list is checked before the rcdb list, so when both are empty only the
                // model message appears.
                if (dialog.modelList.SelectedItem == null)
                {
                    CMessageBox.Show(LanguagePackage.FindKey("NoSelectModelNumber"), LanguagePackage.FindKey("PromptMessage"), CMessageBoxButton.OK, CMessageBoxImage.Error);
                    return;
                }
                if (dialog.rcdbList.SelectedItem == null)
                {
                    CMessageBox.Show(LanguagePackage.FindKey("NoSelectRcdbVersion"), LanguagePackage.FindKey("PromptMessage"), CMessageBoxButton.OK, CMessageBoxImage.Error);
                    return;
                }

                this.SelectedG2ModelName = dialog.modelList.SelectedItem as G2ModelNumber;
                // Each rcdbList item is cast to a string pair. For example, the pair ("v2",
                // "M100") sets SelectedRcdbVersion to "v2" and CurrentModelNumber to "M100".
                KeyValuePair<string, string> kvp = (KeyValuePair<string, string>)dialog.rcdbList.SelectedItem;
                this.SelectedRcdbVersion = kvp.Key;
                // The chained assignment gives the same string to this view model's
                // CurrentModelNumber, which raises a change notification, and to the selected
                // model object.
                SelectedG2ModelName.CurrentModelNumber= CurrentModelNumber = kvp.Value;
                // BackToSelect makes the same call with 0 in place of 1.
                dialog.ShowTemplateMessage(1, SelectedG2ModelName,SelectedRcdbVersion);
            }
        }

        private void BackToSelect()
        {
            if (dlgGetView == null) return;
            CreateTemplateView dialog = dlgGetView();
            if (dialog != null)
            {
                // The lists must still have selections, but their current values are not read
                // here.
                if (dialog.modelList.SelectedItem == null)
                {
                    CMessageBox.Show(LanguagePackage.FindKey("NoSelectModelNumber"), LanguagePackage.FindKey("PromptMessage"), CMessageBoxButton.OK, CMessageBoxImage.Error);
                    return;
                }
                if (dialog.rcdbList.SelectedItem == null)
                {
                    CMessageBox.Show(LanguagePackage.FindKey("NoSelectRcdbVersion"), LanguagePackage.FindKey("PromptMessage"), CMessageBoxButton.OK, CMessageBoxImage.Error);
                    return;
                }
                // The values passed are those stored by the most recent NextToEditor; before it
                // has run they are null.
                dialog.ShowTemplateMessage(0, SelectedG2ModelName, SelectedRcdbVersion);
            }
        }

        private void Program()
        {
            if (dlgGetView == null) return;
            CreateTemplateView dialog = dlgGetView(); 
            if (dialog !=null)
            {
                // The view is disposed when the using block ends, after Show has returned.
                using (TaskInfoView view = new TaskInfoView())
                {
                    // Name and description are set on the template first so they are already there
                    // when the TemplateModel is built from it.
                    dialog.CurrentTemplate.Name = TemplateName;
                    dialog.CurrentTemplate.Description = TemplateDesc;

                    // Only recipients registered for Tuple<TemplateModel, string> under the
                    // SendTaskInfo token receive this message; the "edit" string travels with the
                    // model.
                    Messenger.Default.Send(Tuple.Create(new TemplateModel(dialog.CurrentTemplate), "edit"), MessengerToken.SendTaskInfo);
                    view.Show();
                }
            }
        }

        private void Save()
        {
            if (dlgGetView == null) return;
            CreateTemplateView dialog = dlgGetView();
            if (dialog != null)
            {
                // Saving is left entirely to the dialog; this view model passes it no data.
                dialog.SaveTemplateMessage();
            }
        }

        private void Cancel()
        {
            if (dlgGetView == null) return;
            CreateTemplateView dialog = dlgGetView();
            if (dialog != null)
                dialog.Close();
        }
    }
}
