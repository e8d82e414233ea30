/*
 * Holds the key-length enum whose integer value is passed to the native key encryption call as its
 * bit-length argument.
 */
using System;

namespace EncryptService
{
    public class CommonData
    {
        public CommonData()
        {

        }

        [Flags]
        public enum KeyBitLength
        {
            MinValue = 0,       /// 密钥长度 128
            NormalLength = 0x01,    /// 密钥长度 192
            MaxLength = 0x02,   /// 密钥长度 256
        }
    }
}
