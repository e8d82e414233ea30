using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using CommonBase.BaseDefine;
using DotNet.Language;
using DotNet.Serialize;
using G2CPSRcdbService;
using GalaSoft.MvvmLight.Messaging;
using Mono.Data.Sqlite;
using RadioStandIn;
using WELRITO.Archives;
using WELRITO.ComplexRule;
using WELRITO.Data.BusinessData;
using WELRITO.Controls;
using WELRITO.DataBaseService;
using WELRITO.DataManager;
using WELRITO.Model;
using WELRITO.ParamTemplateBiz;
using WELRITO.ParamTemplateBiz.Helpers;
using WELRITO.Protocol.AppProtocol;
using WELRITO.Service;
using WELRITO.Service.AppService;
using WELRITO.Service.DeviceService;
using Xunit;
using DataUnitType = DBService.Common.EnumsDefine.DataUnitType;
using static WELRITO.Tests.DBServiceTests;

namespace WELRITO.Tests
{
    // 059's jobs. The page's TemplateViewModel (and the wizard and task views) hold WPF types that
    // Mono can't load, so each job runs the non-WPF classes their commands call, in the order they
    // call them: PlugHelper, TemplateFactory, TemplateFile, DataCenter, TemplateHeaderFile, 041, 008.
    // Each runs in a program folder of its own (an application domain whose base is a copy of the
    // test folder), with CPSPlugins/<version>/ as CPSPlugStarter lays it out, since PlugHelper loads
    // the database, the configs, the rule plug 056 and the licence plug 014 from there.
    public class TemplateBizTests
    {
        private const string Version = "V1.2.00.000";
        // The model number the program ships (ModelNumber.csv beside it), of the 83 characters ModelNumberHelper.IsMatchModelNumber compares.
        private static readonly string ModelNumber = File.ReadAllLines(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ModelNumber.csv"))[1].Split(',')[1];

        [Fact]
        public void CreatedTemplateIsFoundBySearchOfItsName()
        {
            Assert.Equal("True True", InProgramFolder(CreateCase));
        }

        private static void CreateCase() => Run(() =>
        {
            LoadDatabase();
            var template = Create("Alpha");
            DataCenter.Instance.TemplateHeaderFiles.Clear();
            // The next start reads the header list back (017 FileStarter); TemplateViewModel's
            // search filters it by the name, ignoring case.
            DataCenter.Instance.TemplateHeaderFiles.AddRange(TemplateFile.DeserialObjectFile<List<TemplateBase>>(FileManager.TemplateHeaderXmlPath));
            var found = DataCenter.Instance.TemplateHeaderFiles.Where(t => t.Name.ToLower().Contains("alp")).ToList();
            return (found.Single().Guid == template.Guid) + " " + File.Exists(FileManager.GetTemplateFilePath(template.Guid));
        });

        [Fact]
        public void ClonedTemplateIsANewFileUnderTheCopyName()
        {
            Assert.Equal("AlphaCopyiedData 600 2 True", InProgramFolder(CloneCase));
        }

        private static void CloneCase() => Run(() =>
        {
            LoadDatabase();
            var source = Create("Alpha", "600");
            // OnCloneTemplateCommand: a header clone under a new Guid and the copy name.
            var model = new TemplateModel(source.SimpleClone()) { Guid = Guid.NewGuid().ToString() };
            model.Name = model.Name + LanguagePackage.FindKey("CopyiedData");
            var clone = model.ToTemplateBase();
            // CloneTemplateFile: the source .tpl copied, its header replaced.
            string target = FileManager.GetTemplateFilePath(clone.Guid);
            File.Copy(FileManager.GetTemplateFilePath(source.Guid), target);
            string temp = Path.Combine(FileManager.TempFolder, "{" + Guid.NewGuid() + "}");
            Directory.CreateDirectory(temp);
            Check(ZipFileHelper.UnZipFile(target, temp));
            File.Delete(Path.Combine(temp, FileNames.TemplateHeaderFile));
            Check(TemplateFile.SerialObjectFile(Path.Combine(temp, FileNames.TemplateHeaderFile), clone));
            File.Delete(target);
            Check(ZipFileHelper.CreateZipFile(Directory.GetFiles(temp).ToList(), target));
            DataCenter.Instance.AddTemplateHeaderFile(clone.SimpleClone());
            TemplateHeaderFile.IntialHeaderXML();

            var opened = TemplateFile.Load(clone.Guid, TemplateOperatePermission.All);
            return opened.Name + " " + Value(opened, 1003) + " " + DataCenter.Instance.TemplateHeaderFiles.Count + " " + File.Exists(FileManager.GetTemplateFilePath(source.Guid));
        });

        [Fact]
        public void DeletedTemplateLeavesTheListAndTheFolder()
        {
            Assert.Equal("False 0 False", InProgramFolder(DeleteCase));
        }

        private static void DeleteCase() => Run(() =>
        {
            LoadDatabase();
            var template = Create("Alpha");
            // OnDeleteTemplateCommand
            DataCenter.Instance.RemoveTemplateHeaderFile(template.Guid);
            TemplateFile.Delete(template);
            TemplateHeaderFile.IntialHeaderXML();
            return File.Exists(FileManager.GetTemplateFilePath(template.Guid)) + " " +
                TemplateFile.DeserialObjectFile<List<TemplateBase>>(FileManager.TemplateHeaderXmlPath).Count + " " + TemplateHeaderFile.IsNeedInitialHeaderXML();
        });

        [Fact]
        public void ExportedTplImportsAsANewTemplateOfTheProgramsRcdbVersion()
        {
            Assert.Equal("Exported 600 2 True", InProgramFolder(ExportImportCase));
        }

        private static void ExportImportCase() => Run(() =>
        {
            LoadDatabase();
            var source = Create("Alpha", "600");
            // OnExportTemplateCommand: the detail, saved where the dialog points.
            string path = Path.Combine(FileManager.FileManagerDirectory, "Exported.tpl");
            Check(TemplateFile.Save(Detail(source).ToTemplateBase(), path));

            // OnImportTemplateCommand: the header first, its model number in the library and its
            // version's plug folder, then the plug and the whole file.
            ModelNumberFactory.Instance.ReadLoadModelNumbers();
            var header = TemplateHeaderFile.LoadHeadFileFromFilePath(path);
            Check(ModelNumberFactory.Instance.ModelNumbers.SelectMany(x => x.VersionModelNumberDic.Values).Any(x => ModelNumberHelper.IsMatchModelNumber(x, header.ModelNumber)));
            Check(Directory.Exists(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CPSPlugins", header.RcdbVersion)));
            Check(PlugHelper.ReloadPlug(header.RcdbVersion).Result.Result);
            var template = TemplateFile.LoadFromFilePath(path, TemplateOperatePermission.Inside);
            string name = Path.GetFileNameWithoutExtension(path);
            Check(DataCenter.Instance.TemplateHeaderFiles.All(x => x.Name != name));
            // SaveImportTemplate
            template.Name = name;
            template.Guid = Guid.NewGuid().ToString();
            template.RcdbVersion = VersionInfo.RCDBVersion.Trim();
            Check(TemplateFile.Save(template));
            DataCenter.Instance.TemplateHeaderFiles.Add(template.SimpleClone());
            TemplateHeaderFile.IntialHeaderXML();

            var opened = TemplateFile.Load(template.Guid, TemplateOperatePermission.All);
            return opened.Name + " " + Value(opened, 1003) + " " + DataCenter.Instance.TemplateHeaderFiles.Count + " " + (opened.RcdbVersion == VersionInfo.RCDBVersion);
        });

        /// <summary>
        /// TemplateViewModel.UpgradeTemplate to a version whose file 18 gained a parameter (1004, an
        /// int) ahead of the others: the .tpl's RCDB files, unpacked, go through the merge with each
        /// version's layout and the new version's default files (RcdbLayoutWriter's, as 058's build
        /// writes them; the new one's in CPSPlugins/&lt;version&gt;/DMR, as CPSPlugStarter copies them).
        /// </summary>
        [Fact]
        public void UpgradedTemplateKeepsItsValuesWhereTheNewVersionAddedAParameter()
        {
            Assert.Equal("0 600 7", InProgramFolder(UpgradeCase));
        }

        private static void UpgradeCase() => Run(() =>
        {
            const string newVersion = "V1.3.00.000";
            string dir = AppDomain.CurrentDomain.BaseDirectory, plugs = Path.Combine(dir, "CPSPlugins", newVersion);
            LoadDatabase();
            RcdbLayoutWriter.Write(dir);
            var source = Create("Alpha", "600");
            Directory.CreateDirectory(plugs);
            foreach (var file in Directory.GetFiles(Path.Combine(dir, "CPSPlugins", Version)))
                File.Copy(file, Path.Combine(plugs, Path.GetFileName(file)));
            using (var connection = new SqliteConnection("Data Source=" + Path.Combine(plugs, "XMLToolCompactData.sqlite") + ";Version=3;"))
            using (var command = connection.CreateCommand())
            {
                connection.Open();
                command.CommandText = "UPDATE db_version SET rcdb_version = @version; UPDATE block_param_link SET \"index\" = \"index\" + 1";
                command.Parameters.AddWithValue("@version", newVersion);
                command.ExecuteNonQuery();
                DBServiceTests.Insert(connection, "param", new { param_id = 4, id = 1004, len = 1, data_unit_type = (int)DBService.Common.EnumsDefine.DataUnitType.Int, alias_en = "P4", alias_cn = "P4", default_value_en = "7", default_value_cn = "7", visible = 1 });
                DBServiceTests.Insert(connection, "block_param_link", new { block_id = 1, param_id = 4, index = 0 });
            }
            Check(PlugHelper.ReloadPlug(newVersion).Result.Result);
            RcdbLayoutWriter.Write(dir);
            Directory.Move(Path.Combine(dir, "RCDB", "DMR"), Path.Combine(plugs, "DMR"));

            // UnzipTPL, UnzipHPS and GetRcdbPath (the data file of each store), CopyFolder, the merge.
            string unpacked = Path.Combine(FileManager.TempFolder, Guid.NewGuid().ToString());
            string oldRcdb = Directory.CreateDirectory(Path.Combine(FileManager.TempFolder, Guid.NewGuid().ToString())).FullName;
            string newDmr = Directory.CreateDirectory(Path.Combine(FileManager.TempFolder, Guid.NewGuid().ToString())).FullName;
            Check(ZipFileHelper.UnZipFile(Path.Combine(dir, "Templates", source.Guid + ".tpl"), unpacked));
            foreach (var hps in Directory.GetFiles(unpacked).Where(x => Path.GetFileName(x) != FileNames.TemplateHeaderFile))
            {
                string store = hps.Substring(0, hps.Length - 4);
                Check(ZipFileHelper.UnZipFile(hps, store));
                File.Copy(Path.Combine(store, Path.GetFileName(store)), Path.Combine(oldRcdb, Path.GetFileName(store)));
            }
            foreach (var file in Directory.GetFiles(Path.Combine(plugs, "DMR")))
                File.Copy(file, Path.Combine(newDmr, Path.GetFileName(file)));
            int merged = new CRcdbMerge { ModelNumber = source.ModelNumber }.UpgradeRcdb(oldRcdb,
                Path.Combine(dir, "RcdbJsons", source.RcdbVersion + ".txt"), newDmr, Path.Combine(dir, "RcdbJsons", newVersion + ".txt"));
            Check(PlugHelper.ReloadPlug(newVersion).Result.Result);
            var upgraded = new TemplateBase { ParamStores = ParamStoreFile.LoadRCDBFiles(Directory.GetFiles(newDmr).ToList()) };
            return merged + " " + Value(upgraded, 1003) + " " + Value(upgraded, 1004);
        });

        /// <summary>
        /// TaskInfoView's write (a radio's Write, and Write-all: the same ExecuteTask for each
        /// ticked radio) to two radios, each read back: the parameter and the key table's key.
        /// </summary>
        [Fact]
        public void TemplateWrittenToEachTickedRadioIsReadBack()
        {
            Assert.Equal("C_SUCCESS 600 305419896 C_SUCCESS 600 305419896", InProgramFolder(WriteCase));
        }

        private static void WriteCase() => Run(() =>
        {
            LoadDatabase(KeyTable);
            var saved = Create("Alpha", "600");
            string results = "";
            foreach (var device in new[] { DeviceTests.Device(Radio()), DeviceTests.Device(Radio()) })
            {
                results += Write(device, saved) + " ";
                var read = new ReadFrequencyViewModel().Read(device).Result;
                results += Value(read, 1003) + " " + read.ParamStores.SelectMany(x => x.ProductFiles).SelectMany(x => x.Tables)
                    .Single(x => x.BlockID == 897).RowParams.Single().GetParamByParamId(6132).Value + " ";
            }
            return results.Trim();
        });

        /// <summary>
        /// Write-all (ExecuteTaskCommand -> ExecuteTask2) runs a radio's Write (ExecuteTask) for each
        /// ticked row only and ends the run; a row's own Write (ExecuteWriteCommand) runs it for that
        /// row. With the radio ID out of range, each row written gets ExecuteTask's answer. (Past its
        /// checks the write goes on in ReadBasicInfomation, which names WPF types that Mono can't
        /// load; the tests above run its steps.)
        /// </summary>
        [Fact]
        public void WriteAllAndARowsWriteRunTheWriteOfTheirRadios()
        {
            Assert.Equal("Auto_INC_Config_Fail Auto_INC_Config_Fail - None, Auto_INC_Config_Fail Auto_INC_Config_Fail Auto_INC_Config_Fail", InProgramFolder(WriteAllCase));
        }

        private static void WriteAllCase() => Run(() =>
        {
            var window = new TaskInfoViewModel { RadioId = 0 };
            foreach (var port in new[] { "COM1", "COM2", "COM3" })
                window.DeviceCollection.Add(new DeviceItemViewModel(new DeviceBase(port), window));
            Func<string> results = () => string.Join(" ", window.DeviceCollection.Select(x => x.WriteFrequencyResult?.Split('[')[0] ?? "-"));
            window.DeviceCollection[0].IsSelected = window.DeviceCollection[1].IsSelected = true;
            window.ExecuteTaskCommand.Execute(null);
            string all = results() + " " + window.TaskStatus;
            window.DeviceCollection[2].ExecuteWriteCommand.Execute(null);
            window.Cleanup();
            return all + ", " + results();
        });

        /// <summary>
        /// The convert window (ConvertTemplateViewModel's Convert) over a folder of an old .tcf (a
        /// template and its readme) and an old .tdcf (a .tcf and its .dcf): each lands in the target
        /// folder with the model number's 15th letter switched (D/P), in the template and its readme.
        /// Convert's folder check shows a WPF message box that Mono can't load, so the test runs the
        /// loop after it: TranslateTemplate for each file of the source folder.
        /// </summary>
        [Fact]
        public void ConvertSwitchesTheModelNumberOfEachOldFile()
        {
            Assert.Equal("P P P P", InProgramFolder(ConvertCase));
        }

        private static void ConvertCase() => Run(() =>
        {
            LoadDatabase();
            var saved = Create("Alpha");
            string source = Path.Combine(FileManager.FileManagerDirectory, "old"), work = Path.Combine(FileManager.FileManagerDirectory, "work");
            var window = new ConvertTemplateViewModel { SourceFolder = source, TargetFolder = Path.Combine(FileManager.FileManagerDirectory, "new") };
            foreach (var dir in new[] { source, work, window.TargetFolder })
                Directory.CreateDirectory(dir);
            File.Copy(FileManager.GetTemplateFilePath(saved.Guid), Path.Combine(work, "Alpha.tpl"));
            File.WriteAllText(Path.Combine(work, "readme.xml"), XmlSerialize.Instance.Serialize(new Readme { ModelNumber = ModelNumber }));
            Check(ZipFileHelper.CreateZipFile(Directory.GetFiles(work).ToList(), Path.Combine(work, "B.tcf")));
            File.Copy(Path.Combine(work, "B.tcf"), Path.Combine(source, "A.tcf"));
            File.WriteAllText(Path.Combine(work, "B.dcf"), "");
            Check(ZipFileHelper.CreateZipFile(new List<string> { Path.Combine(work, "B.tcf"), Path.Combine(work, "B.dcf") }, Path.Combine(source, "B.tdcf")));

            var translate = typeof(ConvertTemplateViewModel).GetMethod("TranslateTemplate", BindingFlags.NonPublic | BindingFlags.Instance);
            foreach (var file in new DirectoryInfo(window.SourceFolder).GetFiles())
                translate.Invoke(window, new object[] { file });

            string results = "";
            foreach (var dir in new[] { Unzip(Path.Combine(window.TargetFolder, "A.tcf")), Unzip(Path.Combine(Unzip(Path.Combine(window.TargetFolder, "B.tdcf")), "B.tcf")) })
                results += TemplateHeaderFile.LoadHeadFileFromFilePath(Path.Combine(dir, "Alpha.tpl")).ModelNumber[14] + " " +
                    XmlSerialize.Instance.Deserialize<Readme>(File.ReadAllText(Path.Combine(dir, "readme.xml"))).ModelNumber[14] + " ";
            return results.Trim();
        });

        private static string Unzip(string zip)
        {
            string dir = Path.Combine(FileManager.TempFolder, Guid.NewGuid().ToString("N"));
            Check(ZipFileHelper.UnZipFile(zip, dir));
            return dir;
        }

        /// <summary>
        /// The write's key check (TaskInfoViewModel.SetRandom): keys encrypted for the template's
        /// radio (its serial number) are not written to another radio.
        /// </summary>
        [Fact]
        public void WriteStopsWhenTheKeysWereEncryptedForAnotherRadio()
        {
            Assert.Equal("keys 0", InProgramFolder(OtherRadioCase));
        }

        private static void OtherRadioCase() => Run(() =>
        {
            LoadDatabase(KeyTable);
            var line = Radio();
            line.Radio.Info[(ushort)BaseInforItem.CCU_SN] = "SN-B";
            return Write(DeviceTests.Device(line), Create("Alpha"), "SN-A") + " " + line.Radio.Files.Count;
        });

        /// <summary>
        /// The write's licence plug (014, from CPSPlugins/&lt;version&gt;/): with no licensed feature
        /// switched on, a radio licensed for pure digital (1500) but not pure analog (1501) is
        /// refused, and nothing is written.
        /// </summary>
        [Fact]
        public void WriteStopsAtTheLicencePlugForARadioOfPureDigitalLicenceAlone()
        {
            Assert.Equal("licence plug 0", InProgramFolder(UnlicensedWriteCase));
        }

        private static void UnlicensedWriteCase() => Run(() =>
        {
            LoadDatabase();
            var line = Radio();
            line.Radio.LicenseFeatures.Add("1500");
            return Write(DeviceTests.Device(line), Create("Alpha")) + " " + line.Radio.Files.Count;
        });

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

        /// <summary>
        /// The wizard's create (CreateTemplateView.ShowTemplateMessage, then SaveTemplateMessage):
        /// the plug of the chosen version, a default template of the model number, the check, the
        /// save links around the file, and the header list.
        /// </summary>
        private static TemplateBase Create(string name, string value1003 = null)
        {
            Check(PlugHelper.ReloadPlug(Version).Result.Result);
            var template = TemplateFactory.Instance.CreateDefaultTemplate(ModelNumber, Version);
            template.OperatePermission = TemplateOperatePermission.All;
            template.Name = name;
            template.Product = "PD-100";
            if (value1003 != null)
                template.GetParamBase(1003).Value = value1003;
            Check(template.CheckParamBase().IsSuccess);
            ComplexLinkService.Instance.TryAppliedLink(template, new TemplateSaveArgs(template));
            Check(TemplateFile.Save(template));
            ComplexLinkService.Instance.TryAppliedLink(template, new TemplateSavedArgs(template));
            DataCenter.Instance.AddTemplateHeaderFile(template.SimpleClone());
            Check(TemplateHeaderFile.IntialHeaderXML());
            return template;
        }

        /// <summary>
        /// TemplateViewModel.GetTemplateDetail: the list row's header, the plug of its version,
        /// its type from the model number, and its stores from the file.
        /// </summary>
        private static TemplateModel Detail(TemplateBase saved)
        {
            var row = new TemplateModel(DataCenter.Instance.TemplateHeaderFiles.Single(x => x.Guid == saved.Guid));
            Check(PlugHelper.ReloadPlug(row.RcdbVersion).Result.Result);
            row.Type = ModelNumberAdapter.Instance.GetModelNumber_ProductType(row.ModelNumber).ToString();
            row.SubType = ModelNumberAdapter.Instance.GetModelNumber_NbProtocolStandard(row.ModelNumber).ToString();
            var detail = row.ToTemplateBase().SimpleClone();
            Check(TemplateFile.LoadParamStorFromFilePath(detail));
            return new TemplateModel(detail);
        }

        /// <summary>
        /// TaskInfoViewModel's write of a saved template to a radio without a port chosen: its
        /// stores (ExecuteTask's check, ValidateAndGetExecutingRcdb2), then ReadBasicInfomation's
        /// checks in its order, then the keys for the radio (SetRandom, on a TaskInfoViewModel of
        /// the template, cleaned up as the window's close does: its progress handler marshals
        /// through WPF); the first check that stops it, or the write's result. A radio
        /// without the template's language (1033) would get the language package over 921600
        /// baud, which needs a serial line.
        /// </summary>
        private static string Write(DeviceBase device, TemplateBase saved, string serialNumber = null)
        {
            var template = saved.SimpleClone();
            Check(TemplateFile.LoadParamStorFromFilePath(template));
            Check(template.CheckParamBase().IsSuccess);
            ModelNumberAdapter.Instance.ApplyModelNumberRule(template, false);
            var stores = template.ParamStores.Select(x => x.DeepNBClone()).ToList();

            if (CpsServerice.Instance.ReadBasicInfomation(device, out ModelBasicInfor info) != CommandResult.Success || info == null)
                return "basic info";
            if (!DataBaseAdapter.Instance.RcdbVersion.Equals(info.RcdbVersion.Trim()))
                return "RCDB version";
            if (string.IsNullOrEmpty(info.ModelNumber) || !ModelNumberHelper.IsMatchModelNumber(info.ModelNumber, template.ModelNumber))
                return "model number";
            if (!info.FontLangNum.Contains("1033"))
                return "language";
            if (!PlugHelper.ExecuteProgramPlug(stores, template.RcdbVersion, info))
                return "licence plug";
            if (!ReadWriteFileHelper.CheckPassword(device, out bool entered, out CommandResult result, out PassWordResult password, basicInfor: info, Flag: 1))
                return "password " + result;
            var window = new TaskInfoViewModel { CurrentTemplateModel = new TemplateModel(template) { SN = serialNumber } };
            bool keys = (bool)typeof(TaskInfoViewModel).GetMethod("SetRandom", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(window, new object[] { stores, info });
            window.Cleanup();
            if (!keys)
                return "keys";
            return CpsServerice.Instance.WriteParamStoresData(device, stores, ReadWriteFileHelper.CanHigeBaurdWrite(info.FirmwareVersion), !entered).ToString();
        }

        /// <summary>The radio stand-in of the model number and version, with font language 1033 (0x409) only.</summary>
        private static StandInChannel Radio()
        {
            var line = new StandInChannel();
            line.Radio.Info[(ushort)BaseInforItem.RcdbVersion] = Version;
            line.Radio.Info[(ushort)BaseInforItem.ModelNumber] = ModelNumber;
            // The font language list: a count at its second word, the ids from its fourth, one a 4 bytes.
            line.Radio.Info[(ushort)BaseInforItem.FontLangNum] = "\0\u0001\0\u0409";
            return line;
        }

        /// <summary>
        /// DeviceTests' model database: one file (store "18") of the licence features pure digital
        /// (6645) and basic encryption (6652), both off, and a parameter 1003. Its parameters are
        /// hidden (visible 1): the save check and the CSV export read a shown parameter's UiValue,
        /// whose format type holds a WPF field that Mono can't load. Also laid where PlugHelper
        /// loads it: CPSPlugins/&lt;version&gt;/, under the DataBase setting's default name.
        /// </summary>
        private static void LoadDatabase(Action<SqliteConnection> more = null)
        {
            DeviceTests.LoadModelDatabase(18, Tuple.Create(6645, "0"), Tuple.Create(6652, "0"), Tuple.Create(1003, "513"));
            using (var connection = new SqliteConnection("Data Source=" + DataBaseAdapter.Instance.ConnectPath + ";Version=3;"))
            using (var command = connection.CreateCommand())
            {
                connection.Open();
                more?.Invoke(connection);
                command.CommandText = "UPDATE param SET visible = 1";
                command.ExecuteNonQuery();
            }
            Check(DataBaseAdapter.Instance.Load().IsLoadSuccess);
            TemplateFactory.Instance.LoadRCDBFiles();
            File.Copy(DataBaseAdapter.Instance.ConnectPath, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CPSPlugins", Version, "XMLToolCompactData.sqlite"));
        }

        /// <summary>
        /// The files the write's key check (TaskInfoViewModel.SetRandom) reads: file 5 (block 105:
        /// the radio ID 116 and 1688) and the key table, block 897 (key 6132, its number 6133, 6134,
        /// the encrypted flag 6135, the key length 6185; here in file 97: in file 5 beside block 105
        /// the saved template lost file 5), one key, marked encrypted (6135 = 1). A key not yet
        /// encrypted has its length read through 6185's UiValue, which Mono can't load (README).
        /// </summary>
        private static void KeyTable(SqliteConnection connection)
        {
            Insert(connection, "file", new { file_id = 2, id = 5, name = "Basic", cps_no_read_flag = 0, visible = 1 });
            Insert(connection, "product_file_link", new { product_id = 1, file_id = 2, index = 1 });
            Insert(connection, "block", new { block_id = 2, id = 105, alias_en = "Basic", alias_cn = "基本", block_type = 0, x_length = 1, default_count = 1, visible = 1 });
            Insert(connection, "block", new { block_id = 3, id = 897, alias_en = "Keys", alias_cn = "密钥", block_type = 1, x_length = 2, default_count = 1, visible = 1 });
            Insert(connection, "file_block_link", new { file_id = 2, block_id = 2, index = 0 });
            Insert(connection, "file", new { file_id = 3, id = 97, name = "Keys", cps_no_read_flag = 0, visible = 1 });
            Insert(connection, "product_file_link", new { product_id = 1, file_id = 3, index = 2 });
            Insert(connection, "file_block_link", new { file_id = 3, block_id = 3, index = 0 });
            var parameters = new[]
            {
                Tuple.Create(2, 116, DataUnitType.Ushort, "1"), Tuple.Create(2, 1688, DataUnitType.Ushort, "0"),
                Tuple.Create(3, 6132, DataUnitType.Uint, "305419896"), Tuple.Create(3, 6133, DataUnitType.Byte, "1"),
                Tuple.Create(3, 6134, DataUnitType.Byte, "0"), Tuple.Create(3, 6135, DataUnitType.Byte, "1"), Tuple.Create(3, 6185, DataUnitType.Byte, "0"),
            };
            for (int i = 0; i < parameters.Length; i++)
            {
                var p = parameters[i];
                Insert(connection, "param", new { param_id = 10 + i, id = p.Item2, len = 1, data_unit_type = (int)p.Item3, alias_en = "P" + p.Item2, alias_cn = "P" + p.Item2, default_value_en = p.Item4, default_value_cn = p.Item4 });
                Insert(connection, "block_param_link", new { block_id = p.Item1, param_id = 10 + i, index = i });
            }
        }

        private static string Value(TemplateBase template, int id)
        {
            return template.ParamStores.SelectMany(x => x.ProductFiles).SelectMany(x => x.Params).Single(x => x.Id == id).Value;
        }

        private static void Check(bool condition)
        {
            if (!condition)
                throw new InvalidOperationException("a step of the job failed");
        }

        private static void Run(Func<string> job)
        {
            string result;
            try
            {
                result = job();
            }
            catch (Exception e)
            {
                result = e.ToString();
            }
            AppDomain.CurrentDomain.SetData("result", result);
        }

        /// <summary>
        /// Mono's type loader can fail a type that two threads load at once (mono/mono#20369), and
        /// the DAL's load runs its queries on two tasks: in a cold domain that rarely ends in a
        /// TypeLoadException, so such a run is repeated once in a new domain.
        /// </summary>
        private static string InProgramFolder(CrossAppDomainDelegate job)
        {
            string result = InNewProgramFolder(job);
            return result.Contains("System.TypeLoadException") ? InNewProgramFolder(job) : result;
        }

        private static string InNewProgramFolder(CrossAppDomainDelegate job)
        {
            string bin = AppDomain.CurrentDomain.BaseDirectory;
            string dir = Path.Combine(Path.GetTempPath(), "biz-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(dir, "RCDB"));
            foreach (var file in Directory.GetFiles(bin).Concat(Directory.GetFiles(Path.Combine(bin, "RCDB"))))
                File.Copy(file, dir + file.Substring(bin.TrimEnd(Path.DirectorySeparatorChar).Length));
            string plugs = Path.Combine(dir, "CPSPlugins", Version);
            Directory.CreateDirectory(plugs);
            foreach (var name in new[] { "WELRITO.ComplexRule.GaltaVia.dll", "WELRITO.PlugService.dll", "ParamTemplate.config", "ParamBaseTriggers.Config" })
                File.Copy(Path.Combine(bin, name), Path.Combine(plugs, name));
            var setup = new AppDomainSetup { ApplicationBase = dir, ConfigurationFile = Path.Combine(dir, "WELRITO.Tests.dll.config") };
            var domain = AppDomain.CreateDomain("TemplateBizTests", null, setup);
            try
            {
                domain.DoCallBack(job);
                return (string)domain.GetData("result");
            }
            finally
            {
                AppDomain.Unload(domain);
                Directory.Delete(dir, true);
            }
        }

        /// <summary>
        /// A plug of another version (a template of it opened) whose database loads but whose
        /// configs and rule plug are missing fails, after a full load of the program's version;
        /// opening it again fails again instead of passing on the earlier load's success.
        /// </summary>
        [Fact]
        public void PlugWhoseRulesFailedToLoadFailsAgainWhenAskedAgain()
        {
            Assert.Equal("False False", InProgramFolder(ReloadCase));
        }

        private static void ReloadCase() => Run(() =>
        {
            const string other = "V1.3.00.000";
            LoadDatabase();
            Check(PlugHelper.ReloadPlug(Version).Result.Result);
            string plugs = Directory.CreateDirectory(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CPSPlugins", other)).FullName;
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CPSPlugins", Version, "XMLToolCompactData.sqlite"), Path.Combine(plugs, "XMLToolCompactData.sqlite"));
            return PlugHelper.ReloadPlug(other).Result.Result + " " + PlugHelper.ReloadPlug(other).Result.Result;
        });

        /// <summary>
        /// TaskInfoView's write to a radio whose language register is Brazilian Portuguese (1046) sends the
        /// font and fixed-string packages of DeviceLanguagePackages/ that ComponentHelper picks: the ptBR ones,
        /// beside which the ptPT ones lie.
        /// </summary>
        [Fact]
        public void LanguagePackagesOfABrazilianRadioAreThePtBROnes()
        {
            Assert.Equal("ptBR_Font.bin ptBR_FixedString.bin", InProgramFolder(LanguagePackageCase));
        }

        private static void LanguagePackageCase() => Run(() =>
        {
            string root = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DeviceLanguagePackages");
            foreach (var lang in new[] { "ptPT", "ptBR" })
            {
                File.WriteAllBytes(Path.Combine(Directory.CreateDirectory(Path.Combine(root, "FontPackage", "V1.1.03.000", "S35", lang)).FullName, lang + "_Font.bin"), new byte[64]);
                File.WriteAllBytes(Path.Combine(Directory.CreateDirectory(Path.Combine(root, "FixedStringPackage", "V1.1.03.000", lang)).FullName, lang + "_FixedString.bin"), new byte[64]);
            }
            return Path.GetFileName(ComponentHelper.Instance.GetLangPkgFilePath("1046", "V1.1.03.000", LangPkgType.Font)) + " " +
                Path.GetFileName(ComponentHelper.Instance.GetLangPkgFilePath("1046", "V1.1.03.000", LangPkgType.FixedString));
        });
    }
}
