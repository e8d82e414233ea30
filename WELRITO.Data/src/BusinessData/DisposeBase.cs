/*
 * Base class for the standard dispose pattern, which releases resources once through two virtual
 * hooks.
 */
using System;

namespace WELRITO.Data.BusinessData
{
    public class DisposeBase : IDisposable
    {
        #region IDisposable 成员

        public void Dispose()
        {
            // The call passes true, so managed resources are released as well. SuppressFinalize
            // then stops the finalizer from running a second time.
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                if (disposing)
                {
                    this.DisposeManagedResource();
                }
                // Unmanaged cleanup runs for both explicit disposal and finalization. Managed
                // cleanup runs only for explicit disposal.
                DisposeUnMangagedResource();
            }
            // The flag is set after cleanup, so a later Dispose call skips both hooks.
            disposed = true;
        }

        /// <summary>
        /// 释放托管的资源
        /// </summary>
        protected virtual void DisposeManagedResource()
        { }

        /// <summary>
        /// 释放非托管的资源
        /// </summary>
        protected virtual void DisposeUnMangagedResource()
        { }

        #endregion

        ~DisposeBase()
        {
            // The call passes false because other managed objects may already be finalized when
            // the finalizer runs.
            Dispose(false);
        }

        bool disposed = false;
    }
}
