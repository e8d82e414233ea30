/*
 * Defines the integer tokens that pair MVVM Light Messenger senders with receivers in this module,
 * plus two step enums. A receiver gets a message only when both the token and the payload type
 * match: the editor view, for example, takes TemplateSave with a TemplateModel and
 * ClosedTemplateInfoWindow with a bool. The values are grouped by their high byte: 0x01xx covers
 * template info, creation and parameter edits; 0x02xx frequency reading, template, device and link
 * messages; 0x03xx tasks; 0x04xx template editing; 0x05xx closing small dialogs.
 */
namespace WELRITO.ParamTemplateBiz
{
    public static class TemplateMessageId
    {
        #region TemplateInfo 通讯码
        public const int ShowTemplateInfoWindow = 0x0101;
        public const int UpdateTemplateInfo = 0x0102;
        public const int ClosedTemplateInfoWindow = 0x0103;
        #endregion

        #region CreateTemplate 通讯码
        public const int ShowCreateTemplateWindow = 0x0104;
        public const int ClosedCreateTemplateWindow = 0x0105;
        public const int CreateTemplateNext = 0x0106;
        public const int CreateTemplatePrevious = 0x0107;
        public const int CreateTemplateDispose = 0x0108;
        #endregion

        #region 升级模板，显示LoadingWindow 通讯码
        public const int UpgradeTemplateShowLoading = 0x0109;
        #endregion

        #region params 通讯码
        /// <summary>
        /// The numbers are hexadecimal and not contiguous: the group jumps from 0x0109 to 0x0113,
        /// and 0x0209 and 0x0210 are 521 and 528. The messenger only needs each token to be unique
        /// for a given payload type.
        /// </summary>
        public const int ResetParams = 0x0113;
        public const int SaveParams = 0x0114;
        #endregion

        #region paramsStore 通讯码
        public const int EditParamsStoreName = 0x0115;
        public const int OpenParamsStoreEdit = 0x0116;
        public const int CloseParamsStoreName = 0x0119;
        #endregion

        #region 编辑TableParams完成后通讯
        public const int EditTableParamCompleted = 0x0120;
        #endregion

        #region 读频点窗口操作码
        public const int ClosedReadFreQuencyWindow = 0x0201;
        public const int ReadFreQuencyNext = 0x0202;
        public const int ReadFreQuencyPrevious = 0x0203;
        #endregion

        #region Template消息
        public const int EditTemplate = 0x0208;
        public const int NewTemplate = 0x0209;
        public const int InitTemplateData = 0x0210;
        public const int SelectedTemplateData = 0x0211;
        #endregion

        #region Template状态改变
        public const int StateChanged = 0x0212;
        #endregion

        #region 发送读设备信息命令
        public const int SendReadDeviceInfo = 0x0213;
        #endregion

        #region 发停传输命令
        public const int CMessage = 0x0214;
        public const int InitTableParamRowsBatchAddingCountSettingViewModel = 0x0215;
        public const int CancelTableParamRowsBatchAddingCountSettingViewModel = 0x0216;
        public const int SaveTableParamRowsBatchAddingCountSettingViewModel = 0x0217;
        #endregion

        #region 联动关系更新
        public const int LinkRelationOccured = 0x0218;
        #endregion

        #region 通用消息
        public const int SendMessage = 0x0219;
        #endregion

        #region 设置机型
        public const int ReadFrequencyShowLoadingWindow = 0x0220;
        public const int ModelMumberSetting = 0x0221;
        #endregion 

        #region task消息
        public const int ShowTaskInfoWindow = 0x0301;
        public const int ShowTaskInfoWindowMessage = 0x0302;
        public const int ClosedTaskInfoWindow = 0x0303;
        public const int TaskStateChanged = 0x0312;
        public const int TaskCompleted = 0x0313;
        #endregion 

        #region 模板编辑消息

        /// <summary>
        /// 创建模板窗口关闭
        /// </summary>
        public const int CloseCreateTemplate = 0x0401;
        /// <summary>
        /// 单个模板树初始化
        /// </summary>
        public const int InitTemplateTree = 0x0402;
        /// <summary>
        /// 模板列表操作
        /// </summary>
        public const int TemplateStep = 0x0403;
        /// <summary>
        /// 刷新模板列表
        /// </summary>
        public const int RefreshTemplate = 0x0404;

        /// <summary>
        /// Received by the editor view with a TemplateModel payload, which it converts and loads
        /// into the editor.
        /// </summary>
        public const int LoadTemplateData = 0x0405;
        public const int TemplateEditor = 0x0406;

        /// <summary>
        /// Received by the editor view with a TemplateModel; when the model is not null, its name
        /// is checked for duplicates and then copied, together with its description, into the
        /// template before writing.
        /// </summary>
        public const int TemplateSave = 0x0407;
        public const int TemplateAdd = 0x0408;

        public const int CloseEditModelNumber = 0x0501;

        public const int CloseConvertTemplate = 0x0502;

        /// <summary>
        /// Received by the password control as a Tuple&lt;bool, string&gt;: the flag goes to
        /// HasInputPwd and the string goes to Password.
        /// </summary>
        public const int CloseInputPwd = 0x0503;

        #endregion
    }

    /// <summary>
    /// Start is 0 and each later member counts up by one, so One, Two, Three and End are 1 to 4.
    /// </summary>
    public enum CreateTemplateStep
    {
        Start = 0,
        One,
        Two,
        Three,
        End,
    }

    /// <summary>
    /// Start is 0, One is 1 and End is 2.
    /// </summary>
    public enum ReadFrequencyStep
    {
        Start = 0,
        One,
        End,
    }
}
