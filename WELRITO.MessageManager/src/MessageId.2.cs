namespace WELRITO.MessageManager
{
  /// <summary>
  /// Values share the 0x1000xx block and must stay distinct, since receivers tell signals apart
  /// only by them. UpdateParamDocument is a string, so it is compared as text, not against the
  /// integer identifiers.
  /// </summary>
  public static class MessageId
  {
    /// <summary>
    /// Value: WaitingMessage
    /// </summary>
    public const int WaitingMessageId = 0x100001;

    /// <summary>
    /// Value: 參數文件的繪製區域
    /// </summary>
    public const string UpdateParamDocument = "0x100002";


    /// <summary>
    /// Value: 刷新 Main View
    /// </summary>
    public const int RefreshMainView = 0x100003;

    /// <summary>
    /// Value: 回復 Handler
    /// </summary>
    public const int RestoreLinkEventHandler = 0x100004;

    /// <summary>
    /// Value: 匯入OTAR檔案
    /// </summary>
    public const int ImportOTAR = 0x100013;

    /// <summary>
    /// Value: 關閉視窗
    /// </summary>
    public const int CloseWindow = 0x100014;

    /// <summary>
    /// Value: 匯入OTAR檔案時，重新整理檔案
    /// </summary>
    public const int ImportOTARRefresh = 0x100015;

    /// <summary>
    /// Value: 匯入OTAR檔案時，設定檔案資料
    /// </summary>
    public const int ImportOTARSetData = 0x100016;

    /// <summary>
    /// Value: 設定表格參數的高度
    /// </summary>
    public const int SetTableParamHeight = 0x100017;
  }
}
