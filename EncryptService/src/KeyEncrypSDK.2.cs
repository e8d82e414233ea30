/*
 * Wraps the four native routines exported by KeyEncryptCLR.dll behind managed methods that take
 * byte arrays. Each wrapper checks its arguments or sizes its buffer, takes the address of element
 * 0 of each array, calls the native routine and turns its byte or UInt32 status into a bool or a
 * result tuple. Success codes differ: the key encryption routine succeeds on 0, while the other
 * three succeed on 1. Native code writes its results straight into the caller's arrays, so for the
 * transmit and authentication calls the arrays passed in serve as both input and output.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

namespace EncryptService
{
    public static class KeyEncrypSDK
    {
        /**************************************************************************************
        *功能：进行数据加密操作
        *输入：
        *   pData：需要进行加密的数据（1个字节）传入指针地址
        *   DataBitlen： 密钥长度
        *   randomNumber: 随机数
        *输出：
        *   output： 进行加密后一字符串形式返回（需要内存空间足够大）
        *返回值：
        *   0：加密成功，非0：加密失败
        ************************************************************************************/
        [DllImport("KeyEncryptCLR.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern byte DPS_EncryptOneKeySdk(IntPtr pData, int DataBitlen, int randomNumber, ref byte output);

        /**************************************************************************************
        *功能：进行链路认证计算操作
        *输入：
        *  pAuthData：需要进行计算的数据（传入指针地址）
        *  pResponseData：The Response（是randomValue计算后的信息，内存空间与 pAuthData 保持一致）
        *  DataBytelen：数据长度（字符数）
        *返回值：
        *   1：计算成功，其他：计算失败
        ************************************************************************************/
        [DllImport("KeyEncryptCLR.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern byte CaculateAuthResponseSDK(IntPtr pAuthData, IntPtr pResponseData,ushort DataBytelen);

        /**************************************************************************************
        *功能：数据传输时进行异或操作对数据信息进行加密和解密
        *输入：
        *  pRandomData：随机数
        *  pDataIn：需要进行计算的数据（传入指针地址）
        *  DataBytelen：数据长度（字符数）
        *输出：
        *  pDataOut：完成加密后的数据
        *返回值：
        *   1：加密成功，其他：加密失败
        ************************************************************************************/
        [DllImport("KeyEncryptCLR.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern byte DealWithTransmitFuncSDK(IntPtr pRandomData, IntPtr pDataIn, IntPtr pDataOut, ushort DataBytelen);

        /// <summary>
        /// Fcr 解密
        /// </summary>
        /// <param name="ptrFileData"></param>
        /// <param name="nLenData"></param>
        /// <param name="pDataOut"></param>
        /// <param name="pDataOutlen"></param>
        /// <returns></returns>
        [DllImport("KeyEncryptCLR.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern UInt32 DecryptFileDataFcr(IntPtr ptrFileData, UInt32 nLenData, IntPtr pDataOut, ref UInt32 pDataOutlen);

        /// <summary>
        /// The output buffer is twice the input length, so a 4-byte key gets an 8-byte buffer. A
        /// null pData throws at pData.Length before any native call is made.
        /// </summary>
        public static Tuple<bool, string> DPS_EncryptOneKey(byte[] pData, CommonData.KeyBitLength keyLength, int randomNumber)
        {
            byte[] output = new byte[pData.Length * 2];  /// 加密后输出的结果（一个字节变成两个字符，两个字节，并且以 ASC II 码形式返回）
            // UnsafeAddrOfPinnedArrayElement does not pin, so the array is pinned here for the
            // duration of the call.
            GCHandle pinHandle = GCHandle.Alloc(pData, GCHandleType.Pinned);
            // Declared outside the try so the status can still be read after the handle is
            // released in finally.
            int iRtn;
            try
            {
                IntPtr pointer = System.Runtime.InteropServices.Marshal.UnsafeAddrOfPinnedArrayElement(pData, 0);
                // keyLength is passed as its enum integer, which is 0, 1 or 2 for the defined
                // members. The native routine writes its text into output starting at element 0
                // through the ref argument.
                iRtn = KeyEncrypSDK.DPS_EncryptOneKeySdk(pointer, (int)keyLength, randomNumber, ref output[0]);
            }
            finally
            {
                // Freed in finally so the pin is released even if the call throws.
                pinHandle.Free();
            }
            // The buffer is decoded with the platform default encoding before the status is
            // checked. On failure this string is discarded and a message carrying the status is
            // returned instead.
            string strResult = System.Text.Encoding.Default.GetString(output, 0, output.Length);
            if (iRtn != 0)
            {
                return new Tuple<bool, string>(false, $"加密失败，接口返回的值:{iRtn}");
            }
            return new Tuple<bool, string>(true, strResult);
        }

        public static bool CaculateAuthResponse(byte[] randomValue, byte[] pdata, ushort randomDataLen)
        {
            // Rejects null arrays and any length larger than either array, so the length handed to
            // native code never exceeds the bounds of randomValue or pdata.
            if (randomValue == null || pdata == null || randomDataLen > randomValue.Length || randomDataLen > pdata.Length)
            {
                return false;
            }
            IntPtr pointerRandom = System.Runtime.InteropServices.Marshal.UnsafeAddrOfPinnedArrayElement(randomValue, 0);    /// 随机数指针
            /// 将数组放在固定内存块中，待解密后把结果传给当前数组中
            IntPtr pointerInData = System.Runtime.InteropServices.Marshal.UnsafeAddrOfPinnedArrayElement(pdata, 0);   /// 输入数据指针

            /// 调用API接口
            int iRtn = KeyEncrypSDK.CaculateAuthResponseSDK(pointerRandom, pointerInData, randomDataLen);
            // The native status is a byte widened to int. A value of 1 means the response was
            // written into pdata's memory.
            if (iRtn == 1)
            {
                System.Runtime.InteropServices.Marshal.Copy(pointerInData, pdata, 0, randomDataLen);
                return true;
            }
            return false;

        }

        public static bool DealWithTransmitFunc(byte[] randomData,byte[] data,ushort dataLen)
        {
            if (randomData == null || data == null || dataLen > data.Length)
            {
                return false;
            }
            IntPtr pRandomDataPtr = System.Runtime.InteropServices.Marshal.UnsafeAddrOfPinnedArrayElement(randomData,0);
            // The input and output addresses both point at data, so the native transform
            // overwrites the caller's bytes in place.
            IntPtr pIn = System.Runtime.InteropServices.Marshal.UnsafeAddrOfPinnedArrayElement(data,0);
            IntPtr pOut = System.Runtime.InteropServices.Marshal.UnsafeAddrOfPinnedArrayElement(data, 0);
            int iRtn = KeyEncrypSDK.DealWithTransmitFuncSDK(pRandomDataPtr, pIn, pOut, dataLen);
            if(iRtn == 1)
            {
                System.Runtime.InteropServices.Marshal.Copy(pOut, data, 0, dataLen);
                return true;
            }
            return false;
        }
        /// <summary>
        /// Fcr 解密
        /// </summary>
        /// <param name="fcrData">待解密数据</param>
        /// <param name="fcrDataLen">待解密数据长度</param>
        /// <param name="outData">输出数据</param>
        /// <param name="outDataLen">输出数据长度</param>
        /// <returns></returns>
        public static bool DecryptFileDataFcrSDK(byte[] fcrData, int fcrDataLen, byte[] outData, ref int outDataLen)
        {
            // fcrDataLen is cast to UInt32 below, so a negative value has to be rejected here; -1
            // would otherwise become 4294967295. The output buffer must also be at least as long
            // as the input.
            if (fcrData == null || outData == null || fcrDataLen < 0 || fcrDataLen > fcrData.Length || fcrDataLen > outData.Length)
            {
                return false;
            }
            IntPtr pFcrData = System.Runtime.InteropServices.Marshal.UnsafeAddrOfPinnedArrayElement(fcrData, 0);
            /// 输出数据
            IntPtr pOutData = System.Runtime.InteropServices.Marshal.UnsafeAddrOfPinnedArrayElement(outData, 0);
            /// 输出数据长度
            UInt32 pOutDatalen = 0;

            // The native routine reports the decrypted length through pOutDatalen, which starts at
            // 0.
            UInt32 iRtn = KeyEncrypSDK.DecryptFileDataFcr(pFcrData, (UInt32)fcrDataLen, pOutData, ref pOutDatalen);
            // The reported length is accepted only if it fits in outData, which keeps the int cast
            // and the copy within the array. On any failure outDataLen keeps the value it had
            // before the call.
            if (iRtn == 1 && pOutDatalen <= (UInt32)outData.Length)
            {
                System.Runtime.InteropServices.Marshal.Copy(pOutData, outData, 0, (int)pOutDatalen);
                outDataLen = (int)pOutDatalen;
                return true;
            }
            return false;
        }
    }
}
