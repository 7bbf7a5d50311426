/*
 * Drives an HF RFID reader over one TCP connection, one request and one reply at a time. Each
 * command method asks SendDataHandler for the request bytes, logs them through SendDataLogs and
 * writes them to the shared client's stream. It then polls the stream until a reply frame that
 * starts with 0xdd 0x11 0xef is complete, using byte 3 of the frame as its total length.
 * Single-reply commands stop when the buffer holds exactly that many bytes; the inventory methods
 * and Get_Info peel off frames one by one until a 12-byte end frame arrives. Byte 6 of the final
 * frame goes to ReceiveDataHandler.RecvStatus for the return code. Silence past timeOut returns
 * -8, and exceptions become -1 or -9, so Open must succeed before any command can get a reply.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using System.Net.NetworkInformation;
using HF_ReaderLib.Entity;
using HF_ReaderLib.Tool;

namespace HF_ReaderLib
{
    /// <summary>
    /// Holds one TcpClient, its connection flag, and the reader settings that Get_Info collects
    /// through ConfigParams. Nothing here is synchronized, and every command reads from the same
    /// stream into its own local buffer. Callers must therefore issue one command at a time on an
    /// instance, or one command could consume the reply bytes meant for another.
    /// </summary>
    class HFReaderTcpClient
    {
        /// <summary>
        /// Tcp客户端
        /// </summary>
        private TcpClient client = new TcpClient();

        /// <summary>
        /// Tcp连接状态
        /// </summary>
        private bool isConnected;

        /// <summary>
        /// Declared as object, but SendDataLogs and RecDataLogs cast it to HF_ReaderLib_Listener.
        /// Null turns logging off. An object of any other type makes the cast throw; since the log
        /// calls sit inside each command's try, the command then returns -9.
        /// </summary>
        internal object listeners { get; set; }

        /// <summary>
        /// Tcp连接状态
        /// </summary>
        internal bool IsConnected { get { return isConnected; } }
        /// <summary>
        /// 使用设备默认IP和端口建立连接。
        /// RJ45与USB同时工作时设备端IP为192.168.0.7，端口8899
        /// </summary>
        internal int Open()
        {
            // Open reports a text result through an out parameter. This overload discards that
            // text and passes back only the code, 0 on success or -1 on failure.
            string message;
            // Uses the static defaults declared at the end of the class, so changing
            // DefaultServerIP or DefaultServerPort changes where every later call of this overload
            // connects.
            return Open(DefaultServerIP, DefaultServerPort, out message);
        }
        /// <summary>
        /// 建立连接
        /// </summary>
        /// <param name="serverIP"></param>
        /// <param name="serverPort"></param>
        /// <returns></returns>
        internal int Open(string serverIP, int serverPort, out string message)
        {
            // The whole connect sequence sits in one try, so a refused connection, an unresolvable
            // host or a socket timeout raised by Connect becomes -1 with a message instead of an
            // exception reaching the caller.
            try
            {
                // A live connection is closed first, which releases its socket and clears the flag
                // before the client field is replaced.
                if (isConnected)
                {
                    Close();
                }
                // A new TcpClient is made on every Open because Close disposes the old one, and a
                // disposed TcpClient cannot connect again.
                client = new TcpClient();
                // Blocks until the connection is made or the socket layer gives up. That outcome
                // alone decides between the success return below and the catch.
                client.Connect(serverIP, serverPort);
                message = "Tcp打开成功。";
                // Set only after Connect has returned. On the failure path the flag therefore
                // stays false: either Close just cleared it, or no connection existed.
                isConnected = true;
                return 0;
            }
            catch (Exception)
            {
                // The message names the address that was tried but not the port, so two failures
                // on different ports of the same host read alike.
                message = "Tcp打开失败，请检查设备是否正确连接。TCP/IP：" + serverIP;
                return -1;
            }
        }
        /// <summary>
        /// 获取设备硬件信息
        /// </summary>
        /// <param name="timeOut">超时时间</param>
        /// <returns>返回0成功</returns>
        internal int GetInformation(out HardwareInfo hardwareinfo, int timeOut = 3000)
        {
            // Stays null on every path except a reply whose byte 6 is 0x59 and which holds at
            // least 19 bytes.
            hardwareinfo = null;
            try
            {
                #region 发送数据
                // GetStream throws when the client is not connected. That exception lands in the
                // catch at the end of the method and is returned as a code, -9 unless its message
                // holds the port-closed text.
                NetworkStream networkStream = client.GetStream();
                // The request frame comes from SendDataHandler.Information. It is logged before
                // the write, so the listener sees the frame even if Write then throws.
                byte[] data = Handler.SendDataHandler.Information();
                SendDataLogs(data);
                networkStream.Write(data, 0, data.Length);//发送RFID数据
                // Waits 20 ms after the write before the first poll. Every command in this class
                // does the same before reading.
                Thread.Sleep(20);
                // Accumulates the reply across reads, because TCP may deliver one frame in several
                // chunks or group several chunks into one read.
                List<byte> List_recData = new List<byte>(4096);
                #endregion

                // Expected total frame length. It stays 0 until at least four bytes have arrived
                // and byte 3 can be read.
                int data_long = 0;
                #region 接收数据
                bool getdata = false;
                // The tick count is stored as a double, and the check below measures milliseconds
                // elapsed since this mark. Each read that yields data moves the mark forward, so
                // timeOut limits the silence between chunks, not the total time of the exchange.
                double dt_cmdTimeOut = Environment.TickCount;
                // Receives the same bytes as List_recData. Here it only feeds the count check that
                // decides when byte 3 can be read.
                List<byte> recLog = new List<byte>(4096);
                while (!getdata)
                {
                    // Example: with timeOut 3000, a reader that sends nothing for just over three
                    // seconds gets -8. A reply that arrives in pieces one second apart never times
                    // out, because each piece resets the mark.
                    if (Environment.TickCount - dt_cmdTimeOut > timeOut)
                    {
                        //进入超时状态
                        return -8;
                    }
                    byte[] rec_data = new byte[4096];
                    // Read is called only when bytes are waiting, since a blocking Read would keep
                    // the timeOut check above from running while the reader is silent.
                    int bytesRead = networkStream.DataAvailable ? networkStream.Read(rec_data, 0, rec_data.Length) : 0;
                    if (bytesRead > 0)
                    {
                        dt_cmdTimeOut = Environment.TickCount;
                        //取RFID有效字节（4096是数组长度）
                        List_recData.AddRange(rec_data.Take(bytesRead).ToArray());
                        recLog.AddRange(rec_data.Take(bytesRead).ToArray());
                    }
                    // Byte 3 is taken once, as soon as four bytes are buffered, and is the length
                    // of the whole frame including the header and itself. A 12-byte reply
                    // therefore carries 0x0c in byte 3, and the frame counts as complete at
                    // exactly 12 buffered bytes.
                    if (data_long == 0 && recLog.Count >= 4)
                    {
                        data_long = List_recData[3];
                    }
                    // Complete only when exactly data_long bytes follow from the 0xdd 0x11 0xef
                    // header. If the header differs, or more bytes arrive than byte 3 announced,
                    // the count never equals data_long and the loop ends through the timeout with
                    // -8.
                    if (List_recData.Count > 4 && List_recData[0] == 0xdd && List_recData[1] == 0x11 && List_recData[2] == 0xef && List_recData.Count == data_long)//接收到了读写器的返回数据
                    {
                        // The frame is logged once, after it is complete, not once per partial
                        // read.
                        RecDataLogs(List_recData.ToArray()); 
                        getdata = true;//成功接收数据 
                    }
                    // A 5 ms pause between polls keeps the loop from spinning on the CPU while the
                    // reader is silent.
                    Thread.Sleep(5);
                }
                #endregion
                #region 解析数据
                // Byte 6 is the reply's status byte, and only the value 0x59 leads to decoding the
                // hardware fields. Any other status skips the decoding, leaves hardwareinfo null,
                // and is still passed to RecvStatus at the end.
                if (List_recData[6] == 0x59)
                {
                    hardwareinfo = new HardwareInfo();
                    // A 0x59 reply shorter than 19 bytes cannot supply byte 18. The object just
                    // created is then dropped and hardwareinfo goes back to null, while the status
                    // is still returned.
                    if (List_recData.Count >= 19)
                    {
                        // Bytes 9 and 10 print as four hex digits before the year marker and byte
                        // 11 as two before the month marker. For example, bytes 0x12 0x34 0x56
                        // give 1234年56月.
                        hardwareinfo.ManufactureDate = List_recData[9].ToString("X2") + List_recData[10].ToString("X2") + "年" + List_recData[11].ToString("X2") + "月";
                        // Byte 12 is stored as a plain number, not as hex text like the
                        // neighbouring fields.
                        hardwareinfo.ChannelNo =List_recData[12];
                        // Each nibble of byte 13 becomes one decimal part around the dot. 0x15
                        // gives 1.5W, while 0x1A gives 1.10W, because the low nibble A is written
                        // as 10.
                        hardwareinfo.Power = Convert.ToInt32(List_recData[13].ToString("X2").Substring(0, 1), 16) + "." +
                            Convert.ToInt32(List_recData[13].ToString("X2").Substring(1), 16) + "W";
                        // Byte 14 is split into nibbles the same way, so 0x21 gives 2.1.
                        hardwareinfo.HardwareVersion = Convert.ToInt32(List_recData[14].ToString("X2").Substring(0, 1), 16) +
                            "." + Convert.ToInt32(List_recData[14].ToString("X2").Substring(1), 16);
                        // Byte 15 uses the same nibble split, so 0x0C gives 0.12.
                        hardwareinfo.FirmwareVersion = Convert.ToInt32(List_recData[15].ToString("X2").Substring(0, 1), 16) +
                            "." + Convert.ToInt32(List_recData[15].ToString("X2").Substring(1), 16);
                        // Bytes 16 and 17 are joined as four hex digits, so 0x01 0xA2 gives 01A2.
                        hardwareinfo.SerialNumber = List_recData[16].ToString("X2") + List_recData[17].ToString("X2");
                        // Byte 18 values 00 to 03 map to single letters. Any other value is kept
                        // as its two hex digits, so 0x07 gives 07.
                        switch (List_recData[18].ToString("X2"))
                        {
                            case "00":
                                hardwareinfo.Other = "L";
                                break;
                            case "01":
                                hardwareinfo.Other = "R";
                                break;
                            case "02":
                                hardwareinfo.Other = "U";
                                break;
                            case "03":
                                hardwareinfo.Other = "D";
                                break;
                            default:
                                hardwareinfo.Other = List_recData[18].ToString("X2");
                                break;
                        }
                    }else
                        hardwareinfo = null;
                }
                #endregion
                // Returned on every completed reply: the decoded 0x59 case, the short 0x59 case
                // where hardwareinfo was reset to null, and every other status byte.
                return HF_ReaderLib.Handler.ReceiveDataHandler.RecvStatus(List_recData[6]);
            }
            catch (Exception exception)
            {
                // An exception whose message contains the port-closed text becomes -1. Every other
                // failure becomes -9, for example indexing byte 6 of a reply that is too short or
                // a listener cast that fails.
                if (exception.Message.Contains("端口被关闭"))
                {
                    return -1;
                }
                else
                    return -9;
            }
        }
        /// <summary>
        /// 盘存，默认编码模式为ISO-15693标准编码
        /// </summary>
        /// <param name="antennaID">天线号，0时为自动判断有无天线</param>
        /// <param name="tagInfoList">标签信息集合（UID等）</param>
        /// <param name="timeOut">超时时间</param>
        /// <returns>
        /// 返回0成功；-1数据错误；-2选择命令或复位错误；-3天线状态不对；-4发送超时；
        /// -5没有射频卡；-6搜索卡过程出错；-7天线损坏；-8读超时;-9系统错误; 0x92系统繁忙
        /// </returns>
        internal int Inventory(int antennaID,out List<TagInfoEntity> tagInfoList, int timeOut = 3000)
        {
            // Stays null when the method leaves through the timeout or the catch. Otherwise it is
            // filled from the collected tag frames after the end frame arrives.
            tagInfoList = null;
            try
            {
                #region 发送数据
                NetworkStream networkStream = client.GetStream();
                // antennaID goes to SendDataHandler.Inventory unchanged. The doc comment above
                // gives 0 as the value for automatic antenna detection.
                byte[] rfid = HF_ReaderLib.Handler.SendDataHandler.Inventory(antennaID);
                SendDataLogs(rfid);
                networkStream.Write(rfid, 0, rfid.Length);//发送RFID数据
                Thread.Sleep(20);
                // Both lists receive the same bytes, but only List_recData is cut down frame by
                // frame. recLog keeps everything that arrived and is not read again here.
                List<byte> recLog = new List<byte>(4096);
                List<byte> List_recData = new List<byte>(4096);
                #endregion

                // Length of the frame currently at the front of the buffer. It is read again from
                // byte 3 each time a frame is removed.
                int data_long = 0;
                #region 接收数据
                bool getdata = false;
                double dt_cmdTimeOut = Environment.TickCount;
                // Holds the end frame once it arrives and stays null until a 12-byte frame with
                // the right header has been seen.
                byte[] re_data = null;
                // Collects each whole 19-byte tag frame in arrival order. They are decoded only
                // after the end frame.
                List<List<byte>> tagList = new List<List<byte>>();
                while (!getdata)
                {
                    if (Environment.TickCount - dt_cmdTimeOut > timeOut)
                    {
                        //进入超时状态
                        return -8;
                    }
                    byte[] rec_data = new byte[4096];
                    int bytesRead = networkStream.DataAvailable ? networkStream.Read(rec_data, 0, rec_data.Length) : 0;
                    if (bytesRead > 0)
                    {
                        // Every chunk pushes the idle deadline forward, so an inventory that keeps
                        // sending tag frames is not cut off while data is still flowing.
                        dt_cmdTimeOut = Environment.TickCount;
                        //取RFID有效字节（4096是数组长度）
                        recLog.AddRange(rec_data.Take(bytesRead).ToArray());
                        List_recData.AddRange(rec_data.Take(bytesRead).ToArray());
                    }
                    if (data_long == 0 && List_recData.Count >= 4)//累计判断数据包是否接收完毕
                    {
                        data_long = List_recData[3];
                    }
                    // Removes as many complete frames as the buffer holds in one pass. Example: a
                    // single read of 50 bytes made of two 19-byte tag frames and a 12-byte end
                    // frame runs this loop three times, empties the buffer and sets getdata.
                    while (List_recData.Count > 4 && List_recData.Count >= data_long)//存在未处理的包头
                    {
                        // Each frame is logged on its own, cut to the length its byte 3 gives.
                        RecDataLogs(List_recData.Take(List_recData[3]).ToArray());
                        // A 12-byte frame (byte 3 = 0x0c) with the right header ends the
                        // inventory. Its byte 6 later becomes the return status.
                        if (List_recData[0] == 0xdd && List_recData[1] == 0x11 && List_recData[2] == 0xef && List_recData[3] == 0x0c)
                        {
                            re_data = List_recData.Take(List_recData[3]).ToArray();
                            getdata = true;
                        }
                        else if (List_recData[0] == 0xdd && List_recData[1] == 0x11 && List_recData[2] == 0xef && List_recData[3] == 0x13)
                        {
                            // 19-byte frames (0x13) are tag records. A frame of any other length,
                            // or with a different header, is logged and then discarded.
                            tagList.Add(List_recData.Take(List_recData[3]).ToList());
                        }
                        // The frame is removed by the length in its own byte 3, whether or not its
                        // header matched, so the next frame must start right after it.
                        List_recData.RemoveRange(0, List_recData[3]);
                        // Reading the next length needs byte 3 to be present. With four bytes or
                        // fewer left, data_long goes back to 0 and is picked up again after more
                        // bytes arrive.
                        if (List_recData.Count > 4)
                        {
                            data_long = List_recData[3];
                        }
                        else
                            data_long = 0;
                    }
                    // Polls every 1 ms here, against 5 ms in the single-reply commands.
                    Thread.Sleep(1);
                }
                #endregion
                #region 解析数据
                // Tag frames are decoded only on this path. A timeout after some tags had arrived
                // still returns -8 with tagInfoList null.
                tagInfoList = HF_ReaderLib.Handler.ReceiveDataHandler.GetTagInfoListByRecvData(tagList);
                #endregion
                // re_data is always the 12-byte end frame, so the length test passes and its byte
                // 6 is mapped by RecvStatus into the result code.
                return re_data.Length > 7 ? HF_ReaderLib.Handler.ReceiveDataHandler.RecvStatus(re_data[6]) : -1;
            }
            catch (Exception ex)
            {
                // Exceptions map as in every command here: the port-closed text gives -1, and
                // anything else gives -9.
                if (ex.Message.Contains("端口被关闭"))
                {
                    return -1;
                }
                else
                    return -9;
            }
        }
        #region 基础指令
        /// <summary>
        /// 停止，成功后天线无补偿信息辐射
        /// </summary>
        /// <param name="uid">UID</param>
        /// <param name="antennaID">天线号，0时为自动判断有无天线</param>
        /// <param name="timeOut">超时时间</param>
        /// <returns>
        /// 返回0成功；-1数据错误；-2选择命令或复位错误；-3天线状态不对；-4发送超时；
        /// -5没有射频卡；-6搜索卡过程出错；-7天线损坏；-8读超时;-9系统错误; 0x92系统繁忙
        /// </returns>
        internal int StayQuiet(String uid,int antennaID=0, int timeOut = 3000)
        {
            // Sends the stay-quiet request for one UID and returns the status byte of the single
            // reply frame, mapped by RecvStatus. Nothing else in the reply is decoded.
            try
            {
                #region 发送数据
                NetworkStream networkStream = client.GetStream();
                // Whatever SendDataHandler.StayQuiet throws for an unusable uid or antennaID is
                // caught below and returned as -9.
                byte[] data = HF_ReaderLib.Handler.SendDataHandler.StayQuiet(uid, antennaID);
                SendDataLogs(data);
                networkStream.Write(data, 0, data.Length);//发送RFID数据
                Thread.Sleep(20);
                List<byte> List_recData = new List<byte>(4096);
                #endregion

                int data_long = 0;
                #region 接收数据
                bool getdata = false;
                // Unlike the other commands here, this loop never moves the mark when data
                // arrives. timeOut therefore limits the whole wait, counted from just before
                // polling starts, not just the gaps between chunks.
                double dt_cmdTimeOut = Environment.TickCount;
                List<byte> recLog = new List<byte>(4096);
                while (!getdata)
                {
                    if (Environment.TickCount - dt_cmdTimeOut > timeOut)
                    {
                        //进入超时状态
                        return -8;
                    }
                    byte[] rec_data = new byte[4096];
                    int bytesRead = networkStream.DataAvailable ? networkStream.Read(rec_data, 0, rec_data.Length) : 0;
                    if (bytesRead > 0)
                    {
                        //取RFID有效字节（4096是数组长度）
                        List_recData.AddRange(rec_data.Take(bytesRead).ToArray());
                        recLog.AddRange(rec_data.Take(bytesRead).ToArray());
                    }
                    // Tests recLog's count, which always equals List_recData's, because both
                    // receive every chunk together.
                    if (data_long == 0 && recLog.Count >= 4)
                    {
                        data_long = List_recData[3];
                    }
                    // Same exact-length completion test as GetInformation. Extra trailing bytes or
                    // a different header end the wait through the timeout.
                    if (List_recData.Count > 4 && List_recData[0] == 0xdd && List_recData[1] == 0x11 && List_recData[2] == 0xef && List_recData.Count == data_long)//接收到了读写器的返回数据
                    {
                        RecDataLogs(List_recData.ToArray()); 
                        getdata = true;//成功接收数据 
                    }
                    Thread.Sleep(5);
                }
                #endregion
                // Only byte 6 of the completed frame is used. A frame shorter than seven bytes
                // makes this index throw, and the catch returns -9.
                return HF_ReaderLib.Handler.ReceiveDataHandler.RecvStatus(List_recData[6]);
            }
            catch (Exception exception)
            {
                if (exception.Message.Contains("端口被关闭"))
                {
                    return -1;
                }
                else
                    return -9;
            }
        }
        #endregion
        #region 读卡器命令：读取标签数据
        /// <summary>
        /// 多块锁定指令
        /// 
        /// </summary>
        /// <param name="blockIndex"></param>
        /// <param name="timeOut"></param>
        /// <returns></returns>
        internal int LockBlock(int blockIndex, int blockCount, int antennaID = 0, int timeOut = 3000)
        {
            // Sends a lock request for blockCount blocks starting at blockIndex without naming a
            // tag. The values are not checked here, only passed to LockMultBlockNoUID, and the
            // result is the status of the single reply.
            try
            {
                #region 发送数据
                NetworkStream networkStream = client.GetStream();
                byte[] rfid;
                rfid = HF_ReaderLib.Handler.SendDataHandler.LockMultBlockNoUID(blockIndex, blockCount, antennaID);
                SendDataLogs(rfid);
                networkStream.Write(rfid, 0, rfid.Length);//发送RFID数据
                Thread.Sleep(20);
                #endregion
                #region 接收数据
                // Same role as data_long in the inventory methods: byte 3 of the reply, the total
                // number of bytes the frame must reach.
                int realLength = 0;
                List<byte> List_recData = new List<byte>(4096);
                bool getdata = false;
                double dt_cmdTimeOut = Environment.TickCount;
                while (!getdata)
                {
                    if (Environment.TickCount - dt_cmdTimeOut > timeOut)
                    {
                        //进入超时状态
                        return -8;
                    }
                    byte[] rec_data = new byte[4096];
                    int bytesRead = networkStream.DataAvailable ? networkStream.Read(rec_data, 0, rec_data.Length) : 0;
                    if (bytesRead > 0)
                    {
                        // Refreshes the idle mark on each chunk, unlike StayQuiet, so timeOut
                        // counts only silent time.
                        dt_cmdTimeOut = Environment.TickCount;
                        //取RFID有效字节（4096是数组长度）
                        List_recData.AddRange(rec_data.Take(bytesRead).ToArray());
                    }
                    if (realLength == 0 && List_recData.Count >= 4)
                    {
                        realLength = List_recData[3];
                    }
                    // Example: a 12-byte reply arriving as 5 bytes and then 7 sets realLength to
                    // 12 after the first read. It completes after the second, when the buffer
                    // holds exactly 12 bytes.
                    if (List_recData.Count > 4 && List_recData[0] == 0xdd && List_recData[1] == 0x11 && List_recData[2] == 0xef && List_recData.Count == realLength)//接收到了读写器的返回数据
                    {
                        RecDataLogs(List_recData.ToArray()); 
                        getdata = true;//成功接收数据 
                    }
                    Thread.Sleep(5);
                }
                #endregion
                #region 解析数据
                // The lock reply carries no data beyond its status, so only byte 6 is mapped.
                return HF_ReaderLib.Handler.ReceiveDataHandler.RecvStatus(List_recData[6]);
                #endregion
            }
            catch (Exception exception)
            {
                if (exception.Message.Contains("端口被关闭"))
                {
                    return -1;
                }
                else
                    return -9;
            }
        }
        /// <summary>
        /// 多块锁定指令
        /// 
        /// </summary>
        /// <param name="blockIndex"></param>
        /// <param name="timeOut"></param>
        /// <returns></returns>
        internal int LockBlock(String uid, int blockIndex, int blockCount, int antennaID = 0, int timeOut = 3000)
        {
            // Same exchange as the lock overload without a UID. The request is built by
            // LockMultBlockWithUID with the uid added in front of the block range.
            try
            {
                #region 发送数据
                NetworkStream networkStream = client.GetStream();
                byte[] rfid;
                rfid = HF_ReaderLib.Handler.SendDataHandler.LockMultBlockWithUID(uid, blockIndex, blockCount, antennaID);
                SendDataLogs(rfid);
                networkStream.Write(rfid, 0, rfid.Length);//发送RFID数据
                Thread.Sleep(20);
                #endregion
                #region 接收数据
                int realLength = 0;
                List<byte> List_recData = new List<byte>(4096);
                bool getdata = false;
                double dt_cmdTimeOut = Environment.TickCount;
                while (!getdata)
                {
                    if (Environment.TickCount - dt_cmdTimeOut > timeOut)
                    {
                        //进入超时状态
                        return -8;
                    }
                    byte[] rec_data = new byte[4096];
                    int bytesRead = networkStream.DataAvailable ? networkStream.Read(rec_data, 0, rec_data.Length) : 0;
                    if (bytesRead > 0)
                    {
                        dt_cmdTimeOut = Environment.TickCount;
                        //取RFID有效字节（4096是数组长度）
                        List_recData.AddRange(rec_data.Take(bytesRead).ToArray());
                    }
                    if (realLength == 0 && List_recData.Count >= 4)
                    {
                        realLength = List_recData[3];
                    }
                    // The frame must match the three header bytes and reach exactly realLength
                    // bytes. A reply that overshoots that length waits out the timeout and returns
                    // -8.
                    if (List_recData.Count > 4 && List_recData[0] == 0xdd && List_recData[1] == 0x11 && List_recData[2] == 0xef && List_recData.Count == realLength)//接收到了读写器的返回数据
                    {
                        RecDataLogs(List_recData.ToArray()); 
                        getdata = true;//成功接收数据 
                    }
                    Thread.Sleep(5);
                }
                #endregion
                #region 解析数据
                // Only the status byte is reported. The caller gets no indication of which blocks
                // are now locked beyond this single code.
                return HF_ReaderLib.Handler.ReceiveDataHandler.RecvStatus(List_recData[6]);
                #endregion
            }
            catch (Exception exception)
            {
                if (exception.Message.Contains("端口被关闭"))
                {
                    return -1;
                }
                else
                    return -9;
            }
        }
        /// <summary>
        /// 读区块，默认编码模式为ISO-15693标准编码
        /// </summary>
        /// <param name="blockIndex">数据块起始地址</param>
        /// <param name="blockCount">数据块数量</param>
        /// <param name="blockData">每个数据块内容</param>
        /// <param name="antennaID">天线号，0时为自动判断有无天线</param>
        /// <param name="timeOut">超时时间</param>
        /// <returns>
        /// 返回0成功；-1数据错误；-2选择命令或复位错误；-3天线状态不对；-4发送超时；
        /// -5没有射频卡；-6搜索卡过程出错；-7天线损坏；-8读超时;-9系统错误; 0x92系统繁忙
        /// </returns>
        internal int ReadMultBlock(int blockIndex, int blockCount, out string[] blockData, int antennaID = 0, int timeOut = 3000)
        {
            // Allocated before the try, so a negative blockCount throws out of the method instead
            // of becoming a code. On every failure path the array comes back with its entries
            // still null.
            blockData = new string[blockCount];
            try
            {
                #region 发送数据
                NetworkStream networkStream = client.GetStream();
                byte[] rfid;
                // The request names no UID; the block range and antenna go to ReadMultBlockNoUID
                // as given.
                rfid = HF_ReaderLib.Handler.SendDataHandler.ReadMultBlockNoUID(blockIndex, blockCount, antennaID);
                SendDataLogs(rfid);
                networkStream.Write(rfid, 0, rfid.Length);//发送RFID数据
                Thread.Sleep(20);
                #endregion
                #region 接收数据
                int realLength = 0;
                List<byte> List_recData = new List<byte>(4096);
                bool getdata = false;
                double dt_cmdTimeOut = Environment.TickCount;
                while (!getdata)
                {
                    if (Environment.TickCount - dt_cmdTimeOut > timeOut)
                    {
                        //进入超时状态
                        return -8;
                    }
                    byte[] rec_data = new byte[4096];
                    int bytesRead = networkStream.DataAvailable ? networkStream.Read(rec_data, 0, rec_data.Length) : 0;
                    if (bytesRead > 0)
                    {
                        dt_cmdTimeOut = Environment.TickCount;
                        //取RFID有效字节（4096是数组长度）
                        List_recData.AddRange(rec_data.Take(bytesRead).ToArray());
                    }
                    if (realLength == 0 && List_recData.Count >= 4)
                    {
                        realLength = List_recData[3];
                    }
                    // A complete reply is exactly byte 3 bytes long and starts with the three
                    // header bytes. Anything else ends the wait through the timeout.
                    if (List_recData.Count > 4 && List_recData[0] == 0xdd && List_recData[1] == 0x11 && List_recData[2] == 0xef && List_recData.Count == realLength)//接收到了读写器的返回数据
                    {
                        RecDataLogs(List_recData.ToArray()); 
                        getdata = true;//成功接收数据 
                    }
                    Thread.Sleep(5);
                }
                #endregion
                #region 解析数据
                // Byte 6 equal to blockCount marks a data reply, and any other value is handled as
                // a status code. byte.Parse on blockCount's text throws for counts above 255, and
                // that ends in -9.
                if (List_recData[6] == byte.Parse(blockCount.ToString()))
                {
                    // Block data starts at byte 8, and byte 7 plus one gives the size of each
                    // block, so byte 6 blocks of that size are taken. Example: 2 blocks with byte
                    // 7 = 3 take bytes 8 to 15, which becomes 16 hex characters once spaces are
                    // removed.
                    string Rec_Data2 = Converter.ByteArrayToHexString(List_recData.Skip(8).Take(List_recData[6] * (List_recData[7] + 1)).ToArray()).Replace(" ", "");
                    for (int i = 0; i < blockCount; i++)
                    {
                        // Each block is cut as byte 7 plus one bytes, twice that many hex
                        // characters. With 2 blocks and byte 7 = 4 this takes characters 0 to 9
                        // and 10 to 19.
                        blockData[i] = Rec_Data2.Substring(i * (List_recData[7] + 1) * 2, (List_recData[7] + 1) * 2);
                    }
                    // A data reply returns 0 directly, without passing byte 6 through RecvStatus,
                    // because byte 6 held the block count.
                    return 0;
                }
                else
                    return HF_ReaderLib.Handler.ReceiveDataHandler.RecvStatus(List_recData[6]);
                #endregion
            }
            catch (Exception exception)
            {
                if (exception.Message.Contains("端口被关闭"))
                {
                    return -1;
                }
                else
                    return -9;
            }
        }
        /// <summary>
        /// 读区块
        /// </summary>
        /// <param name="uid">UID</param>
        /// <param name="blockIndex">数据块起始地址</param>
        /// <param name="blockCount">数据块数量</param>
        /// <param name="blockData">每个数据块内容</param>
        /// <param name="antennaID">天线号，0时为自动判断有无天线</param>
        /// <param name="timeOut">超时时间</param>
        /// <returns>
        /// 返回0成功；-1数据错误；-2选择命令或复位错误；-3天线状态不对；-4发送超时；
        /// -5没有射频卡；-6搜索卡过程出错；-7天线损坏；-8读超时;-9系统错误; 0x92系统繁忙
        /// </returns>
        internal int ReadMultBlock(String uid, int blockIndex, int blockCount, out string[] blockData, int antennaID = 0, int timeOut = 3000)
        {
            // Same sizing rule as the overload without a UID: a negative blockCount throws here,
            // before the try, and any error leaves the entries null.
            blockData = new string[blockCount];
            try
            {
                #region 发送数据
                NetworkStream networkStream = client.GetStream();
                byte[] rfid;
                // The only difference from the overload without a UID is this request builder,
                // which receives the uid along with the block range.
                rfid = HF_ReaderLib.Handler.SendDataHandler.ReadMultBlockWithUID(uid, blockIndex, blockCount, antennaID);
                SendDataLogs(rfid);
                networkStream.Write(rfid, 0, rfid.Length);//发送RFID数据
                Thread.Sleep(20);
                #endregion
                #region 接收数据
                int realLength = 0;
                List<byte> List_recData = new List<byte>(4096);
                bool getdata = false;
                double dt_cmdTimeOut = Environment.TickCount;
                while (!getdata)
                {
                    if (Environment.TickCount - dt_cmdTimeOut > timeOut)
                    {
                        //进入超时状态
                        return -8;
                    }
                    byte[] rec_data = new byte[4096];
                    int bytesRead = networkStream.DataAvailable ? networkStream.Read(rec_data, 0, rec_data.Length) : 0;
                    if (bytesRead > 0)
                    {
                        dt_cmdTimeOut = Environment.TickCount;
                        //取RFID有效字节（4096是数组长度）
                        List_recData.AddRange(rec_data.Take(bytesRead).ToArray());
                    }
                    if (realLength == 0 && List_recData.Count >= 4)
                    {
                        realLength = List_recData[3];
                    }
                    if (List_recData.Count > 4 && List_recData[0] == 0xdd && List_recData[1] == 0x11 && List_recData[2] == 0xef && List_recData.Count == realLength)//接收到了读写器的返回数据
                    {
                        RecDataLogs(List_recData.ToArray()); 
                        getdata = true;//成功接收数据 
                    }
                    Thread.Sleep(5);
                }
                #endregion
                #region 解析数据
                // A block count above 255 makes byte.Parse throw. Otherwise a byte 6 that differs
                // from blockCount is treated as a status rather than as data.
                if (List_recData[6] == byte.Parse(blockCount.ToString()))
                {
                    // Takes byte 6 times (byte 7 plus one) bytes from byte 8. A reply shorter than
                    // that yields a shorter string, the Substring calls below throw, and the
                    // method returns -9.
                    string Rec_Data2 = Converter.ByteArrayToHexString(List_recData.Skip(8).Take(List_recData[6] * (List_recData[7] + 1)).ToArray()).Replace(" ", "");
                    for (int i = 0; i < blockCount; i++)
                    {
                        // Block i starts at character i*(b+1)*2 and runs for (b+1)*2 characters,
                        // where b is byte 7. With b = 3, block 1 covers characters 8 to 15.
                        blockData[i] = Rec_Data2.Substring(i * (List_recData[7] + 1) * 2, (List_recData[7] + 1) * 2);
                    }
                    // As in the overload without a UID, success is 0 rather than a RecvStatus
                    // result.
                    return 0;
                }
                else
                    return HF_ReaderLib.Handler.ReceiveDataHandler.RecvStatus(List_recData[6]);
                #endregion
            }
            catch (Exception exception)
            {
                if (exception.Message.Contains("端口被关闭"))
                {
                    return -1;
                }
                else
                    return -9;
            }
        }
        /// <summary>
        /// 写区块，默认编码模式为ISO-15693标准编码
        /// </summary>
        /// <param name="blockIndex">数据块起始地址</param>
        /// <param name="blockCount">数据块数量</param>
        /// <param name="blockData">每个数据块内容</param>
        /// <param name="antennaID">天线号，0时为自动判断有无天线</param>
        /// <param name="timeOut">超时时间</param>
        /// <returns>
        /// 返回0成功；-1数据错误；-2选择命令或复位错误；-3天线状态不对；-4发送超时；-5没有射频卡；-6搜索卡过程出错；
        /// -7天线损坏；-8读超时;-9系统错误
        /// </returns>
        internal int WriteMultBlock(int blockIndex, int blockCount, string[] blockData, int antennaID = 0, int timeOut = 3000)
        {
            // Validation has its own try, so a null blockData, whose Length access throws, is
            // reported as -1 just like a wrong count.
            try
            {
                // Four strings are required per block: blockCount 3 needs exactly 12 entries, and
                // 11 or 13 entries return -1 before anything is sent.
                if (blockData.Length != (blockCount * 4))
                {
                    return -1;
                }
            }
            catch (System.Exception)
            {
                return -1;
            }
            try
            {
                #region 发送数据
                NetworkStream networkStream = client.GetStream();
                byte[] rfid;
                // blockData is passed whole. How its entries are packed into the request frame is
                // decided by WriteMultBlockNoUID.
                rfid = HF_ReaderLib.Handler.SendDataHandler.WriteMultBlockNoUID(blockIndex, blockCount, blockData, antennaID);
                SendDataLogs(rfid);
                networkStream.Write(rfid, 0, rfid.Length);//发送RFID数据
                Thread.Sleep(20);
                #endregion
                #region 接收数据
                List<byte> List_recData = new List<byte>(4096);
                int realLength = 0;
                bool getdata = false;
                double dt_cmdTimeOut = Environment.TickCount;
                while (!getdata)
                {
                    if (Environment.TickCount - dt_cmdTimeOut > timeOut)
                    {
                        //进入超时状态
                        return -8;
                    }
                    byte[] rec_data = new byte[4096];
                    int bytesRead = networkStream.DataAvailable ? networkStream.Read(rec_data, 0, rec_data.Length) : 0;
                    if (bytesRead > 0)
                    {
                        dt_cmdTimeOut = Environment.TickCount;
                        //取RFID有效字节（4096是数组长度）
                        List_recData.AddRange(rec_data.Take(bytesRead).ToArray());
                    }
                    if (realLength == 0 && List_recData.Count >= 4)
                    {
                        realLength = List_recData[3];
                    }
                    // A complete reply is the announced byte-3 length behind the three header
                    // bytes. Write replies are read with the same test as every single-reply
                    // command.
                    if (List_recData.Count > 4 && List_recData[0] == 0xdd && List_recData[1] == 0x11 && List_recData[2] == 0xef && List_recData.Count == realLength)//接收到了读写器的返回数据
                    {
                        RecDataLogs(List_recData.ToArray()); 
                        getdata = true;//成功接收数据 
                    }
                    Thread.Sleep(5);
                }
                #endregion
                #region 解析数据
                // Only the status byte is checked. The written data is not read back, so
                // confirming the content takes a separate ReadMultBlock.
                return HF_ReaderLib.Handler.ReceiveDataHandler.RecvStatus(List_recData[6]);
                #endregion
            }
            catch (Exception exception)
            {
                if (exception.Message.Contains("端口被关闭"))
                {
                    return -1;
                }
                else
                    return -9;
            }
        }
        /// <summary>
        /// 写区块
        /// </summary>
        /// <param name="uid">UID</param>
        /// <param name="blockIndex">数据块起始地址</param>
        /// <param name="blockCount">数据块数量</param>
        /// <param name="blockData">每个数据块内容</param>
        /// <param name="antennaID">天线号，0时为自动判断有无天线</param>
        /// <param name="timeOut">超时时间</param>
        /// <returns>
        /// 返回0成功；-1数据错误；-2选择命令或复位错误；-3天线状态不对；-4发送超时；-5没有射频卡；-6搜索卡过程出错；
        /// -7天线损坏；-8读超时;-9系统错误
        /// </returns>
        internal int WriteMultBlock(String uid, int blockIndex, int blockCount, string[] blockData, int antennaID = 0, int timeOut = 3000)
        {
            // The same four-entries-per-block rule and null handling as the overload without a
            // UID, applied before any bytes are sent.
            try
            {
                if (blockData.Length != (blockCount * 4))
                {
                    return -1;
                }
            }
            catch (Exception)
            {
                return -1;
            }
            try
            {
                #region 发送数据
                NetworkStream networkStream = client.GetStream();
                byte[] rfid;
                // Adds the uid to the request; everything after the write matches the overload
                // without a UID.
                rfid = HF_ReaderLib.Handler.SendDataHandler.WriteMultBlockWithUID(uid, blockIndex, blockCount, blockData, antennaID);
                SendDataLogs(rfid);
                networkStream.Write(rfid, 0, rfid.Length);//发送RFID数据
                Thread.Sleep(20);
                #endregion
                #region 接收数据
                List<byte> List_recData = new List<byte>(4096);
                int realLength = 0;
                bool getdata = false;
                double dt_cmdTimeOut = Environment.TickCount;
                while (!getdata)
                {
                    if (Environment.TickCount - dt_cmdTimeOut > timeOut)
                    {
                        //进入超时状态
                        return -8;
                    }
                    byte[] rec_data = new byte[4096];
                    int bytesRead = networkStream.DataAvailable ? networkStream.Read(rec_data, 0, rec_data.Length) : 0;
                    if (bytesRead > 0)
                    {
                        dt_cmdTimeOut = Environment.TickCount;
                        //取RFID有效字节（4096是数组长度）
                        List_recData.AddRange(rec_data.Take(bytesRead).ToArray());
                    }
                    if (realLength == 0 && List_recData.Count >= 4)
                    {
                        realLength = List_recData[3];
                    }
                    if (List_recData.Count > 4 && List_recData[0] == 0xdd && List_recData[1] == 0x11 && List_recData[2] == 0xef && List_recData.Count == realLength)//接收到了读写器的返回数据
                    {
                        RecDataLogs(List_recData.ToArray()); 
                        getdata = true;//成功接收数据 
                    }
                    Thread.Sleep(5);
                }
                #endregion
                #region 解析数据
                // Returns the mapped status of the single reply, just as in the overload without a
                // UID.
                return HF_ReaderLib.Handler.ReceiveDataHandler.RecvStatus(List_recData[6]);
                #endregion
            }
            catch (Exception exception)
            {
                if (exception.Message.Contains("端口被关闭"))
                {
                    return -1;
                }
                else
                    return -9;
            }
        }
        #endregion
        #region 卡功能指令
        /// <summary>
        /// 进入选择状态
        /// </summary>
        /// <param name="uid">UID</param>
        /// <param name="antennaID">天线号，0时为自动判断有无天线</param>
        /// <param name="timeOut">超时时间</param>
        /// <returns>
        /// 返回0成功；-1数据错误；-2选择命令或复位错误；-3天线状态不对；-4发送超时；
        /// -5没有射频卡；-6搜索卡过程出错；-7天线损坏；-8读超时;-9系统错误; 0x92系统繁忙
        /// </returns>
        internal int SelectionByUid(String uid, int antennaID = 0, int timeOut = 3000)
        {
            // Sends the select request for uid and returns the status of the single reply frame.
            // The reply holds nothing else that is decoded.
            try
            {
                #region 发送数据
                NetworkStream networkStream = client.GetStream();
                byte[] rfid;
                // The frame is built by SelectionByUID from the uid and the constant 0x00.
                rfid = HF_ReaderLib.Handler.SendDataHandler.SelectionByUID(uid, 0x00);
                SendDataLogs(rfid);
                networkStream.Write(rfid, 0, rfid.Length);//发送RFID数据
                Thread.Sleep(20);
                #endregion
                #region 接收数据
                int realLength = 0;
                bool getdata = false;
                double dt_cmdTimeOut = Environment.TickCount;
                List<byte> List_recData = new List<byte>(4096);
                while (!getdata)
                {
                    if (Environment.TickCount - dt_cmdTimeOut > timeOut)
                    {
                        //进入超时状态
                        return -8;
                    }
                    byte[] rec_data = new byte[4096];
                    int bytesRead = networkStream.DataAvailable ? networkStream.Read(rec_data, 0, rec_data.Length) : 0;
                    if (bytesRead > 0)
                    {
                        dt_cmdTimeOut = Environment.TickCount;
                        //取RFID有效字节（4096是数组长度）
                        List_recData.AddRange(rec_data.Take(bytesRead).ToArray());
                    }
                    if (realLength == 0 && List_recData.Count >= 4)
                    {
                        realLength = List_recData[3];
                    }
                    // The frame is complete when it holds exactly realLength bytes behind the 0xdd
                    // 0x11 0xef header.
                    if (List_recData.Count > 4 && List_recData[0] == 0xdd && List_recData[1] == 0x11 && List_recData[2] == 0xef && List_recData.Count == realLength)//接收到了读写器的返回数据
                    {
                        RecDataLogs(List_recData.ToArray()); 
                        getdata = true;//成功接收数据 
                    }
                    Thread.Sleep(5);
                }
                #endregion
                #region 解析数据
                // Byte 6 is mapped by RecvStatus. The doc comment above lists the codes callers
                // are expected to see.
                return HF_ReaderLib.Handler.ReceiveDataHandler.RecvStatus(List_recData[6]);
                #endregion
            }
            catch (Exception exception)
            {
                if (exception.Message.Contains("端口被关闭"))
                {
                    return -1;
                }
                else
                    return -9;
            }
        }

        /// <summary>
        /// 进入READY状态
        /// </summary>
        /// <param name="antennaID">天线号，0时为自动判断有无天线</param>
        /// <param name="timeOut">超时时间</param>
        /// <returns>
        /// 返回0成功；-1数据错误；-2选择命令或复位错误；-3天线状态不对；-4发送超时；
        /// -5没有射频卡；-6搜索卡过程出错；-7天线损坏；-8读超时;-9系统错误; 0x92系统繁忙
        /// </returns>
        internal int ResetToReady(int antennaID = 0, int timeOut = 3000)
        {
            // Sends the reset-to-ready request without a UID and returns the mapped status of the
            // reply. The doc comment on GetBySystemInfo with a UID names this as the call to make
            // after it.
            try
            {
                #region 发送数据
                NetworkStream networkStream = client.GetStream();
                byte[] rfid;
                // Only antennaID shapes this request; no tag is named.
                rfid = HF_ReaderLib.Handler.SendDataHandler.ResetToReadyNoUID(antennaID);
                SendDataLogs(rfid);
                networkStream.Write(rfid, 0, rfid.Length);//发送RFID数据
                Thread.Sleep(20);
                #endregion
                #region 接收数据
                List<byte> List_recData = new List<byte>(4096);
                int realLength = 0;
                bool getdata = false;
                double dt_cmdTimeOut = Environment.TickCount;
                while (!getdata)
                {
                    if (Environment.TickCount - dt_cmdTimeOut > timeOut)
                    {
                        //进入超时状态
                        return -8;
                    }
                    byte[] rec_data = new byte[4096];
                    int bytesRead = networkStream.DataAvailable ? networkStream.Read(rec_data, 0, rec_data.Length) : 0;
                    if (bytesRead > 0)
                    {
                        dt_cmdTimeOut = Environment.TickCount;
                        //取RFID有效字节（4096是数组长度）
                        List_recData.AddRange(rec_data.Take(bytesRead).ToArray());
                    }
                    if (realLength == 0 && List_recData.Count >= 4)
                    {
                        realLength = List_recData[3];
                    }
                    // Same completion test as the other single-reply commands: header match and
                    // exact length.
                    if (List_recData.Count > 4 && List_recData[0] == 0xdd && List_recData[1] == 0x11 && List_recData[2] == 0xef && List_recData.Count == realLength)//接收到了读写器的返回数据
                    {
                        RecDataLogs(List_recData.ToArray()); 
                        getdata = true;//成功接收数据 
                    }
                    Thread.Sleep(5);
                }
                #endregion
                #region 解析数据
                return HF_ReaderLib.Handler.ReceiveDataHandler.RecvStatus(List_recData[6]);
                #endregion
            }
            catch (Exception exception)
            {
                if (exception.Message.Contains("端口被关闭"))
                {
                    return -1;
                }
                else
                    return -9;
            }
        }

        /// <summary>
        /// 进入READY状态
        /// </summary>
        /// <param name="uid">UID</param>
        /// <param name="antennaID">天线号，0时为自动判断有无天线</param>
        /// <param name="timeOut">超时时间</param>
        /// <returns>
        /// 返回0成功；-1数据错误；-2选择命令或复位错误；-3天线状态不对；-4发送超时；
        /// -5没有射频卡；-6搜索卡过程出错；-7天线损坏；-8读超时;-9系统错误; 0x92系统繁忙
        /// </returns>
        internal int ResetToReady(String uid, int antennaID = 0, int timeOut = 3000)
        {
            // Variant of ResetToReady that includes uid in the request; the receive and status
            // handling match the overload without a UID.
            try
            {
                #region 发送数据
                NetworkStream networkStream = client.GetStream();
                // Anything ResetToReadyWithUID throws for an unusable uid or antennaID is caught
                // below and returned as -9.
                byte[] rfid = HF_ReaderLib.Handler.SendDataHandler.ResetToReadyWithUID(uid, antennaID);
                SendDataLogs(rfid);
                networkStream.Write(rfid, 0, rfid.Length);//发送RFID数据
                Thread.Sleep(20);
                #endregion
                #region 接收数据
                List<byte> List_recData = new List<byte>(4096);
                int realLength = 0;
                bool getdata = false;
                double dt_cmdTimeOut = Environment.TickCount;
                while (!getdata)
                {
                    if (Environment.TickCount - dt_cmdTimeOut > timeOut)
                    {
                        //进入超时状态
                        return -8;
                    }
                    byte[] rec_data = new byte[4096];
                    int bytesRead = networkStream.DataAvailable ? networkStream.Read(rec_data, 0, rec_data.Length) : 0;
                    if (bytesRead > 0)
                    {
                        dt_cmdTimeOut = Environment.TickCount;
                        //取RFID有效字节（4096是数组长度）
                        List_recData.AddRange(rec_data.Take(bytesRead).ToArray());
                    }
                    if (realLength == 0 && List_recData.Count >= 4)
                    {
                        realLength = List_recData[3];
                    }
                    if (List_recData.Count > 4 && List_recData[0] == 0xdd && List_recData[1] == 0x11 && List_recData[2] == 0xef && List_recData.Count == realLength)//接收到了读写器的返回数据
                    {
                        RecDataLogs(List_recData.ToArray()); 
                        getdata = true;//成功接收数据 
                    }
                    Thread.Sleep(5);
                }
                #endregion
                #region 解析数据
                return HF_ReaderLib.Handler.ReceiveDataHandler.RecvStatus(List_recData[6]);
                #endregion
            }
            catch (Exception exception)
            {
                if (exception.Message.Contains("端口被关闭"))
                {
                    return -1;
                }
                else
                    return -9;
            }
        }
        #endregion
        #region AFI锁定保护功能
        /// <summary>
        /// Writes an AFI value without naming a tag. afi is passed as a string to WriteAFINoUID,
        /// which builds the frame, and the result is the mapped status of the single reply.
        /// </summary>
        internal int WritebyAFI(string afi, int antennaID = 0, int timeOut = 3000)
        {
            try
            {
                #region 发送数据
                NetworkStream networkStream = client.GetStream();
                byte[] rfid;
                // The afi text goes to WriteAFINoUID unchecked. Any failure there is caught below
                // and returned as -9.
                rfid = HF_ReaderLib.Handler.SendDataHandler.WriteAFINoUID(afi, antennaID);
                SendDataLogs(rfid);
                networkStream.Write(rfid, 0, rfid.Length);//发送RFID数据
                Thread.Sleep(20);
                #endregion
                #region 接收数据
                List<byte> List_recData = new List<byte>(4096);
                int realLength = 0;
                bool getdata = false;
                double dt_cmdTimeOut = Environment.TickCount;
                while (!getdata)
                {
                    if (Environment.TickCount - dt_cmdTimeOut > timeOut)
                    {
                        //进入超时状态
                        return -8;
                    }
                    byte[] rec_data = new byte[4096];
                    int bytesRead = networkStream.DataAvailable ? networkStream.Read(rec_data, 0, rec_data.Length) : 0;
                    if (bytesRead > 0)
                    {
                        dt_cmdTimeOut = Environment.TickCount;
                        //取RFID有效字节（4096是数组长度）
                        List_recData.AddRange(rec_data.Take(bytesRead).ToArray());
                    }
                    if (realLength == 0 && List_recData.Count >= 4)
                    {
                        realLength = List_recData[3];
                    }
                    // Same exact-length completion test as the other single-reply commands.
                    if (List_recData.Count > 4 && List_recData[0] == 0xdd && List_recData[1] == 0x11 && List_recData[2] == 0xef && List_recData.Count == realLength)//接收到了读写器的返回数据
                    {
                        RecDataLogs(List_recData.ToArray()); 
                        getdata = true;//成功接收数据 
                    }
                    Thread.Sleep(5);
                }
                #endregion
                #region 解析数据
                // Only byte 6 of the reply is used; there is no read-back of the AFI written.
                return HF_ReaderLib.Handler.ReceiveDataHandler.RecvStatus(List_recData[6]);
                #endregion
            }
            catch (Exception exception)
            {
                if (exception.Message.Contains("端口被关闭"))
                {
                    return -1;
                }
                else
                    return -9;
            }
        }
        /// <summary>
        /// Same as the AFI write without a UID, but the request is built by WriteAFIWithUID with
        /// uid in it.
        /// </summary>
        internal int WritebyAFI(string uid, string afi, int antennaID = 0, int timeOut = 3000)
        {
            try
            {
                #region 发送数据
                NetworkStream networkStream = client.GetStream();
                byte[] rfid;
                rfid = HF_ReaderLib.Handler.SendDataHandler.WriteAFIWithUID(uid, afi, antennaID);
                SendDataLogs(rfid);
                networkStream.Write(rfid, 0, rfid.Length);//发送RFID数据
                Thread.Sleep(20);
                #endregion
                #region 接收数据
                List<byte> List_recData = new List<byte>(4096);
                int realLength = 0;
                bool getdata = false;
                double dt_cmdTimeOut = Environment.TickCount;
                while (!getdata)
                {
                    if (Environment.TickCount - dt_cmdTimeOut > timeOut)
                    {
                        //进入超时状态
                        return -8;
                    }
                    byte[] rec_data = new byte[4096];
                    int bytesRead = networkStream.DataAvailable ? networkStream.Read(rec_data, 0, rec_data.Length) : 0;
                    if (bytesRead > 0)
                    {
                        dt_cmdTimeOut = Environment.TickCount;
                        //取RFID有效字节（4096是数组长度）
                        List_recData.AddRange(rec_data.Take(bytesRead).ToArray());
                    }
                    if (realLength == 0 && List_recData.Count >= 4)
                    {
                        realLength = List_recData[3];
                    }
                    if (List_recData.Count > 4 && List_recData[0] == 0xdd && List_recData[1] == 0x11 && List_recData[2] == 0xef && List_recData.Count == realLength)//接收到了读写器的返回数据
                    {
                        RecDataLogs(List_recData.ToArray()); 
                        getdata = true;//成功接收数据 
                    }
                    Thread.Sleep(5);
                }
                #endregion
                #region 解析数据
                // Returns the mapped status of the single reply frame.
                return HF_ReaderLib.Handler.ReceiveDataHandler.RecvStatus(List_recData[6]);
                #endregion
            }
            catch (Exception exception)
            {
                if (exception.Message.Contains("端口被关闭"))
                {
                    return -1;
                }
                else
                    return -9;
            }
        }
        /// <summary>
        /// AFI write that also sends a password. The password length is checked here, and the frame
        /// is built by WriteAFIByPassword from uid, afi and password.
        /// </summary>
        internal int WriteAFIByPassWord(string uid, string afi, string password, int antennaID = 0, int timeOut = 3000)
        {
            try
            {
                // The password must be exactly eight characters. A null password throws on Length
                // and is returned as -1 by the catch below, before anything is sent.
                if (password.Length != 8)
                {
                    return -1;
                }
            }
            catch (Exception)
            {
                return -1;
            }
            try
            {
                #region 发送数据
                NetworkStream networkStream = client.GetStream();
                byte[] rfid;
                // Only the length was checked above. Any other rejection of the password strings
                // happens in WriteAFIByPassword or in the reader's status byte.
                rfid = HF_ReaderLib.Handler.SendDataHandler.WriteAFIByPassword(uid, afi, password, antennaID);
                SendDataLogs(rfid);
                networkStream.Write(rfid, 0, rfid.Length);//发送RFID数据
                Thread.Sleep(20);
                #endregion
                #region 接收数据
                List<byte> List_recData = new List<byte>(4096);
                int realLength = 0;
                bool getdata = false;
                double dt_cmdTimeOut = Environment.TickCount;
                while (!getdata)
                {
                    if (Environment.TickCount - dt_cmdTimeOut > timeOut)
                    {
                        //进入超时状态
                        return -8;
                    }
                    byte[] rec_data = new byte[4096];
                    int bytesRead = networkStream.DataAvailable ? networkStream.Read(rec_data, 0, rec_data.Length) : 0;
                    if (bytesRead > 0)
                    {
                        dt_cmdTimeOut = Environment.TickCount;
                        //取RFID有效字节（4096是数组长度）
                        List_recData.AddRange(rec_data.Take(bytesRead).ToArray());
                    }
                    if (realLength == 0 && List_recData.Count >= 4)
                    {
                        realLength = List_recData[3];
                    }
                    if (List_recData.Count > 4 && List_recData[0] == 0xdd && List_recData[1] == 0x11 && List_recData[2] == 0xef && List_recData.Count == realLength)//接收到了读写器的返回数据
                    {
                        RecDataLogs(List_recData.ToArray()); 
                        getdata = true;//成功接收数据 
                    }
                    Thread.Sleep(5);
                }
                #endregion
                #region 解析数据
                // A wrong password is reported only through the reader's status byte and its
                // RecvStatus mapping.
                return HF_ReaderLib.Handler.ReceiveDataHandler.RecvStatus(List_recData[6]);
                #endregion
            }
            catch (Exception exception)
            {
                if (exception.Message.Contains("端口被关闭"))
                {
                    return -1;
                }
                else
                    return -9;
            }
        }
        /// <summary>
        /// Sends the AFI lock request without a UID and returns the mapped status of the single
        /// reply.
        /// </summary>
        internal int LockByAFI(int antennaID = 0, int timeOut = 3000)
        {
            try
            {
                #region 发送数据
                NetworkStream networkStream = client.GetStream();
                byte[] rfid;
                rfid = HF_ReaderLib.Handler.SendDataHandler.LockAFINoUID(antennaID);
                SendDataLogs(rfid);
                networkStream.Write(rfid, 0, rfid.Length);//发送RFID数据
                Thread.Sleep(20);
                #endregion
                #region 接收数据
                List<byte> List_recData = new List<byte>(4096);
                int realLength = 0;
                bool getdata = false;
                double dt_cmdTimeOut = Environment.TickCount;
                while (!getdata)
                {
                    if (Environment.TickCount - dt_cmdTimeOut > timeOut)
                    {
                        //进入超时状态
                        return -8;
                    }
                    byte[] rec_data = new byte[4096];
                    int bytesRead = networkStream.DataAvailable ? networkStream.Read(rec_data, 0, rec_data.Length) : 0;
                    if (bytesRead > 0)
                    {
                        dt_cmdTimeOut = Environment.TickCount;
                        //取RFID有效字节（4096是数组长度）
                        List_recData.AddRange(rec_data.Take(bytesRead).ToArray());
                    }
                    if (realLength == 0 && List_recData.Count >= 4)
                    {
                        realLength = List_recData[3];
                    }
                    // Waits for a reply of exactly byte-3 length with the three header bytes, or
                    // for the idle timeout.
                    if (List_recData.Count > 4 && List_recData[0] == 0xdd && List_recData[1] == 0x11 && List_recData[2] == 0xef && List_recData.Count == realLength)//接收到了读写器的返回数据
                    {
                        RecDataLogs(List_recData.ToArray()); 
                        getdata = true;//成功接收数据 
                    }
                    Thread.Sleep(5);
                }
                #endregion
                #region 解析数据
                return HF_ReaderLib.Handler.ReceiveDataHandler.RecvStatus(List_recData[6]);
                #endregion
            }
            catch (Exception exception)
            {
                if (exception.Message.Contains("端口被关闭"))
                {
                    return -1;
                }
                else
                    return -9;
            }
        }
        /// <summary>
        /// AFI lock for a given uid, built by LockAFIWithUID; the wait and result handling match
        /// the overload without a UID.
        /// </summary>
        internal int LockByAFI(string uid, int antennaID = 0, int timeOut = 3000)
        {
            try
            {
                #region 发送数据
                NetworkStream networkStream = client.GetStream();
                byte[] rfid;
                rfid = HF_ReaderLib.Handler.SendDataHandler.LockAFIWithUID(uid, antennaID);
                SendDataLogs(rfid);
                networkStream.Write(rfid, 0, rfid.Length);//发送RFID数据
                Thread.Sleep(20);
                #endregion
                #region 接收数据
                List<byte> List_recData = new List<byte>(4096);
                int realLength = 0;
                bool getdata = false;
                double dt_cmdTimeOut = Environment.TickCount;
                while (!getdata)
                {
                    if (Environment.TickCount - dt_cmdTimeOut > timeOut)
                    {
                        //进入超时状态
                        return -8;
                    }
                    byte[] rec_data = new byte[4096];
                    int bytesRead = networkStream.DataAvailable ? networkStream.Read(rec_data, 0, rec_data.Length) : 0;
                    if (bytesRead > 0)
                    {
                        dt_cmdTimeOut = Environment.TickCount;
                        //取RFID有效字节（4096是数组长度）
                        List_recData.AddRange(rec_data.Take(bytesRead).ToArray());
                    }
                    if (realLength == 0 && List_recData.Count >= 4)
                    {
                        realLength = List_recData[3];
                    }
                    if (List_recData.Count > 4 && List_recData[0] == 0xdd && List_recData[1] == 0x11 && List_recData[2] == 0xef && List_recData.Count == realLength)//接收到了读写器的返回数据
                    {
                        RecDataLogs(List_recData.ToArray()); 
                        getdata = true;//成功接收数据 
                    }
                    Thread.Sleep(5);
                }
                #endregion
                #region 解析数据
                // Only the status byte is reported back.
                return HF_ReaderLib.Handler.ReceiveDataHandler.RecvStatus(List_recData[6]);
                #endregion
            }
            catch (Exception exception)
            {
                if (exception.Message.Contains("端口被关闭"))
                {
                    return -1;
                }
                else
                    return -9;
            }
        }
        /// <summary>
        /// AFI lock with a password. Like the other password commands, it refuses any password that
        /// is not exactly eight characters before touching the stream.
        /// </summary>
        internal int LockAFIByPassWord(string uid, string password, int antennaID = 0, int timeOut = 3000)
        {
            try
            {
                // A null password throws here, and the catch returns -1, the same code as a wrong
                // length.
                if (password.Length != 8)
                {
                    return -1;
                }
            }
            catch (Exception)
            {
                return -1;
            }
            try
            {
                #region 发送数据
                NetworkStream networkStream = client.GetStream();
                byte[] rfid;
                // The frame carries uid and password as given; everything after sending is the
                // shared single-reply wait.
                rfid = HF_ReaderLib.Handler.SendDataHandler.LockAFIByPassword(uid, password, antennaID);
                SendDataLogs(rfid);
                networkStream.Write(rfid, 0, rfid.Length);//发送RFID数据
                Thread.Sleep(20);
                #endregion
                #region 接收数据
                List<byte> List_recData = new List<byte>(4096);
                int realLength = 0;
                bool getdata = false;
                double dt_cmdTimeOut = Environment.TickCount;
                while (!getdata)
                {
                    if (Environment.TickCount - dt_cmdTimeOut > timeOut)
                    {
                        //进入超时状态
                        return -8;
                    }
                    byte[] rec_data = new byte[4096];
                    int bytesRead = networkStream.DataAvailable ? networkStream.Read(rec_data, 0, rec_data.Length) : 0;
                    if (bytesRead > 0)
                    {
                        dt_cmdTimeOut = Environment.TickCount;
                        //取RFID有效字节（4096是数组长度）
                        List_recData.AddRange(rec_data.Take(bytesRead).ToArray());
                    }
                    if (realLength == 0 && List_recData.Count >= 4)
                    {
                        realLength = List_recData[3];
                    }
                    if (List_recData.Count > 4 && List_recData[0] == 0xdd && List_recData[1] == 0x11 && List_recData[2] == 0xef && List_recData.Count == realLength)//接收到了读写器的返回数据
                    {
                        RecDataLogs(List_recData.ToArray()); 
                        getdata = true;//成功接收数据 
                    }
                    Thread.Sleep(5);
                }
                #endregion
                #region 解析数据
                return HF_ReaderLib.Handler.ReceiveDataHandler.RecvStatus(List_recData[6]);
                #endregion
            }
            catch (Exception exception)
            {
                if (exception.Message.Contains("端口被关闭"))
                {
                    return -1;
                }
                else
                    return -9;
            }
        }
        #endregion
        #region DSFID锁定保护功能
        /// <summary>
        /// Writes a DSFID value without naming a tag, using WriteDSFIDNoUID, and returns the mapped
        /// status of the reply.
        /// </summary>
        internal int WritebyDSFID(string dSFID, int antennaID = 0, int timeOut = 3000)
        {
            try
            {
                #region 发送数据
                NetworkStream networkStream = client.GetStream();
                byte[] rfid;
                rfid = HF_ReaderLib.Handler.SendDataHandler.WriteDSFIDNoUID(dSFID, antennaID);
                SendDataLogs(rfid);
                networkStream.Write(rfid, 0, rfid.Length);//发送RFID数据
                Thread.Sleep(20);
                #endregion
                #region 接收数据
                List<byte> List_recData = new List<byte>(4096);
                int realLength = 0;
                bool getdata = false;
                double dt_cmdTimeOut = Environment.TickCount;
                while (!getdata)
                {
                    if (Environment.TickCount - dt_cmdTimeOut > timeOut)
                    {
                        //进入超时状态
                        return -8;
                    }
                    byte[] rec_data = new byte[4096];
                    int bytesRead = networkStream.DataAvailable ? networkStream.Read(rec_data, 0, rec_data.Length) : 0;
                    if (bytesRead > 0)
                    {
                        dt_cmdTimeOut = Environment.TickCount;
                        //取RFID有效字节（4096是数组长度）
                        List_recData.AddRange(rec_data.Take(bytesRead).ToArray());
                    }
                    if (realLength == 0 && List_recData.Count >= 4)
                    {
                        realLength = List_recData[3];
                    }
                    // Same exact-length completion test as the AFI commands.
                    if (List_recData.Count > 4 && List_recData[0] == 0xdd && List_recData[1] == 0x11 && List_recData[2] == 0xef && List_recData.Count == realLength)//接收到了读写器的返回数据
                    {
                        RecDataLogs(List_recData.ToArray()); 
                        getdata = true;//成功接收数据 
                    }
                    Thread.Sleep(5);
                }
                #endregion
                #region 解析数据
                return HF_ReaderLib.Handler.ReceiveDataHandler.RecvStatus(List_recData[6]);
                #endregion
            }
            catch (Exception exception)
            {
                if (exception.Message.Contains("端口被关闭"))
                {
                    return -1;
                }
                else
                    return -9;
            }
        }
        /// <summary>
        /// DSFID write for a given uid, built by WriteDSFIDWithUID; everything after sending
        /// matches the overload without a UID.
        /// </summary>
        internal int WritebyDSFID(string uid, string dSFID, int antennaID = 0, int timeOut = 3000)
        {
            try
            {
                #region 发送数据
                NetworkStream networkStream = client.GetStream();
                byte[] rfid;
                rfid = HF_ReaderLib.Handler.SendDataHandler.WriteDSFIDWithUID(uid, dSFID, antennaID);
                SendDataLogs(rfid);
                networkStream.Write(rfid, 0, rfid.Length);//发送RFID数据
                Thread.Sleep(20);
                #endregion
                #region 接收数据
                List<byte> List_recData = new List<byte>(4096);
                int realLength = 0;
                bool getdata = false;
                double dt_cmdTimeOut = Environment.TickCount;
                while (!getdata)
                {
                    if (Environment.TickCount - dt_cmdTimeOut > timeOut)
                    {
                        //进入超时状态
                        return -8;
                    }
                    byte[] rec_data = new byte[4096];
                    int bytesRead = networkStream.DataAvailable ? networkStream.Read(rec_data, 0, rec_data.Length) : 0;
                    if (bytesRead > 0)
                    {
                        dt_cmdTimeOut = Environment.TickCount;
                        //取RFID有效字节（4096是数组长度）
                        List_recData.AddRange(rec_data.Take(bytesRead).ToArray());
                    }
                    if (realLength == 0 && List_recData.Count >= 4)
                    {
                        realLength = List_recData[3];
                    }
                    if (List_recData.Count > 4 && List_recData[0] == 0xdd && List_recData[1] == 0x11 && List_recData[2] == 0xef && List_recData.Count == realLength)//接收到了读写器的返回数据
                    {
                        RecDataLogs(List_recData.ToArray()); 
                        getdata = true;//成功接收数据 
                    }
                    Thread.Sleep(5);
                }
                #endregion
                #region 解析数据
                // Returns the mapped status; the value written is not read back.
                return HF_ReaderLib.Handler.ReceiveDataHandler.RecvStatus(List_recData[6]);
                #endregion
            }
            catch (Exception exception)
            {
                if (exception.Message.Contains("端口被关闭"))
                {
                    return -1;
                }
                else
                    return -9;
            }
        }
        /// <summary>
        /// Sends the DSFID lock request without a UID and returns the mapped status of the single
        /// reply.
        /// </summary>
        internal int LockByDSFID(int antennaID = 0, int timeOut = 3000)
        {
            try
            {
                #region 发送数据
                NetworkStream networkStream = client.GetStream();
                byte[] rfid;
                rfid = HF_ReaderLib.Handler.SendDataHandler.LockDSFIDNoUID(antennaID);
                SendDataLogs(rfid);
                networkStream.Write(rfid, 0, rfid.Length);//发送RFID数据
                Thread.Sleep(20);
                #endregion
                #region 接收数据
                List<byte> List_recData = new List<byte>(4096);
                int realLength = 0;
                bool getdata = false;
                double dt_cmdTimeOut = Environment.TickCount;
                while (!getdata)
                {
                    if (Environment.TickCount - dt_cmdTimeOut > timeOut)
                    {
                        //进入超时状态
                        return -8;
                    }
                    byte[] rec_data = new byte[4096];
                    int bytesRead = networkStream.DataAvailable ? networkStream.Read(rec_data, 0, rec_data.Length) : 0;
                    if (bytesRead > 0)
                    {
                        dt_cmdTimeOut = Environment.TickCount;
                        //取RFID有效字节（4096是数组长度）
                        List_recData.AddRange(rec_data.Take(bytesRead).ToArray());
                    }
                    if (realLength == 0 && List_recData.Count >= 4)
                    {
                        realLength = List_recData[3];
                    }
                    // Waits for the exact-length reply, or for the idle timeout, which returns -8.
                    if (List_recData.Count > 4 && List_recData[0] == 0xdd && List_recData[1] == 0x11 && List_recData[2] == 0xef && List_recData.Count == realLength)//接收到了读写器的返回数据
                    {
                        RecDataLogs(List_recData.ToArray()); 
                        getdata = true;//成功接收数据 
                    }
                    Thread.Sleep(5);
                }
                #endregion
                #region 解析数据
                return HF_ReaderLib.Handler.ReceiveDataHandler.RecvStatus(List_recData[6]);
                #endregion
            }
            catch (Exception exception)
            {
                if (exception.Message.Contains("端口被关闭"))
                {
                    return -1;
                }
                else
                    return -9;
            }
        }
        /// <summary>
        /// DSFID lock for a given uid, built by LockDSFIDWithUID; the receive path matches every
        /// other single-reply command.
        /// </summary>
        internal int LockByDSFID(string uid, int antennaID = 0, int timeOut = 3000)
        {
            try
            {
                #region 发送数据
                NetworkStream networkStream = client.GetStream();
                byte[] rfid;
                rfid = HF_ReaderLib.Handler.SendDataHandler.LockDSFIDWithUID(uid, antennaID);
                SendDataLogs(rfid);
                networkStream.Write(rfid, 0, rfid.Length);//发送RFID数据
                Thread.Sleep(20);
                #endregion
                #region 接收数据
                List<byte> List_recData = new List<byte>(4096);
                int realLength = 0;
                bool getdata = false;
                double dt_cmdTimeOut = Environment.TickCount;
                while (!getdata)
                {
                    if (Environment.TickCount - dt_cmdTimeOut > timeOut)
                    {
                        //进入超时状态
                        return -8;
                    }
                    byte[] rec_data = new byte[4096];
                    int bytesRead = networkStream.DataAvailable ? networkStream.Read(rec_data, 0, rec_data.Length) : 0;
                    if (bytesRead > 0)
                    {
                        dt_cmdTimeOut = Environment.TickCount;
                        //取RFID有效字节（4096是数组长度）
                        List_recData.AddRange(rec_data.Take(bytesRead).ToArray());
                    }
                    if (realLength == 0 && List_recData.Count >= 4)
                    {
                        realLength = List_recData[3];
                    }
                    if (List_recData.Count > 4 && List_recData[0] == 0xdd && List_recData[1] == 0x11 && List_recData[2] == 0xef && List_recData.Count == realLength)//接收到了读写器的返回数据
                    {
                        RecDataLogs(List_recData.ToArray()); 
                        getdata = true;//成功接收数据 
                    }
                    Thread.Sleep(5);
                }
                #endregion
                #region 解析数据
                // Only byte 6 of the reply is used.
                return HF_ReaderLib.Handler.ReceiveDataHandler.RecvStatus(List_recData[6]);
                #endregion
            }
            catch (Exception exception)
            {
                if (exception.Message.Contains("端口被关闭"))
                {
                    return -1;
                }
                else
                    return -9;
            }
        }
        #endregion
        #region 高级功能
        /// <summary>
        /// 读取卡里面DSFID、AFI等的状态信息。
        /// </summary>
        /// <param name="antennaID">天线号，0时为自动判断有无天线</param>
        /// <param name="tagSystemInfo">状态信息的返回model</param>
        /// <param name="timeOut">超时时间</param>
        /// <returns>
        /// 返回0成功；-1数据错误；-2选择命令或复位错误；-3天线状态不对；-4发送超时；
        /// -5没有射频卡；-6搜索卡过程出错；-7天线损坏；-8读超时;-9系统错误; 0x92系统繁忙
        /// </returns>
        internal int GetBySystemInfo(out TagSystemInfo tagSystemInfo, int antennaID = 0, int timeOut = 3000)
        {
            // Stays null unless a full reply arrives. A short 12-byte status reply, a timeout or
            // an exception all leave it null.
            tagSystemInfo = null;
            try
            {
                #region 发送数据
                NetworkStream networkStream = client.GetStream();
                byte[] rfid;
                // Requests the system information without a UID, using antennaID only.
                rfid = HF_ReaderLib.Handler.SendDataHandler.GetBySystemInfoNoUID(antennaID);
                SendDataLogs(rfid);
                networkStream.Write(rfid, 0, rfid.Length);//发送RFID数据
                Thread.Sleep(20);
                #endregion
                #region 接收数据
                List<byte> List_recData = new List<byte>(4096);
                int realLength = 0;
                bool getdata = false;
                double dt_cmdTimeOut = Environment.TickCount;
                while (!getdata)
                {
                    if (Environment.TickCount - dt_cmdTimeOut > timeOut)
                    {
                        //进入超时状态
                        return -8;
                    }
                    byte[] rec_data = new byte[4096];
                    int bytesRead = networkStream.DataAvailable ? networkStream.Read(rec_data, 0, rec_data.Length) : 0;
                    if (bytesRead > 0)
                    {
                        dt_cmdTimeOut = Environment.TickCount;
                        //取RFID有效字节（4096是数组长度）
                        List_recData.AddRange(rec_data.Take(bytesRead).ToArray());
                    }
                    if (realLength == 0 && List_recData.Count >= 4)
                    {
                        realLength = List_recData[3];
                    }
                    if (List_recData.Count > 4 && List_recData[0] == 0xdd && List_recData[1] == 0x11 && List_recData[2] == 0xef && List_recData.Count == realLength)//接收到了读写器的返回数据
                    {
                        RecDataLogs(List_recData.ToArray()); 
                        getdata = true;//成功接收数据 
                    }
                    Thread.Sleep(5);
                }
                #endregion
                #region 验证数据
                #region 效验错误直接返回
                // A 12-byte reply carries only a status at byte 6, with no tag data, so it is
                // mapped and returned without building tagSystemInfo.
                if (List_recData[3] == 12)
                {
                    return HF_ReaderLib.Handler.ReceiveDataHandler.RecvStatus(List_recData[6]);
                }
                #endregion
                // Hex text with spaces removed holds two characters per byte, so character offset
                // 2n starts byte n.
                string Rec_Data = Converter.ByteArrayToHexString(List_recData.ToArray()).Trim().Replace(" ", "");
                // Offset 12 is byte 6 (DSFID), 14 to 29 are bytes 7 to 14 (the 16-character UID),
                // 30 is byte 15 (AFI), and 32, 34 and 36 are bytes 16, 17 and 18. A reply longer
                // than 12 bytes but shorter than 19 makes Substring throw, which returns -9.
                tagSystemInfo = new TagSystemInfo
                {
                    TagUID = Rec_Data.Substring(14, 16),
                    DSFID = Rec_Data.Substring(12, 2),
                    AFI = Rec_Data.Substring(30, 2),
                    MEM_N = Rec_Data.Substring(32, 2),
                    MEM_Size = Rec_Data.Substring(34, 2),
                    IC_Ref = Rec_Data.Substring(36, 2)
                };
                #endregion
                // A full reply returns 0 without RecvStatus, because byte 6 was read as DSFID, not
                // as a status.
                return 0;
            }
            catch (Exception exception)
            {
                if (exception.Message.Contains("端口被关闭"))
                {
                    return -1;
                }
                else
                    return -9;
            }
        }
        /// <summary>
        /// 读取卡里面DSFID、AFI等的状态信息。
        /// Hint：使用此命令会进入AFI锁定状态，成功调用后再调用ResetToReady,释放AFI锁定状态
        /// </summary>
        /// <param name="uid">UID</param>
        /// <param name="antennaID">天线号，0时为自动判断有无天线</param>
        /// <param name="tagSystemInfo">状态信息的返回model</param>
        /// <param name="timeOut">超时时间</param>
        /// <returns>
        /// 返回0成功；-1数据错误；-2选择命令或复位错误；-3天线状态不对；-4发送超时；
        /// -5没有射频卡；-6搜索卡过程出错；-7天线损坏；-8读超时;-9系统错误; 0x92系统繁忙
        /// </returns>
        internal int GetBySystemInfo(String uid, out TagSystemInfo tagSystemInfo, int antennaID = 0, int timeOut = 3000)
        {
            // Null unless a reply longer than 12 bytes arrives and can be cut at every offset used
            // below.
            tagSystemInfo = null;
            try
            {
                #region 发送数据
                NetworkStream networkStream = client.GetStream();
                byte[] rfid;
                // Adds uid to the request; per the doc comment above, a successful call should be
                // followed by ResetToReady.
                rfid = HF_ReaderLib.Handler.SendDataHandler.GetBySystemInfoWithUID(uid, antennaID);
                SendDataLogs(rfid);
                networkStream.Write(rfid, 0, rfid.Length);//发送RFID数据
                Thread.Sleep(20);
                #endregion
                #region 接收数据
                List<byte> List_recData = new List<byte>(4096);
                int realLength = 0;
                bool getdata = false;
                double dt_cmdTimeOut = Environment.TickCount;
                while (!getdata)
                {
                    if (Environment.TickCount - dt_cmdTimeOut > timeOut)
                    {
                        //进入超时状态
                        return -8;
                    }
                    byte[] rec_data = new byte[4096];
                    int bytesRead = networkStream.DataAvailable ? networkStream.Read(rec_data, 0, rec_data.Length) : 0;
                    if (bytesRead > 0)
                    {
                        dt_cmdTimeOut = Environment.TickCount;
                        //取RFID有效字节（4096是数组长度）
                        List_recData.AddRange(rec_data.Take(bytesRead).ToArray());
                    }
                    if (realLength == 0 && List_recData.Count >= 4)
                    {
                        realLength = List_recData[3];
                    }
                    if (List_recData.Count > 4 && List_recData[0] == 0xdd && List_recData[1] == 0x11 && List_recData[2] == 0xef && List_recData.Count == realLength)//接收到了读写器的返回数据
                    {
                        RecDataLogs(List_recData.ToArray()); 
                        getdata = true;//成功接收数据 
                    }
                    Thread.Sleep(5);
                }
                #endregion
                #region 验证数据
                #region 效验错误直接返回
                // A 12-byte frame is the status-only form of the reply, and its byte 6 is returned
                // through RecvStatus.
                if (List_recData[3] == 12)
                {
                    return HF_ReaderLib.Handler.ReceiveDataHandler.RecvStatus(List_recData[6]);
                }
                #endregion
                // Same offsets as the overload without a UID: byte 6 DSFID, bytes 7 to 14 UID,
                // then AFI and three single bytes at 15 to 18.
                string Rec_Data = Converter.ByteArrayToHexString(List_recData.ToArray()).Trim().Replace(" ", "");
                tagSystemInfo = new TagSystemInfo
                {
                    TagUID = Rec_Data.Substring(14, 16),
                    DSFID = Rec_Data.Substring(12, 2),
                    AFI = Rec_Data.Substring(30, 2),
                    MEM_N = Rec_Data.Substring(32, 2),
                    MEM_Size = Rec_Data.Substring(34, 2),
                    IC_Ref = Rec_Data.Substring(36, 2)
                };
                #endregion
                // 0 is returned directly; a reply with fewer than 19 bytes never gets here,
                // because the Substring calls above throw first.
                return 0;
            }
            catch (Exception exception)
            {
                if (exception.Message.Contains("端口被关闭"))
                {
                    return -1;
                }
                else
                    return -9;
            }
        }
        /// <summary>
        /// Reads one security-status byte per block for blockCount blocks starting at blockIndex,
        /// without naming a tag, and returns them as two-character hex strings.
        /// </summary>
        internal int GetMultBlockSecurityStatus(int blockIndex, int blockCount, out string[] blockStatus, int antennaID = 0, int timeOut = 3000)
        {
            // Allocated before the try, so a negative blockCount throws out of the method. Error
            // paths leave the entries null, except the short-reply case in SecurityStatus.
            blockStatus = new string[blockCount];
            try
            {
                #region 发送数据
                NetworkStream networkStream = client.GetStream();
                byte[] rfid;
                rfid = HF_ReaderLib.Handler.SendDataHandler.GetMultBlockSecurityStatusNoUID(blockIndex, blockCount, antennaID);
                SendDataLogs(rfid);
                networkStream.Write(rfid, 0, rfid.Length);//发送RFID数据
                Thread.Sleep(20);
                #endregion
                #region 接收数据
                List<byte> List_recData = new List<byte>(4096);
                int realLength = 0;
                bool getdata = false;
                double dt_cmdTimeOut = Environment.TickCount;
                while (!getdata)
                {
                    if (Environment.TickCount - dt_cmdTimeOut > timeOut)
                    {
                        //进入超时状态
                        return -8;
                    }
                    byte[] rec_data = new byte[4096];
                    int bytesRead = networkStream.DataAvailable ? networkStream.Read(rec_data, 0, rec_data.Length) : 0;
                    if (bytesRead > 0)
                    {
                        dt_cmdTimeOut = Environment.TickCount;
                        //取RFID有效字节（4096是数组长度）
                        List_recData.AddRange(rec_data.Take(bytesRead).ToArray());
                    }
                    if (realLength == 0 && List_recData.Count >= 4)
                    {
                        realLength = List_recData[3];
                    }
                    if (List_recData.Count > 4 && List_recData[0] == 0xdd && List_recData[1] == 0x11 && List_recData[2] == 0xef && List_recData.Count == realLength)//接收到了读写器的返回数据
                    {
                        RecDataLogs(List_recData.ToArray()); 
                        getdata = true;//成功接收数据 
                    }
                    Thread.Sleep(5);
                }
                #endregion
                #region 验证数据
                #region 效验错误直接返回
                // A 12-byte reply is status only and is mapped through RecvStatus. Longer replies
                // are treated as carrying one status byte per block from byte 7 on.
                if (List_recData[3] == 12)
                {
                    return HF_ReaderLib.Handler.ReceiveDataHandler.RecvStatus(List_recData[6]);
                }
                #endregion
                // Passes the spaced hex of the whole frame. If the reply is too short,
                // SecurityStatus returns an empty array and this method still returns 0, so
                // callers should check the array length.
                blockStatus = SecurityStatus(Converter.ByteArrayToHexString(List_recData.ToArray()), blockCount);
                #endregion
                return 0;
            }
            catch (Exception exception)
            {
                if (exception.Message.Contains("端口被关闭"))
                {
                    return -1;
                }
                else
                    return -9;
            }
        }
        /// <summary>
        /// Same as the overload without a UID, except the request is built by
        /// GetMultBlockSecurityStatusWithUID with uid included.
        /// </summary>
        internal int GetMultBlockSecurityStatus(String uid, int blockIndex, int blockCount, out string[] blockStatus, int antennaID = 0, int timeOut = 3000)
        {
            blockStatus = new string[blockCount];
            try
            {
                #region 发送数据
                NetworkStream networkStream = client.GetStream();
                byte[] rfid;
                rfid = HF_ReaderLib.Handler.SendDataHandler.GetMultBlockSecurityStatusWithUID(uid, blockIndex, blockCount, antennaID);
                SendDataLogs(rfid);
                networkStream.Write(rfid, 0, rfid.Length);//发送RFID数据
                Thread.Sleep(20);
                #endregion
                #region 接收数据
                List<byte> List_recData = new List<byte>(4096);
                int realLength = 0;
                bool getdata = false;
                double dt_cmdTimeOut = Environment.TickCount;
                while (!getdata)
                {
                    if (Environment.TickCount - dt_cmdTimeOut > timeOut)
                    {
                        //进入超时状态
                        return -8;
                    }
                    byte[] rec_data = new byte[4096];
                    int bytesRead = networkStream.DataAvailable ? networkStream.Read(rec_data, 0, rec_data.Length) : 0;
                    if (bytesRead > 0)
                    {
                        dt_cmdTimeOut = Environment.TickCount;
                        //取RFID有效字节（4096是数组长度）
                        List_recData.AddRange(rec_data.Take(bytesRead).ToArray());
                    }
                    if (realLength == 0 && List_recData.Count >= 4)
                    {
                        realLength = List_recData[3];
                    }
                    if (List_recData.Count > 4 && List_recData[0] == 0xdd && List_recData[1] == 0x11 && List_recData[2] == 0xef && List_recData.Count == realLength)//接收到了读写器的返回数据
                    {
                        RecDataLogs(List_recData.ToArray()); 
                        getdata = true;//成功接收数据 
                    }
                    Thread.Sleep(5);
                }
                #endregion
                #region 验证数据
                #region 效验错误直接返回
                // Status-only 12-byte replies return through RecvStatus before any block parsing.
                if (List_recData[3] == 12)
                {
                    return HF_ReaderLib.Handler.ReceiveDataHandler.RecvStatus(List_recData[6]);
                }
                #endregion
                // Same parsing as the overload without a UID; a short reply yields an empty array
                // with a 0 result.
                blockStatus = SecurityStatus(Converter.ByteArrayToHexString(List_recData.ToArray()), blockCount);
                #endregion
                return 0;
            }
            catch (Exception exception)
            {
                if (exception.Message.Contains("端口被关闭"))
                {
                    return -1;
                }
                else
                    return -9;
            }
        }
        /// <summary>
        /// Cuts the block status bytes out of a reply given as hex text, one two-character string
        /// per block. Used by both GetMultBlockSecurityStatus overloads.
        /// </summary>
        private string[] SecurityStatus(string recdata, int blockCount)
        {
            string data = "";
            try
            {
                // Character 14 is byte 7. For example, with 3 blocks this takes 6 characters,
                // which become 3 two-character entries. Spaces are dropped first, because the
                // offsets count two characters per byte.
                data = recdata.Replace(" ", "").Substring(14, 2 * blockCount);
            }
            catch (Exception)
            {
                // Covers a reply too short for blockCount bytes after byte 6 and a negative
                // blockCount. Both give an empty array, never null.
                return new string[0];
            }
            string[] recdatalist = new string[blockCount];
            // data was already checked to hold exactly 2*blockCount characters, so none of these
            // cuts can fail. blockCount 0 gives an empty array.
            for (int i = 0; i < blockCount; i++)
            {
                recdatalist[i] = data.Substring(i * 2, 2);
            }
            return recdatalist;
        }
        #endregion
        #region 标签纸EAS控制
        /// <summary>
        /// Sends the set-EAS request without a UID and returns the mapped status of the single
        /// reply; AlarmEAS is the call that reports the resulting state.
        /// </summary>
        internal int SetEAS(int antennaID = 0, int timeOut = 3000)
        {
            try
            {
                #region 发送数据
                NetworkStream networkStream = client.GetStream();
                byte[] rfid;
                rfid = HF_ReaderLib.Handler.SendDataHandler.SetEASNoUID(antennaID);
                SendDataLogs(rfid);
                networkStream.Write(rfid, 0, rfid.Length);//发送RFID数据
                Thread.Sleep(20);
                #endregion
                #region 接收数据
                List<byte> List_recData = new List<byte>(4096);
                int realLength = 0;
                bool getdata = false;
                double dt_cmdTimeOut = Environment.TickCount;
                while (!getdata)
                {
                    if (Environment.TickCount - dt_cmdTimeOut > timeOut)
                    {
                        //进入超时状态
                        return -8;
                    }
                    byte[] rec_data = new byte[4096];
                    int bytesRead = networkStream.DataAvailable ? networkStream.Read(rec_data, 0, rec_data.Length) : 0;
                    if (bytesRead > 0)
                    {
                        dt_cmdTimeOut = Environment.TickCount;
                        //取RFID有效字节（4096是数组长度）
                        List_recData.AddRange(rec_data.Take(bytesRead).ToArray());
                    }
                    if (realLength == 0 && List_recData.Count >= 4)
                    {
                        realLength = List_recData[3];
                    }
                    // Same exact-length and header test as every single-reply command.
                    if (List_recData.Count > 4 && List_recData[0] == 0xdd && List_recData[1] == 0x11 && List_recData[2] == 0xef && List_recData.Count == realLength)//接收到了读写器的返回数据
                    {
                        RecDataLogs(List_recData.ToArray()); 
                        getdata = true;//成功接收数据 
                    }
                    Thread.Sleep(5);
                }
                #endregion
                #region 解析数据
                return HF_ReaderLib.Handler.ReceiveDataHandler.RecvStatus(List_recData[6]);
                #endregion
            }
            catch (Exception exception)
            {
                if (exception.Message.Contains("端口被关闭"))
                {
                    return -1;
                }
                else
                    return -9;
            }
        }
        /// <summary>
        /// Set-EAS for a given uid, built by SetEASWithUID; the receive and status handling match
        /// the overload without a UID.
        /// </summary>
        internal int SetEAS(String uid, int antennaID = 0, int timeOut = 3000)
        {
            try
            {
                #region 发送数据
                NetworkStream networkStream = client.GetStream();
                byte[] rfid;
                rfid = HF_ReaderLib.Handler.SendDataHandler.SetEASWithUID(uid, antennaID);
                SendDataLogs(rfid);
                networkStream.Write(rfid, 0, rfid.Length);//发送RFID数据
                Thread.Sleep(20);
                #endregion
                #region 接收数据
                List<byte> List_recData = new List<byte>(4096);
                int realLength = 0;
                bool getdata = false;
                double dt_cmdTimeOut = Environment.TickCount;
                while (!getdata)
                {
                    if (Environment.TickCount - dt_cmdTimeOut > timeOut)
                    {
                        //进入超时状态
                        return -8;
                    }
                    byte[] rec_data = new byte[4096];
                    int bytesRead = networkStream.DataAvailable ? networkStream.Read(rec_data, 0, rec_data.Length) : 0;
                    if (bytesRead > 0)
                    {
                        dt_cmdTimeOut = Environment.TickCount;
                        //取RFID有效字节（4096是数组长度）
                        List_recData.AddRange(rec_data.Take(bytesRead).ToArray());
                    }
                    if (realLength == 0 && List_recData.Count >= 4)
                    {
                        realLength = List_recData[3];
                    }
                    if (List_recData.Count > 4 && List_recData[0] == 0xdd && List_recData[1] == 0x11 && List_recData[2] == 0xef && List_recData.Count == realLength)//接收到了读写器的返回数据
                    {
                        RecDataLogs(List_recData.ToArray()); 
                        getdata = true;//成功接收数据 
                    }
                    Thread.Sleep(5);
                }
                #endregion
                #region 解析数据
                // Only byte 6 is mapped; the EAS state itself is not read back.
                return HF_ReaderLib.Handler.ReceiveDataHandler.RecvStatus(List_recData[6]);
                #endregion
            }
            catch (Exception exception)
            {
                if (exception.Message.Contains("端口被关闭"))
                {
                    return -1;
                }
                else
                    return -9;
            }
        }
        /// <summary>
        /// Set-EAS with a password. The password is checked for length first, and the frame comes
        /// from SetEASWithUIDByPassword.
        /// </summary>
        internal int SetEASByPassWord(String uid, string password, int antennaID = 0, int timeOut = 3000)
        {
            try
            {
                // Exactly eight characters are required. A null password throws here and is also
                // answered with -1 before any I/O.
                if (password.Length != 8)
                {
                    return -1;
                }
            }
            catch (Exception)
            {
                return -1;
            }
            try
            {
                #region 发送数据
                NetworkStream networkStream = client.GetStream();
                byte[] rfid;
                rfid = HF_ReaderLib.Handler.SendDataHandler.SetEASWithUIDByPassword(uid, password, antennaID);
                SendDataLogs(rfid);
                networkStream.Write(rfid, 0, rfid.Length);//发送RFID数据
                Thread.Sleep(20);
                #endregion
                #region 接收数据
                List<byte> List_recData = new List<byte>(4096);
                int realLength = 0;
                bool getdata = false;
                double dt_cmdTimeOut = Environment.TickCount;
                while (!getdata)
                {
                    if (Environment.TickCount - dt_cmdTimeOut > timeOut)
                    {
                        //进入超时状态
                        return -8;
                    }
                    byte[] rec_data = new byte[4096];
                    int bytesRead = networkStream.DataAvailable ? networkStream.Read(rec_data, 0, rec_data.Length) : 0;
                    if (bytesRead > 0)
                    {
                        dt_cmdTimeOut = Environment.TickCount;
                        //取RFID有效字节（4096是数组长度）
                        List_recData.AddRange(rec_data.Take(bytesRead).ToArray());
                    }
                    if (realLength == 0 && List_recData.Count >= 4)
                    {
                        realLength = List_recData[3];
                    }
                    if (List_recData.Count > 4 && List_recData[0] == 0xdd && List_recData[1] == 0x11 && List_recData[2] == 0xef && List_recData.Count == realLength)//接收到了读写器的返回数据
                    {
                        RecDataLogs(List_recData.ToArray()); 
                        getdata = true;//成功接收数据 
                    }
                    Thread.Sleep(5);
                }
                #endregion
                #region 解析数据
                // A rejected password shows up only as the reader's status byte and its RecvStatus
                // mapping.
                return HF_ReaderLib.Handler.ReceiveDataHandler.RecvStatus(List_recData[6]);
                #endregion
            }
            catch (Exception exception)
            {
                if (exception.Message.Contains("端口被关闭"))
                {
                    return -1;
                }
                else
                    return -9;
            }
        }

        /// <summary>
        /// Sends the reset-EAS request without a UID and returns the mapped status of the single
        /// reply.
        /// </summary>
        internal int ReSetEAS(int antennaID = 0, int timeOut = 3000)
        {
            try
            {
                #region 发送数据
                NetworkStream networkStream = client.GetStream();
                byte[] rfid;
                rfid = HF_ReaderLib.Handler.SendDataHandler.ResetEASNoUID(antennaID);
                SendDataLogs(rfid);
                networkStream.Write(rfid, 0, rfid.Length);//发送RFID数据
                Thread.Sleep(20);
                #endregion
                #region 接收数据
                List<byte> List_recData = new List<byte>(4096);
                int realLength = 0;
                bool getdata = false;
                double dt_cmdTimeOut = Environment.TickCount;
                while (!getdata)
                {
                    if (Environment.TickCount - dt_cmdTimeOut > timeOut)
                    {
                        //进入超时状态
                        return -8;
                    }
                    byte[] rec_data = new byte[4096];
                    int bytesRead = networkStream.DataAvailable ? networkStream.Read(rec_data, 0, rec_data.Length) : 0;
                    if (bytesRead > 0)
                    {
                        dt_cmdTimeOut = Environment.TickCount;
                        //取RFID有效字节（4096是数组长度）
                        List_recData.AddRange(rec_data.Take(bytesRead).ToArray());
                    }
                    if (realLength == 0 && List_recData.Count >= 4)
                    {
                        realLength = List_recData[3];
                    }
                    // Waits for the exact-length reply or the idle timeout.
                    if (List_recData.Count > 4 && List_recData[0] == 0xdd && List_recData[1] == 0x11 && List_recData[2] == 0xef && List_recData.Count == realLength)//接收到了读写器的返回数据
                    {
                        RecDataLogs(List_recData.ToArray()); 
                        getdata = true;//成功接收数据 
                    }
                    Thread.Sleep(5);
                }
                #endregion
                #region 解析数据
                return HF_ReaderLib.Handler.ReceiveDataHandler.RecvStatus(List_recData[6]);
                #endregion
            }
            catch (Exception exception)
            {
                if (exception.Message.Contains("端口被关闭"))
                {
                    return -1;
                }
                else
                    return -9;
            }
        }
        /// <summary>
        /// Reset-EAS for a given uid, built by ResetEASWithUID; the rest matches the overload
        /// without a UID.
        /// </summary>
        internal int ReSetEAS(String uid, int antennaID = 0, int timeOut = 3000)
        {
            try
            {
                #region 发送数据
                NetworkStream networkStream = client.GetStream();
                byte[] rfid;
                rfid = HF_ReaderLib.Handler.SendDataHandler.ResetEASWithUID(uid, antennaID);
                SendDataLogs(rfid);
                networkStream.Write(rfid, 0, rfid.Length);//发送RFID数据
                Thread.Sleep(20);
                #endregion
                #region 接收数据
                List<byte> List_recData = new List<byte>(4096);
                int realLength = 0;
                bool getdata = false;
                double dt_cmdTimeOut = Environment.TickCount;
                while (!getdata)
                {
                    if (Environment.TickCount - dt_cmdTimeOut > timeOut)
                    {
                        //进入超时状态
                        return -8;
                    }
                    byte[] rec_data = new byte[4096];
                    int bytesRead = networkStream.DataAvailable ? networkStream.Read(rec_data, 0, rec_data.Length) : 0;
                    if (bytesRead > 0)
                    {
                        dt_cmdTimeOut = Environment.TickCount;
                        //取RFID有效字节（4096是数组长度）
                        List_recData.AddRange(rec_data.Take(bytesRead).ToArray());
                    }
                    if (realLength == 0 && List_recData.Count >= 4)
                    {
                        realLength = List_recData[3];
                    }
                    if (List_recData.Count > 4 && List_recData[0] == 0xdd && List_recData[1] == 0x11 && List_recData[2] == 0xef && List_recData.Count == realLength)//接收到了读写器的返回数据
                    {
                        RecDataLogs(List_recData.ToArray()); 
                        getdata = true;//成功接收数据 
                    }
                    Thread.Sleep(5);
                }
                #endregion
                #region 解析数据
                return HF_ReaderLib.Handler.ReceiveDataHandler.RecvStatus(List_recData[6]);
                #endregion
            }
            catch (Exception exception)
            {
                if (exception.Message.Contains("端口被关闭"))
                {
                    return -1;
                }
                else
                    return -9;
            }
        }
        /// <summary>
        /// Reset-EAS with a password, with the same eight-character check as the other password
        /// commands.
        /// </summary>
        internal int ReSetEASByPassWord(String uid, string password, int antennaID = 0, int timeOut = 3000)
        {
            try
            {
                // A wrong length or a null password returns -1 and sends nothing.
                if (password.Length != 8)
                {
                    return -1;
                }
            }
            catch (Exception)
            {
                return -1;
            }
            try
            {
                #region 发送数据
                NetworkStream networkStream = client.GetStream();
                byte[] rfid;
                rfid = HF_ReaderLib.Handler.SendDataHandler.ResetEASWithUIDByPassword(uid, password, antennaID);
                SendDataLogs(rfid);
                networkStream.Write(rfid, 0, rfid.Length);//发送RFID数据
                Thread.Sleep(20);
                #endregion
                #region 接收数据
                List<byte> List_recData = new List<byte>(4096);
                int realLength = 0;
                bool getdata = false;
                double dt_cmdTimeOut = Environment.TickCount;
                while (!getdata)
                {
                    if (Environment.TickCount - dt_cmdTimeOut > timeOut)
                    {
                        //进入超时状态
                        return -8;
                    }
                    byte[] rec_data = new byte[4096];
                    int bytesRead = networkStream.DataAvailable ? networkStream.Read(rec_data, 0, rec_data.Length) : 0;
                    if (bytesRead > 0)
                    {
                        dt_cmdTimeOut = Environment.TickCount;
                        //取RFID有效字节（4096是数组长度）
                        List_recData.AddRange(rec_data.Take(bytesRead).ToArray());
                    }
                    if (realLength == 0 && List_recData.Count >= 4)
                    {
                        realLength = List_recData[3];
                    }
                    if (List_recData.Count > 4 && List_recData[0] == 0xdd && List_recData[1] == 0x11 && List_recData[2] == 0xef && List_recData.Count == realLength)//接收到了读写器的返回数据
                    {
                        RecDataLogs(List_recData.ToArray()); 
                        getdata = true;//成功接收数据 
                    }
                    Thread.Sleep(5);
                }
                #endregion
                #region 解析数据
                // Returns the reader's status mapped by RecvStatus.
                return HF_ReaderLib.Handler.ReceiveDataHandler.RecvStatus(List_recData[6]);
                #endregion
            }
            catch (Exception exception)
            {
                if (exception.Message.Contains("端口被关闭"))
                {
                    return -1;
                }
                else
                    return -9;
            }
        }

        /// <summary>
        /// Sends the EAS lock request without a UID and returns the mapped status of the single
        /// reply.
        /// </summary>
        internal int LockByEAS(int antennaID = 0, int timeOut = 3000)
        {
            try
            {
                #region 发送数据
                NetworkStream networkStream = client.GetStream();
                byte[] rfid;
                rfid = HF_ReaderLib.Handler.SendDataHandler.LockEASNoUID(antennaID);
                SendDataLogs(rfid);
                networkStream.Write(rfid, 0, rfid.Length);//发送RFID数据
                Thread.Sleep(20);
                #endregion
                #region 接收数据
                List<byte> List_recData = new List<byte>(4096);
                int realLength = 0;
                bool getdata = false;
                double dt_cmdTimeOut = Environment.TickCount;
                while (!getdata)
                {
                    if (Environment.TickCount - dt_cmdTimeOut > timeOut)
                    {
                        //进入超时状态
                        return -8;
                    }
                    byte[] rec_data = new byte[4096];
                    int bytesRead = networkStream.DataAvailable ? networkStream.Read(rec_data, 0, rec_data.Length) : 0;
                    if (bytesRead > 0)
                    {
                        dt_cmdTimeOut = Environment.TickCount;
                        //取RFID有效字节（4096是数组长度）
                        List_recData.AddRange(rec_data.Take(bytesRead).ToArray());
                    }
                    if (realLength == 0 && List_recData.Count >= 4)
                    {
                        realLength = List_recData[3];
                    }
                    // Same completion test as the other single-reply commands.
                    if (List_recData.Count > 4 && List_recData[0] == 0xdd && List_recData[1] == 0x11 && List_recData[2] == 0xef && List_recData.Count == realLength)//接收到了读写器的返回数据
                    {
                        RecDataLogs(List_recData.ToArray()); 
                        getdata = true;//成功接收数据 
                    }
                    Thread.Sleep(5);
                }
                #endregion
                #region 解析数据
                return HF_ReaderLib.Handler.ReceiveDataHandler.RecvStatus(List_recData[6]);
                #endregion
            }
            catch (Exception exception)
            {
                if (exception.Message.Contains("端口被关闭"))
                {
                    return -1;
                }
                else
                    return -9;
            }
        }
        /// <summary>
        /// EAS lock for a given uid, built by LockEASWithUID; everything after sending is the
        /// shared single-reply wait.
        /// </summary>
        internal int LockByEAS(String uid, int antennaID = 0, int timeOut = 3000)
        {
            try
            {
                #region 发送数据
                NetworkStream networkStream = client.GetStream();
                byte[] rfid;
                rfid = HF_ReaderLib.Handler.SendDataHandler.LockEASWithUID(uid, antennaID);
                SendDataLogs(rfid);
                networkStream.Write(rfid, 0, rfid.Length);//发送RFID数据
                Thread.Sleep(20);
                #endregion
                #region 接收数据
                List<byte> List_recData = new List<byte>(4096);
                int realLength = 0;
                bool getdata = false;
                double dt_cmdTimeOut = Environment.TickCount;
                while (!getdata)
                {
                    if (Environment.TickCount - dt_cmdTimeOut > timeOut)
                    {
                        //进入超时状态
                        return -8;
                    }
                    byte[] rec_data = new byte[4096];
                    int bytesRead = networkStream.DataAvailable ? networkStream.Read(rec_data, 0, rec_data.Length) : 0;
                    if (bytesRead > 0)
                    {
                        dt_cmdTimeOut = Environment.TickCount;
                        //取RFID有效字节（4096是数组长度）
                        List_recData.AddRange(rec_data.Take(bytesRead).ToArray());
                    }
                    if (realLength == 0 && List_recData.Count >= 4)
                    {
                        realLength = List_recData[3];
                    }
                    if (List_recData.Count > 4 && List_recData[0] == 0xdd && List_recData[1] == 0x11 && List_recData[2] == 0xef && List_recData.Count == realLength)//接收到了读写器的返回数据
                    {
                        RecDataLogs(List_recData.ToArray()); 
                        getdata = true;//成功接收数据 
                    }
                    Thread.Sleep(5);
                }
                #endregion
                #region 解析数据
                return HF_ReaderLib.Handler.ReceiveDataHandler.RecvStatus(List_recData[6]);
                #endregion
            }
            catch (Exception exception)
            {
                if (exception.Message.Contains("端口被关闭"))
                {
                    return -1;
                }
                else
                    return -9;
            }
        }
        /// <summary>
        /// EAS lock with a password; the password must be eight characters before anything is sent.
        /// </summary>
        internal int LockEASByPassWord(String uid, string password, int antennaID = 0, int timeOut = 3000)
        {
            try
            {
                // A null password throws on Length and comes back as -1, the same as a wrong
                // length.
                if (password.Length != 8)
                {
                    return -1;
                }
            }
            catch (Exception)
            {
                return -1;
            }
            try
            {
                #region 发送数据
                NetworkStream networkStream = client.GetStream();
                byte[] rfid;
                rfid = HF_ReaderLib.Handler.SendDataHandler.LockEASWithUIDByPassword(uid, password, antennaID);
                SendDataLogs(rfid);
                networkStream.Write(rfid, 0, rfid.Length);//发送RFID数据
                Thread.Sleep(20);
                #endregion
                #region 接收数据
                List<byte> List_recData = new List<byte>(4096);
                int realLength = 0;
                bool getdata = false;
                double dt_cmdTimeOut = Environment.TickCount;
                while (!getdata)
                {
                    if (Environment.TickCount - dt_cmdTimeOut > timeOut)
                    {
                        //进入超时状态
                        return -8;
                    }
                    byte[] rec_data = new byte[4096];
                    int bytesRead = networkStream.DataAvailable ? networkStream.Read(rec_data, 0, rec_data.Length) : 0;
                    if (bytesRead > 0)
                    {
                        dt_cmdTimeOut = Environment.TickCount;
                        //取RFID有效字节（4096是数组长度）
                        List_recData.AddRange(rec_data.Take(bytesRead).ToArray());
                    }
                    if (realLength == 0 && List_recData.Count >= 4)
                    {
                        realLength = List_recData[3];
                    }
                    if (List_recData.Count > 4 && List_recData[0] == 0xdd && List_recData[1] == 0x11 && List_recData[2] == 0xef && List_recData.Count == realLength)//接收到了读写器的返回数据
                    {
                        RecDataLogs(List_recData.ToArray()); 
                        getdata = true;//成功接收数据 
                    }
                    Thread.Sleep(5);
                }
                #endregion
                #region 解析数据
                // Returns the mapped status only.
                return HF_ReaderLib.Handler.ReceiveDataHandler.RecvStatus(List_recData[6]);
                #endregion
            }
            catch (Exception exception)
            {
                if (exception.Message.Contains("端口被关闭"))
                {
                    return -1;
                }
                else
                    return -9;
            }
        }

        /// <summary>
        /// Asks the reader for the tag's EAS state without a UID. It reports the state through
        /// eASStatus and the outcome through the return code.
        /// </summary>
        internal int AlarmEAS(out EASStatus eASStatus, int antennaID = 0, int timeOut = 3000)
        {
            // Null is the default, and it is what the caller sees after a timeout, an exception or
            // an unrecognized byte 6.
            eASStatus = EASStatus.Null;
            try
            {
                #region 发送数据
                NetworkStream networkStream = client.GetStream();
                byte[] rfid;
                rfid = HF_ReaderLib.Handler.SendDataHandler.AlarmEASNoUID(antennaID);
                SendDataLogs(rfid);
                networkStream.Write(rfid, 0, rfid.Length);//发送RFID数据
                Thread.Sleep(20);
                #endregion
                #region 接收数据
                List<byte> List_recData = new List<byte>(4096);
                int realLength = 0;
                bool getdata = false;
                double dt_cmdTimeOut = Environment.TickCount;
                while (!getdata)
                {
                    if (Environment.TickCount - dt_cmdTimeOut > timeOut)
                    {
                        //进入超时状态
                        return -8;
                    }
                    byte[] rec_data = new byte[4096];
                    int bytesRead = networkStream.DataAvailable ? networkStream.Read(rec_data, 0, rec_data.Length) : 0;
                    if (bytesRead > 0)
                    {
                        dt_cmdTimeOut = Environment.TickCount;
                        //取RFID有效字节（4096是数组长度）
                        List_recData.AddRange(rec_data.Take(bytesRead).ToArray());
                    }
                    if (realLength == 0 && List_recData.Count >= 4)
                    {
                        realLength = List_recData[3];
                    }
                    // Same completion test as the other single-reply commands; the whole reply
                    // must reach exactly byte-3 length.
                    if (List_recData.Count > 4 && List_recData[0] == 0xdd && List_recData[1] == 0x11 && List_recData[2] == 0xef && List_recData.Count == realLength)//接收到了读写器的返回数据
                    {
                        RecDataLogs(List_recData.ToArray()); 
                        getdata = true;//成功接收数据 
                    }
                    Thread.Sleep(5);
                }
                #endregion
                #region 解析数据
                // Byte 6 of the reply is read as the tag's EAS state: 0x59 means set, 0x95 reset
                // and 0x97 locked. Any other value gives Null and is returned as a status code.
                switch (List_recData[6])
                {
                    case 0x59:
                        eASStatus = EASStatus.SetEAS;
                        break;
                    case 0x95:
                        eASStatus = EASStatus.ResetEAS;
                        break;
                    case 0x97:
                        eASStatus = EASStatus.LockEAS;
                        break;

                    default:
                        eASStatus = EASStatus.Null;
                        return HF_ReaderLib.Handler.ReceiveDataHandler.RecvStatus(List_recData[6]);
                }
                // All three recognized states return the RecvStatus result for 0x59, whichever of
                // 0x59, 0x95 or 0x97 actually arrived, so the return code does not distinguish
                // them.
                return HF_ReaderLib.Handler.ReceiveDataHandler.RecvStatus(0x59);
                #endregion
            }
            catch (Exception exception)
            {
                if (exception.Message.Contains("端口被关闭"))
                {
                    return -1;
                }
                else
                    return -9;
            }
        }
        /// <summary>
        /// Same as the AlarmEAS overload without a UID, but the request includes uid via
        /// AlarmEASWithUID.
        /// </summary>
        internal int AlarmEAS(String uid, out EASStatus eASStatus, int antennaID = 0, int timeOut = 3000)
        {
            // Null until byte 6 matches one of the three recognized values below.
            eASStatus = EASStatus.Null;
            try
            {
                #region 发送数据
                NetworkStream networkStream = client.GetStream();
                byte[] rfid;
                rfid = HF_ReaderLib.Handler.SendDataHandler.AlarmEASWithUID(uid, antennaID);
                SendDataLogs(rfid);
                networkStream.Write(rfid, 0, rfid.Length);//发送RFID数据
                Thread.Sleep(20);
                #endregion
                #region 接收数据
                List<byte> List_recData = new List<byte>(4096);
                int realLength = 0;
                bool getdata = false;
                double dt_cmdTimeOut = Environment.TickCount;
                while (!getdata)
                {
                    if (Environment.TickCount - dt_cmdTimeOut > timeOut)
                    {
                        //进入超时状态
                        return -8;
                    }
                    byte[] rec_data = new byte[4096];
                    int bytesRead = networkStream.DataAvailable ? networkStream.Read(rec_data, 0, rec_data.Length) : 0;
                    if (bytesRead > 0)
                    {
                        dt_cmdTimeOut = Environment.TickCount;
                        //取RFID有效字节（4096是数组长度）
                        List_recData.AddRange(rec_data.Take(bytesRead).ToArray());
                    }
                    if (realLength == 0 && List_recData.Count >= 4)
                    {
                        realLength = List_recData[3];
                    }
                    if (List_recData.Count > 4 && List_recData[0] == 0xdd && List_recData[1] == 0x11 && List_recData[2] == 0xef && List_recData.Count == realLength)//接收到了读写器的返回数据
                    {
                        RecDataLogs(List_recData.ToArray()); 
                        getdata = true;//成功接收数据 
                    }
                    Thread.Sleep(5);
                }
                #endregion
                #region 解析数据
                // Same mapping from byte 6 as the call without a UID: 0x59 set, 0x95 reset, 0x97
                // locked, otherwise Null with byte 6 returned as a status code.
                switch (List_recData[6])
                {
                    case 0x59:
                        eASStatus = EASStatus.SetEAS;
                        break;
                    case 0x95:
                        eASStatus = EASStatus.ResetEAS;
                        break;
                    case 0x97:
                        eASStatus = EASStatus.LockEAS;
                        break;

                    default:
                        eASStatus = EASStatus.Null;
                        return HF_ReaderLib.Handler.ReceiveDataHandler.RecvStatus(List_recData[6]);
                }
                // As in the overload without a UID, any recognized state returns the RecvStatus
                // result for 0x59.
                return HF_ReaderLib.Handler.ReceiveDataHandler.RecvStatus(0x59);
                #endregion
            }
            catch (Exception exception)
            {
                if (exception.Message.Contains("端口被关闭"))
                {
                    return -1;
                }
                else
                    return -9;
            }
        }
        #endregion
        #region 卡保护密码功能
        /// <summary>
        /// Sends a password-protect request for EAS built by PasswordProtectEAS from uid and
        /// password, after an eight-character length check, and returns the mapped status of the
        /// reply.
        /// </summary>
        internal int Password_ProtectEAS(string uid, string password, int antennaID = 0, int timeOut = 3000)
        {
            try
            {
                // A null password or any length other than eight returns -1 before any I/O.
                if (password.Length != 8)
                {
                    return -1;
                }
            }
            catch (Exception)
            {
                return -1;
            }
            try
            {
                #region 发送数据
                NetworkStream networkStream = client.GetStream();
                byte[] rfid;
                rfid = HF_ReaderLib.Handler.SendDataHandler.PasswordProtectEAS(uid, password, antennaID);
                SendDataLogs(rfid);
                networkStream.Write(rfid, 0, rfid.Length);//发送RFID数据
                Thread.Sleep(20);
                #endregion
                #region 接收数据
                List<byte> List_recData = new List<byte>(4096);
                int realLength = 0;
                bool getdata = false;
                double dt_cmdTimeOut = Environment.TickCount;
                while (!getdata)
                {
                    if (Environment.TickCount - dt_cmdTimeOut > timeOut)
                    {
                        //进入超时状态
                        return -8;
                    }
                    byte[] rec_data = new byte[4096];
                    int bytesRead = networkStream.DataAvailable ? networkStream.Read(rec_data, 0, rec_data.Length) : 0;
                    if (bytesRead > 0)
                    {
                        dt_cmdTimeOut = Environment.TickCount;
                        //取RFID有效字节（4096是数组长度）
                        List_recData.AddRange(rec_data.Take(bytesRead).ToArray());
                    }
                    if (realLength == 0 && List_recData.Count >= 4)
                    {
                        realLength = List_recData[3];
                    }
                    if (List_recData.Count > 4 && List_recData[0] == 0xdd && List_recData[1] == 0x11 && List_recData[2] == 0xef && List_recData.Count == realLength)//接收到了读写器的返回数据
                    {
                        RecDataLogs(List_recData.ToArray()); 
                        getdata = true;//成功接收数据 
                    }
                    Thread.Sleep(5);
                }
                #endregion
                #region 解析数据
                // The reply's byte 6 is the only outcome reported.
                return HF_ReaderLib.Handler.ReceiveDataHandler.RecvStatus(List_recData[6]);
                #endregion
            }
            catch (Exception exception)
            {
                if (exception.Message.Contains("端口被关闭"))
                {
                    return -1;
                }
                else
                    return -9;
            }
        }
        /// <summary>
        /// Password-protect request for AFI, otherwise identical to Password_ProtectEAS: same
        /// length check, same wait, same status mapping.
        /// </summary>
        internal int Password_ProtectAFI(string uid, string password, int antennaID = 0, int timeOut = 3000)
        {
            try
            {
                // Null or a length other than eight gives -1 before the stream is touched.
                if (password.Length != 8)
                {
                    return -1;
                }
            }
            catch (Exception)
            {
                return -1;
            }
            try
            {
                #region 发送数据
                NetworkStream networkStream = client.GetStream();
                byte[] rfid;
                rfid = HF_ReaderLib.Handler.SendDataHandler.PasswordProtectAFI(uid, password, antennaID);
                SendDataLogs(rfid);
                networkStream.Write(rfid, 0, rfid.Length);//发送RFID数据
                Thread.Sleep(20);
                #endregion
                #region 接收数据
                List<byte> List_recData = new List<byte>(4096);
                int realLength = 0;
                bool getdata = false;
                double dt_cmdTimeOut = Environment.TickCount;
                while (!getdata)
                {
                    if (Environment.TickCount - dt_cmdTimeOut > timeOut)
                    {
                        //进入超时状态
                        return -8;
                    }
                    byte[] rec_data = new byte[4096];
                    int bytesRead = networkStream.DataAvailable ? networkStream.Read(rec_data, 0, rec_data.Length) : 0;
                    if (bytesRead > 0)
                    {
                        dt_cmdTimeOut = Environment.TickCount;
                        //取RFID有效字节（4096是数组长度）
                        List_recData.AddRange(rec_data.Take(bytesRead).ToArray());
                    }
                    if (realLength == 0 && List_recData.Count >= 4)
                    {
                        realLength = List_recData[3];
                    }
                    if (List_recData.Count > 4 && List_recData[0] == 0xdd && List_recData[1] == 0x11 && List_recData[2] == 0xef && List_recData.Count == realLength)//接收到了读写器的返回数据
                    {
                        RecDataLogs(List_recData.ToArray()); 
                        getdata = true;//成功接收数据 
                    }
                    Thread.Sleep(5);
                }
                #endregion
                #region 解析数据
                return HF_ReaderLib.Handler.ReceiveDataHandler.RecvStatus(List_recData[6]);
                #endregion
            }
            catch (Exception exception)
            {
                if (exception.Message.Contains("端口被关闭"))
                {
                    return -1;
                }
                else
                    return -9;
            }
        }
        /// <summary>
        /// Changes a password of the kind named by pdType on the tag uid, sending the old and new
        /// password through WritePassword. Both must be eight characters.
        /// </summary>
        internal int Write_Password(string uid, PDType pdType, string oldPassword, string newPassword, int antennaID = 0, int timeOut = 3000)
        {
            try
            {
                // Both passwords are checked before sending. A null in either one throws here and
                // also returns -1.
                if (oldPassword.Length != 8 || newPassword.Length != 8)
                {
                    return -1;
                }
            }
            catch (Exception)
            {
                return -1;
            }
            try
            {
                #region 发送数据
                NetworkStream networkStream = client.GetStream();
                byte[] rfid;
                // pdType is passed to WritePassword as given; how it is encoded is decided there.
                rfid = HF_ReaderLib.Handler.SendDataHandler.WritePassword(uid, pdType, oldPassword, newPassword, antennaID);
                SendDataLogs(rfid);
                networkStream.Write(rfid, 0, rfid.Length);//发送RFID数据
                Thread.Sleep(20);
                #endregion
                #region 接收数据
                List<byte> List_recData = new List<byte>(4096);
                int realLength = 0;
                bool getdata = false;
                double dt_cmdTimeOut = Environment.TickCount;
                while (!getdata)
                {
                    if (Environment.TickCount - dt_cmdTimeOut > timeOut)
                    {
                        //进入超时状态
                        return -8;
                    }
                    byte[] rec_data = new byte[4096];
                    int bytesRead = networkStream.DataAvailable ? networkStream.Read(rec_data, 0, rec_data.Length) : 0;
                    if (bytesRead > 0)
                    {
                        dt_cmdTimeOut = Environment.TickCount;
                        //取RFID有效字节（4096是数组长度）
                        List_recData.AddRange(rec_data.Take(bytesRead).ToArray());
                    }
                    if (realLength == 0 && List_recData.Count >= 4)
                    {
                        realLength = List_recData[3];
                    }
                    if (List_recData.Count > 4 && List_recData[0] == 0xdd && List_recData[1] == 0x11 && List_recData[2] == 0xef && List_recData.Count == realLength)//接收到了读写器的返回数据
                    {
                        RecDataLogs(List_recData.ToArray()); 
                        getdata = true;//成功接收数据 
                    }
                    Thread.Sleep(5);
                }
                #endregion
                #region 解析数据
                // Success or rejection of the old password appears only as the mapped status byte.
                return HF_ReaderLib.Handler.ReceiveDataHandler.RecvStatus(List_recData[6]);
                #endregion
            }
            catch (Exception exception)
            {
                if (exception.Message.Contains("端口被关闭"))
                {
                    return -1;
                }
                else
                    return -9;
            }
        }
        /// <summary>
        /// Sends the lock-password request built by LockPassword from uid and password, after the
        /// eight-character check.
        /// </summary>
        internal int Lock_Password(string uid, string password, int antennaID = 0, int timeOut = 3000)
        {
            try
            {
                // A wrong length or a null password returns -1 without any I/O.
                if (password.Length != 8)
                {
                    return -1;
                }
            }
            catch (Exception)
            {
                return -1;
            }
            try
            {
                #region 发送数据
                NetworkStream networkStream = client.GetStream();
                byte[] rfid;
                rfid = HF_ReaderLib.Handler.SendDataHandler.LockPassword(uid, password, antennaID);
                SendDataLogs(rfid);
                networkStream.Write(rfid, 0, rfid.Length);//发送RFID数据
                Thread.Sleep(20);
                #endregion
                #region 接收数据
                List<byte> List_recData = new List<byte>(4096);
                int realLength = 0;
                bool getdata = false;
                double dt_cmdTimeOut = Environment.TickCount;
                while (!getdata)
                {
                    if (Environment.TickCount - dt_cmdTimeOut > timeOut)
                    {
                        //进入超时状态
                        return -8;
                    }
                    byte[] rec_data = new byte[4096];
                    int bytesRead = networkStream.DataAvailable ? networkStream.Read(rec_data, 0, rec_data.Length) : 0;
                    if (bytesRead > 0)
                    {
                        dt_cmdTimeOut = Environment.TickCount;
                        //取RFID有效字节（4096是数组长度）
                        List_recData.AddRange(rec_data.Take(bytesRead).ToArray());
                    }
                    if (realLength == 0 && List_recData.Count >= 4)
                    {
                        realLength = List_recData[3];
                    }
                    if (List_recData.Count > 4 && List_recData[0] == 0xdd && List_recData[1] == 0x11 && List_recData[2] == 0xef && List_recData.Count == realLength)//接收到了读写器的返回数据
                    {
                        RecDataLogs(List_recData.ToArray()); 
                        getdata = true;//成功接收数据 
                    }
                    Thread.Sleep(5);
                }
                #endregion
                #region 解析数据
                // Returns the reader's status byte mapped by RecvStatus.
                return HF_ReaderLib.Handler.ReceiveDataHandler.RecvStatus(List_recData[6]);
                #endregion
            }
            catch (Exception exception)
            {
                if (exception.Message.Contains("端口被关闭"))
                {
                    return -1;
                }
                else
                    return -9;
            }
        }

        #endregion
        #region 读头属性获取与设置

        /// <summary>
        /// Reads the reader's settings. The reply is a series of 11-byte frames, each holding one
        /// setting, and ends with a 12-byte status frame. ConfigParams stores each setting in the
        /// private fields below, and after the end frame their values are copied into the out
        /// parameters.
        /// </summary>
        internal int Get_Info(out List<bool> antennas, out bool aFIScreenings
            , out string aFIValues, out int baudRates, out string rfPowers
            , int timeOut = 3000)
        {
            antennas = null;
            aFIScreenings = false;
            aFIValues = null;
            baudRates = 0;
            rfPowers = null;
            // Antenna is replaced with an empty list before the request, so antenna flags never
            // carry over between calls. The other four settings are not reset, so a setting
            // missing from the reply keeps the value from an earlier call.
            Antenna = new List<bool>();
            try
            {
                #region 发送数据
                NetworkStream networkStream = client.GetStream();
                byte[] rfid = HF_ReaderLib.Handler.SendDataHandler.GetInfo();
                SendDataLogs(rfid);
                networkStream.Write(rfid, 0, rfid.Length);//发送RFID数据
                Thread.Sleep(20);
                // recGetInfo is consumed frame by frame, while recLog keeps every byte received.
                List<byte> recGetInfo = new List<byte>(4096);
                List<byte> recLog = new List<byte>(4096);
                #endregion
                int data_long = 0;

                #region 接收数据
                bool getdata = false;
                double dt_cmdTimeOut = Environment.TickCount;
                byte[] re_data = null;
                while (!getdata)
                {
                    if (Environment.TickCount - dt_cmdTimeOut > timeOut)
                    {
                        //进入超时状态
                        return -8;
                    }
                    byte[] rec_data = new byte[4096];
                    int bytesRead = networkStream.DataAvailable ? networkStream.Read(rec_data, 0, rec_data.Length) : 0;
                    if (bytesRead > 0)
                    {
                        dt_cmdTimeOut = Environment.TickCount;
                        //取RFID有效字节（4096是数组长度）
                        recLog.AddRange(rec_data.Take(bytesRead).ToArray());
                        recGetInfo.AddRange(rec_data.Take(bytesRead).ToArray());
                    }
                    if (data_long == 0 && recGetInfo.Count >= 4)//累计判断数据包是否接收完毕
                    {
                        data_long = recGetInfo[3];
                    }
                    // Removes every complete frame the buffer holds, like the inventory loop.
                    // Example: two 11-byte setting frames and a 12-byte end frame in one read give
                    // two ConfigParams calls and then getdata.
                    while (recGetInfo.Count > 4 && recGetInfo.Count >= data_long)//存在未处理的包头
                    {

                        RecDataLogs(recGetInfo.Take(recGetInfo[3]).ToArray());
                        // The 12-byte frame ends the exchange, and its byte 6 is the status
                        // returned below.
                        if (recGetInfo[0] == 0xdd && recGetInfo[1] == 0x11 && recGetInfo[2] == 0xef && recGetInfo[3] == 0x0c)
                        {
                            re_data = recGetInfo.Take(recGetInfo[3]).ToArray();
                            getdata = true;
                        }
                        else if (recGetInfo[0] == 0xdd && recGetInfo[1] == 0x11 && recGetInfo[2] == 0xef && recGetInfo[3] == 0x0B)
                        {
                            // In an 11-byte frame (0x0B), byte 7 is the setting type and byte 8
                            // its value. Both become two uppercase hex digits, matching the
                            // strings ConfigParams compares against, such as 5A.
                            string types = recGetInfo[7].ToString("X2");
                            string values = recGetInfo[8].ToString("X2");
                            ConfigParams(types, values);
                        }
                        // Every frame, recognized or not, is removed by its own byte 3 before the
                        // next length is read.
                        recGetInfo.RemoveRange(0, recGetInfo[3]);
                        if (recGetInfo.Count > 4)
                        {
                            data_long = recGetInfo[3];
                        }
                        else
                            data_long = 0;
                    }
                    Thread.Sleep(1);
                }
                #endregion
                // The out values are filled only after the end frame. On a timeout or exception
                // they keep the defaults set at the top of the method: null, false and 0.
                antennas = Antenna;
                aFIScreenings = AFIScreening;
                aFIValues = AFIValue;
                baudRates = BaudRate;
                rfPowers = RF_power;

                    // re_data is the 12-byte end frame, so the length test passes and its byte 6
                    // is mapped by RecvStatus.
                    return re_data.Length > 7 ? HF_ReaderLib.Handler.ReceiveDataHandler.RecvStatus(re_data[6]) : -1;
            }
            catch (Exception exception)
            {
                if (exception.Message.Contains("端口被关闭"))
                {
                    return -1;
                }
                else
                    return -9;
            }
        }

        /// <summary>
        /// Stores one setting from a type and value given as two uppercase hex digits. Antenna
        /// types append a flag, types 30, 31, 42 and 70 overwrite a single field, and unknown types
        /// are ignored.
        /// </summary>
        private void ConfigParams(string types, string values)
        {
            // Twelve antenna types. Each frame of one of these types appends one flag, so the list
            // position follows frame arrival order, not the type code.
            string[] antennaTypes = new string[12] { "51", "52", "53", "54", "55", "56", "57", "58", "59", "5A", "5B", "5C" };
            string[] afiTypes = new string[2] { "30", "31" };
            if (antennaTypes.Contains(types)) // Antenna
            {
                // Only FF counts as enabled; 00 and every other value append false.
                if (values == "FF")
                {
                    // True
                    antenna.Add(true);
                }
                else
                {
                    // False
                    antenna.Add(false);
                }
            }
            else if (afiTypes.Contains(types))
            {
                switch (types)
                {
                    // A type 30 frame is the screening switch: 00 off, anything else on.
                    case "30": AFIScreening = values != "00"; break;
                    // The AFI value is kept as the raw two hex digits, without conversion to a
                    // number.
                    case "31": AFIValue = values; break;
                    default:
                        break;
                }
            }
            else if (types == "42")
            {
                // Only three baud codes are recognized. Any other code leaves BaudRate at its
                // previous value, or 0 if none was ever set.
                switch (values)
                {
                    case "FF":
                        BaudRate = 115200;
                        break;
                    case "38":
                        BaudRate = 38400;
                        break;
                    case "96":
                        BaudRate = 9600;
                        break;
                    default:
                        break;
                }
            }
            else if (types == "70")
            {
                // FF is reported as 1.0, not split into digits, which would give 15.15.
                if (values == "FF")
                {
                    RF_power = "1.0";
                }
                else
                {
                    // Otherwise each hex digit becomes one decimal part: 15 gives 1.5 and 08 gives
                    // 0.8, while A1 gives 10.1.
                    RF_power = Convert.ToInt32(values.Substring(0, 1), 16) + "." +
                        Convert.ToInt32(values.Substring(1, 1), 16);
                }

            }
        }

        /// <summary>
        /// Backing list for Antenna. Get_Info swaps in a new list through the property at the start
        /// of each call, and ConfigParams appends to this field directly.
        /// </summary>
        private List<bool> antenna = new List<bool>();
        private List<bool> Antenna
        {

            get { return antenna; }
            set { antenna = value; }
        }

        /// <summary>
        /// AFI screening flag, written only by a type 30 frame and otherwise kept from earlier
        /// Get_Info calls.
        /// </summary>
        private bool afiscreening;
        private bool AFIScreening
        {

            get { return afiscreening; }
            set { afiscreening = value; }
        }

        /// <summary>
        /// Raw AFI hex text from a type 31 frame; null until one has been received.
        /// </summary>
        private string afivalue;
        private string AFIValue
        {

            get { return afivalue; }
            set { afivalue = value; }
        }

        /// <summary>
        /// Baud rate decoded from a type 42 frame; 0 until a frame with a known code has been
        /// received.
        /// </summary>
        private int baudrate;
        private int BaudRate
        {

            get { return baudrate; }
            set { baudrate = value; }
        }

        /// <summary>
        /// Power text such as 1.5 from a type 70 frame; null until one has been received.
        /// </summary>
        private string rf_power;
        private string RF_power
        {

            get { return rf_power; }
            set { rf_power = value; }
        }

        private const string CmdInformation = "dd 11 ef 09 00 00 00 D7 B1";

        /// <summary>
        /// Sends one type byte and one value byte, framed by SendDataHandler.SetInfo, and returns
        /// the mapped status of the single reply. The cached settings are not updated, so Get_Info
        /// must be called again to see the change.
        /// </summary>
        internal int Set_Info(byte types, byte value
            , int timeOut = 3000)
        {
            try
            {
                #region 发送数据
                NetworkStream networkStream = client.GetStream();
                byte[] rfid = HF_ReaderLib.Handler.SendDataHandler.SetInfo(types, value);
                SendDataLogs(rfid);
                networkStream.Write(rfid, 0, rfid.Length);//发送RFID数据
                Thread.Sleep(20);
                #endregion
                #region 接收数据
                List<byte> List_recData = new List<byte>(4096);
                int realLength = 0;
                bool getdata = false;
                double dt_cmdTimeOut = Environment.TickCount;
                while (!getdata)
                {
                    if (Environment.TickCount - dt_cmdTimeOut > timeOut)
                    {
                        //进入超时状态
                        return -8;
                    }
                    byte[] rec_data = new byte[4096];
                    int bytesRead = networkStream.DataAvailable ? networkStream.Read(rec_data, 0, rec_data.Length) : 0;
                    if (bytesRead > 0)
                    {
                        dt_cmdTimeOut = Environment.TickCount;
                        //取RFID有效字节（4096是数组长度）
                        List_recData.AddRange(rec_data.Take(bytesRead).ToArray());
                    }
                    if (realLength == 0 && List_recData.Count >= 4)
                    {
                        realLength = List_recData[3];
                    }
                    // Same exact-length completion test as the other single-reply commands.
                    if (List_recData.Count > 4 && List_recData[0] == 0xdd && List_recData[1] == 0x11 && List_recData[2] == 0xef && List_recData.Count == realLength)//接收到了读写器的返回数据
                    {
                        RecDataLogs(List_recData.ToArray()); 
                        getdata = true;//成功接收数据 
                    }
                    Thread.Sleep(5);
                }
                #endregion
                #region 解析数据
                // Only the reader's status byte is returned; the setting is not read back.
                return HF_ReaderLib.Handler.ReceiveDataHandler.RecvStatus(List_recData[6]);
                #endregion
            }
            catch (Exception exception)
            {
                if (exception.Message.Contains("端口被关闭"))
                {
                    return -1;
                }
                else
                    return -9;
            }
        }
        #endregion

        #region 清点操作
        /// <summary>
        /// AFI清点
        /// </summary>
        /// <param name="antennaID">天线号，0时为自动判断有无天线</param>
        /// <param name="timeOut">超时时间</param>
        /// <returns></returns>
        internal int Inventory_AFI(string afi
            , out List<TagInfoEntity> tagInfoList, int antennaID = 0
            , int timeOut = 3000)
        {
            // Same multi-frame exchange as Inventory, with the request built by InventoryAFI from
            // afi and antennaID. Tags arrive in 19-byte frames and the 12-byte frame ends the
            // wait.
            tagInfoList = null;
            try
            {
                #region 发送数据
                NetworkStream networkStream = client.GetStream();
                // afi is passed as text to InventoryAFI. Any failure there is caught below and
                // returned as -9.
                byte[] rfid = HF_ReaderLib.Handler.SendDataHandler.InventoryAFI(afi, antennaID);
                SendDataLogs(rfid);
                networkStream.Write(rfid, 0, rfid.Length);//发送RFID数据
                Thread.Sleep(20);
                List<byte> recLog = new List<byte>(4096);
                List<byte> List_recData = new List<byte>(4096);
                #endregion

                int data_long = 0;
                #region 接收数据
                bool getdata = false;
                double dt_cmdTimeOut = Environment.TickCount;
                byte[] re_data = null;
                List<List<byte>> tagList = new List<List<byte>>();
                while (!getdata)
                {
                    if (Environment.TickCount - dt_cmdTimeOut > timeOut)
                    {
                        //进入超时状态
                        return -8;
                    }
                    byte[] rec_data = new byte[4096];
                    int bytesRead = networkStream.DataAvailable ? networkStream.Read(rec_data, 0, rec_data.Length) : 0;
                    if (bytesRead > 0)
                    {
                        dt_cmdTimeOut = Environment.TickCount;
                        //取RFID有效字节（4096是数组长度）
                        List_recData.AddRange(rec_data.Take(bytesRead).ToArray());
                        recLog.AddRange(rec_data.Take(bytesRead).ToArray());
                    }
                    if (data_long == 0 && List_recData.Count >= 4)//累计判断数据包是否接收完毕
                    {
                        data_long = List_recData[3];
                    }
                    // Removes every complete frame in the buffer, so several tags delivered in one
                    // read are all handled before the next poll.
                    while (List_recData.Count > 4 && List_recData.Count >= data_long)//存在未处理的包头
                    {

                        RecDataLogs(List_recData.Take(List_recData[3]).ToArray());
                        // The 12-byte end frame stops the loop; its byte 6 is the status.
                        if (List_recData[0] == 0xdd && List_recData[1] == 0x11 && List_recData[2] == 0xef && List_recData[3] == 0x0c)
                        {
                            re_data = List_recData.Take(List_recData[3]).ToArray();
                            getdata = true;
                        }
                        else if (List_recData[0] == 0xdd && List_recData[1] == 0x11 && List_recData[2] == 0xef && List_recData[3] == 0x13)
                        {
                            // 19-byte frames are kept for decoding. Frames of other lengths are
                            // logged and dropped.
                            tagList.Add(List_recData.Take(List_recData[3]).ToList());
                        }
                        List_recData.RemoveRange(0, List_recData[3]);
                        if (List_recData.Count > 4)
                        {
                            data_long = List_recData[3];
                        }
                        else
                            data_long = 0;
                    }
                    Thread.Sleep(1);
                }
                #endregion
                #region 解析数据
                // Decoded only after the end frame; a timeout returns -8 with tagInfoList still
                // null.
                tagInfoList = HF_ReaderLib.Handler.ReceiveDataHandler.GetTagInfoListByRecvData(tagList);
                #endregion
                return re_data.Length > 7 ? HF_ReaderLib.Handler.ReceiveDataHandler.RecvStatus(re_data[6]) : -1;
            }
            catch (Exception ex)
            {
                if (ex.Message.Contains("端口被关闭"))
                {
                    return -1;
                }
                else
                    return -9;
            }
        }

        /// <summary>
        /// 多块清点
        /// </summary>
        /// <param name="blockIndex">清点起始地址</param>
        /// <param name="blockCount">清点块，取值范围1 ～ (256 - blockIndex)</param>
        /// <param name="timeOut">超时时间</param>
        /// <returns></returns>
        internal int InventoryMultipleBlocks(int blockIndex, int blockCount
            , out List<TagBlockInfo> tagBlockInfo,int antennaID = 0
            , int timeOut = 3000)
        {
            // Null unless the end frame arrives; then it holds whatever GetTagBlockInfoByRecvData
            // builds from the matching frames.
            tagBlockInfo = null;
            try
            {
                #region 发送数据
                NetworkStream networkStream = client.GetStream();
                // The block range is not checked here. The doc comment above gives 1 to 256 minus
                // blockIndex as the range for blockCount.
                byte[] rfid = HF_ReaderLib.Handler.SendDataHandler.InventoryBlock(blockIndex, blockCount, antennaID);
                SendDataLogs(rfid);
                networkStream.Write(rfid, 0, rfid.Length);//发送RFID数据
                Thread.Sleep(20);
                List<byte> recLog = new List<byte>(4096);
                List<byte> List_recData = new List<byte>(4096);
                #endregion

                int data_long = 0;
                #region 接收数据
                bool getdata = false;
                double dt_cmdTimeOut = Environment.TickCount;
                byte[] re_data = null;
                List<List<byte>> tagList = new List<List<byte>>();
                while (!getdata)
                {
                    if (Environment.TickCount - dt_cmdTimeOut > timeOut)
                    {
                        //进入超时状态
                        return -8;
                    }
                    byte[] rec_data = new byte[4096];
                    int bytesRead = networkStream.DataAvailable ? networkStream.Read(rec_data, 0, rec_data.Length) : 0;
                    if (bytesRead > 0)
                    {
                        dt_cmdTimeOut = Environment.TickCount;
                        //取RFID有效字节（4096是数组长度）
                        List_recData.AddRange(rec_data.Take(bytesRead).ToArray());
                        recLog.AddRange(rec_data.Take(bytesRead).ToArray());
                    }
                    if (data_long == 0 && List_recData.Count >= 4)//累计判断数据包是否接收完毕
                    {
                        data_long = List_recData[3];
                    }
                    // Same frame-by-frame loop as Inventory; only the length accepted for tag
                    // frames differs.
                    while (List_recData.Count > 4 && List_recData.Count >= data_long)//存在未处理的包头
                    {

                        RecDataLogs(List_recData.Take(List_recData[3]).ToArray());
                        // The end frame is recognized by length 12, just as in the other inventory
                        // methods.
                        if (List_recData[0] == 0xdd && List_recData[1] == 0x11 && List_recData[2] == 0xef && List_recData[3] == 0x0c)
                        {
                            re_data = List_recData.Take(List_recData[3]).ToArray();
                            getdata = true;
                        }
                        else if (List_recData[0] == 0xdd && List_recData[1] == 0x11 && List_recData[2] == 0xef && List_recData[3] == (19 + blockCount * 4))
                        {
                            // A tag frame here is 19 bytes plus 4 per block, so blockCount 2 means
                            // frames of 27 bytes. Because byte 3 holds at most 255, a frame can
                            // match only when blockCount is 59 or less.
                            tagList.Add(List_recData.Take(List_recData[3]).ToList());
                        }
                        List_recData.RemoveRange(0, List_recData[3]);
                        if (List_recData.Count > 4)
                        {
                            data_long = List_recData[3];
                        }
                        else
                            data_long = 0;
                    }
                    Thread.Sleep(1);
                }
                #endregion
                #region 解析数据
                // blockCount is passed along with the frames to GetTagBlockInfoByRecvData,
                // alongside the frames that matched the 19 plus 4 per block length.
                tagBlockInfo = HF_ReaderLib.Handler.ReceiveDataHandler.GetTagBlockInfoByRecvData(tagList, blockCount);
                #endregion
                // The end frame is 12 bytes, so byte 6 exists and is mapped into the return code.
                return re_data.Length > 7 ? HF_ReaderLib.Handler.ReceiveDataHandler.RecvStatus(re_data[6]) : -1;
            }
            catch (Exception ex)
            {
                if (ex.Message.Contains("端口被关闭"))
                {
                    return -1;
                }
                else
                    return -9;
            }
        }

        #endregion

        #region 内部功能函数

        /// <summary>
        /// 关闭设备
        /// </summary>
        internal int Close()
        {
            // Closes the socket and clears the flag. The flag ends false on both paths, even when
            // closing throws.
            try
            {
                // Closing disposes the client. That is why Open creates a new TcpClient instead of
                // reconnecting this one.
                this.client.Close();
                isConnected = false;
                return 0;
            }
            catch (Exception)
            {
                isConnected = false;
                return -1;
            }
        }
        /// <summary>
        /// 强制关闭设备
        /// </summary>
        internal void TryClose()
        {
            // Close already catches its own exceptions and returns -1, so this wrapper only
            // discards the return code.
            try
            {
                this.Close();
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// 发送命令回调日志
        /// </summary>
        /// <param name="send"></param>
        internal void SendDataLogs(byte[] send)
        {
            // The hex text is built even when no listener is set; the listener receives it as a
            // string, not as bytes.
            string str = Converter.ByteArrayToHexString(send);
            // Only called with a non-null listener; the cast throws for any object that is not an
            // HF_ReaderLib_Listener.
            if (listeners != null)
                ((HF_ReaderLib_Listener)listeners).OnSendProtocol(str);
        }
        /// <summary>
        /// 接收命令回调日志
        /// </summary>
        /// <param name="rec"></param>
        internal void RecDataLogs(byte[] rec)
        {
            // Receives whole frames from the commands, so the listener sees one call per complete
            // frame, never partial reads.
            string str = Converter.ByteArrayToHexString(rec);
            // Same cast rule as SendDataLogs: null skips the callback, and a wrong type throws
            // into the calling command's catch, which returns -9.
            if (listeners != null)
                ((HF_ReaderLib_Listener)listeners).OnReceiveProtocol(str);
        }
        #endregion

        /// <summary>
        /// 设备默认IP值
        /// </summary>
        internal static String DefaultServerIP = "192.168.0.7";
        /// <summary>
        /// 设备默认端口值
        /// </summary>
        internal static int DefaultServerPort = 8899;
    }
}
