/*
 * Produces new, not-yet-used values for a parameter when table rows are added. On first use the
 * singleton scans an assembly for concrete IParamValue types, creates each one and keys it by its
 * ParamId. Later calls look up param.Id in that map and fall back to ParamValueHandleBase when
 * nothing is registered. The map is filled once in the constructor and only read afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using WELRITO.Data.ProductDataService;
using WELRITO.Data.BusinessData;

namespace WELRITO.TableAddHandle
{
    /// <summary>
    /// 根据默认值获得一个相应的数据
    /// </summary>
    internal interface IParamValue
    {
        /// <summary>
        /// 自由中心参数对应的ID
        /// </summary>
        int ParamId { get; set; }

        /// <summary>
        /// 根据默认值获得一个相应的数据
        /// </summary>
        /// <param name="template"></param>
        /// <param name="param"></param>
        /// <param name="usedValues"></param>
        /// <param name="addCount"></param>
        /// <param name="step"></param>
        /// <returns></returns>
        List<string> GetNoRepeatParamValues(TemplateBase template, ParamBase param, SortedSet<string> usedValues, int addCount, double step = 1);
    }


    public class ParamValueHandleServer
    {
        private static ParamValueHandleServer _instance = null;
        private static object _thisLock = new object();
        /// <summary>
        /// Registered handlers keyed by ParamId; when two types report the same ParamId, the one
        /// met first in GetTypes order is kept and the other is skipped.
        /// </summary>
        private Dictionary<int, IParamValue> _paramValueLinks = new Dictionary<int, IParamValue>();
        private ParamValueHandleBase _paramValueLinkBase = new ParamValueHandleBase();


        /// <summary>
        /// Runs once, from Instance. Only non-abstract types implementing IParamValue, matched by
        /// the interface's full type name, are created; each needs a public parameterless
        /// constructor, since Activator.CreateInstance throws otherwise.
        /// </summary>
        private ParamValueHandleServer()
        {
            //实例化的特殊模块逻辑
            Assembly asm = Assembly.GetCallingAssembly();
            asm.GetTypes().Where(x => x.GetInterface(typeof(IParamValue).ToString()) != null).ToList().ForEach(x =>
            {
                if (!x.IsAbstract)
                {
                    IParamValue paramValue = Activator.CreateInstance(x) as IParamValue;
                    if (paramValue != null && !_paramValueLinks.ContainsKey(paramValue.ParamId))
                        _paramValueLinks.Add(paramValue.ParamId, paramValue);
                }
            });
        }

        /// <summary>
        /// 获得实例
        /// </summary>
        public static ParamValueHandleServer Instance
        {
            get
            {
                if (_instance == null)
                {
                    // The second null check inside the lock stops a thread that waited on the lock
                    // from building another instance after a different thread already built one.
                    lock (_thisLock)
                    {
                        if (_instance == null)
                            _instance = new ParamValueHandleServer();
                    }
                }
                return _instance;
            }
        }

        /// <summary>
        /// 根据默认值获得一个相应的数据
        /// </summary>
        /// <param name="template"></param>
        /// <param name="param"></param>
        /// <param name="usedValues"></param>
        /// <param name="addCount"></param>
        /// <param name="step"></param>
        public List<string> GetNoRepeatParamValues(TemplateBase template, ParamBase param, SortedSet<string> usedValues, int addCount, double step = 1)
        {
            List<string> values = new List<string>();
            // A null parameter, a non-positive count or a zero step yields an empty list without
            // calling any handler; a negative step still passes through.
            if (param == null || addCount <= 0 || 0 == step)
                return values;

            // A special handler registered for this parameter id takes the request, otherwise the
            // shared default does.
            if (_paramValueLinks.ContainsKey(param.Id))
                values = _paramValueLinks[param.Id].GetNoRepeatParamValues(template, param, usedValues, addCount, step);
            else
                values = _paramValueLinkBase.GetNoRepeatParamValues(template, param, usedValues, addCount, step);

            return values;
        }

        /// <summary>
        /// 是否存在此参数的特殊处理方法
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        public bool ContainsParam(ParamBase param)
        {
            if (_paramValueLinks.ContainsKey(param.Id))
                return true;
            else
                return false;
        }
    }
}
