/*
 * Asks the device to switch serial settings by sending baud, data bits, parity and stop bits as
 * one byte each under opcode 0x30006. The reply under 0x10030006 counts as success only when it
 * echoes the same four values.
 */
using System.IO;

namespace WELRITO.Protocol.AppProtocol
{
    /// <summary> ChangeBaudrateCommand </summary>
    public class ChangeBaudrateCommand : CommandBase
    {
        /// <summary> constructor </summary>
        public ChangeBaudrateCommand(Baud baud, Databit databit, Parity parity, Stopbit stopbit)
        {
            this.Baud = baud;
            this.Databit = databit;
            this.Parity = parity;
            this.Stopbit = stopbit;
        }

        /// <summary> Baud </summary>
        public  Baud Baud { get; private set; }

        /// <summary> Databit </summary>
        public Databit Databit { get; private set; }

        /// <summary> Parity </summary>
        public Parity Parity { get; private set; }

        /// <summary> Stopbit </summary>
        public Stopbit Stopbit { get; private set; }

        /// <summary> GetOpcode </summary>
        public override uint  GetOpcode()
        {
            return 0x30006;
        }

        /// <summary> GetPayload </summary>
        public override byte[] GetPayload()
        {
            // The byte order sent is baud, data bits, parity, stop bits, each the enum's value
            // cast to a byte.
            MemoryStream ms = new MemoryStream();
            ms.WriteByte((byte)this.Baud);
            ms.WriteByte((byte)this.Databit);
            ms.WriteByte((byte)this.Parity);
            ms.WriteByte((byte)this.Stopbit);

            return ms.ToArray();
        }

        /// <summary> NeedResponse </summary>
        public override bool NeedResponse()
        {
            return true;
        }

        /// <summary> GetReplyOpcode </summary>
        public override uint GetReplyOpcode()
        {
            return 0x10030006;
        }

        /// <summary> CheckResonse </summary>
        public override int CheckResonse(ResponseData responseData)
        {
            if (responseData == null || responseData.RecPayload == null)
            {
                return 0x20000002;
            }

            // The reply must be exactly six bytes, and its first two are not examined. Bytes 2 to
            // 5 must echo the settings in the order GetPayload wrote them, giving -1 on any
            // mismatch and 0 otherwise.
            if (responseData.RecPayload.Length != 6)
            {
                return 0x20000003;
            }

            int index = 2;
            Baud b = (Baud)responseData.RecPayload[index++];
            Databit db = (Databit)responseData.RecPayload[index++];
            Parity pa = (Parity)responseData.RecPayload[index++];
            Stopbit sb = (Stopbit)responseData.RecPayload[index++];

            if (b != this.Baud || db != this.Databit || pa != this.Parity || sb != this.Stopbit)
            {
                return -1;
            }

            return 0;
        }
    }
}
