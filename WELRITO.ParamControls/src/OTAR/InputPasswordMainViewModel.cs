/*
 * Collects an eight-digit password and turns a key file into two 64-character hex keys stored in
 * the current template. The template arrives by Messenger under token 1048598 and is kept in a
 * field. CloseCommand later calls Close, which, when saving, runs ImportDatFile and sends the bool
 * token 1048596 that closes the view. That message goes out only if the import succeeded or was
 * skipped. ImportDatFile reads the file path and radio ID from template parameters, asks
 * ImportTrunkAirKeyCLR for a transmit key and a store key, and writes both into their parameters
 * or shows an error message.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using System;
using System.ComponentModel;
using System.Text;
using System.Windows;
using WELRITO.Controls;
using ImportTrunkAirKeyNS;
using DotNet.Language;
using WELRITO.Data.BusinessData;
using System.Text.RegularExpressions;
using System.IO;

namespace WELRITO.ParamControls.OTAR
{
    /// <summary>
    /// Base for bindable objects. RaisePropertyChanged copies the event to a local before the null
    /// check, so a handler removed between the check and the call cannot cause a null invocation.
    /// </summary>
    public abstract class NotifyObject:INotifyPropertyChanged
    {
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        public void RaisePropertyChanged(string propertyName)
        {
            var handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }

    public class InputPasswordMainViewModel : NotifyObject
    {
        /// <summary>
        /// Set only by the message handler in RegistMessages. While it is null, ImportDatFile
        /// returns true at once and Close(true) closes the dialog without importing.
        /// </summary>
        private TemplateBase _curTemplateBase = null;
        public System.Windows.Input.ICommand CloseCommand { get; set; }
        /// <summary>
        /// The default value already passes the eight-digit check in ImportDatFile.
        /// </summary>
        private string _airkeyfilepassword="11111111";
        private bool _savepassword = false;
        /// <summary>
        /// ImportDatFile reads RadioIDParamID and AirFilePathParamID and writes TransmitKeyParamID
        /// and StoreKeyParamID in the template.
        /// </summary>
        private const int RadioIDParamID = 847;
        private const int TransmitKeyParamID = 5720;
        private const int StoreKeyParamID = 5721;
        private const int RandomDataforTransmitKeyParamID = 5722;
        private const int RandomDataforStoreKeyParamID = 5723;
        private const int AirFilePathParamID = 5768;
        private bool _isBusy;


        public InputPasswordMainViewModel()
        {
            this.InitCommands();
            this.RegistMessages();
        }

        private void RegistMessages()
        {
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Register<TemplateBase>(this, 1048598, (templatebase) =>
            {
                _curTemplateBase = templatebase;
            });
        }

        public string AirKeyFilePassWord
        {
            get
            {
                return this._airkeyfilepassword;
            }
            set
            {
                this._airkeyfilepassword = value;
                this.RaisePropertyChanged("AirKeyFilePassWord");
            }
        }
        public bool SavePassWord
        {
            get
            {
                return this._savepassword;
            }
            set
            {
                this._savepassword = value;
                this.RaisePropertyChanged("SavePassWord");
            }
        }

        /// <summary>
        /// Writes each byte as two uppercase hex digits with no separator. For example, {0x0A,
        /// 0xFF} gives "0AFF", and a 32-byte key gives the 64 characters the key parameters expect.
        /// </summary>
        private static string GetHexString(byte[] bytedata)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < bytedata.Length; i++)
            {
                sb.AppendFormat("{0:X2}", bytedata[i]);
            }
            return sb.ToString().Trim();

        }

        /// <summary>
        /// Bound through CloseCommand. A failed import returns before sending, which leaves the
        /// dialog open so the user can correct the password or path.
        /// </summary>
        private void Close(bool isSave)
        {
            if (isSave)
            {
                if (!ImportDatFile(this.AirKeyFilePassWord, this._curTemplateBase))
                {
                    return;
                }
            }
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Send<bool>(isSave, 1048596);
            // Unregistering here stops further template messages reaching this instance after the
            // dialog closes.
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Unregister(this);
        }

        /// <summary>
        /// Returns true when there is nothing to import or both keys were written, and false after
        /// showing an error.
        /// </summary>
        public static bool ImportDatFile(string AirKeyFilePassWord,TemplateBase _curTemplateBase)
        {
            if (_curTemplateBase == null)
                return true;
            ParamBase param = _curTemplateBase.GetParamBase(AirFilePathParamID);
            string datpath = param == null ? string.Empty : param.UiValue;//文件路径
            // A missing or nonexistent path stops here, before the password is parsed.
            if (string.IsNullOrEmpty(datpath) || !File.Exists(datpath))
            {
                CMessageBox.Show(LanguagePackage.FindKey("ImportOTARFileNotFind"), LanguagePackage.FindKey("ErrorMessage"));
                return false;
            }

            uint password = 0;
            // The regex requires exactly eight digits, so the uint parse cannot overflow.
            // "00001234" passes and becomes 1234, while "1234" and "1234567a" are rejected.
            if (!Regex.IsMatch(AirKeyFilePassWord, "^[0-9]{8}$") || !uint.TryParse(AirKeyFilePassWord, out password))
            {
                CMessageBox.Show(LanguagePackage.FindKey("PasswordFormatWrong"), LanguagePackage.FindKey("ErrorMessage"));
                return false;
            }
            ParamBase _curParam = _curTemplateBase.GetParamBase(RadioIDParamID);
 
            var radioidhex = _curParam == null ? "80020820" : _curParam.UiValue; //Radio ID
            uint randdata = 16777214; //0x00FFFFFE Random Data是统一的，多个字段都用这个判断

            ImportTrunkAirKeyCLR Import = new ImportTrunkAirKeyCLR(datpath, password);
            byte[] tracykey = new byte[32];
            byte[] tracykey1 = new byte[32];
            // Both keys come from the same file and radio ID. The transmit key uses random data 0,
            // the store key uses randdata, and a return of 0 means success.
            var hrTransmitKey = Import.GetAirKey(ref tracykey, radioidhex, 0);  //send key
            var hrStoreKey = Import.GetAirKey(ref tracykey1, radioidhex, randdata);  //store key
            // The key parameters change only when both calls succeed, so one failure leaves both
            // old values in place.
            if (hrTransmitKey == 0 && hrStoreKey == 0)
            {
                //更新两个3.5F的Key
                ParamBase _transmitKeyParam = _curTemplateBase.GetParamBase(TransmitKeyParamID);
                _transmitKeyParam.SetUiType(ParamUiType.ImportTrunkAirKeyButton);
                _transmitKeyParam.RegexString = "^[0-9a-fA-F]{64}";
                _transmitKeyParam.Len = 64;
                _transmitKeyParam.Value = GetHexString(tracykey);
                ParamBase _storeKeyParam = _curTemplateBase.GetParamBase(StoreKeyParamID);
                _storeKeyParam.SetUiType(ParamUiType.ImportTrunkAirKeyButton);
                _storeKeyParam.RegexString = "^[0-9a-fA-F]{64}";
                _storeKeyParam.Len = 64;
                _storeKeyParam.Value = GetHexString(tracykey1);
                AutoCloseWindow.ShowDialog(LanguagePackage.FindKey("ImportOTARSucceed"));
                // After the success notice, a null object is broadcast with token 1048597 to
                // whatever listens for it.
                GalaSoft.MvvmLight.Messaging.Messenger.Default.Send<object>(null, 1048597);
            }
            else
            {
                // Codes -1 and -2 show the same message, while -3 shows a separate ID mismatch
                // message.
                if (-1 == hrTransmitKey || -1 == hrStoreKey)
                {
                    CMessageBox.Show(LanguagePackage.FindKey("ImportOTARFileErrorOrPwError"), LanguagePackage.FindKey("ErrorMessage"));
                    return false;
                }
                else if (-2 == hrTransmitKey || -2 == hrStoreKey)
                {
                    CMessageBox.Show(LanguagePackage.FindKey("ImportOTARFileErrorOrPwError"), LanguagePackage.FindKey("ErrorMessage"));
                    return false;
                }
                else if (-3 == hrTransmitKey || -3 == hrStoreKey)
                {
                    CMessageBox.Show(LanguagePackage.FindKey("ImportOTARIDNotMatch"), LanguagePackage.FindKey("ErrorMessage"));
                    return false;
                }
            }
            return true;
        }

        #region 初始化命令
        private void InitCommands()
        {
            // The bool argument from the binding becomes isSave in Close.
            CloseCommand = new RelayCommand<bool>(new Action<bool>(this.Close));
        }
        #endregion

        public bool IsBusy
        {
            get
            {
                return this._isBusy;
            }
            set
            {
                this._isBusy = value;
                this.RaisePropertyChanged("IsBusy");
            }
        }
 
    }
}
