/*
 * Translates in both directions between the numbers users dial in a flat dial plan and the air ids
 * sent over the radio link, and finds the next air id after a given one. CalcAirId and CalcDialId
 * pick a per-type encoder or decoder by DialIdType; each returns an EG2CPSError code as an int and
 * hands the converted value back through a ref parameter. Private and Alter numbers map to their
 * plain integer value, Group numbers use a mixed base-10/base-11 weighting, EmergencyAll numbers
 * map to values just below 0x00FFFFFF, and PSTN and PABX digits are packed two per byte into a
 * 12-byte buffer. The GetNext helpers decode the current air id, increment the dialed number and
 * encode it again, so they rely on the encoders and decoders agreeing. IsValidId and CorrectIndex
 * reuse the Group decoder to move an index onto a value that decodes to a real number.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.Data;
using Rcdb2CLR;

namespace WELRITO.Data.DialService
{
    /// <summary>
    /// Flat-rule overrides of the DialBase range, conversion and next-id methods;
    /// ByteArrayToString, AirIdToByte and IsNumbers are inherited helpers.
    /// </summary>
    public class FlatDial : DialBase
    {
        /// <summary>
        /// 获取可用号域的最小值
        /// </summary>
        /// <param name="ruleType">拨号规则类型</param>
        /// <param name="dialIdType">号码类型</param>
        /// <param name="isTrunk">是否为中继</param>
        /// <returns>可用号域的最小值</returns>
        public override string GetMinDialId(DialRuleType ruleType, DialIdType dialIdType, bool isTrunk)
        {
            // Any DialIdType not listed below, NormalAll included, falls through and yields an
            // empty string; ruleType and isTrunk do not affect the result.
            string dialId = string.Empty;
            switch (dialIdType)
            {
                case DialIdType.Private:
                case DialIdType.Group:
                case DialIdType.Alter:
                case DialIdType.EmergencyAll:
                    // Seven-digit numbers start at 0000001 because 0000000 is a multiple of
                    // 1000000, which the Private and Group encoders refuse.
                    dialId = "0000001";
                    break;
                case DialIdType.PSTN:
                    // Four digits matches the minimum length CalcPSTNOrPABX_AirId enforces outside
                    // the customized scheme.
                    dialId = "9000";
                    break;
                case DialIdType.PABX:
                    // PABX numbers must start with 8, so 8000 is the smallest four-digit PABX
                    // number.
                    dialId = "8000";
                    break;
            }

            return dialId;
        }

        /// <summary>
        /// 获取可用号域的最大值
        /// </summary>
        /// <param name="ruleType">拨号规则类型</param>
        /// <param name="dialIdType">号码类型</param>
        /// <returns>可用号域的最大值</returns>
        public override string GetMaxDialId(DialRuleType ruleType, DialIdType dialIdType)
        {
            // Uses the same type grouping as GetMinDialId, with the same empty result for other
            // types.
            string dialId = string.Empty;
            switch (dialIdType)
            {
                case DialIdType.Private:
                case DialIdType.Group:
                case DialIdType.Alter:
                case DialIdType.EmergencyAll:
                    // For Group, 9999999 encodes to air id 14639535, the clamp value used in
                    // IsValidId.
                    dialId = "9999999";
                    break;
                case DialIdType.PSTN:
                    // Twenty digits is the longest number CalcPSTNOrPABX_AirId accepts.
                    dialId = "99999999999999999999";
                    break;
                case DialIdType.PABX:
                    // The PABX maximum keeps the mandatory leading 8.
                    dialId = "89999999999999999999";
                    break;
            }

            return dialId;
        }

        /// <summary>
        /// 计算空口号
        /// </summary>
        /// <param name="dialId">dialId</param>
        /// <param name="idType">idType</param>
        /// <param name="isTrunk">是否为中继</param>
        /// <param name="airId">airId</param>
        /// <param name="isCustomizedPhoneDial">是否为自定义电话拨号方案</param>
        /// <returns>计算结果</returns>
        public override int CalcAirId(string dialId, DialIdType idType, bool isTrunk, ref string airId, bool isCustomizedPhoneDial = false)
        {
            // Spaces are removed before any length check, so " 0000123 " counts as seven digits; a
            // null dialId throws here.
            dialId = dialId.Trim();

            if (DialIdType.Private == idType || DialIdType.Alter == idType)
            {
                return CalcPrivate_AirId(dialId, ref airId);
            }
            else if (DialIdType.Group == idType)
            {
                return CalcGroup_AirId(dialId, ref airId);
            }
            else if (DialIdType.EmergencyAll == idType)
            {
                return CalcEmergencyAll_AirId(dialId, ref airId);
            }
            else if (DialIdType.PSTN == idType || DialIdType.PABX == idType)
            {
                return CalcPSTNOrPABX_AirId(dialId, idType, ref airId, isCustomizedPhoneDial);
            }
            else
            {
                // Types with no encoder here, such as NormalAll, are reported as invalid input and
                // airId is left untouched.
                return (int)EG2CPSError.InputParamInvalid;
            }
        }

        /// <summary>
        /// 计算专用号空口号码
        /// </summary>
        /// <param name="dialId">前台号码</param>
        /// <param name="airId">空口号码</param>
        /// <returns>计算结果</returns>
        private int CalcPrivate_AirId(string dialId, ref string airId)
        {
            // 对前台号码的合法性进行检查
            if (7 != dialId.Length)
            {
                return (int)EG2CPSError.DialIdIsNotFitInLength;
            }

            // Only ASCII 0-9 pass; a sign, space or '*' inside the number fails with the range
            // error rather than the length error.
            for (int i = 0; i < dialId.Length; i++)
            {
                if (('0' > dialId[i]) || ('9' < dialId[i]))
                {
                    return (int)EG2CPSError.DialIdIsNotFitInRange;
                }
            }

            int id = Convert.ToInt32(dialId);
            // Multiples of 1000000 (0000000, 1000000, ... 9000000) are refused;
            // GetNextPrivate_AirId skips the same values.
            if (0 == id % 1000000)
            {
                return (int)EG2CPSError.DialIdIsNotFitInRange;
            }

            // The air id is the integer without leading zeros, so "0000123" becomes "123";
            // CalcPrivate_DialId pads it back to seven digits.
            airId = Convert.ToString(id);
            return (int)EG2CPSError.NoError;
        }

        /// <summary>
        /// 计算组号空口号码
        /// </summary>
        /// <param name="dialId">前台号码</param>
        /// <param name="airId">空口号码</param>
        /// <returns>计算结果</returns>
        private int CalcGroup_AirId(string dialId, ref string airId)
        {
            // 对前台号码的合法性进行检查
            if (7 != dialId.Length)
            {
                return (int)EG2CPSError.DialIdIsNotFitInLength;
            }

            for (int i = 0; i < dialId.Length; i++)
            {
                if (('0' > dialId[i]) || ('9' < dialId[i]))
                {
                    return (int)EG2CPSError.DialIdIsNotFitInRange;
                }
            }

            // Length, digit and multiple-of-1000000 checks are the same as for Private numbers.
            int num = Convert.ToInt32(dialId);
            if (0 == num % 1000000)
            {
                return (int)EG2CPSError.DialIdIsNotFitInRange;
            }

            // num is reused as the accumulator. Reading from the rightmost digit, the last four
            // digits get base-11 weights (1, 11, 121, 1331) and the first three get base-10
            // weights scaled by 14641 (14641, 146410, 1464100).
            num = 0;
            int index = 0;
            int weight = 1;
            for (int i = 0; i < dialId.Length; i++)
            {
                index = dialId.Length - 1 - i;
                num += (Convert.ToInt32(dialId.Substring(index, 1))) * weight;

                // The factor applied after a digit depends on that digit's own position, so index
                // 3 is followed by *11, giving 14641. Example: "1234567" = 7 + 6*11 + 5*121 +
                // 4*1331 + 3*14641 + 2*146410 + 1*1464100 = 1806845.
                if (3 > index)
                {
                    weight = weight * 10;
                }
                else
                {
                    weight = weight * 11;
                }
            }

            // A decimal digit never fills a base-11 place with 10, so air ids needing that value,
            // such as 10, come from no dial id; the decoder shows them as '*' and refuses them.
            airId = Convert.ToString(num);
            return (int)EG2CPSError.NoError;
        }

        /// <summary>
        /// 计算全呼所有基站组或终端号码
        /// </summary>
        /// <param name="dialId">前台号码</param>
        /// <param name="airId">空口号码</param>
        /// <returns>计算结果</returns>
        private int CalcEmergencyAll_AirId(string dialId, ref string airId)
        {
            // 对前台号码的合法性进行检查
            if (7 != dialId.Length)
            {
                return (int)EG2CPSError.DialIdIsNotFitInLength;
            }

            for (int i = 0; i < dialId.Length; i++)
            {
                // Position 0 may be a digit or '*' and positions 1 to 6 must all be '*', so only
                // "d******" and "*******" pass.
                if (0 == i && ('0' > dialId[i] || '9' < dialId[i]) && '*' != dialId[i])
                {
                    return (int)EG2CPSError.DialIdIsNotFitInRange;
                }
                else if (0 != i && '*' != dialId[i])
                {
                    return (int)EG2CPSError.DialIdIsNotFitInRange;
                }
            }

            if ('*' == dialId[0])
            {
                // Seven stars map to 0x00FFFFFF, sent as the decimal string "16777215".
                airId = ((0x00FFFFFF)).ToString();
            }
            else
            {
                // A leading digit d is ORed into the low nibble of 0x00FFFFF0, so "3******" gives
                // 16777203; CalcEmergencyAll_DialId reverses this with & 0x0F.
                int num = 0x00FFFFF0 | Convert.ToInt32(dialId.Substring(0, 1));
                airId = Convert.ToString(num);
            }

            return (int)EG2CPSError.NoError;
        }

        /// <summary>
        /// 计算PSTN或PABX空口号码
        /// </summary>
        /// <param name="dialId">前台号码</param>
        /// <param name="airId">空口号码</param>
        /// <returns>计算结果</returns>
        private int CalcPSTNOrPABX_AirId(string dialId, DialIdType idType, ref string airId, bool isCustomizedPhoneDial)
        {
            // 检查输入号码长度是否在4和20之间
            if (!isCustomizedPhoneDial)
            {
                // Outside the customized scheme numbers need 4 to 20 digits; 20 digits fill 10 of
                // the 12 bytes at two digits per byte.
                if (4 > dialId.Length || 20 < dialId.Length)
                {
                    return (int)EG2CPSError.DialIdIsNotFitInLength;
                }
            }

            // 检查输入号码长度是否在1和20之间
            if (isCustomizedPhoneDial)
            {
                // The customized scheme accepts any length from 1 to 20.
                if (0 >= dialId.Length || 20 < dialId.Length)
                {
                    return (int)EG2CPSError.DialIdIsNotFitInLength;
                }
            }

            // The array created here is replaced by the one each helper assigns through its out
            // parameter.
            byte[] airIdBytes = new byte[12];
            int nRet = 0;
            if (DialIdType.PSTN == idType)
            {
                nRet = CalcPSTN_Bytes_AirId(out airIdBytes, dialId, isCustomizedPhoneDial);
            }
            else if (DialIdType.PABX == idType)
            {
                nRet = CalcPABX_Bytes_AirId(out airIdBytes, dialId, isCustomizedPhoneDial);
            }

            // The bytes are turned into the air id string whatever code the helper returned, so
            // callers must check the return value before using airId.
            airId = ByteArrayToString(airIdBytes);

            return nRet;
        }


        /// <summary>
        /// 计算PSTN空口号码字节数组
        /// </summary>
        /// <param name="airId">空口号码字节数组</param>
        /// <param name="dialId">前台输入号码</param>
        /// <returns>计算结果</returns>
        private int CalcPSTN_Bytes_AirId(out byte[] airId, string dialId, bool isCustomizedPhoneDial)
        {
            int dialLength = dialId.Length;
            // A fresh 12-byte array is assigned before any check so the out parameter is set on
            // every path.
            airId = new byte[12];

            // 检查输入的数字是否合法
            if (!IsNumbers(dialId))
            {
                return (int)EG2CPSError.DialIdIsNotNumber;
            }

            // 对空口号初始化
            for (int i = 0; i < (airId.Count()); i++)
            {
                // Every nibble starts as 0xF, which marks unused positions; digits are written by
                // ANDing, which needs the target nibble to still be all ones.
                airId[i] = 0XFF;
            }

            // PSTN方案中第一个数必需为0或9
            if (!isCustomizedPhoneDial)
            {
                if ((!dialId.StartsWith("0")) && (!dialId.StartsWith("9")))
                {
                    return (int)EG2CPSError.PSTNFirstNumberIsNotFitInRange;
                }
            }

            // Digit i goes into byte i/2: even positions use the low nibble, odd positions the
            // high nibble. Example: "9012" gives 0x09 0x21 followed by ten 0xFF bytes.
            for (int i = 0; i < dialLength; i++)
            {
                string subDialId = dialId.Substring(i, 1);
                byte num = Convert.ToByte(subDialId);

                if (0 == i % 2)     // 号码位于低4位
                {
                    num = (byte)(0xf0 | num);
                    airId[i / 2] &= (byte)(num);    // 写入对应的空口号，高4位用1填充
                }
                else  // 号码位于高4位
                {
                    // Multiplying by 0x10 moves the digit into the high nibble, e.g. 2 becomes
                    // 0x20, and ORing 0x0F keeps the low nibble written before.
                    num = (byte)(num * 0x10);
                    num = (byte)(num | 0x0f);
                    airId[i / 2] &= (byte)(num);    // 写入对应的空口号，低4位用1填充
                }
            }

            return (int)EG2CPSError.NoError;
        }


        /// <summary>
        /// 计算PABX空口号码数组
        /// </summary>
        /// <param name="airId">空口号码数组</param>
        /// <param name="dialId">前台输入号码</param>
        /// <returns>计算结果</returns>
        private int CalcPABX_Bytes_AirId(out byte[] airId, string dialId, bool isCustomizedPhoneDial)
        {
            int dialLength = dialId.Length;
            airId = new byte[12];

            // 对空口号初始化
            for (int i = 0; i < (airId.Count()); i++)
            {
                airId[i] = 0XFF;
            }

            // PABX方案中第一个数必需为8
            if (!isCustomizedPhoneDial)
            {
                // Here only the leading '8' is checked. The digits are checked before the loop
                // below converts them.
                if (!dialId.StartsWith("8"))
                {
                    return (int)EG2CPSError.PABXFirstNumberIsNotFitInRange;
                }
            }

            // 检查输入的数字是否合法
            if (!IsNumbers(dialId))
            {
                return (int)EG2CPSError.DialIdIsNotNumber;
            }

            // Same nibble packing as CalcPSTN_Bytes_AirId, so "8001" becomes 0x08 0x10 and ten
            // 0xFF bytes.
            for (int i = 0; i < dialLength; i++)
            {
                string subDialId = dialId.Substring(i, 1);
                byte num = Convert.ToByte(subDialId);

                if (0 == i % 2)     // 号码位于低4位
                {
                    num = (byte)(0xf0 | num);
                    airId[i / 2] &= (byte)(num);    // 写入对应的空口号，高4位用1填充
                }
                else  // 号码位于高4位
                {
                    num = (byte)(num * 0x10);
                    num = (byte)(num | 0x0f);
                    airId[i / 2] &= (byte)(num);    // 写入对应的空口号，低4位用1填充
                }
            }

            return (int)EG2CPSError.NoError;
        }

        /// <summary>
        /// 计算前台号码
        /// </summary>
        /// <param name="airId">airId</param>
        /// <param name="idType">idType</param>
        /// <param name="isTrunk">是否为中继</param>
        /// <param name="dialId">dialId</param>
        /// <returns>计算结果</returns>
        public override int CalcDialId(string airId, DialIdType idType, bool isTrunk, ref string dialId)
        {
            // Dispatch mirrors CalcAirId, except airId is not trimmed; PSTN and PABX strings are
            // first turned back into bytes by AirIdToByte.
            if (DialIdType.Private == idType || DialIdType.Alter == idType)
            {
                return CalcPrivate_DialId(airId, ref dialId);
            }
            else if (DialIdType.Group == idType)
            {
                return CalcGroup_DialId(airId, ref dialId);
            }
            else if (DialIdType.EmergencyAll == idType)
            {
                return CalcEmergencyAll_DialId(airId, ref dialId);
            }
            else if (DialIdType.PSTN == idType || DialIdType.PABX == idType)
            {
                byte[] airIdBytes = AirIdToByte(airId);
                return CalcPSTNorPABX_DialId(airIdBytes, ref dialId);
            }
            else
            {
                return (int)EG2CPSError.InputParamInvalid;
            }
        }

        /// <summary>
        /// 计算专用号前台号码
        /// </summary>
        /// <param name="airId">airId</param>
        /// <param name="dialId">dialId</param>
        /// <returns>计算结果</returns>
        private int CalcPrivate_DialId(string airId, ref string dialId)
        {
            // A null airId converts to 0 and is then refused by the multiple-of-1000000 check;
            // non-numeric text throws FormatException.
            int num = Convert.ToInt32(airId);
            if (0 == num % 1000000)
            {
                return (int)EG2CPSError.DialIdIsNotFitInRange;
            }

            // Negative values and values longer than seven digits are refused.
            if ((0 > num) || (9999999 < num))
            {
                return (int)EG2CPSError.DialIdIsNotFitInRange;
            }

            // D7 restores leading zeros, so 123 becomes "0000123".
            dialId = string.Format("{0:D7}", num);

            return (int)EG2CPSError.NoError;
        }

        /// <summary>
        /// 计算组号前台号码
        /// </summary>
        /// <param name="airId">airId</param>
        /// <param name="dialId">dialId</param>
        /// <returns>计算结果</returns>
        private int CalcGroup_DialId(string airId, ref string dialId)
        {
            // 14640999 is the largest value the seven places can hold when base-11 places may take
            // the value 10: 999*14641 + 10*1464.
            int num = Convert.ToInt32(airId);
            if (14640999 < num)
            {
                return (int)EG2CPSError.DialIdIsNotFitInRange;
            }

            string str = "";
            // Places are taken off from the right: index 6 down to 3 divide by 11, index 2 down to
            // 0 by 10, mirroring the weights in CalcGroup_AirId. Example: 1806845 yields
            // "1234567".
            for (int i = 0; i < 7; i++)
            {
                string temp = "";
                int index = 6 - i;

                if (3 > index)
                {
                    temp = string.Format("{0:D}", num % 10);
                    num = num / 10;
                }
                else
                {
                    // A base-11 remainder of 10 has no decimal digit and is written as '*'.
                    if (10 == num % 11)
                    {
                        temp = "*";
                    }
                    else
                    {
                        temp = string.Format("{0:D}", num % 11);
                    }
                    num = num / 11;
                }

                str = temp + str;
            }

            // Any '*' makes the id invalid; for example air id 10 decodes to "000000*".
            if (0 <= str.IndexOf('*'))
            {
                return (int)EG2CPSError.DialIdIsNotFitInRange;
            }

            dialId = str;
            return (int)EG2CPSError.NoError;
        }

        /// <summary>
        /// 计算全呼所有基站组或终端号码
        /// </summary>
        /// <param name="airId">airId</param>
        /// <param name="dialId">dialId</param>
        /// <returns>计算结果</returns>
        private int CalcEmergencyAll_DialId(string airId, ref string dialId)
        {
            int num = Convert.ToInt32(airId);

            // Accepts 0x00FFFFF0 to 0x00FFFFF9 (16777200 to 16777209), the values made from a
            // leading digit 0-9.
            if ((0 | 0x00FFFFF0) <= num && (0x09 | 0x00FFFFF0) >= num)
            {
                dialId = string.Format("{0}******", num & 0x0F);
                return (int)EG2CPSError.NoError;
            }
            else if ((0X00FFFFFF) == num)
            {
                // 0x00FFFFFF decodes to seven stars; anything else, including 0x00FFFFFA to
                // 0x00FFFFFE, is out of range.
                dialId = "*******";
                return (int)EG2CPSError.NoError;
            }
            else
            {
                return (int)EG2CPSError.DialIdIsNotFitInRange;
            }
        }
        /// <summary>
        /// 计算PSTN或PABX号码（前台号码）
        /// </summary>
        /// <param name="airId">airId</param>
        /// <param name="dialId">dialId</param>
        /// <returns>计算结果</returns>
        private int CalcPSTNorPABX_DialId(byte[] airId, ref string dialId)
        {
            dialId = string.Empty;

            // At least two bytes are required; a null or shorter array returns the range error
            // with dialId already emptied.
            if (airId == null || airId.Length < 2)
                return (int)EG2CPSError.DialIdIsNotFitInRange;

            // Bytes are read in order until one whose low nibble is 0xF, which marks the end of
            // the digits written by the encoder.
            for (int i = 0; i < (airId.Length); i++)
            {
                byte num = 0;
                num = airId[i];
                num = (byte)(num & 0x0F);
                if (0x0F == num)
                {
                    break;
                }

                // num_H4 is the second digit of the pair; num_L4 is the first digit moved into the
                // high nibble, with the shifted-out bits dropped by the byte cast.
                byte num_H4 = (byte)(airId[i] >> 4);
                byte num_L4 = (byte)(airId[i] << 4);

                if (num_L4 == 0xff)
                {
                    break;
                }
                // A high nibble of 0xF means the number had odd length and this byte holds only
                // its last digit. Example: 0xF5 gives num_L4 0x50, printed "50", and removing the
                // trailing 0 leaves "5".
                if (num_H4 == 0x0f)  // 号码为一位数
                {
                    dialId += num_L4.ToString("X2");
                    dialId = dialId.Remove(dialId.Length - 1);
                }
                else  // 号码为两位数
                {
                    // ORing puts the two digits back in reading order, e.g. 0x21 gives 0x12,
                    // printed "12"; so 0x09 0x21 0xFF ... decodes to "9012".
                    byte num2 = (byte)(num_L4 | num_H4);
                    dialId += num2.ToString("x2");
                }
            }

            return (int)EG2CPSError.NoError;
        }


        /// <summary>
        /// 获取下一个空口号
        /// </summary>
        /// <param name="airId">当前空口号</param>
        /// <param name="idType">当前空口号类型</param>
        /// <returns>下一个空口号</returns>
        public override string GetNextAirId(string airId, DialIdType idType, object data = null)
        {
            // Only Private, Group, PSTN and PABX have a successor rule; Alter, EmergencyAll,
            // NormalAll and any other type return an empty string.
            if (DialIdType.NormalAll == idType)
            {
                return string.Empty;
            }

            if ((DialIdType.Private != idType) && (DialIdType.Group != idType)
                && (DialIdType.PSTN != idType) && (DialIdType.PABX != idType))
            {
                return string.Empty;
            }

            string strNextAirId = string.Empty;

            switch (idType)
            {
                case DialIdType.Private:
                    strNextAirId = GetNextPrivate_AirId(airId);
                    break;
                case DialIdType.Group:
                    strNextAirId = GetNextGroup_AirId(airId);
                    break;
                case DialIdType.PSTN:
                case DialIdType.PABX:
                    // Only a boxed bool in data selects the customized scheme; anything else, null
                    // included, means the standard one.
                    if ((data == null) || !(data is bool))
                    {
                        strNextAirId = GetNextPSTNorPABX_AirId(airId, idType, false);
                    }
                    else
                    {
                        bool isCustomizedPhoneDial = (bool)data;
                        strNextAirId = GetNextPSTNorPABX_AirId(airId, idType, isCustomizedPhoneDial);
                    }
                    break;
                default:
                    break;
            }

            return strNextAirId;
        }
        /// <summary>
        /// 获取下个个呼空口号
        /// </summary>
        /// <param name="airId">当前空口号</param>
        /// <returns>下个个呼空口号</returns>
        private string GetNextPrivate_AirId(string airId)
        {
            int num = Convert.ToInt32(airId);
            // An out-of-range current id restarts from 0, so the result is 1.
            if ((0 > num) || (9999999 < num))
            {
                num = 0;
            }

            int num1 = num + 1;
            // Steps past multiples of 1000000, e.g. 999999 leads to 1000001.
            for (; 0 == num1 % 1000000; num1++)
            {
            }

            // After 9999999 the loop reaches 10000001, which is out of range and wraps to 1.
            if ((0 > num1) || (9999999 < num1))
            {
                num1 = 1;
            }
            return num1.ToString();
        }

        /// <summary>
        /// 获取下一个群呼空口号
        /// </summary>
        /// <param name="airId">当前空口号</param>
        /// <returns>下一个群呼空口号</returns>
        private string GetNextGroup_AirId(string airId)
        {
            // The successor is found on the dialed number, not the air id, because air ids needing
            // a base-11 value of 10 are gaps. Example: air id 9 ("0000009") is followed by
            // "0000010", air id 11, so 10 is skipped.
            string dialId = string.Empty;
            if (0 != CalcGroup_DialId(airId, ref dialId))
            {
                return string.Empty;
            }

            if (string.IsNullOrEmpty(dialId))
            {
                return string.Empty;
            }

            int num = Convert.ToInt32(dialId);
            int num1 = num + 1;

            // Wraps from 9999999 to 1 and skips the multiples of 1000000 that CalcGroup_AirId
            // refuses.
            if ((0 > num1) || (9999999 < num1))
            {
                num1 = 1;
            }
            else if (0 == num1 % 1000000) // 邦定号
            {
                num1 += 1;
            }

            string nextAirId = string.Empty;
            // Padding to seven digits satisfies the length check; the loop keeps stepping,
            // wrapping and skipping until the encoder accepts a value.
            while (0 != CalcGroup_AirId(num1.ToString().PadLeft(7, '0'), ref nextAirId))
            {
                num1 += 1;
                if (9999999 < num1)
                {
                    num1 = 1;
                }
                else if (0 == num1 % 1000000) //邦定号
                {
                    num1 += 1;
                }
            }

            return nextAirId;
        }

        /// <summary>
        /// 获取下个PSTN或PABX空口号
        /// </summary>
        /// <param name="airId">当前PSTN或PABX空口号</param>
        /// <param name="idType">PSTN类型或PABX类型</param>
        /// <returns>下个PSTN或PABX空口号</returns>
        private string GetNextPSTNorPABX_AirId(string airId, DialIdType idType, bool isCustomizedPhoneDial)
        {
            string dialId = string.Empty;
            // AirIdToByte turns the stored string back into the packed digit bytes.
            byte[] airIdBytes = AirIdToByte(airId);
            // An all-0xFF buffer holds no digits, so there is nothing to increment and an empty
            // string is returned.
            if (airIdBytes.Any<byte>(x => x != 0xFF) == false)
            {
                return string.Empty;
            }

            // The current number is decoded to digits, then incremented as a dialed number and
            // encoded by the branch for the chosen scheme.
            if (0 != CalcPSTNorPABX_DialId(airIdBytes, ref dialId))
            {
                return string.Empty;
            }

            if (isCustomizedPhoneDial)
            {
                return GetCustomizedPhoneDial_NextAirId(dialId, idType);
            }

            return GetNoCustomizedPhoneDial_NextAirId(dialId, idType);
        }

        /// <summary>
        /// 获取自定义电话拨号方案下的空口号
        /// </summary>
        /// <param name="dialId">拨号方案号</param>
        /// <param name="idType">拨号号码类型</param>
        /// <returns>空口号</returns>
        private string GetCustomizedPhoneDial_NextAirId(string dialId, DialIdType idType)
        {
            string strNextAirId = string.Empty;

            // An empty or over-long current number restarts from the first value that encodes,
            // trying "0", "1" and so on.
            if (0 == dialId.Length || 20 < dialId.Length)
            {
                for (int i = 0; 0 != CalcPSTNOrPABX_AirId(i.ToString(), idType, ref strNextAirId, true); i++)
                {
                }
            }
            else
            {
                // Parsed as decimal because 20 digits exceed the range of long, while decimal
                // holds them exactly.
                decimal total = decimal.Parse(dialId);
                total++;
                // Past twenty nines the value wraps to 0.
                if (total > 99999999999999999999m)
                {
                    total = 0;
                }
                // Left padding keeps the original width, so "0099" becomes "0100"; a carry out of
                // the top digit lengthens the number, as in "99" to "100".
                CalcPSTNOrPABX_AirId(total.ToString().PadLeft(dialId.Length, '0'), idType, ref strNextAirId, true);
            }

            return strNextAirId;
        }

        /// <summary>
        /// 获取普通PSTN或PABX拨号方案下的空口号
        /// </summary>
        /// <param name="dialId">拨号方案号</param>
        /// <param name="idType">拨号号码类型</param>
        /// <returns>空口号</returns>
        private string GetNoCustomizedPhoneDial_NextAirId(string dialId, DialIdType idType)
        {
            string strNextAirId = string.Empty;

            if ((DialIdType.PSTN != idType) && (DialIdType.PABX != idType))
            {
                return strNextAirId;
            }

            // A current number shorter than 4 or longer than 20 digits restarts at the scheme's
            // leading digit followed by id padded right to three digits, so PSTN starts at "0000"
            // and PABX at "8000".
            if ((4 > dialId.Length) || (20 < dialId.Length))
            {
                int secondDialId = 0;
                decimal id = 0;

                if (DialIdType.PSTN == idType)
                {
                    secondDialId = 0;
                }
                else if (DialIdType.PABX == idType)
                {
                    secondDialId = 8;
                }

                // Each failed attempt raises id, giving "0100", "0200" and so on until the encoder
                // accepts one.
                while (0 != CalcPSTNOrPABX_AirId((secondDialId.ToString() + id.ToString().PadRight(3, '0')), idType, ref strNextAirId, false))
                {
                    id++;
                }

                return strNextAirId;
            }
            else
            {
                decimal minId = 0;
                decimal maxId = 9999999999999999999m;
                // The leading digit is handled apart because the scheme fixes it.
                int firstDialId = int.Parse(dialId.Substring(0, 1));
                // The digits after the leading one are incremented as a number. For example,
                // "9123" becomes "9124". Leading zeros inside that part are restored by padding
                // the result back to its original width.
                decimal others = decimal.Parse(dialId.Substring(1, dialId.Length - 1));
                // A leading digit the scheme does not allow is replaced: anything but 0 or 9
                // becomes 0 for PSTN, anything but 8 becomes 8 for PABX.
                if (DialIdType.PSTN == idType)
                {
                    if ((0 != firstDialId) && (9 != firstDialId))
                    {
                        firstDialId = 0;
                    }
                }
                else if (DialIdType.PABX == idType)
                {
                    if (8 != firstDialId)
                    {
                        firstDialId = 8;
                    }
                }

                string responseId = string.Empty;
                if (others < minId)
                {
                    responseId = minId.ToString();
                }
                else if (others < maxId)
                {
                    // When the rest is below nineteen nines it is incremented and padded to its
                    // old width; a carry can lengthen it, so "9999" becomes "91000".
                    responseId = (others + 1).ToString().PadLeft(dialId.Length - 1, '0');
                }
                else if (DialIdType.PSTN == idType)
                {
                    // The rest is already nineteen nines, so responseId stays empty and PSTN
                    // switches its leading digit: "0" followed by nineteen nines continues at
                    // "9000", and "9" followed by nineteen nines at "0000".
                    if (firstDialId < 0)
                    {
                        firstDialId = 0;
                    }
                    else if (firstDialId < 9)
                    {
                        firstDialId = 9;
                    }
                    else
                    {
                        firstDialId = 0;
                    }
                }

                // An empty responseId pads to "000", giving the scheme's four-digit starting
                // number; for PABX after "8" and nineteen nines that is "8000".
                responseId = firstDialId.ToString() + responseId.PadLeft(3, '0');
                CalcPSTNOrPABX_AirId(responseId, idType, ref strNextAirId, false);

                return strNextAirId;
            }
        }

        /// <summary>
        /// 矫正Index，用于读取数据库时矫正index使用
        /// </summary>
        /// <param name="pb">ParamBase类型</param>
        /// <param name="index">index</param>
        /// <returns>结果</returns>
        public int CorrectIndex(WELRITO.Data.BusinessData.ParamBase pb, int index)
        {
            // Only Flat-rule parameters are adjusted; a null pb or another rule keeps the index.
            if (pb == null || pb.DialRuleType != DialRuleType.Flat)
            {
                return index;
            }

            FlatDial dial = new FlatDial();
            string strDialId = string.Empty;
            // IsValidId can be false only for Group, so for other types the index comes back
            // unchanged.
            bool result = dial.IsValidId(index.ToString(), pb.DialIdType, ref strDialId);
            // An invalid index is advanced by one and checked again, recursing until a value
            // decodes. Example for Group: 10 decodes to "000000*", so 11 is returned.
            int value = result ? index : index + 1;
            if (dial.IsValidId(value.ToString(), pb.DialIdType, ref strDialId))
            {
                return value;
            }
            else
            {
                // Invalid runs can be long: every value whose remainder modulo 14641 lies between
                // 13310 and 14640 has a '*' in the highest base-11 place, so up to 1331
                // consecutive indices are skipped, one recursive call each.
                return CorrectIndex(pb, value);
            }
        }

        /// <summary>
        /// 校验Id是否合法
        /// </summary>
        /// <param name="airId">airId</param>
        /// <param name="idType">idType</param>
        /// <param name="dialId">dialId</param>
        /// <returns>校验结果</returns>
        public bool IsValidId(string airId, DialIdType idType, ref string dialId)
        {
            // Every type except Group is accepted without looking at airId, and dialId is left
            // unchanged for them.
            if ((DialIdType.Private == idType) || (DialIdType.Alter == idType))
            {
                return true;
            }
            else if (DialIdType.Group == idType)
            {
                // Convert.ToInt32 throws FormatException on non-numeric text.
                int id = Convert.ToInt32(airId);
                // Values above 14639535, the air id of "9999999", are clamped to it, so any larger
                // number is reported as valid and dialId receives "9999999".
                if (id > 14639535)
                {
                    id = 14639535;
                    airId = id.ToString();
                }

                // Valid only if every base-11 place decodes to a digit; on success dialId receives
                // the seven decoded digits.
                return 0 == this.CalcGroup_DialId(airId, ref dialId);
            }
            else if (DialIdType.EmergencyAll == idType)
            {
                return true;
            }
            else
            {
                return true;
            }
        }
    }
}
