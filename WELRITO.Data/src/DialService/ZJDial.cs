/*
 * Converts eight-digit dial IDs to numeric air IDs and back for private, group, all-call and phone
 * types, and steps air IDs forward. A private or group air ID is (fleet - 296) * 32768 plus a
 * 15-bit sequence, and group sequences are confined to five windows, each tied to a two-digit
 * group code. PSTN and PABX numbers are packed two decimal digits per byte into a 12-byte buffer
 * padded with 0xFF, which the base-class helpers ByteArrayToString and AirIdToByte turn into and
 * back from strings. For phone types the next-ID methods decode the air ID to a dial string,
 * increment it as a number and re-encode it through CalcPSTNOrPABX_AirId.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace WELRITO.Data.DialService
{
    /// <summary>
    /// 浙江电话拨号
    /// </summary>
    public class ZJDial : DialBase
    {
        /// <summary>
        /// 获得标识最小值
        /// </summary>
        /// <param name="ruleType"></param>
        /// <param name="dialIdType"></param>
        /// <param name="isTrunk"></param>
        /// <returns></returns>
        public override string GetMinDialId(DialRuleType ruleType, DialIdType dialIdType, bool isTrunk)
        {
            // The bounds mirror the parse ranges. 32800001 is fleet 328 with unit 1, and 80632767
            // is fleet 806 with unit 32767, in CalcPrivate_AirId. 32890000 is fleet 328, code 90,
            // offset 0 in CalcGroup_AirId. Phone minimums are six digits with prefix 01 or 02.
            // Unlisted types get an empty string.
            string minNumber = string.Empty;

            switch (dialIdType)
            {
                case DialIdType.Private:
                case DialIdType.Alter:
                    minNumber = "32800001";
                    break;

                case DialIdType.Group:
                    minNumber = "32890000";
                    break;

                case DialIdType.NormalAll:
                    minNumber = "*1987";  // 特殊处理
                    break;

                case DialIdType.PSTN:
                    minNumber = "010000";
                    break;

                case DialIdType.PABX:
                    minNumber = "020000";
                    break;
            }

            return minNumber;
        }

        /// <summary>
        /// 获得标识最大值
        /// </summary>
        /// <param name="ruleType"></param>
        /// <param name="dialIdType"></param>
        /// <returns></returns>
        public override string GetMaxDialId(DialRuleType ruleType, DialIdType dialIdType)
        {
            // The all-call range is the single value *1987. The maximums for the two phone types
            // are 20 digits, the longest length CalcPSTNOrPABX_AirId accepts.
            string maxNumber = string.Empty;

            switch (dialIdType)
            {
                case DialIdType.Private:
                case DialIdType.Alter:
                    maxNumber = "80632767";
                    break;

                case DialIdType.Group:
                    maxNumber = "80699999";
                    break;

                case DialIdType.NormalAll:
                    maxNumber = "*1987";  // 特殊处理
                    break;

                case DialIdType.PSTN:
                    maxNumber = "07999999999999999999";
                    break;

                case DialIdType.PABX:
                    maxNumber = "02999999999999999999";
                    break;
            }

            return maxNumber;
        }

        /// <summary>
        /// 计算airId
        /// </summary>
        /// <param name="dialId"></param>
        /// <param name="idType"></param>
        /// <param name="isTrunk"></param>
        /// <param name="airId"></param>
        /// <param name="isCustomizedPhoneDial">核心网属性:是否开启自定义电话拨号</param>
        /// <returns></returns>
        public override int CalcAirId(string dialId, DialIdType idType, bool isTrunk, ref string airId, bool isCustomizedPhoneDial = false)
        {
            dialId = dialId.Trim();
            dialId = dialId.Trim();

            //私有
            if (DialIdType.Private == idType || DialIdType.Alter == idType)
            {
                // Alter IDs are converted exactly like private ones. Each branch returns its
                // helper's code directly, with -7 meaning an unknown type.
                return CalcPrivate_AirId(dialId, ref airId);
            }
            //组
            else if (DialIdType.Group == idType)
            {
                return CalcGroup_AirId(dialId, ref airId);
            }
            //所有
            else if (DialIdType.NormalAll == idType)
            {
                return CalcNormalAll_AirId(dialId, ref airId);
            }
            //陆地电话,公网
            else if (DialIdType.PSTN == idType || DialIdType.PABX == idType)
            {
                return CalcPSTNOrPABX_AirId(dialId, idType, ref airId, isCustomizedPhoneDial);
            }
            else
            {
                return -7; //标识类型未知
            }
        }

        /// <summary>
        /// 计算airId的方法
        /// </summary>
        /// <param name="dialId"></param>
        /// <param name="airId"></param>
        /// <returns></returns>
        private int CalcPrivate_AirId(string dialId, ref string airId)
        {
            // Error codes: -1 when the ID is not eight characters, -2 for a fleet outside 328–806,
            // -4 for a unit outside 1–32767.
            if (8 != dialId.Length)
            {
                return -1;  //标识长度错误
            }

            int fleetNum = Int32.Parse(dialId.Substring(0, 3));   //车队号
            int endId = Int32.Parse(dialId.Substring(3, 5));   //车载机统一标识

            if (328 > fleetNum || 806 < fleetNum)
            {
                return -2;  //标识车队号错误
            }

            if (1 > endId || endId > 32767)
            {
                return -4;  //标识统一标识错误
            }

            // Adding 0x0100000 (32 * 32768) makes this (fleetNum - 296) * 32768 + endId, the
            // layout CalcPrivate_DialId reads back. For example, 32900005 gives 32768 + 5 +
            // 1048576 = 1081349.
            airId = ((fleetNum - 328) * 32768 + endId + 0x0100000).ToString();

            return 0;
        }

        /// <summary>
        ///计算airId的方法
        /// </summary>
        /// <param name="dialId"></param>
        /// <param name="airId"></param>
        /// <returns></returns>
        private int CalcGroup_AirId(string dialId, ref string airId)
        {
            if (8 != dialId.Length)
            {
                return -1;  //标识长度错误
            }

            // The digits split 3-2-3: the fleet call number, a group code that must be 90, 95, 97,
            // 98 or 99 (otherwise -5), and a three-digit offset.
            int FleedCallNum = Int32.Parse(dialId.Substring(0, 3));   //车队呼叫号
            int FleedOrGroupNum = Int32.Parse(dialId.Substring(3, 2));   //车队号或组号
            int FleedOrGroupLen = Int32.Parse(dialId.Substring(5, 3));   //车队长度或组长度

            if (328 > FleedCallNum || 806 < FleedCallNum)
            {
                return -2;  //标识车队呼叫号错误
            }

            if (90 == FleedOrGroupNum || 95 == FleedOrGroupNum || 97 == FleedOrGroupNum || 98 == FleedOrGroupNum || 99 == FleedOrGroupNum)
            {
                if (0 > FleedOrGroupLen || 999 < FleedOrGroupLen)
                {
                    return -6;     //标识车队或组号错误
                }

                int fleetOrGroupNum = 0;
                int fleetOrGroupNumTemp = FleedOrGroupNum;
                int FleedOrGroupLenTemp = FleedOrGroupLen;

                // Each code picks a 1000-wide window starting at 7001, 12001, 14001, 15001 or
                // 16001, the same windows CalcGroup_DialId tests when decoding.
                if (90 == fleetOrGroupNumTemp)
                {
                    fleetOrGroupNum = 7001;
                }
                else if (95 == fleetOrGroupNumTemp)
                {
                    fleetOrGroupNum = 12001;
                }
                else if (97 == fleetOrGroupNumTemp)
                {
                    fleetOrGroupNum = 14001;
                }
                else if (98 == fleetOrGroupNumTemp)
                {
                    fleetOrGroupNum = 15001;
                }

                if (99 == fleetOrGroupNumTemp)
                {
                    fleetOrGroupNum = 16001;
                }

                // Example: 32890005 gives (328 - 296) * 32768 + 7001 + 5 = 1055582.
                airId = ((FleedCallNum - 296) * 32768 + fleetOrGroupNum + FleedOrGroupLenTemp).ToString();
            }
            else
            {
                return -5;
            }

            return 0;
        }

        /// <summary>
        /// 计算airId的方法
        /// </summary>
        /// <param name="dialId"></param>
        /// <param name="airId"></param>
        /// <returns></returns>
        private int CalcNormalAll_AirId(string dialId, ref string airId)
        {
            // Only the exact string *1987 is accepted, and it maps to the fixed air value
            // 16777215; anything else returns -10.
            if (dialId.CompareTo("*1987") == 0)
            {
                airId = (16777215).ToString();
                return 0;
            }

            return -10;
        }

        /// <summary>
        /// 计算airId的方法
        /// </summary>
        /// <param name="dialId"></param>
        /// <param name="idType"></param>
        /// <param name="airId"></param>
        /// <param name="isCustomizedPhoneDial">核心网属性:是否开启自定义电话拨号</param>
        /// <returns></returns>
        private int CalcPSTNOrPABX_AirId(string dialId, DialIdType idType, ref string airId, bool isCustomizedPhoneDial)
        {
            // With custom phone dialing, 1–20 digits are accepted; by default, 6–20. In either
            // case 20 digits fit in ten of the twelve bytes.
            if (isCustomizedPhoneDial)
            {
                //非法呼叫余出范围
                if (dialId.Length <= 0 || dialId.Length > 20)
                {
                    return -1;
                }
            }

            if (!isCustomizedPhoneDial)
            {
                //非法呼叫余出范围
                if (dialId.Length < 6 || dialId.Length > 20)
                {
                    return -1;
                }
            }

            //AIR默认12个字节
            byte[] btTemp = new byte[12];
            int nret = 0;

            if (DialIdType.PSTN == idType)
            {
                nret = CalcPSTN_Bytes_AirId(out btTemp, dialId, isCustomizedPhoneDial);
            }
            else if (DialIdType.PABX == idType)
            {
                nret = CalcPABX_Bytes_AirId(out btTemp, dialId, isCustomizedPhoneDial);
            }

            // airId is built from the buffer even when nret is an error code, so a PSTN prefix
            // failure still yields the string of an all-0xFF buffer.
            airId = ByteArrayToString(btTemp);
            return nret;
        }

        /// <summary>
        /// 计算PSTN的方法
        /// </summary>
        /// <param name="airId"></param>
        /// <param name="dialId"></param>
        /// <param name="isCustomizedPhoneDial">核心网属性:是否开启自定义电话拨号</param>
        /// <returns></returns>
        private int CalcPSTN_Bytes_AirId(out byte[] airId, string dialId, bool isCustomizedPhoneDial)
        {
            int nlen = dialId.Length;
            // Digit n goes into byte n/2, in the low nibble for even n and the high nibble for odd
            // n, by ANDing into 0xFF; unused nibbles stay F. For example, "0123" gives bytes 0x10
            // and 0x32, followed by ten bytes of 0xFF.
            airId = new byte[12];

            //默认12个0xFF
            for (int n = 0; n < airId.Count(); n++)
            {
                airId[n] = 0xFF;
            }

            // 核心网基础属性: 是否开启自定义电话拨号
            if (!isCustomizedPhoneDial && !dialId.StartsWith("01") && !dialId.StartsWith("03") && !dialId.StartsWith("04") && !dialId.StartsWith("05") && !dialId.StartsWith("06") && !dialId.StartsWith("07"))
            {
                // Without custom dialing a PSTN number must start with 01, 03, 04, 05, 06 or 07.
                // The buffer is already all 0xFF when -13 is returned.
                return -13;
            }

            for (int n = 0; n < nlen; n++)
            {
                string strtemp = dialId.Substring(n, 1);
                byte btTemp = Convert.ToByte(strtemp);

                if (n % 2 == 0)
                {
                    // OR-ing with 0xF0 keeps the high nibble at F, so the AND sets only the low
                    // nibble to the digit.
                    btTemp |= 0xF0;
                    airId[n / 2] &= btTemp;
                }
                else
                {
                    // Multiplying by 0x10 moves the digit into the high nibble, and OR-ing with
                    // 0x0F preserves the low nibble set by the previous digit.
                    btTemp *= 0x10;
                    btTemp |= 0x0F;
                    airId[n / 2] &= btTemp;
                }
            }

            return 0;
        }

        /// <summary>
        /// 计算PABX的方法
        /// </summary>
        /// <param name="airId"></param>
        /// <param name="dialId"></param>
        /// <param name="isCustomizedPhoneDial">核心网属性:是否开启自定义电话拨号</param>
        /// <returns></returns>
        private int CalcPABX_Bytes_AirId(out byte[] airId, string dialId, bool isCustomizedPhoneDial)
        {
            int nlen = dialId.Length;
            airId = new byte[12];

            // Unlike PSTN, digits are checked with IsNumbers before the 0xFF fill, so a -22 return
            // leaves twelve zero bytes.
            if (!IsNumbers(dialId))
            {
                return -22;
            }
            
            //默认12个0xFF
            for (int n = 0; n < airId.Count(); n++)
            {
                airId[n] = 0xFF;
            }

            // 核心网基础属性: 是否开启自定义电话拨号
            if (!isCustomizedPhoneDial && !dialId.StartsWith("02"))
            {
                // A default PABX number must start with 02; custom dialing lifts this requirement.
                return -14;
            }

            for (int n = 0; n < nlen; n++)
            {
                string strtemp = dialId.Substring(n, 1);
                byte btTemp = Convert.ToByte(strtemp);

                if (n % 2 == 0)
                {
                    btTemp |= 0xF0;
                    airId[n / 2] &= btTemp;
                }
                else
                {
                    btTemp *= 0x10;
                    btTemp |= 0x0F;
                    airId[n / 2] &= btTemp;
                }
            }

            return 0;
        }

        /// <summary>
        /// 计算dialId的方法
        /// </summary>
        /// <param name="airId"></param>
        /// <param name="idType"></param>
        /// <param name="isTrunk"></param>
        /// <param name="dialId"></param>
        /// <returns></returns>
        public override int CalcDialId(string airId, DialIdType idType, bool isTrunk, ref string dialId)
        {
            if (DialIdType.Private == idType || DialIdType.Alter == idType)
            {
                return CalcPrivate_DialId(airId, ref dialId);
            }
            //组
            else if (DialIdType.Group == idType)
            {
                return CalcGroup_DialId(airId, ref dialId);
            }
            //所有
            else if (DialIdType.NormalAll == idType)
            {
                return CalcNormalAll_DialId(airId, ref dialId);
            }
            //陆地电话,公网
            else if (DialIdType.PSTN == idType || DialIdType.PABX == idType)
            {
                // Phone air IDs are turned back into the 12-byte packed form before decoding.
                byte[] btBuff = AirIdToByte(airId);
                return CalcPSTNorPABX_DialId(btBuff, ref dialId);
            }
            else
            {
                return -7; //标识类型未知
            }
        }

        /// <summary>
        /// 计算dialId的方法
        /// </summary>
        /// <param name="airId"></param>
        /// <param name="dialId"></param>
        /// <returns></returns>
        private int CalcPrivate_DialId(string airId, ref string dialId)
        {
            // Reverses CalcPrivate_AirId: the bits above position 15, plus 296, give the fleet,
            // and the low 15 bits give the unit. For example, 1081349 gives 33 + 296 = 329 and
            // unit 5, so "32900005". The unit is checked before the fleet, so an ID that fails
            // both returns -4.
            int uChannelNoAll = Convert.ToInt32(airId);
            int uChannelGroup = (uChannelNoAll >> 15) + 296;
            int  uChannelNo = (uChannelNoAll & 0x7FFF);

            if (32767 < uChannelNo || uChannelNo < 1)
            {
                return -4;
            }
            else if (328 > uChannelGroup || 806 < uChannelGroup)
            {
                return -2;
            }

            int nUniqueId = uChannelNo;
            dialId = uChannelGroup.ToString() + nUniqueId.ToString().PadLeft(5, '0');
            return 0;
        }

        /// <summary>
        /// 计算dialId的方法
        /// </summary>
        /// <param name="airId"></param>
        /// <param name="dialId"></param>
        /// <returns></returns>
        private int CalcGroup_DialId(string airId, ref string dialId)
        {
            int uChannelNoAll = Convert.ToInt32(airId);
            int uChannelGroup = (uChannelNoAll >> 15) + 296;
            int uChannelNo = (uChannelNoAll & 0x7FFF);

            if (328 > uChannelGroup || 806 < uChannelGroup)
            {
                return -2;
            }
            else if (uChannelNo <= 7000 || uChannelNo > 8000 && uChannelNo <= 12000 || uChannelNo > 17000)
            {
                return -8;
            }

            int nUniqueId = 0;
            if (uChannelNo > 7000 && uChannelNo <= 8000)
            {
                // The offset within the window becomes the last three digits. For example, 7006
                // gives code 90 and "005", so 1055582 maps back to "32890005".
                nUniqueId = uChannelNo - 7001;
                dialId = uChannelGroup.ToString() + "90" + nUniqueId.ToString("d3"); ;
            }
            else if (uChannelNo > 12000 && uChannelNo <= 13000)
            {
                nUniqueId = uChannelNo - 12001;
                dialId = uChannelGroup.ToString() + "95" + nUniqueId.ToString("d3");
            }
            else if (uChannelNo > 14000 && uChannelNo <= 15000)
            {
                nUniqueId = uChannelNo - 14001;
                dialId = uChannelGroup.ToString() + "97" + nUniqueId.ToString("d3");
            }
            else if (uChannelNo > 15000 && uChannelNo <= 16000)
            {
                nUniqueId = uChannelNo - 15001;
                dialId = uChannelGroup.ToString() + "98" + nUniqueId.ToString("d3");
            }
            else if (uChannelNo > 16000 && uChannelNo <= 17000)
            {
                nUniqueId = uChannelNo - 16001;
                dialId = uChannelGroup.ToString() + "99" + nUniqueId.ToString("d3");
            }

            return 0;
        }

        /// <summary>
        /// 计算dialId的方法
        /// </summary>
        /// <param name="airId"></param>
        /// <param name="dialId"></param>
        /// <returns></returns>
        private int CalcNormalAll_DialId(string airId, ref string dialId)
        {
            // Only 16777215 decodes, to *1987; any other value returns -10.
            int nTemp = Convert.ToInt32(airId);
            if (16777215 != nTemp)
            {
                return -10;
            }
            else
            {
                dialId = "*1987";
            }

            return 0;
        }

        /// <summary>
        /// 计算dialId的方法
        /// </summary>
        /// <param name="airId"></param>
        /// <param name="dialId"></param>
        /// <returns></returns>
        private int CalcPSTNorPABX_DialId(byte[] airId, ref string dialId)
        {
            dialId = string.Empty;

            // A null buffer or one of fewer than two bytes returns -12.
            if (airId == null || airId.Length < 2)
            {
                return -12;
            }

            // Each byte holds two digits, low nibble first, and a low nibble of F ends the number.
            // When the high nibble is F, the byte holds the last digit of an odd-length number: a
            // low nibble of 5 becomes 0x50, is formatted as "50" and trimmed to "5". Otherwise the
            // nibbles are swapped, so 0x32 becomes 0x23 and prints "23". Because every nibble is a
            // decimal digit, hex formatting prints the digits themselves.
            for (int i = 0; i < airId.Length; i++)
            {
                byte btTemp = 0;
                btTemp = airId[i];
                btTemp &= 0x0F;

                if (0x0F == btTemp)
                {
                    break;
                }
                else
                {
                    //低位后置
                    byte btTemp1 = (byte)(airId[i] >> 4);               //高地位置零
                    byte btTemp2 = (byte)(airId[i] << 4);               //低位置零

                    if (btTemp2 == 0xFF)
                    {
                        break;
                    }

                    if (btTemp1 == 0x0F)
                    {
                        dialId = dialId + btTemp2.ToString("X2");
                        dialId = dialId.Remove(dialId.Length - 1);
                    }
                    else
                    {
                        byte btTemp3 = (byte)(btTemp2 | btTemp1);
                        dialId = dialId + btTemp3.ToString("x2");
                    }
                }
            }

            return 0;
        }

        /// <summary>
        /// 获取下一个airId
        /// </summary>
        /// <param name="airId"></param>
        /// <param name="idType"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        public override string GetNextAirId(string airId, DialIdType idType, object data = null)
        {
            //所有
            if (DialIdType.NormalAll == idType)
            {
                // All-call IDs cannot be stepped.
                return string.Empty;
            }
            //电话
            else if (DialIdType.Private != idType && DialIdType.Alter != idType &&
                     DialIdType.Group != idType && DialIdType.PSTN != idType && DialIdType.PABX != idType)
            {
                // Types outside the five handled here return empty. Alter passes this check but
                // has no switch case, so it also yields an empty string.
                return string.Empty;
            }

            string nextAirId = string.Empty;

            switch (idType)
            {
                case DialIdType.Private:
                    nextAirId = GetNextPrivate_AirId(airId);
                    break;

                case DialIdType.Group:
                    nextAirId = GetNextGroup_AirId(airId);
                    break;

                case DialIdType.PSTN:
                case DialIdType.PABX:

                    // 核心网属性:是否开启自定义电话拨号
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

            return nextAirId;
        }

        /// <summary>
        /// 获取Private标识的下一个airId
        /// </summary>
        /// <returns></returns>
        private string GetNextPrivate_AirId(string airId)
        {
            int uChannelNoAll = Convert.ToInt32(airId);
            int uChannelGroup = (uChannelNoAll >> 15) + 296;
            //低15位为序列号
            int uChannelNo = uChannelNoAll & 0x7FFF;

            //校正车队范围
            if (328 > uChannelGroup || 806 < uChannelGroup)
            {
                // An out-of-range fleet restarts at 328.
                uChannelGroup = 328;
            }

            int calcSnPart = -1;
            //序列号的计算规则
            if (uChannelNo < 1)
            {
                calcSnPart = 1;
            }
            else if (uChannelNo < 32767)
            {
                calcSnPart = uChannelNo + 1;
            }
            else
            {  //序列号等于32767：车队号加1
                // Sequence 32767 rolls to sequence 1 of the next fleet, and fleet 806 wraps to
                // 328.
                calcSnPart = 1;
                uChannelGroup++;

                if (806 < uChannelGroup)
                {
                    uChannelGroup = 328;
                }
            }

            // (uChannelGroup - 328 + 32) equals uChannelGroup - 296, so this matches
            // CalcPrivate_AirId. For example, fleet 806 with sequence 32767 gives (32 << 15) | 1 =
            // 1048577.
            return ((((uChannelGroup - 328 + 32) << 15) | calcSnPart)).ToString();
        }

        /// <summary>
        /// 获取Group标识的下一个airId
        /// </summary>
        /// <returns></returns>
        private string GetNextGroup_AirId(string airId)
        {
            int uChannelNoAll = Convert.ToInt32(airId);
            int uChannelGroup = (uChannelNoAll >> 15) + 296;
            //低15位为序列号
            int uChannelNo = uChannelNoAll & 0x7FFF;

            //校正车队范围
            if (328 > uChannelGroup || 806 < uChannelGroup)
            {
                uChannelGroup = 328;
            }

            int calcSnPart = -1;
            //序列号的计算规则
            if (uChannelNo < 7001)
            {
                // Stepping skips the gaps between windows. Below 7001 it jumps to 7001, 8000 jumps
                // to 12001, 13000 jumps to 14001, and 17000 or above moves to 7001 of the next
                // fleet. Inside 7001–7999, 12001–12999 and 14001–16999 the sequence increments.
                calcSnPart = 7001;
            }
            else if (uChannelNo < 8000)
            {
                calcSnPart = uChannelNo + 1;
            }
            else if (uChannelNo < 12001)
            {
                calcSnPart = 12001;
            }
            else if (uChannelNo < 13000)
            {
                calcSnPart = uChannelNo + 1;
            }
            else if (uChannelNo < 14001)
            {
                calcSnPart = 14001;
            }
            else if (uChannelNo < 17000)
            {
                calcSnPart = uChannelNo + 1;
            }
            else
            {  //序列号溢出：车队号加1
                calcSnPart = 7001;
                uChannelGroup++;

                if (806 < uChannelGroup)
                {
                    uChannelGroup = 328;
                }
            }

            // Example: fleet 328 with sequence 8000 gives (32 << 15) | 12001 = 1060577.
            return (((uChannelGroup - 296) << 15) | calcSnPart).ToString();
        }

        /// <summary>
        /// 获取PSTN或者PABX标识的下一个airId
        /// </summary>
        /// <param name="airId"></param>
        /// <param name="idType"></param>
        /// <param name="isCustomizedPhoneDial"></param>
        /// <returns></returns>
        private string GetNextPSTNorPABX_AirId(string airId, DialIdType idType, bool isCustomizedPhoneDial)
        {
            string aimdialidtype = string.Empty;
            byte[] airIdbyArray = AirIdToByte(airId);

            //全为0xFF的airId不处理
            bool is365_12_31_Max = airIdbyArray.Any(x => x != 0xFF);

            // An all-0xFF buffer holds no digits and returns empty.
            if (!is365_12_31_Max)
            {
                return string.Empty;
            }

            int result = CalcPSTNorPABX_DialId(airIdbyArray, ref aimdialidtype);

            if (result != 0)
            {
                // A decode error also returns an empty string.
                return string.Empty;
            }

            if (isCustomizedPhoneDial)
            {
                //1、浙江核心网：标识长度从1位到20位
                return GetCustomizedPhoneDial_NextAirId(dialId: aimdialidtype, idType: idType);
            }

            return GetNoCustomizedPhoneDial_NextAirId(dialId: aimdialidtype, idType: idType);  //默认的逻辑
        }

        /// <summary>1、浙江核心网：标识长度从1位到20位
        /// 浙江核心网获取next_airId的方法
        /// </summary>
        /// <param name="dialId"></param>
        /// <param name="idType"></param>
        /// <returns></returns>
        private string GetCustomizedPhoneDial_NextAirId(string dialId, DialIdType idType)
        {
            string airId = string.Empty;

            // Empty or over-long input restarts at the first number, counting from 0, that
            // CalcPSTNOrPABX_AirId accepts.
            if (dialId.Length == 0 || dialId.Length > 20)
            {
                // [ 1---> 20 ]：每个标识长度对应的第一个标识作为下一个标识
                for (int number = 0; CalcPSTNOrPABX_AirId((number).ToString(), idType, ref airId, isCustomizedPhoneDial: true) != 0; number++)
                {
                    ;
                }
            }
            else
            {
                // [ 462 ---> 20 ] 或者 [ 010172 ---> 20 ] ：每个标识长度对应的第一个标识作为下一个标识
                decimal number = Decimal.Parse(dialId) + 1;
                // Padding keeps the original width, but a carry can lengthen it: 462 gives 463,
                // while 999 gives 1000. Past twenty nines the number wraps to 0, padded to the
                // input length.
                if (number > 99999999999999999999m)
                {
                    number = 0;
                }

                // The return code is not checked, so airId is whatever this call leaves.
                CalcPSTNOrPABX_AirId(number.ToString().PadLeft(dialId.Length, '0'), idType, ref airId, isCustomizedPhoneDial: true);
            }

            return airId;
        }

        /// <summary>2、核心网：每种类型电话的标识长度从6位到20位，pstn由数字1开头，pabx由数字2开头
        /// 核心网 获取next_airId的方法
        /// </summary>
        /// <param name="dialId"></param>
        /// <param name="idType"></param>
        /// <returns></returns>
        private string GetNoCustomizedPhoneDial_NextAirId(string dialId, DialIdType idType)
        {
            string airId = string.Empty;

            if (DialIdType.PSTN != idType && DialIdType.PABX != idType)
            {
                return airId;
            }

            //长度小于6或长度超过20位的不正确dialId处理
            if (dialId.Length < 6 || dialId.Length > 20)
            {
                //PSTN由1开头
                int nFlagPrefixNumber = 0;
                decimal numberSuffixof22number = 0;

                if (DialIdType.PSTN == idType)
                {
                    nFlagPrefixNumber = 1;
                }
                else if (DialIdType.PABX == idType)
                {
                    nFlagPrefixNumber = 2;
                }

                // Invalid lengths restart at prefix 01 (PSTN) or 02 (PABX) followed by 0000,
                // trying successive suffixes until encoding succeeds. 010000 and 020000 pass on
                // the first try.
                while (CalcPSTNOrPABX_AirId(nFlagPrefixNumber.ToString().PadLeft(2, '0') + (numberSuffixof22number).ToString().PadLeft(4, '0'), idType, ref airId, isCustomizedPhoneDial: false) != 0)
                {
                    numberSuffixof22number++;
                }

                return airId;
            }

            decimal min = 0;            //后缀所能允许的最小值
            decimal max = 999999999999999999;       //后18位所能允许的最大值
            int flagPrefixI = 0;
            decimal numbersuffix = 0;

            if (dialId.Length <= 2)
            {
                flagPrefixI = Int32.Parse(dialId.Substring(0, dialId.Length));  //不足2位PSTN后面全为0
            }
            else
            {
                // The first two digits are the prefix and the rest is a decimal suffix. For
                // 07999999 the prefix is 7 and the suffix is 999999.
                flagPrefixI = Int32.Parse(dialId.Substring(0, 2));       //前2位用于判断是哪种类型电话
                numbersuffix = Decimal.Parse(dialId.Substring(2, dialId.Length - 2));
            }

            //前2位的优先级第一配置类型优先，其次默认，均不是创建1开头的电话标识
            if (DialIdType.PSTN == idType && flagPrefixI != 1)
            {
                // PSTN keeps prefixes 1 and 3–7 and forces any other to 1.
                if (flagPrefixI < 3 || flagPrefixI > 7)
                {
                    //01、03、04、05、06、07 以外的号段
                    flagPrefixI = 1;
                }
            }

            if (DialIdType.PABX == idType && flagPrefixI != 2)
            {
                // PABX always uses prefix 2.
                flagPrefixI = 2;
            }

            string strnumbersuffix = string.Empty;

            if (numbersuffix < min)
            {
                strnumbersuffix = min.ToString();
            }
            else if (numbersuffix < max)
            {
                // Normal case: suffix + 1. For example, 010000 becomes 010001, and 07999999
                // becomes 071000000 as the suffix grows by a digit.
                strnumbersuffix = (numbersuffix + 1).ToString();
            }
            else
            {
                // At the 18-digit maximum the suffix string stays empty and is padded to zeros. A
                // PSTN prefix of 1 moves to 3, prefixes 3–6 step up by one, and a PABX prefix
                // stays 2.
                numbersuffix = 0;

                if (DialIdType.PSTN == idType)
                {   //pstn can only use 01,03,04,05,06,07 prefixes
                    if (flagPrefixI < 1)
                    {
                        flagPrefixI = 1;
                    }
                    else if (flagPrefixI < 3)
                    {
                        flagPrefixI = 3;
                    }
                    else if (flagPrefixI < 7)
                    {
                        flagPrefixI++;
                    }

                    //01、03、04、05、06、07 以外的号段
                    if (flagPrefixI > 7)
                    {
                        flagPrefixI = 1;
                    }
                }
            }

            // The suffix is padded to its original length, and to at least four digits, so the
            // result keeps the six-digit minimum.
            strnumbersuffix = flagPrefixI.ToString().PadLeft(2, '0') + strnumbersuffix.PadLeft(Math.Max(4, dialId.Length - 2), '0');

            // The return code is not checked, so airId is whatever this call leaves.
            CalcPSTNOrPABX_AirId(strnumbersuffix, idType, ref airId, isCustomizedPhoneDial: false);
            return airId;
        }
    }
}
