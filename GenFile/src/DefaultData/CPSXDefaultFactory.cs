/*
 * Lazily creates one shared factory that copies a block and writes the row index, as text, into
 * the English default value of the copy's parameter whose Id equals ShortID (3999). A null block
 * gives null, and the caller's block is never edited.
 */
using System.Linq;
using DBService.DBData;
using DBService.Services;

namespace GenFile.DefaultData
{
    class CPSXDefaultFactory
    {
        private static CPSXDefaultFactory _instance;
        internal static CPSXDefaultFactory Instance()
        {
            return _instance ?? (_instance = new CPSXDefaultFactory());
        }

        public int BlockId = 803;

        private CPSXDefaultFactory()
        {
            BlockId = 803;
            ShortID = 3999;
        }

        internal DBBlock SetBlockData(DBBlock dbBlock, int currentRow)
        {
            if (dbBlock == null)
            {
                return null;
            }

            DBBlock temPackageBlock = new DBBlock();
            temPackageBlock.CopyBlock(dbBlock);

            DBParam temPackageParam = temPackageBlock.Params.FirstOrDefault(x => x.Id == ShortID);

            // The row is written unshifted, so row 0 gives "0" rather than "1".
            temPackageParam.DefaultValueEn = currentRow.ToString();
            return temPackageBlock;
        }
        
        public static int ShortID = 3999;
    }
}
