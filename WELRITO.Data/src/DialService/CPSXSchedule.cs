/*
 * Declares team levels 1 to 4 plus an empty level 5, with two aliases, and a plain mutable struct
 * holding a team's level, its number, and start numbers and counts for private and group calls.
 */
namespace WELRITO.Data.DialService
{
    /// <summary>
    /// 队伍级别
    /// </summary>
    public enum TeamLevel
    {
        FirstTeam = 1,
        SecondTeam = 2,
        ThirdTeam = 3,
        FourTeam = 4,
        EmptyTeam = 5,
        // names 056's QueryCPSXScheme uses
        FourthTeam = FourTeam, OutofTeam = EmptyTeam
    }

    /// <summary>
    /// CPSX号码分配
    /// </summary>
    public struct CPSXSchedule
    {
        public TeamLevel TeamScale;
        public int ContractionTeamNO;
        public int PrivCallStartNo;
        public int PrivCallNumber;
        public int GroupCallStartNo;
        public int GroupCallNumber;
    }
}
