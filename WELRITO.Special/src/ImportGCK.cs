/*
 * Imports GCKN values from a text file into the rows of a one-dimensional table. Import first
 * resolves the current network's MCC and MNC through GetMCC_MNC. GetGCKInfo then asks the user for
 * the file and parses each material line into a Material. Material turns the line's hex GTSI into
 * a bit string and splits it into MCC, MNC and GSSI. Materials for other networks are dropped, and
 * each row whose GSSI parameter matches a material receives that material's GCKN.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataBaseService;
using WELRITO.DataManager;
using DBService;
using Microsoft.Win32;

namespace WELRITO.Special
{
    public class ImportGCK
    {
        //MCC_ID
        const int MCC_ID = 894;
        //MNC_ID
        const int MNC_ID = 285;

        const int GSSI_ID = 895;
        const int GCKN_ID = 3443;

        const int AIE_MCC_ID = 4002;
        const int AIE_MNC_ID = 4003;

        const int CurrentNetwork_ID = 914;
        const int DRANONONetwork_BlockID = 30;
        const int DRANONONetwork_MCCID = 862;
        const int DRANONONetwork_MNCID = 863;

        /// <summary>
        /// Returns true on success and also when the user cancels the dialog. Returns false when
        /// the block is missing or not one-dimensional, when the network's MCC and MNC cannot be
        /// read, or when the file yields no materials.
        /// </summary>
        public static bool Import(TemplateBase template, int blockId)
        {
            var block = BlockDataFactory.Instance.FindBlockData(blockId, template);
            if (block == null)
                return false;
            if (!BlockTypeBase.IsBlockOneDimen(block.BlockType))
                return false;

            var mcc_mnc = GetMCC_MNC(template);

            if (mcc_mnc == null || mcc_mnc.Count != 2)
                return false;
            bool? isCancel;

            #region Select GCK
            var gckInfo = GetGCKInfo(out isCancel);
            if (isCancel.HasValue && isCancel.Value == true)
                return true;
            if (gckInfo == null || gckInfo.Materials == null || !gckInfo.Materials.Any())
                return false;

            #endregion

            //Scan Lis tTtable
            var rows = block.Table.RowParams.ToList();
            var materials = gckInfo.Materials;
            // mcc_mnc holds the current network's [MCC, MNC]. Materials are narrowed to that
            // network before any row is matched.
            var mcc = mcc_mnc[0];
            var mnc = mcc_mnc[1];

            //Filter by MCC and MNC
            materials = materials.Where(x => x.GTSI.MCC == mcc && x.GTSI.MNC == mnc).ToList();

            //SetGCK
            rows.ForEach(row =>
            {
                // A row keeps its old value if it lacks either parameter, holds a GSSI that is not
                // an integer, or has no material with that GSSI. When several materials share a
                // GSSI, the first in file order wins.
                var gssi_param = row.GetParamByParamId(GSSI_ID);
                var gckn_param = row.GetParamByParamId(GCKN_ID);
                if (gssi_param == null || gckn_param == null)
                    return;

                int gssi;
                if (!int.TryParse(gssi_param.Value, out gssi))
                    return;

                var material = materials.FirstOrDefault(x => x.GTSI.GSSI == gssi);
                if (material == null)
                    return;

                gckn_param.Value = material.GCKN;
            });

            // Returns true even if no row was updated.
            return true;
        }

        /// <summary>
        /// Reads parameter CurrentNetwork_ID as a row index into the network block, then parses
        /// that row's MCC and MNC parameters. Returns [mcc, mnc] on success. Returns an empty list
        /// when the parameter or block is missing or a value does not parse; Import detects this by
        /// requiring exactly two entries.
        /// </summary>
        public static List<int> GetMCC_MNC(TemplateBase template)
        {
            var mcc_mnc = new List<int>();
            var cur_param = template.GetParamBase(CurrentNetwork_ID);
            if (cur_param == null)
                return mcc_mnc;

            var network_block = BlockDataFactory.Instance.FindBlockData(DRANONONetwork_BlockID, template);
            if (network_block == null)
                return mcc_mnc;
            if (!BlockTypeBase.IsBlockOneDimen(network_block.BlockType))
                return mcc_mnc;

            int curIndex = 0;
            if (!int.TryParse(cur_param.Value, out curIndex))
                return mcc_mnc;

            var row = network_block.Table.RowParams[curIndex];
            var mcc_param = row.GetParamByParamId(DRANONONetwork_MCCID);
            var mnc_param = row.GetParamByParamId(DRANONONetwork_MNCID);


            int mccValue = 0;
            if (!int.TryParse(mcc_param.Value, out mccValue))
                return mcc_mnc;

            int mncValue = 0;
            if (!int.TryParse(mnc_param.Value, out mncValue))
                return mcc_mnc;

            mcc_mnc.Add(mccValue);
            mcc_mnc.Add(mncValue);

            return mcc_mnc;
        }

        /// <summary>
        /// Shows a .txt file dialog. On cancel it sets isCancel and returns an empty GCKInfo. It
        /// returns null if any material line is invalid, so a single bad line rejects the whole
        /// file.
        /// </summary>
        static GCKInfo GetGCKInfo(out bool? isCancel)
        {
            isCancel = false;
            var result = new GCKInfo();
            OpenFileDialog fileDialog = new OpenFileDialog();
            fileDialog.Filter = "Import Template(*.txt)|*.txt";

            var bResult = fileDialog.ShowDialog();
            if (bResult == null || bResult == false)
            {
                isCancel = true;
                return result;
            }

            var fileFullName = fileDialog.FileName;

            var allLines = System.IO.File.ReadLines(fileFullName).ToList();

            //split Header
            int count = 0;

            // The header ends at the first line where the running count of ';' reaches exactly 17.
            // Example: lines holding 5, 6 and 6 semicolons give totals 5, 11 and 17, so the header
            // is three lines. If the total passes 17 without equalling it, the whole file counts
            // as header and no materials remain.
            int lineCount = 0;
            foreach (var line in allLines)
            {
                count += line.ToArray().Count(x => x == ';');
                lineCount++;
                if (count == 17)
                    break;
            }

            var header = allLines.Take(lineCount).ToList();
            // Material lines are everything after the header except the file's last line, with
            // empty lines skipped.
            var materialsStr = allLines.Skip(lineCount).Take(allLines.Count - lineCount - 1).Where(x => !string.IsNullOrEmpty(x)).ToList();

            result.Header = header;

            //过滤Material
            var materials = new List<Material>();
            bool check = true;
            materialsStr.ForEach(item =>
            {
                var temp = new Material(item);
                // A line the Material constructor rejected keeps GCKN null and fails here, which
                // also keeps GTSI from being read. A parsed MCC or MNC of 0 fails as well.
                if (string.IsNullOrEmpty(temp.GCKN) || temp.GTSI.MCC == 0 || temp.GTSI.MNC == 0)
                    check = false;
                materials.Add(temp);
            });
            if (!check)
                return null;

            result.Materials = materials;
            return result;
        }
    }

    /// <summary>
    /// The parsed import file: the header lines and the material entries found after them.
    /// </summary>
    class GCKInfo
    {
        //Avalibale Header
        public List<string> Header;

        public List<Material> Materials = new List<Material>();
    }

    class Material
    {
        public GTSIInfo GTSI { get; set; }
        public string GCKN { get; set; }
        public string GCK_VN { get; set; }
        public string SGCK { get; set; }

        const int MinGSSI = 1;
        const int MaxGSSI = 65536;

        /// <summary>
        /// Expects exactly four comma-separated fields. The first is a 12-digit hex GTSI, with "0x"
        /// allowed. The second must parse as an integer from MinGSSI to MaxGSSI and is stored as
        /// GCKN. GCK_VN and SGCK are kept as text. Any failed check returns early and leaves GCKN
        /// null.
        /// </summary>
        public Material(string str)
        {
            var list = str.Split(',').ToList();
            if (list.Count != 4)
                return;

            if (list[0].Replace("0x", "").Length != 12)
                return;

            int temp = 0;
            if (!int.TryParse(list[1], out temp))
                return;
            if ((temp < MinGSSI || temp > MaxGSSI))
                return;

            GTSI = new GTSIInfo();
            bool isHex = true;
            var hexStr = ToHexString(list[0], out isHex);

            if (!isHex)
                return;

            GTSI = ParseGTSI(hexStr);
            GCKN = list[1];
            GCK_VN = list[2];
            SGCK = list[3];
        }

        /// <summary>
        /// 将十六进制转换成二进制
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        static string ToHexString(string str, out bool isHex)
        {
            // Strips "0x", upper-cases the text, and sets isHex to false if any character is not a
            // hex digit. Each character then expands to four bits, so 12 hex digits become 48
            // characters of '0' and '1', left-padded to at least 26.
            isHex = true;
            str = str.Replace("0x", "").ToUpper();
            string chars = "0123456789ABCDEF";

            char[] ss = str.ToCharArray();

            isHex = !ss.Any(x => !chars.Contains(x));

            StringBuilder hexSb = new StringBuilder();

            ss.ToList().ForEach(x =>
            {
                hexSb.Append(ToHexX2(x));
            });
            return hexSb.ToString().PadLeft(26, '0');
        }

        /// <summary>
        /// Maps one hex digit, in either case, to its four-bit string; every other character gives
        /// an empty string.
        /// </summary>
        static string ToHexX2(char c)
        {
            switch (c)
            {
                case '0':
                    return "0000";
                case '1':
                    return "0001";
                case '2':
                    return "0010";
                case '3':
                    return "0011";
                case '4':
                    return "0100";
                case '5':
                    return "0101";
                case '6':
                    return "0110";
                case '7':
                    return "0111";
                case '8':
                    return "1000";
                case '9':
                    return "1001";
                case 'A':
                case 'a':
                    return "1010";
                case 'B':
                case 'b':
                    return "1011";
                case 'C':
                case 'c':
                    return "1100";
                case 'D':
                case 'd':
                    return "1101";
                case 'E':
                case 'e':
                    return "1110";
                case 'F':
                case 'f':
                    return "1111";
                case ':':
                    break;
                case ';':
                    break;
                case '<':
                    break;
                case '=':
                    break;
                case '>':
                    break;
                case '?':
                    break;
                case '@':
                    break;
                default:
                    return "";
            }
            return "";
        }

        /// <summary>
        /// Splits the bit string from the right: the last 24 bits are GSSI, the 14 before them are
        /// MNC, and whatever precedes them is MCC. Example: hex 00400100000A gives MCC 1, MNC 1 and
        /// GSSI 10.
        /// </summary>
        static GTSIInfo ParseGTSI(string hexStr)
        {
            var gtsi = new GTSIInfo();
            var gssiStr = hexStr.Substring(hexStr.Length - 24, 24);
            var mncStr = hexStr.Substring(hexStr.Length - 24 - 14, 14);
            var mccStr = hexStr.Substring(0, hexStr.Length - 24 - 14);
            gtsi.GSSI = GetValue(gssiStr);
            gtsi.MCC = GetValue(mccStr);
            gtsi.MNC = GetValue(mncStr);
            return gtsi;
        }

        /// <summary>
        /// Reads a string of '0' and '1' as an unsigned binary number, adding 2^i for each '1' that
        /// sits i places from the right. Example: "1010" gives 8 + 2 = 10. A character that is not
        /// a digit makes int.Parse throw.
        /// </summary>
        static int GetValue(string hexString)
        {
            char[] table = hexString.ToCharArray();
            double sum = 0;
            for (int i = 0; i < hexString.Length; i++)
            {
                if (int.Parse(table[hexString.Length - 1 - i].ToString()) == 1)
                    sum += Math.Pow(2, i);
            }
            return Convert.ToInt32(sum);
        }
    }

    class GTSIInfo
    {
        public int MCC { get; set; }
        public int MNC { get; set; }
        public int GSSI { get; set; }
    }
}
