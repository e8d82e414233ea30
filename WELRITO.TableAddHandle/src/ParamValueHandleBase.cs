/*
 * Default per-parameter value handler. Validation always passes. Unique values come from the
 * shared ParamValueHelper, which picks its string or number generator from the parameter's data
 * unit type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.Data.BusinessData;

namespace WELRITO.TableAddHandle
{
    /// <summary>
    /// 参数值处理基类
    /// </summary>
    class ParamValueHandleBase:IParamValue
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public ParamValueHandleBase()
        {
        }
        /// <summary>
        /// 参数ID
        /// </summary>
        public virtual int ParamId { get; set; }
        /// <summary>
        /// 检测参数的数据是否合法
        /// </summary>
        public virtual bool CheckParamData(TemplateBase template, ParamBase param)
        {
            return true;
        }
        /// <summary>
        /// 获取不重复参数值
        /// </summary>
        public virtual List<string> GetNoRepeatParamValues(TemplateBase template, ParamBase param, SortedSet<string> usedValues, int addCount, double step=1)
        {
            List<string> valuesNoRepeat = new List<string>();
            if(param==null)
            {
                return valuesNoRepeat;
            }
            List<string> valuesList = null;
            // ASCII and BCD parameters use the string generator, which receives the current value
            // and the step. Every other type goes through the numeric generator, which is called
            // without the step.
            if (DBService.Common.EnumsDefine.DataUnitType.AsciiString == param.ParamDataUnitType ||
                DBService.Common.EnumsDefine.DataUnitType.BCD == param.ParamDataUnitType)//字符串类型单独处理
            {
                valuesList = ParamValueHelper.Instance.CreateStringParamValues(param, param.Value,
                  usedValues, addCount, step);
            }
            else//数字类型测试处理
            {
                valuesList = ParamValueHelper.Instance.CreateNumberParamIncreaseValues(param,
                      usedValues, addCount);
            }
            // If the generator yields nothing, the parameter's own value is used once, and padding
            // then adds null entries. Otherwise padding repeats the last generated value, e.g.
            // addCount 3 with ["5"] gives ["5","5","5"]. A list longer than addCount is returned
            // untrimmed.
            if (!valuesList.Any())
            {
                valuesNoRepeat.Add(param.Value);
            }
            else
            {
                valuesNoRepeat = new List<string>(valuesList);
            }
            while (valuesNoRepeat.Count < addCount)
            {
                valuesNoRepeat.Add(valuesList.LastOrDefault());
            }
            return valuesNoRepeat;
        }
    }
}
