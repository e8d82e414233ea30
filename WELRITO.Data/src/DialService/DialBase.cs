using System;
using System.Collections.Generic;
using WELRITO.Data.BusinessData;
using System.Linq;
using System.Text.RegularExpressions;

namespace WELRITO.Data.DialService
{
    /// <summary>
    /// 各种拨号方式都继承了这个父类，这个是拨号的方式，本来写的很严格,数据id验证
    /// </summary>
    public class DialBase
    {
        /// <summary>
        /// 数据 拨打号码转换成Ast 功能号码
        /// </summary>
        /// <param name="dialId">原始号码</param>
        /// <param name="idType">号码类型</param>
        /// <param name="airId">转换出来的空中口号码</param>
        /// <param name="FormationPlan">编队方案</param>
        /// <returns></returns>
        public virtual int CalcAirId_CPSX(string dialId, DialIdType idType, ref string airId,List<CPSXSchedule> FormationPlan)
        {
            // The base conversions report success (0) without touching the output. A rule that
            // does not override one therefore appears to succeed and leaves the output as passed
            // in.
            return 0;
        }

        /// <summary>
        /// MPT1343拨号规则 拨打号码转换成Ast 功能号码
        /// </summary>
        /// <param name="dialId">原始号码</param>
        /// <param name="idType">号码类型</param>
        /// <param name="airId">转换出来的空中口号码</param>
        /// <param name="isTopLevel">是否顶层</param>
        /// <param name="isInScheme">判断号码是否在方案中</param>
        /// <returns></returns>
        public virtual int CalcAirId_MPT1343(string dialId, DialIdType idType, ref string airId, bool isTopLevel, Func<string, DialIdType, bool, bool> isInScheme)
        {
            return 0;
        }

        /// <summary>
        /// 获取MPT1343空口的附加信息(例如MCC,MNC)
        /// </summary>
        /// <param name="ID"></param>
        /// <param name="dialId"></param>
        /// <param name="idType"></param>
        /// <returns></returns>
        public virtual MPT1343DialRuleAttachInfo SetMPT1343IDAttachInfo(ParamBase ID, string dialId, DialIdType idType)
        {
            // This returns null unless overridden, so callers get no attach info from the base.
            return null;
        }

        /// <summary>
        /// 默认拨打号码转换成Ast 功能号码
        /// </summary>
        /// <param name="dialId">原始号码</param>
        /// <param name="idType">号码类型</param>
        /// <param name="airId">转换出来的空中口号码</param>
        /// <param name="isTrunk">是否中继</param>
        /// <param name="iscustomizedPhoneDial">用户是否使用自定义编码</param>
        /// <returns></returns>
        public virtual int CalcAirId(string dialId, DialIdType idType, bool isTrunk, ref string airId, bool isCustomizedPhoneDial = false)
        {
            return 0;
        }

        /// <summary>
        /// 获得最小可用ID值
        /// </summary>
        /// <returns></returns>
        public virtual string GetMinDialId(DialRuleType ruleType, DialIdType dialIdType, bool isTrunk)
        {
            // The base reports its range limits as an empty string, as CPSXDial does for the types
            // it does not handle.
            return string.Empty;
        }

        /// <summary>
        /// 获得最大可用ID
        /// </summary>
        /// <returns></returns>
        public virtual string GetMaxDialId(DialRuleType ruleType, DialIdType dialIdType)
        {
            return string.Empty;
        }

        /// <summary>
        /// 默认的链接转电话换
        /// </summary>
        /// <param name="airId">空中口号码</param>
        /// <param name="idType">号码类型</param> 
        /// <param name="dialId">转换出来的拨打号码</param> 
        /// <returns></returns>
        public virtual int CalcDialId(string airId, DialIdType idType, bool isTrunk, ref string dialId)
        {
            return 0;
        }


        /// <summary>
        /// 数据拨号计算DialId
        /// </summary>
        /// <param name="airId">空口ID</param>
        /// <param name="idType">ID类型</param>
        /// <param name="dialId">输出参数:计算出来的dialId</param>
        /// <param name="FormationPlan">编队方案</param>
        /// <returns>正常:0 异常: 错误码</returns>
        public virtual int CalcDialId_CPSX(string airId, DialIdType idType, ref string dialId, List<CPSXSchedule> FormationPlan)
        {
            return 0;
        }

        /// <summary>
        /// 根据AirId计算电话号码
        /// </summary>
        /// <param name="airId">空中口号码</param>
        /// <param name="idType">调度 号码类型</param>
        /// <param name="MPT1343Attachinfo">拨打号码额外拼接的号码</param>
        /// <returns></returns>
        public virtual int CalcDialId_MPT1343(string airId, DialIdType idType, ref string dialId, IParamBaseAttachInfo MPT1343Attachinfo, Func<int, DialIdType, string> GetFormationPlan = null, bool IsBatchAdd = false)
        {
            return 0;
        }

        /// <summary>
        /// 获取下一个ICC空中口ID
        /// </summary>
        /// <param name="airId">空口ID</param>
        /// <param name="idType">空口号码类型</param>
        /// <returns></returns>
        public virtual string GetNextAirId(string airId, DialIdType idType, object data = null)
        {
            return string.Empty;
        }


        /// <summary>
        /// The result is hex bytes separated by single spaces, e.g. {0x12, 0xAB} gives "12 AB". A
        /// null or empty array gives an empty string.
        /// </summary>
        internal string ByteArrayToString(byte[] sourceArray)
        {
            string result = string.Empty;
            if (null == sourceArray)
            {
                return string.Empty;
            }
            for (int i = 0; i < sourceArray.Length; i++)
            {
                result += sourceArray[i].ToString("X2") + " ";
            }
            result = result.TrimEnd();
            return result;
        }

        /// <summary>
        /// 调度ID转换为空口拨号编码
        /// 电话编号转成BCD段空口格式。
        /// </summary>
        /// <param name="airId"></param>
        /// <returns></returns>
        internal byte[] AirIdToByte(string airId)
        {
            string phone = airId.Replace(" ", "");
            // The output is a fixed 12 bytes, so at most 24 characters fit and a longer number
            // indexes past the end. Unused nibbles stay F.
            byte[] returnByteArray = new byte[12];
            int arrayNumber = phone.Length;
            for (int i = 0; i < returnByteArray.Count(); i++)
            {
                returnByteArray[i] = 0xFF;
            }
            // Two digits are packed per byte, with the first in the high nibble. Example: "123"
            // gives 12 3F FF and so on. An F in the input is skipped and leaves that nibble as F,
            // and any other non-digit makes Convert.ToByte throw.
            for (int i = 0; i < arrayNumber; i++)
            {
                string tempString = phone.Substring(i, 1);
                //F忽略
                if (tempString.ToUpper().Equals("F"))
                {
                    continue;
                }
                byte tempByte = Convert.ToByte(tempString);
                //偶数在高位 需*16 数组位置是i/2
                if (i % 2 == 0)
                {
                    // A digit is at most 9, so 9*16=144 fits in a byte. OR-ing 0x0F keeps the low
                    // nibble intact when the result is ANDed into the byte.
                    tempByte = (byte)(tempByte * 16);
                    tempByte |= 0x0F;//和0000 1111 或运算
                    returnByteArray[i / 2] &= tempByte;
                }
                else
                {
                    //奇数在低位 直接处理 
                    tempByte |= 0xF0;//和1111 0000 或运算
                    returnByteArray[i / 2] &= tempByte;
                }
            }
            return returnByteArray;
        }

        /// <summary>
        /// 判断字符串是否全为数字
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        protected bool IsNumbers(string text)
        {
            // This is true only when one match spans the whole text. The pattern also matches
            // nothing, so an empty string returns true.
            Regex reg = new Regex("[0-9]*");
            return reg.Matches(text).Cast<Match>().Any(x => x.Value.Equals(text));
        }
    }
}
