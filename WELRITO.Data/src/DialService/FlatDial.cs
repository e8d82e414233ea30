/*
 * Converts between the digits a user dials (dialId) and the value used on the air interface
 * (airId) under the flat rule, and steps from one airId to the next. CalcAirId and CalcDialId
 * switch on DialIdType to paired encoders and decoders: Private and Alter keep the 7-digit
 * number's value, Group packs three decimal and four base-11 positions into one integer,
 * EmergencyAll maps onto values from 0xFFFFF0 up, and PSTN or PABX digits are packed two per byte
 * into 12 bytes and turned into a string by the inherited ByteArrayToString. Each converter
 * returns 0 on success or an ErrorCode cast to int, and hands its output back through a ref or out
 * parameter. The GetNext methods decode the current airId, add one to the dialed number and encode
 * it again, so an encoder and its decoder have to be changed together. CorrectIndex and IsValidId
 * use the Group decoder to skip indexes that have no dialable number.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace WELRITO.Data.DialService
{
    /// <summary>
    /// 級別等級撥號規則類
    /// </summary>
    
    public class FlatDial : DialBase
    {
        #region "MinMaxDialId"
        /// <summary>
        /// 獲取撥號類型的最小撥號號碼
        /// </summary>
        /// <param name="ruleType">撥號規則類型</param>
        /// <param name="dialIdType">撥號類型</param>
        /// <param name="isTrunk">是否為中繼線路</param>
        /// <returns>最小撥號號碼</returns>
        public override string GetMinDialId(DialRuleType ruleType, DialIdType dialIdType, bool isTrunk)
        {
            // Types with no case here, such as NormalAll, get an empty string; ruleType and
            // isTrunk do not change the result.
            string minDialId = string.Empty;
            switch(dialIdType)
            {
                case DialIdType.Private:
                case DialIdType.Group:
                case DialIdType.Alter:
                case DialIdType.EmergencyAll:
                    // The minimum is 0000001 rather than 0000000 because the Private and Group
                    // encoders reject any value divisible by 1,000,000, and zero is one.
                    minDialId = "0000001";
                    break;
                case DialIdType.PSTN:
                    // The PSTN and PABX minima have four digits because the non-customized encoder
                    // needs 4 to 20 digits, led by 9 (or 0) for PSTN and 8 for PABX.
                    minDialId = "9000";
                    break;
                case DialIdType.PABX:
                    minDialId = "8000";
                    break;
            }
            return minDialId;
        }

        /// <summary>
        /// 獲取撥號類型的最大撥號號碼
        /// </summary>
        /// <param name="ruleType">撥號規則類型</param>
        /// <param name="dialIdType">撥號類型</param>
        /// <returns>最大撥號號碼</returns>
        public override string GetMaxDialId(DialRuleType ruleType, DialIdType dialIdType)
        {
            string maxDialId = string.Empty;
            switch(dialIdType)
            {
                case DialIdType.Private:
                case DialIdType.Group:
                case DialIdType.Alter:
                case DialIdType.EmergencyAll:
                    maxDialId = "9999999";
                    break;
                case DialIdType.PSTN:
                    // The 20-digit maxima match the 20-digit upper limit in CalcPSTNOrPABX_AirId.
                    maxDialId = "99999999999999999999";
                    break;
                case DialIdType.PABX:
                    maxDialId = "89999999999999999999";
                    break;
            }
            return maxDialId;
        }
        #endregion

        #region "CalcAirId"
        /// <summary>
        /// 根據撥號號碼，以及其他撥號規則相關信息獲取對應的ByteString數組
        /// </summary>
        /// <param name="dialId">撥號號碼</param>
        /// <param name="idType">撥號類型</param>
        /// <param name="isTrunk">是否為中繼線路</param>
        /// <param name="airId">出參，返回空口撥號值數組</param>
        /// <param name="isCustomizedPhoneDial">空口撥號是否隨意，主要用於客戶化</param>
        /// <returns>返回執行結果</returns>
        public override int CalcAirId(string dialId, DialIdType idType, bool isTrunk, ref string airId, bool isCustomizedPhoneDial = false)
        {
            // Trimming runs before every length check, so " 0000123 " is accepted as the 7-digit
            // "0000123".
            dialId = dialId.Trim();
            if(DialIdType.Private == idType
                || DialIdType.Alter == idType)
                return CalcPrivate_AirId(dialId, ref airId);
            else if(DialIdType.Group == idType)
                return CalcGroup_AirId(dialId, ref airId);
            else if(DialIdType.EmergencyAll == idType)
                return CalcEmergencyAll_AirId(dialId, ref airId);
            else if(DialIdType.PSTN == idType || DialIdType.PABX == idType)
                return CalcPSTNOrPABX_AirId(dialId, idType, ref airId, isCustomizedPhoneDial);
            else
                return (int)ErrorCode.E_DIALRULE_NOT_SUPPORT_ID_TYPE;
        }

        /// <summary>
        /// Private號碼轉換為AirId
        /// </summary>
        /// <param name="dialId">撥號號碼</param>
        ///  <param name="airId">出參，返回空口撥號值數組</param>
        /// <returns>執行結果</returns>
        private int CalcPrivate_AirId(string dialId, ref string airId)
        {
            // Private and Alter numbers must be exactly 7 ASCII digits; a wrong length and a
            // non-digit give different error codes.
            if(7 != dialId.Length)
                return (int)ErrorCode.E_DIALRULE_INVALID_PARAM;

            for(int i = 0; i < dialId.Length; ++i)
            {
                if('0' > dialId[i] || '9' < dialId[i])
                {
                    return (int)ErrorCode.E_DIALRULE_INVALID_DIALID;
                }
            }
			// Seven digits give at most 9999999, so this conversion cannot overflow an int.
			int temp_int = Convert.ToInt32(dialId);

			// Refuses 0, 1000000, 2000000 and so on up to 9000000, that is, any number ending in
			// six zeros.
			if(temp_int % 1000000 ==0)
			{
				return (int)ErrorCode.E_DIALRULE_INVALID_DIALID;
			}

            // The airId is the plain decimal value without leading zeros: "0001234" becomes
            // "1234", and CalcPrivate_DialId pads it back to seven digits.
            airId = temp_int.ToString();
            return 0;
        }

        /// <summary>
        /// Group號碼轉換為AirId
        /// </summary>
        /// <param name="dialId">撥號號碼</param>
        /// <param name="airId">出參，返回空口撥號值數組</param>
        /// <returns>執行結果</returns>
        private int CalcGroup_AirId(string dialId, ref string airId)
        {
            if(7 != dialId.Length)
            {
                return (int)ErrorCode.E_DIALRULE_INVALID_PARAM;
            }
            //檢查號碼合法性
            for(int i = 0; i < dialId.Length; ++i)
            {
                if('0' > dialId[i] || '9' < dialId[i])
                {
                    return (int)ErrorCode.E_DIALRULE_INVALID_DIALID;
                }
            }
			// The checks match the Private case, so Group and Private numbers have the same gaps.
			int temp_int = Convert.ToInt32(dialId);

			if(temp_int % 1000000 ==0)
			{
				return (int)ErrorCode.E_DIALRULE_INVALID_DIALID;
			}
            // temp_int is reused as the packed result. Walking from the last digit, the weights
            // are 1, 11, 121 and 1331 for the last four digits and 14641, 146410 and 1464100 for
            // the first three. So the last four positions count in base 11 and the first three in
            // base 10 on top of them. Example: "1234567" gives 1*1464100 + 2*146410 + 3*14641 +
            // 4*1331 + 5*121 + 6*11 + 7 = 1806845, and "9999999" gives 14639535.
            temp_int = 0;
            int index = 0;
            int currentWeight = 1;
            for(int i = 0; i < dialId.Length; ++i)
            {
                index = dialId.Length - 1 - i;
                int tmp = Convert.ToInt32(dialId.Substring(index, 1));
                temp_int += tmp * currentWeight;
                // The weight is updated after it is used and applies to the next digit to the
                // left; at index 3 it becomes 11^4 = 14641, and after that each step multiplies by
                // 10.
                if(3 > index)
                    currentWeight *= 10;
                else
                    currentWeight *= 11;
            }
            // Because those positions count in base 11, the digit value 10 is never produced here;
            // CalcGroup_DialId reads it as '*' and rejects it.
            airId = temp_int.ToString();
            return 0;
        }

        /// <summary>
        /// 全呼組呼號碼轉換為AirId
        /// </summary>
        /// <param name="dialId">撥號號碼</param>
        /// <param name="airId">出參，返回空口撥號值數組</param>
        /// <returns>執行結果</returns>
        private int CalcEmergencyAll_AirId(string dialId, ref string airId)
        {
            if(7 != dialId.Length)
            {
                return (int)ErrorCode.E_DIALRULE_INVALID_PARAM;
            }
            //檢查號碼合法性.
            for(int i = 0; i < dialId.Length; ++i)
            {
                // The first character is a region digit or '*', and the other six must all be '*',
                // so "3******" and "*******" are the only shapes accepted.
                if(0 == i)
                {
                    if(('0' > dialId[i] || '9' < dialId[i])
                        && '*' != dialId[i])
                    {
                        return (int)ErrorCode.E_DIALRULE_INVALID_DIALID;
                    }
                }
                else
                {
                    if('*' != dialId[i])
                    {
                        return (int)ErrorCode.E_DIALRULE_INVALID_DIALID;
                    }
                }
            }
            // "*******" becomes 0xFFFFFF, written in decimal as "16777215"; a region digit d is
            // ORed into the low nibble, so "3******" becomes 0xFFFFF3, written as "16777203".
            if('*' == dialId[0])
            {
                airId = 0xFFFFFF.ToString();
            }
            else
            {
                //地區前綴
                int tmp = 0xFFFFF0 | Convert.ToInt32(dialId.Substring(0, 1));
                airId = tmp.ToString();
            }
            return 0;
        }

        /// <summary>
        /// PSTN或者Pabx號碼轉換為AirId
        /// </summary>
        /// <param name="dialId">撥號號碼</param>
        /// <param name="idType">撥號類型</param>
        /// <param name="airId">出參，返回空口撥號值數組</param>
        /// <param name="isCustomizedPhoneDial">空口撥號是否隨意，主要用於客戶化</param>
        /// <returns>執行結果</returns>
        private int CalcPSTNOrPABX_AirId(string dialId, DialIdType idType, ref string airId, bool isCustomizedPhoneDial)
        {
            // Customized numbers may have 1 to 20 digits and any leading digit; other numbers need
            // 4 to 20 digits and a fixed prefix. Twenty digits fill 10 of the 12 bytes.
            if (isCustomizedPhoneDial)
            {
                if (dialId.Length <= 0 || dialId.Length > 20)
                {
                    return (int)ErrorCode.E_DIALRULE_INVALID_PARAM;
                }
            }
            else
            {
                if (dialId.Length < 4 || dialId.Length > 20)
                {
                    return (int)ErrorCode.E_DIALRULE_INVALID_PARAM;
                }
            }
            // Each packer assigns its own array through out, which replaces this one.
            byte[] airIdByte = new byte[12];
            int result = 0;
            if(DialIdType.PSTN == idType)
            {
                result = CalcPSTN_Bytes_AirId(out airIdByte, dialId, isCustomizedPhoneDial);
            }
            else if(DialIdType.PABX == idType)
            {
                result = CalcPABX_Bytes_AirId(out airIdByte, dialId, isCustomizedPhoneDial);
            }
            // airId is written even when result is non-zero, so callers must test the return value
            // rather than airId.
            airId = ByteArrayToString(airIdByte);
            return result;
        }

        /// <summary>
        /// PSTN號碼轉換為AirId
        /// </summary>
        /// <param name="airId">出參，返回空口撥號值數組</param>
        /// <param name="dialId">撥號號碼</param>
        /// <param name="isCustomizedPhoneDial">空口撥號是否隨意，主要用於客戶化</param>
        /// <returns>執行結果</returns>
        private int CalcPSTN_Bytes_AirId(out byte[] airId, string dialId, bool isCustomizedPhoneDial)
        {
            int dl = dialId.Length;
            // The array stays all zero if the digit check fails, because the 0xFF fill runs only
            // after that check.
            airId = new byte[12];
            //檢查號碼是否都是數字
            if ( !IsNumbers(dialId) )
            {
                return (int)ErrorCode.E_DIALRULE_HANGZHOU_INVALID_DIALID;
            }
            for (int i = 0; i < airId.Count(); ++i)
            {
                airId[i] = (byte)0xFF;
            }
            // Without the customized flag, a PSTN number must start with 0 or 9.
            if (!isCustomizedPhoneDial && !dialId.StartsWith("0") && !dialId.StartsWith("9"))
            {
                return (int)ErrorCode.E_DIALRULE_HANGZHOU_INVALID_PSTN;
            }
            // Digits go two per byte, low nibble first, and every unused nibble stays 0xF.
            // Example: "90123" gives 0x09 (9 then 0), 0x21 (1 then 2) and 0xF3 (3 under an F high
            // nibble), followed by nine 0xFF bytes.
            for (int i = 0; i < dl; ++i)
            {
                byte digitMask = Convert.ToByte(dialId.Substring(i, 1));
                // At even positions the mask digit|0xF0 ANDed into 0xFF leaves exactly the digit
                // in the low nibble and keeps the high nibble at F.
                if (i % 2 == 0)
                {
                    digitMask = (byte)(digitMask | 0xF0);
                    airId[i / 2] = (byte)(airId[i / 2] & digitMask);
                }
                else
                {
                    // Multiplying by 16 moves the digit into the high nibble, and |0x0F keeps the
                    // low-nibble digit written before it.
                    digitMask = (byte)(digitMask * 16);
                    digitMask = (byte)(digitMask | 0x0F);
                    airId[i / 2] = (byte)(airId[i / 2] & digitMask);
                }
            }
            return 0;
        }

        /// <summary>
        /// Pabx號碼轉換為AirId
        /// </summary>
        /// <param name="airId">出參，返回空口撥號值數組</param>
        /// <param name="dialId">撥號號碼</param>
        /// <param name="isCustomizedPhoneDial">空口撥號是否隨意，主要用於客戶化</param>
        /// <returns>執行結果</returns>
        private int CalcPABX_Bytes_AirId(out byte[] airId, string dialId, bool isCustomizedPhoneDial)
        {
            int dl = dialId.Length;
            airId = new byte[12];
            // The 0xFF fill runs before the digit check, unlike in the PSTN packer, so a failed
            // check still leaves an all-0xFF array.
            for (int i = 0; i < airId.Count(); ++i)
            {
                airId[i] = (byte)0xFF;
            }
            //檢查號碼是否都是數字
            if ( !IsNumbers(dialId) )
            {
                return (int)ErrorCode.E_DIALRULE_HANGZHOU_INVALID_DIALID;
            }
            // Without the customized flag, a PABX number must start with 8; the packing below
            // matches the PSTN packer.
            if (!isCustomizedPhoneDial && !dialId.StartsWith("8"))
            {
                return (int)ErrorCode.E_DIALRULE_HANGZHOU_INVALID_PABX;
            }
            for (int i = 0; i < dl; ++i)
            {
                byte digitMask = Convert.ToByte(dialId.Substring(i, 1));
                if (i % 2 == 0)
                {
                    digitMask = (byte)(digitMask | 0xF0);
                    airId[i / 2] = (byte)(airId[i / 2] & digitMask);
                }
                else
                {
                    digitMask = (byte)(digitMask * 16);
                    digitMask = (byte)(digitMask | 0x0F);
                    airId[i / 2] = (byte)(airId[i / 2] & digitMask);
                }
            }
            return 0;
        }
        #endregion

        #region "CalcDialId"
        /// <summary>
        /// 由ID Type 號碼反轉換為撥號類型號碼
        /// </summary>
        /// <param name="airId">AirId</param>
        /// <param name="idType">撥號類型</param>
        /// <param name="isTrunk">是否為中繼線路</param>
        /// <param name="dialId">出參，撥號類型</param>
        /// <returns>執行結果</returns>
        public override int CalcDialId(string airId, DialIdType idType, bool isTrunk, ref string dialId)
        {
            if(DialIdType.Private == idType
                || DialIdType.Alter == idType)
            {
                return CalcPrivate_DialId(airId, ref dialId);
            }
            else if(DialIdType.Group == idType)
            {
                return CalcGroup_DialId(airId, ref dialId);
            }
            else if(DialIdType.EmergencyAll == idType)
            {
                return CalcEmergencyAll_DialId(airId, ref dialId);
            }
            else if(DialIdType.PSTN == idType || DialIdType.PABX == idType)
            {
                // PSTN and PABX airIds are strings of packed bytes, and the inherited AirIdToByte
                // turns them back into bytes. Both types share one decoder because the byte layout
                // is the same for each prefix rule.
                byte[] tmp = this.AirIdToByte(airId);
                return CalcPSTNorPABX_DialId(tmp, ref dialId);
            }
            return (int)ErrorCode.E_DIALRULE_NOT_SUPPORT_ID_TYPE;
        }

        /// <summary>
        /// 由PrivateId 號碼反轉換為撥號類型號碼
        /// </summary>
        /// <param name="airId">AirId</param>
        /// <param name="dialId">出參，撥號短號碼</param>
        /// <returns>執行結果</returns>
        private int CalcPrivate_DialId(string airId, ref string dialId)
        {
            // Rejects the same multiples of 1,000,000 as the encoder, and also anything outside 0
            // to 9999999.
            int temp_int = Convert.ToInt32(airId);

			if(temp_int % 1000000 ==0)
			{
                return (int)ErrorCode.E_DIALRULE_INVALID_DIALID;
			
			}
            if(0 > temp_int || 9999999 < temp_int)
            {
                return (int)ErrorCode.E_DIALRULE_INVALID_DIALID;
            }
            // Restores the leading zeros the encoder dropped: "1234" becomes "0001234".
            dialId = string.Format("{0:D7}", temp_int);
            return 0;
        }

        /// <summary>
        /// 由Group 號碼反轉換為撥號類型號碼
        /// </summary>
        /// <param name="airId">AirId</param>
        /// <param name="dialId">出參，撥號短號碼</param>
        /// <returns>執行結果</returns>
        private int CalcGroup_DialId(string airId, ref string dialId)
        {
            int temp_int = Convert.ToInt32(airId);
            // 14640999 is the largest value the seven positions can hold when a base-11 position
            // is allowed to be 10 (9*1464100 + 9*146410 + 9*14641 + 14640); values up to it are
            // decoded and then checked for '*'.
            if(14640999 < temp_int)
            {
                return (int)ErrorCode.E_DIALRULE_INVALID_DIALID;
            }
            string digits = "";
            // Digits are taken from the right and each one is prepended: the four rightmost
            // positions (index 6 down to 3) by mod 11, the three leftmost by mod 10. Example:
            // 1806845 gives remainders 7, 6, 5 and 4 by 11, then 3, 2 and 1 by 10, so "1234567".
            for(int i = 0; i < 7; i++)
            {
                string strit;
                int index = 6 - i;
                if(3 > index)
                {
                    strit = string.Format("{0:D}", temp_int % 10);
                    temp_int /= 10;
                }
                else
                {
                    // A base-11 remainder of 10 has no dial digit, so it is written as '*', and
                    // the check below turns that into an error.
                    if(10 == temp_int % 11)
                    {
                        strit = "*";

                    }
                    else
                    {
                        strit = string.Format("{0:D}", temp_int % 11);
                    }
                    temp_int /= 11;
                }
                digits = strit + digits;
            }
            //校驗一下
            if(0 <= digits.IndexOf('*'))
            {
                // A '*' means the airId falls in a gap of the Group numbering, as 10, 21 and 14640
                // do.
                return (int)ErrorCode.E_DIALRULE_INVALID_DIALID;
            }
            dialId = digits;
            return 0;
        }

        /// <summary>
        /// 由全呼組呼號碼反轉換為撥號類型號碼
        /// </summary>
        /// <param name="airId">AirId</param>
        /// <param name="dialId">出參，撥號短號碼</param>
        /// <returns>執行結果</returns>
        private int CalcEmergencyAll_DialId(string airId, ref string dialId)
        {
            int temp_int = Convert.ToInt32(airId);
            // Only 0xFFFFF0 to 0xFFFFF9 carry a region digit; 0xFFFFFA to 0xFFFFFE and all other
            // values except 0xFFFFFF are rejected.
            if((0xFFFFF0 <= temp_int) && (0xFFFFF9 >= temp_int))
            {
                dialId = string.Format("{0}******", (temp_int & 0xF));
                return 0;
            }
            if(0xFFFFFF == temp_int)
            {
                dialId = "*******";
                return 0;
            }
            return (int)ErrorCode.E_DIALRULE_INVALID_DIALID;
        }

        /// <summary>
        /// 由PSTN或者Pabx 號碼反轉換為撥號類型號碼
        /// </summary>
        /// <param name="airId">AirId</param>
        /// <param name="dialId">出參，撥號短號碼</param>
        /// <returns>執行結果</returns>
        private int CalcPSTNorPABX_DialId(byte[] airId, ref string dialId)
        {
            dialId = string.Empty;
            // At least two bytes are needed; after this error dialId stays empty.
            if(null == airId
                || 2 > airId.Length)
            {
                return (int)ErrorCode.E_DIALRULE_INVALID_DIALID;
            }
            // Unpacking reverses CalcPSTN_Bytes_AirId: low nibble first, then high nibble. It
            // stops at the first byte whose low nibble is F, which marks the end of the digits.
            for(int i = 0; i < airId.Length; ++i)
            {
                byte temp_byte = 0x00;
                //取低4位
                temp_byte = airId[i];
                temp_byte &= 0x0F;
                if(0x0F == temp_byte)
                {
                    break;
                }
                //取高四位
                temp_byte = (byte)(airId[i] >> 4);
                //取低四位
                byte temp_byte2 = (byte)(airId[i] << 4);
                if(temp_byte2 == 0xFF)
                {
                    break;
                }
                // A high nibble of F means the number had an odd length and this byte holds its
                // last digit. temp_byte2 is that digit shifted up, "X2" prints it as the digit
                // followed by "0", and the "0" is removed. Example: 0xF3 adds "3".
                if(temp_byte == 0x0F)
                {
                    dialId = dialId + temp_byte2.ToString("X2");
                    dialId = dialId.Remove(dialId.Length - 1);
                }
                else
                {
                    // Otherwise the two nibbles are swapped so that the hex text shows the low
                    // digit first: 0x21 becomes 0x12 and adds "12". Decoding 0x09, 0x21, 0xF3,
                    // 0xFF gives "90123".
                    byte tmp_byte3 = (byte)(temp_byte2 | temp_byte);
                    dialId = dialId + tmp_byte3.ToString("x2");
                }
            }
            return 0;
        }
        #endregion


        #region "GetNextAirId"
        /// <summary>
        /// 由AirId 按照級別等規則獲得下一個AirId值
        /// </summary>
        /// <param name="airId">當前AirId</param>
        /// <param name="idType">撥號類型</param>
        /// <param name="data">對於級別等規則，若為PSTN或者PABX等號碼，data為bool型，表示號碼是否隨意</param>
        /// <returns>下一個AirId</returns>
        public override string GetNextAirId(string airId, DialIdType idType, object data = null)
        {
            // NormalAll, Alter, EmergencyAll and every other type besides Group, PSTN, PABX and
            // Private have no successor here and get an empty string.
            if(DialIdType.NormalAll == idType)
            {
                return string.Empty;
            }
            if(DialIdType.Group != idType
                && DialIdType.PSTN != idType
                && DialIdType.PABX != idType
                && DialIdType.Private != idType)
            {
                return string.Empty;
            }
            string nextAirId = string.Empty;
            switch(idType)
            {
                case DialIdType.Group:
                    {
                        nextAirId = GetNextGroup_AirId(airId);
                        break;
                    }
                case DialIdType.Private:
                    {
                        nextAirId = GetNextPrivate_AirId(airId);
                        break;
                    }
                case DialIdType.PSTN:
                case DialIdType.PABX:
                    {
                        // data counts as the customized flag only when it is a boxed bool;
                        // anything else is treated as false.
                        if (data != null && data is bool)
                        {
                            bool isCustomizedPhoneDial = (bool)data;
                            nextAirId = GetNextPSTNorPABX_AirId(airId, idType, isCustomizedPhoneDial);
                        }
                        else
                        {
                            nextAirId = GetNextPSTNorPABX_AirId(airId, idType, false);
                        }
                        break;
                    }
                default:
                    break;
            }
            return nextAirId;
        }

        /// <summary>
        /// 獲取Private類型的下一個AirId
        /// </summary>
        /// <param name="airId">當前Private 類型的airId</param>
        /// <returns>下一個AirId</returns>
        private string GetNextPrivate_AirId(string airId)
        {
            // A non-numeric airId makes Convert.ToInt32 throw; a value out of range restarts from
            // 0, so the next value is 1.
            int temp_int = Convert.ToInt32(airId);
            if(0 > temp_int || 9999999 < temp_int)
            {
                temp_int = 0;
            }
            temp_int++;
			// Skips values divisible by 1,000,000 so that CalcPrivate_AirId accepts the result:
			// "999999" is followed by 1000001.
			while(temp_int%1000000==0)
			{temp_int++;}
            // Past 9999999 the loop above has already moved 10000000 on to 10000001, and this
            // resets it to 1. The result has no leading zeros, the same form CalcPrivate_AirId
            // produces.
            if(0 > temp_int || 9999999 < temp_int)
            {
                //溢出則從1開始
                temp_int = 1;
            }
            return temp_int.ToString();
        }

        /// <summary>
        /// 獲取Group類型的下一個AirId
        /// </summary>
        /// <param name="airId">當前Group 類型的airId</param>
        /// <returns>下一個AirId</returns>
        private string GetNextGroup_AirId(string airId)
        {
            string dialId = string.Empty;
            // The current airId is first decoded to its 7-digit number; an airId in a '*' gap or
            // above 14640999 gives an empty string instead of a successor.
            if(0 != this.CalcGroup_DialId(airId, ref dialId))
            {
                return string.Empty;
            }
            if (string.IsNullOrEmpty(dialId))
            {
                return string.Empty;
            }
            // Counting happens on the dialed number, not on the packed value, so the base-11 gaps
            // are stepped over. airId 1806845 ("1234567") is followed by 1806846 ("1234568"), and
            // "0009999" (13176) is followed by "0010000" (14641).
            int temp_int = Convert.ToInt32(dialId) + 1;
            if (0 > temp_int || 9999999 < temp_int)
            {
                temp_int = 1;
            }
            else if (temp_int % 1000000 == 0)
            {
                temp_int++;
            }
            string temp_str = string.Empty;
            // The number is padded to seven digits before encoding; the loop keeps stepping, with
            // the same wrap and skip, until the encoder accepts, and that airId is returned.
            while (CalcGroup_AirId(temp_int.ToString().PadLeft(7, '0'), ref temp_str) != 0)
            {
                temp_int++;
                if (9999999 < temp_int)
                {
                    temp_int = 1;
                }
                else if (temp_int % 1000000 == 0)
                {
                    temp_int++;
                }
            }
            return temp_str;
        }

        /// <summary>
        /// 獲取PSTN或者PABX類型的下一個AirId
        /// </summary>
        /// <param name="airId">當前PSTN或者PABX類型的airId</param>
        /// <param name="idType">IdType類型</param>
        /// <param name="isCustomizedPhoneDial">空口撥號是否隨意，主要用於客戶化</param>
        /// <returns>下一個AirId</returns>
        private string GetNextPSTNorPABX_AirId(string airId, DialIdType idType,bool isCustomizedPhoneDial)
        {
            byte[] byteAirId = AirIdToByte(airId);
            // An airId whose bytes are all 0xFF holds no digits, so there is nothing to step from.
            if(!byteAirId.Any(x => x != 0xFF))
            {
                return string.Empty;
            }
            string dialId = string.Empty;
            if(0 != CalcPSTNorPABX_DialId(byteAirId, ref dialId))
            {
                return string.Empty;
            }

            // The customized flag decides whether the successor must keep the PSTN or PABX prefix
            // and the 4-digit minimum.
            if (isCustomizedPhoneDial)
            {
                return GetCustomizedPhoneDial_NextAirId(dialId, idType);
            }
            else
            {
                return GetNoCustomizedPhoneDial_NextAirId(dialId, idType);
            }
        }

        /// <summary>
        /// 獲取空口撥號隨意的AirId下一個AirId
        /// </summary>
        /// <param name="dialId">當前dialId</param>
        /// <param name="idType">IdType類型</param>
        /// <returns>下一個AirId</returns>
        private string GetCustomizedPhoneDial_NextAirId(string dialId, DialIdType idType)
        {
            string nextAirId = string.Empty;
            // An empty or over-long current number restarts the sequence: the loop tries "0", "1"
            // and so on until the encoder accepts, and in customized mode "0" is accepted at once.
            if(dialId.Length == 0 || dialId.Length > 20)
            {
                for (int i = 0; this.CalcPSTNOrPABX_AirId(i.ToString(), idType, ref nextAirId, true) != 0; ++i)
                {
                }
            }
            else
            {
                // The number is handled as a decimal so that 20 digits fit; after twenty 9s it
                // wraps to 0.
                decimal temp_dec = decimal.Parse(dialId) + 1;
                if (temp_dec > 99999999999999999999m)
                {
                    temp_dec = 0;
                }
                // Padding keeps the original width, so "0099" is followed by "0100", while "999"
                // grows to "1000". Only nextAirId is returned; the encoder's result code is
                // dropped.
                this.CalcPSTNOrPABX_AirId(temp_dec.ToString().PadLeft(dialId.Length, '0'), idType, ref nextAirId, true);
            }

            return nextAirId;
        }

        /// <summary>
        /// 獲取空口撥號非隨意的AirId下一個AirId
        /// </summary>
        /// <param name="dialId">當前dialId</param>
        /// <param name="idType">IdType類型</param>
        /// <returns>下一個AirId</returns>
        private string GetNoCustomizedPhoneDial_NextAirId(string dialId, DialIdType idType)
        {
            string nextAirId = string.Empty;
            if (DialIdType.PSTN != idType && DialIdType.PABX != idType)
            {
                return nextAirId;
            }

            // airId 不存在 
            if (dialId.Length < 4 || dialId.Length > 20)
            {
                // With no usable current number, the search starts from the prefix plus i padded
                // on the right to three digits: with i = 0, PSTN gets "0000" and PABX gets "8000",
                // and each is accepted on the first try.
                if (DialIdType.PSTN == idType)
                {
                    for (int temp_int64 = 0, i = 0; CalcPSTNOrPABX_AirId(temp_int64.ToString() + i.ToString().PadRight(3, '0'), idType, ref nextAirId, false) != 0; ++i)
                    {
                    }
                }
                else if (DialIdType.PABX == idType)
                {
                    for (int temp_int64 = 8, i = 0; CalcPSTNOrPABX_AirId(temp_int64.ToString() + i.ToString().PadRight(3, '0'), idType, ref nextAirId, false) != 0; ++i)
                    {
                    }
                }
                return nextAirId;
            }

            // airId 存在 
            decimal start = 0;
            decimal end = 9999999999999999999m;
            // The number is split into its first digit and the rest, and the rest is handled as a
            // decimal so that up to 19 digits fit.
            int splitDigit = int.Parse(dialId.Substring(0, 1));
            decimal dialId_Int64 = decimal.Parse(dialId.Substring(1, dialId.Length - 1));

            // 根據 airId修正 先切割出第一碼,高位補0 
            if (DialIdType.PSTN == idType && splitDigit != 0 && splitDigit != 9)
            {
                // A wrong prefix is replaced rather than rejected: a PSTN number starting with
                // anything but 0 or 9 continues under 0, and a PABX number under 8.
                splitDigit = 0;
            }
            else if (DialIdType.PABX == idType && splitDigit != 8)
            {
                splitDigit = 8;
            }

            string temp_str = string.Empty;
            if (dialId_Int64 < start)
            {
                temp_str = start.ToString();
            }
            else if (dialId_Int64 < end)
            {
                // Below nineteen 9s the rest is incremented and padded to its old width: "9123"
                // continues as "9124", and "0999" as "01000".
                temp_str = (dialId_Int64 + 1).ToString().PadLeft(dialId.Length - 1, '0');
            }
            else
            {
                // At nineteen 9s temp_str stays empty and a PSTN number switches prefix, 0 to 9
                // and 9 to 0; a PABX number keeps 8.
                if (DialIdType.PSTN == idType)
                {
                    if (splitDigit < 0)
                    {
                        splitDigit = 0;
                    }
                    else if (splitDigit < 9)
                    {
                        splitDigit = 9;
                    }
                    else
                    {
                        splitDigit = 0;
                    }
                }
            }

            // Padding to three digits keeps the 4-digit minimum, so a PSTN prefix switch restarts
            // at "9000" or "0000" and a PABX overflow restarts at "8000".
            temp_str = splitDigit + temp_str.PadLeft(3, '0');
            this.CalcPSTNOrPABX_AirId(temp_str, idType, ref nextAirId, false);
            return nextAirId;
        }
        #endregion

        /// <summary>
        /// Moves index forward to the first value IsValidId accepts, recursing once for each
        /// invalid value. Only a Flat rule with the Group type can change the index, because
        /// IsValidId accepts every other type. Example: for Group, 10 and 21 decode with a '*'
        /// digit, so 10 becomes 11 ("0000010") and 21 becomes 22 ("0000020").
        /// </summary>
        public int CorrectIndex(BusinessData.ParamBase pb, int index)
        {
            if (pb == null)
            {
                return index;
            }
            if (pb.DialRuleType != DialRuleType.Flat)
            {
                return index;
            }
            FlatDial fd = new FlatDial();
            string diallstr = string.Empty;
            // The index itself is tried first as a Group airId; if it fails, index + 1 is tried,
            // and if that also fails, the recursion starts again from index + 1.
            int index2 = fd.IsValidId(index.ToString(), pb.DialIdType, ref diallstr) ? index : index + 1;
            if (!fd.IsValidId(index2.ToString(), pb.DialIdType, ref diallstr))
            {
                return CorrectIndex(pb, index2);
            }
            return index2;
        }

        /// <summary>
        /// 判斷撥號號碼是否有效 該方法只能用於小區群組的驗證,其他的撥號類型必須返回true
        /// </summary>
        /// <param name="airId">AirId</param>
        /// <param name="idType">撥號類型</param>
        /// <param name="dialId">撥號號碼</param>
        /// <returns>是否有效</returns>
        public bool IsValidId(string airId, DialIdType idType, ref string dialId)
        {
            //非Group的撥號類型一律返回true
            if (DialIdType.Private == idType || idType == DialIdType.Alter)
            {
                // Private and Alter, like every type except Group, always count as valid here.
                return true;
            }

            if (DialIdType.Group == idType)
            {
                int id = Convert.ToInt32(airId);
                // 14639535 is the Group airId of "9999999", the highest valid number; larger
                // values are clamped to it and so are accepted.
                if (id > 14639535)
                {
                    id = 14639535;
                    airId = id.ToString();
                }
                // On success dialId receives the 7-digit number. Valid here only means no position
                // decodes to '*', so the airIds of numbers such as "1000000" also pass.
                return CalcGroup_DialId(airId, ref dialId) == 0 ? true : false;
            }
            return true;
        }
    }

}
