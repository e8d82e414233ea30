/*
 * Holds one linkage relation: its ids, type codes, title, description, and who saved it and when.
 * It also keeps four observable child collections for model numbers, initiative params, passivity
 * params and edit records. Copy takes every scalar from a source and gives this object new
 * collections that hold the source's elements, so the child objects themselves are shared between
 * the two. SetLinkPropertyLinkMainId pushes this record's LinkMainId down into every child, and
 * the two lookup methods return the first child whose DBParam Id matches. DbUnionLink and its
 * nested Match class are plain holders for a param pair and its value matchings.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using DBService.DBData.OtherData;

namespace DBService.DBData.LinkRelationOnly
{
    /// <summary>
    ///     联动关系主记录
    /// </summary>
    public class DbLinkRelationMain:Common.XmlStudioPropertyChanged
    {
        private int _linkMainId;

        private int _id;

        /// <summary>
        /// 联动关系类型
        /// </summary>
        private int _linkRelationType;
        /// <summary>
        /// 主动者逻辑类型
        /// </summary>
        private int _initiativeLogicType;
        /// <summary>
        /// 被动者逻辑类型
        /// </summary>
        private int _passivityLogicType;
        /// <summary>
        /// 记录保存时间
        /// </summary>
        private DateTime _savedTime;

        private string _savedPerson;

        private string _linkTitle;
        private string _complexDesCription;

        private ObservableCollection<DbLinkModelNumber> _linkModelNumberCollection;
        private ObservableCollection<DbLinkInitiativeParam> _initiativeParams;
        private ObservableCollection<DbLinkPassivityParam> _passivityParams;
        private ObservableCollection<DbLinkRecord> _linkRecords;
        /// <summary>
        /// All four collections start empty here so the loops in SetLinkPropertyLinkMainId and the
        /// lookup methods can run on a new object without null checks.
        /// </summary>
        public DbLinkRelationMain()
        {
            _linkModelNumberCollection = new ObservableCollection<DbLinkModelNumber>();
            _initiativeParams = new ObservableCollection<DbLinkInitiativeParam>();
            _passivityParams = new ObservableCollection<DbLinkPassivityParam>();
            _linkRecords=new ObservableCollection<DbLinkRecord>();

        }

        /// <summary>
        /// This constructor does not run the default one, so the collections come only from Copy;
        /// with a null source Copy returns early and all four collections stay null.
        /// </summary>
        public DbLinkRelationMain(DbLinkRelationMain source)
        {
            Copy(source);
        }

        /// <summary>
        /// 联动关系主记录ID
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
        /// 外部ID
        /// </summary>
        public int Id
        {
            get { return _id; }
            set
            {
                _id = value;
                RaisePropertyChanged("Id");
            }
        }

        /// <summary>
        /// 联动关系类型
        /// </summary>
        public int LinkRelationType
        {
            get { return _linkRelationType; }
            set
            {
                _linkRelationType = value;
                RaisePropertyChanged("LinkRelationType");
            }
        }

        /// <summary>
        /// 主动者逻辑类型数值
        /// </summary>
        public int InitiativeLogicType
        {
            get { return _initiativeLogicType; }
            set
            {
                _initiativeLogicType = value;
                RaisePropertyChanged("InitiativeLogicType");
            }
        }

        /// <summary>
        /// 被动者逻辑类型数值
        /// </summary>
        public int PassivityLogicType
        {
            get { return _passivityLogicType; }
            set
            {
                _passivityLogicType = value;
                RaisePropertyChanged("PassivityLogicType");
            }
        }
        /// <summary>
        /// 联动标题
        /// </summary>
        public string LinkTitle
        {
            get
            {
                return _linkTitle;
            }
            set
            {
                _linkTitle = value;
                this.RaisePropertyChanged(() => LinkTitle);
            }
        }
        /// <summary>
        /// 关系描述
        /// </summary>
        public string ComplexDesCription
        {
            get
            {
                return _complexDesCription;
            }
            set
            {
                _complexDesCription = value;
                this.RaisePropertyChanged(() => ComplexDesCription);
            }
        }
        



        /// <summary>
        /// 记录保存时间
        /// </summary>
        public DateTime SavedTime
        {
            get { return _savedTime; }
            set
            {
                _savedTime = value;
                RaisePropertyChanged("SavedTime");
            }
        }
        /// <summary>
        /// 保存者
        /// </summary>
        public string SavedPerson
        {
            get { return _savedPerson; }
            set
            {
                _savedPerson = value;
                RaisePropertyChanged("SavedPerson");
            }
        }

        /// <summary>
        /// 联动机型序列集合
        /// </summary>
        public ObservableCollection<DbLinkModelNumber> LinkModelNumberCollection
        {
            get { return _linkModelNumberCollection; }
            set
            {
                _linkModelNumberCollection = value;
                RaisePropertyChanged("LinkModelNumberCollection");
            }
        }

        /// <summary>
        /// 联动主动者记录集合
        /// </summary>
        public ObservableCollection<DbLinkInitiativeParam> InitiativeParams
        {
            get { return _initiativeParams; }
            set
            {
                _initiativeParams = value;
                RaisePropertyChanged("InitiativeParams");
            }
        }

        /// <summary>
        /// 联动被动者记录
        /// </summary>
        public ObservableCollection<DbLinkPassivityParam> PassivityParams
        {
            get { return _passivityParams; }
            set
            {
                _passivityParams = value;
                RaisePropertyChanged("PassivityParams");
            }
        }

        /// <summary>
        /// 联动修改记录集合
        /// </summary>
        public ObservableCollection<DbLinkRecord> LinkRecords
        {
            get { return _linkRecords; }
            set
            {
                _linkRecords = value;
                RaisePropertyChanged("LinkRecords");
            }
        }

        /// <summary>
        /// The result depends only on LinkRelationType: null when it is not the UnionLink value,
        /// otherwise a new list that this method leaves empty.
        /// </summary>
        public List<DbUnionLink> GetUnionLinks()
        {
            if (LinkRelationType != (int)DBService.Common.EnumsDefine.LinkRelationType.UnionLink) return null;

            return new List<DbUnionLink>();

        }
        /// <summary>
        /// 作用：将sourceLinkRelationMain拷贝给this。效果：this下的所有值类型属性和字符类型属性，均等于sourceLinkRelationMain中对应的属性值,this下所有的集合类型内部记录也为对应sourceLinkRelationMain的对应记录
        /// </summary>
        /// <param name="sourceLinkRelationMain"></param>
        public void Copy(DbLinkRelationMain sourceLinkRelationMain)
        {
            if (sourceLinkRelationMain==null)
            {
                return;
            }
            // Each scalar is assigned through its property, so every assignment raises its own
            // change notification in this order.
            LinkMainId = sourceLinkRelationMain.LinkMainId;
            Id= sourceLinkRelationMain.Id;
            LinkRelationType = sourceLinkRelationMain.LinkRelationType;
            InitiativeLogicType = sourceLinkRelationMain.InitiativeLogicType;
            PassivityLogicType = sourceLinkRelationMain.PassivityLogicType;
            SavedTime = sourceLinkRelationMain.SavedTime;
            SavedPerson = sourceLinkRelationMain.SavedPerson;
            LinkTitle = sourceLinkRelationMain.LinkTitle;
            ComplexDesCription = sourceLinkRelationMain.ComplexDesCription;
            // The collection objects are new, but the element references are the source's, so
            // editing a model number or param through either object shows in both, while adding or
            // removing items does not; a null source collection makes ToList throw.
            LinkModelNumberCollection = new ObservableCollection<DbLinkModelNumber>(sourceLinkRelationMain.LinkModelNumberCollection.ToList());
            InitiativeParams = new ObservableCollection<DbLinkInitiativeParam>(sourceLinkRelationMain.InitiativeParams.ToList());
            PassivityParams = new ObservableCollection<DbLinkPassivityParam>(sourceLinkRelationMain.PassivityParams.ToList());
            LinkRecords = new ObservableCollection<DbLinkRecord>(sourceLinkRelationMain.LinkRecords.ToList());
        }


        /// <summary>
        /// 设置联动关系的主动者，被动者，修改记录的联动主表ID属性
        /// </summary>
        public void SetLinkPropertyLinkMainId()
        {
            // Children keep their own copy of LinkMainId, so this must run again whenever
            // LinkMainId changes; with LinkMainId 7, every model number, initiative param,
            // passivity param and record ends with LinkMainId 7.
            foreach (var modelNumber in LinkModelNumberCollection)
            {
                modelNumber.LinkMainId = LinkMainId;
            }
            // Because Copy shares child objects, running this on a copy also rewrites the
            // LinkMainId seen through the source's collections.
            foreach (var initiativeParam in InitiativeParams)
            {
                initiativeParam.LinkMainId = LinkMainId;
            }
            foreach (var passivityParam in PassivityParams)
            {
                passivityParam.LinkMainId = LinkMainId;
            }
            foreach (var linkRecord in LinkRecords)
            {
                linkRecord.LinkMainId = LinkMainId;
            }
        }


       /// <summary>
        /// 获得一综合联动模块中包含的某个参数的联动主动参数项数据
       /// </summary>
       /// <param name="paramId"></param>
       /// <returns></returns>
        public DbLinkInitiativeParam GetDbLinkInitiativeParam(int paramId)
        {
            // Matches on the Id of each entry's InitiativeParam; with duplicates the first in
            // collection order wins, no match gives null, and an entry whose InitiativeParam is
            // null throws during the search.
            var dbLinkInitiativeParam =
                InitiativeParams.FirstOrDefault(x => x.InitiativeParam.Id == paramId);

            return dbLinkInitiativeParam;
        }

        /// <summary>
        /// 获得一综合联动模块中包含的某个参数的联动被动参数项数据
        /// </summary>
        /// <param name="paramId"></param>
        /// <returns></returns>
        public DbLinkPassivityParam GetDbLinkPassivityParam(int paramId)
        {
            // Same rule as the initiative lookup but over PassivityParams and their PassivityParam
            // Id; no match returns null.
            var dbLinkInitiativeParam =
                PassivityParams.FirstOrDefault(x => x.PassivityParam.Id == paramId);

            return dbLinkInitiativeParam;
        }
    }
    /// <summary>
    /// Pairs an initiative and a passivity DBParam with a list of matchings; Matchings is not
    /// created here and stays null until a caller sets it.
    /// </summary>
    public class DbUnionLink
    {
        public DBParam InitiativeParam { get; set; }

        public DBParam PassivityParam { get; set; }

        public List<Match> Matchings { get; set; }

        /// <summary>
        /// One matching row: a position, an initiative param value and the id of the union member
        /// it maps to.
        /// </summary>
        public class Match
        {
            public int Index { get; set; }

            public int InitiativeParamValue { get; set; }

            public int UnionMemberId { get; set; }

        }
    }
}
