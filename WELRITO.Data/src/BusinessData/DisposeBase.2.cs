/*
 * Implements the dispose pattern as a base class. Both Dispose() and the finalizer go through
 * Dispose(bool), which calls the managed-resource hook only on explicit disposal and the unmanaged
 * hook in both cases. A flag makes the hooks run at most once.
 */
using System;

namespace WELRITO.Data.BusinessData
{
    public class DisposeBase:IDisposable
    {
        #region Disposed
        private bool disposed = false;
        #endregion

        public void Dispose()
        {
            Dispose(true);
            // Once Dispose has run, the finalizer is skipped, so Dispose(false) does not run a
            // second time.
            GC.SuppressFinalize(this);
        }

        #region Reset IDisposable Pattern
        protected virtual void Dispose(Boolean disposing)
        {
            if (!this.disposed)
            {
                if (disposing)
                {
                   DisposeManagedResource();
                }
                DisposeUnMangagedResource();
            }
            // The flag is set outside the check, so a repeat call is a no-op.
            disposed = true;
        }

        protected virtual void DisposeManagedResource()
        {
        }

        protected virtual void DisposeUnMangagedResource()
        {

        }

        ~DisposeBase()
        {
            Dispose(false);
        }
        #endregion
    }
}
