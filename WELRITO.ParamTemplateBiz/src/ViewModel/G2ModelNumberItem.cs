/*
 * Wraps a G2ModelNumber as a bindable list row with a position number, a check flag and a display
 * name chosen by the current language. The Index, IsChecked and ModelNumber setters raise a change
 * notification only when the new value differs, so assigning the same value again is silent.
 * ModelName has no backing field and is computed on each read from the wrapped model number.
 */
using WELRITO.Data.BusinessData;
using WELRITO.Data.Language;
using WELRITO.DataManager;
using GalaSoft.MvvmLight;
using System;

namespace WELRITO.ParamTemplateBiz.ViewModel
{
   /// <summary>
   /// One list row: its 1-based position, its check state and the wrapped model number.
   /// </summary>
   public class G2ModelNumberItem:ViewModelBase
    {
        /// <summary>
        /// Leaves ModelNumber null, so callers supply it, for example through an object
        /// initializer, before anything reads ModelName.
        /// </summary>
        public G2ModelNumberItem()
        {
        }
        public G2ModelNumberItem(G2ModelNumber mn)
        {
            this.ModelNumber = mn;
            // Stays 0 until the owning list renumbers its rows.
            this.Index = 0;
            this.IsChecked = false;
        }

        /// <summary>
        /// Runs the single-argument constructor first, then replaces its false check state with
        /// isCheck.
        /// </summary>
        public G2ModelNumberItem(G2ModelNumber mn, bool isCheck)
            : this(mn)
        {
            this.IsChecked = isCheck;
        }
        private int _index;
        public int Index
        {
            get { return _index; }
            set
            {
                // Skipping equal values keeps bound views from refreshing when nothing changed.
                if (_index != value)
                {
                    _index = value;
                    RaisePropertyChanged(() => Index);
                }
            }
        }

        private bool _isChecked;
        public bool IsChecked
        {
            get { return _isChecked; }
            set
            {
                // Bulk select-all loops can set every row without raising events for rows already
                // in that state.
                if (_isChecked != value)
                {
                    _isChecked = value;
                    RaisePropertyChanged(() => IsChecked);
                }
            }
        }

        public string ModelName
        {
            get
            {
                string modeName = "";
                // Language 0 shows Model and 1 shows ModelEn; any other value gives an empty
                // string. Reading this with no ModelNumber set throws.
                switch (LanguageSetting.CurrentLanguage)
                {
                    case 0:
                        modeName = ModelNumber.Model;
                        break;
                    case 1:
                        modeName = ModelNumber.ModelEn;
                        break;
                }
                return modeName;
            }
        }

        private G2ModelNumber _modelNumber;
        public G2ModelNumber ModelNumber
        {
            get { return _modelNumber; }
            set
            {
                if (_modelNumber != value)
                {
                    _modelNumber = value;
                    RaisePropertyChanged(() => ModelNumber);
                    RaisePropertyChanged("ModelNumber");
                }
            }
        }
    }
}
