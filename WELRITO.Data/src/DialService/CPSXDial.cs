/*
 * Converts between eight-digit CPSX dial numbers and numeric air ids, in both directions, using a
 * formation plan of CPSXSchedule entries that gives each team its level and its private and group
 * ident ranges. A dial number is a three-digit fleet part (200–327), a two-digit team number
 * (20–79) and a three-digit unit part. The air id keeps fleet minus 200 above its low 13 bits and
 * an ident in those 13 bits. CalcAirId_CPSX and CalcDialId_CPSX route by id type to the private
 * and group routines, which find the team, map unit part to ident with the Matching* searches or
 * back with GetUNGN, and return negative error codes on failure. GetNextAirId steps an air id to
 * the next ident in the plan.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace WELRITO.Data.DialService
{
    /// <summary>
    /// 警察手台 拨号规则
    /// </summary>
    public class CPSXDial : DialBase
    {
        /// <summary>
        /// Backing field for Instance. It is created on the first read of Instance and returned on
        /// every later read. GetDialBase builds its own CPSXDial instead of reading Instance.
        /// </summary>
        private static CPSXDial _instance;
        /// <summary>
        /// 数据调度策略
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
        /// 车组编号数量 固定是60
        /// </summary>
        const int TotalNumTeam = 60;
        /// <summary>
        /// 集团车组 固定50个车组 人员容量 = 6*15*9 = 810
        /// </summary>
        const int FirstTeamCapacity = 810;
        /// <summary>
        /// 二级车组 固定5个车组 人员容量 = 3*15*9 = 405
        /// </summary>
        const int SecondTeamCapacity = 405;
        /// <summary>
        /// 三级车组 固定3个车组  人员容量 = 2*15*9 = 270
        /// </summary>
        const int ThirdTeamCapacity = 270;
        /// <summary>
        /// 四级车组 固定2个车组 人员容量 = 1*15*9 = 135
        /// </summary>
        const int FourthTeamCapacity = 135;


        /// <summary>
        /// 获取调度号码最小有效值
        /// </summary>
        /// <param name="ruleType">拨号规则类型</param>
        /// <param name="dialIdType">调度号码类型</param>
        /// <param name="isTrunk">中继</param>
        /// <returns>调度号码最小有效值</returns>
        public override string GetMinDialId(DialRuleType ruleType, DialIdType dialIdType, bool isTrunk)
        {
            // The result depends only on dialIdType. "20020200" is fleet 200, team 20, unit 200,
            // the lowest value of each part that the private check accepts. Group numbers start at
            // unit 900. Any other type gives an empty string.
            string id = string.Empty;
            switch (dialIdType)
            {
                case DialIdType.Private:
                case DialIdType.Alter:////备用个呼兼容0323200 -> 20020200
                    {
                        id = "20020200";
                        break;
                    }
                case DialIdType.Group:
                    {
                        id = "20020900";
                        break;
                    }
            }
            return id;
        }

        /// <summary>
        /// 获取调度号码最大有效值
        /// </summary>
        /// <param name="ruleType">拨号规则类型</param>
        /// <param name="dialIdType">调度号码类型</param>
        /// <returns>调度号码最大有效值 327 79 899</returns>
        public override string GetMaxDialId(DialRuleType ruleType, DialIdType dialIdType)
        {
            // These are the highest parts the checks accept: fleet 327, team 79, and unit 899 for
            // private or 999 for group. Other types give an empty string.
            string id = string.Empty;
            switch (dialIdType)
            {
                case DialIdType.Private:
                case DialIdType.Alter://备用个呼兼容0323200 -> 20020200
                    {
                        id = "32779899";
                        break;
                    }
                case DialIdType.Group:
                    {
                        id = "32779999";
                        break;
                    }
            }

            return id;
        }

        /// <summary>
        /// 数据拨号规则 电话号码转换成空口号码
        /// </summary>
        /// <param name="dialId">调度号码</param>
        /// <param name="idType">调度号码类型</param>
        /// <param name="airId">输出参数: 空口号码</param>
        /// <param name="CPSXFormationPlan">编队方案</param>
        /// <returns>正常:0  其他为错误码</returns>
        public override int CalcAirId_CPSX(string dialId, DialIdType idType, ref string airId, List<CPSXSchedule> CPSXFormationPlan)
        {
            int errCode = 0;
            // dialId must not be null, because Trim is called on it before any check. The trimmed
            // copy is what the private and group routines validate.
            string checkData = dialId.Trim();
            switch (idType)
            {
                case DialIdType.Private:
                    errCode = CalcPrivate_AirId(checkData, ref airId, CPSXFormationPlan);
                    break;
                case DialIdType.Group:
                    errCode = CalcGroup_AirId(checkData, ref airId, CPSXFormationPlan);
                    break;
                // Phone-network numbers are copied through unchanged and return before the prefix
                // normalisation below.
                case DialIdType.PSTN:
                case DialIdType.PABX:
                    airId = checkData;
                    return (int)0;
                default:
                    errCode = -7;
                    break;
            }
            #region 统一去掉前缀

            // TryParse always overwrites p, so the initial 1 never survives. An airId that does
            // not parse becomes "0", and leading zeros are dropped ("0012" becomes "12"). This
            // runs even when errCode is non-zero, so after a failed private or group conversion
            // airId is still rewritten from whatever the caller passed in.
            long p = 1;
            long.TryParse(airId, out p);
            airId = p.ToString();
            #endregion

            return errCode;
        }

        /// <summary>
        /// 数据拨号规则 手台号码转换成空口号码
        /// </summary>
        /// <param name="dialId">调度号码</param>
        /// <param name="airId">输出参数:空口号码</param>
        /// <param name="FormationPlan">编队方案</param>
        /// <returns>正常:0 其他为错误码</returns>
        private int CalcPrivate_AirId(string dialId, ref string airId, List<CPSXSchedule> FormationPlan)
        {
            //1.验证参数有效性
            if (dialId.Length != 8)
            {
                return -1;//手台长度不为8位
            }
            // long.TryParse rejects non-digit text after the length check. A leading sign such as
            // "-1234567" still parses and is then caught by the range checks.
            long active = 0;
            if (!long.TryParse(dialId, out active))
            {
                return -22;//手台非字节0-9
            }
            // Worked split: "20120204" gives fleet 201, team 20 and unit 204.
            int fn = int.Parse(dialId.Substring(0, 3));
            int FN = int.Parse(dialId.Substring(3, 2));
            int ui = int.Parse(dialId.Substring(5, 3));

            string VN = string.Empty;
            // The checks run in a fixed order: team number first (-3), then fleet (-2), then unit
            // (-4). The first rule that fails decides the code.
            if (FN < 20 || FN > 79)
            {
                return -3;//车组编号范围是20-79
            }
            if (fn < 200 || fn > 327)
            {
                return -2;
            }
            if (ui < 200 || ui > 899)
            {
                return -4;
            }

            //2.计算空口ID
            if (FormationPlan == null || FormationPlan.Count != TotalNumTeam)
            {
                return -20;//编队方案异常
            }


            // fleetBits is left unpadded because it forms the high bits of the final binary
            // string. Fleet 200 gives "0" and fleet 327 gives "1111111", which is 127.
            string fleetBits = Convert.ToString(fn - 200, 2);
            string identBits;
            string airIdBits;

            // If no plan entry has this team number, FirstOrDefault returns null. Reading
            // TeamScale then throws, and the catch turns that into -21. Any exception raised
            // inside GetIdent is mapped to -21 the same way.
            try
            {
                //找到车组和UI
                CPSXSchedule teamSchedule = FormationPlan.FirstOrDefault(x => x.ContractionTeamNO == FN);
                //如果超过员工数则返回错误
                if (teamSchedule.TeamScale == TeamLevel.SecondTeam && ui > 553 ||
                    teamSchedule.TeamScale == TeamLevel.ThirdTeam && ui > 435 ||
                    teamSchedule.TeamScale == TeamLevel.FourTeam && ui > 317)
                {
                    // Levels two to four have lower unit ceilings than the 899 range limit. A
                    // FirstTeam entry is bounded only by that limit.
                    return -21;
                }
                // VN starts empty, which GetIdent's success test depends on. A unit number with no
                // matching ident in the team's private range gives -21.
                if (teamSchedule.ContractionTeamNO != 0 && !GetIdent(teamSchedule, ref VN, DialIdType.Private, ui))
                {
                    return -21;
                }
            }
            catch (Exception)
            {
                return -21;
            }

            // Padding the ident to 13 bits makes the string equal to (fleet − 200) × 8192 + ident.
            // Example: fleet 201 ("1") and ident "0005" give "10000000000101", which is 8197.
            identBits = Convert.ToString(int.Parse(VN), 2).PadLeft(13, '0');
            airIdBits = (fleetBits + identBits);
            airId = Convert.ToInt32(airIdBits, 2).ToString();
            return 0;
        }

        /// <summary>
        /// 数据拨号规则 计算空口id
        /// </summary>
        /// <param name="dialId">调度号码</param>
        /// <param name="airId">输出参数:空口号码</param>
        /// <param name="FormationPlan">编队方案</param>
        /// <returns>正常:0 其他为错误码</returns>
        private int CalcGroup_AirId(string dialId, ref string airId, List<CPSXSchedule> FormationPlan)
        {
            //1.验证参数有效性
            if (dialId.Length != 8)
            {
                return -1;//长度不为8位
            }
            long active = 0;
            if (!long.TryParse(dialId, out active))
            {
                return -22;//非字节0-9
            }

            // Same three-part split as the private routine. Group unit numbers must fall in
            // 900–999 instead of 200–899.
            int fn = int.Parse(dialId.Substring(0, 3));
            int FN = int.Parse(dialId.Substring(3, 2));
            int ui = int.Parse(dialId.Substring(5, 3));

            string VN = string.Empty;
            if (FN < 20 || FN > 79)
            {
                return -3;//车组在20-79范围内
            }
            if (fn < 200 || fn > 327)
            {
                return -2;
            }
            // After this range check, levels two to four also apply their own lower group ceilings
            // inside the try below.
            if (ui < 900 || ui > 999)
            {
                return -4;
            }

            //判断该车组是否为编队状态
            if (FormationPlan == null || FormationPlan.Count != TotalNumTeam)
            {
                return -20;//编队方案异常
            }

            string fleetBits = Convert.ToString(fn - 200, 2);
            string identBits;
            string airIdBits;
            try
            {
                //找到车组和UI
                CPSXSchedule teamSchedule = FormationPlan.FirstOrDefault(x => x.ContractionTeamNO == FN);
                //如果超过员工数则返回错误
                if (teamSchedule.TeamScale == TeamLevel.SecondTeam && ui > 950 ||
                    teamSchedule.TeamScale == TeamLevel.ThirdTeam && ui > 933 ||
                    teamSchedule.TeamScale == TeamLevel.FourTeam && ui > 916)
                {
                    return -21;
                }
                if (teamSchedule.ContractionTeamNO != 0)
                {
                    // An odd team number at FirstTeam level is looked up with the cross-team
                    // formula, which uses offset 801. Every other team uses the level's ordinary
                    // group formula.
                    if (teamSchedule.ContractionTeamNO % 2 != 0 && teamSchedule.TeamScale == TeamLevel.FirstTeam)
                    {
                        //跨带ID
                        if (!GetIdent(teamSchedule, ref VN, DialIdType.CrossTeamGroup, ui))
                        {
                            return -21;
                        }
                    }
                    else
                    {
                        //普通ID
                        if (!GetIdent(teamSchedule, ref VN, DialIdType.Group, ui))
                        {
                            return -21;
                        }
                    }
                }

            }
            catch (Exception)
            {
                return -21;
            }
            //群组按照900-999计算
            identBits = Convert.ToString(int.Parse(VN), 2).PadLeft(13, '0');
            // Packed exactly as in the private case: (fleet − 200) × 8192 + ident.
            airIdBits = (fleetBits + identBits);
            airId = Convert.ToInt32(airIdBits, 2).ToString();
            return 0;
        }

        /// <summary>
        /// 根据车组和UI计算ident
        /// </summary>
        /// <param name="currentTeam">车组编队信息</param>
        /// <param name="ident">输出参数:计算出来的ident</param>
        /// <param name="idType">号码类型</param>
        /// <param name="UN">UI</param>
        /// <returns>正常:true 异常: false</returns>
        public bool GetIdent(CPSXSchedule currentTeam, ref string ident, DialIdType idType, int UN)
        {
            // Private ids are searched in [PrivCallStartNo, GroupCallStartNo). Group and
            // cross-team ids are searched in [GroupCallStartNo, GroupCallStartNo +
            // GroupCallNumber). Any other idType returns true and leaves ident untouched.
            switch (idType)
            {
                case DialIdType.Private:
                    //获取一码通ident
                    if (!MatchingCalcPrivateIdent(currentTeam.PrivCallStartNo, currentTeam.GroupCallStartNo, UN, currentTeam.TeamScale, ref ident))
                    {
                        return false;
                    }
                    break;
                case DialIdType.Group:
                    //获取群组ident
                    if (!MatchingCalcGroupIdent(currentTeam.GroupCallStartNo, currentTeam.GroupCallStartNo + currentTeam.GroupCallNumber, UN, currentTeam.TeamScale, ref ident))
                    {
                        return false;
                    }
                    break;
                case DialIdType.CrossTeamGroup:
                    //获取跨组ident
                    if (!MatchingCalcCrossGroupIdent(currentTeam.GroupCallStartNo, currentTeam.GroupCallStartNo + currentTeam.GroupCallNumber, UN, ref ident))
                    {
                        return false;
                    }
                    break;
            }
            return true;
        }

        /// <summary>
        /// 根据UI计算一码通ident
        /// </summary>
        /// <param name="startIdent"></param>
        /// <param name="endIdent"></param>
        /// <param name="userNum">UI</param>
        /// <param name="ident">输出参数:计算出的ident</param>
        /// <returns>正常:true 异常:false</returns>
        private bool MatchingCalcPrivateIdent(int startIdent, int endIdent, int userNum, TeamLevel teamScale, ref string ident)
        {
            // Returns the first i in [startIdent, endIdent) whose unit number, ((i − 1) mod
            // capacity) + 200, equals userNum. It is formatted to at least four digits. Example at
            // FirstTeam level: userNum 200 matches i = 1 ("0001"), and 204 matches i = 5 ("0005").
            // If the range starts at 811, userNum 200 matches i = 811.
            for (int i = startIdent; i < endIdent; i++)
            {
                if (teamScale == TeamLevel.FirstTeam && ((((i - 1) % FirstTeamCapacity) + 200) == userNum))
                {
                    ident = string.Format("{0:0000}", i);
                    break;
                }
                else if (teamScale == TeamLevel.SecondTeam && ((((i - 1) % SecondTeamCapacity) + 200) == userNum))
                {
                    ident = string.Format("{0:0000}", i);
                    break;
                }
                else if (teamScale == TeamLevel.ThirdTeam && ((((i - 1) % ThirdTeamCapacity) + 200) == userNum))
                {
                    ident = string.Format("{0:0000}", i);
                    break;
                }
                else if (teamScale == TeamLevel.FourTeam && ((((i - 1) % FourthTeamCapacity) + 200) == userNum))
                {
                    ident = string.Format("{0:0000}", i);
                    break;
                }


            }
            // Success is judged only by ident being non-empty, so callers must pass it in empty.
            // With no match it stays empty and the result is false.
            if (string.IsNullOrEmpty(ident))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 根据UI计算群组ident
        /// </summary>
        /// <param name="startIdent"></param>
        /// <param name="endIdent"></param>
        /// <param name="userNum">UI</param>
        /// <param name="ident">输出参数:计算出的ident</param>
        /// <returns>正常:true 异常:false</returns>
        private bool MatchingCalcGroupIdent(int startIdent, int endIdent, int userNum, TeamLevel teamScale, ref string ident)
        {
            // Same search with group offsets. At FirstTeam level the unit number is ((i − 701) mod
            // 810) + 900, so i = 701 gives 900 and i = 702 gives 901. C#'s % keeps the sign of the
            // dividend, so an i below the offset yields a value under 900 that a unit number of
            // 900–999 cannot match.
            for (int i = startIdent; i < endIdent; i++)
            {
                if (teamScale == TeamLevel.FirstTeam && ((((i - 701) % FirstTeamCapacity) + 900) == userNum))
                {
                    ident = string.Format("{0:0000}", i);
                    break;
                }
                else if (teamScale == TeamLevel.SecondTeam && ((((i - 355) % SecondTeamCapacity) + 900) == userNum))
                {
                    ident = string.Format("{0:0000}", i);
                    break;
                }
                else if (teamScale == TeamLevel.ThirdTeam && ((((i - 237) % ThirdTeamCapacity) + 900) == userNum))
                {
                    ident = string.Format("{0:0000}", i);
                    break;
                }
                else if (teamScale == TeamLevel.FourTeam && ((((i - 119) % FourthTeamCapacity) + 900) == userNum))
                {
                    ident = string.Format("{0:0000}", i);
                    break;
                }


            }

            if (string.IsNullOrEmpty(ident))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 根据UI计算跨组ident
        /// </summary>
        /// <param name="startIdent"></param>
        /// <param name="endIdent"></param>
        /// <param name="userNum">UI</param>
        /// <param name="ident">输出参数:计算出的ident</param>
        /// <returns>正常:true 异常:false</returns>
        private bool MatchingCalcCrossGroupIdent(int startIdent, int endIdent, int userNum, ref string ident)
        {
            for (int i = startIdent; i < endIdent; i++)
            {
                // Cross-team variant, always using FirstTeam capacity with offset 801, so i = 801
                // matches unit number 900.
                if ((((i - 801) % FirstTeamCapacity) + 900) == userNum)
                {
                    ident = string.Format("{0:0000}", i);
                    break;
                }
            }

            if (string.IsNullOrEmpty(ident))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 数据调度 计算DialId
        /// </summary>
        /// <param name="airId">空口ID</param>
        /// <param name="idType">ID类型</param>
        /// <param name="dialId">输出参数:计算出来的dialId</param>
        /// <param name="CPSXFormationPlan">编队方案</param>
        /// <returns>正常:0 异常: 错误码</returns>
        public override int CalcDialId_CPSX(string airId, DialIdType idType, ref string dialId, List<CPSXSchedule> CPSXFormationPlan)
        {
            // Non-empty airId inputs are trimmed inside the private and group routines. PSTN and
            // PABX values are copied as given. Unsupported types return -7, and dialId is left
            // unchanged.
            int errCode = 0;
            switch (idType)
            {
                case DialIdType.Private:
                    errCode = CalcPrivate_DialId(airId, ref dialId, CPSXFormationPlan);
                    break;
                case DialIdType.Group:
                    errCode = CalcGroup_DialId(airId, ref dialId, CPSXFormationPlan);
                    break;
                case DialIdType.PSTN:
                case DialIdType.PABX:
                    dialId = airId;
                    return (int)0;
                default:
                    errCode = -7;
                    break;
            }
            return errCode;
        }

        /// <summary>
        /// 数据调度 计算DialId 一码通
        /// </summary>
        /// <param name="airId">空口ID</param>
        /// <param name="dialId">输出参数:计算出来的dialId</param>
        /// <param name="FormationPlan">编队方案</param>
        /// <returns>正常:0 异常: 错误码</returns>
        private int CalcPrivate_DialId(string airId, ref string dialId, List<CPSXSchedule> FormationPlan)
        {
            //计算airId反推dialId
            string unitId = string.Empty;
            // Short ids are left-padded to seven digits, for example "8197" becomes "0008197". An
            // id longer than seven characters stays long and returns -15.
            airId = airId.Trim().PadLeft(7, '0');
            if (airId.Length != 7)
            {
                return -15;//空中口不为7位
            }
            try
            {
                // The value is written as at least 20 binary digits. The first seven give the
                // fleet offset and the next thirteen give the ident. Example: 8197 splits into
                // airFn 1 and airUI 5. Non-digit text makes int.Parse throw, and the catch returns
                // -17.
                string airTemp = Convert.ToString(int.Parse(airId), 2).PadLeft(20, '0');

                int airFn = Convert.ToInt32(airTemp.Substring(0, 7), 2);
                int airUI = Convert.ToInt32(airTemp.Substring(7, 13), 2);

                if (airFn < 0 || airFn > 127)
                {
                    return -16;//无效的仿真机号
                }
                if (airUI < 1 || airUI > 8100)
                {
                    return -17;//无效的hUI
                }

                // Adding 200 restores the three-digit fleet part, so airFn 1 becomes "201".
                int fn = airFn + 200;
                string FN = string.Format("{0:000}", fn);

                if (FormationPlan == null || FormationPlan.Count == 0)
                {
                    return -20;//编队方案错误
                }
                // The first team whose private range holds the ident wins. When none does, -17 is
                // returned and dialId keeps the value passed in.
                foreach (CPSXSchedule teamSchedule in FormationPlan)
                {
                    // The range test is half-open. The team number is appended in its plain
                    // decimal form without padding. Example: airUI 5 in a FirstTeam entry numbered
                    // 20 gives unit 204 and dialId "20120204".
                    if (airUI >= teamSchedule.PrivCallStartNo && airUI < teamSchedule.PrivCallStartNo + teamSchedule.PrivCallNumber)
                    {
                        if (!GetUNGN(teamSchedule, ref unitId, DialIdType.Private, airUI))
                        {
                            return -17;//转换失败
                        }
                        dialId = FN + teamSchedule.ContractionTeamNO + unitId;
                        return 0;
                    }
                }
                return -17;
            }
            catch (Exception)
            {

                return -17;
            }
        }

        /// <summary>
        /// 数据调度 计算DialId 群组
        /// </summary>
        /// <param name="airId">空口ID</param>
        /// <param name="dialId">输出参数:计算出来的dialId</param>
        /// <param name="FormationPlan">编队方案</param>
        /// <returns>正常:0 异常: 错误码</returns>
        private int CalcGroup_DialId(string airId, ref string dialId, List<CPSXSchedule> FormationPlan)
        {
            //计算airId反推dialId

            string unitId = string.Empty;
            airId = airId.Trim().PadLeft(7, '0');
            if (airId.Length != 7)
            {
                return -15;//空中口不为7位
            }
            try
            {
                string airTemp = Convert.ToString(int.Parse(airId), 2).PadLeft(20, '0');
                int airFn = Convert.ToInt32(airTemp.Substring(0, 7), 2);
                int airUI = Convert.ToInt32(airTemp.Substring(7, 13), 2);
                if (airFn < 0 || airFn > 127)
                {
                    return -16;//无效的仿真机号
                }
                if (airUI < 1 || airUI > 8100)
                {
                    return -17;//无效的hUI
                }

                int fn = airFn + 200;
                string FN = string.Format("{0:000}", fn);

                if (FormationPlan == null || FormationPlan.Count == 0)
                {
                    return -20;//编队方案错误
                }
                // As in the private case, no match leaves dialId unchanged and returns -17.
                foreach (CPSXSchedule teamSchedule in FormationPlan)
                {
                    if (airUI >= teamSchedule.GroupCallStartNo && airUI < teamSchedule.GroupCallStartNo + teamSchedule.GroupCallNumber)
                    {
                        DialIdType type = DialIdType.None;
                        // A team whose group range holds exactly 10 idents is decoded with the
                        // cross-team formula. Every other team uses its level's group formula.
                        if (teamSchedule.GroupCallNumber == 10)
                        {
                            type = DialIdType.CrossTeamGroup;
                        }
                        else
                        {
                            type = DialIdType.Group;
                        }
                        if (!GetUNGN(teamSchedule, ref unitId, type, airUI))
                        {
                            return -17;//转换失败
                        }
                        dialId = FN + teamSchedule.ContractionTeamNO + unitId;
                        return 0;
                    }
                }
                return -17;
            }
            catch (Exception)
            {

                return -17;
            }
        }

        /// <summary>
        /// 计算三位数
        /// </summary>
        /// <param name="currentTeam"></param>
        /// <param name="UnitId"></param>
        /// <param name="idType"></param>
        /// <param name="Ident"></param>
        /// <returns></returns>
        private bool GetUNGN(CPSXSchedule currentTeam, ref string UnitId, DialIdType idType, int Ident)
        {
            // GetUNGN inverts the Matching* formulas. For a private id the unit number is ((Ident
            // − 1) mod capacity) + 200, so ident 5 at FirstTeam level gives "204". Group ids use
            // the same per-level offsets as MatchingCalcGroupIdent. If the level matches none of
            // the four branches, UnitId keeps its input value.
            switch (idType)
            {
                case DialIdType.Private:
                    if (currentTeam.TeamScale == TeamLevel.FirstTeam)
                    {
                        UnitId = (((Ident - 1) % FirstTeamCapacity) + 200).ToString();
                    }
                    else
                        if (currentTeam.TeamScale == TeamLevel.SecondTeam)
                        {
                            UnitId = (((Ident - 1) % SecondTeamCapacity) + 200).ToString();
                        }
                        else
                            if (currentTeam.TeamScale == TeamLevel.ThirdTeam)
                            {
                                UnitId = (((Ident - 1) % ThirdTeamCapacity) + 200).ToString();
                            }
                            else
                                if (currentTeam.TeamScale == TeamLevel.FourTeam)
                                {
                                    UnitId = (((Ident - 1) % FourthTeamCapacity) + 200).ToString();
                                }
                    break;
                case DialIdType.Group:
                    if (currentTeam.TeamScale == TeamLevel.FirstTeam)
                    {
                        UnitId = (((Ident - 701) % FirstTeamCapacity) + 900).ToString();
                    }
                    else
                        if (currentTeam.TeamScale == TeamLevel.SecondTeam)
                        {
                            UnitId = (((Ident - 355) % SecondTeamCapacity) + 900).ToString();
                        }
                        else
                            if (currentTeam.TeamScale == TeamLevel.ThirdTeam)
                            {
                                UnitId = (((Ident - 237) % ThirdTeamCapacity) + 900).ToString();
                            }
                            else
                                if (currentTeam.TeamScale == TeamLevel.FourTeam)
                                {
                                    UnitId = (((Ident - 119) % FourthTeamCapacity) + 900).ToString();
                                }
                    break;
                case DialIdType.CrossTeamGroup:
                    // The cross-team formula does not check the level: ident 801 always gives
                    // "900".
                    UnitId = (((Ident - 801) % FirstTeamCapacity) + 900).ToString();
                    break;
            }
            // As with the Matching* searches, success means a non-empty UnitId, so callers pass in
            // an empty string.
            if (string.IsNullOrEmpty(UnitId))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 获取下一个ICC空中口ID
        /// </summary>
        /// <param name="airId">空口ID</param>
        /// <param name="idType">空口号码类型</param>
        /// <returns></returns>
        public override string GetNextAirId(string airId, DialIdType idType, object data = null)
        {

            // Only private and group ids are stepped. Any other type, or data that is not a
            // non-empty List<CPSXSchedule>, gives an empty string instead of an id.
            if (idType != DialIdType.Private &&
                idType != DialIdType.Group)
            {
                return string.Empty;
            }
            if (data == null || !(data is List<CPSXSchedule>))
            {
                return string.Empty;
            }
            List<CPSXSchedule> FormationPlan = data as List<CPSXSchedule>;
            if (FormationPlan == null || FormationPlan.Count == 0)
            {
                return string.Empty;
            }

            // The air id is padded and split into fleet and ident exactly as in
            // CalcPrivate_DialId. A parse failure gives an empty string.
            airId = airId.Trim().PadLeft(7, '0');
            if (airId.Length != 7)
            {
                return string.Empty;
            }

            int tempFN = 0;
            int tempUN = 0;

            try
            {
                string airTemp = Convert.ToString(int.Parse(airId), 2).PadLeft(20, '0');
                tempFN = Convert.ToInt32(airTemp.Substring(0, 7), 2);
                tempUN = Convert.ToInt32(airTemp.Substring(7, 13), 2);
            }
            catch
            {
                return string.Empty;
            }
            if (tempFN < 0 || tempFN > 127)
            {
                tempFN = 0;
            }





            // Teams are scanned in list order, using inclusive ranges and skipping teams whose
            // count is zero. An ident below a team's start jumps to that start, and an ident
            // before a team's end moves up by one. An ident equal to a team's end falls through to
            // the next team. Example with private ranges [1,810] and [811,1620]: 5 gives 6, and
            // 810 gives 811. The ids come out in ascending order only if the teams are listed by
            // ascending start.
            int UI = -1;
            for (int i = 0; i < FormationPlan.Count; i++)
            {
                var iStart = (idType == DialIdType.Private)
                                 ? FormationPlan[i].PrivCallStartNo
                                 : FormationPlan[i].GroupCallStartNo;
                var iEnd = (idType == DialIdType.Private)
                                 ? FormationPlan[i].PrivCallStartNo + FormationPlan[i].PrivCallNumber - 1
                                 : FormationPlan[i].GroupCallStartNo + FormationPlan[i].GroupCallNumber - 1;
                if (iEnd >= iStart)
                {
                    if (tempUN < iStart)
                    {
                        UI = iStart;
                        break;
                    }
                    else if (tempUN < iEnd)
                    {
                        UI = tempUN + 1;
                        break;
                    }
                }

            }

            // Past the last team the fn part moves on and the ident restarts at the first team's
            // start; incrementing from 127 wraps to 0. Count > 0 was checked, so FirstOrDefault is
            // not null here.
            if (UI < 0)
            {
                tempFN++;
                if (0x7f < tempFN) { tempFN = 0x00; }
                UI = (idType == DialIdType.Private)
                         ? FormationPlan.FirstOrDefault().PrivCallStartNo
                         : FormationPlan.FirstOrDefault().GroupCallStartNo;
            }

            // The fleet goes back above the 13 ident bits. Example: an ident of 1620 with fleet 0
            // has no next team, so the fleet becomes 1 and the ident becomes 1, giving (1 << 13) +
            // 1 = 8193.
            int returnValue = (tempFN << 13) + UI;
            return returnValue.ToString();
        }
    }
}
