/*
 * Applies one arithmetic operation with a configured operand to a parameter value and returns the
 * result as text, falling back to DefaultValue whenever an input is missing, fails to parse or the
 * operation is not one of the four handled.
 */
using System.Linq;
using WELRITO.FileDataDefine;
namespace WELRITO.FileDataConvertService
{
    public class ArithmeticOperationMap : ParamValueMapBase
    {
        public OperationType OperationType { get; set; }
        public string OperationValue { get; set; }
        public string DefaultValue { get; set; }

        public override string GetParamValue(string paramValue, LanguageType languageType)
        {
            if (OperationValue == null || paramValue == null)
            {
                return DefaultValue;
            }

            // A dot in either operand switches to double arithmetic; otherwise both must parse as
            // integers, so "7" divided by "2" gives "3" while "7.0" divided by "2" gives "3.5".
            if (paramValue.Contains('.') || OperationValue.Contains('.'))
            {
                double param = 0;
                double operationValue = 0;
                // Both strings must parse; one bad operand returns DefaultValue rather than
                // computing with 0.
                if (!double.TryParse(paramValue, out param) || !double.TryParse(OperationValue, out operationValue))
                {
                    return DefaultValue;
                }

                if (OperationType == OperationType.Plus)
                {
                    return (param + operationValue).ToString();
                }
                else if (OperationType.Minus == OperationType)
                {
                    return (param - operationValue).ToString();
                }
                else if (OperationType.Multiply == OperationType)
                {
                    return (param * operationValue).ToString();
                }
                else if (OperationType.Division == OperationType)
                {
                    return (param / operationValue).ToString();
                }
            }
            else
            {
                int param = 0;
                int operationValue = 0;
                if (!int.TryParse(paramValue, out param) || !int.TryParse(OperationValue, out operationValue))
                {
                    return DefaultValue;
                }

                if (OperationType == OperationType.Plus)
                {
                    return (param + operationValue).ToString();
                }
                else if (OperationType.Minus == OperationType)
                {
                    return (param - operationValue).ToString();
                }
                else if (OperationType.Multiply == OperationType)
                {
                    return (param * operationValue).ToString();
                }
                else if (OperationType.Division == OperationType)
                {
                    // Integer division by zero would throw, so a zero operand returns DefaultValue
                    // instead.
                    if (operationValue == 0)
                    {
                        return DefaultValue;
                    }

                    return (param / operationValue).ToString();
                }
            }

            // Reached only when OperationType matches none of the four handled operations.
            return DefaultValue;
        }
    }
}
