using CommonBase.CommonLib;
using WELRITO.Data.BusinessData;
using WELRITO.ErrorService;

namespace CommonBase.SourceLinkServer
{
    //这是一个数据编码的类，内部提供数据编码的解析功能。
    internal class SourceDataCodeHelper : InstanceBase<SourceDataCodeHelper>
    {
        /*
         * 说明：数据点的长整型的编码格式。
         * 其中 二进制的第 56 到 64 位 是在第一位填充，这是长整型，最大是 64 bit
         *  BlockId 占用 16 bit： 代表块。
         *  TableIndex 占用 16 bit： 代表表格。
         *  RowIndex 占用 24 bit： 代表表格中的某行。
         * 注意：位数是从低位向高位计算的。 例如： bit：0 到 bit：24 代表 RowIndex。
         */
        public long? GetSourceDataCode(int? blockId, int? tableIndex, int? rowIndex = null, bool isSourceData = true)
        {
            // Returns null for any negative argument, for a config code without rowIndex, and for
            // a source code without blockId. Example: block 3, table 2, row 5 gives (3 << 40) + (2
            // << 24) + 5 = 3298568437765.
            long? dataCode = null; //initial one

            if (blockId != null && blockId < 0)
            {
                return dataCode;
            }
            if (tableIndex != null && tableIndex < 0)
            {
                return dataCode;
            }
            if (rowIndex != null && rowIndex < 0)
            {
                return dataCode;
            }

            // For a config code, blockId and tableIndex are ignored. The value is 1 << 56 plus
            // rowIndex, so IsSourceData later reads a top byte of 1.
            if (!isSourceData && rowIndex != null)
            {          // if only has rowIndex, means it is a congfig param code for template collection.
                dataCode = 72057594037927936 + rowIndex.Value; // 调整置1的位上添加 数字1  
            }
            else if (isSourceData && blockId != null)
            {                                                     // if only has blockId, means it's blockCode.
                // No upper bound is checked. blockId and tableIndex must stay below 65535 and
                // rowIndex below 16777215, because larger values spill into the next field and
                // all-ones values decode as null.
                dataCode = (long)(blockId.Value) << 40; // 左移40位

                if (tableIndex == null)
                {                            // if has no tableIndex, the table bits are all 1.
                    dataCode = dataCode + 1099494850560; // 低位加 1099494850560:0xFFFF << 24
                }
                else if (tableIndex != null)
                {                          // if has tableIndex, means it's tableCode.
                    dataCode = dataCode + ((long)(tableIndex.Value) << 24);
                }

                if (rowIndex == null)
                {                            // if has no rowIndex, the row bits are all 1.
                    dataCode = dataCode + 16777215;  // 低位加 16777215
                }
                else if (rowIndex != null)
                {                          // if has rowIndex, means it's RowCode.
                    dataCode = dataCode + rowIndex.Value;
                }
            }

            return dataCode;
        }

        public bool IsSourceData(long dataCode)
        {
            //第 57 到 64 位相加的数字。 8 bit
            int index = (int)(dataCode >> 56); // 将右边的 56位 全部舍弃， 保留高 8 位。
            // An arithmetic shift leaves only the top 8 bits. Only the value 1 marks a config
            // code; every other top byte, including the 0 written for source codes, counts as
            // source data.
            if (1 == index)
            { // 高 8 位为 1 的长整型 表示 congfig param code.
                return false;
            }

            return true;
        }
        public int? GetBlockId(long dataCode)
        {
            // The mask is 0xFFFF << 40. A block field of all ones reads as null.
            int blockId = (int)((dataCode & 72056494526300160) >> 40);// 第 40 到 56 位
            if (blockId == ushort.MaxValue)
            {
                return (int?)null;
            }
            return blockId;
        }
        public int? GetTableIndex(long dataCode)
        {
            // An all-ones table field is what GetSourceDataCode writes for a null tableIndex, so
            // it reads back as null.
            int tableIndex = (int)((dataCode & 1099494850560) >> 24); // 第 24 到 40 位
            if (tableIndex == ushort.MaxValue)
            {
                return (int?)null;
            }
            return tableIndex;
        }
        public int? GetRowIndex(long dataCode)
        {
            // These are the low 24 bits. 16777215 is the all-ones value written for a missing row.
            int rowIndex = (int)(dataCode & 16777215);
            if (rowIndex == 16777215)
            {
                return (int?)null;
            }
            return rowIndex;
        }
        /// <summary>
        /// A table code has a block and a table set, and its row field is all ones.
        /// </summary>
        public bool IsTableCode(long dataCode)// 含有 Block 、 含有 Table 、 不含Row
        {
            if (!IsSourceData(dataCode))
            {
                return false;
            }
            int? bid = GetBlockId(dataCode);
            if (bid == null)
            {
                return false;
            }
            int? tid = GetTableIndex(dataCode);
            if (tid == null)
            {
                return false;
            }
            int? rid = GetRowIndex(dataCode);
            if (rid != null)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// The table field is not checked, so a code with a row but no table also counts as a row
        /// code.
        /// </summary>
        public bool IsRowCode(long dataCode)  // 含有 BlockID 、 含有 RowId 
        {
            if (!IsSourceData(dataCode))
            {
                return false;
            }
            int? bid = GetBlockId(dataCode);
            if (bid == null)
            {
                return false;
            }
            int? rid = GetRowIndex(dataCode);
            if (rid == null)
            {
                return false;
            }
            return true;
        }
        public bool AtSameTable(long? dataCodeFirst, long? dataCodeSecond)
        {
            if (dataCodeFirst == null || dataCodeSecond == null)
            {
                return false;
            }
            if (!IsSourceData(dataCodeFirst.Value) || !IsSourceData(dataCodeSecond.Value))
            {
                return false;
            }
            // Both codes need the same block (two null blocks count as equal) and the same
            // non-null table. Rows are not compared.
            if (GetBlockId(dataCodeFirst.Value) != GetBlockId(dataCodeSecond.Value))
            {
                return false;
            }
            if (GetTableIndex(dataCodeFirst.Value) == null || GetTableIndex(dataCodeSecond.Value) == null)
            {
                return false;
            }
            if (GetTableIndex(dataCodeFirst.Value) != GetTableIndex(dataCodeSecond.Value))
            {
                return false;
            }

            return true;
        }

        public long SetTableIndex(long dataCode, int tableIndex)
        {
            // Clears bits 24-39 and also bits 60-63, then adds the new index. tableIndex must fit
            // in 16 bits.
            return (dataCode & 0x0FFFFF0000FFFFFF) + ((long)tableIndex << 24);
        }

        public long SetRowIndex(long dataCode, int rowIndex)
        {
            // Clears the row bits and bits 60-63. Example: the table code of block 3, table 2
            // (3298568437760 + 16777215) with rowIndex 7 becomes 3298568437767.
            return (dataCode & 0x0FFFFFFFFF000000) + rowIndex;
        }
    }
}
