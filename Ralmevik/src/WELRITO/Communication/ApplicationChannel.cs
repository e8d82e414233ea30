/*
 * Runs a two-layer request/response protocol over a byte channel. Outgoing payloads are wrapped
 * first by _hrcpp and then by _hrnpp, split into blocks and written one block at a time. Each
 * block can wait for an acknowledgement, and failed blocks can be resent according to the error
 * the acknowledgement reports. After Connect, a high-priority read thread frames incoming bytes
 * and sorts each frame into one of two queues, each paired with a ManualResetEvent. Control frames
 * go to the Hrnpp queue, which Connect and SendBlockData consume. Data frames are acknowledged and
 * go to the Hrcpp queue, which ReadData consumes, either from WriteAndRead or from the optional
 * receive thread that raises ReceiveHandler.
 */
using System;
using System.Threading;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using WELRITO.Protocol.AppProtocol;
using WELRITO.Protocal.Basic;
using DotNet.Log4Net.LogBuilder;
using WELRITO.Communication.BasicChannel;

namespace WELRITO.Communication
{
    public class ApplicationChannel
    {
        /// <summary>
        /// Underlying transport. The read thread reads from it, and every write, including
        /// acknowledgements sent from the read thread, goes through it.
        /// </summary>
        private ChannelBase _channel = null;
        /// <summary>
        /// Counts ResendData rounds for one WriteData call. WriteData sets it back to 0 before the
        /// first resend.
        /// </summary>
        private int _resendTimes = 0;

        #region Receive Thread

        /// <summary>
        /// Polled by RecieveProc at the top of each loop, so the receive thread notices a stop only
        /// between ReadData calls.
        /// </summary>
        private bool _stopRecieveThread = false;

        private Thread _recieveThread = null;

        /// <summary>
        /// Generated once per instance and exposed as ChannelId.
        /// </summary>
        private Guid _guid = Guid.NewGuid();

        /// <summary>
        /// Raised on the receive thread, not on the caller's thread, once for each complete
        /// application message that ReadData decodes.
        /// </summary>
        public event EventHandler<ReceiveEventArgs> ReceiveHandler;

        public Guid ChannelId
        {
            get
            {
                return _guid;
            }
        }
        #endregion

        #region Member
        /// <summary>
        /// Network-layer codec. It also holds the session id and sequence state that Connect sets
        /// and that duplicate detection and acknowledgements rely on.
        /// </summary>
        private readonly Hrnpp _hrnpp = new Hrnpp();
        private readonly Hrcpp _hrcpp = new Hrcpp();

        /// <summary>
        /// Bytes received but not yet framed. Only the read thread touches it, apart from the Clear
        /// in Connect, and it can hold a partial frame across reads.
        /// </summary>
        private readonly List<Byte> _readBuff = new List<byte>();

        /// <summary>
        /// Static, so this lock is shared by every ApplicationChannel instance, not only this one.
        /// It guards the Hrnpp queue, its event and the wait-time settings.
        /// </summary>
        private static readonly Object LockHrnpp = new object();
        /// <summary>
        /// Complete frames whose opcode GetMessageType classifies as Hrnpp: connect responses,
        /// acknowledgements, failures, error reports and keep-alive responses.
        /// </summary>
        private readonly Queue<List<byte>> _recvHrnppQueue = new Queue<List<byte>>();

        /// <summary>
        /// Static like LockHrnpp, so it too is shared across all instances. It guards the Hrcpp
        /// queue and its event.
        /// </summary>
        private static readonly Object LockHrcpp = new object();
        /// <summary>
        /// Data frames that passed the format and duplicate checks in OnHrcppReceiveAndCheck,
        /// waiting for ReadBlock.
        /// </summary>
        private readonly Queue<List<byte>> _recvHrcppQueue = new Queue<List<byte>>();

        /// <summary>
        /// Manual-reset events. Once the read thread sets one, it stays signalled until a consumer
        /// empties the matching queue and resets it, so a single Set can satisfy several waits.
        /// </summary>
        private readonly ManualResetEvent _newHrnppMsgEvent = new ManualResetEvent(false);
        private readonly ManualResetEvent _newHrcppMsgEvent = new ManualResetEvent(false);

        public bool IsConnected { get; set; }

        /// <summary>
        /// Connect sends the connect request at most this many times and waits _connectWaitTime
        /// milliseconds after each one.
        /// </summary>
        private readonly Int32 _connectRetryTimes = 3;
        private readonly Int32 _connectWaitTime = 500;

        /// <summary>
        /// Number of times SendBlockData writes a block while it waits for a valid acknowledgement.
        /// </summary>
        private readonly Int32 _dataRetryTimes = 3;

        /// <summary>
        /// Base acknowledgement wait in milliseconds. SendBlockData multiplies it by 3.
        /// </summary>
        private Int32 _ackWaitTime = 300;
        /// <summary>
        /// Milliseconds ReadBlock waits for each incoming data block.
        /// </summary>
        private Int32 _replyWaitTime = 3000;

        /// <summary>
        /// Reassembly buffer for one incoming message. ReadData reuses it and clears it at the
        /// start of every call.
        /// </summary>
        private readonly HrnppPackage _recerviedPackage = new HrnppPackage();

        private bool _stopReadThread = false;
        private Thread _readThread = null;

        #endregion

        #region Connect
        /// <summary>
        /// Init with a channel
        /// </summary>
        /// <param name="channel">channel for the communication</param>
        public ApplicationChannel(ChannelBase channel)
        {
            _channel = channel;
        }
        /// <summary>
        /// set wait Ack longer
        /// </summary>
        /// <param name="longer"></param>
        public void SetAckWaitTimeLonger(bool longer = false)
        {
            // Takes the Hrnpp lock while both wait times change together.
            lock(LockHrnpp)
            {
                // By default SendBlockData waits 300*3 = 900 ms per attempt and ReadBlock waits
                // 3000 ms. With longer set, these become 27000 ms and 9000 ms.
                _ackWaitTime = longer ? 9000 : 300;
                _replyWaitTime = longer ? 9000 : 3000;
            }
        }

        /// <summary>
        /// Get the Basic Channel
        /// </summary>
        /// <returns></returns>
        public ChannelBase GetChannel()
        {
            return _channel;
        }
        /// <summary>
        /// Start the recieve thread
        /// </summary>
        public void Start()
        {
            Logger.Debug("ApplicationChannel Start-s");
            // A new thread is created only if none exists or the previous one was told to stop, so
            // calling Start twice does not start two receivers.
            if (_recieveThread == null || _stopRecieveThread)
            {
                _stopRecieveThread = false;
                _recieveThread = new Thread(RecieveProc);
                _recieveThread.IsBackground = true;
                _recieveThread.Start(this);
            }
            Logger.Debug("ApplicationChannel Start-e");
        }
        /// <summary>
        /// Stop the recieve thread
        /// </summary>
        public void Stop()
        {
            Logger.Debug("ApplicationChannel Stop-s");
            if (_recieveThread != null && !_stopRecieveThread)
            {
                _stopRecieveThread = true;
                // The 3000 ms pause lets RecieveProc finish a pending ReadData, which can block
                // for _replyWaitTime (3000 ms by default), before the thread is aborted anyway.
                Thread.Sleep(3000);
                _recieveThread.Abort();
            }
            Logger.Debug("ApplicationChannel Stop-e");
        }
        private void RecieveProc(object state)
        {
            Logger.Debug("ApplicationChannel RecieveProc-s");
            ApplicationChannel appChannel = state as ApplicationChannel;
            if (appChannel == null)
                return;

            while (true)
            {
                UInt32 opcode = 0;
                Byte[] data = null;
                try
                {
                    // Checked before each read. A read already in progress still runs until
                    // ReadBlock returns or times out.
                    if (_stopRecieveThread)
                        return;

                    // Blocks until a full message is reassembled or ReadBlock times out. A timeout
                    // only logs and the loop tries again.
                    if (appChannel.ReadData(out data, out opcode) == CommandResult.Success)
                    {
                        ReceiveEventArgs args = new ReceiveEventArgs();
                        args.Opcode = opcode;
                        args.ReceivedData = data;
                        if (ReceiveHandler != null)
                            ReceiveHandler(this, args);
                    }
                    else
                    {
                        Logger.Debug("ApplicationChannel RecieveProc- failed");
                    }
                }
                catch (ThreadAbortException)
                {
                    // After this handler runs, the runtime raises the abort again, so the thread
                    // ends here. The other two catch blocks log and let the loop continue.
                    Logger.Debug("ApplicationChannel RecieveProc-e");
                }
                catch (System.IO.IOException ex)
                {
                    Logger.Warn("<ThreadProc>Exception:" + ex.Message);
                    if (ex.Data.Keys != null)
                    {
                        Logger.Warn("data:");
                        foreach (object okey in ex.Data.Keys)
                        {
                            Logger.Warn(okey.ToString() + " " + ex.Data[okey].ToString());
                        }
                    }
                }
                catch (Exception ex)
                {
                    data = null;
                    if (ex.Message != null)
                        Logger.Warn("<ThreadProc>Exception:" + ex.Message);
                    if (ex.InnerException != null && ex.InnerException.Message != null)
                        Logger.Warn("<ThreadProc>InnerException exception" + ex.InnerException.Message);
                }

                // A 1 ms yield between iterations, including after exceptions, keeps a failing
                // read from spinning at full speed.
                Thread.Sleep(1);
            }
        }
        /// <summary>
        /// Connect with controller
        /// </summary>
        public Int32 Connect()
        {
            Logger.Debug("ApplicationChannel Connect-s");

            // A read thread left over from an earlier connection gets 300 ms to finish and is
            // aborted after that.
            if (_readThread != null)
            {
                if (_readThread.IsAlive)
                {
                    if (!_readThread.Join(300))
                        _readThread.Abort();
                }
            }

            // Negative Open results are returned unchanged. GetConnectErrorMessage turns -1, -2
            // and -3 into text.
            Int32 Result = _channel.Open();
            if (0 > Result)
            {
                Logger.Error("ApplicationChannel Connect-e Open failed");
                return Result;
            }

            // The read thread has to be running before the handshake, because only it fills the
            // Hrnpp queue that the connect response is awaited from.
            _stopReadThread = false;
            _readThread = new Thread(ProcessReceivedData);
            _readThread.Priority = ThreadPriority.Highest;
            _readThread.IsBackground = true;
            _readThread.Start(this);

            // Leftover bytes and queued frames from an earlier session are dropped, so the first
            // Hrnpp message seen after the request is taken as the reply.
            _readBuff.Clear();
            lock (LockHrnpp)
            {
                _recvHrnppQueue.Clear();
                _newHrnppMsgEvent.Reset();
                Logger.Debug("_recvHrnppQueue Clear");
            }

            lock (LockHrcpp)
            {
                _recvHrcppQueue.Clear();
                _newHrcppMsgEvent.Reset();
                Logger.Debug("_recvHrcppQueue Clear");
            }

            Byte[] connectReq = _hrnpp.MakeConnectData();
            Int32 Retry = 0;
            for (Retry = 1; Retry <= _connectRetryTimes; Retry++)
            {
                _channel.Write(connectReq, connectReq.Length);
                Logger.Info("ApplicationChannel Connect send CN_Request");

                // Any Hrnpp frame sets this event, not only a connect response. The format and
                // acceptance checks below decide whether the frame counts.
                if (_newHrnppMsgEvent.WaitOne(_connectWaitTime))//event signal one
                {
                    Logger.Info("ApplicationChannel Connect received");
                    // Reset before dequeuing. A frame enqueued in between stays in the queue
                    // without the event being set.
                    _newHrnppMsgEvent.Reset();
                    Logger.Debug("_newHrnppMsgEvent Reset");
                }
                else
                {
                    Logger.Warn("ApplicationChannel Connect timeout");
                    continue;
                }

                Byte[] receivedData = null;
                lock (LockHrnpp)
                {
                    // Takes the oldest Hrnpp frame. If it is not an accepted connect response, the
                    // loop sends the request again.
                    List<Byte> hrnppData = _recvHrnppQueue.Dequeue();
                    if (hrnppData == null)
                    {
                        Logger.Error("_recvHrnppQueue Dequeue receivData is null");
                        continue;
                    }
                    receivedData = hrnppData.ToArray();
                }

                HrnppAckError error = HrnppAckError.Undefined;
                if (!_hrnpp.CheckMsgFormatValid(receivedData, (Int16)receivedData.Length, ref error))
                {
                    Logger.Warn("Connect format error " + error.ToString());
                    continue;
                }

                Byte secId = 0;
                // On acceptance the returned session id is stored in the codec and its sequence
                // state is reset. Packets sent afterwards depend on both.
                if (_hrnpp.IsConnectRequestAccepted(receivedData, ref secId))
                {
                    _hrnpp.Sid = secId;
                    IsConnected = true;
                    _hrnpp.ResetPN();
                    Logger.Info("ApplicationChannel Connect-e Success");
                    return (Int32)CommandResult.Success;
                }
            }//for

            // When all three attempts fail, about 1.5 s of waiting in total by default, the read
            // thread is stopped and the transport closed before HandshakeFailed is returned.
            CloseReadThread();
            Close();


            Logger.Error("ApplicationChannel Connect-e handshake failed");
            return (Int32)CommandResult.HandshakeFailed;
        }//Connect

        private void CloseReadThread()
        {
            // Sets the flag the read loop tests, then waits up to 3 s for the thread to leave and
            // aborts it if it has not.
            _stopReadThread = true;
            if (_readThread != null)
                if (!_readThread.Join(3000))
                    _readThread.Abort();
        }

        private void Close()
        {
            try
            {
                // Transport close errors are logged and swallowed, so IsConnected is always
                // cleared afterwards.
                _channel.Close();
            }
            catch (Exception ex)
            {
                Logger.Warn(ex.Message);
                Logger.Warn(ex.Source);
                Logger.Warn(ex.StackTrace);
            }
            IsConnected = false;
        }

        /// <summary>
        /// get connect error message
        /// </summary>
        /// <param name="errorCode"></param>
        /// <returns></returns>
        public static string GetConnectErrorMessage(Int32 errorCode)
        {
            string message = null;
            // HandshakeFailed is tested first. The negative codes are the raw values Connect
            // passes on from the channel's Open.
            if (errorCode == (Int32)CommandResult.HandshakeFailed)
            {
                message = "connect error";
            }
            else if (errorCode == -1)
            {
                message = "port name error";
            }
            else if (errorCode == -2)
            {
                message = "port parameter error";
            }
            else if (errorCode == -3)
            {
                message = "port is occupied or rejected";
            }
            else
            {
                message = "other error";
            }
            return message;
        }
        #endregion

        #region Disconnect
        /// <summary>
        /// Disonnect with controller
        /// </summary>
        public void Disconnect()
        {
            Logger.Debug("ApplicationChannel Disconnect-s");

            // The receive thread is stopped first, which can take about 3 s, so it does not
            // consume frames during teardown.
            Stop();

            Byte[] disConnectReq = _hrnpp.MakeDisconnectData();
            if (IsConnected)
            {
                try
                {
                    _channel.Write(disConnectReq, disConnectReq.Length);
                    Logger.Debug("ApplicationChannel Disconnect send CN_CLOSE");
                    // Waits up to 500 ms for any Hrnpp frame as the close reply. The outcome is
                    // ignored, and teardown continues either way.
                    _newHrnppMsgEvent.WaitOne(_connectWaitTime);
                }
                catch (Exception ex)
                {
                    Logger.Warn(ex.Message);
                    Logger.Warn(ex.Source);
                    Logger.Warn(ex.StackTrace);
                }
            }

            // The read thread is stopped before the transport closes.
            CloseReadThread();
            Close();
            Logger.Info("ApplicationChannel Disconnect-e");
        }//Disconnect

        #endregion

        #region WriteAndRead

        /// <summary>
        /// Sends one application message and returns the first complete message received after it.
        /// On a write failure, RecPayload and Opcode are left unset.
        /// </summary>
        public ResponseData WriteAndRead(UInt32 opcode, Byte[] data, Int32 dataLen)
        {
            // Clears stale data frames first, so the read below cannot return a message that
            // arrived before this request.
            HrcppQueueClearAll();

            ResponseData rspData = new ResponseData();
            rspData.Result = WriteData(opcode, data, dataLen);
            if (CommandResult.Success != rspData.Result)
                return rspData;

            // ReadData waits up to _replyWaitTime for each block of the reply.
            rspData.Result = ReadData(out rspData.RecPayload, out rspData.Opcode);
            return rspData;
        }//WriteAndRead

        #endregion

        #region Write

        /// <summary>
        /// Encodes and sends one application message. Returns the result of the last block sent, or
        /// ErrorUnknown when the package holds no blocks.
        /// </summary>
        public CommandResult WriteData(UInt32 opcode, Byte[] data, Int32 dataLen, bool waitAck = true)
        {
            // A negative length throws. A length of 0 allows null data. Any positive length needs
            // data at least that long.
            if (0 > dataLen)
                throw new ArgumentException("length of sending data should not less than 0", "len");

            if (0 < dataLen)
            {
                if (null == data)
                    throw new ArgumentException("argument_data is null", "data");
                if (data.Length < dataLen)
                    throw new ArgumentException("length of argument_data should not less than argument_len", "len");
            }

            // The application-layer frame becomes the payload of the network layer, which splits
            // it into numbered blocks.
            Byte[] encodedHrcpp = _hrcpp.Encode(opcode, data, dataLen);

            HrnppOpcode hrnppOpcode = 0;
            // The opcode set here also tells SendBlockData whether to wait for an acknowledgement.
            hrnppOpcode = waitAck ? HrnppOpcode.DataReqWithAck : HrnppOpcode.DataReqWithoutAck;
            HrnppPackage encodedHrnpp = _hrnpp.Encode(hrnppOpcode, encodedHrcpp, encodedHrcpp.Length);

            HrnppAckInfo ackInfo = new HrnppAckInfo();
            CommandResult wResult = CommandResult.ErrorUnknown;
            // Blocks are sent in order. Each one must succeed before the next is tried.
            for (int bn = 0; bn < encodedHrnpp.GetCount(); bn++)
            {
                Byte[] blockData = encodedHrnpp.GetBlock(bn);
                wResult = SendBlockData(blockData, hrnppOpcode, ref ackInfo);

                if (wResult == CommandResult.Success)
                    continue;

                // A block that runs out of acknowledgement retries ends the whole message, and the
                // later blocks are not sent.
                if ((Int32)CommandResult.WaitResponseTimeOut == (Int32)wResult)
                    break;

                if ((Int32)CommandResult.ErrorFlowControl == (Int32)wResult)
                {
                    // Resend rounds are counted from zero for each message. ackInfo carries the
                    // error code and block numbers from the last acknowledgement.
                    _resendTimes = 0;
                    wResult = ResendData(encodedHrnpp, ackInfo, bn);
                    break;
                }

            }

            return wResult;
        }//Write

        private CommandResult SendBlockData(byte[] data, HrnppOpcode hrnppOpcode, ref HrnppAckInfo ackInfo)
        {
            // Without acknowledgement the block is written once and reported as sent. No reply is
            // awaited.
            if (HrnppOpcode.DataReqWithoutAck == hrnppOpcode)
            {
                _channel.Write(data, data.Length);
                return CommandResult.Success;
            }
            else
            {
                Int32 retry = 0;
                // Each attempt writes the block again. With default timings, three failed attempts
                // take about 2.7 s before WaitResponseTimeOut.
                for (retry = 0; retry < _dataRetryTimes; retry++)
                {
                    // Removes older control frames, so only a reply that arrives after this write
                    // can be taken as the acknowledgement.
                    HrnppQueueClearAll();
                    _channel.Write(data, data.Length);
                    // Resets the data event if no data frames are queued.
                    lock (LockHrcpp)
                    {
                        if (_recvHrcppQueue.Count == 0)
                            _newHrcppMsgEvent.Reset();
                    }
                    if (_newHrnppMsgEvent.WaitOne(_ackWaitTime * 3))
                    {
                        byte[] receivedData = null;
                        lock (LockHrnpp)
                        {
                            // The event was set but the queue is empty. The event is reset and the
                            // block is written again on the next attempt.
                            if (_recvHrnppQueue.Count == 0)
                            {
                                Logger.Error("SendBlockData _recvHrnppQueue is empty");
                                _newHrnppMsgEvent.Reset();
                                continue;
                            }
                            // Takes the oldest Hrnpp frame and resets the event only once the
                            // queue is empty, so frames still queued remain signalled.
                            receivedData = _recvHrnppQueue.Dequeue().ToArray();
                            if (_recvHrnppQueue.Count == 0)
                            {
                                _newHrnppMsgEvent.Reset();
                            }
                        }

                        // CheckAckData decides whether the frame acknowledges the block and fills
                        // ackInfo by reference. A rejected frame falls through to another write
                        // attempt.
                        if (_hrnpp.CheckAckData(receivedData, ref ackInfo))
                            return CommandResult.Success;
                        else
                            Logger.Warn("SendBlockData CheckAckData failed. receivData length=" + receivedData.Length);
                    }
                }
                Logger.Warn("SendBlockData timeout");
                return CommandResult.WaitResponseTimeOut;
            }
        }//SendBlockData

        /// <summary>
        /// Recovers a message from an acknowledgement error by resending blocks of the same
        /// package. It may call itself, bounded by _resendTimes.
        /// </summary>
        private CommandResult ResendData(HrnppPackage hrnppPackage, HrnppAckInfo ackInfo, Int32 curBN)
        {
            // Pre-increment means that after the reset in WriteData, the first two calls go ahead
            // and the third gives up with ErrorUnknown.
            if (++_resendTimes >= 3)
                return CommandResult.ErrorUnknown;

            // For a length error, only the block at curBN is sent again. Success or timeout ends
            // recovery, and any other result starts another round with the new acknowledgement.
            if (HrnppAckError.MessageExceedsMaximumLength == ackInfo.error)
            {
                Byte[] resendData = hrnppPackage.GetBlock(curBN);
                HrnppAckInfo newAckInfo = new HrnppAckInfo();
                CommandResult result = SendBlockData(resendData, HrnppOpcode.DataReqWithAck, ref newAckInfo);
                if (result == CommandResult.Success || (Int32)CommandResult.WaitResponseTimeOut == (Int32)result)
                    return result;
                return ResendData(hrnppPackage, newAckInfo, curBN);
            }

            if (HrnppAckError.OutOfSequenceNumber == ackInfo.error
                || HrnppAckError.DuplicateSequenceNumber == ackInfo.error
                || HrnppAckError.MessageRejected == ackInfo.error)
            {
                // Resend range, from the block number in the acknowledgement to a last index.
                // Example: 5 blocks, BN 2 and BTN equal to ushort.MaxValue resends blocks 2 to 4.
                // With BTN 4 it resends blocks 2 to 3.
                int blockCount = (ushort.MaxValue == ackInfo.BTN) ? hrnppPackage.GetCount() - 1 : ackInfo.BTN - 1;
                int startBN = ackInfo.BN;
                for (int bn = startBN; bn <= blockCount; ++bn)
                {
                    Byte[] resendData = hrnppPackage.GetBlock(bn);
                    // ackInfo is overwritten by each acknowledgement, so a flow-control result
                    // below resumes from the block the latest acknowledgement names.
                    CommandResult result = SendBlockData(resendData, HrnppOpcode.DataReqWithAck, ref ackInfo);
                    if (CommandResult.Success != result)
                    {
                        if ((Int32)CommandResult.WaitResponseTimeOut == (Int32)result)
                        {
                            return result;
                        }
                        else if ((Int32)CommandResult.ErrorFlowControl == (Int32)result)
                        {
                            return ResendData(hrnppPackage, ackInfo, bn);
                        }
                    }

                }//for
                return CommandResult.Success;
            }
            return CommandResult.ErrorUnknown;
        }//ResendData
        #endregion

        #region Read

        /// <summary>
        /// Reassembles one incoming message from data blocks and decodes it into an application
        /// payload and opcode. Returns the first ReadBlock failure, usually a timeout.
        /// </summary>
        private CommandResult ReadData(out Byte[] readData, out UInt32 receivedOpcode)
        {
            receivedOpcode = 0;
            readData = null;

            // The shared package is cleared, so blocks left over from an earlier call cannot mix
            // into this message.
            _recerviedPackage.Clear();
            while (true)
            {
                Byte[] dataBlock = null;
                CommandResult rResult = ReadBlock(out dataBlock);
                if (CommandResult.Success != rResult)
                    return rResult;

                _recerviedPackage.AddBlock(dataBlock);

                HrnppPackageError error = HrnppPackageError.Undefined;
                // An incomplete package keeps waiting for more blocks. Only an out-of-sequence
                // error changes the package.
                if (!_recerviedPackage.IsPackageCompleted(ref error))
                {
                    if (HrnppPackageError.OutOfSequenceNumber == error)
                    {
                        // The out-of-order block is dropped and an acknowledgement with
                        // OutOfSequenceNumber is sent for it.
                        _recerviedPackage.RemoveLast();
                        Byte[] ackData = _hrnpp.MakeAckData(dataBlock, dataBlock.Length, HrnppAckError.OutOfSequenceNumber);
                        SendAck(ackData);
                    }
                }
                else
                {
                    Byte[] completedHrcppData = default(Byte[]);
                    // Joins the network-layer blocks back into one application-layer frame.
                    _hrnpp.Decode(_recerviedPackage, out completedHrcppData);
                    // An empty result drops the last block and keeps reading.
                    if (0 == completedHrcppData.Length)
                    {
                        Logger.Warn("ReadData completedHrcppData.Length == 0");
                        _recerviedPackage.RemoveLast();
                        continue;
                    }

                    // Splits the frame into the application opcode and payload that the caller
                    // receives.
                    _hrcpp.Decode(completedHrcppData, completedHrcppData.Length, out readData, out receivedOpcode);
                    break;
                }
            }
            return CommandResult.Success;
        }//ReadData

        private CommandResult ReadBlock(out Byte[] readData)
        {
            readData = null;
            // Waits up to _replyWaitTime milliseconds for the read thread to queue a data block.
            if (!_newHrcppMsgEvent.WaitOne(_replyWaitTime))
            {
                Logger.Warn("ReadBlock timeout");
                return CommandResult.WaitResponseTimeOut;
            }

            lock (LockHrcpp)
            {
                // Takes the oldest queued block. The event is reset only when the queue empties,
                // so the next wait returns at once while blocks remain.
                readData = _recvHrcppQueue.Dequeue().ToArray();
                if (_recvHrcppQueue.Count == 0)
                {
                    _newHrcppMsgEvent.Reset();
                }
            }
            return CommandResult.Success;
        }
        private void SendAck(Byte[] ackData)
        {
            _channel.Write(ackData, ackData.Length);
        }


        /// <summary>
        /// Read-thread body. It turns the raw byte stream into whole frames, acknowledges and
        /// filters data frames, and feeds both queues until _stopReadThread is set.
        /// </summary>
        private void ProcessReceivedData(object state)
        {
            // The try surrounds the whole loop, so any exception except an abort is logged and
            // ends the read thread until the next Connect.
            try
            {
                Logger.Info("ApplicationChannel ProcessReceivedData-s");
                while (!_stopReadThread)
                {
                    // Reads at most 2000 bytes at a time, the same as the largest frame length
                    // accepted below.
                    Int32 MaxDataCountAtOnce = 2000;
                    byte[] singleRead = new byte[MaxDataCountAtOnce];
                    int cnt = _channel.Read(singleRead, MaxDataCountAtOnce);
                    if (0 < cnt)
                    {
                        for (int i = 0; i < cnt; i++)
                            _readBuff.Add(singleRead[i]);

                        // Frames are parsed while more than two bytes are buffered. A buffer of
                        // exactly two bytes waits for more data.
                        while (_readBuff.Count > 2)
                        {
                            StringBuilder xm = new StringBuilder();
                            // Discards bytes until the buffer begins with the pair 0x5E 0x6E.
                            // Example: buffer 00 5E 6E … loses the leading 00, which is then
                            // logged in hex.
                            while (_readBuff.Count >= 2 && (_readBuff[0] != 0x5e || _readBuff[1] != 0x6e))
                            {
                                xm.AppendFormat("{0:X2} ", _readBuff[0]);
                                _readBuff.RemoveAt(0);
                            }
                            if (xm.Length > 0)
                                Logger.Debug("ProcessReceivedData Remove " + xm.ToString());

                            // Not enough bytes for a full header yet. The rest stays buffered for
                            // the next read.
                            if (Marshal.SizeOf(typeof(HrnppHead)) > _readBuff.Count)
                            {
                                //nothing to analyze
                                break;
                            }

                            HrnppHead hrnppHead = (HrnppHead)ProtocolCommon.ByteToStruct(_readBuff.ToArray(), typeof(HrnppHead));
                            // The header length field is big-endian and covers the whole frame,
                            // header included.
                            UInt16 hrnppLen = ProtocolCommon.ConvertBig_LittleEnd(hrnppHead.msgLen);
                            // A length smaller than the header or larger than 2000 marks a false
                            // start. One byte is dropped and the search for the marker starts
                            // again.
                            if (hrnppLen < Marshal.SizeOf(typeof(HrnppHead)) 
                                || hrnppLen > 2000)
                            {
                                //illeagal data, analyze next character
                                Logger.Warn("ProcessReceivedData hrnppLen [" + hrnppLen.ToString() + "] error. Remove " + _readBuff[0].ToString("X"));
                                _readBuff.RemoveRange(0, 1);
                            }
                            else
                            {
                                // The header is valid but the frame body has not fully arrived.
                                // Everything stays buffered.
                                if (hrnppLen > _readBuff.Count)
                                {
                                    //data not enough nothing to analyze
                                    break;
                                }

                                // Copies exactly one frame out of the buffer and removes it. Any
                                // following bytes remain for the next pass.
                                List<Byte> receivedData = new List<byte>(_readBuff.GetRange(0, hrnppLen));
                                _readBuff.RemoveRange(0, hrnppLen);
                                // The frame is routed by the opcode in its header. Frames
                                // classified as Error are dropped.
                                MessageType msgType = GetMessageType(hrnppHead);
                                switch (msgType)
                                {
                                    case MessageType.Hrnpp:
                                        lock (LockHrnpp)
                                        {
                                            _recvHrnppQueue.Enqueue(receivedData);
                                            _newHrnppMsgEvent.Set();
                                        }
                                        break;
                                    case MessageType.Hrcpp:
                                        // Data frames are always acknowledged inside
                                        // OnHrcppReceiveAndCheck, but they are queued only if they
                                        // pass its checks.
                                        if (OnHrcppReceiveAndCheck(receivedData.ToArray()))
                                        {
                                            lock (LockHrcpp)
                                            {
                                                _recvHrcppQueue.Enqueue(receivedData);
                                                _newHrcppMsgEvent.Set();
                                            }
                                        }
                                        break;
                                    default:
                                        break;
                                }//switch (msgType)

                            }//else
                        }//while
                    }//if
                    else if (0 > cnt)
                    {
                        // A negative read result pauses for 10 ms. A result of zero loops again at
                        // once.
                        Thread.Sleep(10);
                    }
                }//while true
            }
            catch (ThreadAbortException)
            {
                Logger.Debug("ApplicationChannel ProcessReceivedData ThreadAbort-e");
            }
            catch (System.IO.IOException ex)
            {
                Logger.Warn("ApplicationChannel ProcessReceivedData Exception:" + ex.Message);
                if (ex.Data.Keys != null)
                {
                    Logger.Warn("data:");
                    foreach (object okey in ex.Data.Keys)
                    {
                        Logger.Warn(okey.ToString() + " " + ex.Data[okey].ToString());
                    }
                }
            }
            catch (Exception ex)
            {
                if (ex.Message != null)
                    Logger.Warn("ApplicationChannel ProcessReceivedData Exception:" + ex.Message);
                if (ex.InnerException != null && ex.InnerException.Message != null)
                    Logger.Warn("ApplicationChannel ProcessReceivedData InnerException exception" + ex.InnerException.Message);
            }
        }//ProcessReceivedData()

        /// <summary>
        /// Validates a received data frame and decides whether it should be queued. It sends an
        /// acknowledgement on every path, even when it returns false or a check throws.
        /// </summary>
        private Boolean OnHrcppReceiveAndCheck(Byte[] msg)
        {
            HrnppAckError error = HrnppAckError.Undefined;

            try
            {
                if (!_hrnpp.CheckMsgFormatValid(msg, (Int16)msg.Length, ref error))
                {
                    Logger.Warn("OnHrcppReceiveAndCheck format error " + error.ToString());
                    return false;
                }

                // Duplicates are acknowledged but not queued, so the message is not delivered
                // twice.
                if (_hrnpp.IsDuplicateData(msg))//Duplicate
                {
                    Logger.Warn("ApplicationChannel Ignore Duplicate Data");
                    return false;
                }

                return true;
            }
            finally
            {
                // The acknowledgement carries whatever error code the format check left in error.
                Byte[] ackData = _hrnpp.MakeAckData(msg, msg.Length, error);
                SendAck(ackData);
            }
        }//OnHrcppReceiveAndCheck(Byte[] msg)

        #endregion

        #region Wrap Protocol

        /// <summary>
        /// Same classification as the HrnppHead overload below, but it first reads the opcode from
        /// raw bytes and returns Error if that fails.
        /// </summary>
        private MessageType GetMessageType(Byte[] receivedData)
        {
            HrnppOpcode hrnppOpcode = HrnppOpcode.Undefined;
            if (!Hrnpp.GetHrnppOpcode(receivedData, ref hrnppOpcode))
            {
                Logger.Warn("GetMessageType GetHrnppOpcode error");
                return MessageType.Error;
            }

            if (hrnppOpcode == HrnppOpcode.DataReqWithAck || hrnppOpcode == HrnppOpcode.DataReqWithoutAck)
                return MessageType.Hrcpp;

            if (hrnppOpcode == HrnppOpcode.S_CN_Response
                || hrnppOpcode == HrnppOpcode.Undefined
                || hrnppOpcode == HrnppOpcode.S_ConnOrAppFailure
                || hrnppOpcode == HrnppOpcode.ErrorReport
                || hrnppOpcode == HrnppOpcode.DataAck
                || hrnppOpcode == HrnppOpcode.S_KA_Response)
                return MessageType.Hrnpp;

            return MessageType.Error;
        }
        private MessageType GetMessageType(HrnppHead hrnppHead)
        {
            // The opcode is read straight from the parsed header. Data requests with or without
            // acknowledgement count as application data, and the listed control opcodes count as
            // network messages.
            HrnppOpcode hrnppOpcode = (HrnppOpcode)(hrnppHead.opcode);
            if (hrnppOpcode == HrnppOpcode.DataReqWithAck || hrnppOpcode == HrnppOpcode.DataReqWithoutAck)
                return MessageType.Hrcpp;

            if (hrnppOpcode == HrnppOpcode.S_CN_Response
                || hrnppOpcode == HrnppOpcode.Undefined
                || hrnppOpcode == HrnppOpcode.S_ConnOrAppFailure
                || hrnppOpcode == HrnppOpcode.ErrorReport
                || hrnppOpcode == HrnppOpcode.DataAck
                || hrnppOpcode == HrnppOpcode.S_KA_Response)
                return MessageType.Hrnpp;

            return MessageType.Error;
        }

        /// <summary>
        /// Drops every queued control frame and unsignals the event. SendBlockData calls it before
        /// each write, so an earlier acknowledgement cannot be mistaken for the current one.
        /// </summary>
        private void HrnppQueueClearAll()
        {
            lock (LockHrnpp)
            {
                _recvHrnppQueue.Clear();
                _newHrnppMsgEvent.Reset();
            }
        }

        /// <summary>
        /// Removes only DataAck frames, and frames whose opcode cannot be read, from the control
        /// queue. Other frames keep their order, and the event is reset only if nothing is left.
        /// </summary>
        private void HrnppQueueClearAllAck()
        {
            lock (LockHrnpp)
            {
                Queue<List<Byte>> keepQueue = new Queue<List<Byte>>();
                while (_recvHrnppQueue.Count > 0)
                {
                    List<Byte> receivData = _recvHrnppQueue.Dequeue();
                    HrnppOpcode hrnppOpcode = HrnppOpcode.Undefined;
                    if (!Hrnpp.GetHrnppOpcode(receivData.ToArray(), ref hrnppOpcode))
                        continue;

                    if (hrnppOpcode != HrnppOpcode.DataAck)
                        keepQueue.Enqueue(receivData);
                }

                //restore the messages that are not ack
                while (keepQueue.Count > 0)
                {
                    _recvHrnppQueue.Enqueue(keepQueue.Dequeue());
                }

                if (_recvHrnppQueue.Count == 0)
                {
                    _newHrnppMsgEvent.Reset();
                }
            }//lock (LockHrnpp)
        }
        /// <summary>
        /// Drops every queued data frame and unsignals its event. WriteAndRead calls it before
        /// writing a request.
        /// </summary>
        private void HrcppQueueClearAll()
        {
            lock (LockHrcpp)
            {
                _recvHrcppQueue.Clear();
                _newHrcppMsgEvent.Reset();
            }
        }//HrcppQueueClearAll()
        #endregion

        #region Send Command
        /// <summary>
        /// Sends a command and turns its reply into a ResponseData. The starting result
        /// NetworkSystemErrorReserved is returned when the command's own check reports a code other
        /// than 0 or 1.
        /// </summary>
        public ResponseData SendCommand(CommandBase command)
        {
            CommandResult commandResult = CommandResult.NetworkSystemErrorReserved;

            ResponseData response = new ResponseData();
            response.Result = commandResult;
            // Commands that expect no reply are written without block acknowledgement, and the
            // result is reported as Success whatever WriteData returned.
            if (!command.NeedResponse())
            {
                //must wait ackInfo for server disconnect initiative
                WriteData(command.GetOpcode(),
                          command.GetPayload(),
                          (command.GetPayload() == null) ? 0 : command.GetPayload().Length, false);
                response.Result = CommandResult.Success;
                return response;
            }

            // The payload length is 0 when the command has no payload, which WriteData accepts
            // with null data.
            response = WriteAndRead(command.GetOpcode(), command.GetPayload(), (command.GetPayload() == null) ? 0 : command.GetPayload().Length);

            if (response == null)
            {
                //cannot receive any response
                response.Result = CommandResult.WaitResponseTimeOut;
                return response;
            }

            // A reply whose opcode differs from the expected reply opcode is returned unchanged as
            // EventInfo, and CheckResonse is not called.
            if (response.Opcode != command.GetReplyOpcode())
            {
                //receive other event information
                response.Result = CommandResult.EventInfo;
                return response;
            }

            Int32 cmdRetry = 0;
            // Mapping of the command's check result. 0 gives Success, 1 gives ErrorAgvNack, and
            // any other value is returned as NetworkSystemErrorReserved. The code is kept in
            // ErrorCode in the last two cases.
            cmdRetry = command.CheckResonse(response);

            if (cmdRetry == 0)
            {
                response.Result = CommandResult.Success;
                return response;
            }
            else if (1 == cmdRetry)
            {
                response.Result = CommandResult.ErrorAgvNack;
                response.ErrorCode = cmdRetry;
                return response;
            }
            else
            {
                response.Result = commandResult;
                response.ErrorCode = cmdRetry;
                return response;
            }
        }//SendCommand
        #endregion
    }

    #region help class

    /// <summary>
    /// Passed to ReceiveHandler. It carries the application opcode and decoded payload of one
    /// message that ReadData completed.
    /// </summary>
    public class ReceiveEventArgs : EventArgs
    {
        public UInt32 Opcode;
        public Byte[] ReceivedData;
    }
    #endregion
}//G2CPS
