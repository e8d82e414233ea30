/*
 * Requests one base-information item. The payload is the item's 16-bit value, and the reply must
 * echo that item before its status is returned and its text is read by GetResultInformation.
 */
using System;
using System.Linq;
using System.Text;

namespace WELRITO.Protocol.AppProtocol
{
    public class BaseInforCommand : CommandBase
    {
        public BaseInforItem BaseItem { get; set; }

        public BaseInforCommand(BaseInforItem item)
        {
            BaseItem = item;
        }

        public override uint GetOpcode()
        {
            return 0x00030002;
        }

        public override byte[] GetPayload()
        {
            // On a little-endian host, BitConverter gives the low byte first and the reverse puts
            // the high byte first; e.g. 0x0102 becomes {0x01, 0x02}.
            byte[] payload = BitConverter.GetBytes((ushort)BaseItem);

            Array.Reverse(payload);

            return payload;
        }

        public override bool NeedResponse()
        {
            return true;
        }

        public override uint GetReplyOpcode()
        {
            return 0x10030002;
        }

        public override int CheckResonse(ResponseData responseData)
        {
            if (responseData == null || responseData.RecPayload == null)
            {
                return 0x20000002;
            }

            // Reply layout: bytes 0-1 hold the status and bytes 2-3 the echoed item, so at least
            // four bytes are expected. A different item yields 0x20000002; otherwise the status is
            // returned.
            UInt16 itemIndex = BitConverter.ToUInt16(responseData.RecPayload, 2);

            itemIndex = Protocal.Basic.ProtocolCommon.ConvertBig_LittleEnd(itemIndex);

            if (itemIndex != (UInt16)BaseItem)
            {
                return 0x20000002;
            }

            UInt16 temp = BitConverter.ToUInt16(responseData.RecPayload, 0);
            temp = Protocal.Basic.ProtocolCommon.ConvertBig_LittleEnd(temp);

            return temp;
        }

        public string GetResultInformation(ResponseData responseData)
        {
            // Bytes 4-5 give the text length in bytes, followed by 16-bit characters, each passed
            // through ConvertBig_LittleEnd. A length of 6 yields three characters from bytes 6 to
            // 11, and an odd length drops the last byte.
            UInt16 temp = BitConverter.ToUInt16(responseData.RecPayload, 4);
            temp = Protocal.Basic.ProtocolCommon.ConvertBig_LittleEnd(temp);

            char[] buff = new char[temp / 2];

            for (int i = 0; i < temp / 2; i++)
            {
                UInt16 temp2 = BitConverter.ToUInt16(responseData.RecPayload, 6 + i * 2);
                temp2 = Protocal.Basic.ProtocolCommon.ConvertBig_LittleEnd(temp2);
                buff[i] = Convert.ToChar(temp2);
            }

            return new string(buff);
        }
    }
}
