using System.Runtime.InteropServices;
namespace WELRITO.Protocal.Basic
{
    /// <summary>
    /// With Pack = 1 the fields take exactly 20 bytes, matching Size. Moving or widening a field
    /// changes every later offset.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 20, Pack = 1, CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
    public struct HrnppHead
    {
        public byte head0;
        public byte head1;
        public byte version;
        public byte opcode;
        public byte Sid;
        public byte Did;
        public ushort PN;
        public ushort BN;
        public ushort BTN;
        public byte protocolType;
        public byte reserved0;
        public byte reserved1;
        public byte reserved2;
        public ushort msgLen;
        public ushort checkSum;
    }

    /// <summary>
    /// The four fields take 8 bytes, but Size = 10 makes the marshaled struct 10 bytes, the last
    /// two lying beyond msgLen.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 10, Pack = 1, CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
    struct HrnppPackageBlockInfo
    {
        public ushort PN;
        public ushort BN;
        public ushort BTN;
        public ushort msgLen;
    }


    public enum HrnppPackageError : byte
    {
        Package_Completed = 0, //Package is completed
        Package_NotCompleted = 1,
        PN_Different = 2,  //PN is not same
        BTN_Different = 3,	//BTN is not same
        BN_Not_Sequential = 4,	//BN is not sequential	
        // Names the channel (021) uses.
        OutOfSequenceNumber = BN_Not_Sequential,
        Undefined = 0xFF,
    }

    public enum HrnppOpcode : byte
    {
        /// <summary>
        /// Connection control codes count down from 0xFE, while the data codes are 0x00 and 0x01.
        /// </summary>
        CN_REQUEST = 0xFE,
        CN_ACCEPT  = 0xFD,
        CN_REJECT  = 0xFC,
        CN_CLOSE   = 0xFB,
        CN_CLOSE_ACK = 0xFA,
        DATA      = 0x00,
        DATA_NO_ACK = 0x01,
        ACK_DATA  = 0x10,
        ACK_ERROR = 0xFF,
        // Names the channel (021) uses: data with and without ACK, the connect answers, the ACKs;
        // S_KA_Response (keep-alive answer) and Undefined (nothing read yet) take unused codes.
        DataReqWithAck = DATA,
        DataReqWithoutAck = DATA_NO_ACK,
        S_CN_Response = CN_ACCEPT,
        S_ConnOrAppFailure = CN_REJECT,
        DataAck = ACK_DATA,
        ErrorReport = ACK_ERROR,
        S_KA_Response = 0xF9,
        Undefined = 0xF0
    }
}
