/*
 * Lists the states of an Rcdb read or write.
 */
namespace WELRITO.Service.AppService
{
        public enum ReadWriteRcdbState
        {
            None = 0,
            Failed = 1,
            Finished = 2,
            Runing = 3
        }
}
