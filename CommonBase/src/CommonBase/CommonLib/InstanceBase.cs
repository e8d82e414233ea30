/*
 * Gives each derived class T one lazily created shared instance through the static Instance
 * property, built on first access with T's public parameterless constructor.
 */
using System;

namespace CommonBase.CommonLib
{
    public abstract class InstanceBase<T>
    {
        /// <summary>
        /// Static fields of a generic class exist once per closed type, so each T gets its own
        /// instance.
        /// </summary>
        private static T _instance;
        private static readonly object _sync = new object();

        public static T Instance
        {
            get
            {
                lock (_sync)
                if (_instance == null)
                {
                    try
                    {
                        _instance = Activator.CreateInstance<T>();
                    }
                    catch
                    {
                        // Any creation failure surfaces as a plain Exception, and the original
                        // error is not attached as an inner exception.
                        throw new Exception("Creat instance fail!");
                    }
                }

                lock (_instance)
                {
                    return _instance;
                }
            }
        }
    }
}
