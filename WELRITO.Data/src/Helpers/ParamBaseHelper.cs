/*
 * Static helpers that classify, describe and convert parameter values for display: check-box
 * detection, IP and BCD conversions, free-value search, range text, default UI text and dial-ID
 * rendering. Check-box detection reads two static word sets, which LoadCheckBoxStrings rebuilds
 * whenever the current language changes. Trunk detection keeps its per-Id answers in two static
 * sets. GetP3ParamUiValue chooses a dialer for the rule type and, on the generic path, passes it
 * the trunk flag from ParamIsTrunkParam.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using WELRITO.Data.BusinessData;
using DotNet.Language;
using DotNet.Log4Net;
using System.Text.RegularExpressions;

using System.Collections;
using WELRITO.Data.DialService;
using DBService.Services;

namespace WELRITO.Data.Helpers
{
    public class ParamBaseHelper
    {
        /// <summary>
        /// Language the working sets were last built for; it starts null, so the first call under a
        /// non-null language builds them.
        /// </summary>
        private static string _languageType = null;
        /// <summary>
        /// Working sets used by IsCheckBoxType: the fixed words below plus localized words for the
        /// current language.
        /// </summary>
        private static readonly SortedSet<string> _checkBoxEnableStrings = new SortedSet<string>();
        private static readonly SortedSet<string> _checkBoxDisableStrings = new SortedSet<string>();

        /// <summary>
        /// Fixed words copied into the working sets on every rebuild, whatever the language.
        /// </summary>
        private static readonly List<string> checkBoxEnableStrings = new List<string>() { "是", "允许", "开", "ON" };
        private static readonly List<string> checkBoxDisableStrings = new List<string>() { "否", "禁止", "关", "OFF" };

        /// <summary>
        /// True when the parameter's UI list has exactly two entries, one an enable word and the
        /// other a disable word, in either order; a missing CollectionRange gives false before any
        /// sets are loaded.
        /// </summary>
        public static bool IsCheckBoxType(ParamBase param)
        {
            if (param.CollectionRange == null)
            {
                return false;
            }
            // Refreshes the word sets only if the language changed since they were last built.
            LoadCheckBoxStrings();
            List<string> uiDatas = param.CollectionRange.GetUIDatas();
            if (uiDatas.Count != 2)
            {
                return false;
            }
            if ((_checkBoxEnableStrings.Contains(uiDatas[0]) && _checkBoxDisableStrings.Contains(uiDatas[1]))               
               || (_checkBoxEnableStrings.Contains(uiDatas[1]) && _checkBoxDisableStrings.Contains(uiDatas[0])))

            {
                return true;
            }
            return false;
        }

        public static string GetIPFormatValue(uint ipValue)
        {
            uint ip1 = ipValue & 0x000000ff;        //取低8位 低 1 字节
            uint ip2 = (ipValue & 0x0000ff00) >> 8;//取9~16为 低2字节
            uint ip3 = (ipValue & 0x00ff0000) >> 16;//取17~24为 低3字节
            uint ip4 = ipValue >> 24;               //取至32为 高字节

            return (ip1).ToString() + "." + (ip2).ToString() + "." + (ip3).ToString() + "." + (ip4).ToString();
        }

        public static uint GetIPNumberValue(string ipFormatValue)
        {
            string[] strNums = ipFormatValue.Split(new char[] { '.' });

            if (4 != strNums.Length)
            {
                throw new Exception("IP format wrong!");
            }

            byte bIP1 = 0, bIP2 = 0, bIP3 = 0, bIP4 = 0;
            try
            {
                bIP1 = byte.Parse(strNums[3]);
                bIP2 = byte.Parse(strNums[2]);
                bIP3 = byte.Parse(strNums[1]);
                bIP4 = byte.Parse(strNums[0]);
            }
            catch { throw new Exception("IP format wrong!"); }



            // The last dotted part is shifted into the top byte, and the first part is added
            // unshifted as the low byte.
            return ((uint)bIP1 << 24) + ((uint)bIP2 << 16) + ((uint)bIP3 << 8) + bIP4;

        }


        /// <summary>
        /// 转换成BCD码   没超过范围的检查
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static Byte[] Convert2BCD(Byte[] b)
        {
            if (b == null)
            {
                return null;
            }
            Byte[] pBCD = new Byte[b.Length / 2 + 1];
            byte highDigit = 0;
            byte lowDigit = 0;
            int i = 0;
            for (; i < b.Length / 2; i++)
            {
                highDigit = b[2 * i];
                lowDigit = b[2 * i + 1];

                // Subtracting 0x30 turns ASCII '0'..'9' into 0..9 before the high digit is shifted
                // into the upper nibble.
                pBCD[i] = (byte)((highDigit - 0x30) << 4 | (lowDigit - 0x30));
            }


            // With an odd count the final digit takes the high nibble, and 0x0F fills the low
            // nibble as the end marker.
            if ((b.Length % 2) != 0)
            {
                highDigit = b[2 * i];
                pBCD[i] = (byte)((highDigit - 0x30) << 4 | 0x0F);
            }
            else
            {
                pBCD[i] = 0xF0;
            }

            return pBCD;
        }

        /// <summary>
        /// 从BCD码转到字符数组
        /// </summary>
        /// <param name="b"></param>
        /// <returns></returns>
        public static byte[] ConvertFromBCD(byte[] b)
        {
            if (b == null || b.Length == 0)
            {
                return null;
            }
            int length = b.Length;
            int size = 0;
            byte value = 0;
            byte[] digits = new byte[length * 2];

            for (; size < length; size++)
            {
                value = (byte)((b[size] >> 4) & 0x0F);
                if (value == 0x0F)
                {
                    break;
                }
                digits[2 * size] = (byte)(value + 0x30);
                value = (byte)(b[size] & 0x0F);
                if (value == 0x0F)
                {
                    break;
                }
                digits[2 * size + 1] = (byte)(value + 0x30);
            }

            return digits;
        }


        /// <summary>
        /// 得到能够visable的paramList
        /// </summary>
        /// <param name="paramBases"></param>
        /// <returns></returns>
        public static List<ParamBase> GetUsableParamList(List<ParamBase> paramBases)
        {
            return paramBases.FindAll(x => x.Visiable);
        }

        /// <summary>
        /// 得到在limit范围,且没有被使用过的最小值 
        /// </summary>
        /// <param name="datas"></param>
        /// <param name="index"></param>
        /// <param name="count"></param>
        /// <returns></returns>
        public static int GetAnyValidValue(ParamBase param, List<string> existValues, int index, int count)
        {
            if (existValues == null || count == 0)
            {
                return index;
            }
            if (param.CollectionRange == null && param.IncreaseRangeDatas == null)
            {
                return index;
            }
            List<int> usedValues = new List<int>();
            // Every entry of existValues must be numeric, since Convert.ToInt32 throws
            // FormatException otherwise.
            existValues.ForEach(x => usedValues.Add(Convert.ToInt32(x)));
            if (param.IsRamValueInRange(index.ToString()))
            {
                //如果在ram limit 范围内
                if (!usedValues.Contains(index))
                {
                    //并且没有被使用过
                    return index;
                }
            }
            List<int> minRams = new List<int>();
            if (param.CollectionRange != null && param.CollectionRange.Values.Any())
            {
                param.CollectionRange.Values.ToList().ForEach(x => minRams.Add(Convert.ToInt32(x.Key)));
            }
            if (param.IncreaseRangeDatas != null && param.IncreaseRangeDatas.Ranges != null && param.IncreaseRangeDatas.Ranges.Any())
            {
                param.IncreaseRangeDatas.Ranges.ToList().ForEach(x => minRams.Add(Convert.ToInt32(x.RamData.Min.GetValue())));
            }
            // Example: keys 0 and 10 plus a range minimum of 20 give 10 for index 5; for index 25
            // none qualifies and FirstOrDefault gives 0.
            minRams.Sort((m, n) => m.CompareTo(n));
            return minRams.FirstOrDefault(x => x >= index);
        }

        /// <summary>
        /// 得到param的范围的描述文本。  如果包含默认数据 则不包括
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        public static string GetParamValueRangeDescription(ParamBase param)
        {
            StringBuilder uiValue = new StringBuilder();
            if (param.CustomRanges != null && param.CustomRanges.Count > 0)
            {
                param.CustomRanges.ForEach(x => uiValue.Append(x + "\r\n"));
                // TrimEnd drops the line break added after the last custom range.
                return uiValue.ToString().TrimEnd();
            }
            if (param.UiType == ParamUiType.UiStringRangesType
              || param.UiType == ParamUiType.UiStringType || param.UiType == ParamUiType.UiCheckBoxType
              || param.UiType == ParamUiType.UiSpecialValidateType)
            {
                //公用 错误 只检验是不是空和长度
                return uiValue.ToString();
            }
            if (param.DialRuleType == DialRuleType.CPSX)
            {
                StringBuilder range = new StringBuilder();
                if (param.CollectionRange != null && param.CollectionRange.Values.Any() && param.IsShowPointValueRange)
                {
                    param.CollectionRange.Values.ToList().ForEach(x => range.Append(x.Value + "\r\n"));
                }

                if (param.IncreaseRangeDatas != null)
                {
                    var ranges = param.IncreaseRangeDatas.GetUIRanges();
                    if (ranges != null && ranges.Any())
                    {
                        ranges.ForEach(x =>
                                           {
                                               // Signed ranges are printed Max first and unsigned
                                               // ones Min first, each followed by a line break that
                                               // the final TrimEnd removes from the last entry.
                                               if (x.IsSigned)
                                               {
                                                   range.Append(x.Max.Value + " ~ " + x.Min.Value + "\r\n");
                                               }
                                               else
                                               {
                                                   range.Append(x.Min.Value + " ~ " + x.Max.Value + "\r\n");
                                               }
                                           });
                    }
                }
                uiValue.Append(range.ToString().TrimEnd());
            }
            else if (param.DialRuleType == DialRuleType.P3Dial)
            {
                // Private and Alter IDs share one fixed span and Group has its own. PSTN and PABX
                // show a span of up to twenty digits when IsCustomizedPhoneDial is set, and
                // localized guidance text otherwise; any other DialIdType leaves the text empty.
                if (param.DialIdType == DialIdType.Private || param.DialIdType == DialIdType.Alter)
                {
                    uiValue.Append(@"32820200 - 80689549");
                }
                else if (param.DialIdType == DialIdType.Group)
                {
                    uiValue.Append(@"32820900 - 80699999");
                }
                else if (param.DialIdType == DialIdType.PSTN)
                {
                    if(param.IsCustomizedPhoneDial)
                    {
                        uiValue.Append(@"0-99999999999999999999");
                    }
                    else
                    {
                        uiValue.Append(LanguagePackage.FindKey("P3orZJ_PSTN_PhoneNumberInputDiscription"));
                    }                  
                }
                else if (param.DialIdType == DialIdType.PABX)
                {
                    if(param.IsCustomizedPhoneDial)
                    {
                        uiValue.Append(@"0-99999999999999999999");
                    }
                    else
                    {
                        uiValue.Append(LanguagePackage.FindKey("P3orZJ_PABX_PhoneNumberInputDiscription"));
                    }
                    
                }
            }
            else if (param.DialRuleType == DialRuleType.ZJDial)
            {
                // Same layout as P3Dial but with different fixed spans for Private/Alter and
                // Group; the PSTN and PABX guidance keys are shared with P3Dial.
                if (param.DialIdType == DialIdType.Private || param.DialIdType == DialIdType.Alter)
                {
                    uiValue.Append(@"32800001 - 80632767");
                }
                else if (param.DialIdType == DialIdType.Group)
                {
                    uiValue.Append(@"32890000 - 80699999");
                }
                else if (param.DialIdType == DialIdType.PSTN)
                {
                    if (param.IsCustomizedPhoneDial)
                    {
                        uiValue.Append(@"0-99999999999999999999");
                    }
                    else
                    {
                        uiValue.Append(LanguagePackage.FindKey("P3orZJ_PSTN_PhoneNumberInputDiscription"));
                    }          
                }
                else if (param.DialIdType == DialIdType.PABX)
                {
                    if(param.IsCustomizedPhoneDial)
                    {
                        uiValue.Append(@"0-99999999999999999999");
                    }
                    else
                    {
                        uiValue.Append(LanguagePackage.FindKey("P3orZJ_PABX_PhoneNumberInputDiscription"));
                    }
                }
            }
            else if (param.DialRuleType == DialRuleType.Flat)
            {
                // Flat only distinguishes PSTN and PABX; every other DialIdType gets the
                // seven-digit span.
                if (param.DialIdType == DialIdType.PSTN)
                {
                    if (param.IsCustomizedPhoneDial)
                    {
                        uiValue.Append(@"0-99999999999999999999");
                    }
                    else
                    {
                        uiValue.Append(LanguagePackage.FindKey("Flat_PSTN_PhoneNumberInputDiscription"));
                    }
                }
                else if (param.DialIdType == DialIdType.PABX)
                {
                    if (param.IsCustomizedPhoneDial)
                    {
                        uiValue.Append(@"0-99999999999999999999");
                    }
                    else
                    {
                        uiValue.Append(LanguagePackage.FindKey("Flat_PABX_PhoneNumberInputDiscription"));
                    }
                }
                else
                {
                    uiValue.Append(@"0000000 - 9999999");
                }
            }
            return uiValue.ToString();
        }

        /// <summary>
        /// Chooses the initial UI text from the rule type and DialIdType. For CPSX, password, user
        /// date-timer, date-range and regex-star types take DefaultValue as is, OneTouchCallId is
        /// fixed at "1", and every other type converts DefaultValue through GetUnChenkUIValue.
        /// P3Dial, ZJDial and Flat return fixed literals, with any DialIdType not listed falling to
        /// the last branch; other rule types give an empty string.
        /// </summary>
        public static string GetDefaultUiValueByRamValue(ParamBase param)
        {
            StringBuilder uiValue = new StringBuilder();
            if (param.DialRuleType == DialRuleType.CPSX)
            {
                if (param.UiType == ParamUiType.PasswordType || param.UiType == ParamUiType.UiUserDateTimerType
                    || param.UiType == ParamUiType.UiDateRangerType || param.UiType == ParamUiType.UiRegexStarType)
                {
                    uiValue.Append(param.DefaultValue);
                }
                else if (param.UiType == ParamUiType.OneTouchCallId)
                {
                    uiValue.Append("1");
                }
                else
                {
                    uiValue.Append(param.GetUnChenkUIValue(param.DefaultValue));
                }
            }
            else if (param.DialRuleType == DialRuleType.P3Dial)
            {
                if (param.DialIdType == DialIdType.Group)
                {
                    uiValue.Append("32820900");
                }
                else if (param.DialIdType == DialIdType.PSTN)
                {
                    uiValue.Append("010001");
                }
                else if (param.DialIdType == DialIdType.PABX)
                {
                    uiValue.Append("020001");
                }
                else
                {
                    uiValue.Append("32820200");
                }
            }
            else if (param.DialRuleType == DialRuleType.ZJDial)
            {
                if (param.DialIdType == DialIdType.Group)
                {
                    uiValue.Append("32895001");
                }
                else if (param.DialIdType == DialIdType.PSTN)
                {
                    uiValue.Append("010001");
                }
                else if (param.DialIdType == DialIdType.PABX)
                {
                    uiValue.Append("020001");
                }
                else
                {
                    uiValue.Append("32800001");
                }
            }
            else if (param.DialRuleType == DialRuleType.Flat)
            {
                if (param.DialIdType == DialIdType.PSTN)
                {
                    uiValue.Append("9001");
                }
                else if (param.DialIdType == DialIdType.PABX)
                {
                    uiValue.Append("8001");
                }
                else
                {
                    uiValue.Append("0000001");
                }
            }

            return uiValue.ToString();
        }


        /// <summary>
        /// Renders a RAM value as dial-ID text with the dialer for the parameter's rule type; a
        /// missing dialer, or a negative result from the dialer, gives an empty string.
        /// </summary>
        public static string GetP3ParamUiValue(ParamBase param, string ramValue)
        {
            string uiValue = string.Empty;
            //判断dialtype是不是对应数字的dialtype
            DialBase dialer = DialBaseHelper.GetDialBase(param.DialRuleType);
            if (dialer == null)
            {
                return uiValue;
            }
            int result = 0;
            if (dialer is MPT1343Dial)
            {
                bool isMPT1343NotIdRule = false;
                // Only parameter Id 2978 sets the isMPT1343NotIdRule flag that is passed to the
                // MPT1343 calculation.
                if (param.Id == 2978)
                {
                    isMPT1343NotIdRule = true;
                }
                result = dialer.CalcDialId_MPT1343(ramValue, param.DialIdType, ref uiValue, param.UiAttachInformation, param.MPT1343GetUserIdByAirID_Func, isMPT1343NotIdRule);
            }
            else if (dialer is CPSXDial)
            {
                List<CPSXSchedule> schedules=null;
                // Schedules are fetched only when the GetCPSXSchedules delegate is set; otherwise
                // null is passed on.
                if (param.GetCPSXSchedules!=null)
                {
                    schedules = param.GetCPSXSchedules();
                }
                result = dialer.CalcDialId_CPSX(ramValue, param.DialIdType, ref uiValue, schedules);
            }
            else
            {
                // Every other dialer gets the trunk flag, which may query the database the first
                // time this Id is seen.
                result = dialer.CalcDialId(ramValue, param.DialIdType, ParamIsTrunkParam(param.Id), ref uiValue);
            }
            if (result >= 0)
            {
                return uiValue;
            }
            return string.Empty;
        }

        /// <summary>
        /// Splits parameters by runtime type into three new lists, keeping input order; a null
        /// input yields three empty lists, not nulls.
        /// </summary>
        public static void ClassifyParams(IList<ParamBase> @params, out List<ParamBase> basics, out List<TableParam> tables, out List<Table2dParam> table2Ds)
        {
            basics = new List<ParamBase>();
            tables = new List<TableParam>();
            table2Ds = new List<Table2dParam>();
            if (@params == null)
            {
                return;
            }

            foreach (var param in @params)
            {
                // Table2dParam is tested first, so that if it is also a TableParam it goes only to
                // table2Ds.
                if (param is Table2dParam)
                {
                    table2Ds.Add((Table2dParam)param);
                }
                else if (param is TableParam)
                {
                    tables.Add((TableParam)param);
                }
                else
                {
                    basics.Add(param);
                }
            }
        }

        /// <summary>
        /// The answer for each id is cached in one of two sets for the life of the process, so the
        /// database is queried once per id. The lookup text is split on '|' into UI folder and
        /// folder. The result is true only for IXSANIX_QEU or DMR_PDT with "Trunking", matched
        /// case-sensitively.
        /// </summary>
        public static bool ParamIsTrunkParam(int paramID)
        {
            if (_trunkParamIDs.Contains(paramID))
            { 
                return true;
            }

            if (_noTrunkParamIDs.Contains(paramID))
            {
                return false;
            }
            
            // CpsGetBlockFoldersByParam must return a string here; text with no '|' yields one
            // part and is cached as not trunk, and parts after the second are ignored.
            string[] foldernames = DBDataService.GetDataService().CpsGetBlockFoldersByParam(paramID).Split('|');
            if (foldernames.Length < 2)
            {
                _noTrunkParamIDs.Add(paramID);
                return false;    
            }
           
            string UIfoldername = foldernames[0];
            string folderName = foldernames[1];

            //判断当前的参数是否在trunk参数块中
            if (UIfoldername.Equals("IXSANIX_QEU") || UIfoldername.Equals("DMR_PDT"))
            {
                if (folderName.Equals("Trunking"))
                {
                    _trunkParamIDs.Add(paramID);
                    return true;
                }
            }
            _noTrunkParamIDs.Add(paramID);
            return false;
        }


        /// <summary>
        ///用来包含此系统下所有的是选择类型的数据
        /// </summary>
        private static void LoadCheckBoxStrings()
        {
            if (_languageType == LanguagePackage.CurrentLanguageType)
            {
                return;
            }

            _checkBoxEnableStrings.Clear();
            _checkBoxDisableStrings.Clear();

            checkBoxEnableStrings.ForEach(x =>
            {
                if (!_checkBoxEnableStrings.Contains(x))
                {
                    _checkBoxEnableStrings.Add(x);
                }
            });

            checkBoxDisableStrings.ForEach(x =>
            {
                if (!_checkBoxDisableStrings.Contains(x))
                { 
                        _checkBoxDisableStrings.Add(x);
                }

            });
            string word = LanguagePackage.FindKey("Open");
            if (!string.IsNullOrEmpty(word))
            {
                if (!_checkBoxEnableStrings.Contains(word))
                {
                    _checkBoxEnableStrings.Add(word);
                }
            }
            word = LanguagePackage.FindKey("Enable");
            if (!string.IsNullOrEmpty(word))
            {
                if (!_checkBoxEnableStrings.Contains(word))
                {
                    _checkBoxEnableStrings.Add(word);
                }
            }
            word = LanguagePackage.FindKey("On");
            if (!string.IsNullOrEmpty(word))
            {
                if (!_checkBoxEnableStrings.Contains(word))
                {
                    _checkBoxEnableStrings.Add(word);
                }
            }


            word = LanguagePackage.FindKey("Close");
            if (!string.IsNullOrEmpty(word))
            {
                if (!_checkBoxDisableStrings.Contains(word))
                {
                    _checkBoxDisableStrings.Add(word);
                }
            }
            word = LanguagePackage.FindKey("Disable");
            if (!string.IsNullOrEmpty(word))
            {
                if (!_checkBoxDisableStrings.Contains(word))
                {
                    _checkBoxDisableStrings.Add(word);
                }
            }
            word = LanguagePackage.FindKey("Off");
            if (!string.IsNullOrEmpty(word))
            {
                if (!_checkBoxDisableStrings.Contains(word))
                {
                    _checkBoxDisableStrings.Add(word);
                }
            }

            _languageType = LanguagePackage.CurrentLanguageType;
        }


        /// <summary>
        /// Per-Id answers of ParamIsTrunkParam, filled on first lookup and never cleared.
        /// </summary>
        static SortedSet<int> _trunkParamIDs = new SortedSet<int>();
        static SortedSet<int> _noTrunkParamIDs = new SortedSet<int>();

    }
}
