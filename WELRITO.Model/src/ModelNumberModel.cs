/*
 * Holds one model number entry as a bindable MVVM Light object, with its product name, ordinal and
 * product type. Changes to the string and selection properties raise PropertyChanged, while No and
 * Type are plain stored values.
 */
using System;

using GalaSoft.MvvmLight;

using WELRITO.Data.BusinessData;

namespace WELRITO.Model
{
    public class ModelNumberModel:ObservableObject
    {
        private bool _isSelected =false;
        private string _modelNumber=string.Empty;
        private string _product=string.Empty;
        private int  _no=0;
        /// <summary>
        /// Starts as ProductType.IXSANIX until a caller assigns another type.
        /// </summary>
        private ProductType _productType = ProductType.IXSANIX;

        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                // Because of the equality check, assigning the current selection state again
                // raises no notification, so bound checkboxes see no redundant update.
                if (_isSelected != value)
                {
                    _isSelected = value;
                    RaisePropertyChanged(() => IsSelected);
                }
            }
        }

        public string ModelNumber
        {
            get
            {
                return _modelNumber;
            }
            set
            {
                _modelNumber = value;
                RaisePropertyChanged(() => ModelNumber);
            }
        }

        public string Product
        {
            get
            {
                return _product;
            }
            set
            {
                _product = value;
                RaisePropertyChanged(() => Product);
            }
        }

        public int No
        {
            get
            {
                return _no;
            }
            // No and Type store the value without raising PropertyChanged, so a view bound to them
            // shows a new value only when it rebinds.
            set
            {
                _no = value;
            }
        }

        public ProductType Type
        {
            get
            {
                return _productType;
            }
            set
            {
                _productType = value;
            }
        }
    }
}
