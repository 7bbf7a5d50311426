/*
 * Drives a reader over a serial port through blocking request and reply exchanges. Each reader
 * command clears the port buffers and writes a frame built by SendDataHandler. It then polls the
 * port until a reply frame has fully arrived: the frame starts with DD 33 EF and its byte 3 gives
 * its total length. Most commands expect one reply frame and turn its byte 6 into the result
 * through ReceiveDataHandler.RecvStatus. The inventory commands and Get_Info instead cut a stream
 * of frames by that length byte and stop at a 12-byte frame. All commands use the port stored by
 * the latest Open, and Get_Info leaves the parsed reader settings in private fields that
 * ConfigParams fills.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO.Ports;
using System.Threading;
using HF_ReaderLib.Entity;
using HF_ReaderLib.Handler;
using HF_ReaderLib.Tool;

namespace HF_ReaderLib
{
    /// <summary>
    /// Holds one SerialPort and the settings last parsed by Get_Info. Every command runs on the
    /// caller's thread and blocks until its reply is complete, its timeout passes or an exception
    /// is caught. It sleeps between polls while it waits. Because the timeout restarts whenever
    /// bytes arrive, a call can last longer than its timeOut argument if bytes keep trickling in.
    /// Results are int codes: -8 for no data within the timeout, -1 when an exception message
    /// contains the port-closed text, -9 for other exceptions, otherwise what RecvStatus gives or
    /// 0.
    /// </summary>
    internal class HFReader
    {
        /// <summary>
        /// 默认串口名
        /// </summary>
        internal static string DefaultPortName = "COM1";
        /// <summary>
        /// 默认波特率
        /// </summary>
        internal static int DefaultBaudRate = 115200;

        /// <summary>
        /// 实体-串口设备
        /// </summary>
        SerialPort _serialPort = new SerialPort();

        /// <summary>
        /// Kept as object and cast to HF_ReaderLib_Listener only when a frame is logged. Null turns
        /// logging off. A value of any other type makes the cast throw inside a command's try,
        /// after the request frame is built but before it is written, so that command returns -9.
        /// </summary>
        internal object listeners
        {
            get;
            set;
        }

        /// <summary>
        /// 串口是否已打开
        /// </summary>
        internal bool IsConnected
        {
            // Reports the state of the port object held now. Open replaces that object, so after a
            // failed Open this is false even if an earlier port had been open.
            get { return _serialPort.IsOpen; }
        }


        /// <summary>
        /// 打开串口
        /// </summary>
        /// <param name="portName">串口名称</param>
        /// <param name="baudRate">波特率</param>
        /// <param name="message">返回信息</param>
        /// <returns>成功:0/失败:-1</returns>
        internal int Open(string portName, int baudRate, out string message, out SerialPort serialPort)
        {
            // A new port object replaces the field every time, so IsConnected and all commands act
            // on the most recent Open; the port it replaces is closed first. The port runs at 8
            // data bits, 1 stop bit and no parity. Reads and writes time out after 1 second.
            _serialPort.Dispose();
            _serialPort = new SerialPort
            {
                PortName = portName,
                BaudRate = baudRate,
                DataBits = 8,
                StopBits = StopBits.One,
                Parity = Parity.None,
                WriteTimeout = 1000, //1秒
                ReadTimeout = 1000, //1秒
            };
            // Only the call to Open is guarded. Any exception it throws gives -1 and a message
            // naming the port that was tried; the new, unopened object stays in the field.
            try
            {
                _serialPort.Open();
                message = "串口打开成功。";
                // The caller receives the very object stored in the field. Closing or disposing it
                // from outside also turns IsConnected false, and later commands then end in their
                // catch blocks.
                serialPort = _serialPort;
                return 0;
            }
            catch (Exception)
            {
                message = "串口打开失败，请检查设备是否正确连接。串口端口名称：" + portName;
                // The out port is set on failure too, so the caller gets the same unopened object
                // the field now holds rather than null.
                serialPort = _serialPort;
                return -1;
            }
        }

        /// <summary>
        /// 打开串口(后台开启用的方法)
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        internal int Open(out string message)
        {
            // This overload throws away the port object and passes on only the code and the
            // message.
            SerialPort serialPort;

            // The static defaults are read at call time. Changing DefaultPortName or
            // DefaultBaudRate therefore affects every later call of this overload in every
            // instance, because both are shared static fields.
            return Open(HFReader.DefaultPortName, HFReader.DefaultBaudRate, out message, out serialPort);
        }

        /// <summary>
        /// 获取读写器的基本系统信息
        /// </summary>
        /// <param name="hardwareinfo">硬件信息</param>
        /// <param name="timeOut">超时时间</param>
        /// <returns>成功:0/失败非0</returns>
        internal int GetInformation(out HardwareInfo hardwareinfo,
            int timeOut = 500)
        {
            // Null stays the result after a timeout, after any caught exception, and whenever byte
            // 6 of the reply is not 0x59.
            hardwareinfo = null;

            try
            {
                // Both buffers are cleared before sending so that leftover bytes from an earlier
                // exchange cannot be taken as the start of this reply. Without this, the header
                // test below could see stale bytes in front and the call would end by timeout.
                _serialPort.DiscardInBuffer();
                _serialPort.DiscardOutBuffer();
                // The request frame is logged before it is written, so a listener sees it even
                // when the write then throws.
                byte[] cmdData = SendDataHandler.Information();
                SendDataLogs(cmdData);

                _serialPort.Write(cmdData, 0, cmdData.Length);

                // A 20 ms pause before the first poll. The loop below waits on its own, so this
                // only delays the first check.
                Thread.Sleep(20);

                List<byte> reportData = new List<byte>(4096);

                // toReadNum holds the total frame length taken from byte 3 and stays 0 until at
                // least four bytes have arrived.
                int toReadNum = 0;  //到达数据：）
                bool readFinished = false;
                // The timeout counts from the last time bytes arrived, because tickCount is reset
                // on every read below. Here timeOut defaults to 500 ms, while the other commands
                // default to 3000 ms.
                double tickCount = Environment.TickCount;
                while (!readFinished)
                {
                    // Returning -8 leaves any partial reply in the port's input buffer. The next
                    // command discards it before sending.
                    if (Environment.TickCount - tickCount > timeOut)
                    {
                        return -8;
                    }
                    // Every byte available at this moment is taken in one read, so a reply may be
                    // gathered in several chunks over several passes.
                    if (_serialPort.BytesToRead > 0)
                    {
                        tickCount = Environment.TickCount;

                        int n = _serialPort.BytesToRead;
                        byte[] buf = new byte[n];
                        _serialPort.Read(buf, 0, n);
                        reportData.AddRange(buf);
                    }
                    // Byte 3 is read once, as soon as four bytes are present, and treated as the
                    // length of the whole frame including header and length byte. For example, a
                    // value of 0x13 means the reply is complete at 19 bytes.
                    if (toReadNum == 0 && reportData.Count >= 4)
                    {
                        toReadNum = reportData[3];
                    }
                    // The reply counts as complete only when the three header bytes match and the
                    // buffer length equals byte 3 exactly. If the header differs, or more bytes
                    // arrive than byte 3 announces, this test never passes and the call ends with
                    // -8 once the port stays quiet for timeOut.
                    if (reportData.Count > 4 && reportData[0] == 0xDD && reportData[1] == 0x33 && reportData[2] == 0xEF)
                    {
                        if (reportData.Count == toReadNum)
                        {
                            RecDataLogs(reportData.ToArray());
                            readFinished = true;
                        }
                    }

                    // Waits 5 ms between polls so the loop does not spin while bytes are still on
                    // the line.
                    Thread.Sleep(5);
                }

                // Byte 6 decides whether hardware details are parsed, and 0x59 is the only value
                // that triggers it. A reply of five or six bytes passes the loop but has no byte
                // 6, so this index throws and the catch returns -9.
                if ( reportData[6]==0x59)
                {
                    hardwareinfo = new HardwareInfo();
                    // The fields below read up to byte 18, so they need a reply of at least 19
                    // bytes. A shorter reply whose byte 6 is 0x59 leaves hardwareinfo null, yet
                    // the status from byte 6 is still returned.
                    if ( reportData.Count>=19)
                    {
                        // Bytes 9 and 10 are shown as four hex digits, followed by 年, then byte 11
                        // as two hex digits and 月. The bytes are printed as hex text, not
                        // converted as numbers.
                        hardwareinfo.ManufactureDate = reportData[9].ToString("X2") + reportData[10].ToString("X2") + "年" + reportData[11].ToString("X2") + "月";

                        // Byte 12 is stored as a plain number, without any hex formatting.
                        hardwareinfo.ChannelNo = reportData[12];
                        // Power splits byte 13 into its two hex digits and prints each one in
                        // decimal around a point, then adds W. For example, 0x15 gives 1.5W and
                        // 0x1A gives 1.10W, since the low digit A becomes 10.
                        hardwareinfo.Power = Convert.ToInt32(reportData[13].ToString("X2").Substring(0, 1), 16) + "." + Convert.ToInt32(reportData[13].ToString("X2").Substring(1), 16) + "W";

                        // The hardware version uses the same digit split on byte 14, without a
                        // unit. For example, 0x21 gives 2.1.
                        hardwareinfo.HardwareVersion =
                            Convert.ToInt32(reportData[14].ToString("X2").Substring(0, 1), 16) + "." + Convert.ToInt32(reportData[14].ToString("X2").Substring(1), 16);

                        // The firmware version comes from byte 15 by the same split, so 0x0B gives
                        // 0.11.
                        hardwareinfo.FirmwareVersion =
                            Convert.ToInt32(reportData[15].ToString("X2").Substring(0, 1), 16) + "." + Convert.ToInt32(reportData[15].ToString("X2").Substring(1), 16);

                        // Bytes 16 and 17 become four hex digits, byte 16 first.
                        hardwareinfo.SerialNumber = reportData[16].ToString("X2") + reportData[17].ToString("X2");

                       // Byte 18 values 00, 01, 02 and 03 map to L, R, U and D in that order. Any
                       // other value is kept as its two hex digits.
                       switch (reportData[18].ToString("X2"))
                        {
                            case "00":hardwareinfo.Other = "L";break;
                            case "01":hardwareinfo.Other = "R";break;
                            case "02":hardwareinfo.Other = "U";break;
                            case "03":hardwareinfo.Other = "D";break;
                                default:hardwareinfo.Other = reportData[18].ToString("X2");break;
                        }


                    }
                    else
                    {
                        hardwareinfo = null;
                    }
                }

                // The status is computed from byte 6 whether or not details were parsed. A caller
                // must therefore check both the return value and hardwareinfo for null.
                return ReceiveDataHandler.RecvStatus(reportData[6]);

            }
            catch (Exception ex)
            {
                // The closed-port case is told apart only by this text in the exception message.
                // Any exception whose message lacks it gives -9, including an index past the end
                // of a short reply.
                if (ex.Message.Contains("端口被关闭"))
                {
                    return -1;
                }
                else
                {
                    return -9;
                }
            }
        }


        /// <summary>
        /// 在单个天线下执行一次盘存
        /// </summary>
        /// <param name="antennaID">天线标识号</param>
        /// <param name="tagInfoList"> 标签信息列表（TAG的UID号）</param>
        /// <returns>成功:0/失败非0</returns>
        internal int Inventory(int antennaID, out List<TagInfoEntity> tagInfoList, 
            int timeOut = 3000)
        {
            // tagInfoList stays null after a timeout or exception. It is set only once the closing
            // frame has arrived.
            tagInfoList = null;
            try
            {
                _serialPort.DiscardInBuffer();
                _serialPort.DiscardOutBuffer();
                byte[] cmdData = SendDataHandler.Inventory(antennaID);
                SendDataLogs(cmdData);

                _serialPort.Write(cmdData, 0, cmdData.Length);

                Thread.Sleep(20);

                // Unlike the single-reply commands, this buffer is consumed frame by frame. The
                // reply is a series of frames: 19-byte frames are collected as tag records, and a
                // 12-byte frame ends the exchange.
                List<byte> reportData = new List<byte>(4096);
                List<byte> recData = new List<byte>(4096);

                int toReadNum = 0;  //到达数据：）
                bool readFinished = false;
                double tickCount = Environment.TickCount;
                // Receives the 12-byte frame that ends the reply. Its byte 6 gives the status.
                byte[] lastData = null;
                // Each collected record is a whole 19-byte frame, header included.
                // ReceiveDataHandler decodes them only after the loop.
                List<List<byte>> tagInfos = new List<List<byte>>();

                while (!readFinished)
                {
                    // Each arriving chunk restarts the 3000 ms default window, so a steady flow of
                    // tag frames can keep the call running well beyond timeOut.
                    if (Environment.TickCount - tickCount > timeOut)
                    {
                        return -8;
                    }
                    //读取数据
                    if (_serialPort.BytesToRead > 0)
                    {
                        tickCount = Environment.TickCount;

                        int n = _serialPort.BytesToRead;
                        byte[] buf = new byte[n];
                        _serialPort.Read(buf, 0, n);
                        recData.AddRange(buf);
                        reportData.AddRange(buf);
                    }

                    // From here on, toReadNum tracks byte 3 of whichever frame sits at the front
                    // of the buffer.
                    if (toReadNum == 0 && reportData.Count >= 4)
                    {
                        toReadNum = reportData[3];
                    }
                    // Handles every complete frame already buffered before polling again. It stops
                    // when four or fewer bytes remain, or when fewer bytes remain than the front
                    // frame's byte 3 asks for. For example, with 19 + 19 + 12 bytes buffered, one
                    // pass handles all three frames and leaves the buffer empty.
                    while (reportData.Count > 4 && reportData.Count >= toReadNum)
                    {
                        // Each frame is logged as soon as it is complete, whatever its type,
                        // before it is classified.
                        RecDataLogs(reportData.Take(reportData[3]).ToArray());
                        // A 12-byte frame with the header ends reading from the port. Frames
                        // already queued behind it in the same pass are still handled by this
                        // inner loop.
                        if (reportData[0] == 0xDD && reportData[1] == 0x33 && reportData[2] == 0xEF && reportData[3] == 0x0C)
                        {
                            lastData = reportData.Take(reportData[3]).ToArray();
                            readFinished = true;
                        }
                        else if (reportData[0] == 0xDD && reportData[1] == 0x33 && reportData[2] == 0xEF && reportData[3] == 0x13)
                        {
                            // Only 19-byte frames with the header become tag records. Frames of
                            // any other length are logged and dropped.
                            tagInfos.Add(reportData.Take(reportData[3]).ToList());
                        }
                        // The front frame is cut off by its own byte 3 whether or not its header
                        // matched. The next frame is then expected to start right after it.
                        reportData.RemoveRange(0, reportData[3]);
                        // With more than four bytes left, the next frame's length is already
                        // known. Otherwise toReadNum goes back to 0, and the outer check reloads
                        // it once four bytes are present.
                        if (reportData.Count > 4)
                        {
                            toReadNum = reportData[3];
                        }
                        else
                        {
                            toReadNum = 0;
                        }
                    }
                    // Polls every 1 ms, faster than the 5 ms of the single-reply commands.
                    Thread.Sleep(1);
                }

                // Records are decoded only after the closing frame, so a call that times out
                // returns no tags even if some tag frames had arrived.
                tagInfoList = ReceiveDataHandler.GetTagInfoListByRecvData(tagInfos);

                // The status comes from byte 6 of the closing frame, not from any tag record.
                return lastData.Length > 7 ? ReceiveDataHandler.RecvStatus(lastData[6]) : -1;
            }
            catch (Exception ex)
            {
                if (ex.Message.Contains("端口被关闭"))
                {
                    return -1;
                }
                else
                {
                    return -9;
                }
            }
        }

        /// <summary>
        /// 使标签静默
        /// </summary>
        /// <param name="uid">标签的UID号</param>
        /// <param name="antennaID">天线标识号</param>
        /// <returns>成功:0/失败非0</returns>
        internal int StayQuiet(string uid, int antennaID = 0, int timeOut = 3000)
        {
            // One request and one reply: the frame from SendDataHandler.StayQuiet carries uid and
            // antennaID, and byte 6 of the reply becomes the result. uid is not checked here. An
            // exception the builder throws for it is caught and gives -9 unless its message has
            // the port-closed text.
            try
            {
                _serialPort.DiscardInBuffer();
                _serialPort.DiscardOutBuffer();
                byte[] cmdData = SendDataHandler.StayQuiet(uid, antennaID);
                SendDataLogs(cmdData);

                // Write is bound by the 1-second WriteTimeout set in Open. A write timeout is
                // caught like any other exception.
                _serialPort.Write(cmdData, 0, cmdData.Length);
                Thread.Sleep(20);
                List<byte> reportData = new List<byte>(4096);

                int toReadNum = 0;  //到达数据：）
                bool readFinished = false;
                double tickCount = Environment.TickCount;
                while (!readFinished)
                {
                    if (Environment.TickCount - tickCount > timeOut)
                    {
                        return -8;
                    }
                    if (_serialPort.BytesToRead > 0)
                    {
                        tickCount = Environment.TickCount;

                        int n = _serialPort.BytesToRead;
                        byte[] buf = new byte[n];
                        _serialPort.Read(buf, 0, n);
                        reportData.AddRange(buf);
                    }
                    if (toReadNum == 0 && reportData.Count >= 4)
                    {
                        toReadNum = reportData[3];
                    }
                    // This is the same completion rule as the other single-reply commands: the
                    // header must match and the length must equal byte 3.
                    if (reportData.Count > 4 && reportData[0] == 0xDD && reportData[1] == 0x33 && reportData[2] == 0xEF)
                    {
                        if (reportData.Count == toReadNum)
                        {
                            RecDataLogs(reportData.ToArray());
                            readFinished = true;
                        }
                    }

                    Thread.Sleep(5);
                }

                // A five- or six-byte reply passes the loop but has no byte 6, so this line throws
                // and the call returns -9.
                return ReceiveDataHandler.RecvStatus(reportData[6]);
            }
            catch (Exception ex)
            {
                if (ex.Message.Contains("端口被关闭"))
                {
                    return -1;
                }
                else
                {
                    return -9;
                }
            }
        }

        /// <summary>
        /// 多次锁定数据块
        /// </summary>
        /// <param name="blockIndex">锁的起始数据块号</param>
        /// <param name="blockCount">锁的数据块个数</param>
        /// <param name="antennaID">天线标识号</param>
        /// <returns>成功:0/失败非0</returns>
        internal int LockBlock(int blockIndex, int blockCount, int antennaID = 0, int timeOut = 3000)
        {
            // No UID is sent with this request. blockIndex, blockCount and antennaID go to
            // SendDataHandler.LockMultBlockNoUID without any range check here.
            try
            {
                _serialPort.DiscardInBuffer();
                _serialPort.DiscardOutBuffer();
                // The frame is built inside the try, so an exception from the builder is turned
                // into -9 rather than reaching the caller.
                byte[] cmdData = SendDataHandler.LockMultBlockNoUID(blockIndex, blockCount, antennaID);
                SendDataLogs(cmdData);

                _serialPort.Write(cmdData, 0, cmdData.Length);
                Thread.Sleep(20);
                List<byte> reportData = new List<byte>(4096);

                int toReadNum = 0;  //到达数据：）
                bool readFinished = false;
                double tickCount = Environment.TickCount;
                while (!readFinished)
                {
                    if (Environment.TickCount - tickCount > timeOut)
                    {
                        return -8;
                    }
                    if (_serialPort.BytesToRead > 0)
                    {
                        tickCount = Environment.TickCount;

                        int n = _serialPort.BytesToRead;
                        byte[] buf = new byte[n];
                        _serialPort.Read(buf, 0, n);
                        reportData.AddRange(buf);
                    }
                    if (toReadNum == 0 && reportData.Count >= 4)
                    {
                        toReadNum = reportData[3];
                    }
                    if (reportData.Count > 4 && reportData[0] == 0xDD && reportData[1] == 0x33 && reportData[2] == 0xEF)
                    {
                        if (reportData.Count == toReadNum)
                        {
                            RecDataLogs(reportData.ToArray());
                            readFinished = true;
                        }
                    }

                    Thread.Sleep(5);
                }

                // Only byte 6 of the reply decides the result; nothing else from the reply is
                // returned.
                return ReceiveDataHandler.RecvStatus(reportData[6]);
            }
            catch (Exception ex)
            {
                if (ex.Message.Contains("端口被关闭"))
                {
                    return -1;
                }
                else
                {
                    return -9;
                }
            }
        }

        /// <summary>
        /// 多次锁定数据块
        /// </summary>
        /// <param name="uid">标签的UID号</param>
        /// <param name="blockIndex">锁的起始数据块号</param>
        /// <param name="blockCount">锁的数据块个数</param>
        /// <param name="antennaID">天线标识号</param>
        /// <returns>成功:0/失败非0</returns>
        internal int LockBlock(string uid, int blockIndex, int blockCount, int antennaID = 0, int timeOut =3000)
        {
            // Same exchange as the overload without a UID, but the frame also carries uid and is
            // built by LockMultBlockWithUID.
            try
            {
                _serialPort.DiscardInBuffer();
                _serialPort.DiscardOutBuffer();
                byte[] cmdData = SendDataHandler.LockMultBlockWithUID(uid, blockIndex, blockCount, antennaID);
                SendDataLogs(cmdData);
                _serialPort.Write(cmdData, 0, cmdData.Length);

                Thread.Sleep(20);
                List<byte> reportData = new List<byte>(4096);

                int toReadNum = 0;  //到达数据：）
                bool readFinished = false;
                double tickCount = Environment.TickCount;
                while (!readFinished)
                {
                    if (Environment.TickCount - tickCount > timeOut)
                    {
                        return -8;
                    }
                    if (_serialPort.BytesToRead > 0)
                    {
                        // Any received byte restarts the timeout window, as in every command here.
                        tickCount = Environment.TickCount;
                        int n = _serialPort.BytesToRead;
                        byte[] buf = new byte[n];
                        _serialPort.Read(buf, 0, n);
                        reportData.AddRange(buf);
                    }
                    if (toReadNum == 0 && reportData.Count >= 4)
                    {
                        toReadNum = reportData[3];
                    }
                    if (reportData.Count > 4 && reportData[0] == 0xDD && reportData[1] == 0x33 && reportData[2] == 0xEF)
                    {
                        if (reportData.Count == toReadNum)
                        {
                            RecDataLogs(reportData.ToArray());
                            readFinished = true;
                        }
                    }

                    Thread.Sleep(5);
                }

                // The result is RecvStatus of byte 6. A reply too short to have byte 6 gives -9
                // through the catch.
                return ReceiveDataHandler.RecvStatus(reportData[6]);
            }
            catch (Exception ex)
            {
                if (ex.Message.Contains("端口被关闭"))
                {
                    return -1;
                }
                else
                {
                    return -9;
                }
            }
        }

        /// <summary>
        /// 从标签读取数据块
        /// </summary>
        /// <param name="blockIndex">起始数据块号</param>
        /// <param name="blockCount">读取数据块数量</param>
        /// <param name="blockData">读取到的数据块内容</param>
        /// <param name="antennaID">天线标识号</param>
        /// <returns>成功:0/失败非0</returns>
        internal int ReadMultBlock(int blockIndex, int blockCount, out string[] blockData, int antennaID = 0, int timeOut = 3000)
        {
            // The output array is created before the try, with one slot per requested block. On
            // timeout or error the caller therefore gets blockCount null entries rather than null.
            // A negative blockCount throws here, outside the try, and reaches the caller.
            blockData = new string[blockCount];
            try
            {
                _serialPort.DiscardInBuffer();
                _serialPort.DiscardOutBuffer();
                // The block range is sent as given. blockCount is used again below as the expected
                // count in the reply.
                byte[] cmdData = SendDataHandler.ReadMultBlockNoUID(blockIndex, blockCount, antennaID);
                SendDataLogs(cmdData);

                _serialPort.Write(cmdData, 0, cmdData.Length);
                Thread.Sleep(20);
                List<byte> reportData = new List<byte>(4096);

                int toReadNum = 0;  //到达数据：）
                bool readFinished = false;
                double tickCount = Environment.TickCount;
                while (!readFinished)
                {
                    if (Environment.TickCount - tickCount > timeOut)
                    {
                        return -8;
                    }
                    if (_serialPort.BytesToRead > 0)
                    {
                        tickCount = Environment.TickCount;

                        int n = _serialPort.BytesToRead;
                        byte[] buf = new byte[n];
                        _serialPort.Read(buf, 0, n);
                        reportData.AddRange(buf);
                    }
                    if (toReadNum == 0 && reportData.Count >= 4)
                    {
                        toReadNum = reportData[3];
                    }
                    if (reportData.Count > 4 && reportData[0] == 0xDD && reportData[1] == 0x33 && reportData[2] == 0xEF)
                    {
                        if (reportData.Count == toReadNum)
                        {
                            RecDataLogs(reportData.ToArray());
                            readFinished = true;
                        }
                    }

                    Thread.Sleep(5);
                }

                // Success is recognised when byte 6 equals the requested block count. byte.Parse
                // throws for counts above 255, which gives -9. Any other byte 6 is treated as a
                // reader status code.
                if (reportData[6] == byte.Parse(blockCount.ToString()))
                {
                    // Block data starts at byte 8, and byte 7 plus one is the size of one block in
                    // bytes. For example, with 2 blocks and byte 7 equal to 3, eight bytes from
                    // byte 8 are taken, giving a 16-character hex string with spaces removed.
                    string data = Converter.ByteArrayToHexString(reportData.Skip(8).Take(reportData[6] * (reportData[7] + 1)).ToArray()).Replace(" ","");
                    for (int i = 0; i < blockCount; i++)
                    {
                        // Each block is cut as byte 7 plus one bytes, twice that many hex
                        // characters. For example, with byte 7 equal to 4, block 1 of 2 is
                        // characters 10 to 19. If the data string is shorter, Substring throws and
                        // the call returns -9.
                        blockData[i] = data.Substring(i * (reportData[7] + 1) * 2, (reportData[7] + 1) * 2);
                    }

                    // Success returns 0 directly, without passing through RecvStatus.
                    return 0;
                }
                // Reached when byte 6 is not the block count. blockData then keeps its null
                // entries.
                return ReceiveDataHandler.RecvStatus(reportData[6]);
            }
            catch (Exception ex)
            {
                if (ex.Message.Contains("端口被关闭"))
                {
                    return -1;
                }
                else
                {
                    return -9;
                }
            }
        }

        /// <summary>
        /// 从标签读取数据块
        /// </summary>
        /// <param name="uid">标签的UID号</param>
        /// <param name="blockIndex">起始数据块号</param>
        /// <param name="blockCount">读取数据块数量</param>
        /// <param name="blockData">读取到的数据块内容</param>
        /// <param name="antennaID">天线标识号</param>
        /// <returns>成功:0/失败非0</returns>
        internal int ReadMultBlock(string uid, int blockIndex, int blockCount, out string[] blockData, int antennaID = 0, int timeOut = 3000)
        {
            // blockCount sets both the array size and the success test below, so the reply's byte
            // 6 must match it for any block to be filled.
            blockData = new string[blockCount];
            try
            {
                _serialPort.DiscardInBuffer();
                _serialPort.DiscardOutBuffer();
                // The frame carries uid in addition to the block range, built by
                // ReadMultBlockWithUID.
                byte[] cmdData = SendDataHandler.ReadMultBlockWithUID(uid, blockIndex, blockCount, antennaID);
                SendDataLogs(cmdData);
                _serialPort.Write(cmdData, 0, cmdData.Length);

                Thread.Sleep(20);
                List<byte> reportData = new List<byte>(4096);

                int toReadNum = 0;  //到达数据：）
                bool readFinished = false;
                double tickCount = Environment.TickCount;
                while (!readFinished)
                {
                    if (Environment.TickCount - tickCount > timeOut)
                    {
                        return -8;
                    }
                    if (_serialPort.BytesToRead > 0)
                    {
                        tickCount = Environment.TickCount;
                        int n = _serialPort.BytesToRead;
                        byte[] buf = new byte[n];
                        _serialPort.Read(buf, 0, n);
                        reportData.AddRange(buf);
                    }
                    if (toReadNum == 0 && reportData.Count >= 4)
                    {
                        toReadNum = reportData[3];
                    }
                    if (reportData.Count > 4 && reportData[0] == 0xDD && reportData[1] == 0x33 && reportData[2] == 0xEF)
                    {
                        if (reportData.Count == toReadNum)
                        {
                            RecDataLogs(reportData.ToArray());
                            readFinished = true;
                        }
                    }

                    Thread.Sleep(5);
                }
                // Same success test as the overload without a UID: byte 6 must equal blockCount.
                if (reportData[6] == byte.Parse(blockCount.ToString()))
                {
                    // Spaces are removed so that each byte takes exactly two characters. Block i
                    // then starts at character i times twice the block size.
                    string data = Converter.ByteArrayToHexString(reportData.Skip(8).Take(reportData[6] * (reportData[7] + 1)).ToArray()).Replace(" ", "");
                    for (int i = 0; i < blockCount; i++)
                    {
                        // If byte 6 matches but the reply carries fewer data bytes than the count
                        // times the block size, Substring throws and the call returns -9. Blocks
                        // filled before that point are kept in the array.
                        blockData[i] = data.Substring(i * (reportData[7] + 1) * 2, (reportData[7] + 1) * 2);
                    }

                    // As in the overload without a UID, 0 is returned directly on success.
                    return 0;
                }
                return ReceiveDataHandler.RecvStatus(reportData[6]);
            }
            catch (Exception ex)
            {
                if (ex.Message.Contains("端口被关闭"))
                {
                    return -1;
                }
                else
                {
                    return -9;
                }
            }
        }

        /// <summary>
        /// 多次写数据块
        /// </summary>
        /// <param name="blockIndex">起始数据块号</param>
        /// <param name="blockCount">数据块数量</param>
        /// <param name="blockData">数据块内容</param>
        /// <param name="antennaID">天线标识号</param>
        /// <returns>成功:0/失败非0</returns>
        internal int WriteMultBlock(int blockIndex, int blockCount, string[] blockData, int antennaID = 0, int timeOut = 3000)
        {
            // blockData must hold exactly four strings per block, for example 8 entries for
            // blockCount 2. Otherwise -1 is returned before anything is sent. A null array throws
            // inside this try and also gives -1.
            try
            {
                if (blockData.Length != blockCount * 4)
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
                _serialPort.DiscardInBuffer();
                _serialPort.DiscardOutBuffer();
                // The four-per-block strings are handed to WriteMultBlockNoUID as they are; their
                // content is not checked here.
                byte[] cmdData = SendDataHandler.WriteMultBlockNoUID(blockIndex, blockCount, blockData, antennaID);
                SendDataLogs(cmdData);
                _serialPort.Write(cmdData, 0, cmdData.Length);

                Thread.Sleep(20);
                List<byte> reportData = new List<byte>(4096);

                int toReadNum = 0;  //到达数据：）
                bool readFinished = false;
                double tickCount = Environment.TickCount;
                while (!readFinished)
                {
                    if (Environment.TickCount - tickCount > timeOut)
                    {
                        return -8;
                    }
                    if (_serialPort.BytesToRead > 0)
                    {
                        tickCount = Environment.TickCount;

                        int n = _serialPort.BytesToRead;
                        byte[] buf = new byte[n];
                        _serialPort.Read(buf, 0, n);
                        reportData.AddRange(buf);
                    }
                    if (toReadNum == 0 && reportData.Count >= 4)
                    {
                        toReadNum = reportData[3];
                    }
                    if (reportData.Count > 4 && reportData[0] == 0xDD && reportData[1] == 0x33 && reportData[2] == 0xEF)
                    {
                        if (reportData.Count == toReadNum)
                        {
                            RecDataLogs(reportData.ToArray());
                            readFinished = true;
                        }
                    }

                    Thread.Sleep(5);
                }
                // Only the status byte of the single reply is reported. Nothing is read back to
                // compare with what was written.
                return ReceiveDataHandler.RecvStatus(reportData[6]);
            }
            catch (Exception ex)
            {
                if (ex.Message.Contains("端口被关闭"))
                {
                    return -1;
                }
                else
                {
                    return -9;
                }
            }
        }

        /// <summary>
        /// 多次写数据块
        /// </summary>
        /// <param name="uid">标签的UID号</param>
        /// <param name="blockIndex">起始数据块号</param>
        /// <param name="blockCount">数据块数量</param>
        /// <param name="blockData">数据块内容</param>
        /// <param name="antennaID">天线标识号</param>
        /// <returns>成功:0/失败非0</returns>
        internal int WriteMultBlock(string uid, int blockIndex, int blockCount, string[] blockData, int antennaID = 0, int timeOut = 3000)
        {
            // The length check matches the overload without a UID and runs before the port is
            // touched. A bad array therefore returns -1 without clearing the port buffers or
            // sending anything.
            try
            {
                if (blockData.Length != blockCount * 4)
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
                _serialPort.DiscardInBuffer();
                _serialPort.DiscardOutBuffer();
                // uid travels in the frame built by WriteMultBlockWithUID together with the block
                // range and the strings.
                byte[] cmdData = SendDataHandler.WriteMultBlockWithUID(uid, blockIndex, blockCount, blockData, antennaID);
                SendDataLogs(cmdData);
                _serialPort.Write(cmdData, 0, cmdData.Length);

                Thread.Sleep(20);
                List<byte> reportData = new List<byte>(4096);

                int toReadNum = 0;  //到达数据：）
                bool readFinished = false;
                double tickCount = Environment.TickCount;
                while (!readFinished)
                {
                    if (Environment.TickCount - tickCount > timeOut)
                    {
                        return -8;
                    }
                    if (_serialPort.BytesToRead > 0)
                    {
                        tickCount = Environment.TickCount;

                        int n = _serialPort.BytesToRead;
                        byte[] buf = new byte[n];
                        _serialPort.Read(buf, 0, n);
                        reportData.AddRange(buf);
                    }
                    if (toReadNum == 0 && reportData.Count >= 4)
                    {
                        toReadNum = reportData[3];
                    }
                    if (reportData.Count > 4 && reportData[0] == 0xDD && reportData[1] == 0x33 && reportData[2] == 0xEF)
                    {
                        if (reportData.Count == toReadNum)
                        {
                            RecDataLogs(reportData.ToArray());
                            readFinished = true;
                        }
                    }

                    Thread.Sleep(5);
                }
                // The result is RecvStatus of byte 6 of the one reply frame.
                return ReceiveDataHandler.RecvStatus(reportData[6]);
            }
            catch (Exception ex)
            {
                if (ex.Message.Contains("端口被关闭"))
                {
                    return -1;
                }
                else
                {
                    return -9;
                }
            }
        }

        /// <summary>
        /// 选择一个标签
        /// </summary>
        /// <param name="uid">标签的UID号（Mode：00 时，无效信息被忽略，ModeID:01 时，UID 是一个完整的 64bit 的 UID，ModeID:02 时，UID 前8bit 是 AFI，其余的 Bit 被忽略）</param>
        /// <param name="antennaID">天线标识号</param>
        /// <returns>成功:0/失败非0</returns>
        internal int SelectionByUid(string uid, int antennaID = 0, int timeOut = 3000)
        {
            // Sends a selection frame built from uid and antennaID and returns the reader's
            // status. The uid formats described in the summary are not checked here.
            try
            {
                _serialPort.DiscardInBuffer();
                _serialPort.DiscardOutBuffer();
                // Any exception from the builder, such as one caused by unsuitable uid text, is
                // caught below and gives -9.
                byte[] cmdData = SendDataHandler.SelectionByUID(uid, antennaID);
                SendDataLogs(cmdData);

                _serialPort.Write(cmdData, 0, cmdData.Length);
                Thread.Sleep(20);
                List<byte> reportData = new List<byte>(4096);

                int toReadNum = 0;  //到达数据：）
                bool readFinished = false;
                double tickCount = Environment.TickCount;
                while (!readFinished)
                {
                    if (Environment.TickCount - tickCount > timeOut)
                    {
                        return -8;
                    }
                    if (_serialPort.BytesToRead > 0)
                    {
                        tickCount = Environment.TickCount;

                        int n = _serialPort.BytesToRead;
                        byte[] buf = new byte[n];
                        _serialPort.Read(buf, 0, n);
                        reportData.AddRange(buf);
                    }
                    if (toReadNum == 0 && reportData.Count >= 4)
                    {
                        toReadNum = reportData[3];
                    }
                    if (reportData.Count > 4 && reportData[0] == 0xDD && reportData[1] == 0x33 && reportData[2] == 0xEF)
                    {
                        if (reportData.Count == toReadNum)
                        {
                            RecDataLogs(reportData.ToArray());
                            readFinished = true;
                        }
                    }

                    Thread.Sleep(5);
                }

                // Byte 6 is the whole result; no selected state is kept in this class.
                return ReceiveDataHandler.RecvStatus(reportData[6]);
            }
            catch (Exception ex)
            {
                if (ex.Message.Contains("端口被关闭"))
                {
                    return -1;
                }
                else
                {
                    return -9;
                }
            }
        }

        /// <summary>
        /// 复位使选定的标签进入到 Ready 状态
        /// </summary>
        /// <param name="antennaID">天线标识号</param>
        /// <returns>成功:0/失败非0</returns>
        internal int ResetToReady(int antennaID = 0, int timeOut = 3000)
        {
            // Without a UID, the frame from ResetToReadyNoUID carries only the antenna, and byte 6
            // of the reply is the whole result.
            try
            {
                _serialPort.DiscardInBuffer();
                _serialPort.DiscardOutBuffer();
                // The frame is logged before the write, so a listener sees it even if the write
                // fails.
                byte[] cmdData = SendDataHandler.ResetToReadyNoUID(antennaID);
                SendDataLogs(cmdData);
                _serialPort.Write(cmdData, 0, cmdData.Length);

                Thread.Sleep(20);
                List<byte> reportData = new List<byte>(4096);

                int toReadNum = 0;  //到达数据：）
                bool readFinished = false;
                double tickCount = Environment.TickCount;
                while (!readFinished)
                {
                    if (Environment.TickCount - tickCount > timeOut)
                    {
                        return -8;
                    }
                    if (_serialPort.BytesToRead > 0)
                    {
                        tickCount = Environment.TickCount;
                        int n = _serialPort.BytesToRead;
                        byte[] buf = new byte[n];
                        _serialPort.Read(buf, 0, n);
                        reportData.AddRange(buf);
                    }
                    if (toReadNum == 0 && reportData.Count >= 4)
                    {
                        toReadNum = reportData[3];
                    }
                    if (reportData.Count > 4 && reportData[0] == 0xDD && reportData[1] == 0x33 && reportData[2] == 0xEF)
                    {
                        if (reportData.Count == toReadNum)
                        {
                            RecDataLogs(reportData.ToArray());
                            readFinished = true;
                        }
                    }

                    Thread.Sleep(5);
                }

                // A reply of more bytes than byte 3 announces never completes the loop, so the
                // call returns -8.
                return ReceiveDataHandler.RecvStatus(reportData[6]);
            }
            catch (Exception ex)
            {
                if (ex.Message.Contains("端口被关闭"))
                {
                    return -1;
                }
                else
                {
                    return -9;
                }
            }
        }

        /// <summary>
        /// 复位使选定的标签进入到 Ready 状态
        /// </summary>
        /// <param name="uid">标签的UID号</param>
        /// <param name="antennaID">天线标识号</param>
        /// <returns>成功:0/失败非0</returns>
        internal int ResetToReady(string uid, int antennaID = 0, int timeOut = 3000)
        {
            // Same exchange as the overload without a UID, with uid added to the frame by
            // ResetToReadyWithUID.
            try
            {
                _serialPort.DiscardInBuffer();
                _serialPort.DiscardOutBuffer();
                // uid is not validated here before being handed to the builder.
                byte[] cmdData = SendDataHandler.ResetToReadyWithUID(uid, antennaID);
                SendDataLogs(cmdData);
                _serialPort.Write(cmdData, 0, cmdData.Length);

                Thread.Sleep(20);
                List<byte> reportData = new List<byte>(4096);

                int toReadNum = 0;  //到达数据：）
                bool readFinished = false;
                double tickCount = Environment.TickCount;
                while (!readFinished)
                {
                    if (Environment.TickCount - tickCount > timeOut)
                    {
                        return -8;
                    }
                    if (_serialPort.BytesToRead > 0)
                    {
                        tickCount = Environment.TickCount;
                        int n = _serialPort.BytesToRead;
                        byte[] buf = new byte[n];
                        _serialPort.Read(buf, 0, n);
                        reportData.AddRange(buf);
                    }
                    if (toReadNum == 0 && reportData.Count >= 4)
                    {
                        toReadNum = reportData[3];
                    }
                    if (reportData.Count > 4 && reportData[0] == 0xDD && reportData[1] == 0x33 && reportData[2] == 0xEF)
                    {
                        if (reportData.Count == toReadNum)
                        {
                            RecDataLogs(reportData.ToArray());
                            readFinished = true;
                        }
                    }

                    Thread.Sleep(5);
                }

                // The result comes from RecvStatus of byte 6, as in the other single-reply
                // commands.
                return ReceiveDataHandler.RecvStatus(reportData[6]);
            }
            catch (Exception ex)
            {
                if (ex.Message.Contains("端口被关闭"))
                {
                    return -1;
                }
                else
                {
                    return -9;
                }
            }
        }

        /// <summary>
        /// 写应用族标识
        /// </summary>
        /// <param name="afi">应用族标识（8位HEX码）</param>
        /// <param name="antennaID">天线标识号</param>
        /// <returns>成功:0/失败非0</returns>
        internal int WritebyAFI(string afi, int antennaID = 0, int timeOut = 3000)
        {
            // afi is passed as text to WriteAFINoUID with no length or hex check here. The
            // password methods differ: they check the password length first.
            try
            {
                _serialPort.DiscardInBuffer();
                _serialPort.DiscardOutBuffer();
                // An exception from the builder, for instance on text it cannot convert, is caught
                // below and gives -9.
                byte[] cmdData = SendDataHandler.WriteAFINoUID(afi, antennaID);
                SendDataLogs(cmdData);

                _serialPort.Write(cmdData, 0, cmdData.Length);

                Thread.Sleep(20);
                List<byte> reportData = new List<byte>(4096);

                int toReadNum = 0;  //到达数据：）
                bool readFinished = false;
                double tickCount = Environment.TickCount;
                while (!readFinished)
                {
                    if (Environment.TickCount - tickCount > timeOut)
                    {
                        return -8;
                    }
                    if (_serialPort.BytesToRead > 0)
                    {
                        tickCount = Environment.TickCount;
                        int n = _serialPort.BytesToRead;
                        byte[] buf = new byte[n];
                        _serialPort.Read(buf, 0, n);
                        reportData.AddRange(buf);
                    }
                    if (toReadNum == 0 && reportData.Count >= 4)
                    {
                        toReadNum = reportData[3];
                    }
                    if (reportData.Count > 4 && reportData[0] == 0xDD && reportData[1] == 0x33 && reportData[2] == 0xEF)
                    {
                        if (reportData.Count == toReadNum)
                        {
                            RecDataLogs(reportData.ToArray());
                            readFinished = true;
                        }
                    }

                    Thread.Sleep(5);
                }

                // Only the reply's status byte is reported; the written AFI is not read back.
                return ReceiveDataHandler.RecvStatus(reportData[6]);
            }
            catch (Exception ex)
            {
                if (ex.Message.Contains("端口被关闭"))
                {
                    return -1;
                }
                else
                {
                    return -9;
                }
            }
        }

        /// <summary>
        /// 写应用族标识
        /// </summary>
        /// <param name="uid">标签的UID号</param>
        /// <param name="afi">应用族标识（8位HEX码）</param>
        /// <param name="antennaID">天线标识号</param>
        /// <returns>成功:0/失败非0</returns>
        internal int WritebyAFI(string uid, string afi, int antennaID = 0, int timeOut = 3000)
        {
            // Same as the overload without a UID, with uid also placed in the frame by
            // WriteAFIWithUID.
            try
            {
                _serialPort.DiscardInBuffer();
                _serialPort.DiscardOutBuffer();
                // Neither uid nor afi is checked here before the frame is built.
                byte[] cmdData = SendDataHandler.WriteAFIWithUID(uid, afi, antennaID);
                SendDataLogs(cmdData);
                _serialPort.Write(cmdData, 0, cmdData.Length);

                Thread.Sleep(20);
                List<byte> reportData = new List<byte>(4096);

                int toReadNum = 0;  //到达数据：）
                bool readFinished = false;
                double tickCount = Environment.TickCount;
                while (!readFinished)
                {
                    if (Environment.TickCount - tickCount > timeOut)
                    {
                        return -8;
                    }
                    if (_serialPort.BytesToRead > 0)
                    {
                        tickCount = Environment.TickCount;
                        int n = _serialPort.BytesToRead;
                        byte[] buf = new byte[n];
                        _serialPort.Read(buf, 0, n);
                        reportData.AddRange(buf);
                    }
                    if (toReadNum == 0 && reportData.Count >= 4)
                    {
                        toReadNum = reportData[3];
                    }
                    if (reportData.Count > 4 && reportData[0] == 0xDD && reportData[1] == 0x33 && reportData[2] == 0xEF)
                    {
                        if (reportData.Count == toReadNum)
                        {
                            RecDataLogs(reportData.ToArray());
                            readFinished = true;
                        }
                    }

                    Thread.Sleep(5);
                }
                // The reply's byte 6 becomes the return code through RecvStatus.
                return ReceiveDataHandler.RecvStatus(reportData[6]);
            }
            catch (Exception ex)
            {
                if (ex.Message.Contains("端口被关闭"))
                {
                    return -1;
                }
                else
                {
                    return -9;
                }
            }
        }

        /// <summary>
        /// 写应用族标识
        /// </summary>
        /// <param name="uid">标签的UID号</param>
        /// <param name="password">访问密码 </param>
        /// <param name="afi">应用族标识（8位HEX码）</param>
        /// <param name="antennaID">天线标识号</param>
        /// <returns>成功:0/失败非0</returns>
        internal int WriteAFIByPassWord(string uid, string afi, string password, int antennaID = 0, int timeOut = 3000)
        {
            // Only the password is checked, and it must be exactly 8 characters. A null password
            // throws here and is counted as a failure. uid and afi are not checked.
            try
            {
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
                _serialPort.DiscardInBuffer();
                _serialPort.DiscardOutBuffer();
                // The arguments reach WriteAFIByPassword in the method's own order: uid, afi,
                // password and antenna.
                byte[] cmdData = SendDataHandler.WriteAFIByPassword(uid, afi, password, antennaID);
                SendDataLogs(cmdData);
                _serialPort.Write(cmdData, 0, cmdData.Length);

                Thread.Sleep(20);
                List<byte> reportData = new List<byte>(4096);

                int toReadNum = 0;  //到达数据：）
                bool readFinished = false;
                double tickCount = Environment.TickCount;
                while (!readFinished)
                {
                    if (Environment.TickCount - tickCount > timeOut)
                    {
                        return -8;
                    }
                    if (_serialPort.BytesToRead > 0)
                    {
                        tickCount = Environment.TickCount;
                        int n = _serialPort.BytesToRead;
                        byte[] buf = new byte[n];
                        _serialPort.Read(buf, 0, n);
                        reportData.AddRange(buf);
                    }
                    if (toReadNum == 0 && reportData.Count >= 4)
                    {
                        toReadNum = reportData[3];
                    }
                    if (reportData.Count > 4 && reportData[0] == 0xDD && reportData[1] == 0x33 && reportData[2] == 0xEF)
                    {
                        if (reportData.Count == toReadNum)
                        {
                            RecDataLogs(reportData.ToArray());
                            readFinished = true;
                        }
                    }

                    Thread.Sleep(5);
                }

                // A password that the reader rejects is reported only through the status from byte
                // 6; this method does not tell it apart.
                return ReceiveDataHandler.RecvStatus(reportData[6]);
            }
            catch (Exception ex)
            {
                if (ex.Message.Contains("端口被关闭"))
                {
                    return -1;
                }
                else
                {
                    return -9;
                }
            }
        }

        /// <summary>
        /// 锁应用族标识
        /// </summary>
        /// <param name="antennaID">天线标识号</param>
        /// <returns>成功:0/失败非0</returns>
        internal int LockByAFI(int antennaID = 0, int timeOut = 3000)
        {
            // No UID and no password: the frame from LockAFINoUID carries only the antenna.
            try
            {
                _serialPort.DiscardInBuffer();
                _serialPort.DiscardOutBuffer();
                // Built inside the try, so a builder exception becomes -9 instead of reaching the
                // caller.
                byte[] cmdData = SendDataHandler.LockAFINoUID(antennaID);
                SendDataLogs(cmdData);
                _serialPort.Write(cmdData, 0, cmdData.Length);

                Thread.Sleep(20);
                List<byte> reportData = new List<byte>(4096);

                int toReadNum = 0;  //到达数据：）
                bool readFinished = false;
                double tickCount = Environment.TickCount;
                while (!readFinished)
                {
                    if (Environment.TickCount - tickCount > timeOut)
                    {
                        return -8;
                    }
                    if (_serialPort.BytesToRead > 0)
                    {
                        tickCount = Environment.TickCount;

                        int n = _serialPort.BytesToRead;
                        byte[] buf = new byte[n];
                        _serialPort.Read(buf, 0, n);
                        reportData.AddRange(buf);
                    }
                    if (toReadNum == 0 && reportData.Count >= 4)
                    {
                        toReadNum = reportData[3];
                    }
                    if (reportData.Count > 4 && reportData[0] == 0xDD && reportData[1] == 0x33 && reportData[2] == 0xEF)
                    {
                        if (reportData.Count == toReadNum)
                        {
                            RecDataLogs(reportData.ToArray());
                            readFinished = true;
                        }
                    }

                    Thread.Sleep(5);
                }

                // The result is RecvStatus of byte 6 of the single reply.
                return ReceiveDataHandler.RecvStatus(reportData[6]);
            }
            catch (Exception ex)
            {
                if (ex.Message.Contains("端口被关闭"))
                {
                    return -1;
                }
                else
                {
                    return -9;
                }
            }
        }

        /// <summary>
        /// 锁应用族标识
        /// </summary>
        /// <param name="uid">标签的UID号</param>
        /// <param name="antennaID">天线标识号</param>
        /// <returns>成功:0/失败非0</returns>
        internal int LockByAFI(string uid, int antennaID = 0, int timeOut = 3000)
        {
            // Same as the overload without a UID, but LockAFIWithUID puts uid in the frame.
            try
            {
                _serialPort.DiscardInBuffer();
                _serialPort.DiscardOutBuffer();
                // uid is handed on unchecked.
                byte[] cmdData = SendDataHandler.LockAFIWithUID(uid, antennaID);
                SendDataLogs(cmdData);
                _serialPort.Write(cmdData, 0, cmdData.Length);

                Thread.Sleep(20);
                List<byte> reportData = new List<byte>(4096);

                int toReadNum = 0;  //到达数据：）
                bool readFinished = false;
                double tickCount = Environment.TickCount;
                while (!readFinished)
                {
                    if (Environment.TickCount - tickCount > timeOut)
                    {
                        return -8;
                    }
                    if (_serialPort.BytesToRead > 0)
                    {
                        tickCount = Environment.TickCount;
                        int n = _serialPort.BytesToRead;
                        byte[] buf = new byte[n];
                        _serialPort.Read(buf, 0, n);
                        reportData.AddRange(buf);
                    }
                    if (toReadNum == 0 && reportData.Count >= 4)
                    {
                        toReadNum = reportData[3];
                    }
                    if (reportData.Count > 4 && reportData[0] == 0xDD && reportData[1] == 0x33 && reportData[2] == 0xEF)
                    {
                        if (reportData.Count == toReadNum)
                        {
                            RecDataLogs(reportData.ToArray());
                            readFinished = true;
                        }
                    }

                    Thread.Sleep(5);
                }

                // As elsewhere, a reply too short to have byte 6 ends in the catch with -9.
                return ReceiveDataHandler.RecvStatus(reportData[6]);
            }
            catch (Exception ex)
            {
                if (ex.Message.Contains("端口被关闭"))
                {
                    return -1;
                }
                else
                {
                    return -9;
                }
            }
        }

        /// <summary>
        /// 密码保护方式被写保护的应用族标识
        /// </summary>
        /// <param name="uid">标签的UID号</param>
        /// <param name="password">访问密码 </param>
        /// <param name="antennaID">天线标识号</param>
        /// <returns>成功:0/失败非0</returns>
        internal int LockAFIByPassWord(string uid, string password, int antennaID = 0, int timeOut = 3000)
        {
            // The password must be exactly 8 characters; null or any other length returns -1
            // before the port is used.
            try
            {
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
                _serialPort.DiscardInBuffer();
                _serialPort.DiscardOutBuffer();
                // uid and password go to LockAFIByPassword in that order, followed by the antenna.
                byte[] cmdData = SendDataHandler.LockAFIByPassword(uid, password, antennaID);
                SendDataLogs(cmdData);
                _serialPort.Write(cmdData, 0, cmdData.Length);

                Thread.Sleep(20);
                List<byte> reportData = new List<byte>(4096);

                int toReadNum = 0;  //到达数据：）
                bool readFinished = false;
                double tickCount = Environment.TickCount;
                while (!readFinished)
                {
                    if (Environment.TickCount - tickCount > timeOut)
                    {
                        return -8;
                    }
                    if (_serialPort.BytesToRead > 0)
                    {
                        tickCount = Environment.TickCount;
                        int n = _serialPort.BytesToRead;
                        byte[] buf = new byte[n];
                        _serialPort.Read(buf, 0, n);
                        reportData.AddRange(buf);
                    }
                    if (toReadNum == 0 && reportData.Count >= 4)
                    {
                        toReadNum = reportData[3];
                    }
                    if (reportData.Count > 4 && reportData[0] == 0xDD && reportData[1] == 0x33 && reportData[2] == 0xEF)
                    {
                        if (reportData.Count == toReadNum)
                        {
                            RecDataLogs(reportData.ToArray());
                            readFinished = true;
                        }
                    }

                    Thread.Sleep(5);
                }

                // The outcome is only the status from byte 6; a wrong password is not reported
                // separately here.
                return ReceiveDataHandler.RecvStatus(reportData[6]);
            }
            catch (Exception ex)
            {
                if (ex.Message.Contains("端口被关闭"))
                {
                    return -1;
                }
                else
                {
                    return -9;
                }
            }
        }

        /// <summary>
        /// 写卡片标识
        /// </summary>
        /// <param name="dSFID">卡片标识（8位HEX码）</param>
        /// <param name="antennaID">天线标识号</param>
        /// <returns>成功:0/失败非0</returns>
        internal int WritebyDSFID(string dSFID, int antennaID = 0, int timeOut = 3000)
        {
            // dSFID is passed as text to WriteDSFIDNoUID with no length or hex check here.
            try
            {
                _serialPort.DiscardInBuffer();
                _serialPort.DiscardOutBuffer();
                // A builder exception becomes -9 through the catch below.
                byte[] cmdData = SendDataHandler.WriteDSFIDNoUID(dSFID, antennaID);
                SendDataLogs(cmdData);
                _serialPort.Write(cmdData, 0, cmdData.Length);

                Thread.Sleep(20);
                List<byte> reportData = new List<byte>(4096);

                int toReadNum = 0;  //到达数据：）
                bool readFinished = false;
                double tickCount = Environment.TickCount;
                while (!readFinished)
                {
                    if (Environment.TickCount - tickCount > timeOut)
                    {
                        return -8;
                    }
                    if (_serialPort.BytesToRead > 0)
                    {
                        tickCount = Environment.TickCount;
                        int n = _serialPort.BytesToRead;
                        byte[] buf = new byte[n];
                        _serialPort.Read(buf, 0, n);
                        reportData.AddRange(buf);
                    }
                    if (toReadNum == 0 && reportData.Count >= 4)
                    {
                        toReadNum = reportData[3];
                    }
                    if (reportData.Count > 4 && reportData[0] == 0xDD && reportData[1] == 0x33 && reportData[2] == 0xEF)
                    {
                        if (reportData.Count == toReadNum)
                        {
                            RecDataLogs(reportData.ToArray());
                            readFinished = true;
                        }
                    }

                    Thread.Sleep(5);
                }

                // The written value is not read back; only byte 6 of the reply is used.
                return ReceiveDataHandler.RecvStatus(reportData[6]);
            }
            catch (Exception ex)
            {
                if (ex.Message.Contains("端口被关闭"))
                {
                    return -1;
                }
                else
                {
                    return -9;
                }
            }
        }

        /// <summary>
        /// 写卡片标识
        /// </summary>
        /// <param name="uid">标签的UID号</param>
        /// <param name="dSFID">卡片标识（8位HEX码）</param>
        /// <param name="antennaID">天线标识号</param>
        /// <returns>成功:0/失败非0</returns>
        internal int WritebyDSFID(string uid, string dSFID, int antennaID = 0, int timeOut = 3000)
        {
            // Same as the overload without a UID, with uid added to the frame by
            // WriteDSFIDWithUID.
            try
            {
                _serialPort.DiscardInBuffer();
                _serialPort.DiscardOutBuffer();
                // Neither uid nor dSFID is checked before the frame is built.
                byte[] cmdData = SendDataHandler.WriteDSFIDWithUID(uid, dSFID, antennaID);
                SendDataLogs(cmdData);
                _serialPort.Write(cmdData, 0, cmdData.Length);

                Thread.Sleep(20);
                List<byte> reportData = new List<byte>(4096);

                int toReadNum = 0;  //到达数据：）
                bool readFinished = false;
                double tickCount = Environment.TickCount;
                while (!readFinished)
                {
                    if (Environment.TickCount - tickCount > timeOut)
                    {
                        return -8;
                    }
                    if (_serialPort.BytesToRead > 0)
                    {
                        tickCount = Environment.TickCount;
                        int n = _serialPort.BytesToRead;
                        byte[] buf = new byte[n];
                        _serialPort.Read(buf, 0, n);
                        reportData.AddRange(buf);
                    }
                    if (toReadNum == 0 && reportData.Count >= 4)
                    {
                        toReadNum = reportData[3];
                    }
                    if (reportData.Count > 4 && reportData[0] == 0xDD && reportData[1] == 0x33 && reportData[2] == 0xEF)
                    {
                        if (reportData.Count == toReadNum)
                        {
                            RecDataLogs(reportData.ToArray());
                            readFinished = true;
                        }
                    }

                    Thread.Sleep(5);
                }
                // The reply's byte 6 becomes the return code through RecvStatus.
                return ReceiveDataHandler.RecvStatus(reportData[6]);
            }
            catch (Exception ex)
            {
                if (ex.Message.Contains("端口被关闭"))
                {
                    return -1;
                }
                else
                {
                    return -9;
                }
            }
        }

        /// <summary>
        /// 锁卡片标识
        /// </summary>
        /// <param name="antennaID">天线标识号</param>
        /// <returns>成功:0/失败非0</returns>
        internal int LockByDSFID(int antennaID = 0, int timeOut = 3000)
        {
            // Without a UID, the frame from LockDSFIDNoUID carries only the antenna.
            try
            {
                _serialPort.DiscardInBuffer();
                _serialPort.DiscardOutBuffer();
                // Logged before writing, so a listener sees the request even if the write then
                // fails.
                byte[] cmdData = SendDataHandler.LockDSFIDNoUID(antennaID);
                SendDataLogs(cmdData);
                _serialPort.Write(cmdData, 0, cmdData.Length);

                Thread.Sleep(20);
                List<byte> reportData = new List<byte>(4096);

                int toReadNum = 0;  //到达数据：）
                bool readFinished = false;
                double tickCount = Environment.TickCount;
                while (!readFinished)
                {
                    if (Environment.TickCount - tickCount > timeOut)
                    {
                        return -8;
                    }
                    if (_serialPort.BytesToRead > 0)
                    {
                        tickCount = Environment.TickCount;

                        int n = _serialPort.BytesToRead;
                        byte[] buf = new byte[n];
                        _serialPort.Read(buf, 0, n);
                        reportData.AddRange(buf);
                    }
                    if (toReadNum == 0 && reportData.Count >= 4)
                    {
                        toReadNum = reportData[3];
                    }
                    if (reportData.Count > 4 && reportData[0] == 0xDD && reportData[1] == 0x33 && reportData[2] == 0xEF)
                    {
                        if (reportData.Count == toReadNum)
                        {
                            RecDataLogs(reportData.ToArray());
                            readFinished = true;
                        }
                    }

                    Thread.Sleep(5);
                }

                // Only the status byte is reported.
                return ReceiveDataHandler.RecvStatus(reportData[6]);
            }
            catch (Exception ex)
            {
                if (ex.Message.Contains("端口被关闭"))
                {
                    return -1;
                }
                else
                {
                    return -9;
                }
            }
        }

        /// <summary>
        /// 锁卡片标识
        /// </summary>
        /// <param name="uid">标签的UID号</param>
        /// <param name="antennaID">天线标识号</param>
        /// <returns>成功:0/失败非0</returns>
        internal int LockByDSFID(string uid, int antennaID = 0, int timeOut = 3000)
        {
            // Same exchange as the overload without a UID, with uid placed in the frame by
            // LockDSFIDWithUID.
            try
            {
                _serialPort.DiscardInBuffer();
                _serialPort.DiscardOutBuffer();
                // uid is handed on unchecked.
                byte[] cmdData = SendDataHandler.LockDSFIDWithUID(uid, antennaID);
                SendDataLogs(cmdData);
                _serialPort.Write(cmdData, 0, cmdData.Length);

                Thread.Sleep(20);
                List<byte> reportData = new List<byte>(4096);

                int toReadNum = 0;  //到达数据：）
                bool readFinished = false;
                double tickCount = Environment.TickCount;
                while (!readFinished)
                {
                    if (Environment.TickCount - tickCount > timeOut)
                    {
                        return -8;
                    }
                    if (_serialPort.BytesToRead > 0)
                    {
                        tickCount = Environment.TickCount;

                        int n = _serialPort.BytesToRead;
                        byte[] buf = new byte[n];
                        _serialPort.Read(buf, 0, n);
                        reportData.AddRange(buf);
                    }
                    if (toReadNum == 0 && reportData.Count >= 4)
                    {
                        toReadNum = reportData[3];
                    }
                    if (reportData.Count > 4 && reportData[0] == 0xDD && reportData[1] == 0x33 && reportData[2] == 0xEF)
                    {
                        if (reportData.Count == toReadNum)
                        {
                            RecDataLogs(reportData.ToArray());
                            readFinished = true;
                        }
                    }

                    Thread.Sleep(5);
                }

                // A reply longer than byte 3 announces never completes the loop and yields -8.
                return ReceiveDataHandler.RecvStatus(reportData[6]);
            }
            catch (Exception ex)
            {
                if (ex.Message.Contains("端口被关闭"))
                {
                    return -1;
                }
                else
                {
                    return -9;
                }
            }
        }

        /// <summary>
        /// 读取标签的系统信息
        /// </summary>
        /// <param name="tagSystemInfo">标签系统信息</param>
        /// <param name="antennaID">天线标识号</param>
        /// <returns>成功:0/失败非0</returns>
        internal int GetBySystemInfo(out TagSystemInfo tagSystemInfo, int antennaID = 0,
            int timeOut = 3000)
        {
            // tagSystemInfo stays null for a timeout, an error or a 12-byte reply that holds only
            // a status.
            tagSystemInfo = null;
            try
            {
                _serialPort.DiscardInBuffer();
                _serialPort.DiscardOutBuffer();
                // Without a UID, the request from GetBySystemInfoNoUID carries only the antenna.
                byte[] cmdData = SendDataHandler.GetBySystemInfoNoUID(antennaID);
                SendDataLogs(cmdData);
                _serialPort.Write(cmdData, 0, cmdData.Length);

                Thread.Sleep(20);
                List<byte> reportData = new List<byte>(4096);

                int toReadNum = 0;  //到达数据：）
                bool readFinished = false;
                double tickCount = Environment.TickCount;
                while (!readFinished)
                {
                    if (Environment.TickCount - tickCount > timeOut)
                    {
                        return -8;
                    }
                    if (_serialPort.BytesToRead > 0)
                    {
                        tickCount = Environment.TickCount;
                        int n = _serialPort.BytesToRead;
                        byte[] buf = new byte[n];
                        _serialPort.Read(buf, 0, n);
                        reportData.AddRange(buf);
                    }
                    if (toReadNum == 0 && reportData.Count >= 4)
                    {
                        toReadNum = reportData[3];
                    }

                    // The reply is accepted at whatever length byte 3 gives. Its size decides
                    // below whether it holds tag data or only a status.
                    if (reportData.Count > 4 && reportData[0] == 0xDD && reportData[1] == 0x33 && reportData[2] == 0xEF)
                    {
                        if (reportData.Count == toReadNum)
                        {
                            RecDataLogs(reportData.ToArray());
                            readFinished = true;
                        }
                    }

                    Thread.Sleep(5);
                }

                //返回数据为12位
                if (reportData[3] == 0x0c)
                {
                    // A 12-byte reply carries no tag data, so its byte 6 is reported as a status.
                    return ReceiveDataHandler.RecvStatus(reportData[6]);
                }

                // With spaces removed, each byte takes two characters, so byte k starts at
                // character 2k. DSFID is byte 6 (characters 12 to 13) and TagUID is bytes 7 to 14
                // (characters 14 to 29). After those come AFI from byte 15, MEM_N from 16,
                // MEM_Size from 17 and IC_Ref from 18.
                string recdata = Converter.ByteArrayToHexString(reportData.ToArray()).Trim().Replace(" ", "");
                // Any reply other than 12 bytes is parsed. One shorter than 19 bytes makes a
                // Substring throw, which gives -9 and leaves tagSystemInfo null.
                tagSystemInfo = new TagSystemInfo()
                {
                    TagUID = recdata.Substring(14, 16),
                    DSFID = recdata.Substring(12, 2),
                    AFI = recdata.Substring(30, 2),
                    MEM_N = recdata.Substring(32, 2),
                    MEM_Size = recdata.Substring(34, 2),
                    IC_Ref = recdata.Substring(36, 2)
                };
                // A parsed reply returns 0 without passing byte 6 through RecvStatus.
                return 0;
            }
            catch (Exception ex)
            {
                if (ex.Message.Contains("端口被关闭"))
                {
                    return -1;
                }
                else
                {
                    return -9;
                }
            }
        }

        /// <summary>
        /// 读取指定标签的系统信息
        /// </summary>
        /// <param name="uid">标签的UID号</param>
        /// <param name="tagSystemInfo">标签系统信息</param>
        /// <param name="antennaID">天线标识号</param>
        /// <returns>成功:0/失败非0</returns>
        internal int GetBySystemInfo(string uid, out TagSystemInfo tagSystemInfo, int antennaID = 0,
             int timeOut = 3000)
        {
            // tagSystemInfo stays null unless a reply longer than 12 bytes is parsed.
            tagSystemInfo = null;
            try
            {
                _serialPort.DiscardInBuffer();
                _serialPort.DiscardOutBuffer();
                // uid is added to the request by GetBySystemInfoWithUID; the reply is handled the
                // same way as in the overload without a UID.
                byte[] cmdData = SendDataHandler.GetBySystemInfoWithUID(uid, antennaID);
                SendDataLogs(cmdData);
                _serialPort.Write(cmdData, 0, cmdData.Length);

                Thread.Sleep(20);
                List<byte> reportData = new List<byte>(4096);

                int toReadNum = 0;  //到达数据：）
                bool readFinished = false;
                double tickCount = Environment.TickCount;
                while (!readFinished)
                {
                    if (Environment.TickCount - tickCount > timeOut)
                    {
                        return -8;
                    }
                    if (_serialPort.BytesToRead > 0)
                    {
                        tickCount = Environment.TickCount;

                        int n = _serialPort.BytesToRead;
                        byte[] buf = new byte[n];
                        _serialPort.Read(buf, 0, n);
                        reportData.AddRange(buf);
                    }
                    if (toReadNum == 0 && reportData.Count >= 4)
                    {
                        toReadNum = reportData[3];
                    }
                    if (reportData.Count > 4 && reportData[0] == 0xDD && reportData[1] == 0x33 && reportData[2] == 0xEF)
                    {
                        if (reportData.Count == toReadNum)
                        {
                            RecDataLogs(reportData.ToArray());
                            readFinished = true;
                        }
                    }

                    Thread.Sleep(5);
                }

                //返回数据为12位
                if (reportData[3] == 0x0c)
                {
                    // A 12-byte reply is only a status, so no tag fields are set.
                    return ReceiveDataHandler.RecvStatus(reportData[6]);
                }

                // Same offsets as the overload without a UID: two hex characters per byte, tag UID
                // from byte 7 and the single-byte fields after it.
                string recdata = Converter.ByteArrayToHexString(reportData.ToArray()).Trim().Replace(" ", "");
                tagSystemInfo = new TagSystemInfo()
                {
                    TagUID = recdata.Substring(14, 16),
                    DSFID = recdata.Substring(12, 2),
                    AFI = recdata.Substring(30, 2),
                    MEM_N = recdata.Substring(32, 2),
                    MEM_Size = recdata.Substring(34, 2),
                    IC_Ref = recdata.Substring(36, 2)
                };
                // As in the overload without a UID, 0 is returned on a parsed reply.
                return 0;
            }
            catch (Exception ex)
            {
                if (ex.Message.Contains("端口被关闭"))
                {
                    return -1;
                }
                else
                {
                    return -9;
                }
            }
        }

        /// <summary>
        /// 读取标签数据块的保护状态
        /// </summary>
        /// <param name="blockIndex">块索引值(开始块)</param>
        /// <param name="blockCount">快数</param>
        /// <param name="blockStatus">保护状态( 00:未保护 01:保护)</param>
        /// <param name="antennaID">天线标识号</param>
        /// <returns>成功:0/失败非0</returns>
        internal int GetMultBlockSecurityStatus(int blockIndex, int blockCount, out string[] blockStatus, int antennaID = 0, int timeOut = 3000)
        {
            // Preallocated with blockCount null entries, which the caller gets back on timeout or
            // error. On success it is replaced by the array SecurityStatus builds.
            blockStatus = new string[blockCount];
            try
            {
                _serialPort.DiscardInBuffer();
                _serialPort.DiscardOutBuffer();
                // The block range is sent unchecked; blockCount is used again below to cut the
                // reply.
                byte[] cmdData = SendDataHandler.GetMultBlockSecurityStatusNoUID(blockIndex, blockCount, antennaID);
                SendDataLogs(cmdData);
                _serialPort.Write(cmdData, 0, cmdData.Length);

                Thread.Sleep(20);
                List<byte> reportData = new List<byte>(4096);

                int toReadNum = 0;  //到达数据：）
                bool readFinished = false;
                double tickCount = Environment.TickCount;
                while (!readFinished)
                {
                    if (Environment.TickCount - tickCount > timeOut)
                    {
                        return -8;
                    }
                    if (_serialPort.BytesToRead > 0)
                    {
                        tickCount = Environment.TickCount;

                        int n = _serialPort.BytesToRead;
                        byte[] buf = new byte[n];
                        _serialPort.Read(buf, 0, n);
                        reportData.AddRange(buf);
                    }
                    if (toReadNum == 0 && reportData.Count >= 4)
                    {
                        toReadNum = reportData[3];
                    }
                    if (reportData.Count > 4 && reportData[0] == 0xDD && reportData[1] == 0x33 && reportData[2] == 0xEF)
                    {
                        if (reportData.Count == toReadNum)
                        {
                            RecDataLogs(reportData.ToArray());
                            readFinished = true;
                        }
                    }

                    Thread.Sleep(5);
                }
                //返回数据为12位
                if (reportData[3] == 0x0c)
                {
                    // A 12-byte reply holds no block states and is reported as a status code
                    // instead.
                    return ReceiveDataHandler.RecvStatus(reportData[6]);
                }

                // The hex string is passed as the converter produces it, with spaces; SecurityStatus
                // drops them before counting its offsets.
                blockStatus = SecurityStatus(Converter.ByteArrayToHexString(reportData.ToArray()), blockCount);
                // Returns 0 even when SecurityStatus has given back an empty array because the
                // reply was too short.
                return 0;
            }
            catch (Exception ex)
            {
                if (ex.Message.Contains("端口被关闭"))
                {
                    return -1;
                }
                else
                {
                    return -9;
                }
            }
        }

        /// <summary>
        /// 读取标签数据块的保护状态
        /// </summary>
        /// <param name="uid">标签的UID号</param>
        /// <param name="blockIndex">块索引值(开始块)</param>
        /// <param name="blockCount">快数</param>
        /// <param name="blockStatus">保护状态( 00:未保护 01:保护)</param>
        /// <param name="antennaID">天线标识号</param>
        /// <returns>成功:0/失败非0</returns>
        internal int GetMultBlockSecurityStatus(string uid, int blockIndex, int blockCount, out string[] blockStatus, int antennaID = 0 , int timeOut = 3000)
        {
            // As in the overload without a UID, the caller sees blockCount null entries unless a
            // reply is parsed.
            blockStatus = new string[blockCount];
            try
            {
                _serialPort.DiscardInBuffer();
                _serialPort.DiscardOutBuffer();
                // uid is added to the request by GetMultBlockSecurityStatusWithUID.
                byte[] cmdData = SendDataHandler.GetMultBlockSecurityStatusWithUID(uid, blockIndex, blockCount, antennaID);
                SendDataLogs(cmdData);
                _serialPort.Write(cmdData, 0, cmdData.Length);

                Thread.Sleep(20);
                List<byte> reportData = new List<byte>(4096);

                int toReadNum = 0;  //到达数据：）
                bool readFinished = false;
                double tickCount = Environment.TickCount;
                while (!readFinished)
                {
                    if (Environment.TickCount - tickCount > timeOut)
                    {
                        return -8;
                    }
                    if (_serialPort.BytesToRead > 0)
                    {
                        tickCount = Environment.TickCount;

                        int n = _serialPort.BytesToRead;
                        byte[] buf = new byte[n];
                        _serialPort.Read(buf, 0, n);
                        reportData.AddRange(buf);
                    }
                    if (toReadNum == 0 && reportData.Count >= 4)
                    {
                        toReadNum = reportData[3];
                    }
                    if (reportData.Count > 4 && reportData[0] == 0xDD && reportData[1] == 0x33 && reportData[2] == 0xEF)
                    {
                        if (reportData.Count == toReadNum)
                        {
                            RecDataLogs(reportData.ToArray());
                            readFinished = true;
                        }
                    }

                    Thread.Sleep(5);
                }
                //返回数据为12位
                if (reportData[3] == 0x0c)
                {
                    // Only a 12-byte reply is treated as a status; every other length is parsed
                    // for block states.
                    return ReceiveDataHandler.RecvStatus(reportData[6]);
                }

                // SecurityStatus strips spaces itself, so the converter's spaced hex text can be
                // passed directly.
                blockStatus = SecurityStatus(Converter.ByteArrayToHexString(reportData.ToArray()), blockCount);
                // 0 here means a reply was parsed, not that it held blockCount entries; an empty
                // array can come back with 0.
                return 0;
            }
            catch (Exception ex)
            {
                if (ex.Message.Contains("端口被关闭"))
                {
                    return -1;
                }
                else
                {
                    return -9;
                }
            }
        }

        /// <summary>
        /// 用于解析GetMultBlockSecurityStatus方法返回的获取标签数据块保护状态
        /// </summary>
        /// <param name="recdata">返回的获取标签数据块保护状态</param>
        /// <param name="blockCount">数量 每一个块的长度为1字节</param>
        /// <returns></returns>
        private string[] SecurityStatus(string recdata, int blockCount)
        {
            // Skips the first 7 bytes (14 hex characters) and reads one byte per block from byte 7
            // on. For example, blockCount 3 takes characters 14 to 19 and returns three
            // two-character entries such as 00, 01 and 00.
            string oristatus = "";
            try
            {
                // A reply too short for blockCount entries makes Substring throw. The method then
                // returns an empty array instead of a partial one.
                oristatus = recdata.Replace(" ", "").Substring(14, 2 * blockCount);
            }
            catch (Exception)
            {
                return new string[0];
            }
            // Sized by blockCount rather than by the reply, so every entry is filled from the
            // slice taken above.
            string[] arrstatus = new string[blockCount];
            for (int i = 0; i < blockCount; i++)
            {
                arrstatus[i] = oristatus.Substring(i * 2, 2);
            }
            return arrstatus;
        }

        /// <summary>
        /// 设置 EAS
        /// </summary>
        /// <param name="antennaID">天线标识号</param>
        /// <returns>成功:0/失败非0</returns>
        internal int SetEAS(int antennaID = 0 , int timeOut = 3000)
        {
            // Without a UID, the frame from SetEASNoUID carries only the antenna, and the reply's
            // byte 6 is the result.
            try
            {
                _serialPort.DiscardInBuffer();
                _serialPort.DiscardOutBuffer();
                // Built inside the try, so a builder exception is returned as -9.
                byte[] cmdData = SendDataHandler.SetEASNoUID(antennaID);
                SendDataLogs(cmdData);
                _serialPort.Write(cmdData, 0, cmdData.Length);

                Thread.Sleep(20);
                List<byte> reportData = new List<byte>(4096);

                int toReadNum = 0;  //到达数据：）
                bool readFinished = false;
                double tickCount = Environment.TickCount;
                while (!readFinished)
                {
                    if (Environment.TickCount - tickCount > timeOut)
                    {
                        return -8;
                    }
                    if (_serialPort.BytesToRead > 0)
                    {
                        
                        tickCount = Environment.TickCount;

                        int n = _serialPort.BytesToRead;
                        byte[] buf = new byte[n];
                        _serialPort.Read(buf, 0, n);
                        reportData.AddRange(buf);
                    }
                    if (toReadNum == 0 && reportData.Count >= 4)
                    {
                        toReadNum = reportData[3];
                    }
                    if (reportData.Count > 4 && reportData[0] == 0xDD && reportData[1] == 0x33 && reportData[2] == 0xEF)
                    {
                        if (reportData.Count == toReadNum)
                        {
                            RecDataLogs(reportData.ToArray());
                            readFinished = true;
                        }
                    }

                    Thread.Sleep(5);
                }

                // Only the status byte of the reply is used.
                return ReceiveDataHandler.RecvStatus(reportData[6]);
            }
            catch (Exception ex)
            {
                if (ex.Message.Contains("端口被关闭"))
                {
                    return -1;
                }
                else
                {
                    return -9;
                }
            }
        }

        /// <summary>
        /// 设置 EAS
        /// </summary>
        /// <param name="uid">标签的UID号</param>
        /// <param name="antennaID">天线标识号</param>
        /// <returns>成功:0/失败非0</returns>
        internal int SetEAS(string uid, int antennaID = 0, int timeOut = 3000)
        {
            // Same exchange as the overload without a UID, with uid in the frame built by
            // SetEASWithUID.
            try
            {
                _serialPort.DiscardInBuffer();
                _serialPort.DiscardOutBuffer();
                // uid is not validated here.
                byte[] cmdData = SendDataHandler.SetEASWithUID(uid, antennaID);
                SendDataLogs(cmdData);
                _serialPort.Write(cmdData, 0, cmdData.Length);

                Thread.Sleep(20);
                List<byte> reportData = new List<byte>(4096);

                int toReadNum = 0;  //到达数据：）
                bool readFinished = false;
                double tickCount = Environment.TickCount;
                while (!readFinished)
                {
                    if (Environment.TickCount - tickCount > timeOut)
                    {
                        return -8;
                    }
                    if (_serialPort.BytesToRead > 0)
                    {
                        tickCount = Environment.TickCount;

                        int n = _serialPort.BytesToRead;
                        byte[] buf = new byte[n];
                        _serialPort.Read(buf, 0, n);
                        reportData.AddRange(buf);
                    }
                    if (toReadNum == 0 && reportData.Count >= 4)
                    {
                        toReadNum = reportData[3];
                    }
                    if (reportData.Count > 4 && reportData[0] == 0xDD && reportData[1] == 0x33 && reportData[2] == 0xEF)
                    {
                        if (reportData.Count == toReadNum)
                        {
                            RecDataLogs(reportData.ToArray());
                            readFinished = true;
                        }
                    }

                    Thread.Sleep(5);
                }

                // The reply's byte 6 becomes the return code through RecvStatus.
                return ReceiveDataHandler.RecvStatus(reportData[6]);
            }
            catch (Exception ex)
            {
                if (ex.Message.Contains("端口被关闭"))
                {
                    return -1;
                }
                else
                {
                    return -9;
                }
            }
        }

        /// <summary>
        /// 设置 EAS根据密码
        /// </summary>
        /// <param name="uid">标签的UID号</param>
        /// <param name="password">访问密码</param>
        /// <param name="antennaID">天线标识号</param>
        /// <returns>成功:0/失败非0</returns>
        internal int SetEASByPassWord(string uid, string password, int antennaID = 0 ,int timeOut = 3000)
        {
            // The password must be exactly 8 characters; null or any other length returns -1
            // before the port is touched.
            try
            {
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
                _serialPort.DiscardInBuffer();
                _serialPort.DiscardOutBuffer();
                // uid and password go to SetEASWithUIDByPassword in that order, then the antenna.
                byte[] cmdData = SendDataHandler.SetEASWithUIDByPassword(uid, password, antennaID);
                SendDataLogs(cmdData);
                _serialPort.Write(cmdData, 0, cmdData.Length);

                Thread.Sleep(20);
                List<byte> reportData = new List<byte>(4096);

                int toReadNum = 0;  //到达数据：）
                bool readFinished = false;
                double tickCount = Environment.TickCount;
                while (!readFinished)
                {
                    if (Environment.TickCount - tickCount > timeOut)
                    {
                        return -8;
                    }
                    if (_serialPort.BytesToRead > 0)
                    {
                        tickCount = Environment.TickCount;

                        int n = _serialPort.BytesToRead;
                        byte[] buf = new byte[n];
                        _serialPort.Read(buf, 0, n);
                        reportData.AddRange(buf);
                    }
                    if (toReadNum == 0 && reportData.Count >= 4)
                    {
                        toReadNum = reportData[3];
                    }
                    if (reportData.Count > 4 && reportData[0] == 0xDD && reportData[1] == 0x33 && reportData[2] == 0xEF)
                    {
                        if (reportData.Count == toReadNum)
                        {
                            RecDataLogs(reportData.ToArray());
                            readFinished = true;
                        }
                    }

                    Thread.Sleep(5);
                }

                // A password the reader refuses shows up only as the status from byte 6.
                return ReceiveDataHandler.RecvStatus(reportData[6]);
            }
            catch (Exception ex)
            {
                if (ex.Message.Contains("端口被关闭"))
                {
                    return -1;
                }
                else
                {
                    return -9;
                }
            }
        }

        /// <summary>
        /// 卸载 EAS
        /// </summary>
        /// <param name="antennaID">天线标识号</param>
        /// <returns>成功:0/失败非0</returns>
        internal int ReSetEAS(int antennaID = 0, int timeOut = 3000)
        {
            // Without a UID, the frame from ResetEASNoUID carries only the antenna.
            try
            {
                _serialPort.DiscardInBuffer();
                _serialPort.DiscardOutBuffer();
                // Logged before writing, so a listener sees the request even if the write fails.
                byte[] cmdData = SendDataHandler.ResetEASNoUID(antennaID);
                SendDataLogs(cmdData);
                _serialPort.Write(cmdData, 0, cmdData.Length);

                Thread.Sleep(20);
                List<byte> reportData = new List<byte>(4096);

                int toReadNum = 0;  //到达数据：）
                bool readFinished = false;
                double tickCount = Environment.TickCount;
                while (!readFinished)
                {
                    if (Environment.TickCount - tickCount > timeOut)
                    {
                        return -8;
                    }
                    if (_serialPort.BytesToRead > 0)
                    {
                        tickCount = Environment.TickCount;
                        int n = _serialPort.BytesToRead;
                        byte[] buf = new byte[n];
                        _serialPort.Read(buf, 0, n);
                        reportData.AddRange(buf);
                    }
                    if (toReadNum == 0 && reportData.Count >= 4)
                    {
                        toReadNum = reportData[3];
                    }
                    if (reportData.Count > 4 && reportData[0] == 0xDD && reportData[1] == 0x33 && reportData[2] == 0xEF)
                    {
                        if (reportData.Count == toReadNum)
                        {
                            RecDataLogs(reportData.ToArray());
                            readFinished = true;
                        }
                    }

                    Thread.Sleep(5);
                }

                // Only byte 6 of the single reply decides the result.
                return ReceiveDataHandler.RecvStatus(reportData[6]);
            }
            catch (Exception ex)
            {
                if (ex.Message.Contains("端口被关闭"))
                {
                    return -1;
                }
                else
                {
                    return -9;
                }
            }
        }

        /// <summary>
        /// 卸载 EAS
        /// </summary>
        /// <param name="uid">标签的UID号</param>
        /// <param name="antennaID">天线标识号</param>
        /// <returns>成功:0/失败非0</returns>
        internal int ReSetEAS(string uid, int antennaID = 0, int timeOut = 3000)
        {
            // Same as the overload without a UID, with uid added by ResetEASWithUID.
            try
            {
                _serialPort.DiscardInBuffer();
                _serialPort.DiscardOutBuffer();
                // uid is handed on unchecked.
                byte[] cmdData = SendDataHandler.ResetEASWithUID(uid, antennaID);
                SendDataLogs(cmdData);
                _serialPort.Write(cmdData, 0, cmdData.Length);

                Thread.Sleep(20);
                List<byte> reportData = new List<byte>(4096);

                int toReadNum = 0;  //到达数据：）
                bool readFinished = false;
                double tickCount = Environment.TickCount;
                while (!readFinished)
                {
                    if (Environment.TickCount - tickCount > timeOut)
                    {
                        return -8;
                    }
                    if (_serialPort.BytesToRead > 0)
                    {
                        tickCount = Environment.TickCount;
                        int n = _serialPort.BytesToRead;
                        byte[] buf = new byte[n];
                        _serialPort.Read(buf, 0, n);
                        reportData.AddRange(buf);
                    }
                    if (toReadNum == 0 && reportData.Count >= 4)
                    {
                        toReadNum = reportData[3];
                    }
                    if (reportData.Count > 4 && reportData[0] == 0xDD && reportData[1] == 0x33 && reportData[2] == 0xEF)
                    {
                        if (reportData.Count == toReadNum)
                        {
                            RecDataLogs(reportData.ToArray());
                            readFinished = true;
                        }
                    }

                    Thread.Sleep(5);
                }

                // A reply too short to have byte 6 gives -9 through the catch.
                return ReceiveDataHandler.RecvStatus(reportData[6]);
            }
            catch (Exception ex)
            {
                if (ex.Message.Contains("端口被关闭"))
                {
                    return -1;
                }
                else
                {
                    return -9;
                }
            }
        }

        /// <summary>
        /// 根据密码 卸载 EAS
        /// </summary>
        /// <param name="uid">标签的UID号</param>
        /// <param name="password">访问密码</param>
        /// <param name="antennaID">天线标识号</param>
        /// <returns>成功:0/失败非0</returns>
        internal int ReSetEASByPassWord(string uid, string password, int antennaID = 0, int timeOut = 3000)
        {
            // The 8-character password rule is checked first; a failure returns -1 with nothing
            // sent.
            try
            {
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
                _serialPort.DiscardInBuffer();
                _serialPort.DiscardOutBuffer();
                // uid and password reach ResetEASWithUIDByPassword in that order.
                byte[] cmdData = SendDataHandler.ResetEASWithUIDByPassword(uid, password, antennaID);
                SendDataLogs(cmdData);
                _serialPort.Write(cmdData, 0, cmdData.Length);

                Thread.Sleep(20);
                List<byte> reportData = new List<byte>(4096);

                int toReadNum = 0;  //到达数据：）
                bool readFinished = false;
                double tickCount = Environment.TickCount;
                while (!readFinished)
                {
                    if (Environment.TickCount - tickCount > timeOut)
                    {
                        return -8;
                    }
                    if (_serialPort.BytesToRead > 0)
                    {
                        tickCount = Environment.TickCount;
                        int n = _serialPort.BytesToRead;
                        byte[] buf = new byte[n];
                        _serialPort.Read(buf, 0, n);
                        reportData.AddRange(buf);
                    }
                    if (toReadNum == 0 && reportData.Count >= 4)
                    {
                        toReadNum = reportData[3];
                    }
                    if (reportData.Count > 4 && reportData[0] == 0xDD && reportData[1] == 0x33 && reportData[2] == 0xEF)
                    {
                        if (reportData.Count == toReadNum)
                        {
                            RecDataLogs(reportData.ToArray());
                            readFinished = true;
                        }
                    }

                    Thread.Sleep(5);
                }

                // The result is RecvStatus of byte 6 of the reply.
                return ReceiveDataHandler.RecvStatus(reportData[6]);
            }
            catch (Exception ex)
            {
                if (ex.Message.Contains("端口被关闭"))
                {
                    return -1;
                }
                else
                {
                    return -9;
                }
            }
        }

        /// <summary>
        /// 锁定 EAS
        /// </summary>
        /// <param name="antennaID">天线标识号</param>
        /// <returns>成功:0/失败非0</returns>
        internal int LockByEAS(int antennaID = 0, int timeOut = 3000)
        {
            // Without a UID, the frame from LockEASNoUID carries only the antenna.
            try
            {
                _serialPort.DiscardInBuffer();
                _serialPort.DiscardOutBuffer();
                // A builder exception is caught below and becomes -9.
                byte[] cmdData = SendDataHandler.LockEASNoUID(antennaID);
                SendDataLogs(cmdData);
                _serialPort.Write(cmdData, 0, cmdData.Length);

                Thread.Sleep(20);
                List<byte> reportData = new List<byte>(4096);

                int toReadNum = 0;  //到达数据：）
                bool readFinished = false;
                double tickCount = Environment.TickCount;
                while (!readFinished)
                {
                    if (Environment.TickCount - tickCount > timeOut)
                    {
                        return -8;
                    }
                    if (_serialPort.BytesToRead > 0)
                    {
                        tickCount = Environment.TickCount;
                        int n = _serialPort.BytesToRead;
                        byte[] buf = new byte[n];
                        _serialPort.Read(buf, 0, n);
                        reportData.AddRange(buf);
                    }
                    if (toReadNum == 0 && reportData.Count >= 4)
                    {
                        toReadNum = reportData[3];
                    }
                    if (reportData.Count > 4 && reportData[0] == 0xDD && reportData[1] == 0x33 && reportData[2] == 0xEF)
                    {
                        if (reportData.Count == toReadNum)
                        {
                            RecDataLogs(reportData.ToArray());
                            readFinished = true;
                        }
                    }

                    Thread.Sleep(5);
                }

                // Only the status byte is reported.
                return ReceiveDataHandler.RecvStatus(reportData[6]);
            }
            catch (Exception ex)
            {
                if (ex.Message.Contains("端口被关闭"))
                {
                    return -1;
                }
                else
                {
                    return -9;
                }
            }
        }

        /// <summary>
        /// 锁定 EAS
        /// </summary>
        /// <param name="uid">标签的UID号</param>
        /// <param name="antennaID">天线标识号</param>
        /// <returns>成功:0/失败非0</returns>
        internal int LockByEAS(string uid, int antennaID = 0, int timeOut = 3000)
        {
            // Same exchange as the overload without a UID, with uid placed in the frame by
            // LockEASWithUID.
            try
            {
                _serialPort.DiscardInBuffer();
                _serialPort.DiscardOutBuffer();
                // uid is not checked before the frame is built.
                byte[] cmdData = SendDataHandler.LockEASWithUID(uid, antennaID);
                SendDataLogs(cmdData);
                _serialPort.Write(cmdData, 0, cmdData.Length);

                Thread.Sleep(20);
                List<byte> reportData = new List<byte>(4096);

                int toReadNum = 0;  //到达数据：）
                bool readFinished = false;
                double tickCount = Environment.TickCount;
                while (!readFinished)
                {
                    if (Environment.TickCount - tickCount > timeOut)
                    {
                        return -8;
                    }
                    if (_serialPort.BytesToRead > 0)
                    {
                        tickCount = Environment.TickCount;

                        int n = _serialPort.BytesToRead;
                        byte[] buf = new byte[n];
                        _serialPort.Read(buf, 0, n);
                        reportData.AddRange(buf);
                    }
                    if (toReadNum == 0 && reportData.Count >= 4)
                    {
                        toReadNum = reportData[3];
                    }
                    if (reportData.Count > 4 && reportData[0] == 0xDD && reportData[1] == 0x33 && reportData[2] == 0xEF)
                    {
                        if (reportData.Count == toReadNum)
                        {
                            RecDataLogs(reportData.ToArray());
                            readFinished = true;
                        }
                    }

                    Thread.Sleep(5);
                }

                // The reply's byte 6 becomes the return code through RecvStatus.
                return ReceiveDataHandler.RecvStatus(reportData[6]);
            }
            catch (Exception ex)
            {
                if (ex.Message.Contains("端口被关闭"))
                {
                    return -1;
                }
                else
                {
                    return -9;
                }
            }
        }

        /// <summary>
        /// 根据密码锁定 EAS
        /// </summary>
        /// <param name="uid">标签的UID号</param>
        /// <param name="password">访问密码</param>
        /// <param name="antennaID">天线标识号</param>
        /// <returns>成功:0/失败非0</returns>
        internal int LockEASByPassWord(string uid, string password, int antennaID = 0, int timeOut = 3000)
        {
            // The password must be exactly 8 characters; otherwise -1 is returned before anything
            // is sent.
            try
            {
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
                _serialPort.DiscardInBuffer();
                _serialPort.DiscardOutBuffer();
                // uid and password go to LockEASWithUIDByPassword in that order, followed by the
                // antenna.
                byte[] cmdData = SendDataHandler.LockEASWithUIDByPassword(uid, password, antennaID);
                SendDataLogs(cmdData);
                _serialPort.Write(cmdData, 0, cmdData.Length);

                Thread.Sleep(20);
                List<byte> reportData = new List<byte>(4096);

                int toReadNum = 0;  //到达数据：）
                bool readFinished = false;
                double tickCount = Environment.TickCount;
                while (!readFinished)
                {
                    if (Environment.TickCount - tickCount > timeOut)
                    {
                        return -8;
                    }
                    if (_serialPort.BytesToRead > 0)
                    {
                        tickCount = Environment.TickCount;
                        int n = _serialPort.BytesToRead;
                        byte[] buf = new byte[n];
                        _serialPort.Read(buf, 0, n);
                        reportData.AddRange(buf);
                    }
                    if (toReadNum == 0 && reportData.Count >= 4)
                    {
                        toReadNum = reportData[3];
                    }
                    if (reportData.Count > 4 && reportData[0] == 0xDD && reportData[1] == 0x33 && reportData[2] == 0xEF)
                    {
                        if (reportData.Count == toReadNum)
                        {
                            RecDataLogs(reportData.ToArray());
                            readFinished = true;
                        }
                    }

                    Thread.Sleep(5);
                }

                // A rejected password is visible only through the status from byte 6.
                return ReceiveDataHandler.RecvStatus(reportData[6]);
            }
            catch (Exception ex)
            {
                if (ex.Message.Contains("端口被关闭"))
                {
                    return -1;
                }
                else
                {
                    return -9;
                }
            }
        }

        /// <summary>
        /// 报警EAS
        /// </summary>
        /// <param name="antennaID">天线标识号</param>
        /// <returns>成功:0/失败非0</returns>
        internal int AlarmEAS(out EASStatus eASStatus, int antennaID = 0, int timeOut = 3000)
        {
            // eASStatus is set to Null before the try, so timeouts and caught exceptions leave it
            // Null.
            eASStatus = EASStatus.Null;
            try
            {
                _serialPort.DiscardInBuffer();
                _serialPort.DiscardOutBuffer();
                // Without a UID, the request from AlarmEASNoUID carries only the antenna.
                byte[] cmdData = SendDataHandler.AlarmEASNoUID(antennaID);
                SendDataLogs(cmdData);
                _serialPort.Write(cmdData, 0, cmdData.Length);

                Thread.Sleep(20);
                List<byte> reportData = new List<byte>(4096);

                int toReadNum = 0;  //到达数据：）
                bool readFinished = false;
                double tickCount = Environment.TickCount;
                while (!readFinished)
                {
                    if (Environment.TickCount - tickCount > timeOut)
                    {
                        return -8;
                    }
                    if (_serialPort.BytesToRead > 0)
                    {
                        tickCount = Environment.TickCount;
                        int n = _serialPort.BytesToRead;
                        byte[] buf = new byte[n];
                        _serialPort.Read(buf, 0, n);
                        reportData.AddRange(buf);
                    }
                    if (toReadNum == 0 && reportData.Count >= 4)
                    {
                        toReadNum = reportData[3];
                    }
                    if (reportData.Count > 4 && reportData[0] == 0xDD && reportData[1] == 0x33 && reportData[2] == 0xEF)
                    {
                        if (reportData.Count == toReadNum)
                        {
                            RecDataLogs(reportData.ToArray());
                            readFinished = true;
                        }
                    }

                    Thread.Sleep(5);
                }

                // Byte 6 of the reply carries the alarm state. 0x59, 0x95 and 0x97 map to the
                // three EAS states; anything else gives Null and is returned as a status code.
                switch (reportData[6])
                {
                    case 0x59:
                        eASStatus = EASStatus.SetEAS; break;
                    case 0x95:
                        eASStatus = EASStatus.ResetEAS; break;
                    case 0x97:
                        eASStatus = EASStatus.LockEAS; break;
                    default:
                        // For an unmapped byte 6 the result is the reader status for that byte. A
                        // caller tells this case apart from an alarm state by eASStatus being
                        // Null.
                        eASStatus = EASStatus.Null; return ReceiveDataHandler.RecvStatus(reportData[6]);
                }

                // For the three states the return value is the status for 0x59. The outcome is
                // carried in eASStatus.
                return ReceiveDataHandler.RecvStatus(0x59);
            }
            catch (Exception ex)
            {
                if (ex.Message.Contains("端口被关闭"))
                {
                    return -1;
                }
                else
                {
                    return -9;
                }
            }
        }

        /// <summary>
        /// 报警EAS
        /// </summary>
        /// <param name="uid">标签的UID号</param>
        /// <param name="antennaID">天线标识号</param>
        /// <returns>成功:0/失败非0</returns>
        internal int AlarmEAS(string uid, out EASStatus eASStatus, int antennaID = 0, int timeOut = 3000)
        {
            // As in the overload without a UID, eASStatus starts as Null and keeps that value on
            // any early return.
            eASStatus = EASStatus.Null;
            try
            {
                _serialPort.DiscardInBuffer();
                _serialPort.DiscardOutBuffer();
                // uid is added to the request by AlarmEASWithUID.
                byte[] cmdData = SendDataHandler.AlarmEASWithUID(uid, antennaID);
                SendDataLogs(cmdData);
                _serialPort.Write(cmdData, 0, cmdData.Length);

                Thread.Sleep(20);
                List<byte> reportData = new List<byte>(4096);

                int toReadNum = 0;  //到达数据：）
                bool readFinished = false;
                double tickCount = Environment.TickCount;
                while (!readFinished)
                {
                    if (Environment.TickCount - tickCount > timeOut)
                    {
                        return -8;
                    }
                    if (_serialPort.BytesToRead > 0)
                    {
                        tickCount = Environment.TickCount;

                        int n = _serialPort.BytesToRead;
                        byte[] buf = new byte[n];
                        _serialPort.Read(buf, 0, n);
                        reportData.AddRange(buf);
                    }
                    if (toReadNum == 0 && reportData.Count >= 4)
                    {
                        toReadNum = reportData[3];
                    }
                    if (reportData.Count > 4 && reportData[0] == 0xDD && reportData[1] == 0x33 && reportData[2] == 0xEF)
                    {
                        if (reportData.Count == toReadNum)
                        {
                            RecDataLogs(reportData.ToArray());
                            readFinished = true;
                        }
                    }

                    Thread.Sleep(5);
                }
                // The state comes from byte 6, as in the overload without a UID, and any other
                // value is likewise returned as a status code.
                switch (reportData[6])
                {
                    case 0x59:
                        eASStatus = EASStatus.SetEAS; break;
                    case 0x95:
                        eASStatus = EASStatus.ResetEAS; break;
                    case 0x97:
                        eASStatus = EASStatus.LockEAS; break;
                    default:
                        // A reply of five or six bytes throws at the switch instead, giving -9
                        // with eASStatus still Null.
                        eASStatus = EASStatus.Null; return ReceiveDataHandler.RecvStatus(reportData[6]);
                }

                // The return value is identical for all three states; which state was seen is
                // carried only by eASStatus.
                return ReceiveDataHandler.RecvStatus(0x59);
            }
            catch (Exception ex)
            {
                if (ex.Message.Contains("端口被关闭"))
                {
                    return -1;
                }
                else
                {
                    return -9;
                }
            }
        }

        /// <summary>
        /// 设置密钥对指定EAS的保护
        /// </summary>
        /// <param name="uid">标签的UID号</param>
        /// <param name="password">访问密码</param>
        /// <param name="antennaID">天线标识号</param>
        /// <returns>成功:0/失败非0</returns>
        internal int Password_ProtectEAS(string uid, string password, int antennaID = 0, int timeOut = 3000)
        {
            // The password must be exactly 8 characters; null or any other length returns -1
            // before the port is used.
            try
            {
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
                _serialPort.DiscardInBuffer();
                _serialPort.DiscardOutBuffer();
                // uid and password are handed to PasswordProtectEAS in that order.
                byte[] cmdData = SendDataHandler.PasswordProtectEAS(uid, password, antennaID);
                SendDataLogs(cmdData);
                _serialPort.Write(cmdData, 0, cmdData.Length);

                Thread.Sleep(20);
                List<byte> reportData = new List<byte>(4096);

                int toReadNum = 0;  //到达数据：）
                bool readFinished = false;
                double tickCount = Environment.TickCount;
                while (!readFinished)
                {
                    if (Environment.TickCount - tickCount > timeOut)
                    {
                        return -8;
                    }
                    if (_serialPort.BytesToRead > 0)
                    {
                        tickCount = Environment.TickCount;
                        int n = _serialPort.BytesToRead;
                        byte[] buf = new byte[n];
                        _serialPort.Read(buf, 0, n);
                        reportData.AddRange(buf);
                    }
                    if (toReadNum == 0 && reportData.Count >= 4)
                    {
                        toReadNum = reportData[3];
                    }
                    if (reportData.Count > 4 && reportData[0] == 0xDD && reportData[1] == 0x33 && reportData[2] == 0xEF)
                    {
                        if (reportData.Count == toReadNum)
                        {
                            RecDataLogs(reportData.ToArray());
                            readFinished = true;
                        }
                    }

                    Thread.Sleep(5);
                }

                // The outcome is only the status from byte 6.
                return ReceiveDataHandler.RecvStatus(reportData[6]);
            }
            catch (Exception ex)
            {
                if (ex.Message.Contains("端口被关闭"))
                {
                    return -1;
                }
                else
                {
                    return -9;
                }
            }
        }

        /// <summary>
        /// 设置密钥对指定AFI的保护
        /// </summary>
        /// <param name="uid">标签的UID号</param>
        /// <param name="password">访问密码</param>
        /// <param name="antennaID">天线标识号</param>
        /// <returns>成功:0/失败非0</returns>
        internal int Password_ProtectAFI(string uid, string password, int antennaID = 0, int timeOut = 3000)
        {
            // Same 8-character password check as the EAS variant, done before anything is sent.
            try
            {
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
                _serialPort.DiscardInBuffer();
                _serialPort.DiscardOutBuffer();
                // uid and password are handed to PasswordProtectAFI in that order.
                byte[] cmdData = SendDataHandler.PasswordProtectAFI(uid, password, antennaID);
                SendDataLogs(cmdData);
                _serialPort.Write(cmdData, 0, cmdData.Length);

                Thread.Sleep(20);
                List<byte> reportData = new List<byte>(4096);

                int toReadNum = 0;  //到达数据：）
                bool readFinished = false;
                double tickCount = Environment.TickCount;
                while (!readFinished)
                {
                    if (Environment.TickCount - tickCount > timeOut)
                    {
                        return -8;
                    }
                    if (_serialPort.BytesToRead > 0)
                    {
                        tickCount = Environment.TickCount;
                        int n = _serialPort.BytesToRead;
                        byte[] buf = new byte[n];
                        _serialPort.Read(buf, 0, n);
                        reportData.AddRange(buf);
                    }
                    if (toReadNum == 0 && reportData.Count >= 4)
                    {
                        toReadNum = reportData[3];
                    }
                    if (reportData.Count > 4 && reportData[0] == 0xDD && reportData[1] == 0x33 && reportData[2] == 0xEF)
                    {
                        if (reportData.Count == toReadNum)
                        {
                            RecDataLogs(reportData.ToArray());
                            readFinished = true;
                        }
                    }

                    Thread.Sleep(5);
                }

                // The reply's byte 6 becomes the return code through RecvStatus.
                return ReceiveDataHandler.RecvStatus(reportData[6]);
            }
            catch (Exception ex)
            {
                if (ex.Message.Contains("端口被关闭"))
                {
                    return -1;
                }
                else
                {
                    return -9;
                }
            }
        }

        /// <summary>
        /// 设置密钥
        /// </summary>
        /// <param name="uid">标签的UID号</param>
        /// <param name="pdType">密钥类型</param>
        /// <param name="oldPassword">旧密码</param>
        /// <param name="newPassword">新密码</param>
        /// <param name="antennaID">天线标识号</param>
        /// <returns>成功:0/失败非0</returns>
        internal int Write_Password(string uid, PDType pdType, string oldPassword, string newPassword, int antennaID = 0 ,int timeOut = 3000)
        {
            // Both passwords must be exactly 8 characters. If either is null or of another length,
            // -1 is returned before the port is used.
            try
            {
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
                _serialPort.DiscardInBuffer();
                _serialPort.DiscardOutBuffer();
                // pdType is passed through to WritePassword untouched, after uid and before the
                // two passwords.
                byte[] cmdData = SendDataHandler.WritePassword(uid, pdType, oldPassword, newPassword, antennaID);
                SendDataLogs(cmdData);
                _serialPort.Write(cmdData, 0, cmdData.Length);

                Thread.Sleep(20);
                List<byte> reportData = new List<byte>(4096);

                int toReadNum = 0;  //到达数据：）
                bool readFinished = false;
                double tickCount = Environment.TickCount;
                while (!readFinished)
                {
                    if (Environment.TickCount - tickCount > timeOut)
                    {
                        return -8;
                    }
                    if (_serialPort.BytesToRead > 0)
                    {
                        tickCount = Environment.TickCount;
                        int n = _serialPort.BytesToRead;
                        byte[] buf = new byte[n];
                        _serialPort.Read(buf, 0, n);
                        reportData.AddRange(buf);
                    }
                    if (toReadNum == 0 && reportData.Count >= 4)
                    {
                        toReadNum = reportData[3];
                    }
                    if (reportData.Count > 4 && reportData[0] == 0xDD && reportData[1] == 0x33 && reportData[2] == 0xEF)
                    {
                        if (reportData.Count == toReadNum)
                        {
                            RecDataLogs(reportData.ToArray());
                            readFinished = true;
                        }
                    }

                    Thread.Sleep(5);
                }

                // A wrong old password shows up only as the status from byte 6.
                return ReceiveDataHandler.RecvStatus(reportData[6]);
            }
            catch (Exception ex)
            {
                if (ex.Message.Contains("端口被关闭"))
                {
                    return -1;
                }
                else
                {
                    return -9;
                }
            }
        }

        /// <summary>
        /// 锁定密钥
        /// </summary>
        /// <param name="uid">标签的UID号</param>
        /// <param name="password">访问密码</param>
        /// <param name="antennaID">天线标识号</param>
        /// <returns>成功:0/失败非0</returns>
        internal int Lock_Password(string uid, string password, int antennaID = 0, int timeOut = 3000)
        {
            // The password must be exactly 8 characters; otherwise -1 is returned and nothing is
            // sent.
            try
            {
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
                _serialPort.DiscardInBuffer();
                _serialPort.DiscardOutBuffer();
                // uid and password go to LockPassword in that order, then the antenna.
                byte[] cmdData = SendDataHandler.LockPassword(uid, password, antennaID);
                SendDataLogs(cmdData);
                _serialPort.Write(cmdData, 0, cmdData.Length);

                Thread.Sleep(20);
                List<byte> reportData = new List<byte>(4096);

                int toReadNum = 0;  //到达数据：）
                bool readFinished = false;
                double tickCount = Environment.TickCount;
                while (!readFinished)
                {
                    if (Environment.TickCount - tickCount > timeOut)
                    {
                        return -8;
                    }
                    if (_serialPort.BytesToRead > 0)
                    {
                        tickCount = Environment.TickCount;
                        int n = _serialPort.BytesToRead;
                        byte[] buf = new byte[n];
                        _serialPort.Read(buf, 0, n);
                        reportData.AddRange(buf);
                    }
                    if (toReadNum == 0 && reportData.Count >= 4)
                    {
                        toReadNum = reportData[3];
                    }
                    if (reportData.Count > 4 && reportData[0] == 0xDD && reportData[1] == 0x33 && reportData[2] == 0xEF)
                    {
                        if (reportData.Count == toReadNum)
                        {
                            RecDataLogs(reportData.ToArray());
                            readFinished = true;
                        }
                    }

                    Thread.Sleep(5);
                }

                // Only the status byte of the single reply is reported.
                return ReceiveDataHandler.RecvStatus(reportData[6]);
            }
            catch (Exception ex)
            {
                if (ex.Message.Contains("端口被关闭"))
                {
                    return -1;
                }
                else
                {
                    return -9;
                }
            }
        }

        /// <summary>
        /// 获取参数
        /// </summary>
        /// <param name="antennas"></param>
        /// <param name="aFIScreenings"></param>
        /// <param name="aFIValues"></param>
        /// <param name="baudRates"></param>
        /// <param name="rfPowers"></param>
        /// <returns></returns>
        internal int Get_Info(out List<bool> antennas, out bool aFIScreenings, out string aFIValues, out int baudRates, out string rfPowers,
            int timeOut = 3000)
        {
            // All outputs get defaults first, so a timeout or error returns null for the list and
            // strings, false for the switch and 0 for the baud rate.
            antennas = null;
            aFIScreenings = false;
            aFIValues = null;
            baudRates = 0;
            rfPowers = null;
            // The antenna list starts empty on each call, so it holds only this reply's antennas.
            Antenna = new List<bool>();
            try
            {
                // The request from GetInfo takes no arguments; the reply comes back as a series of
                // frames ended by a 12-byte one.
                _serialPort.DiscardInBuffer();
                _serialPort.DiscardOutBuffer();
                byte[] cmdData = SendDataHandler.GetInfo();
                SendDataLogs(cmdData);

                _serialPort.Write(cmdData, 0, cmdData.Length);
                Thread.Sleep(20);

                List<byte> reportData = new List<byte>(4096);
                List<byte> recData = new List<byte>(4096);

                int toReadNum = 0;  //到达数据：）
                bool readFinished = false;
                double tickCount = Environment.TickCount;
                byte[] lastData = null;
                List<List<byte>> tagInfos = new List<List<byte>>();

                while (!readFinished)
                {
                    if (Environment.TickCount - tickCount > timeOut)
                    {
                        return -8;
                    }
                    //读取数据
                    if (_serialPort.BytesToRead > 0)
                    {
                        tickCount = Environment.TickCount;

                        int n = _serialPort.BytesToRead;
                        byte[] buf = new byte[n];
                        _serialPort.Read(buf, 0, n);
                        recData.AddRange(buf);
                        reportData.AddRange(buf);
                    }

                    if (toReadNum == 0 && reportData.Count >= 4)
                    {
                        toReadNum = reportData[3];
                    }
                    // Frames are cut and drained the same way as in Inventory, but here the
                    // 11-byte frames carry settings instead of tags.
                    while (reportData.Count > 4 && reportData.Count >= toReadNum)
                    {
                        RecDataLogs(reportData.Take(reportData[3]).ToArray());
                        // The 12-byte frame closes the reply and supplies the status.
                        if (reportData[0] == 0xDD && reportData[1] == 0x33 && reportData[2] == 0xEF && reportData[3] == 0x0C)
                        {
                            lastData = reportData.Take(reportData[3]).ToArray();
                            readFinished = true;
                        }
                        else if (reportData[0] == 0xDD && reportData[1] == 0x33 && reportData[2] == 0xEF && reportData[3] == 0x0B)
                        {
                            // Type and value are taken from bytes 7 and 8 as two-digit uppercase
                            // hex text. ConfigParams therefore compares strings such as 5A or FF
                            // rather than numbers.
                            string type = reportData[7].ToString("X2");
                            string value = reportData[8].ToString("X2");
                            // ConfigParams updates the private fields as each frame is handled. A
                            // call that later times out has still changed them, even though its
                            // out values stay at their defaults.
                            ConfigParams(type, value);
                        }
                        // Every frame, including ones of unknown length, is removed by its own
                        // byte 3 so that the next frame lines up at the front.
                        reportData.RemoveRange(0, reportData[3]);
                        if (reportData.Count > 4)
                        {
                            toReadNum = reportData[3];
                        }
                        else
                        {
                            toReadNum = 0;
                        }
                    }

                    Thread.Sleep(1);
                }

                // The out values are taken from fields that ConfigParams fills. Apart from the
                // antenna list, they keep whatever earlier calls stored for any setting not reported
                // this time.
                antennas = Antenna;
                aFIScreenings = AFIScreening;
                aFIValues = AFIValue;
                baudRates = BaudRate;
                rfPowers = RF_power;

                // The status comes from byte 6 of the closing frame.
                return lastData.Length > 7 ? ReceiveDataHandler.RecvStatus(lastData[6]) : -1;
            }
            catch (Exception ex)
            {
                if (ex.Message.Contains("端口被关闭"))
                {
                    return -1;
                }
                else
                {
                    return -9;
                }
            }
        }

        /// <summary>
        /// 配置参数
        /// </summary>
        /// <param name="types">配置类型</param>
        /// <param name="values">配置值</param>
        private void ConfigParams(string types, string values)
        {
            // Types 51 to 5C, twelve in all, are antenna entries. Each frame of those types
            // appends one flag, so the list order follows the order of the frames, not the type
            // number.
            string[] antennaTypes = new string[] { "51", "52", "53", "54", "55", "56", "57", "58", "59", "5A", "5B", "5C" };
            string[] afiTypes = new string[] { "30", "31" };
            // The type string decides which field changes; types not listed in any branch are
            // ignored.
            if (antennaTypes.Contains(types))
            {

                // Only FF counts as true; every other value, including 01, appends false.
                if (values == "FF")
                {
                    // Get_Info starts each call with an empty list, so entries follow this
                    // reply's antenna frames only.
                    antenna.Add(true);
                }
                else
                {
                    antenna.Add(false);
                }
            }
            else if (afiTypes.Contains(types))
            {
                // Type 31 stores the value text exactly as received, two hex digits.
                switch (types)
                {
                    // Type 30 is the screening switch: 00 off, anything else on.
                    case "30":
                        afiscreening = values != "00";
                        break;
                    case "31":
                        afivalue = values;
                        break;

                    default:
                        break;
                }
            }
            else if (types == "42")
            {
                // Type 42 maps FF, 38 and 96 to 115200, 38400 and 9600. Any other value leaves the
                // previous baud rate in place.
                switch (values)
                {
                    case "FF":
                        baudrate = 115200;
                        break;
                    case "38":
                        baudrate = 38400;
                        break;
                    case "96":
                        baudrate = 9600;
                        break;
                    default:
                        break;
                }
            }
            else if (types == "70")
            {
                // Type 70 with value FF gives 1.0.
                if (values == "FF")
                {
                    rf_power = "1.0";
                }
                else
                {
                    // Otherwise each hex digit of the value is printed in decimal around a point,
                    // so 05 gives 0.5 and 1A gives 1.10.
                    rf_power = Convert.ToInt32(values.Substring(0, 1), 16).ToString() + "." + Convert.ToInt32(values.Substring(1, 1), 16).ToString();
                }
            }
        }

        /// <summary>
        /// 天线配置参数
        /// </summary>
        private List<bool> Antenna
        {
            get { return antenna; }
            set {antenna = value;}
        }

        /// <summary>
        /// Get_Info replaces the antenna list at the start of each call.
        /// </summary>
        private List<bool> antenna = new List<bool>();

        /// <summary>
        /// 全比特字段筛选开关量
        /// </summary>
        private bool afiscreening;
        private bool AFIScreening
        {
            get { return afiscreening; }
            set { afiscreening = value; }
        }

        /// <summary>
        /// 全比特字段值
        /// </summary>
        private string afivalue;
        private string AFIValue
        {
            get { return afivalue; }
            set { afivalue = value; }
        }

        /// <summary>
        /// 波特率 BaudRate的配置值
        /// </summary>
        private int baudrate;
        /// <summary>
        /// Holds the baud rate the reader reports, which is separate from the rate the port was
        /// opened with; nothing here reopens the port at it.
        /// </summary>
        private int BaudRate
        {
            get { return baudrate; }
            set { baudrate = value; }
        }

        /// <summary>
        /// 射频功率
        /// </summary>
        private string rf_power;
        /// <summary>
        /// Kept as text such as 1.0 or 0.5 without a unit, unlike the W suffix GetInformation adds.
        /// </summary>
        private string RF_power
        {
            get { return rf_power; }
            set { rf_power = value; }
        }
        /// <summary>
        /// 设置配置参数
        /// </summary>
        /// <param name="types">类型</param>
        /// <param name="value">值</param>
        /// <returns></returns>
        internal int Set_Info(byte types, byte value, int timeOut = 3000)
        {
            // types and value are single raw bytes passed to SendDataHandler.SetInfo. Nothing here
            // updates the cached fields, so a later Get_Info is needed to see the new setting.
            try
            {
                _serialPort.DiscardInBuffer();
                _serialPort.DiscardOutBuffer();
                // The frame is built inside the try, so a builder exception becomes -9.
                byte[] cmdData = SendDataHandler.SetInfo(types, value);
                SendDataLogs(cmdData);
                _serialPort.Write(cmdData, 0, cmdData.Length);

                Thread.Sleep(20);
                List<byte> reportData = new List<byte>(4096);

                int toReadNum = 0;  //到达数据：）
                bool readFinished = false;
                double tickCount = Environment.TickCount;
                while (!readFinished)
                {
                    if (Environment.TickCount - tickCount > timeOut)
                    {
                        return -8;
                    }
                    if (_serialPort.BytesToRead > 0)
                    {
                        tickCount = Environment.TickCount;
                        int n = _serialPort.BytesToRead;
                        byte[] buf = new byte[n];
                        _serialPort.Read(buf, 0, n);
                        reportData.AddRange(buf);
                    }
                    if (toReadNum == 0 && reportData.Count >= 4)
                    {
                        toReadNum = reportData[3];
                    }
                    if (reportData.Count > 4 && reportData[0] == 0xDD && reportData[1] == 0x33 && reportData[2] == 0xEF)
                    {
                        if (reportData.Count == toReadNum)
                        {
                            RecDataLogs(reportData.ToArray());
                            readFinished = true;
                        }
                    }

                    Thread.Sleep(5);
                }

                // Only the status byte of the single reply is returned.
                return ReceiveDataHandler.RecvStatus(reportData[6]);
            }
            catch (Exception ex)
            {
                if (ex.Message.Contains("端口被关闭"))
                {
                    return -1;
                }
                else
                {
                    return -9;
                }
            }
        }

        /// <summary>
        /// 根据AFI盘存标签
        /// </summary>
        /// <param name="afi">AFI</param>
        /// <param name="tagInfoList">uid集合</param>
        /// <param name="antennaID">天线串号</param>
        /// <returns>状态</returns>
        internal int Inventory_AFI(string afi, out List<TagInfoEntity> tagInfoList, int antennaID = 0, int timeOut = 3000)
        {
            // tagInfoList stays null after a timeout or error and is set only after the closing
            // frame.
            tagInfoList = null;
            try
            {
                _serialPort.DiscardInBuffer();
                _serialPort.DiscardOutBuffer();
                // afi is passed as text to InventoryAFI unchecked; the reply is read exactly as in
                // Inventory.
                byte[] cmdData = SendDataHandler.InventoryAFI(afi, antennaID);
                SendDataLogs(cmdData);

                _serialPort.Write(cmdData, 0, cmdData.Length);

                Thread.Sleep(20);

                List<byte> reportData = new List<byte>(4096);
                List<byte> recData = new List<byte>(4096);

                int toReadNum = 0;  //到达数据：）
                bool readFinished = false;
                double tickCount = Environment.TickCount;
                byte[] lastData = null;
                List<List<byte>> tagInfos = new List<List<byte>>();

                while (!readFinished)
                {
                    if (Environment.TickCount - tickCount > timeOut)
                    {
                        return -8;
                    }
                    //读取数据
                    if (_serialPort.BytesToRead > 0)
                    {
                        tickCount = Environment.TickCount;

                        int n = _serialPort.BytesToRead;
                        byte[] buf = new byte[n];
                        _serialPort.Read(buf, 0, n);
                        recData.AddRange(buf);
                        reportData.AddRange(buf);
                    }

                    if (toReadNum == 0 && reportData.Count >= 4)
                    {
                        toReadNum = reportData[3];
                    }
                    // Each complete frame is handled in turn. 19-byte frames become tag records, a
                    // 12-byte frame ends the read, and all other frames are dropped after logging.
                    while (reportData.Count > 4 && reportData.Count >= toReadNum)
                    {
                        RecDataLogs(reportData.Take(reportData[3]).ToArray());
                        if (reportData[0] == 0xDD && reportData[1] == 0x33 && reportData[2] == 0xEF && reportData[3] == 0x0C)
                        {
                            lastData = reportData.Take(reportData[3]).ToArray();
                            readFinished = true;
                        }
                        else if (reportData[0] == 0xDD && reportData[1] == 0x33 && reportData[2] == 0xEF && reportData[3] == 0x13)
                        {
                            // Records keep the whole frame, header included, for
                            // ReceiveDataHandler to decode.
                            tagInfos.Add(reportData.Take(reportData[3]).ToList());
                        }
                        reportData.RemoveRange(0, reportData[3]);
                        if (reportData.Count > 4)
                        {
                            toReadNum = reportData[3];
                        }
                        else
                        {
                            toReadNum = 0;
                        }
                    }

                    Thread.Sleep(1);
                }

                // Tags are decoded only after the closing frame, so a timeout returns none.
                tagInfoList = ReceiveDataHandler.GetTagInfoListByRecvData(tagInfos);

                // The status comes from byte 6 of the closing frame.
                return lastData.Length > 7 ? ReceiveDataHandler.RecvStatus(lastData[6]) : -1;
            }
            catch (Exception ex)
            {
                if (ex.Message.Contains("端口被关闭"))
                {
                    return -1;
                }
                else
                {
                    return -9;
                }
            }
        }

        /// <summary>
        /// 盘存多个数据块
        /// </summary>
        /// <param name="blockIndex">数据块位置</param>
        /// <param name="blockCount">数据块个数</param>
        /// <param name="tagBlockInfo">块内存信息集合</param>
        /// <param name="antennaID">天线串号</param>
        /// <returns></returns>
        internal int InventoryMultipleBlocks(int blockIndex, int blockCount, out List<TagBlockInfo> tagBlockInfo, int antennaID = 0, int timeOut = 3000)
        {
            // tagBlockInfo stays null after a timeout or error.
            tagBlockInfo = null;
            try
            {
                _serialPort.DiscardInBuffer();
                _serialPort.DiscardOutBuffer();
                // The block range is sent unchecked. blockCount is used again below to recognise
                // record frames.
                byte[] cmdData = SendDataHandler.InventoryBlock(blockIndex, blockCount, antennaID);
                SendDataLogs(cmdData); ;

                _serialPort.Write(cmdData, 0, cmdData.Length);

                Thread.Sleep(20);

                List<byte> reportData = new List<byte>(4096);
                List<byte> recData = new List<byte>(4096);

                int toReadNum = 0;  //到达数据：）
                bool readFinished = false;
                double tickCount = Environment.TickCount;
                byte[] lastData = null;
                List<List<byte>> tagInfos = new List<List<byte>>();

                while (!readFinished)
                {
                    if (Environment.TickCount - tickCount > timeOut)
                    {
                        return -8;
                    }
                    //读取数据
                    if (_serialPort.BytesToRead > 0)
                    {
                        tickCount = Environment.TickCount;

                        int n = _serialPort.BytesToRead;
                        byte[] buf = new byte[n];
                        _serialPort.Read(buf, 0, n);
                        recData.AddRange(buf);
                        reportData.AddRange(buf);
                    }

                    if (toReadNum == 0 && reportData.Count >= 4)
                    {
                        toReadNum = reportData[3];
                    }
                    while (reportData.Count > 4 && reportData.Count >= toReadNum)
                    {
                        RecDataLogs(reportData.Take(reportData[3]).ToArray());
                        // A 12-byte frame closes the reply here too, whatever blockCount is.
                        if (reportData[0] == 0xDD && reportData[1] == 0x33 && reportData[2] == 0xEF && reportData[3] == 0x0C)
                        {
                            lastData = reportData.Take(reportData[3]).ToArray();
                            readFinished = true;
                        }
                        else if (reportData[0] == 0xDD && reportData[1] == 0x33 && reportData[2] == 0xEF && reportData[3] == 0x13 + blockCount * 4)
                        {
                            // A record frame is 19 bytes plus four per block; with blockCount 2 it
                            // is 27 bytes. Byte 3 cannot exceed 255, so a blockCount above 59
                            // never matches and no records are collected.
                            tagInfos.Add(reportData.Take(reportData[3]).ToList());
                        }
                        reportData.RemoveRange(0, reportData[3]);
                        if (reportData.Count > 4)
                        {
                            toReadNum = reportData[3];
                        }
                        else
                        {
                            toReadNum = 0;
                        }
                    }

                    Thread.Sleep(1);
                }

                // blockCount is passed on so that the records can be split into blocks of the same
                // four bytes each.
                tagBlockInfo = ReceiveDataHandler.GetTagBlockInfoByRecvData(tagInfos, blockCount);

                // The status is taken from byte 6 of the closing frame, not from the records.
                return lastData.Length > 7 ? ReceiveDataHandler.RecvStatus(lastData[6]) : -1;
            }
            catch (Exception ex)
            {
                if (ex.Message.Contains("端口被关闭"))
                {
                    return -1;
                }
                else
                {
                    return -9;
                }
            }
        }

        /// <summary>
        /// 关闭串口
        /// </summary>
        /// <returns>成功:0/失败非0</returns>
        internal int Close()
        {
            // Closes the current port but keeps the object, so a later Open disposes it and
            // creates a new one. Any exception from Close gives -1.
            try
            {
                _serialPort.Close();
                return 0;
            }
            catch (Exception)
            {
                return -1;
            }
        }

        #region
        /// <summary>
        /// 输出调试信息
        /// </summary>
        /// <param name="send">发送命令</param>
        internal void SendDataLogs(byte[] send)
        {
            // Hex text of the outgoing frame; it is built even when no listener is set.
            String strsend = Converter.ByteArrayToHexString(send);
            if (listeners != null)
            {
                ((HF_ReaderLib_Listener)listeners).OnSendProtocol(strsend);
            }
        }

        /// <summary>
        /// 输出调试信息
        /// </summary>
        /// <param name="rec">接收命令</param>
        internal void RecDataLogs(byte[] rec)
        {
            // Called only with complete frames, so a reply that times out is never logged.
            String strrec = Converter.ByteArrayToHexString(rec);
            if (listeners != null)
            {
                ((HF_ReaderLib_Listener)listeners).OnReceiveProtocol(strrec);
            }
        }

        /// <summary>
        /// 此方法用来计算CRC校验码的最后返回
        /// </summary>
        /// <param name="data">不包含CRC的原始数据</param>
        /// <param name="recdata">带有CRC校验的HEX字符串</param>
        /// <returns>CRC byte[] 数组</returns>
        internal static byte[] ReturnCRCData(string data, out string recdata)
        {
            // data must already end with two placeholder bytes. The CRC is computed over every
            // byte except the last two and then written over them. For example, four input bytes
            // give a CRC over the first two, stored in bytes 2 and 3.
            byte[] bytedata = Converter.HexStringToByteArray(data);
            byte[] crc = Converter.GetCRC(bytedata.Take(bytedata.Length - 2).ToArray());

            // The order of crc is kept as GetCRC returns it: element 0 goes to the
            // second-to-last byte and element 1 to the last byte.
            bytedata[bytedata.Length - 2] = crc[0];
            bytedata[bytedata.Length - 1] = crc[1];

            // recdata and the returned array hold the same bytes, CRC included.
            recdata = Converter.ByteArrayToHexString(bytedata);
            return bytedata;
        }
        #endregion
    }
}
