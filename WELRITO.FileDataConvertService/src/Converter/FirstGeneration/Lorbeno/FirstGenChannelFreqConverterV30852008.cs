/*
 * Rewrites each row of the fixed and scan channel frequency tables in place. Each frequency is
 * split into a band (its hundreds), a channel count of 0.025 steps and an offset code, and the
 * network value is trimmed. ConvertFileData picks the Chinese or English table names from the
 * file's language and passes every row to Deal with the matching column-name lists. Deal finds
 * parameters by column position through GetParamInformation, which tries the first name list and
 * then the alternate one, and it uses GetOffset to test the four offset codes.
 */
using System.Collections.Generic;
using System.Linq;
using WELRITO.BusinessData;
using WELRITO.Data.BusinessData;
using WELRITO.FileDataDefine;

namespace WELRITO.FileDataConvertService.Converter.FirstGeneration.Lorbeno
{
    public class FirstGenChannelFreqConverterV30852008 : FileDataConvertBase
    {
        #region Fields

        /// <summary>
        /// Table names are matched exactly against TablesData names; the Cn pair is used for
        /// Chinese files and the En pair for every other language.
        /// </summary>
        private string _dranonoFixChannelFreqTableCn = "固定频率列表";
        private string _dranonoFixChannelFreqTableEn = "Fixed Channel List";
        private string _dranonoScanChannelFreqTableCn = "扫描频率列表";
        private string _dranonoScanChannelFreqTableEn = "Scan Channel List";

        #endregion

        #region Constructors

        public FirstGenChannelFreqConverterV30852008()
        {
            GenerationType = FileGenerationType.FirstGeneration;
            DataType = FileDataType.Definition;
            // Among its other checks, the server selects this converter only for first-generation
            // definition files whose version is not below this start version.
            StartVersion = "V3.08.52.008";
        }

        #endregion

        #region Methods

        public override bool ConvertFileData(FileData fileData, FileBusinessData businessData, TemplateBase template)
        {
            if (fileData == null || businessData == null)
            {
                return false;
            }

            // Deal reads columns by position (0 frequency, 3 channel, 4 band, 5 offset, 6
            // network), so every list must keep that order. The V35 lists hold alternate English
            // names at the same positions, differing at 3 and 4, and also at 7 in the scan lists.
            List<string> dranonoFixChannelFreqTableColumnNamesEn = new List<string>
            {
                "Frequency", "ReverseOperation", "Duplex Spacing", "Carrier No.", "Frequency Band", "Offset", "Network"
            };
            List<string> dranonoFixChannelFreqTableColumnNamesEn_V35 = new List<string>
            {
                "Frequency", "ReverseOperation", "Duplex Spacing", "Channel", "FreqBand", "Offset", "Network"
            };

            List<string> dranonoFixChannelFreqTableColumnNamesCn = new List<string>
            {
                "频率", "反转模式", "双工间隔", "信道号", "频段", "偏移量", "网络"
            };

            List<string> dranonoScanChannelFreqTableColumnNamesEn = new List<string>
            {
                "Frequency", "ReverseOperation", "Duplex Spacing", "Carrier No.", "Frequency Band", "Offset", "Network", "Carrier Num", "Channel Step"
            };
            List<string> dranonoScanChannelFreqTableColumnNamesEn_V35 = new List<string>
            {
                "Frequency", "ReverseOperation", "Duplex Spacing", "Carrier", "FreqBand", "Offset", "Network", "Channel num", "Channel Step"
            };

            List<string> dranonoScanChannelFreqTableColumnNamesCn = new List<string>
            {
                "频率", "反转模式", "双工间隔", "信道号", "频段", "偏移量", "网络", "信道总数", "信道增量"
            };

            // Chinese rows get no alternate list, so each Chinese column name must be found in the
            // first list.
            if (fileData.LanguageType == LanguageType.Chinese)
            {
                TableInformation fixFreqTableInfo = businessData.TablesData.FirstOrDefault(ti => ti.Name == _dranonoFixChannelFreqTableCn);
                if (fixFreqTableInfo != null)
                {
                    foreach (var row in fixFreqTableInfo.TableData)
                    {
                        Deal(row, dranonoFixChannelFreqTableColumnNamesCn, null);
                    }
                }

                fixFreqTableInfo = businessData.TablesData.FirstOrDefault(ti => ti.Name == _dranonoScanChannelFreqTableCn);
                if (fixFreqTableInfo != null)
                {
                    foreach (var row in fixFreqTableInfo.TableData)
                    {
                        Deal(row, dranonoScanChannelFreqTableColumnNamesCn, null);
                    }
                }
            }
            else
            {
                TableInformation fixFreqTableInfo = businessData.TablesData.FirstOrDefault(ti => ti.Name == _dranonoFixChannelFreqTableEn);

                if (fixFreqTableInfo != null)
                {
                    foreach (var row in fixFreqTableInfo.TableData)
                    {
                        Deal(row, dranonoFixChannelFreqTableColumnNamesEn, dranonoFixChannelFreqTableColumnNamesEn_V35);
                    }
                }

                fixFreqTableInfo = businessData.TablesData.FirstOrDefault(ti => ti.Name == _dranonoScanChannelFreqTableEn);

                if (fixFreqTableInfo != null)
                {
                    foreach (var row in fixFreqTableInfo.TableData)
                    {
                        Deal(row, dranonoScanChannelFreqTableColumnNamesEn, dranonoScanChannelFreqTableColumnNamesEn_V35);
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Returns the parameter whose name equals the column at the given position, trying
        /// namelist first and namelistV35 second; a negative or out-of-range index gives null, as
        /// does a name found in neither list.
        /// </summary>
        private  ParamInformation GetParamInformation(ParamGroupInformation group, List<string> namelist, List<string> namelistV35, int index)
        {
            if (index > -1 && namelist.Count > index)
            {
                var param= group.ParamsData.FirstOrDefault(p => p.Name == namelist.ElementAt(index));
                if (param == null)
                {
                    param = group.ParamsData.FirstOrDefault(p => p.Name == namelistV35.ElementAt(index));
                }
                return param;
            }
            return null;
        }
       

        /// <summary>
        /// Maps an offset code to a frequency offset, which is both returned and written to
        /// ramValue: 0 gives 0, 1 gives +0.00625, 2 gives -0.00625 and 3 gives +0.0125; any other
        /// code gives -1.
        /// </summary>
        private double GetOffset(int offsetCode, ref double ramValue)
        {
            switch (offsetCode)
            {
                case 0:
                    {
                        ramValue = 0;
                        return 0;
                    }
                case 1:
                    {
                        ramValue = 6.25 * 0.001;
                        return 6.25 * 0.001;
                    }
                case 2:
                    {
                        ramValue = -6.25 * 0.001;
                        return -6.25 * 0.001;
                    }
                case 3:
                    {
                        ramValue = 12.5 * 0.001;
                        return 12.5 * 0.001;
                    }
                default:
                    {
                        ramValue = -1;
                        return -1;
                    }
            }
        }
        /// <summary>
        /// Normalizes one row in place and requires the frequency, channel, band, offset and
        /// network parameters to be present, since their values are read or written directly.
        /// </summary>
        private void Deal(ParamGroupInformation group, List<string> namelist, List<string> namelistV35)
        {
            //Frequency
            var paramFreq = GetParamInformation(group, namelist, namelistV35, 0);
            double initValueFreq = double.Parse(paramFreq.Value);

            double initValueFreq2 = double.Parse(paramFreq.Value);
            // The band is the frequency's hundreds, truncated: 415.0125 gives 4, which leaves a
            // remainder of 15.0125 to express in steps.
            int fceiling_fld = (int)(initValueFreq2 / 100);

            int infromat = -1;
            double offsetram = -1.0;
            int maxnum = 4;
            // Codes 0 to 3 are tried in order, and the first one that makes the remainder a whole
            // number of 0.025 steps wins. For 415.0125, code 0 gives 600.5, code 1 gives 600.25
            // and code 2 gives 600.75, while code 3 gives exactly 600, so the offset code is 3 and
            // the channel is 600.
            for (int i = 0; i <= maxnum - 1; i++)
            {
                double stepCount = ((initValueFreq2 - fceiling_fld * 100 - GetOffset(i, ref offsetram)) / 0.0250);
                // Rounding to six decimals before comparing with the nearest integer absorbs
                // floating-point error such as 599.9999999.
                if (System.Math.Round(stepCount,6) == System.Convert.ToInt32(System.Math.Round(stepCount)))
                {
                    infromat = i;
                    break;
                }
            }
            // A failed search leaves offsetram holding code 3's offset from the last try, so it is
            // reset to code 0's value here; after a match it already holds the matched offset,
            // because the loop breaks right after that call.
            if (infromat == -1)
            {
                infromat = 0;
                GetOffset(infromat, ref offsetram);
            }

            var offsetParam = GetParamInformation(group, namelist, namelistV35, 5);
            var chlParam = GetParamInformation(group, namelist, namelistV35, 3);
            var freqbandParam = GetParamInformation(group, namelist, namelistV35, 4);

            // If no code fits, code 0 is used, so the frequency is rounded to the nearest step.
            int channel = (int)System.Math.Round((initValueFreq2 - fceiling_fld * 100 - offsetram) / 0.0250);
            // The frequency is rebuilt from band, channel and offset, so an unmatched value such
            // as 415.003 comes back as 415, with channel 600 and offset code 0.
            paramFreq.Value = (fceiling_fld * 100 + (channel * 0.0250) + offsetram).ToString();
            freqbandParam.Value = fceiling_fld.ToString();
            chlParam.Value = channel.ToString();
            offsetParam.Value = infromat.ToString();


            var netrowk = GetParamInformation(group, namelist, namelistV35, 6);
            // Only the text up to and including the first dash is removed, so "1-2-3" becomes
            // "2-3"; a value with no dash is kept as it is.
            int dashIndex= netrowk.Value.IndexOf("-");
            if (dashIndex > -1)
            {
                netrowk.Value = netrowk.Value.Substring(dashIndex + 1);
            }
        }

        #endregion
    }
}
