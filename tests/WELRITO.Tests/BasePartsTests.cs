/*
 * Tests for shared helpers: XML config loading through SerializeBase, SerializeHelper and
 * XmlParseHelper, a key checksum, and ExcelReader's language texts. Each file-based case writes
 * its input to a fresh temporary path and removes it in a finally block. The language case builds
 * a workbook with NPOI, loads it, then deletes it and loads again, so the second load has to be
 * served from the JSON files that appear under the Document folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Serialization;
using EncryptService;
using NPOI.XSSF.UserModel;
using Sharp.Common;
using WELRITO.ErrorService;
using WELRITO.FileDataDefine;
using WELRITO.LanguageLib;
using Xunit;

namespace WELRITO.Tests
{
    public class BasePartsTests
    {
        public class LinkConfig
        {
            public class Link
            {
                [XmlAttribute] public int BlockId { get; set; }
                [XmlAttribute] public string Name { get; set; }
            }

            public List<Link> Links { get; set; } = new List<Link>();
        }

        private class LinkConfigFile : SerializeBase<LinkConfig>
        {
            /// <summary>
            /// The directory is passed by reference because the base constructor takes it as a ref
            /// parameter.
            /// </summary>
            public LinkConfigFile(string file, string directory) : base(file, ref directory) { }
        }

        [Fact]
        public void ConfigFileRoundTripsThroughSerializeBase()
        {
            var dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
            try
            {
                var config = new LinkConfig();
                config.Links.Add(new LinkConfig.Link { BlockId = 12, Name = "Channel" });
                using (var writer = new StreamWriter(Path.Combine(dir, "Link.config")))
                    new XmlSerializer(typeof(LinkConfig), typeof(LinkConfig).GetNestedTypes()).Serialize(writer, config);

                var link = new LinkConfigFile("Link.config", dir).Config.Links.Single();
                Assert.Equal(12, link.BlockId);
                Assert.Equal("Channel", link.Name);

                File.WriteAllText(Path.Combine(dir, "Dtd.config"), "<!DOCTYPE LinkConfig [<!ENTITY e \"x\">]><LinkConfig />");
                // The file declares a DTD entity, and loading it must fail with the same error
                // code as a config file that does not exist.
                Assert.Equal(0x100001, Assert.Throws<ErrorCodeException>(() => new LinkConfigFile("Dtd.config", dir)).ErrorCode);
                Assert.Equal(0x100001, Assert.Throws<ErrorCodeException>(() => new LinkConfigFile("Missing.config", dir)).ErrorCode);
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void SerializeHelperDeserializesIntoTheCallersObject()
        {
            var config = new LinkConfig();
            // The object is passed by ref, and the assertion reads the result from the caller's
            // own variable.
            CommonBase.CommonLib.SerializeHelper.Instance.Deserialize("<LinkConfig><Links><Link BlockId=\"12\" Name=\"Channel\" /></Links></LinkConfig>", ref config);
            Assert.Equal(12, config.Links.Single().BlockId);
        }

        public enum LinkMode { Slow, Fast }

        public class XLink
        {
            public string Name { get; set; }
            public List<int> Ids { get; set; }
        }

        public class XSpecialLink : XLink
        {
            public LinkMode Mode { get; set; }
        }

        public class XLinkSet
        {
            public List<XLink> Links { get; set; }

            /// <summary>
            /// This lets Item elements fill Items even with no wrapping Items element, as in the
            /// file written below.
            /// </summary>
            [XmlArrayItem("Item", typeof(XLink))]
            public List<XLink> Items { get; set; }
        }

        [Fact]
        public void LinkConfigIsParsedByXmlParseHelper()
        {
            var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".config");
            // The Unknown element has no matching property, and the test expects parsing to go
            // past it.
            File.WriteAllText(file, "<XLinkSet><Links><Link Name=\"a\" Ids=\"1|2|0x10\" /><Link TypeName=\"XSpecialLink\" Name=\"b\" Ids=\"3\" Mode=\"Fast\" /></Links>"
                + "<Unknown /><Item Name=\"c\" Ids=\"4\" /></XLinkSet>");
            try
            {
                var set = XmlParseHelper.Instance.ParseXml<XLinkSet>(file, new List<string> { "WELRITO.Tests" });
                // The pipe-separated attribute becomes a list, and the hex part is read as hex:
                // "1|2|0x10" gives 1, 2 and 16.
                Assert.Equal(new[] { 1, 2, 16 }, set.Links[0].Ids);
                // The TypeName attribute makes the second entry an XSpecialLink, and its Mode
                // comes from the enum name "Fast".
                Assert.Equal(LinkMode.Fast, Assert.IsType<XSpecialLink>(set.Links[1]).Mode);
                Assert.Equal("c", set.Items.Single().Name);
            }
            finally
            {
                File.Delete(file);
            }
        }

        public class XValueSet
        {
            public int Count { get; set; }
            public List<string> Names { get; set; }

            /// <summary>
            /// Tag elements written directly under the root, with no Tags wrapper, are expected to
            /// end up in this list.
            /// </summary>
            [XmlArrayItem("Tag")]
            public List<string> Tags { get; set; }
        }

        [Fact]
        public void LinkConfigReadsValuesWrittenAsElementText()
        {
            var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".config");
            File.WriteAllText(file, "<XValueSet><Count>3</Count><Names><Name>a</Name><Name>b</Name></Names><Tag>x</Tag></XValueSet>");
            try
            {
                var set = XmlParseHelper.Instance.ParseXml<XValueSet>(file, new List<string> { "WELRITO.Tests" });
                Assert.Equal(3, set.Count);
                Assert.Equal(new[] { "a", "b" }, set.Names);
                Assert.Equal(new[] { "x" }, set.Tags);
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void SecureCheckSumSumsLittleEndianWords()
        {
            // The expected value is the helper's checksum for the two bytes with a length of 2.
            Assert.Equal(0xFB26, KeyEncryptHelper.GetInstance.CalcSecureCheckSum(new byte[] { 0x01, 0x02 }, 2));
        }

        [Fact]
        public void LanguageTextsComeFromTheWorkbookAndThenFromItsJsonDocuments()
        {
            // The reader is not given a path, so the workbook is written into the test's base
            // directory under this name.
            string baseDir = AppDomain.CurrentDomain.BaseDirectory, xlsx = Path.Combine(baseDir, "language_En_Cn.xlsx");
            string document = Path.Combine(baseDir, "Document");
            try
            {
                var workbook = new XSSFWorkbook();
                AddSheet(workbook, "Param", (3, "101"), (7, "Power"), (8, "功率"));
                AddSheet(workbook, "Range", (3, "101"), (6, "2"), (9, "High"));
                AddSheet(workbook, "ModelNumber", (3, "101"), (6, "3"), (9, "M1"));
                // Relation texts use column 9 for Chinese and column 10 for English, so "Off" is
                // read as English.
                AddSheet(workbook, "Relation", (3, "101"), (6, "4"), (7, "5"), (9, "关"), (10, "Off"));
                AddSheet(workbook, "UINode", (0, "P1"), (1, "Basic"), (6, "基本"), (7, "Basic"));
                using (var stream = File.Create(xlsx))
                    workbook.Write(stream);

                var reader = ExcelReader.Instance;
                reader.LoadParamSheet();
                AssertTexts(reader);

                var files = new[] { "Param.json", "Range.json", "ModelNumber.json", "Relation.json", "UINode.json" }.Select(f => Path.Combine(document, f));
                // This polls every 100 ms, up to 200 times (about 20 seconds), until all five JSON
                // files exist and are not empty.
                for (int i = 0; i < 200 && !files.All(f => File.Exists(f) && new FileInfo(f).Length > 0); i++)
                    Thread.Sleep(100);
                Thread.Sleep(200);
                // With the workbook gone, the second LoadParamSheet must get the same texts from
                // the JSON files.
                File.Delete(xlsx);
                reader.LoadParamSheet();
                AssertTexts(reader);
            }
            finally
            {
                // This runs again in case the test failed before the earlier delete; File.Delete
                // does not throw for a missing file.
                File.Delete(xlsx);
                if (Directory.Exists(document)) Directory.Delete(document, true);
            }
        }

        private static void AssertTexts(ExcelReader reader)
        {
            Assert.Equal("Power", reader.FindCommonData("101", ExcelDataType.ParamData).NameEnCom);
            Assert.Equal("功率", reader.FindCommonData("101", ExcelDataType.ParamData).NameCnCom);
            // Range, ModelNumber and Relation keys join column 6, column 3 and, for Relation,
            // column 7 with '|'. In this data that gives "2|101", "3|101" and "4|101|5".
            Assert.Equal("High", reader.FindCommonData("2|101", ExcelDataType.RangeData).NameEnCom);
            Assert.Equal("M1", reader.FindCommonData("3|101", ExcelDataType.ModelNumbeData).NameEnCom);
            Assert.Equal("Off", reader.FindCommonData("4|101|5", ExcelDataType.RelationData).NameEnCom);
            // The sheet holds "P1", so looking up "p1" checks that the node key matches without
            // regard to case.
            Assert.Equal("基本", reader.FindUINodeData("p1", "Basic", UINodeType.Category).NameCnCom);
        }

        private static void AddSheet(XSSFWorkbook workbook, string name, params (int Column, string Value)[] cells)
        {
            var sheet = workbook.CreateSheet(name);
            var header = sheet.CreateRow(0);
            // Row 0 gets a header cell in every column up to the highest one used, and the values
            // go on row 1.
            for (int c = 0; c <= cells.Max(x => x.Column); c++)
                header.CreateCell(c).SetCellValue("Column " + c);
            var row = sheet.CreateRow(1);
            foreach (var cell in cells)
                row.CreateCell(cell.Column).SetCellValue(cell.Value);
        }
    }
}
