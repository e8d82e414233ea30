/*
 * Drives a serial-connected device through a command protocol on an ApplicationChannel. It reads
 * configuration files (Rcdb2) from the device, writes them back along with a font file and a
 * fixed-string file, writes an encrypted license after a random-value handshake, resets the
 * device, checks mode entry and passwords, and queries version and identity details. Most methods
 * reach the device through a DeviceBase, reusing its Channel when one is set or otherwise opening
 * a UART channel at 115200 baud on the device name. Multi-file transfers follow one order:
 * connect, enter read or write mode, send each file as a header command followed by 1-based packs,
 * exit the mode, disconnect. The high-baud variants switch both ends to 921600 after connecting
 * and back to 115200 before disconnecting, and progress and failures reach subscribers through the
 * ServiceStateHandler event on one shared instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.IO;

using WELRITO.Communication;
using WELRITO.Communication.BasicChannel;
using WELRITO.Protocol.AppProtocol;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.Data.DataConvertService;
using WELRITO.DataBaseService;
using WELRITO.DataManager;
using EncryptService;
using WELRITO.Service.DeviceService;
using Rcdb2CLR;
using WELRITO.Data.DataParseService;
using DotNet.Log4Net.LogBuilder;
using DotNet.Utility;
using DBService.DBData;


namespace WELRITO.Service.AppService
{
    /// <summary>
    /// Singleton whose only state is the shared instance, its lock and the event subscribers. Each
    /// operation builds its own commands and works on the channel it is given, or on one it opens
    /// itself.
    /// </summary>
    public class CpsServerice
    {
        #region 私有字段
        /// <summary>
        /// Lazily created shared instance; it is assigned once, inside the lock in Instance.
        /// </summary>
        private static CpsServerice _instance = null;
        /// <summary>
        /// Lock object that guards the first creation of the shared instance.
        /// </summary>
        private static object thisLock = new object();

        /// <summary>
        /// Size of the buffers that receive and carry the device random value during the license
        /// handshake.
        /// </summary>
        const int RandomLen = 10;
        /// <summary>
        /// Secure region ID the license is written to. ReadDetailInfo also compares the numeric
        /// value of the requested info item with it to decide whether to decode license feature
        /// bits instead of text.
        /// </summary>
        const int SecureFileRegionLicense = 512;
        /// <summary>
        /// Pack size in bytes that is requested in the file-read header and used to split incoming
        /// files into packs; the write paths use their own local pack sizes.
        /// </summary>
        const int MTU = 1024;
        #endregion

        #region 属性
        /// <summary>
        /// Double-checked locking. The outer null test skips the lock once the instance exists; the
        /// inner test stops two threads that both passed the outer test from creating two
        /// instances.
        /// </summary>
        public static CpsServerice Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (thisLock)
                    {
                        if (_instance == null)
                        {
                            _instance = new CpsServerice();
                        }
                    }
                }
                return _instance;
            }
        }
        #endregion

        #region 公共方法

        /// <summary>
        /// Detaches every current subscriber of ServiceStateHandler, which leaves the event null.
        /// </summary>
        public void ClearServiceStateHandler()
        {
            if (ServiceStateHandler != null)
            {
                // GetInvocationList returns a snapshot array, so removing handlers from the event
                // while iterating over that array does not disturb the loop.
                Delegate[] eventDelegates = this.ServiceStateHandler.GetInvocationList();
                if (eventDelegates != null && eventDelegates.Any())
                {
                    eventDelegates.ToList().ForEach(x => this.ServiceStateHandler -= x as EventHandler<ServiceStateEventArgs>);
                }
            }
        }
        #endregion

        /// <summary>
        /// Receives progress and status updates from the Output helpers: a state and a channel ID
        /// and, depending on the overload, a message or a total and an index.
        /// </summary>
        public event EventHandler<ServiceStateEventArgs> ServiceStateHandler;
        /// <summary>
        /// Raises the event only when there is at least one subscriber; with none, Output calls
        /// have no effect.
        /// </summary>
        void OnServiceStateHandler(object sender, ServiceStateEventArgs e)
        {
            if (this.ServiceStateHandler != null)
            {
                this.ServiceStateHandler(sender, e);
            }
        }

        ResultCode ReadRadioData(Guid channelId, List<ParamStore> allStore)
        {
            if (allStore == null)
            {
                return ResultCode.InputDataError;
            }
            ResultCode result = ResultCode.UnKnownException;
            List<int> fileIds = new List<int>();
            foreach (DBFile item in DataBaseAdapter.Instance.Files)
            {
                fileIds.Add(item.Id);
            }
            return result;
        }

        /// <summary>
        /// Connects to the device and asks it to enter read mode (flag 0) or write mode (any other
        /// flag). On success it returns the device's own result and leaves the channel connected in
        /// that mode; failures are mapped to specific codes and disconnect the channel.
        /// </summary>
        public CommandResult IsNeedPassword(DeviceBase dev, int flag = 0)
        {
            try
            {
                // Returns PORT_NOT_FOUND at once unless one of the ports enumerated by UartChannel
                // matches the device name exactly, using a case-sensitive string compare.
                if (!UartChannel.EnumPort().ToList().Exists(x => string.Compare(x, dev.Name) == 0))
                {
                    return CommandResult.PORT_NOT_FOUND;
                }
                ApplicationChannel myAppChn = null;
                // Reuses the device's existing channel when it has one, so an already open session
                // is kept. Otherwise it opens a new UART channel on the named port at 115200 baud.
                if (dev.Channel == null)
                {
                    myAppChn = new ApplicationChannel(new UartChannel(dev.Name, 115200));
                }
                else
                {
                    myAppChn = dev.Channel;
                }
                //connect device
                LogBuilder.Logger.Info("connecting...");
                // Connect is attempted only when the channel is not already connected. A failed
                // connect raises a Finished state carrying the CONNECT_FAIL text rather than a
                // Failed state.
                if (!myAppChn.IsConnected)
                {
                    if (myAppChn.Connect() != AppProtocolDefine.AP_ERROR.AP_SUCCESS)
                    {
                        CommandResult reslut = CommandResult.CONNECT_FAIL;
                        Output(myAppChn.ChannelId, CommandResult.CONNECT_FAIL.ToString(), ReadWriteRcdbState.Finished);
                        return reslut;
                    }
                }

                //enter read mode 
                ResponseData response = null;

                // The flag convention chooses the enter command: 0 means read mode and any other
                // value means write mode. CheckPassword uses the same convention, so both calls
                // should get the same flag within one session.
                if (flag == 0)
                {
                    response = myAppChn.SendCommand(new EnterReadModeCommand());
                }
                else
                {
                    response = myAppChn.SendCommand(new EnterWriteModeCommand());
                }

                // Only a non-null response that carries a non-success result is handled as an
                // error here; a null response falls through to the final return.
                if (response != null && (response.Result != CommandResult.C_SUCCESS))
                {
                    CommandResult resoult = response.Result;
                    // ErrorCode is matched against CommandCode members. CPSData maps to
                    // READ_STRING_CPS_FAIL, NOACK maps to ENTER_CONSOLE_MODE_FAIL, and any other
                    // code maps to the read-mode or write-mode failure chosen by flag.
                    if (response.ErrorCode == (int)CommandCode.CPSData)
                    {
                        resoult = CommandResult.READ_STRING_CPS_FAIL;
                    }
                    else if (response.ErrorCode == (int)CommandCode.NOACK)
                    {
                        resoult = CommandResult.ENTER_CONSOLE_MODE_FAIL;
                    }
                    else{
                        LogBuilder.Logger.Info("Check need password failed, error code:" + response.ErrorCode.ToString());
                        resoult = (flag == 0) ? CommandResult.ENTER_READ_MODE_FAIL : CommandResult.ENTER_WRITE_MODE_FAIL;
                    }

                    // A rejected mode entry closes the channel, so the next call starts with a
                    // fresh connect.
                    myAppChn.Disconnect();
                    return resoult;
                }

                // On success the channel stays connected and in the requested mode, so
                // CheckPassword, or a transfer with hasEnterCPSMode set, can continue on the same
                // session. A null response yields the mode failure and does not disconnect.
                return (response == null) ? ((flag == 0) ? CommandResult.ENTER_READ_MODE_FAIL : CommandResult.ENTER_WRITE_MODE_FAIL) : response.Result;
            }
            catch (Exception ex)
            {
                LogBuilder.Logger.Error("[Exception] Check need password failed,exception:" + ex.Message, ex);
            }

            // Reached only after an exception has been logged; the channel is left in whatever
            // state it had reached.
            return (flag == 0) ? CommandResult.ENTER_READ_MODE_FAIL : CommandResult.ENTER_WRITE_MODE_FAIL;
        }

        /// <summary>
        /// Sends the read-mode password (flag 0) or the write-mode password (any other flag) over
        /// the device's channel, connecting first if needed. A success result is returned with the
        /// channel still open. A rejection disconnects, and rejections, a null response and
        /// exceptions are all reported as CPS_PASSWORD_EMPTY.
        /// </summary>
        public CommandResult CheckPassword(DeviceBase dev, string password, int flag = 0)
        {
            try
            {
                if (!UartChannel.EnumPort().ToList().Exists(x => string.Compare(x, dev.Name) == 0))
                {
                    return CommandResult.PORT_NOT_FOUND;
                }
                ApplicationChannel myAppChn = null;
                if (dev.Channel == null)
                {
                    myAppChn = new ApplicationChannel(new UartChannel(dev.Name, 115200));
                }
                else
                {
                    myAppChn = dev.Channel;
                }
                //connect device
                LogBuilder.Logger.Info("connecting...");
                if (!myAppChn.IsConnected)
                {
                    if (myAppChn.Connect() != AppProtocolDefine.AP_ERROR.AP_SUCCESS)
                    {
                        CommandResult reslut = CommandResult.CONNECT_FAIL;
                        Output(myAppChn.ChannelId, CommandResult.CONNECT_FAIL.ToString(), ReadWriteRcdbState.Finished);
                        return reslut;
                    }
                }

                ResponseData response = null;

                CommandBase command;
                if (flag == 0)
                {
                    command = new SendReadCPSPasswordCommand(password);
                }
                else
                {
                    command = new SendWriteCPSPasswordCommand(password);
                }
                response = myAppChn.SendCommand(command);

                // A rejection raises a Failed state event before disconnecting. The device error
                // code is only logged, not returned.
                if (response != null && (response.Result != CommandResult.C_SUCCESS))
                {
                    Output(myAppChn.ChannelId, ReadWriteRcdbState.Failed);
                    LogBuilder.Logger.Info("check password, error code:" + response.ErrorCode.ToString());
                    myAppChn.Disconnect();
                    return CommandResult.CPS_PASSWORD_EMPTY;
                }
                return (response == null) ? CommandResult.CPS_PASSWORD_EMPTY : response.Result;
            }
            catch (Exception ex)
            {
                LogBuilder.Logger.Error("[Exception] CheckPassword Failed,exception:" + ex.Message, ex);
            }

            return CommandResult.CPS_PASSWORD_EMPTY;
        }

        /// <summary>
        /// Sends a reset command to the device, connecting first if needed, and disconnects
        /// afterwards whether or not the reset was accepted.
        /// </summary>
        public CommandResult ResetDevice(DeviceBase dev)
        {
            try
            {
                if (!UartChannel.EnumPort().ToList().Exists(x => string.Compare(x, dev.Name) == 0))
                {
                    return CommandResult.PORT_NOT_FOUND;
                }
                ApplicationChannel myAppChn = null;
                if (dev.Channel == null)
                {
                    myAppChn = new ApplicationChannel(new UartChannel(dev.Name, 115200));
                }
                else
                {
                    myAppChn = dev.Channel;
                }
                //connect device
                LogBuilder.Logger.Info("connecting...");
                if (!myAppChn.IsConnected)
                {
                    if (myAppChn.Connect() != AppProtocolDefine.AP_ERROR.AP_SUCCESS)
                    {
                        CommandResult reslut = CommandResult.CONNECT_FAIL;
                        Output(myAppChn.ChannelId, CommandResult.CONNECT_FAIL.ToString(), ReadWriteRcdbState.Finished);
                        return reslut;
                    }
                }

                ResponseData response = null;

                // Any result other than C_SUCCESS, and a missing response, are reported as
                // CPS_RESET_DEV_FAIL.
                response = myAppChn.SendCommand(new ResetCommand());

                if (response == null || (response.Result != CommandResult.C_SUCCESS))
                {
                    LogBuilder.Logger.Info("send reset command failed, error code:" + response.ErrorCode.ToString());

                    myAppChn.Disconnect();
                    return CommandResult.CPS_RESET_DEV_FAIL;
                }
                LogBuilder.Logger.Info("set rest command success");
                // On success the channel is closed and the device's own result, C_SUCCESS, is
                // returned.
                myAppChn.Disconnect();
                return response.Result;
            }
            catch (Exception ex)
            {
                LogBuilder.Logger.Error("[Exception] Reset device failed,exception:" + ex.Message, ex);
                return CommandResult.CPS_RESET_DEV_FAIL;
            }

        }
        #region 读取RCDB

        /// <summary>
        /// Reads the product's NB configuration files from the device and parses them into
        /// ParamStore objects. The returned code is the result of the read step, not of parsing.
        /// </summary>
        public CommandResult ReadParamStoresData(DeviceBase Device, ProductType productType, out List<ParamStore> paramStores,bool hasEnterCPSMode = false)
        {

            CommandResult reslut = CommandResult.UnKnownException;
            // paramStores is set up front because it is an out parameter. It is replaced only by a
            // non-null parse result, so callers always get a list and never null.
            paramStores = new List<ParamStore>();

            try
            {
                List<Rcdb2> rcdbs = null;
                // ReadRCDBData can return a failure code together with a partly filled list
                // holding the files read before the one that failed. That is why the code below
                // still parses whatever list came back.
                reslut = Instance.ReadRCDBData(Device, out rcdbs, productType,hasEnterCPSMode);
                if (reslut != CommandResult.SUCCESS)
                {
                    LogBuilder.Logger.Error("[error]read rcdbs failed：" + reslut.ToString());
                }
                if (null != rcdbs)
                {
                    LogBuilder.Logger.Info("[Info]read files counts: " + rcdbs.Count.ToString());
                }
                else
                {
                    LogBuilder.Logger.Error("[error]read rcdbs is null");
                    return reslut;
                }
                
                int failedTotalCount = 0;
                // Only keys of this product type that are flagged as NB files go to the parser,
                // which matches the file set GetNBFileIds picks for the read step.
                List<ParamStoreKey> keysList = ProductManager.Instance.AllKeys.FindAll(x => { return (x.ProductType == (int)productType) && (x.IsNBFile == true); });
                // The parser receives the key list, a file-ID lookup and a factory that builds
                // each ParamStore. failedTotalCount is passed by reference for the parser's
                // failure count and is not examined here.
                List<ParamStore> paramStoreList = DataParserService.Instance.ParseRcdbList(rcdbs,keysList, ProductManager.Instance.GetFileIds, ParamStoreFactory.CreateParamStore, ref failedTotalCount);
                if (null != paramStoreList)
                {
                    paramStores = paramStoreList;
                    LogBuilder.Logger.Info("[Info]ParseRcdbList files counts: " + paramStoreList.Count.ToString());
                }
                else
                {
                    LogBuilder.Logger.Error("[Error]ParseRcdbList file is null.");
                }
            }
            catch (Exception ex)
            {
                // Exceptions from parsing are logged and swallowed; the method then returns the
                // read result that was already set.
                LogBuilder.Logger.Error("[error]read rcdbs failed：" + ex?.ToString());
            }

            return reslut;
        }

        /// <summary>
        /// Same flow as ReadParamStoresData, except that the files are transferred with both ends
        /// switched to 921600 baud for the length of the read.
        /// </summary>
        public CommandResult ReadParamStoresDataHighBaudRate(DeviceBase Device, ProductType productType, out List<ParamStore> paramStores, bool hasEnterCPSMode = false)
        {

            CommandResult reslut = CommandResult.UnKnownException;
            paramStores = new List<ParamStore>();

            try
            {
                List<Rcdb2> rcdbs = null;
                reslut = Instance.ReadRCDBDataHighBaudRate(Device, out rcdbs, productType, hasEnterCPSMode);
                if (reslut != CommandResult.SUCCESS)
                {
                    LogBuilder.Logger.Error("[error]read rcdbs failed：" + reslut.ToString());
                }
                if (null != rcdbs)
                {
                    LogBuilder.Logger.Info("[Info]read files counts: " + rcdbs.Count.ToString());
                }
                else
                {
                    LogBuilder.Logger.Error("[error]read rcdbs is null");
                    return reslut;
                }

                int failedTotalCount = 0;
                List<ParamStoreKey> keysList = ProductManager.Instance.AllKeys.FindAll(x => { return (x.ProductType == (int)productType) && (x.IsNBFile == true); });
                List<ParamStore> paramStoreList = DataParserService.Instance.
                    ParseRcdbList(rcdbs, keysList, ProductManager.Instance.GetFileIds,
                    ParamStoreFactory.CreateParamStore, ref failedTotalCount);
                if (null != paramStoreList)
                {
                    paramStores = paramStoreList;
                    LogBuilder.Logger.Info("[Info]ParseRcdbList files counts: " + paramStoreList.Count.ToString());
                }
                else
                {
                    LogBuilder.Logger.Error("[Error]ParseRcdbList file is null.");
                }
            }
            catch (Exception ex)
            {
                LogBuilder.Logger.Error("[error]read rcdbs failed：" + ex?.ToString());
            }

            return reslut;
        }

        /// <summary>
        /// Reads the raw Rcdb2 files without parsing them. ReadRCDBData's result is normally passed
        /// straight through; the initial READ_FILE_ID_FILTER_EMPTY is returned only if that call
        /// throws.
        /// </summary>
        public CommandResult ReadParamStoresDataUpgrade(DeviceBase Device, ProductType productType, out List<Rcdb2> rcdbs,bool hasEnterCPSMode = false)
        {
            CommandResult reslut = CommandResult.READ_FILE_ID_FILTER_EMPTY;
            // The out list starts empty but is replaced by ReadRCDBData's output. That output is
            // null when the read stopped before any file was attempted, such as on a missing port
            // or an empty file list.
            rcdbs = new List<Rcdb2>();
            try
            {
                reslut = Instance.ReadRCDBData(Device, out rcdbs, productType, hasEnterCPSMode);
                if (reslut != CommandResult.SUCCESS)
                {
                    LogBuilder.Logger.Error("[error]read rcdbs failed：" + reslut.ToString());
                }
                if (null != rcdbs)
                {
                    LogBuilder.Logger.Info("[Info]read files counts: " + rcdbs.Count.ToString());
                }
                else
                {
                    LogBuilder.Logger.Error("[error]read rcdbs is null");
                    return reslut;
                }
            }
            catch (Exception ex)
            {
                LogBuilder.Logger.Error("[error]read rcdbs failed：" + ex?.ToString());
            }
           
            return reslut;
        }
        #endregion


        #region 写入授权文件

        /// <summary>
        /// Writes a license to the device's secure region. It runs the random-value handshake,
        /// reads the license file, decrypts it, pads it to a 64-byte boundary, appends a two-byte
        /// checksum, encrypts the result with the device random value and sends it as a secure
        /// file. The steps must run in this order because the encryption step uses the random value
        /// that the handshake produced.
        /// </summary>
        public CommandResult WriteLicenseFile(DeviceBase device, string licensePath)
        {
            // Buffer that AuthorityRandom fills with the device random value. It is later passed
            // as the first argument to EncryptData.
            byte[] randomValue = new byte[RandomLen];
            CommandResult reslut = CommandResult.UnKnownException;

            int randomValueLen = 0;
            // AuthorityRandom fills randomValue and, on success, leaves the channel connected; the
            // later WriteSecureFile call on device.Channel relies on that.
            reslut = AuthorityRandom(device, randomValue, ref randomValueLen);
            if (reslut != CommandResult.SUCCESS)
            {
                return reslut;
            }

            //读取License文件
            byte[] data = ReadLicenseFile(licensePath);

            // The license file must be exactly 285 bytes and its decrypted form exactly 162 bytes.
            // Any other size returns DATA_LEN_ERROR before anything is written to the device.
            int dataLen = data.Length;

            //判断dataLen长度
            if (dataLen != 285)
            {
                return CommandResult.DATA_LEN_ERROR;
            }

            //解密FCR
            byte[] licenseDataTemp = KeyEncryptHelper.GetInstance.DecryptFCRData(data, (ushort)dataLen);

            int licenseLenTemp = licenseDataTemp.Length;

            //判断licenseLenTemp长度
            if (licenseLenTemp != 162)
            {
                return CommandResult.DATA_LEN_ERROR;
            }

            //对齐数据
            int licenseLen = licenseLenTemp + (64 - (licenseLenTemp % 64));
            // Padding example: 162 % 64 = 34, so 64 - 34 = 30 bytes are added, giving 192. The new
            // array supplies zeros after the 162 copied bytes.
            byte[] licensenData = new byte[licenseLen];
            Array.Copy(licenseDataTemp, licensenData, licenseLenTemp);

            //计算校验
            byte[] checkBytes = BitConverter.GetBytes(KeyEncryptHelper.GetInstance.CalcSecureCheckSum(licensenData, licenseLen));

            //校验和Append在Data的后面
            int licenseDataLen = licenseLen + 2;
            // The checksum is computed over the padded 192 bytes. Only the first two bytes of
            // BitConverter's output, which follow the machine's byte order, are appended, giving
            // 194 bytes.
            byte[] licenseData = new byte[licenseDataLen];
            Array.Copy(licensenData, licenseData, licenseLen);
            // Places the two checksum bytes directly after the padded data, at offset 192.
            Array.Copy(checkBytes, 0, licenseData, licenseLen, 2);

            //加密License
            byte[] licenseDataEncry = KeyEncryptHelper.GetInstance.EncryptData(randomValue, licenseData, (ushort)licenseDataLen);

            //写入License到手台
            int licenseDataLenEncry = licenseDataLen;

            //新增写入太密区
            int secureFileRegion = SecureFileRegionLicense;

            // The encrypted buffer is sent to region 512 with the plaintext length of 194 as its
            // size, so EncryptData is expected to return as many bytes as it was given.
            reslut = WriteSecureFile(device.Channel, licenseDataEncry, licenseDataLenEncry, secureFileRegion);

            // The channel is closed after the write whatever its result, which ends the session
            // the handshake opened.
            device.Channel.Disconnect();

            return reslut;
        }

        /// <summary>
        /// Sends a buffer to a secure region. It first sends a header that announces the region,
        /// the size and a 1400-byte pack size, then sends 1-based packs. A null response is never
        /// treated as failure here; only a non-null response with a non-success result stops the
        /// transfer.
        /// </summary>
        CommandResult WriteSecureFile(ApplicationChannel channel, byte[] licenseData, int licenseDataLen, int regionId)
        {
            int fileid = regionId;
            int fileSize = licenseDataLen;
            // Secure-file packs are 1400 bytes, larger than the 1024 bytes used for configuration
            // and upgrade files.
            ushort mtu = 1400;

            //写文件头
            LogBuilder.Logger.Info("write secure file(" + fileid.ToString() + "size: " + fileSize.ToString() + ") head...");
            WriteSecureFileHeadCommand headCommand = new WriteSecureFileHeadCommand((ushort)fileid, (uint)fileSize, mtu);
            ResponseData headReponse = channel.SendCommand(headCommand);
            if (headReponse != null && (headReponse.Result != CommandResult.C_SUCCESS))
            {
                return CommandResult.INOUT_HEAD_FAIL;
            }

            //计算发送次数，以设定的MTU为步长
            int packCount = 0;
            int packMTU = 0;
            // Pack split example: 194 bytes give packCount 1 and a 194-byte last pack, so the loop
            // sends nothing and only the final pack goes out. 3000 bytes give packCount 3 and a
            // 200-byte last pack.
            if (fileSize % mtu == 0)
            {
                packCount = fileSize / mtu;
                packMTU = mtu;
            }
            else
            {
                packCount = fileSize / mtu + 1;
                packMTU = fileSize % mtu;
            }

            //写文件内容
            WriteSecureFilePackCommand packCommand = new WriteSecureFilePackCommand();
            byte[] data = null;

            //分次发送数据
            for (int i = 1; i < packCount; i++)
            {
                // Packs 1 to packCount-1 are full 1400-byte slices starting at (index-1)*1400; for
                // 3000 bytes those are offsets 0 and 1400.
                data = new byte[mtu];
                Array.Copy(licenseData, (i - 1) * mtu, data, 0, mtu);

                // A single command object is reused, so PackIndex and Data are overwritten before
                // each send.
                packCommand.PackIndex = i;
                packCommand.Data = data;
                LogBuilder.Logger.Info("write secure file(" + fileid.ToString() + ") pack: " + packCommand.PackIndex.ToString() + "/" + packCount.ToString() + "...");
                headReponse = channel.SendCommand(packCommand);
                if (headReponse != null && (headReponse.Result != CommandResult.C_SUCCESS))
                {
                    return CommandResult.INOUT_DATA_FALL;
                }
            }

            //发送末包数据
            data = new byte[packMTU];
            // The last pack starts at (packCount-1)*1400, for example offset 2800 for the final
            // 200 bytes of a 3000-byte buffer. When the size is an exact multiple of 1400, the
            // last pack is a full one.
            Array.Copy(licenseData, (packCount - 1) * mtu, data, 0, packMTU);
            packCommand.PackIndex = packCount;
            packCommand.Data = data;
            LogBuilder.Logger.Info("write secure file(" + fileid.ToString() + ") pack: " + packCommand.PackIndex.ToString() + "/" + packCount.ToString() + "...");
            headReponse = channel.SendCommand(packCommand);
            if (headReponse != null && (headReponse.Result != CommandResult.C_SUCCESS))
            {
                return CommandResult.INOUT_DATA_FALL;
            }

            return CommandResult.SUCCESS;
        }

        /// <summary>
        /// Reads a whole file into an array sized from the stream length. It loops because Read may
        /// return fewer bytes than requested, and a Read that returns 0 ends the loop early,
        /// leaving any remaining bytes as zero.
        /// </summary>
        byte[] ReadLicenseFile(string licensePath)
        {
            byte[] data;
            using (FileStream stream = File.OpenRead(licensePath))
            {
                //初始化指定大小的字节数组
                data = new byte[stream.Length];
                //循环读取文件流内容
                int length = (int)stream.Length;
                int offset = 0;
                while (length > 0)
                {
                    //返回实际读取的字节数
                    int readCount = stream.Read(data, offset, length);
                    if (readCount == 0)//说明已经到达流的末尾，即所有数据已经读取完成
                    {
                        break;
                    }
                    offset += readCount;
                    length -= readCount;
                }
            }
            return data;
        }

        #endregion

        #region 读取随机数

        /// <summary>
        /// Challenge-response with the device. It requests a random value, copies that value to
        /// outData and its length to outDataLen, encrypts it locally and sends the encrypted form
        /// back for the device to check. Success leaves the channel connected; a rejection or an
        /// exception disconnects.
        /// </summary>
        CommandResult AuthorityRandom(DeviceBase dev, byte[] outData, ref int outDataLen)
        {
            if (!UartChannel.EnumPort().ToList().Exists(x => string.Compare(x, dev.Name) == 0))
            {
                return CommandResult.PORT_NOT_FOUND;
            }

            ApplicationChannel myAppChn = null;
            if (dev.Channel == null)
            {
                myAppChn = new ApplicationChannel(new UartChannel(dev.Name, 115200));
            }
            else
            {
                myAppChn = dev.Channel;
            }


            // Buffer of RandomLen bytes that is replaced by the array GetRandomValue returns.
            byte[] randomValue = new byte[RandomLen];

            //connect device
            try
            {
                LogBuilder.Logger.Info("connecting...");
                if (!myAppChn.IsConnected)
                {
                    if (myAppChn.Connect() != AppProtocolDefine.AP_ERROR.AP_SUCCESS)
                    {
                        return CommandResult.CONNECT_FAIL;
                    }
                }

                {
                    //直接获取随机值
                    LogBuilder.Logger.Info("get random value start...");
                    ResponseData response = null;
                    RandomCommand randCommand = new RandomCommand();
                    response = myAppChn.SendCommand(randCommand);

                    // Result is compared with zero here rather than with a named value. A null
                    // response skips this branch and goes on to GetRandomValue.
                    if (response != null && (response.Result != 0))
                    {
                        LogBuilder.Logger.Info("get random value fail, error code:" + response.ErrorCode.ToString());
                        myAppChn.Disconnect();
                        return CommandResult.AUTHORITY_RANDOM;
                    }

                    LogBuilder.Logger.Info("get rando value success");

                    //获取随机数
                    randomValue = randCommand.GetRandomValue(response);
                    int randomLen = randomValue.Length;

                    // outDataLen is taken from the length actually returned, so outData must be at
                    // least that long for the copy to succeed.
                    outDataLen = randomLen;
                    Array.Copy(randomValue, outData, randomLen);

                    //加密随机值
                    byte[] randomValueEncryption = new byte[RandomLen];
                    // The only failure checked for the encryption step is a null return from the
                    // helper.
                    randomValueEncryption = KeyEncryptHelper.GetInstance.GetEncryptSecurityRandomValue(randomValue, (ushort)randomLen);

                    if (randomValueEncryption == null)
                    {
                        LogBuilder.Logger.Info("get encrypt random value fail");
                        myAppChn.Disconnect();
                        return CommandResult.AUTHORITY_RANDOM;
                    }

                    // The check command carries the encrypted value together with the length of
                    // the plain value.
                    CheckRandomCommand checkRandCommand = new CheckRandomCommand(randomValueEncryption, randomLen);

                    response = myAppChn.SendCommand(checkRandCommand);

                    if (response != null && (response.Result != 0))
                    {
                        LogBuilder.Logger.Info("check random value fail, error code:" + response.ErrorCode.ToString());
                        myAppChn.Disconnect();
                        return CommandResult.AUTHORITY_RANDOM;
                    }

                    LogBuilder.Logger.Info("check random value success");

                }

                // The handshake has passed at this point; the channel is deliberately left open
                // for the caller's next command.
                return CommandResult.SUCCESS;
            }
            catch (Exception ex)
            {
                // Any exception in the handshake closes the channel and returns UnKnownException.
                myAppChn.Disconnect();
                LogBuilder.Logger.Info("Authority random Fail : " + ex.Message);
                return CommandResult.UnKnownException;
            }
        }
        #endregion


        #region 读取Rcdb文件

        /// <summary>
        /// Reads the product's NB files from a named port through a newly opened 115200-baud
        /// channel that is attached to no device object, and always enters read mode itself. A
        /// missing port returns PORT_NOT_FOUND, an empty file list READ_FILE_ID_FILTER_EMPTY, and
        /// an exception READ_FILE_FAIL.
        /// </summary>
        CommandResult ReadRCDBData(string portName, out List<Rcdb2> rcdbs, ProductType productType)
        {
            rcdbs = null;
            try
            {
                if (!UartChannel.EnumPort().ToList().Exists(x => string.Compare(x, portName) == 0))
                {
                    return CommandResult.PORT_NOT_FOUND;
                }
                ApplicationChannel myAppChn = new ApplicationChannel(new UartChannel(portName, 115200));

                //获取文件ID表
                List<int> filesId = ProductManager.Instance.GetNBFileIds(productType);

                // A null or empty ID list stops here, before any connection is made.
                if (null == filesId || 0 >= filesId.Count)
                {
                    LogBuilder.Logger.Error("[Error]Do not read any file.");
                    return CommandResult.READ_FILE_ID_FILTER_EMPTY;
                }
                return ReadRCDBData(myAppChn, filesId, out rcdbs);

            }
            catch (Exception ex)
            {
                LogBuilder.Logger.Error("[Exception] Read File Failed,exception:" + ex.Message, ex);
            }

            return CommandResult.READ_FILE_FAIL;
        }

        /// <summary>
        /// Device-based variant. It reuses the device's channel when present and skips entering
        /// read mode when the caller has already done so (hasEnterCPSMode), for example after
        /// IsNeedPassword and CheckPassword.
        /// </summary>
        CommandResult ReadRCDBData(DeviceBase dev, out List<Rcdb2> rcdbs, ProductType productType, bool hasEnterCPSMode=false)
        {
            rcdbs = null;
            try
            {
                if (!UartChannel.EnumPort().ToList().Exists(x => string.Compare(x, dev.Name) == 0))
                {
                    return CommandResult.PORT_NOT_FOUND;
                }
                ApplicationChannel myAppChn = null;
                if (dev.Channel == null)
                {
                    myAppChn = new ApplicationChannel(new UartChannel(dev.Name, 115200));
                }
                else
                {
                    myAppChn = dev.Channel;
                }
                //获取文件ID表
                List<int> filesId = ProductManager.Instance.GetNBFileIds(productType);

                // With no file IDs the channel is disconnected, which also closes any session the
                // caller opened earlier.
                if (null == filesId || 0 >= filesId.Count)
                {
                    LogBuilder.Logger.Error("[Error]Do not read any file.");
                    myAppChn.Disconnect();

                    return CommandResult.READ_FILE_ID_FILTER_EMPTY;
                }
                return ReadRCDBData(myAppChn, filesId, out rcdbs,hasEnterCPSMode);

            }
            catch (Exception ex)
            {
                LogBuilder.Logger.Error("[Exception] Read File Failed,exception:" + ex.Message, ex);
            }

            return CommandResult.READ_FILE_FAIL;
        }

        /// <summary>
        /// Core read sequence over one channel: connect if needed, enter read mode unless already
        /// entered, read each listed file in list order, exit the mode, disconnect. rcdbs becomes
        /// non-null once mode handling succeeds, and after a file failure it holds the files read
        /// before that file.
        /// </summary>
        CommandResult ReadRCDBData(ApplicationChannel channel, List<int> filesID, out List<Rcdb2> rcdbs, bool hasEnterCPSMode = false)
        {
            rcdbs = null;

            //第一步、连接设备
            try
            {
                LogBuilder.Logger.Info("connecting...");
                if (!channel.IsConnected)
                {
                    if (channel.Connect() != AppProtocolDefine.AP_ERROR.AP_SUCCESS)
                    {
                        CommandResult reslut = CommandResult.CONNECT_FAIL;
                        Output(channel.ChannelId, CommandResult.CONNECT_FAIL.ToString(), ReadWriteRcdbState.Finished);
                        return reslut;
                    }
                }

                //第一点五步 切换进入CPS模式
                Output(channel.ChannelId, ReadWriteRcdbState.None);
                LogBuilder.Logger.Info("enter read mode...");
                // A None state is raised before mode handling. With hasEnterCPSMode true no mode
                // command is sent, and a null response to the enter command is also taken as
                // success.
                if (!hasEnterCPSMode)
                {
                    ResponseData enterModeResp = channel.SendCommand(new EnterReadModeCommand());

                    if (enterModeResp != null && (enterModeResp.Result != CommandResult.C_SUCCESS))
                    {
                        Output(channel.ChannelId, ReadWriteRcdbState.Failed);
                        LogBuilder.Logger.Info("enter mode fail, error code:" + enterModeResp.ErrorCode.ToString());
                        channel.Disconnect();
                        return CommandResult.ENTER_READ_MODE_FAIL;
                    }
                    LogBuilder.Logger.Info("enter mode success");
                }
                else
                {
                    LogBuilder.Logger.Info("enter mode success");
                }
               

                //第二步、 读内容

                rcdbs = new List<Rcdb2>();
                foreach (int fileId in filesID)
                {
                    Rcdb2 curRcdb = null;
                    // ReadRcdbFile reports success as C_SUCCESS, which is the value tested here.
                    CommandResult result = ReadRcdbFile(channel, fileId, ref curRcdb);

                    // On a file failure the mode is exited before disconnecting, so the device is
                    // not left in read mode. READ_FILE_FAIL (a pack error or a wrong pack length)
                    // is sent with reason NOACK; anything else, such as a header failure, is sent
                    // with reason Normal.
                    if (result != CommandResult.C_SUCCESS)
                    {
                        //退出模式,以免后续操作不了
                        channel.SendCommand(new ExitModeCommand(ExitModeStatus.ModeNormal,
                            (CommandResult.READ_FILE_FAIL == result) ? ExitModeReason.NOACK : ExitModeReason.Normal));

                        channel.Disconnect();

                        Output(channel.ChannelId, result.ToString(), ReadWriteRcdbState.Failed);
                        LogBuilder.Logger.Info("Read RCDB Data Fail : " + result.ToString() + ",FileID : " + fileId.ToString());
                        return result;
                    }

                    //添加读取进度输出
                    rcdbs.Add(curRcdb);
                    // Progress uses the number of files read so far. With 5 IDs, the third success
                    // reports total 5 and index 3.
                    Output(channel.ChannelId, ReadWriteRcdbState.Runing, filesID.Count, rcdbs.Count);

                    LogBuilder.Logger.Info("Read RCDB Data Success , FileID : " + fileId.ToString());

                }
                  

                //第三步、 退出

                ResponseData resp = channel.SendCommand(new ExitModeCommand(ExitModeStatus.ModeNormal, ExitModeReason.Normal));
                // A failed exit overwrites the response's Result with EXIT_MODE_FAIL and returns
                // it, after disconnecting and raising a Failed event.
                if (resp.Result != CommandResult.C_SUCCESS)
                {
                    channel.Disconnect();

                    Output(channel.ChannelId, ReadWriteRcdbState.Failed);
                    LogBuilder.Logger.Info("exit mode fail, error code:" + resp.ErrorCode.ToString());
                    resp.Result = CommandResult.EXIT_MODE_FAIL;
                    return resp.Result;                   

                }
                LogBuilder.Logger.Info("exit mode success");

                channel.Disconnect();

                Output(channel.ChannelId, ReadWriteRcdbState.Finished);
                // On success this returns the device's exit-mode result, which is C_SUCCESS here.
                return resp.Result;
            }
            catch (Exception ex)
            {
                // An exception from any step closes the channel without sending exit mode and
                // returns UnKnownException.
                channel.Disconnect();

                LogBuilder.Logger.Info("Read RCDB Data Fail : " + ex.Message);
                return CommandResult.UnKnownException;
            }
        }

        /// <summary>
        /// High-baud counterpart of the device-based ReadRCDBData. It uses the same port check,
        /// channel reuse and file list, then hands off to ReadRCDBDataHighBaudrate.
        /// </summary>
        CommandResult ReadRCDBDataHighBaudRate(DeviceBase dev, out List<Rcdb2> rcdbs, ProductType productType, bool hasEnterCPSMode = false)
        {
            rcdbs = null;
            try
            {
                if (!UartChannel.EnumPort().ToList().Exists(x => string.Compare(x, dev.Name) == 0))
                {
                    return CommandResult.PORT_NOT_FOUND;
                }
                ApplicationChannel myAppChn = null;
                if (dev.Channel == null)
                {
                    myAppChn = new ApplicationChannel(new UartChannel(dev.Name, 115200));
                }
                else
                {
                    myAppChn = dev.Channel;
                }
                //获取文件ID表
                List<int> filesId = ProductManager.Instance.GetNBFileIds(productType);

                if (null == filesId || 0 >= filesId.Count)
                {
                    LogBuilder.Logger.Error("[Error]Do not read any file.");
                    myAppChn.Disconnect();

                    return CommandResult.READ_FILE_ID_FILTER_EMPTY;
                }

                return ReadRCDBDataHighBaudrate(myAppChn, filesId, out rcdbs, hasEnterCPSMode);

            }
            catch (Exception ex)
            {
                LogBuilder.Logger.Error("[Exception] Read File Failed,exception:" + ex.Message, ex);
            }

            return CommandResult.READ_FILE_FAIL;
        }

        /// <summary>
        /// Same sequence as the normal-speed reader, with ChangeBaudrate(921600) right after
        /// connecting and a switch back to 115200 on every exit after that point, including the
        /// exception path. A failed switch back is only logged, so the caller still sees the
        /// transfer result.
        /// </summary>
        CommandResult ReadRCDBDataHighBaudrate(ApplicationChannel channel, List<int> filesID, out List<Rcdb2> rcdbs, bool hasEnterCPSMode = false)
        {
            rcdbs = null;
            CommandResult ChangeBaudResp;
            //第一步、连接设备
            try
            {
                LogBuilder.Logger.Info("connecting...");
                if (!channel.IsConnected)
                {
                    if (channel.Connect() != AppProtocolDefine.AP_ERROR.AP_SUCCESS)
                    {
                        CommandResult reslut = CommandResult.CONNECT_FAIL;
                        Output(channel.ChannelId, CommandResult.CONNECT_FAIL.ToString(), ReadWriteRcdbState.Finished);
                        return reslut;
                    }


                }
                // The speed change comes before entering read mode, so the mode command and all
                // file packs run at 921600. A failed change returns ChangeBaudrate's code with the
                // channel still connected at its previous speed.
                ChangeBaudResp = ChangeBaudrate(channel, 921600);
                if (ChangeBaudResp != CommandResult.C_SUCCESS)
                {
                    return ChangeBaudResp;
                }
                //第一点五步 切换进入CPS模式
                Output(channel.ChannelId, ReadWriteRcdbState.None);
                LogBuilder.Logger.Info("enter read mode...");

                if (!hasEnterCPSMode)
                {
                    ResponseData enterModeResp = channel.SendCommand(new EnterReadModeCommand());

                    if (enterModeResp != null && (enterModeResp.Result != CommandResult.C_SUCCESS))
                    {
                        Output(channel.ChannelId, ReadWriteRcdbState.Failed);
                        LogBuilder.Logger.Info("enter mode fail, error code:" + enterModeResp.ErrorCode.ToString());
                        // The speed is restored before disconnecting, so the device is back at
                        // 115200 for the next session.
                        ChangeBaudResp = ChangeBaudrate(channel, 115200);
                        if (ChangeBaudResp != CommandResult.C_SUCCESS)
                        {
                            LogBuilder.Logger.InfoFormat("change baudrate to {0} fail", 115200.ToString());
                        }
                        channel.Disconnect();
                        return CommandResult.ENTER_READ_MODE_FAIL;
                    }
                    LogBuilder.Logger.Info("enter mode success");
                }
                else
                {
                    LogBuilder.Logger.Info("enter mode success");
                }

                //第二步、 读内容

                rcdbs = new List<Rcdb2>();
                foreach (int fileId in filesID)
                {
                    Rcdb2 curRcdb = null;
                    CommandResult result = ReadRcdbFile(channel, fileId, ref curRcdb);

                    if (result != CommandResult.C_SUCCESS)
                    {
                        //退出模式,以免后续操作不了
                        channel.SendCommand(new ExitModeCommand(ExitModeStatus.ModeNormal,
                            (CommandResult.READ_FILE_FAIL == result) ? ExitModeReason.NOACK : ExitModeReason.Normal));

                        // After a failed file the order is: exit the mode at the high speed,
                        // restore 115200, then disconnect.
                        ChangeBaudResp = ChangeBaudrate(channel, 115200);
                        if (ChangeBaudResp != CommandResult.C_SUCCESS)
                        {
                            LogBuilder.Logger.InfoFormat("change baudrate to {0} fail", 115200.ToString());
                        }
                        channel.Disconnect();

                        Output(channel.ChannelId, result.ToString(), ReadWriteRcdbState.Failed);
                        LogBuilder.Logger.Info("Read RCDB Data Fail : " + result.ToString() + ",FileID : " + fileId.ToString());
                        return result;
                    }

                    //添加读取进度输出
                    rcdbs.Add(curRcdb);
                    Output(channel.ChannelId, ReadWriteRcdbState.Runing, filesID.Count, rcdbs.Count);

                    LogBuilder.Logger.Info("Read RCDB Data Success , FileID : " + fileId.ToString());

                }
                //第三步、 退出

                ResponseData resp = channel.SendCommand(new ExitModeCommand(ExitModeStatus.ModeNormal, ExitModeReason.Normal));
                if (resp.Result != CommandResult.C_SUCCESS)
                {
                    ChangeBaudResp = ChangeBaudrate(channel, 115200);
                    if (ChangeBaudResp != CommandResult.C_SUCCESS)
                    {
                        LogBuilder.Logger.InfoFormat("change baudrate to {0} fail", 115200.ToString());
                    }
                    channel.Disconnect();

                    Output(channel.ChannelId, ReadWriteRcdbState.Failed);
                    LogBuilder.Logger.Info("exit mode fail, error code:" + resp.ErrorCode.ToString());
                    resp.Result = CommandResult.EXIT_MODE_FAIL;
                    return resp.Result;

                }
                LogBuilder.Logger.Info("exit mode success");

                // Normal completion also restores 115200 before disconnecting; a failed restore
                // does not change the returned result.
                ChangeBaudResp = ChangeBaudrate(channel, 115200);
                if (ChangeBaudResp != CommandResult.C_SUCCESS)
                {
                    LogBuilder.Logger.InfoFormat("change baudrate to {0} fail", 115200.ToString());
                }
                channel.Disconnect();

                Output(channel.ChannelId, ReadWriteRcdbState.Finished);
                return resp.Result;

            }
            catch (Exception ex)
            {
                // An exception thrown by this restore call is not caught here; the device-based
                // caller's own catch turns it into READ_FILE_FAIL.
                ChangeBaudResp = ChangeBaudrate(channel, 115200);
                if (ChangeBaudResp != CommandResult.C_SUCCESS)
                {
                    LogBuilder.Logger.InfoFormat("change baudrate to {0} fail", 115200.ToString());
                }
                channel.Disconnect();

                LogBuilder.Logger.Info("Read RCDB Data Fail : " + ex.Message);
                return CommandResult.UnKnownException;
            }
        }

        /// <summary>
        /// Reads one file. A header command carrying the file ID and a 1024-byte MTU returns the
        /// file size; packs 1 to packCount are then requested and copied into one buffer, which is
        /// loaded into a new Rcdb2. rcdb is assigned only on success.
        /// </summary>
        CommandResult ReadRcdbFile(ApplicationChannel channel, int fileID, ref Rcdb2 rcdb)
        {
            ResponseData response = null;

            //读文件头
            ReadFileHeadCommand readFileHeadCmd = new ReadFileHeadCommand((ushort)fileID, (ushort)MTU);
            LogBuilder.Logger.Info("read file(" + fileID.ToString() + ") head...");
            response = channel.SendCommand(readFileHeadCmd);

            // A header failure returns INOUT_HEAD_FAIL, which callers exit with reason Normal.
            // Pack failures return READ_FILE_FAIL, which callers exit with reason NOACK.
            if (response != null && (response.Result != CommandResult.C_SUCCESS))
            {
                LogBuilder.Logger.Info("read file(" + fileID.ToString() + ") head fail");
                return CommandResult.INOUT_HEAD_FAIL;
            }

            // The file size comes from the header response, and the data buffer is allocated to
            // exactly that size.
            int fileSize = readFileHeadCmd.GetFileSize(response);
            LogBuilder.Logger.Info(string.Format("read file({0}) size({1})", fileID, fileSize));
            int packCount = 0;
            int packMTU = 0;
            // Example: a size of 2500 gives packCount 3 and a 452-byte last pack; a size of 2048
            // gives packCount 2 with a full 1024-byte last pack.
            if (fileSize % MTU == 0)
            {
                packCount = fileSize / MTU;
                packMTU = MTU;
            }
            else
            {
                packCount = fileSize / MTU + 1;
                packMTU = fileSize % MTU;
            }

            //分配内存
            byte[] data = new byte[fileSize];
            int offset = 0;


            //读中间包
            ReadFilePackCommand readPackCmd = new ReadFilePackCommand(1);
            for (int i = 1; i < packCount; i++)
            {
                readPackCmd.PackIndex = i;
                LogBuilder.Logger.Info("read file(" + fileID.ToString() + ") pack: " + readPackCmd.PackIndex.ToString() + "/" + packCount.ToString() + "...");
                response = channel.SendCommand(readPackCmd);
                if (response != null && (response.Result != CommandResult.C_SUCCESS))
                {
                    return CommandResult.READ_FILE_FAIL;
                }

                int packLen = readPackCmd.GetPackData(response).Length;
                // Every pack except the last must be exactly 1024 bytes, so the offsets advance 0,
                // 1024, 2048. A short or long pack aborts the whole file.
                if (MTU != packLen)
                {
                    //长度出错
                    return CommandResult.READ_FILE_FAIL;
                }

                readPackCmd.GetPackData(response).CopyTo(data, offset);
                offset += packLen;
            }

            //读末包
            readPackCmd.PackIndex = packCount;
            LogBuilder.Logger.Info("read file(" + fileID.ToString() + ") pack: " + readPackCmd.PackIndex.ToString() + "/" + packCount.ToString() + "...");
            response = channel.SendCommand(readPackCmd);
            if (response != null && (response.Result != CommandResult.C_SUCCESS))
            {
                return CommandResult.READ_FILE_FAIL;
            }

            // The last pack must be exactly the remainder (452 for a 2500-byte file), so the
            // buffer ends up filled to exactly fileSize.
            if (packMTU != readPackCmd.GetPackData(response).Length)
            {
                //长度出错
                return CommandResult.READ_FILE_FAIL;
            }

            readPackCmd.GetPackData(response).CopyTo(data, offset);

            rcdb = new Rcdb2();
            // The assembled bytes are handed to LoadRcdb on the new Rcdb2, which is then returned
            // through rcdb.
            rcdb.LoadRcdb(data);

            return CommandResult.C_SUCCESS;
        }
        #endregion

        #region 写入RCDB文件

        /// <summary>
        /// Writes files over a newly opened 115200-baud channel on the named port and enters write
        /// mode itself; any exception becomes UnKnownException.
        /// </summary>
        CommandResult WriteRcdbData(string portName, List<Rcdb2CLR.Rcdb2> rcdbs)
        {
            CommandResult result = CommandResult.UnKnownException;

            try
            {
                ApplicationChannel myAppChn = new ApplicationChannel(new UartChannel(portName, 115200));
                result = WriteRcdbData(myAppChn, rcdbs,false);
            }
            catch
            {
                return CommandResult.UnKnownException;
            }

            return result;
        }

        /// <summary>
        /// Writes converted configuration files, a font file and a fixed-string file in one
        /// write-mode session at 921600 baud, then exits write mode and disconnects; the failure
        /// paths send a 115200 speed change first. The outer finally sets the host-side UART back
        /// to 115200 on every return.
        /// </summary>
        public CommandResult WriteLangugeAndRCDBData(ApplicationChannel channel, List<ParamStore> paramStores,string fontPath,string fixedStringPath,bool hasEnterCpsMode=false)
        {
            try
            {
                //第一步、连接设备
                try
                {
                    LogBuilder.Logger.Info("connecting...");
                    if (!channel.IsConnected)
                    {
                        if (channel.Connect() != AppProtocolDefine.AP_ERROR.AP_SUCCESS)
                        {
                            CommandResult reslut = CommandResult.CONNECT_FAIL;
                            // Unlike the read paths, a connect failure here raises Failed rather
                            // than Finished.
                            Output(channel.ChannelId, CommandResult.CONNECT_FAIL.ToString(), ReadWriteRcdbState.Failed);
                            return reslut;
                        }
                    }

                    CommandResult ChangeBaudResp;
                    ChangeBaudResp = ChangeBaudrate(channel, 921600);
                    if (ChangeBaudResp != CommandResult.C_SUCCESS)
                    {
                        return ChangeBaudResp;
                    }

                    //第一点五步 切换进入CPS模式
                    Output(channel.ChannelId, ReadWriteRcdbState.None);
                    LogBuilder.Logger.Info("enter write mode...");

                    if (!hasEnterCpsMode)
                    {
                        ResponseData enterModeResp = channel.SendCommand(new EnterWriteModeCommand());

                        // Failure is detected as a result whose numeric value is above zero; a
                        // null response counts as success.
                        if (enterModeResp != null && (((int)enterModeResp.Result) > 0))
                        {
                            Output(channel.ChannelId, "enter mode fail", ReadWriteRcdbState.Failed);
                            LogBuilder.Logger.Info("enter mode fail");
                            ChangeBaudResp = ChangeBaudrate(channel, 115200);
                            if (ChangeBaudResp != CommandResult.C_SUCCESS)
                            {
                                LogBuilder.Logger.InfoFormat("change baudrate to {0} fail", 115200.ToString());
                            }
                            channel.Disconnect();
                            return CommandResult.ENTER_WRITE_MODE_FAIL;
                        }
                        // Marks the mode as entered, so WriteLanguageAndRcdbDataEx does not send a
                        // second enter-write command.
                        hasEnterCpsMode = true;
                    }

                    // 写语言包Rcdb
                    List<Rcdb2CLR.Rcdb2> rcdbList = ParamDataConverter.ConvertToRcdbs(paramStores, ProductManager.Instance.ProductKeys);
                    // Conversion runs after mode entry; a null or empty list returns
                    // INOUT_DATA_IS_NULL.
                    if (null == rcdbList || 0 >= rcdbList.Count)
                    {
                        LogBuilder.Logger.Error("[error]ConvertToRcdbs rcdbs failed");
                        return CommandResult.INOUT_DATA_IS_NULL;
                    }

                    CommandResult result = WriteLanguageAndRcdbDataEx(channel, rcdbList, fontPath, fixedStringPath, hasEnterCpsMode);

                    // Any writer result with a numeric value above zero is handled as failure:
                    // exit write mode (reason NOACK only for READ_FILE_FAIL), restore 115200,
                    // disconnect, and raise a Failed event with the result text.
                    if ((int)result > 0)
                    {
                        //退出模式,以免后续操作不了
                        channel.SendCommand(new ExitModeCommand(ExitModeStatus.ModeWrite,
                            (CommandResult.READ_FILE_FAIL == result) ? ExitModeReason.NOACK : ExitModeReason.Normal));
                        ChangeBaudResp = ChangeBaudrate(channel, 115200);
                        if (ChangeBaudResp != CommandResult.C_SUCCESS)
                        {
                            LogBuilder.Logger.InfoFormat("change baudrate to {0} fail", 115200.ToString());
                        }
                        channel.Disconnect();
                        Output(channel.ChannelId, result.ToString(), ReadWriteRcdbState.Failed);
                        LogBuilder.Logger.Info("Write Language Package Data Fail : " + result.ToString() + "FileID : " + "null");
                        return result;
                    }
                    LogBuilder.Logger.Info("Write Language Package Data Success , FileID : " + "null");

                    // 第三步、 退出
                    ResponseData exitModeResp = channel.SendCommand(new ExitModeCommand(ExitModeStatus.ModeWrite, ExitModeReason.Normal));
                    // A failed exit also restores 115200 before disconnecting and returns
                    // EXIT_MODE_FAIL.
                    if (exitModeResp != null && (((int)exitModeResp.Result) > 0))
                    {
                        ChangeBaudResp = ChangeBaudrate(channel, 115200);
                        if (ChangeBaudResp != CommandResult.C_SUCCESS)
                        {
                            LogBuilder.Logger.InfoFormat("change baudrate to {0} fail", 115200.ToString());
                        }
                        channel.Disconnect();

                        Output(channel.ChannelId, ReadWriteRcdbState.Failed);
                        LogBuilder.Logger.Info("exit mode fail");
                        return CommandResult.EXIT_MODE_FAIL;
                    }
                    LogBuilder.Logger.Info("exit mode success");

                    channel.Disconnect();

                    Output(channel.ChannelId, ReadWriteRcdbState.Finished);
                    // Success returns SUCCESS after disconnecting and raising Finished; the
                    // finally block then sets the host port to 115200.
                    return CommandResult.SUCCESS;

                }
                catch (Exception ex)
                {
                    // An exception from any step restores 115200, disconnects and returns
                    // UnKnownException.
                    CommandResult ChangeBaudResp;
                    ChangeBaudResp = ChangeBaudrate(channel, 115200);
                    if (ChangeBaudResp != CommandResult.C_SUCCESS)
                    {
                        LogBuilder.Logger.InfoFormat("change baudrate to {0} fail", 115200.ToString());
                    }
                    channel.Disconnect();

                    LogBuilder.Logger.Info("Write Language Package Data Fail : " + ex.Message);
                    return CommandResult.UnKnownException;
                }
            }
            finally
            {
                (channel.GetChannel() as UartChannel).SetBaudRate(115200);
            }
        }

        /// <summary>
        /// Writes each Rcdb2 file, then the font file as file ID 0x06 and the fixed-string file as
        /// 0x05, within the current write-mode session. It connects and enters write mode only when
        /// needed. Failures return without exiting the mode, which the caller does.
        /// </summary>
        private CommandResult WriteLanguageAndRcdbDataEx(ApplicationChannel channel, List<Rcdb2CLR.Rcdb2> rcdbs, string fontPath, string fixedStringPath, bool hasEnterCpsMode = false)
        {
            CommandResult resul = CommandResult.UnKnownException;
            try
            {
                //第一步、连接设备
      
                LogBuilder.Logger.Info("connecting...");
                if (!channel.IsConnected)
                {
                    if (channel.Connect() != AppProtocolDefine.AP_ERROR.AP_SUCCESS)
                    {
                        resul = CommandResult.CONNECT_FAIL;
                        Output(channel.ChannelId, resul.ToString(), ReadWriteRcdbState.Failed);
                        return resul;
                    }
                }

                //第一点五步 切换进入CPS模式
                Output(channel.ChannelId, ReadWriteRcdbState.None);
                LogBuilder.Logger.Info("enter write mode...");

                ResponseData enterModeResp = null;

                if (!hasEnterCpsMode)
                {
                    enterModeResp = channel.SendCommand(new EnterWriteModeCommand());

                    if (enterModeResp != null && (enterModeResp.Result != CommandResult.C_SUCCESS))
                    {
                        Output(channel.ChannelId, "enter mode fail", ReadWriteRcdbState.Failed);
                        LogBuilder.Logger.Info("enter mode fail");
                        channel.Disconnect();
                        return CommandResult.ENTER_WRITE_MODE_FAIL;
                    }
                }
                //第二步、 写内容
                int writeIndex = 1;

                // A failed Rcdb2 write returns its code at once, so the files after it and the
                // font and fixed-string files are not sent.
                foreach (Rcdb2CLR.Rcdb2 rcdb in rcdbs)
                {
                    //写入Rcdb文件
                    resul = WriteRcdbFile(channel, rcdb);

                    if (resul != CommandResult.C_SUCCESS)
                    {
                        return resul;
                    }

                    //添加读取进度输出
                    Output(channel.ChannelId, ReadWriteRcdbState.Runing, rcdbs.Count + 2, writeIndex++);                  

                    LogBuilder.Logger.Info("Write RCDB Data Success , FileID : " + rcdb.GetRegionID().ToString());
                }

                // The whole font file is read into memory; a missing file throws, and the catch
                // below turns that into UnKnownException.
                byte[] fontContent = ReadFileContent(fontPath);
                const int fontFileId = 0x06;
                resul = WriteUpgradeFile(channel, fontFileId, fontContent.Length, fontContent);
                // WriteUpgradeFile reports success as SUCCESS. Any failure, whether in the header
                // or a pack, is collapsed into UnKnownException.
                if (resul != CommandResult.SUCCESS)
                {
                    return CommandResult.UnKnownException;
                }
                // The progress total counts the Rcdb2 files plus the two extra files. With 4 files
                // the total is 6, the font reports index 5 and the fixed strings index 6.
                Output(channel.ChannelId, ReadWriteRcdbState.Runing, rcdbs.Count + 2, writeIndex++);
                LogBuilder.Logger.Info("Write Font Data Success , FileID : 0x06");


                // The fixed-string file goes last, under file ID 0x05, with the same failure
                // handling as the font.
                byte[] fixedStringContent = ReadFileContent(fixedStringPath);
                const int fixedStringFileId = 0x05;
                resul = WriteUpgradeFile(channel, fixedStringFileId, fixedStringContent.Length, fixedStringContent);
                if (resul != CommandResult.SUCCESS)
                {
                    return CommandResult.UnKnownException;
                }
                Output(channel.ChannelId, ReadWriteRcdbState.Runing, rcdbs.Count + 2, writeIndex++);
                LogBuilder.Logger.Info("Write fixedString Data Success , FileID : 0x05");


                return CommandResult.SUCCESS;
            }
            catch (Exception)
            {
                return CommandResult.UnKnownException;
            }
        }

        /// <summary>
        /// Reads a file in 4096-byte chunks until Read returns 0, appending only the bytes actually
        /// read each time; an empty file yields an empty array.
        /// </summary>
        private byte[] ReadFileContent(string filePath)
        {
            byte[] data;
            using (FileStream stream = new FileStream(filePath, FileMode.Open, FileAccess.Read))
            {
                const int bufferSize = 4096;
                byte[] tmpData = new byte[bufferSize];
                List<byte> tmpList = new List<byte>();

                int readCount = 0;

                while ((readCount = stream.Read(tmpData, 0, tmpData.Length)) > 0)
                {
                    tmpList.AddRange(tmpData.Take(readCount));
                }

                data = tmpList.ToArray();
            }
            return data;
        }

        /// <summary>
        /// Tells the device to switch to 8 data bits, no parity and one stop bit at the given
        /// speed, then retunes the host port to match. Only 921600 and 115200 are recognised; any
        /// other value falls back to 115200 on both sides.
        /// </summary>
        private CommandResult ChangeBaudrate(ApplicationChannel channel, int baudrate)
        {
            // The initial value is overwritten by every branch of the switch.
            Baud baudres = Baud.Baud_921600;
            switch (baudrate)
            {
                case 921600:
                    baudres = Baud.Baud_921600;
                    break;
                case 115200:
                    baudres = Baud.Baud_115200;
                    break;
                default:
                    baudres = Baud.Baud_115200;
                    baudrate = 115200;
                    break;
            }

            // The command is sent at the current speed, so the device's reply is read before
            // either side changes speed.
            ResponseData resp = channel.SendCommand(new ChangeBaudrateCommand(baudres, Databit.Databit_8,
                                                                     Parity.None, Stopbit.one));
            // On rejection the host port is left unchanged and a Failed event is raised. Callers
            // pass the returned ChangeBaudrate code back as their own result.
            if (resp.Result != CommandResult.C_SUCCESS)
            {
                Output(channel.ChannelId, "Change Baudrate fail", ReadWriteRcdbState.Failed);
                LogBuilder.Logger.Info("Change Baudrate fail");
                return CommandResult.ChangeBaudrate;
            }

            // A 300 ms pause separates the device's acknowledgement from the host-side switch. The
            // cast requires the underlying channel to be a UartChannel.
            Thread.Sleep(300);
            (channel.GetChannel() as UartChannel).SetBaudRate(baudrate);

            return CommandResult.C_SUCCESS;
        }

        /// <summary>
        /// Sends a file as a header command, given the file ID as a short, the size and the full
        /// content, followed by 1-based packs of 1024 bytes.
        /// </summary>
        CommandResult WriteUpgradeFile(ApplicationChannel channel, int fileid, int fileSize, byte[] fileContent)
        {
            //固定信息
            ushort mtu = 1024;

            byte[] data;

            //写入文件信息
            LogBuilder.Logger.Info("write file(" + fileid.ToString() + "size: " + fileSize.ToString() + ") head...");
            WriteUpgradeFileHeadCommand headCommand = new WriteUpgradeFileHeadCommand((short)fileid, fileSize, fileContent);
            ResponseData response = channel.SendCommand(headCommand);
            if (response != null && (response.Result != CommandResult.C_SUCCESS))
            {
                return CommandResult.INOUT_HEAD_FAIL;
            }

            //计算发送次数，以设定的MTU为步长
            int packCount = 0;
            int packMTU = 0;
            // Example: a 5000-byte font gives packCount 5. Packs 1 to 4 carry 1024 bytes from
            // offsets 0, 1024, 2048 and 3072, and pack 5 carries the remaining 904 bytes from
            // offset 4096.
            if (fileSize % mtu == 0)
            {
                packCount = fileSize / mtu;
                packMTU = mtu;
            }
            else
            {
                packCount = fileSize / mtu + 1;
                packMTU = fileSize % mtu;
            }

            //写文件内容
            WriteUpgradeFilePackCommand packCommand = new WriteUpgradeFilePackCommand();

            //分次发送数据
            for (int i = 1; i < packCount; i++)
            {
                data = new byte[mtu];
                Array.Copy(fileContent, (i - 1) * mtu, data, 0, mtu);

                packCommand.PackIndex = i;
                packCommand.Data = data;
                LogBuilder.Logger.Info("write file(" + fileid.ToString() + ") pack: " + packCommand.PackIndex.ToString() + "/" + packCount.ToString() + "...");
                response = channel.SendCommand(packCommand);
                if (response != null && (response.Result != CommandResult.C_SUCCESS))
                {
                    return CommandResult.INOUT_DATA_FALL;
                }
            }

            //发送末包数据
            data = new byte[packMTU];
            Array.Copy(fileContent, (packCount - 1) * mtu, data, 0, packMTU);
            packCommand.PackIndex = packCount;
            packCommand.Data = data;
            LogBuilder.Logger.Info("write file(" + fileid.ToString() + ") pack: " + packCommand.PackIndex.ToString() + "/" + packCount.ToString() + "...");
            response = channel.SendCommand(packCommand);
            // As in the other writers, a null response is not treated as failure.
            if (response != null && (response.Result != CommandResult.C_SUCCESS))
            {
                return CommandResult.INOUT_DATA_FALL;
            }

            return CommandResult.SUCCESS;
        }
        /// <summary>
        /// Converts parameter stores to Rcdb2 files with the product keys and writes them at normal
        /// or high speed. An empty conversion returns INOUT_DATA_IS_NULL before any contact with
        /// the device.
        /// </summary>
        public CommandResult WriteParamStoresData(DeviceBase device, List<ParamStore> paramStores, bool IsHighBaurdWrite, bool hasEnterCpsMode=false)
        {            

            List<Rcdb2> rcdbs = ParamDataConverter.ConvertToRcdbs(paramStores, ProductManager.Instance.ProductKeys);
            if (null ==rcdbs || 0 >= rcdbs.Count)
            {
                LogBuilder.Logger.Error("[error]ConvertToRcdbs rcdbs failed");
                return CommandResult.INOUT_DATA_IS_NULL;
            }

            return WriteRcdbData(device, rcdbs, IsHighBaurdWrite,hasEnterCpsMode);
        }
        /// <summary>
        /// Uses the device's existing channel, or a new 115200-baud one on the device name, then
        /// dispatches on IsHighBaurdWrite. A null device returns UnKnownException, and exceptions
        /// are caught as UnKnownException.
        /// </summary>
        CommandResult WriteRcdbData(DeviceBase device, List<Rcdb2CLR.Rcdb2> rcdbs, bool IsHighBaurdWrite, bool hasEnterCpsMode=false)
        {
            CommandResult result = CommandResult.UnKnownException;
            if (null == device)
            {
                return result;
            }

            //添加支持外部连接的情况
            try
            {
                ApplicationChannel myAppChn = null;
                if (null != device.Channel)
                {
                    myAppChn = device.Channel;
                }
                else
                {
                    myAppChn = new ApplicationChannel(new UartChannel(device.Name, 115200));
                }
                
                if (IsHighBaurdWrite)
                {
                    result = WriteRcdbDataHighBuad(myAppChn, rcdbs, hasEnterCpsMode);
                }
                else
                {
                    result = WriteRcdbData(myAppChn, rcdbs, hasEnterCpsMode);
                }
                
            }
            catch
            {
                return CommandResult.UnKnownException;
            }
            return result;            
        }
        /// <summary>
        /// Normal-speed write session: connect if needed, enter write mode unless already entered,
        /// write each file with WriteRcdbFile, exit write mode, disconnect. Progress reports the
        /// file count as the total and a 1-based index for each file written.
        /// </summary>
        private CommandResult WriteRcdbData(ApplicationChannel channel, List<Rcdb2CLR.Rcdb2> rcdbs, bool hasEnterCpsMode = false)
        {
            CommandResult resul = CommandResult.UnKnownException;
            //第一步、连接设备
            try
            {
                LogBuilder.Logger.Info("connecting...");
                if (!channel.IsConnected)
                {
                    if (channel.Connect() != AppProtocolDefine.AP_ERROR.AP_SUCCESS)
                    {
                        resul = CommandResult.CONNECT_FAIL;
                        Output(channel.ChannelId, resul.ToString(), ReadWriteRcdbState.Failed);
                        return resul;
                    }
                }

                //第一点五步 切换进入CPS模式
                Output(channel.ChannelId, ReadWriteRcdbState.None);
                LogBuilder.Logger.Info("enter write mode...");

                ResponseData enterModeResp = null;

                if (!hasEnterCpsMode)
                {
                    enterModeResp = channel.SendCommand(new EnterWriteModeCommand());

                    // A null response to the enter-write command is accepted as success.
                    if (enterModeResp != null && (enterModeResp.Result != CommandResult.C_SUCCESS))
                    {
                        Output(channel.ChannelId, "enter mode fail", ReadWriteRcdbState.Failed);
                        LogBuilder.Logger.Info("enter mode fail");
                        channel.Disconnect();
                        return CommandResult.ENTER_WRITE_MODE_FAIL;
                    }
                }
                //第二步、 写内容
                int writeIndex = 1;
                foreach (Rcdb2CLR.Rcdb2 rcdb in rcdbs)
                {
                    //写入Rcdb文件
                    resul = WriteRcdbFile(channel, rcdb);

                    // On a failed file the mode is exited with reason NOACK for READ_FILE_FAIL and
                    // Normal otherwise. The channel is then closed and a Failed event carries the
                    // result text.
                    if (resul != CommandResult.C_SUCCESS)
                    {
                        //退出模式,以免后续操作不了
                        enterModeResp = channel.SendCommand(new ExitModeCommand(ExitModeStatus.ModeWrite,
                            (CommandResult.READ_FILE_FAIL == resul) ? ExitModeReason.NOACK : ExitModeReason.Normal));

                        channel.Disconnect();

                        Output(channel.ChannelId, resul.ToString(), ReadWriteRcdbState.Failed);
                        LogBuilder.Logger.Info("Write RCDB Data Fail : " + resul.ToString() + "FileID : " + rcdb.GetRegionID().ToString());
                        return resul;
                    }

                    //添加读取进度输出
                    Output(channel.ChannelId, ReadWriteRcdbState.Runing, rcdbs.Count, writeIndex++);

                    LogBuilder.Logger.Info("Write RCDB Data Success , FileID : " + rcdb.GetRegionID().ToString());
                }

                // 第三步、 退出
                enterModeResp = channel.SendCommand(new ExitModeCommand(ExitModeStatus.ModeWrite, ExitModeReason.Normal));
                // A failed exit returns EXIT_MODE_FAIL after disconnecting; the device's own error
                // code is not kept.
                if (enterModeResp != null && (enterModeResp.Result != CommandResult.C_SUCCESS))
                {
                    channel.Disconnect();

                    Output(channel.ChannelId, ReadWriteRcdbState.Failed);
                    LogBuilder.Logger.Info("exit mode fail");
                    return CommandResult.EXIT_MODE_FAIL;
                }
                LogBuilder.Logger.Info("exit mode success");

                channel.Disconnect();

                Output(channel.ChannelId, ReadWriteRcdbState.Finished);
                // Success returns C_SUCCESS after the Finished event.
                return CommandResult.C_SUCCESS;
            }
            catch (Exception ex)
            {
                channel.Disconnect();

                LogBuilder.Logger.Info("Write RCDB Data Fail : " + ex.Message);
                return CommandResult.UnKnownException;
            }
        }

        /// <summary>
        /// High-speed write session. It works like the channel-based WriteRcdbData, but switches to
        /// 921600 after connecting and back to 115200 on mode-entry failure, exit failure, normal
        /// completion and exceptions.
        /// </summary>
        private CommandResult WriteRcdbDataHighBuad(ApplicationChannel channel, List<Rcdb2CLR.Rcdb2> rcdbs, bool hasEnterCpsMode = false)
        {
            CommandResult reslut = CommandResult.UnKnownException;
            //第一步、连接设备
            try
            {
                LogBuilder.Logger.Info("connecting...");
                if (!channel.IsConnected)
                {
                    if (channel.Connect() != AppProtocolDefine.AP_ERROR.AP_SUCCESS)
                    {
                        reslut = CommandResult.CONNECT_FAIL;
                        Output(channel.ChannelId, reslut.ToString(), ReadWriteRcdbState.Failed);
                        return reslut;
                    }
                }
                // The speed change comes before write-mode entry, so mode entry and all packs run
                // at 921600. A failed change returns its code with the channel still connected.
                CommandResult changeResp = ChangeBaudrate(channel, 921600);
                if (changeResp != CommandResult.C_SUCCESS)
                {
                    return changeResp;
                }
                //第一点五步 切换进入CPS模式
                Output(channel.ChannelId, ReadWriteRcdbState.None);
                LogBuilder.Logger.Info("enter write mode...");

                ResponseData enterModeResp = null;

                if (!hasEnterCpsMode)
                {
                    enterModeResp = channel.SendCommand(new EnterWriteModeCommand());

                    if (enterModeResp != null && (enterModeResp.Result != CommandResult.C_SUCCESS))
                    {
                        Output(channel.ChannelId, "enter mode fail", ReadWriteRcdbState.Failed);
                        LogBuilder.Logger.Info("enter mode fail");
                        changeResp = ChangeBaudrate(channel, 115200);
                        if (changeResp != CommandResult.C_SUCCESS)
                        {
                            LogBuilder.Logger.InfoFormat("change baudrate to {0} fail", 115200.ToString());
                        }
                        channel.Disconnect();
                        return CommandResult.ENTER_WRITE_MODE_FAIL;
                    }
                }

                //第二步、 写内容
                int writeIndex = 1;
                LogBuilder.Logger.Debug("Write RCDB Files Count:" + rcdbs.Count);
                foreach (Rcdb2CLR.Rcdb2 rcdb in rcdbs)
                {
                    //写入Rcdb文件
                    reslut = WriteRcdbFile(channel, rcdb);

                    if (reslut != CommandResult.C_SUCCESS)
                    {
                        //退出模式,以免后续操作不了
                        enterModeResp = channel.SendCommand(new ExitModeCommand(ExitModeStatus.ModeWrite,
                            (CommandResult.READ_FILE_FAIL == reslut) ? ExitModeReason.NOACK : ExitModeReason.Normal));
                        channel.Disconnect();

                        Output(channel.ChannelId, reslut.ToString(), ReadWriteRcdbState.Failed);
                        LogBuilder.Logger.Info("Write RCDB Data Fail : " + reslut.ToString() + "FileID : " + rcdb.GetRegionID().ToString());
                        return reslut;
                    }

                    //添加读取进度输出
                    Output(channel.ChannelId, ReadWriteRcdbState.Runing, rcdbs.Count, writeIndex++);

                    LogBuilder.Logger.Info("Write RCDB Data Success , FileID : " + rcdb.GetRegionID().ToString());

                }

                // 第三步、 退出
                enterModeResp = channel.SendCommand(new ExitModeCommand(ExitModeStatus.ModeWrite, ExitModeReason.Normal));
                if (enterModeResp != null && (enterModeResp.Result != CommandResult.C_SUCCESS))
                {
                    changeResp = ChangeBaudrate(channel, 115200);
                    if (changeResp != CommandResult.C_SUCCESS)
                    {
                        LogBuilder.Logger.InfoFormat("change baudrate to {0} fail", 115200.ToString());
                    }
                    channel.Disconnect();

                    Output(channel.ChannelId, ReadWriteRcdbState.Failed);
                    LogBuilder.Logger.Info("exit mode fail");
                    return CommandResult.EXIT_MODE_FAIL;
                }
                LogBuilder.Logger.Info("exit mode success");

                // The speed is restored after exit mode and before disconnect, so the device is at
                // 115200 when the session ends; a failed restore is only logged.
                changeResp = ChangeBaudrate(channel, 115200);
                if (changeResp != CommandResult.C_SUCCESS)
                {
                    LogBuilder.Logger.InfoFormat("change baudrate to {0} fail", 115200.ToString());
                }
                channel.Disconnect();

                Output(channel.ChannelId, ReadWriteRcdbState.Finished);
                return CommandResult.C_SUCCESS;
            }
            catch (Exception ex)
            {
                CommandResult changeResp;
                changeResp = ChangeBaudrate(channel, 115200);
                if (changeResp != CommandResult.C_SUCCESS)
                {
                    LogBuilder.Logger.InfoFormat("change baudrate to {0} fail", 115200.ToString());
                }
                channel.Disconnect();

                LogBuilder.Logger.Info("Write RCDB Data Fail : " + ex.Message);
                return CommandResult.UnKnownException;
            }
        }

        /// <summary>
        /// Serializes one Rcdb2 and sends it under its region ID: a header with the byte count and
        /// a 1024-byte pack size, then 1-based packs. Serialize's return value drives the pack
        /// split while the header uses data.Length, so the two must agree.
        /// </summary>
        CommandResult WriteRcdbFile(ApplicationChannel channel, Rcdb2CLR.Rcdb2 rcdb)
        {
            //RCDB头信息
            int fileid = rcdb.GetRegionID();
            byte[] data = null;
            int fileSize = rcdb.Serialize(ref data);

            //固定信息
            ushort mtu = 1024;

            //写文件头
            LogBuilder.Logger.Info("write file(" + fileid.ToString() + "size: " + fileSize.ToString() + ") head...");
            // The header gives the file ID, the serialized length and the 1024-byte MTU that the
            // packs will use.
            WriteFileHeadCommand headCommand = new WriteFileHeadCommand((ushort)fileid, (uint)data.Length, mtu);
            ResponseData headReponse = channel.SendCommand(headCommand);
            if (headReponse != null && (headReponse.Result != CommandResult.C_SUCCESS))
            {
                return CommandResult.INOUT_HEAD_FAIL;
            }

            //计算发送次数，以设定的MTU为步长
            int packCount = 0;
            int packMTU = 0;
            // Example: a 1500-byte file gives packCount 2. Pack 1 carries bytes 0 to 1023, and
            // pack 2 carries the remaining 476 bytes from offset 1024.
            if (fileSize % mtu == 0)
            {
                packCount = fileSize / mtu;
                packMTU = mtu;
            }
            else
            {
                packCount = fileSize / mtu + 1;
                packMTU = fileSize % mtu;
            }

            //写文件内容
            WriteFilePackCommand packCommand = new WriteFilePackCommand();
            byte[] packData = null;

            //分次发送数据
            for (int i = 1; i < packCount; i++)
            {
                packData = new byte[mtu];
                Array.Copy(data, (i - 1) * mtu, packData, 0, mtu);

                packCommand.PackIndex = i;
                packCommand.Data = packData;
                LogBuilder.Logger.Info("write file(" + fileid.ToString() + ") pack: " + packCommand.PackIndex.ToString() + "/" + packCount.ToString() + "...");
                headReponse = channel.SendCommand(packCommand);
                if (headReponse != null && (headReponse.Result != CommandResult.C_SUCCESS))
                {
                    return CommandResult.INOUT_DATA_FALL;
                }
            }

            //发送末包数据
            packData = new byte[packMTU];
            Array.Copy(data, (packCount - 1) * mtu, packData, 0, packMTU);
            packCommand.PackIndex = packCount;
            packCommand.Data = packData;
            LogBuilder.Logger.Info("write file(" + fileid.ToString() + ") pack: " + packCommand.PackIndex.ToString() + "/" + packCount.ToString() + "...");
            headReponse = channel.SendCommand(packCommand);
            if (headReponse != null && (headReponse.Result != CommandResult.C_SUCCESS))
            {
                return CommandResult.INOUT_DATA_FALL;
            }

            // Completion is reported as SUCCESS.
            return CommandResult.SUCCESS;
        }
        #endregion

        /// <summary>
        /// Progress variant: sets a total and an index as well as the state and channel ID.
        /// </summary>
        private void Output(Guid channelId, ReadWriteRcdbState state, int total, int index)
        {
            ServiceStateEventArgs arg = new ServiceStateEventArgs();
            arg.SGuid = channelId;
            arg.State = state;
            arg.Total = total;
            arg.Index = index;
            OnServiceStateHandler(this, arg);
        }
        /// <summary>
        /// State-only variant, used when a mode step starts (None), on completion (Finished) and on
        /// failures that carry no message.
        /// </summary>
        void Output(Guid channelId, ReadWriteRcdbState state)
        {
            ServiceStateEventArgs arg = new ServiceStateEventArgs();
            arg.SGuid = channelId;
            arg.State = state;
            OnServiceStateHandler(this, arg);
        }
        /// <summary>
        /// Message variant: carries text such as a result name or "enter mode fail" along with the
        /// state.
        /// </summary>
        void Output(Guid channelId, string text, ReadWriteRcdbState state)
        {
            ServiceStateEventArgs arg = new ServiceStateEventArgs();
            arg.SGuid = channelId;
            arg.Message = text;
            arg.State = state;
            OnServiceStateHandler(this, arg);
        }

        #region 所有的查询基本信息方法

        /// <summary>
        /// Queries one base-information item and returns (success, text). On failure it returns
        /// (false, empty), and for CONNECT_FAIL or NO_ACK it also disconnects the channel. Callers
        /// detect a lost link by checking IsConnected afterwards.
        /// </summary>
        private System.Tuple<bool, String> ReadDetailInfo(ApplicationChannel appChannel, BaseInforItem baseInfoItem)
        {
            // The command is built for FirmwareVersion and then retargeted to the requested item
            // through BaseItem.
            BaseInforCommand cmd = new BaseInforCommand(BaseInforItem.FirmwareVersion);
            ResponseData response = null;
            cmd.BaseItem = baseInfoItem;
            response = appChannel.SendCommand(cmd);

            if (response != null && (response.Result != CommandResult.C_SUCCESS))
            {
                if (response.Result == CommandResult.CONNECT_FAIL || response.Result == CommandResult.NO_ACK)
                {
                    if (appChannel.IsConnected)
                        appChannel.Disconnect();
                }

                return new Tuple<bool, string>(false, String.Empty);

            }


            // The numeric value of the requested item is compared with SecureFileRegionLicense
            // (512). For that item the first three response bytes are decoded as feature bits
            // instead of text.
            if ((int)baseInfoItem == SecureFileRegionLicense)
            {
                byte[] data = cmd.GetResultData(response);

                string licenseFeature = string.Empty;

                // Bits 0, 2, 4 and 6 of byte 0 map to 1502, 1509, 1503 and 1504, and each present
                // feature is appended followed by a semicolon. Example: byte 0 = 0x05 sets bits 0
                // and 2, giving 1502;1509;
                if ((data[0] & 0x01) == 0x01)
                {
                    licenseFeature += "1502;";
                }
                if ((data[0] & 0x04) == 0x04)
                {
                    licenseFeature += "1509;";
                }
                if ((data[0] & 0x10) == 0x10)
                {
                    licenseFeature += "1503;";
                }
                if ((data[0] & 0x40) == 0x40)
                {
                    licenseFeature += "1504;";
                }

                // Byte 1 uses the same bit positions for 1500, 1501, 1505 and 1506.
                if ((data[1] & 0x01) == 0x01)
                {
                    licenseFeature += "1500;";
                }
                if ((data[1] & 0x04) == 0x04)
                {
                    licenseFeature += "1501;";
                }
                if ((data[1] & 0x10) == 0x10)
                {
                    licenseFeature += "1505;";
                }
                if ((data[1] & 0x40) == 0x40)
                {
                    licenseFeature += "1506;";
                }

                // Byte 2 contributes only bits 0 and 2, for 1507 and 1508. If none of the tested
                // bits are set, the result is an empty string with success true.
                if ((data[2] & 0x01) == 0x01)
                {
                    licenseFeature += "1507;";
                }
                if ((data[2] & 0x04) == 0x04)
                {
                    licenseFeature += "1508;";
                }

                return new Tuple<bool, string>(true, licenseFeature);
            }


            // Other items are returned as text with every NUL character removed, not just trailing
            // ones.
            return new Tuple<bool, string>(true, cmd.GetResultInformation(response).Replace("\0", ""));
        }

        /// <summary>
        /// Same query as ReadDetailInfo, but the response is decoded as a 16-bit value. Failure
        /// yields (false, 0) under the same disconnect rule.
        /// </summary>
        private System.Tuple<bool, UInt16> ReadDetailInfoUInt16(ApplicationChannel appChannel, BaseInforItem baseInfoItem)
        {
            BaseInforCommand cmd = new BaseInforCommand(BaseInforItem.FirmwareVersion);
            ResponseData response = null;
            cmd.BaseItem = baseInfoItem;
            response = appChannel.SendCommand(cmd);

            if (response != null && (response.Result != CommandResult.C_SUCCESS))
            {
                LogBuilder.Logger.Info("read detail info fail:" + response.Result);
                if (response.Result == CommandResult.CONNECT_FAIL || response.Result == CommandResult.NO_ACK)
                {
                    if (appChannel.IsConnected)
                    {
                        appChannel.Disconnect();
                    }
                }
                return new Tuple<bool, UInt16>(false, 0);
            }
            LogBuilder.Logger.Debug(baseInfoItem.ToString());
            return new Tuple<bool, UInt16>(true, cmd.GetResultDataUInt16(response));
        }

        /// <summary>
        /// Reads the list of font language IDs. Failure yields (false, null) under the same
        /// disconnect rule.
        /// </summary>
        private System.Tuple<bool, List<String>> ReadFontLangIds(ApplicationChannel appChannel)
        {
            BaseInforCommand cmd = new BaseInforCommand(BaseInforItem.FontLangIds);
            ResponseData response = null;
            response = appChannel.SendCommand(cmd);

            if (response != null && (response.Result != CommandResult.C_SUCCESS))
            {
                LogBuilder.Logger.Info("read detail info fail:" + response.Result);
                if (response.Result == CommandResult.CONNECT_FAIL || response.Result == CommandResult.NO_ACK)
                {
                    if (appChannel.IsConnected)
                    {
                        appChannel.Disconnect();
                    }
                }
                return new Tuple<bool, List<string>>(false, null);
            }
            LogBuilder.Logger.Debug(BaseInforItem.FontLangIds.ToString());
            return new Tuple<bool, List<string>>(true, cmd.GetFontLangIds(response));
        }
        
        /// <summary>
        /// Returns the radio ID as text, or an empty string on failure; a CONNECT_FAIL or NO_ACK
        /// result also disconnects.
        /// </summary>
        private String GetRadioId(ApplicationChannel appChannel)
        {
            GetRadioIdCommand getRadioIdCmd = new GetRadioIdCommand();
            String radioId = String.Empty;
            ResponseData response = null;
            response = appChannel.SendCommand(getRadioIdCmd);

            if (response != null && (response.Result != CommandResult.C_SUCCESS))
            {
                LogBuilder.Logger.Info("read radio id fail:" + response.Result);
                if (response.Result == CommandResult.CONNECT_FAIL || response.Result == CommandResult.NO_ACK)
                {
                    if (appChannel.IsConnected)
                    {
                        appChannel.Disconnect();
                    }
                }
                radioId = String.Empty;
            }
            else
            {
                radioId = getRadioIdCmd.GetRadioId(response).ToString();
            }
            return radioId;
        }

        /// <summary>
        /// Returns the radio alias with NUL characters trimmed from both ends, or an empty string
        /// on failure, under the same disconnect rule.
        /// </summary>
        private String GetRadioAlias(ApplicationChannel appChannel)
        {
            GetRadioAliasCommand getRadioIdCmd = new GetRadioAliasCommand();
            String radioAlias = String.Empty;
            ResponseData response = null;
            response = appChannel.SendCommand(getRadioIdCmd);

            if (response != null && (response.Result != CommandResult.C_SUCCESS))
            {
                LogBuilder.Logger.Info("read radio id fail:" + response.Result);
                if (response.Result == CommandResult.CONNECT_FAIL || response.Result == CommandResult.NO_ACK)
                {
                    if (appChannel.IsConnected)
                    {
                        appChannel.Disconnect();
                    }
                }
                radioAlias = String.Empty;
            }
            else
            {
                radioAlias = getRadioIdCmd.GetRadioAlias(response);
            }
            return radioAlias.Trim('\0');

        }

        #endregion

        #region 所有的查询方法

        /// <summary>
        /// Fills a ModelBasicInfor by querying items one after another over a single connection.
        /// RCDB version and model number are required: if either fails, modelBasicInfo becomes null
        /// and a specific code is returned. The other items are best effort and keep the empty
        /// value their helper returns, but if a failure dropped the link the method returns
        /// CONNECT_FAIL with the partly filled object.
        /// </summary>
        public CommandResult ReadBasicInfomation(DeviceBase Device, out ModelBasicInfor modelBasicInfo)
        {
            ApplicationChannel appChannel = null;

            if (null != Device.Channel)
            {
                appChannel = Device.Channel;
            }
            else
            {
                appChannel = new ApplicationChannel(new UartChannel(Device.Name, 115200));
            }

            modelBasicInfo = new ModelBasicInfor();
            CommandResult reslut = CommandResult.C_SUCCESS;

            // The connected state is captured before the try block, so Connect is called only when
            // the channel is closed.
            bool bChannelIsConnect = appChannel.IsConnected;
            try
            {
                //connect device
                if (!bChannelIsConnect && appChannel.Connect() != AppProtocolDefine.AP_ERROR.AP_SUCCESS)
                {
                    modelBasicInfo = null;
                    reslut = CommandResult.CONNECT_FAIL;
                    // A connect failure raises Finished with the CONNECT_FAIL text and returns a
                    // null info object.
                    Output(appChannel.ChannelId, CommandResult.CONNECT_FAIL.ToString(), ReadWriteRcdbState.Finished);
                    return reslut;
                }

                // 1. query rcdb
                Tuple<bool, String> resultInfor = ReadDetailInfo(appChannel, BaseInforItem.rcdbversion);
                // If this first required query fails, the method disconnects and returns
                // DetailInformationRCDBVersion with a null info object.
                if (!resultInfor.Item1)
                {
                    modelBasicInfo = null;
                    reslut = CommandResult.DetailInformationRCDBVersion;
                    LogBuilder.Logger.Debug(reslut.ToString());

                    if (appChannel.IsConnected)
                        appChannel.Disconnect();

                    return reslut;
                }

                modelBasicInfo.RcdbVersion = resultInfor.Item2;
                // 2. query model number
                Tuple<bool, String> resultModel = ReadDetailInfo(appChannel, BaseInforItem.ModelNumber);
                // A failed model-number query likewise nulls the info object, disconnects and
                // returns DetailInformationModelNumber.
                if (!resultModel.Item1)
                {
                    modelBasicInfo = null;
                    reslut = CommandResult.DetailInformationModelNumber;

                    if (appChannel.IsConnected)
                        appChannel.Disconnect();

                    return reslut;
                }
                modelBasicInfo.ModelNumber = resultModel.Item2;

                //3. query model name
                modelBasicInfo.ModelName = ReadDetailInfo(appChannel, BaseInforItem.ModelName).Item2;


                //devcie is disconnect
                if (!appChannel.IsConnected)
                {
                    // ReadDetailInfo disconnects on CONNECT_FAIL or NO_ACK, so each IsConnected
                    // check after a query ends the sequence as soon as the link is lost.
                    reslut = CommandResult.CONNECT_FAIL;
                    return reslut;
                }

                // The app setting IsNeedChenkSN, read with a default of true, gates the firmware
                // version, boot version, TEI and serial number queries.
                if (ConfigAppSettings.GetAppSettingBoolean("IsNeedChenkSN", true))
                {
                    // 4. query firmware version
                    modelBasicInfo.FirmwareVersion = ReadDetailInfo(appChannel, BaseInforItem.FirmwareVersion).Item2;
                    //is device disconnect ?
                    if (!appChannel.IsConnected)
                    {
                        reslut = CommandResult.CONNECT_FAIL;
                        return reslut;
                    }

                    //5. query boot version
                    modelBasicInfo.BootVersion = ReadDetailInfo(appChannel, BaseInforItem.BootVersion).Item2;
                    //is device disconnect ?
                    if (!appChannel.IsConnected)
                    {
                        reslut = CommandResult.CONNECT_FAIL;
                        return reslut;
                    }
                    //6. query tei or esn 
                    modelBasicInfo.TEIorESN = ReadDetailInfo(appChannel, BaseInforItem.TEI).Item2;
                    //is device disconnect ?
                    if (!appChannel.IsConnected)
                    {
                        reslut = CommandResult.CONNECT_FAIL;
                        return reslut;
                    }

                    //7. query sn
                    modelBasicInfo.SN = ReadDetailInfo(appChannel, BaseInforItem.CCU_SN).Item2;
                    //is device disconnect ?
                    if (!appChannel.IsConnected)
                    {
                        reslut = CommandResult.CONNECT_FAIL;
                        return reslut;
                    }
                }

                //8. query boardtype
                modelBasicInfo.BoardType = ReadDetailInfo(appChannel, BaseInforItem.HardwareVersions).Item2;                
                //is device disconnect ?
                if (!appChannel.IsConnected)
                {
                    reslut = CommandResult.CONNECT_FAIL;
                    return reslut;
                }

                //9. query image version
                modelBasicInfo.ImageVersion = ReadDetailInfo(appChannel, BaseInforItem.ImageVersion).Item2;
                //is device disconnect ?
                if (!appChannel.IsConnected)
                {
                    reslut = CommandResult.CONNECT_FAIL;
                    return reslut;
                }      
                //10. query rcdb build time
                modelBasicInfo.RCDBBuildTime = ReadDetailInfo(appChannel, BaseInforItem.RcdbBuildTime).Item2;
                //is device disconnect ?
                if (!appChannel.IsConnected)
                {
                    reslut = CommandResult.CONNECT_FAIL;
                    return reslut;
                }            
                //11. query radio id
                modelBasicInfo.RadioId = GetRadioId(appChannel);
                //is device disconnect ?
                if (!appChannel.IsConnected)
                {
                    reslut = CommandResult.CONNECT_FAIL;
                    return reslut;
                }
                //11. query radio alias
                modelBasicInfo.RadioAlias = GetRadioAlias(appChannel);
                //is device disconnect ?
                if (!appChannel.IsConnected)
                {
                    reslut = CommandResult.CONNECT_FAIL;
                    return reslut;
                }                
                //12. query voice version
                modelBasicInfo.VoiceVersion = ReadDetailInfo(appChannel, BaseInforItem.VoiceVersion).Item2;
                //is device disconnect ?
                if (!appChannel.IsConnected)
                {
                    reslut = CommandResult.CONNECT_FAIL;
                    return reslut;
                }                   
                //14. query font version
                modelBasicInfo.FontVersion = ReadDetailInfo(appChannel, BaseInforItem.FontVersion).Item2;
                //is device disconnect ?
                if (!appChannel.IsConnected)
                {
                    reslut = CommandResult.CONNECT_FAIL;
                    return reslut;
                }
                //15. query fixed string version
                modelBasicInfo.FixedStringVersion = ReadDetailInfo(appChannel, BaseInforItem.FixStringVersion).Item2;              
                //is device disconnect ?
                if (!appChannel.IsConnected)
                {
                    reslut = CommandResult.CONNECT_FAIL;
                    return reslut;
                }
                //16. query animation version
                modelBasicInfo.AnimationVersion = ReadDetailInfo(appChannel, BaseInforItem.AnimationVersion).Item2;
                //is device disconnect ?
                if (!appChannel.IsConnected)
                {
                    reslut = CommandResult.CONNECT_FAIL;
                    return reslut;
                }
                //17. query bluetooth version
                modelBasicInfo.BluetoothVersion = ReadDetailInfo(appChannel, BaseInforItem.URA_VERSION).Item2;
                //is device disconnect ?
                if (!appChannel.IsConnected)
                {
                    reslut = CommandResult.CONNECT_FAIL;
                    return reslut;
                }
                //18. query tuning data version
                modelBasicInfo.TuningDataVersion = ReadDetailInfo(appChannel, BaseInforItem.TuningDataVersion).Item2;
                //is device disconnect ?
                if (!appChannel.IsConnected)
                {
                    reslut = CommandResult.CONNECT_FAIL;
                    return reslut;
                }
                //19. query license
                modelBasicInfo.LicenseFeature = ReadDetailInfo(appChannel, BaseInforItem.License).Item2;
                //is device disconnect ?
                if (!appChannel.IsConnected)
                {
                    reslut = CommandResult.CONNECT_FAIL;
                    return reslut;
                }
                //20. query boot version
                modelBasicInfo.L2BootVersion = ReadDetailInfo(appChannel, BaseInforItem.BootVersion2).Item2;
                //is device disconnect ?
                if (!appChannel.IsConnected)
                {
                    reslut = CommandResult.CONNECT_FAIL;
                    return reslut;
                }

                //21. query xmlVerson version
                modelBasicInfo.XmlVersion = ReadDetailInfo(appChannel, BaseInforItem.xmlVersion).Item2;
                //is device disconnect ?
                if (!appChannel.IsConnected)
                {
                    reslut = CommandResult.CONNECT_FAIL;
                    return reslut;
                }
                //22. query noise reduction version
                modelBasicInfo.NoiseReduction = ReadDetailInfo(appChannel, BaseInforItem.NoiseReduction).Item2;
                //is device disconnect ?
                if (!appChannel.IsConnected)
                {
                    reslut = CommandResult.CONNECT_FAIL;
                    return reslut;
                }
                //23. query language package
                modelBasicInfo.LanguagePackage = ReadDetailInfoUInt16(appChannel, BaseInforItem.LanguagePackage).Item2;
                //is device disconnect ?
                if (!appChannel.IsConnected)
                {
                    reslut = CommandResult.CONNECT_FAIL;
                    return reslut;
                }

                //24. query font language ids
                if (modelBasicInfo.RcdbVersion != null
                    && modelBasicInfo.RcdbVersion.CompareTo("V1.1.27.000") >= 0)
                {
                    modelBasicInfo.FontLangNum = ReadFontLangIds(appChannel).Item2;
                    if (!appChannel.IsConnected)
                    {
                        reslut = CommandResult.CONNECT_FAIL;
                        return reslut;
                    }
                }

                // The channel is closed at the end, even if it was already open when the method
                // started.
                if (appChannel.IsConnected)
                {
                    appChannel.Disconnect();
                }

                // reslut is still C_SUCCESS here, even if some optional items came back empty.
                return reslut;
            }
            catch (Exception ex)
            {
                // An exception disconnects and returns UnKnownException; modelBasicInfo keeps
                // whatever had been filled so far.
                appChannel.Disconnect();
                LogBuilder.Logger.Error("ReadBasicInfomation fail:" + ex.Message);
                return CommandResult.UnKnownException;
            }
        }

        /// <summary>
        /// 读取手台基本信息
        /// </summary>
        public CommandResult ReadBasicModelInfo(DeviceBase Device, out ModelBasicInfor modelBasicInfo)
        {
            // Short form of ReadBasicInfomation that queries only RCDB version, model number,
            // model name and serial number, with no IsConnected checks after the optional items.
            ApplicationChannel appChannel = null;

            if (null != Device.Channel)
            {
                appChannel = Device.Channel;
            }
            else
            {
                appChannel = new ApplicationChannel(new UartChannel(Device.Name, 115200));
            }

            modelBasicInfo = new ModelBasicInfor();
            CommandResult reslut = CommandResult.C_SUCCESS;

            bool bChannelIsConnect = appChannel.IsConnected;
            try
            {
                //connect device
                if (!bChannelIsConnect && appChannel.Connect() != AppProtocolDefine.AP_ERROR.AP_SUCCESS)
                {
                    modelBasicInfo = null;
                    reslut = CommandResult.CONNECT_FAIL;
                    Output(appChannel.ChannelId, CommandResult.CONNECT_FAIL.ToString(), ReadWriteRcdbState.Finished);
                    return reslut;
                }

                // 1. query rcdb
                Tuple<bool, String> resultInfor = ReadDetailInfo(appChannel, BaseInforItem.rcdbversion);
                if (!resultInfor.Item1)
                {
                    modelBasicInfo = null;
                    reslut = CommandResult.DetailInformationRCDBVersion;

                    if (appChannel.IsConnected)
                        appChannel.Disconnect();

                    return reslut;
                }

                modelBasicInfo.RcdbVersion = resultInfor.Item2;
                // 2. query model number
                Tuple<bool, String> resultModel = ReadDetailInfo(appChannel, BaseInforItem.ModelNumber);
                if (!resultModel.Item1)
                {
                    modelBasicInfo = null;
                    reslut = CommandResult.DetailInformationRCDBVersion;

                    if (appChannel.IsConnected)
                        appChannel.Disconnect();

                    return reslut;
                }
                modelBasicInfo.ModelNumber = resultModel.Item2;

                //3. query model name
                modelBasicInfo.ModelName = ReadDetailInfo(appChannel, BaseInforItem.ModelName).Item2;

                //4. query sn
                modelBasicInfo.SN = ReadDetailInfo(appChannel, BaseInforItem.CCU_SN).Item2;

                // The serial number query here runs regardless of the IsNeedChenkSN setting. The
                // channel is then closed, even if it was open on entry.
                if (appChannel.IsConnected)
                {
                    appChannel.Disconnect();
                }

                return reslut;
            }
            catch (Exception ex)
            {
                appChannel.Disconnect();
                LogBuilder.Logger.Error("ReadBasicInfomation fail:" + ex.Message);
                return CommandResult.UnKnownException;
            }
        }
        #endregion   
    }
}
