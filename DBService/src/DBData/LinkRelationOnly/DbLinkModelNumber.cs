/*
 * Holds one model-number entry of a link relation: its row id, the owning link's id, the model
 * number text and a logic type for it. Each setter raises change notification on every assignment.
 * Copy takes all four values from the source, and the copy constructor is built on it.
 */
using DBService.Common;
using static DBService.Common.EnumsDefine;

namespace DBService.DBData.LinkRelationOnly
{
    public class DbLinkModelNumber : XmlStudioPropertyChanged
    {
        #region 字段
        private int _linkModelNumberId;
        private int _linkMainId;
        private string _modelNumber;
        private int _modelNumberLogicType;



        #endregion

        #region 属性

        public int LinkModelNumberId
        {
            get { return _linkModelNumberId; }
            set
            {
                _linkModelNumberId = value;
                RaisePropertyChanged("LinkModelNumberId");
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

        public string ModelNumber
        {
            get { return _modelNumber; }
            set
            {
                _modelNumber = value;
                RaisePropertyChanged("ModelNumber");
            }
        }

        public int ModelNumberLogicType
        {
            get { return _modelNumberLogicType; }
            set
            {
                _modelNumberLogicType = value;
                RaisePropertyChanged("ModelNumberLogicType");
            }
        }

        #endregion

        #region 构造函数

        public DbLinkModelNumber()
        { }

        /// <summary>
        /// Copy has no null check, so a null source throws a NullReferenceException here.
        /// </summary>
        public DbLinkModelNumber(DbLinkModelNumber source)
        {
            Copy(source);
        }

        /// <summary>
        /// 拷贝
        /// </summary>
        /// <param name="sourceLinkModelNumber"></param>
        public void Copy(DbLinkModelNumber sourceLinkModelNumber)
        {
            // All four values are ints or a string, so after Copy the two objects share nothing
            // that can be changed through one of them.
            LinkModelNumberId = sourceLinkModelNumber.LinkModelNumberId;
            LinkMainId = sourceLinkModelNumber.LinkMainId;
            ModelNumber = sourceLinkModelNumber.ModelNumber;
            ModelNumberLogicType = sourceLinkModelNumber.ModelNumberLogicType;
        }

        #endregion
    }
}
