/*
 * Lazily created singleton that runs every export converter. On first access it scans the calling
 * assembly for ExportConverterBase subclasses that are not abstract and have a public
 * parameterless constructor, and creates one instance of each. DataExportConvert passes the same
 * template and data to each converter in turn, so later converters see what earlier ones changed.
 */
using WELRITO.BusinessData;
using WELRITO.Data.BusinessData;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace WELRITO.DataConvertService
{
    public class ExportConverterHelper
    {
        private static object _thisLock = new object();
        private static ExportConverterHelper _instance = null;
        /// <summary>
        /// ExportConverterHelper单例
        /// </summary>
        public static ExportConverterHelper Instance
        {
            get
            {
                // Double-checked locking: the outer test skips the lock once the instance exists,
                // and the inner test stops a second thread that waited on the lock from building
                // another instance.
                if (_instance == null)
                {
                    lock (_thisLock)
                    {
                        if (_instance == null)
                        {
                            _instance = new ExportConverterHelper();
                        }
                    }
                }
                return _instance;
            }
        }

        private List<ExportConverterBase> _converters = new List<ExportConverterBase>();

        private ExportConverterHelper()
        {
            // Converters are looked for only in the assembly returned by GetCallingAssembly.
            var assembly = Assembly.GetCallingAssembly();

            var types = assembly.GetTypes().Where(x => x.IsSubclassOf(typeof(ExportConverterBase)));

            foreach (var type in types)
            {
                if (type.IsAbstract)
                {
                    continue;
                }
                // GetConstructors returns only public constructors, so a converter whose
                // parameterless constructor is not public is skipped.
                if (!type.GetConstructors().Any(p => !p.GetParameters().Any()))
                {
                    continue;
                }
                else
                {
                    var exportConverter = Activator.CreateInstance(type) as ExportConverterBase;
                    if (exportConverter != null)
                    {
                        _converters.Add(exportConverter);
                    }
                    else
                    {
                        continue;
                    }
                }
            }
        }

        public void DataExportConvert(TemplateBase template, FileBusinessData fileData)
        {
            // Converters run in the order reflection returned their types, which the runtime does
            // not guarantee.
            foreach (var converter in _converters)
            {
                converter.ExportConvert(template, fileData);
            }
        }
    }
}
