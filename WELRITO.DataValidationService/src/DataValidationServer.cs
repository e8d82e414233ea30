// ====================================================
// Product     : CPS
// Project     : CPS
// File        : DataValidationServer.cs
// Creation    : 2016-8-29
// Description : 数据验证服务器
// ====================================================
using WELRITO.BusinessData;
using WELRITO.Data.BusinessData;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;

namespace WELRITO.DataValidationService
{
    /// <summary>
    /// 数据验证服务器
    /// </summary>
    public class DataValidationServer
    {
        #region 全局单例对象
        /// <summary>
        /// 当前服务器对象
        /// </summary>
        public static DataValidationServer Instance
        {
            // Same double-checked locking as the config helper. The reflection scan below runs
            // once, and all callers share its list.
            get
            { 
                if (_instance == null)
                {
                    lock (_thisLock)
                    {
                        if (_instance == null)
                        {
                            _instance = new DataValidationServer();
                        }
                    }
                }

                return _instance;
            }
        }

        private static DataValidationServer _instance = null;

        private static object _thisLock = new object();
        #endregion

        #region 基类变量
        // 表验证子集集合
        private List<ValidationBase> _validations = new List<ValidationBase>();
        #endregion

        #region 构造函数
        /// <summary>
        /// 构造函数
        /// </summary>
        private DataValidationServer()
        {
            // Validators declared in this namespace are put first; see the ordering below.
            var nameSpace = this.GetType().Namespace;

            // IsSubclassOf matches indirect subclasses too, so types deriving from intermediate
            // bases such as DataSourceValidationBase are found.
            var validations = Assembly.GetCallingAssembly()
                .GetTypes()
                .Where(x => x.IsSubclassOf(typeof(ValidationBase)));

            var index = 0;

            foreach (var validation in validations)
            {
                if (validation.IsAbstract)
                {
                    continue;
                }

                // Activator.CreateInstance(Type) needs a parameterless constructor, so each
                // validator type must have one.
                var instance = System.Activator.CreateInstance(validation) as ValidationBase;

                if (instance == null ||
                    _validations.Contains(instance))
                {
                    continue;
                }

                // Types from this namespace are inserted at the front in the order found, and
                // others are appended. For types found as A (other), B (this), C (this), the order
                // is [B, C, A].
                if (validation.Namespace.Equals(nameSpace))
                {
                    _validations.Insert(index, instance);
                    index++;
                }
                else
                {
                    _validations.Add(instance);
                }
            }
        }
        #endregion

        #region 方法
        /// <summary>
        /// 数据校验
        /// </summary>
        /// <param name="data">业务数据</param>
        /// <param name="template">数据模板对象</param>
        /// <returns>验证结果</returns>
        public bool ValidationData(FileBusinessData data, TemplateBase template)
        {
            // Every validator runs in list order on the same data, so earlier validators can
            // affect what later ones see.
            foreach (var validation in _validations)
            {
                validation.ValidationData(data, template);
            }

            // Always returns true; the result does not reflect what the validators found.
            return true;
        }
        #endregion
    }
}
