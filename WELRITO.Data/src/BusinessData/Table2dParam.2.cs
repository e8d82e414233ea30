/*
 * Models a two-dimensional block as an ordered set of pages in TableParams, each a TableParam
 * built from a shared row template and from attached-data templates. The constructor stores the
 * block's limits and hooks TableParams so that every Add notification passes the added pages to
 * AddPageListener. AddPage is the usual way to grow the set. It checks the page limit, fills the
 * new page's attached data from AttachDataTemplate using DataBaseAdapter and
 * DefaultAttachDataOperation, and then adds the page, which fires the listener. The page and row
 * getters index straight into TableParams, and DisposeManagedResource disposes the templates and
 * pages and nulls the collections.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Collections.ObjectModel;
using WELRITO.Data.Params;
using WELRITO.Data.Helpers;
using DBService.DBData;
using WELRITO.DataBaseService;
using DBService.Common;

namespace WELRITO.Data.BusinessData
{
    public class Table2dParam : ParamBase
    {
        #region Listener
        /// <summary>
        /// Called from TableParams_CollectionChanged with the list of pages just added;
        /// MemberwiseClone in DeepClone copies this reference, so a clone notifies the same
        /// listener.
        /// </summary>
        public DelegateReference AddPageListener;
        #endregion

        #region Member
        private int _minRowCount = 0;
        private int _defaultPageCount = 0;
        /// <summary>
        /// Pages in display order; the constructor and DeepClone each attach
        /// TableParams_CollectionChanged to the collection instance they hold.
        /// </summary>
        public ObservableCollection<TableParam> TableParams = new ObservableCollection<TableParam>();
        /// <summary>
        /// The row template that every page created by AddPage shares by reference; DeepClone
        /// replaces it with a clone.
        /// </summary>
        public RowItemParam DataTemplate = null;
        /// <summary>
        /// Each new page in AddPage gets a clone of every template in this list.
        /// </summary>
        public List<ParamBase> AttachDataTemplate = new List<ParamBase>();
        private int _blockId = 0;
        /// <summary>
        /// Upper page limit checked by AddPage; SetMaxPages changes it without removing any
        /// existing page.
        /// </summary>
        private int _maxPages = 1;
        /// <summary>
        /// Passed by value to each TableParam built in AddPage, so SetMaxRow affects only pages
        /// added after the call.
        /// </summary>
        private int _maxRowCount = 0;
        private int _defaultRowCount = 0;

        #endregion

        /// <summary>
        /// Disposes the row template, each attached template and each page, then nulls the fields,
        /// so page operations depend on collections that no longer exist afterwards.
        /// </summary>
        protected override void DisposeManagedResource()
        {
            base.DisposeManagedResource();
            AddPageListener = null;
            if (DataTemplate != null)
            {
                DataTemplate.Dispose();
            }
            DataTemplate = null;
            if (AttachDataTemplate != null && AttachDataTemplate.Count > 0)
            {
                AttachDataTemplate.ForEach(x => x.Dispose());
            }
            AttachDataTemplate = null;
            if (TableParams != null && TableParams.Count > 0)
            {
                // ToList takes a snapshot because ObservableCollection has no ForEach.
                TableParams.ToList().ForEach(x => x.Dispose());
            }
            TableParams = null;

            Console.WriteLine("Table2dParam DisposeManagedResource");
        }

        /// <summary>
        /// Starts from a shallow copy, so scalar settings, AddPageListener and curUIPage are shared
        /// with the source, then swaps in cloned templates and pages. The cloned page collection
        /// gets its own handler; the shallow copy's collection would otherwise still be the
        /// source's. A fresh UniqueId means the clone does not match the source in UniqueId
        /// comparisons such as ProductFile.ApplyNewParams.
        /// </summary>
        public Table2dParam DeepClone(bool isRefresh = false)
        {
            var sourceT2d = MemberwiseClone() as Table2dParam;
            if (this.DataTemplate != null)
            {
                sourceT2d.DataTemplate = this.DataTemplate.DeepClone(isRefresh);
            }
            if (this.TableParams != null)
            {
                var tbs = from a in this.TableParams
                          select (TableParam)a.DeepClone(isRefresh);
                sourceT2d.TableParams = new ObservableCollection<TableParam>(tbs);
                sourceT2d.TableParams.CollectionChanged += new NotifyCollectionChangedEventHandler(sourceT2d.TableParams_CollectionChanged);
            }
            if (this.AttachDataTemplate != null)
            {
                // After MemberwiseClone this still refers to the source's list, so this line
                // clones the source's templates into a new list.
                sourceT2d.AttachDataTemplate = (from a in sourceT2d.AttachDataTemplate
                                                select (ParamBase)a.DeepClone(isRefresh)).ToList();
            }

            if (this.DataTemplate != null)
            {
                sourceT2d.DataTemplate = (RowItemParam)this.DataTemplate.DeepClone(isRefresh);
            }
            sourceT2d.UniqueId = UniqueIdHelper.NewUniqueId();
            return sourceT2d;
        }

        #region Define Property
        public int DefaultPageCount { get { return _defaultPageCount; } set { _defaultPageCount = value; } }
        public int MinRowCount { get { return _minRowCount; } set { _minRowCount = value; } }

        public int MaxNameLen { get; set; }
        public string NameTemplate { get; set; }
        public bool CanMove { get; set; }
        #endregion

        #region Table Operation Privilidges
        /// <summary>
        /// A different value is pushed to every existing page, and setting the same value does
        /// nothing; AddPage passes the current value to each new page.
        /// </summary>
        public bool CanUpdateRow
        {
            get { return _canUpdateRow; }
            set
            {
                bool isChanged = _canUpdateRow != value;
                _canUpdateRow = value;
                if (isChanged)
                {
                    foreach (var tableParam in TableParams)
                    {
                        tableParam.CanUpdateRow = _canUpdateRow;
                    }
                }
            }
        }
        public bool CanAddPage
        {
            get { return _canAddPage; }
            set { _canAddPage = value; }
        }
        public bool CanDeletePage
        {
            get { return _canDeletePage; }
            set { _canDeletePage = value; }
        }
        private bool _canUpdateRow = true;
        private bool _canAddPage = true;
        private bool _canDeletePage = true;
        #endregion




        /// <summary>
        /// Stores the limits in the order given; ProductFile.CreateBlock2DParam passes the block's
        /// XLength as maxPages and YLength as maxRowCount. DataTemplate starts as an empty row for
        /// the block, and CanMove starts false.
        /// </summary>
        public Table2dParam(int blockId, int maxPages, int maxRowCount, int defaultRowCount, int minRowCount, int defaultPageCount)
        {
            _blockId = blockId;
            _maxRowCount = maxRowCount;
            _maxPages = maxPages;
            _minRowCount = minRowCount;
            _defaultRowCount = defaultRowCount;
            _defaultPageCount = defaultPageCount;
            this.DataTemplate = new RowItemParam(blockId);
            this.CanMove = false;
            TableParams.CollectionChanged += new NotifyCollectionChangedEventHandler(TableParams_CollectionChanged);
        }

        /// <summary>
        /// Reacts only to Add notifications, including the one MovePage produces when it reinserts
        /// a page; Remove and Reset (from DeleteAllPages) are ignored. The listener is skipped when
        /// it or its Target is null, and otherwise is called through DynamicInvoke with a
        /// List&lt;TableParam&gt;.
        /// </summary>
        private void TableParams_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                if (AddPageListener != null && AddPageListener.Target != null)
                {
                    AddPageListener.Target.DynamicInvoke(e.NewItems.OfType<TableParam>().ToList());
                }
            }
        }

        public int MaxPages
        {
            get { return _maxPages; }
        }
        public int BlockID
        {
            get { return _blockId; }
        }

        public DBService.DBData.DbUiPage curUIPage { get; set; }

        public void SetMaxRow(int maxrowcount)
        {
            _maxRowCount = maxrowcount;
        }

        public void SetMaxPages(int maxPages)
        {
            _maxPages = maxPages;
        }

        /// <summary>
        /// Returns null without any change once TableParams.Count has reached _maxPages; with a
        /// limit of 3 and 2 pages a third page is created, and a further call returns null. The
        /// page is filled before TableParams.Add, so the listener sees its attached data and
        /// default rows.
        /// </summary>
        public TableParam AddPage(bool isRead = true)
        {
            TableParam tbParam = null;
            if (_maxPages > TableParams.Count)
            {
                tbParam = new TableParam(_blockId, _maxRowCount, _defaultRowCount, _minRowCount, CanUpdateRow);
                tbParam.Name = "New";
                // The row template is shared with the page, not cloned.
                tbParam.DataTemplate = DataTemplate;
                tbParam.curUIPage = curUIPage;
                tbParam.AttachedData.Clear();

                // If the block has a relation block with a link entry, that link's name parameter
                // is looked up so that it can be left out of the automatic values below.
                DBBlock AttachBlock = DataBaseAdapter.Instance.FindRelationBlock(_blockId);
                DBParam dbParam = null;
                if (AttachBlock != null)
                {
                    var tlink = DataBaseAdapter.Instance.Table2DLinkDatas.FirstOrDefault(x => x.OneDimenBlockId == AttachBlock.Id);
                    if (tlink != null)
                    {
                        dbParam = DataBaseAdapter.Instance.FindDbParam(tlink.OneDimennameparamid);
                    }
                }
                foreach (var item in AttachDataTemplate)
                {
                    var tempDataBT = item.DeepClone(false);
                    tbParam.AttachedData.Add(tempDataBT);
                    // Duplication or identity attachments other than the linked name parameter
                    // take a value from DefaultAttachDataOperation, which receives the page count
                    // before this page is added; a null result keeps the cloned template value.
                    if (dbParam == null || tempDataBT.Id != dbParam.Id)
                    {
                        if (item.IsDuplication || item.IsIdentity)
                        {
                            var value = DefaultAttachDataOperation.availableValue(this, tempDataBT, TableParams.Count);
                            if (value != null)
                            {
                                tempDataBT.Value = value;
                            }
                        }
                    }
                }

                // Default rows are added only when not reading and the page has a positive
                // DefaultRowCount.
                if (isRead == false && tbParam.DefaultRowCount > 0)
                {
                    tbParam.AddDefaultRows(1);
                }

                TableParams.Add(tbParam);
            }
            return tbParam;
        }

        /// <summary>
        /// Moves a page to the given index.
        /// </summary>
        /// <param name="item"></param>
        /// <param name="moveToIndex"></param>
        public void MovePage(TableParam item, int moveToIndex)
        {
            if (item == null)
            {
                return;
            }
            if (TableParams == null || !TableParams.Contains(item))
            {
                return;
            }
            if (moveToIndex < 0 || moveToIndex >= TableParams.Count)
            {
                return;
            }
            // The index is checked against the count before removal, so the last index is valid.
            // With 3 pages, moving to 2 removes the item and inserts it at position 2 of the
            // remaining 2, which is the end. Remove and Insert raise two notifications, and the
            // Add one reaches AddPageListener.
            TableParams.Remove(item);
            TableParams.Insert(moveToIndex, item);
        }

        /// <summary>
        /// Finds a page by its name and returns its index, or -1.
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="table"></param>
        /// <returns></returns>
        public int GetByTableName(string tableName, ref TableParam table)
        {
            // Only the first page with that name is found; when none matches, table is set to null
            // and -1 is returned.
            table = TableParams.FirstOrDefault(x => x.Name == tableName);
            if (table == null)
            {
                return -1;
            }

            return TableParams.IndexOf(table);
        }

        public void DeleteAllPages()
        {
            // Clear raises a Reset notification, which the handler does not pass on to
            // AddPageListener.
            TableParams.Clear();
        }

        public int GetRowCountInPage(int pageIndex)
        {
            // Only the upper bound is checked; an index at or past the page count gives -1.
            if (pageIndex >= TableParams.Count)
            {
                return -1;
            }

            return TableParams[pageIndex].RowParams.Count;
        }
        public RowItemParam GetRow(int pageIndex, int rowIndex)
        {
            // A page or row index at or past its count gives null.
            if (pageIndex >= TableParams.Count || rowIndex >= TableParams[pageIndex].RowParams.Count)
            {
                return null;
            }

            return TableParams[pageIndex].RowParams[rowIndex];
        }
        public int GetPageCount()
        {
            return TableParams.Count;
        }

        //setting 是否有默认值
        public int GetDefalutPageCount()
        {
            // Reduces DefaultPageCount to a flag: 0 when it is not positive and 1 otherwise, so 5
            // gives 1.
            if (DefaultPageCount <= 0)
            {
                return 0;
            }
            else
            {
                return 1;
            }
        }
    }
}
