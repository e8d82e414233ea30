using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using WELRITO.Archives;
using DBService.Common;
using Mono.Data.Sqlite;
using WELRITO.Data.BusinessData;
using WELRITO.DataBaseService;
using WELRITO.DataManager;
using WELRITO.Data.Language;
using DotNet.Language;
using WELRITO.LanguageLib;
using Xunit;
using static WELRITO.Tests.DBServiceTests;

namespace WELRITO.Tests
{
    /// <summary>
    /// WELRITO.DataManager: templates on disk and their header list.
    /// </summary>
    public class DataManagerTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "dm-" + Guid.NewGuid().ToString("N"));

        public DataManagerTests()
        {
            Directory.CreateDirectory(_folder);
            FileManager.FileManagerDirectory = _folder;
            DataCenter.Instance.TemplateHeaderFiles.Clear();
        }

        public void Dispose()
        {
            DataCenter.Instance.TemplateHeaderFiles.Clear();
            FileManager.FileManagerDirectory = null;
            Directory.Delete(_folder, true);
        }

        /// <summary>
        /// A model database with a file holding one basic block (101) of two byte params, a ushort and
        /// a two-character Unicode text (a block fills whole 4-byte words), and a file holding a one-dimensional table block (102)
        /// of two ushort params, one row by default.
        /// </summary>
        private string MakeDatabase()
        {
            var path = Path.Combine(_folder, "model.sdf");
            using (var connection = new SqliteConnection("Data Source=" + path + ";Version=3;"))
            {
                connection.Open();
                using (var command = connection.CreateCommand())
                {
                    command.CommandText = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DBService.Schema.sql"));
                    command.ExecuteNonQuery();
                }
                Insert(connection, "db_version", new { dbversion_id = 1, is_current = 1, rcdb_version = "V4.0.00.000" });
                Insert(connection, "product", new { product_id = 1, id = 301, nameEn = "Radio", type = 1 });
                Insert(connection, "file", new { file_id = 1, id = 21, name = "Basic", file_type = 0, fileexport_type = 0, visible = 1 });
                Insert(connection, "product_file_link", new { product_id = 1, file_id = 1, index = 0 });
                Insert(connection, "block", new { block_id = 1, id = 101, alias_en = "Audio", alias_cn = "音频", block_type = 0, x_length = 1, default_count = 1 });
                Insert(connection, "file_block_link", new { file_id = 1, block_id = 1, index = 0 });
                Insert(connection, "param", new { param_id = 1, id = 1001, alias_en = "Volume", alias_cn = "音量", len = 1, data_unit_type = (int)EnumsDefine.DataUnitType.Byte, default_value_en = "5", default_value_cn = "5" });
                Insert(connection, "param", new { param_id = 2, id = 1002, alias_en = "Squelch", alias_cn = "静噪", len = 1, data_unit_type = (int)EnumsDefine.DataUnitType.Byte, default_value_en = "1", default_value_cn = "1" });
                Insert(connection, "block_param_link", new { block_id = 1, param_id = 1, index = 0 });
                Insert(connection, "param", new { param_id = 3, id = 1003, alias_en = "Timer", alias_cn = "定时", len = 1, data_unit_type = (int)EnumsDefine.DataUnitType.Ushort, default_value_en = "300", default_value_cn = "300" });
                Insert(connection, "block_param_link", new { block_id = 1, param_id = 2, index = 1 });
                Insert(connection, "block_param_link", new { block_id = 1, param_id = 3, index = 2 });
                Insert(connection, "param", new { param_id = 6, id = 1004, alias_en = "Name", alias_cn = "名称", len = 2, data_unit_type = (int)EnumsDefine.DataUnitType.UnicodeString, default_value_en = "Hi", default_value_cn = "Hi" });
                Insert(connection, "block_param_link", new { block_id = 1, param_id = 6, index = 3 });
                Insert(connection, "file", new { file_id = 2, id = 22, name = "Channels", file_type = 0, fileexport_type = 0, visible = 1 });
                Insert(connection, "product_file_link", new { product_id = 1, file_id = 2, index = 1 });
                Insert(connection, "block", new { block_id = 2, id = 102, alias_en = "Channel", alias_cn = "信道", block_type = 1, x_length = 3, default_count = 1 });
                Insert(connection, "file_block_link", new { file_id = 2, block_id = 2, index = 0 });
                Insert(connection, "param", new { param_id = 4, id = 2001, alias_en = "Rx", alias_cn = "接收", len = 1, data_unit_type = (int)EnumsDefine.DataUnitType.Ushort, default_value_en = "258", default_value_cn = "258" });
                Insert(connection, "param", new { param_id = 5, id = 2002, alias_en = "Tx", alias_cn = "发射", len = 1, data_unit_type = (int)EnumsDefine.DataUnitType.Ushort, default_value_en = "3", default_value_cn = "3" });
                Insert(connection, "block_param_link", new { block_id = 2, param_id = 4, index = 0 });
                Insert(connection, "block_param_link", new { block_id = 2, param_id = 5, index = 1 });
                // Model numbers starting "AB" give Volume (1001) the default 7.
                Insert(connection, "model_number_type_rule", new { Id = 1, RuleType = 0, ModelRuleType = 0 });
                Insert(connection, "model_number_main_group", new { model_number_main_group_id = 1, model_number_group_id = 1, start_index = 1, length = 2, value = "AB" });
                Insert(connection, "model_number_default_group_link", new { model_number_default_group_link_id = 1, model_number_group_id = 1, param_id = 1, default_cn = "7", default_en = "7" });
            }
            return path;
        }

        private TemplateBase CreateTemplate()
        {
            // As after the start: MainView's language box has made the default stores from the program
            // folder's database (here another one), then the create wizard loads the database of the
            // template's RCDB version (PlugHelper.ReloadPlug).
            DataBaseAdapter.SetDataBasePath(DBServiceTests.MakeDatabase("V3.9.00.000"));
            Assert.True(DataBaseAdapter.Instance.Load().IsLoadSuccess);
            TemplateFactory.Instance.LoadRCDBFiles();
            DataBaseAdapter.SetDataBasePath(MakeDatabase());
            var load = DataBaseAdapter.Instance.Load();
            Assert.True(load.IsLoadSuccess, string.Join("; ", load.ExceptionDetails));
            return TemplateFactory.Instance.CreateDefaultTemplate(ModelNumberAB, TemplateOperatePermission.All);
        }

        [Fact]
        public void TemplateFactoryMakesTemplateWhoseBlocksFindBlockDataGives()
        {
            var template = CreateTemplate();

            Assert.Equal(new[] { "21", "22" }, template.ParamStores.Select(x => x.Key));
            var store = template.ParamStores[0];
            var block = BlockDataFactory.Instance.FindBlockData(101, template);
            Assert.Equal(new[] { "Volume", "Squelch", "Timer", "Name" }, block.Params.Select(p => p.AliasEn));
            Assert.Equal(new[] { "5", "1", "300", "Hi" }, block.Params.Select(p => p.Value));
            // The block data is the template's own: an edit through it is an edit of the template.
            block.Params[0].Value = "9";
            Assert.Equal("9", store.ProductFiles.Single().FindParamById(1001).Value);
            // A copy is asked for with the third argument; a block the template lacks gives null.
            Assert.NotSame(block.Params[0], BlockDataFactory.Instance.FindBlockData(101, template, true).Params[0]);
            Assert.Null(BlockDataFactory.Instance.FindBlockData(103, template));

            var table = BlockDataFactory.Instance.FindBlockData(102, template).Table;
            Assert.Same(template.ParamStores[1].ProductFiles.Single().Tables.Single(), table);
            Assert.Equal(new[] { "258", "3" }, table.RowParams.Single().GetParamList().Select(p => p.Value));

            // The model number's rule gives a new template the model number's default.
            ModelNumberAdapter.Instance.ApplyModelNumberRule(template, true);
            Assert.Equal("7", block.Params[0].Value);
        }

        /// <summary>
        /// The language switch (058 MainViewViewModel.SelectedItem) as far as it runs without WPF: the
        /// current language, DotNet.Language's texts from Language/en-US.xaml, then the default stores
        /// made again: a new template's param shows its English name and range texts.
        /// </summary>
        [Fact]
        public void LanguageSwitchGivesTheOtherLanguagesTextsAndDefaultStores()
        {
            var path = MakeDatabase();
            using (var connection = new SqliteConnection("Data Source=" + path + ";Version=3;"))
            {
                connection.Open();
                var texts = new[] { "关", "开", "Off", "On" };
                for (int i = 0; i < texts.Length; i++)
                    Insert(connection, "default_range_value", new { default_range_value_id = i % 2, param_id = 2, language_type = i / 2, range_value = texts[i], different_version = 0, Index = i % 2 });
            }
            DataBaseAdapter.SetDataBasePath(path);
            Assert.True(DataBaseAdapter.Instance.Load().IsLoadSuccess);
            LanguageSetting.CurrentLanguage = Language.Chinese;
            try
            {
                TemplateFactory.Instance.LoadRCDBFiles();
                var chinese = BlockDataFactory.Instance.FindBlockData(101, TemplateFactory.Instance.CreateTemplate("AB-12")).Params[1];
                Assert.Equal(new[] { "关于", "静噪", "关", "开" }, new[] { LanguagePackage.FindKey("About"), chinese.Alias }.Concat(chinese.PBRanges.Values));

                LanguageSetting.CurrentLanguage = Language.English;
                TemplateFactory.Instance.LoadRCDBFiles();
                var english = BlockDataFactory.Instance.FindBlockData(101, TemplateFactory.Instance.CreateTemplate("AB-12")).Params[1];

                Assert.Equal("en-US", LanguagePackage.CurrentLanguageType);
                Assert.Equal(new[] { "About", "Squelch", "Off", "On" }, new[] { LanguagePackage.FindKey("About"), english.Alias }.Concat(english.PBRanges.Values));
            }
            finally
            {
                LanguageSetting.CurrentLanguage = Language.Chinese;
            }
        }

        /// <summary>
        /// A template saved as .tpl (header plus one .hps of RCDB files per store) opens again with
        /// its edited values.
        /// </summary>
        [Fact]
        public void TemplateFileSavedOpensWithItsValues()
        {
            var template = CreateTemplate();
            template.Name = "Beta";
            BlockDataFactory.Instance.FindBlockData(101, template).Params[2].Value = "120";

            Assert.True(TemplateFile.Save(template));
            var opened = TemplateFile.Load(template.Guid, TemplateOperatePermission.NB);

            Assert.Equal("Beta", opened.Name);
            Assert.Equal(TemplateOperatePermission.NB, opened.OperatePermission);
            Assert.Equal(new[] { "5", "1", "120", "Hi" }, BlockDataFactory.Instance.FindBlockData(101, opened).Params.Select(p => p.Value));
        }

        [Fact]
        public void TemplateHeaderFileIsWrittenAndReadBack()
        {
            var template = new TemplateBase { Name = "Alpha", Description = "first" };
            Assert.True(TemplateFile.Save(template));
            DataCenter.Instance.AddTemplateHeaderFile(template.SimpleClone());
            Assert.True(TemplateHeaderFile.IntialHeaderXML());
            Assert.False(TemplateHeaderFile.IsNeedInitialHeaderXML());

            // Read back the way the start (017 FileStarter) reads the header XML.
            List<TemplateBase> cached;
            using (var fs = File.OpenRead(FileManager.TemplateHeaderXmlPath))
            {
                cached = (List<TemplateBase>)new XmlSerializer(typeof(List<TemplateBase>)).Deserialize(fs);
            }
            Assert.Equal(template.Guid, cached.Single().Guid);

            var header = TemplateHeaderFile.LoadAllHeaders().Single();
            Assert.Equal(template.Guid, header.Guid);
            Assert.Equal("Alpha", header.Name);

            // A template file gone from disk puts the header list out of step.
            Assert.True(TemplateFile.Delete(template));
            Assert.True(TemplateHeaderFile.IsNeedInitialHeaderXML());
        }

        /// <summary>
        /// The language library's name of a param replaces the database's (017 ExcelStarter hangs
        /// Thranslate on ParamBase.TranslateEvent); a param the library lacks keeps its names.
        /// </summary>
        [Fact]
        public void TranslateFactoryPutsTheLanguageLibraryNamesOnParams()
        {
            var entry = new CommonData { OnlyId = 4711, IdentifyId = "4711", NameCnCom = "音量", NameEnCom = "Volume" };
            ExcelReader.Instance.ParamCollection.Add(entry);
            try
            {
                var param = new ParamBase { Id = 4711, AliasCn = "音", AliasEn = "Vol" };
                var other = new ParamBase { Id = 4712, AliasCn = "静", AliasEn = "Sq" };
                TranslateFactory.Instance.Thranslate(param, 0);
                TranslateFactory.Instance.Thranslate(other, 0);

                Assert.Equal(new[] { "音量", "Volume" }, new[] { param.AliasCn, param.AliasEn });
                Assert.Equal(new[] { "静", "Sq" }, new[] { other.AliasCn, other.AliasEn });
            }
            finally
            {
                ExcelReader.Instance.ParamCollection.Remove(entry);
            }
        }
    }
}

