namespace Ralmevik.Host.Contact
{
     /// <summary>
     /// Codes after 1 count up by one: ERROR_DEVICE_NOT_OPENED is 2 and ERROR_INVALID_RSP is 7.
     /// </summary>
     public enum HOST_RESULT
    {
        OK = 0,
        ERROR_INVALID_VALUE = 1, // 参数错误
        ERROR_DEVICE_NOT_OPENED, // 打开串口失败
        ERROR_FAILED_TO_SEND, // 发送失败
        ERROR_FAILED_TO_RECEIVE, // 接收失败
        ERROR_READ_TIMEOUT, // 接收超时
        ERROR_WRITE_TIMEOUT, // 发送超时
        ERROR_INVALID_RSP // 接收的回复的问题
    };
}
