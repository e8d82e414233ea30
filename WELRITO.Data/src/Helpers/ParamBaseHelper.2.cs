/*
 * Static helpers used when showing and editing parameters. IsCheckBoxType checks a two-item value
 * list against localized on/off words; these are cached per language by LoadCheckBoxStrings, which
 * it calls first. Other helpers turn a uint into a dotted IP string and back, and pack or unpack
 * ASCII digits as BCD. The range-description and default-value builders depend on the dial rule
 * and dial id type, and GetP3ParamUiValue decodes a raw value through the dial implementation for
 * the rule. ParamIsTrunkParam caches its database lookups in two static id sets that last for the
 * whole process and are shared by all callers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using WELRITO.Data.BusinessData;
using WELRITO.Data.DialService;
using DotNet.Language;

namespace WELRITO.Data.Helpers
{
    public class ParamBaseHelper
    {
        /// <summary>
        /// Language the checkbox word sets were last filled for; starting at null makes the first
        /// LoadCheckBoxStrings call fill them.
        /// </summary>
        private static string _languageType = null;
        /// <summary>
        /// Localized "enable" words; together with the disable set, they are rebuilt whenever the
        /// language changes.
        /// </summary>
        private static readonly SortedSet<string> _checkBoxEnableStrings = new SortedSet<string>();
        private static readonly SortedSet<string> _checkBoxDisableStrings = new SortedSet<string>();

        /// <summary>
        /// Ids already resolved as trunk and as non-trunk parameters, so each id hits the data
        /// service at most once.
        /// </summary>
        private static SortedSet<int> _trunkParamIDs = new SortedSet<int>();
        private static SortedSet<int> _noTrunkParamIDs = new SortedSet<int>();

        /// <summary>
        /// A parameter counts as a checkbox only when its collection range shows exactly two UI
        /// strings, one from the enable words and one from the disable words, in either order. For
        /// example, the localized texts for "Enable" and "Disable" qualify, but two enable words do
        /// not.
        /// </summary>
        public static bool IsCheckBoxType(ParamBase param)
        {
            if (param.CollectionRange == null)
            {
                return false;
            }

            // Refreshes the word sets first, so the check uses the current UI language.
            LoadCheckBoxStrings();
            List<string> uiStrs = param.CollectionRange.GetUIDatas();

            if (uiStrs.Count != 2)
            {
                return false;
            }

            if ((_checkBoxEnableStrings.Contains(uiStrs[0])
                && _checkBoxDisableStrings.Contains(uiStrs[1]))
                ||
                (_checkBoxEnableStrings.Contains(uiStrs[1])
                && _checkBoxDisableStrings.Contains(uiStrs[0])))
            {
                return true;
            }

            return false;
        }

        public static string GetIPFormatValue(uint ipValue) 
        {
            uint part1 = ipValue & 0x000000ff;
            uint part2 = (ipValue & 0x0000ff00) >> 8;
            uint part3 = (ipValue & 0x00ff0000) >> 16;
            uint part4 = ipValue >> 24;
            return part1 + "."
                + part2 + "."
                + part3 + "."
                + part4;
        }
        public static uint GetIPNumberValue(string ipFormatValue) 
        {
           
            // Needs exactly four dot-separated parts. Each must parse as a byte (0 to 255); a
            // fifth part, an empty part or a value such as 256 leads to the same exception.
            string[] parts = ipFormatValue.Split(new char[] { '.' });
            if (4 != parts.Length)
            {
                throw new Exception("IP format wrong!");
            }
            byte part4 = 0, part3 = 0, part2 = 0, part1 = 0;
            // Parts are parsed from last to first. If one fails, the same error as for a wrong
            // part count is raised.
            try
            {
                part4 = byte.Parse(parts[3]);
                part3 = byte.Parse(parts[2]);
                part2 = byte.Parse(parts[1]);
                part1 = byte.Parse(parts[0]);
            }
            catch
            {
                throw new Exception("IP format wrong!");
            }

            return ((uint)part4 << 24) +
                   ((uint)part3 << 16) +
                   ((uint)part2 << 8) +
                   (uint)part1;
        }


        /// <summary>
        /// Packs ASCII digit bytes two per byte, first digit in the high nibble. The output always
        /// has Length / 2 + 1 bytes, because a terminator nibble or byte is always added.
        /// </summary>
        public static byte[] Convert2BCD(byte[] b)
        {
            if (b == null)
            {
                return null;
            }
            // For "123" (0x31 0x32 0x33) this gives 2 bytes; for "12" it also gives 2 bytes.
            int len = b.Length / 2 + 1;
            byte[] bc = new byte[len];
            byte tmp = 0;
            byte tmp2 = 0;
            int i = 0;
            // Subtracting 0x30 turns an ASCII digit into its value: '1' and '2' pack to 0x12.
            for (; i < b.Length / 2; i++)
            {
                tmp = b[2 * i];
                tmp2 = b[2 * i + 1];
                bc[i] = (byte)((((byte)(tmp - 0x30)) << 4) | ((byte)(tmp2 - 0x30)));
            }
            // An odd count puts the last digit in a high nibble with 0xF below it ("123" becomes
            // 0x12 0x3F). An even count adds a whole 0xF0 byte ("12" becomes 0x12 0xF0; an empty
            // array becomes 0xF0).
            if (b.Length % 2 != 0)
            {
                tmp = b[2 * i];
                bc[i] = (byte)((((byte)(tmp - 0x30)) << 4) | 0x0f);
            }
            else
            {
                bc[i] = 0xf0;
            }
            return bc;
        }

        /// <summary>
        /// Reverses Convert2BCD: each nibble becomes an ASCII digit, high nibble first, until the
        /// first 0xF nibble.
        /// </summary>
        public static byte[] ConvertFromBCD(byte[] b)
        {
            // Null or empty input gives null, not an empty array.
            if (b == null || b.Length == 0)
            {
                return null;
            }

            int len = b.Length;

            int i = 0;
            byte tmp = 0x0;
            // The array is always twice the input length; slots after the terminator stay 0. For
            // example, 0x12 0x3F gives 0x31 0x32 0x33 0x00.
            byte[] ascii = new byte[len * 2];
            for (i = 0; i < len; i++)
            {
                tmp = (byte)((b[i] >> 4) & 0x0f);
                // A 0xF nibble in either half ends decoding at once, so digits after it are
                // ignored.
                if (tmp == 0x0f)
                {
                    break;
                }
                ascii[2 * i] = (byte)(tmp + 0x30);

                tmp = (byte)(b[i] & 0x0f);
                if (tmp == 0x0f)
                {
                    break;
                }
                ascii[2 * i + 1] = (byte)(tmp + 0x30);
            }
            return ascii;
        }

        /// <summary>
        /// Returns a new list of only the parameters whose Visiable flag is set; the input list is
        /// not changed.
        /// </summary>
        public static List<ParamBase> GetUsableParamList(List<ParamBase> paramBases)
        {
            return paramBases.FindAll(x => x.Visiable);
        }

        /// <summary>
        /// Returns index if it is inside the parameter's range and not among existValues. Otherwise
        /// it returns the smallest range start that is at least index, taken from the collection
        /// keys and the minimums of the increase ranges.
        /// </summary>
        public static int GetAnyValidValue(ParamBase param, List<string> existValues, int index, int count)
        {
            // With nothing to compare against, or with count zero, index is accepted as is.
            if (existValues == null || count == 0)
            {
                return index;
            }

            // A parameter without a collection range or increase ranges has nothing to choose
            // from, so index is returned.
            if (param.CollectionRange == null && param.IncreaseRangeDatas == null)
            {
                return index;
            }

            //判断不在范围内的值
            List<int> usedValues = new List<int>();
            // Every existing value must be convertible to int; Convert.ToInt32 throws on text that
            // is not a number.
            existValues.ForEach(x => usedValues.Add(Convert.ToInt32(x)));
            if (param.IsRamValueInRange(index.ToString()) && !usedValues.Contains(index))
            {
                return index;
            }
          
           
            List<int> minRams = new List<int>();
            if (param.CollectionRange != null && param.CollectionRange.Values.Any())
            {
                param.CollectionRange.Values.ToList().ForEach(x =>
                {
                    minRams.Add(Convert.ToInt32(x.Key));
                });
            }
            if (param.IncreaseRangeDatas != null 
                && param.IncreaseRangeDatas.Ranges != null 
                && param.IncreaseRangeDatas.Ranges.Any())
            {
                param.IncreaseRangeDatas.Ranges.ToList().ForEach(x =>
                {
                    minRams.Add(Convert.ToInt32(x.RamData.Min.GetValue()));
                });
            }

            minRams.Sort((m, n) => m.CompareTo(n));
            // The candidates are not checked against usedValues. If no candidate is at least
            // index, FirstOrDefault gives 0. For example, starts {1, 10, 20} and index 12 give 20;
            // with index 25 they give 0.
            return minRams.FirstOrDefault(x => x >= index);
        }

        /// <summary>
        /// Builds the range text shown for a parameter, one range per line joined by "\r\n". Custom
        /// ranges come first, then the UI type, then the dial rule. For dial rules the text comes
        /// from fixed literals or localized keys; any combination not listed gives an empty string.
        /// </summary>
        public static string GetParamValueRangeDescription(ParamBase param)
        {
            StringBuilder uiValue = new StringBuilder();
            // Custom ranges override everything else; TrimEnd removes the line break after the
            // last one.
            if (param.CustomRanges != null && param.CustomRanges.Count > 0)
            {
                param.CustomRanges.ForEach(x => uiValue.Append(x + "\r\n"));
                return uiValue.ToString().TrimEnd();
            }
            else if (param.UiType == ParamUiType.UiStringRangesType || param.UiType == ParamUiType.UiStringType || param.UiType == ParamUiType.UiCheckBoxType || param.UiType == ParamUiType.UiSpecialValidateType)
            {
                // These text, checkbox and special-validation types have no numeric range, so the
                // builder is still empty here.
                return uiValue.ToString();
            }
            else
            {
                // Without a dial rule, the lines list the collection's display values (only when
                // IsShowPointValueRange is set) followed by each increase range as "min - max".
                if (param.DialRuleType == DialRuleType.None)
                {
                    //描述各区间
                    StringBuilder range = new StringBuilder();
                    if (param.CollectionRange != null && param.CollectionRange.Values.Any() && param.IsShowPointValueRange)
                    {
                        List<KeyValuePair<string, string>> cr = param.CollectionRange.Values.ToList();
                        cr.ForEach(x => range.Append(x.Value + "\r\n"));
                    }
                    if (param.IncreaseRangeDatas != null)
                    {
                        List<IncreaseRangeBase> ires = param.IncreaseRangeDatas.GetUIRanges();

                        if (ires != null && ires.Any())
                        {
                            ires.ForEach(x =>
                            {
                                // For signed ranges Max is written before Min; unsigned ranges are
                                // written Min first.
                                if (x.IsSigned)
                                {
                                    range.Append(x.Max.Value + " - " + x.Min.Value + "\r\n");
                                }
                                else
                                {
                                    range.Append(x.Min.Value + " - " + x.Max.Value + "\r\n");
                                }
                            });
                        }
                    }
                    uiValue.Append(range.ToString().TrimEnd());
                }
                else if (param.DialRuleType == DialRuleType.P3Dial)
                {
                    // For P3Dial, person and alter ids share one fixed range and group ids have
                    // another. PSTN and PABX show a wide numeric range when IsCustomizedPhoneDial
                    // is set, and a localized hint otherwise. ZJDial below follows the same
                    // pattern with its own group and person ranges.
                    if (param.DialIdType == DialIdType.Person || param.DialIdType == DialIdType.Alter)
                    {
                        uiValue.Append("32820200 - 80689549");
                    }
                    else if (param.DialIdType == DialIdType.Group)
                    {
                        uiValue.Append("32820900 - 80699999");
                    }
                    else if (param.DialIdType == DialIdType.PSTN)
                    {
                        if (param.IsCustomizedPhoneDial)
                        {
                            uiValue.Append("0-99999999999999999999");
                        }
                        else
                        {
                            uiValue.Append(LanguagePackage.FindKey("P3orZJ_PSTN_PhoneNumberInputDiscription"));
                        }
                    }
                    else if (param.DialIdType == DialIdType.PABX)
                    {
                        if (param.IsCustomizedPhoneDial)
                        {
                            uiValue.Append("0-99999999999999999999");
                        }
                        else
                        {
                            uiValue.Append(LanguagePackage.FindKey("P3orZJ_PABX_PhoneNumberInputDiscription"));
                        }
                    }
                }
                else if (param.DialRuleType == DialRuleType.ZJDial)
                {
                    if (param.DialIdType == DialIdType.Person || param.DialIdType == DialIdType.Alter)
                    {
                        uiValue.Append("32800001 - 80632767");
                    }
                    else if (param.DialIdType == DialIdType.Group)
                    {
                        uiValue.Append("32890000 - 80699999");
                    }
                    else if (param.DialIdType == DialIdType.PSTN)
                    {
                        if (param.IsCustomizedPhoneDial)
                        {
                            uiValue.Append("0-99999999999999999999");
                        }
                        else
                        {
                            uiValue.Append(LanguagePackage.FindKey("P3orZJ_PSTN_PhoneNumberInputDiscription"));
                        }
                    }
                    else if (param.DialIdType == DialIdType.PABX)
                    {
                        if (param.IsCustomizedPhoneDial)
                        {
                            uiValue.Append("0-99999999999999999999");
                        }
                        else
                        {
                            uiValue.Append(LanguagePackage.FindKey("P3orZJ_PABX_PhoneNumberInputDiscription"));
                        }
                    }
                }
                else if (param.DialRuleType == DialRuleType.Flat)
                {
                    // Flat dialing has no person or group ranges: PSTN and PABX follow the same
                    // customized-or-hint pattern with Flat keys, and every other id type gets one
                    // fixed range.
                    if (param.DialIdType == DialIdType.PSTN)
                    {
                        if (param.IsCustomizedPhoneDial)
                        {
                            uiValue.Append("0-99999999999999999999");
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
                            uiValue.Append("0-99999999999999999999");
                        }
                        else
                        {
                            uiValue.Append(LanguagePackage.FindKey("Flat_PABX_PhoneNumberInputDiscription"));
                        }
                    }
                    else
                    {
                        uiValue.Append("0000000 - 9999999");
                    }
                }
            }
            return uiValue.ToString();
        }

        #region Gets
        /// <summary>
        /// Builds the default display value for a parameter. Without a dial rule it is derived from
        /// DefaultValue; with a dial rule it is a fixed literal chosen by the id type. Any other
        /// dial rule gives an empty string.
        /// </summary>
        public static string GetDefaultUiValueByRamValue(ParamBase param)
        {

            StringBuilder uiValue = new StringBuilder();
            if (param.DialRuleType == DialRuleType.None)
            {
                // For these UI types DefaultValue is shown exactly as stored.
                if (param.UiType == ParamUiType.PasswordType ||
                    param.UiType == ParamUiType.UiUserDateTimerType ||
                    param.UiType == ParamUiType.UiDateRangerType ||
                    param.UiType == ParamUiType.UiRegexStarType)
                {
                    uiValue.Append(param.DefaultValue);
                }
                else if (param.UiType == ParamUiType.OneTouchCallId)
                {
                    // One-touch call ids always default to "1", whatever DefaultValue holds.
                    uiValue.Append("1");
                }
                else
                {
                    // All other types convert the stored default through GetUnChenkUIValue.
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
                    // The fallback branch covers person, alter and any id type not tested above;
                    // ZJDial and Flat have the same fallback shape.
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
        #endregion

        /// <summary>
        /// Turns a raw value into dial-id display text, using the dial implementation that
        /// DialBaseHelper returns for the parameter's rule. Each implementation has its own
        /// calculation call and extra inputs. Only a non-negative result is trusted; otherwise an
        /// empty string is returned.
        /// </summary>
        public static string GetP3ParamUiValue(ParamBase param, string ramValue)
        {
            string uiValue = string.Empty;
            DialBase dialBase = DialBaseHelper.GetDialBase(param.DialRuleType);
            // No implementation for this rule means no display text.
            if (dialBase == null)
            {
                return uiValue;
            }
            int calcResult = 0;
            if (dialBase is MPT1343Dial)
            {
                bool isSms = false;
                // The SMS flag is set only for this one parameter id.
                if (param.Id == 2978)
                {
                    isSms = true;
                }
                calcResult = dialBase.CalcDialId_MPT1343(ramValue, param.DialIdType, out uiValue, param.UiAttachInformation, param.MPT1343GetUserIdByAirID_Func,isSms);
            }
            else if (dialBase is CPSXDial)
            {
                List<CPSXSchedule> cpsxSchedules = null;
                // Schedules are fetched through the parameter's delegate when one is set;
                // otherwise null is passed on.
                if (param.GetCPSXSchedules != null)
                {
                    cpsxSchedules = param.GetCPSXSchedules();
                }
                calcResult = dialBase.CalcDialId_CPSX(ramValue, param.DialIdType, out uiValue, cpsxSchedules);
            }
            else
            {
                // The generic path also needs to know whether the parameter is a trunk one, which
                // may cost a data-service lookup the first time for this id.
                calcResult = dialBase.CalcDialId(ramValue, param.DialIdType, ParamIsTrunkParam(param.Id), out uiValue);
            }

            // A negative result discards whatever uiValue the calculation wrote.
            if (calcResult >= 0)
            {
                return uiValue;
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Splits parameters into plain, table and 2D-table lists, keeping input order within each
        /// list. All three out lists are created before any check, so callers get empty lists,
        /// never null, even for null input.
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
                // Table2dParam is tested first, so a param matching both type tests lands only in
                // table2Ds. Null entries match neither test and end up in basics.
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
        /// Decides whether a parameter belongs to a trunking block by asking the data service for
        /// its "file|block" folder names. The answer is cached forever in one of the two static
        /// sets.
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
            // Reached only for ids not yet cached; this is the single data-service call per id.
            string blockNames = DBService.Services.DBDataService.GetDataService().CpsGetBlockFoldersByParam(paramID);
            var blockNameArray = blockNames.Split(new char[]{'|'});
            // A reply with fewer than two '|'-separated parts is cached as non-trunk.
            if (blockNameArray.Length < 2)
            {
                _noTrunkParamIDs.Add(paramID);
                return false;
            }
            var fileName = blockNameArray[0];
            var blockName = blockNameArray[1];
            // True only for the two listed file names combined with a block named "Trunking". For
            // example, "DMR_PDT|Trunking" is true and "DMR_PDT|Basic" is false; extra parts after
            // the second are ignored.
            if ((fileName.Equals("IXSANIX_QEU") || fileName.Equals("DMR_PDT")) && blockName.Equals("Trunking"))
            {
                _trunkParamIDs.Add(paramID);
                return true;
            }
            else
            {
                _noTrunkParamIDs.Add(paramID);
                return false;
            }
        }

        /// <summary>
        /// Fills the enable and disable word sets from the language package and skips the work when
        /// the language has not changed since the last fill.
        /// </summary>
        private static void LoadCheckBoxStrings()
        {
            if (_languageType == LanguagePackage.CurrentLanguageType)
            {
                return;
            }

            // Both sets are cleared so words from the previous language cannot still match.
            _checkBoxEnableStrings.Clear();
            _checkBoxDisableStrings.Clear();

            // Keys that give null or empty text are skipped, so a language lacking a word simply
            // has fewer matches.
            string str = LanguagePackage.FindKey("Open");
            if (!string.IsNullOrEmpty(str) && !_checkBoxEnableStrings.Contains(str))
            {
                _checkBoxEnableStrings.Add(str);
            }
            str = LanguagePackage.FindKey("Enable");
            if (!string.IsNullOrEmpty(str) && !_checkBoxEnableStrings.Contains(str))
            {
                _checkBoxEnableStrings.Add(str);
            }
            str = LanguagePackage.FindKey("On");
            if (!string.IsNullOrEmpty(str) && !_checkBoxEnableStrings.Contains(str))
            {
                _checkBoxEnableStrings.Add(str);
            }

            str = LanguagePackage.FindKey("Close");
            if (!string.IsNullOrEmpty(str) && !_checkBoxDisableStrings.Contains(str))
            {
                _checkBoxDisableStrings.Add(str);
            }
            str = LanguagePackage.FindKey("Disable");
            if (!string.IsNullOrEmpty(str) && !_checkBoxDisableStrings.Contains(str))
            {
                _checkBoxDisableStrings.Add(str);
            }
            str = LanguagePackage.FindKey("Off");
            if (!string.IsNullOrEmpty(str) && !_checkBoxDisableStrings.Contains(str))
            {
                _checkBoxDisableStrings.Add(str);
            }

            // Recorded last, so the early return above triggers only after both sets have been
            // refilled.
            _languageType = LanguagePackage.CurrentLanguageType;
        }
    }
}
