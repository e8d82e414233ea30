using CLIWrapperHfcRcdb;
using DBService.DBData;
using GenFile;
using Rcdb2CLR;
using UtilityHelper;
using static DBService.Common.EnumsDefine;
using Xunit;

namespace WELRITO.Tests
{
    public class RcdbTests
    {
        // A file as GenFile builds it: a basic block, a 1D table block and a 2D block with one OE.
        private static byte[] BuildFile()
        {
            var db = new CLIRcdbIBase();
            var node = db.Create(NodeType.CPS_NODE_TYPE_FILE_INFO_NODE, 1, 0, 12);
            node.SetAttribute(AttributeType.PROG_READONLY_CPS, new byte[32]);

            CLIRcdb2NodeBase block = new CLIRcdb2NodeBlock(1, 1, NodeType.BLOCK_TYPE_1D, 0);
            block.SetMaxCount(1);
            block.SetAttribute(AttributeType.POINTER, new byte[] { (byte)'B' });
            node.AddChildNode(block, -1);
            node = db.MoveChild(-1);
            node.AddChildNode(new CLIRcdb2NodeIE(0, new byte[] { 1, 2, 3, 4 }, 4), -1);
            node = db.MoveParent();

            block = new CLIRcdb2NodeBlock(2, 1, NodeType.BLOCK_TYPE_ASCII_1D, 0);
            block.SetMaxCount(4);
            node.AddChildNode(block, -1);
            node = db.MoveChild(-1);
            node.AddChildNode(new CLIRcdb2NodeIE(0, new byte[] { 5, 6, 7 }, 3), -1);
            node.AddChildNode(new CLIRcdb2NodeIE(1, new byte[] { 8, 9 }, 3), -1);
            node = db.MoveParent();

            block = new CLIRcdb2NodeBlock(3, 1, NodeType.BLOCK_TYPE_ASCII_STRING, 0);
            block.SetMaxCount(2);
            node.AddChildNode(block, -1);
            node = db.MoveChild(-1);
            var oe = new CLIRcdb2NodeOE(0, 1, NodeType.OE_NODE_TYPE, 0);
            oe.SetMaxCount(3);
            node.AddChildNode(oe, -1);
            node = db.MoveChild(-1);
            node.AddChildNode(new CLIRcdb2NodeIE(0, new byte[] { 10, 11 }, 2), -1);
            node.AddChildNode(new CLIRcdb2NodeIE(1, new byte[] { 12, 13 }, 2), -1);
            db.MoveParent();
            db.MoveParent();

            byte[] data = null;
            Assert.True(db.OutputDb(ref data));
            db.Dispose();
            return data;
        }

        private static DBBlock Block(int id, int blockType, int xLength, params DBParam[] dbParams)
        {
            var block = new DBBlock { Id = id, Index = id, BlockType = blockType, XLength = xLength, DefaultDataCount = 1, AliasEn = "Block" + id };
            foreach (var dbParam in dbParams) block.Params.Add(dbParam);
            return block;
        }

        private static DBParam Param(int id, DataUnitType type, string value)
        {
            return new DBParam { Id = id, Index = id, DataUnitType = (int)type, Len = 1, DefaultValueEn = value };
        }

        [Fact]
        public void GenFileMakesFilesThatLoadBackWithTheirDefaults()
        {
            var basicFile = new DBFile { Id = 21 };
            basicFile.Blocks.Add(Block(100, 0, 1, Param(1, DataUnitType.Byte, "7"), Param(2, DataUnitType.Byte, "9"), Param(3, DataUnitType.Ushort, "513")));
            basicFile.Blocks.Add(Block(101, 0, 1, Param(4, DataUnitType.Int, "-2")));
            byte[] data = new byte[128];
            int size = 0;
            Assert.True(new MakeRcdb().CreateFile(basicFile, ref data, ref size, UserTypeId.RCPS, null));

            var rcdb = new Rcdb2();
            Assert.Equal(0, rcdb.LoadRcdb(data));
            Assert.Equal(21, rcdb.GetRegionID());
            Assert.Equal(0, rcdb.GetBlockType(100));
            Assert.Equal(4, rcdb.GetBlockData(100, ref data));
            Assert.Equal(new byte[] { 7, 9, 1, 2 }, data);
            Assert.Equal(4, rcdb.GetBlockData(101, ref data));
            Assert.Equal(new byte[] { 0xFE, 0xFF, 0xFF, 0xFF }, data);

            var tableFile = new DBFile { Id = 22 };
            tableFile.Blocks.Add(Block(200, 1, 3, Param(5, DataUnitType.Ushort, "258"), Param(6, DataUnitType.Ushort, "3")));
            Assert.True(new MakeRcdb().CreateFile(tableFile, ref data, ref size, UserTypeId.RCPS, null));
            Assert.Equal(0, rcdb.LoadRcdb(data));
            Assert.Equal(1, rcdb.GetBlockType(200));
            Assert.Equal(3, rcdb.GetBlockMaxIeCount(200));
            Assert.Equal(1, rcdb.GetBlockIeCount(200));
            rcdb.GetBlockIeData(200, 0, ref data);
            Assert.Equal(new byte[] { 2, 1, 3, 0 }, data);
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
            Assert.Equal(2, rcdb.RemoveIe(2, 0, 2));
            Assert.Equal(3, rcdb.AddIe(2, new[] { new byte[] { 1, 1, 1 }, new byte[] { 2, 2, 2 }, new byte[] { 3, 3, 3 } }));
            Assert.Equal(1, rcdb.RemoveOe(3, 0, 1));
            Assert.Equal(0, rcdb.AddOe(3));
            Assert.Equal(3, rcdb.AddIe(3, 0, new[] { new byte[] { 7, 7 }, new byte[] { 8, 8 }, new byte[] { 9, 9 } }));
            Assert.Equal(1, rcdb.AddOe(3));

            byte[] file = null;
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
            var ie = new CLIRcdb2NodeIE(0, new byte[6], 6);
            node.AddChildNode(ie, -1);
            Assert.True(node.DeleteNode(ie));
            byte[] file = null;
            Assert.True(db.OutputDb(ref file));

            var rcdb = new Rcdb2();
            Assert.Equal(0, rcdb.LoadRcdb(file));
            Assert.Equal(0, rcdb.GetBlockIeCount(7));
            Assert.Equal(6, rcdb.GetBlockIeSize(7, -1));
            Assert.Equal(-43, rcdb.AddIe(7, new[] { new byte[5] }));
            Assert.Equal(-44, rcdb.AddIe(7, new[] { new byte[6], new byte[6], new byte[6] }));
            Assert.Equal(2, rcdb.AddIe(7, new[] { new byte[6], new byte[6] }));
            Assert.Equal(-42, rcdb.AddIe(7, new[] { new byte[6] }));
            Assert.Equal(RcdbOpResult.Rcdb_AddOneNode_1dIe_Fail_BlockFull, rcdb.GetLastErrorCode());
            Assert.Equal(2, rcdb.GetBlockIeCount(7));
        }

        [Fact]
        public void DamagedBufferIsRefused()
        {
            byte[] file = BuildFile();
            var rcdb = new Rcdb2();
            var cut = new byte[file.Length - 1];
            System.Array.Copy(file, cut, cut.Length);
            Assert.Equal(-1, rcdb.LoadRcdb(cut));
            Assert.Equal(-3, rcdb.GetRegionID());
            file[8] ^= 0x40;
            Assert.Equal(-1, rcdb.LoadRcdb(file));
        }
    }
}
