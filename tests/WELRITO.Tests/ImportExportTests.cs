using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using WELRITO.Config;
using WELRITO.Data.BusinessData;
using Xunit;

namespace WELRITO.Tests
{
    public class ImportExportTests
    {
        [Fact]
        public void GetTableNamesKeepsTheExportTypesOfTheTemplatesModel()
        {
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, "ExportConfig.config"),
                "<ExportConfig><ExportTypes>" +
                "<ExportType NameKey=\"Trunk\"><SupportProducts><Product>LORBENO</Product></SupportProducts></ExportType>" +
                "<ExportType NameKey=\"Conv\"><SupportProducts><Product>IXSANIX</Product></SupportProducts></ExportType>" +
                "</ExportTypes></ExportConfig>");
            // SerializeConfigDirectory is set on the type itself, so it stays set for later tests
            // in the same process.
            SerializeExportConfig.SerializeConfigDirectory = dir;

            // ExportHelper is internal to 047: reach its job as its callers would, through reflection.
            var helper = Assembly.Load("WELRITO.ImportExport").GetType("WELRITO.ImportExport.ExportHelper");
            var list = (IList)helper.GetMethod("GetTableNames", BindingFlags.Static | BindingFlags.NonPublic)
                .Invoke(null, new object[] { new TemplateBase { Type = "lorbeno" } });

            // The list items are of an internal type, so ExportType is read through a non-public
            // property.
            var names = list.Cast<object>().Select(e => ((ExportType)e.GetType()
                .GetProperty("ExportType", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(e)).NameKey).ToList();
            Assert.Equal(new[] { "Trunk" }, names);
        }
    }
}
