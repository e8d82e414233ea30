/*
 * Models one device parameter for editing. It copies a DBParam row's metadata and turns that row's
 * range descriptions into a list of named values (CollectionRange), numeric step ranges
 * (IncreaseRangeDatas), or both. It picks a ParamUiType from the data unit type, the length, the
 * ranges, the dial rule and the regex, and keeps the stored value in CurrentObject. Construction
 * must run AnsyDBParamPropoty, then CopyRange, then Init; each step of Init refines the UI type
 * before the default value becomes CurrentObject. Screen edits go from UiValue or SetUIValue
 * through AnalysisParamUiType to a type-specific setter, and end in SetRamValue, which raises the
 * change notifications; GetUIValue maps the stored value back to display text. The static flags
 * and handlers are shared by all instances, while ranges, value and validation state belong to
 * each one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using DBService.Common;
using DBService.DBData;
using DotNet.Language;
using WELRITO.Data.DialService;
using WELRITO.Data.Helpers;
using WELRITO.Data.Language;
using WELRITO.Data.Params;
using EnumsDefine = DBService.Common.EnumsDefine;

namespace WELRITO.Data.BusinessData
{
    /// <summary>
    /// This ParamBase is root class contain the basic value of every parameter and rang definition.
    /// </summary>
#pragma warning disable 420
    public class ParamBase : IDisposable, INotifyPropertyChanged
    {
        #region member.

        public bool HadDefaultValue = true;
        /// <summary>
        /// Each instance draws a fresh id at construction. DeepClone draws another one, so a clone
        /// never shares the id of its source.
        /// </summary>
        public uint UniqueId = UniqueIdHelper.NewUniqueId();
        private bool _isEnable = true;
        private bool _isAllowEdit = true;
        private string _uivalue = string.Empty;

        /// <summary>
        /// Guards Dispose(bool) so that the release steps run only on the first call, whether that
        /// call comes from Dispose() or from the finalizer.
        /// </summary>
        private bool disposed = false;
        /// <summary>
        /// Holds the range strings in the order CopyRange read them from the database, including
        /// entries its CPS-version filter left out of the range dictionary. The list overload of
        /// SetRange uses it to put known strings first, in database order.
        /// </summary>
        private List<string> _PBRangeInitOrders = new List<string>();

        #region 方法代理

        // 获取手机Id
        public Func<int, DialIdType, string> MPT1343GetUserIdByAirID_Func = null;
        /// <summary>
        /// Supplies the schedules handed to the CPSX dial calculations. While it is null, those
        /// calculations receive a null schedule list.
        /// </summary>
        public Func<List<CPSXSchedule>> GetCPSXSchedules = null;

        // 判断拨号Id是否可用
        /// <summary>
        /// string-拨号id,DialIdType-拨号id类型,bool->true-代表显示冲突提示框
        /// </summary>
        /// <returns></returns>
        public Func<string, DialIdType, bool, bool> DialIdIsUseable = null;

        /// <summary>
        /// 界面附加信息
        /// </summary>
        public IParamBaseAttachInfo UiAttachInformation;

        /// <summary>
        /// 拨号规则类型
        /// </summary>
        public DialRuleType DialRuleType { get; set; }

        /// <summary>
        /// 拨号id类型
        /// </summary>
        public DialIdType DialIdType { get; set; }

        /// <summary>
        /// Passed only to the generic CalcAirId path, which is used when the dial is neither CPSX
        /// nor MPT1343.
        /// </summary>
        public bool IsCustomizedPhoneDial { get; set; }
        // 返回validateString检测结果
        public Func<string, bool> FuncReturn { get; set; }

        /// <summary>
        /// 参数校验方式
        /// 对于特殊参数 有的编辑时需要检验参数合法性，有是的保存时检验合法性
        /// </summary>
        private ActionType _actionType;

        /// <summary>
        /// CheckP3DialTypeUiValue consults FuncReturn only while this equals
        /// ActionType.CheckUiValue. Any other value skips that extra check.
        /// </summary>
        public ActionType ActionType
        {
            get
            {
                return _actionType;
            }
            set
            {
                _actionType = value;
            }
        }

        /// <summary>
        /// 设置各种所需方法
        /// </summary>
        /// <param name="funcType"></param>
        /// <param name="func"></param>
        public void SetFunc(FuncType funcType, Delegate func)
        {
            // Each case casts func to the exact delegate type of its slot, so a delegate of
            // another type throws InvalidCastException. A null func clears the slot, and an
            // unlisted funcType changes nothing.
            switch (funcType)
            {
                case FuncType.GetUserIdByAirID_Func:
                    this.MPT1343GetUserIdByAirID_Func = (Func<int, DialIdType, string>)func;
                    break;

                case FuncType.GetCPSXSchedules:
                    this.GetCPSXSchedules = (Func<List<CPSXSchedule>>)func;
                    break;

                case FuncType.DialIdIsUseable:
                    this.DialIdIsUseable = (Func<string, DialIdType, bool, bool>)func;
                    break;

                case FuncType.FuncReturn:
                    this.FuncReturn = (Func<string, bool>)func;
                    break;
            }
        }

        /// <summary>
        /// A non-blank value makes AdjustParamUiType switch the parameter to UiRegexType.
        /// CheckUiHexTypeValue matches hex text against this pattern. The constructors run Init
        /// while this is still null, so the regex type only takes effect if Init runs again after
        /// the property is set.
        /// </summary>
        public string RegexString { get; set; }

        /// <summary>
        /// 保存时是否还要继续检验
        /// </summary>
        public bool IsReservedSpecial { get; set; }
        /// <summary>
        /// 该参数值是否允许为空
        /// </summary>
        public bool IsAllowValueEmpty { get; set; }

        /// <summary>
        /// 以指定字符结束符的正则表达式
        /// </summary>
        public string EndInputRegexString { get; set; }
        /// <summary>
        /// 而变更参数键盘输入方式，是否允许01/2助记输出
        /// </summary>
        public bool CanChangeInputMethod { get; set; }
        /// <summary>
        /// 是否显示参数值范围提示
        /// </summary>
        public bool IsShowPointValueRange { get; set; }

        /// <summary>
        ///  自定义参数值范围
        /// </summary>
        public List<string> CustomRanges { get; set; }

        #endregion 方法代理

        #region 范围

        /// <summary>
        /// Keyed by range id when filled by CopyRange, by running order when filled by the list
        /// overload of SetRange, and by int.MinValue when filled by the single-string overload.
        /// ParseRange reads only the values.
        /// </summary>
        private Dictionary<int, string> _paramRanges;
        private CollectionRange _collectionRanges;
        private IncreaseRangeDatas _increaseRanges;
        private bool _visiable;
        private CommonObject _min;
        private CommonObject _max;
        private CommonObject _increase;
        private ParamUiValueFormatInfo _uiValueFormatInfo;
        /// <summary>
        /// 设置参数参数
        /// </summary>
        /// <param name="rangeDescs">参数的范围描述</param>
        /// <param name="refreshUI">是否刷新UI界面</param>
        public void SetRange(IList<string> rangeDescs, bool refreshUI = true)
        {
            // A null list is ignored, so the previously parsed ranges and UI type stay in place.
            if (null == rangeDescs)
            {
                return;
            }

            // The dictionary is rebuilt from scratch. Keys are consecutive numbers, so duplicate
            // strings in rangeDescs get separate entries rather than colliding.
            _paramRanges = new Dictionary<int, string>();
            int order = 0;
            // The first pass keeps the database order for strings already known. For example, with
            // init orders [A, B, C] and rangeDescs [C, X, A], this pass yields 0:A and 1:C, and
            // the second pass adds 2:X.
            foreach (var english in _PBRangeInitOrders)
            {
                if (rangeDescs.Contains(english))
                {
                    _paramRanges.Add(order, english);
                    order++;
                }
            }
            foreach (var addItem in rangeDescs)
            {
                if (!_PBRangeInitOrders.Contains(addItem))
                {
                    _paramRanges.Add(order, addItem);
                    order++;
                }
            }
            // Re-parsing replaces CollectionRange and IncreaseRangeDatas and can change UiType, so
            // callers see a new editor type afterwards.
            ParseRange();
        }

        public virtual void SetRange(string range, bool refreshUI = true)
        {
            // A single description is stored under int.MinValue. That key can never clash with the
            // non-negative order keys of the list overload, which this call replaces anyway.
            _paramRanges = new Dictionary<int, string>();
            _paramRanges.Add(int.MinValue, range);

            ParseRange();
        }

        /// <summary>
        /// 自定义参数的下拉列表
        /// </summary>
        /// <param name="rangeDir">string 此参数的rangedesc ，String 用户自定义的下拉列表内容</param>
        /// <param name="refreshUI">是否刷新UI界面</param>
        public void SetRange(IDictionary<string, string> rangeDir, bool refreshUI = true)
        {
            if (null == rangeDir)
            {
                return;
            }
            // A dictionary of choices needs a list-capable editor. Any UI type outside this set is
            // forced to UiStringRangesType before the list is built.
            if (UiType != ParamUiType.UiStringRangesType && UiType != ParamUiType.UiStringRangesCanEditType && UiType != ParamUiType.UiMixIntStringRanges && UiType != ParamUiType.UiCheckBoxType && UiType != ParamUiType.UiDoubleType && UiType != ParamUiType.UiStringRangesEditType)
            {
                SetUiType(ParamUiType.UiStringRangesType);
            }

            // When the current collection's Values is the very object passed in, compared with ==,
            // nothing is rebuilt and no change is raised.
            if (this._collectionRanges != null && this._collectionRanges.Values == rangeDir)
            {
                return;
            }

            this._collectionRanges = new CollectionRange();
            this._collectionRanges.SetRange(rangeDir);

            // Notifies UIValues so that bound drop-down lists read the new display strings.
            RaisePropertyChanged("UIValues");
        }

        public ICollection<string> UIValues
        {
            get
            {
                // Returns a new empty list rather than null, so bindings without ranges get
                // nothing to show instead of an error.
                if (this._collectionRanges == null)
                {
                    return new List<string>();
                }

                return this._collectionRanges.GetUIDatas();
            }
        }
        #endregion 范围

        #region notify
        public event PropertyChangedEventHandler PropertyChanged;

        public void RaisePropertyChanged(string propertyName)
        {
            // With no subscribers this does nothing. Otherwise every handler receives this
            // instance as sender.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        #region Member from db

        private DBParam _dbParam;

        public DBParam DBParam
        {
            get
            {
                return _dbParam;
            }
        }

        /// <summary>
        /// 参数项对应的ID
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// 参数的大小，单位bit
        /// </summary>
        public int Len { get; set; }

        /// <summary>
        /// DateUnitType
        /// </summary>
        public int DataUnitType { get; set; }

        /// <summary>
        ///  DefaultValueCn  默认值
        /// </summary>
        public string DefaultValueCn { get; set; }

        /// <summary>
        ///  DefaultValueEn  默认值
        /// </summary>
        public string DefaultValueEn { get; set; }

        /// <summary>
        /// 默认值
        /// </summary>
        public string DefaultValue
        {
            get
            {
                // Chooses by LanguageSetting.CurrentLanguage. Alias instead tests
                // LanguagePackage.CurrentLanguageType, so the two can disagree if those settings
                // differ.
                if (LanguageSetting.CurrentLanguage == Language.Language.CN)
                {
                    return this.DefaultValueCn;
                }
                else
                {
                    return this.DefaultValueEn;
                }
            }
            set
            {
                // The setter writes only the field for the current language; the other language's
                // default stays as it was.
                if (LanguageSetting.CurrentLanguage == Language.Language.CN)
                {
                    this.DefaultValueCn = value;
                    return;
                }
                this.DefaultValueEn = value;
            }
        }


        /// <summary>
        ///  TemplateValueCn  模板值
        /// </summary>
        public string TemplateValueCn { get; set; }

        /// <summary>
        ///  TemplateValueEn  模板值
        /// </summary>
        public string TemplateValueEn { get; set; }

        /// <summary>
        /// 模板值
        /// </summary>
        public string TemplateValue
        {
            get
            {
                // Same language switch as DefaultValue. AnsyDBParamPropoty seeds both template
                // values from the database defaults.
                if (LanguageSetting.CurrentLanguage == Language.Language.CN)
                {
                    return this.TemplateValueCn;
                }
                else
                {
                    return this.TemplateValueEn;
                }
            }
            set
            {
                if (LanguageSetting.CurrentLanguage == Language.Language.CN)
                {
                    this.TemplateValueCn = value;
                    return;
                }
                this.TemplateValueEn = value;
            }
        }

        /// <summary>
        ///  单元项中文名称
        /// </summary>
        public string AliasCn { get; set; }

        /// <summary>
        /// 单元项英文名称
        /// </summary>
        public string AliasEn { get; set; }

        /// <summary>
        /// 参数值是否重复
        /// </summary>
        public bool IsDuplication { get; set; }

        /// <summary>
        /// 是否身份数据
        /// </summary>
        public bool IsIdentity { get; set; }

        /// <summary>
        /// 别名在UI上的显示顺序
        /// </summary>
        public int UIindex { get; set; }

        /// <summary>
        /// 在UI界面上显示，还是完全隐藏
        /// </summary>
        public int Visible { get; set; }

        /// <summary>
        /// 是否已删除
        /// </summary>
        public bool IsDeleted { get; private set; }

        /// <summary>
        /// 参数单位
        /// </summary>
        public string ParamUnit { get; private set; }

        /// <summary>
        /// 父类参数ID
        /// </summary>
        public int ParamId { get; private set; }

        /// <summary>
        /// 参数索引
        /// </summary>
        public int Index { get; private set; }

        /// <summary>
        /// 是否辅助参数
        /// </summary>
        public bool IsAssistParam { get; private set; }

        /// <summary>
        /// true:可以为空
        /// </summary>
        public bool CanBeNull { get; private set; }

        /// <summary>
        /// 中文参数值范围
        /// </summary>
        public ObservableCollection<DBService.DBData.DbDefaultRangeValue> RangeCns { get; private set; }

        /// <summary>
        /// 英文参数值范围
        /// </summary>
        public ObservableCollection<DBService.DBData.DbDefaultRangeValue> RangeIxsanix { get; private set; }

        /// <summary>
        /// 成员对象
        /// </summary>
        public ObservableCollection<DBService.DBData.DBParam> ChildMembers { get; private set; }

        /// <summary>
        /// 参数类型
        /// </summary>
        public int ParamType { get; set; }
        #endregion

        #region method

        /// <summary>
        /// 参数的别名
        /// </summary>
        public string Alias
        {
            get
            {
                // Only the exact text "zh-CN" selects the Chinese alias; any other language type
                // gets AliasEn.
                if (LanguagePackage.CurrentLanguageType == "zh-CN")
                {
                    return AliasCn;
                }
                else
                {
                    return AliasEn;
                }
            }
        }

        /// <summary>
        /// 获取或设置记录显示值的格式.
        /// </summary>
        public ParamUiValueFormatInfo UiValueFormatInfo { get; set; }

        /// <summary>
        /// 型号序号
        /// </summary>
        public static string ModelNumber { get; set; }

        /// <summary>
        /// 参数やブロックにNOに割当てられる番号
        /// </summary>       
        public int BlockID { get; set; }

        /// <summary>
        /// 十进制的值转为八进制显示.
        /// </summary>
        public bool IsOctalUI { get; set; }

        /// <summary>
        /// 深度拷贝一个ParamBase对象.
        /// </summary>
        /// <returns></returns>
        public ParamBase DeepClone(bool isRefresh = false)
        {
            // MemberwiseClone is shallow: the clone shares ranges, CurrentObject, DBParam,
            // delegates and PropertyChanged subscribers with the original. Only the two validation
            // results are detached. Setting them to null makes the clone's lazy getters create
            // fresh objects.
            ParamBase newObject = MemberwiseClone() as ParamBase;
            newObject.ValidationResult = null;
            newObject.UIValidateResult = null;

            // The copied UniqueId is replaced so that the clone can be told apart from its source.
            newObject.UniqueId = UniqueIdHelper.NewUniqueId();

            return newObject;
        }

        /// <summary>
        /// 型号改变.
        /// </summary>
        public void ModelNumberChanged(DBParam dbparam, bool isNewTemplate = false)
        {
            if (null == dbparam)
            {
                return;
            }

            // The steps run in this order because ranges must be reloaded before the translate
            // event and ParseRange can act on them, and the old default must be compared before it
            // is overwritten.
            CopyRange(dbparam);
            // Type 0x01 tells TranslateEvent subscribers that the call comes from a model change;
            // Init raises type 0.
            RaiseTranslateEvent(0x01);
            ParseRange();
            // Compares the current-language default before and after. For example, an old default
            // "5" and a new "7" set isDefaultChange to true.
            bool isDefaultChange = (DefaultValue != (LanguageSetting.CurrentLanguage == Language.Language.CN ? dbparam.DefaultValueCn : dbparam.DefaultValueEn));
            // Same visibility rule as InitVisualState, but read from the new DBParam. Under CPS
            // version 1, Visible values 1, 5 and 6 hide the parameter; under other versions only
            // 0, 3 and 4 show it. A set DeleteFlag hides it in both cases.
            bool newVisiable = (LanguageSetting.CurrentCpsVersion == 1
                                    ? (dbparam.Visible != 0x01 && dbparam.Visible != 5 && dbparam.Visible != 6
                                       && dbparam.DeleteFlag == 0)
                                    : ((dbparam.Visible == 0 || dbparam.Visible == 3 || dbparam.Visible == 4) && dbparam.DeleteFlag == 0));

            DefaultValueCn = dbparam.DefaultValueCn;
            DefaultValueEn = dbparam.DefaultValueEn;
            // The value is reset to the new default only for a new template whose default actually
            // changed. Existing edits in an old template are left alone.
            if (isDefaultChange && isNewTemplate)
            {
                Value = DefaultValue;
            }
            Visiable = newVisiable;
            Visible = dbparam.Visible;
        }

        public override string ToString()
        {
            // Reading UiValue here runs GetUIValue, which can change ValidationResult.ErrorType,
            // so calling ToString is not free of side effects.
            return string.Format(" Id:{0} AliasCn: {1} AliasEn: {2} Value: {3} UiValue: {4} Enable: {5} UiType: {6}", Id, AliasCn, AliasEn, Value, UiValue, Enable, UiType);
        }
        #endregion

        /// <summary>
        /// 参数范围.
        /// </summary>
        public Dictionary<int, string> PBRanges
        {
            get
            {
                return this._paramRanges;
            }

            protected set
            {
                this._paramRanges = value;
            }
        }

        public CollectionRange CollectionRange
        {
            get
            {
                return this._collectionRanges;
            }

            protected set
            {
                this._collectionRanges = value;
            }
        }

        /// <summary>
        /// 获取或者参数范围.
        /// </summary>
        public IncreaseRangeDatas IncreaseRangeDatas
        {
            get
            {
                return this._increaseRanges;
            }

            // A public setter that bypasses ParseRange: replacing the ranges here leaves Min, Max,
            // Increase and UiType as they were until ReSetRange or ParseRange runs.
            set
            {
                this._increaseRanges = value;
            }
        }

        /// <summary>
        /// 决定展示的界面上的元素是否能编辑.
        /// </summary>
        public bool Enable
        {
            get
            {
                return this._isEnable;
            }

            // Raises Enable on every assignment, even when the value does not change.
            set
            {
                this._isEnable = value;
                RaisePropertyChanged("Enable");
            }
        }
        /// <summary>
        /// 是否允许编辑
        /// </summary>
        public bool IsAllowEdit
        {
            get
            {
                return _isAllowEdit;
            }
            set
            {
                // Notifies on every assignment, changed or not.
                _isAllowEdit = value;
                RaisePropertyChanged("IsAllowEdit");
            }
        }

        /// <summary>
        /// 决定展示的界面上的元素是否能可见.
        /// </summary>
        public bool Visiable
        {
            get
            {
                return this._visiable;
            }

            // Set by InitVisualState and ModelNumberChanged from the numeric Visible column. A
            // notification follows each write.
            set
            {
                this._visiable = value;
                RaisePropertyChanged("Visiable");
            }
        }

        /// <summary>
        /// 参数取值的最小值.
        /// </summary>
        public object Min
        {
            get
            {
                // An unset minimum reads as string.Empty, not null. CheckIntRamValue therefore
                // passes its null test and then fails to parse "", which rejects the value.
                if (_min == null)
                {
                    return string.Empty;
                }

                return this._min.Value;
            }

            set
            {
                this._min = new CommonObject(value);
            }
        }

        /// <summary>
        /// 参数取值的最大值.
        /// </summary>
        public object Max
        {
            get
            {
                // Like Min, an unset maximum reads as string.Empty.
                if (_max == null)
                {
                    return string.Empty;
                }

                return this._max.Value;
            }

            set
            {
                this._max = new CommonObject(value);
            }
        }

        /// <summary>
        /// 参数取值的增量.
        /// </summary>
        public object Increase
        {
            get
            {
                // Unlike Min and Max, an unset increment reads as null.
                if (this._increase != null)
                {
                    return this._increase.Value;
                }

                return null;
            }

            set
            {
                this._increase = new CommonObject(value);
            }
        }

        /// <summary>
        /// 参数值，是RAM里的值.
        /// </summary>
        public string Value
        {
            get
            {
                // Goes through the virtual GetRamValue, so derived classes can change how the
                // stored value is rendered.
                return this.GetRamValue();
            }

            set
            {
                // Writes straight to storage with broadcasting on, bypassing the UI-type dispatch
                // and validation bookkeeping of SetUIValue.
                this.SetRamValue(value, true);
            }
        }

        /// <summary>
        /// 为退出时UIValue值为空用
        /// </summary>
        public string PreUiValue { get; private set; }

        /// <summary>
        /// 参数界面取值.
        /// </summary>
        public string UiValue
        {
            get
            {
                return this.GetUIValue();
            }

            set
            {
                // The static IsParamModified flag is set only after the UI has loaded and the
                // value was accepted. The UiValue notification below is raised even when the value
                // was rejected, so the control re-reads the kept value.
                if (this.SetUIValue(value, true))
                {
                    if (IsUILoaded && !IsParamModified)
                    {
                        IsParamModified = true;
                    }
                }

                RaisePropertyChanged("UiValue");
            }
        }

        /// <summary>
        /// The Tag that forces the complex handler for an unchanged value (UiValue's setter).
        /// </summary>
        public const string COPY_VALUE = "CopyValue";

        /// <summary>
        /// for ui.
        /// </summary>
        private object _tag;

        /// <summary>
        /// SetUIValue treats a Tag whose text is "CopyValue" as a reason to call the complex
        /// handler even for an unchanged value. GetUnChenkUIValue shows a password in clear text
        /// when Tag is the boolean true.
        /// </summary>
        public object Tag
        {
            get
            {
                return this._tag;
            }

            set
            {
                this._tag = value;
            }
        }

        /// <summary>
        /// 参数来自EEPROM值
        /// </summary>
        /// <returns></returns>
        protected virtual string GetRamValue()
        {
            if (CurrentObject != null)
            {
                // Byte arrays hold BCD data: they are decoded and read as ASCII.
                if (CurrentObject.Value is byte[])
                {
                    string result = Encoding.ASCII.GetString(ParamBaseHelper.ConvertFromBCD((byte[])CurrentObject.Value));

                    // Trailing NUL padding is removed first, so that trailing 'F' characters
                    // become the last ones and can then be trimmed. TrimEnd removes every trailing
                    // F; for example "1234F\0\0" becomes "1234".
                    if (null != result)
                    {
                        //去除空格
                        result = result.TrimEnd('\0');
                        //去除最后一个F
                        result = result.TrimEnd('F');
                    }
                    return result;
                }
                // Non-byte values are shown through their own ToString.
                return this.CurrentObject.Value.ToString();
            }

            // With no current object the value reads as empty text.
            return string.Empty;
        }

        public object CurrentValue
        {
            get
            {
                // Gives the raw stored object, or null when nothing is stored, without any text
                // conversion.
                if (this.CurrentObject == null)
                {
                    return null;
                }

                return this.CurrentObject.Value;
            }
        }
        /// <summary>
        /// 表示当前参数项的值,如果为int,则为数值类型;如果为string,则表示Hex值.
        /// </summary>
        public CommonObject CurrentObject { get; set; }

        /// <summary>
        /// 初始化参数.
        /// </summary>
        public ParamBase()
        {
            // With no DBParam, Init runs on default field values, and IsAllowValueEmpty ends up
            // true because _dbParam is null.
            Init();
        }

        /// <summary>
        /// 初始化ParamBase.
        /// </summary>
        /// <param name="dbParam">参数项.</param>
        public ParamBase(DBParam dbParam)
        {
            // The order is required. AnsyDBParamPropoty assigns RangeCns and RangeIxsanix, which
            // CopyRange then clears. Init needs DataUnitType, Len, the defaults and the range
            // dictionary that the first two calls fill.
            AnsyDBParamPropoty(dbParam);
            CopyRange(dbParam);
            Init();
        }

        ~ParamBase()
        {
            // On the finalizer path only DisposeUnMangagedResource runs; managed references are
            // left to the garbage collector.
            Dispose(false);
        }

        private void AnsyDBParamPropoty(DBParam dbParam)
        {
            // Keeps the DBParam itself. RangeCns, RangeIxsanix and ChildMembers below are that
            // row's own collection instances, so changes to them show on both sides.
            this._dbParam = dbParam;

            Id = dbParam.Id;
            Len = dbParam.Len;
            DataUnitType = dbParam.DataUnitType;
            this.DefaultValueCn = dbParam.DefaultValueCn;
            this.DefaultValueEn = dbParam.DefaultValueEn;
            // Template values start equal to the database defaults.
            TemplateValueCn = dbParam.DefaultValueCn;
            TemplateValueEn = dbParam.DefaultValueEn;
            AliasCn = dbParam.AliasCn;
            AliasEn = dbParam.AliasEn;
            IsDeleted = dbParam.DeleteFlag != 0;
            IsDuplication = dbParam.DuplicationFlag != 0;
            IsIdentity = dbParam.IdentityFlag != 0;
            UIindex = dbParam.UIindex;
            Visible = dbParam.Visible;
            ParamUnit = dbParam.ParamUnit;
            ParamId = dbParam.ParamId;
            Index = dbParam.Index;
            IsAssistParam = dbParam.IsAssistParam;
            // CanBeNull is stored as a number in the row; any non-zero value means true.
            CanBeNull = dbParam.CanBeNull != 0;
            RangeCns = dbParam.RangeCns;
            RangeIxsanix = dbParam.RangeIxsanix;
            ChildMembers = dbParam.ChildMembers;
        }

        /// <summary>
        /// 复制范围
        /// </summary>
        /// <param name="dbParam"></param>
        public void CopyRange(DBParam dbParam)
        {
            IList<DbDefaultRangeValue> ranges = null;
            // The collection for the other language is cleared. RangeCns/RangeIxsanix hold the
            // DBParam's own collections (assigned in AnsyDBParamPropoty), so the DBParam given at
            // construction loses them too.
            if (LanguagePackage.CurrentLanguageType == "zh-CN")
            {
                ranges = dbParam.RangeCns;
                RangeIxsanix.Clear();
            }
            else
            {
                ranges = dbParam.RangeIxsanix;
                RangeCns.Clear();
            }

            // When the active language has no ranges, the method returns here. The other
            // language's list has already been cleared, but the earlier range dictionary is kept.
            if (ranges == null || !ranges.Any())
            {
                return;
            }

            // On the first call the dictionary is created. Later calls clear it together with the
            // init order list, so both are rebuilt from this DBParam alone.
            if (null == this._paramRanges)
            {
                this._paramRanges = new Dictionary<int, string>();
            }
            else
            {
                this._paramRanges.Clear();
                this._PBRangeInitOrders.Clear();
            }

            foreach (DbDefaultRangeValue value in ranges)
            {
                // Only the first entry for each DefaultRangeValuId is considered; later entries
                // with the same id are skipped.
                if (!this._paramRanges.ContainsKey(value.DefaultRangeValuId))
                {
                    // Entries tagged with DifVersion 1 or 2 are kept only when the tag matches
                    // LanguageSetting.CurrentCpsVersion. Entries with any other tag are added by
                    // the second test.
                    if (LanguageSetting.CurrentCpsVersion == value.DifVersion)
                        this._paramRanges.Add(value.DefaultRangeValuId, value.RangeValue);

                    if (value.DifVersion != 1 && value.DifVersion != 2)
                        this._paramRanges.Add(value.DefaultRangeValuId, value.RangeValue);
                    // Recorded for every new id, including those the version tests left out.
                    // SetRange's ordering therefore knows strings from both CPS versions.
                    _PBRangeInitOrders.Add(value.RangeValue);
                }
            }
        }

        /// <summary>
        /// 初始化自身参数.
        /// </summary>
        public void Init()
        {
            // Each step depends on the ones before it. InitType sets bounds and a base type.
            // Subscribers to the translate event may then adjust the parameter, ParseRange may
            // override the type from the ranges, and SetMixedLen may force hex display.
            // SetCurrentObject builds the value for the type at that point. AdjustParamUiType runs
            // last, so the dial and regex types override everything, after CurrentObject is
            // already built.
            this.InitType();
            this.RaiseTranslateEvent();
            this.ParseRange();
            this.SetMixedLen();
            this.SetCurrentObject();
            this.InitVisualState();
            this.AdjustParamUiType();
            // Empty values are allowed when there is no DBParam, or when its CanBeNull column is
            // exactly 1.
            IsAllowValueEmpty = _dbParam == null || _dbParam.CanBeNull == 1;
            // Both flags are reset to true on every Init, discarding values set earlier.
            IsShowPointValueRange = true;
            CanChangeInputMethod = true;
        }


        /// <summary>
        /// 根据参数的DataUnit确定参数的参数取值范围.
        /// </summary>
        private void InitType()
        {
            string productType = CurProductTypeManager.GetCurProductType();
            // Starts from UiUnknowType, so an unmapped data unit keeps that type and leaves the
            // bounds as they were.
            this.SetUiType(ParamUiType.UiUnknowType);
            EnumsDefine.DataUnitType dataUnitType = EnumsDefine.DataUnitType.BCD;

            // The numeric DataUnitType is turned into an enum name through EnumDatas.DataUnitTypes
            // and then parsed. A name that does not parse returns before any bounds are set.
            if (!Enum.TryParse(EnumDatas.DataUnitTypes[this.DataUnitType], out dataUnitType))
            {
                return;
            }

            switch (dataUnitType)
            {
                case EnumsDefine.DataUnitType.Int:
                    this._min = new CommonObject(Int32.MinValue);
                    this._max = new CommonObject(Int32.MaxValue);
                    this._increase = new CommonObject(1);
                    this.SetUiType(ParamUiType.UiIntType);
                    break;
                case EnumsDefine.DataUnitType.Short:
                    this._min = new CommonObject((int)Int16.MinValue);
                    this._max = new CommonObject((int)Int16.MaxValue);
                    this._increase = new CommonObject(1);
                    this.SetUiType(ParamUiType.UiIntType);
                    break;
                case EnumsDefine.DataUnitType.Char:
                    this._min = new CommonObject((int)SByte.MinValue);
                    this._max = new CommonObject((int)SByte.MaxValue);
                    this._increase = new CommonObject(1);
                    this.SetUiType(ParamUiType.UiIntType);
                    break;
                case EnumsDefine.DataUnitType.Byte:
                    this._min = new CommonObject(0);
                    this._max = new CommonObject((int)Byte.MaxValue);
                    this._increase = new CommonObject(1);
                    this.SetUiType(ParamUiType.UiIntType);
                    break;

                case EnumsDefine.DataUnitType.Uint:
                    this.SetUiType(ParamUiType.UiUIntType);
                    // A Uint of length 2 or more is shown as hex text. PT3X products get the
                    // fixed-width hex editor and all others the free hex editor.
                    if (Len >= 0x02)
                    {
                        if (productType == ProductType.PT3X.ToString())
                        {
                            this.SetUiType(ParamUiType.UiFixedHexStringType);
                        }
                        else
                        {
                            this.SetUiType(ParamUiType.UiHexStringType);
                        }
                    }
                    this._min = new CommonObject((uint)0u);
                    // The upper bound is Int32.MaxValue, 2147483647, held as a UInt32, not
                    // UInt32.MaxValue.
                    this._max = new CommonObject((UInt32)Int32.MaxValue);
                    this._increase = new CommonObject(1u);
                    break;
                case EnumsDefine.DataUnitType.Ushort:
                    this.SetUiType(ParamUiType.UiUIntType);
                    if (Len >= 0x02)
                    {
                        if (productType == ProductType.PT3X.ToString())
                        {
                            this.SetUiType(ParamUiType.UiFixedHexStringType);
                        }
                        else
                        {
                            this.SetUiType(ParamUiType.UiHexStringType);
                        }
                    }
                    this._min = new CommonObject((int)0);
                    this._max = new CommonObject((int)UInt16.MaxValue);
                    this._increase = new CommonObject(1);
                    break;
                case EnumsDefine.DataUnitType.Bit:
                    // A single bit is a bool from 0 to 1. A wider field ranges up to (1 << Len) -
                    // 1; for example, Len 3 gives 0 to 7.
                    if (Len <= 1)
                    {
                        this.SetUiType(ParamUiType.UiBoolType);
                        this._min = new CommonObject((int)0);
                        this._max = new CommonObject((int)1);
                        this._increase = new CommonObject((int)1);
                    }
                    else
                    {
                        this.SetUiType(ParamUiType.UiIntType);
                        this._min = new CommonObject((int)0);
                        this._max = new CommonObject((1 << Len) - 1);
                        this._increase = new CommonObject((int)1);
                    }
                    break;

                case EnumsDefine.DataUnitType.Float:
                    this.SetUiType(ParamUiType.UiFloatType);
                    // Floats are bounded to ±262140 with a step of 1.
                    this._min = new CommonObject((float)-262140f);
                    this._max = new CommonObject((float)262140f);
                    this._increase = new CommonObject((float)1f);
                    break;
                case EnumsDefine.DataUnitType.AsciiString:
                case EnumsDefine.DataUnitType.BCD:
                    // Strings and BCD have no numeric bounds, so Min and Max read as empty text
                    // and Increase as null.
                    this._min = null;
                    this._max = null;
                    this._increase = null;
                    this.SetUiType(ParamUiType.UiStringType);
                    break;
            }

            // An integer type whose minimum is not negative becomes unsigned. Byte, and Bit wider
            // than one bit, therefore end up as UiUIntType. The comparison uses CommonObject's own
            // >= operator.
            if (UiType == ParamUiType.UiIntType && _min != null && _min >= new CommonObject(0))
            {
                this.SetUiType(ParamUiType.UiUIntType);
            }
        }

        /// <summary>
        /// 重解析ParamBase的范围.
        /// </summary>
        public void ParseRange()
        {
            // Custom lists are filled elsewhere, so their ranges are never parsed here.
            if (this.DataUnitType == (int)EnumsDefine.DataUnitType.CUSTOMLIST)
            {
                return;
            }

            // With no descriptions the method returns early. Any previous CollectionRange,
            // IncreaseRangeDatas and UiType stay unchanged.
            if (this._paramRanges == null || !this._paramRanges.Any())
            {
                return;
            }

            bool isDoubleRange = false;
            CollectionRange collRange = null;
            IncreaseRangeDatas ifRanges = null;

            //解析PBRange.
            foreach (var item in this._paramRanges)
            {
                if (item.Value == null)
                {
                    continue;
                }
                // Every description goes to both parsers, which add to the same accumulators by
                // ref. One description can therefore add named values, numeric ranges, or both.
                RangeParser.ParseCollectionRange(item.Value, (EnumsDefine.DataUnitType)this.DataUnitType, ref collRange);

                bool isDouble = false;
                RangeParser.ParseIncreaseRange(item.Value, (EnumsDefine.DataUnitType)this.DataUnitType, ref ifRanges, ref isDouble);
                // A single description that yields doubles makes the whole parameter a double
                // type.
                if (isDouble)
                {
                    isDoubleRange = isDouble;
                }
            }

            // Both properties are overwritten, even with null, so ranges from an earlier parse do
            // not survive.
            this.CollectionRange = collRange;
            this.IncreaseRangeDatas = ifRanges;

            int iItems = (null == this.CollectionRange) ? 0 : this.CollectionRange.Values.Count;
            int seqItems = (null == this.IncreaseRangeDatas) ? 0 : this.IncreaseRangeDatas.Count;

            // The parsed counts choose the editor. Named values only give a checkbox or a string
            // list. Numeric ranges only give a double or integer range editor. Both give a double
            // or mixed editor. Neither leaves the type unchanged.
            if (iItems > 0 && seqItems <= 0)
            {
                if (ParamBaseHelper.IsCheckBoxType(this))
                {
                    this.SetUiType(ParamUiType.UiCheckBoxType);
                }
                else
                {
                    // An editable string list keeps its type, and returning here also skips
                    // ReSetRange.
                    if (this.UiType == ParamUiType.UiStringRangesCanEditType)
                        return;
                    this.SetUiType(ParamUiType.UiStringRangesType);
                }
            }
            else if (iItems <= 0 && seqItems > 0)
            {
                if (isDoubleRange)
                {
                    this.SetUiType(ParamUiType.UiDoubleType);
                }
                else
                {
                    this.SetUiType(ParamUiType.UiIntRangesType);
                }
            }
            else if (iItems > 0 && seqItems > 0)
            {
                if (isDoubleRange)
                {
                    this.SetUiType(ParamUiType.UiDoubleType);
                }
                else
                {
                    this.SetUiType(ParamUiType.UiMixIntStringRanges);
                }
            }

            // Brings Min, Max and Increase in line with the newly parsed numeric ranges.
            ReSetRange();
        }

        public void ReSetRange()
        {
            // Without numeric ranges the bounds set by InitType are kept.
            if (this._increaseRanges == null || this._increaseRanges.GetUIRanges() == null)
            {
                return;
            }

            // A single range supplies its bounds and step directly, even when some of them are
            // null.
            if (this._increaseRanges.GetUIRanges().Count == 1)
            {
                var range = this._increaseRanges.GetUIRanges().FirstOrDefault();
                if (range != null)
                {
                    _max = range.Max;
                    _min = range.Min;
                    _increase = range.Increase;
                }
                return;
            }


            CommonObject min = null;
            CommonObject max = null;
            CommonObject increase = null;
            // With several ranges the overall bounds become the lowest minimum and the highest
            // maximum, and the step comes from the first usable range. For example, 10..20 step 1
            // and 0..5 step 2 give min 0, max 20 and step 1. Ranges missing a bound are skipped.
            foreach (var range in this._increaseRanges.GetUIRanges())
            {
                if (range == null || range.Min == null || range.Max == null)
                {
                    continue;
                }
                if (min == null)
                {
                    min = range.Min;
                }
                else if (min > range.Min)
                {
                    min = range.Min;
                }

                if (max == null)
                {
                    max = range.Max;

                }
                if (max < range.Max)
                {
                    max = range.Max;
                }

                if (increase == null)
                {
                    increase = range.Increase;
                }
            }

            // Each bound is replaced only when some range supplied it, so with no usable range the
            // previous values remain.
            if (max != null)
            {
                this._max = max;
            }
            if (min != null)
            {
                this._min = min;
            }
            if (increase != null)
            {
                this._increase = increase;
            }
        }

        /// <summary>
        /// 如果参数项的范围描述过长,应该改为用hex数据库里的值来显示,而不让实际的明文值显示在界面.
        /// </summary>
        private void SetMixedLen()
        {
            var productTypeStr = CurProductTypeManager.GetCurProductType();
            if (DataUnitType == (int)EnumsDefine.DataUnitType.CUSTOMLIST)
            {
                return;
            }

            // Phone number parameters keep their type whatever their length.
            if (UiType == ParamUiType.PhoneNumerType)
            {
                return;
            }

            // Any non-string, non-Bit parameter of length 2 or more becomes a hex string editor.
            // This replaces range-based types set by ParseRange as well, so those types survive
            // only for Bit fields or lengths below 2.
            if (UiType != ParamUiType.UiStringType && Len >= 0x02 && DataUnitType != (int)EnumsDefine.DataUnitType.Bit)
            {
                if (productTypeStr == ProductType.PT3X.ToString())
                {
                    this.SetUiType(ParamUiType.UiFixedHexStringType);
                }
                else
                {
                    this.SetUiType(ParamUiType.UiHexStringType);
                }
            }
        }

        /// <summary>
        /// 设置当前值.
        /// </summary>
        private void SetCurrentObject()
        {
            // With no default, CurrentObject stays null and Value reads as empty text.
            if (this.DefaultValue == null)
            {
                return;
            }

            // An integer object is built first as the fallback for every type. An empty default is
            // treated as "0".
            this.CurrentObject = CommonObject.CreateIntObejct((EnumsDefine.DataUnitType)this.DataUnitType, this.DefaultValue == "" ? "0" : this.DefaultValue);
            if (UiType == ParamUiType.UiStringType || UiType == ParamUiType.UiSpecialValidateType)
            {
                this.CurrentObject = CommonObject.CreateStringObject(this.DefaultValue);
                return;
            }
            // If GetDefaultHexValue gives no text, the method falls through and the integer
            // fallback stays as CurrentObject.
            if (UiType == ParamUiType.UiHexStringType || UiType == ParamUiType.UiFixedHexStringType)
            {
                string tempHexValue = this.GetDefaultHexValue();
                if (tempHexValue != null && tempHexValue != string.Empty)
                {
                    this.CurrentObject = CommonObject.CreateStringObject(tempHexValue);
                    return;
                }
            }
            if (UiType == ParamUiType.UiStringRangesType)
            {
                this.CurrentObject = CommonObject.CreateIntObejct((EnumsDefine.DataUnitType)this.DataUnitType, this.DefaultValue == "" ? "0" : this.DefaultValue);
                // Reading UiValue runs GetUIValue. When it yields no text, the first display entry
                // is selected without broadcasting, so no change handlers fire during Init.
                if (this.UiValue == "" || (this.UiValue == null && this.CollectionRange.GetUIDatas().Count() > 0))
                {
                    string firstItem = this.CollectionRange.GetUIDatas().FirstOrDefault();
                    this.SetUIValue(firstItem, false);
                }
            }

            else if (UiType == ParamUiType.UiIntRangesType || UiType == ParamUiType.UiMixIntStringRanges)
            {
                this.CurrentObject = CommonObject.CreateIntObejct((EnumsDefine.DataUnitType)this.DataUnitType, this.DefaultValue == "" ? "0" : this.DefaultValue);
                // With no display text for the default, the stored value falls back to the minimum
                // of the first RAM range.
                if (this.UiValue == "" || (this.UiValue == null && this._increaseRanges.GetRamRanges().Count() > 0))
                {
                    IncreaseRangeBase firstItem = this._increaseRanges.GetRamRanges().FirstOrDefault();
                    if (firstItem != null)
                        this.CurrentObject = firstItem.Min;
                }
            }
            else if (UiType == ParamUiType.UiFloatType)
            {
                // Float defaults are parsed with NumberExtension.Culture. An empty default is read
                // as 0.
                this.CurrentObject = CommonObject.CreateDoubleObject(Convert.ToDouble(this.DefaultValue == "" ? "0" : this.DefaultValue, NumberExtension.Culture));
            }
        }

        /// <summary>
        /// 得到参数项的16进制表达值.
        /// </summary>
        /// <returns></returns>
        private string GetDefaultHexValue()
        {
            if (this.DefaultValue == null)
            {
                return string.Empty;
            }

            string converedValue = string.Empty;
            string hMask = string.Empty;

            // Builds a two-character mask from the default. One character gets a leading zero,
            // exactly two are kept, and longer text becomes "00". An empty default gives "0".
            if (this.DefaultValue.Length <= 0x01)
            {
                hMask = "0" + this.DefaultValue;
            }
            else if (this.DefaultValue.Length > 0x02)
            {
                hMask = "00";
            }
            else
            {
                hMask = this.DefaultValue;
            }

            converedValue = hMask;

            // The mask is repeated once per byte of the row, separated by spaces. For example,
            // default "5" with 3 bytes gives "05 05 05".
            for (int i = 0x01; i < this.DBParam.GetTotalByteSize(); i++)
            {
                converedValue = converedValue + " " + hMask;
            }

            return converedValue;
        }

        /// <summary>
        /// 初始化自己的界面显示的状态是否可见和可用.
        /// </summary>
        private void InitVisualState()
        {
            // Under CPS version 1, Visible values 1, 5 and 6 hide the parameter; under other
            // versions only 0, 3 and 4 show it. A deleted parameter is hidden either way.
            this.Visiable = LanguageSetting.CurrentCpsVersion == 1
                                ? (this.Visible != 0x01 && this.Visible != 5 && this.Visible != 6
                                   && this.IsDeleted == false)
                                : ((this.Visible == 0 || this.Visible == 3 || this.Visible == 4) && this.IsDeleted == false);
            this.Enable = true;
        }

        /// <summary>
        /// 调整参数的UIType.
        /// </summary>
        private void AdjustParamUiType()
        {
            // The three dial rules share the P3 dial editor, whose values are validated and
            // converted through DialBaseHelper.
            if (DialRuleType == DialRuleType.P3Dial || DialRuleType == DialRuleType.ZJDial
                || DialRuleType == DialRuleType.Flat)
            {
                this.SetUiType(ParamUiType.UiP3DialType);
            }

            // Runs after the dial check, so a regex wins over a dial rule.
            if (RegexString != null && !string.IsNullOrWhiteSpace(RegexString))
            {
                this.SetUiType(ParamUiType.UiRegexType);
            }
        }

        public EnumsDefine.DataUnitType ParamDataUnitType
        {
            get
            {
                EnumsDefine.DataUnitType dataUnitType;
                // The result of TryParse is ignored. An unparseable name returns the enum's
                // default value.
                Enum.TryParse(EnumDatas.DataUnitTypes[DataUnitType], out dataUnitType);
                return dataUnitType;
            }
        }

        /// <summary>
        /// 参数界面类型.
        /// </summary>
        private ParamUiType _uiType;

        public ParamUiType UiType
        {
            get
            {
                return this._uiType;
            }

            // Setting the type raises no PropertyChanged, so bound editors are not told that the
            // type changed.
            set
            {
                SetUiType(value);
            }
        }

        /// <summary>
        /// 设置参数界面类型.
        /// </summary>
        /// <param name="type">参数界面类型.</param>
        public void SetUiType(ParamUiType type)
        {
            this._uiType = type;
        }

        /// <summary>
        /// 检查参数值是否在范围内.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public bool IsRamValueInRange(string value)
        {
            // A value passes if either the named list or the numeric ranges accept it; with
            // neither present it fails.
            bool result = false;
            result = this.CheckStringCollectionValue(value);
            if (result)
            {
                return result;
            }

            result = this.CheckIncreaseRangesValue(value);
            return result;
        }

        /// <summary>
        /// 检查Ram值.
        /// </summary>
        /// <param name="value">参数值.</param>
        /// <returns>true:合法.</returns>
        public bool CheckRamValue(string value)
        {
            bool result = false;
            // Blank text always fails, even when IsAllowValueEmpty is true.
            if (string.IsNullOrWhiteSpace(value))
            {
                return result;
            }

            // Free-text types pass without checks. Integer-like types are range-checked, and dial
            // types go through the dial calculation. Types not listed, such as UiIPType or
            // UiStringRangesCanEditType, fall to the default and fail.
            switch (this.UiType)
            {
                case ParamUiType.UiMixIntStringRanges:
                case ParamUiType.UiIntRangesComboxType:
                    result = this.IsRamValueInRange(value);
                    break;
                case ParamUiType.UiStringRangesType:
                case ParamUiType.UiCheckBoxType:
                case ParamUiType.FullCallId:
                    result = this.CheckStringCollectionValue(value);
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
                    result = true;
                    break;
                case ParamUiType.UiBoolType:
                case ParamUiType.UiIntType:
                case ParamUiType.UiUIntType:
                case ParamUiType.UiFloatType:
                case ParamUiType.UiBinaryType:
                case ParamUiType.UiTxContactType:
                    result = this.CheckIntRamValue(value);
                    break;
                case ParamUiType.UiIntRangesType:
                case ParamUiType.UiDoubleType:
                case ParamUiType.UiFreqType:
                case ParamUiType.UitoSamMixIntStringRanges:
                    result = this.CheckIncreaseRangesValue(value);
                    break;
                case ParamUiType.UiP3DialType:
                case ParamUiType.OneTouchCallId:
                    result = this.CheckDialTypeValue(value);
                    break;

                case ParamUiType.UiHexType:
                    result = CheckUiHexTypeValue(value);
                    break;

                default:
                    break;
            }

            return result;
        }

        private bool CheckUiHexTypeValue(string value)
        {
            int hexIntValue = -1;
            // The value arrives as decimal text and is converted to uppercase hex before matching
            // RegexString; for example "255" becomes "FF". Non-numeric text fails.
            if (!int.TryParse(value, out hexIntValue))
            {
                return false;
            }

            if (Regex.IsMatch(Convert.ToString(hexIntValue, 16).ToUpper(), RegexString))
            {
                return true;
            }

            return false;
        }

        private bool CheckDialTypeValue(string value)
        {
            // With no dial object for the rule the value is rejected, whereas
            // CheckP3DialTypeUiValue accepts it in the same case.
            DialBase dial = DialBaseHelper.GetDialBase(this.DialRuleType);

            if (dial == null)
            {
                return false;
            }

            string returnAirId = string.Empty;
            int result = 0x00;
            if (dial is MPT1343Dial)
            {
                var isIDOfPhoneSetting = false;
                // Id 0x0BA2 is passed to the MPT1343 calculation as isIDOfPhoneSetting.
                if (this.Id == 0x0BA2)
                {
                    isIDOfPhoneSetting = true;
                }

                result = dial.CalcDialId_MPT1343(value, DialIdType, ref returnAirId, UiAttachInformation, MPT1343GetUserIdByAirID_Func, isIDOfPhoneSetting);

                //允许在单个MPT1343拨号上选相同
                if (-18 == result)
                {
                    return true;
                }
            }
            else if (dial is CPSXDial)
            {
                List<CPSXSchedule> schedules = null;
                if (GetCPSXSchedules != null)
                {
                    schedules = GetCPSXSchedules.Invoke();
                }
                result = dial.CalcDialId_CPSX(value, DialIdType, ref returnAirId, schedules);
            }
            else
            {
                result = dial.CalcDialId(value, DialIdType, ParamBaseHelper.ParamIsTrunkParam(this.Id), ref returnAirId);
            }
            // Any non-zero result code rejects the value, apart from the MPT1343 code accepted
            // above. The computed air id is discarded here.
            if (result != 0x00)
            {
                return false;
            }

            return true;
        }

        private bool CheckIncreaseRangesValue(string value)
        {
            bool result = false;
            if (_increaseRanges != null && _increaseRanges.Ranges != null && _increaseRanges.Ranges.Any())
            {
                // IsOctalUI is passed on, so octal display affects how the stored value is
                // checked.
                result = _increaseRanges.IsRamValueInRange((EnumsDefine.DataUnitType)DataUnitType, value, IsOctalUI);
            }

            return result;
        }

        private bool CheckStringCollectionValue(string value)
        {
            bool result = false;

            if (this._collectionRanges != null && this._collectionRanges.Values.Any())
            {
                result = this._collectionRanges.ContainsRamValue(value);
            }

            return result;
        }

        private bool CheckIntRamValue(string value)
        {
            #region 解决溢出问题

            // Parsing into a long lets values beyond the int range be rejected by the comparison
            // instead of failing to convert. For example, "3000000000" against Max 2147483647
            // returns false.
            long validateValue = 0;

            // Text with a fraction such as "1.5" fails this parse, so float types accept only
            // whole numbers here.
            if (!Int64.TryParse(value, out validateValue))
            {
                return false;
            }

            if (Max != null && Min != null)
            {
                Int64 max = 0;
                bool tryParseResultMax = Int64.TryParse(Max.ToString(), out max);
                Int64 min = 0;
                bool tryParseResultMin = Int64.TryParse(Min.ToString(), out min);

                // Both bounds must parse. Unset bounds read as "" and make every value fail.
                if (tryParseResultMax && tryParseResultMin)
                {
                    if ((validateValue >= min) && (validateValue <= max))
                    {
                        return true;
                    }
                }
            }
            #endregion

            return false;
        }

        /// <summary>
        /// 检查Ui值.
        /// </summary>
        /// <param name="uivalue">ui值.</param>
        /// <returns>ture.</returns>
        public bool CheckUiValue(string uivalue)
        {
            bool result = false;
            if (string.IsNullOrWhiteSpace(uivalue))
            {
                return result;
            }

            // Similar to CheckRamValue, but UiIPType and NoneDisplayType pass here.
            // UiOnlyCharOrNumType, UiFixedHexStringType and UiHexType fall to the default and
            // fail. UiTxContactType is checked as a dial value instead of a number.
            switch (this.UiType)
            {
                case ParamUiType.UiMixIntStringRanges:
                case ParamUiType.UiIntRangesComboxType:
                    result = this.IsUIValueInRange(uivalue);
                    break;
                case ParamUiType.UiStringRangesType:
                case ParamUiType.UiCheckBoxType:
                case ParamUiType.FullCallId:
                    result = this.CheckStringCollectionUIValue(uivalue);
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
                    result = true;
                    break;
                case ParamUiType.UiBoolType:
                case ParamUiType.UiIntType:
                case ParamUiType.UiUIntType:
                case ParamUiType.UiFloatType:
                case ParamUiType.UiBinaryType:
                    result = this.CheckIntRamValue(uivalue);
                    break;
                case ParamUiType.UiIntRangesType:
                case ParamUiType.UiDoubleType:
                case ParamUiType.UiFreqType:
                    result = this.CheckIncreaseRangesUIValue(uivalue);
                    break;
                case ParamUiType.UiP3DialType:
                case ParamUiType.UiTxContactType:
                case ParamUiType.OneTouchCallId:
                    result = this.CheckP3DialTypeUiValue(uivalue);
                    break;
                default:
                    break;
            }

            return result;
        }

        private bool CheckP3DialTypeUiValue(string uivalue)
        {
            #region Modificaion
            if (ActionType == ActionType.CheckUiValue)
            {
                // While the action type is CheckUiValue, a true result from FuncReturn rejects the
                // text before any dial check.
                if (FuncReturn(uivalue))
                {
                    return false;
                }
            }
            #endregion
            DialBase dial = DialBaseHelper.GetDialBase(this.DialRuleType);
            if (dial == null)
            {
                // With no dial object for the rule the text is accepted unchecked.
                return true;
            }
            string returnAirId = string.Empty;
            int result = 0x00;
            if (dial is CPSXDial)
            {
                List<CPSXSchedule> schedules = null;
                if (GetCPSXSchedules != null)
                {
                    schedules = GetCPSXSchedules.Invoke();
                }
                result = dial.CalcAirId_CPSX(uivalue, DialIdType, ref returnAirId, schedules);
            }
            else if (dial is MPT1343Dial)
            {
                bool isIDOfPhoneSetting = false;
                if (this.Id == 0x0BA2)
                {
                    isIDOfPhoneSetting = true;
                }
                result = dial.CalcAirId_MPT1343(uivalue, DialIdType, ref returnAirId, isIDOfPhoneSetting, DialIdIsUseable);
                #region  Modified
                // A successful MPT1343 check records the current display text in PreUiValue and
                // refreshes UiAttachInformation. SetUIValue later compares new text with
                // PreUiValue, so this check changes state.
                if (result == 0)
                {
                    PreUiValue = UiValue;
                    UiAttachInformation = dial.SetMPT1343IDAttachInfo(this, uivalue, DialIdType);
                }
                #endregion
            }
            else
            {
                result = dial.CalcAirId(uivalue, DialIdType, ParamBaseHelper.ParamIsTrunkParam(this.Id), ref returnAirId, IsCustomizedPhoneDial);
            }

            // Only negative codes reject the text, while CheckDialTypeValue rejects any non-zero
            // code.
            if (result < 0)
            {
                return false;
            }

            return true;
        }

        private bool IsUIValueInRange(string value)
        {
            // Tries the display list first, then the numeric ranges, matching display text rather
            // than stored values.
            bool result = this.CheckStringCollectionUIValue(value);
            if (result)
            {
                return result;
            }

            result = this.CheckIncreaseRangesUIValue(value);
            return result;
        }

        private bool CheckIncreaseRangesUIValue(string value)
        {
            bool result = false;
            if (_increaseRanges != null && _increaseRanges.Ranges != null && _increaseRanges.Ranges.Any())
            {
                // Double and frequency types are parsed with double.TryParse, which uses the
                // current culture, and compared as doubles.
                if (this.UiType == ParamUiType.UiDoubleType || this.UiType == ParamUiType.UiFreqType)
                {
                    double vvv = 0;
                    CommonObject commonObject = null;
                    if (double.TryParse(value, out vvv))
                    {
                        commonObject = CommonObject.CreateDoubleObject(vvv);
                        result = _increaseRanges.IsUIValueInRange(commonObject);
                    }
                }
                else
                {
                    CommonObject commonObject = null;
                    long aavv = 0;
                    // For other types the long parse acts only as a gate. The object itself is
                    // built from the original text for the data unit type, so "1.5" is rejected
                    // before any range test.
                    if (long.TryParse(value, out aavv))
                    {
                        commonObject = CommonObject.CreateIntObejct((EnumsDefine.DataUnitType)DataUnitType, value);
                        if (null != commonObject)
                        {
                            result = _increaseRanges.IsUIValueInRange(commonObject);
                        }
                    }
                }
            }
            return result;
        }

        private bool CheckStringCollectionUIValue(string value)
        {
            bool result = false;

            // Compares the display text, not the stored value, against the named entries.
            if (this._collectionRanges.Values.Any())
            {
                result = this._collectionRanges.ContainsUiValue(value);
            }

            return result;
        }

        public bool SetUIValueWithoutLink(string newValue)
        {
            // Runs the type-specific setter without broadcasting and without SetUIValue's
            // validation bookkeeping. isImport also stops a failed dial conversion from writing
            // UIValidateResult.
            return AnalysisParamUiType(newValue, false, true);
        }

        /// <summary>
        /// 设置值.
        /// </summary>
        /// <param name="newValue">值</param>
        /// <param name="isBroadcastPropertyChanged">广播事件.</param>
        /// <returns>ture：设置值成功；false：设置值失败。</returns>
        public virtual bool SetUIValue(string newValue, bool isBroadcastPropertyChanged = false)
        {
            // The old stored value and a copy of the current error are taken before anything
            // changes. The error is then reset to Succeed so the setter and handlers start from a
            // clean state.
            string oldValue = this.Value;
            ValidateResult tempValidationResult = new ValidateResult { ErrorType = this.ValidationResult.ErrorType, ErrorTypeString = ValidationResult.ErrorTypeString };
            this.ValidationResult.ErrorType = ErrorTypeEnum.Succeed;
            bool isValueSet = this.AnalysisParamUiType(newValue, isBroadcastPropertyChanged);
            // Null is checked only after the setter has already run. It is marked CannotEmpty and
            // counted as not set, which leads into the else branch below.
            if (newValue == null)
            {
                this.ValidationResult.ErrorType = ErrorTypeEnum.CannotEmpty;
                isValueSet = false;
            }

            if (isValueSet)
            {
                // The complex handler runs for a correct value when the trimmed stored value
                // changed, when Tag is "CopyValue", or when an MPT1343 attach info is present and
                // the new text differs from PreUiValue.
                if (this.ValidationResult.IsCorrect && ComplexParamBaseChangedValueHandler != null
                    && (
                      //正常Setvalue
                      (!oldValue.Trim().Equals(Value.Trim()))
                      || (null != Tag && Tag.ToString() == "CopyValue")
                      || ((UiAttachInformation != null) && (UiAttachInformation is MPT1343DialRuleAttachInfo) && (!newValue.Equals(PreUiValue)))))
                {
                    ComplexParamBaseChangedValueHandler(new ComplexParamBaseChangedEventArgs(this, oldValue));
                }
                #region Modification
                else if (ComplexParamBaseChangedValueHandler != null && oldValue.Trim().Equals(Value.Trim()) && tempValidationResult.ErrorType == ErrorTypeEnum.Exist)
                {
                    if ((UiAttachInformation != null) && (UiAttachInformation is MPT1343DialRuleAttachInfo) && (PreUiValue.Equals(newValue)))
                    {
                        ValidationResult = tempValidationResult;
                    }
                    else if (UiAttachInformation == null)
                    {
                        ValidationResult = tempValidationResult;
                    }
                }
                #endregion
                else if (this.ValidationResult.ErrorType.Equals(ErrorTypeEnum.CannotEmpty) && Value.Trim().Length > 0)
                {
                    this.ValidationResult.ErrorType = ErrorTypeEnum.Succeed;
                }
            }
            else
            {
                // When the setter refused and the display text differs from newValue, the error is
                // cleared and UiValue is notified so the control re-reads the kept value, and true
                // is returned. Only when the display already equals newValue is OverMax set and
                // false returned.
                if (this.UiValue != newValue)
                {
                    this.ValidationResult.ErrorType = ErrorTypeEnum.Succeed;
                    RaisePropertyChanged("UiValue");
                    return true;
                }

                this.ValidationResult.ErrorType = ErrorTypeEnum.OverMax;
                isValueSet = false;
            }
            return isValueSet;
        }

        /// <summary>
        /// 检查参数，设置参数的UiValue，然后反射到CurrentValue。
        /// </summary>
        /// <param name="newValue">UiValue。</param>
        /// <returns>ture：设置值成功；false：设置值失败。</returns>
        private bool AnalysisParamUiType(string newValue, bool isBroadcastPropertyChanged, bool isImport = false)
        {
            bool isValueSet = false;

            // Picks the setter that turns display text into the stored form. Types not listed,
            // such as UiHexType or UiUnknowType, return false without storing anything.
            switch (this.UiType)
            {
                case ParamUiType.UiIntRangesComboxType:
                    isValueSet = this.SetMixedRangesValue(newValue, isBroadcastPropertyChanged);
                    break;
                case ParamUiType.UiHexStringType:
                case ParamUiType.UiStringType:
                case ParamUiType.UiSpecialValidateType:
                case ParamUiType.UiOnlyCharOrNumType:
                case ParamUiType.IPBoxType:
                case ParamUiType.NoneDisplayType:
                    isValueSet = this.SetStringValue(newValue, isBroadcastPropertyChanged);
                    break;
                case ParamUiType.UiBoolType:
                case ParamUiType.UiIntType:
                case ParamUiType.UiUIntType:
                case ParamUiType.UiFloatType:
                    isValueSet = this.SetIntValue(newValue, isBroadcastPropertyChanged);
                    break;
                case ParamUiType.UiStringRangesType:
                case ParamUiType.UiStringRangesCanEditType:
                case ParamUiType.FullCallId:
                case ParamUiType.UiStringRangesEditType:
                    isValueSet = this.SetStringCollectionValue(newValue, isBroadcastPropertyChanged);
                    break;
                case ParamUiType.UiIntRangesType:
                case ParamUiType.UiDoubleType:
                case ParamUiType.UiFreqType:
                case ParamUiType.UitoSamMixIntStringRanges:
                    isValueSet = this.SetMixedRangesValue(newValue, isBroadcastPropertyChanged);
                    break;
                case ParamUiType.UiIPType:
                    isValueSet = this.SetIPParamBaseValue(newValue, isBroadcastPropertyChanged);
                    break;
                case ParamUiType.UiMixIntStringRanges:
                    isValueSet = this.SetMixedRangesValue(newValue, isBroadcastPropertyChanged);
                    break;
                case ParamUiType.UiRegexType:
                case ParamUiType.UiRegexStarType:
                    isValueSet = this.SetRegexParamBaseValue(newValue, isBroadcastPropertyChanged);
                    break;
                case ParamUiType.PasswordType:
                    // Password types report success without calling SetRamValue, so nothing is
                    // stored on this path.
                    isValueSet = true;
                    break;
                case ParamUiType.UiBinaryType:
                    isValueSet = this.SetBinaryParamBaseValue(newValue, isBroadcastPropertyChanged);
                    break;
                case ParamUiType.UiCheckBoxType:
                    isValueSet = this.SetCheckBoxParamBaseValue(newValue, isBroadcastPropertyChanged);
                    break;
                case ParamUiType.UiP3DialType:
                case ParamUiType.UiTxContactType:
                case ParamUiType.OneTouchCallId:
                    // Only the dial setter receives isImport, which stops it writing
                    // UIValidateResult when a conversion fails.
                    isValueSet = this.SetP3ParamBaseValue(newValue, isBroadcastPropertyChanged, isImport);
                    break;
                case ParamUiType.UiPadLeftString0:
                    isValueSet = this.SetPadLeftString0(newValue, isBroadcastPropertyChanged);
                    break;
                case ParamUiType.UiOTARBrowseBtnType:
                    isValueSet = this.SetRamValue(newValue, isBroadcastPropertyChanged);
                    break;
                default:
                    break;
            }

            return isValueSet;
        }

        /// <summary>
        /// 校验数据，并生成数据结果.
        /// </summary>
        /// <param name="value">参数.</param>
        /// <param name="isBroadcastPropertyChanged">是否广播参数变化事件.</param>
        /// <returns>校验并设置成功的结果.</returns>
        public virtual bool SetRamValue(string value, bool isBroadcastPropertyChanged = false)
        {
            // The previous object is kept so that a change can be detected and passed to the
            // change events.
            CommonObject currentObject = this.CurrentObject;

            //根据字段类型初始化Current Object.
            if (this.UiType == ParamUiType.UiHexStringType || this.UiType == ParamUiType.UiStringType
                || this.UiType == ParamUiType.UiOnlyCharOrNumType || this.UiType == ParamUiType.IPBoxType
                || this.UiType == ParamUiType.UiRegexType || this.UiType == ParamUiType.UiRegexStarType
                || this.UiType == ParamUiType.PasswordType || this.UiType == ParamUiType.UiBinaryType
                || this.UiType == ParamUiType.UiTxContactType || this.UiType == ParamUiType.UiCheckBoxType
                || this.UiType == ParamUiType.UiSpecialValidateType || this.UiType == ParamUiType.UiP3DialType
                || this.UiType == ParamUiType.UiPadLeftString0 || this.UiType == ParamUiType.OneTouchCallId || this.UiType == ParamUiType.NoneDisplayType 
                || this.UiType == ParamUiType.UiOTARBrowseBtnType)
            {
                this.CurrentObject = CommonObject.CreateStringObject(value);
            }
            else if (this.UiType == ParamUiType.UiFloatType)
            {
                double doubleValue;
                // Float text is parsed with thousands separators allowed in
                // NumberExtension.Culture. Unparseable non-null text returns false before anything
                // changes; a null value gets past the check and stores 0.
                if (!double.TryParse(value, NumberStyles.Float | NumberStyles.AllowThousands, NumberExtension.Culture, out doubleValue) && value != null)
                {
                    return false;
                }
                this.CurrentObject = CommonObject.CreateDoubleObject(doubleValue);
            }
            else if (this.UiType == ParamUiType.UiHexType)
            {
                // Hex text is converted to a number only when broadcasting. A silent set stores
                // the text as it is.
                if (isBroadcastPropertyChanged)
                {
                    this.CurrentObject = CommonObject.CreateHexToIntObject(value);
                }
                else
                {
                    this.CurrentObject = CommonObject.CreateStringObject(value);
                }
            }
            else
            {
                // Every other type is converted by its data unit type, which can yield null. The
                // check below then returns false.
                this.CurrentObject = CommonObject.CreateIntObejct((EnumsDefine.DataUnitType)this.DataUnitType, value);
            }

            // For string lists, an error is cleared when the stored value maps to a display entry.
            // UiValue is notified either way so the combo box re-reads its selection.
            if (UiType == ParamUiType.UiStringRangesType)
            {
                string tempUIValue = string.Empty;
                if (null != this._collectionRanges)
                {
                    tempUIValue = this._collectionRanges.GetUiValue(value);
                }
                if (!string.IsNullOrEmpty(tempUIValue))
                {
                    ValidationResult.ErrorType = ErrorTypeEnum.Succeed;
                }
                RaisePropertyChanged("UiValue");
            }
            else if (UiType == ParamUiType.UiStringRangesEditType)
            {
                // Editable lists always keep the text, replacing the converted object built above.
                this.CurrentObject = CommonObject.CreateStringObject(value);
                RaisePropertyChanged("UiValue");
            }

            if (this.CurrentObject == null)
            {
                return false;
            }

            // This per-instance handler runs after every successful store, even without
            // broadcasting and even when the value did not change.
            if (UniqueParamBaseUIValueEventHandler != null)
            {
                this.UniqueParamBaseUIValueEventHandler(this);
            }

            //广播数据更改.
            #region Unison

            if (isBroadcastPropertyChanged && this.CurrentObject != currentObject)
            {
                //联动参数更新.
                if (UnionManager.Instance.HasContain(this.Id))
                {
                    // Linked parameters registered with UnionManager for this Id receive the new
                    // stored text.
                    UnionManager.Instance.ExectionDataUpdate(this.Id, value);
                }

                // The static handler is copied to a local first, so that it cannot become null
                // between the null test and the call.
                System.Action<ParamValueChangedEventArgs> handlerCurAction = ParamBaseChangedValueHandler;
                if (handlerCurAction != null)
                {
                    handlerCurAction(new ParamValueChangedEventArgs(this, currentObject));
                }

                Params.DelegateReference currentListener = ParamValueChangedListener;

                // The listener's Target delegate is called through DynamicInvoke with the same
                // event args. It is skipped while Target is null.
                if (null != currentListener && null != currentListener.Target)
                {
                    currentListener.Target.DynamicInvoke(new object[] { new ParamValueChangedEventArgs(this, currentObject) });
                }

                // List and checkbox editors are notified again after the linked updates, which may
                // have run other setters.
                if (UiType == ParamUiType.UiStringRangesType || UiType == ParamUiType.UiCheckBoxType)
                {
                    RaisePropertyChanged("UiValue");
                }
            }
            #endregion
            return true;
        }

        #region 设置参数的UI值并影射到CurrentValue
        private bool SetStringValue(string newValue, bool isBroadcastPropertyChanged)
        {
            return this.SetRamValue(newValue, isBroadcastPropertyChanged);
        }

        private bool SetIntValue(string newValue, bool isBroadcastPropertyChanged)
        {
            // Without numeric ranges the text is stored as it is. Otherwise the ranges first map
            // display text to its stored form.
            if (this._increaseRanges == null || this._increaseRanges.Count == 0)
            {
                return this.SetRamValue(newValue, isBroadcastPropertyChanged);
            }

            return this.SetRamValue(_increaseRanges.GetRamValue((EnumsDefine.DataUnitType)DataUnitType, newValue), isBroadcastPropertyChanged);
        }

        private bool SetStringCollectionValue(string newValue, bool isBroadcastPropertyChanged)
        {
            if (!this._collectionRanges.Values.Any())
            {
                return false;
            }

            //按Ram值来存
            object ramValue = this._collectionRanges.GetRamData(newValue);
            // An editable combo also accepts numeric text that is not in the list. For example,
            // "42" is stored as "42", while "abc" stays null and fails.
            if (UiType == ParamUiType.UiStringRangesCanEditType)
            {
                long vv = 0;
                if (long.TryParse(newValue, out vv))
                {
                    if (ramValue == null)
                    {
                        ramValue = newValue;
                    }
                }
            }
            else if (UiType == ParamUiType.UiStringRangesEditType)
            {
                // A free-edit list stores any text that is not an entry.
                if (ramValue == null)
                {
                    ramValue = newValue;
                }
            }

            return ramValue != null && this.SetRamValue(ramValue.ToString(), isBroadcastPropertyChanged);
        }

        private bool SetIncreaseRangesValue(string newValue, bool isBroadcastPropertyChanged)
        {
            // Null, empty text and missing ranges fail at once.
            if (_increaseRanges == null || newValue == null || newValue == string.Empty)
            {
                return false;
            }

            //按Ram值来存
            object ramValue = null;

            if (UiType == ParamUiType.UiDoubleType || UiType == ParamUiType.UiFreqType)
            {
                CommonObject commonObject = null;

                // Conversion failures are swallowed and leave ramValue null, which fails below.
                try
                {
                    commonObject = new CommonObject(Convert.ToDouble(newValue, NumberExtension.Culture));
                    ramValue = _increaseRanges.GetRamValue(commonObject);
                }
                catch
                {
                }
            }
            else if (UiType == ParamUiType.UiOnlyCharOrNumType)
            {
                ramValue = newValue.ToString();
            }
            else if (this.UiType == ParamUiType.UiMixIntStringRanges || this.UiType == ParamUiType.UitoSamMixIntStringRanges)
            {
                double v = 0d;
                // For mixed types, text containing a dot that also parses as a double takes the
                // double path. Whole numbers take the integer path.
                if ((newValue.Contains('.')) && double.TryParse(newValue, out v))
                {
                    CommonObject commonObject = null;
                    commonObject = new CommonObject(Convert.ToDouble(newValue, NumberExtension.Culture));
                    ramValue = _increaseRanges.GetRamValue(commonObject);
                }
                else
                {
                    ramValue = this._increaseRanges.GetRamValue((EnumsDefine.DataUnitType)this.DataUnitType, newValue);
                    if (this.IsOctalUI && ramValue != null)
                    {
                        // With octal display the mapped value is read as octal digits; for example
                        // "17" is stored as 15.
                        ramValue = Convert.ToInt32(ramValue.ToString(), 8);
                    }
                }
            }
            else
            {
                ramValue = _increaseRanges.GetRamValue((EnumsDefine.DataUnitType)DataUnitType, newValue);
            }
            if (ramValue == null)
            {
                return false;
            }
            // A blank mapped value keeps the current stored value.
            string value = string.IsNullOrWhiteSpace(ramValue.ToString()) ? this.Value : ramValue.ToString();

            // The result of SetRamValue is not used. Success is judged by reading UiValue back
            // below.
            this.SetRamValue(value, isBroadcastPropertyChanged);

            double d1 = 0d, d2 = 0d;
            // d1 and d2 are parsed from the same UiValue, so any read-back text that parses as a
            // number returns true. Non-numeric text must equal newValue exactly.
            if (double.TryParse(UiValue, out d1) && double.TryParse(UiValue, out d2))
            {
                if (d1 == d2)
                {
                    return true;
                }
            }
            else
            {
                if (UiValue.Equals(newValue))
                {
                    return true;
                }
            }
            return false;
        }

        private string GetMixedRangesValue(string ramValue)
        {
            string value = string.Empty;
            if (this._collectionRanges != null)
            {
                value = this._collectionRanges.GetUiValue(ramValue);
            }

            if (value == null || value == string.Empty)
            {
                // If the list has no display text for the stored value, the numeric ranges are
                // asked, with id -1 and octal display applied.
                value = _increaseRanges.GetUIValue((EnumsDefine.DataUnitType)DataUnitType, ramValue, -1, IsOctalUI);
            }
            return value;
        }

        private string GetMixedRangesValue1(string ramValue)
        {
            string value = string.Empty;
            if (this._collectionRanges != null)
            {
                value = this._collectionRanges.GetUiValue(ramValue);
            }

            if (value == null || value == string.Empty)
            {
                // Same lookup as GetMixedRangesValue, but octal display is always off and the
                // ranges are read through the property.
                value = this.IncreaseRangeDatas.GetUIValue((EnumsDefine.DataUnitType)DataUnitType, ramValue, -1, false);
            }
            return value;
        }

        private bool SetMixedRangesValue(string newValue, bool isBroadcastPropertyChanged)
        {
            // A named entry wins over a number. For example, with a list entry "Off" and a range
            // 1..10, "Off" is stored through the list and "5" through the ranges.
            if (SetCollectionValue(newValue, isBroadcastPropertyChanged))
            {
                return true;
            }

            return SetIncreaseRangesValue(newValue, isBroadcastPropertyChanged);
        }

        private bool SetCollectionValue(string newValue, bool isBroadcastPropertyChanged)
        {
            if (this._collectionRanges == null)
            {
                return false;
            }

            var displayValues = this._collectionRanges.GetUIDatas();
            if (displayValues == null)
            {
                return false;
            }

            // Only an exact, case-sensitive match with a display entry passes on to the list
            // setter.
            var item = displayValues.Where(c => c == newValue).FirstOrDefault();

            if (item == null)
            {
                return false;
            }

            return this.SetStringCollectionValue(newValue, isBroadcastPropertyChanged);
        }

        private bool SetPasswordParamBaseValue(string newValue, bool isBroadcastPropertyChanged)
        {
            return this.SetRamValue(newValue, isBroadcastPropertyChanged);
        }

        private bool SetRegexParamBaseValue(string newValue, bool isBroadcastPropertyChanged)
        {
            return this.SetRamValue(newValue, isBroadcastPropertyChanged);
        }

        private bool SetBinaryParamBaseValue(string newValue, bool isBroadcastPropertyChanged)
        {
            return this.SetRamValue(newValue, isBroadcastPropertyChanged);
        }

        private bool SetCheckBoxParamBaseValue(string newValue, bool isBroadcastPropertyChanged)
        {
            if (!this._collectionRanges.Values.Any())
            {
                return false;
            }

            // Checkbox states are entries of the named list, so the display text is mapped to its
            // stored value the same way.
            object ramValue = this._collectionRanges.GetRamData(newValue);
            return ramValue != null && this.SetRamValue(ramValue.ToString(), isBroadcastPropertyChanged);
        }

        private bool SetPadLeftString0(string value, bool isBroadcastPropertyChanged)
        {
            // Pads on the left with '0' to Len characters. For example, Len 4 turns "7" into
            // "0007"; text already as long is left unchanged.
            string newValue = value.PadLeft(this.Len, '0');
            return this.SetRamValue(newValue, isBroadcastPropertyChanged);
        }

        private bool SetP3ParamBaseValue(string newValue, bool isBroadcastPropertyChanged, bool isImport = false)
        {
            DialBase dial = DialBaseHelper.GetDialBase(this.DialRuleType);
            // With no dial object for the rule the text is stored as it is.
            if (dial == null)
            {
                return this.SetRamValue(newValue, isBroadcastPropertyChanged);
            }
            string returnAirId = string.Empty;
            int result = 0x00;
            if (dial is CPSXDial)
            {
                List<CPSXSchedule> schedules = null;
                if (GetCPSXSchedules != null)
                {
                    schedules = GetCPSXSchedules.Invoke();
                }

                result = dial.CalcAirId_CPSX(newValue, DialIdType, ref returnAirId, schedules);
            }
            else if (dial is MPT1343Dial)
            {
                bool isIDOfPhoneSetting = false;
                if (this.Id == 0x0BA2)
                {
                    isIDOfPhoneSetting = true;
                }

                result = dial.CalcAirId_MPT1343(newValue, DialIdType, ref returnAirId, isIDOfPhoneSetting, DialIdIsUseable);
                // The MPT1343 attach info is refreshed on success before the value is stored.
                if (result == 0x00)
                {
                    UiAttachInformation = dial.SetMPT1343IDAttachInfo(this, newValue, DialIdType);
                }
            }
            else
            {
                result = dial.CalcAirId(newValue, DialIdType, ParamBaseHelper.ParamIsTrunkParam(this.Id), ref returnAirId, IsCustomizedPhoneDial);
            }

            // Negative codes fail. Outside an import, UIValidateResult is replaced with ValueError
            // for the screen to show.
            if (result < 0x00)
            {
                if (!isImport)
                {
                    UIValidateResult = new ValidateResult { ErrorType = ErrorTypeEnum.ValueError };
                }
                return false;
            }

            // The computed air id is stored, not the text that was typed.
            return this.SetRamValue(returnAirId, isBroadcastPropertyChanged);
        }

        private bool SetIPParamBaseValue(string newValue, bool isBroadcastPropertyChanged)
        {
            if (string.IsNullOrEmpty(newValue))
            {
                return false;
            }

            uint ramValue = 0u;

            try
            {
                // Dotted text becomes a uint through the helper. Any exception counts as a failure
                // before anything is stored.
                ramValue = ParamBaseHelper.GetIPNumberValue(newValue);
            }
            catch
            {
                return false;
            }

            SetRamValue(ramValue.ToString(), isBroadcastPropertyChanged);

            //设置参数的UI值.
            if (UiValue.Equals(newValue))
            {
                return true;
            }

            return false;
        }
        #endregion

        #region 用RAM值得到UI值并影射

        public string GetUnChenkUIValue(string ramValue)
        {
            // Empty input falls back to the currently stored value, which is how GetUIValue's
            // default argument shows the current value.
            if (string.IsNullOrEmpty(ramValue))
            {
                ramValue = Value;
            }

            string tempUIValue = null == this.CurrentObject || null == this.CurrentObject.Value ? string.Empty : this.CurrentObject.Value.ToString();

            if (UiType == ParamUiType.UiHexStringType || UiType == ParamUiType.UiStringType
                || UiType == ParamUiType.UiRegexType || UiType == ParamUiType.IPBoxType
                || UiType == ParamUiType.UiBinaryType || UiType == ParamUiType.UiSpecialValidateType || UiType == ParamUiType.UiOTARBrowseBtnType)
            {
                tempUIValue = ramValue;
            }
            else if (UiType == ParamUiType.NoneDisplayType)
            {
                // Parameters with no display show the localized "None" text whatever their value.
                tempUIValue = LanguagePackage.FindKey("None");
            }
            else if (this.UiType == ParamUiType.UiBoolType || UiType == ParamUiType.UiFloatType
                    || UiType == ParamUiType.UiIntType || UiType == ParamUiType.UiUIntType)
            {
                // Plain numeric editors show the stored text unless numeric ranges exist to map
                // it.
                if (this._increaseRanges == null || this._increaseRanges.Count == 0)
                {
                    tempUIValue = ramValue;
                }
                else
                {
                    tempUIValue = this._increaseRanges.GetUIValue((EnumsDefine.DataUnitType)this.DataUnitType, ramValue, -1, false);
                }
            }
            else if (this.UiType == ParamUiType.UiStringRangesType || this.UiType == ParamUiType.UiCheckBoxType
                || this.UiType == ParamUiType.FullCallId)
            {
                tempUIValue = this._collectionRanges.GetUiValue(ramValue);
            }
            else if (this.UiType == ParamUiType.UiStringRangesEditType)
            {
                if (null != this._collectionRanges)
                {
                    tempUIValue = _collectionRanges.GetUiValue(ramValue);
                }
                if (string.IsNullOrEmpty(tempUIValue))
                {
                    tempUIValue = ramValue;
                }
            }
            else if (this.UiType == ParamUiType.UiIntRangesType || this.UiType == ParamUiType.UiDoubleType || UiType == ParamUiType.UiFreqType)
            {
                // Range editors pass this Id to the mapping and fall back to the mixed lookup when
                // it gives nothing.
                tempUIValue = this._increaseRanges.GetUIValue((EnumsDefine.DataUnitType)this.DataUnitType, ramValue, this.Id, false);
                if (string.IsNullOrWhiteSpace(tempUIValue))
                {
                    tempUIValue = this.GetMixedRangesValue(ramValue);
                }
            }
            else if (this.UiType == ParamUiType.UitoSamMixIntStringRanges)
            {
                tempUIValue = this.GetMixedRangesValue1(ramValue);
            }
            else if (this.UiType == ParamUiType.UiMixIntStringRanges)
            {
                tempUIValue = this.GetMixedRangesValue(ramValue);
            }
            else if (this.UiType == ParamUiType.UiIntRangesComboxType)
            {
                tempUIValue = this.GetMixedRangesValue(ramValue);
            }
            else if (UiType == ParamUiType.UiP3DialType || UiType == ParamUiType.UiTxContactType)
            {
                // Dial editors show the helper's dial text and fall back to the stored text when
                // the helper gives nothing.
                var uiValue = ParamBaseHelper.GetP3ParamUiValue(this, ramValue);
                if (string.IsNullOrEmpty(uiValue))
                {
                    tempUIValue = ramValue;
                }

                tempUIValue = string.IsNullOrWhiteSpace(uiValue) ? tempUIValue : uiValue;
            }
            else if (UiType == ParamUiType.OneTouchCallId)
            {
                var uiValue = ParamBaseHelper.GetP3ParamUiValue(this, ramValue);
                if (string.IsNullOrEmpty(uiValue))
                {
                    tempUIValue = ramValue;
                }

                tempUIValue = string.IsNullOrWhiteSpace(uiValue) ? tempUIValue : uiValue;
            }
            else if (this.UiType == ParamUiType.UiIPType)
            {
                // The IP branch formats this.Value and ignores the ramValue argument.
                tempUIValue = ParamBaseHelper.GetIPFormatValue(uint.Parse(this.Value));
            }
            else if (this.UiType == ParamUiType.UiStringRangesCanEditType)
            {
                tempUIValue = this._collectionRanges.GetUiValue(ramValue);
                if (string.IsNullOrEmpty(tempUIValue))
                {
                    tempUIValue = ramValue;
                }
            }
            else if (this.UiType == ParamUiType.PasswordType || UiType == ParamUiType.UiRegexStarType)
            {
                // Passwords and starred regex values are masked, unless Tag is the boolean true.
                tempUIValue = "****";
                if (Tag is bool && (bool)Tag)
                {
                    tempUIValue = ramValue;
                }
            }
            else if (this.UiType == ParamUiType.UiPadLeftString0)
            {
                tempUIValue = ramValue;
            }
            else if (this.UiType == ParamUiType.UiUserDateTimerType || UiType == ParamUiType.UiDateRangerType)
            {
                tempUIValue = ramValue;
            }
            else if (UiType == ParamUiType.UiHexType)
            {
                // Hex display pads to at least two digits: "10" gives "0A" and "300" gives "12C".
                tempUIValue = Convert.ToInt32(ramValue).ToString("X2");
            }
            else
            {
                tempUIValue = ramValue;
            }
            return tempUIValue;
        }

        public virtual string GetUIValue(string ramValue = "")
        {
            string tempUIValue = GetUnChenkUIValue(ramValue);

            // Formatting runs before validation, so the check sees the text exactly as displayed.
            if (UiValueFormatInfo != null)
            {
                tempUIValue = UiValueFormatInfo.SetUiFormat(tempUIValue);
            }

            // Reading the display value updates ValidationResult: format errors are recorded while
            // the result is correct, and a CannotEmpty error is cleared once there is text. Any
            // binding read can therefore change the error state.
            if (ValidationResult.IsCorrect)
            {
                ValidateResult vres = ValidateDataFormat.ValidateString(tempUIValue, IsAllowValueEmpty);
                if (!vres.IsCorrect)
                {
                    ValidationResult.ErrorType = vres.ErrorType;
                }
            }
            else if (ErrorTypeEnum.CannotEmpty == ValidationResult.ErrorType && !String.IsNullOrEmpty(tempUIValue))
            {
                ValidationResult.ErrorType = ErrorTypeEnum.Succeed;
            }

            return tempUIValue;
        }

        private void RaiseTranslateEvent(int type = 0x00)
        {
            // The static event is copied to a local so it cannot become null between the test and
            // the call. Type 0 comes from Init and type 1 from ModelNumberChanged.
            Action<ParamBase, int> translateEvent = TranslateEvent;

            if (null != translateEvent)
            {
                translateEvent(this, type);
            }
        }

        /// <summary>
        /// 数据校验
        /// </summary>
        public void RefreshComplex(string value)
        {
            // A CannotEmpty error is cleared once the stored value is non-blank, before the
            // complex handler sees the parameter.
            if (ValidationResult.ErrorType.Equals(ErrorTypeEnum.CannotEmpty) && Value.Trim().Length > 0)
            {
                SetValidateResult(ErrorTypeEnum.Succeed);
            }

            if (default(Action<ComplexParamBaseChangedEventArgs>) != ComplexParamBaseChangedValueHandler)
            {
                // value goes into the slot that SetUIValue fills with the old stored value.
                ComplexParamBaseChangedValueHandler(new ComplexParamBaseChangedEventArgs(this, value));
            }

        }


        #endregion
        /// <summary>
        /// 添加静态标志用以要次创建.
        /// </summary>
        public static bool IsUILoaded;

        /// <summary>
        /// Static, so one flag covers every parameter. The UiValue setter sets it once the UI has
        /// loaded; nothing here clears it.
        /// </summary>
        public static bool IsParamModified;

        /// <summary>
        /// ui更改前去做验证.
        /// </summary>
        public static Action<ComplexParamBaseChangedEventArgs> ComplexParamBaseChangedValueHandler;
        /// <summary>
        /// ui更改不做验证 
        /// </summary>
        public static Action<ParamValueChangedEventArgs> ParamBaseChangedValueHandler;
        /// <summary>
        /// Static hook raised from Init and ModelNumberChanged, with the type code telling
        /// subscribers which one called.
        /// </summary>
        public static Action<ParamBase, int> TranslateEvent;
        /// <summary>
        /// Called after each successful SetRamValue, whether or not a change was broadcast.
        /// </summary>
        public Action<ParamBase> UniqueParamBaseUIValueEventHandler;
        /// <summary>
        /// Invoked by SetRamValue through its Target delegate when a broadcast change happens.
        /// </summary>
        public DelegateReference ParamValueChangedListener;

        private ValidateResult _validationResult;
        public ValidateResult ValidationResult
        {
            get
            {
                // Created on first read, so assigning null resets the result; DeepClone relies on
                // this.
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
        /// Without an error type it clears the result to Succeed.
        /// </summary>
        public void SetValidateResult(ErrorTypeEnum errorType = ErrorTypeEnum.Succeed)
        {
            // Changes the current result object in place; the lazy getter creates one first if
            // needed.
            ValidationResult.ErrorType = errorType;
        }

        private ValidateResult _uiValidateResult;
        public ValidateResult UIValidateResult
        {
            get
            {
                if (_uiValidateResult == null)
                {
                    // Created on first read. SetP3ParamBaseValue replaces it with a ValueError
                    // result when a dial conversion fails.
                    _uiValidateResult = new ValidateResult();
                }
                return _uiValidateResult;
            }
            set
            {
                _uiValidateResult = value;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            // The finalizer is suppressed because the release has just run here.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// 释放ParamBase.
        /// </summary>
        /// <param name="disposing">是否释放.</param>
        protected virtual void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                if (disposing)
                {
                    this.DisposeManagedResource();
                }

                this.DisposeUnMangagedResource();
            }

            // Set after the work, so later calls, including the finalizer, do nothing.
            this.disposed = true;
        }

        /// <summary>
        /// 释放传进来的参数.
        /// </summary>
        protected virtual void DisposeManagedResource()
        {
            // Per-instance handlers are dropped; the static handlers stay because all instances
            // share them.
            this.UniqueParamBaseUIValueEventHandler = null;
            this.ParamValueChangedListener = null;
            // After this, Value reads as empty text and Min and Max as empty, and ValidationResult
            // is recreated on its next read.
            if (this.PBRanges != null)
            {
                this.PBRanges.Clear();
                this.PBRanges = null;
            }

            this._increaseRanges = null;
            this.CurrentObject = null;
            this._max = null;
            this._min = null;
            this._increase = null;
            this._validationResult = null;
            if (this.CollectionRange != null)
            {
                CollectionRange.Clear();
                CollectionRange = null;
            }

            if (this._dbParam != null)
            {
                // The DBParam is passed to DisposeDBParam. RangeCns, RangeIxsanix and ChildMembers
                // still refer to that row's collections.
                DisposeDBParam.DBParamDispose(this._dbParam);
                this._dbParam = null;
            }
        }

        /// <summary>
        /// 如果继承出新的ParamBase对象,在此方法里释放非托管资源.
        /// </summary>
        protected virtual void DisposeUnMangagedResource()
        {
        }
        #endregion
    }
}
