/*
 * Wraps one database block (DBBlock) as editable product data that holds one of three payloads,
 * chosen by the block type: a list of basic parameters, a one-dimensional table or a
 * two-dimensional table. A constructor copies the identity and aliases, then fills the payload
 * either by building ParamBase objects from the block's DBParam entries or by casting whatever a
 * caller-supplied factory returns. A two-dimensional table comes from the block's own params
 * unless the block's file is linked to one-dimensional files in
 * DataBaseAdapter.Instance.Table2DLinkDatas. In that case it comes from parsing those product
 * files together. Getters expose the payload as lists, ApplyNewParams swaps in edited parameters
 * and Clone deep-copies the payload.
 */
namespace WELRITO.Data
{
    using WELRITO.Data.BusinessData;
    using WELRITO.Data.DataParseService;
    using WELRITO.Data.Helpers;
    using WELRITO.Data.ProductDataService;
    using WELRITO.DataBaseService;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using DBService.Common;
    using DBService.DBData;


    /// <summary>
    /// 产品数据分块类
    /// </summary>
    public class BlockData : ICloneable
    {
        #region 属性

        /// <summary>
        /// Copied from DBBlock.Id; this value, not BlockId, is stamped onto each basic parameter's
        /// BlockID and passed to the table constructors and to the relation and file lookups.
        /// </summary>
        public int ID { get; private set; }

        /// <summary>
        /// Copied from DBBlock.BlockId; no lookup in this class uses it.
        /// </summary>
        public int BlockId { get; private set; }

        /// <summary>
        /// 数据块类型（参见BlockType定义）
        /// </summary>
        public EnumsDefine.BlockType BlockType { get; private set; }

        /// <summary>
        /// 基本参数数据，多个参数
        /// </summary>
        public List<ParamBase> Params { get; private set; }

        /// <summary>
        /// 一维表格，仅适用一维表格
        /// </summary>
        public TableParam Table { get; private set; }

        /// <summary>
        /// 二维表格，仅适用二维表格
        /// </summary>
        public Table2dParam Table2D { get; private set; }

        /// <summary>
        /// 中文别名，与具体参数无关
        /// </summary>
        public string AliasCn { get; private set; }

        /// <summary>
        /// 英文别名，同名件对应不同数据块显示的名字
        /// </summary>
        public string AliasEn { get; private set; }

        #endregion

        #region 构造函数

        private BlockData()
        {

        }

        /// <summary>
        /// A block that is null, has null Params or has zero Params is rejected with
        /// ArgumentNullException, even when the DBBlock object itself exists.
        /// </summary>
        public BlockData(DBBlock dbBlock)
        {
            if (IsDbBlockNullOrEmpty(dbBlock))
            {
                throw new ArgumentNullException("dbBlock");
            }
            Initialize(dbBlock);
        }

        /// <summary>
        /// Same check as the other constructor, but the payload comes from retrieveDataFactory
        /// instead of dbBlock.Params, so dbBlock still needs at least one param. The factory is
        /// called at most once, and only for Basic, OneDimen, FixedOneDimen or TwoDimen blocks.
        /// </summary>
        public BlockData(DBBlock dbBlock, Func<object> retrieveDataFactory)
        {
            if (IsDbBlockNullOrEmpty(dbBlock))
            {
                throw new ArgumentNullException("dbBlock");
            }
            Initialize(dbBlock, retrieveDataFactory);
        }

        #endregion

        #region 公有函数

        /// <summary>
        /// The shared emptiness test used by both constructors, both Initialize overloads and the
        /// Retrieve helpers; a block whose Params list is empty counts as missing.
        /// </summary>
        public static bool IsDbBlockNullOrEmpty(DBBlock dbBlock)
        {
            return dbBlock == null || dbBlock.Params == null || dbBlock.Params.Count == 0;
        }

        /// <summary>
        /// 获得所有可能的二维参数表
        /// </summary>
        /// <returns></returns>
        public List<Table2dParam> GetAllTable2DParams()
        {
            // Table2D is only assigned for TwoDimen blocks, so every other type yields an empty
            // list rather than null.
            if (Table2D == null)
            {
                return new List<Table2dParam>();
            }

            return new List<Table2dParam> { Table2D };
        }

        /// <summary>
        /// 获得所有可能的一维参数表
        /// </summary>
        /// <returns></returns>
        public List<TableParam> GetAllTableParams()
        {
            // The single table is returned only when BlockTypeBase.IsBlockOneDimen accepts the
            // numeric block type; any other type gets an empty list.
            if (BlockTypeBase.IsBlockOneDimen((int)BlockType))
            {
                return new List<TableParam> { Table };
            }

            return new List<TableParam>();
        }

        /// <summary>
        /// 获得可用的一维参数表
        /// </summary>
        /// <returns></returns>
        public List<TableParam> GetUseableTableParams()
        {
            // Drops a table flagged IsAttached; with at most one table the result has zero or one
            // entry.
            return GetAllTableParams().Where(a => !a.IsAttached).ToList();
        }

        /// <summary>
        /// 获得所有可能的基本参数
        /// </summary>
        /// <returns></returns>
        public List<ParamBase> GetAllBasicParams()
        {
            if (BlockType == EnumsDefine.BlockType.Basic)
            {
                // A new list is returned, so callers can add or remove entries without changing
                // Params, but the ParamBase objects themselves are shared.
                return new List<ParamBase>(this.Params);
            }

            return new List<ParamBase>();
        }

        /// <summary>
        /// 获得可用的基本参数
        /// </summary>
        /// <returns></returns>
        public List<ParamBase> GetUseableBasics()
        {
            // Which entries count as usable is decided by ParamBaseHelper.GetUsableParamList; a
            // non-Basic block passes it an empty list.
            return ParamBaseHelper.GetUsableParamList(GetAllBasicParams());
        }

        /// <summary>
        /// Stores an edited parameter when its kind matches the block type and reports whether
        /// anything was replaced.
        /// </summary>
        public bool ApplyNewParams(ParamBase p)
        {
            var table1d = p as TableParam;
            // A TableParam is accepted only by one-dimensional blocks; on a Basic block it falls
            // through to the Id match below.
            if (table1d != null && BlockTypeBase.IsBlockOneDimen((int)BlockType))
            {
                Table = table1d;
                return true;
            }

            var table = p as Table2dParam;
            if (table != null && BlockType == EnumsDefine.BlockType.TwoDimen)
            {
                Table2D = table;
                return true;
            }

            if (BlockType == EnumsDefine.BlockType.Basic)
            {
                // Basic parameters are replaced in place by Id so their order is kept: with Params
                // ids [3, 7, 9] and p.Id 7, index 1 is removed and p is inserted at index 1. Only
                // the first match is replaced.
                var index = Params.FindIndex(a => a.Id == p.Id);
                if (index != -1)
                {
                    Params.RemoveAt(index);
                    Params.Insert(index, p);
                    return true;
                }
            }

            // Reached for a kind and type mismatch, for a Basic block with no parameter of the
            // same Id, and for block types that have no payload.
            return false;
        }

        #endregion

        #region 核心方法

        private void Initialize(DBBlock dbBlock)
        {
            if (IsDbBlockNullOrEmpty(dbBlock))
            {
                throw new ArgumentNullException("dbBlock");
            }

            // Identity and aliases are set before the switch, so they are filled even for block
            // types the switch ignores.
            BlockId = dbBlock.BlockId;
            ID = dbBlock.Id;
            BlockType = (EnumsDefine.BlockType)dbBlock.BlockType;
            AliasCn = dbBlock.AliasCn;
            AliasEn = dbBlock.AliasEn;
            // Block types other than the four listed leave Params, Table and Table2D all null.
            switch (BlockType)
            {
                case EnumsDefine.BlockType.Basic:
                    Params = RetrieveBasicParams(dbBlock);
                    break;
                case EnumsDefine.BlockType.OneDimen:
                case EnumsDefine.BlockType.FixedOneDimen:
                    Table = RetrieveTableParams(dbBlock);
                    break;
                case EnumsDefine.BlockType.TwoDimen:
                    Table2D = RetrieveTable2DParams(dbBlock);
                    break;
            }
        }

        private void Initialize(DBBlock dbBlock, Func<object> retrieveDataFactory)
        {
            if (IsDbBlockNullOrEmpty(dbBlock))
            {
                throw new ArgumentNullException("dbBlock");
            }

            BlockId = dbBlock.BlockId;
            ID = dbBlock.Id;
            BlockType = (EnumsDefine.BlockType)dbBlock.BlockType;
            AliasCn = dbBlock.AliasCn;
            AliasEn = dbBlock.AliasEn;
            switch (BlockType)
            {
                case EnumsDefine.BlockType.Basic:
                    // The factory result is cast to the payload type that the block type expects;
                    // an object of another type throws InvalidCastException, and a null result
                    // leaves the payload null.
                    Params = (List<ParamBase>)retrieveDataFactory();
                    break;
                case EnumsDefine.BlockType.OneDimen:
                case EnumsDefine.BlockType.FixedOneDimen:
                    Table = (TableParam)retrieveDataFactory();
                    break;
                case EnumsDefine.BlockType.TwoDimen:
                    Table2D = (Table2dParam)retrieveDataFactory();
                    break;
            }
        }

        #endregion

        #region 辅助方法

        /// <summary>
        /// 提取基本参数
        /// </summary>
        /// <param name="dbBlock"></param>
        /// <returns></returns>
        private static List<ParamBase> RetrieveBasicParams(DBBlock dbBlock)
        {
            // Returns null on a type mismatch instead of throwing; Initialize only calls it for
            // Basic blocks, so that path does not reach this branch.
            if (IsDbBlockNullOrEmpty(dbBlock) || dbBlock.BlockType != (int)EnumsDefine.BlockType.Basic)
            {
                return null;
            }
            var paramBases = new List<ParamBase>();
            ParamBase paramBase = null;
            foreach (var param in dbBlock.Params)
            {
                // Null DBParam entries are skipped, so the list can be shorter than
                // dbBlock.Params.
                paramBase = CreateParamBase(param);
                if (paramBase != null)
                {
                    paramBase.BlockID = dbBlock.Id;
                    paramBases.Add(paramBase);
                }
            }

            return paramBases;
        }

        /// <summary>
        /// 提取一维表格
        /// </summary>
        /// <param name="dbBlock"></param>
        /// <returns></returns>
        private static TableParam RetrieveTableParams(DBBlock dbBlock)
        {
            if (IsDbBlockNullOrEmpty(dbBlock) || !new[] { EnumsDefine.BlockType.OneDimen, EnumsDefine.BlockType.FixedOneDimen }.Contains((EnumsDefine.BlockType)dbBlock.BlockType))
            {
                return null;
            }
            // The table is sized from the block's XLength and default data counts; DataTemplate
            // then receives one entry per DBParam.
            var table = new TableParam(dbBlock.Id, dbBlock.XLength, dbBlock.DefaultDataCount, dbBlock.DefaultDataCountCps, true, true);
            foreach (var param in dbBlock.Params)
            {
                var paramBase = CreateParamBase(param);
                // Unlike basic params, a null DBParam becomes an empty ParamBase, so template
                // positions stay aligned with dbBlock.Params.
                if (paramBase == null)
                {
                    table.DataTemplate.AddParam(new ParamBase());
                }
                else
                {
                    table.DataTemplate.AddParam(paramBase);
                }
            }

            return table;
        }

        /// <summary>
        /// 提取二维表格参数
        /// </summary>
        /// <param name="dbBlock"></param>
        /// <returns></returns>
        private static Table2dParam RetrieveTable2DParams(DBBlock dbBlock)
        {
            if (IsDbBlockNullOrEmpty(dbBlock) || dbBlock.BlockType != (int)EnumsDefine.BlockType.TwoDimen)
            {
                return null;
            }

            // A block whose file is the two-dimensional side of at least one link is built by
            // parsing product files; every other block is built from its own params.
            if (IsNeedRetrieveTable2DParamsThroughProductFile(dbBlock.Id))
            {
                return RetrieveTable2DParamsThroughProductFile(dbBlock);
            }
            return RetrieveTable2DParamsThroughBlock(dbBlock);
        }

        private static Table2dParam RetrieveTable2DParamsThroughBlock(DBBlock dbBlock)
        {
            var defaultDataCountCps = dbBlock.DefaultDataCountCps;
            // A relation block found for this block's Id overrides the Cps default count;
            // otherwise the block's own value is kept.
            var defaultDataCountAtRelation = DataBaseAdapter.Instance.FindRelationBlock(dbBlock.Id);
            if (defaultDataCountAtRelation != null)
            {
                defaultDataCountCps = defaultDataCountAtRelation.DefaultDataCountCps;
            }

            // The block's own DefaultDataCountCps goes in as the fifth argument and the possibly
            // overridden value as the sixth, so the table receives both.
            var table2D = new Table2dParam(dbBlock.Id, dbBlock.XLength, dbBlock.YLength, dbBlock.DefaultDataCount, dbBlock.DefaultDataCountCps, defaultDataCountCps);
            foreach (var param in dbBlock.Params)
            {
                var paramBase = CreateParamBase(param);
                if (paramBase == null)
                {
                    // Empty placeholders keep template positions aligned with dbBlock.Params, as
                    // in the one-dimensional case.
                    table2D.DataTemplate.AddParam(new ParamBase());
                }
                else
                {
                    table2D.DataTemplate.AddParam(paramBase);
                }
            }

            return table2D;
        }

        private static bool IsNeedRetrieveTable2DParamsThroughProductFile(int blockId)
        {
            // Returns true only when the block has a file and some link entry names that file's Id
            // as its TwoDimenFileId.
            var dbFile = DataBaseAdapter.Instance.CpsGetFileByBlockId(blockId);
            if (dbFile == null)
            {
                return false;
            }

            var table2DLinkData = DataBaseAdapter.Instance.Table2DLinkDatas;
            // A null link list counts as no links. The product-file path queries Table2DLinkDatas
            // again and relies on this check having seen a non-null list.
            return table2DLinkData != null && table2DLinkData.Count > 0 && table2DLinkData.Any(a => a.TwoDimenFileId == dbFile.Id);
        }

        private static Table2dParam RetrieveTable2DParamsThroughProductFile(DBBlock block)
        {
            // The file is looked up a second time; if none is found the block ends up with a null
            // Table2D.
            var file = DataBaseAdapter.Instance.CpsGetFileByBlockId(block.Id);
            if (file == null)
            {
                return null;
            }

            // The one-dimensional files linked to this block's file are loaded. The block's
            // own file goes first in the list.
            var linkFileIds = from x in DataBaseAdapter.Instance.Table2DLinkDatas
                              where x.TwoDimenFileId == file.Id
                              select x.OneDimenFileId;

            // The link query above is evaluated lazily while this loop runs; a one-dimensional
            // file Id listed twice is loaded twice.
            var f = new ProductFile(file);
            var rfs = new List<ProductFile> { f };
            foreach (var linkFileId in linkFileIds)
            {
                rfs.Add(new ProductFile(linkFileId));
            }

            // The returned table is read from f after UpdateTable2DLinkData has processed the
            // whole list, so its contents depend on that call.
            DataParserService.Instance.UpdateTable2DLinkData(rfs, true);
            return f.Table2D;
        }

        #endregion

        /// <summary>
        /// A null entry gives null, which each Retrieve helper handles its own way: basic lists
        /// skip it and tables insert an empty placeholder.
        /// </summary>
        private static ParamBase CreateParamBase(DBParam dbParam)
        {
            if (dbParam == null)
            {
                return null;
            }

            return new ParamBase(dbParam);
        }

        /// <summary>
        /// Starts from a shallow copy, then replaces each loaded payload with DeepClone(false)
        /// copies, so edits to the clone's parameters or tables do not reach the original. An empty
        /// Params list is not replaced and stays shared between original and clone.
        /// </summary>
        public BlockData Clone()
        {
            var clone = (this as ICloneable).Clone() as BlockData;

            if (Params != null && Params.Count > 0)
            {
                clone.Params = Params.Select(a => a.DeepClone(false)).ToList();
            }

            if (Table != null)
            {
                clone.Table = Table.DeepClone(false);
            }

            if (Table2D != null)
            {
                clone.Table2D = Table2D.DeepClone(false);
            }

            return clone;
        }

        /// <summary>
        /// Explicit interface member that returns a plain MemberwiseClone; the public Clone uses it
        /// as its first step, and callers going through ICloneable get only this shallow copy.
        /// </summary>
        object ICloneable.Clone()
        {
            return this.MemberwiseClone();
        }

    }
}
