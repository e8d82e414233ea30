/*
 * Creates one shared instance per type T through Activator on first access. Creation runs under a
 * static lock, and any failure is rethrown as an Exception naming the type.
 */
using System;

namespace WELRITO.FileDataDefine
{
    public abstract class InstanceBase<T>
    {
        static T _instance;
        static readonly object _sync = new object();

        public static T Instance
        {
            get
            {
                // The lock covers only the null check and the creation; later calls return the
                // stored object.
                lock (_sync)
                if (null == _instance)
                {
                    try
                    {
                        _instance = Activator.CreateInstance<T>();
                    }
                    catch
                    {
                        // The exception thrown by the constructor is not kept; only the type name
                        // goes into the message.
                        throw new Exception("Creat instance fail!" + typeof(T).FullName);
                    }
                }

                lock (_instance)
                {
                    return _instance;
                }
            }
        }

        protected InstanceBase()
        {
        }
    }
}
