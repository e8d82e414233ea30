/*
 * Packs a block id, table index and row index into one long code and reads them back. A
 * source-data code holds the block in bits 40–55, the table index in bits 24–39 and the row index
 * in bits 0–23. An absent table or row is stored as all ones in its field and read back as null. A
 * mapping code is 2^56 plus a row index, and IsSourceData tells the two kinds apart by the value
 * above bit 56. IsTableCode, IsRowCode and AtSameTable build on IsSourceData and the field
 * getters.
 */
using CommonBase.CommonLib;

namespace CommonBase.SourceLinkServer
{
    /// <summary>
    /// 元数据编码辅助类
    /// </summary>
    class SourceDataCodeHelper : InstanceBase<SourceDataCodeHelper>
    {
        /// <summary>
        /// 获取元数据编码
        /// </summary>
        /// <param name="blockId">当前获取的block id</param>
        /// <param name="tableIndex">当前获取的表索引</param>
        /// <param name="rowIndex">当前获取的行索引</param>
        /// <param name="isSourceData">是否为元数据</param>
        /// <returns></returns>
        public long? GetSourceDataCode(int? blockId, int? tableIndex, int? rowIndex, bool isSourceData = true)
        {
            long? result = null;

            // Any negative index makes the result null.
            if (blockId != null && blockId < 0)
            {
                //不允许放0以下的数字
                return result;
            }

            if (tableIndex != null && tableIndex < 0)
            {
                //不允许放0以下的数字
                return result;
            }

            if (rowIndex != null && rowIndex < 0)
            {
                //不允许放0以下的数字
                return result;
            }

            // Mapping codes carry only the row index on top of 2^56 (72057594037927936), and block
            // and table are ignored, so rowIndex 3 gives 2^56 + 3.
            if (!isSourceData && rowIndex != null)
            {
                //数据映射条件
                result = 72057594037927936L + rowIndex;
                return result;
            }

            // For example, block 3, table 2 and row 5 give (3 << 40) + (2 << 24) + 5 =
            // 3298568437765.
            if (isSourceData && blockId != null)
            {
                //block占用2字节
                result = (long)blockId << 40;

                if (tableIndex == null)
                {
                    // 1099494850560 is 65535 << 24, the all-ones table field that means no table.
                    result = result + 1099494850560L;
                }
                else if (tableIndex != null)
                {
                    //tableindex占用2字节,行索引占用3字节
                    result = result + ((long)tableIndex << 24);
                }

                if (rowIndex == null)
                {
                    // 16777215 is the all-ones 24-bit row field that means no row.
                    result = result + 16777215L;
                }
                else if (rowIndex != null)
                {
                    result = result + (long)rowIndex;
                }
            }

            // Null is returned when the inputs fit neither branch, such as a source code without a
            // block or a mapping code without a row.
            return result;
        }

        /// <summary>
        /// 是否为元数据编码
        /// </summary>
        /// <param name="dataCode"></param>
        /// <returns></returns>
        public bool IsSourceData(long dataCode)
        {
            // Shifting by 56 leaves only the bits above the block field, which are 1 for mapping
            // codes and 0 for source codes with a 16-bit block.
            int blockId = (int)(dataCode >> 56);

            //映射值的code最高bit为1

            if (1 == blockId)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// 获取block id
        /// </summary>
        /// <param name="dataCode"></param>
        /// <returns></returns>
        public int? GetBlockId(long dataCode)
        {
            //block占用2字节
            int blockId = (int)((dataCode & 72056494526300160L) >> 40);

            // The mask is 65535 << 40, covering bits 40–55, and an all-ones block field reads as
            // no block.
            if (blockId == 65535)
            {
                return null;
            }

            return blockId;
        }

        /// <summary>
        /// 获取表索引
        /// </summary>
        /// <param name="dataCode"></param>
        /// <returns></returns>
        public int? GetTableIndex(long dataCode)
        {
            //tableindex占用2字节
            int tableIndex = (int)((dataCode & 1099494850560L) >> 24);

            // The mask covers bits 24–39, and 65535 there means the table was left unset.
            if (tableIndex == 65535)
            {
                return null;
            }

            return tableIndex;
        }

        /// <summary>
        /// 获取行索引
        /// </summary>
        /// <param name="dataCode"></param>
        /// <returns></returns>
        public int? GetRowIndex(long dataCode)
        {
            //行索引占用3字节
            int rowIndex = (int)(dataCode & 16777215L);

            // The mask keeps bits 0–23, and all ones there means no row.
            if (rowIndex == 16777215)
            {
                return null;
            }

            return rowIndex;
        }

        /// <summary>
        /// 是否表编码
        /// </summary>
        /// <param name="dataCode"></param>
        /// <returns></returns>
        public bool IsTableCode(long dataCode)
        {
            if (!IsSourceData(dataCode))
            {
                return false;
            }

            int? blockId = GetBlockId(dataCode);

            if (!blockId.HasValue)
            {
                return false;
            }

            int? tableIndex = GetTableIndex(dataCode);

            if (!tableIndex.HasValue)
            {
                return false;
            }

            int? rowIndex = GetRowIndex(dataCode);
            // A table code has a block and a table but the row field at its unset value, as
            // produced by GetSourceDataCode(3, 2, null).
            if (rowIndex.HasValue)
            {//行索引没赋值，表示表数据编码
                return false;
            }

            return true;
        }

        /// <summary>
        /// 是否行编码
        /// </summary>
        /// <param name="dataCode"></param>
        /// <returns></returns>
        public bool IsRowCode(long dataCode)
        {
            if (!IsSourceData(dataCode))
            {
                return false;
            }

            int? blockId = GetBlockId(dataCode);

            if (!blockId.HasValue)
            {
                return false;
            }

            int? rowIndex = GetRowIndex(dataCode);
            // Any code with a block and a row counts, whatever its table field, so
            // GetSourceDataCode(3, null, 5) is a row code too.
            if (!rowIndex.HasValue)
            {//行索引赋值
                return false;
            }

            return true;
        }

        /// <summary>
        /// 是否在同一张表
        /// </summary>
        /// <param name="dataCodeFirst"></param>
        /// <param name="dataCodeSecond"></param>
        /// <returns></returns>
        public bool AtSameTable(long? dataCodeFirst, long? dataCodeSecond)
        {
            if (!dataCodeFirst.HasValue || !dataCodeSecond.HasValue)
            {
                return false;
            }

            if (!IsSourceData(dataCodeFirst.Value) || !IsSourceData(dataCodeSecond.Value))
            {
                return false;
            }

            int? blockId = GetBlockId(dataCodeFirst.Value);
            int? blockIdSecond = GetBlockId(dataCodeSecond.Value);
            // Two codes without a block compare equal here and go on to the table check.
            if (blockId != blockIdSecond)
            {
                return false;
            }

            int? tableIndex = GetTableIndex(dataCodeFirst.Value);
            // Both codes need a set table index, so two codes with no table are never on the same
            // table.
            if (tableIndex == null || GetTableIndex(dataCodeSecond.Value) == null)
            {
                return false;
            }
            if (tableIndex != GetTableIndex(dataCodeSecond.Value))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// 设置tableindex
        /// </summary>
        /// <param name="dataCode"></param>
        /// <param name="tableIndex"></param>
        /// <returns></returns>
        public long SetTableIndex(long dataCode, int tableIndex)
        {
            // The mask keeps the low 60 bits with the table field cleared, so the old index is
            // replaced rather than added to. For example, a code with table 2 set to table 7 loses
            // 2 << 24 and gains 7 << 24.
            long result = (dataCode & 1152920405111996415L)
                + ((long)tableIndex << 24);

            return result;
        }

        /// <summary>
        /// 设置rowindex
        /// </summary>
        /// <param name="dataCode"></param>
        /// <param name="rowIndex"></param>
        /// <returns></returns>
        public long SetRowIndex(long dataCode, int rowIndex)
        {
            // The mask keeps the low 60 bits with the 24-bit row field cleared, and the new row
            // index is then added into that field.
            long result = (dataCode & 1152921504590069760L) + rowIndex;

            return result;
        }
    }
}
