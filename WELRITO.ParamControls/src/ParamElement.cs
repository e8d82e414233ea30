/*
 * Holds a parameter's title, unit, type code and displayed WPF element as change-notifying
 * properties, so bindings refresh when any of them is replaced. ResetTo copies another instance's
 * values into this one, or clears them when given null. For type 2 it also carries the selected
 * table item index from the previously shown Table2dParamCtl over to the newly assigned one.
 * ParamElementResettingAccessor only pairs an existing ParamElement with a ParamBase.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using WELRITO.Data.BusinessData;

namespace WELRITO.ParamControls
{
    /// <summary>
    /// 参数表控件
    /// </summary>
    public class ParamElement : INotifyPropertyChanged
    {
        /// <summary>
        /// 显示的标题
        /// </summary>
        private string _title;
        /// <summary>
        /// 标题
        /// </summary>
        public string Title
        {
            get { return _title; }
            set
            {
                // Assigning an equal value returns early, so PropertyChanged fires only on a real
                // change; the Element, Unit and Type setters use the same check.
                if (_title == value)
                    return;
                _title = value;
                OnPropertyChanged("Title");
            }
        }

        /// <summary>
        /// 当前展示的控件
        /// </summary>
        private FrameworkElement _element;
        /// <summary>
        /// 当前展示的控件
        /// </summary>
        public FrameworkElement Element
        {
            get { return _element; }
            set
            {
                // For a FrameworkElement this comparison is by reference, so assigning the same
                // control again raises nothing.
                if (_element == value)
                    return;
                _element = value;
                OnPropertyChanged("Element");
            }
        }

        /// <summary>
        /// 单位
        /// </summary>
        public string Unit
        {
            get { return _unit; }
            set
            {
                if (_unit == value)
                    return;
                _unit = value;
                OnPropertyChanged("Unit");
            }
        }

        /// <summary>
        /// 控件类型
        /// </summary>
        public int Type
        {
            get { return _type; }
            set
            {
                if (_type == value)
                    return;
                _type = value;
                OnPropertyChanged("Type");
            }
        }
        /// <summary>
        /// 单位
        /// </summary>
        private string _unit;
        /// <summary>
        /// 控件类型
        /// </summary>
        private int _type;

        /// <summary>
        /// 属性改变事件
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            // The handler is copied to a local first, so a subscriber removed between the null
            // check and the call cannot leave a null delegate to invoke.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// 同步值
        /// </summary>
        /// <param name="initialValue"></param>
        public void ResetTo(ParamElement initialValue)
        {
            // A null source resets every property to its empty value, and the early return skips
            // the table-selection sync.
            if (null == initialValue)
            {
                this.Title = string.Empty;
                this.Element = null;
                this.Unit = string.Empty;
                this.Type = 0;
                return;
            }
            // The old element must be captured before Element is overwritten, or the sync below
            // would read the selection from the new control.
            FrameworkElement orgEle = this.Element;
            this.Title = initialValue.Title;
            this.Element = initialValue.Element;
            this.Unit = initialValue.Unit;
            this.Type = initialValue.Type;
            // Type is read after the copy, so the source's type decides whether the 2D table
            // selection is carried over.
            if (this.Type == 2)
                SyncTable2dParamCtlState(orgEle, this.Element);
        }

        public static void SyncTable2dParamCtlState(FrameworkElement orgEle, FrameworkElement newEle)
        {
            var table2dCtl = FindVirtualizingTable2dParamCtl(orgEle);
            var newTable2dCtl = FindVirtualizingTable2dParamCtl(newEle);
            // Nothing is synced unless both the old and the new element wrap a Table2dParamCtl;
            // switching from any other control to a table leaves the table's own selection as it
            // is.
            if (null == table2dCtl || null == newTable2dCtl)
                return;
            var selectedItemIdx = table2dCtl.GetSelectedTableItemIndex();
            newTable2dCtl.SetSelectedTableItemIndex(selectedItemIdx);
        }

        public static Table2dParamCtl FindVirtualizingTable2dParamCtl(FrameworkElement ele)
        {
            // A null element is not a ContentControl, so it yields null, and a ContentControl
            // holding any other content yields null through the as cast.
            if (!(ele is ContentControl))
            {
                return null;
            }
            return (ele as ContentControl).Content as Table2dParamCtl;
        }
    }

    public class ParamElementResettingAccessor
    {
        public ParamElement Old { get; set; }
        public ParamBase NewParam { get; set; }

        public ParamElementResettingAccessor(ParamElement old, ParamBase newParam)
        {
            this.Old = old;
            this.NewParam = newParam;
        }
    }
}
