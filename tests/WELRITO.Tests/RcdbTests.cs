/*
 * Round-trips RCDB region buffers between the tree builder CLIRcdbIBase and the Rcdb2
 * reader/editor. BuildFile produces a fixed region that is loaded, read, edited, serialized and
 * loaded again. A separate test builds a SQLite model database, converts a param store into
 * regions and parses them back to values. Two more tests cover record sizes, block capacity limits
 * and refusal of a damaged buffer.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CLIWrapperHfcRcdb;
using Mono.Data.Sqlite;
using Rcdb2CLR;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.Data.DataConvertService;
using WELRITO.Data.DataParseService;
using WELRITO.Data.ProductDataService;
using WELRITO.DataBaseService;
using Xunit;

namespace WELRITO.Tests
{
    public class RcdbTests
    {
        // A file as GenFile builds it: a basic block, a 1D table block and a 2D block with one OE.
        private static byte[] BuildFile()
        {
            // The file info node is created with region ID 12, which the tree test reads back.
            var db = new CLIRcdbIBase();
            var node = db.Create(NodeType.CPS_NODE_TYPE_FILE_INFO_NODE, 1, 0, 12);
            node.SetAttribute(AttributeType.PROG_READONLY_CPS, new byte[32]);

            // Block 1 holds one 4-byte record. The later type check expects blocks 1, 2 and 3 to
            // report types 0, 1 and 2.
            CLIRcdb2NodeBase block = new CLIRcdb2NodeBlock(1, 1, NodeType.BLOCK_TYPE_1D, 0);
            block.SetMaxCount(1);
            block.SetAttribute(AttributeType.POINTER, new byte[] { (byte)'B' });
            node.AddChildNode(block, -1);
            // Children are always added to the current node. MoveChild(-1) steps into the node
            // just added, and MoveParent steps back out before the next block is added.
            node = db.MoveChild(-1);
            node.AddChildNode(new CLIRcdb2NodeIE(0, new byte[] { 1, 2, 3, 4 }, 4), -1);
            node = db.MoveParent();

            block = new CLIRcdb2NodeBlock(2, 1, NodeType.BLOCK_TYPE_ASCII_1D, 0);
            block.SetMaxCount(4);
            node.AddChildNode(block, -1);
            node = db.MoveChild(-1);
            node.AddChildNode(new CLIRcdb2NodeIE(0, new byte[] { 5, 6, 7 }, 3), -1);
            // This record is declared 3 bytes long but given only 2, so it reads back as 8, 9, 0.
            node.AddChildNode(new CLIRcdb2NodeIE(1, new byte[] { 8, 9 }, 3), -1);
            node = db.MoveParent();

            block = new CLIRcdb2NodeBlock(3, 1, NodeType.BLOCK_TYPE_ASCII_STRING, 0);
            block.SetMaxCount(2);
            node.AddChildNode(block, -1);
            node = db.MoveChild(-1);
            var oe = new CLIRcdb2NodeOE(0, 1, NodeType.OE_NODE_TYPE, 0);
            oe.SetMaxCount(3);
            node.AddChildNode(oe, -1);
            // The OE is now the current node, so both 2-byte records belong to it rather than to
            // the block.
            node = db.MoveChild(-1);
            node.AddChildNode(new CLIRcdb2NodeIE(0, new byte[] { 10, 11 }, 2), -1);
            node.AddChildNode(new CLIRcdb2NodeIE(1, new byte[] { 12, 13 }, 2), -1);
            // Two steps up, from the OE to the block and then to the file node, before the tree is
            // output.
            db.MoveParent();
            db.MoveParent();

            byte[] data = null;
            Assert.True(db.OutputDb(ref data));
            db.Dispose();
            return data;
        }

        /// <summary>
        /// The radio's write and read paths through 013: a param store (basic file 201, table file
        /// 202) made into RCDB regions by ConvertToRcdbs (GenFile's MakeRcdb, then Rcdb2's edits),
        /// carried as bytes, loaded by Rcdb2.LoadRcdb and parsed by ParseRcdbList.
        /// </summary>
        [Fact]
        public void ParamStoreWrittenAsRcdbParsesBackToTheSameValues()
        {
            // A fresh file name per run keeps the database separate from any other run.
            var path = Path.Combine(Path.GetTempPath(), "rcdb-" + Guid.NewGuid().ToString("N") + ".sdf");
            using (var connection = new SqliteConnection("Data Source=" + path + ";Version=3;"))
            {
                connection.Open();
                using (var command = connection.CreateCommand())
                {
                    // The schema script from the test folder is followed by one product, 301, with
                    // two files. File 201 has basic block 101 with params 1001 to 1003 (defaults
                    // 5, 1 and 300). File 202 has table block 102, four records wide, with params
                    // 1004 and 1005.
                    command.CommandText = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DBService.Schema.sql")) +
                        "INSERT INTO db_version (dbversion_id, is_current, rcdb_version) VALUES (1, 1, 'V4.0.00.000');" +
                        "INSERT INTO product (product_id, id, nameEn, type) VALUES (1, 301, 'Radio', 1);" +
                        "INSERT INTO product_file_link (product_id, file_id, \"index\") VALUES (1, 1, 0), (1, 2, 1);" +
                        "INSERT INTO file (file_id, id, name, visible) VALUES (1, 201, 'Basic', 1), (2, 202, 'Table', 1);" +
                        "INSERT INTO block (block_id, id, alias_en, alias_cn, block_type, x_length, default_count) VALUES (1, 101, 'Basic', '基本', 0, 1, 1), (2, 102, 'Channel', '信道', 1, 4, 1);" +
                        "INSERT INTO file_block_link (file_id, block_id, \"index\") VALUES (1, 1, 0), (2, 2, 0);" +
                        "INSERT INTO param (param_id, id, alias_en, alias_cn, len, data_unit_type, default_value_en, default_value_cn) VALUES " +
                        "(1, 1001, 'Volume', '音量', 1, 5, '5', '5'), (2, 1002, 'Squelch', '静噪', 1, 5, '1', '1'), (3, 1003, 'Timer', '定时', 1, 6, '300', '300'), " +
                        "(4, 1004, 'Rx', '收', 1, 6, '1', '1'), (5, 1005, 'Tx', '发', 1, 6, '2', '2');" +
                        "INSERT INTO block_param_link (block_id, param_id, \"index\") VALUES (1, 1, 0), (1, 2, 1), (1, 3, 2), (2, 4, 0), (2, 5, 1);";
                    command.ExecuteNonQuery();
                }
            }
            // The path has to be set before Instance.Load opens the database.
            DataBaseAdapter.SetDataBasePath(path);
            var load = DataBaseAdapter.Instance.Load();
            Assert.True(load.IsLoadSuccess, string.Join("; ", load.ExceptionDetails));

            var store = new ParamStore { Key = "Radio" };
            var basic = new ProductFile(DataBaseAdapter.Instance.FindFile(201));
            // Values 9 and 4660 replace the defaults, while 1002 keeps its default of 1, so the
            // result shows both written and untouched values.
            basic.Params.Find(p => p.Id == 1001).Value = "9";
            basic.Params.Find(p => p.Id == 1003).Value = "4660";
            var table = new ProductFile(DataBaseAdapter.Instance.FindFile(202));
            var rows = Assert.Single(table.Tables);
            // The table is emptied and refilled with three rows, giving 1005 the values 100 to
            // 102. Param 1004 keeps its default, which is why the expected rows read "1:100",
            // "1:101" and "1:102".
            rows.DeleteAllRows();
            for (int i = 0; i < 3; i++)
                rows.AddEmptyRow().GetParamByParamId(1005).Value = (100 + i).ToString();
            store.ProductFiles.Add(basic);
            store.ProductFiles.Add(table);
            var keys = new List<ParamStoreKey> { new ParamStoreKey { Key = "Radio" } };

            // Each converted region is serialized to bytes (a size above 0) and loaded into a new
            // Rcdb2 (0 means loaded), just as if it had travelled to the radio and back.
            var read = ParamDataConverter.ConvertToRcdbs(new List<ParamStore> { store }, keys).Select(rcdb =>
            {
                byte[] bytes = null;
                Assert.True(rcdb.Serialize(ref bytes) > 0);
                var loaded = new Rcdb2();
                Assert.Equal(0, loaded.LoadRcdb(bytes));
                return loaded;
            }).ToList();
            int warning = 0;
            // The parser receives the key list, a lookup giving files 201 and 202 for any key, and
            // a factory for the stores it fills. Warnings are counted through the ref argument.
            var parsed = DataParserService.Instance.ParseRcdbList(read, keys, key => new List<int> { 201, 202 }, (name, key) => new ParamStore { Key = key }, ref warning);

            var files = Assert.Single(parsed).ProductFiles;
            Assert.Equal(new[] { "9", "1", "4660" }, new[] { 1001, 1002, 1003 }.Select(id => files[0].Params.Find(p => p.Id == id).Value));
            Assert.Equal(new[] { "1:100", "1:101", "1:102" }, Assert.Single(files[1].Tables).RowParams.Select(r => r.GetParamByParamId(1004).Value + ":" + r.GetParamByParamId(1005).Value));
        }

        [Fact]
        public void TreeWrittenOutLoadsBackAndTakesTheWritePathsEdits()
        {
            var rcdb = new Rcdb2();
            Assert.Equal(0, rcdb.LoadRcdb(BuildFile()));
            Assert.Equal(12, rcdb.GetRegionID());
            short[] ids = null;
            Assert.Equal(3, rcdb.GetBlockIdList(ref ids));
            Assert.Equal(new short[] { 1, 2, 3 }, ids);
            Assert.Equal(new[] { 0, 1, 2 }, new[] { rcdb.GetBlockType(1), rcdb.GetBlockType(2), rcdb.GetBlockType(3) });

            // The 128-byte buffer is replaced by the call: afterwards it holds exactly the 4
            // returned bytes.
            byte[] data = new byte[128];
            Assert.Equal(4, rcdb.GetBlockData(1, ref data));
            Assert.Equal(new byte[] { 1, 2, 3, 4 }, data);
            Assert.Equal(2, rcdb.GetBlockIeCount(2));
            rcdb.GetBlockIeData(2, 1, ref data);
            Assert.Equal(new byte[] { 8, 9, 0 }, data);
            Assert.Equal(1, rcdb.GetBlockOeCount(3));
            rcdb.GetBlockIeData(3, 0, 1, ref data);
            Assert.Equal(new byte[] { 12, 13 }, data);

            // The write path: basic data set in place, tables emptied and filled again.
            Assert.Equal(4, rcdb.SetBlockData(1, new byte[] { 4, 3, 2, 1 }));
            // Two records are removed from index 0 of block 2, leaving it empty before three new
            // ones are added.
            Assert.Equal(2, rcdb.RemoveIe(2, 0, 2));
            Assert.Equal(3, rcdb.AddIe(2, new[] { new byte[] { 1, 1, 1 }, new byte[] { 2, 2, 2 }, new byte[] { 3, 3, 3 } }));
            // Block 3's only OE is removed. The first AddOe returns index 0, which then takes
            // three records, and the second AddOe returns 1, an OE left empty.
            Assert.Equal(1, rcdb.RemoveOe(3, 0, 1));
            Assert.Equal(0, rcdb.AddOe(3));
            Assert.Equal(3, rcdb.AddIe(3, 0, new[] { new byte[] { 7, 7 }, new byte[] { 8, 8 }, new byte[] { 9, 9 } }));
            Assert.Equal(1, rcdb.AddOe(3));

            byte[] file = null;
            // Serialize returns the size of the buffer it fills.
            int size = rcdb.Serialize(ref file);
            Assert.Equal(file.Length, size);
            var back = new Rcdb2();
            Assert.Equal(0, back.LoadRcdb(file));
            Assert.Equal(4, back.GetBlockData(1, ref data));
            Assert.Equal(new byte[] { 4, 3, 2, 1 }, data);
            Assert.Equal(3, back.GetBlockIeCount(2));
            back.GetBlockIeData(2, 2, ref data);
            Assert.Equal(new byte[] { 3, 3, 3 }, data);
            Assert.Equal(2, back.GetBlockOeCount(3));
            Assert.Equal(3, back.GetBlockIeCount(3, 0));
            Assert.Equal(0, back.GetBlockIeCount(3, 1));
            back.GetBlockIeData(3, 0, 2, ref data);
            Assert.Equal(new byte[] { 9, 9 }, data);
        }

        [Fact]
        public void RecordSizeOutlivesDeletedRecordsAndMaxCountsBound()
        {
            var db = new CLIRcdbIBase();
            var node = db.Create(NodeType.CPS_NODE_TYPE_FILE_INFO_NODE, 1, 0, 5);
            var block = new CLIRcdb2NodeBlock(7, 1, NodeType.BLOCK_TYPE_ASCII_1D, 0);
            block.SetMaxCount(2);
            node.AddChildNode(block, -1);
            node = db.MoveChild(-1);
            // The 6-byte record is added and then deleted, so the region is written with no
            // records but still carries a record size of 6.
            var ie = new CLIRcdb2NodeIE(0, new byte[6], 6);
            node.AddChildNode(ie, -1);
            Assert.True(node.DeleteNode(ie));
            byte[] file = null;
            Assert.True(db.OutputDb(ref file));

            var rcdb = new Rcdb2();
            Assert.Equal(0, rcdb.LoadRcdb(file));
            Assert.Equal(0, rcdb.GetBlockIeCount(7));
            Assert.Equal(6, rcdb.GetBlockIeSize(7, -1));
            // A 5-byte record does not match that size and gets -43.
            Assert.Equal(-43, rcdb.AddIe(7, new[] { new byte[5] }));
            // Three records exceed the block's maximum of 2 and get -44. Nothing is added, since
            // the next call can still add two records.
            Assert.Equal(-44, rcdb.AddIe(7, new[] { new byte[6], new byte[6], new byte[6] }));
            Assert.Equal(2, rcdb.AddIe(7, new[] { new byte[6], new byte[6] }));
            // With the block full, one more record gets -42, and the last error code names the
            // full block; the count stays at 2.
            Assert.Equal(-42, rcdb.AddIe(7, new[] { new byte[6] }));
            Assert.Equal(RcdbOpResult.Rcdb_AddOneNode_1dIe_Fail_BlockFull, rcdb.GetLastErrorCode());
            Assert.Equal(2, rcdb.GetBlockIeCount(7));
        }

        [Fact]
        public void DamagedBufferIsRefused()
        {
            byte[] file = BuildFile();
            var rcdb = new Rcdb2();
            // The buffer with its last byte cut off is refused with -1, after which GetRegionID
            // returns -3.
            var cut = new byte[file.Length - 1];
            System.Array.Copy(file, cut, cut.Length);
            Assert.Equal(-1, rcdb.LoadRcdb(cut));
            Assert.Equal(-3, rcdb.GetRegionID());
            // A single flipped bit at offset 8 of an otherwise whole buffer is also refused.
            file[8] ^= 0x40;
            Assert.Equal(-1, rcdb.LoadRcdb(file));
        }
    }
}
