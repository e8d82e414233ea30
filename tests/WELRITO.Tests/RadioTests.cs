using System;
using System.Linq;
using RadioStandIn;
using WELRITO.Communication;
using WELRITO.Protocol.AppProtocol;
using Xunit;

namespace WELRITO.Tests
{
    // 021's ApplicationChannel and 031's commands against the radio stand-in, over the stand-in
    // channel (Mono's SerialPort cannot open a pty here).
    public class RadioTests
    {
        static ApplicationChannel Connect(StandInChannel line)
        {
            var channel = new ApplicationChannel(line);
            Assert.Equal((int)CommandResult.Success, channel.Connect());
            return channel;
        }

        [Fact]
        public void ReadsBasicInfoAndLicenceFeatures()
        {
            var line = new StandInChannel();
            line.Radio.Info[(ushort)BaseInforItem.ModelNumber] = "PD-100";
            line.Radio.LicenseFeatures.AddRange(new[] { "1502", "1506" });
            ApplicationChannel channel = Connect(line);

            var model = new BaseInforCommand(BaseInforItem.ModelNumber);
            ResponseData response = channel.SendCommand(model);
            Assert.Equal(CommandResult.Success, response.Result);
            Assert.Equal("PD-100", model.GetResultInformation(response));

            var licence = new BaseInforCommand(BaseInforItem.LicenseFeature);
            response = channel.SendCommand(licence);
            Assert.Equal(new byte[] { 0x01, 0x40, 0x00 }, licence.GetResultData(response));

            Assert.NotEqual(CommandResult.Success, channel.SendCommand(new BaseInforCommand(BaseInforItem.SN)).Result);
            channel.Disconnect();
        }

        [Fact]
        public void ReadModeNeedsTheRightPassword()
        {
            var line = new StandInChannel();
            line.Radio.Password = "1234";
            line.Radio.Files[1] = new byte[] { 1, 2, 3 };
            ApplicationChannel channel = Connect(line);

            ResponseData response = channel.SendCommand(new EnterReadModeCommand());
            Assert.Equal((int)CommandResult.NeedPassword, response.ErrorCode);
            Assert.Equal(CommandResult.ErrorAgvNack, channel.SendCommand(new SendReadCPSPasswordCommand("4321")).Result);
            Assert.NotEqual(CommandResult.Success, channel.SendCommand(new ReadFileHeadCommand(1, 1024)).Result);

            Assert.Equal(CommandResult.Success, channel.SendCommand(new SendReadCPSPasswordCommand("1234")).Result);
            var head = new ReadFileHeadCommand(1, 1024);
            response = channel.SendCommand(head);
            Assert.Equal(CommandResult.Success, response.Result);
            Assert.Equal(3, head.GetFileSize(response));
            channel.Disconnect();
        }

        [Fact]
        public void WrittenFileReadsBackInPacks()
        {
            const ushort mtu = 1024;
            byte[] file = Enumerable.Range(0, 2500).Select(i => (byte)(i * 7)).ToArray();
            var line = new StandInChannel();
            ApplicationChannel channel = Connect(line);

            Assert.Equal(CommandResult.Success, channel.SendCommand(new EnterWriteModeCommand()).Result);
            Assert.Equal(CommandResult.Success, channel.SendCommand(new WriteFileHeadCommand(4, (uint)file.Length, mtu)).Result);
            var pack = new WriteFilePackCommand();
            for (int index = 1; (index - 1) * mtu < file.Length; index++)
            {
                pack.PackIndex = index;
                pack.Data = file.Skip((index - 1) * mtu).Take(mtu).ToArray();
                Assert.Equal(CommandResult.Success, channel.SendCommand(pack).Result);
            }
            Assert.Equal(CommandResult.Success, channel.SendCommand(new ExitModeCommand(ExitModeStatus.Write, ExitModeReason.Success)).Result);

            Assert.Equal(CommandResult.Success, channel.SendCommand(new EnterReadModeCommand()).Result);
            var head = new ReadFileHeadCommand(4, mtu);
            ResponseData response = channel.SendCommand(head);
            Assert.Equal(file.Length, head.GetFileSize(response));
            byte[] read = new byte[0];
            var readPack = new ReadFilePackCommand(1);
            for (int index = 1; read.Length < file.Length; index++)
            {
                readPack.PackIndex = index;
                response = channel.SendCommand(readPack);
                Assert.Equal(CommandResult.Success, response.Result);
                read = read.Concat(readPack.GetPackData(response)).ToArray();
            }
            Assert.Equal(file, read);
            channel.Disconnect();
        }
    }
}
