/*
 * Carries a ParamId and 32 string slots, ModelNumber0 to ModelNumber31, each setter storing the
 * value and raising a change notification through XmlStudioPropertyChanged with the property's
 * name as a string literal. The Display attribute on each property decides whether
 * ModelNumberConverter includes it: "IsModelNumber" slots take part in the ';'-separated text,
 * while ParamId, marked "NotModelNumber", does not. ModelNumberConverter.ModelNumberCount derives
 * its expected count from this class's public properties, so adding or removing a property here
 * changes how many pieces a parsed text must have.
 */
using DBService.Common;

namespace DBService.DBData.ModelNumberOnly
{
    public class ModelNumbersBase : XmlStudioPropertyChanged
    {
        /// <summary>
        /// Identifies the owning parameter and is kept out of the model number text.
        /// </summary>
        private          int    _paramId;
        /// <summary>
        /// Backing fields start null, so a freshly constructed object written out by
        /// ModelNumber2String gives 32 empty pieces, that is ';' repeated 32 times.
        /// </summary>
        private          string _modelNumber0;
        private          string _modelNumber1;
        private          string _modelNumber2;
        private          string _modelNumber3;
        private          string _modelNumber4;
        private          string _modelNumber5;
        private          string _modelNumber6;
        private          string _modelNumber7;
        private          string _modelNumber8;
        private          string _modelNumber9;
        private          string _modelNumber10;
        private          string _modelNumber11;
        private          string _modelNumber12;
        private          string _modelNumber13;
        private          string _modelNumber14;
        private          string _modelNumber15;
        private          string _modelNumber16;
        private          string _modelNumber17;
        private          string _modelNumber18;
        private          string _modelNumber19;
        private          string _modelNumber20;
        private          string _modelNumber21;
        private          string _modelNumber22;
        private          string _modelNumber23;
        private          string _modelNumber24;
        private          string _modelNumber25;
        private          string _modelNumber26;
        private          string _modelNumber27;
        private          string _modelNumber28;
        private          string _modelNumber29;
        private          string _modelNumber30;
        private          string _modelNumber31;

        /// <summary>
        /// Any Display name other than "IsModelNumber" excludes a property from conversion; this is
        /// the one property ModelNumberCount subtracts.
        /// </summary>
        [Display("NotModelNumber")]
        public int ParamId
        {
            get { return _paramId; }

            set
            {
                _paramId = value;
                RaisePropertyChanged("ParamId");
            }
        }

        /// <summary>
        /// If reflection lists properties in declaration order, this slot takes the first piece of
        /// the text: "x;y;..." puts "x" here.
        /// </summary>
        [Display("IsModelNumber")]
        public string ModelNumber0
        {
            get { return _modelNumber0; }

            set
            {
                _modelNumber0 = value;
                // The name passed must match the property name exactly for bound views to refresh;
                // it is a plain literal, so a rename must update it by hand. It is raised on every
                // assignment, with no check for an unchanged value.
                RaisePropertyChanged("ModelNumber0");
            }
        }

        /// <summary>
        /// Second piece under the same ordering; after "x;y;", "y" lands here.
        /// </summary>
        [Display("IsModelNumber")]
        public string ModelNumber1
        {
            get { return _modelNumber1; }

            set
            {
                _modelNumber1 = value;
                RaisePropertyChanged("ModelNumber1");
            }
        }

        /// <summary>
        /// Piece k of the text lands in the slot numbered k-1, so "a;b;c;..." gives this slot "c".
        /// </summary>
        [Display("IsModelNumber")]
        public string ModelNumber2
        {
            get { return _modelNumber2; }

            set
            {
                _modelNumber2 = value;
                RaisePropertyChanged("ModelNumber2");
            }
        }

        [Display("IsModelNumber")]
        public string ModelNumber3
        {
            get { return _modelNumber3; }

            set
            {
                _modelNumber3 = value;
                RaisePropertyChanged("ModelNumber3");
            }
        }

        [Display("IsModelNumber")]
        public string ModelNumber4
        {
            get { return _modelNumber4; }

            set
            {
                _modelNumber4 = value;
                RaisePropertyChanged("ModelNumber4");
            }
        }

        /// <summary>
        /// Sixth piece of the text; the digit in each name is one less than the piece's position.
        /// </summary>
        [Display("IsModelNumber")]
        public string ModelNumber5
        {
            get { return _modelNumber5; }

            set
            {
                _modelNumber5 = value;
                RaisePropertyChanged("ModelNumber5");
            }
        }

        [Display("IsModelNumber")]
        public string ModelNumber6
        {
            get { return _modelNumber6; }

            set
            {
                _modelNumber6 = value;
                RaisePropertyChanged("ModelNumber6");
            }
        }

        [Display("IsModelNumber")]
        public string ModelNumber7
        {
            get { return _modelNumber7; }

            set
            {
                _modelNumber7 = value;
                RaisePropertyChanged("ModelNumber7");
            }
        }

        [Display("IsModelNumber")]
        public string ModelNumber8
        {
            get { return _modelNumber8; }

            set
            {
                _modelNumber8 = value;
                RaisePropertyChanged("ModelNumber8");
            }
        }

        /// <summary>
        /// Tenth piece; names from here on have two digits, but the converter follows the property
        /// listing order, not the digits in the name.
        /// </summary>
        [Display("IsModelNumber")]
        public string ModelNumber9
        {
            get { return _modelNumber9; }

            set
            {
                _modelNumber9 = value;
                RaisePropertyChanged("ModelNumber9");
            }
        }        

        /// <summary>
        /// Eleventh piece; no slot checks length or format, so a value containing ';' is stored as
        /// is and would shift every later piece when the written text is parsed back.
        /// </summary>
        [Display("IsModelNumber")]
        public string ModelNumber10
        {
            get { return _modelNumber10; }

            set
            {
                _modelNumber10 = value;
                RaisePropertyChanged("ModelNumber10");
            }
        }

        [Display("IsModelNumber")]
        public string ModelNumber11
        {
            get { return _modelNumber11; }

            set
            {
                _modelNumber11 = value;
                RaisePropertyChanged("ModelNumber11");
            }
        }

        [Display("IsModelNumber")]
        public string ModelNumber12
        {
            get { return _modelNumber12; }

            set
            {
                _modelNumber12 = value;
                RaisePropertyChanged("ModelNumber12");
            }
        }

        /// <summary>
        /// Fourteenth piece; when String2ModelNumbersObject gets a wrong piece count it returns
        /// null and no slot, this one included, is filled.
        /// </summary>
        [Display("IsModelNumber")]
        public string ModelNumber13
        {
            get { return _modelNumber13; }

            set
            {
                _modelNumber13 = value;
                RaisePropertyChanged("ModelNumber13");
            }
        }

        [Display("IsModelNumber")]
        public string ModelNumber14
        {
            get { return _modelNumber14; }

            set
            {
                _modelNumber14 = value;
                RaisePropertyChanged("ModelNumber14");
            }
        }

        /// <summary>
        /// Sixteenth piece; null is accepted here and written out as an empty piece.
        /// </summary>
        [Display("IsModelNumber")]
        public string ModelNumber15
        {
            get { return _modelNumber15; }

            set
            {
                _modelNumber15 = value;
                RaisePropertyChanged("ModelNumber15");
            }
        }

        [Display("IsModelNumber")]
        public string ModelNumber16
        {
            get { return _modelNumber16; }

            set
            {
                _modelNumber16 = value;
                RaisePropertyChanged("ModelNumber16");
            }
        }

        [Display("IsModelNumber")]
        public string ModelNumber17
        {
            get { return _modelNumber17; }

            set
            {
                _modelNumber17 = value;
                RaisePropertyChanged("ModelNumber17");
            }
        }

        /// <summary>
        /// Nineteenth piece; like every slot it holds text only, and the converter sets it with the
        /// raw split piece.
        /// </summary>
        [Display("IsModelNumber")]
        public string ModelNumber18
        {
            get { return _modelNumber18; }

            set
            {
                _modelNumber18 = value;
                RaisePropertyChanged("ModelNumber18");
            }
        }

        [Display("IsModelNumber")]
        public string ModelNumber19
        {
            get { return _modelNumber19; }

            set
            {
                _modelNumber19 = value;
                RaisePropertyChanged("ModelNumber19");
            }
        }

        [Display("IsModelNumber")]
        public string ModelNumber20
        {
            get { return _modelNumber20; }

            set
            {
                _modelNumber20 = value;
                RaisePropertyChanged("ModelNumber20");
            }
        }

        [Display("IsModelNumber")]
        public string ModelNumber21
        {
            get { return _modelNumber21; }

            set
            {
                _modelNumber21 = value;
                RaisePropertyChanged("ModelNumber21");
            }
        }

        [Display("IsModelNumber")]
        public string ModelNumber22
        {
            get { return _modelNumber22; }

            set
            {
                _modelNumber22 = value;
                RaisePropertyChanged("ModelNumber22");
            }
        }

        /// <summary>
        /// Twenty-fourth piece; an empty piece between two ';' gives this slot an empty string, not
        /// null.
        /// </summary>
        [Display("IsModelNumber")]
        public string ModelNumber23
        {
            get { return _modelNumber23; }

            set
            {
                _modelNumber23 = value;
                RaisePropertyChanged("ModelNumber23");
            }
        }

        [Display("IsModelNumber")]
        public string ModelNumber24
        {
            get { return _modelNumber24; }

            set
            {
                _modelNumber24 = value;
                RaisePropertyChanged("ModelNumber24");
            }
        }

        [Display("IsModelNumber")]
        public string ModelNumber25
        {
            get { return _modelNumber25; }

            set
            {
                _modelNumber25 = value;
                RaisePropertyChanged("ModelNumber25");
            }
        }

        [Display("IsModelNumber")]
        public string ModelNumber26
        {
            get { return _modelNumber26; }

            set
            {
                _modelNumber26 = value;
                RaisePropertyChanged("ModelNumber26");
            }
        }

        [Display("IsModelNumber")]
        public string ModelNumber27
        {
            get { return _modelNumber27; }

            set
            {
                _modelNumber27 = value;
                RaisePropertyChanged("ModelNumber27");
            }
        }

        /// <summary>
        /// Twenty-ninth piece, fourth from the end of the text.
        /// </summary>
        [Display("IsModelNumber")]
        public string ModelNumber28
        {
            get { return _modelNumber28; }

            set
            {
                _modelNumber28 = value;
                RaisePropertyChanged("ModelNumber28");
            }
        }

        [Display("IsModelNumber")]
        public string ModelNumber29
        {
            get { return _modelNumber29; }

            set
            {
                _modelNumber29 = value;
                RaisePropertyChanged("ModelNumber29");
            }
        }

        /// <summary>
        /// Thirty-first piece, next to last.
        /// </summary>
        [Display("IsModelNumber")]
        public string ModelNumber30
        {
            get { return _modelNumber30; }

            set
            {
                _modelNumber30 = value;
                RaisePropertyChanged("ModelNumber30");
            }
        }

        /// <summary>
        /// Last slot and last piece: a full text has 32 ';' separators, splits into 33 parts, and
        /// the empty 33rd part is the one the converter drops.
        /// </summary>
        [Display("IsModelNumber")]
        public string ModelNumber31
        {
            get { return _modelNumber31; }

            set
            {
                _modelNumber31 = value;
                RaisePropertyChanged("ModelNumber31");
            }
        }
    }
}
