/*
 * Holds one edit record for a linkage relation together with the CPS version tag attached to it,
 * and both classes raise a change notification from every setter. Each DbLinkRecord constructor
 * gives the record its own CpsVersionData. Copy then fills that instance from the source rather
 * than taking the source's object. CpsVersionData packs its version and date into one
 * "version@date" string with GetStoreString and reads such a string back with SetCpsVersionData,
 * so the two must keep the same separator and date format.
 */
using System;
using System.Globalization;
using DBService.Common;

namespace DBService.DBData.LinkRelationOnly
{
    /// <summary>
    ///     联动修改记录
    /// </summary>
    public class DbLinkRecord:XmlStudioPropertyChanged
    {
        private int _linkRecordId;

        private int _linkMainId;
        /// <summary>
        /// 配置内容归属
        /// </summary>
        private int _usedTo;

        private DateTime _time;

        private string _description;

        private string _editPerson;

        private string _respondPerson;

        /// <summary>
        /// CPS版本间隔
        /// </summary>
        private CpsVersionData _cpsVersionData;
        /// <summary>
        /// The CpsVersionData instance is created up front because Copy writes into it through
        /// CpsVersionData.Copy instead of assigning a new object.
        /// </summary>
        public DbLinkRecord()
        {
            CpsVersionData = new CpsVersionData();
        }

        public DbLinkRecord(DbLinkRecord source)
        {
            // This must come before Copy, which calls Copy on this instance; running Copy first
            // would find no CpsVersionData to fill.
            CpsVersionData = new CpsVersionData();
            Copy(source);
        }

        /// <summary>
        /// 联动修改记录ID
        /// </summary>
        public int LinkRecordId
        {
            get { return _linkRecordId; }
            set
            {
                _linkRecordId = value;
                RaisePropertyChanged("LinkRecordId");
            }
        }

        /// <summary>
        /// 联动关系记录主ID
        /// </summary>
        public int LinkMainId
        {
            get { return _linkMainId; }
            set
            {
                _linkMainId = value;
                RaisePropertyChanged("LinkMainId");
            }
        }

        /// <summary>
        /// 配置内容归属
        /// </summary>
        public int UsedTo
        {
            get { return _usedTo; }
            set
            {
                _usedTo = value;
                RaisePropertyChanged("UsedTo");
            }
        }
        /// <summary>
        /// 记录日期
        /// </summary>
        public DateTime Time
        {
            get { return _time; }
            set
            {
                _time = value;
                RaisePropertyChanged("Time");
            }
        }

        /// <summary>
        /// 修改描述
        /// </summary>
        public string Description
        {
            get { return _description; }
            set
            {
                _description = value;
                RaisePropertyChanged("Description");
            }
        }

        /// <summary>
        /// 修改人
        /// </summary>
        public string EditPerson
        {
            get { return _editPerson; }
            set
            {
                _editPerson = value;
                RaisePropertyChanged("EditPerson");
            }
        }

        /// <summary>
        /// 审核人
        /// </summary>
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
        /// <summary>
        /// 用sourceLinkRecord的数据拷贝this的数据
        /// </summary>
        /// <param name="sourceLinkRecord"></param>
        public void Copy(DbLinkRecord sourceLinkRecord)
        {
            // A null source leaves every property as it was and raises no notifications.
            if (sourceLinkRecord == null)
            {
                return;
            }
            LinkRecordId = sourceLinkRecord.LinkRecordId;
            LinkMainId = sourceLinkRecord.LinkMainId;
            UsedTo = sourceLinkRecord.UsedTo;
            Time= sourceLinkRecord.Time;
            Description = sourceLinkRecord.Description;
            EditPerson = sourceLinkRecord.EditPerson;
            RespondPerson = sourceLinkRecord.RespondPerson;
            // Values are copied into this record's own CpsVersionData, so later edits to the
            // source's version object do not reach this record; if the source's CpsVersionData is
            // null, that inner Copy returns and the current version and time stay.
            CpsVersionData.Copy(sourceLinkRecord.CpsVersionData);
        }
    }
    /// <summary>
    /// A CPS version string plus a date, with a conversion to and from the single "version@date"
    /// form used for storage.
    /// </summary>
    public class CpsVersionData:XmlStudioPropertyChanged
    {
        public CpsVersionData()
        {
            CpsVersion =string.Empty;
            // A fresh instance therefore has an empty version and the current local time, so its
            // stored form is "@" followed by today's short date.
            Time=DateTime.Now;
        }

        public void Copy(CpsVersionData sourceCpsVersionData)
        {
            if (sourceCpsVersionData == null)
            {
                return;
            }

            CpsVersion = sourceCpsVersionData.CpsVersion;
            Time = sourceCpsVersionData.Time;
        }
        /// <summary>
        /// CPS版本
        /// </summary>
        public string CpsVersion
        {
            get { return _cpsVersion; }
            set
            {
                _cpsVersion = value;
                RaisePropertyChanged("CpsVersion");
            }
        }
        /// <summary>
        /// 日期
        /// </summary>
        public DateTime Time
        {
            get { return _time; }
            set
            {
                _time = value;
                RaisePropertyChanged("Time");
            }
        }
        private string _cpsVersion;
        private DateTime _time;

        /// <summary>
        /// Produces "version@shortdate". Version V1.2 becomes "V1.2@" followed by the short date.
        /// The time of day is dropped, and the date is written in the invariant culture's format.
        /// </summary>
        public string GetStoreString()
        {
            // The "d" format with the invariant culture gives month/day/four-digit-year, and
            // SetCpsVersionData parses with the same culture so the round trip does not depend on
            // the machine's locale.
            var dateTimeString = Time.ToString("d", CultureInfo.InvariantCulture);
            var cpsVersionString = string.Format("{0}@{1}", CpsVersion, dateTimeString);
            return cpsVersionString;
        }


        public void SetCpsVersionData(string cpsVersionString)
        {
            try
            {
                // Piece 0 becomes the version and piece 1 the date; any pieces after a second '@'
                // are ignored, and a string with no '@' makes the index into piece 1 throw before
                // anything is assigned.
                var gropStrings = cpsVersionString.Split('@');
                // Parsed in the invariant culture GetStoreString writes, before CpsVersion is
                // assigned, so a parse failure leaves both the version and Time unchanged.
                var dateTime = DateTime.Parse(gropStrings[1], CultureInfo.InvariantCulture);
                // Version and time are set one after the other, so two separate change
                // notifications follow a successful parse.
                CpsVersion = gropStrings[0];
                Time = dateTime;
            }
            catch (Exception e)
            {
                // Nothing is handled here: a null argument, a missing '@' or an unparsable date
                // surface to the caller as the same exception object.
                throw e;
            }
           
        }
    }

}
