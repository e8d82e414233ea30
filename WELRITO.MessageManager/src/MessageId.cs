/*
 * Holds hexadecimal message codes counting up from 0x100001. Being const, their values are
 * compiled into calling code, so changing one means rebuilding those callers.
 */
namespace WELRITO.MessageManager
{
    /// <summary>
    /// Message类型
    /// </summary>
    public static class MessageId
    {
        public const int WaitingMessageId = 0x100001;
        /// <summary>
        /// Unlike the others this is a string holding the hex text, so it never equals an int code.
        /// </summary>
        public const string UpdateParamDocument = "0x100002";
        public const int RefreshMainView = 0x100003;
        public const int RestoreLinkEventHandler = 0x100004;
        public const int ImportOTAR = 0x100013;
        public const int CloseWindow = 0x100014;
        public const int ImportOTARRefresh = 0x100015;
        public const int ImportOTARSetData = 0x100016;
        public const int SetTableParamHeight = 0x100017;
        public const int AddSingleRowItemNode = 0x100018;
        public const int DeleteRowItemNode = 0x100019;
        public const int EditeRowItemNode = 0x10001A;
        public const int MoveUpOrDownItemNode = 0x10001B;
        public const int NodeReName = 0x10001C;
        public const int ResetDevice = 0x10001D;

    }
}
