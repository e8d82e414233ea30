/*
 * Memory-side parameter sources for the link context: an abstract base plus three concrete sources
 * backed by a ParamStore, one BlockData, or a list of BlockData. Subclasses only supply the flat
 * lists of basic params, tables and 2D tables and the way new params are applied; the base builds
 * listener attach and detach, table location and affected-param lookup on top of those lists. All
 * matching between a caller's params and this source's params is by UniqueId, not by reference.
 * One listener reference is created per attach call and assigned to every param reached in that
 * call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.Data.Helpers;
using WELRITO.NRMInterface;
using WELRITO.Data.Params;

namespace WELRITO.NRMService
{
    public abstract class BaseMemorySource : ILinkMemoryDataSource
    {
        public abstract string ModelNumber { get; }
        public abstract void ApplyNewParams(ICollection<ParamBase> @params);
        public abstract List<ParamBase> GetAllBasicParams();
        public abstract List<Table2dParam> GetAllTable2DParams();
        public abstract List<TableParam> GetAllTableParams();
        /// <summary>
        /// Filtering of the full basic list is left to ParamBaseHelper.GetUsableParamList.
        /// </summary>
        public virtual List<ParamBase> GetUseableBasics()
        {
            List<ParamBase> bases = GetAllBasicParams();
            return ParamBaseHelper.GetUsableParamList(bases);
        }
        
        public virtual List<TableParam> GetUseableTableParams()
        {
            List<TableParam> tables = GetAllTableParams();

            return TableParam.GetUseableTableParams(tables);
        }
        /// <summary>
        /// Covers basic params, plain tables and 2D tables with one shared DelegateReference; each
        /// group is fetched fresh from the subclass getters.
        /// </summary>
        public virtual void AttachAllParamChanedListener(Action<ParamValueChangedEventArgs> listener)
        {
            DelegateReference deleagteRef = new DelegateReference(listener, true);
            List<ParamBase> bases = GetAllBasicParams();
            InternalAttachParamListener(bases, deleagteRef);
            List<TableParam> tables = GetAllTableParams();
            InternalAttachParamListener(tables.Cast<ParamBase>().ToList(), deleagteRef);
            List<Table2dParam> table2d = GetAllTable2DParams();
            InternalAttachParamListener(table2d.Cast<ParamBase>().ToList(), deleagteRef);
        }

        public virtual void AttachParamChanedListener(IList<ParamBase> @params, Action<ParamValueChangedEventArgs> listener)
        {
            DelegateReference deleagteRef = new DelegateReference(listener, true);
            InternalAttachParamListener(@params, deleagteRef);
        }
        /// <summary>
        /// Mirrors AttachAllParamChanedListener over the same three groups, clearing the listener
        /// rather than removing a particular delegate.
        /// </summary>
        public virtual void DetachBasicParamChanedListener()
        {
            List<ParamBase> bases = GetAllBasicParams();
            InternalDetachParamListener(bases.ToList());
            List<TableParam> tables = GetAllTableParams();
            InternalDetachParamListener(tables.Cast<ParamBase>().ToList());
            List<Table2dParam> table2d = GetAllTable2DParams();
            InternalDetachParamListener(table2d.Cast<ParamBase>().ToList());
        }
        /// <summary>
        /// Searches the inner tables of every 2D table first, then the plain tables, and returns
        /// the first table holding any of the given params by UniqueId. A hit in a row sets both
        /// predicates, which match that table and row by UniqueId; a hit only in the table's
        /// AttachedData sets tableLocation and leaves rowLocation null. Example: basicParams has id
        /// 7, table A's row R contains id 7, so A is returned with predicates for A and R. Null or
        /// empty input, or no table at all, returns null with both outs null.
        /// </summary>
        public virtual TableParam LocatingBasicParamsFromTable(ICollection<ParamBase> basicParams, out Predicate<TableParam> tableLocation, out Predicate<RowItemParam> rowLocation)
        {
            tableLocation = null;
            rowLocation = null;
            if (basicParams == null || basicParams.Count == 0)
            {
                return null;
            }
            List<TableParam> tables = GetAllTableParams();
            List<Table2dParam> table2D = GetAllTable2DParams();
            // Inner tables of 2D tables come before the plain tables, so they win when a param
            // sits in both.
            List<TableParam> uniteTableList = table2D.SelectMany(a => a.TableParams).Concat(tables).ToList();
            if (uniteTableList == null || uniteTableList.Count == 0)
            {
                return null;
            }
            List<uint> paramUniqueIds = basicParams.Select(a => a.UniqueId).ToList();
            foreach (var t in uniteTableList)
            {
                Predicate<TableParam> tablePredicate = null;
                Predicate<RowItemParam> rowPredicate = null;
                // Rows are checked before AttachedData, so a table matched through a row always
                // also yields a row predicate.
                foreach (RowItemParam r in t.RowParams)
                {
                    List<ParamBase> rowParams = r.GetParamList();
                    if (rowParams.Any(a => paramUniqueIds.Contains(a.UniqueId)))
                    {
                        if (tablePredicate == null)
                        {
                            tablePredicate = tb => tb.UniqueId == t.UniqueId;
                        }
                        tableLocation = tablePredicate;

                        if (rowPredicate == null)
                        {
                            rowPredicate = rw => rw.UniqueId == r.UniqueId;
                        }
                        rowLocation = rowPredicate;
                        return t;
                    }
                }
                List<ParamBase> attachedParams = t.AttachedData;
                if (attachedParams.Any(a => paramUniqueIds.Contains(a.UniqueId)))
                {
                    if (tablePredicate == null)
                    {
                        tablePredicate = tb => tb.UniqueId == t.UniqueId;
                    }
                    tableLocation = tablePredicate;
                    return t;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the containers of this source that hold any changed param: 2D tables first, then
        /// plain tables, then matching basic params, each added at most once per loop. Example: ids
        /// {5}; if a 2D table's inner table and the basic list both hold id 5, the result is [that
        /// 2D table, that basic param]. A plain table is added too if it also holds id 5. Null or
        /// empty input yields an empty list, never null.
        /// </summary>
        public virtual List<ParamBase> GetAffectedParams(ICollection<ParamBase> affectedBasicParams)
        {
            if (affectedBasicParams == null || affectedBasicParams.Count == 0)
            {
                return new List<ParamBase>();
            }

            List<uint> affectedUniqueIds = affectedBasicParams.Select(a => a.UniqueId).ToList();

            List<ParamBase> baseparams = GetAllBasicParams();
            List<TableParam> tableParams = GetAllTableParams();
            List<Table2dParam> table2dParams = GetAllTable2DParams();

            var affectedParams = new List<ParamBase>();

            foreach (Table2dParam table2D in table2dParams)
            {
                // The object cast makes the null test a reference comparison, bypassing any
                // equality operator ParamBase types may define.
                if ((object)table2D != null && table2D.TableParams != null && table2D.TableParams.Count > 0)
                {
                    IEnumerable<ParamBase> tableparams = table2D.TableParams
                        .SelectMany(a=>a.GetAllBasicParams());
                    bool find = tableparams.Any(a => affectedUniqueIds.Contains(a.UniqueId));
                    if (find)
                    {
                        affectedParams.Add(table2D);
                    }
                }
            }

            foreach (TableParam table in tableParams)
            {
                if ((object)table != null)
                {
                    List<ParamBase> tableparams = table.GetAllBasicParams();
                    if (tableparams.Any(a => affectedUniqueIds.Contains(a.UniqueId)))
                    {
                        affectedParams.Add(table);
                    }
                }
            }

            foreach (var param in baseparams)
            {
                if (affectedUniqueIds.Contains(param.UniqueId))
                {
                    affectedParams.Add(param);
                }
            }


            return affectedParams;
        }

        /// <summary>
        /// ClassifyParams splits the mixed list into basics, tables and 2D tables; a group that
        /// comes back null or empty is skipped.
        /// </summary>
        protected void InternalAttachParamListener(IList<ParamBase> @params, DelegateReference deleagteRef)
        {
            List<TableParam> tables;
            List<Table2dParam> table2ds;
            List<ParamBase> basics;
            ParamBaseHelper.ClassifyParams(@params, out basics, out tables, out table2ds);
            if (basics != null && basics.Count > 0)
            {
                foreach (ParamBase p in basics)
                {
                    p.ParamValueChangedListener = deleagteRef;
                }
            }
            if (tables != null && tables.Count > 0)
            {
                InternalAttachTableListener(tables, deleagteRef);
            }
            if (table2ds != null && table2ds.Count > 0)
            {
                // Each 2D table also gets an AddPageListener that attaches the same reference to
                // whatever table list it is later called with, so tables added to it receive the
                // listener too.
                Action<IList<TableParam>> action = obj =>
                {
                    InternalAttachTableListener(obj, deleagteRef);
                };
                foreach (Table2dParam table2d in table2ds)
                {
                    InternalAttachTableListener(table2d.TableParams, deleagteRef);
                    table2d.AddPageListener = new DelegateReference(action, true);
                }

            }
        }

        /// <summary>
        /// Clears ParamValueChangedListener on the same set of params that
        /// InternalAttachParamListener reaches, and clears AddPageListener on 2D tables.
        /// </summary>
        protected void InternalDetachParamListener(IList<ParamBase> @params)
        {
            List<TableParam> tables;
            List<Table2dParam> table2ds;
            List<ParamBase> basics;
            ParamBaseHelper.ClassifyParams(@params, out basics, out tables, out table2ds);

            if (basics != null && basics.Count > 0)
            {
                foreach (ParamBase param in basics)
                {
                    param.ParamValueChangedListener = null;
                }
            }

            if (tables != null && tables.Count > 0)
            {
                InternalDetachTableListener(tables);
            }
            if (table2ds != null && table2ds.Count > 0)
            {
                foreach (Table2dParam table2d in table2ds)
                {
                    InternalDetachTableListener(table2d.TableParams);
                    table2d.AddPageListener = null;
                }

            }
        }

        /// <summary>
        /// Within each table, the listener goes on AttachedData, on every param of every row and on
        /// the DataTemplate params.
        /// </summary>
        private void InternalAttachTableListener(IList<TableParam> tables, DelegateReference deleagteRef)
        {
            foreach (var t in tables)
            {
                foreach (ParamBase attachd in t.AttachedData)
                {
                    attachd.ParamValueChangedListener = deleagteRef;
                }

                foreach (var rowParam in t.RowParams.SelectMany(r => r.GetParamList()))
                {
                    rowParam.ParamValueChangedListener = deleagteRef;
                }

                foreach (ParamBase dataParam in t.DataTemplate.GetParamList())
                {
                    dataParam.ParamValueChangedListener = deleagteRef;
                }


            }
        }
        private void InternalDetachTableListener(IList<TableParam> tables)
        {
            foreach (var t in tables)
            {
                foreach (ParamBase attachd in t.AttachedData)
                {
                    attachd.ParamValueChangedListener = null;
                }

                foreach (var rowParam in t.RowParams.SelectMany(r => r.GetParamList()))
                {
                    rowParam.ParamValueChangedListener = null;
                }

                foreach (ParamBase dataParam in t.DataTemplate.GetParamList())
                {
                    dataParam.ParamValueChangedListener = null;
                }


            }
        }
    }
     
   /// <summary>
   /// Backed by a ParamStore: only ModelNumber and ApplyNewParams work. The three list getters
   /// throw NotSupportedException, so every base method built on them throws as well, including
   /// attach, detach, location and affected-param lookup.
   /// </summary>
   public class ParamStoreMemoryDataSource:BaseMemorySource
   {
       private string _modelNumber;

       public ParamStore DataSource { get; private set; }

       public ParamStoreMemoryDataSource(ParamStore dataSource)
       {
           if (dataSource==null)
           {
               throw new ArgumentNullException("dataSource");
           }
           DataSource = dataSource;
           // The model number is read once here; later changes to the store's ModelNumber are not
           // seen.
           _modelNumber = dataSource.ModelNumber;
       }

       public override string ModelNumber
       {
           get { return _modelNumber; }
       }

       /// <summary>
       /// Each param is passed to the store one at a time; null or empty input does nothing.
       /// </summary>
       public override void ApplyNewParams(ICollection<ParamBase> @params)
       {
           if (@params==null||@params.Count==0)
           {
               return;
           }
           foreach (var p in @params)
           {
               DataSource.ApplyNewParams(p);
           }
           
       }

       public override List<ParamBase> GetAllBasicParams()
       {
           throw new NotSupportedException();
       }

       public override List<Table2dParam> GetAllTable2DParams()
       {
           throw new NotSupportedException();
       }

       public override List<TableParam> GetAllTableParams()
       {
           throw new NotSupportedException();
       }
   }

   /// <summary>
   /// Backed by a list of BlockData; each getter flattens the blocks in list order into a new list
   /// on every call.
   /// </summary>
   public class BlockDataCollectionMemorySource:BaseMemorySource
   {
       private string _modelNumber;

       public IList<BlockData> DataSource { get; private set; }

       public BlockDataCollectionMemorySource(IList<BlockData> dataSource,string modelNumber)
       {
           if (dataSource == null)
           {
               throw new ArgumentNullException("dataSource");
           }
           DataSource = dataSource;
           _modelNumber = modelNumber;
       }

       public override string ModelNumber
       {
           get { return _modelNumber; }
       }

       public override List<ParamBase> GetAllBasicParams()
       {
           return DataSource.SelectMany(b => b.GetAllBasicParams()).ToList();
       }

       public override List<TableParam> GetAllTableParams()
       {
           return DataSource.SelectMany(b => b.GetAllTableParams()).ToList();
       }

       /// <summary>
       /// Each param is offered to the blocks in order and goes no further once a block's
       /// ApplyNewParams returns true, so it is applied to at most one block. If no block accepts
       /// it, it is dropped without error.
       /// </summary>
       public override void ApplyNewParams(ICollection<ParamBase> @params)
       {
           if (@params == null || @params.Count == 0)
           {
               return;
           }
           foreach (ParamBase param in @params)
           {
               foreach (BlockData b in DataSource)
               {
                   if (b.ApplyNewParams(param))
                   {
                       break;
                   }
               }
           }
       }

       public override List<Table2dParam> GetAllTable2DParams()
       {
           return DataSource.SelectMany(b => b.GetAllTable2DParams()).ToList();
       }
   }

   /// <summary>
   /// Backed by a single BlockData; the getters and ApplyNewParams delegate to it directly.
   /// </summary>
   public class BlockDataMemorySource : BaseMemorySource
   {
       private string _modelNumber;

       public BlockData DataSource { get; private set; }

       public BlockDataMemorySource(BlockData dataSource,string modelNumber)
       {
           if (dataSource == null)
           {
               throw new ArgumentNullException("dataSource");
           }
           DataSource = dataSource;
           _modelNumber = modelNumber;
       }

       public override string ModelNumber
       {
           get { return _modelNumber; }
       }

       public override List<ParamBase> GetAllBasicParams()
       {
           return DataSource.GetAllBasicParams();
       }

       public override List<TableParam> GetAllTableParams()
       {
           return DataSource.GetAllTableParams();
       }

       public override void ApplyNewParams(ICollection<ParamBase> @params)
       {
           if (@params == null || @params.Count == 0)
           {
               return;
           }
           // Unlike the collection source, the result of BlockData.ApplyNewParams is ignored and
           // every param is passed on.
           foreach (ParamBase param in @params)
           {
               DataSource.ApplyNewParams(param);
           }
       }

       public override List<Table2dParam> GetAllTable2DParams()
       {
           return DataSource.GetAllTable2DParams();
       }
   }
   
}
