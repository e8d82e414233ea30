using System;
using System.Linq;
using WELRITO.Protocal.Basic;
using WELRITO.Protocol.AppProtocol;
using Xunit;

namespace WELRITO.Tests
{
    public class ProtocolTests
    {
        // A command goes out as HRCPP (opcode + payload) inside HRNPP DATA frames split at the MTU;
        // the far side checks each frame, joins the package and reads the command back.
        [Fact]
        public void CommandRoundTripsThroughHrcppAndMultiBlockHrnpp()
        {
            var command = new WriteFilePackCommand { PackIndex = 7, Data = Enumerable.Range(0, 3000).Select(i => (byte)i).ToArray() };
            byte[] hrcpp = new Hrcpp().Encode(command.GetOpcode(), command.GetPayload(), command.GetPayload().Length);
            HrnppPackage sent = new Hrnpp().Encode(HrnppOpcode.DATA, hrcpp, hrcpp.Length);
            Assert.Equal(2, sent.GetCount());

            var receiver = new Hrnpp();
            var received = new HrnppPackage();
            HrnppPackageError packageError = HrnppPackageError.Package_NotCompleted;
            for (int i = 0; i < sent.GetCount(); i++)
            {
                byte[] frame = sent.GetBlock(i);
                HrnppAckError error = HrnppAckError.ERR_CONTENT;
                Assert.True(receiver.CheckMsgFormatValid(frame, (short)frame.Length, ref error));
                received.AddBlock(frame);
                Assert.Equal(i == sent.GetCount() - 1, received.IsPackageCompleted(ref packageError));
            }
            receiver.Decode(received, out byte[] joined);
            Assert.Equal(0, new Hrcpp().Decode(joined, joined.Length, out byte[] payload, out uint opcode));
            Assert.Equal(0x41F80005u, opcode);
            Assert.Equal(command.GetPayload(), payload);
        }

        // Every DATA frame is answered: a plain ACK for a good frame; a frame spoilt on the way
        // fails its checksum and gets an error ACK naming the error and the frame's PN.
        [Fact]
        public void AckAnswersGoodFrameAndReportsChecksumError()
        {
            var sender = new Hrnpp();
            var radio = new Hrnpp();
            byte[] frame = sender.Encode(HrnppOpcode.DATA, new byte[] { 1, 2, 3 }, 3).GetBlock(0);
            HrnppAckInfo ack = new HrnppAckInfo();
            Assert.True(sender.CheckAckData(radio.MakeAckData(frame, frame.Length, HrnppAckError.ERR_NONE), ref ack));

            frame[frame.Length - 1] ^= 0xFF;
            HrnppAckError error = HrnppAckError.ERR_NONE;
            Assert.False(radio.CheckMsgFormatValid(frame, (short)frame.Length, ref error));
            Assert.Equal(HrnppAckError.ERR_CHECKSUM, error);
            Assert.False(sender.CheckAckData(radio.MakeAckData(frame, frame.Length, error), ref ack));
            Assert.Equal(HrnppAckError.ERR_CHECKSUM, ack.error);
            Assert.Equal(1, ack.PN);
        }

        // The connect request is a valid header-only frame; the radio's CN_ACCEPT hands the session
        // id back in Did.
        [Fact]
        public void ConnectRequestAndAcceptCarryTheSessionId()
        {
            var host = new Hrnpp();
            byte[] request = host.MakeConnectData();
            HrnppOpcode opcode = HrnppOpcode.DATA;
            HrnppAckError error = HrnppAckError.ERR_CONTENT;
            Assert.True(Hrnpp.GetHrnppOpcode(request, ref opcode));
            Assert.Equal(HrnppOpcode.CN_REQUEST, opcode);
            Assert.True(host.CheckMsgFormatValid(request, (short)request.Length, ref error));

            byte sid = 0;
            Assert.False(host.IsConnectRequestAccepted(request, ref sid));
            byte[] accept = (byte[])request.Clone();
            accept[3] = (byte)HrnppOpcode.CN_ACCEPT;
            accept[5] = 0x42;
            Assert.True(host.IsConnectRequestAccepted(accept, ref sid));
            Assert.Equal(0x42, sid);
        }

        // The radio answers a request of the 0x0003 family with its opcode with bit 28 set
        // (0x0003001B gives 0x1003001B); the channel takes any other reply opcode for an event.
        [Fact]
        public void RadioInformationRepliesAreTheRequestWithBit28Set()
        {
            CommandBase[] commands =
            {
                new GetRadioIdCommand(), new BaseInforCommand(BaseInforItem.ModelNumber), new GetRadioAliasCommand(),
                new ChangeBaudrateCommand(Baud.Baud_115200, Databit.Databit_8, Parity.Parity_NONE, Stopbit.Stopbit_1),
            };
            foreach (CommandBase command in commands)
                Assert.Equal(command.GetOpcode() | 0x10000000, command.GetReplyOpcode());
        }
    }
}
