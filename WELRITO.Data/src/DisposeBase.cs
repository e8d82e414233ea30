/*
 * Base class for the standard dispose pattern: subclasses override DisposeManagedResource and
 * DisposeUnMangagedResource. An explicit Dispose runs both hooks and cancels finalization, while
 * the finalizer runs only the unmanaged hook.
 */
namespace WELRITO.Data
{
    using System;

    public class DisposeBase : IDisposable
    {
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The disposed flag turns every call after the first into a no-op, whether it comes from
        /// Dispose or from the finalizer.
        /// </summary>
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

        private bool disposed = false;
    }
}
