/*
 * Checks that the radio features a write needs are covered by the terminal's license, and reports
 * any gap in a UI message box. Execute reads the parameter set with key "18" and keeps only those
 * license parameters that are switched on and visible. It then compares their license codes with
 * the semicolon-separated LicenseFeature list of the model info. When no license parameter is on,
 * it instead checks that codes "1500" and "1501" appear together or not at all. A true result
 * means the write may go ahead, and every refusal or exception returns false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.PlugFrame;
using WELRITO.Controls;
using DotNet.Language;
using GalaSoft.MvvmLight.Threading;
using WELRITO.Data.BusinessData;
using WELRITO.Data.ProductDataService;
using WELRITO.Service.AppService;
using WELRITO.Service;

namespace WELRITO.PlugService
{
    /// <summary>
    /// Plug that validates feature licensing before frequency data is written.
    /// </summary>
    public class WriteFrequencyVerificationPlug : IWriteFrequencyPlug<bool>
    {
        /// <summary>
        /// Static field, so every instance shares it; it holds the first non-blank version any
        /// Execute call is given.
        /// </summary>
        private static string _version;

        public string Version
        {
            get { return _version; }
        }

        public string Name
        {
            get { return "WriteFrequencyVerificationPlug"; }
        }

        /// <summary>
        /// 机型特性授权功能验证
        /// </summary>
        public bool Execute(params object[] objs)
        {
            // Expects objs as version string, List<ParamStore> and ModelBasicInfor, in that order;
            // a shorter array or a wrong type for objs[0] throws, and the catch below handles it.
            try
            {
                string version = (string)objs[0];
                List<ParamStore> paramStores = objs[1] as List<ParamStore>;
                ModelBasicInfor modelBasicInfor = objs[2] as ModelBasicInfor;
                // The as casts give null on a type mismatch, so a wrong argument type ends here
                // with the "DataNotFound" message.
                if (paramStores == null || modelBasicInfor == null)
                {
                    DispatcherHelper.CheckBeginInvokeOnUI(() =>
                    {
                        CMessageBox.Show(LanguagePackage.FindKey("DataNotFound"), false);
                    });
                    return false;
                }
                // Only the first non-blank version is kept, and later calls do not overwrite it.
                if (string.IsNullOrWhiteSpace(_version))
                {
                    _version = version;
                }
                #region 机型特性授权功能验证
                // Keys are parameter Ids from the product file, and each value holds the code
                // looked up in LicenseFeature plus the localized name shown to the user.
                var dicLicense = new Dictionary<int, AuthorizationItem>
                {
                    {6645,new AuthorizationItem(){Code="1500",ItemName=LanguagePackage.FindKey("PureDigital")}},
                    {6646,new AuthorizationItem(){Code="1501",ItemName=LanguagePackage.FindKey("PureAnalog")}},
                    {6647,new AuthorizationItem(){Code="1502",ItemName=LanguagePackage.FindKey("PriorityInterrupt")}},
                    {6648,new AuthorizationItem(){Code="1503",ItemName=LanguagePackage.FindKey("Roam")}},
                    {6649,new AuthorizationItem(){Code="1504",ItemName=LanguagePackage.FindKey("RemoteMonitor")}},
                    {6650,new AuthorizationItem(){Code="1505",ItemName=LanguagePackage.FindKey("RadioDisableEnable")}},
                    {6651,new AuthorizationItem(){Code="1507",ItemName=LanguagePackage.FindKey("TwoTone")}},
                    {6652,new AuthorizationItem(){Code="1509",ItemName=LanguagePackage.FindKey("BasicEncryption")}},
                };
                // Throws if no store has key "18" or it has no product files, and the catch below
                // reports it; Value must be exactly "1".
                List<ParamBase> currLincenses = paramStores.FirstOrDefault(x => x.Key == "18").ProductFiles.FirstOrDefault().Params
                                .Where(x => dicLicense.ContainsKey(x.Id))
                                .Where(x => x.Value == "1" && x.Visiable).ToList();
                Dictionary<int, AuthorizationItem> currLincenseDic = new Dictionary<int, AuthorizationItem>();
                if (currLincenses != null && currLincenses.Count > 0)
                {
                    //机型授权信息特性开启验证
                    List<int> currLincenseIds = currLincenses.Select(x => x.Id).ToList();
                    // Narrows the table to the features this write switches on.
                    currLincenseDic = dicLicense.Where(x => currLincenseIds.Contains(x.Key)).ToDictionary(x => x.Key, y => y.Value);
                    //终端授权功能验证
                    string licenseFeature = modelBasicInfor.LicenseFeature;
                    // RemoveEmptyEntries drops empty segments, so "1500;;1502;" yields "1500" and
                    // "1502".
                    var items = licenseFeature.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                    if (currLincenseDic != null)
                    {
                        Dictionary<int, AuthorizationItem> dicNotSupportApp = new Dictionary<int, AuthorizationItem>();
                        if (items == null)
                        {
                            dicNotSupportApp = currLincenseDic;
                        }
                        else if (items != null)
                        {
                            // Example: params 6645 and 6648 are on and LicenseFeature is
                            // "1500;1502", so 6648 (code "1503") is left as the only unlicensed
                            // feature.
                            dicNotSupportApp = currLincenseDic
                                .Where(x => !items.Contains(x.Value.Code))//完成当前操作需要的机型对应的授权,终端授权没有相应授权
                                .ToDictionary(x => x.Key, y => y.Value);
                        }
                        if (dicNotSupportApp != null && dicNotSupportApp.Count > 0)
                        {
                            // Builds the localized heading, a line break, then each missing
                            // feature's name followed by a full-width semicolon.
                            string errorMsg = LanguagePackage.FindKey("LicenseNotFound") + "\r\n";
                            foreach (var i in dicNotSupportApp)
                            {
                                errorMsg += i.Value.ItemName + "；";
                            }
                            // Runs the box directly when already on the UI thread, otherwise
                            // queues it there, so the return does not wait for the user.
                            DispatcherHelper.CheckBeginInvokeOnUI(() =>
                            {
                                CMessageBox.Show(errorMsg, false);
                            });
                            return false;
                        }
                    }
                }
                else
                {
                    //机型授权信息特性开启验证
                    string licenseFeature = modelBasicInfor.LicenseFeature;
                    var items = licenseFeature.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                    string errorMsg = string.Empty;
                    // "1500;1503" gives PureDigitalTip, "1501" alone gives PureAnalogTip, and both
                    // or neither pass.
                    if (items.Contains("1500") && !items.Contains("1501"))
                    {
                        errorMsg = "PureDigitalTip";
                    }
                    else if (!items.Contains("1500") && items.Contains("1501"))
                    {
                        errorMsg = "PureAnalogTip";
                    }
                    else
                    {
                        errorMsg = string.Empty;
                    }
                    if (!string.IsNullOrEmpty(errorMsg))
                    {
                        // errorMsg holds a language key until this point and is turned into
                        // display text inside the UI callback.
                        DispatcherHelper.CheckBeginInvokeOnUI(() =>
                        {
                            errorMsg = LanguagePackage.FindKey(errorMsg);
                            CMessageBox.Show(errorMsg, false);
                        });
                        return false;
                    }
                }
                #endregion
                // Reached when every enabled feature is licensed, or when nothing is enabled and
                // the "1500"/"1501" pairing is consistent.
                return true;
            }
            catch (Exception ex)
            {
                // Any failure, such as a missing store or a null LicenseFeature, is shown as the
                // raw exception message.
                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                {
                    CMessageBox.Show(ex.Message, false);
                });
                return false;
            }
        }
    }
}
