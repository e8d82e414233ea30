using System;
using System.Collections.Concurrent;

namespace WELRITO.ComplexRule
{
    /// <summary>
    /// Functions that a product plug hands to the base rules by name (GaltaViaPlug.Init adds them,
    /// SimpleRule setters of RuleType Action look them up and bind them to a parameter).
    /// </summary>
    public class FuncManager
    {
        private static readonly FuncManager _instance = new FuncManager();
        private readonly ConcurrentDictionary<string, Delegate> _funcs = new ConcurrentDictionary<string, Delegate>();

        public static FuncManager Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// Adds the function under its name; false when the name is taken (the first one stays).
        /// </summary>
        public bool TryAdd(string name, Delegate func)
        {
            return _funcs.TryAdd(name, func);
        }

        /// <summary>
        /// The function registered under the name, or null.
        /// </summary>
        public Delegate TryGetValue(string name)
        {
            Delegate func;
            return name != null && _funcs.TryGetValue(name, out func) ? func : null;
        }

        public void Clear()
        {
            _funcs.Clear();
        }
    }
}
