// Stand-in for the serial line to the radio (not a real port): a ChannelBase whose far end is a
// StandInRadio in this process, for where no serial port can be opened (Mono's SerialPort cannot
// open a pty on this kind of machine). The radio reads on its own thread, as a device would.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using WELRITO.Communication.BasicChannel;

namespace RadioStandIn
{
    public class StandInChannel : ChannelBase
    {
        readonly BlockingCollection<byte[]> _toRadio = new BlockingCollection<byte[]>();
        readonly BlockingCollection<byte[]> _fromRadio = new BlockingCollection<byte[]>();
        readonly Queue<byte> _pending = new Queue<byte>();
        bool _open;

        public StandInChannel()
        {
            Radio = new StandInRadio(bytes => _fromRadio.Add(bytes));
            var thread = new Thread(() =>
            {
                foreach (byte[] bytes in _toRadio.GetConsumingEnumerable())
                    Radio.Receive(bytes, bytes.Length);
            });
            thread.IsBackground = true;
            thread.Start();
        }

        public StandInRadio Radio { get; }

        public override int Open()
        {
            _open = true;
            return 0;
        }

        public override int Close()
        {
            _open = false;
            return 0;
        }

        /// <summary>Like the serial port: waits up to 100 ms, then reports 0 bytes.</summary>
        public override int Read(byte[] buffer, int count)
        {
            if (!_open)
                return -3;
            if (_pending.Count == 0 && _fromRadio.TryTake(out byte[] bytes, 100))
                foreach (byte b in bytes)
                    _pending.Enqueue(b);
            int n = 0;
            while (n < count && _pending.Count > 0)
                buffer[n++] = _pending.Dequeue();
            CommunicationLog(true, buffer, 0, n, false);
            return n;
        }

        public override int Write(byte[] buffer, int count)
        {
            if (!_open)
                return -3;
            byte[] bytes = new byte[count];
            Array.Copy(buffer, bytes, count);
            CommunicationLog(false, bytes, 0, count, false);
            _toRadio.Add(bytes);
            return 0;
        }

        public override void RegisterReceivedDataHandle(ReceivedDataHandle DataHandle)
        {
        }
    }
}
