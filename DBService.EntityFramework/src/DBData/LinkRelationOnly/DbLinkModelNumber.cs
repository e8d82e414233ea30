/*
 * Holds one model number that is tied to a main link record through LinkMainId, together with the
 * and/or logic for that model number. Each property setter stores its value and raises a change
 * notification named after the property. Copy and the copy constructor move all four fields
 * through those setters, so a copy raises four notifications.
 */
using DBService.Common;

namespace DBService.DBData.LinkRelationOnly
{
    public class DbLinkModelNumber : XmlStudioPropertyChanged
    {
        private int _linkModelNumberId;
        private int _linkMainId;
        private string _modelNumber;
        private int _modelNumberLogicType;
        /// <summary>
        ///     构造函数
        /// </summary>
        public DbLinkModelNumber()
        {
        }
        /// <summary>
        /// Copy constructor; the source must not be null, because Copy reads its members without a
        /// check.
        /// </summary>
        public DbLinkModelNumber(DbLinkModelNumber source)
        {
            Copy(source);
        }

        /// <summary>
        ///     主键
        /// </summary>
        public int LinkModelNumberId
        {
            get { return _linkModelNumberId; }
            set
            {
                _linkModelNumberId = value;
                RaisePropertyChanged("LinkModelNumberId");
            }
        }

        /// <summary>
        ///     联动主表Id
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
        ///     型号名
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

        /// <summary>
        ///     逻辑与或
        /// </summary>
        public int ModelNumberLogicType
        {
            get { return _modelNumberLogicType; }
            set
            {
                _modelNumberLogicType = value;
                RaisePropertyChanged("ModelNumberLogicType");
            }
        }

        /// <summary>
        ///     拷贝
        /// </summary>
        /// <param name="sourceLinkModelNumber">源记录</param>
        public void Copy(DbLinkModelNumber sourceLinkModelNumber)
        {
            // There is no null guard here, so a null source throws NullReferenceException on this
            // first read; fields are assigned in order, the key first.
            LinkModelNumberId = sourceLinkModelNumber.LinkModelNumberId;
            LinkMainId = sourceLinkModelNumber.LinkMainId;
            ModelNumber = sourceLinkModelNumber.ModelNumber;
            ModelNumberLogicType = sourceLinkModelNumber.ModelNumberLogicType;
        }

    }
}
