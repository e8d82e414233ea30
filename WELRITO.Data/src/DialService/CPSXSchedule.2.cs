/*
 * A value-type record of team scale, team number, and the start numbers and counts for private and
 * group calls.
 */
namespace WELRITO.Data.DialService
{
    /// <summary>
    /// CPSX标准编号调度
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
