/*
 * Wraps a native region buffer in a disposable managed class whose two native pointers are
 * released through Module1.free. Each method that calls native code first requires a non-null
 * region pointer and a non-zero length; otherwise it records and returns Rcdb_Not_initailed. Most
 * methods then pass the region pointer to a Module1.RCDB_ function and turn a negative result into
 * a method-specific RcdbOpResult code cast to int, stored as the last error. Non-negative results
 * pass through unchanged. Data accessors first fetch a size here, check the caller's buffer
 * against it, then forward 0 and that size to wider overloads. Removal and addition call
 * ReviseData on native failure and SynData on success, and an ApplicationException is logged to
 * the console and rethrown wrapped in RcdbClrException.
 */
using System;
using System.Runtime.InteropServices;

namespace Rcdb2CLR
{
    /// <summary>
    /// Rcdb类型，基本块0，1d块1，2d块2
    /// </summary>
    public enum RcdbClrBlockType
    {
        /// <summary>
        /// GetBlockType returns these same numbers as plain ints, deciding between 0 and 1 from the
        /// block's maximum IE count.
        /// </summary>
        Basic_Block = 0,
        D1_Block = 1,
        D2_Block = 2,
    }
    public partial class Rcdb2 : IDisposable
    {
        #region 成员变量

        /// <summary>
        /// Native buffer that every RCDB_ call operates on; FreeData frees it with Module1.free and
        /// resets it to null.
        /// </summary>
        private unsafe byte* _regionData;
        /// <summary>
        /// Freed and nulled together with _regionData by FreeData.
        /// </summary>
        private unsafe byte* _mirrorData;
        /// <summary>
        /// Must be non-zero, together with a non-null _regionData, before any native-backed call
        /// proceeds.
        /// </summary>
        private int _regionDataLen;
        /// <summary>
        /// Last recorded error. Successful calls do not reset it, so after a failed GetBlockSize
        /// followed by a successful GetBlockCount, GetLastErrorCode still reports
        /// Rcdb_GetBlockSize_Fail.
        /// </summary>
        private RcdbOpResult _errorCode;
        #endregion

        /// <summary>
        /// Starts with null buffers and zero length, so every native-backed call returns
        /// Rcdb_Not_initailed until both fields are set.
        /// </summary>
        public unsafe Rcdb2()
        {
            _regionData = null;
            _mirrorData = null;
            _regionDataLen = 0;
            _errorCode = RcdbOpResult.OK;
        }
        #region Start Generated Code
        /// <summary>
        /// Frees both native buffers without suppressing finalization; a later finalizer or Dispose
        /// then finds null pointers and frees nothing more.
        /// </summary>
        private void Release()
        {
            FreeData();
        }
        private unsafe void FreeData()
        {
            // The field is tested through a local and cleared after freeing, so repeated calls
            // such as Dispose followed by the finalizer find null and do not free the same block
            // twice.
            byte* tempRegionData = _regionData;
            if (tempRegionData != null)
            {
                Module1.free(tempRegionData);
                _regionData = null;
            }
            byte* tempMirrorData = _mirrorData;
            if (tempMirrorData != null)
            {
                Module1.free(tempMirrorData);
                _mirrorData = null;
            }
        }
        ~Rcdb2()
        {
            // Passes false, but Dispose(bool) ignores the flag and frees the same native buffers
            // on both paths.
            Dispose(false);
        }
        protected unsafe virtual void Dispose([MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] Boolean disposing)
        {
            FreeData();
        }
        public void Dispose()
        {
            this.Dispose(true);
            // Keeps the finalizer from running again once the native memory has been released
            // here.
            GC.SuppressFinalize(this);
        }
        #endregion End Generated Code
        #region 公有函数

        /// <summary>
        /// 获取Rcdb区域ID
        /// </summary>
        /// <returns>成功返回一个非负的区域ID，失败返回 RCDB_OP_RESULT 中的负整数错误码</returns>
        public unsafe int GetRegionID()
        {
            if (_regionData != null && 0 != _regionDataLen)
            {
                try
                {
                    int r = Module1.RCDB_GetRegionID(_regionData);

                    if (0 > r)
                    {
                        _errorCode = RcdbOpResult.Rcdb_GetRegionID_Fail;
                        return (int)RcdbOpResult.Rcdb_GetRegionID_Fail;
                    }
                    else
                        return r;
                }
                catch (ApplicationException ex)
                {
                    // Only ApplicationException is intercepted in these wrappers; other exception
                    // types propagate unlogged and unwrapped.
                    Console.WriteLine("GetRegionId() failed, \nMessage ---\n{0}\nSource: ---\n{1}\nStackTrace ---\n{2}\nTargetSite ---{3}\n", new object[] { ex.Message, ex.Source, ex.StackTrace, ex.TargetSite });
                    // The caught exception becomes InnerException of the wrapper, so callers can
                    // still reach the native-side details.
                    throw new RcdbClrException(string.Format("GetRegionId() failed"), ex);
                }
            }
            else
            {
                _errorCode = RcdbOpResult.Rcdb_Not_initailed;
                return (int)RcdbOpResult.Rcdb_Not_initailed;
            }
        }
        /// <summary>
        /// 获取Rcdb区域中的Block数量
        /// </summary>
        /// <returns>成功返回一个非负的Block数量，失败返回 RCDB_OP_RESULT 中的负整数错误码</returns>
        public unsafe int GetBlockCount()
        {
            if (_regionData != null && 0 != _regionDataLen)
            {
                try
                {
                    // A negative count maps to Rcdb_GetBlockCount_Fail; zero is a valid count and
                    // is returned as is.
                    int r = Module1.RCDB_GetBlockCount(_regionData);
                    if (0 > r)
                    {
                        _errorCode = RcdbOpResult.Rcdb_GetBlockCount_Fail;
                        return (int)RcdbOpResult.Rcdb_GetBlockCount_Fail;
                    }
                    else
                        return r;
                }
                catch (ApplicationException ex)
                {
                    Console.WriteLine("GetBlockCount() failed, \nMessage ---\n{0}\nSource: ---\n{1}\nStackTrace ---\n{2}\nTargetSite ---{3}\n", new object[] { ex.Message, ex.Source, ex.StackTrace, ex.TargetSite });
                    throw new RcdbClrException(string.Format("GetBlockCount() failed"), ex);
                }
            }
            else
            {
                _errorCode = RcdbOpResult.Rcdb_Not_initailed;
                return (int)RcdbOpResult.Rcdb_Not_initailed;
            }
        }
        /// <summary>
        /// 获取Rcdb区域中的记录的编号数组
        /// </summary>
        /// <param name="idlist">传出记录编号数组参数，rcdb更新此数组</param>
        /// <returns>成功返回一个非负的读取的ID的数量值，失败返回 RCDB_OP_RESULT 中的负整数错误码</returns>
        public unsafe int GetBlockIdList(ref short[] idlist)
        {
            if (_regionData != null && 0 != _regionDataLen)
            {
                try
                {
                    // The block count sizes the native ID buffer: for 3 blocks, 3 * sizeof(UInt16)
                    // = 6 bytes are allocated.
                    int r = Module1.RCDB_GetBlockCount(_regionData);
                    if (0 > r)
                    {
                        _errorCode = RcdbOpResult.Rcdb_GetBlockCount_Fail;
                        return (int)RcdbOpResult.Rcdb_GetBlockCount_Fail;
                    }
                    UInt16* idl = (UInt16*)Module1.malloc((uint)(r * sizeof(UInt16)));
                    // The native call fills idl, and its return value serves only as a failure
                    // test; r from the count call decides how many entries are copied.
                    int idListResult = Module1.RCDB_GetBlockIdList(_regionData, idl);
                    if (0 > idListResult)
                    {
                        // Released before returning, so the native buffer does not outlive this
                        // failure path.
                        Module1.free(idl);
                        _errorCode = RcdbOpResult.Rcdb_GetBlockIdList_Fail;
                        return (int)RcdbOpResult.Rcdb_GetBlockIdList_Fail;
                    }

                    // A caller's array is reused only when its length already equals the block
                    // count; otherwise it is replaced, which is why idlist is passed by ref.
                    if (null == idlist || idlist.Length != r)
                    {
                        idlist = new short[r];
                    }
                    for (int i = 0; i < r; i++)
                    {
                        // Each unsigned 16-bit ID is cast to short, so IDs above 32767 appear
                        // negative: 40000 becomes -25536.
                        idlist[i] = (short)idl[i];
                    }
                    Module1.free(idl);

                    // Equals r here, because the array was sized to the count just above.
                    return idlist.Length;
                }
                catch (ApplicationException ex)
                {
                    Console.WriteLine("GetBlockIdList() failed, \nMessage ---\n{0}\nSource: ---\n{1}\nStackTrace ---\n{2}\nTargetSite ---{3}\n", new object[] { ex.Message, ex.Source, ex.StackTrace, ex.TargetSite });
                    throw new RcdbClrException(string.Format("GetBlockIdList() failed"), ex);
                }
            }
            else
            {
                _errorCode = RcdbOpResult.Rcdb_Not_initailed;
                return (int)RcdbOpResult.Rcdb_Not_initailed;
            }
        }
        /// <summary>
        /// 获取Rcdb区域中的指定的blockID的Block类型
        /// </summary>
        /// <param name="blockId">blockID</param>
        /// <returns>成功[基本块：0，一维：1，二维：2],失败返回 RCDB_OP_RESULT 中的负整数错误码</returns>
        public unsafe int GetBlockType(int blockId)
        {
            if (_regionData != null && 0 != _regionDataLen)
            {
                try
                {
                    // A negative native type is returned unchanged without updating _errorCode,
                    // and type 0 is split further below.
                    int r = Module1.RCDB_GetBlockType(_regionData, blockId);
                    if (0 > r) return r;
                    if (0 == r)
                    {
                        // A native type 0 block counts as 1D when its maximum IE count exceeds 1:
                        // a max of 5 gives 1, while a max of 1 or 0 gives 0. A negative max count
                        // is returned as its own error code.
                        int maxCount = GetBlockMaxIeCount(blockId);
                        if (0 > maxCount) return maxCount;
                        r = ((1 < maxCount) ? 1 : 0);
                    }
                    else
                    {
                        // Any other non-negative native type is reported as 2.
                        r = 2;
                    }
                    return r;
                }
                catch (ApplicationException ex)
                {
                    Console.WriteLine("GetBlockType() failed, \nMessage ---\n{0}\nSource: ---\n{1}\nStackTrace ---\n{2}\nTargetSite ---{3}\n", new object[] { ex.Message, ex.Source, ex.StackTrace, ex.TargetSite });
                    throw new RcdbClrException(string.Format("GetBlockType() failed"), ex);
                }
            }
            else
            {
                _errorCode = RcdbOpResult.Rcdb_Not_initailed;
                return (int)RcdbOpResult.Rcdb_Not_initailed;
            }
        }
        /// <summary>
        /// 获取Rcdb区域中的指定的blockID的Block数据大小,基本块，1d/2d块：所有数据，
        /// </summary>
        /// <param name="blockId">blockID</param>
        /// <returns>成功获取数据的ie数(基本块返回1),失败返回 RCDB_OP_RESULT 中的负整数错误码</returns>
        public unsafe int GetBlockSize(int blockId)
        {
            if (_regionData != null && 0 != _regionDataLen)
            {
                try
                {
                    // Uses the two-argument native size call for the whole block; GetBlockData and
                    // SetBlockData take their lengths from this result.
                    int r = Module1.RCDB_GetRcdbNodeDataSize(_regionData, blockId);
                    if (0 > r)
                    {
                        _errorCode = RcdbOpResult.Rcdb_GetBlockSize_Fail;
                        return (int)RcdbOpResult.Rcdb_GetBlockSize_Fail;
                    }
                    else
                        return r;
                }
                catch (ApplicationException ex)
                {
                    Console.WriteLine("GetBlockSize() failed, \nMessage ---\n{0}\nSource: ---\n{1}\nStackTrace ---\n{2}\nTargetSite ---{3}\n", new object[] { ex.Message, ex.Source, ex.StackTrace, ex.TargetSite });
                    throw new RcdbClrException(string.Format("GetBlockSize() failed"), ex);
                }
            }
            else
            {
                _errorCode = RcdbOpResult.Rcdb_Not_initailed;
                return (int)RcdbOpResult.Rcdb_Not_initailed;
            }
        }
        /// <summary>
        /// 获取Rcdb区域中的指定的blockID的Block数据
        /// 基本块：单个值 
        /// 1d/2d块：所有数据，即oe*ie*size的数据
        /// </summary>
        /// <param name="blockId">block编号</param>
        /// <param name="data">传出的数据</param>
        /// <returns>成功获取的数据个数，失败 RCDB_OP_RESULT 中的负整数错误码 </returns>
        public int GetBlockData(int blockId, ref byte[] data)
        {
            int r = GetBlockSize(blockId);
            // A zero size returns 0 without calling the overload, and a negative size is returned
            // as the error code.
            if (0 >= r) return r;
            // Reads the whole block by passing 0 and the full size r to the four-argument
            // overload.
            return GetBlockData(blockId, 0, r, ref data);
        }
        /// <summary>
        /// 设置Rcdb区域中的指定的blockID的Block数据
        /// 基本块：单个值 
        /// 1d/2d块：所有数据，即oe*ie*size的数据
        /// </summary>
        /// <param name="blockId">基本块及1d/2d块的block编号</param>
        /// <param name="data">要设置的数据</param>
        /// <returns>成功设置的block的Oe数量，失败 RCDB_OP_RESULT 中的负整数错误码</returns>
        public int SetBlockData(int blockId, byte[] data)
        {
            int r = GetBlockSize(blockId);
            // A zero-size block returns 0 before data is examined, so even null data is accepted
            // for it.
            if (0 >= r) return r;
            // Null data returns Rcdb_Param_NotNew without recording it in _errorCode.
            if (null == data)
                return (int)RcdbOpResult.Rcdb_Param_NotNew;
            else if (data.Length != r)
            {
                // The length must match exactly: a 16-byte block rejects both a 12-byte and a
                // 20-byte buffer.
                _errorCode = RcdbOpResult.Rcdb_SetBlockData_ParamError_BufferLenNotEqualBlockSize;
                return (int)RcdbOpResult.Rcdb_SetBlockData_ParamError_BufferLenNotEqualBlockSize;
            }
            // Writes the whole block through the four-argument overload, passing 0 and the full
            // size.
            return SetBlockData(blockId, 0, r, data);
        }
        /// <summary>
        /// 获取Rcdb区域中的指定的blockID的Ie数量
        /// </summary>
        /// <param name="blockId">block编号</param>
        /// <param name="oe">oe编号</param>
        /// <returns></returns>
        public unsafe int GetBlockIeCount(int blockId, int oe)
        {
            if (_regionData != null && 0 != _regionDataLen)
            {
                // GetBlockOeCount checks initialization and records its own failure code, which is
                // returned unchanged here.
                int oeCount = GetBlockOeCount(blockId);
                if (0 > oeCount) return oeCount;
                // Only the upper bound is tested here: with 3 OEs, oe 3 is rejected while 0 to 2
                // proceed. The 2D RemoveIe rejects negative indices before calling this.
                if (oe >= oeCount)
                {
                    _errorCode = RcdbOpResult.Rcdb_2dBlockOp_Fail_oeOverCount;
                    return (int)RcdbOpResult.Rcdb_2dBlockOp_Fail_oeOverCount;
                }
                try
                {
                    // Unlike the one-argument overload, this passes the actual oe, so the count is
                    // taken under that OE.
                    int r = Module1.RCDB_GetChildCount(_regionData, blockId, oe);
                    if (0 > r)
                    {
                        _errorCode = RcdbOpResult.RCDB_GetChildCount_2dIe_Fail;
                        return (int)RcdbOpResult.RCDB_GetChildCount_2dIe_Fail;
                    }
                    else
                        return r;
                }
                catch (ApplicationException ex)
                {
                    Console.WriteLine("GetBlockIeCount() failed, \nMessage ---\n{0}\nSource: ---\n{1}\nStackTrace ---\n{2}\nTargetSite ---{3}\n", new object[] { ex.Message, ex.Source, ex.StackTrace, ex.TargetSite });
                    throw new RcdbClrException(string.Format("GetBlockIeCount() failed"), ex);
                }
            }
            else
            {
                _errorCode = RcdbOpResult.Rcdb_Not_initailed;
                return (int)RcdbOpResult.Rcdb_Not_initailed;
            }
        }
        /// <summary>
        /// 获取Rcdb区域中的指定的blockID的Ie数量
        /// </summary>
        /// <param name="blockId">block编号</param>
        /// <returns></returns>
        public unsafe int GetBlockIeCount(int blockId)
        {
            if (_regionData != null && 0 != _regionDataLen)
            {
                try
                {
                    // Makes the same native call with the same -1 argument as GetBlockOeCount;
                    // only the recorded error code differs.
                    int r = Module1.RCDB_GetChildCount(_regionData, blockId, -1);
                    if (0 > r)
                    {
                        _errorCode = RcdbOpResult.Rcdb_GetChildCount_Fail;
                        return (int)RcdbOpResult.Rcdb_GetChildCount_Fail;
                    }
                    else
                        return r;
                }
                catch (ApplicationException ex)
                {
                    Console.WriteLine("GetBlockIeCount() failed, \nMessage ---\n{0}\nSource: ---\n{1}\nStackTrace ---\n{2}\nTargetSite ---{3}\n", new object[] { ex.Message, ex.Source, ex.StackTrace, ex.TargetSite });
                    throw new RcdbClrException(string.Format("GetBlockIeCount() failed"), ex);
                }
            }
            else
            {
                _errorCode = RcdbOpResult.Rcdb_Not_initailed;
                return (int)RcdbOpResult.Rcdb_Not_initailed;
            }
        }
        /// <summary>
        /// 获取Rcdb区域中的指定的blockID的OE的最大Ie数量
        /// </summary>
        /// <param name="blockId">block编号</param>
        /// <param name="oe">oe编号</param>
        /// <returns></returns>
        public unsafe int GetBlockMaxIeCount(int blockId, int oe)
        {
            if (_regionData != null && 0 != _regionDataLen)
            {
                try
                {
                    // Validates oe the same way GetBlockIeCount(blockId, oe) does, but inside the
                    // try block.
                    int oeCount = GetBlockOeCount(blockId);
                    if (0 > oeCount) return oeCount;
                    if (oe >= oeCount)
                    {
                        _errorCode = RcdbOpResult.Rcdb_2dBlockOp_Fail_oeOverCount;
                        return (int)RcdbOpResult.Rcdb_2dBlockOp_Fail_oeOverCount;
                    }
                    // Passes the validated oe; the single-argument overloads pass -1 instead.
                    int r = Module1.RCDB_GetMaxChildCount(_regionData, blockId, oe);
                    if (0 > r)
                    {
                        _errorCode = RcdbOpResult.Rcdb_GetMaxChildCount_2dIe_Fail;
                        return (int)RcdbOpResult.Rcdb_GetMaxChildCount_2dIe_Fail;
                    }
                    else
                        return r;
                }
                catch (ApplicationException ex)
                {
                    Console.WriteLine("GetBlockMaxOeCount() failed, \nMessage ---\n{0}\nSource: ---\n{1}\nStackTrace ---\n{2}\nTargetSite ---{3}\n", new object[] { ex.Message, ex.Source, ex.StackTrace, ex.TargetSite });
                    throw new RcdbClrException(string.Format("GetBlockMaxIeCount() failed"), ex);
                }
            }
            else
            {
                _errorCode = RcdbOpResult.Rcdb_Not_initailed;
                return (int)RcdbOpResult.Rcdb_Not_initailed;
            }
        }
        /// <summary>
        /// 获取Rcdb区域中的指定的blockID的IE的最大数量
        /// </summary>
        /// <param name="blockId">block编号</param>
        /// <returns></returns>
        public unsafe int GetBlockMaxIeCount(int blockId)
        {
            if (_regionData != null && 0 != _regionDataLen)
            {
                try
                {
                    // Makes the same native call as GetBlockMaxOeCount; GetBlockType uses this
                    // result to tell basic blocks from 1D blocks.
                    int r = Module1.RCDB_GetMaxChildCount(_regionData, blockId, -1);
                    if (0 > r)
                    {
                        _errorCode = RcdbOpResult.Rcdb_GetMaxChildCount_Fail;
                        return (int)RcdbOpResult.Rcdb_GetMaxChildCount_Fail;
                    }
                    else
                        return r;
                }
                catch (ApplicationException ex)
                {
                    Console.WriteLine("GetBlockIeCount() failed, \nMessage ---\n{0}\nSource: ---\n{1}\nStackTrace ---\n{2}\nTargetSite ---{3}\n", new object[] { ex.Message, ex.Source, ex.StackTrace, ex.TargetSite });
                    throw new RcdbClrException(string.Format("GetBlockIeCount() failed"), ex);
                }
            }
            else
            {
                _errorCode = RcdbOpResult.Rcdb_Not_initailed;
                return (int)RcdbOpResult.Rcdb_Not_initailed;
            }
        }
        /// <summary>
        /// 获取Rcdb区域中的指定的blockID的oe/ie的数据size
        /// </summary>
        /// <param name="blockId">block编号</param>
        /// <param name="oe">oe编号</param>
        /// <param name="ie">ie编号（oe编号）</param>
        /// <returns>成功返回数据大小，失败返回 RCDB_OP_RESULT 中的负整数错误码</returns>
        public unsafe int GetBlockIeSize(int blockId, int oe, int ie)
        {
            if (_regionData != null && 0 != _regionDataLen)
            {
                try
                {
                    // Four-argument native size call for one IE under one OE; GetBlockIeData and
                    // SetBlockIeData take their buffer lengths from it.
                    int r = Module1.RCDB_GetRcdbNodeDataSize(_regionData, blockId, oe, ie);
                    if (0 > r)
                    {
                        _errorCode = RcdbOpResult.Rcdb_GetRcdbNodeDataSize_2dIe_Fail;
                        return (int)RcdbOpResult.Rcdb_GetRcdbNodeDataSize_2dIe_Fail;
                    }
                    else
                        return r;
                }
                catch (ApplicationException ex)
                {
                    Console.WriteLine("GetBlockIeSize() failed, \nMessage ---\n{0}\nSource: ---\n{1}\nStackTrace ---\n{2}\nTargetSite ---{3}\n", new object[] { ex.Message, ex.Source, ex.StackTrace, ex.TargetSite });
                    throw new RcdbClrException(string.Format("GetBlockIeSize() failed"), ex);
                }
            }
            else
            {
                _errorCode = RcdbOpResult.Rcdb_Not_initailed;
                return (int)RcdbOpResult.Rcdb_Not_initailed;
            }
        }
        /// <summary>
        /// 获取Rcdb区域中的指定的blockID的oe的size
        /// </summary>
        /// <param name="blockId">block编号</param>
        /// <param name="ie">oe编号</param>
        /// <returns>成功返回数据大小，失败返回 RCDB_OP_RESULT 中的负整数错误码</returns>
        public unsafe int GetBlockIeSize(int blockId, int ie)
        {
            if (_regionData != null && 0 != _regionDataLen)
            {
                try
                {
                    // Three-argument form that addresses an entry by a single index under the
                    // block.
                    int r = Module1.RCDB_GetRcdbNodeDataSize(_regionData, blockId, ie);
                    if (0 > r)
                    {
                        _errorCode = RcdbOpResult.Rcdb_GetRcdbNodeDataSize_Fail;
                        return (int)RcdbOpResult.Rcdb_GetRcdbNodeDataSize_Fail;
                    }
                    else
                        return r;
                }
                catch (ApplicationException ex)
                {
                    Console.WriteLine("GetBlockIeSize() failed, \nMessage ---\n{0}\nSource: ---\n{1}\nStackTrace ---\n{2}\nTargetSite ---{3}\n", new object[] { ex.Message, ex.Source, ex.StackTrace, ex.TargetSite });
                    throw new RcdbClrException(string.Format("GetBlockIeSize() failed"), ex);
                }
            }
            else
            {
                _errorCode = RcdbOpResult.Rcdb_Not_initailed;
                return (int)RcdbOpResult.Rcdb_Not_initailed;
            }
        }
        /// <summary>
        /// 获取Rcdb区域中的指定的blockID
        /// </summary>
        /// <param name="blockId">block编号</param>
        /// <param name="oe">oe编号</param>
        /// <param name="ie">Ie编号</param>
        /// <param name="data">传出数据的缓冲区</param>
        /// <returns>成功获取的数据字节数，失败返回 RCDB_OP_RESULT 中的负整数错误码</returns>
        public int GetBlockIeData(int blockId, int oe, int ie, ref byte[] data)
        {
            int r = GetBlockIeSize(blockId, oe, ie);
            // Only a negative size stops here; unlike GetBlockData, a zero-size IE still reaches
            // the overload with length 0.
            if (0 > r) return r;
            // Forwards 0 and the full IE size r to the six-argument overload.
            return GetBlockIeData(blockId, oe, ie, 0, r, ref data);
        }
        /// <summary>
        /// 获取Rcdb区域中的指定的blockID
        /// </summary>
        /// <param name="blockId">block编号</param>
        /// <param name="ie">Ie编号</param>
        /// <param name="data">传出数据的缓冲区</param>
        /// <returns>成功获取的数据字节数，失败返回 RCDB_OP_RESULT 中的负整数错误码</returns>
        public int GetBlockIeData(int blockId, int ie, ref byte[] data)
        {
            int r = GetBlockIeSize(blockId, ie);
            if (0 > r) return r;
            return GetBlockIeData(blockId, ie, 0, r, ref data);
        }
        /// <summary>
        /// 设置Rcdb区域中的指定的blockID的data数据
        /// </summary>
        /// <param name="blockId">基本块及1d/2d块的block编号</param>
        /// <param name="oe">1d/2d的oe编号</param>
        /// <param name="ie">oe编号（1d/2d的ie编号）</param>
        /// <param name="data">block中ie的数据</param>
        /// <returns>成功设置的blockID的ie的数量，失败返回 RCDB_OP_RESULT 中的负整数错误码</returns>
        public int SetBlockIeData(int blockId, int oe, int ie, byte[] data)
        {
            // Same checks as SetBlockData but against one IE's size. A zero size does not
            // short-circuit, so null data still returns Rcdb_Param_NotNew.
            int r = GetBlockIeSize(blockId, oe, ie);
            if (0 > r) return r;
            if (null == data)
                return (int)RcdbOpResult.Rcdb_Param_NotNew;
            else if (data.Length != r)
            {
                _errorCode = RcdbOpResult.Rcdb_SetBlockIeData_ParamError_BufferLenNotEqualBlockSize;
                return (int)RcdbOpResult.Rcdb_SetBlockIeData_ParamError_BufferLenNotEqualBlockSize;
            }
            return SetBlockIeData(blockId, oe, ie, 0, r, data);
        }
        /// <summary>
        /// 设置Rcdb区域中的指定的blockID的data数据
        /// </summary>
        /// <param name="blockId">基本块及1d/2d块的block编号</param>
        /// <param name="ie">1d块的oe编号(ie号)</param>
        /// <param name="data">block中ie的数据</param>
        /// <returns>成功设置的blockID的ie的数量，失败返回 RCDB_OP_RESULT 中的负整数错误码</returns>
        public int SetBlockIeData(int blockId, int ie, byte[] data)
        {
            // Sized through the three-argument form, so the buffer must match the single-index
            // entry exactly.
            int r = GetBlockIeSize(blockId, ie);
            if (0 > r) return r;
            if (null == data)
                return (int)RcdbOpResult.Rcdb_Param_NotNew;
            else if (data.Length != r)
            {
                _errorCode = RcdbOpResult.Rcdb_SetBlockIeData_ParamError_BufferLenNotEqualBlockSize;
                return (int)RcdbOpResult.Rcdb_SetBlockIeData_ParamError_BufferLenNotEqualBlockSize;
            }
            return SetBlockIeData(blockId, ie, 0, r, data);
        }
        /// <summary>
        /// 删除Rcdb块中的指定的IE的数据
        /// </summary>
        /// <param name="blockId">rcdb块id</param>
        /// <param name="ieIndex">被删除的1dIE的起始编号</param>
        /// <param name="count">被删除的Ie个数</param>
        /// <returns>失败返回 RCDB_OP_RESULT 中的负整数错误码，成功返回被删除IE的数量</returns>
        public unsafe int RemoveIe(int blockId, int oeIndex, int ieIndex, int count)
        {
            if (_regionData != null && 0 != _regionDataLen)
            {
                // A count of 0 passes this check and reaches the native delete.
                if (0 <= oeIndex && 0 <= ieIndex && 0 <= count)
                {
                    try
                    {
                        // This call also requires oeIndex below the OE count, and returns
                        // Rcdb_2dBlockOp_Fail_oeOverCount otherwise.
                        int iecount = GetBlockIeCount(blockId, oeIndex);
                        if (0 > iecount) return iecount;
                        // The range must end within the OE's IEs: with 5 IEs, ieIndex 3 and count
                        // 2 end at 5 and pass, while count 3 ends at 6 and is rejected.
                        if (ieIndex + count > iecount)
                        {
                            _errorCode = RcdbOpResult.Rcdb_DeleteNode_2dIe_ParamError_ieOverCount;
                            return (int)RcdbOpResult.Rcdb_DeleteNode_2dIe_ParamError_ieOverCount;
                        }
                        int r = Module1.RCDB_DeleteNode(_regionData, blockId, oeIndex, ieIndex, count);
                        if (0 > r)
                        {
                            // On native failure, ReviseData runs before the error is recorded;
                            // SynData runs only on success.
                            ReviseData();
                            _errorCode = RcdbOpResult.Rcdb_DeleteNode_2dIe_Fail;
                            return (int)RcdbOpResult.Rcdb_DeleteNode_2dIe_Fail;
                        }
                        else
                        {
                            SynData();
                            return r;
                        }
                    }
                    catch (ApplicationException ex)
                    {
                        Console.WriteLine("RemoveIe() failed, \nMessage ---\n{0}\nSource: ---\n{1}\nStackTrace ---\n{2}\nTargetSite ---{3}\n", new object[] { ex.Message, ex.Source, ex.StackTrace, ex.TargetSite });
                        throw new RcdbClrException(string.Format("RemoveIe() failed"), ex);
                    }
                }
                else
                {
                    _errorCode = RcdbOpResult.Rcdb_DeleteNode_2dIe_ParamError;
                    return (int)RcdbOpResult.Rcdb_DeleteNode_2dIe_ParamError;
                }
            }
            else
            {
                _errorCode = RcdbOpResult.Rcdb_Not_initailed;
                return (int)RcdbOpResult.Rcdb_Not_initailed;
            }
        }
        /// <summary>
        /// 删除Rcdb块中的指定的IE的数据
        /// </summary>
        /// <param name="blockId">rcdb块id</param>
        /// <param name="ieIndex">被删除的1dIE的起始编号</param>
        /// <param name="count">被删除的Ie个数</param>
        /// <returns>失败返回 RCDB_OP_RESULT 中的负整数错误码，成功返回被删除IE的数量</returns>
        public unsafe int RemoveIe(int blockId, int ieIndex, int count)
        {
            if (_regionData != null && 0 != _regionDataLen)
            {
                if (0 <= ieIndex && 0 <= count)
                {
                    try
                    {
                        // Counts with -1, the whole-block form used for 1D blocks.
                        int iecount = GetBlockIeCount(blockId);
                        if (0 > iecount) return iecount;
                        // Same end-of-range rule as the 2D overload: with 4 IEs, ieIndex 4 and
                        // count 0 passes, but ieIndex 4 and count 1 does not.
                        if (ieIndex + count > iecount)
                        {
                            _errorCode = RcdbOpResult.Rcdb_DeleteNode_1dIe_ParamError_ieOverCount;
                            return (int)RcdbOpResult.Rcdb_DeleteNode_1dIe_ParamError_ieOverCount;
                        }
                        int r = Module1.RCDB_DeleteNode(_regionData, blockId, ieIndex, count);
                        if (0 > r)
                        {
                            ReviseData();
                            _errorCode = RcdbOpResult.Rcdb_DeleteNode_1dIe_Fail;
                            return (int)RcdbOpResult.Rcdb_DeleteNode_1dIe_Fail;
                        }
                        else
                        {
                            SynData();
                            return r;
                        }
                    }
                    catch (ApplicationException ex)
                    {
                        Console.WriteLine("RemoveIe() failed, \nMessage ---\n{0}\nSource: ---\n{1}\nStackTrace ---\n{2}\nTargetSite ---{3}\n", new object[] { ex.Message, ex.Source, ex.StackTrace, ex.TargetSite });
                        throw new RcdbClrException(string.Format("RemoveIe() failed"), ex);
                    }
                }
                else
                {
                    _errorCode = RcdbOpResult.Rcdb_DeleteNode_1dIe_ParamError;
                    return (int)RcdbOpResult.Rcdb_DeleteNode_1dIe_ParamError;
                }
            }
            else
            {
                _errorCode = RcdbOpResult.Rcdb_Not_initailed;
                return (int)RcdbOpResult.Rcdb_Not_initailed;
            }
        }
        /// <summary>
        /// 获取Rcdb区域中的指定的blockID的OE数量
        /// </summary>
        /// <param name="blockId">block编号</param>
        /// <returns></returns>
        public unsafe int GetBlockOeCount(int blockId)
        {
            if (_regionData != null && 0 != _regionDataLen)
            {
                try
                {
                    // The -1 argument asks for the block's own children, which this method reports
                    // as its OEs.
                    int r = Module1.RCDB_GetChildCount(_regionData, blockId, -1);
                    if (0 > r)
                    {
                        _errorCode = RcdbOpResult.Rcdb_GetChildCount_Oe_Fail;
                        return (int)RcdbOpResult.Rcdb_GetChildCount_Oe_Fail;
                    }
                    else
                        return r;
                }
                catch (ApplicationException ex)
                {
                    Console.WriteLine("GetBlockOeCount() failed, \nMessage ---\n{0}\nSource: ---\n{1}\nStackTrace ---\n{2}\nTargetSite ---{3}\n", new object[] { ex.Message, ex.Source, ex.StackTrace, ex.TargetSite });
                    throw new RcdbClrException(string.Format("GetBlockOeCount() failed"), ex);
                }
            }
            else
            {
                _errorCode = RcdbOpResult.Rcdb_Not_initailed;
                return (int)RcdbOpResult.Rcdb_Not_initailed;
            }
        }
        /// <summary>
        /// 获取Rcdb区域中的指定的blockID的OE的最大数量
        /// </summary>
        /// <param name="blockId">block编号</param>
        /// <returns></returns>
        public unsafe int GetBlockMaxOeCount(int blockId)
        {
            if (_regionData != null && 0 != _regionDataLen)
            {
                try
                {
                    int r = Module1.RCDB_GetMaxChildCount(_regionData, blockId, -1);
                    if (0 > r)
                    {
                        _errorCode = RcdbOpResult.Rcdb_GetMaxChildCount_2dOe_Fail;
                        return (int)RcdbOpResult.Rcdb_GetMaxChildCount_2dOe_Fail;
                    }
                    else
                        return r;
                }
                catch (ApplicationException ex)
                {
                    Console.WriteLine("GetBlockMaxOeCount() failed, \nMessage ---\n{0}\nSource: ---\n{1}\nStackTrace ---\n{2}\nTargetSite ---{3}\n", new object[] { ex.Message, ex.Source, ex.StackTrace, ex.TargetSite });
                    throw new RcdbClrException(string.Format("GetBlockMaxOeCount() failed"), ex);
                }
            }
            else
            {
                _errorCode = RcdbOpResult.Rcdb_Not_initailed;
                return (int)RcdbOpResult.Rcdb_Not_initailed;
            }
        }
        /// <summary>
        /// 删除Rcdb块中的指定的OE的数据
        /// </summary>
        /// <param name="blockId">rcdb块id</param>
        /// <param name="oeIndex">被删除的1dIE的起始编号</param>
        /// <param name="count">被删除的Oe个数</param>
        /// <returns>失败返回 RCDB_OP_RESULT 中的负整数错误码，成功返回被删除IE的数量</returns>
        public unsafe int RemoveOe(int blockId, int oeIndex, int count)
        {
            if (_regionData != null && 0 != _regionDataLen)
            {
                try
                {
                    // Unlike RemoveIe, the OE count is fetched before the arguments are checked,
                    // so a count failure is reported ahead of a bad index.
                    int oecount = GetBlockOeCount(blockId);
                    if (0 > oecount) return oecount;
                    if (0 <= oeIndex && 0 <= count)
                    {
                        // With 4 OEs, oeIndex 2 and count 2 pass, while oeIndex 3 and count 2 are
                        // rejected.
                        if (oeIndex + count > oecount)
                        {
                            _errorCode = RcdbOpResult.Rcdb_DeleteNode_2dOe_ParamError_oeOverCount;
                            return (int)RcdbOpResult.Rcdb_DeleteNode_2dOe_ParamError_oeOverCount;
                        }
                        // Uses the same four-argument native delete as the 1D RemoveIe, here
                        // applied to OEs.
                        int r = Module1.RCDB_DeleteNode(_regionData, blockId, oeIndex, count);
                        if (0 > r)
                        {
                            ReviseData();
                            _errorCode = RcdbOpResult.Rcdb_DeleteNode_2dOe_Fail;
                            return (int)RcdbOpResult.Rcdb_DeleteNode_2dOe_Fail;
                        }
                        else
                        {
                            SynData();
                            return r;
                        }
                    }
                    else
                    {
                        _errorCode = RcdbOpResult.Rcdb_DeleteNode_2dOe_ParamError;
                        return (int)RcdbOpResult.Rcdb_DeleteNode_2dOe_ParamError;
                    }
                }
                catch (ApplicationException ex)
                {
                    Console.WriteLine("RemoveOe() failed, \nMessage ---\n{0}\nSource: ---\n{1}\nStackTrace ---\n{2}\nTargetSite ---{3}\n", new object[] { ex.Message, ex.Source, ex.StackTrace, ex.TargetSite });
                    throw new RcdbClrException(string.Format("RemoveOe() failed"), ex);
                }
            }
            else
            {
                _errorCode = RcdbOpResult.Rcdb_Not_initailed;
                return (int)RcdbOpResult.Rcdb_Not_initailed;
            }
        }
        /// <summary>
        /// 添加一个Oe，并自动添加size*1个ie的空间
        /// </summary>
        /// <param name="blockId">rcdb块id</param>
        /// <returns>失败返回 RCDB_OP_RESULT 中的负整数错误码，成功时返回添加Oe的索引</returns>
        public unsafe int AddOe(int blockId)
        {
            if (_regionData != null && 0 != _regionDataLen)
            {
                try
                {
                    // Overwritten below; the returned index comes from the recount after the add.
                    int oe = 0;//0号oe默认存在
                    // Read straight from the native call, because the current count is passed on
                    // to RCDB_AddOneNode.
                    int oeCount = Module1.RCDB_GetChildCount(_regionData, blockId, -1);
                    if (0 > oeCount)
                    {
                        _errorCode = RcdbOpResult.Rcdb_GetChildCount_Oe_Fail;
                        return (int)RcdbOpResult.Rcdb_GetChildCount_Oe_Fail;
                    }
                    // id buffer
                    byte* tempID = (byte*)Module1.malloc(4);
                    // The 4-byte buffer is freed right after the call and its contents are never
                    // read.
                    int r = Module1.RCDB_AddOneNode(_regionData, tempID, blockId, oeCount, (Int32)1);
                    Module1.free(tempID);
                    tempID = null;
                    if (0 > r)
                    {
                        // Every failure after the add goes through ReviseData, while a count
                        // failure before the add returns without it.
                        ReviseData();
                        _errorCode = RcdbOpResult.Rcdb_AddOneNode_2dOe_Fail;
                        return (int)RcdbOpResult.Rcdb_AddOneNode_2dOe_Fail;
                    }
                    // Recounts after the add and takes the last index: with 3 OEs before, the
                    // count becomes 4 and the new OE is 3.
                    oeCount = Module1.RCDB_GetChildCount(_regionData, blockId, -1);
                    if (0 > oeCount)
                    {
                        ReviseData();
                        _errorCode = RcdbOpResult.Rcdb_GetChildCount_Oe_Fail;
                        return (int)RcdbOpResult.Rcdb_GetChildCount_Oe_Fail;
                    }
                    oe = oeCount - 1;
                    // Deletes one IE at index 0 of the new OE before returning that OE's index.
                    r = Module1.RCDB_DeleteNode(_regionData, blockId, oe, (Int32)0, (Int32)1);
                    if (0 > r)
                    {
                        ReviseData();
                        _errorCode = RcdbOpResult.Rcdb_DeleteNode_2dIe_Fail;
                        return (int)RcdbOpResult.Rcdb_DeleteNode_2dIe_Fail;
                    }
                    // SynData runs only once both the add and the delete have succeeded.
                    SynData();
                    return oe;
                }
                catch (ApplicationException ex)
                {
                    Console.WriteLine("AddOe() failed, \nMessage ---\n{0}\nSource: ---\n{1}\nStackTrace ---\n{2}\nTargetSite ---{3}\n", new object[] { ex.Message, ex.Source, ex.StackTrace, ex.TargetSite });
                    throw new RcdbClrException(string.Format("AddOe() failed"), ex);
                }
            }
            // Reached only when the initialization check fails, since every path inside the try
            // returns or throws.
            _errorCode = RcdbOpResult.Rcdb_Not_initailed;
            return (int)RcdbOpResult.Rcdb_Not_initailed;
        }
        /// <summary>
        /// 获取最近一次操作的错误代码
        /// </summary>
        /// <returns>最近一次操作的错误代码 </returns>
        public RcdbOpResult GetLastErrorCode()
        {
            // Reflects the latest failure recorded anywhere in the class, which may come from an
            // earlier call than the most recent one.
            return _errorCode;
        }
        #endregion

    }
    /// <summary>
    /// Exception resolves to System.Exception here through the using directive.
    /// </summary>
    public class RcdbClrException : Exception
    {
        private static string RcdbClrMessage = "RcdbClr";
        /// <summary>
        /// Prefixes the text: auxMessage "GetBlockCount() failed" yields the message "RcdbClr -
        /// GetBlockCount() failed".
        /// </summary>
        public RcdbClrException(string auxMessage, Exception inner) :
            base(string.Format("{0} - {1}", RcdbClrMessage, auxMessage), inner)
        {
        }
    }
}
