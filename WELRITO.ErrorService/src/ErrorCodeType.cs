namespace WELRITO.ErrorService
{
    /// <summary>
    /// 基本类型编号
    /// </summary>
    public enum BaseErrorType
    {
        /// <summary>
        /// 环境异常
        /// </summary>
        SystemEnvironmentError = 0x00000000,

        /// <summary>
        /// I/O操作异常
        /// </summary>
        IoOperateError = 0x00010000,

        /// <summary>
        /// 网络访问异常
        /// </summary>
        NetworkAccessError = 0x00020000,

        /// <summary>
        /// XML序列化异常
        /// </summary>
        XmlSerializerError = (0x00014 << 16) + SystemEnvironmentError,

        /// <summary>
        /// 应用程序异常起始值
        /// </summary>
        ApplicationErrorBegin = 0x00110000,

        /// <summary>
        /// 通用异常
        /// </summary>
        CommonError = (0x00010 << 16) + SystemEnvironmentError,

        /// <summary>
        /// 创建链接异常
        /// </summary>
        NormalRelationError = (0x00000 << 16) + ApplicationErrorBegin,

        /// <summary>
        /// 源链接出现异常
        /// </summary>
        SourceRelationError = (0x00001 << 16) + ApplicationErrorBegin,

        /// <summary>
        /// 引进/引出操作出现异常
        /// </summary>
        ImportOutportError = (0x00002 << 16) + ApplicationErrorBegin,

        /// <summary>
        /// XML解析异常
        /// </summary>
        XmlParseError = (0x00003 << 16) + ApplicationErrorBegin,

        /// <summary>
        /// 应用程序异常终止值
        /// </summary>
        ApplicationErrorEnd = (0x00002 << 16) + ApplicationErrorBegin,

        /// <summary>
        /// 未知类别错误
        /// </summary>
        UnknowError = 0x7FFFFFFF,
    }

    /// <summary>
    /// 通用异常代码类型
    /// </summary>
    public enum CommonErrorType
    {
        /// <summary>
        /// XML序列化失败
        /// </summary>
        XmlSerializeFail = (int)BaseErrorType.CommonError,

        /// <summary>
        /// XML反序列化失败
        /// </summary>
        XmlDeserializeFail = (int)BaseErrorType.CommonError + 1,

        /// <summary>
        /// 翻译错误
        /// </summary>
        TranslateError = (int)BaseErrorType.CommonError + 2,
    }

    /// <summary>
    /// 引进/引出操作出现异常类型
    /// </summary>
    public enum ImportOutportErrorType
    {
        /// <summary>
        /// Excel版本不支持
        /// </summary>
        ExcelVersionNotSurport = (int)BaseErrorType.ImportOutportError,

        /// <summary>
        /// 解析文件失败
        /// </summary>
        AnalysisFileFail = (int)BaseErrorType.ImportOutportError + 1,

        /// <summary>
        /// 终端属性缺失
        /// </summary>
        TerminalInformationLoss = (int)BaseErrorType.ImportOutportError + 2,

        /// <summary>
        /// 引入数据依赖关系未引入
        /// </summary>
        DependencyDataNotImport = (int)BaseErrorType.ImportOutportError + 3,

        /// <summary>
        /// 文件读取失败
        /// </summary>
        FileDataReadFail = (int)BaseErrorType.ImportOutportError + 512,

        /// <summary>
        /// 导出数据版本不支持
        /// </summary>
        DataVersionNotSupport = (int)BaseErrorType.ImportOutportError + 513,

        /// <summary>
        /// 数据转换失败
        /// </summary>
        DataConvertFail = (int)BaseErrorType.ImportOutportError + 514,

        /// <summary>
        /// 数据升级失败
        /// </summary>
        DataUpgradeFail = (int)BaseErrorType.ImportOutportError + 515,

        /// <summary>
        /// 数据语言不匹配
        /// </summary>
        DataLanguageMismatch = (int)BaseErrorType.ImportOutportError + 516,

        /// <summary>
        /// 数据类型错误
        /// </summary>
        DataTypeWrong = (int)BaseErrorType.ImportOutportError + 517,

        /// <summary>
        /// 未找到部门数据
        /// </summary>
        NoFindDepartmentData = (int)BaseErrorType.ImportOutportError + 518,

        /// <summary>
        /// 用户中断操作
        /// </summary>
        UserInterruptOperation = (int)BaseErrorType.ImportOutportError + 65535,
    }

    /// <summary>
    /// XML解析异常类型
    /// </summary>
    public enum XmlParseErrorType
    {
        /// <summary>
        /// 加载XML路径文件失败
        /// </summary>
        LoadXmlFail = (int)BaseErrorType.XmlParseError,

        /// <summary>
        /// XML解析失败
        /// </summary>
        XmlParseFail = (int)BaseErrorType.XmlParseError + 1,

        /// <summary>
        /// 创建对象实例失败
        /// </summary>
        CreateInstanceFail= (int)BaseErrorType.XmlParseError + 2,

        /// <summary>
        /// 属性是忽略属性
        /// </summary>
        XmlElementTargetIsIgnoreProperty = (int)BaseErrorType.XmlParseError +3,

        /// <summary>
        /// xml节点的类型反射失败
        /// </summary>
        NotFindType= (int)BaseErrorType.XmlParseError +4,
        
        /// <summary>
        /// 目标类型中未找到属性
        /// </summary>
        NotFindPropertyInTargetType= (int)BaseErrorType.XmlParseError +5,
        
        /// <summary>
        /// 数据转换失败
        /// </summary>
        DataConvertError= (int)BaseErrorType.XmlParseError +6,
        
        /// <summary>
        /// 配置文件类型名称不匹配
        /// </summary>
        ConfigTypeNameError= (int)BaseErrorType.XmlParseError +7,
    }

    /// <summary>
    /// 源链接异常类型
    /// </summary>
    public enum SourceLinkErrorType
    {
        /// <summary>
        /// 链接配置信息错误
        /// </summary>
        LinkConfigError = (int)BaseErrorType.SourceRelationError,

        /// <summary>
        /// 解析数据错误
        /// </summary>
        ParseDataError = (int)BaseErrorType.SourceRelationError + 1,

        /// <summary>
        /// 获取扩展数据异常
        /// </summary>
        GetExtendDataError = (int)BaseErrorType.SourceRelationError + 2,

        /// <summary>
        /// 过滤数据异常
        /// </summary>
        FilterDataError = (int)BaseErrorType.SourceRelationError + 3,

        /// <summary>
        /// 获取源块标识符异常
        /// </summary>
        GetSourceBlockIdError = (int)BaseErrorType.SourceRelationError + 4,

        /// <summary>
        /// 获取表格异常
        /// </summary>
        GetTableError = (int)BaseErrorType.SourceRelationError + 5,

       /// <summary>
        /// 获取行异常
        /// </summary>
       GetRowError = (int)BaseErrorType.SourceRelationError + 6,

        /// <summary>
        /// 获取映射属性错误
        /// </summary>
       GetAllMapParamValuesError = (int)BaseErrorType.SourceRelationError + 7,

       /// <summary>
        /// 链接类型错误
        /// </summary>
       LinkTypeWrong = (int)BaseErrorType.SourceRelationError + 8,

       /// <summary>
        /// 索引超出范围
        /// </summary>
       IndexOutRange = (int)BaseErrorType.SourceRelationError + 521,

        /// <summary>
        /// 获取默认数据异常
        /// </summary>
        GetDefaultDataError = (int)BaseErrorType.SourceRelationError + 16,

       /// <summary>
        /// 源数据代码错误
        /// </summary>
        SourceDataCodeError = (int)BaseErrorType.SourceRelationError + 17,

       /// <summary>
        /// 获取定位属性错误
        /// </summary>
       GetAllOrientateParamValuesError = (int)BaseErrorType.SourceRelationError + 18,

       /// <summary>
        /// 未解析数据
        /// </summary>
        NotParseData = (int)BaseErrorType.SourceRelationError + 19,

       /// <summary>
        /// 未找到虚拟参数配置
        /// </summary>
       NotFindVirtualParamConfig = (int)BaseErrorType.SourceRelationError + 512,

      /// <summary>
       /// 未找到数据
        /// </summary>
       NotFindData = (int)BaseErrorType.SourceRelationError + 513,

       /// <summary>
       /// 未找到链接配置
       /// </summary>
       NotFindLinkConfig = (int)BaseErrorType.SourceRelationError + 514,
    }

    /// <summary>
    /// IO操作异常
    /// </summary>
    public enum IoOperateErrorType
    {
        /// <summary>
        /// 文件不存在
        /// </summary>
        FileNotExit = (int)BaseErrorType.IoOperateError,
         
        /// <summary>
        /// 文件操作失败
        /// </summary>
        FileAccessFail = (int)BaseErrorType.IoOperateError + 1,
        
        /// <summary>
        /// 无访问权限
        /// </summary>
        NoHaveAccess = (int)BaseErrorType.IoOperateError + 2,
        
        /// <summary>
        /// 文件被占用
        /// </summary>
        FileOccupied = (int)BaseErrorType.IoOperateError + 3,
        
        /// <summary>
        /// 文件创建失败
        /// </summary>
        FileCreateFail = (int)BaseErrorType.IoOperateError + 4,
        
    }
}
