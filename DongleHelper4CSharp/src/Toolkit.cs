using System;

namespace DongleHelper4CSharp
{
    /// <summary>
    /// 常用类型转换
    /// </summary>
    public class Toolkit
    {
        /// <summary>
        /// Clr枚举转对应的C++枚举
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
        public static LicenseType Convert(LicenseTypeClr e) { return (LicenseType)e; }

        /// <summary>
        /// C++枚举转对应的Clr枚举
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
        public static LicenseTypeClr Convert(LicenseType e) { return (LicenseTypeClr)e; }

        /// <summary>
        /// Clr枚举转对应的C++枚举
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
        public static hasp_error_codes Convert(HaspErrorCodesClr e) { return (hasp_error_codes)e; }

        /// <summary>
        /// C++枚举转对应的Clr枚举
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
        public static HaspErrorCodesClr Convert(hasp_error_codes e) { return (HaspErrorCodesClr)e; }
    }
}
