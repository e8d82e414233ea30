// Stand-in for the native HASP licence-dongle library DongleHelper4CPP (outside code, linked into
// 003's C++/CLI wrapper): only the native types and functions that 003 calls. It is a licence
// check, so it always refuses: no dongle is ever found, there is no licence record and no dongle
// clock. The native types stand in the global namespace, as the C++ header declares them.
using System;
using System.Runtime.InteropServices;

public enum hasp_error_codes
{
}

public enum LicenseType
{
}

/// <summary>One licence record; 003 reads and writes it by byte offset (0 to 36).</summary>
[StructLayout(LayoutKind.Sequential, Size = 40)]
public struct LicenseInfo
{
}

public unsafe struct LicenseInfoList
{
    private LicenseInfo* _front;

    public LicenseInfo* Front()
    {
        return _front;
    }
}

public struct DongleBase
{
}

public struct DongleSingle
{
    public ulong _featureID;
    public LicenseInfoList _licenseInfoList;
}

public struct DongleErrorCode
{
    public hasp_error_codes _errorCode;
}

public static unsafe class DongleHelper4CPP
{
    public static void DongleHelper_SetFeatureID(uint featureID)
    {
    }

    /// <summary>No dongle is found.</summary>
    public static DongleSingle* DongleHelper_GetDongle()
    {
        return null;
    }

    public static ulong DongleHelper_GetDongleRtcTime()
    {
        return 0;
    }

    public static void* new_di_DongleErrorCode(UIntPtr size)
    {
        return (void*)Marshal.AllocHGlobal((IntPtr)(long)size.ToUInt64());
    }

    public static void new_cc_DongleErrorCode(DongleErrorCode* instance, hasp_error_codes errorCode)
    {
        instance->_errorCode = errorCode;
    }

    public static void delete_di(void* instance)
    {
        Marshal.FreeHGlobal((IntPtr)instance);
    }
}
