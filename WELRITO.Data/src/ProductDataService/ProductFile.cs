/*
 * Builds an in-memory parameter model for one database file: each block of the DBFile becomes
 * basic ParamBase entries, a one-dimensional TableParam or the single Table2dParam, chosen by
 * block type. Both constructors store the file, snapshot its block ids and build the model at
 * once, so the public Params, Tables and Table2D are filled after construction. ApplyNewParams
 * swaps edited objects back into the model by identity, and CopyAPParam makes a fresh model of the
 * same database file carrying deep clones of another file's values. Disposal releases the DBFile
 * and every held parameter object and nulls the lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using static DBService.Common.EnumsDefine;
using DBService.DBData;
using WELRITO.Data.BusinessData;
using WELRITO.DataBaseService;

namespace WELRITO.Data.ProductDataService
{
    /// <summary>
    /// 产品文件实例  包含完整的Protubuf和Table的数据模型，可通过Id反向缓存查询数据
    /// </summary>
    public class ProductFile : DisposeBase
    {
        /// <summary>
        /// Static, so one lock serializes model building across all instances. The relation-block
        /// lookup in CreateBlock2DParam takes it again, which works inside CreateFileParam because
        /// Monitor locks are reentrant on the same thread.
        /// </summary>
        private static object _lockObject = new object();
        private DBFile _dbFile;
        public List<ParamBase> Params = new List<ParamBase>();
        public List<TableParam> Tables = new List<TableParam>();
        public Table2dParam Table2D;
        /// <summary>
        /// Snapshot of block ids taken at construction and consulted by IsBlockIn.
        /// </summary>
        private List<int> blockIds;

        /// <summary>
        /// Afterwards the lists are null, so members that read Params or Tables without a null
        /// check, such as GetFileType, must not be called on a disposed file.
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
                Params.ForEach(x=>x.Dispose());
            }
            Params = null;
            
            if (Tables != null && Tables.Count > 0)
            {
                Tables.ForEach(x=>x.Dispose());
            }
            Tables = null;
            
            if (Table2D != null)
            {
                Table2D.Dispose();
            }
            Table2D = null;

            Console.WriteLine("ProductFile DisposeManagedResource");
        }

        #region 属性
        public int ReferenceId { get; set; }

        /// <summary>
        /// Reads 0 once the DBFile has been released by disposal.
        /// </summary>
        public int Id
        {
            get
            {
                if (_dbFile != null)
                {
                    return _dbFile.Id;
                }
                return 0;
            }
        }
        #endregion

        #region 构造函数

        public ProductFile(int id)
        {
            // A missing file raises a plain Exception, so no ProductFile is created without
            // backing data.
            var dbFile = DataBaseAdapter.Instance.FindFile(id);
            if (dbFile == null)
            {
                throw new Exception();
            }
            _dbFile = dbFile;
            blockIds = _dbFile.Blocks.Select(a => a.Id).ToList();

            CreateFileParam();
        }

        public ProductFile(DBFile file)
        {
            if (file == null)
            {
                throw new Exception();
            }
            _dbFile = file;
            blockIds = _dbFile.Blocks.Select(a => a.Id).ToList();
            CreateFileParam();
        }

        #endregion

        public List<DBBlock> GetBlocks()
        {
            // ToList gives the caller a new list, so adding or removing items there leaves the
            // file's Blocks untouched.
            return _dbFile.Blocks.ToList();
        }

        /// <summary>
        /// 获取文件类型：基础模块or表格模块
        /// </summary>
        /// <returns></returns>
        public ProductFileType GetFileType()
        {
            // Checked in priority order: a file holding both basic params and tables reports
            // BasicFile, and Table2D is considered only when the other two are empty.
            if (Params.Count() > 0)
                return ProductFileType.BasicFile;
            if (Tables.Count() > 0)
                return ProductFileType.Table1DFile;
            if (Table2D != null)
                return ProductFileType.Table2DFile;
            return ProductFileType.None;
        }

        /// <summary>
        /// 创建仿APP内存模型
        /// </summary>
        public void CreateFileParam()
        {
            // Each call appends to Params and Tables, and the constructors already call it once,
            // so calling it again on the same instance adds duplicate entries.
            if (_dbFile.Blocks == null || _dbFile.Blocks.Count == 0)
                return;
            lock (_lockObject)
            {
                foreach (var block in _dbFile.Blocks)
                {
                    CreateBlockParam(block);
                }
            }
        }

        protected void CreateBlockParam(DBBlock block)
        {
            if (block == null || block.Params.Count == 0)
                return;
            // Block types not listed here are ignored. Each two-dimensional block overwrites
            // Table2D, so the last one in block order is kept.
            switch ((BlockType)block.BlockType)
            {
                case BlockType.TYPE_BASIC:
                    CreateBasicBlockParams(block);
                    break;
                case BlockType.TYPE_ONE_DIMEN_TABLE:
                case BlockType.TYPE_FLAG_ONEDIMENTABLE:
                    Create1DBlockTableParams(block);
                    break;
                case BlockType.TYPE_TWO_DIMEN_TABLE:
                    Table2D = CreateBlock2DParam(block);
                    break;
            }
        }

        /// <summary> 创建基础参数（setId相等） </summary>
        protected ParamBase CreateBasicParam(DBParam dbParam)
        {
            if (dbParam == null) return null;
            return new ParamBase(dbParam);
        }

        protected void CreateBasicBlockParams(DBBlock block)
        {
            // Any exception ends the loop silently, leaving in Params the entries added before it.
            try
            {
                if (block.BlockType != (int) BlockType.TYPE_BASIC)
                    return;
                if (block.Params.Count <= 0)
                    return;
                ParamBase p = null;
                foreach (var param in block.Params)
                {
                    p = CreateBasicParam(param);
                    // Tags each param with its owning block id.
                    p.BlockID = block.Id;

                    Params.Add(p);
                }
            }
            catch (Exception)
            {
            }
        }

        protected TableParam CreateBlock1DParam(DBBlock block)
        {
            if (!BlockTypeBase.IsBlockOneDimen(block.BlockType))
                return null;
            if (!block.Params.Any())
                return null;
            // Builds one table per block, sized from the block's XLength and default data counts.
            var tb = new TableParam(block.Id, block.XLength, block.DefaultDataCount,block.DefaultDataCountCps, true, true);
            foreach (var param in block.Params)
            {
                var p = CreateBasicParam(param);
                // A placeholder ParamBase keeps one template entry per block param, so positions
                // in the template follow the order of block.Params.
                if (p == null)
                {
                    tb.DataTemplate.AddParam(new ParamBase());
                }
                else
                {
                    tb.DataTemplate.AddParam(p);
                }
            }

            return tb;
        }

        protected void Create1DBlockTableParams(DBBlock block)
        {
            if (!BlockTypeBase.IsBlockOneDimen(block.BlockType)) return;

            var tb = CreateBlock1DParam(block);
            if (tb == null) return;
            Tables.Add(tb);
        }

        protected Table2dParam CreateBlock2DParam(DBBlock block)
        {
            
            if (block.BlockType != (int) BlockType.TYPE_TWO_DIMEN_TABLE) return null;

            if (!block.Params.Any()) return null;

            // The last constructor argument comes from the related block's DefaultDataCountCps
            // when the database reports one, otherwise from this block's own value; e.g. an own
            // value of 4 and a related value of 8 give 8.
            int defaultCpsCount = block.DefaultDataCountCps;
            DBBlock relationBlock = null;
            lock (_lockObject)
            {
                relationBlock = DataBaseAdapter.Instance.FindRelationBlock(block.Id);
            }
            if(relationBlock != null)
                defaultCpsCount = relationBlock.DefaultDataCountCps;

            var tb = new Table2dParam(block.Id, block.XLength, block.YLength, block.DefaultDataCount,
                block.DefaultDataCountCps,defaultCpsCount);
            foreach (var param in block.Params)
            {
                
                var p = CreateBasicParam(param);
                if (p == null)
                {
                    tb.DataTemplate.AddParam(new ParamBase());
                }
                else
                {
                    tb.DataTemplate.AddParam(p);
                }
            }
            return tb;
        }

        public bool IsBlockIn(int blockid)
        {
            if (blockIds == null || blockIds.Count <= 0)
                return false;
            return (blockIds.Any(x => x == blockid));
        }

        #region 更新内存模型
        public bool ApplyNewParams(ParamBase p)
        {
            // Tables are matched by UniqueId and replaced at the same index, so order is kept. A
            // TableParam without a matching table falls through to the later checks.
            var tb = p as TableParam;
            if (tb != null && Tables != null && Tables.Count > 0)
            {
                var index = Tables.FindIndex(a => a.UniqueId == tb.UniqueId);
                if (index != -1)
                {
                    Tables.RemoveAt(index);
                    Tables.Insert(index, tb);
                    return true;
                }
            }

            var tb2 = p as Table2dParam;
            // Table2D is replaced only when its UniqueId matches.
            if (tb2 != null && Table2D != null && Table2D.UniqueId == tb2.UniqueId)
            {
                Table2D = tb2;
                return true;
            }

            if (Params != null && Params.Count > 0)
            {
                // Basic params are matched by Id rather than UniqueId; false means nothing in the
                // model was replaced.
                var index = Params.FindIndex(a => a.Id == p.Id);
                if (index != -1)
                {
                    Params.RemoveAt(index);
                    Params.Insert(index, p);
                    return true;
                }
            }

            return false;
        }
        #endregion

        #region 根据参数Id找到参数
        public ParamBase FindParamById(int paramId)
        {
            ParamBase param = null;
            if (Params == null)
            {
                return param;
            }
            // Returns the first param with the given Id, or null when none matches or the file has
            // been disposed.
            var p = Params.FirstOrDefault(x => x.Id== paramId);
            if (p != null)
            {
                param = p;
            }

            return param;
        }
        #endregion

        #region ap-pa
        public ProductFile CopyAPParam(ProductFile source)
        {
            if (source == null)
                return null;

            // The copy reloads this file's DBFile by id and builds a new model from the database.
            // Only the kind reported by source.GetFileType is replaced with deep clones, and the
            // other kinds keep database values. The returned file is a new disposable object owned
            // by the caller.
            ProductFile file = new ProductFile(DataBaseAdapter.Instance.FindFile(_dbFile.Id));
            var ftype = source.GetFileType();
            if (ftype == ProductFileType.BasicFile)
            {
                file.Params.Clear();
                foreach (var param in source.Params)
                {
                    file.Params.Add(param.DeepClone(true));
                }
            }
            else if (ftype == ProductFileType.Table1DFile)
            {
                file.Tables.Clear();
                foreach (var table in source.Tables)
                {
                    file.Tables.Add(table.DeepClone(true));
                }
            }
            else if (ftype == ProductFileType.Table2DFile)
            {
                file.Table2D = source.Table2D.DeepClone(true);
            }

            return file;
        }
        #endregion
    }
}
