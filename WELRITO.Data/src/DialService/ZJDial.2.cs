/*
 * Converts dial numbers to air IDs and back for each supported number kind, and finds the air ID
 * that follows a given one. CalcAirId and CalcDialId pass each kind to a private encode or decode
 * method. Private and group numbers become an integer with the area minus 296 above a 15-bit unit
 * field. The NormalAll number maps to one fixed value, and PSTN and PABX digits are packed two per
 * byte into 12 bytes. GetNextAirId decodes, advances with wrap-around and re-encodes, so each
 * encoder and decoder must stay exact inverses. Calc methods return 0 or a negative error code.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace WELRITO.Data.DialService
{
    /// <summary>
    /// 浙江
    /// </summary>
    public class ZJDial : DialBase
    {
        /// <summary>
        /// Gives the lowest dial number accepted for each kind. ruleType and isTrunk are not read,
        /// and any kind not listed gets an empty string.
        /// </summary>
        public override string GetMinDialId(DialRuleType ruleType, DialIdType dialIdType, bool isTrunk)
        {
            string dialId = string.Empty;

            switch (dialIdType)
            {
                case DialIdType.Private:
                case DialIdType.Alter:
                    // Area 328 with unit 00001, the lowest area and unit that CalcPrivate_AirId
                    // accepts.
                    dialId = "32800001";
                    break;
                case DialIdType.Group:
                    // Area 328, group type 90, group number 000: the first value of the lowest
                    // group block.
                    dialId = "32890000";
                    break;
                case DialIdType.NormalAll:
                    // Only one NormalAll number exists, so it is both the minimum and the maximum.
                    dialId = "*1987";
                    break;
                case DialIdType.PSTN:
                    // 010000 and 020000 are the shortest ordinary PSTN and PABX numbers: six
                    // digits with the 01 or 02 prefix the encoders demand.
                    dialId = "010000";
                    break;
                case DialIdType.PABX:
                    dialId = "020000";
                    break;
            }
            return dialId;
        }

        /// <summary>
        /// Upper-bound counterpart of GetMinDialId; ruleType is not read.
        /// </summary>
        public override string GetMaxDialId(DialRuleType ruleType, DialIdType dialIdType)
        {
            string dialId = string.Empty;

            switch (dialIdType)
            {
                case DialIdType.Private:
                case DialIdType.Alter:
                    // Area 806 and unit 32767, the top limits checked in CalcPrivate_AirId.
                    dialId = "80632767";
                    break;
                case DialIdType.Group:
                    // Area 806, type 99, number 999: the last value of the highest group block.
                    dialId = "80699999";
                    break;
                case DialIdType.NormalAll:
                    dialId = "*1987";
                    break;
                case DialIdType.PSTN:
                    // Twenty digits, the encoder's length cap; 07 is the highest PSTN prefix
                    // accepted and 02 the only ordinary PABX prefix.
                    dialId = "07999999999999999999";
                    break;
                case DialIdType.PABX:
                    dialId = "02999999999999999999";
                    break;
            }

            return dialId;
        }

        /// <summary>
        /// CalcAirId
        /// </summary>
        /// <param name="dialId">调度电话/网内电话</param>
        /// <param name="idType">号码类型</param>
        /// <param name="isTrunk">是否是中继</param>
        /// <param name="airId">计算结果/空口电话/网用户ID</param>
        /// <param name="isCustomizedPhoneDial">是否为定制号</param>
        /// <returns>错误类型/0If Success[int]</returns>
        public override int CalcAirId(string dialId, DialIdType idType, bool isTrunk, ref string airId, bool isCustomizedPhoneDial = false)
        {
            // Surrounding whitespace is removed before any length check; a null dialId throws
            // here.
            dialId = dialId.Trim();
            dialId = dialId.Trim();

            // Private and Alter share one encoding; any kind not handled below returns -7.
            if (DialIdType.Private == idType || DialIdType.Alter == idType)
            {
                return CalcPrivate_AirId(dialId, ref airId);
            }
            if (DialIdType.Group == idType)
            {
                return CalcGroup_AirId(dialId, ref airId);
            }
            if (DialIdType.NormalAll == idType)
            {
                return CalcNormalAll_AirId(dialId, ref airId);
            }
            if (DialIdType.PSTN == idType || DialIdType.PABX == idType)
            {
                return CalcPSTNOrPABX_AirId(dialId, idType, ref airId, isCustomizedPhoneDial);
            }
            return -7;
        }

        /// <summary>
        /// CalPrivate_AirId 个呼号码转换
        /// </summary>
        /// <param name="dialId"></param>
        /// <param name="airId"></param>
        /// <returns></returns>
        private int CalcPrivate_AirId(string dialId, ref string airId)
        {
            // Exactly eight characters: three area digits, then five unit digits. int.Parse throws
            // on non-digit text instead of returning an error code.
            if (8 != dialId.Length)
            {
                return -1;
            }
            int iArea = int.Parse(dialId.Substring(0, 3));
            int iUnit = int.Parse(dialId.Substring(3, 5));
            // Area must be 328..806 (-2) and unit 1..32767 (-4), so the unit always fits the
            // 15-bit field below.
            if (328 > iArea || 806 < iArea)
            {
                return -2;
            }
            if (iUnit < 1 || iUnit > 32767)
            {
                return -4;
            }

            // 0x100000 equals 32 << 15, so this is (area - 296) << 15 plus unit, the layout
            // CalcPrivate_DialId decodes. Example: 32800001 gives 0 + 1048576 + 1 = 1048577, and
            // 80632767 gives 15663104 + 1048576 + 32767 = 16744447.
            int iTempAirId = ((iArea - 328) << 15) + 0x100000 + iUnit;
            airId = iTempAirId.ToString();

            return 0;
        }

        /// <SUMMARY>
        /// CalcGroup_AirId 群组号码转换
        /// </SUMMARY>
        /// <PARAM name="dialId"></PARAM>
        /// <PARAM name="airId"></PARAM>
        /// <returns></returns>
        private int CalcGroup_AirId(string dialId, ref string airId)
        {
            // Eight characters split 3/2/3: area, two-digit group type, three-digit group number.
            if (8 != dialId.Length)
            {
                return -1;
            }
            int iArea = int.Parse(dialId.Substring(0, 3));
            int iGType = int.Parse(dialId.Substring(3, 2));
            int iUnit = int.Parse(dialId.Substring(5, 3));
            // The area check runs first, so a bad area reports -2 even if the type is also bad;
            // types other than 90, 95, 97, 98 and 99 give -5.
            if (328 > iArea || 806 < iArea)
            {
                return -2;
            }
            if (90 == iGType || 95 == iGType || 97 == iGType || 98 == iGType || 99 == iGType)
            {
                if (0 > iUnit || 999 < iUnit)
                {
                    return -6;
                }

                // Each type owns a block of 1000 unit values from iBeginUnit: 90 uses 7001-8000,
                // 95 uses 12001-13000, and 97, 98 and 99 use 14001-17000 back to back.
                // CalcGroup_DialId and GetNextGroup_AirId rely on exactly these blocks.
                int iBeginUnit = 0;
                int iGroupType = iGType;
                int iGroupID = iUnit;
                switch (iGroupType)
                {
                    case 90:
                        iBeginUnit = 7001;
                        break;
                    case 95:
                        iBeginUnit = 12001;
                        break;
                    case 97:
                        iBeginUnit = 14001;
                        break;
                    case 98:
                        iBeginUnit = 15001;
                        break;
                    case 99:
                        iBeginUnit = 16001;
                        break;
                }

                // Same area layout as private numbers. Example: 32890000 gives (32 << 15) + 7001 +
                // 0 = 1048576 + 7001 = 1055577.
                int iTempAirId = ((iArea - 296) << 15) + iBeginUnit + iGroupID;
                airId = iTempAirId.ToString();

                return 0;
            }
            else
            {
                return -5;
            }
        }

        /// <summary>
        /// CalcNormalAll_AirId 广播组号码转换
        /// </summary>
        /// <param name="dialId"></param>
        /// <param name="airId"></param>
        /// <returns></returns>
        private int CalcNormalAll_AirId(string dialId, ref string airId)
        {
            // Only the exact text *1987 is accepted; its air ID is 0x0FFFFFF written as the
            // decimal 16777215, and anything else returns -10.
            if (dialId.CompareTo("*1987") == 0)
            {
                airId = (0x0FFFFFF).ToString();
                return 0;
            }
            return -10;
        }
        /// <summary>
        /// 将提供的号码转换为二进制表示的空口电话
        /// 定制模式：不校验号码类型
        /// </summary>
        /// <param name="dialId"></param>
        /// <param name="idType"></param>
        /// <param name="airId"></param>
        /// <param name="isCustomizedPhoneDial"></param>
        /// <returns></returns>
        private int CalcPSTNOrPABX_AirId(string dialId, DialIdType idType, ref string airId, bool isCustomizedPhoneDial)
        {
            // Customized numbers may have 1 to 20 digits and skip the prefix check; ordinary ones
            // need 6 to 20. Both fail with -1 and leave airId unchanged.
            if (true == isCustomizedPhoneDial)
            {
                if (dialId.Length <= 0 || dialId.Length > 20)
                {
                    return -1;
                }

            }

            if (false == isCustomizedPhoneDial)
            {
                if (dialId.Length < 6 || dialId.Length > 20)
                {
                    return -1;
                }
            }

            // Twenty digits fill ten bytes at two digits per byte, so the last bytes of this
            // 12-byte buffer keep their 0xFF filler.
            byte[] arrAirId = new byte[12];
            int tempResult = 0;
            if (DialIdType.PSTN == idType)
            {
                tempResult = CalcPSTN_Bytes_AirId(out arrAirId, dialId, isCustomizedPhoneDial);
            }
            else if (DialIdType.PABX == idType)
            {
                tempResult = CalcPABX_Bytes_AirId(out arrAirId, dialId, isCustomizedPhoneDial);
            }

            // airId is assigned from the array even when the helper returned an error code such as
            // -13 or -14, so callers must check the result before using it.
            airId = ByteArrayToString(arrAirId);
            return tempResult;
        }
        /// <summary>
        /// CalcPSTN_Bytes_AirId
        /// </summary>
        /// <param name="airId"></param>
        /// <param name="dialId"></param>
        /// <param name="isCustomizedPhoneDial"></param>
        /// <returns></returns>
        private int CalcPSTN_Bytes_AirId(out byte[] airId, string dialId, bool isCustomizedPhoneDial)
        {
            int iLen = dialId.Length;
            airId = new byte[12];
            // Every nibble starts as 0xF, which CalcPSTNorPABX_DialId reads as the end of the
            // number.
            for (int i = 0; i < airId.Count(); ++i)
            {
                airId[i] = 0xFF;
            }

            // Accepted PSTN prefixes are 01 and 03 to 07, while 02 is left to PABX; the filler is
            // already written when -13 is returned.
            if (false == isCustomizedPhoneDial) /* 不定制时检查号码类型 */
            {
                if (!dialId.StartsWith("01") &&
                    !dialId.StartsWith("03") &&
                    !dialId.StartsWith("04") &&
                    !dialId.StartsWith("05") &&
                    !dialId.StartsWith("06") &&
                    !dialId.StartsWith("07"))
                {
                    return -13;
                }
            }

            // Digits are packed two per byte with the earlier digit in the low nibble. ANDing with
            // digit|0xF0 sets only the low nibble, and digit*16|0x0F sets only the high one.
            // Example: 010000 packs to 0x10 0x00 0x00 followed by nine 0xFF bytes, and an odd
            // fifth digit 5 leaves a byte 0xF5. A non-digit character makes Convert.ToByte throw.
            for (int i = 0; i < iLen; ++i)
            {
                string strTemp = dialId.Substring(i, 1);
                byte bDial = System.Convert.ToByte(strTemp);
                if (i % 2 == 0)
                {
                    bDial |= 0xF0;
                    airId[i / 2] &= bDial;
                }
                else
                {
                    bDial = (byte)(bDial * 16);
                    bDial |= 0x0F;
                    airId[i / 2] &= bDial;
                }
            }

            return 0;
        }
        /// <summary>
        /// CalcPABX_Bytes_AirId
        /// </summary>
        /// <param name="airId"></param>
        /// <param name="dialId"></param>
        /// <param name="isCustomizedPhoneDial"></param>
        /// <returns></returns>
        private int CalcPABX_Bytes_AirId(out byte[] airId, string dialId, bool isCustomizedPhoneDial)
        {
            int iLen = dialId.Length;
            airId = new byte[12];
            // The digit check comes before the 0xFF fill, so on -22 the array stays all zero.
            if (false == IsNumbers(dialId))
            {
                return -22; // 号码错误
            }
            for (int i = 0; i < airId.Count(); ++i)
            {
                airId[i] = 0xFF;
            }

            if (false == isCustomizedPhoneDial) /* 不定制时检查号码类型 */
            {
                // Ordinary PABX numbers must start with 02, otherwise -14.
                if (!dialId.StartsWith("02"))
                {
                    return -14;
                }
            }
            // Same nibble packing as CalcPSTN_Bytes_AirId.
            for (int i = 0; i < iLen; ++i)
            {
                string strTemp = dialId.Substring(i, 1);
                byte bDial = System.Convert.ToByte(strTemp);
                if (i % 2 == 0)
                {
                    bDial |= 0xF0;
                    airId[i / 2] &= bDial;
                }
                else
                {
                    bDial = (byte)(bDial * 16);
                    bDial |= 0x0F;
                    airId[i / 2] &= bDial;
                }
            }

            return 0;
        }

        /// <summary>
        /// CalcDialId 号码转换
        /// </summary>
        /// <param name="airId"></param>
        /// <param name="idType"></param>
        /// <param name="isTrunk"></param>
        /// <param name="dialId"></param>
        /// <returns></returns>
        public override int CalcDialId(string airId, DialIdType idType, bool isTrunk, ref string dialId)
        {
            // Inverse of CalcAirId; isTrunk is not read. PSTN and PABX air IDs are turned into
            // bytes by AirIdToByte first, and the decoder treats both kinds alike.
            if ((DialIdType.Private == idType) || (DialIdType.Alter == idType))
            {
                return CalcPrivate_DialId(airId, ref dialId);
            }
            if (DialIdType.Group == idType)
            {
                return CalcGroup_DialId(airId, ref dialId);
            }
            if (DialIdType.NormalAll == idType)
            {
                return CalcNormalAll_DialId(airId, ref dialId);
            }
            if (DialIdType.PSTN == idType || DialIdType.PABX == idType)
            {
                byte[] arrAirId = AirIdToByte(airId);
                return CalcPSTNorPABX_DialId(arrAirId, ref dialId); ;
            }
            return -7;
        }

        /// <summary>
        /// CalcPrivate_DialId
        /// </summary>
        /// <param name="airId"></param>
        /// <param name="dialId"></param>
        /// <returns></returns>
        private int CalcPrivate_DialId(string airId, ref string dialId)
        {
            // Convert.ToInt32 reads the air ID as decimal text. The upper bits plus 296 give the
            // area and the low 15 bits give the unit. Example: 1048577 >> 15 = 32, so area 328 and
            // unit 1 give 32800001 with the unit padded to five digits.
            int tempAirId = System.Convert.ToInt32(airId);
            int iArea = (tempAirId >> 15) + 296;
            int iUnit = tempAirId & 0x7FFF;
            // Unit is tested before area here, the reverse of CalcPrivate_AirId, so an ID bad on
            // both counts reports -4 rather than -2.
            if (0x7FFF < iUnit || iUnit < 1)
            {
                return -4;
            }
            if (328 > iArea || 806 < iArea)
            {
                return -2;
            }

            int temp = iUnit;
            dialId = iArea.ToString() + temp.ToString().PadLeft(5, '0');

            return 0;
        }
        /// <summary>
        /// CalcGroup_DialId 空口转网号
        /// </summary>
        /// <param name="airId"></param>
        /// <param name="dialId"></param>
        /// <returns></returns>
        private int CalcGroup_DialId(string airId, ref string dialId)
        {
            int tempAirId = System.Convert.ToInt32(airId);
            int iArea = (tempAirId >> 15) + 296;
            int iUnit = tempAirId & 0x7FFF;
            if (328 > iArea || 806 < iArea)
            {
                return -2;
            }
            // Units outside the type blocks give -8. Every unit that gets past this check falls
            // into exactly one branch below, so dialId is set whenever 0 is returned.
            if (7000 >= iUnit || (8001 <= iUnit && 12000 >= iUnit) || (13001 <= iUnit && 14000 >= iUnit) || 17000 < iUnit)
            {
                return -8;
            }

            int gType = 0;
            if (7001 <= iUnit && 8000 >= iUnit)
            {
                // gType holds the offset within the block, printed as three digits. Example:
                // 1055577 gives area 328 and unit 7001, so offset 0 and dialId 32890000; unit 8000
                // gives 32890999.
                gType = iUnit - 7001;
                dialId = iArea.ToString() + "90" + gType.ToString("d3");
            }
            else if (12001 <= iUnit && 13000 >= iUnit)
            {
                gType = iUnit - 12001;
                dialId = iArea.ToString() + "95" + gType.ToString("d3");
            }
            else if (14001 <= iUnit && 15000 >= iUnit)
            {
                gType = (iUnit - 14001);
                dialId = iArea.ToString() + "97" + gType.ToString("d3");
            }
            else if (15001 <= iUnit && 16000 >= iUnit)
            {
                gType = iUnit - 15001;
                dialId = iArea.ToString() + "98" + gType.ToString("d3");
            }
            else if (16001 <= iUnit && 17000 >= iUnit)
            {
                gType = iUnit - 16001;
                dialId = iArea.ToString() + "99" + gType.ToString("d3");
            }
            return 0;
        }
        /// <summary>
        /// CalcNormalAll_DialId 广播组号码
        /// </summary>
        /// <param name="airId"></param>
        /// <param name="dialId"></param>
        /// <returns></returns>
        private int CalcNormalAll_DialId(string airId, ref string dialId)
        {
            // Only 16777215 maps back to *1987; other values give -10.
            int tempAirId = System.Convert.ToInt32(airId);
            if (0x0FFFFFF != tempAirId)
            {
                return -10;
            }
            dialId = "*1987";
            return 0;
        }
        /// <summary>
        /// CalcPSTNorPABX_DialId 电话号码
        /// </summary>
        /// <param name="airId"></param>
        /// <param name="dialId"></param>
        /// <returns></returns>
        private int CalcPSTNorPABX_DialId(byte[] airId, ref string dialId)
        {
            // dialId is cleared first, so it is empty on the -12 result for a null array or one
            // shorter than two bytes.
            dialId = string.Empty;
            if (null == airId || airId.Length < 2)
            {
                return -12;
            }
            for (int i = 0; i < airId.Length; i++)
            {
                byte tmpL = 0;
                tmpL = airId[i];
                tmpL &= 0x0f;
                // A low nibble of 0xF ends the number, because the low nibble holds the first
                // digit of each pair.
                if (0x0f == tmpL)
                {
                    break;
                }

                // tmpH is the second digit moved down to the low nibble, and tmpLow is the first
                // digit moved up to the high nibble; shifting left by four leaves tmpLow's low
                // nibble zero.
                byte tmpH = (byte)(airId[i] >> 4);

                byte tmpLow = (byte)(airId[i] << 4);
                if (tmpLow == 0xff)
                {
                    break;
                }
                // A high nibble of 0xF means an odd length, with only the last digit in this byte.
                // 0xF5 gives tmpLow 0x50, printed as 50, and the trailing 0 is removed to leave 5.
                if (tmpH == 0x0f)
                {
                    dialId = dialId + tmpLow.ToString("X2");
                    dialId = dialId.Remove(dialId.Length - 1);
                }
                else
                {
                    // Otherwise the nibbles are swapped back so the first digit prints first: 0x10
                    // becomes 0x01 and prints as 01. Digits 0-9 print the same in either hex case.
                    byte temp = (byte)(tmpLow | tmpH);
                    dialId = dialId + temp.ToString("x2");
                }
            }

            return 0;
        }

        #region 获取当前空口号码的下一个号码
        /// <summary>
        /// Returns the air ID after airId for the kind; Alter, NormalAll and any other kind get an
        /// empty string. For PSTN and PABX, a bool in data chooses customized rules, and null or
        /// any non-bool means ordinary rules.
        /// </summary>
        public override string GetNextAirId(string airId, DialIdType idType, object data = null)
        {
            if (idType == DialIdType.NormalAll)
            {
                return string.Empty;
            }

            if ((idType == DialIdType.Private)
                || (idType == DialIdType.Group)
                || (idType == DialIdType.PSTN)
                || (idType == DialIdType.PABX)
            )
            {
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
                        if (data == null || !(data is bool))
                        {
                            nextAirId = GetNextPSTNorPABX_AirId(airId, idType);
                        }
                        else
                        {
                            var isCustomPhoneDial = (bool)data;
                            nextAirId = GetNextPSTNorPABX_AirId(airId, idType, isCustomPhoneDial);
                        }
                        break;
                }
                return nextAirId;
            }
            else
            {
                return string.Empty;
            }
        }

        private string GetNextPrivate_AirId(string airId)
        {
            // Decodes like CalcPrivate_DialId. An area outside 328..806 restarts at 328 but keeps
            // its unit.
            int tempAirId = System.Convert.ToInt32(airId);
            int iArea = (tempAirId >> 15) + 296;
            int iUnit = tempAirId & 0x7FFF;
            if (328 > iArea || 806 < iArea)
            {
                iArea = 328;
            }

            int tmpNo = -1;
            // Unit 0 moves to 1 and units below 32767 add one. 32767 rolls over to unit 1 of the
            // next area, with area 806 wrapping back to 328.
            if (1 > iUnit)
            {
                tmpNo = 1;
            }
            else if (iUnit < 32767)
            {
                tmpNo = iUnit + 1;
            }
            else
            {
                tmpNo = 1;
                iArea++;
                if (806 < iArea)
                {
                    iArea = 328;
                }
            }

            // -328 + 32 equals -296, so this matches the CalcPrivate_AirId layout. Example:
            // 1048577 (32800001) gives 1048578, and 16744447 (80632767) wraps to 1048577.
            int newDialId = ((iArea - 328 + 32) << 15) + tmpNo;
            return newDialId.ToString();
        }

        private string GetNextGroup_AirId(string airId)
        {
            int tempAirId = System.Convert.ToInt32(airId);
            int iArea = (tempAirId >> 15) + 296;
            int iUnit = tempAirId & 0x7FFF;
            if (328 > iArea || 806 < iArea)
            {
                iArea = 328;
            }

            int tmpNo = -1;
            // Units between blocks jump to the next block start: below 7001 to 7001, 8000-12000 to
            // 12001, 13000-14000 to 14001. Inside a block the unit adds one, and 17000 or more
            // rolls to 7001 in the next area. Example: unit 8000 (group 90, number 999) is
            // followed by 12001 (group 95, number 000).
            if (iUnit < 7001)
            {
                tmpNo = 7001;
            }
            else if (iUnit < 8000)
            {
                tmpNo = iUnit + 1;
            }
            else if (iUnit < 12001)
            {
                tmpNo = 12001;
            }
            else if (iUnit < 13000)
            {
                tmpNo = iUnit + 1;
            }
            else if (iUnit < 14001)
            {
                tmpNo = 14001;
            }
            else if (iUnit < 17000)
            {
                tmpNo = iUnit + 1;
            }
            else
            {
                tmpNo = 7001;
                iArea++;
                if (806 < iArea)
                {
                    iArea = 328;
                }
            }

            // Multiplying by 32768 equals << 15, so this uses the CalcGroup_AirId layout; 1055577
            // becomes 1055578.
            int newDialId = ((iArea - 296) * 32768) + tmpNo;
            return newDialId.ToString();
        }

        private string GetNextPSTNorPABX_AirId(string airId, DialIdType idType, bool isCustomizedPhoneDial = false)
        {
            string dialId = string.Empty;
            var airIdBytes = AirIdToByte(airId);
            // An air ID whose bytes are all 0xFF, or which yields no bytes, holds no digits to
            // step from, so an empty string is returned.
            var isAny = airIdBytes.Any(x => x != 0xFF);
            if (!isAny)
            {
                return string.Empty;
            }
            // The number is advanced as dial digits rather than bytes, so a decode error (fewer
            // than two bytes) also gives an empty string.
            var calRes = CalcPSTNorPABX_DialId(airIdBytes, ref dialId);
            if (calRes != 0)
            {
                return string.Empty;
            }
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
        /// 定制号码 - 获取下一个号码
        /// </summary>
        /// <param name="dialId"></param>
        /// <param name="idType"></param>
        /// <returns></returns>
        private string GetCustomizedPhoneDial_NextAirId(string dialId, DialIdType idType)
        {
            string newAirId = string.Empty;
            // A decoded number outside 1..20 digits cannot be advanced, so the candidates 0, 1, 2
            // and so on are encoded with customized rules until the first one is accepted.
            if (dialId.Length == 0 || dialId.Length > 20)
            {
                for (var i = 0; ; i++)
                {
                    var res = CalcPSTNOrPABX_AirId(i.ToString(), idType, ref newAirId, true);
                    if (res == 0)
                    {
                        break;
                    }
                }
            }
            else
            {
                // Counts up in decimal, because twenty digits exceed the range of long, and wraps
                // past twenty nines to 0. Padding back to the old length keeps leading zeros: 0099
                // becomes 0100, while 999 grows to 1000. The encoder's result is not checked.
                var id = decimal.Parse(dialId);
                id++;
                var maxN = decimal.Parse("99999999999999999999");
                if (id > maxN)
                {
                    id = 0;
                }
                CalcPSTNOrPABX_AirId(id.ToString().PadLeft(dialId.Length, '0'), idType, ref newAirId, true);
            }
            return newAirId;
        }

        /// <summary>
        /// 非定制号码 - 获取下一个空口号
        /// </summary>
        /// <param name="dialId"></param>
        /// <param name="idType"></param>
        /// <returns></returns>
        private string GetNoCustomizedPhoneDial_NextAirId(string dialId, DialIdType idType)
        {
            var newAirId = string.Empty;
            // Only PSTN and PABX are handled; other kinds give an empty string.
            if (idType != DialIdType.PSTN && idType != DialIdType.PABX)
            {
                return newAirId;
            }
            // A number outside the ordinary 6..20 digit range restarts at 010000 for PSTN or
            // 020000 for PABX, the minimums from GetMinDialId. The four-digit part is raised until
            // the encoder accepts a candidate, normally on the first try.
            if (dialId.Length < 6 || dialId.Length > 20)
            {
                //超过范围，则从头开始计算
                var typeNum = 0;
                decimal numPart = 0;
                if (DialIdType.PSTN == idType)
                {
                    typeNum = 1;
                }
                else if (DialIdType.PABX == idType)
                {
                    typeNum = 2;
                }
                while (true)
                {
                    var calRes = CalcPSTNOrPABX_AirId($"{typeNum.ToString().PadLeft(2, '0')}{numPart.ToString().PadLeft(4, '0')}", idType, ref newAirId, false);
                    if (calRes == 0)
                    {
                        break;
                    }
                    else
                    {
                        numPart += 1;
                    }
                }
                return newAirId;
            }
            else
            {
                decimal zero = 0;
                // Eighteen nines, so the remainder after the two-digit prefix never pushes the
                // number past the encoder's 20-digit cap.
                decimal maxivalue = 999999999999999999;
                var DialIdTyep = 0;
                decimal numPart = 0;
                if (dialId.Length <= 2)
                {
                    DialIdTyep = int.Parse(dialId.Substring(0, dialId.Length));
                }
                else
                {
                    // Length is at least 6 here, so the number splits into a two-digit prefix and
                    // a numeric remainder.
                    DialIdTyep = int.Parse(dialId.Substring(0, 2));
                    numPart = decimal.Parse(dialId.Substring(2, dialId.Length - 2));
                }

                // Prefixes are brought back into the accepted sets: PSTN keeps 01 and 03-07 and
                // turns anything else into 01, and PABX always becomes 02.
                if (DialIdType.PSTN == idType && DialIdTyep != 1)
                {
                    if (DialIdTyep < 3 || DialIdTyep > 7)
                    {
                        DialIdTyep = 1;
                    }
                }
                if (DialIdType.PABX == idType && DialIdTyep != 2)
                {
                    DialIdTyep = 2;
                }

                var newNumPart = string.Empty;
                if (numPart < zero)
                {
                    newNumPart = zero.ToString();
                } else if (numPart < maxivalue)
                {
                    // Adding one and padding back to the old remainder length keeps leading zeros,
                    // so 01001234 becomes 01001235. A carry can lengthen the number: 01999999
                    // becomes 011000000.
                    newNumPart = (numPart + 1).ToString();
                }else
                {
                    //这种情况是号码的数字部分本身超过maxivalue,是不充许发生的
                    numPart = 0;
                    // A remainder already at the cap restarts from zero. newNumPart stays empty,
                    // so the padding below turns it into all zeros. For PSTN, prefix 01 moves to
                    // 03, and prefixes 03 to 06 advance by one.
                    if (DialIdType.PSTN == idType)
                    {
                        if (DialIdTyep < 1) DialIdTyep = 1;
                        else if (DialIdTyep < 3) DialIdTyep = 3;
                        else if (DialIdTyep < 7) DialIdTyep++;
                        if (DialIdTyep > 7)
                        {
                            DialIdTyep = 1;
                        }
                    }
                }

                // The remainder is padded back to the old remainder length, never under four
                // digits. The encoder's result is not checked.
                var fullId = $"{DialIdTyep.ToString().PadLeft(2, '0')}{newNumPart.PadLeft(Math.Max(4, dialId.Length - 2), '0')}";
                CalcPSTNOrPABX_AirId(fullId, idType, ref newAirId,false);
                return newAirId;
            }
        }
        #endregion
    }
}
