/*
 * Defines the one-byte error codes of an acknowledgement and the packed record that carries one,
 * followed by the PN, BN and BTN counters. Several alias names reuse the ERR_ values, so either
 * name compares equal.
 */
using System;
using System.Runtime.InteropServices;
namespace WELRITO.Protocal.Basic
{
    public enum HrnppAckError : byte
    {
        ERR_NONE,
        ERR_LENGTH,
        ERR_CHECKSUM,
        ERR_CONTENT, //Error content
        ERR_SEQUENCE, //Error SN
        // Names the channel (021) uses; Undefined: no check made yet.
        MessageExceedsMaximumLength = ERR_LENGTH,
        MessageRejected = ERR_CONTENT,
        OutOfSequenceNumber = ERR_SEQUENCE,
        DuplicateSequenceNumber = 5,
        Undefined = 0xFF
    }

    /// <summary>
    /// The fields total 1+1+2+2+2 = 8 bytes, the declared Size, and Pack = 1 leaves no padding
    /// between them.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 8, Pack = 1, CharSet=System.Runtime.InteropServices.CharSet.Unicode)]
    public struct HrnppAckInfo
    {
        public HrnppAckError error;
        public byte reserved;
        public UInt16 PN;
        public UInt16 BN;
        public UInt16 BTN;
    }
}
