/*
 * Builds a fleet plan and answers dial id queries from it. LoadCPSXScheme turns three nested
 * counts into fleets per level. FirstTeamFill adds the big fleets and ClassifyCreatFormation with
 * ScheduleFill adds the other levels; the team numbers are then padded up to 79 and the list is
 * kept in _cpsxSchemePlan. GetCPSXScheme, GetFirstDialId and JudgeDialNoInFormationPlan read that
 * field, so they give results only after a successful load. Every level spends 810 numbers per
 * ratio unit: 700+100+10 once, 354+51 twice, 236+34 three times, 118+17 six times.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.Data;
using WELRITO.Data.DialService;
using DotNet.Language;

namespace WELRITO.ComplexRule.Helpers
{
    /// <summary>
    /// 由CPSX组概预案信息建立CPSX方案 老代码
    /// </summary>   
    public class QueryCPSXScheme
    {
        #region variables
        private static QueryCPSXScheme _instance; //声明单件变量
        /// <summary>
        /// 建立方案共需要建立的编队数目
        /// </summary>
        private const int TotalNumTeam = 60;

        /// <summary>
        /// 大编队组呼号容量
        /// </summary>
        private const int FirstTeamCapacity = 810;

        /// <summary>
        /// 中编队PTT数量就是组呼个数
        /// </summary>
        private const int SecondTeamCapacity = 405;

        /// <summary>
        /// 小编队PTT数量就是组呼个数
        /// </summary>
        private const int ThirdTeamCapacity = 270;

        /// <summary>
        /// 微编队PTT数量就是组呼个数
        /// </summary>
        private const int FourthTeamCapacity = 135;

        /// <summary>
        /// 缺省CPSx私呼数据ID
        /// </summary>
        private const string _defaultCpsxPrivateContactId = "20020201";

        /// <summary>
        /// 缺省CPSx群呼数据ID
        /// </summary>
        private const string _defaultCpsxGroupContactId = "20020901";

        /// <summary>
        /// 缺省PSTN数据ID
        /// </summary>
        private const string _defaultPSTNIdUiValue = "00000000";

        /// <summary>
        /// 缺省PABX数据ID
        /// </summary>
        private const string _defaultPABXIdUiValue = "1000";

        /// <summary>
        /// cps组呼概 预方案表
        /// </summary>
        private List<CPSXSchedule> _cpsxSchemePlan;

        #endregion

        #region properties
        /// <summary>
        /// Created on first access; the single plan it holds is shared by every caller.
        /// </summary>
        public static QueryCPSXScheme Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new QueryCPSXScheme();
                }
                return _instance;
            }
        }
        #endregion

        #region function
        /// <summary>
        /// 由CPSX组概预案信息建立CPSX方案
        /// </summary>
        /// <param name="L">小编队数目</param>
        /// <param name="M">中编队数目</param>
        /// <param name="S">大编队数目</param>
        /// <returns>
        /// 0,正确；
        /// -19,比例不合理；
        /// -20,程序出错，通常是不可能出现的逻辑错误
        /// </returns>
        /// 
        public int LoadCPSXScheme(int L, int M, int S)
        {
            List<CPSXSchedule> FormationPlan = new List<CPSXSchedule>();
            int PrivCallInitialNum = 1;
            int FormationNumOfFirst;
            int formationNumOfSecond;
            int FormationNumOfThird;
            int FormationNumOfFourth;
            CPSXSchedule FormationNumOfFifth;

            // Valid input is 0 <= L <= M <= S, and the L > S test below is already implied by the
            // other two. Either rejection leaves any earlier plan stored.
            if ((L < 0) || (M < 0) || (S < 0))
            {
                return -19; //比例不合理
            }

            if ((L > M) || (M > S) || (L > S))
            {
                return -19; //比例不合理
            }

            // Capping comes after the order check and keeps the order, so (4, 12, 15) becomes (4,
            // 10, 10).
            if (L > 10)
            {
                L = 10;
            }

            if (M > 10)
            {
                M = 10;
            }

            if (S > 10)
            {
                S = 10;
            }

            // The levels share the ten units as L, M-L, S-M and 10-S, with 2, 2, 3 and 6 fleets
            // per unit. Example: L=1, M=2, S=4 gives 1 big pair, 2 second-level, 6 third-level and
            // 36 fourth-level fleets.
            FormationNumOfFirst = L;

            formationNumOfSecond = 2 * (M - L);

            FormationNumOfThird = 3 * (S - M);
 
            FormationNumOfFourth = 6 * (10 - S);

            //初始化方案

            //注：此处可以通过FormationPlan后面的TeamNo判断是否没有组满
            try
            {
                if (FormationNumOfFirst > 0)
                {
                    FirstTeamFill(FormationPlan, FormationNumOfFirst); //第一类型编队的次数 此时二类编队个数为0
                }

                // Each level resumes numbering from the last entry in the list, so these calls
                // must stay in this order; a level with count zero adds nothing.
                ClassifyCreatFormation(FormationPlan, TeamLevel.SecondTeam, formationNumOfSecond);

                ClassifyCreatFormation(FormationPlan, TeamLevel.ThirdTeam, FormationNumOfThird);

                ClassifyCreatFormation(FormationPlan, TeamLevel.FourthTeam, FormationNumOfFourth);

                // Padding is reached in cases such as L=M=S=10. There the 20 big-fleet entries
                // cover teams 20 to 39, and the loop adds empty placeholders for teams 40 to 79,
                // each starting at 8101.
                if (FormationPlan.Count < TotalNumTeam)
                {
                    PrivCallInitialNum = FormationPlan.Last().GroupCallStartNo + FormationPlan.Last().GroupCallNumber; //需要补充编队的表号起始位置

                    for (int NO = FormationPlan.Last().ContractionTeamNO + 1; NO < TotalNumTeam + 20; NO++)
                    {
                        FormationNumOfFifth = new CPSXSchedule();
                        FormationNumOfFifth.TeamScale = TeamLevel.OutofTeam; //预留剩余几类编队的预留状态
                        FormationNumOfFifth.PrivCallStartNo = PrivCallInitialNum;
                        FormationNumOfFifth.ContractionTeamNO = NO;
                        FormationNumOfFifth.PrivCallNumber = 0;
                        FormationNumOfFifth.GroupCallNumber = 0;
                        FormationNumOfFifth.GroupCallStartNo = PrivCallInitialNum;

                        FormationPlan.Add(FormationNumOfFifth);
                    }
                }
            }
            catch (Exception)
            {
                // Any exception while building returns -20 without replacing the previously stored
                // plan.
                return -20; //程序出错
            }
            _cpsxSchemePlan = FormationPlan; //_cpsxSchemePlan保存方案

            return 0;//正确
        }

        /// <summary>
        /// 获得组概方案
        /// </summary>
        /// <returns>
        /// 组概方案List
        /// null,为空
        /// </returns>
        public List<CPSXSchedule> GetCPSXScheme()
        {
            // Null until LoadCPSXScheme first returns 0.
            return _cpsxSchemePlan;
        }

        /// <summary>
        /// 获得建立同行编队的idstart码int型
        /// </summary>
        /// <param name="dialIdType">特殊id类型</param>
        ///<returns>建立同行编队的IDStart,错误则返回""</returns>
        public string GetFirstDialId(DialIdType dialIdType)
        {
            // Without a loaded plan every type returns an empty string, including the fixed
            // defaults below, which do not otherwise depend on the plan.
            if (_cpsxSchemePlan == null)
            {
                return "";
            }
            string iDstart = "";


            if (dialIdType == DialIdType.CpsxPrivateContactId)
            {
                return _defaultCpsxPrivateContactId;
            }
            if (dialIdType == DialIdType.CpsxGroupContactId)
            {
                return _defaultCpsxGroupContactId;
            }
            if (dialIdType == DialIdType.Pstn)
            {
                return _defaultPSTNIdUiValue;
            }
            if (dialIdType == DialIdType.Pabx)
            {
                return _defaultPABXIdUiValue;
            }

            //组概配置状态                    
            if (dialIdType == DialIdType.FormationGroupCallNum)
            {
                // Returns localized text from the language package rather than a number.
                return LanguagePackage.FindKey("FleetCall");
            }

            // Any other type gets the empty string.
            return iDstart;
        }     

        /// <summary>
        /// 按编队等级建立编队
        /// </summary>
        /// <param name="FormationPlan">待建立方案</param>
        /// <param name="teamLev">编队等级</param>
        /// <param name="teamNum">编队数量</param>
        private void ClassifyCreatFormation(List<CPSXSchedule> FormationPlan, TeamLevel teamLev, int teamNum)
        {
            // An empty list starts numbering at 1, with team 20 as the last used. Otherwise
            // numbering resumes right after the last entry's group range. Example: after one big
            // pair the next start is 801+10 = 811, and the last team is 21.
            int PrivCallInitialNum = 1;
            int currentTeamNo = 20;
            if (teamNum > 0)
            {
                if (FormationPlan.Any())
                {
                    PrivCallInitialNum = FormationPlan.Last().GroupCallStartNo + FormationPlan.Last().GroupCallNumber; //需要补充编队的表号起始位置
                    currentTeamNo = FormationPlan.Last().ContractionTeamNO;
                }
                ScheduleFill(FormationPlan, teamLev, teamNum, PrivCallInitialNum, currentTeamNo);
            }
        }
        /// <summary>
        /// 方案中建立大编队的部分
        /// </summary>
        /// <param name="FormationPlan">需要建立的方案</param>
        /// <param name="teamNum">需要建立的编队数目</param>
        private void FirstTeamFill(List<CPSXSchedule> FormationPlan, int teamNum)
        {
            int PrivCallInitialNum = 1;

            // Each unit adds an even entry with 700 private and 100 group numbers, then an odd
            // entry with 10 group numbers, each starting where the previous one ended. Example:
            // entry 0 starts at 1 as team 20, and entry 1 starts at 801 as team 21. A second pair
            // would start at 811 as teams 22 and 23.
            for (int iFirstPlanNum = 0; iFirstPlanNum < 2 * teamNum; iFirstPlanNum++)
            {
                CPSXSchedule newFillItem = new CPSXSchedule();

                newFillItem.TeamScale = TeamLevel.FirstTeam;

                if (iFirstPlanNum == 0)
                {
                    newFillItem.PrivCallStartNo = PrivCallInitialNum;
                }
                else
                {
                    newFillItem.PrivCallStartNo = FormationPlan[iFirstPlanNum - 1].PrivCallNumber + FormationPlan[iFirstPlanNum - 1].GroupCallNumber + FormationPlan[iFirstPlanNum - 1].PrivCallStartNo; //为上一个方案的起始组呼好起始
                }

                if (iFirstPlanNum % 2 == 0)
                {
                    // A pair spans 810 numbers, so (start-1)/810 is the pair index and the even
                    // entry takes team 20 plus twice that.
                    newFillItem.ContractionTeamNO = 20 + 2 * ((newFillItem.PrivCallStartNo - 1) / FirstTeamCapacity);
                    newFillItem.PrivCallNumber = 700;
                    newFillItem.GroupCallNumber = 100;
                }
                else
                {
                    // The odd entry starts 800 after its pair begins, hence the 801 offset.
                    newFillItem.ContractionTeamNO = 21 + 2 * ((newFillItem.PrivCallStartNo - 801) / FirstTeamCapacity);
                    newFillItem.PrivCallNumber = 0;
                    newFillItem.GroupCallNumber = 10;
                }

                newFillItem.GroupCallStartNo = newFillItem.PrivCallNumber + newFillItem.PrivCallStartNo;

                FormationPlan.Add(newFillItem); //填充大编队的组概方案
            }
        }
        /// <summary>
        /// 建立指定类型的编队方案
        /// </summary>
        /// <param name="FormationPlan">已经建立的方案内容</param>
        /// <param name="teamLev">编队类型</param>
        /// <param name="teamNum">编队组数</param>
        /// <param name="PrivCallInitialNum">组呼号起始号码</param>
        /// <param name="currentTeamNo">当前方案内已经分配的最后一个编队号码，定位用</param>
        private void ScheduleFill(List<CPSXSchedule> FormationPlan, TeamLevel teamLev, int teamNum, int PrivCallInitialNum, int currentTeamNo)
        {
            int teamCapacity = 0;
            int divideNum = 0;
            int groupCallNum = 0;

            if (teamLev == TeamLevel.SecondTeam)
            {
                teamCapacity = SecondTeamCapacity;
            }
            else
            {
                if (teamLev == TeamLevel.ThirdTeam)
                {
                    teamCapacity = ThirdTeamCapacity;
                }
                else
                {
                    teamCapacity = FourthTeamCapacity;
                }
            }
            // Rounds capacity/8 to the nearest whole number: 405 gives 51, 270 gives 34 and 135
            // gives 17. The remainders 354, 236 and 118 in groupCallNum become the private counts
            // below.
            divideNum = (teamCapacity + 4) / 8; //组呼数量约为编队容量的1/8
            groupCallNum = teamCapacity - divideNum; //剩余部分为私呼数量

            {
                for (int iFillNum = 0; iFillNum < teamNum; iFillNum++)
                {
                    CPSXSchedule newTetraCpsItem = new CPSXSchedule();
                    newTetraCpsItem.TeamScale = teamLev;
                    newTetraCpsItem.PrivCallStartNo = (int)(PrivCallInitialNum + teamCapacity * iFillNum);
                    // Team numbers follow the position in the number space at this level's
                    // capacity, not the count of entries. Example: a fourth-level fleet starting
                    // at 811 is team 20 + 810/135 = 26.
                    newTetraCpsItem.ContractionTeamNO = 20 + (int)((newTetraCpsItem.PrivCallStartNo - 1) / teamCapacity);

                    // When the first fleet's team number jumps past the next free one,
                    // placeholders with no numbers fill the gap. Example: after second-level teams
                    // 20 and 21, fourth-level numbering starts at team 26, so teams 22 to 25
                    // become placeholders.
                    if (newTetraCpsItem.ContractionTeamNO > currentTeamNo + 1 && iFillNum == 0)
                    {
                        for (int j = currentTeamNo + 1; j < newTetraCpsItem.ContractionTeamNO; j++)
                        {
                            CPSXSchedule newFillItem = new CPSXSchedule();

                            newFillItem.TeamScale = TeamLevel.OutofTeam;
                            newFillItem.PrivCallStartNo = PrivCallInitialNum;
                            newFillItem.ContractionTeamNO = j;
                            newFillItem.PrivCallNumber = 0;
                            newFillItem.GroupCallNumber = 0;
                            newFillItem.GroupCallStartNo = PrivCallInitialNum;

                            FormationPlan.Add(newFillItem); //填充空缺编队
                        }
                    }

                    newTetraCpsItem.PrivCallNumber = (int)(groupCallNum);
                    newTetraCpsItem.GroupCallNumber = (int)(divideNum);
                    newTetraCpsItem.GroupCallStartNo = newTetraCpsItem.PrivCallNumber + newTetraCpsItem.PrivCallStartNo;

                    FormationPlan.Add(newTetraCpsItem);
                }
            }
        }

        /// <summary>
        /// 判断organizeNumber的合法性
        /// </summary>
        /// <param name="dialId"></param>
        /// <param name="idType"></param>
        /// <returns>true合法,false不合法</returns>
        public bool JudgeDialNoInFormationPlan(string dialId, DialIdType idType)
        {
            // Only private and group contact ids are checked; every other type passes.
            if (idType != DialIdType.CpsxPrivateContactId && idType != DialIdType.CpsxGroupContactId)
            {
                return true;
            }
            if (dialId.Length < 8)
            {
                return false;
            }

            List<CPSXSchedule> formationPlan = _cpsxSchemePlan;
            // The layout is 3 digits trunking, 2 digits fleet, 3 digits terminal. A non-digit
            // among the first 8 characters makes the id invalid.
            int trunking;
            int FleetNum;
            int TerminalNumber;
            // Example: "21030560" splits into trunking 210, fleet 30 and terminal 560.
            if (!int.TryParse(dialId.Substring(0, 3), out trunking) ||
                !int.TryParse(dialId.Substring(3, 2), out FleetNum) ||
                !int.TryParse(dialId.Substring(5, 3), out TerminalNumber))
            {
                return false;
            }
            string ident = string.Empty;
            // Together with the check above, the id must be exactly 8 characters long.
            if (dialId.Length != 8)
            {
                return false;
            }
            if (FleetNum < 20 || FleetNum > 79)
            {
                return false;
            }
            if (trunking < 200 || trunking > 327)
            {
                return false;
            }
            // Requires a loaded plan with exactly 60 entries.
            if (formationPlan == null || formationPlan.Count != TotalNumTeam)
            {
                return false;
            }

            CPSXSchedule cPSXSchedule = formationPlan.FirstOrDefault(x => (x.ContractionTeamNO == FleetNum)); //首先定位编队裸号对应的方案中的位置

            // An entry reporting team number 0 is rejected.
            if (cPSXSchedule.ContractionTeamNO == 0)
            {
                return false;
            }
            // Terminal limits by level are 553 for second, 435 for third and 317 for fourth. Big
            // fleets and placeholders have no limit here. Example: terminal 560 in a third-level
            // team fails.
            if ((cPSXSchedule.TeamScale == TeamLevel.SecondTeam && TerminalNumber > 405 + 148) ||
                (cPSXSchedule.TeamScale == TeamLevel.ThirdTeam && TerminalNumber > 270 + 165) ||
                (cPSXSchedule.TeamScale == TeamLevel.FourthTeam && TerminalNumber > 135 + 182))
            {
                return false;
            }
            // Private ids also need a terminal from 200 to 899 and a successful CPSXDial lookup;
            // the ident it fills is discarded.
            if (idType == DialIdType.CpsxPrivateContactId)
            {
                if (TerminalNumber < 200 || TerminalNumber > 899)
                {
                    return false;
                }
                if (!CPSXDial.Instance.GetIdent(cPSXSchedule, ref ident, idType, TerminalNumber))
                {
                    return false;
                }
            }
            else if (idType == DialIdType.CpsxGroupContactId)
            {
                // In plans built here only the odd big-fleet entries hold exactly 10 group
                // numbers, so they are checked as channel numbers and all other entries as group
                // contact ids.
                if (cPSXSchedule.GroupCallNumber == 10)//这条记录是npanz
                {
                    if (!CPSXDial.Instance.GetIdent(cPSXSchedule, ref ident, DialIdType.FormationChannelNum, TerminalNumber))
                    {
                        return false;
                    }
                }
                else if (!CPSXDial.Instance.GetIdent(cPSXSchedule, ref ident, DialIdType.CpsxGroupContactId, TerminalNumber))
                {
                    return false;
                }
            }

            return true;
        }

        #endregion
    }
}
