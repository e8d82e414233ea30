/*
 * Holds a fixed table of default values, 20 rows by 6 columns, and writes one row of it onto a
 * copy of a DBBlock. A single instance is created on first use, and its constructor fills the
 * table. Callers then pass a block and a row index to SetBlockData. That method copies the block,
 * finds six params by Id and sets their DefaultValueEn from the chosen row. Nothing writes to the
 * table after construction, so the same row always gives the same six strings.
 */
using System.Linq;
using DBService.DBData;

namespace GenFile.DefaultData
{
    internal class MPTDefaultDataFactory
    {
        /// <summary>
        /// Shared instance, created by Instance() the first time it is called and returned
        /// unchanged after that.
        /// </summary>
        private static MPTDefaultDataFactory _instance;
        /// <summary>
        /// Public and writable; it holds 732 once the constructor has run.
        /// </summary>
        public int MptBlockId;

        /// <summary>
        /// Indexed as [row, column], with rows 0 to 19; the column-to-param mapping is fixed in
        /// SetBlockData, not here.
        /// </summary>
        private readonly string[,] paramsList;


        internal static MPTDefaultDataFactory Instance()
        {
            if (_instance == null)
            {
                _instance = new MPTDefaultDataFactory();
            }
            return _instance;
        }

        /// <summary>
        /// Private, so the table can only be built through Instance().
        /// </summary>
        private MPTDefaultDataFactory()
        {
            MptBlockId = 732;

            // In rows 0 to 9, column 0 rises by 350 per row (2001, 2351, ...) and column 1 by 700
            // (2, 702, ...), and columns 2 to 5 are "0", "200", "700", "0".
            paramsList = new string[20, 6];
            paramsList[0, 0] = "2001";
            paramsList[0, 1] = "2";
            paramsList[0, 2] = "0";
            paramsList[0, 3] = "200";
            paramsList[0, 4] = "700";
            paramsList[0, 5] = "0";
            paramsList[1, 0] = "2351";
            paramsList[1, 1] = "702";
            paramsList[1, 2] = "0";
            paramsList[1, 3] = "200";
            paramsList[1, 4] = "700";
            paramsList[1, 5] = "0";
            paramsList[2, 0] = "2701";
            paramsList[2, 1] = "1402";
            paramsList[2, 2] = "0";
            paramsList[2, 3] = "200";
            paramsList[2, 4] = "700";
            paramsList[2, 5] = "0";
            paramsList[3, 0] = "3051";
            paramsList[3, 1] = "2102";
            paramsList[3, 2] = "0";
            paramsList[3, 3] = "200";
            paramsList[3, 4] = "700";
            paramsList[3, 5] = "0";
            paramsList[4, 0] = "3401";
            paramsList[4, 1] = "2802";
            paramsList[4, 2] = "0";
            paramsList[4, 3] = "200";
            paramsList[4, 4] = "700";
            paramsList[4, 5] = "0";
            paramsList[5, 0] = "3751";
            paramsList[5, 1] = "3502";
            paramsList[5, 2] = "0";
            paramsList[5, 3] = "200";
            paramsList[5, 4] = "700";
            paramsList[5, 5] = "0";
            paramsList[6, 0] = "4101";
            paramsList[6, 1] = "4202";
            paramsList[6, 2] = "0";
            paramsList[6, 3] = "200";
            paramsList[6, 4] = "700";
            paramsList[6, 5] = "0";
            paramsList[7, 0] = "4451";
            paramsList[7, 1] = "4902";
            paramsList[7, 2] = "0";
            paramsList[7, 3] = "200";
            paramsList[7, 4] = "700";
            paramsList[7, 5] = "0";
            paramsList[8, 0] = "4801";
            paramsList[8, 1] = "5602";
            paramsList[8, 2] = "0";
            paramsList[8, 3] = "200";
            paramsList[8, 4] = "700";
            paramsList[8, 5] = "0";
            paramsList[9, 0] = "5151";
            paramsList[9, 1] = "6302";
            paramsList[9, 2] = "0";
            paramsList[9, 3] = "200";
            paramsList[9, 4] = "700";
            paramsList[9, 5] = "0";
            // From row 10 to row 19 the steps shrink: column 0 rises by 50 from 5501 and column 1
            // by 100 from 7002, and columns 3 to 5 become "900", "100", "1".
            paramsList[10, 0] = "5501";
            paramsList[10, 1] = "7002";
            paramsList[10, 2] = "0";
            paramsList[10, 3] = "900";
            paramsList[10, 4] = "100";
            paramsList[10, 5] = "1";
            paramsList[11, 0] = "5551";
            paramsList[11, 1] = "7102";
            paramsList[11, 2] = "0";
            paramsList[11, 3] = "900";
            paramsList[11, 4] = "100";
            paramsList[11, 5] = "1";
            paramsList[12, 0] = "5601";
            paramsList[12, 1] = "7202";
            paramsList[12, 2] = "0";
            paramsList[12, 3] = "900";
            paramsList[12, 4] = "100";
            paramsList[12, 5] = "1";
            paramsList[13, 0] = "5651";
            paramsList[13, 1] = "7302";
            paramsList[13, 2] = "0";
            paramsList[13, 3] = "900";
            paramsList[13, 4] = "100";
            paramsList[13, 5] = "1";
            paramsList[14, 0] = "5701";
            paramsList[14, 1] = "7402";
            paramsList[14, 2] = "0";
            paramsList[14, 3] = "900";
            paramsList[14, 4] = "100";
            paramsList[14, 5] = "1";
            paramsList[15, 0] = "5751";
            paramsList[15, 1] = "7502";
            paramsList[15, 2] = "0";
            paramsList[15, 3] = "900";
            paramsList[15, 4] = "100";
            paramsList[15, 5] = "1";
            paramsList[16, 0] = "5801";
            paramsList[16, 1] = "7602";
            paramsList[16, 2] = "0";
            paramsList[16, 3] = "900";
            paramsList[16, 4] = "100";
            paramsList[16, 5] = "1";
            paramsList[17, 0] = "5851";
            paramsList[17, 1] = "7702";
            paramsList[17, 2] = "0";
            paramsList[17, 3] = "900";
            paramsList[17, 4] = "100";
            paramsList[17, 5] = "1";
            paramsList[18, 0] = "5901";
            paramsList[18, 1] = "7802";
            paramsList[18, 2] = "0";
            paramsList[18, 3] = "900";
            paramsList[18, 4] = "100";
            paramsList[18, 5] = "1";
            paramsList[19, 0] = "5951";
            paramsList[19, 1] = "7902";
            paramsList[19, 2] = "0";
            paramsList[19, 3] = "900";
            paramsList[19, 4] = "100";
            paramsList[19, 5] = "1";

            MptBlockId = 732;
        }

        /// <summary>
        /// Returns null for a null block; otherwise it returns a new block that has row currentRow
        /// applied. currentRow must lie in 0 to 19, or indexing paramsList throws
        /// IndexOutOfRangeException.
        /// </summary>
        internal DBBlock SetBlockData(DBBlock dbBlock, int currentRow)
        {
            if (dbBlock == null)
            {
                return null;
            }

            // The defaults are set on this new block, filled by CopyBlock, and this block is the
            // one returned.
            var _currentBlock = new DBBlock();
            _currentBlock.CopyBlock(dbBlock);

            // Each lookup expects a param with that Id to be present in the copied block's Params,
            // since the result is used directly below.
            DBParam Parm_3033_CarrierCheckPeriod = _currentBlock.Params.FirstOrDefault(x => x.Id == 3033);
            DBParam Parm_3034_ChannelScanPeriod = _currentBlock.Params.FirstOrDefault(x => x.Id == 3034);
            DBParam Parm_3035_ChannelCheckPeriod = _currentBlock.Params.FirstOrDefault(x => x.Id == 3035);
            DBParam Parm_3036_WaitTime = _currentBlock.Params.FirstOrDefault(x => x.Id == 3036);
            DBParam Parm_3037_TimerT3 = _currentBlock.Params.FirstOrDefault(x => x.Id == 3037);
            DBParam Parm_3039_DisconnectTimeout = _currentBlock.Params.FirstOrDefault(x => x.Id == 3039);

            // Columns are not assigned in Id order: column 2 goes to 3039 and columns 3 to 5 go to
            // 3035 to 3037. For example, row 3 gives 3033 "3051", 3034 "2102", 3039 "0", 3035
            // "200", 3036 "700" and 3037 "0".
            Parm_3033_CarrierCheckPeriod.DefaultValueEn = paramsList[currentRow, 0];
            Parm_3034_ChannelScanPeriod.DefaultValueEn = paramsList[currentRow, 1];
            Parm_3039_DisconnectTimeout.DefaultValueEn = paramsList[currentRow, 2];
            Parm_3035_ChannelCheckPeriod.DefaultValueEn = paramsList[currentRow, 3];
            Parm_3036_WaitTime.DefaultValueEn = paramsList[currentRow, 4];
            Parm_3037_TimerT3.DefaultValueEn = paramsList[currentRow, 5];

            return _currentBlock;
        }
    }
}
