using System;
using System.ComponentModel;

namespace WELRITO.Controls
{
    /// <summary>
    /// 表項事件參數類別.
    /// </summary>
    public class TabItemEventArgs : EventArgs
    {
        /// <summary>
        /// 內部使用:表項欄位.
        /// </summary>
        private ExpandTabItem _TabItem;
        /// <summary>
        /// 內部使用:表項是否取消選取欄位.
        /// </summary>
        private bool _IsCanceled;

        /// <summary>
        /// 表項屬性.
        /// </summary>
        public ExpandTabItem TabItem
        {
            // TabItem is set only by the constructor. Handlers can read it but not swap it.
            get { return _TabItem; }
            private set { _TabItem = value; }
        }
        /// <summary>
        /// 是否取消選取表項屬性.
        /// </summary>
        public bool IsCanceled
        {
            get { return _IsCanceled; }
            // Unlike TabItem, this can be written by handlers. It starts as false.
            set { _IsCanceled = value; }
        }
        /// <summary>
        /// 表項事件參數類別建構器.
        /// </summary>
        /// <param name="item">表項參數.</param>
        public TabItemEventArgs(ExpandTabItem item)
        {
            TabItem = item;
        }
    }

    /// <summary>
    /// 新增表項事件參數類別.
    /// </summary>
    public class NewTabItemEventArgs : EventArgs
    {
        /// <summary>
        /// 內部使用:表項內容欄位.
        /// </summary>
        private object _Content;

        /// <summary>
        /// 表項內容屬性.
        /// </summary>
        public object Content
        {
            // Content is null until someone sets it. The constructor takes nothing.
            get { return _Content; } set { _Content = value; }
        }

        /// <summary>
        /// 新增表項事件參數類別建構器.
        /// </summary>
        public NewTabItemEventArgs()
        {
        }
    }

    /// <summary>
    /// 表項取消選取事件參數類別.
    /// </summary>
    public class TabItemCancelEventArgs : System.ComponentModel.CancelEventArgs
    {
        /// <summary>
        /// 內部使用:表項欄位.
        /// </summary>
        private ExpandTabItem _TabItem;

        /// <summary>
        /// 表項屬性.
        /// </summary>
        public ExpandTabItem TabItem
        {
            // Cancel comes from CancelEventArgs and starts as false.
            get { return _TabItem; }
            private set { _TabItem = value; }
        }
        /// <summary>
        /// 表項取消選取事件參數類別建構器.
        /// </summary>
        /// <param name="item">取消選取表項.</param>
        public TabItemCancelEventArgs(ExpandTabItem item)
        {
            TabItem = item;
        }
    }

    /// <summary>
    /// 表項移除事件參數類別.
    /// </summary>
    public class RemoveTabItemEventArgs : CancelEventArgs
    {
        /// <summary>
        /// 內部使用:表項集合欄位.
        /// </summary>
        private System.Collections.Generic.IList<ExpandTabItem> _RemovingTabItems;

        /// <summary>
        /// 欲移除之表項集合屬性.
        /// </summary>
        public System.Collections.Generic.IList<ExpandTabItem> RemovingTabItems
        {
            // The list reference is stored as given, not copied, so later changes to that list
            // show through. Null is accepted.
            get { return _RemovingTabItems; }
            private set { _RemovingTabItems = value; }
        }
        /// <summary>
        /// 表項移除事件參數類別建構器.
        /// </summary>
        /// <param name="items">欲移除之表項集合.</param>
        public RemoveTabItemEventArgs(System.Collections.Generic.IList<ExpandTabItem> items)
        {
            RemovingTabItems = items;
        }
    }

    /// <summary>
    /// 表項編輯事件參數類別.
    /// </summary>
    public class TabItemEditEventArgs : EventArgs
    {
        /// <summary>
        /// 內部使用:表項欄位.
        /// </summary>
        private ExpandTabItem _TabItem;
        /// <summary>
        /// 內部使用:是否編輯結束欄位.
        /// </summary>
        private bool _IsEditComplete;

        /// <summary>
        /// 欲編輯之表項屬性.
        /// </summary>
        public ExpandTabItem TabItem
        {
            get { return _TabItem; }
            private set { _TabItem = value; }
        }
        /// <summary>
        /// 是否表示編輯結束屬性.
        /// </summary>
        public bool IsEditComplete
        {
            // Starts as false and can be set by handlers.
            get { return _IsEditComplete; }
            set { _IsEditComplete = value; }
        }
        /// <summary>
        /// 表項編輯事件參數類別建構器.
        /// </summary>
        /// <param name="item">欲編輯表項.</param>
        public TabItemEditEventArgs(ExpandTabItem item)
        {
            TabItem = item;
        }
    }

    /// <summary>
    /// Carries only the item. ExpandTabItem raises it on template apply and on left presses on its
    /// border.
    /// </summary>
    public class TabItemSelectEventArgs : EventArgs
    {
        /// <summary>
        /// 內部使用:表項欄位.
        /// </summary>
        private ExpandTabItem _TabItem;

        public ExpandTabItem TabItem
        {
            get { return _TabItem; }
            private set { _TabItem = value; }
        }
        public TabItemSelectEventArgs(ExpandTabItem item)
        {
            TabItem = item;
        }
    }

    /// <summary>
    /// 標頭內容變更事件參數類別.
    /// </summary>
    public class HeaderChangedEventArgs : CancelEventArgs
    {
        /// <summary>
        /// 內部使用:原標頭內容字串欄位.
        /// </summary>
        private string _OldHeaderString;
        /// <summary>
        /// 內部使用:新標頭內容字串欄位.
        /// </summary>
        private string _NewHeaderString;

        /// <summary>
        /// 原標頭內容字串屬性.
        /// </summary>
        public string OldHeaderString
        {
            get { return _OldHeaderString; }
            private set { _OldHeaderString = value; }
        }
        /// <summary>
        /// 新標頭內容字串屬性.
        /// </summary>
        public string NewHeaderString
        {
            // May carry leading or trailing spaces, since ExpandTabItem passes the untrimmed box
            // text while comparing trimmed.
            get { return _NewHeaderString; }
            private set { _NewHeaderString = value; }
        }
        /// <summary>
        /// 標頭內容變更事件參數類別建構器.
        /// </summary>
        /// <param name="oldHeader">原標頭內容字串.</param>
        /// <param name="newHeader">新標頭內容字串.</param>
        public HeaderChangedEventArgs(string oldHeader, string newHeader)
        {
            // Both strings are kept as passed, with no check for null.
            OldHeaderString = oldHeader;
            NewHeaderString = newHeader;
        }
    }

    /// <summary>
    /// 表項移動事件參數類別.
    /// </summary>
    public class TabItemMoveEventArgs : EventArgs
    {
        /// <summary>
        /// 內部使用:表項欄位.
        /// </summary>
        private ExpandTabItem _TabItem;
        /// <summary>
        /// 內部使用:移動表項至索引位置欄位.
        /// </summary>
        private int _MoveToIndex;

        /// <summary>
        /// 被移動之表項屬性.
        /// </summary>
        public ExpandTabItem TabItem
        {
            get { return _TabItem; }
            private set { _TabItem = value; }
        }
        /// <summary>
        /// 表項移動後新索引位置屬性.
        /// </summary>
        public int MoveToIndex
        {
            // Any int is accepted, including negatives or indexes beyond the item count.
            get { return _MoveToIndex; }
            private set { _MoveToIndex = value; }
        }
        /// <summary>
        /// 表項移動事件參數類別建構器.
        /// </summary>
        /// <param name="item">被移動之表項.</param>
        /// <param name="moveToIndex">表項移動後新索引位置.</param>
        public TabItemMoveEventArgs(ExpandTabItem item, int moveToIndex)
        {
            TabItem = item;
            MoveToIndex = moveToIndex;
        }
    }
}
