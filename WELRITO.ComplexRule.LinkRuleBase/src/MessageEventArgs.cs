using System;
using System.Collections.Generic;

namespace WELRITO.ComplexRule
{
    /// <summary>
    /// How the editor shows a rule's message (045 ParamEditorViewModel.OnMessageHandler): Info as a
    /// short self-closing note or a message box, Confirm as OK/Cancel (the answer comes back in
    /// IsCancel), Alert as a self-closing note.
    /// </summary>
    public enum MessageTypeEnum
    {
        Info,
        Confirm,
        Alert,
        // members the 056 rules use
        Caution = Alert, Error = Alert, ErrorInfo = Alert, ErrorMessage = Alert, Exclamatory = Alert, Fail = Alert,
        INFORMATION = Info, Information = Info, Message = Info, Notice = Info, Prompt = Info, QuestDialog = Confirm,
        Queste = Confirm, Question = Confirm, ValueWarnEvent = Alert, WARNING = Alert, Waine = Alert, Warn = Alert,
        Warning = Alert, WarningMessage = Alert, Warring = Alert, Warting = Alert, YesNo = Confirm,
        NoType = 3,
    }

    /// <summary>
    /// A rule's message to the user, raised through ComplexLinkService.MessageHandler. The handler
    /// runs synchronously, so a Confirm's IsCancel is set when the raise returns.
    /// </summary>
    public class MessageEventArgs : EventArgs
    {
        public MessageEventArgs(string message, MessageTypeEnum type = MessageTypeEnum.Info)
        {
            Message = message;
            MessageType = type;
        }

        public string Message { get; private set; }

        public MessageTypeEnum MessageType { get; set; }

        public bool IsCancel { get; set; }
    }

    /// <summary>
    /// Which pages and categories of the editor tree a licence or feature rule shows (value 1) or
    /// hides (any other value), by name, raised through ComplexLinkService.AuthorizationRelationHandler.
    /// </summary>
    public class AuthorizationRelationEventArgs : EventArgs
    {
        public Dictionary<string, int> UiPageVisibilityRelation { get; set; }

        public Dictionary<string, int> UiCatagoryVisibilityRelation { get; set; }

        public bool IsInit { get; set; }
    }
}
