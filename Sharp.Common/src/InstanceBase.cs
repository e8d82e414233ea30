/*
 * Gives each derived type T one lazily created, process-wide instance, built through its
 * parameterless constructor on the first read of Instance.
 */
using System;

namespace Sharp.Common
{
    public abstract class InstanceBase<T>
    {
        private static T _instance;
        private static readonly object _syncRoot = new object();

        public static T Instance
        {
            get
            {
                // The lock covers only the null check and creation, so two threads cannot create
                // two instances; a creation failure is replaced by a plain Exception naming the
                // type.
                lock (InstanceBase<T>._syncRoot)
                if (InstanceBase<T>._instance == null)
                {
                    try
                    {
                        InstanceBase<T>._instance = Activator.CreateInstance<T>();
                    }
                    catch
                    {
                        throw new Exception(string.Format("[---- Instance ----] Creat new instance fail！type : {0}", typeof(T).FullName));
                    }
                }

                lock (InstanceBase<T>._instance)
                    return InstanceBase<T>._instance;
            }
        }
        protected InstanceBase()
        {
        }
    }
}
