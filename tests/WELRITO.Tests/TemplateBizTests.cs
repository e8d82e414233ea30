using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Messaging;
using RadioStandIn;
using WELRITO.Archives;
using WELRITO.Data.BusinessData;
using WELRITO.Controls;
using WELRITO.DataManager;
using WELRITO.Model;
using WELRITO.ParamTemplateBiz;
using WELRITO.Protocol.AppProtocol;
using WELRITO.Service.AppService;
using Xunit;

namespace WELRITO.Tests
{
    // 059's jobs through the view models that load under Mono (the page's TemplateViewModel holds
    // a WPF field), on the model database and radio stand-in of DeviceTests.
    public class TemplateBizTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "biz-" + Guid.NewGuid().ToString("N"));

        public TemplateBizTests()
        {
            Directory.CreateDirectory(_folder);
            FileManager.FileManagerDirectory = _folder;
        }

        public void Dispose()
        {
            FileManager.FileManagerDirectory = null;
            Directory.Delete(_folder, true);
        }

        [Fact]
        public async Task WrittenRadioIsReadBackIntoANewTemplate()
        {
            DeviceTests.LoadModelDatabase(201, Tuple.Create(1001, "5"), Tuple.Create(1002, "1"), Tuple.Create(1003, "513"));
            var stores = TemplateFactory.Instance.CreateTemplate("PD-100").ParamStores;
            stores.Single(x => x.Key == "201").ProductFiles[0].Params.Single(x => x.Id == 1001).Value = "9";
            var line = new StandInChannel();
            line.Radio.Info[(ushort)BaseInforItem.RcdbVersion] = "V1.2.00.000";
            line.Radio.Info[(ushort)BaseInforItem.ModelNumber] = "PD-100";
            var device = DeviceTests.Device(line);
            Assert.Equal(CommandResult.C_SUCCESS, CpsServerice.Instance.WriteParamStoresData(device, stores, false));

            var read = await new ReadFrequencyViewModel().Read(device);

            Assert.NotNull(read);
            var saved = TemplateFile.LoadFromFilePath(FileManager.GetTemplateFilePath(read.Guid), TemplateOperatePermission.All);
            Assert.Equal("9", saved.ParamStores.Single(x => x.Key == "201").ProductFiles[0].Params.Single(x => x.Id == 1001).Value);
        }

        [Fact]
        public async Task WithNoRadioTheReadShowsTheErrorAndMakesNoTemplate()
        {
            var shown = new List<CMessage>();
            var added = new List<TemplateModel>();
            Messenger.Default.Register<CMessage>(this, TemplateMessageId.CMessage, shown.Add);
            Messenger.Default.Register<TemplateModel>(this, ModelMessengerTokens.NewModelToken, added.Add);
            try
            {
                Assert.Null(await new ReadFrequencyViewModel().Read(null));
                Assert.Single(shown);
                Assert.Empty(added);
            }
            finally
            {
                Messenger.Default.Unregister(this);
            }
        }
    }
}
