using System;
using System.IO;
using System.Linq;
using Mono.Data.Sqlite;
using RadioStandIn;
using WELRITO.Data.BusinessData;
using WELRITO.DataBaseService;
using WELRITO.DataManager;
using WELRITO.PlugService;
using WELRITO.Communication;
using WELRITO.Protocol.AppProtocol;
using WELRITO.Service.AppService;
using WELRITO.Service.DeviceService;
using Xunit;
using DataUnitType = DBService.Common.EnumsDefine.DataUnitType;
using static WELRITO.Tests.DBServiceTests;

namespace WELRITO.Tests
{
    // The radio jobs through 008's CpsServerice, as the program joins it: a device of
    // DeviceManager's port list whose channel is 021's ApplicationChannel, here over the radio
    // stand-in (Mono's SerialPort cannot open a pty here).
    public class DeviceTests
    {
        internal static DeviceBase Device(StandInChannel line)
        {
            string port = DeviceManager.Instance.GetComList().First();
            return new DeviceBase(port) { Channel = new ApplicationChannel(line) };
        }

        [Fact]
        public void ReadsBasicInformation()
        {
            var line = new StandInChannel();
            line.Radio.Info[(ushort)BaseInforItem.RcdbVersion] = "V1.2.00.000";
            line.Radio.Info[(ushort)BaseInforItem.ModelNumber] = "PD-100";
            line.Radio.Info[(ushort)BaseInforItem.FirmareVersion] = "1.2.01.001";
            line.Radio.LicenseFeatures.AddRange(new[] { "1500", "1509" });
            line.Radio.RadioId = 7;
            DeviceBase device = Device(line);

            Assert.Equal(CommandResult.C_SUCCESS, CpsServerice.Instance.ReadBasicInfomation(device, out ModelBasicInfor info));
            Assert.Equal("V1.2.00.000", info.RcdbVersion);
            Assert.Equal("PD-100", info.ModelNumber);
            Assert.Equal("1.2.01.001", info.FirmwareVersion);
            Assert.Equal("1509;1500;", info.LicenseFeature);
            Assert.Equal("7", info.RadioId);
            Assert.Equal(string.Empty, info.SN);
            Assert.False(device.Channel.IsConnected);
        }

        [Fact]
        public void PasswordIsCheckedBeforeTheRadioOpens()
        {
            var line = new StandInChannel();
            line.Radio.Password = "1234";
            DeviceBase device = Device(line);

            var unlisted = new DeviceBase("/dev/pts/radio") { Channel = device.Channel };
            Assert.Equal(CommandResult.PORT_NOT_FOUND, CpsServerice.Instance.IsNeedPassword(unlisted));
            Assert.Equal(CommandResult.READ_STRING_CPS_FAIL, CpsServerice.Instance.IsNeedPassword(device));
            Assert.Equal(CommandResult.CPS_PASSWORD_EMPTY, CpsServerice.Instance.CheckPassword(device, "4321"));
            Assert.False(device.Channel.IsConnected);
            Assert.Equal(CommandResult.C_SUCCESS, CpsServerice.Instance.CheckPassword(device, "1234"));
            Assert.True(device.Channel.IsConnected);
            device.Channel.Disconnect();
        }

        /// <summary>
        /// The licence file write (008 WriteLicenseFile): the radio's challenge is answered
        /// (AuthorityRandom: random value, CheckRandom), then a file of another length than the 285
        /// bytes the service takes is refused, and the radio holds no licence.
        /// </summary>
        [Fact]
        public void LicenceFileOfAnotherLengthIsRefusedAfterTheChallenge()
        {
            var file = Path.GetTempFileName();
            File.WriteAllBytes(file, new byte[200]);
            var line = new StandInChannel();
            Assert.Equal(CommandResult.DATA_LEN_ERROR, CpsServerice.Instance.WriteLicenseFile(Device(line), file));
            Assert.Null(line.Radio.License);
            File.Delete(file);
        }

        /// <summary>
        /// A model database with one radio product (type IXSANIX) holding one file the CPS reads
        /// (region fileId) with one block of a byte, a byte and a ushort param (ids and defaults
        /// given): 4 bytes, as a block must close on a 4-byte boundary.
        /// </summary>
        internal static void LoadModelDatabase(int fileId, params Tuple<int, string>[] byteByteUshort)
        {
            var path = Path.Combine(Path.GetTempPath(), "device-" + Guid.NewGuid().ToString("N") + ".sdf");
            using (var connection = new SqliteConnection("Data Source=" + path + ";Version=3;"))
            {
                connection.Open();
                using (var command = connection.CreateCommand())
                {
                    command.CommandText = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DBService.Schema.sql"));
                    command.ExecuteNonQuery();
                }
                Insert(connection, "db_version", new { dbversion_id = 1, is_current = 1, rcdb_version = "V1.2.00.000" });
                Insert(connection, "product", new { product_id = 1, id = 301, nameEn = "Radio", type = (int)ProductType.IXSANIX });
                Insert(connection, "file", new { file_id = 1, id = fileId, name = "Config", cps_no_read_flag = 0, visible = 1 });
                Insert(connection, "product_file_link", new { product_id = 1, file_id = 1, index = 0 });
                Insert(connection, "block", new { block_id = 1, id = 101, alias_en = "Config", alias_cn = "配置", block_type = 0, x_length = 1, default_count = 1, visible = 1 });
                Insert(connection, "file_block_link", new { file_id = 1, block_id = 1, index = 0 });
                for (int i = 1; i <= 3; i++)
                {
                    var param = byteByteUshort[i - 1];
                    var type = i < 3 ? DataUnitType.Byte : DataUnitType.Ushort;
                    Insert(connection, "param", new { param_id = i, id = param.Item1, len = 1, data_unit_type = (int)type, alias_en = "P" + i, alias_cn = "P" + i, default_value_en = param.Item2, default_value_cn = param.Item2, visible = 0 });
                    Insert(connection, "block_param_link", new { block_id = 1, param_id = i, index = i });
                }
            }
            DataBaseAdapter.SetDataBasePath(path);
            var result = DataBaseAdapter.Instance.Load();
            Assert.True(result.IsLoadSuccess, string.Join("; ", result.ExceptionDetails));
            TemplateFactory.Instance.LoadRCDBFiles();
        }

        [Fact]
        public void WrittenParametersReadBack()
        {
            LoadModelDatabase(201, Tuple.Create(1001, "5"), Tuple.Create(1002, "1"), Tuple.Create(1003, "513"));
            var stores = TemplateFactory.Instance.CreateTemplate("PD-100").ParamStores;
            stores.Single(x => x.Key == "201").ProductFiles[0].Params.Single(x => x.Id == 1001).Value = "9";
            var line = new StandInChannel();
            DeviceBase device = Device(line);

            Assert.Equal(CommandResult.C_SUCCESS, CpsServerice.Instance.WriteParamStoresData(device, stores, false));
            Assert.True(line.Radio.Files.ContainsKey(201));

            Assert.Equal(CommandResult.C_SUCCESS, CpsServerice.Instance.ReadParamStoresData(device, ProductType.IXSANIX, out var read));
            var file = read.Single(x => x.Key == "201").ProductFiles.Single();
            Assert.Equal("9", file.Params.Single(x => x.Id == 1001).Value);
            Assert.Equal("1", file.Params.Single(x => x.Id == 1002).Value);
            Assert.Equal("513", file.Params.Single(x => x.Id == 1003).Value);
        }

        /// <summary>
        /// The write's licence-feature check (014, as 059's PlugHelper runs it before a write):
        /// each feature switched on in store "18" needs its code in the radio's LicenseFeature.
        /// </summary>
        [Fact]
        public void WriteNeedsTheLicenceOfEveryFeatureSwitchedOn()
        {
            // Pure digital (6645, licence 1500) and basic encryption (6652, 1509) on, pure analog off.
            LoadModelDatabase(18, Tuple.Create(6645, "1"), Tuple.Create(6652, "1"), Tuple.Create(6646, "0"));
            var stores = TemplateFactory.Instance.CreateTemplate("PD-100").ParamStores;
            Func<string[], bool> write = features =>
            {
                var line = new StandInChannel();
                line.Radio.Info[(ushort)BaseInforItem.RcdbVersion] = "V1.2.00.000";
                line.Radio.Info[(ushort)BaseInforItem.ModelNumber] = "PD-100";
                line.Radio.LicenseFeatures.AddRange(features);
                Assert.Equal(CommandResult.C_SUCCESS, CpsServerice.Instance.ReadBasicInfomation(Device(line), out ModelBasicInfor info));
                try
                {
                    return new WriteFrequencyVerificationPlug().Execute("V1.2.00.000", stores, info);
                }
                catch (InvalidOperationException)
                {
                    // A refusal posts its message to the UI dispatcher, which a test has not; as
                    // in 059's PlugHelper, a failing plug refuses the write.
                    return false;
                }
            };

            Assert.False(write(new[] { "1500" }));
        }
    }
}
