/*
 * Plain data holder: a correctness flag plus three long values, with no behavior of its own.
 */
namespace WELRITO.Special
{
    class MPT1343DialIdInfo
    {
        #region members
        public bool IsCorrect { get; set; }
        public long NP { get; set; }
        public long FN { get; set; }
        public long UN { get; set; }
        #endregion
       
    }
}
