/*
 * Holds one link record as bindable properties that raise a change notification on each set, and
 * owns a CpsVersionData holding a version string and its time of use. Both constructors create
 * that nested object first, because Copy writes into the existing CpsVersionData instead of
 * replacing it, so a copied record never shares that instance with its source.
 */
using System;
using DBService.Common;

namespace DBService.DBData.LinkRelationOnly
{
    public class DbLinkRecord : XmlStudioPropertyChanged
    {
        private int _linkRecordId = default(int);
        private int _linkMainId = default(int);
        private int _usedTo = default(int);
        private DateTime _time = default(DateTime);
        private string _description = default(string);
        private string _editPerson = default(string);
        private string _respondPerson = default(string);
        /// <summary>
        /// Starts as null, and both constructors replace it. Copy dereferences it, so it must not
        /// be null when Copy is called.
        /// </summary>
        private CpsVersionData _cpsVersionData = default (CpsVersionData);

        public DbLinkRecord()
        {
            CpsVersionData = new CpsVersionData();
        }

        public DbLinkRecord(DbLinkRecord source)
        {
            // This must be created before Copy runs, because Copy writes into the existing nested
            // object rather than assigning a new one.
            CpsVersionData = new CpsVersionData();
            Copy(source);
        }

        public int LinkRecordId
        {
            get { return _linkRecordId; }
            set
            {
                _linkRecordId = value;
                RaisePropertyChanged("LinkRecordId");
            }
        }

        public int LinkMainId
        {
            get { return _linkMainId; }
            set
            {
                _linkMainId = value;
                RaisePropertyChanged("LinkMainId");
            }
        }

        public int UsedTo
        {
            get { return _usedTo; }
            set
            {
                _usedTo = value;
                RaisePropertyChanged("UsedTo");
            }
        }

        public DateTime Time
        {
            get { return _time; }
            set
            {
                _time = value;
                RaisePropertyChanged("Time");
            }
        }

        public string Description
        {
            get { return _description; }
            set
            {
                _description = value;
                RaisePropertyChanged("Description");
            }
        }

        public string EditPerson
        {
            get { return _editPerson; }
            set
            {
                _editPerson = value;
                RaisePropertyChanged("EditPerson");
            }
        }

        public string RespondPerson
        {
            get { return _respondPerson; }
            set
            {
                _respondPerson = value;
                RaisePropertyChanged("RespondPerson");
            }
        }

        public CpsVersionData CpsVersionData
        {
            get { return _cpsVersionData; }
            set
            {
                _cpsVersionData = value;
                RaisePropertyChanged("CpsVersionData");
            }
        }

        /// <summary>复制LinkRecord</summary>
        public void Copy(DbLinkRecord sourceLinkRecord)
        {
            if (sourceLinkRecord == null)
            {
                return;
            }

            // Each setter raises a change notification, so the seven direct assignments raise
            // seven events in this order.
            LinkRecordId = sourceLinkRecord.LinkRecordId;
            LinkMainId = sourceLinkRecord.LinkMainId;
            UsedTo = sourceLinkRecord.UsedTo;
            // This is the record's own Time, separate from CpsVersionData.Time, and it is copied
            // as a full DateTime.
            Time = sourceLinkRecord.Time;
            Description = sourceLinkRecord.Description;
            EditPerson = sourceLinkRecord.EditPerson;
            RespondPerson = sourceLinkRecord.RespondPerson;
            // Values are copied into the existing nested object, so CpsVersionData raises its own
            // CpsVersion and Time notifications, while this record raises none for CpsVersionData.
            // A null source CpsVersionData leaves the current values in place.
            CpsVersionData.Copy(sourceLinkRecord.CpsVersionData);
            
        }
    }
}
