/*
 * Base for the standard dispose pattern: Dispose and the finalizer both route to Dispose(bool).
 * That method runs the managed hook only when called from Dispose and the unmanaged hook in both
 * cases, and the flag keeps either hook from running twice.
 */
using System;

namespace WELRITO.Data
{
    public class DisposeBase : IDisposable
    {
        private bool disposed = false;

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    DisposeManagedResource();
                }

                DisposeUnMangagedResource();
            }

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
