/*
 * Exposes one lazily created shared instance whose methods call the native wrappers and turn their
 * bool results into an array or null, alongside a purely managed checksum. Where the wrappers
 * transform data in place, the caller of EncryptData gets back the same array it passed in.
 */
using System;

namespace EncryptService
{
    public class KeyEncryptHelper
    {
        private static KeyEncryptHelper m_keyEncryptHelper;
        private static object m_lock = new object();
        /// 项目启动初始化
        private KeyEncryptHelper()
        {
        }

        public static KeyEncryptHelper GetInstance
        {
            get
            {
                // Double-checked locking: the outer test skips the lock once the instance exists,
                // and the inner test stops two threads that both saw null from each creating an
                // instance.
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

        /// <summary>
        /// 生成Checksum
        /// </summary>
        /// <returns></returns>
        public ushort CalcSecureCheckSum(byte[] data, int dataLen)
        {
            // Even-indexed bytes are added as low bytes and odd-indexed bytes are shifted into the
            // high byte, which sums little-endian 16-bit words. For example, {0x01, 0x02} sums to
            // 0x0201; XOR with 0xF927 gives 0xFB26, and the cast keeps the low 16 bits. A dataLen
            // above data.Length throws.
            uint sum = 0;

            for (int i = 0; i < dataLen; i++)
            {
                if (i % 2 == 0)
                {
                    sum += data[i];
                }
                else
                {
                    sum += (uint)data[i] << 8;
                }
            }
            return (ushort)(sum ^ 0xF927);
        }

        /// <summary>
        /// 解密随机数
        /// </summary>
        /// <param name="randomValue"></param>
        /// <param name="dataLen"></param>
        /// <returns></returns>
        public byte[] GetEncryptSecurityRandomValue(byte[] randomValue, ushort dataLen)
        {
            // A fresh dataLen-byte array receives the response, so randomValue is left unchanged.
            // If randomValue is shorter than dataLen, validation fails and null is returned.
            byte[] pd = new byte[dataLen];
            bool isSuccessful = KeyEncrypSDK.CaculateAuthResponse(randomValue, pd, dataLen);

            if (isSuccessful)
            {
                return pd;
            }
            return null;
        }

        public byte[] EncryptData(byte[] randomValue,byte[] data, ushort dataLen)
        {
           // On success the same array reference comes back, transformed in place rather than
           // copied.
           bool iRtn = KeyEncrypSDK.DealWithTransmitFunc(randomValue, data, dataLen);
            if (iRtn)
            {
                return data;
            }
            return null;
        }

        /// <summary>
        /// Fcr 解密
        /// </summary>
        /// <param name="sourceFcrData"></param>
        /// <param name="dataLen"></param>
        /// <returns></returns>
        public byte[] DecryptFCRData(byte[] sourceFcrData, ushort dataLen)
        {
            int outDataLen = 162;
            // The buffer is the larger of 162 bytes and the source length, so the wrapper's check
            // that the output is no shorter than the input passes. For example, a 100-byte source
            // gets 162 bytes and a 200-byte source gets 200.
            byte[] outData = new byte[Math.Max(outDataLen, sourceFcrData.Length)];
            int pDataOutlen = 0;

            KeyEncrypSDK.DecryptFileDataFcrSDK(sourceFcrData, sourceFcrData.Length, outData, ref pDataOutlen);

            return outData;
        }
        public void GetEncryptKey()
        {
            string key = "0123456789";
            int mod = key.Length % 2;
            // An odd-length hex string gets a trailing '0' before pairs are parsed. For example,
            // "ABC" becomes "ABC0" and parses to 0xAB, 0xC0.
            key = mod == 0 ? key : key + "0";
            byte[] byteArray = new Byte[key.Length / 2];

            for (int i = 0; i < key.Length; i += 2)
            {
                byteArray[i / 2] = Convert.ToByte(key.Substring(i, 2), 16);
            }

            // MinValue passes 0 as the bit-length argument to the native routine.
            CommonData.KeyBitLength dpsBitLen = CommonData.KeyBitLength.MinValue;
            KeyEncrypSDK.DPS_EncryptOneKey(byteArray, dpsBitLen, 100);
        }
    }
}
