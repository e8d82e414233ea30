/*
 * Builds an RCDB node tree from a DBFile's blocks and parameter defaults through the
 * CLIWrapperHfcRcdb node classes, then serializes it into a byte array. CreateFile copies the
 * file, adds a region-info root, and lays out blocks by the first block's type. 1D and 2D blocks
 * each get one block node, while optimal and string blocks go through CreateDimen, which adds OE
 * nodes for strings. Every block ends in CreateNodeIe, which first offers it to the block-specific
 * default handlers in SetDefaultData and otherwise builds IE records itself. SetValue packs
 * defaults into each IE's bytes, with IsLorbenoPT3 choosing the layout.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using DBService.DBData;
using static DBService.Common.EnumsDefine;
using UtilityHelper;
using DBService.Services;
using System.IO;
using System.Xml.Linq;
using GenFile.DefaultData;
using CLIWrapperHfcRcdb;

namespace GenFile
{
    /// <summary>
    /// Apart from the shared data service, an instance carries only the IsLorbenoPT3 switch and two
    /// fixed settings. The switch is read at almost every stage, from node naming to byte packing,
    /// so it has to be set before CreateFile is called and left unchanged during the call.
    /// </summary>
    public class MakeRcdb
    {
        /// <summary>
        /// When true, block names are written empty and sizes come from GetAutoBlockSize. Params
        /// are ordered with GetOrderDbParams(1) and packed by SetValuePT3, and Service files may
        /// mix block types under CheckUniformType's rules. When false, GetBlockSize,
        /// GetOrderDbParams(0) and SetValueG2 are used, and mixed Service files are always refused.
        /// </summary>
        public bool IsLorbenoPT3;
        /// <summary>
        /// Used only by GetOneDimenBlockData, which follows DimenLinkTable from a 2D block to its
        /// linked 1D block in the service's Blocks list.
        /// </summary>
        private readonly DBDataService _dbDataService = DBDataService.GetDataService();
        /// <summary>
        /// Checked with List.Contains against ModelNumberArgs.FrequencyBand, so the match is exact
        /// and case-sensitive: "U1" in upper case would not match "u1". A listed band unlocks the
        /// zone, zone-alias, digital, analog and contact handlers in SetDefaultData and the
        /// multi-zone OE layout in SetZoneBlockOEData.
        /// </summary>
        List<string> specialFrequencyBands = new List<string>() { "u1", "u3", "u8", "ua", "ub", "uc", "v1", "b3", "b1", "b4", "b6", "u9","u2"};
        /// <summary>
        /// CutString counts UTF-16 chars, not bytes, and the cut name is encoded as UTF-8
        /// afterwards, so the stored name can be longer than 8 bytes. For example, eight chars that
        /// each take three UTF-8 bytes produce 24 bytes.
        /// </summary>
        private const int BlockNameLength = 8;


        /// <summary>
        /// 
        /// </summary>
        /// <param name="dbFileSrc"></param>
        /// <param name="fileData"></param>
        /// <param name="size"></param>
        /// <param name="userType"></param>
        /// <param name="modelNumber"></param>
        /// <returns></returns>
        public bool CreateFile(DBFile dbFileSrc, ref byte[] fileData, ref int size, int userType = UserTypeId.RCPS, string modelNumber = null)
        {
            //userType = 0, 用户为Service, ModelNumber = null
            if (userType == UserTypeId.Service && dbFileSrc.IsAssistFile())
            {
                // Service users never get output for an assist file. This early false, like every
                // return before the size assignment below, leaves fileData and size as the caller
                // passed them.
                return false;
            }

            //copy one dbFile obj, because the obj will be add new block obj for RCDB
            var dbFile = new DBFile();
            // GetUniformType and CreateNodeIe later clear and refill the Blocks and Params lists
            // reached through dbFile. Those steps run on this object, which CopyFile fills, rather
            // than on dbFileSrc.
            dbFile.CopyFile(dbFileSrc);

            //no block return
            if (dbFile.Blocks.Count == 0)
            {
                // The count is checked on the blocks as copied, before GetUniformType removes
                // assist blocks for Service users.
                return false;
            }

            // The region-info node built here is the tree root. pCurentNode starts on it, and each
            // block node below is appended to it.
            var pRcdbIBase = new CLIRcdbIBase();
            var pCurentNode = CreateRCDBRegionInfo(pRcdbIBase, dbFile);

            // The first block's type, read before assist blocks are filtered out, picks the layout
            // for the whole file. Only Service users have the other blocks checked against it; an
            // RCPS file is laid out by this type whatever the other blocks are.
            var frstBlockType = dbFile.Blocks[0].BlockType;
            //查找是否单种类型
            if (userType == UserTypeId.Service)
            {
                // GetUniformType removes assist blocks and assist params in place and reports
                // whether every remaining block has frstBlockType. CheckUniformType then decides
                // whether a mixed file may still be built.
                var uniformType = GetUniformType(dbFile, frstBlockType);
                var checkResult = CheckUniformType(uniformType, dbFile, frstBlockType);
                if (!checkResult) return false;
            }
            // modelNumber may be null, which is the default for Service callers. CreateNodeIe
            // treats a null ModelNumber as having no model data and builds each block's IEs from
            // its own param defaults.
            var modelNumberArgs = new ModelNumberArgs(modelNumber);

            // Sorted by Index for the 1D and 2D loops. The optimal path below takes
            // dbFile.Blocks[0] in list order instead.
            var defBlocks = new List<DBBlock>(from x in dbFile.Blocks orderby x.Index select x);
            //BlockType: 0 :Ie, 1:binary(Optimal), 2:String(Configuration),3:Binary(Order),4:variable 5:2D, 6:ASCII Optimal
            if (frstBlockType == 1 || frstBlockType == 2)//Optimal
            {
                // Types 1 and 2 write only the first block; no other block of the file is visited
                // on this path. Together with CheckUniformType, a mixed PT3 Service file that
                // starts with type 1 is refused when it has more than one block.
                var result = CreateDimen(dbFile.Blocks[0], pCurentNode, pRcdbIBase, userType, modelNumberArgs);
                if (!result) return false;
            }
            else if (frstBlockType == 0 || frstBlockType == 6)//1D IE
            {
                // Types 0 and 6 both use the 1D layout: one block node per block, in Index order,
                // each holding that block's IEs.
                foreach (var dbBlock in defBlocks)
                {
                    //block名称必须区别对待，替换中文
                    var blkName = IsLorbenoPT3 ? "" : CutString(dbBlock.AliasEn, BlockNameLength);
                    // BLOCK_TYPE_1D nodes are keyed by block Id with max count 1. The truncated
                    // English alias is stored as UTF-8 bytes in the POINTER attribute, and it is
                    // empty for PT3.
                    CLIRcdb2NodeBase ChildNode = new CLIRcdb2NodeBlock(dbBlock.Id, 1, NodeType.BLOCK_TYPE_1D, 0);
                    ChildNode.SetMaxCount(1);
                    ChildNode.SetAttribute(AttributeType.POINTER, Encoding.UTF8.GetBytes(blkName));
                    // AddChildNode appends the block node, and the node returned by MoveChild
                    // receives the block's IEs. MoveParent at the end of the iteration restores
                    // the outer node, so the next block is appended beside this one rather than
                    // under it.
                    pCurentNode.AddChildNode(ChildNode, -1);
                    pCurentNode = pRcdbIBase.MoveChild(-1);
                    var ieIndex = 0;
                    // ieIndex is used only for a single default IE. The special handlers and
                    // DefaultDataFactory records number their IEs themselves, from 0, or from 20
                    // for the CPSX factory.
                    if (!CreateNodeIe(dbBlock, pCurentNode, ieIndex, modelNumberArgs))
                    {
                        // The return skips OutputDb, so a failing block leaves fileData unchanged,
                        // just as the early checks do.
                        return false;
                    }
                    pCurentNode = pRcdbIBase.MoveParent();
                }
            }
            else if (frstBlockType == 3 || frstBlockType == 5)//2D OE
            {
                // Types 3 and 5 take the 2D layout. It matches the 1D loop except that the node is
                // BLOCK_TYPE_2D and its max count is XLength, so a block with XLength 16 allows 16
                // record slots. Type 4 and any other type reach the final else and produce no
                // file.
                foreach (var dbBlock in defBlocks)
                {
                    //block名称必须区别对待，替换中文
                    var blkName = IsLorbenoPT3 ? "" : CutString(dbBlock.AliasEn, BlockNameLength);
                    CLIRcdb2NodeBase ChildNode = new CLIRcdb2NodeBlock(dbBlock.Id, 1, NodeType.BLOCK_TYPE_2D, 0);
                    ChildNode.SetMaxCount(dbBlock.XLength);
                    ChildNode.SetAttribute(AttributeType.POINTER, Encoding.UTF8.GetBytes(blkName));
                    pCurentNode.AddChildNode(ChildNode, -1);
                    pCurentNode = pRcdbIBase.MoveChild(-1);
                    var ieIndex = 0;
                    if (!CreateNodeIe(dbBlock, pCurentNode, ieIndex, modelNumberArgs))
                    {
                        return false;
                    }
                    pCurentNode = pRcdbIBase.MoveParent();
                }
            }
            else return false;

            // The size is read from the root's GetMaxNodeSize and cast to int before
            // serialization. OutputDb then fills fileData, and its bool becomes CreateFile's
            // result.
            size = (int)pRcdbIBase.GetRootNode().GetMaxNodeSize();
            return pRcdbIBase.OutputDb(ref fileData);
        }
        /// <summary>
        /// Check whether a file with blocks of mixed types is allowed
        /// </summary>
        /// <param name="uniformType"></param>
        /// <param name="dbFile"></param>
        /// <param name="firstBlockType"></param>
        /// <returns></returns>
        private bool CheckUniformType(bool uniformType, DBFile dbFile, int firstBlockType)
        {
            // A file whose blocks all share the first type is accepted with no further checks.
            if (!uniformType)
            {
                // Outside PT3, any mix of block types is refused.
                if (!IsLorbenoPT3)
                {
                    return false;
                }
                // In PT3, a file starting with type 0 may mix only types 0 and 5. Types 0, 5, 0
                // pass, while 0, 3 fails because of the type-3 block.
                if (firstBlockType == 0)
                {
                    var list = dbFile.Blocks.ToList();
                    if (list.Exists(blk => !(blk.BlockType == 0 || blk.BlockType == 5)))
                    {
                        return false;
                    }
                }
                // A PT3 file starting with type 1 may not have more than one block. Mixed files
                // starting with types 2, 3, 5 or 6 fall through and are accepted.
                if (firstBlockType == 1 && dbFile.Blocks.Count > 1)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// This check changes its input: it removes assist blocks from dbFile.Blocks and assist
        /// params from each remaining block, then compares types. firstBlockType comes from the
        /// caller and was read before filtering. So if the original first block was an assist block
        /// of type 2 and the rest are type 0, the result is false.
        /// </summary>
        private bool GetUniformType(DBFile dbFile, int firstBlockType)
        {
            var result = true;
            //filter assist dbobj
            var defaultBlocks = dbFile.Blocks.Where(x => !x.IsAssistBlock()).ToList();
            // Clear and re-add keep the same collection object, so everything that later reads
            // dbFile.Blocks, including CreateDimen's Blocks[0], sees only non-assist blocks.
            dbFile.Blocks.Clear();
            defaultBlocks.ForEach(x => dbFile.Blocks.Add(x));
            foreach (var block in dbFile.Blocks)
            {
                //filter assist dbobj
                var defaultParams = block.Params.Where(x => !x.IsAssistParam).ToList();
                block.Params.Clear();
                defaultParams.ForEach(p => block.Params.Add(p));

                // The types are compared after the block's params are filtered, but params do not
                // affect the result. Any single block whose type differs from firstBlockType makes
                // the whole file non-uniform.
                if (firstBlockType != block.BlockType)
                {
                    result = false;
                }
            }
            return result;


        }

        /// <summary>
        /// create rcdb regionInfo object
        /// </summary>
        /// <param name="pRcdbIBase"></param>
        /// <param name="dbFile"></param>
        /// <returns></returns>
        private CLIRcdb2NodeBase CreateRCDBRegionInfo(CLIRcdbIBase pRcdbIBase, DBFile dbFile)
        {
            //create region.info node obj
            var pCurentNode = pRcdbIBase.Create(NodeType.CPS_NODE_TYPE_FILE_INFO_NODE, 1, 0, dbFile.Id);

            // Each read-only attribute is a 32-byte buffer whose first byte is 1 only when the
            // flag equals exactly 1. Any other flag value, for example 2, writes 0, and the
            // remaining 31 bytes stay zero.
            var ps = new Byte[32];
            ps[0] = dbFile.CpsNoReadFlag == 1 ? (Byte)1 : (Byte)0;

            var pa = new Byte[32];
            pa[0] = dbFile.ApNoReadFlag == 1 ? (Byte)1 : (Byte)0;

            pCurentNode.SetAttribute(AttributeType.PROG_READONLY_CPS, ps);
            pCurentNode.SetAttribute(AttributeType.PROG_READONLY_AIO, pa);
            return pCurentNode;
        }
        /// <summary>
        /// cut str's length
        /// </summary>
        /// <param name="str"></param>
        /// <param name="length"></param>
        /// <returns></returns>
        private string CutString(string str, int length)
        {
            // str must not be null, because its Length is read. An 11-char alias such as
            // "ChannelList" becomes "ChannelL", while names of 8 chars or fewer come back
            // unchanged.
            var temp = str;
            if (temp.Length > length)
                temp = temp.Substring(0, length);
            return temp;
        }
        /// <summary>
        /// create optimaled block     block type 1 or 2
        /// </summary>
        /// <param name="dbBlock"></param>
        /// <param name="pCurentNode"></param>
        /// <param name="pRcdbIBase"></param>
        /// <param name="userType"></param>
        /// <param name="modelNumberArgs"></param>
        /// <returns></returns>
        private bool CreateDimen(DBBlock dbBlock, CLIRcdb2NodeBase pCurentNode, CLIRcdbIBase pRcdbIBase,
                                 int userType, ModelNumberArgs modelNumberArgs)
        {
            //判断Block类型
            NodeType nodeType = NodeType.BLOCK_TYPE_INVALID;
            //BlockType: 0 :Ie, 1:binary(Optimal), 2:String(Configuration),3:Binary(Order),4:variable 5:2D, 6:ASCII Optimal	
            var blockType = dbBlock.BlockType;
            // CreateFile sends only types 1 and 2 here, though type 0 is mapped as well. Any other
            // type returns false before a node is added, so the tree is left as it was.
            switch (blockType)
            {
                case 0:
                    nodeType = NodeType.BLOCK_TYPE_1D;
                    break;
                case 1:
                    nodeType = NodeType.BLOCK_TYPE_ASCII_1D;
                    break;
                case 2:
                    nodeType = NodeType.BLOCK_TYPE_ASCII_STRING;
                    break;
                default:
                    nodeType = NodeType.BLOCK_TYPE_INVALID;
                    break;
            }
            if (nodeType == NodeType.BLOCK_TYPE_INVALID)
            {
                return false;
            }

            // As in the CreateFile loops, the block node is keyed by block Id. A 1D node has one
            // record slot, while ASCII nodes get XLength slots.
            CLIRcdb2NodeBase ChildNode = new CLIRcdb2NodeBlock(dbBlock.Id, 1, nodeType, 0);
            if (nodeType == NodeType.BLOCK_TYPE_1D)
            {
                ChildNode.SetMaxCount(1);
            }
            else
            {
                ChildNode.SetMaxCount(dbBlock.XLength);
            }
            var blkName = IsLorbenoPT3 ? "" : CutString(dbBlock.AliasEn, BlockNameLength);
            ChildNode.SetAttribute(AttributeType.POINTER, Encoding.UTF8.GetBytes(blkName));
            pCurentNode.AddChildNode(ChildNode, -1);
            // The node returned by MoveChild becomes the parent of the IEs or OEs that follow.
            // This method does not move the cursor back, and CreateFile serializes right after it
            // returns.
            pCurentNode = pRcdbIBase.MoveChild(-1);

            //set blok data
            if (nodeType == NodeType.BLOCK_TYPE_ASCII_1D || nodeType == NodeType.BLOCK_TYPE_1D)
            {
                // RCPS users get one IE built by CreateNodeIe, which may still expand it into
                // factory or handler records.
                if (userType == UserTypeId.RCPS)
                {
                    var ieIndex = 0;
                    if (!CreateNodeIe(dbBlock, pCurentNode, ieIndex, modelNumberArgs))
                    {
                        return false;
                    }
                }
                else
                {
                    // Each DefaultDataCount case below calls CreateNodeIe with index 0, so the
                    // count does not change the tree built here. CreateNodeIe reads
                    // DefaultDataCount itself and drops the plain default IE for a non-type-0
                    // block whose count is 0.
                    var dataCount = dbBlock.DefaultDataCount;
                    if (dataCount == 0)
                    {
                        var ieIndex = 0;
                        if (!CreateNodeIe(dbBlock, pCurentNode, ieIndex, modelNumberArgs))
                        {
                            return false;
                        }
                        return true;
                    }
                    if (dataCount == 1)
                    {
                        var ieIndex = 0;
                        if (!CreateNodeIe(dbBlock, pCurentNode, ieIndex, modelNumberArgs))
                        {
                            return false;
                        }
                    }
                    else//当DefaultCount>1，则视为SortOrder属性2D结构
                    {
                        var ieIndex = 0;
                        if (!CreateNodeIe(dbBlock, pCurentNode, ieIndex, modelNumberArgs))
                        {
                            return false;
                        }
                    }
                }
            }
            else if (nodeType == NodeType.BLOCK_TYPE_ASCII_STRING)
            {
                // RCPS users get a single OE with index 0.
                if (userType == UserTypeId.RCPS)
                {
                    var ieIndex = 0;
                    if (!CreateNodeOe(dbBlock, pCurentNode, ieIndex, pRcdbIBase, modelNumberArgs))
                    {
                        return false;
                    }
                }
                else
                {
                    var dataCount = dbBlock.DefaultDataCount;
                    // A count of 0 means the OE count comes from the 1D block linked to this one
                    // in DimenLinkTable.
                    if (dataCount == 0)//if（==0), 表示需要参考1D block的数据, new add 2013/5/10
                    {
                        var oneDimenBlock = GetOneDimenBlockData(dbBlock);
                        if (oneDimenBlock != null)
                        {
                            var oeIndex = 0;
                            // A linked DefaultDataCount of 4 gives four OEs, indices 0 to 3, and a
                            // count of 0 gives one OE. Because of the +1, a negative count such as
                            // -1 gives zero OEs.
                            var lineCount = oneDimenBlock.DefaultDataCount > 0 ? oneDimenBlock.DefaultDataCount : oneDimenBlock.DefaultDataCount + 1;

                            for (var j = 0; j < lineCount; j++)
                            {
                                if (!CreateNodeOe(dbBlock, pCurentNode, oeIndex++, pRcdbIBase, modelNumberArgs))
                                {
                                    return false;
                                }
                            }

                            return true;
                        }
                        // With no linked 1D block, the string block cannot be laid out, and
                        // CreateFile returns false.
                        return false;
                    }
                    // A count of 1 or more builds a single OE, index 0, in the same way as the
                    // RCPS branch.
                    if (dataCount == 1)
                    {
                        var oeIndex = 0;
                        if (!CreateNodeOe(dbBlock, pCurentNode, oeIndex, pRcdbIBase, modelNumberArgs))
                        {
                            return false;
                        }
                    }
                    else//当DefaultCount>1，则视为SortOrder属性2D结构
                    {
                        var oeIndex = 0;
                        if (!CreateNodeOe(dbBlock, pCurentNode, oeIndex, pRcdbIBase, modelNumberArgs))
                        {
                            return false;
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// select one dimen dbblock with twodimenblockId = twodimendbBlock.Id
        /// </summary>
        /// <param name="twodimendbBlock"></param>
        /// <returns></returns>
        private DBBlock GetOneDimenBlockData(DBBlock twodimendbBlock)
        {
            //指向1DBlock Id
            var dbTableTwoDlink = _dbDataService.DimenLinkTable.FirstOrDefault(link => link.TwoDimenBlockId == twodimendbBlock.Id);
            // When several links share the 2D block's Id, the first one in DimenLinkTable order
            // wins. The method returns null when there is no link or when the linked Id is not
            // found in the service's Blocks.
            if (dbTableTwoDlink != null)
                return _dbDataService.Blocks.FirstOrDefault(blk => blk.Id == dbTableTwoDlink.OneDimenBlockId);
            else return null;
        }

        /// <summary>
        /// create node for blockType = 2     BlockType: 0 :Ie, 1:binary(Optimal), 2:String(Configuration),3:Binary(Order),4:variable 5:2D, 6:ASCII Optimal
        /// </summary>
        /// <param name="dbBlock"></param>
        /// <param name="pCurrentNode"></param>
        /// <param name="index"></param>
        /// <param name="p_db"></param>
        /// <param name="modelNumberArgs"></param>
        /// <returns></returns>
        private bool CreateNodeOe(DBBlock dbBlock, CLIRcdb2NodeBase pCurrentNode, int index, CLIRcdbIBase p_db,
            ModelNumberArgs modelNumberArgs)
        {
            //特殊处理频率段:"u1", "u3", "u8", "ua", "ub", "uc", "v1", "b3", "b1", "b4", "b6", "u9"
            if (SetZoneBlockOEData(dbBlock, pCurrentNode, p_db, modelNumberArgs))
            {
                // A Zone block in a listed frequency band is handled entirely by
                // SetZoneBlockOEData, which adds its own OEs numbered from 0, and the index
                // argument is not used. If CreateDimen loops over this call, each call repeats
                // that layout.
                return true;
            }

            // The OE node is keyed by index and gets YLength record slots. Its IEs are built
            // inside it through the MoveChild and MoveParent pair below.
            CLIRcdb2NodeOE childNode = new CLIRcdb2NodeOE(index, 1, NodeType.OE_NODE_TYPE, 0);
            //EE 统一为257
            childNode.SetMaxCount(dbBlock.YLength);
            pCurrentNode.AddChildNode(childNode, -1);
            pCurrentNode = p_db.MoveChild(-1);
            var ieIndex = 0;
            // Every OE built here holds IEs created with ieIndex 0.
            if (!CreateNodeIe(dbBlock, pCurrentNode, ieIndex, modelNumberArgs))
            {
                return false;
            }
            //zone alias block , RF channel
            var oneDimenBlock = GetOneDimenBlockData(dbBlock);
            // When both this block and its linked 1D block have DefaultDataCount 0, the OE just
            // filled is removed, so no OE remains for this index. CreateNodeIe has already run by
            // then, so any exception from packing defaults has already been raised.
            if (oneDimenBlock != null && oneDimenBlock.DefaultDataCount == 0 && dbBlock.DefaultDataCount == 0)
            {
                pCurrentNode = p_db.MoveParent();
                pCurrentNode.DeleteNode(childNode);
                return true;
            }
            pCurrentNode = p_db.MoveParent();

            return true;
        }
        /// <summary>
        /// CreateNodeIe method is for creating ie node to pCurrentNode node in block class object
        /// </summary>
        /// <param name="dbBlock"></param>
        /// <param name="pCurrentNode"></param>
        /// <param name="ieIndex">data element index</param>
        /// <param name="modelNumberArgs"></param>
        /// <returns></returns>
        private bool CreateNodeIe(DBBlock dbBlock, CLIRcdb2NodeBase pCurrentNode, int ieIndex,
            ModelNumberArgs modelNumberArgs)
        {
            int blockSize = 0;
            // On the G2 path, GetBlockSize returns -1 as its failure value, which stops the block
            // before its params are reordered.
            if (!IsLorbenoPT3)
            {
                blockSize = dbBlock.GetBlockSize();
                if (blockSize == -1)
                {
                    return false;
                }

                //按order重新排序 copy list
                var temp = dbBlock.GetOrderDbParams(0);
                // The params are rewritten in place in the order from GetOrderDbParams(0).
                // SetValueG2 later sorts by Index again, so this order matters mainly to
                // WriteBitParamValue, which walks Params as stored.
                dbBlock.Params.Clear();
                temp.ForEach(p => dbBlock.Params.Add(p));
            }
            else
            {
                // The PT3 path uses GetAutoBlockSize and ordering mode 1. SetValuePT3 packs params
                // in this stored order and does not re-sort them by Index.
                blockSize = dbBlock.GetAutoBlockSize();

                var list = dbBlock.GetOrderDbParams(1);
                dbBlock.Params.Clear();
                list.ForEach(p => dbBlock.Params.Add(p));
            }



            // A fresh buffer is zero-filled, so bytes that SetValue skips, such as string tails
            // past the text or padding after a single value, stay 0.
            var byteParams = new byte[blockSize];

            // Special handlers get the first chance. Once one claims the block, CreateNodeIe
            // returns true even if that handler added no IE, for example when its factory returned
            // null for every record.
            if (SetDefaultData(dbBlock, blockSize, byteParams, pCurrentNode, ieIndex, modelNumberArgs))
            {
                return true;
            }

            var df = DefaultDataFactory.GetInstance();

            // With no model number, or no default-data factory, the block's own param defaults
            // become a single IE at ieIndex.
            if (modelNumberArgs.ModelNumber == null || df == null)
            {
                if (!SetValue(dbBlock, ref byteParams))
                {
                    return false;
                }

                CLIRcdb2NodeBase childNode =
                    new CLIRcdb2NodeIE((UInt32)ieIndex, byteParams, (UInt32)blockSize);
                pCurrentNode.AddChildNode(childNode, -1);

                // A block of any type other than 0 with DefaultDataCount 0 keeps no IE. The IE is
                // still built and packed first, so bad defaults throw even though the node is then
                // removed. For type 0, the default IE always stays.
                if (dbBlock.BlockType != 0 && dbBlock.DefaultDataCount == 0)
                {
                    pCurrentNode.DeleteNode(childNode);
                }
                return true;
            }
            else
            {
                // The factory reports how many records it holds for this block Id. A count of 0
                // falls back to the same single default IE as the branch above.
                var recordCount = df.GetDataCount(dbBlock.Id);
                //# 默认值为0，创建空的默认block
                if (recordCount == 0)
                {
                    if (!SetValue(dbBlock, ref byteParams))
                    {
                        return false;
                    }
                    CLIRcdb2NodeBase childNode =
                        new CLIRcdb2NodeIE((UInt32)ieIndex, byteParams, (UInt32)blockSize);
                    pCurrentNode.AddChildNode(childNode, -1);
                    if (dbBlock.BlockType != 0 && dbBlock.DefaultDataCount == 0)
                    {
                        pCurrentNode.DeleteNode(childNode);
                    }
                    return true;
                }


                // Records use the loop index k as their IE index, not ieIndex. A null from
                // SetBlockData skips that record, so with 3 records and record 1 missing, the IEs are
                // 0 and 2.
                for (var k = 0; k < recordCount; k++)
                {
                    //must clear otherwise not init
                    byteParams = new byte[blockSize];
                    // blk supplies the values for record k. SetValue packs its params rather than
                    // dbBlock's, into a buffer allocated again for each record.
                    var blk = df.SetBlockData(dbBlock, k);
                    if (blk != null)
                    {
                        if (!SetValue(blk, ref byteParams))
                        {
                            return false;
                        }
                        var childNode = new CLIRcdb2NodeIE((UInt32)k, byteParams, (UInt32)blockSize);
                        pCurrentNode.AddChildNode(childNode, -1);
                    }
                }
                return true;
            }
        }

        /// <summary>
        /// Both packers either return true or throw an Exception whose message carries the Id of
        /// the failing param. No method in this class catches it, so it propagates out of
        /// CreateFile.
        /// </summary>
        private bool SetValue(DBBlock dbBlock, ref byte[] byteParams)
        {
            if (!IsLorbenoPT3)
            {
                return SetValueG2(dbBlock, ref byteParams);
            }

            return SetValuePT3(dbBlock, ref byteParams);
        }

        /// <summary>
        /// set data set struct data for PT3 files
        /// </summary>
        /// <param name="dbBlock"></param>
        /// <param name="byteParams"></param>
        /// <returns></returns>
        private bool SetValuePT3(DBBlock dbBlock, ref byte[] byteParams)
        {
            // offset is the write position in byteParams. recSize tags how the current value is
            // laid out. With 0, t is repeated Len times. With 1 or 2, t is written once and the
            // offset advances by Len times recSize, and with 4 it advances by Len times 4. With 5,
            // temp's Len bytes are written.
            var result = true;
            var bitUsed = false;
            byte t1;
            sbyte t2;
            short t3;
            ushort t4;
            int t5;
            uint t6;
            float t7;
            var t = new byte[8];
            int offset = 0, recSize = 0;
            var temp = new byte[8];

            // The bit-group state spans loop iterations. bitParamID is the Id of the param that
            // closes the current group. bitByteNum is the packed width, 1, 2 or 4 bytes, or 0 for
            // an unsupported width, and the three accumulators hold the packed value.
            int bitParamID = -1, bitByteNum = 0;
            byte bitByte = 0;
            ushort bitUShort = 0;
            uint bitUInt = 0;

            // Inside SetValuePT3, IsLorbenoPT3 is set, so the params are taken in their stored
            // collection order. The Index sort is the other branch.
            var dbParams = IsLorbenoPT3
                ? dbBlock.Params
                : new ObservableCollection<DBParam>(from x in dbBlock.Params orderby x.Index select x);


            // dataPadding becomes false for the first bad param. That ends the loop with an
            // exception at the bottom of the iteration, so no partly packed buffer is returned.
            var dataPadding = true;
            int paddingID = -1;

            foreach (var param in dbParams)
            {
                // Params with length 0 and assist params write nothing and do not move the offset.
                if (param.Len == 0 || param.IsAssistParam)
                {
                    continue;
                }

                // When the loop reaches the param that closes a bit group, t receives the packed
                // group value in bitByteNum bytes. A width of 0 leaves result false, so nothing is
                // written for the group.
                if (param.Id == bitParamID)
                {
                    result = true;
                    switch (bitByteNum)
                    {
                        case 1:
                            t = new byte[1];
                            t[0] = bitByte;
                            break;
                        case 2:
                            t = BitConverter.GetBytes(bitUShort);
                            break;
                        case 4:
                            t = BitConverter.GetBytes(bitUInt);
                            break;
                        default:
                            result = false;
                            break;
                    }
                }
                
                try
                {
                    var type = (DataUnitType) param.DataUnitType;
                    
                    
                    switch (type)
                    {
                        case DataUnitType.Bit:
                            // Only the first bit param of a group does any work. It packs the
                            // whole group through WriteBitParamValue and sets result to false, so
                            // nothing is written yet. The following bit params see bitUsed set and
                            // also write nothing, until the closing param writes the packed bytes.
                            if (!bitUsed)
                            {
                                result = false;
                                bitUsed = true;
                                bitParamID = WriteBitParamValue(dbBlock, param.Id, ref bitByteNum, ref bitByte,
                                    ref bitUShort, ref bitUInt);
                            }
                            break;
                        case DataUnitType.Char:
                            t2 = 0;
                            // TryParse turns unparsable or out-of-range text into 0 without an
                            // error, where SetValueG2's Parse calls throw. So "abc" packs as 0,
                            // while "-1" packs as 0xFF through the byte cast.
                            sbyte.TryParse(param.DefaultValueEn, out t2);
                            t = new byte[1];
                            t[0] = (byte)t2;
                            break;
                        case DataUnitType.Short:
                            t3 = 0;
                            short.TryParse(param.DefaultValueEn, out t3);
                            t = BitConverter.GetBytes(t3);
                            break;
                        case DataUnitType.Int:
                            t5 = 0;
                            int.TryParse(param.DefaultValueEn, out t5);
                            t = BitConverter.GetBytes(t5);
                            break;
                        case DataUnitType.Float:
                            t7 = 0;
                            float.TryParse(param.DefaultValueEn, out t7);
                            t = BitConverter.GetBytes(t7);
                            break;
                        case DataUnitType.Byte:
                            // A Byte param with Len greater than 1 accepts either one number or a
                            // semicolon-separated list. The list form is detected by the text
                            // being longer than Len.
                            if (IsLorbenoPT3 && param.Len > 1)
                            {
                                if (param.DefaultValueEn.Length > param.Len)
                                {
                                    // A list needs at least Len - 1 semicolons. For Len 3,
                                    // "1;2;3;" passes with three, while "10,20" has none and ends
                                    // in the param exception.
                                    if (Regex.Matches(param.DefaultValueEn, ";").Count < param.Len - 1)
                                    {
                                        dataPadding = false;
                                    }

                                    // The number of values written equals the number of
                                    // semicolons, so "1;2;3;" gives the bytes 1, 2 and 3. Each
                                    // value goes through the low byte of a short, and unparsable
                                    // parts pack as 0.
                                    var count = Regex.Matches(param.DefaultValueEn, ";").Count;
                                    t = new byte[count];
                                    var vars = param.DefaultValueEn.Split(new[] { ";" }, StringSplitOptions.RemoveEmptyEntries);
                                    for (var i = 0; i < count; i++)
                                    {
                                        var str = vars[i];
                                        t1 = 0;
                                        byte.TryParse(str, out t1);

                                        t[i] = BitConverter.GetBytes((short)t1)[0];
                                    }
                                    // recSize 1 writes t once and advances the offset by Len, so
                                    // the list must fit the param's Len bytes.
                                    recSize = 1;
                                }
                                else
                                {
                                    // A single value is written as the two bytes of a short, and
                                    // the offset still advances by Len. For Len 4 and "5", the
                                    // slot holds 05 00 00 00 on a little-endian machine.
                                    t1 = 0;
                                    byte.TryParse(param.DefaultValueEn, out t1);
                                    t = BitConverter.GetBytes((short)t1);
                                    recSize = 1;
                                }
                            }
                            else
                            {
                                // Len 1, or less, packs one byte. recSize stays 0, so the repeat
                                // branch below writes that byte Len times.
                                t1 = 0;
                                byte.TryParse(param.DefaultValueEn, out t1);
                                t = new byte[1];
                                t[0] = t1;
                            }
                            break;
                        case DataUnitType.Ushort:
                            if (IsLorbenoPT3 && param.Len > 1)
                            {
                                // A Ushort list follows the same rules as the Byte list but takes
                                // 2 bytes per value. For Len 2, "1;2;" packs 01 00 02 00 and
                                // advances the offset by 4.
                                if (param.DefaultValueEn.Length > param.Len)
                                {
                                    if (Regex.Matches(param.DefaultValueEn, ";").Count < param.Len - 1)
                                    {
                                        dataPadding = false;
                                    }

                                    var count = Regex.Matches(param.DefaultValueEn, ";").Count;
                                    t = new byte[count * 2];
                                    var vars = param.DefaultValueEn.Split(new[] { ";" }, StringSplitOptions.RemoveEmptyEntries);
                                    for (var i = 0; i < count; i++)
                                    {
                                        var str = vars[i];
                                        t4 = 0;
                                        ushort.TryParse(str, out t4);
                                        BitConverter.GetBytes(t4).CopyTo(t, i * 2);
                                    }
                                    recSize = 2;
                                }
                                else
                                {
                                    // A single Ushort with Len greater than 1 is written once, and
                                    // the offset moves by Len times 2. For Len 3 and "7", the slot
                                    // holds 07 00 followed by four zero bytes.
                                    t4 = 0;
                                    ushort.TryParse(param.DefaultValueEn, out t4);
                                    t = BitConverter.GetBytes(t4);
                                    recSize = 2;
                                }
                            }
                            else
                            {
                                t4 = 0;
                                ushort.TryParse(param.DefaultValueEn, out t4);
                                t = BitConverter.GetBytes(t4);
                            }
                            break;
                        case DataUnitType.Uint:
                            if (IsLorbenoPT3 && param.Len > 1)
                            {
                                // A Uint with Len greater than 1 is written once, and recSize 4
                                // moves the offset by Len times 4. For Len 2 and "1", the slot
                                // holds 01 00 00 00 followed by four zeros. SetValueG2 repeats the
                                // value Len times instead.
                                t6 = 0;
                                uint.TryParse(param.DefaultValueEn, out t6);
                                t = BitConverter.GetBytes(t6);
                                recSize = 4;
                            }
                            else
                            {
                                t6 = 0;
                                uint.TryParse(param.DefaultValueEn, out t6);
                                t = BitConverter.GetBytes(t6);
                            }
                            break;
                        case DataUnitType.AsciiString:
                            // Text longer than Len is taken as a semicolon list and must have at
                            // least Len - 1 semicolons, and each piece's ASCII bytes start at
                            // position i. Shorter text is written once, and the offset moves by
                            // Len, so "AB" with Len 8 packs 41 42 and six zeros.
                            if (param.DefaultValueEn.Length > param.Len)
                            {
                                if (Regex.Matches(param.DefaultValueEn, ";").Count < param.Len - 1)
                                {
                                    dataPadding = false;
                                }

                                var count = Regex.Matches(param.DefaultValueEn, ";").Count;
                                t = new byte[count];
                                var vars = param.DefaultValueEn.Split(new[] { ";" }, StringSplitOptions.RemoveEmptyEntries);
                                for (var i = 0; i < count; i++)
                                {
                                    var str = vars[i];
                                    Encoding.ASCII.GetBytes(str).CopyTo(t, i);
                                }
                                recSize = 1;
                            }
                            else
                            {
                                t = Encoding.ASCII.GetBytes(param.DefaultValueEn);
                                recSize = 1;
                            }
                            break;
                        case DataUnitType.BCD:
                            // The slot starts as Len bytes of 0xFF, and the converted bytes go at
                            // its front. A failed conversion marks the param as bad, and recSize 5
                            // copies exactly Len bytes.
                            temp = new byte[param.Len];
                            for (var i = 0; i < param.Len; i++)
                            {
                                temp[i] = 0xFF;
                            }
                            List<byte> bytes;
                            if (!DataConvertHelper.GetSequenceCodeNumByteArr(param.DefaultValueEn, out bytes))
                            {
                                dataPadding = false;
                            }

                            bytes.ToArray().CopyTo(temp, 0);
                            recSize = 5;
                            break;
                        case DataUnitType.UnicodeString:
                            if (param.DefaultValueEn.Length > param.Len)
                            {
                                dataPadding = false;
                            }
                            // In PT3 both string kinds are encoded as UTF-8 with recSize 1, so the
                            // offset moves by Len. The length check counts chars, not encoded
                            // bytes.
                            t = Encoding.UTF8.GetBytes(param.DefaultValueEn);
                            recSize = IsLorbenoPT3 ? 1 : 2;
                            break;
                        case DataUnitType.Utf8:
                            if (param.DefaultValueEn.Length > param.Len)
                            {
                                dataPadding = false;
                            }
                            t = Encoding.UTF8.GetBytes(param.DefaultValueEn);
                            recSize = IsLorbenoPT3 ? 1 : 2;
                            break;
                        case DataUnitType.Union:
                            // The default member is the first child with ParamMemberIsDefault
                            // equal to 1, and no such member means an error. The member size is
                            // the total byte size divided by Len, so 12 bytes over Len 3 gives 4,
                            // and the repeat branch writes the member Len times.
                            var childMemberDefaultValue =
                                param.ChildMembers.FirstOrDefault(x => x.ParamMemberIsDefault == 1);
                            if (childMemberDefaultValue == null)
                            {
                                dataPadding = false;
                            }
                            var childMemberSize = param.GetTotalByteSize() / param.Len;
                            t = new byte[childMemberSize];
                            if (!SetDefaultChildMemberData(childMemberDefaultValue, ref t)) dataPadding = false;
                            break;
                        default:
                            result = false;
                            break;
                    }

                    if (result)
                    {
                        // A packed bit group advances by bitByteNum bytes, not by Len, because a
                        // bit param's Len counts bits. For example, a 16-bit group moves the
                        // offset by 2.
                        if (bitUsed)
                        {
                            t.CopyTo(byteParams, offset);
                            offset += bitByteNum;
                            bitUsed = false;
                        }
                        else if (recSize == 1 || recSize == 2 || (IsLorbenoPT3 && recSize == 4))
                        {
                            t.CopyTo(byteParams, offset);
                            offset += param.Len * recSize;
                            recSize = 0;
                        }
                        else if (recSize == 5)
                        {
                            temp.CopyTo(byteParams, offset);
                            offset += param.Len;
                            recSize = 0;
                        }
                        else
                        {
                            // Numeric values are repeated Len times with BitConverter's byte order
                            // for the running machine. For example, a Short with Len 3 and "2"
                            // packs 02 00 three times and moves the offset by 6.
                            for (var i = 0; i < param.Len; i++)
                            {
                                t.CopyTo(byteParams, offset);
                                offset += t.Length;
                            }
                        }
                    }
                    else if (!bitUsed)
                    {
                        // result is false outside a bit group only when the DataUnitType has no
                        // case above, so an unsupported type becomes a param error.
                        dataPadding = false;
                    }
                }
                catch
                {
                    // Any exception in packing a param, for example a copy that runs past the end
                    // of byteParams, is turned into the param error thrown below.
                    dataPadding = false;
                }

                if (!dataPadding)
                {
                    paddingID = param.Id;
                    // The exception names only the param Id. The G2 packer also adds the message
                    // of the caught exception.
                    throw new Exception("参数错误:" + paddingID);
                }
            }

            return dataPadding;
        }
        /// <summary>
        /// set Data set struct data
        /// </summary>
        /// <param name="dbBlock"></param>
        /// <param name="byteParams">ref byte array</param>
        /// <returns></returns>
        private bool SetValueG2(DBBlock dbBlock, ref byte[] byteParams)
        {
            var result = true;
            var bitUsed = false;
            byte t1;
            sbyte t2;
            short t3;
            ushort t4;
            int t5;
            uint t6;
            float t7;
            var t = new byte[8];
            var temp = new byte[8];
            int offset = 0, recSize = 0;
            int bitParamID = -1, bitByteNum = 0;
            byte bitByte = 0;
            ushort bitUShort = 0;
            uint bitUInt = 0;

            // Params are always sorted by Index here, whatever order CreateNodeIe left them in.
            // WriteBitParamValue still walks the unsorted Params list.
            var dbParams = new ObservableCollection<DBParam>(from x in dbBlock.Params orderby x.Index select x);


            var dataPadding = true;
            int paddingID = -1;
            // paddingErr holds the message of a caught exception so that the final error can
            // report why the param failed as well as which one.
            string paddingErr = string.Empty;

            foreach (var param in dbParams)
            {
                if (param.Len == 0 || param.IsAssistParam)
                {
                    continue;
                }

                if (param.Id == bitParamID)
                {
                    result = true;
                    switch (bitByteNum)
                    {
                        case 1:
                            t = new byte[1];
                            t[0] = bitByte;
                            break;
                        case 2:
                            t = BitConverter.GetBytes(bitUShort);
                            break;
                        case 4:
                            t = BitConverter.GetBytes(bitUInt);
                            break;
                        default:
                            result = false;
                            break;
                    }
                }
                
                try
                {
                    var type = (DataUnitType)param.DataUnitType;
                    switch (type)
                    {
                        case DataUnitType.Bit:
                            if (!bitUsed)
                            {
                                result = false;
                                bitUsed = true;
                                bitParamID = WriteBitParamValue(dbBlock, param.Id, ref bitByteNum, ref bitByte,
                                    ref bitUShort, ref bitUInt);
                            }
                            break;
                        case DataUnitType.Char:
                            // Parse throws on empty, non-numeric or out-of-range text: for
                            // example, "256" for a Byte raises OverflowException. The catch below
                            // turns that into the param error, so every numeric default has to be
                            // valid in G2.
                            t2 = sbyte.Parse(param.DefaultValueEn);
                            t = new byte[1];
                            t[0] = (byte)t2;
                            break;
                        case DataUnitType.Short:
                            t3 = short.Parse(param.DefaultValueEn);
                            t = BitConverter.GetBytes(t3);
                            break;
                        case DataUnitType.Int:
                            t5 = int.Parse(param.DefaultValueEn);
                            t = BitConverter.GetBytes(t5);
                            break;
                        case DataUnitType.Float:
                            t7 = float.Parse(param.DefaultValueEn);
                            t = BitConverter.GetBytes(t7);
                            break;
                        case DataUnitType.Byte:
                            // G2 has no list form for Byte. One parsed byte is repeated Len times
                            // by the last write branch.
                            t1 = byte.Parse(param.DefaultValueEn);
                            t = new byte[1];
                            t[0] = t1;
                            break;
                        case DataUnitType.Ushort:
                            t4 = ushort.Parse(param.DefaultValueEn);
                            t = BitConverter.GetBytes(t4);
                            break;
                        case DataUnitType.Uint:
                            t6 = uint.Parse(param.DefaultValueEn);
                            t = BitConverter.GetBytes(t6);
                            break;
                        case DataUnitType.AsciiString:
                            // ASCII text longer than Len is an error here. Shorter text is written
                            // once, and the offset advances by Len, leaving the tail zero.
                            if (param.DefaultValueEn.Length > param.Len)
                            {
                                dataPadding = false;
                            }
                            t = Encoding.ASCII.GetBytes(param.DefaultValueEn);
                            recSize = 1;
                            break;
                        case DataUnitType.BCD:
                            temp = new byte[param.Len];
                            for (var i = 0; i < param.Len; i++)
                            {
                                temp[i] = 0xFF;
                            }
                            System.Collections.Generic.List<byte> bytes;
                            if (!DataConvertHelper.GetSequenceCodeNumByteArr(param.DefaultValueEn, out bytes))
                            {
                                dataPadding = false;
                            }

                            bytes.ToArray().CopyTo(temp, 0);
                            recSize = 5;
                            break;
                        case DataUnitType.UnicodeString:
                        // Both string kinds are written as UTF-16LE through Encoding.Unicode, 2
                        // bytes per char, into a slot of Len times 2 bytes. For Len 4, "AB" packs
                        // 41 00 42 00 followed by four zeros.
                        case DataUnitType.Utf8:
                            if (param.DefaultValueEn.Length > param.Len)
                            {
                                dataPadding = false;
                            }
                            t = Encoding.Unicode.GetBytes(param.DefaultValueEn);
                            recSize = 2;
                            break;
                        case DataUnitType.Union:
                            var childMemberDefaultValue =
                                param.ChildMembers.FirstOrDefault(x => x.ParamMemberIsDefault == 1);
                            if (childMemberDefaultValue == null)
                            {
                                dataPadding = false;
                            }
                            var childMemberSize = param.GetTotalByteSize()/param.Len;
                            t = new byte[childMemberSize];
                            if (!SetDefaultChildMemberData(childMemberDefaultValue, ref t)) dataPadding = false;
                            break;
                        default:
                            result = false;
                            break;
                    }

                    if (result)
                    {
                        if (bitUsed)
                        {
                            // The packed bit-group value is copied in full at the current offset,
                            // and the offset then moves by bitByteNum.
                            Buffer.BlockCopy(t, 0, byteParams, offset, t.Length);
                            offset += bitByteNum;
                            bitUsed = false;
                        }
                        else if (recSize == 1 || recSize == 2)
                        {
                            t.CopyTo(byteParams, offset);
                            offset += param.Len * recSize;
                            recSize = 0;
                        }
                        else if (recSize == 5)
                        {
                            // Only Len bytes of temp are copied, so conversion output longer than
                            // Len is cut off in this copy.
                            Buffer.BlockCopy(temp, 0, byteParams, offset, param.Len);
                            offset += param.Len;
                            recSize = 0;
                        }
                        else
                        {
                            // Numeric and union values are repeated Len times, each copy t.Length
                            // bytes wide. A Uint with Len 2 and "3" packs 03 00 00 00 twice.
                            for (var i = 0; i < param.Len; i++)
                            {
                                Buffer.BlockCopy(t, 0, byteParams, offset, t.Length);
                                offset += t.Length;
                            }
                        }
                    }
                    else if (!bitUsed)
                    {
                        dataPadding = false;
                    }
                }
                catch (Exception e)
                {
                    paddingErr = e.Message;
                    dataPadding = false;
                }

                if (!dataPadding)
                {
                    paddingID = param.Id;
                    // The message joins the param Id and the caught exception's message with a
                    // newline, and it is empty when the error came from a rule check rather than
                    // an exception.
                    throw new Exception("参数错误:" + paddingID + Environment.NewLine + paddingErr);
                }
            }

            return dataPadding;
        }

        internal bool SetDefaultChildMemberData(DBParam childParam, ref byte[] defaultValueBytes)
        {
            var result = true;
            var t = new byte[8];
            var temp = new byte[8];
            int offset = 0, recSize = 0;

            try
            {
                // Only OverflowException is caught here. A FormatException from Parse, for example
                // on an empty default, propagates to SetValue's catch and becomes the param error.
                var type = (DataUnitType)childParam.DataUnitType;
                switch (type)
                {
                    case DataUnitType.Char:
                        var t2 = sbyte.Parse(childParam.DefaultValueEn);
                        t = new byte[1];
                        t[0] = (byte)t2;
                        break;
                    case DataUnitType.Short:
                        var t3 = short.Parse(childParam.DefaultValueEn);
                        t = BitConverter.GetBytes(t3);
                        break;
                    case DataUnitType.Int:
                        var t5 = int.Parse(childParam.DefaultValueEn);
                        t = BitConverter.GetBytes(t5);
                        break;
                    case DataUnitType.Float:
                        var t7 = float.Parse(childParam.DefaultValueEn);
                        t = BitConverter.GetBytes(t7);
                        break;
                    case DataUnitType.Byte:
                        var t1 = byte.Parse(childParam.DefaultValueEn);
                        t = new byte[1];
                        t[0] = t1;
                        break;
                    case DataUnitType.Ushort:
                        var t4 = ushort.Parse(childParam.DefaultValueEn);
                        t = BitConverter.GetBytes(t4);
                        break;
                    case DataUnitType.Uint:
                        var t6 = uint.Parse(childParam.DefaultValueEn);
                        t = BitConverter.GetBytes(t6);
                        break;
                    case DataUnitType.AsciiString:
                    // Here AsciiString is converted like a sequence code: Len bytes of 0xFF with
                    // the converted bytes in front.
                    case DataUnitType.BCD:
                        temp = new byte[childParam.Len];
                        for (var i = 0; i < childParam.Len; i++)
                        {
                            temp[i] = 0xFF;
                        }
                        System.Collections.Generic.List<byte> bytes;
                        if (!DataConvertHelper.GetSequenceCodeNumByteArr(childParam.DefaultValueEn, out bytes))
                        {
                            // A failed conversion is the one case where this method returns false,
                            // apart from over-long Unicode or Utf8 text. SetValue then marks the
                            // union param as bad.
                            return false;
                        }

                        bytes.ToArray().CopyTo(temp, 0);
                        recSize = 5;
                        recSize = 5;
                        break;
                    case DataUnitType.UnicodeString:
                    case DataUnitType.Utf8:
                        if (childParam.DefaultValueEn.Length > childParam.Len)
                        {
                            return false;
                        }
                        // Unicode and Utf8 members are UTF-16LE, written once at the start of the
                        // member buffer. Text longer than Len chars returns false before anything
                        // is written.
                        t = Encoding.Unicode.GetBytes(childParam.DefaultValueEn);
                        recSize = 2;
                        break;
                    default:
                        result = false;
                        break;
                }

                if (result)
                {
                    if (recSize == 1 || recSize == 2)
                    {
                        t.CopyTo(defaultValueBytes, offset);
                    }
                    else if (recSize == 5)
                    {
                        Buffer.BlockCopy(temp, 0, defaultValueBytes, offset, childParam.Len);
                    }
                    else
                    {
                        // Numeric members are repeated Len times, so defaultValueBytes must hold
                        // Len times the value size. For example, a Ushort with Len 2 and "1" fills
                        // 01 00 01 00.
                        for (var i = 0; i < childParam.Len; i++)
                        {
                            Buffer.BlockCopy(t, 0, defaultValueBytes, offset, t.Length);
                            offset += t.Length;
                        }
                    }
                }
            }
            catch (OverflowException)
            {
            }
            // The method also returns true after an OverflowException, which leaves the buffer as
            // it was. It also returns true for a member type with no case above, which writes
            // nothing.
            return true;
        }

        internal int WriteBitParamValue(DBBlock dbBlock, int paramID,
            ref int bitByteNum, ref byte bitByte, ref ushort bitUShort, ref uint bitUInt)
        {
            // The group starts at paramID and runs through the first following param with BitFlag
            // 2, in the stored order of dbBlock.Params. Without such a param, the group runs to
            // the end of the list, and the returned Id stays -1.
            var inGroup = false;
            var bitParamID = -1;
            var totalLength = 0;
            var bitParams = new ObservableCollection<DBParam>(dbBlock.Params);
            foreach (var p in bitParams)
            {
                if (p.Id == paramID)
                {
                    inGroup = true;
                }
                if (inGroup)
                {
                    // A bit param's Len counts bits, so the sum is the group's width in bits. The
                    // group's params must stay consecutive in the stored list for the sum to be
                    // right.
                    totalLength += p.Len;
                }

                if (inGroup && p.BitFlag == 2)
                {
                    inGroup = false;
                    bitParamID = p.Id;
                    break;
                }
            }

            // Only widths of 8, 16 and 32 bits are packed. Lens 1 + 3 + 4 give one byte, 6 + 10
            // give a ushort, and a 12-bit group gives bitByteNum 0 with the accumulators left
            // unchanged.
            switch (totalLength)
            {
                case 8:
                    bitByteNum = 1;
                    ConverterParamData(bitParams, paramID, ref bitByte);
                    break;
                case 16:
                    bitByteNum = 2;
                    ConverterParamData(bitParams, paramID, ref bitUShort);
                    break;
                case 32:
                    bitByteNum = 4;
                    ConverterParamData(bitParams, paramID, ref bitUInt);
                    break;
                default:
                    bitByteNum = 0;
                    break;
            }
            return bitParamID;
        }

        private void ConverterParamData(ObservableCollection<DBParam> dbParams, int paramID, ref byte bitByte)
        {
            // Bits are packed lowest first in list order. For Lens 1, 3 and 4 with defaults 1, 5
            // and 2, the byte is 1 | (5 << 1) | (2 << 4), which is 43.
            bitByte = 0;
            var shift = 0;
            var inGroup = false;
            foreach (var p in dbParams)
            {
                try
                {
                    if (p.Id == paramID)
                    {
                        inGroup = true;
                    }

                    if (inGroup)
                    {
                        var defaultValue = byte.Parse(p.DefaultValueEn);
                        // Values are not masked to their Len, so a default of 2 in a 1-bit field
                        // also sets the next field's lowest bit. Bits shifted past position 7 are
                        // lost in the byte cast.
                        bitByte = (byte)(bitByte | (defaultValue << shift));
                        shift += p.Len;
                    }
                    if (inGroup && p.BitFlag == 2)
                    {
                        inGroup = false;
                        break;
                    }
                }
                catch (Exception e)
                {
                    // A parse failure is rethrown with the param's Id in its message. SetValue's
                    // catch then turns it into the param error for the param that opened the
                    // group.
                    throw new Exception("ParamID:" + p.Id + e.Message);
                }

            }
        }
        private void ConverterParamData(ObservableCollection<DBParam> dbParams, int paramID, ref ushort bitUShort)
        {
            bitUShort = 0;
            var shift = 0;
            var inGroup = false;
            foreach (var p in dbParams)
            {
                if (p.Id == paramID)
                {
                    inGroup = true;
                }

                if (inGroup)
                {
                    var defaultValue = ushort.Parse(p.DefaultValueEn);
                    // This works like the byte version but over 16 bits. A parse failure here
                    // propagates without the Id prefix and still reaches SetValue's catch.
                    bitUShort = (ushort)(bitUShort | (defaultValue << shift));
                    shift += p.Len;
                }
                if (inGroup && p.BitFlag == 2)
                {
                    inGroup = false;
                    break;
                }
            }
        }
        private void ConverterParamData(ObservableCollection<DBParam> dbParams, int paramID, ref uint bitUInt)
        {
            bitUInt = 0;
            var shift = 0;
            var inGroup = false;
            foreach (var p in dbParams)
            {
                if (p.Id == paramID)
                {
                    inGroup = true;
                }

                if (inGroup)
                {
                    var defaultValue = uint.Parse(p.DefaultValueEn);
                    // This is the 32-bit form of the same packing. For example, a 32-bit group of
                    // two 16-bit params with defaults 1 and 2 packs as 0x00020001.
                    bitUInt = bitUInt | (defaultValue << shift);
                    shift += p.Len;
                }
                if (inGroup && p.BitFlag == 2)
                { 
                    inGroup = false;
                    break;
                }
            }
        }

        /// <summary>
        /// create the given number of default ie nodes for the blocks listed in blockdata
        /// </summary>
        /// <param name="dbBlock"></param>
        /// <param name="blockSize"></param>
        /// <param name="byteParams"></param>
        /// <param name="pCurrentNode"></param>
        /// <param name="blockdata">block id and count of default nodes</param>
        /// <returns></returns>
        private bool CommonDefaultDataOutPut(DBBlock dbBlock, int blockSize, byte[] byteParams, CLIRcdb2NodeBase pCurrentNode, Dictionary<int, int> blockdata)
        {
            // Only block Ids in blockdata are handled. Any other block returns false, so
            // SetDefaultData moves on to its next check.
            if (blockdata.ContainsKey(dbBlock.Id))
            {
                byteParams = new byte[blockSize];
                // The count sets the IE indices, 0 to count - 1. With the table in SetDefaultData,
                // an OneTouchCall block gets 4 IEs and a CPSX block gets 14.
                var count = blockdata[dbBlock.Id];

                for (int i = 0; i < count; i++)
                {
                    if (dbBlock == null)
                    {
                        return false;
                    }
                    var blk = new DBBlock();
                    // Each record starts from a fresh CopyBlock of dbBlock, so any changes made
                    // for one record do not carry over to the next through the block object.
                    blk.CopyBlock(dbBlock);
                    if (blk != null)
                    {
                        if (blk.Id == (int)BlockId.CPSX)
                        {
                            var df = DefaultDataFactory.GetInstance();
                            // CPSX records are replaced by DefaultDataFactory's block for index i,
                            // so record i carries that factory's values instead of the plain
                            // defaults.
                            blk = df.SetBlockData(blk, i);
                        }
                        if (!SetValue(blk, ref byteParams))
                        {
                            return false;
                        }
                        var childNode =
                            new CLIRcdb2NodeIE((UInt32)i, byteParams, (UInt32)blockSize);
                        pCurrentNode.AddChildNode(childNode, -1);
                    }
                }
                return true;
            }

            return false;
        }


        /// <summary>
        ///  create the default data nodes of special blocks
        /// </summary>
        /// <param name="dbBlock"></param>
        /// <param name="blockSize"></param>
        /// <param name="byteParams"></param>
        /// <param name="pCurrentNode"></param>
        /// <param name="ieIndex"></param>
        /// <param name="modelNumberArgs"></param>
        /// <returns></returns>
        private bool SetDefaultData(DBBlock dbBlock, int blockSize, byte[] byteParams, CLIRcdb2NodeBase pCurrentNode, int ieIndex, ModelNumberArgs modelNumberArgs)
        {
            //MPT的Block data
            if (SetMptBlockData(dbBlock, blockSize, byteParams, pCurrentNode))
            {
                // The handlers are tried in a fixed order, and each checks its block Id, or its
                // list of Ids, before doing anything. The first one that returns true ends the
                // search, so at most one of them builds a block's IEs.
                return true;
            }

            //CPSX Block data
            if (SetCpsxBlockData(dbBlock, blockSize, byteParams, pCurrentNode))
            {
                return true;
            }

            //OneTouchCall Block data
            if (SetOneTouchCallData(dbBlock, blockSize, byteParams, pCurrentNode))
            {
                return true;
            }

            //PT3 All Model No Quick Message Block data
            if ((!modelNumberArgs.IsS35 && !modelNumberArgs.IsS10OrS31 && !modelNumberArgs.IsPDC) && SetQuickMessageBlockData(dbBlock, blockSize, byteParams, pCurrentNode, ieIndex, modelNumberArgs))
            {
                // The QuickMessage handler runs only when the model is none of S35, S10OrS31 or
                // PDC. Its check comes before the frequency-band test, so it does not depend on
                // the band.
                return true;
            }

            // u1,b1,b3,b4,b6,u3,u8,ua,ub,uc,v1  (123456)
            if (modelNumberArgs != null && specialFrequencyBands.Contains(modelNumberArgs.FrequencyBand))
            {
                //BlockId.Zone block
                if (SetZoneBlockData(dbBlock, blockSize, byteParams, pCurrentNode, ieIndex, modelNumberArgs))
                {
                    // This and the next handlers run only when the model's frequency band is in
                    // specialFrequencyBands. Each is keyed to one block Id, so only the matching
                    // handler can claim a given block.
                    return true;
                }

                //BlockId.ZONEALIAS block
                if (SetZoneAliasBlockData(dbBlock, blockSize, byteParams, pCurrentNode, ieIndex, modelNumberArgs))
                {
                    return true;
                }

                //BlockId.DigitChannel
                if (SetDigitalChannelBlockData(dbBlock, blockSize, byteParams, pCurrentNode, ieIndex, modelNumberArgs))
                {
                    return true;
                }

                //BlockId.TxChannelAsInseparability
                if (SetAnalogChannelBlockData(dbBlock, blockSize, byteParams, pCurrentNode, ieIndex, modelNumberArgs))
                {
                    return true;
                }

                //BlockId.Contact S35
                if (modelNumberArgs.IsS35 && SetCommonContactBlockData(dbBlock, blockSize, byteParams, pCurrentNode, ieIndex, modelNumberArgs))
                {
                    // The contact defaults apply only to S35 models, and SetCommonContactBlockData
                    // also turns away DoubleMode models.
                    return true;
                }
            }
            //other model
            var defaultCounts = new Dictionary<int, int>();
            // These counts are reached only when every handler above has declined the block.
            // CommonDefaultDataOutPut then builds that many plain-default IEs for OneTouchCall and
            // CPSX blocks.
            defaultCounts.Add((int)BlockId.OneTouchCall, 4);
            defaultCounts.Add((int)BlockId.CPSX, 14);
            if (CommonDefaultDataOutPut(dbBlock, blockSize, byteParams, pCurrentNode, defaultCounts))
            {
                return true;
            }

            //T2 some Block Data
            if (dbBlock.BlockType == 5 || dbBlock.BlockType == 6)
            {
                // Types 5 and 6 fill their records from XML files under the application's Config
                // folder, through SetSpecialBasicData.
                if (SetSpecialBasicData(dbBlock, blockSize, byteParams, pCurrentNode))
                {
                    return true;
                }
            }

            // A false result makes CreateNodeIe build the block's IEs itself, from
            // DefaultDataFactory records or from the block's own defaults.
            return false;
        }

        /// <summary>
        /// 某些Model增加多个Zone(create node for zone Optimal Block)
        /// </summary>
        /// <param name="dbBlock"></param>
        /// <param name="pCurrentNode"></param>
        /// <param name="p_db"></param>
        /// <param name="modelNumberArgs"></param>
        /// <returns></returns>
        private bool SetZoneBlockOEData(DBBlock dbBlock, CLIRcdb2NodeBase pCurrentNode, CLIRcdbIBase p_db, ModelNumberArgs modelNumberArgs)
        {
            // Only the Zone block is laid out as several OEs, and any other block goes back to the
            // normal single OE.
            if (dbBlock.Id != (int)BlockId.Zone)
            {
                return false;
            }

            if (!(specialFrequencyBands.Contains(modelNumberArgs.FrequencyBand)))
            {
                return false;
            }

            // Two zones are used unless an S35 model matches a row below. An S35 SigleMode model
            // with the B3 flag gets 6, and with the B1, U1 or U9 flag gets 8. A DoubleMode or
            // Conventional model gets 3 with B3 and 7 otherwise. Any other S35 combination keeps
            // 2.
            int maxzone = 2;

            //[future = max]
            if (modelNumberArgs.IsS35)
            {
                if (modelNumberArgs.ModelType == ModleTypeId.SigleMode)
                {
                    if (modelNumberArgs.IsS35B3)
                    {
                        maxzone = 6;
                    }
                    else if (modelNumberArgs.IsS35B1OrU1OrU9)
                    {
                        maxzone = 8;
                    }
                }
                else if (modelNumberArgs.ModelType == ModleTypeId.DoubleMode)
                {
                    if (modelNumberArgs.IsS35B3)
                    {
                        maxzone = 3;
                    }
                    else if (modelNumberArgs.IsS35B1OrU1OrU9)
                    {
                        maxzone = 7;
                    }
                }
                else if (modelNumberArgs.ModelType == ModleTypeId.Conventional)
                {
                    if (modelNumberArgs.IsS35B3)
                    {
                        maxzone = 3;
                    }
                    else if (modelNumberArgs.IsS35B1OrU1OrKR || modelNumberArgs.IsS35U9)
                    {
                        // In the Conventional branch the U9 flag is also accepted, which
                        // SetZoneAliasBlockData's matching table does not check.
                        maxzone = 7;
                    }
                }
            }

            for (int z = 0; z < maxzone; z++)
            {
                // Each OE is keyed by zone number z and has YLength record slots. For 8 zones, the
                // OEs are numbered 0 to 7.
                CLIRcdb2NodeBase childNode = new CLIRcdb2NodeOE(z, 1, NodeType.OE_NODE_TYPE, 0);
                childNode.SetMaxCount(dbBlock.YLength);//EE 统一为257
                pCurrentNode.AddChildNode(childNode, -1);
                pCurrentNode = p_db.MoveChild(-1);

                // z is passed as ieIndex. Through SetDefaultData it reaches SetZoneBlockData,
                // which hands it to ChannelDefaultDataFactory, so each zone's OE can receive
                // different records.
                if (!CreateNodeIe(dbBlock, pCurrentNode, z, modelNumberArgs))
                {
                    return false;
                }

                pCurrentNode = p_db.MoveParent();
            }

            return true;
        }

        /// <summary>
        /// create node for zone Optimal Block
        /// </summary>
        /// <param name="dbBlock"></param>
        /// <param name="byteParams"></param>
        /// <param name="pCurrentNode"></param>
        /// <param name="blockSize"></param>
        /// <param name="ieIndex"></param>
        /// <param name="modelNumberArgs"></param>
        /// <returns></returns>
        private bool SetZoneBlockData(DBBlock dbBlock, int blockSize, byte[] byteParams, CLIRcdb2NodeBase pCurrentNode, int ieIndex,
            ModelNumberArgs modelNumberArgs)
        {
            if (dbBlock.Id != (int)BlockId.Zone)
            {
                return false;
            }

            var cfd = ChannelDefaultDataFactory.Instance();

            // A SigleMode model gets six records unless it is S35, and every other model type and
            // every S35 model gets three. Record indices run from 0 to maxzone - 1.
            int maxzone = 6;
            //[future = max]
            if (modelNumberArgs.ModelType != ModleTypeId.SigleMode)
            {
                maxzone = 3;
            }

            if (modelNumberArgs.IsS35)
            {
                maxzone = 3;
            }

            for (int z = 0; z < maxzone; z++)//创建ZONE数量
            {
                // A fresh buffer for each record keeps earlier records' bytes out of later ones.
                byteParams = new byte[blockSize];
                var blk = cfd.SetBlockData(dbBlock, z, ieIndex, modelNumberArgs);
                // A null from the factory skips that record without renumbering. If zones 0 and 2
                // return blocks and zone 1 does not, the IEs are 0 and 2.
                if (blk != null)
                {
                    if (!SetValue(blk, ref byteParams))
                    {
                        return false;
                    }
                    CLIRcdb2NodeBase childNode = new CLIRcdb2NodeIE((UInt32)z, byteParams, (UInt32)blockSize);
                    pCurrentNode.AddChildNode(childNode, -1);
                }
            }
            return true;
        }

        /// <summary>
        /// create node for ZoneAlias Optimal Block
        /// </summary>
        /// <param name="dbBlock"></param>
        /// <param name="byteParams"></param>
        /// <param name="pCurrentNode"></param>
        /// <param name="blockSize"></param>
        /// <param name="ieIndex"></param>
        /// <param name="modelNumberArgs"></param>
        /// <returns></returns>
        private bool SetZoneAliasBlockData(DBBlock dbBlock, int blockSize, byte[] byteParams,
            CLIRcdb2NodeBase pCurrentNode, int ieIndex, ModelNumberArgs modelNumberArgs)
        {
            if (dbBlock.Id != (int)BlockId.ZONEALIAS)
            {
                return false;
            }

            var cfd = ChannelDefaultDataFactory.Instance();  // cfd-channel default data, is a class

            // This follows SetZoneBlockOEData's zone table, except that the Conventional branch
            // checks only the B1, U1 or KR flag, so a Conventional S35 with U9 keeps the default
            // of 2.
            int maxzone = 2;
            if (modelNumberArgs.IsS35)
            {
                if (modelNumberArgs.ModelType == ModleTypeId.SigleMode)
                {
                    if (modelNumberArgs.IsS35B3)
                    {
                        maxzone = 6;
                    }
                    else if (modelNumberArgs.IsS35B1OrU1OrU9)
                    {
                        maxzone = 8;
                    }
                }
                else if (modelNumberArgs.ModelType == ModleTypeId.DoubleMode)
                {
                    if (modelNumberArgs.IsS35B3)
                    {
                        maxzone = 3;
                    }
                    else if (modelNumberArgs.IsS35B1OrU1OrU9)
                    {
                        maxzone = 7;
                    }
                }
                else if (modelNumberArgs.ModelType == ModleTypeId.Conventional)
                {
                    if (modelNumberArgs.IsS35B3)
                    {
                        maxzone = 3;
                    }
                    else if (modelNumberArgs.IsS35B1OrU1OrKR)
                    {
                        maxzone = 7;
                    }
                }
            }


            for (int z = 0; z < maxzone; z++)//创建ZONE数量
            {
                byteParams = new byte[blockSize];
                var blk = cfd.SetBlockData(dbBlock, z, ieIndex, modelNumberArgs);
                if (blk != null)
                {
                    if (!SetValue(blk, ref byteParams))
                    {
                        return false;
                    }
                    CLIRcdb2NodeBase childNode = new CLIRcdb2NodeIE((UInt32)z, byteParams, (UInt32)blockSize);
                    pCurrentNode.AddChildNode(childNode, -1);
                }
            }
            return true;
        }


        /// <summary>
        /// create node for digital channel Optimal Block
        /// </summary>
        /// <param name="dbBlock"></param>
        /// <param name="byteParams"></param>
        /// <param name="pCurrentNode"></param>
        /// <param name="blockSize"></param>
        /// <param name="ieIndex"></param>
        /// <param name="modelNumberArgs"></param>
        /// <returns></returns>
        private bool SetDigitalChannelBlockData(DBBlock dbBlock, int blockSize, byte[] byteParams,
            CLIRcdb2NodeBase pCurrentNode, int ieIndex, ModelNumberArgs modelNumberArgs)
        {
            if (dbBlock.Id != (int)BlockId.DigitChannel)
            {
                return false;
            }
            // DoubleMode models decline this handler. SetDefaultData then continues with the
            // analog-channel and contact checks for the block.
            if (modelNumberArgs.ModelType == ModleTypeId.DoubleMode)
            {
                return false;
            }

            var cfd = ChannelDefaultDataFactory.Instance();  // cfd-channel default data, is a class

            // Three digital-channel records are built, with IE indices 0 to 2, and the zone index
            // from the caller is passed to the factory.
            for (int p = 0; p < 3; p++)  //# 数字信道 3个A5-P7
            {
                byteParams = new byte[blockSize];
                var blk = cfd.SetBlockData(dbBlock, p, ieIndex, modelNumberArgs);
                if (blk != null)
                {
                    if (!SetValue(blk, ref byteParams))
                    {
                        return false;
                    }
                    CLIRcdb2NodeBase childNode = new CLIRcdb2NodeIE((UInt32)p, byteParams, (UInt32)blockSize);
                    pCurrentNode.AddChildNode(childNode, -1);
                }
            }
            return true;
        }

        /// <summary>
        /// create node for Analog channel Optimal Block
        /// </summary>
        /// <param name="dbBlock"></param>
        /// <param name="byteParams"></param>
        /// <param name="pCurrentNode"></param>
        /// <param name="blockSize"></param>
        /// <param name="ieIndex"></param>
        /// <param name="modelNumberArgs"></param>
        /// <returns></returns>
        private bool SetAnalogChannelBlockData(DBBlock dbBlock, int blockSize, byte[] byteParams,
            CLIRcdb2NodeBase pCurrentNode, int ieIndex, ModelNumberArgs modelNumberArgs)
        {
            if (dbBlock.Id != (int)BlockId.TxChannelAsInseparability)
            {
                return false;
            }
            // Conventional models decline the analog-channel handler, mirroring the DoubleMode
            // exclusion in the digital-channel handler above.
            if (modelNumberArgs.ModelType == ModleTypeId.Conventional)
            {
                return false;
            }

            var cfd = ChannelDefaultDataFactory.Instance();  // cfd-channel default data, is a class

            // Three analog-channel records are built with IE indices 0 to 2, and null factory
            // results leave gaps as in the zone handler.
            for (int p = 0; p < 3; p++)  //# 模拟信道
            {
                byteParams = new byte[blockSize];
                var blk = cfd.SetBlockData(dbBlock, p, ieIndex, modelNumberArgs);
                if (blk != null)
                {
                    if (!SetValue(blk, ref byteParams))
                    {
                        return false;
                    }
                    CLIRcdb2NodeBase childNode = new CLIRcdb2NodeIE((UInt32)p, byteParams, (UInt32)blockSize);
                    pCurrentNode.AddChildNode(childNode, -1);
                }
            }
            return true;
        }

        /// <summary>
        /// create node for MPT block and default data
        /// </summary>
        /// <param name="dbBlock"></param>
        /// <param name="byteParams"></param>
        /// <param name="pCurrentNode"></param>
        /// <param name="blockSize"></param>
        /// <returns></returns>
        private bool SetMptBlockData(DBBlock dbBlock, int blockSize, byte[] byteParams, CLIRcdb2NodeBase pCurrentNode)
        {
            // The MPT block Id comes from MPTDefaultDataFactory rather than the BlockId enum, so
            // the factory decides which block this handler claims.
            var mpt = MPTDefaultDataFactory.Instance();

            if (mpt.MptBlockId == dbBlock.Id)
            {
                // Up to 20 records are built, with IE indices 0 to 19. Any index for which the
                // factory returns null is left out.
                for (int i = 0; i < 20; i++) // for MPT which channle step = 12.5k......
                {
                    byteParams = new byte[blockSize];
                    var blk = mpt.SetBlockData(dbBlock, i);
                    if (blk != null)
                    {
                        if (!SetValue(blk, ref byteParams))
                        {
                            return false;
                        }
                        CLIRcdb2NodeBase childNode = new CLIRcdb2NodeIE((UInt32)i, byteParams, (UInt32)blockSize);
                        pCurrentNode.AddChildNode(childNode, -1);
                    }
                }
                return true;
            }
            return false;
        }
        /// <summary>
        /// create node for CPSX block and default data
        /// </summary>
        /// <param name="dbBlock"></param>
        /// <param name="byteParams"></param>
        /// <param name="pCurrentNode"></param>
        /// <param name="blockSize"></param>
        /// <returns></returns>
        private bool SetCpsxBlockData(DBBlock dbBlock, int blockSize, byte[] byteParams, CLIRcdb2NodeBase pCurrentNode)
        {
            // The CPSX block Id comes from CPSXDefaultFactory. When it matches,
            // CommonDefaultDataOutPut's CPSX count of 14 is never reached for this block.
            var cpsx = CPSXDefaultFactory.Instance();

            if (cpsx.BlockId == dbBlock.Id)
            {
                byteParams = new byte[blockSize];
                // Indices run from 20 to 79, which is 60 factory calls. The IE indices equal i, so
                // this block's records start at 20 rather than 0.
                for (int i = 20; i < 80; i++)
                {
                    byteParams = new byte[blockSize];
                    var blk = cpsx.SetBlockData(dbBlock, i);
                    if (blk != null)
                    {
                        if (!SetValue(blk, ref byteParams))
                        {
                            return false;
                        }
                        CLIRcdb2NodeBase childNode = new CLIRcdb2NodeIE((UInt32)i, byteParams, (UInt32)blockSize);
                        pCurrentNode.AddChildNode(childNode, -1);
                    }
                }
                return true;
            }
            return false;
        }
        /// <summary>
        /// create node for OneTouchCall block and default data
        /// </summary>
        /// <param name="dbBlock"></param>
        /// <param name="byteParams"></param>
        /// <param name="pCurrentNode"></param>
        /// <param name="blockSize"></param>
        /// <returns></returns>
        private bool SetOneTouchCallData(DBBlock dbBlock, int blockSize, byte[] byteParams, CLIRcdb2NodeBase pCurrentNode)
        {
            var otc = OneTouchCallDefaultFactory.Instance();

            // The factory supplies a list of block Ids, and any block in it is handled here with
            // the factory's DefaultCount records.
            if (otc.BlockIds.Contains(dbBlock.Id))
            {
                byteParams = new byte[blockSize];

                var defaultCount = otc.DefaultCount;

                if (dbBlock.Id == (int)BlockId.B808)//为兼容设备本身的bug（B808默认值为5）
                {
                    // For B808 the record count comes from the block's own DefaultDataCount, so a
                    // count of 5 gives IEs 0 to 4.
                    defaultCount = dbBlock.DefaultDataCount;
                }

                for (int i = 0; i < defaultCount; i++)
                {
                    // The factory is called with the block alone, not with the loop index. Each
                    // record is therefore packed from the same kind of call into the one buffer
                    // allocated before the loop.
                    var blk = otc.SetBlockData(dbBlock);
                    if (blk != null)
                    {
                        if (!SetValue(blk, ref byteParams))
                        {
                            return false;
                        }
                        CLIRcdb2NodeBase childNode = new CLIRcdb2NodeIE((UInt32)i, byteParams, (UInt32)blockSize);
                        pCurrentNode.AddChildNode(childNode, -1);
                    }
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// create node for QuickMessage block and default data
        /// </summary>
        /// <param name="dbBlock"></param>
        /// <param name="byteParams"></param>
        /// <param name="pCurrentNode"></param>
        /// <param name="blockSize"></param>
        /// <param name="ieIndex"></param>
        /// <param name="modelNumberArgs"></param>
        /// <returns></returns>
        private bool SetQuickMessageBlockData(DBBlock dbBlock, int blockSize, byte[] byteParams, CLIRcdb2NodeBase pCurrentNode, int ieIndex, ModelNumberArgs modelNumberArgs)
        {
            if (dbBlock.Id != (int)BlockId.QI)
            {
                return false;
            }
            // DoubleMode models get no QuickMessage defaults from this handler, and the block
            // continues to the later checks.
            if (modelNumberArgs.ModelType == ModleTypeId.DoubleMode)
            {
                return false;
            }
            var qi = ChannelDefaultDataFactory.Instance();
            // Five QuickMessage records are built with IE indices 0 to 4, and the caller's ieIndex
            // is forwarded to the factory.
            for (int i = 0; i < 5; i++)
            {
                byteParams = new byte[blockSize];
                var blk = qi.SetBlockData(dbBlock, i, ieIndex, modelNumberArgs);
                if (blk != null)
                {
                    if (!SetValue(blk, ref byteParams))
                    {
                        return false;
                    }
                    CLIRcdb2NodeBase childNode = new CLIRcdb2NodeIE((UInt32)i, byteParams, (UInt32)blockSize);
                    pCurrentNode.AddChildNode(childNode, -1);
                }
            }
            return true;
        }
        /// <summary>
        /// create node for contact block and default data
        /// </summary>
        /// <param name="dbBlock"></param>
        /// <param name="byteParams"></param>
        /// <param name="pCurrentNode"></param>
        /// <param name="blockSize"></param>
        /// <param name="ieIndex"></param>
        /// <param name="modelNumberArgs"></param>
        /// <returns></returns>
        private bool SetCommonContactBlockData(DBBlock dbBlock, int blockSize, byte[] byteParams, CLIRcdb2NodeBase pCurrentNode, int ieIndex, ModelNumberArgs modelNumberArgs)
        {
            if (dbBlock.Id != (int)BlockId.Contact)
            {
                return false;
            }
            if (modelNumberArgs.ModelType == ModleTypeId.DoubleMode)
            {
                return false;
            }
            var mf = ChannelDefaultDataFactory.Instance();
            // Ten contact records are built with IE indices 0 to 9. SetDefaultData calls this
            // handler only for S35 models.
            for (int i = 0; i < 10; i++)
            {
                byteParams = new byte[blockSize];
                var blk = mf.SetBlockData(dbBlock, i, ieIndex, modelNumberArgs);
                if (blk != null)
                {
                    if (!SetValue(blk, ref byteParams))
                    {
                        return false;
                    }
                    CLIRcdb2NodeBase childNode = new CLIRcdb2NodeIE((UInt32)i, byteParams, (UInt32)blockSize);
                    pCurrentNode.AddChildNode(childNode, -1);
                }
            }
            return true;
        }

        /// <summary>
        /// create 2D Block for Special model data
        /// </summary>
        /// <param name="dbBlock"></param>
        /// <param name="blockSize"></param>
        /// <param name="byteParams"></param>
        /// <param name="pCurrentNode"></param>
        /// <returns></returns>
        private bool SetSpecialBasicData(DBBlock dbBlock, int blockSize, byte[] byteParams, CLIRcdb2NodeBase pCurrentNode)
        {
            // Type 6 stores a file's raw bytes as the block data. Type 5 builds one record per
            // item in an XML list.
            if (dbBlock.BlockType == 6) // ascii字符串的block数据
            {
                byteParams = new byte[blockSize];
                const string ServicePath = "Config\\menu_res.xml";
                // The path is resolved against the application's base directory. FileStream throws
                // if the file is missing, and nothing in this class catches that.
                var menupath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ServicePath);

                using (var fs = new FileStream(menupath, FileMode.Open, FileAccess.Read))
                {
                    var fileLength = fs.Length;
                    var bytes = new byte[fileLength];
                    // 把流从0位置开始，后buffer.Length位写入buffer数组中。
                    fs.Read(bytes, 0, (int)fileLength);
                    // The file must be strictly shorter than blockSize, otherwise the method
                    // returns false. With blockSize 4096, a 4096-byte file is refused, and a
                    // 1000-byte file leaves 3096 zero bytes after its content.
                    if (blockSize > fileLength)
                    {
                        Buffer.BlockCopy(bytes, 0, byteParams, 0, (int)fileLength);
                    }
                    else
                    {
                        return false;
                    }
                }

                // The single IE, index 0, always has the full block size, whatever the file's
                // length.
                var childNode = new CLIRcdb2NodeIE(0, byteParams, (UInt32) byteParams.Length);
                pCurrentNode.AddChildNode(childNode, -1);
            }
            else // menu数据,读取Config配置文件FixList.xml获得item
            {
                // The buffer has room for XLength records of blockSize each. More items than
                // XLength make CopyTo below throw.
                byteParams = new byte[blockSize * dbBlock.XLength];
                var fixListPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Config\\FixList.xml");
                var xdoc = XElement.Load(fixListPath);
                if (xdoc != null)
                {
                    // The menu element name is "i_" followed by the block Id, so block 42 reads
                    // <i_42>. If that element is missing, no IE is added, yet the method still
                    // returns true.
                    var menu = xdoc.Element("i_" + dbBlock.Id);
                    if (menu != null)
                    {
                        var i = 0;
                        // Each <item> becomes one record, and its position among the items is its
                        // IE index.
                        foreach (var item in menu.Elements("item"))
                        {
                            var t = new byte[blockSize];
                            var menuFixBlock = new DBBlock();
                            menuFixBlock.CopyBlock(dbBlock);
                            foreach (var param in menuFixBlock.Params)
                            {
                                var attr = item.Attribute("i_" + param.Id);
                                // Each param reads the attribute named "i_" followed by its Id,
                                // and a missing attribute gives an empty string. On the G2 path,
                                // an empty string makes numeric Parse throw, which becomes the
                                // param error; on the PT3 path, TryParse turns it into 0.
                                param.DefaultValueEn = attr == null ? "" : attr.Value;
                            }
                            if (!SetValue(menuFixBlock, ref t))
                            {
                                return false;
                            }
                            var childNode = new CLIRcdb2NodeIE((UInt32)i, t, (UInt32)t.Length);
                            pCurrentNode.AddChildNode(childNode, -1);

                            t.CopyTo(byteParams, blockSize * i++);
                        }
                    }
                }
            }
            return true;
        }

        //获取S245 NodeIE 的参数
        private bool Set245SDefaultData(DBBlock dbBlock, int blockSize,
            CLIRcdb2NodeBase pCurrentNode, int ieIndex)
        {
            bool isSucceed = false;
            // Blocks are dispatched by Id, and any other block returns false. Only the Zone
            // variant uses ieIndex.
            switch (dbBlock.Id)
            {
                case (int)BlockId.TxChannelAsInseparability:
                    isSucceed = Set245SAnalogData(dbBlock, blockSize, pCurrentNode);
                    break;
                case (int)BlockId.Zone:
                    isSucceed = Set245SZoneData(dbBlock, blockSize, pCurrentNode, ieIndex);
                    break;
                case (int)BlockId.ZONEALIAS:
                    isSucceed = Set245SZoneAliasData(dbBlock, blockSize, pCurrentNode);
                    break;
            }

            return isSucceed;
        }
        //获取S245S 9行16列16进制数据setNodeIE
        private bool Set245SZoneAliasData(DBBlock dbBlock, int blockSize, CLIRcdb2NodeBase pCurrentNode)
        {
            if (dbBlock.Id != (int)BlockId.ZONEALIAS)
            {
                return false;
            }
            // Ten records are built, with IE indices 0 to 9. The param with Id 138 receives "Zone
            // 1" to "Zone 10", and it must exist, because its default is assigned without a null
            // check.
            for (int i = 0; i < 10; i++)
            {
                var t = new byte[blockSize];
                var dbBlocks = new DBBlock();
                dbBlocks.CopyBlock(dbBlock);
                var param = dbBlocks.Params.FirstOrDefault(x => x.Id == 138);
                param.DefaultValueEn = "Zone " + (i + 1);
                if (dbBlocks == null)
                {
                    return false;
                }
                if (!SetValue(dbBlocks, ref t))
                {
                    return false;
                }
                CLIRcdb2NodeBase childNode = new CLIRcdb2NodeIE((UInt32)i, t, (UInt32)blockSize);
                pCurrentNode.AddChildNode(childNode, -1);
            }
            return true;
        }
        //获取S245S 7行16列16进制数据setNodeIE
        private bool Set245SZoneData(DBBlock dbBlock, int blockSize, CLIRcdb2NodeBase pCurrentNode, int ieIndex)
        {
            if (dbBlock.Id != (int)BlockId.Zone)
            {
                return false;
            }
            // Sixteen records are built, with IE indices 0 to 15. The params with Ids 135 and 136
            // must both exist, because they are assigned without a null check.
            for (int i = 0; i < 16; i++)
            {
                var t = new byte[blockSize];
                var dbBlocks = new DBBlock();
                dbBlocks.CopyBlock(dbBlock);
                var numberParam = dbBlocks.Params.FirstOrDefault(x => x.Id == 135);
                var analogDigitalParam = dbBlocks.Params.FirstOrDefault(x => x.Id == 136);
                // The number continues across zones: with ieIndex 2, the records get 33 to 48,
                // from 1 + 16 * 2 up to 16 + 16 * 2.
                numberParam.DefaultValueEn = (i + 1 + 16 * ieIndex).ToString();
                analogDigitalParam.DefaultValueEn = "1";
                if (dbBlocks == null)
                {
                    return false;
                }
                if (!SetValue(dbBlocks, ref t))
                {
                    return false;
                }
                CLIRcdb2NodeBase childNode = new CLIRcdb2NodeIE((UInt32)i, t, (UInt32)blockSize);
                pCurrentNode.AddChildNode(childNode, -1);
            }
            return true;
        }
        //获取S245S 158行16列16进制数据setNodeIE
        private bool Set245SAnalogData(DBBlock dbBlock, int blockSize, CLIRcdb2NodeBase pCurrentNode)
        {
            if (dbBlock.Id != (int)BlockId.TxChannelAsInseparability)
            {
                return false;
            }
            bool succeeded = true;
            // 160 analog records, indices 0 to 159. Rx and tx frequencies are equal and rise by
            // 12500 from 245000000, so row i is 245000000 + 12500 * i and row 80 is 246000000. The
            // fourth and fifth arguments repeat every 20 rows. succeeded is passed along, so after the
            // first failure the remaining calls return false without adding records.
            succeeded = Set245SAnalogRowData(succeeded, dbBlock, blockSize, pCurrentNode, 0, "245000000", "245000000", "1148", "1148");
            succeeded = Set245SAnalogRowData(succeeded, dbBlock, blockSize, pCurrentNode, 1, "245012500", "245012500", "1188", "1188");
            succeeded = Set245SAnalogRowData(succeeded, dbBlock, blockSize, pCurrentNode, 2, "245025000", "245025000", "1230", "1230");
            succeeded = Set245SAnalogRowData(succeeded, dbBlock, blockSize, pCurrentNode, 3, "245037500", "245037500", "1273", "1273");
            succeeded = Set245SAnalogRowData(succeeded, dbBlock, blockSize, pCurrentNode, 4, "245050000", "245050000", "1318", "1318");
            succeeded = Set245SAnalogRowData(succeeded, dbBlock, blockSize, pCurrentNode, 5, "245062500", "245062500", "1365", "1365");
            succeeded = Set245SAnalogRowData(succeeded, dbBlock, blockSize, pCurrentNode, 6, "245075000", "245075000", "1413", "1413");
            succeeded = Set245SAnalogRowData(succeeded, dbBlock, blockSize, pCurrentNode, 7, "245087500", "245087500", "1462", "1462");
            succeeded = Set245SAnalogRowData(succeeded, dbBlock, blockSize, pCurrentNode, 8, "245100000", "245100000", "1514", "1514");
            succeeded = Set245SAnalogRowData(succeeded, dbBlock, blockSize, pCurrentNode, 9, "245112500", "245112500", "1567", "1567");
            succeeded = Set245SAnalogRowData(succeeded, dbBlock, blockSize, pCurrentNode, 10, "245125000", "245125000", "1598", "1598");
            succeeded = Set245SAnalogRowData(succeeded, dbBlock, blockSize, pCurrentNode, 11, "245137500", "245137500", "1622", "1622");
            succeeded = Set245SAnalogRowData(succeeded, dbBlock, blockSize, pCurrentNode, 12, "245150000", "245150000", "1655", "1655");
            succeeded = Set245SAnalogRowData(succeeded, dbBlock, blockSize, pCurrentNode, 13, "245162500", "245162500", "1679", "1679");
            succeeded = Set245SAnalogRowData(succeeded, dbBlock, blockSize, pCurrentNode, 14, "245175000", "245175000", "1713", "1713");
            succeeded = Set245SAnalogRowData(succeeded, dbBlock, blockSize, pCurrentNode, 15, "245187500", "245187500", "1738", "1738");
            succeeded = Set245SAnalogRowData(succeeded, dbBlock, blockSize, pCurrentNode, 16, "245200000", "245200000", "1773", "1773");
            succeeded = Set245SAnalogRowData(succeeded, dbBlock, blockSize, pCurrentNode, 17, "245212500", "245212500", "1799", "1799");
            succeeded = Set245SAnalogRowData(succeeded, dbBlock, blockSize, pCurrentNode, 18, "245225000", "245225000", "1835", "1835");
            succeeded = Set245SAnalogRowData(succeeded, dbBlock, blockSize, pCurrentNode, 19, "245237500", "245237500", "1862", "1862");
            succeeded = Set245SAnalogRowData(succeeded, dbBlock, blockSize, pCurrentNode, 20, "245250000", "245250000", "1148", "1148");
            succeeded = Set245SAnalogRowData(succeeded, dbBlock, blockSize, pCurrentNode, 21, "245262500", "245262500", "1188", "1188");
            succeeded = Set245SAnalogRowData(succeeded, dbBlock, blockSize, pCurrentNode, 22, "245275000", "245275000", "1230", "1230");
            succeeded = Set245SAnalogRowData(succeeded, dbBlock, blockSize, pCurrentNode, 23, "245287500", "245287500", "1273", "1273");
            succeeded = Set245SAnalogRowData(succeeded, dbBlock, blockSize, pCurrentNode, 24, "245300000", "245300000", "1318", "1318");
            succeeded = Set245SAnalogRowData(succeeded, dbBlock, blockSize, pCurrentNode, 25, "245312500", "245312500", "1365", "1365");
            succeeded = Set245SAnalogRowData(succeeded, dbBlock, blockSize, pCurrentNode, 26, "245325000", "245325000", "1413", "1413");
            succeeded = Set245SAnalogRowData(succeeded, dbBlock, blockSize, pCurrentNode, 27, "245337500", "245337500", "1462", "1462");
            succeeded = Set245SAnalogRowData(succeeded, dbBlock, blockSize, pCurrentNode, 28, "245350000", "245350000", "1514", "1514");
            succeeded = Set245SAnalogRowData(succeeded, dbBlock, blockSize, pCurrentNode, 29, "245362500", "245362500", "1567", "1567");
            succeeded = Set245SAnalogRowData(succeeded, dbBlock, blockSize, pCurrentNode, 30, "245375000", "245375000", "1598", "1598");
            succeeded = Set245SAnalogRowData(succeeded, dbBlock, blockSize, pCurrentNode, 31, "245387500", "245387500", "1622", "1622");
            succeeded = Set245SAnalogRowData(succeeded, dbBlock, blockSize, pCurrentNode, 32, "245400000", "245400000", "1655", "1655");
            succeeded = Set245SAnalogRowData(succeeded, dbBlock, blockSize, pCurrentNode, 33, "245412500", "245412500", "1679", "1679");
            succeeded = Set245SAnalogRowData(succeeded, dbBlock, blockSize, pCurrentNode, 34, "245425000", "245425000", "1713", "1713");
            succeeded = Set245SAnalogRowData(succeeded, dbBlock, blockSize, pCurrentNode, 35, "245437500", "245437500", "1738", "1738");
            succeeded = Set245SAnalogRowData(succeeded, dbBlock, blockSize, pCurrentNode, 36, "245450000", "245450000", "1773", "1773");
            succeeded = Set245SAnalogRowData(succeeded, dbBlock, blockSize, pCurrentNode, 37, "245462500", "245462500", "1799", "1799");
            succeeded = Set245SAnalogRowData(succeeded, dbBlock, blockSize, pCurrentNode, 38, "245475000", "245475000", "1835", "1835");
            succeeded = Set245SAnalogRowData(succeeded, dbBlock, blockSize, pCurrentNode, 39, "245487500", "245487500", "1862", "1862");
            succeeded = Set245SAnalogRowData(succeeded, dbBlock, blockSize, pCurrentNode, 40, "245500000", "245500000", "1148", "1148");
            succeeded = Set245SAnalogRowData(succeeded, dbBlock, blockSize, pCurrentNode, 41, "245512500", "245512500", "1188", "1188");
            succeeded = Set245SAnalogRowData(succeeded, dbBlock, blockSize, pCurrentNode, 42, "245525000", "245525000", "1230", "1230");
            succeeded = Set245SAnalogRowData(succeeded, dbBlock, blockSize, pCurrentNode, 43, "245537500", "245537500", "1273", "1273");
            succeeded = Set245SAnalogRowData(succeeded, dbBlock, blockSize, pCurrentNode, 44, "245550000", "245550000", "1318", "1318");
            succeeded = Set245SAnalogRowData(succeeded, dbBlock, blockSize, pCurrentNode, 45, "245562500", "245562500", "1365", "1365");
            succeeded = Set245SAnalogRowData(succeeded, dbBlock, blockSize, pCurrentNode, 46, "245575000", "245575000", "1413", "1413");
            succeeded = Set245SAnalogRowData(succeeded, dbBlock, blockSize, pCurrentNode, 47, "245587500", "245587500", "1462", "1462");
            succeeded = Set245SAnalogRowData(succeeded, dbBlock, blockSize, pCurrentNode, 48, "245600000", "245600000", "1514", "1514");
            succeeded = Set245SAnalogRowData(succeeded, dbBlock, blockSize, pCurrentNode, 49, "245612500", "245612500", "1567", "1567");
            succeeded = Set245SAnalogRowData(succeeded, dbBlock, blockSize, pCurrentNode, 50, "245625000", "245625000", "1598", "1598");
            succeeded = Set245SAnalogRowData(succeeded, dbBlock, blockSize, pCurrentNode, 51, "245637500", "245637500", "1622", "1622");
            succeeded = Set245SAnalogRowData(succeeded, dbBlock, blockSize, pCurrentNode, 52, "245650000", "245650000", "1655", "1655");
            succeeded = Set245SAnalogRowData(succeeded, dbBlock, blockSize, pCurrentNode, 53, "245662500", "245662500", "1679", "1679");
            succeeded = Set245SAnalogRowData(succeeded, dbBlock, blockSize, pCurrentNode, 54, "245675000", "245675000", "1713", "1713");
            succeeded = Set245SAnalogRowData(succeeded, dbBlock, blockSize, pCurrentNode, 55, "245687500", "245687500", "1738", "1738");
            succeeded = Set245SAnalogRowData(succeeded, dbBlock, blockSize, pCurrentNode, 56, "245700000", "245700000", "1773", "1773");
            succeeded = Set245SAnalogRowData(succeeded, dbBlock, blockSize, pCurrentNode, 57, "245712500", "245712500", "1799", "1799");
            succeeded = Set245SAnalogRowData(succeeded, dbBlock, blockSize, pCurrentNode, 58, "245725000", "245725000", "1835", "1835");
            succeeded = Set245SAnalogRowData(succeeded, dbBlock, blockSize, pCurrentNode, 59, "245737500", "245737500", "1862", "1862");
            succeeded = Set245SAnalogRowData(succeeded, dbBlock, blockSize, pCurrentNode, 60, "245750000", "245750000", "1148", "1148");
            succeeded = Set245SAnalogRowData(succeeded, dbBlock, blockSize, pCurrentNode, 61, "245762500", "245762500", "1188", "1188");
            succeeded = Set245SAnalogRowData(succeeded, dbBlock, blockSize, pCurrentNode, 62, "245775000", "245775000", "1230", "1230");
            succeeded = Set245SAnalogRowData(succeeded, dbBlock, blockSize, pCurrentNode, 63, "245787500", "245787500", "1273", "1273");
            succeeded = Set245SAnalogRowData(succeeded, dbBlock, blockSize, pCurrentNode, 64, "245800000", "245800000", "1318", "1318");
            succeeded = Set245SAnalogRowData(succeeded, dbBlock, blockSize, pCurrentNode, 65, "245812500", "245812500", "1365", "1365");
            succeeded = Set245SAnalogRowData(succeeded, dbBlock, blockSize, pCurrentNode, 66, "245825000", "245825000", "1413", "1413");
            succeeded = Set245SAnalogRowData(succeeded, dbBlock, blockSize, pCurrentNode, 67, "245837500", "245837500", "1462", "1462");
            succeeded = Set245SAnalogRowData(succeeded, dbBlock, blockSize, pCurrentNode, 68, "245850000", "245850000", "1514", "1514");
            succeeded = Set245SAnalogRowData(succeeded, dbBlock, blockSize, pCurrentNode, 69, "245862500", "245862500", "1567", "1567");
            succeeded = Set245SAnalogRowData(succeeded, dbBlock, blockSize, pCurrentNode, 70, "245875000", "245875000", "1598", "1598");
            succeeded = Set245SAnalogRowData(succeeded, dbBlock, blockSize, pCurrentNode, 71, "245887500", "245887500", "1622", "1622");
            succeeded = Set245SAnalogRowData(succeeded, dbBlock, blockSize, pCurrentNode, 72, "245900000", "245900000", "1655", "1655");
            succeeded = Set245SAnalogRowData(succeeded, dbBlock, blockSize, pCurrentNode, 73, "245912500", "245912500", "1679", "1679");
            succeeded = Set245SAnalogRowData(succeeded, dbBlock, blockSize, pCurrentNode, 74, "245925000", "245925000", "1713", "1713");
            succeeded = Set245SAnalogRowData(succeeded, dbBlock, blockSize, pCurrentNode, 75, "245937500", "245937500", "1738", "1738");
            succeeded = Set245SAnalogRowData(succeeded, dbBlock, blockSize, pCurrentNode, 76, "245950000", "245950000", "1773", "1773");
            succeeded = Set245SAnalogRowData(succeeded, dbBlock, blockSize, pCurrentNode, 77, "245962500", "245962500", "1799", "1799");
            succeeded = Set245SAnalogRowData(succeeded, dbBlock, blockSize, pCurrentNode, 78, "245975000", "245975000", "1835", "1835");
            succeeded = Set245SAnalogRowData(succeeded, dbBlock, blockSize, pCurrentNode, 79, "245987500", "245987500", "1862", "1862");
            succeeded = Set245SAnalogRowData(succeeded, dbBlock, blockSize, pCurrentNode, 80, "246000000", "246000000", "1148", "1148");
            succeeded = Set245SAnalogRowData(succeeded, dbBlock, blockSize, pCurrentNode, 81, "246012500", "246012500", "1188", "1188");
            succeeded = Set245SAnalogRowData(succeeded, dbBlock, blockSize, pCurrentNode, 82, "246025000", "246025000", "1230", "1230");
            succeeded = Set245SAnalogRowData(succeeded, dbBlock, blockSize, pCurrentNode, 83, "246037500", "246037500", "1273", "1273");
            succeeded = Set245SAnalogRowData(succeeded, dbBlock, blockSize, pCurrentNode, 84, "246050000", "246050000", "1318", "1318");
            succeeded = Set245SAnalogRowData(succeeded, dbBlock, blockSize, pCurrentNode, 85, "246062500", "246062500", "1365", "1365");
            succeeded = Set245SAnalogRowData(succeeded, dbBlock, blockSize, pCurrentNode, 86, "246075000", "246075000", "1413", "1413");
            succeeded = Set245SAnalogRowData(succeeded, dbBlock, blockSize, pCurrentNode, 87, "246087500", "246087500", "1462", "1462");
            succeeded = Set245SAnalogRowData(succeeded, dbBlock, blockSize, pCurrentNode, 88, "246100000", "246100000", "1514", "1514");
            succeeded = Set245SAnalogRowData(succeeded, dbBlock, blockSize, pCurrentNode, 89, "246112500", "246112500", "1567", "1567");
            succeeded = Set245SAnalogRowData(succeeded, dbBlock, blockSize, pCurrentNode, 90, "246125000", "246125000", "1598", "1598");
            succeeded = Set245SAnalogRowData(succeeded, dbBlock, blockSize, pCurrentNode, 91, "246137500", "246137500", "1622", "1622");
            succeeded = Set245SAnalogRowData(succeeded, dbBlock, blockSize, pCurrentNode, 92, "246150000", "246150000", "1655", "1655");
            succeeded = Set245SAnalogRowData(succeeded, dbBlock, blockSize, pCurrentNode, 93, "246162500", "246162500", "1679", "1679");
            succeeded = Set245SAnalogRowData(succeeded, dbBlock, blockSize, pCurrentNode, 94, "246175000", "246175000", "1713", "1713");
            succeeded = Set245SAnalogRowData(succeeded, dbBlock, blockSize, pCurrentNode, 95, "246187500", "246187500", "1738", "1738");
            succeeded = Set245SAnalogRowData(succeeded, dbBlock, blockSize, pCurrentNode, 96, "246200000", "246200000", "1773", "1773");
            succeeded = Set245SAnalogRowData(succeeded, dbBlock, blockSize, pCurrentNode, 97, "246212500", "246212500", "1799", "1799");
            succeeded = Set245SAnalogRowData(succeeded, dbBlock, blockSize, pCurrentNode, 98, "246225000", "246225000", "1835", "1835");
            succeeded = Set245SAnalogRowData(succeeded, dbBlock, blockSize, pCurrentNode, 99, "246237500", "246237500", "1862", "1862");
            succeeded = Set245SAnalogRowData(succeeded, dbBlock, blockSize, pCurrentNode, 100, "246250000", "246250000", "1148", "1148");
            succeeded = Set245SAnalogRowData(succeeded, dbBlock, blockSize, pCurrentNode, 101, "246262500", "246262500", "1188", "1188");
            succeeded = Set245SAnalogRowData(succeeded, dbBlock, blockSize, pCurrentNode, 102, "246275000", "246275000", "1230", "1230");
            succeeded = Set245SAnalogRowData(succeeded, dbBlock, blockSize, pCurrentNode, 103, "246287500", "246287500", "1273", "1273");
            succeeded = Set245SAnalogRowData(succeeded, dbBlock, blockSize, pCurrentNode, 104, "246300000", "246300000", "1318", "1318");
            succeeded = Set245SAnalogRowData(succeeded, dbBlock, blockSize, pCurrentNode, 105, "246312500", "246312500", "1365", "1365");
            succeeded = Set245SAnalogRowData(succeeded, dbBlock, blockSize, pCurrentNode, 106, "246325000", "246325000", "1413", "1413");
            succeeded = Set245SAnalogRowData(succeeded, dbBlock, blockSize, pCurrentNode, 107, "246337500", "246337500", "1462", "1462");
            succeeded = Set245SAnalogRowData(succeeded, dbBlock, blockSize, pCurrentNode, 108, "246350000", "246350000", "1514", "1514");
            succeeded = Set245SAnalogRowData(succeeded, dbBlock, blockSize, pCurrentNode, 109, "246362500", "246362500", "1567", "1567");
            succeeded = Set245SAnalogRowData(succeeded, dbBlock, blockSize, pCurrentNode, 110, "246375000", "246375000", "1598", "1598");
            succeeded = Set245SAnalogRowData(succeeded, dbBlock, blockSize, pCurrentNode, 111, "246387500", "246387500", "1622", "1622");
            succeeded = Set245SAnalogRowData(succeeded, dbBlock, blockSize, pCurrentNode, 112, "246400000", "246400000", "1655", "1655");
            succeeded = Set245SAnalogRowData(succeeded, dbBlock, blockSize, pCurrentNode, 113, "246412500", "246412500", "1679", "1679");
            succeeded = Set245SAnalogRowData(succeeded, dbBlock, blockSize, pCurrentNode, 114, "246425000", "246425000", "1713", "1713");
            succeeded = Set245SAnalogRowData(succeeded, dbBlock, blockSize, pCurrentNode, 115, "246437500", "246437500", "1738", "1738");
            succeeded = Set245SAnalogRowData(succeeded, dbBlock, blockSize, pCurrentNode, 116, "246450000", "246450000", "1773", "1773");
            succeeded = Set245SAnalogRowData(succeeded, dbBlock, blockSize, pCurrentNode, 117, "246462500", "246462500", "1799", "1799");
            succeeded = Set245SAnalogRowData(succeeded, dbBlock, blockSize, pCurrentNode, 118, "246475000", "246475000", "1835", "1835");
            succeeded = Set245SAnalogRowData(succeeded, dbBlock, blockSize, pCurrentNode, 119, "246487500", "246487500", "1862", "1862");
            succeeded = Set245SAnalogRowData(succeeded, dbBlock, blockSize, pCurrentNode, 120, "246500000", "246500000", "1148", "1148");
            succeeded = Set245SAnalogRowData(succeeded, dbBlock, blockSize, pCurrentNode, 121, "246512500", "246512500", "1188", "1188");
            succeeded = Set245SAnalogRowData(succeeded, dbBlock, blockSize, pCurrentNode, 122, "246525000", "246525000", "1230", "1230");
            succeeded = Set245SAnalogRowData(succeeded, dbBlock, blockSize, pCurrentNode, 123, "246537500", "246537500", "1273", "1273");
            succeeded = Set245SAnalogRowData(succeeded, dbBlock, blockSize, pCurrentNode, 124, "246550000", "246550000", "1318", "1318");
            succeeded = Set245SAnalogRowData(succeeded, dbBlock, blockSize, pCurrentNode, 125, "246562500", "246562500", "1365", "1365");
            succeeded = Set245SAnalogRowData(succeeded, dbBlock, blockSize, pCurrentNode, 126, "246575000", "246575000", "1413", "1413");
            succeeded = Set245SAnalogRowData(succeeded, dbBlock, blockSize, pCurrentNode, 127, "246587500", "246587500", "1462", "1462");
            succeeded = Set245SAnalogRowData(succeeded, dbBlock, blockSize, pCurrentNode, 128, "246600000", "246600000", "1514", "1514");
            succeeded = Set245SAnalogRowData(succeeded, dbBlock, blockSize, pCurrentNode, 129, "246612500", "246612500", "1567", "1567");
            succeeded = Set245SAnalogRowData(succeeded, dbBlock, blockSize, pCurrentNode, 130, "246625000", "246625000", "1598", "1598");
            succeeded = Set245SAnalogRowData(succeeded, dbBlock, blockSize, pCurrentNode, 131, "246637500", "246637500", "1622", "1622");
            succeeded = Set245SAnalogRowData(succeeded, dbBlock, blockSize, pCurrentNode, 132, "246650000", "246650000", "1655", "1655");
            succeeded = Set245SAnalogRowData(succeeded, dbBlock, blockSize, pCurrentNode, 133, "246662500", "246662500", "1679", "1679");
            succeeded = Set245SAnalogRowData(succeeded, dbBlock, blockSize, pCurrentNode, 134, "246675000", "246675000", "1713", "1713");
            succeeded = Set245SAnalogRowData(succeeded, dbBlock, blockSize, pCurrentNode, 135, "246687500", "246687500", "1738", "1738");
            succeeded = Set245SAnalogRowData(succeeded, dbBlock, blockSize, pCurrentNode, 136, "246700000", "246700000", "1773", "1773");
            succeeded = Set245SAnalogRowData(succeeded, dbBlock, blockSize, pCurrentNode, 137, "246712500", "246712500", "1799", "1799");
            succeeded = Set245SAnalogRowData(succeeded, dbBlock, blockSize, pCurrentNode, 138, "246725000", "246725000", "1835", "1835");
            succeeded = Set245SAnalogRowData(succeeded, dbBlock, blockSize, pCurrentNode, 139, "246737500", "246737500", "1862", "1862");
            succeeded = Set245SAnalogRowData(succeeded, dbBlock, blockSize, pCurrentNode, 140, "246750000", "246750000", "1148", "1148");
            succeeded = Set245SAnalogRowData(succeeded, dbBlock, blockSize, pCurrentNode, 141, "246762500", "246762500", "1188", "1188");
            succeeded = Set245SAnalogRowData(succeeded, dbBlock, blockSize, pCurrentNode, 142, "246775000", "246775000", "1230", "1230");
            succeeded = Set245SAnalogRowData(succeeded, dbBlock, blockSize, pCurrentNode, 143, "246787500", "246787500", "1273", "1273");
            succeeded = Set245SAnalogRowData(succeeded, dbBlock, blockSize, pCurrentNode, 144, "246800000", "246800000", "1318", "1318");
            succeeded = Set245SAnalogRowData(succeeded, dbBlock, blockSize, pCurrentNode, 145, "246812500", "246812500", "1365", "1365");
            succeeded = Set245SAnalogRowData(succeeded, dbBlock, blockSize, pCurrentNode, 146, "246825000", "246825000", "1413", "1413");
            succeeded = Set245SAnalogRowData(succeeded, dbBlock, blockSize, pCurrentNode, 147, "246837500", "246837500", "1462", "1462");
            succeeded = Set245SAnalogRowData(succeeded, dbBlock, blockSize, pCurrentNode, 148, "246850000", "246850000", "1514", "1514");
            succeeded = Set245SAnalogRowData(succeeded, dbBlock, blockSize, pCurrentNode, 149, "246862500", "246862500", "1567", "1567");
            succeeded = Set245SAnalogRowData(succeeded, dbBlock, blockSize, pCurrentNode, 150, "246875000", "246875000", "1598", "1598");
            succeeded = Set245SAnalogRowData(succeeded, dbBlock, blockSize, pCurrentNode, 151, "246887500", "246887500", "1622", "1622");
            succeeded = Set245SAnalogRowData(succeeded, dbBlock, blockSize, pCurrentNode, 152, "246900000", "246900000", "1655", "1655");
            succeeded = Set245SAnalogRowData(succeeded, dbBlock, blockSize, pCurrentNode, 153, "246912500", "246912500", "1679", "1679");
            succeeded = Set245SAnalogRowData(succeeded, dbBlock, blockSize, pCurrentNode, 154, "246925000", "246925000", "1713", "1713");
            succeeded = Set245SAnalogRowData(succeeded, dbBlock, blockSize, pCurrentNode, 155, "246937500", "246937500", "1738", "1738");
            succeeded = Set245SAnalogRowData(succeeded, dbBlock, blockSize, pCurrentNode, 156, "246950000", "246950000", "1773", "1773");
            succeeded = Set245SAnalogRowData(succeeded, dbBlock, blockSize, pCurrentNode, 157, "246962500", "246962500", "1799", "1799");
            succeeded = Set245SAnalogRowData(succeeded, dbBlock, blockSize, pCurrentNode, 158, "246975000", "246975000", "1835", "1835");
            succeeded = Set245SAnalogRowData(succeeded, dbBlock, blockSize, pCurrentNode, 159, "246987500", "246987500", "1862", "1862");
            return succeeded;
        }

        //获取S245S 158行16列16进制数据setNodeIE公共
        private bool Set245SAnalogRowData(bool result, DBBlock dbBlock, int blockSize, CLIRcdb2NodeBase pCurrentNode,
            int i, string rxFrequency, string txFrequency, string rxValue, string txValue,
            string rxSquelchMode = "1", string rxCTCorCDCType = "1", string txCTCorCDCType = "1")
        {
            // Once a row has failed, each later call returns false straight away. The whole
            // sequence of calls in Set245SAnalogData then reports that failure.
            if (!result)
            {
                return result;
            }
            var t = new byte[blockSize];
            var dbBlocks = new DBBlock();
            dbBlocks.CopyBlock(dbBlock);
            // The params with Ids 77, 84 and 85 must exist, because their defaults are assigned
            // without a null check.
            var nameParam = dbBlocks.Params.FirstOrDefault(x => x.Id == 77);
            var rxFrequencyParam = dbBlocks.Params.FirstOrDefault(x => x.Id == 84);
            var txFrequencyParam = dbBlocks.Params.FirstOrDefault(x => x.Id == 85);
            var param3 = dbBlocks.Params.FirstOrDefault(x => x.Id == 86);
            var param5 = dbBlocks.Params.FirstOrDefault(x => x.Id == 89);
            var param6 = dbBlocks.Params.FirstOrDefault(x => x.Id == 92);
            var param7 = dbBlocks.Params.FirstOrDefault(x => x.Id == 88);
            var param8 = dbBlocks.Params.FirstOrDefault(x => x.Id == 91);
            // Names count from 1, so i = 0 gives "CH A1" and i = 159 gives "CH A160". Both
            // frequency params receive the strings passed by the caller.
            nameParam.DefaultValueEn = "CH A" + (i + 1).ToString();
            rxFrequencyParam.DefaultValueEn = rxFrequency;
            txFrequencyParam.DefaultValueEn = txFrequency;
            if (dbBlocks == null)
            {
                return false;
            }
            if (!SetValue(dbBlocks, ref t))
            {
                return false;
            }
            // The IE index equals the row number i, so the 160 rows form IEs 0 to 159 under
            // pCurrentNode.
            CLIRcdb2NodeBase childNode = new CLIRcdb2NodeIE((UInt32)i, t, (UInt32)blockSize);
            pCurrentNode.AddChildNode(childNode, -1);
            return true;
        }

    }


}
