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
        /// <summary>
        /// The handshake's result comes back as an int, so Success is cast before the comparison.
        /// Every later command must go through the returned channel.
        /// </summary>
        static ApplicationChannel Connect(StandInChannel line)
        {
            var channel = new ApplicationChannel(line);
            Assert.Equal((int)CommandResult.Success, channel.Connect());
            return channel;
        }

        [Fact]
        public void WrittenFileReadsBackInPacks()
        {
            const ushort mtu = 1024;
            // Each byte is i * 7 truncated to a byte, so neighbouring packs hold different data
            // and a misplaced pack shows up.
            byte[] file = Enumerable.Range(0, 2500).Select(i => (byte)(i * 7)).ToArray();
            var line = new StandInChannel();
            ApplicationChannel channel = Connect(line);

            Assert.Equal(CommandResult.Success, channel.SendCommand(new EnterWriteModeCommand()).Result);
            Assert.Equal(CommandResult.Success, channel.SendCommand(new WriteFileHeadCommand(4, (uint)file.Length, mtu)).Result);
            var pack = new WriteFilePackCommand();
            // Packs are numbered from 1, and the loop runs while the pack's offset is inside the
            // file: offsets 0, 1024 and 2048 give three packs, and the last one carries 452 bytes.
            // One command object is reused with a new index and new data each time.
            for (int index = 1; (index - 1) * mtu < file.Length; index++)
            {
                pack.PackIndex = index;
                pack.Data = file.Skip((index - 1) * mtu).Take(mtu).ToArray();
                Assert.Equal(CommandResult.Success, channel.SendCommand(pack).Result);
            }
            // Write mode is closed with a Success reason before read mode is entered.
            Assert.Equal(CommandResult.Success, channel.SendCommand(new ExitModeCommand(ExitModeStatus.Write, ExitModeReason.Success)).Result);

            Assert.Equal(CommandResult.Success, channel.SendCommand(new EnterReadModeCommand()).Result);
            var head = new ReadFileHeadCommand(4, mtu);
            ResponseData response = channel.SendCommand(head);
            Assert.Equal(file.Length, head.GetFileSize(response));
            byte[] read = new byte[0];
            var readPack = new ReadFilePackCommand(1);
            // Packs are appended until at least the file's length has been collected, so the
            // number of packs depends on the sizes the radio returns.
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

        [Fact]
        public void APackLongerThanOneProtocolBlockReadsBackWhole()
        {
            const ushort mtu = 2048;
            byte[] file = Enumerable.Range(0, 2500).Select(i => (byte)(i * 3)).ToArray();
            var line = new StandInChannel();
            line.Radio.Files[4] = file;
            ApplicationChannel channel = Connect(line);

            Assert.Equal(CommandResult.Success, channel.SendCommand(new EnterReadModeCommand()).Result);
            // The head's response is not checked; the command is sent so the read that follows has
            // a file and an MTU to work with.
            channel.SendCommand(new ReadFileHeadCommand(4, mtu));
            var readPack = new ReadFilePackCommand(1);
            ResponseData response = channel.SendCommand(readPack);
            Assert.Equal(CommandResult.Success, response.Result);
            // With a 2048 MTU, pack 1 must hold the file's first 2048 of its 2500 bytes in a
            // single response.
            Assert.Equal(file.Take(mtu), readPack.GetPackData(response));
            channel.Disconnect();
        }
    }
}
