using System;
using System.Linq;

namespace DongleHelper4CSharp
{
    /// <summary>
    /// 授权许可信息
    /// </summary>
    public class LicenseInfoClr
    {
        /// <summary>
        /// Each field is written at a fixed byte offset into the native LicenseInfo, so the offsets
        /// must match its layout exactly. Bytes 10–11 and 21–23 are never written, and the last
        /// write ends at byte 36. Any change to the native struct needs the same change in both
        /// Copy methods. The licence type and counters are written as raw ints, with no range
        /// check.
        /// </summary>
        unsafe public static void Copy(LicenseInfo* to ,LicenseInfoClr from)
        {
            // (UIntPtr)offsetof(LicenseInfo, _featureID)
            (*(UInt32*)((byte*)to + 0)) = (UInt32)from._featureID;

            // (UIntPtr)offsetof(LicenseInfo, _licenseType)
            (*(int*)((byte*)to + 4)) = (int)from._licenseType;

            // (UIntPtr)offsetof(LicenseInfo, _expired)
            (*(bool*)((byte*)to + 8)) = (bool)from._expired;

            // (UIntPtr)offsetof(LicenseInfo, _usable)
            (*(bool*)((byte*)to + 9)) = (bool)from._usable;

            // (UIntPtr)offsetof(LicenseInfo, _counterFix)
            (*(int*)((byte*)to + 12)) = (int)from._counterFix;

            // (UIntPtr)offsetof(LicenseInfo, _counterVar)
            (*(int*)((byte*)to + 16)) = (int)from._counterVar;

            // (UIntPtr)offsetof(LicenseInfo, _timeUninitialized)
            (*(bool*)((byte*)to + 20)) = (bool)from._timeUninitialized;

            // (UIntPtr)offsetof(LicenseInfo, _timeStart)
            (*(Int64*)((byte*)to + 24)) = (Int64)from._timeStart;

            // (UIntPtr)offsetof(LicenseInfo, _totalTime)
            (*(int*)((byte*)to + 32)) = (int)from._totalTime;
        }

        /// <summary>
        /// The same offsets are read back. Each flag is a single byte, and any nonzero value counts
        /// as true. The licence type is taken as raw bits, so numbers outside 0–3 yield an unnamed
        /// LicenseTypeClr value. _featureID is 32 bits here, even though GetFeatureID returns 64.
        /// </summary>
        unsafe public static void Copy(LicenseInfoClr to, LicenseInfo* from)
        {
            // (UIntPtr)offsetof(LicenseInfo, _featureID)
            to._featureID = (UInt32)(*(UInt32*)((byte*)from + 0));

            // (UIntPtr)offsetof(LicenseInfo, _licenseType)
            to._licenseType = (LicenseTypeClr)(*(LicenseTypeClr*)((byte*)from + 4));

            // (UIntPtr)offsetof(LicenseInfo, _expired)
            to._expired = *((byte*)from + 8) != 0;

            // (UIntPtr)offsetof(LicenseInfo, _usable)
            to._usable = *((byte*)from + 9) != 0;

            // (UIntPtr)offsetof(LicenseInfo, _counterFix)
            to._counterFix = (int)(*(int*)((byte*)from + 12));

            // (UIntPtr)offsetof(LicenseInfo, _counterVar)
            to._counterVar = (int)(*(int*)((byte*)from + 16));

            // (UIntPtr)offsetof(LicenseInfo, _timeUninitialized)
            to._timeUninitialized = *((byte*)from + 20) != 0;

            // (UIntPtr)offsetof(LicenseInfo, _timeStart)
            to._timeStart = (Int64)(*(Int64*)((byte*)from + 24));

            // (UIntPtr)offsetof(LicenseInfo, _totalTime)
            to._totalTime = (int)(*(int*)((byte*)from + 32));
        }

        /// <summary>
        /// (UIntPtr)offsetof(LicenseInfo, _featureID)
        /// </summary>
        public UInt32 _featureID;

        /// <summary>
        /// (UIntPtr)offsetof(LicenseInfo, _licenseType)
        /// </summary>
        public LicenseTypeClr _licenseType;

        /// <summary>
        /// (UIntPtr)offsetof(LicenseInfo, _expired)
        /// </summary>
        public bool _expired;

        /// <summary>
        /// (UIntPtr)offsetof(LicenseInfo, _usable)
        /// </summary>
        public bool _usable;

        /// <summary>
        /// (UIntPtr)offsetof(LicenseInfo, _counterFix)
        /// </summary>
        public int _counterFix;

        /// <summary>
        /// (UIntPtr)offsetof(LicenseInfo, _counterVar)
        /// </summary>
        public int _counterVar;

        /// <summary>
        /// (UIntPtr)offsetof(LicenseInfo, _timeUninitialized)
        /// </summary>
        public bool _timeUninitialized;

        /// <summary>
        /// (UIntPtr)offsetof(LicenseInfo, _timeStart)
        /// </summary>
        public Int64 _timeStart;

        /// <summary>
        /// (UIntPtr)offsetof(LicenseInfo, _totalTime)
        /// </summary>
        public int _totalTime;
    }
}
