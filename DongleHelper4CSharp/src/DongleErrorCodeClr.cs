/*
 * Holds a native DongleErrorCode that the constructors create and lets managed callers read its
 * stored code. Each constructor first allocates sizeof(DongleErrorCode) bytes through
 * new_di_DongleErrorCode. Only if that pointer is non-null does it initialize the memory with the
 * code through new_cc_DongleErrorCode. IsOK and GetCode read _errorCode straight from that native
 * memory. Dispose and pinvoke_shutdown give the memory back through ReleaseInstance.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

namespace DongleHelper4CSharp
{
    /// <summary>
    /// 操作加密锁返回的错误代码
    /// </summary>
    public partial class DongleErrorCodeClr : IDisposable
    {
        /// <summary>
        /// 根据错误码构造实例
        /// </summary>
        /// <param name="errorCode"></param>
        public DongleErrorCodeClr(HaspErrorCodesClr errorCode)
        {
            unsafe
            {
                // Allocation and construction are separate steps: raw memory of the native
                // struct's size comes first, and the code is written into it afterwards.
                _instance = (DongleErrorCode*)DongleHelper4CPP.new_di_DongleErrorCode((UIntPtr)sizeof(DongleErrorCode));

                // A null allocation skips construction and leaves _instance null. Toolkit.Convert
                // is a plain numeric cast, so HaspErrorCodesClr values must match
                // hasp_error_codes.
                if (this._instance != (DongleErrorCode*)0)
                    DongleHelper4CPP.new_cc_DongleErrorCode(_instance, Toolkit.Convert(errorCode));
            }
        }

        /// <summary>
        /// 根据错误码构造实例
        /// </summary>
        /// <param name="errorCode"></param>
        public DongleErrorCodeClr(hasp_error_codes errorCode)
        {
            unsafe
            {
                // Same allocation as the other constructor, but the native enum value is passed
                // through unchanged.
                _instance = (DongleErrorCode*)DongleHelper4CPP.new_di_DongleErrorCode((UIntPtr)sizeof(DongleErrorCode));

                if (this._instance != (DongleErrorCode*)0)
                    DongleHelper4CPP.new_cc_DongleErrorCode(_instance, errorCode);
            }
        }

        private void pinvoke_shutdown()
        {
            ReleaseInstance();
        }

        /// <summary>
        /// 是否成功，即错误代码为0。
        /// </summary>
        /// <returns>true/false</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsOK()
        {
            unsafe
            {
                // Zero means success; any other stored value, such as 7, gives false. The pointer
                // must be non-null.
                return 0 == this._instance->_errorCode ? true : false;
            }
        }

        /// <summary>
        /// 获取错误代码。
        /// </summary>
        /// <returns>错误代码。存储HaspErrorCodes中的某个值。</returns>
        public HaspErrorCodesClr GetCode()
        {
            unsafe
            {
                // The cast is by number, so a native code with no matching HaspErrorCodesClr
                // member still comes back as that raw value.
                return (HaspErrorCodesClr)this._instance->_errorCode;
            }
        }

        /// <summary>
        /// 释放资源
        /// </summary>
        /// <param name="disposing"></param>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                ReleaseInstance();
            }
            else
            {
                ReleaseInstance();
            }
        }

        /// <summary>
        /// 释放资源
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        private unsafe DongleErrorCode* _instance;
    }
}
