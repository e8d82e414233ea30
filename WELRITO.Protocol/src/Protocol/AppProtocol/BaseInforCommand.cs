/*
 * Requests one base-information item by sending the item's numeric value as two byte-reversed
 * bytes under opcode 0x30002, expecting reply opcode 0x10030002. The reply payload holds a result
 * code in bytes 0 and 1, the echoed item in bytes 2 and 3, a body length in bytes 4 and 5, and the
 * body from offset 6. CheckResonse confirms the echo and returns the code, and the GetResult
 * methods then read the body, so they assume CheckResonse accepted the payload.
 */
using System.Text;
using System;
using System.Collections.Generic;
using WELRITO.Protocal.Basic;

namespace WELRITO.Protocol.AppProtocol
{
    /// <summary>
    /// BaseInforCommand
    /// </summary>
    public class BaseInforCommand : CommandBase
    {
        /// <summary>
        /// constructor
        /// </summary>
        public BaseInforCommand(BaseInforItem item) 
        {
            this.BaseItem = item ;
        }

        /// <summary>
        /// BaseItem
        /// </summary>
        public BaseInforItem BaseItem { get; set; }

        /// <summary>
        /// GetOpcode
        /// </summary>
        public override uint GetOpcode()
        {
            return 0x30002;
        }

        /// <summary>
        /// GetPayload
        /// </summary>
        public override byte[] GetPayload()
        {
            // Example: an item value of 0x0102 is sent as {0x01, 0x02} on a little-endian host.
            byte[] data = BitConverter.GetBytes((ushort)this.BaseItem);
            Array.Reverse(data);
            return data;
        }

        /// <summary>
        /// NeedResponse
        /// </summary>
        public override bool NeedResponse()
        {
            return true;
        }

        /// <summary>
        /// GetReplyOpcode
        /// </summary>
        public override uint GetReplyOpcode()
        {
            return 0x10030002;
        }

        /// <summary>
        /// CheckResonse
        /// </summary>
        public override int CheckResonse(ResponseData responseData)
        {
            // Checks run in order: missing payload, fewer than four bytes, then an item echo that
            // differs from BaseItem. Only after these is the byte-reversed code from bytes 0 and 1
            // returned.
            if (responseData == null || responseData.RecPayload == null)
            {
                return 0x20000002;
            }

            if (responseData.RecPayload.Length < 4)
            {
                return 0x20000003;
            }

            UInt16 sendItem = BitConverter.ToUInt16(responseData.RecPayload, 2);
            sendItem = ProtocolCommon.ConvertBig_LittleEnd(sendItem);

            if (sendItem != (UInt16)this.BaseItem)
            {
                return 0x20000002;
            }

            UInt16 retValue = BitConverter.ToUInt16(responseData.RecPayload, 0);
            retValue = ProtocolCommon.ConvertBig_LittleEnd(retValue);

            return retValue;
        }

        /// <summary>
        /// GetResultInformation
        /// </summary>
        public string GetResultInformation(ResponseData responseData)
        {
            // The body is read as byte-reversed 16-bit character codes, and an odd length drops
            // the last byte. Example: length 6 yields three characters from bytes 6 to 11.
            UInt16 len = BitConverter.ToUInt16(responseData.RecPayload, 4);
            len = ProtocolCommon.ConvertBig_LittleEnd(len);
            char[] information = new char[len/2];
            for (int i = 0; i < len / 2; i++)
            {
                UInt16 singleWord = BitConverter.ToUInt16(responseData.RecPayload, 6 + i * 2);
                singleWord = ProtocolCommon.ConvertBig_LittleEnd(singleWord);
                information[i] = Convert.ToChar(singleWord);
            }

            return new string(information);
        }

        /// <summary>
        /// GetResultData
        /// </summary>
        public Byte[] GetResultData(ResponseData responseData)
        {
            // Copies exactly the stated body length from offset 6; a length larger than the
            // payload holds makes Array.Copy throw.
            UInt16 len = BitConverter.ToUInt16(responseData.RecPayload, 4);
            len = ProtocolCommon.ConvertBig_LittleEnd(len);

            Byte[] byteData = new Byte[len];

            Array.Copy(responseData.RecPayload, 6, byteData, 0, len);

            return byteData;
        }

        /// <summary>
        /// GetResultDataUInt16
        /// </summary>
        public ushort GetResultDataUInt16(ResponseData responseData)
        {
            UInt16 len = BitConverter.ToUInt16(responseData.RecPayload, 4);
            len = ProtocolCommon.ConvertBig_LittleEnd(len);
            Byte[] byteData = new Byte[len];
            Array.Copy(responseData.RecPayload, 6, byteData, 0, len);

            // Takes the first two body bytes as one byte-reversed value; a body shorter than two
            // bytes makes BitConverter throw.
            UInt16 retValue = BitConverter.ToUInt16(byteData, 0);
            retValue = ProtocolCommon.ConvertBig_LittleEnd(retValue);

            return retValue;
        }

        /// <summary>
        /// GetFontLangIds
        /// </summary>
        public List<string> GetFontLangIds(ResponseData responseData)
        {
            // The count sits at bytes 8 and 9, and entry i keeps its ID in the first two of four
            // bytes starting at offset 12 + 4i. The loop stops at the first entry that would run
            // past the payload, so a count larger than the data yields fewer IDs, which are
            // returned as decimal strings.
            List<string> langs = new List<string>();
            UInt16 total = BitConverter.ToUInt16(responseData.RecPayload, 8);
            total = ProtocolCommon.ConvertBig_LittleEnd(total);

            for (int i = 0; i < total; i++)
            {
                if (12 + (i * 4) + 2 > responseData.RecPayload.Length)
                {
                    break;
                }

                UInt16 langID = BitConverter.ToUInt16(responseData.RecPayload, 12 + (i * 4));
                langID = ProtocolCommon.ConvertBig_LittleEnd(langID);

                langs.Add(langID.ToString());
            }

            return langs;
        }
    }
}
