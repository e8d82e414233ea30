/*
 * Classifies block type codes: 1, 3 and 5 are one-dimensional and 2 is two-dimensional, and any
 * other value is neither. The enum overloads cast to int and reuse the integer checks.
 */
using DBService.Common;

namespace WELRITO.Data
{
    public class BlockTypeBase
    {
        public static bool IsBlockOneDimen(int blockType)
        {
            if (blockType == 3 || blockType == 1 || blockType == 5)
                return true;
            return false;
        }

        public static bool IsBlockTwoDimen(int blockType)
        {
            return blockType == 2;
        }

        public static bool IsBlockTwoDimen(EnumsDefine.BlockType blockType)
        {
            return IsBlockTwoDimen((int) blockType);
        }

        public static bool IsBlockOneDimen(EnumsDefine.BlockType blockType)
        {
            return IsBlockOneDimen((int) blockType);
        }
        
    }
}
