/*
 * Keeps an RCDB region in two native buffers of the same capacity: a working copy that every edit
 * changes in place, and a mirror that holds the region as it was after the last edit that
 * succeeded. LoadRcdb sizes both buffers from the capacity the native check reports, copies the
 * input in, and seeds the mirror. Serialize copies the working region, at its current size, back
 * out. The ranged Get/Set methods check state and arguments, then call the private Read and Write
 * helpers, which pass a block id, an index and a sub-index (-1 where unused) to the native node
 * calls. Each native add or write ends in SynData when it succeeds and in ReviseData when it
 * fails, so a failed native edit leaves the region as it stood before.
 */
using System;
using System.Runtime.InteropServices;

namespace Rcdb2CLR
{
    /// <summary>
    /// Loading and writing out the region, the ranged data reads and writes, adding records, and
    /// the mirror that undoes a failed change. _regionData is edited in place; _mirrorData holds
    /// the region as it was after the last change that went through.
    /// </summary>
    public partial class Rcdb2
    {
        /// <summary>
        /// The largest region (as grown to its max counts) that is loaded.
        /// </summary>
        private const int MaxRegionSize = 64 * 1024 * 1024;

        /// <summary>
        /// 加载Rcdb区域数据
        /// </summary>
        /// <param name="data">Rcdb区域数据</param>
        /// <returns>成功返回0，失败返回 RCDB_OP_RESULT 中的错误码</returns>
        public unsafe int LoadRcdb(byte[] data)
        {
            // Any region loaded before is released first, and the length is zeroed at once. If
            // this load then fails, every other method sees the object as not initialised.
            FreeData();
            _regionDataLen = 0;
            if (null == data)
                return (int)RcdbOpResult.Rcdb_Param_NotNew;
            int capacity;
            fixed (byte* p = data)
            {
                // The native check returns the capacity the region needs, or a negative number
                // when the bytes are not a valid region. The capacity can be larger than
                // data.Length.
                capacity = Module1.RCDB_CheckRegion(p, data.Length);
            }
            if (0 > capacity)
            {
                _errorCode = RcdbOpResult.Load_File_Fial_DataEx;
                return (int)RcdbOpResult.Load_File_Fial_DataEx;
            }
            // The bound is 64 * 1024 * 1024 = 67,108,864 bytes. For example, a reported capacity
            // of 70,000,000 is refused before anything is allocated.
            if (capacity > MaxRegionSize)
            {
                _errorCode = RcdbOpResult.Load_File_Fial_DataTooLong;
                return (int)RcdbOpResult.Load_File_Fial_DataTooLong;
            }
            // Both buffers get the full capacity, so the mirror can always take a complete copy of
            // the working region, even after it has grown through adds.
            _regionData = (byte*)Module1.malloc((uint)capacity);
            _mirrorData = (byte*)Module1.malloc((uint)capacity);
            if (_regionData == null || _mirrorData == null)
            {
                FreeData();
                _errorCode = RcdbOpResult.Load_new_fail;
                return (int)1;
            }
            // Copies the smaller of the input length and the capacity. For example, 1,000 input
            // bytes with a capacity of 4,096 copy 1,000 bytes; the remaining 3,096 bytes stay as
            // malloc left them.
            Marshal.Copy(data, 0, (IntPtr)_regionData, data.Length < capacity ? data.Length : capacity);
            // The length is read back from the copied region through the native call, not taken
            // from data.Length.
            _regionDataLen = Module1.RCDB_GetRegionSize(_regionData);
            // The loaded state becomes the first point that ReviseData can return to.
            SynData();
            return (int)RcdbOpResult.OK;
        }

        /// <summary>
        /// 输出Rcdb区域数据
        /// </summary>
        /// <param name="data">传出的Rcdb区域数据</param>
        /// <returns>成功返回数据的字节数，失败返回 RCDB_OP_RESULT 中的负整数错误码</returns>
        public unsafe int Serialize(ref byte[] data)
        {
            // A length of 0 marks a region that is not loaded, just as a null pointer does.
            if (_regionData != null && 0 != _regionDataLen)
            {
                // Asks for the region's current size, which can be smaller than the allocated
                // capacity. The output array is exactly that long.
                int size = Module1.RCDB_GetRegionSize(_regionData);
                data = new byte[size];
                Marshal.Copy((IntPtr)_regionData, data, 0, size);
                return size;
            }
            _errorCode = RcdbOpResult.Rcdb_Not_initailed;
            return (int)RcdbOpResult.Rcdb_Not_initailed;
        }

        /// <summary>
        /// 在1d块的末尾添加Ie
        /// </summary>
        /// <param name="blockId">rcdb块id</param>
        /// <param name="ieDatas">每个Ie的数据，长度都等于块的Ie大小</param>
        /// <returns>成功返回添加的Ie数量，失败返回 RCDB_OP_RESULT 中的负整数错误码</returns>
        public unsafe int AddIe(int blockId, byte[][] ieDatas)
        {
            if (_regionData == null || 0 == _regionDataLen)
            {
                _errorCode = RcdbOpResult.Rcdb_Not_initailed;
                return (int)RcdbOpResult.Rcdb_Not_initailed;
            }
            if (null == ieDatas)
                return (int)RcdbOpResult.Rcdb_Param_NotNew;
            // Each getter's negative result is handed back unchanged, so the caller sees the
            // getter's own error code rather than an add error.
            int count = GetBlockIeCount(blockId);
            if (0 > count) return count;
            int max = GetBlockMaxIeCount(blockId);
            if (0 > max) return max;
            int size = GetBlockIeSize(blockId, -1);
            if (0 > size) return size;
            // A full block is refused only when there is something to add. With count 10, max 10
            // and an empty list, this check and the next both pass (10 + 0 is not more than 10),
            // and the method returns 0 further down.
            if (count >= max && 0 < ieDatas.Length)
            {
                _errorCode = RcdbOpResult.Rcdb_AddOneNode_1dIe_Fail_BlockFull;
                return (int)RcdbOpResult.Rcdb_AddOneNode_1dIe_Fail_BlockFull;
            }
            // For example, count 8, max 10 and 3 items give 11 > 10, so the whole add is refused
            // and nothing is written.
            if (count + ieDatas.Length > max)
            {
                _errorCode = RcdbOpResult.Rcdb_AddOneNode_1dIe_Fail_TooManyData;
                return (int)RcdbOpResult.Rcdb_AddOneNode_1dIe_Fail_TooManyData;
            }
            // Every length is checked before anything is written, and a null entry counts as a
            // wrong length. The error code depends on the count: one item gets the single-buffer
            // code, more items get the "some buffer" code.
            if (!SameSize(ieDatas, size))
            {
                _errorCode = 1 == ieDatas.Length ? RcdbOpResult.Rcdb_AddOneNode_1dIe_Fail_BufferLenNotEqualIeSize : RcdbOpResult.Rcdb_AddOneNode_1dIe_Fail_SomeBufferLenNotEqualIeSize;
                return 1 == ieDatas.Length ? (int)RcdbOpResult.Rcdb_AddOneNode_1dIe_Fail_BufferLenNotEqualIeSize : (int)RcdbOpResult.Rcdb_AddOneNode_1dIe_Fail_SomeBufferLenNotEqualIeSize;
            }
            if (0 == ieDatas.Length) return 0;
            int r;
            // Join lays the items end to end, with item i at byte i * size. For example, 3 items
            // of size 4 make 12 bytes, with the third item at byte 8. The buffer is pinned only
            // for the native call.
            fixed (byte* p = Join(ieDatas, size))
            {
                // The current count is passed as the position to add at, so the new Ie go after
                // the existing ones.
                r = Module1.RCDB_AddOneNode(_regionData, p, blockId, count, ieDatas.Length);
            }
            if (0 > r)
            {
                // The native add may have changed part of the region before it failed, so the
                // region is copied back from the mirror.
                ReviseData();
                _errorCode = 1 == ieDatas.Length ? RcdbOpResult.Rcdb_AddOneNode_1dIe_Fail : RcdbOpResult.Rcdb_AddOneNode_1dMulteIe_Fail;
                return 1 == ieDatas.Length ? (int)RcdbOpResult.Rcdb_AddOneNode_1dIe_Fail : (int)RcdbOpResult.Rcdb_AddOneNode_1dMulteIe_Fail;
            }
            // On success the mirror takes the grown region, and r, the number of Ie added, goes
            // back to the caller.
            SynData();
            return r;
        }

        /// <summary>
        /// 在2d块的指定Oe的末尾添加Ie
        /// </summary>
        /// <param name="blockId">rcdb块id</param>
        /// <param name="oe">oe编号</param>
        /// <param name="ieDatas">每个Ie的数据，长度都等于Oe的Ie大小</param>
        /// <returns>成功返回添加的Ie数量，失败返回 RCDB_OP_RESULT 中的负整数错误码</returns>
        public unsafe int AddIe(int blockId, int oe, byte[][] ieDatas)
        {
            if (_regionData == null || 0 == _regionDataLen)
            {
                _errorCode = RcdbOpResult.Rcdb_Not_initailed;
                return (int)RcdbOpResult.Rcdb_Not_initailed;
            }
            if (null == ieDatas)
                return (int)RcdbOpResult.Rcdb_Param_NotNew;
            // Same steps as the 1d form, except that the count, the maximum and the Ie size all
            // belong to the given oe.
            int count = GetBlockIeCount(blockId, oe);
            if (0 > count) return count;
            int max = GetBlockMaxIeCount(blockId, oe);
            if (0 > max) return max;
            int size = GetBlockIeSize(blockId, oe, -1);
            if (0 > size) return size;
            if (count >= max && 0 < ieDatas.Length)
            {
                _errorCode = RcdbOpResult.Rcdb_AddOneNode_2dIe_Fail_OeFull;
                return (int)RcdbOpResult.Rcdb_AddOneNode_2dIe_Fail_OeFull;
            }
            if (count + ieDatas.Length > max)
            {
                _errorCode = RcdbOpResult.Rcdb_AddOneNode_2dIe_Fail_TooManyData;
                return (int)RcdbOpResult.Rcdb_AddOneNode_2dIe_Fail_TooManyData;
            }
            if (!SameSize(ieDatas, size))
            {
                _errorCode = 1 == ieDatas.Length ? RcdbOpResult.Rcdb_AddOneNode_2dIe_Fail_BufferLenNotEqualIeSize : RcdbOpResult.Rcdb_AddOneNode_2dIe_Fail_SomeBufferLenNotEqualIeSize;
                return 1 == ieDatas.Length ? (int)RcdbOpResult.Rcdb_AddOneNode_2dIe_Fail_BufferLenNotEqualIeSize : (int)RcdbOpResult.Rcdb_AddOneNode_2dIe_Fail_SomeBufferLenNotEqualIeSize;
            }
            if (0 == ieDatas.Length) return 0;
            int r;
            fixed (byte* p = Join(ieDatas, size))
            {
                r = Module1.RCDB_AddOneNode(_regionData, p, blockId, oe, count, ieDatas.Length);
            }
            if (0 > r)
            {
                ReviseData();
                _errorCode = 1 == ieDatas.Length ? RcdbOpResult.Rcdb_AddOneNode_2dIe_Fail : RcdbOpResult.Rcdb_AddOneNode_2dMulteIe_Fail;
                return 1 == ieDatas.Length ? (int)RcdbOpResult.Rcdb_AddOneNode_2dIe_Fail : (int)RcdbOpResult.Rcdb_AddOneNode_2dMulteIe_Fail;
            }
            SynData();
            return r;
        }

        /// <summary>
        /// 获取基本块及1d/2d块的数据中从offset起len个字节
        /// </summary>
        /// <returns>成功获取的数据字节数，失败返回 RCDB_OP_RESULT 中的负整数错误码</returns>
        public unsafe int GetBlockData(int blockId, int offset, int len, ref byte[] data)
        {
            if (_regionData == null || 0 == _regionDataLen)
            {
                _errorCode = RcdbOpResult.Rcdb_Not_initailed;
                return (int)RcdbOpResult.Rcdb_Not_initailed;
            }
            // Only negative values are refused here. Whether offset + len fits inside the block is
            // left to the native read.
            if (0 > offset || 0 > len)
            {
                _errorCode = RcdbOpResult.Rcdb_GetBlockData_ParamError;
                return (int)RcdbOpResult.Rcdb_GetBlockData_ParamError;
            }
            // Only the sign of the native result is tested. On success the method returns len, not
            // the native value.
            if (0 > Read(blockId, -1, -1, offset, len, ref data))
            {
                _errorCode = RcdbOpResult.Rcdb_ReadNodePtr_BasicBlock_Fail;
                return (int)RcdbOpResult.Rcdb_ReadNodePtr_BasicBlock_Fail;
            }
            return len;
        }

        /// <summary>
        /// 设置基本块及1d/2d块的数据中从offset起len个字节
        /// </summary>
        /// <returns>成功设置的数据字节数，失败返回 RCDB_OP_RESULT 中的负整数错误码</returns>
        public unsafe int SetBlockData(int blockId, int offset, int len, byte[] data)
        {
            if (_regionData == null || 0 == _regionDataLen)
            {
                _errorCode = RcdbOpResult.Rcdb_Not_initailed;
                return (int)RcdbOpResult.Rcdb_Not_initailed;
            }
            // data may be longer than len; only its first len bytes are written.
            if (null == data || 0 > offset || 0 > len || data.Length < len)
            {
                _errorCode = RcdbOpResult.Rcdb_SetBlockData_ParamError;
                return (int)RcdbOpResult.Rcdb_SetBlockData_ParamError;
            }
            // Write restores or syncs the mirror by itself, so a failed write keeps no partial
            // change.
            if (0 > Write(blockId, -1, -1, offset, len, data))
            {
                _errorCode = RcdbOpResult.Rcdb_WriteNodePtr_Fail;
                return (int)RcdbOpResult.Rcdb_WriteNodePtr_Fail;
            }
            return len;
        }

        /// <summary>
        /// 获取1d块的指定Ie的数据中从offset起len个字节
        /// </summary>
        /// <returns>成功获取的数据字节数，失败返回 RCDB_OP_RESULT 中的负整数错误码</returns>
        public unsafe int GetBlockIeData(int blockId, int ie, int offset, int len, ref byte[] data)
        {
            if (_regionData == null || 0 == _regionDataLen)
            {
                _errorCode = RcdbOpResult.Rcdb_Not_initailed;
                return (int)RcdbOpResult.Rcdb_Not_initailed;
            }
            if (0 > ie || 0 > offset || 0 > len)
            {
                _errorCode = RcdbOpResult.Rcdb_GetBlockIeData_ParamError;
                return (int)RcdbOpResult.Rcdb_GetBlockIeData_ParamError;
            }
            // ie must be below the block's current Ie count. For example, with 5 Ie, indexes 0 to
            // 4 are read and 5 is refused.
            int iecount = GetBlockIeCount(blockId);
            if (0 > iecount) return iecount;
            if (ie >= iecount)
            {
                _errorCode = RcdbOpResult.Rcdb_GetBlockIeData_ParamError_ieOverCount;
                return (int)RcdbOpResult.Rcdb_GetBlockIeData_ParamError_ieOverCount;
            }
            if (0 > Read(blockId, ie, -1, offset, len, ref data))
            {
                _errorCode = RcdbOpResult.Rcdb_ReadNodePtr_1dIe_Fail;
                return (int)RcdbOpResult.Rcdb_ReadNodePtr_1dIe_Fail;
            }
            return len;
        }

        /// <summary>
        /// 获取2d块的指定Oe中指定Ie的数据中从offset起len个字节
        /// </summary>
        /// <returns>成功获取的数据字节数，失败返回 RCDB_OP_RESULT 中的负整数错误码</returns>
        public unsafe int GetBlockIeData(int blockId, int oe, int ie, int offset, int len, ref byte[] data)
        {
            if (_regionData == null || 0 == _regionDataLen)
            {
                _errorCode = RcdbOpResult.Rcdb_Not_initailed;
                return (int)RcdbOpResult.Rcdb_Not_initailed;
            }
            if (0 > oe || 0 > ie || 0 > offset || 0 > len)
            {
                _errorCode = RcdbOpResult.Rcdb_GetBlockIeData_2dIe_ParamError;
                return (int)RcdbOpResult.Rcdb_GetBlockIeData_2dIe_ParamError;
            }
            // The bound on ie is the Ie count of this oe, not of the whole block.
            int iecount = GetBlockIeCount(blockId, oe);
            if (0 > iecount) return iecount;
            if (ie >= iecount)
            {
                _errorCode = RcdbOpResult.Rcdb_GetBlockIeData_2dIe_Fail_ieOverCount;
                return (int)RcdbOpResult.Rcdb_GetBlockIeData_2dIe_Fail_ieOverCount;
            }
            if (0 > Read(blockId, oe, ie, offset, len, ref data))
            {
                _errorCode = RcdbOpResult.Rcdb_ReadNodePtr_2dIe_Fail;
                return (int)RcdbOpResult.Rcdb_ReadNodePtr_2dIe_Fail;
            }
            return len;
        }

        /// <summary>
        /// 设置1d块的指定Ie的数据中从offset起len个字节
        /// </summary>
        /// <returns>成功设置的数据字节数，失败返回 RCDB_OP_RESULT 中的负整数错误码</returns>
        public unsafe int SetBlockIeData(int blockId, int ie, int offset, int len, byte[] data)
        {
            if (_regionData == null || 0 == _regionDataLen)
            {
                _errorCode = RcdbOpResult.Rcdb_Not_initailed;
                return (int)RcdbOpResult.Rcdb_Not_initailed;
            }
            if (null == data || 0 > ie || 0 > offset || 0 > len || data.Length < len)
            {
                _errorCode = RcdbOpResult.Rcdb_SetBlockIeData_ParamError;
                return (int)RcdbOpResult.Rcdb_SetBlockIeData_ParamError;
            }
            if (0 > Write(blockId, ie, -1, offset, len, data))
            {
                _errorCode = RcdbOpResult.Rcdb_WriteNodePtr_1dIe_Fail;
                return (int)RcdbOpResult.Rcdb_WriteNodePtr_1dIe_Fail;
            }
            return len;
        }

        /// <summary>
        /// 设置2d块的指定Oe中指定Ie的数据中从offset起len个字节
        /// </summary>
        /// <returns>成功设置的数据字节数，失败返回 RCDB_OP_RESULT 中的负整数错误码</returns>
        public unsafe int SetBlockIeData(int blockId, int oe, int ie, int offset, int len, byte[] data)
        {
            if (_regionData == null || 0 == _regionDataLen)
            {
                _errorCode = RcdbOpResult.Rcdb_Not_initailed;
                return (int)RcdbOpResult.Rcdb_Not_initailed;
            }
            if (null == data || 0 > oe || 0 > ie || 0 > offset || 0 > len || data.Length < len)
            {
                _errorCode = RcdbOpResult.Rcdb_SetBlockIeData_2dIe_ParamError;
                return (int)RcdbOpResult.Rcdb_SetBlockIeData_2dIe_ParamError;
            }
            // The ie bound is checked before the write, so only an Ie that already exists in this
            // oe can be changed.
            int iecount = GetBlockIeCount(blockId, oe);
            if (0 > iecount) return iecount;
            if (ie >= iecount)
            {
                _errorCode = RcdbOpResult.Rcdb_SetBlockIeData_2dIe_Fail_ieOverCount;
                return (int)RcdbOpResult.Rcdb_SetBlockIeData_2dIe_Fail_ieOverCount;
            }
            if (0 > Write(blockId, oe, ie, offset, len, data))
            {
                _errorCode = RcdbOpResult.Rcdb_WriteNodePtr_2dIe_Fail;
                return (int)RcdbOpResult.Rcdb_WriteNodePtr_2dIe_Fail;
            }
            return len;
        }

        /// <summary>
        /// Puts the region back as it was after the last change that went through.
        /// </summary>
        private unsafe void ReviseData()
        {
            // The copy length is the mirror's size, so a region that a failed add had grown
            // shrinks back to the last good size.
            Module1.memcpy(_regionData, _mirrorData, (uint)Module1.RCDB_GetRegionSize(_mirrorData));
            // The length is read again after the copy so that it matches the restored region.
            _regionDataLen = Module1.RCDB_GetRegionSize(_regionData);
        }

        /// <summary>
        /// Takes the changed region as the one to go back to.
        /// </summary>
        private unsafe void SynData()
        {
            // The new length has to be read first, because it sets how many bytes go into the
            // mirror.
            _regionDataLen = Module1.RCDB_GetRegionSize(_regionData);
            Module1.memcpy(_mirrorData, _regionData, (uint)_regionDataLen);
        }

        /// <summary>
        /// data is reused when it is already len bytes long, otherwise replaced.
        /// </summary>
        private unsafe int Read(int blockId, int index, int subIndex, int offset, int len, ref byte[] data)
        {
            // A new array is made when data is null or has the wrong length. The caller's
            // reference is replaced even if the native read then fails.
            if (null == data || data.Length != len)
                data = new byte[len];
            fixed (byte* p = data)
            {
                // Returns the native result as it is; callers test only whether it is negative.
                return Module1.RCDB_ReadNodePtr(_regionData, blockId, index, subIndex, offset, len, p);
            }
        }

        private unsafe int Write(int blockId, int index, int subIndex, int offset, int len, byte[] data)
        {
            int r;
            // No length check is made here; every caller first makes sure data.Length is at least
            // len.
            fixed (byte* p = data)
            {
                r = Module1.RCDB_WriteNodePtr(_regionData, blockId, index, subIndex, offset, len, p);
            }
            // Whether the write fails or succeeds, the mirror and the region match again
            // afterwards.
            if (0 > r)
                ReviseData();
            else
                SynData();
            return r;
        }

        /// <summary>
        /// An empty array returns true, which lets an empty add reach the return of 0 in AddIe.
        /// </summary>
        private static bool SameSize(byte[][] ieDatas, int size)
        {
            foreach (byte[] ieData in ieDatas)
            {
                if (null == ieData || ieData.Length != size) return false;
            }
            return true;
        }

        private static byte[] Join(byte[][] ieDatas, int size)
        {
            // Takes exactly size bytes from each item; SameSize has already made sure every item
            // is that long.
            var all = new byte[ieDatas.Length * size];
            for (int i = 0; i < ieDatas.Length; i++)
                Buffer.BlockCopy(ieDatas[i], 0, all, i * size, size);
            return all;
        }
    }
}
