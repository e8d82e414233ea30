/*
 * A bindable radio option with content, a group name and a tag, which tells listeners through
 * SelectChangedEvent when it becomes checked. The owner object given to the constructor is passed
 * back as the event's second argument. Dispose, which the finalizer also calls, clears Content,
 * GroupName and Tag.
 */
using GalaSoft.MvvmLight;
using System;

namespace WELRITO.ParamControls
{
    /// <summary>
    /// RadioItem
    /// </summary>
    public class RadioItem : ViewModelBase, IDisposable
    {
        /// <summary>
        /// select change handler
        /// </summary>
        public event RadioItemSelectChangedEventHandler SelectChangedEvent;

        private object _Owner;

        public RadioItem()
        {

        }

        public RadioItem(object owner)
            : this()
        {
            this._Owner = owner;
        }

        private bool _isChecked;
        /// <summary>
        /// 选中
        /// </summary>
        public bool IsChecked
        {
            get { return _isChecked; }
            set
            {
                var oldState = _isChecked;
                _isChecked = value;
                // The event fires only on a false-to-true change: checking an unchecked item
                // raises it, while unchecking or setting true again does not. The IsChecked change
                // notification is raised on every set either way.
                if (oldState != value && !oldState && SelectChangedEvent != null)
                {
                    SelectChangedEvent(this ,_Owner , null);
                }
                RaisePropertyChanged("IsChecked");
            }
        }
        private string _content;
        /// <summary>
        /// Content
        /// </summary>
        public string Content 
        {
            get { return _content; }
            set
            {
                _content = value; 
                RaisePropertyChanged("Content");
            }
        }

        private string _groupName;
        public string GroupName
        {
            get { return _groupName; }
            set 
            { 
                _groupName = value;
                // This overload of RaisePropertyChanged takes the property name from the GroupName
                // expression instead of a string.
                RaisePropertyChanged(() => GroupName);
            }
        }

        public Object Tag { get; set; }

        ~RadioItem()
        {
            Dispose();
        }

        public void Dispose()
        {
            Content = null;
            GroupName = null;
            Tag = null;

            SelectChangedEvent -= SelectChangedEvent;
        }
    }
}
