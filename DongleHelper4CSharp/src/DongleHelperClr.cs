/*
 * Static entry points that forward to native DongleHelper functions and wrap their results for
 * managed callers.
 */
using System;

namespace DongleHelper4CSharp
{
    /// <summary>
    /// 操作加密锁的帮助类
    /// </summary>
    public class DongleHelperClr
    {
        /// <summary>
        /// 设置功能项ID
        /// </summary>
        /// <param name="featureID"></param>
        public static void SetFeatureID(UInt64 featureID)
        {
            unsafe
            {
                // The 64-bit ID is narrowed to 32 bits, so only its low half reaches native code;
                // 0x100000005 arrives as 5.
                DongleHelper4CPP.DongleHelper_SetFeatureID((UInt32)featureID);
            }
        }

        /// <summary>
        /// 获取授权信息
        /// </summary>
        /// <returns></returns>
        public static DongleSingleClr GetDongle()
        {
            unsafe
            {
                DongleSingle* ptr = DongleHelper4CPP.DongleHelper_GetDongle();
                // A null native dongle is reported as null rather than wrapped.
                if (null == ptr)
                    return null;

                return new DongleSingleClr(ptr);
            }
        }

        /// <summary>
        /// 获取锁内的RTC时间
        /// </summary>
        /// <returns></returns>
        public static UInt64 GetDongleRtcTime()
        {
            // The native result is cast to UInt64 before it is returned.
            return (UInt64)DongleHelper4CPP.DongleHelper_GetDongleRtcTime();
        }
    }
}
