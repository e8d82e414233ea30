namespace WELRITO.ParamTemplateBiz
{
    // The Messenger tokens under the names each file reads: every sender's token is its receiver's
    // token, all on the ids of TemplateMessageId.

    /// <summary>TemplatePageView: the windows it opens and the messages it hands them.</summary>
    public static class MessengerToken
    {
        public const int ShowTemplateInfoWindow = TemplateMessageId.ShowTemplateInfoWindow;
        public const int ShowTaskInfoWindow = TemplateMessageId.ShowTaskInfoWindow;
        public const int ShowCreateTemplateWindow = TemplateMessageId.ShowCreateTemplateWindow;
        public const int SendTemplateInfo = (int)MessengerDefine.TemplateEdite;
        public const int SendTaskInfo = TemplateMessageId.ShowTaskInfoWindowMessage;
        public const int LoadCurrentTicketStatus = TemplateMessageId.TemplateViewShowLoading;
    }

    /// <summary>TemplateViewModel: what it sends to the page and what it hears back.</summary>
    public static class ModelMessengerTokens
    {
        public const int ModelMessengerToken = MessengerToken.ShowTemplateInfoWindow;
        public const int WriteModelMessengerToken = MessengerToken.ShowTaskInfoWindow;
        public const int PageSwitchToken = MessengerToken.ShowCreateTemplateWindow;
        public const int NewModelToken = TemplateMessageId.NewTemplate;
        public const int DataGridInvalidToken = TemplateMessageId.RefreshTemplate;
        public const int ShowMessageToken = TemplateMessageId.SendMessage;
    }

    /// <summary>TemplateEditorViewModel to TemplateEditorView, and the convert window's close.</summary>
    public enum MessengerDefine
    {
        TemplateEdite = TemplateMessageId.TemplateEditor,
        TemplateEditceBack = TemplateMessageId.LoadTemplateData,
        TemplateOk = TemplateMessageId.TemplateSave,
        TemplateClose = TemplateMessageId.CloseCreateTemplate,
        TemplateProdram = TemplateMessageId.Program,
        ConvertTemplate = TemplateMessageId.CloseConvertTemplate,
    }

    /// <summary>TemplateEditorView and the password window.</summary>
    public static class MessageTokens
    {
        public const int CloseNodelTemplate = (int)MessengerDefine.TemplateClose;
        public const int LoadTemplateData = (int)MessengerDefine.TemplateEditceBack;
        public const int SaveTemplateData = (int)MessengerDefine.TemplateOk;
        public const int ProgramTemplate = (int)MessengerDefine.TemplateProdram;
        public const int InitIAPTaskInfoView = MessengerToken.SendTaskInfo;
        public const int ReloadTemplateHeaderFile = ModelMessengerTokens.DataGridInvalidToken;
        public const int SendPassword = (int)EventMessageId.PasswordRecordResult;
    }

    public enum EventMessageId
    {
        PasswordRecordResult = TemplateMessageId.CloseInputPwd,
    }

    /// <summary>The model-number window: SettingMNViewModel's save or cancel closes SettingMNView.</summary>
    public enum TemplatePageViewMessage
    {
        CloseSettingMNView = TemplateMessageId.CloseEditModelNumber,
    }

    public static class MessageToken
    {
        public const int ModelLibSaveOrCancel = (int)TemplatePageViewMessage.CloseSettingMNView;
    }

    /// <summary>TaskInfoView's busy indicator: TaskInfoViewModel sends on TaskInfoViewShowLoading.</summary>
    public static class ParamMessengerToken
    {
        public static class MessengerTip
        {
            public const int TaskInfoLoadingTip = TemplateMessageId.TaskInfoViewShowLoading;
        }
    }
}
