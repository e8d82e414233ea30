/*
 * Exposes a native DongleSingle held in _instance. GetFeatureID reads its feature ID directly, and
 * GetLicenseInfo copies the first entry of its license list into a managed LicenseInfoClr. Dispose
 * and pinvoke_shutdown release the native object through ReleaseInstance.
 */
using System;
using System.Runtime.InteropServices;

namespace DongleHelper4CSharp
{
    /// <summary>
    /// 授权信息
    /// </summary>
    public partial class DongleSingleClr : IDisposable 
    {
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

        /// <summary>
        /// 功能项ID
        /// </summary>
        /// <returns>功能项ID</returns>
        public UInt64 GetFeatureID()
        {
            unsafe
            {
                // This reads native memory on every call, so _instance must still point at a live
                // object.
                return this._instance->_featureID;
            }
        }

        /// <summary>
        /// 获取授权信息（第一个授权项）
        /// </summary>
        /// <returns></returns>
        public LicenseInfoClr GetLicenseInfo()
        {
            unsafe
            {
                // Only the first list entry is used, and if Front gives null the method returns
                // null.
                var ptr = this._instance->_licenseInfoList.Front();
                if (null == ptr)
                    return null;

                var ret = new LicenseInfoClr();
                // Fields are copied by fixed byte offsets into managed fields, so the returned
                // object does not depend on native memory.
                LicenseInfoClr.Copy(ret, ptr);
                return ret;
            }
        }

        protected unsafe DongleSingle* _instance;

        private void pinvoke_shutdown()
        {
            ReleaseInstance();
        }
    }
}
