/*
 * Wraps four entry points of the native KeyEncryptCLR library, declared with the cdecl calling
 * convention, behind static methods that take managed byte arrays. Each wrapper obtains raw
 * element addresses and passes them with lengths to the native function, which writes its result
 * into that memory. The wrapper then turns the return code into a bool or a tuple. Success codes
 * differ: DPS_EncryptOneKeySdk signals success with 0, the other three with 1.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace EncryptService
{
    //事务数据加密密钥包均通过此静态类中函数实现

    public static class KeyEncrypSDK
    {
        [DllImport("KeyEncryptCLR.dll", EntryPoint = "DPS_EncryptOneKeySdk", CallingConvention = CallingConvention.Cdecl)]
        extern static byte DPS_EncryptOneKeySdk(IntPtr pData, int DataBitlen, int randomNumber, ref byte output);

        [DllImport("KeyEncryptCLR.dll", EntryPoint = "CaculateAuthResponseSDK", CallingConvention = CallingConvention.Cdecl)]
        extern static byte CaculateAuthResponseSDK(IntPtr pAuthData, IntPtr pResponseData, ushort DataBytelen);

        [DllImport("KeyEncryptCLR.dll", EntryPoint = "DealWithTransmitFuncSDK", CallingConvention = CallingConvention.Cdecl)]
        extern static byte DealWithTransmitFuncSDK(IntPtr pRandomData, IntPtr pDataIn, IntPtr pDataOut, ushort DataBytelen);

        /// <summary>
        /// pDataOutlen is passed by reference so the native side can report how many bytes it
        /// produced.
        /// </summary>
        [DllImport("KeyEncryptCLR.dll", EntryPoint = "DecryptFileDataFcr", CallingConvention = CallingConvention.Cdecl)]
        extern static uint DecryptFileDataFcr(IntPtr ptrFileData, uint nLenData, IntPtr pDataOut, ref uint pDataOutlen);
        /// <summary>
        /// 生成加密密钥
        /// </summary>
        /// <param name="pData">密钥</param>
        /// <param name="keyLength">密钥长度</param>
        /// <param name="randomNumber">随机数</param>
        /// <returns></returns>
        public static Tuple<bool, string> DPS_EncryptOneKey(byte[] pData,CommonData.KeyBitLength keyLength,int randomNumber)
        {
            // Twice the key length, e.g. a 5-byte key gets a 10-byte buffer for the native result.
            byte[] output = new byte[pData.Length*2];
            // Pinning stops the garbage collector from moving pData while native code reads it;
            // the finally block frees the handle even if the call throws.
            GCHandle hData = GCHandle.Alloc(pData, GCHandleType.Pinned);
            byte returnValue;
            try
            {
                //取得要加密的密钥所在的内存地址
                IntPtr pinpData = Marshal.UnsafeAddrOfPinnedArrayElement(pData, 0);
                // Passing output[0] by reference hands the native function the address of the
                // output array's first element.
                returnValue = DPS_EncryptOneKeySdk(pinpData, (int)keyLength, randomNumber, ref output[0]);
            }
            finally
            {
                hData.Free();
            }
            // The whole buffer is decoded with the system default encoding, so bytes the native
            // call leaves at zero become NUL characters in the string.
            string strKey = Encoding.Default.GetString(output, 0, output.Length);
            if (returnValue!=0)
            {

                return new Tuple<bool, string>(false, string.Format("加密失败，接口返回的值:{0}", returnValue));
            }
            else
            {

                return new Tuple<bool, string>(true, strKey);
            }
        }

        /// <summary>
        /// 计算通讯安全随机数加密值
        /// </summary>
        /// <param name="randomValue"></param>
        /// <param name="pdata"></param>
        /// <param name="randomDataLen"></param>
        /// <returns></returns>
        public static bool CaculateAuthResponse(byte[] randomValue, byte[] pdata, ushort randomDataLen)
        {
            // Both buffers must hold randomDataLen bytes; e.g. randomDataLen 8 with a 6-byte pdata
            // returns false without any native call.
            if (randomValue.Length < randomDataLen || pdata.Length < randomDataLen)
            {
                return false;
            }
            IntPtr ptrRandom = Marshal.UnsafeAddrOfPinnedArrayElement(randomValue, 0);
            IntPtr ptrdata = Marshal.UnsafeAddrOfPinnedArrayElement(pdata, 0);

            //调用加密机计算通讯安全随机数的加密值会将结果写入到ptrdata指向的非托管地址上
            byte output = CaculateAuthResponseSDK(ptrRandom, ptrdata, randomDataLen);
            // Only a return of exactly 1 counts as success.
            if (output == 1)
            {
                //将非托管地址上的值拷贝到pdata托管内存
                Marshal.Copy(ptrdata, pdata, 0, randomDataLen);
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 通讯加密交易数据和解密交易数据函数
        /// </summary>
        /// <param name="randomData"></param>
        /// <param name="data"></param>
        /// <param name="dataLen"></param>
        /// <returns></returns>
        public static bool DealWithTransmitFunc(byte[] randomData, byte[] data, ushort dataLen)
        {
            if (data.Length < dataLen)
            {
                return false;
            }
            IntPtr ptrRandom = Marshal.UnsafeAddrOfPinnedArrayElement(randomData, 0);
            IntPtr ptrdataIn = Marshal.UnsafeAddrOfPinnedArrayElement(data, 0);
            // Input and output addresses both point at data's first element, so the native routine
            // transforms data in place.
            IntPtr ptrdataOut = Marshal.UnsafeAddrOfPinnedArrayElement(data, 0);

            //调用加密机处理交易数据会将结果写入到ptrdataOut指向的非托管地址上
            byte output = DealWithTransmitFuncSDK(ptrRandom, ptrdataIn, ptrdataOut, dataLen);
            if (output == 1)
            {
                //将非托管地址上的值拷贝到data托管内存
                Marshal.Copy(ptrdataOut, data, 0, dataLen);
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 解密文件数据
        /// </summary>
        /// <param name="fcrData"></param>
        /// <param name="fcrDataLen"></param>
        /// <param name="outData"></param>
        /// <param name="outDataLen"></param>
        /// <returns></returns>
        public static bool DecryptFileDataFcrSDK(byte[] fcrData, int fcrDataLen, byte[] outData, ref int outDataLen)
        {
            // Rejects a negative length, a length beyond fcrData and an outData smaller than the
            // input; e.g. fcrDataLen 200 with a 150-byte outData returns false.
            if (fcrDataLen < 0 || fcrDataLen > fcrData.Length || outData.Length < fcrDataLen)
            {
                return false;
            }
            IntPtr ptrFileData = Marshal.UnsafeAddrOfPinnedArrayElement(fcrData, 0);
            IntPtr ptrOutData = Marshal.UnsafeAddrOfPinnedArrayElement(outData, 0);

            uint len = 0;

            //调用加密机解密文件数据会将结果写入到ptrOutData指向的非托管地址上
            uint output = DecryptFileDataFcr(ptrFileData, (uint)fcrDataLen, ptrOutData, ref len);
            // Success needs code 1 and a reported length that fits outData, so the copy and the
            // int cast stay within the array.
            if (output == 1 && len <= (uint)outData.Length)
            {
                //将非托管地址上的值拷贝到outData托管内存
                Marshal.Copy(ptrOutData, outData, 0, (int)len);
                // outDataLen changes only on success; on failure the caller's value is left as it
                // was.
                outDataLen = (int)len;
                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
