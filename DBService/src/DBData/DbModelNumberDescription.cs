/*
 * Describes one model-number item: its sub-type name in English and Chinese, its series name, a
 * description and the model number string. Each setter stores the value and raises change
 * notification by the property's own name, with no check for an unchanged value, so every
 * assignment notifies.
 */
using DBService.Common;

namespace DBService.DBData
{
    public class DbModelNumberDescription : XmlStudioPropertyChanged
    {
        private int _modelNumberItemId;
        private string _subTypeNameEn;
        private string _subTypeNameCn;
        private string _seriesName;
        private string _modelDescription;
        private string _modelNumber;

        public int ModelNumberItemId
        {
            get { return _modelNumberItemId; }
            set
            {
                _modelNumberItemId = value;
                // Notification names are string literals, so renaming a property without renaming
                // its literal silently stops bindings to it from updating.
                RaisePropertyChanged("ModelNumberItemId");
            }
        }

        public string SubTypeNameEn
        {
            get { return _subTypeNameEn; }
            set
            {
                _subTypeNameEn = value;
                RaisePropertyChanged("SubTypeNameEn");
            }
        }

        public string SubTypeNameCn
        {
            get { return _subTypeNameCn; }
            set
            {
                _subTypeNameCn = value;
                RaisePropertyChanged("SubTypeNameCn");
            }
        }


        public string SeriesName
        {
            get { return _seriesName; }
            set
            {
                _seriesName = value;
                RaisePropertyChanged("SeriesName");
            }
        }

        public string ModelDescription
        {
            get { return _modelDescription; }
            set
            {
                _modelDescription = value;
                RaisePropertyChanged("ModelDescription");
            }
        }

        /// <summary>
        /// ModelNumber is stored exactly as given; nothing here checks it against SeriesName or the
        /// sub-type names.
        /// </summary>
        public string ModelNumber
        {
            get { return _modelNumber; }
            set
            {
                _modelNumber = value;
                RaisePropertyChanged("ModelNumber");
            }
        }
    }
}
