/*
 * Chooses a parameter checker from the link's object type and link type. For
 * DbLinkInitiativeCondition, 1 gives a value check and 0 a range check; for DbLinkPassivityResult,
 * 3 gives a value check and 2 a range check. Any other combination returns null.
 */
using System;
using DBService.DBData;
using DBService.DBData.LinkRelationOnly;

namespace DBService.Services.ParamLinkCheckServices
{
    public class CheckCreatorFactory
    {
        #region Public Function

        public static IParamPropertyCheck CreatChecker(DBParam dbParam, string checkString,Type type, int linkType)
        {
            IParamPropertyCheck paramPropertyCheck = null;

            if (type == typeof(DbLinkInitiativeCondition))
            {
                if (linkType == 1)
                {
                    paramPropertyCheck = new CheckParamValue(dbParam, checkString);
                }
                else if (linkType == 0)
                {
                    paramPropertyCheck = new CheckParamRange(dbParam, checkString);
                }
            }
            else if (type == typeof(DbLinkPassivityResult))
            {
                if (linkType == 3)
                {
                    paramPropertyCheck = new CheckParamValue(dbParam, checkString);
                }
                else if (linkType == 2)
                {
                    paramPropertyCheck = new CheckParamRange(dbParam, checkString);
                }
            }

            return paramPropertyCheck;
        }

        public static IParamPropertyCheck CreateDeepChecker(DBParam dbParam,string checkString, Type type, int linkType)
        {
            // Builds a CheckPointRangeDeep whatever the type and link type. dbParam must not be
            // null, since its Id is read here and passed separately.
            IParamPropertyCheck paramPropertyCheck = new CheckPointRangeDeep(dbParam, dbParam.Id,checkString, type, linkType);
            return paramPropertyCheck;
        }

        #endregion
    }
}
