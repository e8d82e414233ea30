using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Mono.Data.Sqlite;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.Data.DataParseService;
using WELRITO.DataBaseService;
using Xunit;

namespace WELRITO.Tests
{
    /// <summary>
    /// 013's data model over a model database made from DBService.Schema.sql: file 201 holds the
    /// one-dimensional block 101 with the byte params 1001 and 1002 and the ASCII string param 1003.
    /// </summary>
    public class DataTests
    {
        private static void LoadDatabase()
        {
            var path = Path.Combine(Path.GetTempPath(), "data-" + Guid.NewGuid().ToString("N") + ".sdf");
            using (var connection = new SqliteConnection("Data Source=" + path + ";Version=3;"))
            {
                connection.Open();
                using (var command = connection.CreateCommand())
                {
                    command.CommandText = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DBService.Schema.sql")) +
                        "INSERT INTO db_version (dbversion_id, is_current, rcdb_version) VALUES (1, 1, 'V4.0.00.000');" +
                        "INSERT INTO product (product_id, id, nameEn, type) VALUES (1, 301, 'Radio', 1);" +
                        "INSERT INTO product_file_link (product_id, file_id, \"index\") VALUES (1, 1, 0);" +
                        "INSERT INTO file (file_id, id, name, visible) VALUES (1, 201, 'Channels', 1);" +
                        "INSERT INTO block (block_id, id, alias_en, alias_cn, block_type) VALUES (1, 101, 'Channel', '信道', 1);" +
                        "INSERT INTO file_block_link (file_id, block_id, \"index\") VALUES (1, 1, 0);" +
                        "INSERT INTO param (param_id, id, alias_en, alias_cn, len, data_unit_type, default_value_en, default_value_cn) VALUES (1, 1001, 'Volume', '音量', 1, 5, '5', '5'), (2, 1002, 'Squelch', '静噪', 1, 5, '1', '1'), (3, 1003, 'Name', '名称', 8, 8, 'CH', 'CH');" +
                        "INSERT INTO block_param_link (block_id, param_id, \"index\") VALUES (1, 1, 0), (1, 2, 1), (1, 3, 2);";
                    command.ExecuteNonQuery();
                }
            }
            DataBaseAdapter.SetDataBasePath(path);
            var result = DataBaseAdapter.Instance.Load();
            Assert.True(result.IsLoadSuccess, string.Join("; ", result.ExceptionDetails));
        }

        /// <summary>An AP file with two rows for file 201; the second row's param id is given.</summary>
        private static List<ParamStore> ParseApFile(int secondRowParamId = 1001)
        {
            var path = Path.Combine(Path.GetTempPath(), "ap-" + Guid.NewGuid().ToString("N") + ".xml");
            File.WriteAllText(path,
                "<APXmlData><dblist id=\"201\">" +
                "<dbparams><dbparam id=\"1001\" value=\"9\" /><dbparam id=\"1002\" value=\"0\" /><dbparam id=\"1003\" value=\"CH-1\" /></dbparams>" +
                "<dbparams><dbparam id=\"" + secondRowParamId + "\" value=\"3\" /></dbparams>" +
                "</dblist></APXmlData>");
            return DataParserService.Instance.ParseAPFile(path);
        }

        [Fact]
        public void ParseAPFile_FillsTheRowsOfTheFilesTable()
        {
            LoadDatabase();

            var store = Assert.Single(ParseApFile());

            Assert.True(store.IsAPParamStore);
            Assert.Equal("201", store.Key);
            var table = Assert.Single(Assert.Single(store.ProductFiles).Tables);
            Assert.Equal(new[] { "9", "3" }, table.RowParams.Select(r => r.GetParamByParamId(1001).Value));
            // A string param keeps its text; a param the row does not name keeps its default.
            Assert.Equal(new[] { "CH-1", "CH" }, table.RowParams.Select(r => r.GetParamByParamId(1003).Value));
            Assert.Equal(new[] { "0", "1" }, table.RowParams.Select(r => r.GetParamByParamId(1002).Value));
            // A param id the block does not hold discards the whole file.
            Assert.Empty(ParseApFile(secondRowParamId: 4711));
        }
    }
}
