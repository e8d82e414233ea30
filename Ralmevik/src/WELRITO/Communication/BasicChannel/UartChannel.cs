/*
 * Wraps a System.IO.Ports.SerialPort as a ChannelBase channel with open, close, blocking read and
 * write, and an optional receive callback. Open opens the port, reads its underlying file handle
 * through reflection and sets 100 ms read and write timeouts; Close unhooks the receive event,
 * closes and disposes the port and releases that handle. Read returns a byte count and Write
 * returns 0 on success; both return negative status codes and log failures instead of throwing.
 * Writes are serialized through a static lock shared by every instance. The port discovery helpers
 * are static and need no open channel.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.IO.Ports;
using Microsoft.Win32.SafeHandles;
using System.Diagnostics;
using System.ComponentModel;
using DotNet.Log4Net.LogBuilder;
using System.Reflection;

namespace WELRITO.Communication.BasicChannel
{
    /// <summary>
    /// 串口数据接收处理handle
    /// </summary>
    public delegate void ReceivedDataHandle();

    /// <summary>
    /// Callers are expected to call Open before Read or Write; both return -3 while the port is
    /// closed.
    /// </summary>
    public class UartChannel : ChannelBase
    {
        /// <summary>
        /// 共享变量的锁
        /// </summary>
        private static readonly Object _lockSerialPort = new Object();
        /// <summary>
        /// Static, so hex dumps built by ConvertToLogInfo are serialized across all instances and
        /// are separate from the write lock.
        /// </summary>
        private static readonly Object _lockData = new Object();

        /// <summary>
        /// 默认波特率
        /// </summary>
        public const int DefaultBaudRate = 115200;
        /// <summary>
        /// Filled only by a successful Open, through reflection on SerialPort's private stream, and
        /// released and set back to null in Close.
        /// </summary>
        private SafeFileHandle _portHandle = null;

        /// <summary>
        /// 注册数据接收函数
        /// </summary>
        private ReceivedDataHandle ProcessReceiveData = null;

        /// <summary>
        /// 串口设备
        /// </summary>
        private System.IO.Ports.SerialPort _serialPort = new System.IO.Ports.SerialPort();
        /// <summary>
        /// Exposes the live port object, so settings changed through it bypass the logging and
        /// error handling in SetParameter and SetBaudRate.
        /// </summary>
        public System.IO.Ports.SerialPort SerialPort
        {
            get { return _serialPort; }
        }

        /// <summary>
        /// 串口发送锁
        /// </summary>
        public static object LockSerialPort
        {
            // Other code can take this lock to keep its own port traffic from interleaving with
            // Write; it is one object for all ports, not one per port.
            get { return _lockSerialPort; }
        }

        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="port">串口号</param>
        /// <param name="baudRate">波特率</param>
        public UartChannel(string port, int baudRate)
        {
            // A blank or whitespace name leaves every setting at SerialPort's own defaults rather
            // than failing, and Open then works on those defaults.
            if (string.IsNullOrWhiteSpace(port))
            {
                return;
            }

            _serialPort.PortName = port;
            _serialPort.BaudRate = baudRate;
            _serialPort.Parity = Parity.None; // 8位无校验1位停止
            _serialPort.DataBits = 8;
            _serialPort.StopBits = StopBits.One;
        }

        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="port">串口号</param>
        /// <param name="baudRate">波特率</param>
        /// <param name="dataBits">数据位</param>
        /// <param name="parity">奇偶校验</param>
        public UartChannel(string port, int baudRate,int dataBits,Parity parity,StopBits stopBits)
        {
            // Same early exit as the two-argument constructor; here framing comes from the caller
            // instead of the fixed 8-N-1.
            if (string.IsNullOrWhiteSpace(port))
            {
                return;
            }

            _serialPort.PortName = port;
            _serialPort.BaudRate = baudRate;
            _serialPort.Parity = parity;
            _serialPort.DataBits = dataBits;
            _serialPort.StopBits = stopBits;
        }

        /// <summary>
        /// 枚举串口设备
        /// </summary>
        public static string[] EnumPort()
        {
            // The list is used to drop duplicate names that the system may report, keeping
            // first-seen order.
            List<string> results = new List<string>();

            try
            {
                string[] sPortNames = SerialPort.GetPortNames();
                foreach (string sPort in sPortNames)
                {
                    if (!results.Contains(sPort))
                    {
                        results.Add(sPort);
                    }
                }
            }
            catch (Win32Exception e)
            {
                Logger.Warn("EnumPort: " + e.Message);
                Logger.Warn("EnumPort: " + e.Source);
                Logger.Warn("EnumPort: " + e.StackTrace);
                // On a Win32 failure the caller gets an empty array, which is indistinguishable
                // from having no ports.
                results.Clear();
            }

            return results.ToArray();
        }

        /// <summary>
        /// 关闭串口设备
        /// </summary>
        /// <returns></returns>
        public override int Close()
        {
            Logger.Debug("UartChannel Close " + _serialPort.PortName + " -s");

            // A channel that was never opened, or was already closed, returns 0 without disposing
            // anything.
            if (!_serialPort.IsOpen)
            {
                return 0;
            }

            int result = 0;

            try
            {
                // A new delegate instance still removes the subscription, because delegate
                // equality compares target and method; if the handle was registered twice, one
                // subscription remains.
                _serialPort.DataReceived -= new SerialDataReceivedEventHandler(DataReceivedHandler);
                _serialPort.Close();
            }
            catch (System.IO.IOException ios)
            {
                Logger.Warn(ios.Message);
                Logger.Warn(ios.Source);
                Logger.Warn(ios.StackTrace);
                // An IOException while closing gives -1, but the finally block still disposes the
                // port and releases the handle.
                result = -1;
            }
            finally
            {
                _serialPort.Dispose();
                if (_portHandle != null)
                {
                    string handleText = _portHandle.DangerousGetHandle().ToString();
                    _portHandle.Close();
                    _portHandle.Dispose();
                    _portHandle = null;
                    Logger.Debug("UartChannel Close " + _serialPort.PortName + " _portHandle " + handleText + " Closed");
                }
            }

            Logger.Debug("UartChannel Close " + _serialPort.PortName + " -e");
            return result;
        }

        /// <summary>
        /// 获取串口名
        /// </summary>
        /// <returns></returns>
        public String GetPortName()
        {
            return _serialPort.PortName;
        }

        /// <summary>
        /// 判断串口是否存在
        /// </summary>
        /// <param name="portName"></param>
        /// <returns></returns>
        public static bool IsPortExist(string portName)
        {
            string[] portList = EnumPort();
            for (int i = 0; i < portList.Length; ++i)
            {
                // Plain string equality is ordinal and case-sensitive, so "COM3" does not match
                // "com3".
                if (portList[i] == portName)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// 指定串口是否存在
        /// </summary>
        /// <returns></returns>
        public bool IsPortExist()
        {
            string[] portList = EnumPort();
            for (int i = 0; i < portList.Length; ++i)
            {
                // Same lookup as the static overload, using this channel's configured name; it
                // reports whether the device is present, not whether it is open.
                if (portList[i] == _serialPort.PortName)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// 判断串口是否已经打开
        /// </summary>
        /// <returns></returns>
        public bool IsPortOpen()
        {
            if (_serialPort != null)
                return _serialPort.IsOpen;
            else
                return false;
        }

        /// <summary>
        /// 获取波特率
        /// </summary>
        /// <returns></returns>
        public int GetBaudrate()
        {
            return _serialPort.BaudRate;
        }

        /// <summary>
        /// 设置串口参数
        /// </summary>
        /// <param name="baudRate"></param>
        public void SetParameter(int baudRate,int dataBits,Parity parity,StopBits stopBits)
        {
            try
            {
                // Properties are set in order and an exception stops the rest, so an invalid
                // dataBits leaves the new baud rate applied with the old parity and stop bits.
                _serialPort.BaudRate = baudRate;
                _serialPort.DataBits = dataBits;
                _serialPort.Parity = parity;
                _serialPort.StopBits = stopBits;
            }
            catch(Exception e)
            {
                Logger.Warn(e.Message);
                Logger.Warn(e.Source);
                Logger.Warn(e.StackTrace);
            }
        }

        /// <summary>
        /// 设置波特率
        /// </summary>
        /// <param name="baudRate"></param>
        public void SetBaudRate(int baudRate)
        {
            try
            {
                _serialPort.BaudRate = baudRate;
            }
            catch (Exception e)
            {
                Logger.Warn(e.Message);
                Logger.Warn(e.Source);
                Logger.Warn(e.StackTrace);
            }
        }

        /// <summary>
        /// 打开串口设备
        /// </summary>
        /// <returns></returns>
        public override int Open()
        {
            Logger.Debug("UartChannel Open-s");
            // Codes: 0 success; -1 for exactly ArgumentException or IOException and -2 for exactly
            // ArgumentOutOfRangeException; -3 for InvalidOperationException or
            // UnauthorizedAccessException, -100 otherwise; -2 also if reading the handle fails.
            int result = -1;

            try
            {
                _serialPort.Open();
            }
            catch (Exception e)
            {
                result = -1;
                Logger.Warn(e.Message);
                Logger.Warn(e.Source);
                Logger.Warn(e.StackTrace);

                Logger.Error("UartChannel Open-e failed " + _serialPort.PortName);
                if (_serialPort.IsOpen)
                {
                    Logger.Error("UartChannel Open-e failed _serialPort IsOpen");
                    _serialPort.Close();
                    _serialPort.Dispose();
                }

                // Types are compared exactly, so subclasses do not match:
                // ArgumentOutOfRangeException gets -2 even though it derives from
                // ArgumentException, and a FileNotFoundException falls through to -100.
                if (typeof(ArgumentException) == e.GetType() || typeof(System.IO.IOException) == e.GetType())
                {
                    result = -1;
                }
                else if (typeof(ArgumentOutOfRangeException) == e.GetType())
                {
                    result = -2;
                }
                else if (typeof(InvalidOperationException) == e.GetType() || typeof(UnauthorizedAccessException) == e.GetType())
                {
                    result = -3;
                }
                else
                {
                    result = -100;
                }
                return result;
            }

            Logger.Info("UartChannel _serialPort.Open success");

            // 获取串口句柄
            try
            {
                SerialPort port = _serialPort;
                Type portType = typeof(SerialPort);
                // Reads the non-public internalSerialStream field, then its _handle field; if
                // either lookup returns null, the dereference throws and is handled by the catch
                // below.
                FieldInfo info = portType.GetField("internalSerialStream", BindingFlags.Instance | BindingFlags.NonPublic);
                object stream = info.GetValue(port);

                FieldInfo info2 = stream.GetType().GetField("_handle", BindingFlags.Instance | BindingFlags.NonPublic);
                _portHandle = (SafeFileHandle)info2.GetValue(stream);
                Logger.Info("Uart Open get handle success " + _portHandle.DangerousGetHandle().ToString());

                // The timeouts are set only on this path, so a Read with no data returns 0 after
                // about 100 ms instead of blocking.
                _serialPort.WriteTimeout = 100;
                _serialPort.ReadTimeout = 100;

                result = 0;
            }
            catch (Exception e)
            {
                Logger.Warn(e.Message);
                Logger.Warn(e.Source);
                Logger.Warn(e.StackTrace);

                // The port is already open at this point, so Close unhooks it, disposes it and
                // releases any handle before -2 is returned.
                Close();
                Logger.Error("UartChannel Open-e get handle failed");
                result = -2;
            }

            Logger.Info("UartChannel Open " + _serialPort.PortName + " success");
            Logger.Debug("UartChannel Open-e");
            return result;
        }

        /// <summary>
        /// 将信息转换为串口调试器格式
        /// </summary>
        /// <param name="isReceive"></param>
        /// <param name="data"></param>
        /// <param name="index"></param>
        /// <param name="length"></param>
        /// <returns></returns>
        private string ConvertToLogInfo(bool isReceive, byte[] data, int index, int length)
        {
            StringBuilder sb = new StringBuilder();
            try
            {
                if (isReceive)
                    sb.Append(" receive ");
                else
                    sb.Append(" send ");

                // Example: sending 20 bytes gives " send 20 bytes", then a line of 16 hex pairs
                // such as "0A FF ", then a line of the last 4.
                sb.AppendFormat("{0:D} bytes", length);

                lock (_lockData)
                {
                    for (int i = 0; i < length; ++i)
                    {
                        // True at i = 0 as well, so the first byte already starts on a new line
                        // below the header.
                        if (i % 16 == 0)
                            sb.Append(Environment.NewLine);
                        sb.AppendFormat("{0:X2} ", data[index + i]);
                    }
                }
                sb.AppendLine();
            }
            catch (Exception e)
            {
                // Failures go to the console rather than the logger, and whatever was built so far
                // is still returned.
                Console.WriteLine(e.Message);
                Console.WriteLine(e.Source);
                Console.WriteLine(e.StackTrace);
            }

            return sb.ToString();
        }

        /// <summary>
        /// 接收数据
        /// </summary>
        /// <param name="buffer">接收数据缓冲区</param>
        /// <param name="count">接收数据最大长度</param>
        /// <returns>成功接收的数据长度</returns>
        public override int Read(byte[] buffer, int count)
        {
            if (null == buffer)
            {
                return -1;
            }

            // count may be smaller than the buffer; data always lands from offset 0.
            if (buffer.Length < count)
            {
                return -2;
            }

            if (!_serialPort.IsOpen)
            {
                return -3;
            }

            int result = 0;
            try
            {
                // Returns as soon as at least one byte is available, so the result can be less
                // than count; callers loop if they need a full frame.
                result = _serialPort.Read(buffer, 0, count);
                CommunicationLog(true, buffer, 0, result, false);
            }
            // 接收超时
            catch (TimeoutException)
            {
                // A timeout is reported as 0 bytes, not as an error, so 0 means nothing arrived
                // within the read timeout.
                result = 0;
            }
            catch (Exception e)
            {
                result = -5;
                Logger.Warn(e.Message);
                Logger.Warn(e.Source);
                Logger.Warn(e.StackTrace);
            }

            return result;
        }

        /// <summary>
        /// 写数据
        /// </summary>
        /// <param name="buffer">发送数据缓冲区</param>
        /// <param name="count">发送数据长度</param>
        /// <returns>成功发送的数据长度</returns>
        public override int Write(byte[] buffer, int count)
        {
            if (null == buffer)
            {
                return -1;
            }

            if (buffer.Length < count)
            {
                return -2;
            }

            if (!_serialPort.IsOpen)
            {
                return -3;
            }

            // Logging happens before sending, so a frame appears in the log even when the write
            // then fails.
            CommunicationLog(false, buffer, 0, count, false);
            int result = 0;

            // 串口总线不会响应  重试只会增加时间  直接返回错误
            try
            {
                lock (_lockSerialPort)
                {
                    _serialPort.Write(buffer, 0, count);
                    // When count is a multiple of 64 (64, 128, and also 0), one extra zero byte is
                    // sent, so the device receives count + 1 bytes.
                    if (count % 64 == 0)
                    {
                        byte[] zero = new byte[1];
                        _serialPort.Write(zero, 0, zero.Length);
                    }
                }
            }
            catch (TimeoutException)
            {
                // Write codes: -1 null buffer, -2 count beyond buffer, -3 port closed, -4 timeout,
                // -5 IOException, -6 anything else.
                result = -4;
                Logger.Error("_serialPort.Write timeout -e");
            }
            catch (System.IO.IOException io)
            {
                Logger.Warn("_serialPort.Write Exception:" + io.Message);
                // Keys of an exception's Data dictionary are listed with their values so that
                // driver-supplied details reach the log.
                if (null != io.Data.Keys)
                {
                    Logger.Warn("data:");
                    foreach (var key in io.Data.Keys)
                    {
                        Logger.Warn(key.ToString() + " " + io.Data[key].ToString());
                    }
                }
                result = -5;
            }
            catch (Exception e) // (UnauthorizedAccessException, InvalidOperationException, ArgumentOutOfRangeException)
            {
                result = -6;
                Logger.Error("_serialPort.Write other error -e:" + e.Message);
            }
            return result;
        }

        /// <summary>
        /// 注册串口数据接收回调函数
        /// </summary>
        /// <param name="DataHandle"></param>
        override public void RegisterReceivedDataHandle(ReceivedDataHandle DataHandle)
        {
            // The callback receives no data, so it must call Read to fetch the bytes that
            // triggered it; a later registration replaces the callback but adds another event
            // subscription.
            ProcessReceiveData = DataHandle;
            // A threshold of 1 raises DataReceived as soon as any byte is buffered.
            _serialPort.ReceivedBytesThreshold = 1;
            _serialPort.DataReceived += new SerialDataReceivedEventHandler(DataReceivedHandler);
        }

        /// <summary>
        /// 串口接收数据处理函数
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DataReceivedHandler(object sender, System.IO.Ports.SerialDataReceivedEventArgs e)
        {
            // 注册了串口接收数据回调函数，才会执行
            if (null != ProcessReceiveData)
            {
                // SerialPort raises this event on a worker thread, and the catch keeps a failing
                // callback from escaping there.
                try
                {
                    ProcessReceiveData();
                }
                catch (Exception ex)
                {
                    Logger.Warn(ex.Message);
                    Logger.Warn(ex.Source);
                    Logger.Warn(ex.StackTrace);
                }
            }
        }

        /// <summary>
        /// 清除接收缓存
        /// </summary>
        public void ClearBuffer()
        {
            // Discards only bytes the driver already buffered; bytes that arrive afterwards are
            // kept.
            _serialPort.DiscardInBuffer();
        }
    }
}
