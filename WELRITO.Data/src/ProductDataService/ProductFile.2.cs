/*
 * Builds the data-layer model of one stored file from its DBFile. A basic block adds ParamBase
 * entries to Params, a one-dimensional block adds a TableParam to Tables, and a two-dimensional
 * block sets Table2D. Both constructors store the DBFile, take a snapshot of its block ids for
 * IsBlockIn, and call CreateFileParam, which walks the blocks under a static lock and dispatches
 * on block type. GetFileType reports the first populated kind. ApplyNewParams puts an edited model
 * back by UniqueId or Id, and CopyAPParam reloads the file and fills it with deep clones from
 * another instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DBService.DBData;
using WELRITO.Data.BusinessData;
using DBService.Common;
using WELRITO.DataBaseService;
using BlockType = DBService.Common.EnumsDefine.BlockType;

namespace WELRITO.Data.ProductDataService
{
    /// <summary>
    /// The product file model in data layer.
    /// Surport Data Access:
    ///     1)  basic ;
    ///     2)  1-Dimension;
    ///     3)  2-Diemnsion .
    /// </summary>
    public class ProductFile : DisposeBase
    {
        #region private
        // The internal model from the dbservice.
        private DBFile _dbFile;
        /// <summary>
        /// Block ids captured at construction; IsBlockIn checks against this list.
        /// </summary>
        private List<int> blockIds;
        /// <summary>
        /// Shared by all instances and used for CreateFileParam and the relation-block lookup; the
        /// nested lock taken in CreateBlock2DParam does not block because Monitor locks are
        /// reentrant on the same thread.
        /// </summary>
        private static object _lockObject = new object();
        #endregion

        #region public member
        public List<ParamBase> Params = new List<ParamBase>();
        public List<TableParam> Tables = new List<TableParam>();
        public Table2dParam Table2D = null;
        #endregion

        /// <summary>
        /// Releases the DBFile through DisposeDBParam, disposes every param model and then nulls
        /// the fields, so Id returns 0 afterwards.
        /// </summary>
        protected override void DisposeManagedResource()
        {
            blockIds = null;
            if (_dbFile != null)
            {
                DisposeDBParam.DBFileDispose(_dbFile);
            }
            _dbFile = null;
            if (Params != null && Params.Count > 0)
            {
                Params.ForEach(x => x.Dispose());
            }
            Params = null;
            if (Tables != null && Tables.Count > 0)
            {
                Tables.ForEach(x => x.Dispose());
            }
            Tables = null;
            if (Table2D != null)
            {
                Table2D.Dispose();
            }
            Table2D = null;

            Console.WriteLine("ProductFile DisposeManagedResource");
        }

        #region Other Propeties
        /// <summary>
        /// Get the file id from db.
        /// </summary>
        public int ReferenceId { get; set; }

        public int Id
        {
            get
            {
                // Falls back to 0 once the DBFile has been released.
                if (_dbFile != null)
                {
                    // Get the file id.
                    return _dbFile.Id;
                }

                return 0;
            }
        }

        /// <summary>
        /// Checks in a fixed order, so a file that has basic params is reported as BasicFile even
        /// if it also has tables; returns None when nothing was built.
        /// </summary>
        public ProductFileType GetFileType()
        {
            if (this.Params.Count() > 0)
            {
                return ProductFileType.BasicFile;
            }
            else if (this.Tables.Count() > 0)
            {
                return ProductFileType.Table1DFile;
            }
            else if (this.Table2D != null)
            {
                return ProductFileType.Table2DFile;
            }
            return ProductFileType.None;
        }
        #endregion

        #region Called in WELRITO 10
        /// <summary>
        /// Constructure by file id.
        /// </summary>
        /// <param name="id">The file identifier.</param>
        public ProductFile(int id)
        {
            // Find file from database.
            DBFile dbFile = DataBaseAdapter.Instance.FindFile(id);
            // A missing file raises a plain Exception, so no instance is built without a DBFile.
            if (dbFile == null)
            {
                throw new Exception();
            }

            _dbFile = dbFile;
            blockIds = (from a in _dbFile.Blocks select a.Id).ToList();
            CreateFileParam();
        }
        #endregion

        #region For Query Operate in View
        /// <summary>
        /// Constructure file model by the dbservice model.
        /// Surport Data Access:
        ///     1)  basic ;
        ///     2)  1-Dimension;
        ///     3)  2-Diemnsion .
        /// </summary>
        /// <param name="file"></param>
        public ProductFile(DBFile file)
        {
            if (file == null)
            {
                throw new Exception();
            }

            _dbFile = file;
            blockIds = (from a in _dbFile.Blocks select a.Id).ToList();
            CreateFileParam();
        }

        /// <summary>
        /// Returns a new list, so changes to it leave the file's blocks untouched.
        /// </summary>
        public List<DBBlock> GetBlocks()
        {
            return _dbFile.Blocks.ToList();
        }

        /// <summary>
        /// Nothing is cleared first, so a further call appends more entries to Params and Tables
        /// and replaces Table2D.
        /// </summary>
        public void CreateFileParam()
        {
            if (_dbFile.Blocks == null || _dbFile.Blocks.Count == 0)
            {
                return;
            }

            lock (_lockObject)
            {
                foreach (var tempDBBlock in _dbFile.Blocks)
                {
                    CreateBlockParam(tempDBBlock);
                }
            }
        }
        #endregion

        #region Private
        /// <summary>
        /// Blocks without params are skipped. Both one-dimensional types build a table, and each
        /// two-dimensional block overwrites Table2D so the last one wins; other types are ignored.
        /// </summary>
        protected void CreateBlockParam(DBBlock block)
        {
            if (block == null || block.Params.Count == 0)
            {
                return;
            }

            switch ((BlockType)block.BlockType)
            {
                // Basic.
                case BlockType.BASIC:
                    {
                        CreateBasicBlockParams(block);
                    }
                    break;
                case BlockType.ONE_DIMEN:
                case BlockType.ONE_DIMEN_SUB_RANGE:
                    {
                        Create1DBlockTableParams(block);
                    }
                    break;
                case BlockType.TWO_DIMEN:
                    {
                        Table2D = CreateBlock2DParam(block);
                    }
                    break;
                default:
                    break;
            }
        }

        protected ParamBase CreateBasicParam(DBParam dbParam)
        {
            if (dbParam == null)
            {
                return null;
            }
            ParamBase basicParam = new ParamBase(dbParam);

            return basicParam;
        }

        /// <summary>
        /// param block refer to WELRITO 9.
        /// </summary>
        /// <param name="block"></param>
        protected void CreateBasicBlockParams(DBBlock block)
        {
            // Any exception is swallowed, and params added before it stay in Params.
            try
            {
                if (block.BlockType != (short)BlockType.BASIC)
                {
                    return;
                }
                if (block.Params.Count <= 0)
                {
                    return;
                }

                // Create basic params.
                ParamBase basicParam = null;
                foreach (var tempDBParam in block.Params)
                {
                    basicParam = CreateBasicParam(tempDBParam);
                    Params.Add(basicParam);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// block refer to WELRITO 9.
        /// Internal use only.
        /// Primary 1-Dimension block type from the input dbblock.
        /// </summary>
        /// <param name="block">The block, db service model.</param>
        /// <returns></returns>
        protected TableParam CreateBlock1DParam(DBBlock block)
        {
            // Check whether input db block is a 1-Diemension block.
            if (!BlockTypeBase.IsBlockOneDimen(block.BlockType))
            {
                return null;
            }

            // blocks is null or empty.
            if (!block.Params.Any())
            {
                return null;
            }

            // AddPage passes its arguments in the same order, so XLength becomes the maximum row
            // count, DefaultDataCount the default rows and DefaultDataCountCps the minimum rows,
            // with row updates allowed.
            var tableParam = new TableParam(block.Id, block.XLength, block.DefaultDataCount, block.DefaultDataCountCps, true);

            ParamBase basicParam;
            foreach (var tempParam in block.Params)
            {
                basicParam = CreateBasicParam(tempParam);
                // Internal error.
                if (basicParam == null)
                {
                    // An empty ParamBase keeps the template at one entry per db param, in the same
                    // order.
                    tableParam.DataTemplate.AddParam(new ParamBase());
                    continue;
                }

                tableParam.DataTemplate.AddParam(basicParam);
            }

            return tableParam;
        }

        protected void Create1DBlockTableParams(DBBlock block)
        {
            // Check whether input db block is a 1-Diemension block.
            if (!BlockTypeBase.IsBlockOneDimen(block.BlockType))
            {
                return;
            }
            // Create 1-Dimension block param.
            TableParam tempTableParam = CreateBlock1DParam(block);
            if (tempTableParam == null)
            {
                return;
            }

            Tables.Add(tempTableParam);
        }

        /// <summary>
        /// block refer to WELRITO 9.
        /// </summary>
        protected Table2dParam CreateBlock2DParam(DBBlock block)
        {
            if (block.BlockType != (short)BlockType.TWO_DIMEN)
            {
                return null;
            }
            if (!block.Params.Any())
            {
                return null;
            }

            // The page default comes from the block unless a relation block exists, in which case
            // its value wins; block 2 and relation block 4 give 4, while the minimum row count
            // stays 2.
            int defaultPageCount = block.DefaultDataCountCps;
            DBBlock AttachBlock = null;

            lock (_lockObject)
            {
                AttachBlock = DataBaseAdapter.Instance.FindRelationBlock(block.Id);
            }

            if (AttachBlock != null)
            {
                defaultPageCount = AttachBlock.DefaultDataCountCps;
            }
            // XLength is passed as the page limit and YLength as the maximum row count.
            Table2dParam tableParam = new Table2dParam(block.Id, block.XLength, block.YLength, block.DefaultDataCount, block.DefaultDataCountCps, defaultPageCount);

            ParamBase basicParam;
            foreach (var tempParam in block.Params)
            {
                basicParam = CreateBasicParam(tempParam);
                // Internal error.
                if (basicParam == null)
                {
                    tableParam.DataTemplate.AddParam(new ParamBase());
                    continue;
                }

                tableParam.DataTemplate.AddParam(basicParam);
            }

            return tableParam;
        }
        #endregion


        public bool IsBlockIn(int blockid)
        {
            if (blockIds == null || blockIds.Count <= 0)
            {
                return false;
            }
            bool bIsExist = blockIds.Any(x => x == blockid);
            return bIsExist;
        }

        /// <summary>
        /// Tries a TableParam in Tables by UniqueId, then Table2D by UniqueId, then Params by Id,
        /// and replaces the first match at its position. A TableParam with no UniqueId match still
        /// falls through to the Id search in Params, and false is returned when nothing matches.
        /// </summary>
        public bool ApplyNewParams(ParamBase p)
        {
            TableParam tb = p as TableParam;
            if (tb != null && Tables != null && Tables.Count > 0)
            {
                int index = Tables.FindIndex(a => a.UniqueId == tb.UniqueId);
                if (index != -1)
                {
                    Tables.RemoveAt(index);
                    Tables.Insert(index, tb);
                    return true;
                }
            }

            Table2dParam table2d = p as Table2dParam;
            if (table2d != null && Table2D != null)
            {
                if (Table2D.UniqueId == table2d.UniqueId)
                {
                    Table2D = table2d;
                    return true;
                }
            }

            if (this.Params != null && this.Params.Count > 0)
            {
                int index = this.Params.FindIndex(a => a.Id == p.Id);
                if (index != -1)
                {
                    this.Params.RemoveAt(index);
                    this.Params.Insert(index, p);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Searches only the basic Params, not tables or pages; returns null when no param has that
        /// id.
        /// </summary>
        public ParamBase FindParamById(int paramId)
        {
            ParamBase result = null;
            if (this.Params == null)
            {
                return result;
            }
            var tmp = this.Params.FirstOrDefault(x => x.Id == paramId);
            if (tmp != null)
            {
                result = tmp;
            }
            return result;
        }

        /// <summary>
        /// Reloads this file by its own id rather than the source's, building every block from the
        /// database. It then replaces only the part that matches the source's type with deep clones
        /// made with isRefresh true. A source of type None returns the freshly loaded file
        /// unchanged, and a null source gives null.
        /// </summary>
        public ProductFile CopyAPParam(ProductFile source)
        {
            if (source == null)
            {
                return null;
            }
            DBFile dbFile = DataBaseAdapter.Instance.FindFile(_dbFile.Id);
            ProductFile pf = new ProductFile(dbFile);
            ProductFileType type = source.GetFileType();
            if (type == ProductFileType.BasicFile)
            {
                pf.Params.Clear();
                foreach (var item in source.Params)
                {
                    pf.Params.Add(item.DeepClone(true));
                }
            }
            else if (type == ProductFileType.Table1DFile)
            {
                pf.Tables.Clear();
                foreach (var item in source.Tables)
                {
                    pf.Tables.Add(item.DeepClone(true));
                }
            }
            else if (type == ProductFileType.Table2DFile)
            {
                pf.Table2D = source.Table2D.DeepClone(true);
            }
            return pf;
        }
    }
}
