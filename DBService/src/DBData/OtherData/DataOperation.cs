/*
 * Gathers one DBFile's blocks and parameters, reading shared tables from the DBDataService
 * singleton. GetData finds the file's blocks through FindFileBlock, then sorts each one by
 * BlockType. Type 2 blocks are paired with their one-dimension block and flag parameter into
 * Table2D. Types 1 and 3 go into Blocks unless a link names them as the one-dimension side, and
 * every other type adds its parameters to Params. The type property is rewritten for each block,
 * so it ends up reflecting the last block visited. Table2dParam holds one matched pair, and
 * APXMLData holds a set of static name strings.
 */
using System.Collections.Generic;
using System.Linq;
using DBService.Services;

namespace DBService.DBData.OtherData
{
    public class ProductFile
    {
        /// <summary>
        /// 二维表特殊数据
        /// </summary>
        public Table2dParam Table2D;
        /// <summary>
        /// Shared service supplying the BlockIdFileDic, Blocks, DimenLinkTable and Params
        /// collections that GetData and FindFileBlock search.
        /// </summary>
        private readonly DBDataService _dbDataService = DBService.Services.DBDataService.GetDataService();
        /// <summary>
        /// 最重要的id
        /// </summary>
        public int Id { get; set; }
        /// <summary>
        /// 文件类型：0、1或2
        /// </summary>
        public int type { get; set; }

        private DBFile _file = new DBFile();

        public List<DBParam> Params = new List<DBParam>();

        public List<DBBlock> Blocks = new List<DBBlock>();

        public ProductFile(DBFile file)
        {
            _file = file;
        }

        /// <summary>
        /// When the file has no blocks, returns false without touching Blocks or Params, so earlier
        /// results stay in place; otherwise both lists are cleared first. A type-2 block with any
        /// missing link piece shows a message box and returns false at once, leaving the lists
        /// partly filled and skipping later blocks. Table2D is only ever assigned, never cleared,
        /// so a file with no type-2 block keeps whatever Table2D held before.
        /// </summary>
        public bool GetData()
        {
            Id = _file.Id;
            var blockList = FindFileBlock(Id);
            if (blockList == null || blockList.Any() == false)
            {
                return false;
            }
            Blocks.Clear();
            Params.Clear();
            foreach (DBBlock block in blockList)
            {
                
                // A type-2 block needs three lookups to succeed in order: a DimenLinkTable row
                // whose TwoDimenBlockId is this block, the Blocks entry for that row's
                // OneDimenBlockId, and the Params entry for its OneDimennameparamid. Each lookup
                // takes the first match.
                if (block.BlockType == 2)
                {
                    type = 2;
                    var tableLink = _dbDataService.DimenLinkTable.Where(x => x.TwoDimenBlockId == block.Id).FirstOrDefault();
                    if (tableLink == null)
                    {
                        System.Windows.Forms.MessageBox.Show("有二维表未找到相关联一维信息表，导出失败！");
                        return false;
                    }
                    var oneBlock = _dbDataService.Blocks.Where(x => x.Id == tableLink.OneDimenBlockId).FirstOrDefault();
                    if (oneBlock == null)
                    {
                        System.Windows.Forms.MessageBox.Show("有二维表未找到相关联一维信息表，导出失败！");
                        return false;
                    }
                    var oneParam = _dbDataService.Params.Where(x => x.Id == tableLink.OneDimennameparamid).FirstOrDefault();
                    if (oneParam == null)
                    {
                        System.Windows.Forms.MessageBox.Show("一二维关联信息表未找到对应一维flag参数，导出失败！");
                        return false;
                    }

                    // Assigned once per type-2 block, so when a file has two such blocks only the
                    // last pair survives. The flag parameter is passed as its Id.
                    Table2D = new Table2dParam(tableLink.TwoDimenFileId, tableLink.OneDimenFileId, block, oneBlock, oneParam.Id);


                }
                else if (block.BlockType == 1 || block.BlockType == 3)
                {
                    type = 1;
                    // A one-dimension block named as OneDimenBlockId in any link row is left out
                    // of Blocks. It reaches the result only as Table2D.Block1D, and only when its
                    // paired type-2 block belongs to this same file.
                    var oneLink = _dbDataService.DimenLinkTable.Where(x => x.OneDimenBlockId == block.Id);
                    if (oneLink.Any() == false)
                    {
                        Blocks.Add(block);
                    }
                }
                else
                {
                    type = 0;
                    // Every BlockType other than 1, 2 and 3 lands here, and block.Params must be
                    // non-null because AddRange throws on null.
                    Params.AddRange(block.Params);

                    //XML文件保存只需要参数列表，标记为0

                }

            }
            return true;
        }
        /// <summary>
        /// 根据文件id找区域列表
        /// </summary>
        /// <param name="fileId"></param>
        /// <returns></returns>
        public List<DBBlock> FindFileBlock(int fileId)
        {
            var ids = _dbDataService.BlockIdFileDic.Where(x => x.Value.Id == fileId).Select(x => x.Key);
            if (ids.Any() == false)
            {
                return null;
            }
            var query = _dbDataService.Blocks.Where(x => ids.Contains(x.Id));
            if (query.Any() == false)
            {
                return null;
            }
            var blocks = new List<DBBlock>(query);
            return blocks;
        }

    }

    /// <summary>
    /// Holds one matched 2D/1D pair. The constructor takes the 2D file id before the 1D file id,
    /// the same order GetData uses when it passes TwoDimenFileId and then OneDimenFileId.
    /// </summary>
    public class Table2dParam
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="fileId2D">二维表文件id</param>
        /// <param name="fileId1D">一维表文件id</param>
        /// <param name="block2D">二维表块</param>
        /// <param name="block1D">一维表块</param>
        /// <param name="oneDparamId">一维表的flag参数值</param>
        public Table2dParam(int fileId2D,int fileId1D,DBBlock block2D,DBBlock block1D,int oneDparamId)
        {
            FileId1D = fileId1D;
            FileId2D = fileId2D;
            Block2D = block2D;
            Block1D = block1D;
            OneDparamId = oneDparamId;
        }

        public int FileId1D { get; set; }

        public int FileId2D { get; set; }

        public int OneDparamId { get; set; }

        public DBBlock Block1D { get; set; }

        public DBBlock Block2D { get; set; }

    }

    /// <summary>
    /// Public static fields that are not readonly, so any assignment changes the name for every
    /// user. paramId and listId both hold "id".
    /// </summary>
    public class APXMLData
    {

        public static string root = "APXmlData";

        public static string dbparam = "dbparam";
        public static string paramId = "id";
        public static string name_cn = "name_cn";
        public static string name_en = "name_en";
        public static string value = "value";
        public static string type = "type";

        public static string dblist = "dblist";
        public static string listId = "id";
        public static string dbparams = "dbparams";

        public static string row = "row";
        public static string dbblockid = "dbblockid";

        public static string table = "table";

        public static string tables = "tables";

        public static string subtable = "subtable";

        public static string tableinfos = "tableinfos";

        public static string tableinfo = "tableinfo";

        public static string index = "index";

        public static string flag = "flag";
    }
}
