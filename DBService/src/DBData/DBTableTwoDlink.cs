/*
 * Holds a two-dimensional table link as bare integer ids: its own row id, the file and block ids
 * on the two-dimensional side, the file and block ids on the one-dimensional side, and a parameter
 * id. Each setter stores the value and raises change notification by string name on every
 * assignment, even of an equal value. UIDBTableTwoDlink keeps one of these and writes the ids into
 * it from its object-valued properties.
 */
using DBService.Common;

namespace DBService.DBData
{
    public class DBTableTwoDlink : XmlStudioPropertyChanged
    {
        private int _tableTwoDlinkDataId;


        private int _twoDimenFileId;

        private int _twoDimenBlockId;

        private int _oneDimenFileId;

        private int _oneDimenBlockId;

        private int _oneDimennameparamid;

        #region  Property

        public int TableTwoDlinkDataId
        {
            get { return _tableTwoDlinkDataId; }
            set
            {
                _tableTwoDlinkDataId = value;
                // The string passed must match the property name exactly, or bound listeners will
                // not see the change.
                RaisePropertyChanged("TableTwoDlinkDataId");
            }
        }
        public int TwoDimenFileId
        {
            get { return _twoDimenFileId; }
            set
            {
                _twoDimenFileId = value;
                RaisePropertyChanged("TwoDimenFileId");
            }
        }
        public int TwoDimenBlockId
        {
            get { return _twoDimenBlockId; }
            set
            {
                _twoDimenBlockId = value;
                RaisePropertyChanged("TwoDimenBlockId");
            }
        }
        public int OneDimenFileId
        {
            get { return _oneDimenFileId; }
            set
            {
                _oneDimenFileId = value;
                RaisePropertyChanged("OneDimenFileId");
            }
        }
        public int OneDimenBlockId
        {
            get { return _oneDimenBlockId; }
            set
            {
                _oneDimenBlockId = value;
                RaisePropertyChanged("OneDimenBlockId");
            }
        }
        public int OneDimennameparamid
        {
            get { return _oneDimennameparamid; }
            set
            {
                _oneDimennameparamid = value;
                RaisePropertyChanged("OneDimennameparamid");
            }
        }
        #endregion

    }
}
