/*
 * Runs one block write or block read against the device over a serial port that is opened just for
 * that call. Each method builds the port from the static HostPort settings, opens it, and hands it
 * to the shared HostIO.Instance. When the result is OK, it copies HostIO's ReceiveData into this
 * object's ReceiveData. The using block disposes the port on every exit, including exceptions.
 */
using Ralmevik.Host.Contact;
using Ralmevik.Host.HostSerialPort;

namespace Ralmevik.Host
{
    public class HostConsole
    {
        /// <summary>
        /// Holds the bytes from the last call that returned OK. A failed call leaves the previous
        /// value in place, and the value is null until the first success.
        /// </summary>
        public byte[] ReceiveData { get; private set; }

        public HostConsole()
        {

        }

        /// <summary>
        /// 按地址写入一块数据到总线
        /// </summary>
        /// <param name="comName"></param>
        /// <param name="bin"></param>
        /// <param name="addr"></param>
        /// <param name="dataAccessType"></param>
        public void WriteData(string comName, byte[] bin, uint addr, byte dataAccessType = 0x83)
        {
            using (System.IO.Ports.SerialPort sport = new System.IO.Ports.SerialPort())
            {
                //设置串口参数
                sport.BaudRate = HostPort.BaudRate;
                sport.Parity = HostPort.Parity;
                sport.DataBits = HostPort.DataBits;
                sport.StopBits = HostPort.StopBits;
                sport.ReadTimeout = HostPort.WaitMiniSecs;
                sport.WriteTimeout = HostPort.WaitMiniSecs;

                sport.PortName = comName;
                sport.Handshake = HostPort.Handshake;
                sport.Open();

                if (HostIO.Instance.WriteAddressSRAM(sport, bin, addr, dataAccessType) == HOST_RESULT.OK)
                {
                    this.ReceiveData = HostIO.Instance.ReceiveData;
                }

                sport.Close();
            }
        }


        /// <summary>
        /// 从地址读取数据
        /// </summary>
        /// <param name="addr"></param>
        public void ReadData(string comName, int len, uint addr, byte dataAccessType = 0x02)
        {
            using (System.IO.Ports.SerialPort sport = new System.IO.Ports.SerialPort())
            {
                //设置串口参数
                sport.BaudRate = HostPort.BaudRate;
                sport.Parity = HostPort.Parity;
                sport.DataBits = HostPort.DataBits;
                sport.StopBits = HostPort.StopBits;
                // ReadTimeout ends a blocking ReadByte in HostRead with a TimeoutException when
                // the device is silent, and HostIO turns that into ERROR_READ_TIMEOUT so the call
                // does not hang.
                sport.ReadTimeout = HostPort.WaitMiniSecs;
                sport.WriteTimeout = HostPort.WaitMiniSecs;

                sport.PortName = comName;
                sport.Handshake = HostPort.Handshake;
                sport.Open();

                // len counts four-byte addresses, not bytes. Each reply frame is read as 10
                // decoded bytes.
                if (HostIO.Instance.ReadAddressMemory(sport, len, addr, dataAccessType, 10) == HOST_RESULT.OK)
                {
                    this.ReceiveData = HostIO.Instance.ReceiveData;
                }

                sport.Close();
            }
        }
    }
}
