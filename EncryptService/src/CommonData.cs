/*
 * Holds shared definitions; its nested flags enum supplies the key length code that KeyEncrypSDK
 * casts to int for the native key encryption call.
 */
using System;

namespace EncryptService
{
    public class CommonData
    {
        public CommonData()
        {
        }


        /// <summary>
        /// 密钥长度
        /// </summary>
        [Flags]
        public enum KeyBitLength
        {
            /// <summary>
            /// Zero, so as a flags value it sets no length bit.
            /// </summary>
            MinValue = 0,
            /// <summary>
            /// 正常
            /// </summary>
            NormalLength =1,
            /// <summary>
            /// 加长
            /// </summary>
            MaxLength=2
        }

            
    }
}
