/*
 * Models a two-dimensional table block as an observable list of TableParam pages, each built from
 * a shared row template and a list of attached-data templates. AddPage enforces the page limit,
 * clones the attached-data templates for the new page, fills duplicated or identity values, and
 * then appends the page. Appending raises the collection's Add notification, which this class
 * forwards to the AddPageListener delegate. Row and page limits are stored here and passed to each
 * new page, and CanUpdateRow is pushed down to existing pages. DeepClone copies the structure with
 * fresh pages and a new unique id, and disposal releases templates and pages.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using WELRITO.Data.Params;
using DBService.DBData;
using WELRITO.DataBaseService;
using WELRITO.Data.Helpers;


namespace WELRITO.Data.BusinessData
{
    public class Table2dParam : ParamBase
    {
        /// <summary>
        /// Holds the delegate that TableParams_CollectionChanged invokes with the list of pages
        /// added to TableParams.
        /// </summary>
        public DelegateReference AddPageListener;
        private ObservableCollection<TableParam> _tableParams = new ObservableCollection<TableParam>();
        private int _minRowCount;
        private int _defaultPageCount = 0;
        private int _defaultRowCount = 0;

        /// <summary>
        /// The row template given to every page created by AddPage; pages share this instance
        /// rather than receiving a copy.
        /// </summary>
        public RowItemParam DataTemplate;
        /// <summary>
        /// Per-page attached-data templates; AddPage deep-clones each one into the new page's
        /// AttachedData.
        /// </summary>
        public List<ParamBase> AttachDataTemplate = new List<ParamBase>();


        private int _blockId;

        /// <summary>
        /// Disposes the row template, every attached template and every page, then nulls them. The
        /// pages are copied with ToList before disposing, so the loop does not enumerate the
        /// observable collection itself. Assigning null through the TableParams setter also raises
        /// PropertyChanged.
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
                AttachDataTemplate.ForEach(x =>
                    {
                        x.Dispose();
                    });
            }
            AttachDataTemplate = null;


            if (TableParams != null && TableParams.Count > 0)
            {
                TableParams.ToList().ForEach(x =>
                    {
                        x.Dispose();
                    });
            }
            TableParams = null;

            Console.WriteLine("Table2dParam DisposeManagedResource");
        }

        public Table2dParam DeepClone(bool isRefresh = false)
        {
            // MemberwiseClone copies every field by reference, so the clone keeps the same
            // AddPageListener, limits and flags. The reference-type members are then replaced
            // below.
            Table2dParam o = this.MemberwiseClone() as Table2dParam;
            
            if (DataTemplate != null)
            {
                o.DataTemplate = this.DataTemplate.DeepClone(isRefresh);
            }

            if (TableParams != null)
            {
                // An ObservableCollection built from a sequence raises no Add events for its
                // initial items, and the handler is attached only afterwards. Cloning therefore
                // never calls AddPageListener for the copied pages.
                o.TableParams = new ObservableCollection<TableParam>(from a in TableParams select a.DeepClone(isRefresh));
                o.TableParams.CollectionChanged += o.TableParams_CollectionChanged;
            }

            if (AttachDataTemplate != null)
            {
                // After MemberwiseClone, o.AttachDataTemplate is still this instance's list, so
                // each source template is cloned into a new list.
                o.AttachDataTemplate = (from a in o.AttachDataTemplate select a.DeepClone(isRefresh)).ToList();
            }

            if (DataTemplate != null)
            {
                o.DataTemplate = DataTemplate.DeepClone(isRefresh);
            }

            // The clone gets its own unique id so it is not confused with the source.
            o.UniqueId = UniqueIdHelper.NewUniqueId();


            return o;

        }

        public int DefaultPageCount
        {
            get
            {
                return _defaultPageCount;
            }
            set
            {
                _defaultPageCount = value;
            }
        }

        /// <summary>
        /// MinRowCount, MaxRowCount, MaxPages, CanAddPage and TableParams raise PropertyChanged.
        /// DefaultPageCount, CanDeletePage and IsShowDropDown do not.
        /// </summary>
        public int MinRowCount
        {
            get
            {
                return _minRowCount;
            }
            set
            {
                _minRowCount = value;
                this.RaisePropertyChanged("MinRowCount");
            }
        }

        public int MaxRowCount
        {
            get
            {
                return _maxRowCount;
            }
            set
            {
                _maxRowCount = value;
                this.RaisePropertyChanged("MaxRowCount");
            }
        }

        public int MaxNameLen { get; set; }
        public string NameTemplate { get; set; }

        private bool _canUpdateRow = true;

        public bool CanMove { get; set; }
        public bool CanUpdateRow
        {
            get
            {
                return _canUpdateRow;
            }
            set
            {
                // The new value is pushed to existing pages only when it actually changes. Pages
                // created later receive it through the TableParams constructor call in AddPage.
                var isChange = !(_canUpdateRow == value);
                _canUpdateRow = value;

                if (isChange)
                {
                    foreach (var x in TableParams)
                    {
                        x.CanUpdateRow = _canUpdateRow;
                    }
                }
            }
        }

        private bool _canAddPage = true;
        public bool CanAddPage
        {
            get
            {
                return _canAddPage;
            }
            set
            {
                _canAddPage = value;
                this.RaisePropertyChanged("CanAddPage");
            }
        }

        private bool _canDeletePage = true;
        public bool CanDeletePage
        {
            get
            {
                return _canDeletePage;
            }
            set
            {
                _canDeletePage = value;
            }
        }

        private bool _isShowDropDown = true;

        public bool IsShowDropDown
        {
            get
            {
                return _isShowDropDown;
            }
            set
            {
                _isShowDropDown = value;

            }
        }

        public Table2dParam(int blockId, int maxPages, int maxRowCount,int defaultRowCount,int minRowCount,int defaultPageCount)
        {
            this._blockId = blockId;

            // The limits are set through properties, so change notifications are raised during
            // construction. The default counts are written to fields and raise nothing.
            this.MaxRowCount = maxRowCount;
            this.MaxPages = maxPages;
            this.MinRowCount = minRowCount;
            this._defaultRowCount = defaultRowCount;
            this._defaultPageCount = defaultPageCount;
            this.DataTemplate = new RowItemParam(blockId);
            this.CanMove = false;
            // The handler is attached to the collection that exists at construction time; a
            // collection assigned later through the TableParams setter is not subscribed here.
            this.TableParams.CollectionChanged += TableParams_CollectionChanged;
        }

        void TableParams_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only Add actions reach the listener. Clear raises Reset, so DeleteAllPages does not
            // notify it. MovePage's Remove and Insert does raise an Add, so moving a page reports
            // it as added.
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                if (AddPageListener != null && AddPageListener.Target != null)
                {
                    AddPageListener.Target.DynamicInvoke(e.NewItems.OfType<TableParam>().ToList());
                }
            }
        }

        public ObservableCollection<TableParam> TableParams
        {
            get
            {
                return _tableParams;
            }
            set
            {
                _tableParams = value;
                this.RaisePropertyChanged("TableParams");
            }
        }


        private int _maxRowCount;
        private int _maxPages;
        public int MaxPages
        {
            get
            {
                return _maxPages;
            }
            set
            {
                _maxPages = value;
                this.RaisePropertyChanged("MaxPages");
            }
        }

        public int BlockID
        {
            get
            {
                return this._blockId;
            }
        }


        public DbUiPage curUIPage { get; set; }

        /// <summary>
        /// Unlike the MaxRowCount and MaxPages setters, SetMaxRow and SetMaxPages write the fields
        /// directly and raise no PropertyChanged.
        /// </summary>
        public void SetMaxRow(int maxrowcount)
        {   
            this._maxRowCount = maxrowcount;
        }

        public void SetMaxPages(int maxPages)
        {
            this._maxPages = maxPages; 
        }

        /// <summary>
        /// Returns null, without adding anything, when the page count has reached _maxPages. For
        /// example, with MaxPages 3 and three pages, the call returns null.
        /// </summary>
        public TableParam AddPage(bool isRead = true)
        {
            TableParam table = null;
            if (this._maxPages > this.TableParams.Count)
            {
                table = new TableParam(_blockId, _maxRowCount, _defaultRowCount, _minRowCount,this.CanUpdateRow, false);
                table.Name = "New";
                table.DataTemplate = this.DataTemplate;
                table.curUIPage = this.curUIPage;
                // AttachedData is emptied so that it holds only the clones made from
                // AttachDataTemplate below.
                table.AttachedData.Clear();

                // Looks up the related block and its Table2DLinkDatas entry to find the parameter
                // named by OneDimennameparamid. Its clone keeps the template value and is excluded
                // from the value filling below.
                var AttachBlock = DataBaseAdapter.Instance.FindRelationBlock(this._blockId);

                DBParam oneNameP = null;

                if (AttachBlock != null)
                {
                    var name2ds = DataBaseAdapter.Instance.Table2DLinkDatas.FirstOrDefault(x => x.OneDimenBlockId == AttachBlock.Id);

                    if (name2ds != null)
                    {
                        oneNameP = DataBaseAdapter.Instance.FindDbParam(name2ds.OneDimennameparamid);
                    }
                }

                foreach (var attachTemplate in AttachDataTemplate)
                {
                    var item = attachTemplate.DeepClone(false);

                    // Every template clone is added, including the skipped one, so AttachedData
                    // always has one entry per template in template order.
                    table.AttachedData.Add(item);

                    if (oneNameP != null && item.Id == oneNameP.Id)
                    {
                        continue;

                    }

                    if (attachTemplate.IsDuplication || attachTemplate.IsIdentity)
                    {
                        // The current page count is passed before the new page is appended. With
                        // two existing pages, the new page is computed with 2.
                        var av = DefaultAttachDataOperation.availableValue(this, item, this.TableParams.Count);
                        if (av != null)
                        {
                            item.Value = av;
                        }
                    }

                }

                // Default rows are added only for pages created outside read mode, and only when
                // the page reports a positive DefaultRowCount.
                if (!isRead && table.DefaultRowCount > 0)
                {
                    table.AddDefaultRows(1);
                }

                // Adding last means AddPageListener sees a fully populated page, including
                // attached data and any default rows.
                this.TableParams.Add(table);
            }
            return table;
        }

        /// <summary>
        /// Invalid input is ignored silently: a null item, an item not in the list, or an index
        /// outside 0..Count-1.
        /// </summary>
        public void MovePage(TableParam item, int moveToIndex)
        {
            if (item == null)
            {
                return;
            }

            if (this.TableParams == null || !this.TableParams.Contains(item))
            {
                return;
            }

            // The bound is checked against the count before removal. With four pages, index 3 is
            // accepted, and after Remove leaves three, Insert(3) puts the page at the end.
            if (moveToIndex < 0 || moveToIndex >= this.TableParams.Count)
            {
                return;
            }

            this.TableParams.Remove(item);
            this.TableParams.Insert(moveToIndex, item);
        }

        /// <summary>
        /// Sets table to the first page with a matching name and returns its index. If no page
        /// matches, table becomes null and the method returns -1.
        /// </summary>
        public int GetByTableName(string tableName, ref TableParam table)
        {
            table = this.TableParams.FirstOrDefault(x => x.Name == tableName);
            if (table == null)
            {
                return -1;
            }
            return this.TableParams.IndexOf(table);
        }

        /// <summary>
        /// Clear only removes the pages from the list; it does not dispose them.
        /// </summary>
        public void DeleteAllPages()
        {
            this.TableParams.Clear();
        }

        /// <summary>
        /// Returns -1 when pageIndex is at or beyond the page count, otherwise that page's row
        /// count.
        /// </summary>
        public int GetRowCountInPage(int pageIndex)
        {
            if (pageIndex >= TableParams.Count)
            {
                return -1;
            }
            return TableParams[pageIndex].RowParams.Count;
        }

        /// <summary>
        /// Returns null when either index is at or beyond its count.
        /// </summary>
        public RowItemParam GetRow(int pageIndex, int rowIndex)
        {
            if (pageIndex >= TableParams.Count || rowIndex >= TableParams[pageIndex].RowParams.Count)
            {
                return null;
            }
            return TableParams[pageIndex].RowParams[rowIndex];
        }

        public int GetPageCount()
        {
            return this.TableParams.Count;
        }

        /// <summary>
        /// Returns a flag-like value, not the configured count. A DefaultPageCount of 5 gives 1,
        /// and 0 or a negative value gives 0.
        /// </summary>
        public int GetDefalutPageCount()
        {
            if (this.DefaultPageCount <= 0)
            {
                return 0;
            }
            return 1;
        }


    }
}
