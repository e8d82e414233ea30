/*
 * Defines the exception types used when module setup fails, plus a per-domain registry of cleanup
 * callbacks. ModuleLoadExceptionHandlerException pairs a primary failure (the inner exception)
 * with a second exception raised while handling it. It carries both through serialization and
 * prints both in ToString. ModuleUninitializer is a Stack created once by its static constructor,
 * and that instance subscribes its own handler to the current AppDomain's DomainUnload and
 * ProcessExit events. AddHandler pushes callbacks under a shared static lock, and the unload
 * handler runs every pushed callback under the same lock, newest first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.Serialization;
using System.Runtime.Versioning;
using System.Security;
using System.Threading;
namespace CrtImplementationDetails
{
    [Serializable]
    internal class ModuleLoadException : System.Exception
    {
        public const string Nested = "A nested exception occurred after the primary exception that caused the C++ module to fail to load.\n";

        protected ModuleLoadException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        public ModuleLoadException(string message, System.Exception innerException)
            : base(message, innerException)
        {
        }

        public ModuleLoadException(string message)
            : base(message)
        {
        }
    }

    [Serializable]
    internal class ModuleLoadExceptionHandlerException : ModuleLoadException
    {
        private const string formatString = "\n{0}: {1}\n--- Start of primary exception ---\n{2}\n--- End of primary exception ---\n\n--- Start of nested exception ---\n{3}\n--- End of nested exception ---\n";
        /// <summary>
        /// Holds the second exception apart from InnerException, which keeps the primary one.
        /// </summary>
        private System.Exception _NestedException;

        protected ModuleLoadExceptionHandlerException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            // Reads back the value that GetObjectData stored; the key must match the one used
            // there, or SerializationInfo throws because the entry is not found.
            NestedException = (System.Exception)info.GetValue("NestedException", typeof(System.Exception));
        }

        public ModuleLoadExceptionHandlerException(string message, System.Exception innerException, System.Exception nestedException)
            : base(message, innerException)
        {
            NestedException = nestedException;
        }

        public System.Exception NestedException
        {
            get
            {
                return this._NestedException;
            }
            set
            {
                this._NestedException = value;
            }
        }

        [SecurityCritical]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            // Stored with the declared type System.Exception so the serialization constructor can
            // read it back as that type.
            info.AddValue("NestedException", NestedException, typeof(System.Exception));
        }

        public override string ToString()
        {
            // A missing inner or nested exception prints as an empty section instead of failing on
            // null.
            string innerString = null != base.InnerException ? base.InnerException.ToString() : string.Empty;
            string nestedString = null != NestedException ? NestedException.ToString() : string.Empty;

            // Fills the template in this order: runtime type, message, primary exception text,
            // nested exception text.
            return string.Format(formatString,
                GetType(),
                null != Message ? Message : string.Empty,
                null != innerString ? innerString : string.Empty,
                null != nestedString ? nestedString : string.Empty);
        }
    }

    [Serializable]
    internal class OpenMPWithMultipleAppdomainsException : System.Exception
    {
        protected OpenMPWithMultipleAppdomainsException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        public OpenMPWithMultipleAppdomainsException()
            : base()
        {
        }
    }

    /// <summary>
    /// This class shadows System.Exception inside this namespace, which is why the types here spell
    /// out System.Exception whenever they mean the base type.
    /// </summary>
    [Serializable]
    internal class Exception : System.Exception
    {
        protected Exception(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        public Exception(string message, System.Exception innerException)
            : base(message, innerException)
        {
        }

        public Exception(string message)
            : base(message)
        {
        }
    }

    /// <summary>
    /// Handlers are stack entries, so enumeration in SingletonDomainUnload visits them in reverse
    /// order of registration: registering A then B runs B first, then A.
    /// </summary>
    internal class ModuleUninitializer : Stack
    {
        [SecuritySafeCritical]
        internal void AddHandler(EventHandler handler)
        {
            bool lockTaken = false;
            // Marks the following try as a constrained execution region, so the finally that
            // releases the lock is prepared before the try body runs.
            RuntimeHelpers.PrepareConstrainedRegions();
            try
            {
                RuntimeHelpers.PrepareConstrainedRegions();
                // Monitor.Enter sets lockTaken itself, so the finally releases the lock only if it
                // was actually acquired, even when Enter is interrupted.
                Monitor.Enter(_lock, ref lockTaken);

                // Prepares the delegate ahead of time so it can be invoked during unload without
                // further preparation.
                RuntimeHelpers.PrepareDelegate(handler);
                this.Push(handler);
            }

            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(_lock);
                }
            }
        }

        [SecurityCritical]
        static ModuleUninitializer()
        {
            // Runs once per AppDomain; the private constructor it calls performs the event
            // subscription.
            _ModuleUninitializer = new ModuleUninitializer();
        }

        [SecuritySafeCritical]
        private ModuleUninitializer()
        {
            // One delegate serves both events, and SingletonDomainUnload enumerates without
            // popping, so if both events are raised, every registered callback runs once for each.
            EventHandler handler = new EventHandler(SingletonDomainUnload);

            AppDomain.CurrentDomain.DomainUnload += handler;
            AppDomain.CurrentDomain.ProcessExit += handler;
        }

        [SecurityCritical]
        [PrePrepareMethod]
        private void SingletonDomainUnload(Object source, EventArgs arguments)
        {
            bool lockTaken = false;
            RuntimeHelpers.PrepareConstrainedRegions();
            try
            {
                RuntimeHelpers.PrepareConstrainedRegions();
                Monitor.Enter(_lock, ref lockTaken);

                // Holding _lock keeps AddHandler from pushing while the loop runs, which would
                // otherwise make the Stack enumerator throw.
                foreach (EventHandler handler in this)
                {
                    handler(source, arguments);
                }

            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(_lock);
                }
            }
        }

        /// <summary>
        /// Static and shared by all instances; it guards every push and the callback loop.
        /// </summary>
        private static Object _lock = new Object();
        /// <summary>
        /// Singleton instance created by the static constructor.
        /// </summary>
        internal static ModuleUninitializer _ModuleUninitializer;
    }
}
