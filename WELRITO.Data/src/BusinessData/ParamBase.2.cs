/*
 * Wraps one configuration parameter built from a DBParam record. It copies the record's fields,
 * chooses a ParamUiType from the data unit type, length and range strings, and keeps the current
 * RAM value in a CommonObject. Range strings go from CopyRange or SetRange into PBRanges.
 * ParseRange turns them into a CollectionRange of RAM/label pairs and IncreaseRangeDatas of
 * stepped numeric ranges, and these in turn fix the UI type and the Min, Max and step. Text typed
 * in the UI goes through UiValue or SetUIValue, is routed by UiType in AnalysisParamUiType, and
 * ends in SetRamValue, which stores the value and raises the static, per-instance and union change
 * notifications. GetUIValue maps the stored value back to display text and updates
 * ValidationResult as it does so.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using DotNet.Language;
using WELRITO.Data.Helpers;
using WELRITO.Data.Language;
using WELRITO.Data.Params;
using DBService.DBData;
using DBService.Common;
using WELRITO.Data.DialService;
using System.Text.RegularExpressions;
using System.Collections.ObjectModel;

namespace WELRITO.Data.BusinessData
{
    /// <summary>
    /// Exposes change notification for Enable, IsAllowEdit, Visiable, UiValue and UIValues. Dispose
    /// releases the range containers and the DBParam this instance was built from.
    /// </summary>
    public class ParamBase : IDisposable , INotifyPropertyChanged
    {
        /// <summary>
        /// Guards Dispose(bool) so the managed cleanup runs at most once, whether it is reached
        /// through Dispose() or through the finalizer.
        /// </summary>
        private bool disposed = false;

        #region  delegate

        /// <summary>
        /// Passed unchanged to CalcDialId_MPT1343 in CheckDialTypeValue. Assigned directly or
        /// through SetFunc with FuncType.GetUserIdByAirID_Func.
        /// </summary>
        public Func<Int32, DialIdType, string> MPT1343GetUserIdByAirID_Func;
        /// <summary>
        /// Read by every CPSX dial path: CheckDialTypeValue, CheckP3DialTypeUiValue and
        /// SetP3ParamBaseValue. When it is null, those paths pass a null schedule list to the dial
        /// calculation.
        /// </summary>
        public Func<List<CPSXSchedule>> GetCPSXSchedules;
        /// <summary>
        /// Passed to CalcAirId_MPT1343 when a UI value is checked or stored for an MPT1343 dial
        /// rule.
        /// </summary>
        public Func<string, DialIdType, bool, bool> DialIdIsUseable;

        #endregion

        #region DialIdType DialRuleType

        /// <summary>
        /// Selects the DialBase through DialBaseHelper.GetDialBase in every dial check and setter.
        /// AdjustParamUiType reads it only during Init, so a value assigned later changes UiType
        /// only if Init runs again.
        /// </summary>
        public DialRuleType DialRuleType { get; set; }
        /// <summary>
        /// Handed to every dial calculation (CalcDialId*, CalcAirId*, SetMPT1343IDAttachInfo). It
        /// decides which kind of id the text is converted to.
        /// </summary>
        public DialIdType DialIdType { get; set; }
        /// <summary>
        /// CustomizedPhoneScanning
        /// </summary>
        public bool IsCustomizedPhoneDial { get; set; }

        #endregion

        #region Func

        /// <summary>
        /// Consulted only by CheckP3DialTypeUiValue while ActionType is CheckUiValue. A true result
        /// there makes the UI check fail before any dial calculation runs.
        /// </summary>
        public Func<string, bool> FuncReturn { get; set; }
        private ActionType _actionType; //动作类型

        /// <summary>
        /// 界面附加信息
        /// </summary>
        public IParamBaseAttachInfo UiAttachInformation;

        /// <summary>
        /// Compared with ActionType.CheckUiValue in CheckP3DialTypeUiValue to decide whether
        /// FuncReturn is consulted first.
        /// </summary>
        public ActionType ActionType
        {
            get { return _actionType; }
            set { _actionType = value; }
        }

        /// <summary>
        /// 設置方法
        /// </summary>
        /// <param name="funcType"></param>
        /// <param name="func"></param>
        public void SetFunc(FuncType funcType, Delegate func)
        {
            // Each case casts with "as", so a delegate with a different signature stores null
            // instead of throwing. FuncType values not listed here are ignored and leave every
            // field unchanged.
            switch (funcType)
            {
                case FuncType.GetUserIdByAirID_Func:
                    MPT1343GetUserIdByAirID_Func = func as Func<Int32, DialIdType, string>;
                    break;
                case FuncType.GetCPSXSchedules:
                    GetCPSXSchedules = func as Func<List<CPSXSchedule>>;
                    break;
                case FuncType.DialIdIsUseable:
                    DialIdIsUseable = func as Func<string, DialIdType, bool, bool>;
                    break;
                case FuncType.FuncReturn:
                    FuncReturn = func as Func<string, bool>;
                    break;
            }
        }

        #endregion

        /// <summary>
        /// 验证集的正则表达式
        /// </summary>
        public string RegexString { get; set; }

        /// <summary>
        /// 是否包含系统保留特殊字符
        /// </summary>
        public bool IsReservedSpecial { get; set; }

        /// <summary>
        /// 是否允许数值为空
        /// </summary>
        public bool IsAllowValueEmpty { get; set; }

        /// <summary>
        /// Stored for callers; no method in this class reads it.
        /// </summary>
        public string EndInputRegexString { get; set; }
        /// <summary>
        /// 是否允许改变输入方式（常规、ASCII、BCD）
        /// </summary>
        public bool CanChangeInputMethod { get; set; }
        /// <summary>
        /// 是否显示参数的取值范围
        /// </summary>
        public bool IsShowPointValueRange { get; set; }
        /// <summary>
        /// 自定义范围，用于CPS.PadLeftString0类型的参数
        /// </summary>
        public List<string> CustomRanges { get; set; }

        #region private member

        #region String GeneralString Numer Range Regex

        /// <summary>
        /// Range strings keyed by the DB range id (CopyRange), by position (SetRange with a list)
        /// or by Int32.MinValue (SetRange with one string). ParseRange walks its values and ignores
        /// the keys.
        /// </summary>
        private Dictionary<int, string> _paramRanges;
        /// <summary>
        /// Discrete RAM-value/label pairs. ParseRange replaces it, and so does SetRange with a
        /// dictionary. The string-range, checkbox and mixed setters and getters use it to translate
        /// between labels and RAM values.
        /// </summary>
        private CollectionRange _collectionRanges;
        /// <summary>
        /// Stepped numeric ranges produced by ParseRange. ReSetRange derives _min, _max and
        /// _increase from them, and the numeric setters use them to convert between UI and RAM
        /// values.
        /// </summary>
        private IncreaseRangeDatas _increaseRanges;

        #endregion

        #region UI relational

        /// <summary>
        /// Backing field for Visiable. InitVisualState and ModelNumberChanged compute it from
        /// Visible and the delete flag.
        /// </summary>
        private bool _visiable;
        /// <summary>
        /// 是否可用
        /// </summary>
        private bool _isEnable = true;
        private bool _isAllowEdit = true;
        /// <summary>
        /// InitType sets these three bounds from the data unit type, and ReSetRange overwrites them
        /// from the increase ranges. For string and BCD types all three are null.
        /// </summary>
        private CommonObject _min;
        private CommonObject _max;
        private CommonObject _increase;

        /// <summary>
        /// Holds the UiValue that was current when the last MPT1343 UI check succeeded. SetUIValue
        /// compares new text with it to decide whether to notify or to restore an Exist error.
        /// </summary>
        private string _prevUiValue;
        #endregion
        /// <summary>
        /// The string "ValueChanged" makes the UiValue setter and SetUIValue proceed and notify
        /// even when the text is unchanged. A bool true makes password-style parameters show their
        /// real value instead of "****".
        /// </summary>
        private Object _tag;       

        #endregion

        #region Public Meber
        /// <summary>
        /// The record this instance was built from. It stays null when the parameterless
        /// constructor is used, and Init then allows empty values.
        /// </summary>
        private DBParam _dbParam;

        /// <summary>
        /// Assigned per instance. DeepClone replaces it because MemberwiseClone would otherwise
        /// copy the original's id.
        /// </summary>
        public uint UniqueId = UniqueIdHelper.NewUniqueId();
        
        private ParamUiType _uiType;
        /// <summary>
        /// Static, so one subscriber receives changes from every instance. SetUIValue and
        /// RefreshComplex invoke it with this parameter and a second string argument.
        /// </summary>
        public static Action<ComplexParamBaseChangedEventArgs> ComplexParamBaseChangedValueHandler;
        /// <summary>
        /// Static handler invoked by SetRamValue only when broadcasting is requested and
        /// CurrentObject was replaced. The event args carry the previous CurrentObject.
        /// </summary>
        public static Action<ParamValueChangedEventArgs> ParamBaseChangedValueHandler;

        /// <summary>
        /// 处理
        /// </summary>
        public static Action<ParamBase, int> TranslateEvent;

        /// <summary>
        /// Invoked by every SetRamValue call that produces a non-null CurrentObject, whether or not
        /// broadcasting was requested.
        /// </summary>
        public Action<ParamBase> UniqueParamBaseUIValueEventHandler;

        /// <summary>
        /// 快速关联和CFS关联等绑定下来的方法
        /// </summary>
        public DelegateReference ParamValueChangedListener;

        /// <summary>
        /// Both results are created lazily by their properties. Setting either property to null
        /// makes the next read create a fresh result.
        /// </summary>
        private ValidateResult _validationResult;
        private ValidateResult _uiValidateResult;
        
        #endregion

        #region IDispose
        public void Dispose()
        {
            // Suppresses the finalizer after the managed cleanup, so Dispose(false) does not run a
            // second time.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                // disposing is true only on the Dispose() path. The finalizer skips the managed
                // cleanup because the objects it references may already have been finalized.
                if (disposing)
                {
                    DisposeManagedResource();
                }
                DisposeUnMangagedResource();
            }
            disposed = true;
        }

        /// <summary>
        /// Overrides can release more state and should call this method so the shared fields below
        /// are still cleared.
        /// </summary>
        protected virtual void DisposeManagedResource()
        {
            //挨个清空属性和字段

            // Free other state (managed objects).             
            UniqueParamBaseUIValueEventHandler = null;
            ParamValueChangedListener = null;

            // Clears the dictionary before dropping it. Any caller still holding the reference
            // from PBRanges sees it empty.
            if (PBRanges != null) { PBRanges.Clear(); PBRanges = null; }
            _increaseRanges = null;
            CurrentObject = null;
            _max = null;
            _min = null;
            _increase = null;

            _validationResult = null;
          

            //Collection Disposing
            if (CollectionRange != null) { CollectionRange.Clear(); CollectionRange = null; }
            // _dbParam is the object given to the constructor, so disposing this instance also
            // passes that same DBParam to DisposeDBParam.DBParamDispose.
            if (_dbParam != null) { DisposeDBParam.DBParamDispose(_dbParam); _dbParam = null; }
        }

        protected virtual void DisposeUnMangagedResource()
        {
            // Release your own state (unmanaged objects).
            // Set large fields to null.
        }

        ~ParamBase()
        {
            Dispose(false);
        }

        #endregion    


        #region Public Function

        /// <summary>
        /// 設置參數的選定範圍
        /// </summary>
        public void SetRange(IList<string> rangeDescs, bool refreshUI = true)
        {
            // A null list leaves the existing ranges untouched. Otherwise the dictionary is
            // rebuilt: first the entries that also appear in _PBRangeInitOrders, in that DB order,
            // then the remaining entries in caller order. For example, with init orders [A, B, C]
            // and rangeDescs [C, X, A], the result is {0:A, 1:C, 2:X}.
            if(rangeDescs == null)
                return;
            _paramRanges = new Dictionary<int, string>();
            int key = 0;
            foreach (string item in _PBRangeInitOrders)
            {
                if (rangeDescs.Contains(item))
                {
                    _paramRanges.Add(key++, item);
                }
            }
            foreach (var item in rangeDescs)
            {
                if (!_PBRangeInitOrders.Contains(item))
                {
                    _paramRanges.Add(key++, item);
                }
            }
            // Reparsing may change UiType, CollectionRange, IncreaseRangeDatas and the
            // Min/Max/step bounds.
            ParseRange();
        }

        /// <summary>
        /// 設置範圍
        /// </summary>
        /// <param name="range"></param>
        public virtual void SetRange(string range, bool refreshUI = true)
        {
            // Replaces all ranges with the single string under the key Int32.MinValue. ParseRange
            // ignores keys, so the key only keeps this entry apart from the real range ids.
            _paramRanges = new Dictionary<int, string>();
            _paramRanges.Add(Int32.MinValue, range);

            ParseRange();
        }

        /// <summary>
        /// 采用字典设置集合类型的值   
        /// </summary>
        /// <param name="rangeDir">key为RamValueString,Value为UiValue</param>
        /// <param name="refreshUI"></param>
        public void SetRange(IDictionary<string, string> rangeDir, bool refreshUI = true)
        {
            if(rangeDir == null)
                return;
            // Any UI type other than the two string-range types is switched to UiStringRangesType
            // before the collection is built, so the parameter then uses label-based setters.
            if (ParamUiType.UiStringRangesType != this.UiType && this.UiType != ParamUiType.UiStringRangesCanEditType)
            {
                SetUiType(ParamUiType.UiStringRangesType);
            }
            // Reference comparison: passing the same dictionary instance again skips the rebuild
            // and the notification, while an equal but separate dictionary rebuilds.
            if ( CollectionRange != null && CollectionRange.Values == rangeDir)
            {
                return;
            }
            CollectionRange = new CollectionRange();
            CollectionRange.SetRange(rangeDir);
            // Notifies binders of UIValues so a bound drop-down reloads its items.
            RaisePropertyChanged("UIValues");
        }

        /// <summary>
        /// 绑定下拉列表集合值
        /// </summary>
        public ICollection<string> UIValues
        {
            get
            {
                // Returns a new empty list when there is no collection range, so binders never
                // receive null.
                if (CollectionRange == null)
                    return new List<string>();
                return CollectionRange.GetUIDatas();
            }
        }    

        /// <summary>
        /// ValueChanged
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Binding notification shared by the property setters and the value setters.
        /// </summary>
        public void RaisePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        #region Attribute

        #region DB
        /// <summary>
        /// 设置或获取数据库中的参数
        /// </summary>
        public DBParam DBParam
        {
            get { return _dbParam; }
        }

        /// <summary>
        /// 设置获取数据库中的参数ID
        /// </summary>
        public int Id
        {
            get;
            set;
        }

        /// <summary>
        /// 获取或设置数据库中的参数长度
        /// </summary>
        public int Len
        {
            get;
            set;
        }

        /// <summary>
        /// 获取或设置数据库中的参数数据类型
        /// </summary>
        public int DataUnitType
        {
            get;
            set;
        }

        /// <summary>
        /// 获得或设置 中文英文的默认值
        /// </summary>
        public string DefaultValueCn { get; set; }
        public string DefaultValueEn { get; set; }

        public string DefaultValue
        {
            get
            {
                // Language 0 selects the Chinese default. The setter writes only the field for the
                // current language and leaves the other one as it was.
                return (LanguageSetting.CurrentLanguage == 0 ? DefaultValueCn : DefaultValueEn);
            }
            set
            {
                if (LanguageSetting.CurrentLanguage == 0) DefaultValueCn = value;
                else DefaultValueEn = value;
            }
        }

        /// <summary>
        /// 获得或设置 中文英文的别名
        /// </summary>
        public string AliasCn { get; set; }
        public string AliasEn { get; set; }

        /// <summary>
        /// 获得或设置 DuplicationFlag  
        /// </summary>
        public bool IsDuplication { get; set; }

        /// <summary>
        /// 获得或设置 IdentityFlag  
        /// </summary>
        public bool IsIdentity { get; set; }
        /// <summary>
        /// UI显示索引
        /// </summary>
        public int UIindex { get; set; }

        /// <summary>
        /// 获取参数可见状态
        /// </summary>
        public int Visible { get; set; }

        /// <summary>
        /// 获取参数是否删除
        /// </summary>
        public bool IsDeleted { get; private set; }

        /// <summary>
        /// 获得DB中ParamUnit
        /// </summary>
        public string ParamUnit { get; private set; }

        /// <summary>
        /// 获得DB中ParamId
        /// </summary>
        public int ParamId { get; private set; }

        /// <summary>
        /// 获得DB中Index
        /// </summary>
        public int Index { get; private set; }

        /// <summary>
        /// 是否是辅助参数
        /// </summary>
        public bool IsAssistParam { get; private set; }

        /// <summary>
        /// 获得或设置DB中的CanBeNull
        /// </summary> 
        public bool CanBeNull { get; private set; }

        /// <summary>
        /// 中文的选定范围
        /// </summary>
        public ObservableCollection<DbDefaultRangeValue> RangeCns { get; private set; }

        /// <summary>
        /// 英文的选定范围
        /// </summary>
        public ObservableCollection<DbDefaultRangeValue> RangeIxsanix { get; private set; }

        /// <summary>
        /// 子参数
        /// </summary>
        public ObservableCollection<DBParam> ChildMembers { get; private set; }

        /// <summary>
        /// 根据当前语言返回参数的别名
        /// </summary>
        public string Alias
        {
            get
            {
                // Uses LanguagePackage.CurrentLanguageType, while DefaultValue uses
                // LanguageSetting.CurrentLanguage. The two properties follow different language
                // settings.
                if ("zh-CN" == LanguagePackage.CurrentLanguageType)
                    return AliasCn;
                else
                    return AliasEn;
            }
        }

        public ParamUiValueFormatInfo UiValueFormatInfo { set; get; }
        #endregion

        /// <summary>
        /// 复制参数，并重新生成唯一标识
        /// </summary>
        public ParamBase DeepClone(bool isRefresh = false)
        {
            // MemberwiseClone is shallow: the ranges, CurrentObject, _dbParam, delegates and
            // PropertyChanged subscribers are shared with the original. Setting both results to
            // null makes their getters create fresh ones, so the clone starts with no validation
            // errors.
            ParamBase param = MemberwiseClone() as ParamBase;
            param.ValidationResult = null;
            param.UIValidateResult = null;
            param.UniqueId = UniqueIdHelper.NewUniqueId();
            return param;
        }

        /// <summary>
        /// 机型改变时根据新的数据库参数刷新范围、缺省值和可见状态
        /// </summary>
        public void ModelNumberChanged(DBParam dbparam, bool isNewTemplate = false)
        {
            // A null record leaves everything unchanged. Otherwise only ranges, defaults,
            // visibility and possibly the value are refreshed; InitType and the other Init steps
            // do not run again.
            if (dbparam == null)
                return;

            // CopyRange rebuilds PBRanges from the new record. If that record has no ranges for
            // the current language, the old PBRanges stay and are parsed again below.
            CopyRange(dbparam);
            RaiseTranslateEvent(1);
            ParseRange();

            // Compared before the defaults are overwritten on the next lines, against the new
            // record's default for the current language.
            bool isDefaultValueChanged = DefaultValue != (LanguageSetting.CurrentLanguage == 0 ? dbparam.DefaultValueCn : dbparam.DefaultValueEn);
            // Same rule as InitVisualState, but it reads the new record's Visible and DeleteFlag,
            // so the result reflects the new model.
            bool visiable = LanguageSetting.CurrentCpsVersion == (int) CPSVersionType.V1_5
                           ? (dbparam.Visible != 1 && dbparam.Visible != 5 && dbparam.Visible != 6 && dbparam.DeleteFlag == 0)
                           : ((dbparam.Visible == 0 || dbparam.Visible == 3 || dbparam.Visible == 4) && dbparam.DeleteFlag == 0);
            DefaultValueCn = dbparam.DefaultValueCn;
            DefaultValueEn = dbparam.DefaultValueEn;
            // && binds tighter than ||: the value is reset when it fails CheckRamValue under the
            // new ranges, or when the default changed and this is a new template. For example, a
            // value that is still valid with a changed default is kept unless isNewTemplate is
            // true.
            if (!CheckRamValue(Value) || isDefaultValueChanged && isNewTemplate)
            {
                // The Value setter calls SetRamValue with broadcasting on, so listeners and the
                // union manager see the reset.
                Value = DefaultValue;
            }
            Visiable = visiable;
            Visible = dbparam.Visible;
        }

        /// <summary>
        /// Reading UiValue here runs GetUIValue, which can change ValidationResult.
        /// </summary>
        public override string ToString()
        {
            return string.Format(" Id:{0} AliasCn: {1} AliasEn: {2} Value: {3} UiValue: {4} Enable: {5} UiType: {6}",
                                 Id, AliasCn, AliasEn, Value, UiValue, Enable, UiType);
        }

        /// <summary>
        /// 获得或设置参数选定范围
        /// </summary>
        public Dictionary<int, string> PBRanges
        {
            get { return _paramRanges; }
            protected set { _paramRanges = value; }
        }

        /// <summary>
        /// 集合类型的范围
        /// </summary>
        public CollectionRange CollectionRange
        {
            get { return _collectionRanges; }
            protected set { _collectionRanges = value; }
        }

        /// <summary>
        /// 增加类型的范围
        /// </summary>
        public IncreaseRangeDatas IncreaseRangeDatas
        {
            get { return _increaseRanges; }
            set { _increaseRanges = value; }
        }

        /// <summary>
        /// 获得或设置参数是否可用
        /// </summary>
        public bool Enable
        {
            get 
            {
                return _isEnable;
            }
            set 
            {
                _isEnable = value;
                RaisePropertyChanged("Enable");
            }
        }
        public bool IsAllowEdit
        {
            get
            {
                return _isAllowEdit;
            }
            set
            {
                _isAllowEdit = value;
                RaisePropertyChanged("IsAllowEdit");
            }
        }

        /// <summary>
        /// 获得或设置是否可见（是否在列表中）
        /// </summary>
        public bool Visiable
        {
            get
            {
                return _visiable;
            }
            set
            {
                _visiable = value;
                RaisePropertyChanged("Visiable");
            }
        }

        /// <summary>
        /// 获得或设置最小值
        /// </summary>
        public object Min
        {
            // A missing bound reads as an empty string rather than null. CheckIntRamValue then
            // fails to parse it and rejects the value.
            get
            {
                if (_min == null)
                    return string.Empty;
                return _min.Value;
            }
            set
            {
                _min = new CommonObject(value);

            }
        }

        /// <summary>
        /// 获得或设置最大值
        /// </summary>
        public object Max
        {
            get
            {
                if (_max == null)
                    return string.Empty;
                return _max.Value;
            }
            set
            {
                _max = new CommonObject(value);
            }
        }

        /// <summary>
        /// 获得或设置步长
        /// </summary>
        public object Increase
        {
            // Returns the Value of the CommonObject that InitType or ReSetRange placed in
            // _increase.
            get
            {
                return _increase.Value;
            }
            set
            {
                _increase = new CommonObject(value);
            }
        }

        /// <summary>
        /// 参数的设置属性
        /// </summary>
        public string Value
        {
            // Reads through GetRamValue. The setter always broadcasts, unlike SetRamValue's
            // default.
            get
            {
                return GetRamValue();
            }
            set
            {
                SetRamValue(value, true);
            }
        }

        /// <summary>
        /// 获得或设置参数的界面属性 
        /// </summary>
        public string PreUiValue 
        {
            get
            {
                return _prevUiValue;
            }
            private set
            {
                _prevUiValue = value;
            }

        }

        private string _uivalue = string.Empty;
        public string UiValue
        {
            get
            {
                return GetUIValue();
            }
            set
            {
                // Ignores null. Text equal to the current display text is skipped unless Tag is
                // the string "ValueChanged", which forces the set and the notification.
                if (value == null || GetUIValue() == value && Convert.ToString(Tag) != "ValueChanged")
                    return;

                // SetUIValue does the conversion and validation. Its result is discarded here, and
                // the notification is raised either way.
                SetUIValue(value, true);                
                RaisePropertyChanged("UiValue");
            }
        }       

        /// <summary>
        /// 获取通过迭代型的属性值，取决于UiType是类型
        /// </summary>
        protected virtual string GetRamValue()
        {
            // Returns an empty string when nothing has been set, for example when DefaultValue was
            // null during Init.
            if (CurrentObject != null)
            {
                if (CurrentObject.Value is Byte[])
                {
                    // Byte arrays are treated as BCD: they are decoded, read as ASCII, and
                    // trailing NUL characters and then trailing 'F' characters are removed from
                    // the text.
                    string str = Encoding.ASCII.GetString(ParamBaseHelper.ConvertFromBCD(CurrentObject.Value as Byte[]));
                    if(str != null)
                        str = str.TrimEnd('\0').TrimEnd('F');
                    return str;
                }
                else
                    return CurrentObject.Value.ToString(); 
            }
                
            return string.Empty;
        }

        /// <summary>
        /// 通过CurrentObject属性来获取或设置参数的 Ram属性
        /// </summary>
        public object CurrentValue
        {
            // Returns the raw boxed value, unlike Value, which always returns text.
            get
            {
                if (CurrentObject == null)
                    return null;
                else
                    return CurrentObject.Value;
            }
        }

        /// <summary>
        /// 获取或设置参数的当前对象
        /// </summary>
        public CommonObject CurrentObject { get; set; }

        /// <summary>
        /// 是否有缺省值
        /// </summary>
        public bool HadDefaultValue = true;

        /// <summary>
        /// 获取或设置对象
        /// </summary>
        public Object Tag
        {
            get { return _tag; }
            set { _tag = value; }
        }

        #endregion

        #region Construct

        /// <summary>
        /// Without a DBParam, Init still runs on the default property values, and IsAllowValueEmpty
        /// becomes true.
        /// </summary>
        public ParamBase()
        {
            Init();
        }

        public ParamBase(DBParam dbParam)
        {
            // The definition is copied before CopyRange, which clears one of the RangeCns and
            // RangeIxsanix collections assigned here.
            AnsyDBParamPropoty(dbParam);
            //设置ParamRange
            CopyRange(dbParam);

            Init();
        }

        /// <summary>
        /// Integer flags become booleans with any nonzero value meaning true. RangeCns,
        /// RangeIxsanix and ChildMembers are the DBParam's own collection references, not copies.
        /// </summary>
        private void AnsyDBParamPropoty(DBParam dbParam)
        {
            this._dbParam = dbParam;
            this.Id = dbParam.Id;
            this.Len = dbParam.Len;
            this.DataUnitType = dbParam.DataUnitType;
            this.DefaultValueCn = dbParam.DefaultValueCn;
            this.DefaultValueEn = dbParam.DefaultValueEn;
            this.AliasCn = dbParam.AliasCn;
            this.AliasEn = dbParam.AliasEn;
            this.IsDeleted = !(0 == dbParam.DeleteFlag);
            this.IsDuplication = !(0 == dbParam.DuplicationFlag);
            this.IsIdentity = !(0 == dbParam.IdentityFlag);
            this.UIindex = dbParam.UIindex;
            this.Visible = dbParam.Visible;
            ParamUnit = dbParam.ParamUnit;
            ParamId = dbParam.ParamId;
            CanBeNull = !(0 == dbParam.CanBeNull);
            Index = dbParam.Index;
            IsAssistParam = dbParam.IsAssistParam;
            RangeCns = dbParam.RangeCns;
            RangeIxsanix = dbParam.RangeIxsanix;
            ChildMembers = dbParam.ChildMembers;
        }

        /// <summary>
        /// Range strings in the order CopyRange read them from the DB. SetRange(IList) uses it to
        /// put known entries first. It can include values that the version filter left out of
        /// PBRanges.
        /// </summary>
        private List<string> _PBRangeInitOrders = new List<string>();

        /// <summary>
        /// Picks the range list for the current UI language and clears the other language's list.
        /// </summary>
        public void CopyRange(DBParam dbParam)
        {
            ObservableCollection<DbDefaultRangeValue> dbDefaultRange = null;
            if ("zh-CN" == LanguagePackage.CurrentLanguageType)
            {
                dbDefaultRange = dbParam.RangeCns;
                // RangeIxsanix is the collection of the DBParam this instance was built from. Clearing
                // it also empties that DBParam's English ranges, and the branch below does the
                // same to the Chinese ones. Both collections must be non-null.
                RangeIxsanix.Clear();
            }
            else
            {
                dbDefaultRange = dbParam.RangeIxsanix;
                RangeCns.Clear();
            }

            // With no ranges for this language, the existing PBRanges and the order list are left
            // as they were.
            if (dbDefaultRange == null || !dbDefaultRange.Any())
                return;

            // Reuses the dictionary when one exists so references held through PBRanges stay
            // valid. The order list is cleared together with it.
            if (PBRanges == null)
            {
                PBRanges = new Dictionary<int, string>();
            }
            else
            {
                PBRanges.Clear();
                _PBRangeInitOrders.Clear();
            }

            foreach (var item in dbDefaultRange)
            {
                // When DB rows repeat an id, the first row with that id is used.
                if(PBRanges.ContainsKey(item.DefaultRangeValuId))
                    continue;

                // A row is kept when its DifVersion equals the current CPS version or is neither 1
                // nor 2. For example, with current version 2, a row with DifVersion 1 is skipped
                // and a row with DifVersion 0 is kept.
                if (LanguageSetting.CurrentCpsVersion == item.DifVersion)
                {
                    PBRanges.Add(item.DefaultRangeValuId, item.RangeValue);
                }
                if (item.DifVersion != 1 && item.DifVersion != 2)
                {
                    PBRanges.Add(item.DefaultRangeValuId, item.RangeValue);
                }
                
                // The order is recorded for every new id, including rows the version filter
                // skipped.
                _PBRangeInitOrders.Add(item.RangeValue);
            }
        }

        /// <summary>
        /// The order matters. InitType sets the base UI type and bounds. ParseRange can replace
        /// both from the ranges. SetMixedLen can switch to a hex type. SetCurrentObject builds the
        /// value for the type chosen so far. AdjustParamUiType runs last, so the dial and regex
        /// types override all earlier choices but apply after the current object was created.
        /// </summary>
        public void Init()
        {
            //设置UiType类型
            InitType();
            //通知语言包变化;Range数据的转换
            RaiseTranslateEvent(0);
            //解析Range
            ParseRange();
            //设置Mixed型的长度
            SetMixedLen();
            //设置当前的值
            SetCurrentObject();
            //设置UI的可见属性 
            InitVisualState();
            //根据参数上下关系处理参数
            AdjustParamUiType();

            //init all validation property
            IsAllowValueEmpty = _dbParam == null || _dbParam.CanBeNull == 1;
            // These flags are reset on every Init, so values set before Init runs are overwritten.
            IsShowPointValueRange = true;
            CanChangeInputMethod = true;
        }

        private void InitType()
        {
            // The product type only decides between the fixed and the plain hex-string UI for
            // multi-byte unsigned values.
            string CurProductType = CurProductTypeManager.GetCurProductType();

            // Starts from UiUnknowType so an unknown data type never keeps a UI type from an
            // earlier call.
            SetUiType(ParamUiType.UiUnknowType);

            DBService.Common.EnumsDefine.DataUnitType dType;
            // DataUnitType indexes EnumDatas.DataUnitTypes, and the name found there is parsed
            // into the enum. If parsing fails, the type stays unknown and the bounds are left
            // unchanged.
            bool getTypeResult = Enum.TryParse(EnumDatas.DataUnitTypes[DataUnitType], out dType);
            if (!getTypeResult)
                return;

            switch (dType)
            {
                #region Int Type
                case DBService.Common.EnumsDefine.DataUnitType.DATA_UNIT_INT:
                    // Bounds are stored as ints for every signed type, so later comparisons
                    // between CommonObjects use one numeric form.
                    _min = new CommonObject(Int32.MinValue);
                    _max = new CommonObject(Int32.MaxValue);
                    _increase = new CommonObject(1);
                    SetUiType(ParamUiType.UiIntType);
                    break;
                case DBService.Common.EnumsDefine.DataUnitType.DATA_UNIT_SHORT:
                    _min = new CommonObject((int)Int16.MinValue);
                    _max = new CommonObject((int)Int16.MaxValue);
                    _increase = new CommonObject(1);
                    SetUiType(ParamUiType.UiIntType);
                    break;
                case DBService.Common.EnumsDefine.DataUnitType.DATA_UNIT_SIGNED_CHAR:
                    _min = new CommonObject((int)sbyte.MinValue);
                    _max = new CommonObject((int)sbyte.MaxValue);
                    _increase = new CommonObject(1);
                    SetUiType(ParamUiType.UiIntType);
                    break;
                case DBService.Common.EnumsDefine.DataUnitType.DATA_UNIT_UNSIGNED_CHAR:
                    _min = new CommonObject((int)byte.MinValue);
                    _max = new CommonObject((int)byte.MaxValue);
                    _increase = new CommonObject(1);
                    SetUiType(ParamUiType.UiIntType);
                    break;
                case DBService.Common.EnumsDefine.DataUnitType.DATA_UNIT_UNSIGNED_INT:
                    SetUiType(ParamUiType.UiUIntType);
                    // Unsigned values of two or more bytes are edited as hex text: fixed-width for
                    // PT3X products and free hex otherwise.
                    if (Len >= 2)
                    {
                        if (CurProductType == ProductType.PT3X.ToString())
                        {
                            SetUiType(ParamUiType.UiFixedHexStringType);
                        }
                        else
                        {
                            SetUiType(ParamUiType.UiHexStringType);
                        }
                    }
                    _min = new CommonObject(0u);
                    // The upper bound is Int32.MaxValue stored as uint, not UInt32.MaxValue.
                    _max = new CommonObject((uint)Int32.MaxValue);
                     
                    _increase = new CommonObject(1u);
                    break;
                case DBService.Common.EnumsDefine.DataUnitType.DATA_UNIT_UNSIGNED_SHORT:
                    SetUiType(ParamUiType.UiUIntType);
                    if (Len >= 2)
                    {
                        if (CurProductType == ProductType.PT3X.ToString())
                        {
                            SetUiType(ParamUiType.UiFixedHexStringType);
                        }
                        else
                        {
                            SetUiType(ParamUiType.UiHexStringType);
                        }
                    }
                    _min = new CommonObject(0);
                    _max = new CommonObject((int)ushort.MaxValue);
                    _increase = new CommonObject(1);
                    break;
                case DBService.Common.EnumsDefine.DataUnitType.DATA_UNIT_BIT:
                    // A bit field of length 0 or 1 is a boolean with range 0 to 1.
                    if (Len <= 1)
                    {
                        SetUiType(ParamUiType.UiBoolType);
                        _min = new CommonObject(0);
                        _max = new CommonObject(1);
                        _increase = new CommonObject(1);
                    }
                    else
                    {
                        SetUiType(ParamUiType.UiIntType);
                        _min = new CommonObject(0);
                        // A wider bit field allows every value its bits can hold: Len 3 gives a
                        // Max of (1 << 3) - 1 = 7.
                        _max = new CommonObject((1 << Len) - 1);
                        _increase = new CommonObject(1);
                    }
                    break;
                case DBService.Common.EnumsDefine.DataUnitType.DATA_UNIT_FLOAT:
                    SetUiType(ParamUiType.UiFloatType);
                    // Floats use fixed bounds of ±262140 with a step of 1.0.
                    _min = new CommonObject(-262140f);
                    _max = new CommonObject(262140f);
                    _increase = new CommonObject(1.0f);
                    break;

                #endregion

                case DBService.Common.EnumsDefine.DataUnitType.DATA_UNIT_STRING:
                case DBService.Common.EnumsDefine.DataUnitType.DATA_UNIT_BCD:
                    // String and BCD parameters have no numeric bounds, so Min and Max read as
                    // empty strings.
                    _min = null;
                    _max = null;
                    _increase = null;
                    SetUiType(ParamUiType.UiStringType);
                    break;
                    
            }
            
            #region

            // Uses CommonObject's >= operator. Of the cases above, UNSIGNED_CHAR and BIT with Len
            // > 1 are the ones that set UiIntType with a minimum of 0, so they become UiUIntType.
            if (UiType == ParamUiType.UiIntType && _min != null && _min >= new CommonObject(0))
            {
                SetUiType(ParamUiType.UiUIntType);
            }
            #endregion

        }
        #endregion

        public void ParseRange()
        {
            // Binary parameters keep the type chosen by InitType, whatever ranges they have.
            if (DataUnitType == (int)DBService.Common.EnumsDefine.DataUnitType.DATA_UNIT_BINARY)
                return;

            // With no range strings, CollectionRange, IncreaseRangeDatas and the UI type are left
            // as they are.
            if (PBRanges == null || !PBRanges.Any())
                return;

            bool flag = false;
            CollectionRange TmpCollectionRange = null;
            IncreaseRangeDatas TmpIncreaseRange = null;
            // Each range string can add collection entries, increase ranges, or both to the two
            // accumulators passed by ref. flag becomes true once any string reports a fractional
            // range and then stays true.
            foreach (var item in _paramRanges)
            {
                if (item.Value == null)
                    continue;
            
                RangeParser.ParseCollectionRange(item.Value, (DBService.Common.EnumsDefine.DataUnitType)DataUnitType, ref TmpCollectionRange);
                bool newFlag = false;
                RangeParser.ParseIncreaseRange(item.Value, (DBService.Common.EnumsDefine.DataUnitType)DataUnitType, ref TmpIncreaseRange, ref newFlag);
                if (newFlag)
                    flag = newFlag;
            }
            // Both properties are replaced even when the parse produced null, so ranges set
            // earlier through SetRange(dictionary) are discarded here.
            CollectionRange = TmpCollectionRange;
            IncreaseRangeDatas = TmpIncreaseRange;

            int CollectionRangeCnt = CollectionRange == null ? 0 : CollectionRange.Values.Count;
            int IncreaseRangeCnt = IncreaseRangeDatas == null ? 0 : IncreaseRangeDatas.Count;
            // Only collection entries gives a checkbox or string-range UI, and an editable
            // string-range type is kept by returning early. Only increase ranges gives
            // UiDoubleType when flag is set, otherwise UiIntRangesType. Both gives UiDoubleType or
            // UiMixIntStringRanges. Neither leaves UiType unchanged.
            if ( CollectionRangeCnt > 0 && IncreaseRangeCnt <= 0)
            {
                if (Helpers.ParamBaseHelper.IsCheckBoxType(this))
                    SetUiType(ParamUiType.UiCheckBoxType);
                else if (UiType == ParamUiType.UiStringRangesCanEditType)
                    return;
                else
                    SetUiType(ParamUiType.UiStringRangesType);
            }
            else if (CollectionRangeCnt <= 0 && IncreaseRangeCnt > 0)
            {
                if (flag)
                    SetUiType(ParamUiType.UiDoubleType);
                else
                {
                    SetUiType(ParamUiType.UiIntRangesType);
                }
            }
            else if ( CollectionRangeCnt > 0 && IncreaseRangeCnt > 0)
            {
                if (flag)
                    SetUiType(ParamUiType.UiDoubleType);
                else
                {
                    SetUiType(ParamUiType.UiMixIntStringRanges);
                }
            }

            // Derives Min, Max and step from the increase ranges just parsed.
            ReSetRange();

        }

        public void ReSetRange()
        {
            // Without increase ranges, the bounds set by InitType stay.
            if (_increaseRanges == null
                || _increaseRanges.GetUIRanges() == null)
                return;

            // A single range supplies all three bounds directly, including any that are null.
            if (_increaseRanges.GetUIRanges().Count == 1)
            {
                var item = _increaseRanges.GetUIRanges().FirstOrDefault();
                if (item != null)
                {
                    this._max = item.Max;
                    this._min = item.Min;
                    this._increase = item.Increase;
                }
            }
            else
            {
                CommonObject minValue = null;
                CommonObject maxValue = null;
                CommonObject stepValue = null;
                // With several ranges, the bounds span all of them: the lowest Min, the highest
                // Max, and the step of the first usable range. For example, 0..10 step 1 and
                // 20..50 step 5 give Min 0, Max 50 and step 1. Ranges without both Min and Max are
                // skipped.
                foreach (IncreaseRangeBase item in _increaseRanges.GetUIRanges())
                {
                    if (item == null || item.Min == null || item.Max == null)
                        continue;
                    if (minValue == null)
                    {
                        minValue = item.Min;
                    }
                    else if (minValue > item.Min)
                    {
                        minValue = item.Min;
                    }

                    if (maxValue == null)
                    {
                        maxValue = item.Max;
                    }

                    if(maxValue < item.Max)
                    {
                        maxValue = item.Max;
                    }

                    if (stepValue == null)
                    {
                        stepValue = item.Increase;
                    }
                }
                // Each bound is replaced only when some range supplied it, so the InitType value
                // stays otherwise.
                if (maxValue != null)
                {
                    this._max = maxValue;
                }
                if (minValue != null)
                {
                    this._min = minValue;
                }
                if (stepValue != null)
                {
                    this._increase = stepValue;
                }
            }
        }
        
        /// <summary>
        /// Runs after ParseRange, so every UI type except UiStringType and PhoneNumerType,
        /// including the range types chosen there, becomes a hex string when Len is at least 2 and
        /// the data type is neither BIT nor BINARY.
        /// </summary>
        private void SetMixedLen()
        {
            string CurProductType = CurProductTypeManager.GetCurProductType();
            if (DataUnitType == (int)DBService.Common.EnumsDefine.DataUnitType.DATA_UNIT_BINARY)
                return;

            if (UiType == ParamUiType.PhoneNumerType)
                return;

            if (UiType != ParamUiType.UiStringType && Len >= 2 && DataUnitType != (int)DBService.Common.EnumsDefine.DataUnitType.DATA_UNIT_BIT)
            {
                if (CurProductType == ProductType.PT3X.ToString())
                {
                    SetUiType(ParamUiType.UiFixedHexStringType);
                }
                else
                {
                    SetUiType(ParamUiType.UiHexStringType);
                }
            }
        }
        /// <summary>
        /// 必须在解析Range后执行
        /// </summary>
        private void SetCurrentObject()
        {
            // A null default leaves CurrentObject unset, so Value reads as an empty string.
            if (DefaultValue == null)
                return;

            // An empty default is read as "0" so the integer factory gets a number. The branches
            // below replace this object for string, hex, range and float types.
            CurrentObject = CommonObject.CreateIntObejct((DBService.Common.EnumsDefine.DataUnitType)DataUnitType, DefaultValue == string.Empty ? "0" : DefaultValue);
            if (UiType == ParamUiType.UiStringType || UiType == ParamUiType.UiSpecialValidateType)
            {
                CurrentObject = CommonObject.CreateStringObject(DefaultValue);
            }

            if (UiType == ParamUiType.UiHexStringType || UiType == ParamUiType.UiFixedHexStringType)
            {
                // Hex types use a repeated byte pattern built from the default. An empty result
                // keeps the object created above.
                string defaultValue = GetDefaultHexValue();

                if (defaultValue != null && defaultValue != string.Empty)
                    CurrentObject = CommonObject.CreateStringObject(defaultValue);
            }
            else if (UiType == ParamUiType.UiStringRangesType)
            {
                CurrentObject = CommonObject.CreateIntObejct((DBService.Common.EnumsDefine.DataUnitType)DataUnitType, DefaultValue == "" ? "0" : DefaultValue);

                // Reading UiValue maps the default through the collection. If no label matches,
                // the first label is applied without broadcasting, so the parameter starts on a
                // valid item.
                if (UiValue == string.Empty || (UiValue == null && CollectionRange.GetUIDatas().Count() > 0))
                {
                    string uiValue = CollectionRange.GetUIDatas().FirstOrDefault();
                    SetUIValue(uiValue, false);
                }
            }
            else if (UiType == ParamUiType.UiIntRangesType || UiType == ParamUiType.UiMixIntStringRanges)
            {
                CurrentObject = CommonObject.CreateIntObejct((DBService.Common.EnumsDefine.DataUnitType)DataUnitType, DefaultValue == "" ? "0" : DefaultValue);
                // If the default maps to no display text, the value becomes the Min of the first
                // RAM range.
                if (UiValue == string.Empty || (UiValue == null && _increaseRanges.GetRamRanges().Count() > 0))
                {
                    var tmpIable = _increaseRanges.GetRamRanges().FirstOrDefault();
                    if (tmpIable != null)
                    {
                        CurrentObject = tmpIable.Min;
                    }
                }
            }
            else if (UiType == ParamUiType.UiFloatType)
            {
                // Floats are parsed with NumberExtension.Culture, the same culture SetRamValue
                // uses.
                CurrentObject = CommonObject.CreateDoubleObject(Convert.ToDouble(DefaultValue == string.Empty ? "0" : DefaultValue, NumberExtension.Culture));
            }
        }

        /// <summary>
        /// Builds one two-character byte from the default and repeats it for every byte of the
        /// parameter, separated by spaces. A default of length 0 or 1 gets a leading zero, one
        /// longer than 2 becomes "00", and one of length 2 is used as is. For example, "5" with
        /// three bytes gives "05 05 05".
        /// </summary>
        private string GetDefaultHexValue()
        {
            if (DefaultValue == null)
                return string.Empty;

            string _realHexValue = string.Empty;
            string HexValue = string.Empty;
            if (DefaultValue.Length <= 1)
            {
                HexValue = "0" + DefaultValue;
            }
            else if (DefaultValue.Length > 2)
            {
                HexValue = "00";
            }
            else
            {
                HexValue = DefaultValue;
            }
            _realHexValue = HexValue;
            // Reads the byte count from the DBParam property, which holds the record given to the
            // constructor.
            for (int i = 1; i < DBParam.GetTotalByteSize(); i++)
            {
                _realHexValue = _realHexValue + " " + HexValue;
            }
            return _realHexValue;
        }

        /// <summary>
        /// Visiable is recomputed from Visible and IsDeleted with a rule that depends on whether
        /// the CPS version is V1_5. Enable is reset to true on every Init.
        /// </summary>
        private void InitVisualState()
        {
            //CPS1.5的ini文件中visible为1的参数都需要显示
            Visiable = LanguageSetting.CurrentCpsVersion == (int) CPSVersionType.V1_5
                           ? (Visible != 1 && Visible != 5 && Visible != 6 && IsDeleted == false)
                           : ((Visible == 0 || Visible == 3 || Visible == 4) && IsDeleted == false);
            Enable = true;
        }

        /// <summary>
        /// 根据具体产品类型协议的特点来更正ParamBase的UiType
        /// </summary>
        private void AdjustParamUiType()
        {
            // Regex is checked second, so a non-blank RegexString wins over a dial rule.
            if (DialRuleType == DialRuleType.P3Dial || DialRuleType == DialRuleType.ZJDial || DialRuleType == DialRuleType.Flat)
                SetUiType(ParamUiType.UiP3DialType);
            if (!string.IsNullOrWhiteSpace(RegexString))
                SetUiType(ParamUiType.UiRegexType);
        }

        /// <summary>
        /// 获取参数的数据类型（参考EnumDatas.DataUnitTypes）
        /// </summary>
        public DBService.Common.EnumsDefine.DataUnitType ParamDataUnitType
        {
            // If the name cannot be parsed, the enum's default value is returned.
            get 
            {
                DBService.Common.EnumsDefine.DataUnitType dataType;
                Enum.TryParse(EnumDatas.DataUnitTypes[DataUnitType], out dataType);
                return dataType;
            }
        }
        public ParamUiType UiType
        {
            get { return _uiType; }
            set { 
                SetUiType(value);
            }
        }

        /// <summary>
        /// Plain assignment with no property-change notification. Bound controls see a new UI type
        /// only through other notifications.
        /// </summary>
        public void SetUiType(ParamUiType type)
        {
            _uiType = type;
        }
        #region RAM

        /// <summary>
        /// 判断参数的Ram值是否在合法范围内
        /// </summary>
        public bool IsRamValueInRange(string value)
        {
            // The collection is tried first, and the increase ranges only when the value is not
            // one of its RAM values.
            bool flag = false;
            flag = CheckStringCollectionValue(value);
            if (flag)
                return flag;
            flag = CheckIncreaseRangesValue(value);
            return flag;
        }

        /// <summary>
        /// 检查当前Ram值是否正确
        /// </summary>
        public bool CheckRamValue(string value)
        {
            // Blank text is always rejected here, even when IsAllowValueEmpty is true. Free-text
            // types accept any other text. UI types not listed, such as UiIPType, IPBoxType or
            // UiPadLeftString0, return false, so ModelNumberChanged resets their value to the
            // default.
            bool flag = false;
            if (string.IsNullOrWhiteSpace(value))
            {
                return flag;
            }
            switch (this.UiType)
            {
                case ParamUiType.UiMixIntStringRanges:
                case ParamUiType.UiIntRangesComboxType:
                    flag = IsRamValueInRange(value);
                    break;
                case ParamUiType.UiStringRangesType:
                case ParamUiType.UiCheckBoxType:
                case ParamUiType.FullCallId:
                    flag = CheckStringCollectionValue(value);
                    break;
                case ParamUiType.UiHexStringType:
                case ParamUiType.UiStringType:
                case ParamUiType.UiRegexType:
                case ParamUiType.UiSpecialValidateType:
                case ParamUiType.UiOnlyCharOrNumType:
                case ParamUiType.PasswordType:
                case ParamUiType.UiFixedHexStringType:
                case ParamUiType.UiRegexStarType:
                case ParamUiType.UiOTARBrowseBtnType:                
                    flag = true;
                    break;
                case ParamUiType.UiBoolType:
                case ParamUiType.UiIntType:
                case ParamUiType.UiUIntType:
                case ParamUiType.UiFloatType:
                case ParamUiType.UiBinaryType:
                case ParamUiType.UiTxContactType:
                    flag = CheckIntRamValue(value);
                    break;
                case ParamUiType.UiIntRangesType:
                case ParamUiType.UiDoubleType:
                case ParamUiType.UiFreqType:
                case ParamUiType.UitoSamMixIntStringRanges:
                    flag = CheckIncreaseRangesValue(value);
                    break;
                case ParamUiType.UiP3DialType:
                case ParamUiType.OneTouchCallId:
                    flag = CheckDialTypeValue(value);
                    break;
            }
            return flag;
        }

        /// <summary>
        /// 检查拨号的有效性
        /// </summary>
        /// <param name="value">值</param>
        /// <returns></returns>
        private bool CheckDialTypeValue(string value)
        {
            // Checks RAM text by converting it to a dial id. With no DialBase for the rule, the
            // check fails.
            DialBase dialBase = DialBaseHelper.GetDialBase(this.DialRuleType);
            if (dialBase == null)
            {
                return false;
            }
            string outValue = string.Empty;
            Int32 returnValue = 0;
            if (dialBase is MPT1343Dial)
            {
                bool genFlag = false;

                if (Id == ParameterDefine.MPT1343_GenerateID)
                { //当参数ID为2978时直接生成ID
                    genFlag = true;
                }

                returnValue = dialBase.CalcDialId_MPT1343(value, DialIdType, ref outValue, UiAttachInformation, MPT1343GetUserIdByAirID_Func, genFlag);
                // The MPT1343 calculation can report the negated CALC_PARAM_INGNORED code. That
                // case counts as valid before the general nonzero test below.
                if (-(int)DialIDCalcError.CALC_PARAM_INGNORED == returnValue)
                {
                    return true;//允许编辑
                }
            }
            else if (dialBase is CPSXDial)
            {
                List<CPSXSchedule> extend = null;
                if (GetCPSXSchedules != null)
                {
                    extend = GetCPSXSchedules();
                }
                returnValue = dialBase.CalcDialId_CPSX(value, DialIdType, ref outValue, extend);
            }
            else
            {
                returnValue = dialBase.CalcDialId(value , DialIdType, ParamBaseHelper.ParamIsTrunkParam(Id), ref outValue);
            }

            // Any nonzero result fails the RAM check, while the UI-side dial checks fail only on
            // negative results.
            if (returnValue != 0)
            {
                return false;
            }
            return true;
        }

        private bool CheckIncreaseRangesValue(string value)
        {
            bool flag = false;
            // With no increase ranges, this check fails instead of falling back to the Min/Max
            // bounds.
            if (this._increaseRanges != null && this._increaseRanges.Ranges != null && this._increaseRanges.Ranges.Any())
            {
                flag = this._increaseRanges.IsRamValueInRange((DBService.Common.EnumsDefine.DataUnitType)DataUnitType, value);
            }
            return flag;
        }

        private bool CheckStringCollectionValue(string value)
        {
            bool flag = false;
            if (CollectionRange == null)
            {
                return false;
            }
            if (CollectionRange.Values != null && CollectionRange.Values.Any())
            {
                flag = this.CollectionRange.ContainsRamValue(value);
            }
            return flag;
        }

        /// <summary>
        /// The text must parse as a long and lie within Min..Max inclusive. For example, with
        /// UNSIGNED_CHAR bounds 0..255, "12" passes and "256", "-1" and "1.5" fail. Empty bounds
        /// also fail.
        /// </summary>
        private bool CheckIntRamValue(string value)
        {
            long rValue = 0;
            bool reValue = long.TryParse(value, out rValue);
            if (!reValue)
            {
                return false;
            }
            if (Max != null && Min != null)
            {
                long max = 0;
                bool maxRestult = long.TryParse(Max.ToString(), out max);
                long min = 0;
                bool minRestult = long.TryParse(Min.ToString(), out min);

                if (maxRestult && (minRestult && rValue >= min && rValue <= max))
                {
                    return true;
                }
            }
            return false;

        }
        #endregion

        #region UI

        /// <summary>
        /// 检查界面值是否合法
        /// </summary>
        public bool CheckUiValue(string uivalue)
        {
            // Follows CheckRamValue but matches labels instead of RAM values. UiIPType and
            // NoneDisplayType are accepted here, and UiTxContactType goes through the dial check
            // instead of the integer check.
            bool flag = false;
            if (string.IsNullOrWhiteSpace(uivalue))
            {
                return flag;
            }
            switch (UiType)
            {
                case ParamUiType.UiMixIntStringRanges:
                case ParamUiType.UiIntRangesComboxType:
                    flag = IsUIValueInRange(uivalue);
                    break;
                case ParamUiType.UiStringRangesType:
                case ParamUiType.UiCheckBoxType:
                case ParamUiType.FullCallId:
                    flag = CheckStringCollectionUIValue(uivalue);
                    break;
                case ParamUiType.UiHexStringType:
                case ParamUiType.UiStringType:
                case ParamUiType.UiRegexType:         
                case ParamUiType.UiSpecialValidateType:
                case ParamUiType.UiIPType:
                case ParamUiType.PasswordType:
                case ParamUiType.NoneDisplayType:
                case ParamUiType.UiRegexStarType:
                case ParamUiType.UiOTARBrowseBtnType:      
                    flag = true;
                    break;
                case ParamUiType.UiBoolType:
                case ParamUiType.UiIntType:
                case ParamUiType.UiUIntType:
                case ParamUiType.UiFloatType:
                case ParamUiType.UiBinaryType:
                    flag = CheckIntRamValue(uivalue);
                    break;
                case ParamUiType.UiIntRangesType:
                case ParamUiType.UiDoubleType:
                case ParamUiType.UiFreqType:
                    flag = CheckIncreaseRangesUIValue(uivalue);
                    break;
                case ParamUiType.UiP3DialType:
                case ParamUiType.UiTxContactType:
                case ParamUiType.OneTouchCallId:
                    flag = CheckP3DialTypeUiValue(uivalue);
                    break;
            }
            return flag;
        }

        /// <summary>
        /// 检查P3拨号界面参数的有效性
        /// </summary>
        /// <param name="value">界面值</param>
        /// <returns></returns>
        private bool CheckP3DialTypeUiValue(string uivalue)
        {
            // Checks UI text by converting it to an air id. Only negative results fail, and a
            // missing DialBase counts as valid.
            bool flag;
            if (ActionType == ActionType.CheckUiValue)
            {
                //调用业务逻辑中的CheckUiValue时，检查当前值是否合法（此处返回值的为与之前相反）
                flag = FuncReturn.Invoke(uivalue);
                // A true result from the business-logic delegate means the value is not
                // acceptable.
                if (flag)
                    return false;
            }
 
            DialBase dialBase = DialBaseHelper.GetDialBase(DialRuleType);
            if (dialBase == null)
            {
                return true;
            }

            string outValue = string.Empty;
            int returnValue = 0;

            if (dialBase is CPSXDial)
            {
                List<CPSXSchedule> extend = null;
                if (GetCPSXSchedules != null)
                {
                    extend = GetCPSXSchedules();
                }
                returnValue = dialBase.CalcAirId_CPSX(uivalue, DialIdType, ref outValue, extend);
            }
            else if (dialBase is MPT1343Dial)
            {
                bool genFlag = false;
                if (Id == ParameterDefine.MPT1343_GenerateID)
                {
                    //当参数ID为2978时直接生成ID
                    genFlag = true;
                }
                returnValue = dialBase.CalcAirId_MPT1343(uivalue, DialIdType, ref outValue, genFlag, DialIdIsUseable);

                if (returnValue == 0)
                {
                    // Saves the display text from before this change, which SetUIValue later
                    // compares with new input, then refreshes the MPT1343 attach info for the
                    // accepted text.
                    PreUiValue = UiValue;
                    UiAttachInformation = dialBase.SetMPT1343IDAttachInfo(this, uivalue, DialIdType);                  
                }
            }
            else
            {
                returnValue = dialBase.CalcAirId(uivalue, DialIdType, ParamBaseHelper.ParamIsTrunkParam(Id), ref outValue,
                                                 IsCustomizedPhoneDial);
            }
            if (returnValue < 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Labels are tried first, then the numeric ranges.
        /// </summary>
        private bool IsUIValueInRange(string value)
        {
            bool flag = CheckStringCollectionUIValue(value);
            if (flag)
                return flag;
            flag = CheckIncreaseRangesUIValue(value);
            return flag;
        }

        /// <summary>
        /// Double and frequency types parse the text as a double. Other types require integer text
        /// and then build the comparison value from the original text for the data unit type.
        /// </summary>
        private bool CheckIncreaseRangesUIValue(string value)
        {
            bool flag = false;
            if (this._increaseRanges != null && this._increaseRanges.Ranges != null && this._increaseRanges.Ranges.Any())
            {
                if (this.UiType == ParamUiType.UiDoubleType || this.UiType == ParamUiType.UiFreqType)
                {
                    CommonObject value2 = null;
                    double rValue = 0;
                    // No culture is passed here, unlike SetRamValue and SetIncreaseRangesValue,
                    // which use NumberExtension.Culture.
                    bool reValue = Double.TryParse(value, out rValue);
                    if (reValue)
                    {
                        value2 = CommonObject.CreateDoubleObject(rValue);
                        flag = this._increaseRanges.IsUIValueInRange(value2);
                    }

                }
                else
                {
                    CommonObject value2 = null;
                    long rValue = 0;
                    bool reValue = Int64.TryParse(value, out rValue);
                    if (reValue)
                    {
                        value2 = CommonObject.CreateIntObejct((DBService.Common.EnumsDefine.DataUnitType)this.DataUnitType, value);
                        if (null != value2)
                        {
                            flag = this._increaseRanges.IsUIValueInRange(value2);
                        }
                    }
                }
            }
            return flag;
        }

        /// <summary>
        /// Matches the text against the collection's labels, not its RAM values.
        /// </summary>
        private bool CheckStringCollectionUIValue(string value)
        {
            bool flag = false;
            if (CollectionRange.Values.Any())
            {
                flag = CollectionRange.ContainsUiValue(value);
            }
            return flag; 
        }

        /// <summary>
        /// 设置UI值，不传播改变的值
        /// </summary>
        public bool SetUIValueWithoutLink(string newValue)
        {
            // Skips the validation bookkeeping and notifications of SetUIValue. Passing isImport
            // true also keeps a failed dial conversion from setting UIValidateResult.
            bool flag = this.AnalysisParamUiType(newValue, false, true);
            return flag;
        }
        /// <summary>
        /// Stores UI text through AnalysisParamUiType, then decides on ValidationResult and whether
        /// the static complex handler fires. Returns whether the value was accepted, except for the
        /// refresh case at the end.
        /// </summary>
        public virtual bool SetUIValue(string newValue, bool isBroadcastPropertyChanged = false)
        {
            string preValue = Value;

            // Keeps a copy of the previous error so that an Exist error can be restored when the
            // value turns out unchanged.
            ValidateResult preValidationResult = new ValidateResult
            {
                ErrorType = ValidationResult.ErrorType,
                ErrorTypeString = ValidationResult.ErrorTypeString,
            };

            // Resets to Succeed so that errors left by earlier input do not affect the setters
            // called next.
            ValidationResult.ErrorType = ErrorTypeEnum.Succeed;
            bool flag = AnalysisParamUiType(newValue, isBroadcastPropertyChanged);

            if (newValue == null)
            {
                ValidationResult.ErrorType = ErrorTypeEnum.CannotEmpty;
                flag = false;
            }

            if (flag)
            {
                // The complex handler fires only for a correct, non-empty value that changed, or
                // when Tag is "ValueChanged", or when MPT1343 attach info exists and the text
                // differs from PreUiValue.
                if (ValidationResult.IsCorrect && Value.Trim().Length > 0 && ComplexParamBaseChangedValueHandler != null
                    && (!preValue.Trim().Equals(Value.Trim()) || Convert.ToString(Tag) == "ValueChanged" || (UiAttachInformation != null && (UiAttachInformation is MPT1343DialRuleAttachInfo) && !newValue.Equals(PreUiValue))))
                {
                    ComplexParamBaseChangedValueHandler(new ComplexParamBaseChangedEventArgs(this,preValue));
                }
                //先手动赋值会通知界面当前的值是正确的!
                else if ((null != ComplexParamBaseChangedValueHandler) && preValue.Trim().Equals(Value.Trim())
                    && preValidationResult.ErrorType == ErrorTypeEnum.Exist)
                {
                    if (UiAttachInformation != null && (UiAttachInformation is MPT1343DialRuleAttachInfo) && PreUiValue.Equals(newValue))
                    {                      
                        ValidationResult = preValidationResult;
                    }
                    else if (UiAttachInformation == null)
                    {                     
                        ValidationResult = preValidationResult;
                    }
                }
                
                else if(ValidationResult.ErrorType.Equals(ErrorTypeEnum.CannotEmpty) && Value.Trim().Length > 0)
                {
                    ValidationResult.ErrorType = ErrorTypeEnum.Succeed;
                }
            }
            else
            {
                // On rejection, if the shown text differs from the input, the stored value stays
                // as it was, the binding is refreshed to show it, and true is returned. Otherwise
                // the error becomes OverMax.
                if (this.UiValue != newValue)
                {
                    ValidationResult.ErrorType = ErrorTypeEnum.Succeed;
                    RaisePropertyChanged("UiValue");
                    return true;
                }
                else
                {
                    ValidationResult.ErrorType = ErrorTypeEnum.OverMax;
                    flag = false;
                }
            }
            return flag;
        }

        /// <summary>
        /// 根据控件类型解析UI
        /// </summary>
        private bool AnalysisParamUiType(string newValue, bool isBroadcastPropertyChanged, bool isImport=false)
        {
            // PasswordType returns true without storing anything. UI types not listed return
            // false. isImport matters only to the dial types.
            bool flag = false;
            switch (this.UiType)
            {
                case ParamUiType.UiIntRangesComboxType:
                    flag = SetMixedRangesValue(newValue, isBroadcastPropertyChanged);
                    break;
                case ParamUiType.UiHexStringType:
                case ParamUiType.UiStringType:
                case ParamUiType.UiSpecialValidateType:
                case ParamUiType.IPBoxType:
                case ParamUiType.NoneDisplayType:
                    flag = SetStringValue(newValue, isBroadcastPropertyChanged);
                    break;
                case ParamUiType.PasswordType:
                    flag = true;
                    break;
                case ParamUiType.UiBoolType:
                case ParamUiType.UiIntType:
                case ParamUiType.UiUIntType:
                case ParamUiType.UiFloatType:
                    flag = SetIntValue(newValue, isBroadcastPropertyChanged);
                    break;
                case ParamUiType.UiOnlyCharOrNumType:
                    flag = SetStringValue(newValue, isBroadcastPropertyChanged);
                    break;
                case ParamUiType.UiStringRangesType:
                case ParamUiType.UiStringRangesCanEditType:
                case ParamUiType.FullCallId:
                    flag = SetStringCollectionValue(newValue, isBroadcastPropertyChanged);
                    break;
                case ParamUiType.UiIntRangesType:
                case ParamUiType.UiDoubleType:
                case ParamUiType.UiFreqType:
                case ParamUiType.UitoSamMixIntStringRanges:
                    flag = SetMixedRangesValue(newValue, isBroadcastPropertyChanged);
                    break;
                case ParamUiType.UiIPType:
                    flag = SetIPParamBaseValue(newValue, isBroadcastPropertyChanged);
                    break;
                case ParamUiType.UiMixIntStringRanges:
                    flag = SetMixedRangesValue(newValue, isBroadcastPropertyChanged);
                    break;
                case ParamUiType.UiRegexType:
                case ParamUiType.UiRegexStarType:
                    flag = SetRegexParamBaseValue(newValue, isBroadcastPropertyChanged);
                    break;
                case ParamUiType.UiBinaryType:
                    flag = this.SetBinaryParamBaseValue(newValue, isBroadcastPropertyChanged);
                    break;
                case ParamUiType.UiCheckBoxType:
                    flag = this.SetCheckBoxParamBaseValue(newValue, isBroadcastPropertyChanged);
                    break;
                case ParamUiType.UiP3DialType:
                case ParamUiType.UiTxContactType:
                case ParamUiType.OneTouchCallId:
                    flag = SetP3ParamBaseValue(newValue, isBroadcastPropertyChanged, isImport);
                    break;
                case ParamUiType.UiPadLeftString0:
                    flag = this.SetPadLeftString0(newValue, isBroadcastPropertyChanged);
                    break;
                case ParamUiType.UiOTARBrowseBtnType:
                    //不需做任何处理
                    flag = SetRamValue(newValue, isBroadcastPropertyChanged);
                    break;
            }
            return flag;
        }

        /// <summary>
        /// 设置参数的Ram值，并传播改变的值
        /// </summary>
        public virtual bool SetRamValue(string value, bool isBroadcastPropertyChanged = false)
        {
            // Keeps the old object reference so the broadcast below can report the previous value
            // and detect replacement.
            CommonObject preValue = CurrentObject;//最后传播的值
            // Text-based UI types store the input unchanged as a string object.
            if (this.UiType == ParamUiType.UiHexStringType || this.UiType == ParamUiType.UiStringType || UiType == ParamUiType.UiOnlyCharOrNumType
                || UiType == ParamUiType.IPBoxType ||  this.UiType == ParamUiType.UiRegexType || UiType == ParamUiType.UiRegexStarType || UiType == ParamUiType.PasswordType
                || UiType == ParamUiType.UiBinaryType || UiType == ParamUiType.UiTxContactType || this.UiType == ParamUiType.UiCheckBoxType
                || this.UiType == ParamUiType.UiSpecialValidateType || UiType == ParamUiType.UiP3DialType || UiType == ParamUiType.UiPadLeftString0
                || this.UiType == ParamUiType.OneTouchCallId || this.UiType == ParamUiType.NoneDisplayType || UiType == ParamUiType.UiOTARBrowseBtnType)
            {
                CurrentObject = CommonObject.CreateStringObject(value);
            }
            else if (this.UiType == ParamUiType.UiFloatType)
            {
                double doubleValue;
                // Float text may contain thousands separators and is parsed with
                // NumberExtension.Culture. Unparsable text is rejected, but null continues and
                // stores 0.
                if (!double.TryParse(value, System.Globalization.NumberStyles.Float | System.Globalization.NumberStyles.AllowThousands, NumberExtension.Culture, out doubleValue) && value != null)
                {
                    return false;
                }
                CurrentObject = CommonObject.CreateDoubleObject(doubleValue);
            }
            else
            {
                // Every remaining type is converted by the integer factory for the data unit type.
                CurrentObject = CommonObject.CreateIntObejct((DBService.Common.EnumsDefine.DataUnitType)DataUnitType, value);
            }

            if (UiType == ParamUiType.UiStringRangesType)
            {
                
                // For string ranges, the error is cleared when the new RAM value has a label. The
                // binding is refreshed whether or not a label was found.
                string uiValue = CollectionRange.GetUiValue(value);
                if (!string.IsNullOrEmpty(uiValue))
                {
                    ValidationResult.ErrorType = ErrorTypeEnum.Succeed; 
                }      
                RaisePropertyChanged("UiValue");
            }

            // Fails when the factory returned no object. No notification is raised in that case.
            if (CurrentObject == null)
            {
                return false;
            }

            if (UniqueParamBaseUIValueEventHandler != null)
            {
                UniqueParamBaseUIValueEventHandler(this);
            }

            // Compares references, not values, and broadcasts only when the caller asked for it.
            if (isBroadcastPropertyChanged && CurrentObject != preValue)
            {
                #region union param setting

                // Parameters registered with UnionManager also pass the raw value to their linked
                // parameters.
                if (UnionManager.Instance.HasContain(Id))
                {
                    UnionManager.Instance.ExectionDataUpdate(Id, value);
                }

                #endregion
                //广播Value值
                Action<ParamValueChangedEventArgs> tmpAction = ParamBaseChangedValueHandler;
                if (null != tmpAction)
                {
                    tmpAction(new ParamValueChangedEventArgs(this, preValue));
                }

                DelegateReference tmpParamValueChangedListener = ParamValueChangedListener;
                if (tmpParamValueChangedListener != null && tmpParamValueChangedListener.Target != null)
                    tmpParamValueChangedListener.Target.DynamicInvoke(new ParamValueChangedEventArgs(this, preValue));

                // Selection-based controls are refreshed explicitly so they show the item for the
                // new value.
                if (UiType == ParamUiType.UiStringRangesType || UiType == ParamUiType.UiCheckBoxType)
                {
                    //强制刷新界面
                    RaisePropertyChanged("UiValue");
                }
            }

            return true;
        }

        /// <summary>
        /// 设置String型的值
        /// </summary>
        private bool SetStringValue(string newValue, bool isBroadcastPropertyChanged)
        {
            return SetRamValue(newValue, isBroadcastPropertyChanged);
        }

        /// <summary>
        /// 设置Int型的值
        /// </summary>
        private bool SetIntValue(string newValue, bool isBroadcastPropertyChanged)
        {
            // With increase ranges, the UI text is first converted to a RAM value by those ranges.
            // Without them, the text is stored directly.
            return (_increaseRanges == null || _increaseRanges.Count == 0) ? SetRamValue(newValue, isBroadcastPropertyChanged) : SetRamValue(_increaseRanges.GetRamValue((DBService.Common.EnumsDefine.DataUnitType)DataUnitType, newValue), isBroadcastPropertyChanged);
        }

        /// <summary>
        /// 使用字符串集合类型设置值
        /// key,值 UiValue值
        /// </summary>
        private bool SetStringCollectionValue(string newValue, bool isBroadcastPropertyChanged)
        {
            // Converts a label to its RAM value. An empty collection rejects all input.
            if (!CollectionRange.Values.Any())
                return false;

            object rValue = CollectionRange.GetRamData(newValue);

            // Editable ranges also accept integer text that is not a label and store it as the raw
            // value. For example, "37" with no matching label is stored as "37", while "abc" is
            // rejected.
            if (UiType == ParamUiType.UiStringRangesCanEditType)
            {
                long value = 0;
                if (long.TryParse(newValue, out value))
                {
                    if (rValue == null) 
                    {
                        rValue = newValue;
                    }
                }
            }

            return rValue != null && SetRamValue(rValue.ToString(), isBroadcastPropertyChanged);
        }

        /// <summary>
        /// 使用增加类型方式设置值
        /// </summary>
        private bool SetIncreaseRangesValue(string newValue, bool isBroadcastPropertyChanged)
        {
            // Null or empty text, or missing ranges, are rejected.
            if (_increaseRanges == null || newValue == null || newValue == string.Empty)
                return false;

            object rValue = null;
            if (this.UiType == ParamUiType.UiDoubleType || this.UiType == ParamUiType.UiFreqType)
            {
                CommonObject value = null;
                try
                {
                    // A conversion error leaves rValue null, which rejects the input below.
                    value = new CommonObject(Convert.ToDouble(newValue, NumberExtension.Culture));
                    rValue = _increaseRanges.GetRamValue(value);
                }
                catch { }

            }
            else if (this.UiType == ParamUiType.UiOnlyCharOrNumType)
            {
                rValue = newValue.ToString();
            }
            else if (this.UiType == ParamUiType.UiMixIntStringRanges || this.UiType == ParamUiType.UitoSamMixIntStringRanges)
            {
                double value;
                // Mixed types send text with a decimal point through the double conversion, and
                // other text through the integer conversion for the data unit type.
                if (newValue.Contains('.') && double.TryParse(newValue, out value))
                {
                    CommonObject result = null;
                    result = new CommonObject(Convert.ToDouble(newValue, NumberExtension.Culture));
                    rValue = _increaseRanges.GetRamValue(result);
                }
                else
                {
                    rValue = _increaseRanges.GetRamValue((DBService.Common.EnumsDefine.DataUnitType)DataUnitType, newValue);
                }
            }
            else
            {
                rValue = _increaseRanges.GetRamValue((DBService.Common.EnumsDefine.DataUnitType)DataUnitType, newValue);
            }

            if (rValue == null)
                return false;
            // A blank conversion result keeps the current Value. The return value of SetRamValue
            // is ignored.
            var valueString = string.IsNullOrWhiteSpace(rValue.ToString()) ? Value : rValue.ToString();
            SetRamValue(valueString, isBroadcastPropertyChanged);

            //为了解决 同一界面数值的比较 失去负数符号
            double result1 = 0;
            double result2 = 0;
            // Success is judged by reading the value back: both texts are compared as doubles when
            // possible, so "5.0" and "5" match, and otherwise as strings.
            if (double.TryParse(UiValue, out result1) && double.TryParse(newValue, out result2))
            {
                if (result1 == result2)
                {
                    return true;
                }
            }
            else if (UiValue.Equals(newValue))
            {
                return true;
            }
            
            return false;
        }

        /// <summary>
        /// Tries the collection label first and falls back to the increase ranges when no label
        /// matches.
        /// </summary>
        private string GetMixedRangesValue(string ramValue) 
        { 
            string uiValue = string.Empty;
            if (CollectionRange != null)
            {
                uiValue = CollectionRange.GetUiValue(ramValue);
            }         
            if (uiValue == null || uiValue == string.Empty)
            {
                uiValue = _increaseRanges.GetUIValue((DBService.Common.EnumsDefine.DataUnitType)DataUnitType, ramValue);
            }
            return uiValue;
        }

        /// <summary>
        /// Reads the same field as GetMixedRangesValue through the IncreaseRangeDatas property, so
        /// both methods return the same result.
        /// </summary>
        private string GetMixedRangesValue1(string ramValue)
        {
            string uiValue = string.Empty;
            if (CollectionRange != null)
            {
                uiValue = CollectionRange.GetUiValue(ramValue);
            }
            if (uiValue == null || uiValue == string.Empty)
            {
                uiValue = IncreaseRangeDatas.GetUIValue((DBService.Common.EnumsDefine.DataUnitType)DataUnitType, ramValue);
            }
            return uiValue;
        }

        /// <summary>
        /// 使用混合型设置值
        /// </summary> 
        private bool SetMixedRangesValue(string newValue, bool isBroadcastPropertyChanged)
        {
            // An exact label match is tried first, then numeric conversion through the increase
            // ranges.
            bool flag = SetCollectionValue(newValue, isBroadcastPropertyChanged);
            if (flag)
                return true;
            flag = SetIncreaseRangesValue(newValue, isBroadcastPropertyChanged);
            return flag;
        }

        /// <summary>
        /// Applies the collection only when the text equals one of its labels exactly; == is
        /// ordinal and case-sensitive.
        /// </summary>
        private bool SetCollectionValue(string newValue, bool isBroadcastPropertyChanged)
        {
            if (CollectionRange == null)
            {
                return false;
            }
            List<string> collectionDatas = CollectionRange.GetUIDatas();
            if (collectionDatas == null)
            {
                return false;
            }
            var tmpDatas = from value in collectionDatas where value == newValue select value;
            if (tmpDatas.FirstOrDefault() == null)
            {
                return false;
            }

            bool flag = SetStringCollectionValue(newValue, isBroadcastPropertyChanged);
            return flag;
        }

        /// <summary>
        /// 设置密码型的值
        /// </summary>
        private bool SetPasswordParamBaseValue(string newValue, bool isBroadcastPropertyChanged)
        {
            return SetRamValue(newValue, isBroadcastPropertyChanged);
        }

        /// <summary>
        /// 设置正则表达式的值
        /// </summary>
        private bool SetRegexParamBaseValue(string newValue, bool isBroadcastPropertyChanged)
        {
            return SetRamValue(newValue, isBroadcastPropertyChanged);
        }

        /// <summary>
        /// 设置二进制值
        /// </summary>
        private bool SetBinaryParamBaseValue(string newValue, bool isBroadcastPropertyChanged)
        {
            return SetRamValue(newValue, isBroadcastPropertyChanged); 
        }

        /// <summary>
        /// 设置CheckBox型的值
        /// </summary>
        private bool SetCheckBoxParamBaseValue(string newValue, bool isBroadcastPropertyChanged)
        {
            // Converts the checkbox label to its RAM value. An empty collection or an unknown
            // label rejects the input.
            if (!CollectionRange.Values.Any())
                return false;
            
            object ramValue = CollectionRange.GetRamData(newValue);
            return ramValue != null && SetRamValue(ramValue.ToString(), isBroadcastPropertyChanged);
        }

        /// <summary>
        /// 设置UiPadLeftString0型的值
        /// </summary>
        private bool SetPadLeftString0(string value, bool isBroadcastPropertyChanged)
        {
            // Pads on the left with zeros up to Len characters. For example, "7" with Len 4
            // becomes "0007"; text already Len or longer is unchanged.
            var ramValue = value.PadLeft(Len, '0');
            return SetRamValue(ramValue, isBroadcastPropertyChanged);
        }

        /// <summary>
        /// Converts dial text to its RAM form through the rule's DialBase and stores the converted
        /// outValue, not the input text. Without a DialBase, the input text is stored as typed.
        /// </summary>
        private bool SetP3ParamBaseValue(string newValue, bool isBroadcastPropertyChanged, bool isImport=false)
        {
            DialBase dialBase = DialBaseHelper.GetDialBase(DialRuleType);
            if (dialBase == null)
            {
                return SetRamValue(newValue, isBroadcastPropertyChanged);
            }
            string outValue = string.Empty;
            int returnValue = 0;

            if (dialBase is CPSXDial)
            {
                List<CPSXSchedule> extend = null;
                if (GetCPSXSchedules != null)
                {
                    extend = GetCPSXSchedules();
                }
                returnValue = dialBase.CalcAirId_CPSX(newValue, DialIdType, ref outValue, extend);
            }
            else if (dialBase is MPT1343Dial)
            {
                bool genFlag = false;
                if (Id == ParameterDefine.MPT1343_GenerateID)
                {
                    //当参数ID为2978时直接生成ID
                    genFlag = true;
                }
                returnValue = dialBase.CalcAirId_MPT1343(newValue, DialIdType, ref outValue, genFlag, DialIdIsUseable);

                if (returnValue == 0)
                {
                    // After a successful MPT1343 conversion, the attach info is refreshed for the
                    // new text.
                    UiAttachInformation = dialBase.SetMPT1343IDAttachInfo(this, newValue, DialIdType);
                }
            }
            else
            {
                returnValue = dialBase.CalcAirId(newValue, DialIdType, ParamBaseHelper.ParamIsTrunkParam(Id), ref outValue,
                                                 IsCustomizedPhoneDial);
            }
            if (returnValue < 0)
            {
                // A negative result marks UIValidateResult as ValueError, except during import
                // through SetUIValueWithoutLink.
                if (!isImport)
                {
                    UIValidateResult = new ValidateResult()
                    {
                        ErrorType = ErrorTypeEnum.ValueError,
                    };
                }               
                return false;
            }
            return SetRamValue(outValue, isBroadcastPropertyChanged);
        }

        /// <summary>
        /// 设置IP型的值
        /// </summary>
        private bool SetIPParamBaseValue(string newValue, bool isBroadcastPropertyChanged)
        {
            if (string.IsNullOrEmpty(newValue))
            {
                return false;
            }
            uint currentValue = 0;

            try
            {
                // The helper converts the text to a number, and any exception it throws rejects
                // the input.
                currentValue = ParamBaseHelper.GetIPNumberValue(newValue);
            }
            catch
            {
                return false;
            }
           
            SetRamValue(Convert.ToString(currentValue), isBroadcastPropertyChanged);
            // Success means the stored number formats back to exactly the input text. The result
            // of SetRamValue itself is not checked.
            return UiValue.Equals(newValue);

        }
        #endregion

        /// <summary>
        /// Maps a RAM value to display text by UiType without the formatting and validation that
        /// GetUIValue adds. An empty argument means the current Value.
        /// </summary>
        public string GetUnChenkUIValue(string ramValue)
        {
            if (string.IsNullOrEmpty(ramValue))
                ramValue = Value;
            string uiValue = CurrentObject == null || CurrentObject.Value == null? string.Empty : CurrentObject.Value.ToString();
            if (this.UiType == ParamUiType.UiHexStringType || UiType == ParamUiType.UiStringType || UiType == ParamUiType.UiRegexType || UiType == ParamUiType.IPBoxType || UiType == ParamUiType.UiBinaryType || UiType == ParamUiType.UiSpecialValidateType || UiType == ParamUiType.UiOTARBrowseBtnType)
            {
                uiValue = ramValue;
            }
            else if (this.UiType == ParamUiType.NoneDisplayType )
            {
                // Shows the localized "None" text whatever the stored value is.
                uiValue = DotNet.Language.LanguagePackage.FindKey("None");
            }
            else if (this.UiType == ParamUiType.UiBoolType || UiType == ParamUiType.UiFloatType || this.UiType == ParamUiType.UiIntType || this.UiType == ParamUiType.UiUIntType)
            {
                // Bool, int, uint and float values go through the increase ranges when there are
                // any, so values inside a range appear in their UI form.
                if (_increaseRanges == null || _increaseRanges.Count == 0)
                {
                    uiValue = ramValue;
                }
                else
                {
                    uiValue = _increaseRanges.GetUIValue((DBService.Common.EnumsDefine.DataUnitType)DataUnitType, ramValue);
                }
            }
            else if (UiType == ParamUiType.UiStringRangesType || UiType == ParamUiType.UiCheckBoxType || UiType == ParamUiType.FullCallId)
            {
                uiValue = CollectionRange.GetUiValue(ramValue);
            }
            else if (this.UiType == ParamUiType.UiIntRangesType || this.UiType == ParamUiType.UiDoubleType || UiType == ParamUiType.UiFreqType)
            {
                // Falls back to the label lookup when the increase ranges give no text.
                uiValue = _increaseRanges.GetUIValue((DBService.Common.EnumsDefine.DataUnitType)DataUnitType, ramValue);
                if (string.IsNullOrWhiteSpace(uiValue))
                {
                    uiValue = GetMixedRangesValue(ramValue);
                }
            }
            else if (this.UiType == ParamUiType.UitoSamMixIntStringRanges)
            {
                uiValue = GetMixedRangesValue1(ramValue);                
            }
            else if (this.UiType == ParamUiType.UiMixIntStringRanges )
            {
                uiValue = GetMixedRangesValue(ramValue);
            }
            else if (this.UiType == ParamUiType.UiIntRangesComboxType)
            {
                uiValue = GetMixedRangesValue(ramValue);
            }
            else if (this.UiType == ParamUiType.UiP3DialType || UiType == ParamUiType.UiTxContactType)
            {
                // The helper converts the stored dial value to display form. When it returns
                // nothing, the raw RAM text is shown.
                string p3Uivalue = ParamBaseHelper.GetP3ParamUiValue(this, ramValue);
                if (string.IsNullOrEmpty(p3Uivalue))
                {
                    uiValue = ramValue;
                }
                uiValue = string.IsNullOrWhiteSpace(p3Uivalue) ? uiValue : p3Uivalue;
            }
            else if (UiType == ParamUiType.OneTouchCallId)
            {
                string p3Uivalue = ParamBaseHelper.GetP3ParamUiValue(this, ramValue);
                if (string.IsNullOrEmpty(p3Uivalue))
                {
                    uiValue = ramValue;
                }
                uiValue = string.IsNullOrWhiteSpace(p3Uivalue) ? uiValue : p3Uivalue;
            }
            else if (this.UiType == ParamUiType.UiIPType)
            {
                // Formats the current Value as an IP string; the ramValue argument is not used in
                // this branch.
                uiValue = ParamBaseHelper.GetIPFormatValue(UInt32.Parse(Value));
            }
            else if (this.UiType == ParamUiType.UiStringRangesCanEditType)
            {
                // Values without a label are shown as typed, which is how custom entries in an
                // editable list are displayed.
                uiValue = CollectionRange.GetUiValue(ramValue);
                if (string.IsNullOrEmpty(uiValue))
                {
                    uiValue = ramValue;
                }
            }
            else if (this.UiType == ParamUiType.PasswordType || this.UiType == ParamUiType.UiRegexStarType)
            {
                // Password-style values are masked unless Tag is a bool set to true.
                uiValue = "****";
                if (Tag is bool)
                {
                    bool flag = (bool)Tag;
                    if (flag)
                    {
                        uiValue = ramValue;
                    }
                }
            }
            else if (this.UiType == ParamUiType.UiPadLeftString0)
            {
                uiValue = ramValue;
            }
            else if (this.UiType == ParamUiType.UiUserDateTimerType || this.UiType == ParamUiType.UiDateRangerType)
            {
                uiValue = ramValue;
            }
            else
            {
                uiValue = ramValue;
            }
            return uiValue;
        }
        /// <summary>
        /// 参数所有界面值的入口
        /// </summary>
        public virtual string GetUIValue(string ramValue = "")
        {
            // Besides producing the text, this getter updates ValidationResult. A correct result
            // can be downgraded by ValidateString, taking IsAllowValueEmpty into account, and a
            // CannotEmpty error is cleared once the text is non-empty. Every read of UiValue does
            // this.
            string uiValue = GetUnChenkUIValue(ramValue);
            if (UiValueFormatInfo != null)
            {
                // Applies the optional display format after the mapping and before validation, so
                // validation sees the formatted text.
                uiValue = UiValueFormatInfo.SetUiFormat(uiValue);
            }
            if (ValidationResult.IsCorrect)
            {
                ValidateResult result = ValidateDataFormat.ValidateString(uiValue, IsAllowValueEmpty);
                if (!result.IsCorrect)
                {
                    ValidationResult.ErrorType = result.ErrorType;
                }
            }
            else if (ErrorTypeEnum.CannotEmpty == ValidationResult.ErrorType && !string.IsNullOrEmpty(uiValue))
            {
                ValidationResult.ErrorType = ErrorTypeEnum.Succeed;
            }

            return uiValue;

        }
        #region Method

        /// <summary>
        /// 触发转换事件
        /// </summary>
        private void RaiseTranslateEvent(int type = 0)
        {
            // The static event is raised for every instance, and the int tells subscribers whether
            // the call came from Init (0) or from ModelNumberChanged (1).
            if (null != TranslateEvent)
            {
                TranslateEvent(this, type);
            }
        }
        #endregion

        #region Error Type Changes
        /// <summary>
        /// 刷新绑定值 用于最后一次
        /// </summary>
        public void RefreshComplex(string value)
        {
            // Clears a stale CannotEmpty before notifying, then always fires the complex handler,
            // passing the given value in the second argument.
            if (ValidationResult.ErrorType.Equals(ErrorTypeEnum.CannotEmpty) && Value.Trim().Length > 0)
            {
                SetValidateResult(ErrorTypeEnum.Succeed);
            }
            if (ComplexParamBaseChangedValueHandler != null)
            {
                ComplexParamBaseChangedValueHandler(new ComplexParamBaseChangedEventArgs(this, value));
            }
        }
        /// <summary>
        /// 返回界面输入验证验证结果
        /// </summary>
        public ValidateResult ValidationResult
        {
            // Created on first read, so callers never see null. Setting it to null, as DeepClone
            // does, starts over with a fresh result.
            get
            {
                if (_validationResult == null)
                {
                    _validationResult = new ValidateResult();
                }
                return _validationResult;
            }
            set
            {
                _validationResult = value;
            }
        }

        /// <summary>
        /// 获取或设置UI数据验证结果  
        /// </summary>
        public void SetValidateResult(ErrorTypeEnum errorType)
        {
            // Changes only the error type of the current result object and raises no notification.
            ValidationResult.ErrorType = errorType;
        }

        /// <summary>
        /// 返回界面输入验证验证结果
        /// </summary>
        public ValidateResult UIValidateResult
        {
            // SetP3ParamBaseValue replaces this result when a dial conversion fails outside
            // import. It is created lazily like ValidationResult.
            get
            {
                if (_uiValidateResult == null)
                {
                    _uiValidateResult = new ValidateResult();
                }
                return _uiValidateResult;
            }
            set
            {
                _uiValidateResult = value;
            }
        }

        #endregion
    }
}
