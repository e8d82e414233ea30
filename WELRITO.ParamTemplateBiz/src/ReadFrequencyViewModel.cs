/*
 * Reads a connected radio into a new parameter template, saves it and announces it to the rest of
 * the UI through the MvvmLight messenger. Read shows a loading window, runs ReadTemplate on a
 * worker thread, then hides the window. After that it either sends an error message box or sets
 * Step to End and broadcasts the new TemplateModel. ReadTemplate runs a fixed chain of checks and
 * stops at the first failure. The chain is: device present, basic information read, model number
 * known to the factory, password check, parameter stores read, file saved. At each failure it sets
 * error and returns null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DotNet.Language;
using DotNet.Log4Net.LogBuilder;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using WELRITO.Controls;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using WELRITO.Model;
using WELRITO.ParamTemplateBiz.Helpers;
using WELRITO.Protocol.AppProtocol;
using WELRITO.Service.AppService;
using WELRITO.Service.DeviceService;

namespace WELRITO.ParamTemplateBiz
{
    /// <summary>
    /// The radio read behind ReadFrequencyView (written from its callers: the locator, the view's
    /// messages 513/532/544 and ReadFrequencyStep): reads the basic information and parameter
    /// stores of the radio (after its read password), saves them as a new template of its model number and refreshes the list.
    /// </summary>
    public class ReadFrequencyViewModel : ViewModelBase
    {
        private ReadFrequencyStep _step = ReadFrequencyStep.Start;

        public ReadFrequencyStep Step { get { return _step; } set { Set(ref _step, value); } }

        public RelayCommand ReadCommand { get; private set; }

        public RelayCommand CancelCommand { get; private set; }

        public ReadFrequencyViewModel()
        {
            // FirstOrDefault gives null when no port is listed; ReadTemplate turns that into a
            // Connect_Error message instead of failing on a null device.
            ReadCommand = new RelayCommand(async () => await Read(DeviceManager.Instance.GetDevices.FirstOrDefault()));
            // Cancel leaves Step unchanged; it only sends End on the close-window token.
            CancelCommand = new RelayCommand(() => Messenger.Default.Send(ReadFrequencyStep.End, TemplateMessageId.ClosedReadFreQuencyWindow));
        }

        public async Task<TemplateBase> Read(DeviceBase device)
        {
            Messenger.Default.Send(Tuple.Create(true, LanguagePackage.FindKey("Loading")), TemplateMessageId.ReadFrequencyShowLoadingWindow);
            MessageResult error = null;
            // ReadTemplate runs on a pool thread so the UI thread stays free while the loading
            // window is shown; error is a captured local filled through the out parameter and read
            // only after the await.
            var template = await Task.Run(() => ReadTemplate(device, out error));
            // The loading window is closed before either outcome, so an error box is not left
            // behind it.
            Messenger.Default.Send(Tuple.Create(false, ""), TemplateMessageId.ReadFrequencyShowLoadingWindow);
            // Every null return of ReadTemplate assigns error first, so error is set on this path.
            if (template == null)
            {
                Messenger.Default.Send(new CMessage(error.GetErrorMessage(), LanguagePackage.FindKey("ErrorMessage"), CMessageBoxButton.OK, CMessageBoxImage.Error), TemplateMessageId.CMessage);
                return null;
            }
            // Step changes only on success; after a failure it keeps its previous value.
            Step = ReadFrequencyStep.End;
            Messenger.Default.Send(new TemplateModel(template), ModelMessengerTokens.NewModelToken);
            return template;
        }

        /// <summary>Reads the radio into a new template and saves it; null, with the reason, on failure.</summary>
        internal TemplateBase ReadTemplate(DeviceBase device, out MessageResult error)
        {
            error = null;
            if (device == null)
            {
                error = new MessageResult(ErrorType.ReadFrequence, ErrorCode.Connect_Error);
                return null;
            }
            // The model number read here is the only thing that picks which template the factory
            // creates.
            var result = CpsServerice.Instance.ReadBasicInfomation(device, out ModelBasicInfor info);
            if (result != CommandResult.SUCCESS)
            {
                error = new MessageResult(ErrorType.ReadDeviceInfo, result);
                return null;
            }
            // A model number the factory does not know gives null, reported as Model_Match_Fail.
            var template = TemplateFactory.Instance.CreateTemplate(info.ModelNumber);
            if (template == null)
            {
                error = new MessageResult(ErrorType.ReadFrequence, ErrorCode.Model_Match_Fail);
                return null;
            }
            // The radio's read password (flag 0), as the write checks its write password.
            if (!ReadWriteFileHelper.CheckPassword(device, out bool entered, out result, out PassWordResult password, info))
            {
                error = new MessageResult(ErrorType.ReadFrequence, result);
                return null;
            }
            // The template's Type is parsed into the product type the store read expects; the
            // password check's entered flag is passed on negated.
            result = CpsServerice.Instance.ReadParamStoresData(device, ProductTypeParse.ProductTypeTryParse(template.Type), out List<ParamStore> stores, !entered);
            if (result != CommandResult.SUCCESS)
            {
                error = new MessageResult(ErrorType.ReadFrequence, result);
                return null;
            }
            // Clearing first makes the read stores replace whatever the new template already held,
            // instead of being appended to it.
            template.ParamStores.Clear();
            template.ParamStores.AddRange(stores);
            // A failed save discards the read: the caller gets null and Read_Failed although the
            // stores were read.
            if (!TemplateFile.Save(template))
            {
                error = new MessageResult(ErrorType.ReadFrequence, ErrorCode.Read_Failed);
                return null;
            }
            Logger.Info("ReadFrequencyViewModel: read " + stores.Count + " stores from " + device.Name);
            return template;
        }
    }
}
