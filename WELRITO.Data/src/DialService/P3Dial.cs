/*
 * Converts between numbers dialled under the P3 rule and numeric air IDs in both directions, and
 * steps through air ID ranges. CalcAirId and CalcDialId dispatch on DialIdType to helpers for
 * private, dispatcher, group, all-call and PSTN/PABX numbers. For private, dispatcher and group
 * IDs, the zone number SSS is stored as (SSS-296) in the bits above bit 15, and a per-type offset
 * is stored in the low 15 bits. PSTN/PABX numbers are packed two decimal digits per byte into 12
 * bytes. The *1979 emergency mapping converts the RadioDialId property through the private rule,
 * so that property must be set before that mapping is used. GetNextAirId walks the same ranges the
 * converters accept and wraps zone 806 back to 328.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace WELRITO.Data.DialService
{
    /// <summary>
    /// P3拨号规则.
    /// </summary>
    public class P3Dial : DialBase
    {
        /// <summary>
        /// 本台拨号ID，用于计算紧急通知ALL ID.
        /// </summary>
        public string RadioDialId
        {
            get;
            set;
        }

        /// <summary>
        /// 构造函数.
        /// </summary>
        /// <param name="radioDialId">本台拨号ID.</param>
        public P3Dial(string radioDialId)
        {
            // Stored as given; only the *1979 emergency all-call conversions read it, and they
            // trim it and treat a blank value as missing.
            this.RadioDialId = radioDialId;
        }

        /// <summary>
        /// 获得最小拨号ID.
        /// </summary>
        /// <param name="ruleType">规则类型.</param>
        /// <param name="dialIdType">拨号ID类型.</param>
        /// <param name="isTrunk">是否调度台.</param>
        /// <returns>最小拨号ID.</returns>
        public override string GetMinDialId(DialRuleType ruleType, DialIdType dialIdType, bool isTrunk)
        {
            // ruleType is not consulted, and a dialIdType not listed below leaves the empty
            // string.
            string minDialId = string.Empty;
            switch (dialIdType)
            {
                case DialIdType.Private:
                case DialIdType.Alter:
                    // isTrunk picks the 6-digit dispatcher form (zone 328, dispatcher 100) as the
                    // lower bound instead of the lowest 8-digit form (zone 328, DD 20, XXX 200).
                    if (isTrunk)
                    {
                        minDialId = "328100";
                    }
                    else
                    {
                        minDialId = "32820200";
                    }
                    break;
                case DialIdType.Group:
                    // Lowest trunked group: zone 328, DD 20, XXX 900.
                    minDialId = "32820900";
                    break;
                case DialIdType.NormalAll:
                    // Only one normal all-call number exists, so the minimum and maximum are the
                    // same string.
                    minDialId = "*1987";
                    break;
                case DialIdType.EmergencyAll:
                    // These are string bounds; *1962, *1972 and *1979, which
                    // CalcEmergencyAll_AirId also accepts, lie between *1952 and *1982.
                    minDialId = "*1952";
                    break;
                case DialIdType.PSTN:
                    // Shortest standard PSTN form: 6 digits with prefix 01, matching the 6-digit
                    // minimum length for non-customized numbers.
                    minDialId = "010000";
                    break;
                case DialIdType.PABX:
                    minDialId = "020000";
                    break;
            }

            return minDialId;
        }

        /// <summary>
        /// 获得最大拨号ID.
        /// </summary>
        /// <param name="ruleType">规则类型.</param>
        /// <param name="dialIdType">拨号ID类型.</param>
        /// <returns>最大拨号ID.</returns>
        public override string GetMaxDialId(DialRuleType ruleType, DialIdType dialIdType)
        {
            // There is no isTrunk parameter here, so dispatcher numbers share the 8-digit upper
            // bound; ruleType is ignored and unlisted types give an empty string.
            string maxDialId = string.Empty;
            switch (dialIdType)
            {
                case DialIdType.Private:
                case DialIdType.Alter:
                    // Zone 806, DD 89, XXX 549, because DD 42-89 allow XXX only up to 549.
                    maxDialId = "80689549";
                    break;
                case DialIdType.Group:
                    // Zone 806, DD 99, XXX 999, the top of the last temporary-group block.
                    maxDialId = "80699999";
                    break;
                case DialIdType.NormalAll:
                    maxDialId = "*1987";
                    break;
                case DialIdType.EmergencyAll:
                    maxDialId = "*1982";
                    break;
                case DialIdType.PSTN:
                    // 20 digits is the longest accepted length, and 07 is the highest standard
                    // PSTN prefix.
                    maxDialId = "07999999999999999999";
                    break;
                case DialIdType.PABX:
                    maxDialId = "02999999999999999999";
                    break;
            }

            return maxDialId;
        }

        /// <summary>
        /// # 如果是P3方案的长号，格式为SSSDDXXX，其中SSS为328-806，DD为20-89，XXX为200-899，请按照以下方式计算:
        /// # (SSS-296)*32768+(DD-20)*700+(XXX-200)+1
        /// # 如果是P3方案的短号（调度台），格式为SSSDDD，SSS为328-806，DDD为100-109，请按照以下方式计算:
        /// # (SSS-296)*32768+(DDD-100)+32481,
        ///  例如328100，ID=(328-296)*32768+(100-100)+32481
        /// # =32*32768+32481
        /// # =1081057
        /// </summary>
        /// <param name="dialId">个体拨号ID.</param>
        /// <param name="idType">个体拨号ID类型.</param>
        /// <param name="isTrunk">是否调度台.</param>
        /// <param name="airId">个体空口ID.</param>
        /// <param name="isCustomizedPhoneDial">两网电话类型是否是自定义电话号码.</param>
        /// <returns>是否成功.</returns>
        public override int CalcAirId(string dialId, DialIdType idType, bool isTrunk, ref string airId, bool isCustomizedPhoneDial = false)
        {
            // Surrounding whitespace is removed before any length check. Alter numbers are
            // converted exactly like Private ones.
            dialId = dialId.Trim();
            if (DialIdType.Private == idType || DialIdType.Alter == idType)  // 处理个体和集群的替补ID.
            {
                return CalcPrivate_AirId(dialId, isTrunk, ref airId);
            }
            else if (DialIdType.Group == idType)  // 处理组.
            {
                return CalcGroup_AirId(dialId, ref airId);
            }
            else if (DialIdType.NormalAll == idType)  // 处理普通ALL ID.
            {
                return CalcNormalAll_AirId(dialId, ref airId);
            }
            else if (DialIdType.EmergencyAll == idType)  // 处理紧急呼叫ALL ID.
            {
                return CalcEmergencyAll_AirId(dialId, ref airId);
            }
            else if (DialIdType.PSTN == idType || DialIdType.PABX == idType)
            {
                return CalcPSTNOrPABX_AirId(dialId, idType, ref airId, isCustomizedPhoneDial);
            }

            // Any DialIdType not handled above returns InvalidIDType and leaves airId untouched.
            return (int)EResult.InvalidIDType;
        }

        /// <summary>
        /// 将个体dialId计算成airId.
        /// </summary>
        /// <param name="dialId">个体拨号ID.</param>
        /// <param name="isTrunk">是否调度台.</param>
        /// <param name="airId">个体空口ID.</param>
        /// <returns>是否成功.</returns>
        private int CalcPrivate_AirId(string dialId, bool isTrunk, ref string airId)
        {
            // Six digits means a dispatcher number SSSDDD and eight a long number SSSDDXXX; any
            // other length fails before parsing.
            if (8 != dialId.Length && 6 != dialId.Length)
            {
                return (int)EResult.InputRule_IDLengthError;
            }

            if (6 == dialId.Length)  // 调度台.
            {
                // A 6-digit number is accepted only when isTrunk is set; otherwise it is reported
                // as a length error.
                if (isTrunk)
                {
                    return CalcDispatcher_AirId(dialId, ref airId);
                }
                else
                {
                    return (int)EResult.InputRule_IDLengthError;
                }
            }

            // Fixed positions SSS DD XXX. A non-digit part returns a code, as for dispatcher numbers.
            int zueno = 0;
            int zuid = 0;
            int id = 0;
            if (!int.TryParse(dialId.Substring(0, 3), out zueno) || !int.TryParse(dialId.Substring(3, 2), out zuid) || !int.TryParse(dialId.Substring(5, 3), out id))
            {
                // int.TryParse accepts a leading sign, but the range checks that follow reject any
                // negative part.
                return (int)EResult.InputRule_DialIdTypeNotMatchIdType;
            }

            // Each zone owns a block of 32768 air IDs; zone 328 maps to 32 in the upper bits
            // because 328-296 = 32.
            if (328 > zueno || 806 < zueno)
            {
                return (int)EResult.InputRule_ZoneNoOutOfRange;
            }

            // DD 20-89 covers both private sub-blocks handled below.
            if (20 > zuid || 89 < zuid)
            {
                return (int)EResult.InputRule_GroupNoOutOfRange;
            }

            int airid = 0;

            // 集群个体:
            if (20 <= zuid && 41 >= zuid)
            {
                // DD 20-41 form the first block: 22 DD values times 700 slots give low offsets 1
                // to 15400. Example: 32821250 gives 32*32768 + 1*700 + 50 + 1 = 1049327.
                if (200 > id || 899 < id)
                {
                    return (int)EResult.InputRule_DialIdOutOfRange;
                }

                airid = ((zueno - 296) * 32768) + ((zuid - 20) * 700) + (id - 200) + 1;
                airId = airid.ToString();

                return (int)EResult.Succeed;
            }

            // DD 42-89 allow only XXX 200-549, so each DD gets 350 slots starting after 15400; 48
            // times 350 plus 15400 reaches 32200, the top private offset. Example: 32842200 gives
            // 1048576 + 0 + 0 + 1 + 15400 = 1063977.
            if (200 > id || 549 < id)
            {
                return (int)EResult.InputRule_DialIdOutOfRange;
            }

            airid = ((zueno - 296) * 32768) + ((zuid - 42) * 350) + (id - 200) + 1 + 15400;
            airId = airid.ToString();

            return (int)EResult.Succeed;
        }

        /// <summary>
        /// 将调度台dialId计算成airId.
        /// </summary>
        /// <param name="dialId">个体拨号ID.</param>
        /// <param name="airId">个体空口ID.</param>
        /// <returns>是否成功.</returns>
        private int CalcDispatcher_AirId(string dialId, ref string airId)
        {
            int zueno = 0;
            int id = 0;
            // The caller has already checked that the length is 6; the number splits into a
            // three-digit zone and a three-digit dispatcher part.
            bool zuenoResult = int.TryParse(dialId.Substring(0, 3), out zueno);
            bool idResult = int.TryParse(dialId.Substring(3, 3), out id);
            if (!zuenoResult || !idResult)
            {
                return (int)EResult.InputRule_DialIdTypeNotMatchIdType;
            }

            if (328 > zueno || 806 < zueno)
            {
                return (int)EResult.InputRule_ZoneNoOutOfRange;
            }

            if (100 > id || 109 < id)
            {
                return (int)EResult.InputRule_DialIdOutOfRange;
            }

            // Dispatcher offsets 32481-32490 sit above the private maximum 32200 in the same zone
            // block, so the two ranges do not overlap. Example: 806109 gives 510*32768 + 9 + 32481
            // = 16744170.
            int airid = ((zueno - 296) * 32768) + (id - 100) + 32481;
            airId = airid.ToString();

            return (int)EResult.Succeed;
        }

        /// <summary>
        /// 将组Id计算成airId.
        /// </summary>
        /// <param name="dialId">个体拨号ID.</param>
        /// <param name="airId">个体空口ID.</param>
        /// <returns>是否成功.</returns>
        private int CalcGroup_AirId(string dialId, ref string airId)
        {
            // Groups have no 6-digit form, so only 8 digits pass.
            if (8 != dialId.Length)
            {
                return (int)EResult.InputRule_IDLengthError;
            }

            // Same SSS DD XXX layout as private numbers; a non-digit part returns a code.
            int idZone = 0;
            int idZuId = 0;
            int iId = 0;
            if (!int.TryParse(dialId.Substring(0, 3), out idZone) || !int.TryParse(dialId.Substring(3, 2), out idZuId) || !int.TryParse(dialId.Substring(5, 3), out iId))
            {
                return (int)EResult.InputRule_DialIdTypeNotMatchIdType;
            }

            if (328 > idZone || 806 < idZone)
            {
                return (int)EResult.InputRule_ZoneNoOutOfRange;
            }

            // 集群组:
            if (20 <= idZuId && 89 >= idZuId)
            {
                // Trunked groups use XXX 900-999, which gives each DD 100 slots, and DD 20-89 fill
                // offsets 1 to 7000. Example: 32821905 gives 1048576 + 100 + 5 + 1 = 1048682.
                if (900 > iId || 999 < iId)
                {
                    return (int)EResult.InputRule_GroupIdOutOfRange;
                }

                int airid = ((idZone - 296) * 32768) + ((idZuId - 20) * 100) + (iId - 900) + 1;
                airId = airid.ToString();

                return (int)EResult.Succeed;
            }
            else if (90 == idZuId || 97 == idZuId || 98 == idZuId || 99 == idZuId)  // 临时组:
            {
                // Temporary groups accept any XXX from 000 to 999, and DD 90, 97, 98 or 99 picks a
                // 1000-slot block; DD below 20 or 91-96 falls through to GroupZuNoOutOfRange.
                if (0 > iId || 999 < iId)
                {
                    return (int)EResult.InputRule_GroupIdOutOfRange;
                }

                int baseValue = 0;
                int zuId = idZuId;
                int id = iId;

                if (90 == zuId)
                {
                    baseValue = 7001;
                }
                else if (97 == zuId)
                {
                    baseValue = 14001;
                }
                else if (98 == zuId)
                {
                    baseValue = 15001;
                }

                if (99 == zuId)
                {
                    baseValue = 16001;
                }

                // The blocks start at 7001, 14001, 15001 and 16001, leaving offsets 8001-14000
                // unused. Example: 32897010 gives 1048576 + 14001 + 10 = 1062587.
                int airid = ((idZone - 296) * 32768) + baseValue + id;
                airId = airid.ToString();

                return (int)EResult.Succeed;
            }

            return (int)EResult.InputRule_GroupZuNoOutOfRange;
        }

        /// <summary>
        /// 将普通全呼dialId计算成airId.
        /// </summary>
        /// <param name="dialId">个体拨号ID.</param>
        /// <param name="airId">个体空口ID.</param>
        /// <returns>是否成功.</returns>
        private int CalcNormalAll_AirId(string dialId, ref string airId)
        {
            // Only the exact string *1987 is accepted, and it maps to one fixed air ID that does
            // not depend on the zone.
            if (0 == dialId.CompareTo("*1987"))
            {
                // CalcEmergencyAll_AirId gives *1982 this same value, so the DialIdType passed
                // back into CalcDialId decides which string comes out.
                airId = 16777215.ToString();

                return (int)EResult.Succeed;
            }

            return (int)EResult.InputRule_AllIdOutOfRange;
        }

        /// <summary>
        /// 将紧急全呼DialId计算成airId.
        /// </summary>
        /// <param name="dialId">个体拨号ID.</param>
        /// <param name="airId">个体空口ID.</param>
        /// <returns>是否成功.</returns>
        private int CalcEmergencyAll_AirId(string dialId, ref string airId)
        {
            // Length and the leading * are checked before the exact matches, so malformed input
            // gets a more specific code.
            if (5 != dialId.Length)
            {
                return (int)EResult.InputRule_IDLengthError;
            }

            if ('*' != dialId[0])
            {
                return (int)EResult.InputRule_PrefixIDError;
            }

            if (0 == dialId.CompareTo("*1952"))  // 应急(外部)进入ALL ID.
            {
                airId = 16777212.ToString();

                return (int)EResult.Succeed;
            }

            if (0 == dialId.CompareTo("*1962"))  // 取消应急(外部)进入ALL ID.
            {
                airId = 16777213.ToString();

                return (int)EResult.Succeed;
            }

            if (0 == dialId.CompareTo("*1972"))  // 应急(外部)End ALL ID.
            {
                airId = 16777214.ToString();

                return (int)EResult.Succeed;
            }

            if (0 == dialId.CompareTo("*1982"))  // 紧急通知End ALL ID.
            {
                airId = 16777215.ToString();

                return (int)EResult.Succeed;
            }

            if (0 == dialId.CompareTo("*1979"))  // 紧急通知 ALL ID.
            {
                // The emergency-notice all-call ID is derived from this radio's own zone, so a
                // blank RadioDialId returns CalcIDFailedNotRadioDialId.
                if (RadioDialId.Trim().Length == 0)
                {
                    return (int)EResult.CalcIDFailedNotRadioDialId;
                }

                string radioAirIdText = string.Empty;
                // isTrunk is passed as true, so a 6-digit dispatcher RadioDialId is accepted too;
                // a negative result is treated as failure and returned unchanged.
                int result = this.CalcAirId(RadioDialId, DialIdType.Private, true, ref radioAirIdText);
                if (0 > result)
                {
                    return result;
                }

                int aid = Convert.ToInt32(radioAirIdText);

                // Zone part in the upper bits plus 0x7fff. Example: radio 32820200 gives air 1048577;
                // 1048577 >> 15 = 32, and (32 << 15) + 32767 = 1081343.
                airId = (((aid >> 15) << 15) + 0x7fff).ToString();

                return (int)EResult.Succeed;
            }

            // Any other 5-character string starting with * returns AllIdOutOfRange.
            return (int)EResult.InputRule_AllIdOutOfRange;
        }

        /// <summary>
        /// 将两网数据dialId计算成airId.
        /// </summary>
        /// <param name="dialId">两网数据拨号ID.</param>
        /// <param name="idType">两网数据类型.</param>
        /// <param name="airId">个体空口ID.</param>
        /// <param name="isCustomizedPhoneDial">是否是自定义电话簿类型.</param>
        /// <returns>是否成功.</returns>
        private int CalcPSTNOrPABX_AirId(string dialId, DialIdType idType, ref string airId, bool isCustomizedPhoneDial)
        {
            if (isCustomizedPhoneDial)
            {
                // Customized numbers may have 1 to 20 characters and standard ones 6 to 20; the
                // 20-character cap keeps i/2 within the 12-byte buffer in the packing loops.
                if (0 >= dialId.Length || 20 < dialId.Length)
                {
                    return (int)EResult.InputRule_IDLengthError;
                }
            }
            
            if (!isCustomizedPhoneDial)
            {
                if (6 > dialId.Length || 20 < dialId.Length)
                {
                    return (int)EResult.InputRule_IDLengthError;
                }
            }

            byte[] bytesAirId = new byte[12];
            int result = (int)EResult.Succeed;
            if (DialIdType.PSTN == idType)
            {
                result = this.CalcPSTN_Bytes_AirId(out bytesAirId, dialId, isCustomizedPhoneDial);
            }
            else if (DialIdType.PABX == idType)
            {
                result = this.CalcPABX_Bytes_AirId(out bytesAirId, dialId, isCustomizedPhoneDial);
            }

            // airId is written even when the helper returned an error code: after an IsNumbers
            // failure the buffer is all zero bytes, and after a prefix error it is all 0xFF.
            airId = ByteArrayToString(bytesAirId);

            return result;
        }

        /// <summary>
        /// 将外网数据dialId计算成airId.
        /// </summary>
        /// <param name="airId">个体无线标识ID.</param>
        /// <param name="dialId">个体拨号ID.</param>
        /// <param name="isCustomizedPhoneDial">是否是自定义电话类型.</param>
        /// <returns>是否成功.</returns>
        private int CalcPSTN_Bytes_AirId(out byte[] airId, string dialId, bool isCustomizedPhoneDial)
        {
            int dialLen = dialId.Length;
            airId = new byte[12];
            // IsNumbers is checked before the 0xFF fill, so this early return hands back a zeroed
            // buffer.
            if (!IsNumbers(dialId))
            {
                return (int)EResult.InputRule_DialIdTypeNotMatchIdType;
            }

            // Unused nibbles must read as 0xF, because CalcPSTNorPABX_DialId stops at the first
            // byte whose low nibble is 0xF.
            for (int i = 0; i < airId.Count(); i++)
            {
                airId[i] = (byte)0xFF;
            }

            // Standard PSTN numbers need the prefix 01 or 03-07; customized ones skip this check.
            if (!isCustomizedPhoneDial && (!dialId.StartsWith("01")) && (!dialId.StartsWith("03")) && (!dialId.StartsWith("04")) && (!dialId.StartsWith("05")) && (!dialId.StartsWith("06")) && (!dialId.StartsWith("07")))
            {
                return (int)EResult.CalcID_PSTNNumbersFormatError;
            }

            // Each byte holds two digits: even positions go into the low nibble and odd positions
            // into the high nibble, ANDed into the 0xFF fill. Example: 010000 packs to 10 00 00
            // followed by nine 0xFF bytes, and 12345 packs to 21 43 F5, where the odd length
            // leaves F in the last high nibble.
            for (int i = 0; i < dialLen; i++)
            {
                // Each character is converted on its own, so each nibble receives a single digit
                // value.
                byte idNum = Convert.ToByte(dialId.Substring(i, 1));
                if ((i % 2) == 0)
                {
                    // ORing with 0xF0 makes the AND leave the high nibble unchanged.
                    idNum = (byte)(idNum | 0xF0);
                    airId[i / 2] = (byte)(airId[i / 2] & idNum);
                }
                else
                {
                    // Multiplying by 0x10 moves the digit into the high nibble, and ORing with
                    // 0x0F keeps the low nibble already written.
                    idNum = (byte)(idNum * 0x10);
                    idNum = (byte)(idNum | 0x0F);
                    airId[i / 2] = (byte)(airId[i / 2] & idNum);
                }
            }

            return (int)EResult.Succeed;
        }

        /// <summary>
        /// 将内网数据dialId计算成airId.
        /// </summary>
        /// <param name="dialId">个体拨号ID.</param>
        /// <param name="airId">个体无线标识ID.</param>
        /// <param name="isCustomizedPhoneDial">是否是自定义电话类型.</param>
        /// <returns>是否成功.</returns>
        private int CalcPABX_Bytes_AirId(out byte[] airId, string dialId, bool isCustomizedPhoneDial)
        {
            // Uses the same packing as CalcPSTN_Bytes_AirId; only the prefix rule differs.
            int dialLen = dialId.Length;
            airId = new byte[12];
            if (!IsNumbers(dialId))
            {
                return (int)EResult.InputRule_DialIdTypeNotMatchIdType;
            }

            for (int i = 0; i < airId.Count(); i++)
            {
                airId[i] = (byte)0xFF;
            }

            // Standard PABX numbers must start with 02.
            if (!isCustomizedPhoneDial && (!dialId.StartsWith("02")))
            {
                return (int)EResult.CalcID_PABXNumbersFormatError;
            }

            for (int i = 0; i < dialLen; i++)
            {
                byte idNum = Convert.ToByte(dialId.Substring(i, 1));

                if (0 == i % 2)
                {
                    idNum = (byte)(idNum | 0xF0);
                    airId[i / 2] = (byte)(airId[i / 2] & idNum);
                }
                else
                {
                    idNum = (byte)(idNum * 0x10);
                    idNum = (byte)(idNum | 0x0F);
                    airId[i / 2] = (byte)(airId[i / 2] & idNum);
                }
            }

            return (int)EResult.Succeed;
        }

        /// <summary>
        /// 拨号ID计算.
        /// </summary>
        /// <param name="airId">无线标识ID.</param>
        /// <param name="idType">ID类型.</param>
        /// <param name="isTrunk">是否是调度台.</param>
        /// <param name="dialId">出参：电台用户用于A网发起呼叫的拨号ID.</param>
        /// <returns>是否成功.</returns>
        public override int CalcDialId(string airId, DialIdType idType, bool isTrunk, ref string dialId)
        {
            // Alter decodes as Private; for PSTN/PABX the air ID string is first turned back into
            // bytes with AirIdToByte.
            if (DialIdType.Private == idType || DialIdType.Alter == idType)
            {
                return CalcPrivate_DialId(airId, isTrunk, ref dialId);
            }
            else if (DialIdType.Group == idType)
            {
                return CalcGroup_DialId(airId, ref dialId);
            }
            else if (DialIdType.NormalAll == idType)
            {
                return CalcNormalAll_DialId(airId, ref dialId);
            }
            else if (DialIdType.EmergencyAll == idType)
            {
                return CalcEmergencyAll_DialId(airId, ref dialId);
            }
            else if (DialIdType.PSTN == idType || DialIdType.PABX == idType)
            {
                byte[] bytesAirId = this.AirIdToByte(airId);

                return this.CalcPSTNorPABX_DialId(bytesAirId, ref dialId);
            }

            return (int)EResult.InvalidIDType;
        }

        /// <summary>
        /// 计算个人dialId.
        /// </summary>
        /// <param name="airId">个体空口ID.</param>
        /// <param name="isTrunk">是否调度台.</param>
        /// <param name="dialId">个体拨号ID.</param>
        /// <returns>是否成功.</returns>
        private int CalcPrivate_DialId(string airId, bool isTrunk, ref string dialId)
        {
            // (i >> 15) - 32 + 328 reverses the (SSS-296)*32768 step, and the low 15 bits are the
            // offset. Example: for 1049327, 1049327 >> 15 = 32 gives zone 328, and 1049327 &
            // 0x7fff = 751.
            int i = Convert.ToInt32(airId);
            int id_zone = (i >> 15) - 32 + 328;
            int id_i = i & 0x7fff;

            // Offsets from 32481 upward are dispatcher IDs and are checked before the private
            // range; without isTrunk they are rejected.
            if (32481 <= id_i)   // 调度台.
            {
                if (isTrunk)
                {
                    return CalcDispatcher_DialId(airId, ref dialId);
                }
                else
                {
                    return (int)EResult.InputRule_AirIdOutOfRange;
                }
            }

            if (328 > id_zone || 806 < id_zone)
            {
                return (int)EResult.InputRule_ZoneNoOutOfRange;
            }

            // Offset 0 and offsets 32201-32480 belong to no private number.
            if (0 == id_i || 32200 < id_i)
            {
                return (int)EResult.InputRule_AirIdOutOfRange;
            }

            int id_zuid = 0;
            int id_id = 0;

            // Offsets 1-15400 come from DD 20-41 with 700 slots each, and the rest from DD 42-89
            // with 350 slots each. Tracing 751: 750 / 700 + 20 = 21 and 750 % 700 + 200 = 250,
            // giving 32821250.
            if (15400 >= id_i)  // 集群个体.
            {
                id_zuid = ((id_i - 1) / 700) + 20;
                id_id = ((id_i - 1) % 700) + 200;
            }
            else
            {
                id_zuid = ((id_i - 15401) / 350) + 42;
                id_id = ((id_i - 15401) % 350) + 200;
            }

            // No padding is needed because zone, DD and XXX are always 3, 2 and 3 digits within
            // these ranges.
            dialId = id_zone.ToString() + id_zuid.ToString() + id_id.ToString();

            return (int)EResult.Succeed;
        }

        /// <summary>
        /// 计算调度台dialId.
        /// </summary>
        /// <param name="airId">无线标识ID.</param>
        /// <param name="dialId">出参：调度台ID.</param>
        /// <returns>是否成功.</returns>
        private int CalcDispatcher_DialId(string airId, ref string dialId)
        {
            int i = Convert.ToInt32(airId);
            int id_zone = (i >> 15) - 32 + 328;
            int id_i = i & 0x7fff;

            if (328 > id_zone || 806 < id_zone)
            {
                return (int)EResult.InputRule_ZoneNoOutOfRange;
            }

            // Only offsets 32481-32490 map to dispatchers 100-109; for example, 32490 gives 109.
            if (32481 > id_i || 32490 < id_i)
            {
                return (int)EResult.InputRule_AirIdOutOfRange;
            }

            int id_id = id_i - 32481 + 100;

            dialId = id_zone.ToString() + id_id.ToString();

            return (int)EResult.Succeed;
        }

        /// <summary>
        /// 计算组dialId.
        /// </summary>
        /// <param name="airId">个体空口ID.</param>
        /// <param name="dialId">个体拨号ID.</param>
        /// <returns>是否成功.</returns>
        private int CalcGroup_DialId(string airId, ref string dialId)
        {
            int i = Convert.ToInt32(airId);
            int id_zone = (i >> 15) - 32 + 328;
            int id_i = i & 0x7fff;

            if (328 > id_zone || 806 < id_zone)
            {
                return (int)EResult.InputRule_ZoneNoOutOfRange;
            }

            // Offset 0, the gap 8001-14000 and anything above 17000 match no group.
            if (0 == id_i || (8001 <= id_i && 14000 >= id_i) || 17000 < id_i)
            {
                return (int)EResult.InputRule_AirIdOutOfRange;
            }

            if (1 <= id_i && 7000 >= id_i)  // 集群组.
            {
                // Example: offset 106 gives 105 / 100 + 20 = 21 and 105 % 100 + 900 = 905, so the
                // result is SSS21905.
                int id_zuid = ((id_i - 1) / 100) + 20;
                int id_id = ((id_i - 1) % 100) + 900;

                dialId = id_zone.ToString() + id_zuid.ToString() + id_id.ToString();
            }
            else                           // 临时组.
            {
                int id_id = 0;
                if (7001 <= id_i && 8000 >= id_i)
                {
                    id_id = id_i - 7001;
                    // d3 keeps three digits, so offset 7006 becomes 005 and the result stays 8
                    // characters long.
                    dialId = id_zone.ToString() + "90" + id_id.ToString("d3");
                }
                else if (14001 <= id_i && 15000 >= id_i)
                {
                    id_id = id_i - 14001;
                    dialId = id_zone.ToString() + "97" + id_id.ToString("d3");
                }
                else if (15001 <= id_i && 16000 >= id_i)
                {
                    id_id = id_i - 15001;
                    dialId = id_zone.ToString() + "98" + id_id.ToString("d3");
                }
                else if (16001 <= id_i && 17000 >= id_i)
                {
                    id_id = id_i - 16001;
                    dialId = id_zone.ToString() + "99" + id_id.ToString("d3");
                }
            }

            return (int)EResult.Succeed;
        }

        /// <summary>
        /// 计算普通ALLdialId.
        /// </summary>
        /// <param name="airId">个体空口ID.</param>
        /// <param name="dialId">个体拨号ID.</param>
        /// <returns>是否成功.</returns>
        private int CalcNormalAll_DialId(string airId, ref string dialId)
        {
            int i = Convert.ToInt32(airId);
            // Only the single fixed value is accepted.
            if (16777215 != i)
            {
                return (int)EResult.InputRule_AllIdOutOfRange;
            }

            dialId = "*1987";

            return (int)EResult.Succeed;
        }

        /// <summary>
        /// 计算紧急呼叫ALLdialId.
        /// </summary>
        /// <param name="airId">个体空口ID.</param>
        /// <param name="dialId">个体拨号ID.</param>
        /// <returns>是否成功.</returns>
        private int CalcEmergencyAll_DialId(string airId, ref string dialId)
        {
            int i = Convert.ToInt32(airId);
            // The fixed values are tested before the mask, which matters because 16777215 also has
            // all of its low 15 bits set; in this method it yields *1982, not *1979.
            if (16777212 != i && 16777213 != i && 16777214 != i && 16777215 != i && 0x7fff != (i & 0x7fff))
            {
                return (int)EResult.InputRule_AllIdOutOfRange;
            }

            if (16777212 == i)
            {
                dialId = "*1952";
            }
            else if (16777213 == i)
            {
                dialId = "*1962";
            }
            else if (16777214 == i)
            {
                dialId = "*1972";
            }
            else if (16777215 == i)
            {
                dialId = "*1982";
            }
            else if (0x7fff == (i & 0x7fff))
            {
                // Any other value whose low 15 bits are all ones maps to *1979, but only if its
                // zone bits match this radio's zone.
                if (RadioDialId.Trim().Length == 0)
                {
                    return (int)EResult.CalcIDFailedNotRadioDialId;
                }

                string radioAirIdText = string.Empty;
                int result = this.CalcAirId(RadioDialId, DialIdType.Private, true, ref radioAirIdText);

                if (0 > result)
                {
                    return result;
                }

                int radioAirId = Convert.ToInt32(radioAirIdText);

                // Comparing i >> 15 checks the zone part that CalcEmergencyAll_AirId produced; for
                // example, with radio 32820200, the value 1081343 matches and yields *1979.
                if ((radioAirId >> 15) != (i >> 15))
                {
                    return (int)EResult.InputRule_AllIdOutOfRange;
                }

                dialId = "*1979";
            }

            return (int)EResult.Succeed;
        }

        /// <summary>
        /// 计算外网数据dialId.
        /// </summary>
        /// <param name="airId">空口ID字节流.</param>
        /// <param name="dialId">无线拨号ID.</param>
        /// <returns>是否成功.</returns>
        private int CalcPSTNorPABX_DialId(byte[] airId, ref string dialId)
        {
            // The output starts empty, and a null buffer or one shorter than 2 bytes is rejected.
            dialId = string.Empty;
            if (null == airId || airId.Length < 2)
            {
                return (int)EResult.CalcID_PSTNorPABX_AirIdLenError;
            }

            // Each byte holds the earlier digit in its low nibble and the later digit in its high
            // nibble, mirroring the packing loop; a low nibble of F ends the number.
            for (int i = 0; i < airId.Length; i++)
            {
                byte highIdNum = 0;
                highIdNum = airId[i];
                highIdNum = (byte)(highIdNum & 0x0F);
                if (0x0F == highIdNum)
                {
                    break;
                }

                // lowIdNum is the byte's high nibble (the later digit) and idNum is the low nibble
                // shifted up, so idNum | lowIdNum prints both digits in dial order through x2.
                byte lowIdNum = (byte)(airId[i] >> 4);
                byte idNum = (byte)(airId[i] << 4);

                if (0xFF == idNum)
                {
                    break;
                }

                // 如果lowIdNum 相对应16进制的1111，则表示为空，只取高4位。
                if (15 == lowIdNum)
                {
                    // A high nibble of F marks an odd length: X2 prints the digit followed by 0,
                    // and the trailing 0 is then removed, so byte F5 appends 5.
                    dialId = dialId + idNum.ToString("X2");
                    dialId = dialId.Remove(dialId.Length - 1);
                }
                else
                {
                    idNum = (byte)(idNum | lowIdNum);
                    // Example: bytes 10 00 00 FF decode to 01, 00 and 00, then stop at the fourth
                    // byte, giving 010000.
                    dialId = dialId + idNum.ToString("x2");
                }
            }

            return (int)EResult.Succeed;
        }

        /// <summary>
        /// 获得当前空口Id的下一个空口Id.
        /// </summary>
        /// <param name="airId">空口ID.</param>
        /// <param name="idType">ID类型.</param>
        /// <param name="data">两网类型时传入bool，表示是否是自定义电话类型.</param>
        /// <returns>下一个空口ID.</returns>
        public override string GetNextAirId(string airId, DialIdType idType, object data = null)
        {
            if (DialIdType.NormalAll == idType)
            {
                return string.Empty;
            }

            // Only Private, Group, PSTN and PABX are stepped; NormalAll, EmergencyAll, Alter and
            // other types give an empty string.
            if (DialIdType.Private != idType && DialIdType.Group != idType && DialIdType.PSTN != idType && DialIdType.PABX != idType)
            {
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
                    // data counts as the customized-phone flag only when it is a boxed bool;
                    // anything else counts as false.
                    if (null == data || !(data is bool))
                    {
                        nextAirId = GetNextPSTNorPABX_AirId(airId, idType, false);
                    }
                    else
                    {
                        bool isCustomizedPhoneDial = (bool)data;
                        nextAirId = GetNextPSTNorPABX_AirId(airId, idType, isCustomizedPhoneDial); 
                    }

                    break;
            }

            return nextAirId;
        }

        /// <summary>
        /// 获得个体下一个.
        /// </summary>
        /// <param name="airId">无线标识ID.</param>
        /// <returns>下一个airId.</returns>
        private string GetNextPrivate_AirId(string airId)
        {
            // The zone is (i >> 15) + 296; a zone outside 328-806 restarts at 328 and keeps the
            // offset.
            int i = Convert.ToInt32(airId);
            int idZone = (i >> 15) + 296;
            int idi = i & 0x7fff;
            if (328 > idZone || 806 < idZone)
            {
                idZone = 328;
            }

            int newIdi = -1;
            // The offset walks the private offsets 1-32200, jumps to the dispatcher offsets
            // 32481-32490, then moves to offset 1 of the next zone, wrapping 806 to 328. Example:
            // offset 32200 in zone 328 is followed by 1081057, the first dispatcher.
            if (idi < 1)
            {
                newIdi = 1;
            }
            else if (idi < 32200)
            {
                newIdi = idi + 1;
            }
            else if (idi < 32481)
            {
                newIdi = 32481;
            }
            else if (idi < (32481 + 9))
            {
                newIdi = idi + 1;
            }
            else
            {
                newIdi = 1;
                idZone++;
                if (806 < idZone)
                {
                    idZone = 328;
                }
            }

            // (idZone - 296) << 15 equals the * 32768 that CalcPrivate_AirId uses.
            return (((idZone - 296) << 15) + newIdi).ToString();
        }

        /// <summary>
        /// 获得组下一个.
        /// </summary>
        /// <param name="airId">无线标识ID.</param>
        /// <returns>下一个airId.</returns>
        private string GetNextGroup_AirId(string airId)
        {
            int i = Convert.ToInt32(airId);
            int idZone = (i >> 15) + 296;
            int idi = i & 0x7fff;
            if (328 > idZone || 806 < idZone)
            {
                idZone = 328;
            }

            int newIdi = -1;
            // Group offsets run 1-8000, skip to 14001, run up to 17000 and then continue at offset
            // 1 of the next zone; for example, offset 8000 is followed by 14001.
            if (idi < 1)
            {
                newIdi = 1;
            }
            else if (idi < 8000)
            {
                newIdi = idi + 1;
            }
            else if (idi < 14001)
            {
                newIdi = 14001;
            }
            else if (idi < (14001 + 2999))
            {
                newIdi = idi + 1;
            }
            else
            {
                newIdi = 1;
                idZone++;
                if (806 < idZone)
                {
                    idZone = 328;
                }
            }

            return (((idZone - 296) << 15) + newIdi).ToString();
        }

        /// <summary>
        /// 获得两网下一个.
        /// </summary>
        /// <param name="airId">无线标识ID.</param>
        /// <param name="idType">ID类型.</param>
        /// <param name="isCustomizedPhoneDial">是否是自定义电话类型.</param>
        /// <returns>下一个airId.</returns>
        private string GetNextPSTNorPABX_AirId(string airId, DialIdType idType, bool isCustomizedPhoneDial)
        {
            string dialId = string.Empty;

            byte[] baAirId = this.AirIdToByte(airId);
            // An all-0xFF buffer holds no digits, so there is nothing to step from.
            if (!baAirId.Any(x => x != (byte)0xFF))
            {
                return string.Empty;
            }

            // Stepping works on the decoded dial string, and a decode result other than 0 gives an
            // empty string.
            if (0 != this.CalcPSTNorPABX_DialId(baAirId, ref dialId))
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
        /// 获得两网电话簿中自定义类型电话下一个airId.
        /// </summary>
        /// <param name="dialId">拨号ID.</param>
        /// <param name="idType">ID类型.</param>
        /// <returns>下一个airId.</returns>
        private string GetCustomizedPhoneDial_NextAirId(string dialId, DialIdType idType)
        {
            string airId = string.Empty;
            // An empty or over-long decoded number restarts the search at 0, trying 0, 1, 2 and so
            // on until CalcPSTNOrPABX_AirId returns 0.
            if (0 == dialId.Length || 20 < dialId.Length)
            {
                int i = 0;

                while (0 != this.CalcPSTNOrPABX_AirId(i.ToString(), idType, ref airId, true))
                {
                    i = i + 1;
                }
            }
            else
            {
                // The number is stepped as a decimal so 20 digits fit, and past twenty nines it
                // wraps to 0. PadLeft restores leading zeros, so 0099 becomes 0100, but it never
                // shortens, so 99 becomes 100.
                decimal idValue = decimal.Parse(dialId) + decimal.One;
                if (idValue > decimal.Parse("99999999999999999999"))
                {
                    idValue = 0;
                }

                this.CalcPSTNOrPABX_AirId(idValue.ToString().PadLeft(dialId.Length, '0'), idType, ref airId, true);
            }

            return airId;
        }

        /// <summary>
        /// 获得两网电话簿中非自定义类型电话下一个airId.
        /// </summary>
        /// <param name="dialId">拨号ID.</param>
        /// <param name="idType">ID类型.</param>
        /// <returns>下一个airId.</returns>
        private string GetNoCustomizedPhoneDial_NextAirId(string dialId, DialIdType idType)
        {
            string airId = string.Empty;
            if (DialIdType.PSTN != idType && DialIdType.PABX != idType)
            {
                return airId;
            }

            // A decoded number outside 6-20 digits restarts at prefix 01 for PSTN or 02 for PABX
            // plus a 4-digit counter, trying 010000, 010001 and so on until one converts.
            if (6 > dialId.Length || 20 < dialId.Length)
            {
                int stixNum = 0;
                int stixValue = 0;
                if (DialIdType.PSTN == idType)
                {
                    stixNum = 1;
                }
                else if (DialIdType.PABX == idType)
                {
                    stixNum = 2;
                }

                while (0 != this.CalcPSTNOrPABX_AirId(stixNum.ToString().PadLeft(2, '0') + stixValue.ToString().PadLeft(4, '0'), idType, ref airId, false))
                {
                    stixValue++;
                }
            }
            else
            {
                decimal min = 0;
                decimal max = decimal.Parse("999999999999999999");
                int stix = 0;
                decimal stixValue = 0;

                if (2 >= dialId.Length)
                {
                    stix = int.Parse(dialId.Substring(0, dialId.Length));
                }
                else
                {
                    // The first two digits are the prefix, and the remaining digits are the value
                    // to increment.
                    stix = int.Parse(dialId.Substring(0, 2));
                    stixValue = decimal.Parse(dialId.Substring(2, dialId.Length - 2));
                }

                // Prefixes not accepted for the type are replaced: PSTN keeps 1 or 3-7 and
                // otherwise uses 1, and PABX always uses 2.
                if (DialIdType.PSTN == idType && 1 != stix)
                {
                    if (3 > stix || 7 < stix)
                    {
                        stix = 1;
                    }
                }

                if (DialIdType.PABX == idType && 2 != stix)
                {
                    stix = 2;
                }

                string dialIdValue = string.Empty;
                if (stixValue < min)
                {
                    dialIdValue = min.ToString();
                }
                else if (stixValue < max)
                {
                    // Below eighteen nines the remainder is simply incremented, so 010000 becomes
                    // 010001 after padding.
                    dialIdValue = (stixValue + 1).ToString();
                }
                else if (DialIdType.PSTN == idType)
                {
                    // At the maximum the remainder string stays empty and pads to zeros. PSTN also
                    // advances the prefix from 1 to 3, from 3-6 by one and from 7 back to 1, while
                    // PABX keeps 2; for example, 07 followed by eighteen nines becomes 01 followed
                    // by eighteen zeros.
                    if (1 > stix)
                    {
                        stix = 1;
                    }
                    else if (3 > stix)
                    {
                        stix = 3;
                    }
                    else if (7 > stix)
                    {
                        stix++;
                    }
                    else
                    {
                        stix = 1;
                    }
                }

                // The remainder is padded to its original length, and to at least 4 digits, the
                // shortest standard form.
                dialIdValue = stix.ToString().PadLeft(2, '0') + dialIdValue.PadLeft(Math.Max(4, dialId.Length - 2), '0');
                // The result is converted as a non-customized number, so it must pass the packers'
                // prefix and length checks.
                this.CalcPSTNOrPABX_AirId(dialIdValue, idType, ref airId, false);
            }

            return airId;
        }

        /// <summary>
        /// 优先全呼.
        /// </summary>
        /// <param name="dialId">拨号ID.</param>
        /// <returns>airId.</returns>
        private int CalcPriorityAll_AirId(string dialId)
        {
            return (int)EResult.InvalidIDType;
        }

        /// <summary>
        /// 优先全呼.
        /// </summary>
        /// <param name="airId">空口ID.</param>
        /// <param name="dialId">拨号ID.</param>
        /// <returns>dialId.</returns>
        private int CalcPriorityAll_DialId(string airId, ref string dialId)
        {
            return (int)EResult.InvalidIDType;
        }
    }
}
