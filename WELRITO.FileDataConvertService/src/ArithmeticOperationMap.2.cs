/*
 * Turns a parameter value into the result of one arithmetic operation with OperationValue. Integer
 * arithmetic is used unless either operand contains a '.', in which case double arithmetic is
 * used. Missing operands, unparsable operands, a zero integer divisor or an unknown operation type
 * all return DefaultValue, which may itself be null.
 */
using WELRITO.FileDataDefine;
using System;
using System.Linq;

namespace WELRITO.FileDataConvertService
{
    /// <summary>
    /// 算数运算的属性值映射类
    /// 在当前属性值的基础上，进行加减乘除等计算得到新的属性值
    /// </summary>
    public class ArithmeticOperationMap : ParamValueMapBase
    {
        /// <summary>
        /// 运算类型
        /// </summary>
        public OperationType OperationType { get; set; }

        /// <summary>
        /// 计算属性时运用到的数值
        /// </summary>
        public string OperationValue { get; set; }

        /// <summary>
        /// 默认结果值
        /// </summary>
        /// <remarks>
        /// 在原始数据为空，或计算失败的情况下，取默认结果值
        /// 如果默认结果值为空，则取目标属性为空
        /// </remarks>
        public string DefaultValue { get; set; }

        /// <summary>
        /// 根据当前属性值和语言类型获取执行映射函数后的结果属性值
        /// </summary>
        /// <param name="paramValue">原始属性值</param>
        /// <param name="languageType">语言类型</param>
        /// <returns>当前属性值对应的值</returns>
        public override string GetParamValue(string paramValue, LanguageType languageType)
        {
            // A null on either side skips the calculation. An empty string is not caught here; it
            // fails to parse below and also yields DefaultValue.
            if (this.OperationValue == null || paramValue == null)
            {
                return this.DefaultValue;
            }

            // A decimal point in either operand switches both to double parsing, so "1.5" plus "2"
            // gives 3.5.
            if (paramValue.Contains('.') || this.OperationValue.Contains('.'))
            {
                double leftValue = 0;
                double rightValue = 0;
                // Both operands must parse as doubles; if either fails, DefaultValue is returned.
                if (!double.TryParse(paramValue, out leftValue) || !double.TryParse(this.OperationValue, out rightValue))
                {
                    return this.DefaultValue;
                }

                if (OperationType.Plus == this.OperationType)
                {
                    return (leftValue + rightValue).ToString();
                }
                else if (OperationType.Minus == this.OperationType)
                {
                    return (leftValue - rightValue).ToString();
                }
                else if (OperationType.Multiply == this.OperationType)
                {
                    return (leftValue * rightValue).ToString();
                }
                else if (OperationType.Division == this.OperationType)
                {
                    return (leftValue / rightValue).ToString();
                }
            }
            else
            {
                // Without a '.', both operands must parse as int. A value such as "1e3", or a
                // number outside the int range, fails to parse and returns DefaultValue.
                int leftValue = 0;
                int rightValue = 0;
                if (!int.TryParse(paramValue, out leftValue) || !int.TryParse(this.OperationValue, out rightValue))
                {
                    return this.DefaultValue;
                }

                if (OperationType.Plus == this.OperationType)
                {
                    return (leftValue + rightValue).ToString();
                }
                else if (OperationType.Minus == this.OperationType)
                {
                    return (leftValue - rightValue).ToString();
                }
                else if (OperationType.Multiply == this.OperationType)
                {
                    return (leftValue * rightValue).ToString();
                }
                else if (OperationType.Division == this.OperationType)
                {
                    // Integer division by zero would throw, so it returns DefaultValue instead.
                    if (rightValue == 0)
                    {
                        return (this.DefaultValue);
                    }

                    // Integer division truncates toward zero: 7 / 2 gives "3", and -7 / 2 gives
                    // "-3".
                    return ((int)(leftValue / rightValue)).ToString();
                }
            }

            // Reached only when OperationType matches none of the four handled operations.
            return this.DefaultValue;
        }
    }
}
