/*
 * Holds a lazily created singleton that discovers export converters by reflection and runs them in
 * sequence. The constructor scans the calling assembly for concrete subclasses of
 * ExportConverterBase that have a public parameterless constructor, and creates one instance of
 * each. DataExportConvert then passes the same template and file data to every instance, so
 * changes made by one converter are visible to the converters after it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using WELRITO.Data;
using WELRITO.BusinessData;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using DotNet.Language;

namespace WELRITO.DataConvertService
{
    public class ExportConverterHelper
    {
        #region Properties

        /// <summary>
        /// 单例模式静态变量
        /// </summary>
        static ExportConverterHelper _instance = null;

        /// <summary>
        /// 线程锁
        /// </summary>
        static object _thisLock = new object();

        /// <summary>
        /// 单例模式
        /// </summary>
        public static ExportConverterHelper Instance
        {
            get
            {
                // Double-checked locking: the outer test avoids taking the lock once the instance
                // exists, and the inner test stops two threads that both saw null from each
                // creating a helper.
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

        /// <summary>
        /// 存储所有转换器
        /// </summary>
        List<ExportConverterBase> _converters = new List<ExportConverterBase>();

        #endregion

        #region .ctor

        /// <summary>
        /// 初始化所有转换器
        /// </summary>
        ExportConverterHelper()
        {
            // GetCallingAssembly resolves to the assembly of the code that invoked this
            // constructor, which is the Instance getter of this class.
            var types = from x in Assembly.GetCallingAssembly().GetTypes()
                        where x.IsSubclassOf(typeof(ExportConverterBase))
                        select x;

            foreach (var type in types)
            {
                if (!type.IsAbstract)
                {
                    // GetConstructors lists public constructors only, so a converter whose
                    // parameterless constructor is not public is skipped before
                    // Activator.CreateInstance is reached.
                    if (type.GetConstructors().Any(p => !p.GetParameters().Any()))
                    {
                        ExportConverterBase convert = Activator.CreateInstance(type) as ExportConverterBase;
                        if (convert != null)
                        {
                            _converters.Add(convert);
                        }
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// 导出数据转换
        /// </summary>
        /// <param name="template">模板</param>
        /// <param name="fileData">配置数据</param>
        public void DataExportConvert(TemplateBase template, FileBusinessData fileData)
        {
            foreach (ExportConverterBase converter in _converters)
            {
                // No exception is caught here, so a converter that throws stops the remaining
                // converters from running.
                converter.ExportConvert(template, fileData);
            }
        }
    }
}
