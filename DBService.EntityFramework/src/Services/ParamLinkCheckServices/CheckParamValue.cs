/*
 * Checks a single linked parameter value in two stages and returns the first failure. The value is
 * tested first against the storage limits given by the parameter's DataUnitType and Len. It is
 * then tested against the parameter's own ranges, which are read in English. Data unit types 8, 9,
 * 10 and 12 skip both stages.
 */
using System.Collections.Generic;
using DBService.Common;
using DBService.DBData;

namespace DBService.Services.ParamLinkCheckServices
{
    public class CheckParamValue : IParamPropertyCheck
    {
        private readonly DBParam _dbParam;
        private readonly string _paramValue;
        public CheckParamValue(DBParam dbParam, string value)
        {
            _dbParam = dbParam;
            _paramValue = value;
        }
        public CheckPropertyResult Check()
        {
            if (_dbParam.DataUnitType == 8 || _dbParam.DataUnitType == 9 || _dbParam.DataUnitType == 10 || _dbParam.DataUnitType == 12)
            {
                return CheckPropertyResult.Succeed;
            }

            // This stage runs first, so a value that both overflows and lies outside the ranges is
            // reported as OutOfTypeLength.
            bool isOver = ParamSelfCheckHelper.IsOverFlow(_paramValue, _dbParam.DataUnitType, _dbParam.Len);
            if (isOver)
            {
                return CheckPropertyResult.OutOfTypeLength;
            }

            // The ranges are fetched only when the value fits its type.
            List<ParamRangeDetail> paramRanges = ParamSelfCheckHelper.GetParamRanges(EnumsDefine.LanguageType.English, _dbParam);

            bool paramValueOutOfRange = ParamSelfCheckHelper.CheckValueOutOfRange(_paramValue, paramRanges);
            if (paramValueOutOfRange)
            {
                return CheckPropertyResult.OutOfSelfLength;
            }
            return CheckPropertyResult.Succeed;
        }
    }
}
