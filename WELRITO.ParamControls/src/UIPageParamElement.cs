/*
 * Wraps one business parameter for display on a UI page, with its title, unit, type, enable and
 * visible flags, and a generated editing element. Each notifying setter returns early when the new
 * value equals the stored one; otherwise it stores the value and raises PropertyChanged with the
 * property name, so bindings refresh only on real changes. CreateParamElement builds an instance
 * by copying AliasCn and ParamUnit from a ParamBase. It then asks DataUnitControlFactory's shared
 * instance for a single-element control and keeps the ParamBase in CurrentParamBase for later
 * lookup.
 */
using System;
using System.Windows;
using WELRITO.Data.BusinessData;
using System.ComponentModel;

namespace WELRITO.ParamControls
{
    public class UIPageParamElement:INotifyPropertyChanged
    {
        string _title;
       
        FrameworkElement _element;
      
        #region Title

        public string Title
        {
            get
            {
                return _title;
            }
            set
            {
                // Strings compare by value here, so assigning an equal title raises no
                // notification.
                if (_title == value)
                {
                    return;
                }
                _title = value;
                OnPropertyChanged("Title");
            }
        }

        #endregion

        #region Element

        public FrameworkElement Element
        {
            get
            {
                return _element;
            }
            set
            {
                // FrameworkElement has no equality override, so this is a reference check and only
                // a different control instance notifies.
                if (_element == value)
                {
                    return;
                }
                _element = value;
                OnPropertyChanged("Element");
            }
        }

        #endregion

        #region Unit

        string _unit;

        public string Unit
        {
            get
            {
                return _unit;
            }
            set
            {
                if (_unit == value)
                {
                    return;
                }
                _unit = value;
                OnPropertyChanged("Unit");
            }
        }

        #endregion

        #region Type

        int _type;

        public int Type
        {
            get
            {
                return _type;
            }
            set
            {
                if (_type == value)
                {
                    return;
                }
                _type = value;
                OnPropertyChanged("Type");
            }
        }

        #endregion

        #region Enable

        /// <summary>
        /// Enable and Visible start false and CreateParamElement never sets them, so callers must
        /// assign both after creation.
        /// </summary>
        bool _enable;

        public bool Enable
        {
            get
            {
                return _enable;
            }
            set
            {
                if (_enable == value)
                {
                    return;
                }
                _enable = value;
                OnPropertyChanged("Enable");
            }
        }

        #endregion

        #region Visible

        bool _visible;

        public bool Visible
        {
            get
            {
                return _visible;
            }
            set
            {
                if (_visible == value)
                {
                    return;
                }
                _visible = value;
                OnPropertyChanged("Visible");
            }
        }

        #endregion


        
        #region ParamBase

        /// <summary>
        /// This is a plain auto-property, so changing it raises no PropertyChanged and bound views
        /// will not see the new parameter.
        /// </summary>
        public WELRITO.Data.BusinessData.ParamBase CurrentParamBase
        {
            get;
            set;
        }

        #endregion


        public static UIPageParamElement CreateParamElement(WELRITO.Data.BusinessData.ParamBase paramBase)
        {
            UIPageParamElement element = new UIPageParamElement();
            // A null paramBase yields an element with null Title, Unit, Element and
            // CurrentParamBase rather than an exception.
            if (paramBase != null)
            {
                element.Title = paramBase.AliasCn;
                element.Unit = paramBase.ParamUnit;
                element.Element = DataUnitControlFactory._Instance.CreateElement(paramBase, ElementMode.SingleElement, "");
              
                // CurrentParamBase is set last, after the factory call, so a failure inside
                // CreateElement leaves it unset.
                element.CurrentParamBase = paramBase;
            }
            return element;
        }



        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;
        void OnPropertyChanged(string propertyName)
        {
            // The handler is copied to a local first so that an unsubscribe between the null check
            // and the call cannot cause a null invocation.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
