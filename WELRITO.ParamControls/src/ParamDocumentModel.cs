/*
 * Holds the text fields that describe one parameter for display (identifier, name, description,
 * notice, declaration, default value and value range) as MVVM Light bindable properties. Each
 * setter stores the new string and raises PropertyChanged with the property's name only when the
 * value differs. Assigning the same text again, including null to null, causes no binding refresh.
 */
using GalaSoft.MvvmLight;

namespace WELRITO.ParamControls
{
    public class ParamDocumentModel : GalaSoft.MvvmLight.ViewModelBase
    {
        private string paramId;

        public string ParamId
        {
            get { return paramId; }
            set
            {
                // String equality is ordinal and case-sensitive, so changing "Abc" to "abc" counts
                // as a change and raises the event.
                if (paramId != value)
                {
                    paramId = value;
                    RaisePropertyChanged("ParamId");
                }
            }
        }

        private string paramName;

        public string ParamName
        {
            get { return paramName; }
            set
            {
                if (paramName != value)
                {
                    paramName = value;
                    RaisePropertyChanged("ParamName");
                }
            }
        }

        private string paramDesc;

        public string ParamDesc
        {
            get { return paramDesc; }
            set
            {
                if (paramDesc != value)
                {
                    paramDesc = value;
                    RaisePropertyChanged("ParamDesc");
                }
            }
        }

        private string paramNotice;

        public string ParamNotice
        {
            get { return paramNotice; }
            set
            {
                if (paramNotice != value)
                {
                    paramNotice = value;
                    RaisePropertyChanged("ParamNotice");
                }
            }
        }

        private string paramDeclare;

        public string ParamDeclare
        {
            get { return paramDeclare; }
            set
            {
                if (paramDeclare != value)
                {
                    paramDeclare = value;
                    RaisePropertyChanged("ParamDeclare");
                }
            }
        }

        private string paramDefaultValue;

        /// <summary>
        /// The default value is kept as plain text; nothing here parses it or checks it against
        /// ParamValueRange.
        /// </summary>
        public string ParamDefaultValue
        {
            get { return paramDefaultValue; }
            set
            {
                if (paramDefaultValue != value)
                {
                    paramDefaultValue = value;
                    RaisePropertyChanged("ParamDefaultValue");
                }
            }
        }

        private string paramValueRange;

        public string ParamValueRange
        {
            get { return paramValueRange; }
            set
            {
                if (paramValueRange != value)
                {
                    paramValueRange = value;
                    RaisePropertyChanged("ParamValueRange");
                }
            }
        }
    }
}
