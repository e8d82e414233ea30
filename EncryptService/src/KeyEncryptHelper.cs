/*
 * Exposes the KeyEncrypSDK routines through a lazily created singleton, adding a 16-bit checksum
 * and hex-to-bytes key preparation. Callers take the instance from GetInstance and then call
 * methods that allocate or reuse a buffer and hand it to the matching static wrapper.
 */
using System;

namespace EncryptService
{
    /// <summary>
    /// 加密服务类
    /// </summary>
    public class KeyEncryptHelper
    {
        private static KeyEncryptHelper m_keyEncryptHelper;

        public static KeyEncryptHelper GetInstance
        {
            get {
                // Double-checked locking: the outer test skips the lock once the instance exists;
                // the inner one stops two threads that both saw null from creating two instances.
                if (m_keyEncryptHelper == null)
                {
                    lock (m_lock)
                    {
                        if (m_keyEncryptHelper == null)
                        {
                            m_keyEncryptHelper = new KeyEncryptHelper();
                        }
                    }
                }
                return m_keyEncryptHelper;
            }
        }

        private KeyEncryptHelper()
        {            
        }
        /// <summary>
        /// 计算校验和
        /// </summary>
        /// <param name="data"></param>
        /// <param name="dataLen"></param>
        /// <returns></returns>
        public ushort CalcSecureCheckSum(byte[] data,int dataLen)
        {
            uint lSum = 0;

            // Even-indexed bytes add as low bytes and odd-indexed ones shifted left 8 as high
            // bytes; dataLen must not exceed data.Length.
            for (int iCnt = 0; iCnt < dataLen; iCnt++)
            {
                if (iCnt % 2 == 0)
                {
                    lSum = lSum + data[iCnt];
                }
                else
                {
                    lSum = lSum + (Convert.ToUInt32(data[iCnt]) << 8);
                }
            }
            // XOR with 0xF927, cut to 16 bits; e.g. bytes 01 02 sum to 0x0201 and give 0xFB26,
            // while dataLen 0 gives 0xF927.
            return (ushort)(lSum ^ 0xF927);
        }
        /// <summary>
        /// 通讯数据加密（身份鉴别）
        /// </summary>
        /// <param name="randomValue">身份鉴别服务端随机数</param>
        /// <param name="dataLen">身份鉴别服务端随机数长度</param>
        public byte[] GetEncryptSecurityRandomValue(byte[] randomValue,ushort dataLen)
        {
            // Sizing the buffer to dataLen makes the wrapper's pdata length check pass.
            byte[] pAuthData = new byte[dataLen];  
            if (KeyEncrypSDK.CaculateAuthResponse(randomValue, pAuthData, dataLen))
            {
                return pAuthData;
            }
            return null;
        }
        /// <summary>
        /// 加密数据
        /// </summary>
        /// <param name="randomValue">随机数</param>
        /// <param name="data">数据</param>
        /// <param name="dataLen">数据长度</param>
        /// <returns></returns>
        public byte[] EncryptData(byte[] randomValue, byte[] data, ushort dataLen)
        {
             
            if (KeyEncrypSDK.DealWithTransmitFunc(randomValue, data, dataLen))
            {
                // Returns the caller's own array, transformed in place.
                return data;
            }
            return null;
        }

        public byte[] DecryptFCRData(byte[] sourceFcrData, ushort dataLen)
        {
            // At least 162 bytes or the input length if larger, e.g. 100 gives 162 and 300 gives
            // 300, which meets the wrapper's output size check.
            byte[] outData = new byte[Math.Max(162, sourceFcrData.Length)];
            int outDataLen = 0;
           KeyEncrypSDK.DecryptFileDataFcrSDK(sourceFcrData, sourceFcrData.Length, outData, ref outDataLen);

            return outData;
        }

        public void GetEncryptKey()
        {
            //密钥
            string  pData = "0123456789";
            // Odd-length hex is padded, e.g. "ABC" becomes "ABC0" and then bytes 0xAB, 0xC0.
            if (pData.Length % 2 != 0)
            {
                pData = pData + "0";
            }

            byte[] Key_Data = new byte[pData.Length / 2];
            for (int i = 0; i < pData.Length; i += 2)
            {
                Key_Data[i / 2] = Convert.ToByte(pData.Substring(i, 2), 16);
            }

            // 密钥加密函数
            CommonData.KeyBitLength keyLength;
                keyLength = CommonData.KeyBitLength.MinValue;


                int randomNumber = 100;
                  KeyEncrypSDK.DPS_EncryptOneKey(Key_Data, keyLength, randomNumber);
            
        }

        /// <summary>
        /// The static initializer creates the lock object before GetInstance first locks on it.
        /// </summary>
        private static object m_lock = new object();
    }
}
