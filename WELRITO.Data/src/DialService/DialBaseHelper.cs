/*
 * Chooses a dial-rule implementation by rule type and maps dial id type names to the negative
 * integer codes used for contacts. GetContactVirtualId uses those codes as prefixes, attaching the
 * phone value for phone-network types and the id value otherwise.
 */
using System;
using WELRITO.DataBaseService;

namespace WELRITO.Data.DialService
{
    /// <summary>
    /// 1、初始化空中口拨号方式
    /// 2、转换调度类型
    /// </summary>
    public static class DialBaseHelper
    {

        /// <summary>
        /// 获取拨号规则对象
        /// </summary>
        /// <param name="ruleType"></param>
        /// <returns></returns>
        public static DialBase GetDialBase(DialRuleType ruleType)
        {
            // Each call builds a new object, including for CPSX. A rule type not listed here
            // returns null, so callers must check the result.
            DialBase dialBase = null;
            switch (ruleType)
            {
                case DialRuleType.Flat:
                    dialBase = new FlatDial();
                    break;
                case DialRuleType.P3Dial:
                    dialBase = new P3Dial("");
                    break;
                case DialRuleType.ZJDial:
                    dialBase = new ZJDial();
                    break;
                case DialRuleType.MPT1343:
                    dialBase = new MPT1343Dial();
                    break;
                case DialRuleType.CPSX:
                    dialBase = new CPSXDial();
                    break;
            }
            return dialBase;
        }
        /// <summary>
        /// 获取调度类型int值
        /// </summary>
        /// <param name="DialTypeValue">调度类型</param>
        /// <returns>调用类型对应的int值</returns>
        public static int TransDialType(string DialTypeValue)
        {
            int dialType = -1;
            // 由于DialIdType 与使用int值之间有差异，根据不同值进行转换
            #region 
            DialIdType type = DialIdType.Private;
            // Text that does not parse returns 0, which differs from every code below. Numeric
            // strings parse even if they name no defined member.
            if (!Enum.TryParse<DialIdType>(DialTypeValue, out type))
            {
                return 0;
            }
            // Any parsed member not listed here keeps -1, the same code as Private.
            switch (type)
            {
                case DialIdType.Private:
                    {
                        dialType = -1;
                        break;
                    }
                
                     
                case DialIdType.PSTN:
                    {
                        dialType = -4;
                        break;
                    }
                case DialIdType.PriorityAll:
                    {
                        dialType = -8;
                        break;
                    }
                case DialIdType.PABX:
                    {
                        dialType = -5;
                        break;
                    }
                case DialIdType.NormalAll:
                    {
                        dialType = -3;
                        break;
                    }
                case DialIdType.None:
                    {
                        dialType = -255;
                        break;
                    }
                case DialIdType.Group:
                    {
                        dialType = -2;
                        break;
                    }
                case DialIdType.EmergencyAll:
                    {
                        dialType = -7;
                        break;
                    }
                case DialIdType.CrossTeamGroup:
                    {
                        dialType = -9;
                        break;
                    }
                case DialIdType.Alter:
                    {
                        dialType = -6;
                        break;
                    }
                case DialIdType.NoneGroup:
                    {
                        dialType = -254;
                        break;
                    }
            }
            #endregion
            return dialType;
        }

        /// <summary>
        /// 获取联系人虚拟号码
        /// </summary>
        /// <param name="DialTypeValue"></param>
        /// <param name="IdValue"></param>
        /// <param name="PhoneValue"></param>
        /// <returns></returns>
        public static string GetContactVirtualId(string DialTypeValue, string IdValue, string PhoneValue)
        {
            int nTempType = TransDialType(DialTypeValue);

            // Only PSTN (-4) and PABX (-5) use the phone value. Example: "PSTN" with phone "12345"
            // gives "-412345", and "Group" with id "20020900" gives "-220020900". A type name that
            // fails to parse gives prefix "0".
            if (nTempType == -4 || nTempType == -5)
            {
                return nTempType.ToString() + PhoneValue;                
            }
            return nTempType.ToString() + IdValue;
        }
    }
}
