/*
 * Converts dial-number parameters between the stored value and the text shown in the UI. It uses
 * the DialBase picked by the parameter's DialRuleType, plus a trunk flag from ParamIsTrunkParam.
 * GetUIValueByRamValue turns a stored value into display text through CalcDialId.
 * GetRAMValueByUiValue first runs CheckDialInput, which shows an error and reports invalid input,
 * and then either falls back to AdjustDialData or converts through CalcAirId. AdjustDialData keeps
 * the current value when CalcAirId accepts it with code 0, and otherwise returns a fixed value per
 * rule and call type; SetRAMValue writes a numeric stored value and raises the shared
 * ComplexParamBaseChangedValueHandler when it changed.
 */
using DotNet.Language;
using WELRITO.Controls;
using WELRITO.Data.BusinessData;
using WELRITO.Data.DialService;
using WELRITO.Data.Helpers;
using WELRITO.Data.Language;
using System;

namespace WELRITO.ParamControls.Extentions
{
    public static class ContactHelper
    {
        /// <summary>
        /// Returns the display text for RamValue, or an empty string when it cannot be converted. A
        /// negative CalcDialId result means failure. In that case "0" is returned only if the
        /// parameter's current Value (not RamValue) is "0" and its DialIdType is NotSupported. Any
        /// exception is swallowed, so callers get "" rather than an error.
        /// </summary>
        public static string GetUIValueByRamValue(this ParamBase paramBase, string RamValue)
        {
            string temp = "";
            DialBase dialBase = DialBaseHelper.GetDialBase(paramBase.DialRuleType);
            string uiValue = string.Empty;
            try
            {
                string number = string.Empty;
                if (dialBase.CalcDialId(RamValue, paramBase.DialIdType, WELRITO.Data.Helpers.ParamBaseHelper.ParamIsTrunkParam(paramBase.Id), ref number) >= 0)
                {
                    temp = number;
                }
                else
                {
                    if (paramBase.Value == "0" && paramBase.DialIdType == DialIdType.NotSupported)
                    {
                        temp = "0";
                    }
                }
            }
            catch { };
            return temp;
        }


        /// <summary>
        /// Stores ramValue only if int.TryParse accepts it, e.g. "120" or "-3". An empty string,
        /// null or "12a" leaves Value unchanged and shows an error prompt naming the parameter by
        /// its alias in the current language.
        /// </summary>
        public static void SetRAMValue(this ParamBase paramBase, string ramValue)
        {
            int myDial;
            // Captured before the overwrite so the change event can report the previous value.
            string defaultData = paramBase.Value;
            DialBase dialBase = DialBaseHelper.GetDialBase(paramBase.DialRuleType);
            if (!string.IsNullOrEmpty(ramValue) && int.TryParse(ramValue, out myDial))
            {
                paramBase.Value = ramValue;
                // The event fires only when a handler is attached and the trimmed old and new
                // values differ: " 5" replaced by "5" raises nothing.
                if (ParamBase.ComplexParamBaseChangedValueHandler != null && !defaultData.Trim().Equals(paramBase.Value.Trim()))
                {
                    ParamBase.ComplexParamBaseChangedValueHandler(new ComplexParamBaseChangedEventArgs(paramBase, defaultData));
                }
            }
            else
            {
                string valueName = LanguageSetting.CurrentLanguage != Language.CN ? paramBase.AliasEn : paramBase.AliasCn;
                string caption = LanguagePackage.FindKey("PromptMessage");
                CMessageBox.Show(string.Format("{0}{1}", valueName, LanguagePackage.FindKey("OverMax")), caption, CMessageBoxImage.Error, false, false);
                ramValue = AdjustDialData(paramBase, dialBase, defaultData);
            }
        }


        /// <summary>
        /// Returns the stored form of UIValue. Input that CheckDialInput rejects does not yield
        /// null: the result is AdjustDialData on the current Value, so the caller gets the old
        /// value or a fixed fallback. For NotSupported the text is returned unchanged, whatever
        /// CalcAirId returned. Otherwise a negative code yields null and any other code yields the
        /// converted value.
        /// </summary>
        public static string GetRAMValueByUiValue(this ParamBase paramBase, string UIValue)
        {
            string defaultData = paramBase.Value;
            DialBase dialBase = DialBaseHelper.GetDialBase(paramBase.DialRuleType);
            if (CheckDialInput(paramBase, UIValue))
            {
                return AdjustDialData(paramBase, dialBase, defaultData);
            }
            
            string paramValue = string.Empty;
            int code = dialBase.CalcAirId(UIValue, paramBase.DialIdType, WELRITO.Data.Helpers.ParamBaseHelper.ParamIsTrunkParam(paramBase.Id), ref paramValue, paramBase.IsCustomizedPhoneDial);
            if (paramBase.DialIdType == DialIdType.NotSupported)
            {
                return UIValue;
            }
            else if (code < 0)
            {
                return null;
            }
            return paramValue;
        }

        /// <summary>
        /// Returns true when the input is invalid, after showing a localized error for it. Only the
        /// BTS1, BTS2 and CNCS rules with SingleCall, SPCCSingleCall, GroupCall or WholeCall are
        /// checked; every other combination returns false. For the checked cases a null UIValue
        /// makes Regex.IsMatch throw ArgumentNullException.
        /// </summary>
        private static bool CheckDialInput(ParamBase paramBase, string UIValue)
        {
            bool isInvalid = false;
            if (paramBase.DialRuleType == DialRuleType.CenterRule_BTS1 || paramBase.DialRuleType == DialRuleType.CenterRule_BTS2)
            {
                string normalTestString = string.Empty;
                string speicalTestString = string.Empty;
                switch (paramBase.DialIdType)
                {
                    case DialIdType.SingleCall:
                    case DialIdType.SPCCSingleCall:
                        // BTS rules accept exactly six or eight digits for single calls: "123456"
                        // and "12345678" pass, while "1234567" fails both patterns.
                        normalTestString = "^[0-9]{6}$";
                        speicalTestString = "^[0-9]{8}$";
                        if (!System.Text.RegularExpressions.Regex.IsMatch(UIValue, normalTestString) && !System.Text.RegularExpressions.Regex.IsMatch(UIValue, speicalTestString))
                        {
                            isInvalid = true;
                            string caption = LanguagePackage.FindKey("PromptMessage");
                            CMessageBox.Show(LanguagePackage.FindKey("SingleCallInput"), caption, CMessageBoxImage.Error, false, false);
                        }
                        break;
                    case DialIdType.GroupCall:
                        normalTestString = "^[0-9]{8}$";
                        if (!System.Text.RegularExpressions.Regex.IsMatch(UIValue, normalTestString))
                        {
                            isInvalid = true;
                            string caption = LanguagePackage.FindKey("PromptMessage");
                            CMessageBox.Show(LanguagePackage.FindKey("GroupCallInput"), caption, CMessageBoxImage.Error, false, false);
                        }
                        break;
                    case DialIdType.WholeCall:
                        // An asterisk followed by four digits, e.g. "*1234"; "1234" or "*12345"
                        // fail.
                        normalTestString = @"^\*[0-9]{4}$";
                        if (!System.Text.RegularExpressions.Regex.IsMatch(UIValue, normalTestString))
                        {
                            isInvalid = true;
                            string caption = LanguagePackage.FindKey("PromptMessage");
                            CMessageBox.Show(LanguagePackage.FindKey("WholeCallInput"), caption, CMessageBoxImage.Error, false, false);
                        }

                        break;
                }
            }

            if (paramBase.DialRuleType == DialRuleType.CenterRule_CNCS)
            {
                string normalTestString = string.Empty;
                switch (paramBase.DialIdType)
                {
                    case DialIdType.SingleCall:
                    case DialIdType.SPCCSingleCall:
                        // CNCS single and group calls both require exactly seven digits, e.g.
                        // "1234567".
                        normalTestString = "^[0-9]{7}$";
                        if (!System.Text.RegularExpressions.Regex.IsMatch(UIValue, normalTestString))
                        {
                            isInvalid = true;
                            string caption = LanguagePackage.FindKey("PromptMessage");
                            CMessageBox.Show(LanguagePackage.FindKey("SingleCallInput2"), caption, CMessageBoxImage.Error, false, false);
                        }
                        break;
                    case DialIdType.GroupCall:
                        normalTestString = "^[0-9]{7}$";
                        if (!System.Text.RegularExpressions.Regex.IsMatch(UIValue, normalTestString))
                        {
                            isInvalid = true;
                            string caption = LanguagePackage.FindKey("PromptMessage");
                            CMessageBox.Show(LanguagePackage.FindKey("GroupCallInput2"), caption, CMessageBoxImage.Error, false, false);
                        }
                        break;
                    case DialIdType.WholeCall:
                        // One digit followed by six asterisks, e.g. "5******"; any other digit
                        // count or character fails.
                        normalTestString = @"^[0-9]{1}\*{6}$";
                        if (!System.Text.RegularExpressions.Regex.IsMatch(UIValue, normalTestString))
                        {
                            isInvalid = true;
                            string caption = LanguagePackage.FindKey("PromptMessage");
                            CMessageBox.Show(LanguagePackage.FindKey("WholeCallInput"), caption, CMessageBoxImage.Error, false, false);
                        }
                        break;
                }
            }
            return isInvalid;
        }

        /// <summary>
        /// Returns defaultData unchanged only when CalcAirId gives exactly 0 for it, so positive as
        /// well as negative codes fall through to the fixed values below. A rule or call type not
        /// listed below yields an empty string.
        /// </summary>
        private static string AdjustDialData(ParamBase paramBase, DialBase dialBase, string defaultData)
        {
            string ramValue = "";
            string number = string.Empty;
            int code = dialBase.CalcAirId(defaultData, paramBase.DialIdType, WELRITO.Data.Helpers.ParamBaseHelper.ParamIsTrunkParam(paramBase.Id), ref number, paramBase.IsCustomizedPhoneDial);
            if (code == 0)
            {
                ramValue = defaultData;
                return ramValue;           
            }
            string specialData = string.Empty;
            if (DialRuleType.CenterRule_BTS1 == paramBase.DialRuleType)
            {
                if (paramBase.DialIdType == DialIdType.GroupCall)
                {
                    specialData = "32820900";
                }
                else if (paramBase.DialIdType == DialIdType.SingleCall || paramBase.DialIdType == DialIdType.SPCCSingleCall)
                {
                    specialData = "32820200";
                }
                else if (paramBase.DialIdType == DialIdType.WholeCall)
                {
                    specialData = "*1987";
                }
            }
            else if (DialRuleType.CenterRule_CNCS == paramBase.DialRuleType)
            {
                // Under CNCS every listed call type falls back to the same value.
                if (paramBase.DialIdType == DialIdType.GroupCall)
                {
                    specialData = "0000001";
                }
                else if (paramBase.DialIdType == DialIdType.SingleCall || paramBase.DialIdType == DialIdType.SPCCSingleCall)
                {
                    specialData = "0000001";
                }
                else if (paramBase.DialIdType == DialIdType.WholeCall)
                {
                    specialData = "0000001";
                }
            }
            else if (DialRuleType.CenterRule_BTS2 == paramBase.DialRuleType)
            {
                if (paramBase.DialIdType == DialIdType.GroupCall)
                {
                    specialData = "32895001";
                }
                else if (paramBase.DialIdType == DialIdType.SingleCall || paramBase.DialIdType == DialIdType.SPCCSingleCall)
                {
                    specialData = "32800001";
                }
                else if (paramBase.DialIdType == DialIdType.WholeCall)
                {
                    specialData = "*1987";
                }
            }
            ramValue = specialData;
            return ramValue;
        }
        
    }
}
