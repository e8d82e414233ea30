/*
 * Normalises channel-frequency rows in the fixed and scan channel tables of the business data.
 * ConvertFileData picks the Chinese or English table names and column-name lists by file language,
 * then hands each row group to Deal. Deal reads the frequency and finds which of four offset codes
 * puts the remainder on a 0.025 grid. It then writes back the band, carrier number, offset code
 * and rebuilt frequency, and trims the network value. GetParamInformation finds a column by its
 * position in a name list, falling back to a second list, and GetOffset maps an offset code to its
 * value.
 */
using WELRITO.BusinessData;
using WELRITO.Data.BusinessData;
using WELRITO.FileDataDefine;
using WELRITO.FileDataConvertService;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WELRITO.FileDataConvertService.Converter.FirstGeneration.Lorbeno
{
    public class FirstGenChannelFreqConverterV30852008 : FileDataConvertBase
    {
        /// <summary>
        /// Names of the fixed and scan channel tables, looked up in businessData.TablesData by
        /// exact match, one pair per language.
        /// </summary>
        private string _dranonoFixChannelFreqTableCn = "固定频率列表";
        private string _dranonoFixChannelFreqTableEn = "Fixed Channel List";
        private string _dranonoScanChannelFreqTableCn = "扫描频率列表";
        private string _dranonoScanChannelFreqTableEn = "Scan Channel List";

        /// <summary>
        /// Registers this converter for first-generation binary data from the given start version;
        /// no end version is set.
        /// </summary>
        public FirstGenChannelFreqConverterV30852008()
        {
            this.GenerationType = FileGenerationType.FirstGeneration;
            this.DataType = FileDataType.BinData;
            this.StartVersion = "V3.08.52.008";
        }

        /// <summary>
        /// Returns false only when fileData or businessData is null; a missing table is skipped and
        /// the result is still true. Rows are edited in place.
        /// </summary>
        public override bool ConvertFileData(FileData fileData, FileBusinessData businessData, TemplateBase template)
        {
            if (fileData == null || businessData == null)
            {
                return false;
            }

            // Each list's positions are what Deal relies on: 0 frequency, 3 carrier number, 4
            // band, 5 offset code, 6 network. The scan lists add two trailing columns that Deal
            // does not touch.
            List<string> namelist = new List<string>() { "Frequency", "ReverseOperation", "Duplex Spacing",
                    "Carrier No.", "Frequency Band", "Offset", "Network" };

            List<string> namelistV35 = new List<string>() { "Frequency", "ReverseOperation", "Duplex Spacing",
                    "Channel", "FreqBand", "Offset", "Network" };

            List<string> namelistCn = new List<string>() { "频率", "反转模式", "双工间隔", "信道号", "频段", "偏移量", "网络" };
            List<string> scannamelist = new List<string>() { "Frequency", "ReverseOperation", "Duplex Spacing",
                    "Carrier No.", "Frequency Band", "Offset", "Network", "Carrier Num", "Channel Step" };

            List<string> scannamelistV35 = new List<string>() { "Frequency", "ReverseOperation", "Duplex Spacing",
                    "Carrier", "FreqBand", "Offset", "Network", "Channel num", "Channel Step" };

            List<string> scannamelistCn = new List<string>() { "频率", "反转模式", "双工间隔", "信道号", "频段",
                    "偏移量", "网络", "信道总数", "信道增量" };

            // Chinese files pass no fallback list; every other language uses the English names
            // with the V35 names as fallback.
            if (fileData.LanguageType == LanguageType.CnNormalType)
            {
                TableInformation table = businessData.TablesData.FirstOrDefault(ti => ti.Name == _dranonoFixChannelFreqTableCn);
                if (table != null)
                {
                    foreach (ParamGroupInformation item in table.TableData)
                    {
                        this.Deal(item, namelistCn, null);
                    }
                }

                table = businessData.TablesData.FirstOrDefault(ti => ti.Name == _dranonoScanChannelFreqTableCn);
                if (table != null)
                {
                    foreach (ParamGroupInformation item in table.TableData)
                    {
                        this.Deal(item, scannamelistCn, null);
                    }
                }
            }
            else
            {
                TableInformation table = businessData.TablesData.FirstOrDefault(ti => ti.Name == _dranonoFixChannelFreqTableEn);
                if (table != null)
                {
                    foreach (ParamGroupInformation item in table.TableData)
                    {
                        this.Deal(item, namelist, namelistV35);
                    }
                }

                table = businessData.TablesData.FirstOrDefault(ti => ti.Name == _dranonoScanChannelFreqTableEn);
                if (table != null)
                {
                    foreach (ParamGroupInformation item in table.TableData)
                    {
                        this.Deal(item, scannamelist, scannamelistV35);
                    }
                }

            }

            return true;
        }

        /// <summary>
        /// Returns null for an index outside namelist. Otherwise it returns the group's first
        /// parameter whose Name equals namelist[index], or, if none matches, the one named
        /// namelistV35[index].
        /// </summary>
        private ParamInformation GetParamInformation(ParamGroupInformation group, List<string> namelist,
            List<string> namelistV35, int index)
        {
            if (index > -1 && namelist.Count > index)
            {
                ParamInformation param = group.ParamsData.FirstOrDefault(p => p.Name == namelist.ElementAt(index));
                if (param == null)
                {
                    param = group.ParamsData.FirstOrDefault(p => p.Name == namelistV35.ElementAt(index));
                }
                return param;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Maps offset codes 0 to 3 to 0, +0.00625, -0.00625 and +0.0125, writing the same value to
        /// ramValue; any other code yields -1 in both.
        /// </summary>
        private double GetOffset(int val, ref double ramValue)
        {
            switch (val)
            {
                case 0:
                    ramValue = 0;
                    return 0;

                case 1:
                    ramValue = 0.00625;
                    return 0.00625;

                case 2:
                    ramValue = -0.00625;
                    return -0.00625;

                case 3:
                    ramValue = 0.0125;
                    return 0.0125;
            }
            ramValue = -1;
            return -1;
        }

        /// <summary>
        /// Expects the group to contain the frequency, carrier, band, offset and network columns,
        /// since their values are read or assigned without checks.
        /// </summary>
        private void Deal(ParamGroupInformation group, List<string> namelist, List<string> namelistV35)
        {
            // frequency
            ParamInformation freq = GetParamInformation(group, namelist, namelistV35, 0);

            double.Parse(freq.Value);
            double fre = double.Parse(freq.Value);

            // Band is the hundreds part of the frequency, e.g. 380.0125 gives 3 and leaves 80.0125
            // as the remainder.
            int fre_int = (int)(fre / 100.0);

            int off_int = -1;
            double offsetVal = -1.0;
            // Tries each offset code until remainder minus offset is a whole number of 0.025
            // steps, to six decimals. For 380.0125: code 0 gives 3200.5, code 1 gives 3200.25,
            // code 2 gives 3200.75, code 3 gives 3200, so the code is 3. The ref argument leaves
            // offsetVal holding the matching offset.
            for (int i = 0; i <= 3; i++)
            {
                double fre_dec2 = (fre - fre_int * 100 - this.GetOffset(i, ref offsetVal)) / 0.025;
                if (Math.Round(fre_dec2, 6)
                    == Convert.ToInt32(Math.Round(fre_dec2)))
                {
                    off_int = i;
                    break;
                }
            }
            // When no code fits, the loop has left offsetVal at code 3's value, so it is reset to
            // code 0's zero offset.
            if (off_int == -1)
            {
                off_int = 0;
                this.GetOffset(off_int, ref offsetVal);
            }

            ParamInformation offset = GetParamInformation(group, namelist, namelistV35, 5);
            ParamInformation carr = GetParamInformation(group, namelist, namelistV35, 3);
            ParamInformation freqBand = GetParamInformation(group, namelist, namelistV35, 4);

            // Carrier number is the step count after the offset is removed (3200 in the example).
            // The frequency is rebuilt from band, steps and offset, so an off-grid value is
            // snapped to the nearest step.
            int fre_dec = (int)Math.Round((fre - fre_int * 100.0 - offsetVal) / 0.025);
            freq.Value = (fre_int * 100 + fre_dec * 0.025 + offsetVal).ToString();
            freqBand.Value = fre_int.ToString();
            carr.Value = fre_dec.ToString();
            offset.Value = off_int.ToString();


            ParamInformation network = GetParamInformation(group, namelist, namelistV35, 6);
            // Keeps only the text after the first hyphen, e.g. "2-Net" becomes "Net"; values
            // without a hyphen stay as they are.
            int indexOfLine = network.Value.IndexOf("-");
            if (indexOfLine > -1)
            {
                network.Value = network.Value.Substring(indexOfLine + 1);
            }
        }
    }
}
