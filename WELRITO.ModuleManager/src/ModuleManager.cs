/*
 * Finds plug-in modules on disk and starts them: a lazily created shared ModuleManager scans
 * plug/ParamControlModules under the application base directory, loads each file ending in dll,
 * and creates and initializes every type implementing IModuleBase.
 */
using DotNet.Log4Net.LogBuilder;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace WELRITO.ModuleManager
{
    public class ModuleManager
    {
        private Dictionary<Type, Type> _moduleMap = new Dictionary<Type, Type>();
        private static ModuleManager _instance;

        public static ModuleManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new ModuleManager();
                }
                return _instance;
            }
        }
              
        /// <summary>
        /// 装载parammodules
        /// </summary>
        public void LoadModules()
        {
            // 读取模块本身的dll
            string ext = AppDomain.CurrentDomain.BaseDirectory;

            ext = Path.Combine(ext, "plug", "ParamControlModules");
            // A missing folder means there are no plug-ins, so loading ends quietly.
            if (!Directory.Exists(ext))
            {
                return;
            }

            // The suffix test is case-sensitive and checks no dot, so "A.DLL" is skipped.
            var files = Directory.EnumerateFiles(ext).Where(p => p.EndsWith("dll"));

            if (files != null && files.Any())
            {
                foreach (var item in files)
                {
                    var assembly = System.Reflection.Assembly.LoadFile(item);
                    var types = assembly.GetTypes();
                    var baseType = typeof(IModuleBase);
                    types.ToList().ForEach(t =>
                    {
                        var interfaces = t.GetInterfaces();
                        // CreateInstance(t) passes no arguments, so a matching type needs a public
                        // parameterless constructor.
                        if (interfaces != null && interfaces.Any() && interfaces.Contains(baseType))
                        {
                            var module = (IModuleBase)System.Activator.CreateInstance(t);

                            module.Initialize();
                        }
                    });

                }
            }
        }
    }

    /// <summary>
    /// Initialize runs right after construction, once per matching type on each LoadModules call.
    /// </summary>
    public interface IModuleBase
    {
        void Initialize();
    }
}
