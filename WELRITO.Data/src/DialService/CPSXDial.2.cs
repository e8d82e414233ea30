/*
 * Converts CPSX dial numbers to numeric air ids and back, and steps to the next air id. All three
 * operations use a formation plan of CPSXSchedule entries passed in by the caller. An eight-digit
 * dial number is read as a three-digit ICR (200–327), a two-digit team number (20–79) and a
 * three-digit unit number: 200–899 for private calls and 900–999 for groups. The air id puts ICR
 * minus 200 above the low 13 bits and a per-team ident in those 13 bits. CalcAirId_CPSX and
 * CalcDialId_CPSX dispatch by id type to private or group helpers, which find the team and map
 * between unit number and ident with modular formulas keyed by the team's scale. GetIdent and
 * GetUNGN hold the two directions of these formulas and must stay in step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.DataBaseService.UserDataService;

namespace WELRITO.Data.DialService
{
    /// <summary>
    /// Holds no per-call state apart from the shared singleton; every conversion takes the
    /// formation plan as an argument, so one instance serves any plan.
    /// </summary>
    public class CPSXDial : DialBase
    {
        /// <summary>
        /// Team count the forward conversions demand; a plan of any other length gets -20 there,
        /// while the reverse conversions accept any non-empty plan.
        /// </summary>
        private const int TotalNumTeam = 60;

        /// <summary>
        /// Idents per first-level team; all first-level formulas reduce offsets modulo this value,
        /// and the forward checks let such a team use private units 200–899 and group numbers
        /// 900–999.
        /// </summary>
        private const int FirstTeamCapacity = 810;

        /// <summary>
        /// Idents per second-level team: the forward caps allow private units 200–553 (354 numbers)
        /// and groups 900–950 (51 numbers), which add up to 405.
        /// </summary>
        private const int SecondTeamCapacity = 405;

        /// <summary>
        /// Third-level team: private units 200–435 (236 numbers) plus groups 900–933 (34 numbers)
        /// make 270.
        /// </summary>
        private const int ThirdTeamCapacity = 270;

        /// <summary>
        /// Fourth-level team: private units 200–317 (118 numbers) plus groups 900–916 (17 numbers)
        /// make 135.
        /// </summary>
        private const int FourthTeamCapacity = 135;

        private static CPSXDial _instance;

        /// <summary>
        /// Created on the first read of Instance and reused for every later read.
        /// </summary>
        public static CPSXDial Instance
        {
            get
            {
                if (_instance == null)
                { 
                    _instance = new CPSXDial(); 
                }
                return _instance;
            }
        } 

        /// <summary>
        /// 获得Dial域的最小id。
        /// </summary>
        /// <param name="ruleType">rule type</param>
        /// <param name="dialIdType">id type</param>
        /// <param name="isTrunk">is trunk subscriber</param>
        /// <returns>返回的最小id，如果指定的id type可以支持的话。否则，返回空字符串</returns>
        public override string GetMinDialId(DialRuleType ruleType, DialIdType dialIdType, bool isTrunk)
        {
            string minDialId = string.Empty;
            // Read as ICR 200, team 20 and the lowest private unit 200 or lowest group number 900;
            // any other id type gets an empty string.
            switch (dialIdType)
            {
                case DialIdType.Private:
                case DialIdType.Alter:
                    minDialId = "20020200";
                    break; 
                case DialIdType.Group:
                    minDialId = "20020900";
                    break; 
                default: 
                    break;
            } 
            return minDialId;
        }

        /// <summary>
        /// 获得Dial域的最大id。
        /// </summary>
        /// <param name="ruleType">rule type</param>
        /// <param name="dialIdType">id type</param>
        /// <returns>返回的最大id，如果指定的id type可以支持的话。否则，返回空字符串</returns>
        public override string GetMaxDialId(DialRuleType ruleType,
            DialIdType dialIdType)
        {
            string maxDialId = string.Empty;
            // ICR 327 is the highest the helpers accept (offset 127, the largest 7-bit value); the
            // unit parts are the private top 899 and the group top 999.
            switch (dialIdType)
            {
                case DialIdType.Private:
                case DialIdType.Alter:
                    maxDialId = "32779899";
                    break;
                case DialIdType.Group:
                    maxDialId = "32779999";
                    break;
                default:
                    break;
            }
            return maxDialId;
        }

        /// <summary>
        /// 计算号码对应的AirId
        /// </summary>
        /// <param name="dialId"></param>
        /// <param name="idType"></param>
        /// <param name="airId"></param>
        /// <returns></returns>
        public override int CalcAirId_CPSX(string dialId, DialIdType idType, ref string airId, List<CPSXSchedule> CPSXFormationPlan)
        {
            int rtn = 0;

            //检测合法身份
            dialId = dialId.Trim();
            // Private and group numbers go through the team-based helpers, which report -1, -22,
            // -3, -2, -4, -20 or -21 on failure; PSTN and PABX numbers are returned unchanged and
            // skip the trimming below; any other type gives -7.
            if (idType == DialIdType.Private)
            {
                rtn = CalcPrivate_AirId(dialId, ref airId, CPSXFormationPlan);
            } 
            else if (DialIdType.Group == idType)
            {
                rtn = CalcGroup_AirId(dialId, ref airId, CPSXFormationPlan);
            }
            else if (DialIdType.PSTN == idType || DialIdType.PABX == idType)
            {
                airId = dialId;
                return 0;
            }
            else
            {
                rtn = -7;
            }

            //消除airID前面的0
            long tempAirId = 1;
            // TryParse writes 0 on failure, so an airId left empty or non-numeric (for example
            // after an error return) becomes "0"; a numeric value loses any leading zeros.
            long.TryParse(airId, out tempAirId);
            airId = tempAirId.ToString();
            return rtn;
        }

        /// <summary>
        /// 计算个呼号码对应的airID
        /// </summary>
        /// <param name="dialId"></param>
        /// <param name="airId"></param>
        /// <returns></returns>
        private int CalcPrivate_AirId(string dialId, ref string airId, List<CPSXSchedule> FormationPlan)
        {
            // Checks run in a fixed order and the first failure decides the code: length (-1),
            // numeric (-22), then team number (-3), ICR (-2), unit (-4) and plan size (-20).
            if (dialId.Length != 8)
            {
                return -1;
            }

            // TryParse only confirms the whole string is a number; the three parts below are
            // parsed separately.
            long UN = 0;
            bool result = long.TryParse(dialId, out UN);
            if (!result)
            {
                return -22;
            }

            // Digits 0–2 are the ICR, 3–4 the team number FN, 5–7 the unit; e.g. 20120200 gives
            // ICR 201, FN 20, unit 200.
            int tmpICR = int.Parse(dialId.Substring(0, 3));

            int FN = int.Parse(dialId.Substring(3, 2));

            int tmpIdent = int.Parse(dialId.Substring(5, 3));

            string tmpCalcIdent = string.Empty;

            //首先进行编队号码判断
            if (FN < 20 || FN > 79)
            {
                return -3;
            }

            //再进行ICR范围判断
            if (tmpICR < 200 || tmpICR > 327)
            {
                return -2;
            }

            //再进行号码范围判断
            if (tmpIdent < 200 || tmpIdent > 899)
            {
                return -4;
            }

            if (FormationPlan == null || FormationPlan.Count != TotalNumTeam)
            {
                return -20;
            }

            //退格号码
            int tmpICRConvert = tmpICR - 200;
            // ICR 200–327 becomes offset 0–127, written in binary without padding; it forms the
            // bits above the 13-bit ident, so its own width does not matter.
            string strICRConvert = Convert.ToString(tmpICRConvert, 2);
            try
            {
                // The team is found by ContractionTeamNO equal to FN; a failed lookup, or any
                // exception in this block, ends with -21.
                CPSXSchedule CurrentTeam = FormationPlan.FirstOrDefault(x => x.ContractionTeamNO == FN);
                // Rejects units beyond the private share of smaller teams; first-level teams need
                // no cap because 899 is already the range limit.
                if ((CurrentTeam.TeamScale == TeamLevel.SecondTeam && tmpIdent > 553)
                    || (CurrentTeam.TeamScale == TeamLevel.ThirdTeam && tmpIdent > 435)
                    || (CurrentTeam.TeamScale == TeamLevel.FourTeam && tmpIdent > 317)
                   )
                {
                    return -21;
                }

                if (CurrentTeam.ContractionTeamNO != 0)
                {
                    // Searches the team's private ident block for the ident whose formula yields
                    // this unit number; no match gives -21.
                    if (!GetIdent(CurrentTeam, ref tmpCalcIdent, DialIdType.Private, tmpIdent))
                    {
                        return -21;
                    }
                }
            }
            catch
            {
                return -21;
            }

            // The ident is padded to 13 bits so the ICR offset sits right above it; e.g. offset
            // "1" and ident 1 give "10000000000001", i.e. 8193 = (1 << 13) + 1.
            string strCalcIdentConvert = Convert.ToString(int.Parse(tmpCalcIdent), 2).PadLeft(13, '0');

            string airIDCalcBinary = strICRConvert + strCalcIdentConvert;

            airId = Convert.ToInt32(airIDCalcBinary, 2).ToString();

            return 0;
        }

        /// <summary>
        /// 计算群组号码
        /// </summary>
        /// <param name="dialId"></param>
        /// <param name="airId"></param>
        /// <returns></returns>
        private int CalcGroup_AirId(string dialId, ref string airId, List<CPSXSchedule> FormationPlan)
        {
            // Same checks in the same order as the private helper, except that the unit must be a
            // group number 900–999.
            if (dialId.Length != 8)
            {
                return -1;
            }

            long groupNum = 0;
            if (!long.TryParse(dialId, out groupNum))
            {
                return -22;
            }

            int tmpICRConvert = int.Parse(dialId.Substring(0, 3));

            int FN = int.Parse(dialId.Substring(3, 2));

            int tmpIdentConvert = int.Parse(dialId.Substring(5, 3));

            string tmpCalcIdent = string.Empty;

            //首先进行编队号码判断
            if (FN < 20 || FN > 79)
            {
                return -3;
            }

            //再进行ICR范围判断
            if (tmpICRConvert < 200 || tmpICRConvert > 327)
            {
                return -2;
            }

            //再进行号码范围判断
            if (tmpIdentConvert < 900 || tmpIdentConvert > 999)
            {
                return -4;
            }

            if (FormationPlan == null || FormationPlan.Count != TotalNumTeam)
            {
                return -20;
            }

            //退格号码
            int llRcdb2Rsn = tmpICRConvert - 200;
            // Same ICR offset as the private path, forming the bits above the 13-bit ident.
            string strICRConvert = Convert.ToString(llRcdb2Rsn, 2);
            try
            {
                CPSXSchedule CurrentTeam = FormationPlan.FirstOrDefault(x => x.ContractionTeamNO == FN);
                // Caps equal each scale's group share: 51, 34 and 17 group numbers for second-,
                // third- and fourth-level teams.
                if ((CurrentTeam.TeamScale == TeamLevel.SecondTeam && tmpIdentConvert > 950)
                    || (CurrentTeam.TeamScale == TeamLevel.ThirdTeam && tmpIdentConvert > 933)
                    || (CurrentTeam.TeamScale == TeamLevel.FourTeam && tmpIdentConvert > 916)
                    )
                {
                    return -21;
                }

                if (CurrentTeam.ContractionTeamNO != 0)
                {
                    // Odd-numbered first-level teams use the cross-team formula (offset 801); all
                    // other teams use the group formula of their scale.
                    if (CurrentTeam.ContractionTeamNO % 2 != 0 && CurrentTeam.TeamScale == TeamLevel.FirstTeam)
                    {
                        if (!GetIdent(CurrentTeam, ref tmpCalcIdent, DialIdType.CrossTeamGroup, tmpIdentConvert))
                        {
                            return -21;
                        }
                    }
                    else
                    {
                        if (!GetIdent(CurrentTeam, ref tmpCalcIdent, DialIdType.Group, tmpIdentConvert))
                        {
                            return -21;
                        }
                    }
                }
            }
            catch
            {
                return -21;
            }

            // Packed as in the private path: (ICR − 200) << 13 plus the ident.
            string strCalcIdentConvert = Convert.ToString(int.Parse(tmpCalcIdent), 2).PadLeft(13, '0');

            string airIDCalcBinary = strICRConvert + strCalcIdentConvert;

            airId = Convert.ToInt32(airIDCalcBinary, 2).ToString();

            return 0;
        }

        /// <summary>
        /// Dispatches to the matcher for the id type. Each matcher judges success by whether ident
        /// is non-empty afterwards, so ident must be empty on entry. Any other type leaves ident
        /// untouched and returns true.
        /// </summary>
        public bool GetIdent(CPSXSchedule currentTeam, ref string ident, DialIdType idType, int UN)
        {
            switch (idType)
            {
                case DialIdType.Private:
                    // Private idents are searched from PrivCallStartNo up to, but not including,
                    // GroupCallStartNo, so the team's group block is taken to follow its private
                    // block.
                    if (!MatchingCalcPrivateIdent(currentTeam.PrivCallStartNo, currentTeam.GroupCallStartNo, UN, currentTeam.TeamScale, ref ident))
                        return false;
                    break;
                case DialIdType.Group:
                    // Group and cross-team idents are searched in [GroupCallStartNo,
                    // GroupCallStartNo + GroupCallNumber).
                    if (!MatchingCalcGroupIdent(currentTeam.GroupCallStartNo, currentTeam.GroupCallStartNo + currentTeam.GroupCallNumber, UN, currentTeam.TeamScale, ref ident))
                        return false;
                    break;
                case DialIdType.CrossTeamGroup:
                    if (!MatchingCalcCrossGroupIdent(currentTeam.GroupCallStartNo, currentTeam.GroupCallStartNo + currentTeam.GroupCallNumber, UN, ref ident))
                       return false;
                    break;
                default:
                    break;
            }
            return true;
        }

        /// <summary>
        /// 兼容400个号码组的号段验证 (普通的号码段)
        /// </summary>
        /// <param name="startIdent">号码段起始号码</param>
        /// <param name="endIdent">号码端结束号码</param>
        /// <param name="userNum">ICR+UNUM</param>
        /// <param name="teamScale">编队规模</param>
        /// <param name="ident">号码</param>
        /// <returns></returns>
        private bool MatchingCalcPrivateIdent(int startIdent, int endIdent, int userNum, TeamLevel teamScale, ref string ident)
        {
            // Linear search for the first i with (i − 1) mod capacity + 200 equal to userNum. A
            // team's first ident maps to 200 only when PrivCallStartNo − 1 is a multiple of its
            // capacity. Example: a second-level team starting at 406 maps i = 406 to 200 and i =
            // 759 to 553.
            for (int i = startIdent; i < endIdent; i++)
            {
                if (teamScale == TeamLevel.FirstTeam && (i - 1) % FirstTeamCapacity + 200 == userNum)
                {
                    // Zero-padded to four digits, e.g. 7 becomes "0007"; callers parse it back to
                    // an int, so the padding does not reach the air id.
                    ident = string.Format("{0:0000}", i);
                    break;
                }
                else if (teamScale == TeamLevel.SecondTeam && (i - 1) % SecondTeamCapacity + 200 == userNum)
                {
                    ident = string.Format("{0:0000}", i);
                    break;

                }
                else if (teamScale == TeamLevel.ThirdTeam && (i - 1) % ThirdTeamCapacity + 200 == userNum)
                {
                    ident = string.Format("{0:0000}", i);
                    break;

                }
                else if (teamScale == TeamLevel.FourTeam && (i - 1) % FourthTeamCapacity + 200 == userNum)
                {
                    ident = string.Format("{0:0000}", i);
                    break;
                }
            }
            // No match, or a scale outside the four handled, leaves ident empty and returns false.
            if (!string.IsNullOrEmpty(ident))
                return true;
            else
                return false;
        }

        /// <summary>
        /// 兼容400个号码的匹配
        /// </summary>
        /// <param name="startIdent">号码段起始号码</param>
        /// <param name="endIdent">号码端结束号码</param>
        /// <param name="userNum">ICR+UNUM</param>
        /// <param name="teamScale">编队规模</param>
        /// <param name="ident">号码</param>
        /// <returns></returns>
        private bool MatchingCalcGroupIdent(int startIdent, int endIdent, int userNum, TeamLevel teamScale, ref string ident)
        {
            // Same search with group formulas (i − k) mod capacity + 900, where k = 701, 355, 237,
            // 119 for the four scales. Each k is one past that scale's private share, e.g. a
            // second-level team starting at 1 has private idents 1–354 and group ident 355 maps to
            // 900.
            for (int i = startIdent; i < endIdent; i++)
            {
                if (teamScale == TeamLevel.FirstTeam && (i - 701) % FirstTeamCapacity + 900 == userNum)
                {
                    ident = string.Format("{0:0000}", i);
                    break;

                }
                else if (teamScale == TeamLevel.SecondTeam && (i - 355) % SecondTeamCapacity + 900 == userNum)
                {
                    ident = string.Format("{0:0000}", i);
                    break;
                }
                else if (teamScale == TeamLevel.ThirdTeam && (i - 237) % ThirdTeamCapacity + 900 == userNum)
                {
                    ident = string.Format("{0:0000}", i);
                    break;
                }
                else if (teamScale == TeamLevel.FourTeam && (i - 119) % FourthTeamCapacity + 900 == userNum)
                {
                    ident = string.Format("{0:0000}", i);
                    break;
                }
            }
            if (!string.IsNullOrEmpty(ident))
                return true;
            else
                return false;
        }

        /// <summary>
        /// 兼容400个号码的匹配
        /// </summary>
        /// <param name="startIdent">号码段起始号码</param>
        /// <param name="endIdent">号码端结束号码</param>
        /// <param name="userNum">ICR+UNUM</param>
        /// <param name="ident">号码</param>
        /// <returns></returns>
        private bool MatchingCalcCrossGroupIdent(int startIdent, int endIdent, int userNum, ref string ident)
        {
            // Cross-team groups always use the first-level capacity with offset 801, so ident 801
            // maps to 900 and 810 to 909. C# % keeps the sign of the dividend, so idents below 801
            // give values under 900 and never match.
            for (int i = startIdent; i < endIdent; i++)
            {
                if ((i - 801) % FirstTeamCapacity + 900 == userNum)
                {
                    ident = string.Format("{0:0000}", i);
                    break;

                }
            }
            if (!string.IsNullOrEmpty(ident))
                return true;
            else
                return false;
        }

        /// <summary>
        /// 根据AirId计算号码
        /// </summary>
        /// <param name="dialId"></param>
        /// <param name="airId"></param>
        /// <returns></returns>
        public override int CalcDialId_CPSX(string airId, DialIdType idType, ref string dialId, List<CPSXSchedule> CPSXFormationPlan)
        {
            // Reverse of CalcAirId_CPSX with the same dispatch; PSTN and PABX air ids are copied
            // through and other types give -7.
            if (idType == DialIdType.Private)
            {
                return CalcPrivate_DialId(airId, ref dialId, CPSXFormationPlan);
            }
            else if (DialIdType.Group == idType)
            {
                return CalcGroup_DialId(airId, ref dialId, CPSXFormationPlan);
            }
            else if (DialIdType.PSTN == idType || DialIdType.PABX == idType)
            {
                dialId = airId;
                return 0;
            }
            return -7;
        }

        /// <summary>
        /// 7位数字AirId计算个呼DialId
        /// </summary>
        /// <param name="dialId"></param>
        /// <param name="airId"></param>
        /// <returns></returns>
        private int CalcPrivate_DialId(string airId, ref string dialId, List<CPSXSchedule> FormationPlan)
        {
            string UN = string.Empty;
            //格式化AirId
            airId = airId.Trim().PadLeft(7, '0');
            // Left-padding only lengthens, so this rejects input longer than seven characters
            // (-15); shorter input such as "8193" becomes "0008193".
            if (airId.Length != 7)
                return -15;

            // Non-numeric text throws inside this block and ends with -17, like a range miss.
            try
            {
                //airId高7位加低13位，相加7+13=20
                string CalcBinary = Convert.ToString(int.Parse(airId), 2).PadLeft(20, '0');

                //Air高7位转化为10进制
                int Ccent = Convert.ToInt32(CalcBinary.Substring(0, 7), 2);

                //Air低13位转化为10进制
                int Icent = Convert.ToInt32(CalcBinary.Substring(7, 13), 2);

                //判断Air高7位是否越界
                if (Ccent < 0 || Ccent > 127)
                {
                    return -16;
                }

                // 判断Air低13位是否越界
                if (Icent < 1 || Icent > 8100)
                {
                    return -17;
                }

                // Example: air id 8193 is the 20-bit string "00000010000000000001", giving Ccent 1
                // and Icent 1, so the ICR is 201, written as three digits.
                int convertCent = Ccent + 200;

                string convertCentString = string.Format("{0:000}", convertCent);
                // Unlike the forward path, any non-empty plan is accepted, because teams are
                // matched by ident range rather than by number.
                if (FormationPlan == null || FormationPlan.Count == 0)
                {
                    return -20;
                }
                //根据Icent的值判断出是属于哪个编队，得到对应的编队Index，编队规模
                foreach (CPSXSchedule CurrentTeam in FormationPlan)
                {
                    // The first team whose private range [PrivCallStartNo, PrivCallStartNo +
                    // PrivCallNumber) holds Icent decides the team; an Icent in no range ends with
                    // -17.
                    if (Icent >= CurrentTeam.PrivCallStartNo && Icent < CurrentTeam.PrivCallStartNo + CurrentTeam.PrivCallNumber)
                    {
                        if (!GetUNGN(CurrentTeam, ref UN, DialIdType.Private, Icent))
                        {
                            return -17;
                        }
                        // Joins the ICR, the team number as ToString writes it without padding,
                        // and the unit; e.g. ICR 201, team 20, unit 200 give 20120200, the input
                        // of the forward example.
                        dialId = convertCentString + CurrentTeam.ContractionTeamNO.ToString() + UN;
                        return 0;
                    }
                }
                return -17;
            }
            catch
            {
                return -17;
            }
        }

        /// <summary>
        /// 7位数字AirId计算群组DialId
        /// </summary>
        /// <param name="dialId"></param>
        /// <param name="airId"></param>
        /// <returns></returns>
        private int CalcGroup_DialId(string airId, ref string dialId, List<CPSXSchedule> FormationPlan)
        {
            string UN = string.Empty;
            //格式化AirId 
            airId = airId.Trim().PadLeft(7, '0');
            // Same parsing and range checks as the private reverse path; only the team search
            // differs.
            if (airId.Length != 7)
                return -15;

            try
            {
                //airId高7位加低13位，相加7+13=20
                string CalcBinary = Convert.ToString(int.Parse(airId), 2).PadLeft(20, '0');

                //Air高7位转化为10进制
                int Ccent = Convert.ToInt32(CalcBinary.Substring(0, 7), 2);

                //Air低13位转化为10进制
                int Icent = Convert.ToInt32(CalcBinary.Substring(7, 13), 2);

                //判断Air高7位是否越界
                if (Ccent < 0 || Ccent > 127)
                {
                    return -16;
                }

                // 判断Air低13位是否越界
                if (Icent < 1 || Icent > 8100)
                {
                    return -17;
                }

                int convertCent = Ccent + 200;

                string convertCentString = string.Format("{0:000}", convertCent);

                if (FormationPlan == null || FormationPlan.Count == 0)
                {
                    return -20;
                }

                DialIdType tempIdType;
                //根据Icent的值判断出是属于哪个编队，得到对应的编队Index，编队规模
                foreach (CPSXSchedule CurrentTeam in FormationPlan)
                {
                    // Teams are matched on their group range; a range of exactly 10 idents is
                    // treated as cross-team (offset 801), any other size as an ordinary group of
                    // the team's scale.
                    if (Icent >= CurrentTeam.GroupCallStartNo && Icent < CurrentTeam.GroupCallStartNo + CurrentTeam.GroupCallNumber)
                    {
                        tempIdType = DialIdType.None;
                        if (CurrentTeam.GroupCallNumber == 10)
                        {
                            tempIdType = DialIdType.CrossTeamGroup;
                        }
                        else
                        {
                            tempIdType = DialIdType.Group;
                        }
                        if (!GetUNGN(CurrentTeam, ref UN, tempIdType, Icent))
                        {
                            return -17;
                        }
                        // Same join as the private path, with a group number from the group
                        // formulas as the last part.
                        dialId = convertCentString + CurrentTeam.ContractionTeamNO.ToString() + UN;
                        return 0;
                    }
                }
                return -17;
            }
            catch
            {
                return -17;
            }
        }

        /// <summary>
        /// 根据Ident计算编队内的号码
        /// </summary>
        /// <param name="currentTeam"></param>
        /// <param name="UnitId"></param>
        /// <param name="idType"></param>
        /// <param name="Ident"></param>
        private bool GetUNGN(CPSXSchedule currentTeam, ref string UnitId, DialIdType idType, int Ident)
        {
            // Inverse of the matchers: computes the unit or group number straight from the ident.
            // Example: for a fourth-level team starting at 1, ident 1 gives (1 − 1) % 135 + 200 =
            // 200 and ident 119 gives (119 − 119) % 135 + 900 = 900.
            switch (idType)
            {
                case DialIdType.Private:
                    if (currentTeam.TeamScale == TeamLevel.FirstTeam)
                    {
                        UnitId = ((Ident - 1) % FirstTeamCapacity + 200).ToString();
                    }
                    else if (currentTeam.TeamScale == TeamLevel.SecondTeam)
                    {
                        UnitId = ((Ident - 1) % SecondTeamCapacity + 200).ToString();
                    }
                    else if (currentTeam.TeamScale == TeamLevel.ThirdTeam)
                    {
                        UnitId = ((Ident - 1) % ThirdTeamCapacity + 200).ToString();
                    }
                    else if (currentTeam.TeamScale == TeamLevel.FourTeam)
                    {
                        UnitId = ((Ident - 1) % FourthTeamCapacity + 200).ToString();
                    }
                    break;
                case DialIdType.Group:
                    if (currentTeam.TeamScale == TeamLevel.FirstTeam)
                    {
                        UnitId = ((Ident - 701) % FirstTeamCapacity + 900).ToString();
                    }
                    else if (currentTeam.TeamScale == TeamLevel.SecondTeam)
                    {
                        UnitId = ((Ident - 355) % SecondTeamCapacity + 900).ToString();
                    }
                    else if (currentTeam.TeamScale == TeamLevel.ThirdTeam)
                    {
                        UnitId = ((Ident - 237) % ThirdTeamCapacity + 900).ToString();
                    }
                    else if (currentTeam.TeamScale == TeamLevel.FourTeam)
                    {
                        UnitId = ((Ident - 119) % FourthTeamCapacity + 900).ToString();
                    }
                    break;
                case DialIdType.CrossTeamGroup:
                    UnitId = ((Ident - 801) % FirstTeamCapacity + 900).ToString();
                    break;
                default:
                    break;
            }
            // Both callers pass UnitId in empty, so an unhandled scale or id type leaves it empty
            // and is reported as false.
            if (string.IsNullOrEmpty(UnitId))
                return false;
            return true;
        }

        /// <summary>
        /// 获取下一个空闲号.
        /// </summary>
        /// <param name="airId"></param>
        /// <returns></returns>
        public override string GetNextAirId(string airId, DialIdType idType, object data = null)
        {
            // Only private and group ids advance; any other type, a data argument that is not a
            // CPSXSchedule list, or an empty plan returns an empty string.
            if (idType != DialIdType.Private && idType != DialIdType.Group)
            {
                return string.Empty;
            }
            if (data == null || !(data is List<CPSXSchedule>))
            {
                return string.Empty;
            }
            List<CPSXSchedule> FormationPlan = data as List<CPSXSchedule>;
            if (null == FormationPlan || FormationPlan.Count == 0)
            {
                return string.Empty;
            }

            //格式化AirId 
            airId = airId.Trim().PadLeft(7, '0');
            // Same seven-character limit as the reverse conversions; the air id is then split into
            // Ccent (bits above the low 13) and Icent (low 13 bits).
            if (airId.Length != 7)
                return string.Empty;

            int Ccent = 0, Icent = 0;
            string CalcBinary;
            try
            {
                CalcBinary = Convert.ToString(int.Parse(airId), 2).PadLeft(20, '0');
                // AirId的高7位：CCENT
                Ccent = Convert.ToInt32(CalcBinary.Substring(0, 7), 2);
                // AirId的低13位：ICENT
                Icent = Convert.ToInt32(CalcBinary.Substring(7, 13), 2);
            }
            catch
            {
                return string.Empty;
            }

            // CCENT超限，从00000.00000001开始循环
            if (Ccent < 0 || Ccent > 127)
            {
                Ccent = 0;
            }

            // Only the variable matching idType can be set by the loop; the other stays −1.
            int nextPrivEntryDN = -1;

            int nextGrpEntryDN = -1;

            // 查找当前Dial域内下一个空闲号码。
            int i;

            ///////////////////////////////////////////////////////////
            // Enumerator the FormationPlan data for finding the   
            // next Private or Group entry identifier. 
            ///////////////////////////////////////////////////////////
            for (i = 0; i < FormationPlan.Count; i++)
            {
                // The loop stops at the first team, in list order, whose range reaches past Icent,
                // so results follow range order only if the plan is sorted ascending. Teams with a
                // count of zero or less fail the max >= min test and are skipped.
                int minPrivEntryDN = FormationPlan[i].PrivCallStartNo;
                int maxPrivEntryDN = FormationPlan[i].PrivCallStartNo + FormationPlan[i].PrivCallNumber - 1;
                int minGrpEntryDN = FormationPlan[i].GroupCallStartNo;
                int maxGrpEntryDN = FormationPlan[i].GroupCallStartNo + FormationPlan[i].GroupCallNumber - 1;

                // 当前号码组号码号码的最大值不能小于最小值
                if (idType == DialIdType.Private && maxPrivEntryDN >= minPrivEntryDN)
                {
                    // 根据当前ICENT找出下一个可用号码
                    // 如果当前icent小于该编队的所有号码的最小值，那么返回该编队的最小值为可用的号码
                    if (Icent < minPrivEntryDN)
                    {
                        nextPrivEntryDN = minPrivEntryDN;
                        break;
                    }

                    // 如果当前icent小于该编队的最大值，那么返回icent+1作为可用的号码
                    if (Icent < maxPrivEntryDN)
                    {
                        // Example: range 1–810 with Icent 5 gives 6; Icent 810 equals the max, so
                        // the search moves on to the next team's minimum.
                        nextPrivEntryDN = Icent + 1;
                        break;
                    }
                }
                else if (idType == DialIdType.Group
                    && maxGrpEntryDN >= minGrpEntryDN)
                {
                    // 根据当前ICENT找出下一个可用号码
                    // 如果当前icent小于该编队的所有号码的最小值，那么返回该编队的最小值为可用的号码
                    if (Icent < minGrpEntryDN)
                    {
                        nextGrpEntryDN = minGrpEntryDN;
                        break;
                    }

                    // 如果当前icent小于该编队的最大值，那么返回icent+1作为可用的号码
                    if (Icent < maxGrpEntryDN)
                    {
                        nextGrpEntryDN = Icent + 1;
                        break;
                    }
                }
            }

            // 如果Dial域中所有编队的号码数据的最大值小于ICENT，那么需要Ccent进1，然后重新赋值
            if (nextPrivEntryDN < 0 && nextGrpEntryDN < 0)
            {
                // When Icent is at or past every team's last ident, the next ICR offset is used
                // together with the first team's start. The offset wraps to 0 after 127.
                Ccent++;

                //恰好走一圈，将Ccent赋0
                if (Ccent > 127)
                {
                    Ccent = 0;
                }

                // The plan was checked to be non-empty, so FirstOrDefault returns its first team.
                // Example: with Icent 810 past a last range 1–810 and Ccent 0, the next id uses
                // Ccent 1 and Icent 1.
                nextPrivEntryDN = (idType == DialIdType.Private) ? FormationPlan.FirstOrDefault().PrivCallStartNo : -1;
                nextGrpEntryDN = (idType == DialIdType.Group) ? FormationPlan.FirstOrDefault().GroupCallStartNo : -1;
            }

            int Icent_new = (idType == DialIdType.Private) ? nextPrivEntryDN : nextGrpEntryDN;
            // Repacks as Ccent << 13 plus the new ident, so the example above yields 8193. The
            // result comes only from the plan's ranges, with no check of whether that number is
            // already assigned.
            int idNew = (Ccent << 13) + Icent_new;
            return idNew.ToString();
        }

    }
}
