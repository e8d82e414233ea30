/*
 * Declares the enumerations shared across the data service, nested inside the partial class
 * EnumsDefine, plus a static helper that turns CheckRangeAndDefaultResultType values into message
 * text. Most enums number their members implicitly from zero, so a member's value depends on its
 * position in the list. The Sub*BusinessType, LogBusinessType and MultiChangeType enums instead
 * give each member its own power of two, so one int can hold several of them at once. BlockType
 * and DataUnitType add alias names and explicit jumps on top of their sequential members. Nothing
 * here holds state or needs calls in a set order.
 */
using System;
using WELRITO.LanguageLib;

namespace DBService.Common
{
    public partial class EnumsDefine
    {
        /////////////////////////参数联动使用的全局枚举类型////////////////
        //记录联动模块需要使用的枚举参数
        public enum LinkType
        {
            /// <summary>
            /// 区域联动,联动的是参数的范围类型的区域
            /// </summary>
            [Display("区域关联")]
            RangeLink,
            /// <summary>
            /// 值联动，联动的参数的具体的值
            /// </summary>
            [Display("值关联")]
            PointLink,
            /// <summary>
            /// 控制开关
            /// </summary>
            [Display("控制开关")]
            OnOff,
        }
        /// <summary>
        /// 联动关系类型
        /// </summary>
        public enum LinkRelationType
        {
            /// <summary>
            /// 一般关联
            /// </summary>
            [Display("一般关联")]
            Normal,
            /// <summary>
            /// 复杂关联
            /// </summary>
            [Display("复杂关联")]
            Complex,
            /// <summary>
            /// Union关联
            /// </summary>
            [Display("Union关联")]
            UnionLink,
        }
        /// <summary>
        /// 逻辑关系的枚举类型
        /// </summary>
        public enum LogicType
        {
            /// <summary>
            /// With implicit values And is 0, Or is 1 and Not is 2. And is also default(LogicType),
            /// so a field of this type that is never assigned reads as And.
            /// </summary>
            [Display("与")]
            And,
            [Display("或")]
            Or,
            [Display("非")]
            Not,
        }
        /// <summary>
        /// 参数的逻辑关系类型举类型
        /// </summary>
        public enum ValueLogicType
        {
            /// <summary>
            /// 关联参数的参数值是等于
            /// </summary>
            [Display("等于")]
            Equal,
            /// <summary>
            /// 关联参数的参数值是不等于
            /// </summary>
            [Display("不等于")]
            UnEqual,
            /// <summary>
            /// 关联参数的参数值是大于
            /// </summary>
            [Display("大于")]
            Greater,
            /// <summary>
            /// 关联参数的参数值是大于且等于
            /// </summary>
            [Display("大于等于")]
            EqualOrGreater,
            /// <summary>
            /// 关联参数的参数值是小于
            /// </summary>
            [Display("小于")]
            Smaller,
            /// <summary>
            /// 关联参数的参数值是小于且等于
            /// </summary>
            [Display("小于等于")]
            LessOrEqual,
        }
        /// <summary>
        /// 主动参数的逻辑类型
        /// </summary>
        public enum IsOrNotLogic
        {
            /// <summary>
            /// 是
            /// </summary>
            [Display("是")]
            Is,
            /// <summary>
            /// 非
            /// </summary>
            [Display("非")]
            IsNot,
        }
        ////////////////////////////////END///////////////////////////////////
        /////////////////////////控制参数的结果的枚举////////////////
        /// <summary>
        /// 控制参数结果的结果类型
        /// </summary>
        public enum LinkResultType
        {
            /// <summary>
            /// 可用性
            /// </summary>
            [Display("可用性")]
            IsEnable,
            /// <summary>
            /// 可视性
            /// </summary>
            [Display("可视性")]
            IsVisible,
            /// <summary>
            /// 取值范围
            /// </summary>
            [Display("取值范围")]
            RangeValue,
            /// <summary>
            /// 当前值
            /// </summary>
            [Display("当前值")]
            PointValue,
        }
        /// <summary>
        /// 参数适用的终端类型
        /// </summary>
        public enum LinkAppliance
        {
            /// <summary>
            /// 非数字集群终端、非模拟集群终端、非中转台
            /// </summary>
            [Display("常规终端")]
            CommonTerminal,
            /// <summary>
            /// 数字集群
            /// </summary>
            [Display("数字集群")]
            DigitalTrunking,
            /// <summary>
            /// 模拟集群
            /// </summary>
            [Display("模拟集群")]
            AnalogyTrunking,
            /// <summary>
            /// 中转台
            /// </summary>
            [Display("中转台")]
            HaveDuplicateser,
        }
        ////////////////////////////////END///////////////////////////////////

        //////////////////////////////////////RMA相关的////////////////////////////////////
        public enum ErrorType
        {
            //公共部分错误
            [Display("无错误")]
            NoError = 0,
            /// <summary>
            /// From NoError = 0 the values run on implicitly: DefaultValueError is 1,
            /// CnDefaultValueOverFlowError is 2, and so on. NoError being 0 also makes it the
            /// default of an unassigned ErrorType. Inserting a member anywhere before the end
            /// renumbers everything after it, so a number saved earlier would then name a different
            /// error.
            /// </summary>
            [Display("中英文默认值不相等")]
            DefaultValueError,
            [Display("中文默认值超出参数类型范围")]
            CnDefaultValueOverFlowError,
            [Display("英文默认值超出参数类型范围")]
            EnDefaultValueOverFlowError,
            [Display("中文默认值不是有效值:不在所设范围内")]
            CnOutOfValueError,
            [Display("英文默认值不是有效值:不在所设范围内")]
            EnOutOfValueError,
            [Display("中文默认值只支持十进制数字")]
            CnDefaultValueTypeError,
            [Display("英文默认值只支持十进制数字")]
            EnDefaultValueTypeError,
            [Display("中文默认值不支持十六进制整数:只支持十进制数字")]
            CnDefaultValueHexTypeError,
            [Display("英文默认值不支持十六进制整数:只支持十进制数字")]
            EnDefaultValueHexTypeError,
            [Display("中文默认值不支持二进制整数:只支持十进制数字")]
            CnDefaultValueBinTypeError,
            [Display("英文默认值不支持二进制整数:只支持十进制数字")]
            EnDefaultValueBinTypeError,
            [Display("中英文范围个数不匹配")]
            RangeMatchError,
            [Display("Union成员为空")]
            ChildMemberError,
            /// <summary>
            /// AnalysisError is 14, the last of the first group. RamHexTypeError below continues at
            /// 15 and RamValueTypeError at 16.
            /// </summary>
            [Display("数据格式错误,值不应该包含逗号")]
            AnalysisError,
            //RVM默认参数及范围错误部分
            [Display("内存值不支持十六进制整数:只支持十进制数字")]
            RamHexTypeError,
            [Display("内存值只支持十进制数字")]
            RamValueTypeError,
            [Display("内存值最小值不支持十六进制整数:只支持十进制数字")]
            RamMinHexTypeError,
            [Display("内存值最小值只支持十进制数字")]
            RamMinValueTypeError,
            [Display("UI值最小值不支持十六进制整数:只支持十进制数字")]
            UiMinHexTypeError,
            [Display("UI值最小值只支持十进制数字")]
            UiMinValueTypeError,
            [Display("内存值最大值不支持十六进制整数:只支持十进制数字")]
            RamMaxHexTypeError,
            [Display("内存值最大值只支持十进制数字")]
            RamMaxValueTypeError,
            [Display("UI值最大值不支持十六进制整数:只支持十进制数字")]
            UiMaxHexTypeError,
            [Display("UI值最大值只支持十进制数字")]
            UiMaxValueTypeError,
            [Display("内存值最大值应大于最小值")]
            RamLogicError,
            [Display("UI值最大值应大于最小值")]
            UiLogicError,
            [Display("内存值最小值不支持二进制只支持十进制数字")]
            RamMinBinTypeError,
            [Display("UI值最小值不支持二进制:只支持十进制数字")]
            UiMinBinTypeError,
            [Display("内存值最大值不支持二进制:只支持十进制数字")]
            RamMaxBinTypeError,
            [Display("UI值最大值不支持二进制:只支持十进制数字")]
            UiMaxBinTypeError,
            [Display("内存值不支持二进制:只支持十进制数字")]
            RamBinTypeError,
            [Display("内存key值超出参数类型范围")]
            RamKeyValueOverFlowError,
            [Display("内存范围最小值超出参数类型范围")]
            RamRangeMinValueOverFlowError,
            [Display("内存范围最大值超出参数类型范围")]
            RamRangeMaxValueOverFlowError,
            [Display("UI范围最小值超出参数类型范围")]
            UiRangeMinValueOverFlowError,
            [Display("UI范围最大值超出参数类型范围")]
            UiRangeMaxValueOverFlowError,
            [Display("key-value中文范围设置有重复")]
            CnKeyHaveDuplicatesError,
            [Display("Range中文范围内存值设置有重复")]
            CnRangeHaveDuplicatesError,
            [Display("key-value英文范围设置有重复")]
            EnKeyHaveDuplicatesError,
            [Display("Range英文范围内存值设置有重复")]
            EnRangeHaveDuplicatesError,
            /// <summary>
            /// RangeError is 41. The step checks that follow take the block 42 to 47, from
            /// RamStepSetError through RamStepZeroError.
            /// </summary>
            [Display("范围值配置可能存在问题:不存在任何一种内存值到UI值的数学关系")]
            RangeError,
            [Display("步进值必须保证能够被最大最小值的差值整除")]
            RamStepSetError,
            [Display("步进值设置不符合数学逻辑")]
            StepSymbolError,
            [Display("步进值必须是十进制数字")]
            RamStepTypeError,
            [Display("步进值不支持二进制:只支持十进制数字")]
            RamStepBinTypeError,
            [Display("步进值不支持十六进制:只支持十进制数字")]
            RamStepHexTypeError,
            [Display("步进值不能为0")]
            RamStepZeroError,
            [Display("UnicodeString不允许输入范围")]
            UnicodeStringError,
            [Display("AsciiString不允许输入范围")]
            AsciiStringError,
            [Display("英文别名不符合规范")]
            AliasEnError,
            [Display("中文别名不符合规范")]
            AliasCnError,
            //RMA2017增加部分
            [Display("key-value中文范围设置有重复")]
            CnValueHaveDuplicatesError,
            /// <summary>
            /// Its Display text repeats EnKeyHaveDuplicatesError's, just as the member above
            /// repeats CnKeyHaveDuplicatesError's. The text shown to a user therefore cannot tell
            /// these pairs apart; only the member or its number (52 and 53 against 37 and 39) can.
            /// </summary>
            [Display("key-value英文范围设置有重复")]
            EnValueHaveDuplicatesError,
            [Display("英文默认值不符合规范")]
            EnDefaultError,
            [Display("范围前缀不符合规范")]
            EnPreFixError,
            [Display("Key-value范围显示值不符合规范")]
            EnKeyValueError,
            /// <summary>
            /// EnUnitError is 57 and the last member. Adding new errors after it leaves every
            /// existing value unchanged.
            /// </summary>
            [Display("英文单位不符合规范")]
            EnUnitError,
        }

        //////////////////////////////////////RMA相关的////////////////////////////////////

        /// <summary>
        ///  参数属性修改状态
        /// </summary>
        public enum SubParamBusinessType
        {
            /// <summary>
            /// 无修改
            /// </summary>
            NoneChange                      = 0,
            /// <summary>
            /// ID : 0x00000001,
            /// </summary>
            IdChange                        = 1 << 0,
            /// <summary>
            /// 单位中文修改
            /// </summary>
            UnitCnChange                    = 1 << 1,
            /// <summary>
            /// 单位英文修改
            /// </summary>
            UnitEnChange                    = 1 << 2,
            /// <summary>
            /// 长度修改
            /// </summary>
            LengthChange                    = 1 << 3,
            /// <summary>
            /// 类型修改
            /// </summary>
            ParamTypeChange                 = 1 << 4,
            /// <summary>
            /// 中文别名修改
            /// </summary>
            AliasCnChange                   = 1 << 5,
            /// <summary>
            /// 英文别名修改
            /// </summary>
            AliasEnChange                   = 1 << 6,
            /// <summary>
            /// 删除标记修改
            /// </summary>
            DeleteFlagChange                = 1 << 7,
            /// <summary>
            /// 标识位修改
            /// </summary>
            IdentityFlagChange              = 1 << 8,
            /// <summary>
            /// 中文默认值修改
            /// </summary>
            DefaultCnChange                 = 1 << 9,
            /// <summary>
            /// 英文默认值修改
            /// </summary>
            DefaultEnChange                 = 1 << 10,
            /// <summary>
            /// 可见性类型修改
            /// </summary>
            VisibleChange                   = 1 << 11,
            /// <summary>
            /// 英文值范围添加
            /// </summary>
            AddRangeEnChange                = 1 << 12,
            /// <summary>
            /// 删除英文值范围
            /// </summary>
            DeleteRangeEnChange             = 1 << 13,
            /// <summary>
            /// 修改英文值范围
            /// </summary>
            ModifyRanegEnChange             = 1 << 14,
            /// <summary>
            /// 中文值范围添加
            /// </summary>
            AddRangeCnChange                = 1 << 15,
            /// <summary>
            /// 删除中文值范围
            /// </summary>
            DeleteRangeCnChange             = 1 << 16,
            /// <summary>
            /// 修改中文值范围
            /// </summary>
            ModifyRanegCnChange             = 1 << 17,
            /// <summary>
            /// 输入范围修改
            /// </summary>
            InputRangeChange                = 1 << 18,
            /// <summary>
            /// union的子参数添加
            /// </summary>
            AddChildChange                  = 1 << 19,
            /// <summary>
            /// union的子参数删除
            /// </summary>
            DeleteChildChange               = 1 << 20,
            /// <summary>
            /// union的子参数修改
            /// </summary>
            ModifyChildChange               = 1 << 21,
            /// <summary>
            /// 添加参数
            /// </summary>
            AddParamChange                  = 1 << 22,
            /// <summary>
            /// 删除参数
            /// </summary>
            DeleteParamChange               = 1 << 23,
            /// <summary>
            /// 参数位标识修改
            /// </summary>
            BitFlagChange                   = 1 << 24,
            /// <summary>
            /// 参数所属的模块发生改变
            /// </summary>
            OwnerBlockChange                = 1 << 25,
            /// <summary>
            /// 参数索引修改
            /// </summary>
            IndexChange                     = 1 << 26,
            /// <summary>
            /// 参数重复标记修改
            /// </summary>
            DuplicationFlagChange           = 1 << 27,
        }
        /// <summary>
        /// 模块属性修改状态
        /// </summary>
        public enum SubBlockBusinessType
        {
            /// <summary>
            /// 无修改
            /// </summary>
            NoneChange                      = 0,
            /// <summary>
            /// ID : 0x00000001,
            /// </summary>
            IdChange                        = 1 << 0,
            /// <summary>
            /// 中文别名修改
            /// </summary>
            AliasCnChange                   = 1 << 1,
            /// <summary>
            /// 英文别名修改
            /// </summary>
            AliasEnChange                   = 1 << 2,
            /// <summary>
            ///  删除标记修改
            /// </summary>
            DeleteFlagChange                = 1 << 3,
            /// <summary>
            /// 模块类型修改
            /// </summary>
            BlockTypeChange                 = 1 << 4,
            /// <summary>
            /// 模块二维表，X轴长度修改
            /// </summary>
            XlengthChange                   = 1 << 5,
            /// <summary>
            /// 模块二维表，Y轴长度修改
            /// </summary>
            YlengthChange                   = 1 << 6,
            /// <summary>
            /// 模块中参数位置修改
            /// </summary>
            MoveParamChange                 = 1 << 7,
            /// <summary>
            /// 模块添加
            /// </summary>
            AddBlockChange                  = 1 << 8,
            /// <summary>
            /// 模块删除
            /// </summary>
            DeleteBlockChange               = 1 << 9,
            /// <summary>
            /// 一维表默认条数修改
            /// </summary>
            DefaultCountChange              = 1 << 10,
            /// <summary>
            /// 属于的文件目录发生修改
            /// </summary>
            OwnerFolderChange               = 1 << 11,
            /// <summary>
            /// 模块可视类型修改
            /// </summary>
            VisibleChange                   = 1 << 12,
            /// <summary>
            /// CPS默认条数修改
            /// </summary>
            DefaultCountChangeCps           = 1 << 13,
        }
        /// <summary>
        /// 文件属性修改状态
        /// </summary>
        public enum SubFileBusinessType
        {
            /// <summary>
            /// 无修改
            /// </summary>
            NoneChange                      = 0,
            /// <summary>
            /// ID : 0x00000001,
            /// </summary>
            IdChange                        = 1 << 0,
            /// <summary>
            /// 中文别名修改
            /// </summary>
            AliasCnChange                   = 1 << 1,
            /// <summary>
            /// 英文别名修改
            /// </summary>
            AliasEnChange                   = 1 << 2,
            /// <summary>
            /// CpsNeed修改
            /// </summary>
            CpsNeedChange                   = 1 << 3,
            /// <summary>
            /// ApNeed修改
            /// </summary>
            ApNeedChange                    = 1 << 4,
            /// <summary>
            /// 文件添加
            /// </summary>
            AddFileChange                   = 1 << 5,
            /// <summary>
            /// 文件删除
            /// </summary>
            DeleteFileChange                = 1 << 6,
            /// <summary>
            /// 原始文件中添加模块
            /// </summary>
            AddBlockChange                  = 1 << 7,
            /// <summary>
            /// 原始文件中删除模块
            /// </summary>
            DeleteBlockChange               = 1 << 8,
            /// <summary>
            /// 原始文件中模块位置移动
            /// </summary>
            MoveBlockChange                 = 1 << 9,
            /// <summary>
            /// 属于的文件目录发生修改
            /// </summary>
            OwnerFolderChange               = 1 << 10,
            /// <summary>
            /// 文件可视类型修改
            /// </summary>
            VisibleChange                   = 1 << 11,
        }
        /// <summary>
        /// 文件夹属性修改状态
        /// </summary>
        public enum SubFolderBusinessType
        {
            /// <summary>
            /// 无修改
            /// </summary>
            NoneChange                      = 0,
            /// <summary>
            /// 名称修改
            /// </summary>
            NameChange                      = 1 << 0,
            /// <summary>
            /// 文件夹中添加
            /// </summary>
            AddChange                       = 1 << 1,
            /// <summary>
            /// 文件夹中删除
            /// </summary>
            DeleteChange                    = 1 << 2,
            /// <summary>
            /// 文件夹中移动位置
            /// </summary>
            MoveChange                      = 1 << 3,
        }
        /// <summary>
        /// 产品属性修改状态
        /// </summary>
        public enum SubProductBusinessType
        {
            /// <summary>
            /// 无修改
            /// </summary>
            NoneChange                      = 0,
            /// <summary>
            /// ID : 0x00000001,
            /// </summary>
            IdChange                        = 1 << 0,
            /// <summary>
            /// 中文别名修改
            /// </summary>
            AliasCnChange                   = 1 << 1,
            /// <summary>
            /// 英文别名修改
            /// </summary>
            AliasEnChange                   = 1 << 2,
            /// <summary>
            /// 产品类型修改
            /// </summary>
            ProductType                     = 1 << 3,
            /// <summary>
            /// 产品添加
            /// </summary>
            AddProductChange                = 1 << 4,
            /// <summary>
            /// 产品删除
            /// </summary>
            DeleteProductChange             = 1 << 5,
            /// <summary>
            /// 模块文件添加
            /// </summary>
            AddFileChange                   = 1 << 6,
            /// <summary>
            /// 模块文件删除
            /// </summary>
            DeleteFileChange                = 1 << 7,
            /// <summary>
            /// 模块文件移动
            /// </summary>
            MoveFileChange                  = 1 << 8,
        }
        /// <summary>
        /// 联动属性修改状态
        /// </summary>
        public enum SubLinkBusinessType
        {
            /// <summary>
            /// NoneChange is 0 and every other member is a distinct power of two, so one int can
            /// carry several link changes at once. For example, AddLinkChange | LinkTitleChange is
            /// 1 + 16 = 17. Test for one change with (value &amp; LinkTitleChange) != 0; comparing
            /// with == fails as soon as any other bit is also set.
            /// </summary>
            NoneChange                      = 0,
            /// <summary>
            /// The enum has no [Flags] attribute. ToString on a combined value such as 17 matches
            /// no single member, so it prints the number rather than the member names.
            /// </summary>
            AddLinkChange                   = 1 << 0,
            DeleteLinkChange                = 1 << 1,
            /// <summary>
            /// The same bit stands for a different change in each Sub*BusinessType enum. For
            /// example, 1 &lt;&lt; 2 is LinkIdChange here, UnitEnChange for parameters and
            /// AliasEnChange for blocks. A stored mask is only meaningful together with the enum it
            /// came from.
            /// </summary>
            LinkIdChange                    = 1 << 2,
            LinkRelationTypeChange          = 1 << 3,
            LinkTitleChange                 = 1 << 4,
            InitialParamLogicChange         = 1 << 5,
            AddInitialParamChange           = 1 << 6,
            /// <summary>
            /// Add, delete and modify of initial parameters each have their own bit. One mask can
            /// therefore record an add and a delete together, 64 + 128 = 192.
            /// </summary>
            DeleteInitialParamChange        = 1 << 7,
            ModifyInitialParamChange        = 1 << 8,
            AddPassivityParamChange         = 1 << 9,
            DeletePassivityParamChange      = 1 << 10,
            ModifyPassivityParamChange      = 1 << 11,
            AddLinkConditionChange          = 1 << 12,
            DeleteLinkConditionChange       = 1 << 13,
            ModifyLinkConditionChange       = 1 << 14,
            AddLinkResultChange             = 1 << 15,
            DeleteLinkResultChange          = 1 << 16,
            ModifyLinkResultChange          = 1 << 17,
            /// <summary>
            /// InitialParamCondityLogicChange takes bit 18, value 262144, the highest here. Bits 19
            /// to 30 are still free; 1 &lt;&lt; 31 would produce a negative int.
            /// </summary>
            InitialParamCondityLogicChange  = 1 << 18,
        }
        /// <summary>
        /// 日志的业务对象类型
        /// </summary>
        public enum LogBusinessType
        {
            /// <summary>
            /// None is 0 and, unlike every other member here, carries no Display attribute. The
            /// rest are powers of two, so ParamInfo | BlockInfo = 3 can name two object kinds in a
            /// single value, and ModelNumberInfo is 256.
            /// </summary>
            None                            = 0,
            [Display("参数")]
            ParamInfo                       = 1 << 0,
            [Display("模块")]
            BlockInfo                       = 1 << 1,
            [Display("主机文件")]
            FileInfo                        = 1 << 2,
            [Display("产品")]
            ProductInfo                     = 1 << 3,
            [Display("模块文件夹")]
            BlockFolderInfo                 = 1 << 4,
            [Display("主机文件文件夹")]
            FileFolderInfo                  = 1 << 5,
            [Display("产品文件夹")]
            ProductFolderInfo               = 1 << 6,
            [Display("关联")]
            RelationInfo                    = 1 << 7,
            [Display("ModelNumber")]
            ModelNumberInfo                 = 1 << 8,
        }
        ////////////////////////////////END///////////////////////////////////


        //////////////3.0版之前的构架////////////////////
        public enum FolderType
        {
            /// <summary>
            /// The values are BlockFolder 0, FileFolder 1 and ProductFolder 2. None of these
            /// members carries a Display attribute.
            /// </summary>
            BlockFolder,
            FileFolder,
            ProductFolder,
        }

        /// <summary>
        /// Several names here share one value, and that has two effects. ToString or Enum.GetName
        /// on a shared value may return any of its names. A switch cannot list two names with the
        /// same value as separate case labels, because they are the same constant.
        /// </summary>
        public enum BlockType
        {
            /// <summary>
            /// 基础的
            /// </summary>
            [Display("基本类型")]
            Basic,

            /// <summary>
            /// 一维
            /// </summary>
            [Display("一维")]
            OneDimen,

            /// <summary>
            /// 二维
            /// </summary>
            [Display("二维")]
            TwoDimen,

            /// <summary>
            /// 定长一维
            /// </summary>
            [Display("定长一维链表")]
            FixedOneDimen,

            /// <summary>
            /// ListF基础
            /// </summary>
            [Display("ListF基本类型")]
            ListFBasic,

            /// <summary>
            /// XmlMenu模块
            /// </summary>
            [Display("XmlMenu基本类型")]
            XmlMenuBasic,
            // the names the parameter editor (045) uses
            Table2D = TwoDimen, HorizonTable = OneDimen,
            // with no counterpart above
            VerticalTable = 100, IntegratedTable = 101,
            // members the 056 rules use
            Element = Basic, List = OneDimen, Listview = OneDimen, TABLE = OneDimen, TABLE2D = TwoDimen,
            /// <summary>
            /// These are extra names only. Table and Table_1D equal OneDimen (1), and Table_2D and
            /// DynamicParametric2D equal TwoDimen (2), so a comparison against either name of a
            /// pair behaves the same.
            /// </summary>
            Table = OneDimen, Table_1D = OneDimen, Table_2D = TwoDimen, DynamicParametric2D = TwoDimen,
            /// <summary>
            /// The explicit 6 follows XmlMenuBasic = 5 directly. Left implicit, ChildTable would
            /// follow DynamicParametric2D = 2 and take 3, which is FixedOneDimen. From 6 the rest
            /// count up: CommonTable 7, CompoundTable 8, LogTable 9, Multi 10,
            /// OneDimenReferenceTable 11, Table_1D_Single 12, Enumerate 13.
            /// </summary>
            ChildTable = 6, CommonTable, CompoundTable, LogTable, Multi, OneDimenReferenceTable, Table_1D_Single, Enumerate,
            /// <summary>
            /// IdList and GroupList continue the count at 14 and 15.
            /// </summary>
            IdList, GroupList,
            /// <summary>
            /// Two is one more alias of TwoDimen, value 2, so it shares that value's name lookup
            /// with Table2D, TABLE2D, Table_2D and DynamicParametric2D.
            /// </summary>
            Two = TwoDimen,
        }

        /// <summary>
        /// 页面类型
        /// </summary>
        public enum PageType
        {
            /// <summary>
            /// BasicPageType, OneDimenPageType and TwoDimenPageType have the same numbers as
            /// BlockType.Basic, OneDimen and TwoDimen, so an int cast carries those three across.
            /// Values 3 to 5 have no PageType member; casting them gives an undefined value, not an
            /// exception.
            /// </summary>
            BasicPageType    = 0,
            OneDimenPageType = 1,
            TwoDimenPageType = 2,
            MMIMenuPageType  = 6,
        }

        /// <summary>
        /// Nortmal is 0 and so the default of the type, which means a BitFlag field that is never
        /// set reads as Nortmal. Start is 1 and End is 2.
        /// </summary>
        public enum BitFlag
        {
            [Display("普通位")]
            Nortmal = 0,
            [Display("开始位")]
            Start,
            [Display("结束位")]
            End,
        }

        /// <summary>
        /// UiSwith is 0 and ExportAPWithName is 1. Neither member carries a Display attribute.
        /// </summary>
        public enum ConfigurationType
        {
            /// <summary>
            /// 界面的相关设置
            /// </summary>
            UiSwith,
            /// <summary>
            /// 导出配置表格是否带名字
            /// </summary>
            ExportAPWithName,
        }
        /// <summary>
        /// Implicit numbering runs Bit 0, Char 1, Short 2, Int 3, Float 4, Byte 5, Ushort 6, Uint
        /// 7, AsciiString 8, UnicodeString 9, Union 10, BCD 11, Utf8 12, then String 13.
        /// DataUnitTypeBasic below reuses the names but has no Bit, so its Char is 0 and a cast
        /// between the two shifts every member. For example, DataUnitTypeBasic.Char cast to this
        /// enum is Bit.
        /// </summary>
        public enum DataUnitType
        {
            /// <summary>
            /// Bit类型
            /// </summary>
            [Display("Bit")]
            Bit,

            /// <summary>
            /// Char类型
            /// </summary>
            [Display("Char")]
            Char,

            /// <summary>
            /// Short类型
            /// </summary>
            [Display("Short")]
            Short,

            /// <summary>
            /// Int类型
            /// </summary>
            [Display("Int")]
            Int,

            /// <summary>
            /// Float类型
            /// </summary>
            [Display("Float")]
            Float,

            /// <summary>
            /// Byte类型
            /// </summary>
            [Display("Byte")]
            Byte,

            /// <summary>
            /// Ushort类型
            /// </summary>
            [Display("Ushort")]
            Ushort,

            /// <summary>
            /// Uint类型
            /// </summary>
            [Display("Uint")]
            Uint,

            /// <summary>
            /// AsciiString类型
            /// </summary>
            [Display("AsciiString")]
            AsciiString,

            /// <summary>
            /// UnicodeString类型
            /// </summary>
            [Display("UnicodeString")]
            UnicodeString,

            /// <summary>
            /// Union类型
            /// </summary>
            [Display("Union")]
            Union,

            /// <summary>
            /// BCD类型
            /// </summary>
            [Display("BCD")]
            BCD,

            /// <summary>
            /// Utf8类型
            /// </summary>
            [Display("Utf8")]
            Utf8,

            /// <summary>
            /// Kinds that 013's data model tests for (CommonObject, ParamBase) and the model database
            /// does not store. Without a Display name they stay out of EnumDatas' lists.
            /// </summary>
            String,
            /// <summary>
            /// HexToInt takes 14 and CUSTOMLIST 15, so the explicit COUNT = 16 continues the
            /// sequence with no gap, and HZ after it becomes 17.
            /// </summary>
            HexToInt,
            CUSTOMLIST,
            // members the 056 rules use
            COUNT = 16, HZ,
            /// <summary>
            /// HEX jumps to 30, leaving 18 to 29 unused. COUNT above is an ordinary member with
            /// value 16, not the number of members, and further members follow it.
            /// </summary>
            HEX = 30, // and 060's
        }

        /// <summary>
        /// 版本类型：内外版
        /// </summary>
        public enum DifVersionType
        {
            /// <summary>
            /// Normal is 0 and therefore the default; Development is 1 and Customer is 2.
            /// </summary>
            [Display("内外部")]
            Normal,
            [Display("内部")]
            Development,
            [Display("外部")]
            Customer,
        }

        /// <summary>
        /// 修改类型枚举类型
        /// </summary>
        //3种类型的组合：增删改
        public enum MultiChangeType
        {
            /// <summary>
            /// Add, Delete and Modify are 1, 2 and 4, so any mix fits in one number: Add | Modify =
            /// 5, and all three together = 7. No member has the value 0, so a value with nothing
            /// set prints as 0.
            /// </summary>
            Add    = 1,
            Delete = 2,
            Modify = 4,
        }

        /// <summary>
        /// Every member has an explicit, non-sequential value, unlike DataUnitType and
        /// DataUnitTypeBasic. A position or a cast from those enums will not land on the matching
        /// type. For example, (ParamDataType)1 is Bit, while DataUnitType value 1 is Char, so any
        /// conversion must go member by member.
        /// </summary>
        public enum ParamDataType
        {
            /// <summary>
            /// Char类型
            /// </summary>
            Char = 0x100008,

            /// <summary>
            /// Short类型
            /// </summary>
            Short = 0x100010,

            /// <summary>
            /// Int类型
            /// </summary>
            Int = 0x100020,

            /// <summary>
            /// Float类型
            /// </summary>
            Float = 0x110020,

            /// <summary>
            /// Bit类型
            /// </summary>
            Bit = 0x1,

            /// <summary>
            /// Byte类型
            /// </summary>
            Byte = 0x8,

            /// <summary>
            /// Ushort类型
            /// </summary>
            Ushort = 0x10,

            /// <summary>
            /// Uint类型
            /// </summary>
            Uint = 0x20,

            /// <summary>
            /// AsciiString类型
            /// </summary>
            AsciiString = 0x10008,

            /// <summary>
            /// UnicodeString类型
            /// </summary>
            UnicodeString = 0x10010,

            /// <summary>
            /// Utf8类型
            /// </summary>
            Utf8 = 0x20010,

            /// <summary>
            /// Union类型
            /// </summary>
            Union = 0x10000,
        }

        //Union基本类型
        public enum DataUnitTypeBasic
        {
            /// <summary>
            /// Char
            /// </summary>
            [Display("Char")]
            Char,

            /// <summary>
            /// Short
            /// </summary>
            [Display("Short")]
            Short,

            /// <summary>
            /// int
            /// </summary>
            [Display("Int")]
            Int,

            /// <summary>
            /// Float
            /// </summary>
            [Display("Float")]
            Float,

            /// <summary>
            /// Byte类型
            /// </summary>
            [Display("Byte")]
            Byte,

            /// <summary>
            /// Ushort类型
            /// </summary>
            [Display("Ushort")]
            Ushort,

            /// <summary>
            /// Uint类型
            /// </summary>
            [Display("Uint")]
            Uint,

            /// <summary>
            /// AsciiString类型
            /// </summary>
            [Display("AsciiString")]
            AsciiString,

            /// <summary>
            /// UnicodeString类型
            /// </summary>
            [Display("UnicodeString")]
            UnicodeString,

            /// <summary>
            /// Utf8类型
            /// </summary>
            [Display("Utf8")]
            Utf8,
        }

        /// <summary>
        /// 导出文件的类型
        /// </summary>
        public enum ExportFileType
        {
            /// <summary>
            /// 窄带导出文件
            /// </summary>
            [Display("RCDB/NB")]
            RCDB,

            /// <summary>
            /// 宽带导出文件
            /// </summary>
            [Display("XML/AP")]
            XML,
        }

        /// <summary>
        /// NB is 0 and AP is 1, the same positions as ExportFileType's RCDB and XML, so the two
        /// enums line up by value.
        /// </summary>
        public enum FileType
        {
            /// <summary>
            /// 导出RCDB类型
            /// </summary>
            [Display("窄带/NB")]
            NB,
            /// <summary>
            /// 导出XML类型
            /// </summary>
            [Display("宽带/AP")]
            AP,
        }

        /// <summary>
        /// 语言类型：中文或英文
        /// </summary>
        public enum LanguageType
        {
            /// <summary>
            /// Chinese is 0 and the default for an unset field; English is 1.
            /// </summary>
            [Display("中文")]
            Chinese,
            [Display("英文")]
            English,
        }

        /// <summary>
        /// ModelNumber编号
        /// </summary>
        public enum ModelNumber
        {
            /// <summary>
            /// Each member's value equals the number in its name, from ModelNumber0 = 0 to
            /// ModelNumber31 = 31, so (ModelNumber)n picks the member for n. For n outside 0 to 31
            /// the cast still succeeds but names no member.
            /// </summary>
            [Display("MN0")]
            ModelNumber0,
            [Display("MN1")]
            ModelNumber1,
            [Display("MN2")]
            ModelNumber2,
            [Display("MN3")]
            ModelNumber3,
            [Display("MN4")]
            ModelNumber4,
            [Display("MN5")]
            ModelNumber5,
            [Display("MN6")]
            ModelNumber6,
            [Display("MN7")]
            ModelNumber7,
            [Display("MN8")]
            ModelNumber8,
            [Display("MN9")]
            ModelNumber9,
            [Display("MN10")]
            ModelNumber10,
            [Display("MN11")]
            ModelNumber11,
            [Display("MN12")]
            ModelNumber12,
            [Display("MN13")]
            ModelNumber13,
            [Display("MN14")]
            ModelNumber14,
            [Display("MN15")]
            ModelNumber15,
            [Display("MN16")]
            ModelNumber16,
            [Display("MN17")]
            ModelNumber17,
            [Display("MN18")]
            ModelNumber18,
            [Display("MN19")]
            ModelNumber19,
            [Display("MN20")]
            ModelNumber20,
            [Display("MN21")]
            ModelNumber21,
            [Display("MN22")]
            ModelNumber22,
            [Display("MN23")]
            ModelNumber23,
            [Display("MN24")]
            ModelNumber24,
            [Display("MN25")]
            ModelNumber25,
            [Display("MN26")]
            ModelNumber26,
            [Display("MN27")]
            ModelNumber27,
            [Display("MN28")]
            ModelNumber28,
            [Display("MN29")]
            ModelNumber29,
            [Display("MN30")]
            ModelNumber30,
            [Display("MN31")]
            ModelNumber31
        }

        /// <summary>
        /// ModelNumber可视性处理类型
        /// </summary>
        //可视性处理现有两种类型：包含类型 排除类型 分别枚举出来
        public enum LinkModelNumberIncludeType
        {
            /// <summary>
            /// 可见于所有(或者不可见)
            /// </summary>
            [Display("通用")]
            General,
            /// <summary>
            /// 包含将其列入
            /// </summary>
            [Display("包含")]
            Include,
            /// <summary>
            /// 排除将其列出
            /// </summary>
            [Display("排除")]
            Except
        }

        /// <summary>
        /// 参数类型
        /// </summary>
        public enum ParamType
        {
            /// <summary>
            /// 默认类型
            /// </summary>
            [Display("自定义")]
            Custom,
            /// <summary>
            /// 开关类型
            /// </summary>
            [Display("开关类型")]
            Switch,
            /// <summary>
            /// 菜单可视性类型
            /// </summary>
            [Display("菜单可视性类型")]
            MenuVisible,
            /// <summary>
            /// 权限类型
            /// </summary>
            [Display("权限类型")]
            Authority,
            /// <summary>
            /// 辅助参数类型
            /// </summary>
            [Display("辅助参数类型")]
            Assist,
        }

        /// <summary>
        /// 模块内参数可视性类型
        /// </summary>
        public enum ParamVisible
        {
            /// <summary>
            /// 内外部版本都可见
            /// </summary>
            [Display("内外部版本都可见")]
            IsVisible,
            /// <summary>
            /// 内外部版本都不可见
            /// </summary>
            [Display("内外部版本都不可见")]
            UnVisible,
            /// <summary>
            /// 仅内部版本可见
            /// </summary>
            [Display("仅内部版本可见")]
            DevelopmentVisible,

            //RVM新修改的可视性类型
            /// <summary>
            /// (RVM)可见存储
            /// </summary>
            [Display("(RVM)可见存储")]
            RVM_Visible_Store,
            /// <summary>
            /// (RVM)可见不存储
            /// </summary>
            [Display("(RVM)可见不存储")]
            RVM_Visible_UnStore,
            /// <summary>
            /// (RVM)不可见存储
            /// </summary>
            [Display("(RVM)不可见存储")]
            RVM_UnVisible_Store,
            /// <summary>
            /// (RVM)不可见不存储 
            /// </summary>
            [Display("(RVM)不可见不存储")]
            RVM_UnVisible_UnStore,
        }

        /// <summary>
        /// Every value is explicit, Common 0 through PT3X 5, so reordering or inserting a member
        /// cannot shift the existing numbers.
        /// </summary>
        public enum ProductType
        {
            [Display("Common")]
            Common = 0,
            [Display("DMR")]
            Dmr = 1,
            [Display("Tetra")]
            Tetra = 2,
            [Display("RVM")]
            RVM = 3,
            [Display("PDC")]
            PDC = 4,

            [Display("PT3X")]
            PT3X = 5,
        }
        /// <summary>
        /// Here the values are implicit after G2Terminal = 0, giving RVM 1, PDC 2 and PT3X 3. Those
        /// differ from ProductType's numbers for the same names: casting ProductType.RVM (3) to
        /// this enum gives PT3X, so convert by name or with an explicit map.
        /// </summary>
        public enum ModelNumberRuleType
        {
            [Display("G2Terminal")]
            G2Terminal = 0,
            [Display("RVM")]
            RVM,
            [Display("PDC")]
            PDC,

            [Display("PT3X")]
            PT3X,
        }

        /// <summary>
        /// G2Terminal 0 and RVM 1 match the first two values of ModelNumberRuleType. A cast between
        /// the two types agrees only for those members; PDC (2) cast to this enum names no member.
        /// </summary>
        public enum ModelNumberUIRuleType
        {
            [Display("G2Terminal")]
            G2Terminal = 0,
            [Display("RVM")]
            RVM,
        }

        /// <summary>
        /// Yes is 0, so default(RepairType) and any field never assigned read as Yes. No is 1 and
        /// Other is 2.
        /// </summary>
        public enum RepairType
        {
            /// <summary>
            /// 已修复
            /// </summary>
            [Display("已修复")]
            Yes,
            /// <summary>
            /// 未修复
            /// </summary>
            [Display("未修复")]
            No,
            /// <summary>
            /// 其它
            /// </summary>
            [Display("其它")]
            Other,
        }

        /// <summary>
        /// ModelNumber的相关内容发生修改
        /// </summary>
        public enum SubModelNumberBussinessType
        {
            /// <summary>
            /// This uses the same power-of-two scheme as the other change enums, over bits 0 to 12,
            /// with ModifyModelNumberCondition as 4096. A stored value should be tested bit by bit,
            /// not compared whole.
            /// </summary>
            NoneChange                = 0,
            AddMnLinkChange           = 1 << 0,
            DeleteMnLinkChange        = 1 << 1,
            AddDefaultItemChange      = 1 << 2,
            DeleteDefaultItemChange   = 1 << 3,
            ModifyDefaultValueChange  = 1 << 4,
            AddVisibleItemChange      = 1 << 5,
            DeleteVisibleItemChange   = 1 << 6,
            ModifyVisibleValueChange  = 1 << 7,
            AddRangeItemChange        = 1 << 8,
            DeleteRangeItemChange     = 1 << 9,
            /// <summary>
            /// Chinese and English range edits have separate bits, 1024 and 2048, so an edit to
            /// both shows as 3072.
            /// </summary>
            ModifyRangeCnValueChange  = 1 << 10,
            ModifyRangeEnValueChange  = 1 << 11,
            /// <summary>
            /// CONDITION改变
            /// </summary>
            ModifyModelNumberCondition= 1 << 12,
        }

        /// <summary>
        /// Both values are explicit. NormalVersion (0) is the default, so only a value deliberately
        /// set to 1 reads as IsCunrrentVersion.
        /// </summary>
        public enum VersionState
        {
            /// <summary>
            /// 普通版本
            /// </summary>
            NormalVersion = 0,
            /// <summary>
            /// 是当前的版本
            /// </summary>
            IsCunrrentVersion = 1,
        }
    }

    /// <summary>
    /// Declared static and outside EnumsDefine, so callers reach it as EnumMessageHelper directly
    /// rather than through the enums' containing class.
    /// </summary>
    public static class EnumMessageHelper
    {
        /// <summary>
        /// 根据CheckRangeAndDefaultResultType的枚举值返回对应的错误信息
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public static string GetRangeAndDefaultResultTypeErrorString(CheckRangeAndDefaultResultType type)
        {
            // errorString stays string.Empty and is returned only when no branch below matches.
            string errorString = string.Empty;
            // Each branch compares against one CheckRangeAndDefaultResultType member and returns
            // its message at once; five members have text. Any other value, including an int cast
            // to the enum, falls through to the empty string, so a caller that shows the result
            // gets no text rather than an error.
            if (type == CheckRangeAndDefaultResultType.MultiDefault)
                return "存在多结果值！";
            else if (type == CheckRangeAndDefaultResultType.RangeOverlap)
                return "范围有重叠！";
            else if (type == CheckRangeAndDefaultResultType.DefaultOverRange)
                return "结果值不在结果范围内！";
            else if (type == CheckRangeAndDefaultResultType.RangeWithNotDefault)
                return "被关联参数有范围时必须同时包含值变化";
            else if (type == CheckRangeAndDefaultResultType.UnKnowError)
                return "未知错误！";
            else
                return errorString;
        }
    }
}
