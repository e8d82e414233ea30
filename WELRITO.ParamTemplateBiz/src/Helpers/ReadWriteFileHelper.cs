/*
 * Static helpers used around reading from and writing to a device. CheckPassword asks the CPS
 * service whether a password is needed and, if so, shows the password dialog and reports whether
 * access was granted. ResetDevice reloads the plugin for the device's RCDB version and builds a
 * linked default template on a background task. It then stamps serial-derived names into the
 * template, sends the reset command and writes the template's parameter stores back.
 * CanHigeBaurdWrite uses the firmware version to decide whether that write may use the high baud
 * rate.
 */
using System;
using System.Linq;
using System.IO;
using System.Threading.Tasks;
using WELRITO.Data.BusinessData;
using WELRITO.Service.DeviceService;
using WELRITO.Service.AppService;
using WELRITO.Protocol.AppProtocol;
using BaseLog = DotNet.Log4Net.LogBuilder.Logger;
using WELRITO.Data.ProductDataService;
using WELRITO.Data.DataParseService;
using WELRITO.DataManager;
using System.Diagnostics;
using DotNet.Language;
using WELRITO.DataBaseService;
using WELRITO.ParamControls;

namespace WELRITO.ParamTemplateBiz.Helpers
{
    /// <summary>
    /// 收发代码集合器的任务辅助方法
    /// </summary>
    public static class ReadWriteFileHelper
    {
        public const string LangPkgDirName = "DeviceLanguagePackages";
        /// <summary>
        /// Minimum version that CanHigeBaurdWrite accepts, after any "A" or "N" prefix is stripped.
        /// </summary>
        public const string canWriteLangPkgDspVer = "1.2.01.001";
        public const string canWriteLangPkgRCDBVer = "V1.2.00.000";
        /// <summary>
        /// 检查密码是否正确
        /// </summary>
        /// <param name="device"></param>
        /// <param name="haveEnterMode"></param>
        /// <param name="Flag">0:收台;1:发台</param>
        /// <returns></returns>
        public static bool CheckPassword(DeviceBase device, out bool haveEnterMode, out CommandResult commandResult, out WELRITO.Controls.PassWordResult pwdRes,ModelBasicInfor basicInfor,int Flag=0)
        {
            // Flag is passed straight to the service, and its answer picks one of three paths.
            // EXTSvrMode shows the password dialog, Success means no password is needed, and
            // anything else returns false. haveEnterMode is true only on the EXTSvrMode path.
            commandResult = CpsServerice.Instance.IsNeedPassword(device, Flag);
            pwdRes = Controls.PassWordResult.NoSet;
            if (commandResult == CommandResult.EXTSvrMode)
            {
                haveEnterMode = true;
                string title = "";
                // Flag 1 uses the write title and 0 the read title; any other flag leaves the
                // dialog title empty.
                if (Flag == 1)
                    title = LanguagePackage.FindKey("WriteFilePassWord");
                else if (Flag == 0)
                    title = LanguagePackage.FindKey("ReadFilePassWord");
                var passWordPopRes = Controls.PassWordBoxHelper.Show(title, Controls.PopWinFun.PassCheck, device,basicInfor,Flag);
                pwdRes = passWordPopRes.passWordResult;
                // Access is granted when the entered password matched, or when a new password was
                // set and the device confirmed it with Success. pwdRes stays NoSet on the paths
                // that never show the dialog.
                if (pwdRes == Controls.PassWordResult.RightPass || (pwdRes == Controls.PassWordResult.SetPass && passWordPopRes.pwdCheckRes == CommandResult.Success))
                {
                    return true;
                }
                return false;
            }
            else if (commandResult == CommandResult.Success)
            {
                haveEnterMode = false;
                return true;
            }
            else
            {
                haveEnterMode = false;
                return false;
            }
        }

        /// <summary>
        /// Expected failures come back in the result object instead of being thrown. Each early
        /// return reports the first step that failed: null input, missing plugin folder, plugin
        /// reload, template build or program plug, and finally the device commands.
        /// </summary>
        public async static Task<RWFileHelperRes> ResetDevice(DeviceBase device, ModelBasicInfor basicInfo)
        {
            #region 参数校验
            RWFileHelperRes res = new RWFileHelperRes(false, "");
            if (device == null || basicInfo == null)
            {
                // "Reset_Dev_Null" is stored as given, while later messages go through
                // LanguagePackage or MessageResult.
                res.SetRes(false, "Reset_Dev_Null");
                return res;
            }
            #endregion
       
            PlugLoadResult plugLoadRes;
            // The plugin folder is CPSPlugins\<trimmed RcdbVersion> under the application base
            // directory. Checking it first yields a specific RadioPlugNotFound message before
            // ReloadPlug is tried.
            if (!Directory.Exists(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CPSPlugins", basicInfo.RcdbVersion.Trim())))
            {
                res.SetRes(false, new MessageResult(ErrorType.Resset, ErrorCode.RadioPlugNotFound).GetErrorMessage());
                return res;
            }
            plugLoadRes = await PlugHelper.ReloadPlug(basicInfo.RcdbVersion.Trim());
            if (!plugLoadRes.Result)
            {
                res.SetRes(false, plugLoadRes.errMsg);
                return res;
            }
            // The template is built on a background task; a null result means CheckParamBase
            // rejected it.
            var template = await TaskEx.Run(() => CreateNewDefaultTemplate(basicInfo));
            if (template == null || !PlugHelper.ExecuteProgramPlug(template.ParamStores, basicInfo.RcdbVersion, basicInfo))
            {
                res.SetRes(false, LanguagePackage.FindKey("ExecuteWriteFrequencyPlugFailed"));
                return res;
            }
            // Stores are found by key: store "18" receives the radio name in parameter 1103, and
            // store "5" receives the short serial in parameter 116. An absent store is skipped,
            // but a store that is present is expected to contain its parameter.
            var p18 = template.ParamStores.FirstOrDefault(p => p.Key == "18");
            var p5 = template.ParamStores.FirstOrDefault(p => p.Key == "5");
            ParamBase T116 = null, kT116 = null;
            // The second character of ModelNumber picks the name pattern, so ModelNumber needs at
            // least two characters. "0" selects the Chinese pattern; anything else selects "Radio
            // {0}".
            var modelNumer = basicInfo.ModelNumber.Substring(1, 1);
            string fmtRadioName = string.Empty;
            if (modelNumer == "0")
            {
                fmtRadioName = "{0}号机";
            }
            else
            {
                fmtRadioName = "Radio {0}";
            }
            if (p18 != null)
            {
                kT116 = p18.FindParamBaseById(1103);
                // Both values use the last four characters of SN, so SN must hold at least four.
                // For example, SN "XY001234" gives "Radio 1234" here and "1234" for parameter 116.
                kT116.Value = string.Format(fmtRadioName, basicInfo.SN.Substring(basicInfo.SN.Length - 4));
            }
            if (p5 != null)
            {
                T116 = p5.FindParamBaseById(116);
                T116.Value = basicInfo.SN.Substring(basicInfo.SN.Length - 4);
            }
            CommandResult taskResult;
            // Reset and write run together in one background task. The write starts only after the
            // reset reports Success, and FirmwareVersion decides the baud choice.
            taskResult = await Task<CommandResult>.Factory.StartNew(() =>
            {
                // SendResetCommand fills the captured taskResult, so a failed reset returns its
                // own code; the awaited value then replaces the local.
                if (SendResetCommand(out taskResult, device))
                {
                    taskResult = CpsServerice.Instance.WriteParamStoresData(device, template.ParamStores, CanHigeBaurdWrite(basicInfo.FirmwareVersion));
                }
                return taskResult;
            });

            // Success gets the localized success text; any other code is turned into an error
            // message under the Resset error type.
            if (taskResult == CommandResult.Success)
                res.SetRes(true, LanguagePackage.FindKey("Reset_Succeded"));
            else
                res.SetRes(false, new MessageResult(ErrorType.Resset, taskResult).GetErrorMessage());
            return res;
        }

        #region 重置复位辅助方法

        /// <summary>
        /// Marshals to the UI thread through the MVVM Light dispatcher helper, then logs the
        /// localized text and shows it in an error box with an OK button.
        /// </summary>
        private static void ShowError(MessageResult msgResult)
        {
            GalaSoft.MvvmLight.Threading.DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                var cMsg = new WELRITO.Controls.CMessage(msgResult.GetErrorMessage(), LanguagePackage.FindKey("ErrorMessage"), Controls.CMessageBoxButton.OK, Controls.CMessageBoxImage.Hand);
                BaseLog.Info(cMsg.Message);
                Controls.CMessageBox.Show(cMsg.Message, cMsg.Caption, cMsg.CMessageBoxButton, cMsg.CMessageBoxImage);
            });
        }


        private static TemplateBase CreateNewDefaultTemplate(ModelBasicInfor basicInfor)
        {
            var newTemplate = TemplateFactory.Instance.CreateDefaultTemplate(basicInfor.ModelNumber, basicInfor.RcdbVersion);
            newTemplate.OperatePermission = TemplateOperatePermission.ReadAndWrite;
            newTemplate.Name = string.Format("{0}_{1}", basicInfor.ModelNumber, basicInfor.RcdbVersion);
            newTemplate.Product = basicInfor.ModelName;
            // One Stopwatch times every stage; each Restart makes the next log line show only that
            // stage's time.
            var sw = new Stopwatch();
            sw.Start();
            ModelNumberAdapter.Instance.ApplyModelNumberRule(newTemplate, true);
            // Keeps only the product files that a 2D link entry references as its one-dimension or
            // two-dimension file. UpdateTable2DLinkData is called on these with true before the
            // link stages, and with false only after validation passes.
            var oneDimenFileIds = DataBaseAdapter.Instance.Table2DLinkDatas.Select(x => x.OneDimenFileId);
            var twoDimenFileIds = DataBaseAdapter.Instance.Table2DLinkDatas.Select(x => x.TwoDimenFileId);
            var allProducts = newTemplate.ParamStores.SelectMany(x => x.ProductFiles).ToList();//找出所有的产品实体文件
            allProducts = allProducts.Where(x => oneDimenFileIds.Contains(x.Id) || twoDimenFileIds.Contains(x.Id)).ToList();
            DataParserService.Instance.UpdateTable2DLinkData(allProducts, true);
            sw.Stop();
            BaseLog.InfoFormat("--------------------------------------------------ApplyModelNumberRule:"+sw.Elapsed.ToString());
            sw.Restart();
            LinkRelationHelper.TryApplytTemplateLink(newTemplate);
            sw.Stop();
            BaseLog.InfoFormat("--------------------------------------------------TryApplytTemplateLink:" + sw.Elapsed.ToString());
            sw.Restart();
            WELRITO.ComplexRule.ComplexLinkService.Instance.TryAppliedLink(newTemplate);
            sw.Stop();
            BaseLog.InfoFormat("--------------------------------------------------TryAppliedLink:" + sw.Elapsed.ToString());

            // On failure, the template name and message are logged and null is returned, so the
            // false update and the save-time link pass run only for a valid template.
            var checkRes = WELRITO.Archives.TempalateHelper.CheckParamBase(newTemplate);
            if (!checkRes.IsSuccess)
            {
                BaseLog.Info(string.Format("{0}:{1}", newTemplate.Name, checkRes.Message));
                return null;
            }
            else
            {
                // The second TryAppliedLink pass receives TemplateSaveArgs built from the same
                // template.
                WELRITO.ComplexRule.ComplexLinkService.Instance.TryAppliedLink(newTemplate, new CommonBase.BaseDefine.TemplateSaveArgs(newTemplate));
                DataParserService.Instance.UpdateTable2DLinkData(allProducts, false);
            }
            return newTemplate;
        }

        /// <summary>
        /// Returns true only when the service reports Success, and passes the raw code out so
        /// ResetDevice can report a failure.
        /// </summary>
        private static bool SendResetCommand(out CommandResult commandResult, DeviceBase device)
        {
            commandResult = CommandResult.Success;
            commandResult = CpsServerice.Instance.ResetDevice(device);
            if (commandResult == CommandResult.Success) return true;
            return false;
        }
        #endregion


        /// <summary>
        /// Decides whether the parameter write may use the high baud rate; a null or empty version
        /// means no.
        /// </summary>
        public static bool CanHigeBaurdWrite(string dspMainVer)
        {
            bool canWrite = false;
            if (string.IsNullOrEmpty(dspMainVer)) return false;
            dspMainVer = dspMainVer.ToUpper();
            if (dspMainVer.StartsWith("A") || dspMainVer.StartsWith("N")) dspMainVer = dspMainVer.Substring(1, dspMainVer.Length - 1);
            return (dspMainVer.CompareTo(canWriteLangPkgDspVer) >= 0);
          
        }


    }

}
