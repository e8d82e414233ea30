/*
 * Wraps one database block as an editable object. A constructor rejects a block without
 * parameters. Initialize then copies the block's ids, type and aliases and fills at most one of
 * Params, Table or Table2D according to the block type. It fills that slot either by converting
 * the DB params or by calling a supplied factory. XY blocks are normally built from the block
 * itself, but when the block's file appears as the two-dimensional side of the adapter's link
 * data, they are parsed together with the linked one-dimensional files. Afterwards the Get methods
 * return lists for the filled slot, ApplyNewParams swaps in edited parameters, and Clone
 * deep-copies the slot contents.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.DataBaseService;
using DBService.DBData;
using WELRITO.Data.BusinessData;
using DBService.Common;
using BlockType = DBService.Common.EnumsDefine.BlockType;

namespace WELRITO.Data
{
    public class BlockData : ICloneable
    {
        /// <summary>
        /// These properties are written only by Initialize, ApplyNewParams and Clone; ID comes from
        /// dbBlock.Id and BlockId from dbBlock.BlockId.
        /// </summary>
        public int ID { get; private set; }
        public int BlockId { get; private set; }
        public BlockType BlockType { get; private set; }
        /// <summary>
        /// Filled only for BASIC blocks and null for every other block type.
        /// </summary>
        public List<ParamBase> Params { get; private set; }
        /// <summary>
        /// Set for Table and CurveTable blocks, or replaced by ApplyNewParams on a one-dimensional
        /// block.
        /// </summary>
        public TableParam Table { get; private set; }
        /// <summary>
        /// Set for XY blocks, or replaced by ApplyNewParams on an XY block.
        /// </summary>
        public Table2dParam Table2D { get; private set; }

        public string AliasCn { get; private set; }

        public string AliasEn { get; private set; }

        private BlockData()
        {

        }

        /// <summary>
        /// Throws ArgumentNullException both for a null block and for one whose Params list is null
        /// or empty, so a block without parameters can never be wrapped.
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
        /// Same guard, but the slot contents come from retrieveDataFactory instead of the block's
        /// DB params; the factory must return the object matching the block type, as the second
        /// Initialize casts it.
        /// </summary>
        public BlockData(DBBlock dbBlock, Func<object> retrieveDataFactory)
        {
            if (IsDbBlockNullOrEmpty(dbBlock))
            {
                throw new ArgumentNullException("dbBlock");
            }

            Initialize(dbBlock, retrieveDataFactory);
        }

        /// <summary>
        /// A block counts as empty when it has no Params list or the list has no entries; the
        /// constructors, both Initialize methods and the Retrieve helpers all use this as their
        /// guard.
        /// </summary>
        public static bool IsDbBlockNullOrEmpty(DBBlock dbBlock)
        {
            if (dbBlock == null)
            {
                return true;
            }

            return dbBlock.Params == null || dbBlock.Params.Count == 0;
        }

        /// <summary>
        /// Returns a new list with zero or one element on each call, so adding to it does not
        /// change Table2D.
        /// </summary>
        public List<Table2dParam> GetAllTable2DParams()
        {
            if (Table2D == null)
            {
                return new List<Table2dParam>();
            }

            return new List<Table2dParam>() { Table2D };
        }

        /// <summary>
        /// Table/CycTable+
        /// </summary>
        /// <returns></returns>
        public List<TableParam> GetAllTableParams()
        {
            // Only block types that BlockTypeBase reports as one-dimensional yield the Table; all
            // others return an empty list.
            if (BlockTypeBase.IsBlockOneDimen((int)BlockType))
            {
                return new List<TableParam>() { Table };
            }

            return new List<TableParam>();
        }


        public List<TableParam> GetUseableTableParams()
        {
            var totalTables = GetAllTableParams();
            // Keeps only the tables whose IsAttached flag is false.
            return totalTables.Where(a => a.IsAttached == false).ToList();

        }

        public List<ParamBase> GetAllBasicParams()
        {
            if (BlockType == BlockType.BASIC)
            {
                // Copies the list so callers can add or remove entries without changing Params;
                // the ParamBase objects themselves are shared.
                return new List<ParamBase>(Params);
            }

            return new List<ParamBase>();
        }

        public List<ParamBase> GetUseableBasics()
        {
            var totalBasicParams = GetAllBasicParams();
            // The filtering rule is defined in ParamBaseHelper.GetUsableParamList.
            return Helpers.ParamBaseHelper.GetUsableParamList(totalBasicParams);
        }

        /// <summary>
        /// Tries the slots in order and returns true on the first that accepts p: a TableParam
        /// replaces Table on a one-dimensional block, a Table2dParam replaces Table2D on an XY
        /// block, and on a BASIC block p replaces the entry with the same Id. It returns false when
        /// no slot fits or no entry has that Id.
        /// </summary>
        public bool ApplyNewParams(ParamBase p)
        {
            var t = p as TableParam; //  for  CycTable
            if (t != null && BlockTypeBase.IsBlockOneDimen((int)BlockType))
            {
                Table = t;
                return true;
            }
 
            var u = p as Table2dParam;
            if (u != null && BlockType == BlockType.XY)
            {
                Table2D = u;
                return true;
            }

            if (BlockType == BlockType.BASIC)
            {
                var index = Params.FindIndex(a => a.Id == p.Id);
                if (index != (-1))
                {
                    // Removing and inserting at the same index puts p exactly where the old
                    // parameter was, so the list order is unchanged.
                    Params.RemoveAt(index);
                    Params.Insert(index, p);
                    return true;
                }
            }

            return false;
        }
        #region Private

        private void Initialize(DBBlock dbBlock)
        {
            if (IsDbBlockNullOrEmpty(dbBlock))
            {
                throw new ArgumentNullException("dbBlock");
            }

            BlockId = dbBlock.BlockId;
            ID = dbBlock.Id;
            // The DB stores the type as an int and the cast accepts any value; types without a
            // case below leave Params, Table and Table2D all null.
            BlockType = (BlockType)dbBlock.BlockType;
            AliasCn = dbBlock.AliasCn;
            AliasEn = dbBlock.AliasEn;


            switch (BlockType)
            {
                case BlockType.BASIC:
                    Params = RetrieveBasicParams(dbBlock);
                    break;
                case BlockType.Table:
                // CurveTable blocks are read exactly like plain Table blocks.
                case BlockType.CurveTable:
                    Table = RetrieveTableParams(dbBlock);
                    break;
                case BlockType.XY:
                    Table2D = RetrieveTable2DParams(dbBlock);
                    break;
                default:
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
            BlockType = (BlockType)dbBlock.BlockType;
            AliasCn = dbBlock.AliasCn;
            AliasEn = dbBlock.AliasEn;

            switch (BlockType)
            {
                case BlockType.BASIC:
                    // The factory result is cast directly, so a factory returning the wrong type
                    // throws InvalidCastException; the factory is not called at all for other
                    // block types.
                    Params = (List<ParamBase>)retrieveDataFactory();
                    break;
                case BlockType.Table:
                case BlockType.CurveTable://for cyc table
                    Table = (TableParam)retrieveDataFactory();
                    break;
                case BlockType.XY:
                    Table2D = (Table2dParam)retrieveDataFactory();
                    break;
                default:
                    break;
            }
        }

        private static List<ParamBase> RetrieveBasicParams(DBBlock dbBlock)
        {
            // Returns null for non-BASIC blocks, so the result is only meaningful from the BASIC
            // case.
            if (IsDbBlockNullOrEmpty(dbBlock) || dbBlock.BlockType != (int)BlockType.BASIC)
            {
                return null;
            }

            var ps = new List<ParamBase>();

            ParamBase p = null;

            foreach (var param in dbBlock.Params)
            {

                // Null DB params are skipped here, so the result can be shorter than
                // dbBlock.Params.
                p = CreateParamBase(param);
                if (p != null)
                {
                    ps.Add(p);
                }
            }

            return ps;
        }

        private static TableParam RetrieveTableParams(DBBlock dbBlock)
        {
            if (IsDbBlockNullOrEmpty(dbBlock) ||
                !new[] { (int)BlockType.Table, (int)BlockType.CurveTable }.Contains(dbBlock.BlockType))
            {
                return null;
            }


            // The table's dimensions and default data counts are taken from the block's columns.
            var table = new TableParam(dbBlock.Id, dbBlock.XLength,
                dbBlock.DefaultDataCount, dbBlock.DefaultDataCountCps, true);

            //store params into template
            ParamBase p = null;
            foreach (var param in dbBlock.Params)
            {
                p = CreateParamBase(param);
                // A null DB param still takes a slot as an empty ParamBase, so the template keeps
                // one entry per DB param in the same order, unlike RetrieveBasicParams, which
                // drops them.
                if (p == null)
                {
                    table.DataTemplate.AddParam(new ParamBase());
                }
                else
                {
                    table.DataTemplate.AddParam(p);
                }
            }

            return table;
        }

        private static Table2dParam RetrieveTable2DParams(DBBlock dbBlock)
        {
            if (IsDbBlockNullOrEmpty(dbBlock) || dbBlock.BlockType != (int)BlockType.XY)
            {
                return null;
            }

            // The product-file route is taken only when the block's file is the two-dimensional
            // side of some link entry; otherwise the table is built from the block's own params.
            if (IsNeedRetrieveTable2DParamsThroughProductFile(dbBlock.Id))
            {
                return RetrieveTable2DParamsThroughProductFile(dbBlock);
            }
            else
            {
                return RetrieveTable2DParamsThroughBlock(dbBlock);
            }
        }

        private static Table2dParam RetrieveTable2DParamsThroughBlock(DBBlock dbBlock)
        {
            // Starts with the block's own DefaultDataCountCps and uses the related block's value
            // instead when the adapter finds one; both values are passed to the Table2dParam.
            var defCountCps = dbBlock.DefaultDataCountCps;
            var relationBlock = DataBaseAdapter.Instance.FindRelationBlock(dbBlock.Id);
            if (relationBlock != null)
            {
                defCountCps = relationBlock.DefaultDataCountCps;
            }


            var t = new Table2dParam(
                dbBlock.Id,
                dbBlock.XLength,
                dbBlock.YLength,
                dbBlock.DefaultDataCount,
                dbBlock.DefaultDataCountCps, defCountCps);

            //store params into template
            ParamBase p = null;
            foreach (var param in dbBlock.Params)
            {
                p = CreateParamBase(param);
                if (p == null)
                {
                    t.DataTemplate.AddParam(new ParamBase());
                }
                else
                {
                    t.DataTemplate.AddParam(p);
                }
            }

            return t;
        }

        private static bool IsNeedRetrieveTable2DParamsThroughProductFile(int blockId)
        {
            // No file for the block, or no link data at all, sends the block to the direct route.
            var file = DataBaseAdapter.Instance.CpsGetFileByBlockId(blockId);
            if (file == null)
            {
                return false;
            }

            var link = DataBaseAdapter.Instance.Table2DLinkDatas;
            if (link == null || link.Count <= 0)
            {
                return false;
            }

            // For example, if the block's file has Id 7, any link entry with TwoDimenFileId 7
            // selects the product-file route.
            return link.Any(a => a.TwoDimenFileId == file.Id);
        }

        private static Table2dParam RetrieveTable2DParamsThroughProductFile(DBBlock block)
        {
            var file = DataBaseAdapter.Instance.CpsGetFileByBlockId(block.Id);
            if (file == null)
            {
                return null;
            }
            // Collects the one-dimensional file ids linked to this two-dimensional file; the query
            // is lazy and runs in the loop below.
            var linkFileIds = DataBaseAdapter.Instance.Table2DLinkDatas.Where(x => x.TwoDimenFileId == file.Id).Select(x => x.OneDimenFileId);

            var currentFile = new Data.ProductDataService.ProductFile(file);

            // The current file goes first, followed by one ProductFile per linked id; the parser
            // receives the whole list, and the result is read back from currentFile.Table2D
            // afterwards.
            var linkFile = new List<Data.ProductDataService.ProductFile>() { currentFile };
            foreach (var fileId in linkFileIds)
            {
                linkFile.Add(new Data.ProductDataService.ProductFile(fileId));
            }

            DataParseService.DataParserService.Instance.UpdateTable2DLinkData(linkFile, true);

            return currentFile.Table2D;
        }

        /// <summary>
        /// Null yields null so each caller decides whether to skip the param or insert a
        /// placeholder.
        /// </summary>
        private static ParamBase CreateParamBase(DBParam dbParam)
        {
            if (dbParam == null)
            {
                return null;
            }

            var p = new ParamBase(dbParam);
            return p;
        }
        #endregion

        #region ICloneable 成员

        /// <summary>
        /// Starts from a memberwise copy, which shares the lists and tables, then replaces each
        /// non-null slot with a DeepClone so edits to the copy do not reach this object.
        /// </summary>
        public BlockData Clone()
        {
            var b = (this as ICloneable).Clone() as BlockData;
            if (Params != null && Params.Count > 0)
            {
                b.Params = Params.Select(a => a.DeepClone(false)).ToList();
            }

            if (Table != null)
            {
                b.Table = Table.DeepClone(false);
            }

            if (Table2D != null)
            {
                b.Table2D = Table2D.DeepClone(false);
            }

            return b;
        }

        /// <summary>
        /// The explicit interface method returns only a shallow copy; the public Clone builds on
        /// it.
        /// </summary>
        object ICloneable.Clone()
        {
            return this.MemberwiseClone();
        }

        #endregion
    }
}
