/*
 * Gives callers one set of HF tag and reader commands that works over either a serial-port reader
 * or a TCP client. The commands cover inventory, block read, write and lock, AFI, DSFID, EAS,
 * passwords and reader settings. A caller first opens a link with OpenPort or TcpConnection. After
 * that, each command checks the serial reader's IsConnected, then the TCP client's, and forwards
 * its arguments unchanged to the first one that is connected. With neither link open it returns
 * -1. Transport exceptions become codes: -1 when the message contains the port-closed phrase,
 * otherwise -9. The ref-parameter overloads unpack entity results into strings or parallel lists,
 * and static helpers parse reply frames and stamp CRCs onto outgoing frames.
 */
using HF_ReaderLib.Entity;
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;

namespace HF_ReaderLib
{
    /// <summary>
    /// Holds exactly one serial reader and one TCP client for its whole lifetime. Neither object is
    /// ever replaced, so closing and reopening a link reuses the same transport instance and
    /// whatever state it keeps.
    /// </summary>
    public class HF_readerlib
    {
        #region 变量声明
        /// <summary>
        /// 网口类
        /// </summary>
        private HFReaderTcpClient hFReaderTcpClient = new HFReaderTcpClient();

        /// <summary>
        /// 串口类
        /// </summary>
        private HFReader hFReader = new HFReader();

        /// <summary>
        /// 默认服务器IP
        /// </summary>
        public static string DefaultServerIP = "192.168.0.7";

        /// <summary>
        /// 默认服务器端口
        /// </summary>
        public static int DefaultServerPort = 8899;

        /// <summary>
        /// 默认端口
        /// </summary>
        public static string DefaultPortName = "COM1";

        /// <summary>
        /// 默认波特率
        /// </summary>
        public static int DefaultBaudRate = 115200;

        /// <summary>
        /// 是否正在运行
        /// </summary>
        public bool Running = true;

        public bool BreakRec;

        /// <summary>
        /// 打开的串口
        /// </summary>
        public SerialPort Com = new SerialPort();
        /// <summary>
        /// Copied onto a transport only at the moment that transport is opened or connected.
        /// Assigning a new object here afterwards does not reach an already open link until the
        /// next open call.
        /// </summary>
        public object listeners { get; set; }

        /// <summary>
        /// Filled only by ConfigParams, which appends one flag per antenna parameter it decodes and
        /// never clears the list. Decoding a second set of parameters into the same instance
        /// therefore makes the list longer instead of replacing it.
        /// </summary>
        private List<Boolean> antenna = new List<Boolean>();
        /// <summary>
        /// Set by ConfigParams: parameter code "30" sets the AFI switch, and code "31" stores the
        /// raw value text unchanged.
        /// </summary>
        private Boolean afiscreening;
        private String afivalue;
        /// <summary>
        /// Stays 0 until ConfigParams sees a recognised baud code. An unrecognised code leaves the
        /// previous value in place rather than resetting it.
        /// </summary>
        private int baudrate;
        /// <summary>
        /// Holds a decimal string built from the two hex digits of the power byte, or "1.0" for
        /// "FF". It is not a number, so callers must parse it themselves.
        /// </summary>
        private String rf_power;
        #endregion
        #region 网线部分
        /// <summary>
        /// 连接已经打开
        /// </summary>
        public bool TcpIsConnection
        {
            get
            {
                // Reflects the TCP client alone. While only the serial link is open this reads
                // false, even though every command would still go out over serial.
                return hFReaderTcpClient.IsConnected;
            }
        }

        #endregion
        #region 串口连接、状态
        /// <summary>
        /// 打开串口。
        /// </summary>
        /// <param name="portName">端口名</param>
        /// <param name="baudRate">波特率</param>
        /// <param name="message">返回的消息</param>
        /// <returns>打卡串口错误时，返回异常；
        /// 成功返回0；
        /// 端口不存在 返回-2；
        ///端口打开异常 返回-3；
        /// 端口已被打开 返回-4；
        /// 端口被占用 返回-5；
        /// 一般错误 返回-1.</returns>
        public int OpenPort(string portName, int baudRate, out string message, out SerialPort serialPort)
        {
            // The serial reader receives the current listeners before opening, so the object is
            // already in place for anything the open call does with it.
            hFReader.listeners = listeners;
            // Return code, message and port all come straight from the serial reader. This
            // overload does not store the port in Com; the two overloads below do.
            return hFReader.Open(portName, baudRate, out message, out serialPort);
        }

        /// <summary>
        /// 打开串口。
        /// </summary>
        /// <param name="message">返回的消息</param>
        /// <returns>打卡串口错误时，返回异常；
        /// 成功返回0；
        /// 端口不存在 返回-2；
        ///端口打开异常 返回-3；
        /// 端口已被打开 返回-4；
        /// 端口被占用 返回-5；
        /// 一般错误 返回-1.</returns>
        public int OpenPort(out string message)
        {
            hFReader.listeners = listeners;
            // Reads DefaultPortName and DefaultBaudRate at call time, so a caller can change those
            // statics before connecting and this overload will use the new values.
            int ResultCode = OpenPort(DefaultPortName, DefaultBaudRate, out message, out SerialPort serialPort);
            // Com is overwritten with whatever the open produced, even when ResultCode reports a
            // failure. A caller should check the code before using Com.
            Com = serialPort;
            return ResultCode;
        }

        /// <summary>
        /// 打开串口。
        /// </summary>
        /// <param name="portName">端口号</param>
        /// <param name="baudRate">波特率</param>
        /// <returns>打卡串口错误时，返回异常；
        /// 成功返回0；
        /// 端口不存在 返回-2；
        ///端口打开异常 返回-3；
        /// 端口已被打开 返回-4；
        /// 端口被占用 返回-5；
        /// 一般错误 返回-1.</returns>
        public int OpenPort(string portName = "COM1", int baudRate = 115200)
        {
            hFReader.listeners = listeners;
            // The defaults in this overload's signature are literals, not the static fields.
            // Calling OpenPort() with no arguments therefore binds here and ignores any change
            // made to DefaultPortName or DefaultBaudRate. The message text from the open is
            // discarded.
            int ResultCode = OpenPort(portName, baudRate, out string message, out SerialPort serialPort);
            Com = serialPort;
            return ResultCode;
        }

        /// <summary>
        /// 连接以太网
        /// </summary>
        /// <param name="serverIP">以太网ip</param>
        /// <param name="serverPort">以太网端口</param>
        /// <returns>
        /// 成功返回0；
        /// 端口不存在返回-2；
        /// 端口打开异常返回-3；
        /// 一般错误返回-1.</returns>
        public int TcpConnection(string serverIP, string serverPort)
        {
            try
            {
                // Listeners are refreshed on every call, including calls made while a connection
                // already exists.
                hFReaderTcpClient.listeners = listeners;
                // With a connection already open, no reconnect is attempted and control falls
                // through to the final return -1. A -1 from this method therefore means either a
                // failure or that the client was already connected.
                if (hFReaderTcpClient.IsConnected == false)
                {
                    // Int32.Parse throws on text such as "88a9", on empty text or on values past
                    // int range, and the catch below turns that into -1. The open call's message
                    // is dropped, so only its numeric code reaches the caller.
                    return hFReaderTcpClient.Open(serverIP, Int32.Parse(serverPort), out string message);
                }
            }
            catch (Exception)
            {
                return -1;
            }
            return -1;
        }

        /// <summary>
        /// 断开以太网
        /// </summary>
        public int TcpClose()
        {
            try
            {
                // Returns 0 whenever TryClose does not throw, whether or not a connection existed.
                // Only the TCP link is affected; an open serial port stays open.
                hFReaderTcpClient.TryClose();
                return 0;
            }
            catch (Exception)
            {
                return -1;
            }
        }

        /// <summary>
        /// 获取读写器信息。
        /// </summary>
        /// <param name="hardwareinfo">
        /// 读卡器信息
        /// 需要使用 new HardwareInfo(); 初始化
        /// </param>
        /// <param name="timeOut">
        /// 超时时间
        /// </param>
        /// <returns>
        /// 绑定错误时 异常；
        /// 
        /// 成功返回 0；
        /// {Status"通讯错误",lblCode"|Status: 02|2字节的通讯确认域 ($40 成功)
        /// 返回值状态描述:
        /// 文本描述 	            0x十六进制值
        /// 通讯成功 	            40
        /// CRC 校验码错误 	        41
        /// 传入参数不正确 	        42
        /// Inventory 数据不正确 	43
        /// 数据传输错误 	        44
        /// 超出数据物理地址范围 	45
        /// 数据块已锁定,无法重写 	46
        /// 数据块锁定失败 	        47
        /// 
        /// 端口不存在 返回-2；
        /// 端口打开异常 返回-3；
        /// 返回长度错误 返回-6；
        /// 一般错误 返回-1.
        /// </returns>
        public int GetInformation(out HardwareInfo hardwareinfo, int timeOut = 500)
        {
            // Cleared first because an out parameter must be assigned on every path. Callers
            // therefore see null when no link is open or an exception escapes before the transport
            // assigns it.
            hardwareinfo = null;
            try
            {
                // Serial is always checked first, so with both links open the TCP client is never
                // used. Every command below follows the same order.
                if (hFReader.IsConnected)
                {
                    return hFReader.GetInformation(out hardwareinfo, timeOut);
                }
                if (hFReaderTcpClient.IsConnected)
                {
                    return hFReaderTcpClient.GetInformation(out hardwareinfo, timeOut);
                }
                // Reached only when neither transport reports a connection, so here -1 means no
                // link is open.
                return -1;
            }
            catch (Exception ex)
            {
                // Exceptions are told apart only by their message text. A message containing the
                // port-closed phrase becomes -1, the same code as "no link"; any other exception,
                // including a null reference or a parse error, becomes -9. The same mapping is
                // repeated in every command below.
                if (ex.Message.Contains("端口被关闭"))
                {
                    return -1;
                }
                return -9;
            }
        }

        public int GetInformation(
            ref String manufacturingTime,
            ref String channelCount,
            ref String nominalPower,
            ref String hardwareVersion,
            ref String firmwareVersion,
            ref String serialNumber,
            ref String other
            )
        {
            // Starts from a fresh HardwareInfo. When no link is open, resultCode stays -1 and the
            // ref outputs take that object's default property values instead of keeping the
            // caller's.
            HardwareInfo hardwareinfo = new HardwareInfo();
            try
            {
                int resultCode = -1;
                if (hFReader.IsConnected)
                {
                    // This overload has no timeout parameter and uses a fixed 500 ms on both
                    // transports.
                    resultCode = hFReader.GetInformation(out hardwareinfo, 500);
                }
                else if (hFReaderTcpClient.IsConnected)
                {
                    resultCode = hFReaderTcpClient.GetInformation(out hardwareinfo, 500);
                }
                // If a transport hands back a null hardwareinfo, these reads throw. The catch then
                // returns -9, and the ref outputs keep whatever the caller passed in.
                manufacturingTime = hardwareinfo.ManufactureDate;
                // Concatenation with an empty string turns ChannelNo into text whatever its type;
                // a null value gives an empty string rather than throwing.
                channelCount = "" + hardwareinfo.ChannelNo;
                nominalPower = hardwareinfo.Power;
                hardwareVersion = hardwareinfo.HardwareVersion;
                firmwareVersion = hardwareinfo.FirmwareVersion;
                serialNumber = hardwareinfo.SerialNumber;
                other = hardwareinfo.Other;

                return resultCode;
            }
            catch (Exception ex)
            {
                if (ex.Message.Contains("端口被关闭"))
                {
                    return -1;
                }
                return -9;
            }

        }

        #endregion

        #region 标签卡常用指令
        /// <summary>
        /// 盘存标签(UID)。
        /// </summary>
        /// <param name="antennaID">天线号（0~7）</param>
        /// <param name="tagInfoList">返回 标签信息集合</param>
        /// <param name="timeOut">超时时间</param>
        /// <returns>读取错误时，返回异常；
        /// 成功返回 0；
        /// 端口不存在返回-2；
        /// 端口打开异常返回-3；
        /// 返回长度错误返回-6；
        /// 一般错误返回-1.</returns>
        public int Inventory(int antennaID, out List<TagInfoEntity> tagInfoList, int timeOut = 3000)
        {
            // Set to null up front so the out parameter is assigned on the no-link and exception
            // paths.
            tagInfoList = null;
            try
            {
                if (hFReader.IsConnected)
                {
                    // Here the antenna number comes first and the timeout last, defaulting to 3000
                    // ms, which is the reverse of the ref overload below.
                    return hFReader.Inventory(antennaID, out tagInfoList, timeOut);
                }
                if (hFReaderTcpClient.IsConnected)
                {
                    return hFReaderTcpClient.Inventory(antennaID, out tagInfoList, timeOut);
                }
                return -1;
            }
            catch (Exception ex)
            {
                if (ex.Message.Contains("端口被关闭"))
                {
                    return -1;
                }
                return -9;
            }
        }

        /// <summary>
        /// Parameter order differs from the list-returning overload: the timeout comes first, and
        /// read_No is the value forwarded as the antenna number.
        /// </summary>
        public int Inventory(
            int timeout,
            int read_No,
            ref List<String> uid,
            ref List<String> dsfid,
            ref List<String> manufacturer,
            ref List<String> antennaID
            )

        {
            List<TagInfoEntity> msg = new List<TagInfoEntity>();
            // The four ref lists are replaced with new empty lists before the try, so anything the
            // caller passed in is discarded. On failure the caller still gets four empty lists
            // rather than null.
            uid = new List<string>();
            dsfid = new List<string>();
            manufacturer = new List<string>();
            antennaID = new List<string>();
            try
            {
                int resultCode = -1;
                if (hFReader.IsConnected)
                {
                    resultCode = hFReader.Inventory(read_No, out msg, timeout);
                }
                else if (hFReaderTcpClient.IsConnected)
                {
                    resultCode = hFReaderTcpClient.Inventory(read_No, out msg, timeout);
                }
                // With no link open, msg is still the empty list created above, so nothing is
                // added and -1 is returned. Index i in all four lists describes the same tag: two
                // tags found gives four lists of two entries each. A null msg from a transport
                // throws here and becomes -9.
                foreach (var item in msg)
                {
                    uid.Add(item.TagUID);
                    dsfid.Add(item.DSFID);
                    manufacturer.Add(item.Manufacturer);
                    antennaID.Add(item.AntennaID);
                }
                return resultCode;
            }
            catch (Exception ex)
            {
                if (ex.Message.Contains("端口被关闭"))
                {
                    return -1;
                }
                return -9;
            }
        }


        /// <summary>
        /// 静默标签
        /// </summary>
        /// <param name="uid">标签UID</param>
        /// <param name="antennaID">天线号（0 ~7）</param>
        /// <param name="timeOut">超时时间</param>
        /// <returns>读取错误时，返回异常；
        /// 成功返回 0；
        /// 端口不存在返回-2；
        /// 端口打开异常返回-3；
        ///返回长度错误返回-6；
        /// 一般错误返回-1.</returns>
        public int StayQuiet(string uid, int antennaID = 0, int timeOut = 3000)
        {
            // Passes uid and antenna through without checking them. An empty or badly formed uid
            // is left for the transport or the reader to reject.
            try
            {
                if (hFReader.IsConnected)
                {
                    return hFReader.StayQuiet(uid, antennaID, timeOut);
                }
                if (hFReaderTcpClient.IsConnected)
                {
                    return hFReaderTcpClient.StayQuiet(uid, antennaID, timeOut);
                }
                return -1;
            }
            catch (Exception ex)
            {
                if (ex.Message.Contains("端口被关闭"))
                {
                    return -1;
                }
                return -9;
            }
        }

        /// <summary>
        /// 锁定单块，默认天线1。
        /// </summary>
        /// <param name="blockIndex">起始块地址</param>
        /// <param name="blockCount">锁定的块个数</param>
        /// <param name="antennaID"> 天线号（0 ~ 7）</param>
        /// <param name="timeOut">超时时间</param>
        /// <returns>读取错误时，返回异常；
        /// 成功返回 0；
        /// 端口不存在返回-2；
        /// 端口打开异常返回-3；
        /// 一般错误返回-1.</returns>
        public int LockBlock(int blockIndex, int blockCount, int antennaID = 0, int timeOut = 3000)
        {
            // This overload sends no UID, so choosing which tag the lock applies to is left to the
            // transport. The UID overload below names the tag explicitly.
            try
            {
                if (hFReader.IsConnected)
                {
                    return hFReader.LockBlock(blockIndex, blockCount, antennaID, timeOut);
                }
                if (hFReaderTcpClient.IsConnected)
                {
                    return hFReaderTcpClient.LockBlock(blockIndex, blockCount, antennaID, timeOut);
                }
                return -1;
            }
            catch (Exception ex)
            {
                if (ex.Message.Contains("端口被关闭"))
                {
                    return -1;
                }
                return -9;
            }
        }

        /// <summary>
        /// 锁定单块
        /// </summary>
        /// <param name="uid">标签UID</param>
        /// <param name="blockIndex">起始块地址</param>
        /// <param name="blockCount">锁定的块个数</param>
        /// <param name="antennaID">天线号（0 ~ 7）</param>
        /// <param name="timeOut">超时时间</param>
        /// <returns>读取错误时，返回异常；
        /// 成功返回 0；
        /// 端口不存在返回-2；
        /// 端口打开异常返回-3；
        /// 一般错误返回-1.</returns>
        public int LockBlock(string uid, int blockIndex, int blockCount, int antennaID = 0, int timeOut = 3000)
        {
            // Same dispatch as the overload above, with the target tag named by uid. blockIndex
            // and blockCount are not range-checked here.
            try
            {
                if (hFReader.IsConnected)
                {
                    return hFReader.LockBlock(uid, blockIndex, blockCount, antennaID, timeOut);
                }
                if (hFReaderTcpClient.IsConnected)
                {
                    return hFReaderTcpClient.LockBlock(uid, blockIndex, blockCount, antennaID, timeOut);
                }
                return -1;
            }
            catch (Exception ex)
            {
                if (ex.Message.Contains("端口被关闭"))
                {
                    return -1;
                }
                return -9;
            }
        }

        /// <summary>
        /// 读取单块数据，默认天线1。
        /// </summary>
        /// <param name="blockIndex">起始块地址</param>
        /// <param name="blockCount">读取块的个数</param>
        /// <param name="blockData">读取的数据</param>
        /// <param name="antennaID">天线号（0 ~ 7）</param>
        /// <param name="timeOut">超时时间</param>
        /// <returns>读取错误时，返回异常；
        /// 成功返回 0；
        /// 端口不存在返回-2；
        /// 端口打开异常返回-3；
        /// 一般错误返回-1.</returns>
        public int ReadMultBlock(int blockIndex, int blockCount, ref string[] blockData, int antennaID = 0, int timeOut = 3000)
        {
            // blockData is replaced with an array of blockCount nulls before dispatch, so with no
            // link open the caller gets that array back and -1. On the dispatch paths the
            // transport's out argument replaces it. A negative blockCount throws here, outside the
            // try, so that exception reaches the caller instead of becoming a code.
            blockData = new string[blockCount];
            try
            {
                if (hFReader.IsConnected)
                {
                    return hFReader.ReadMultBlock(blockIndex, blockCount, out blockData, antennaID, timeOut);
                }
                if (hFReaderTcpClient.IsConnected)
                {
                    return hFReaderTcpClient.ReadMultBlock(blockIndex, blockCount, out blockData, antennaID, timeOut);
                }
                return -1;
            }
            catch (Exception ex)
            {
                if (ex.Message.Contains("端口被关闭"))
                {
                    return -1;
                }
                return -9;
            }
        }

        /// <summary>
        /// 读取单块数据。
        /// </summary>
        /// <param name="uid">标签UID</param>
        /// <param name="blockIndex">起始块地址</param>
        /// <param name="blockCount">块个数</param>
        /// <param name="blockData">读取块的个数</param>
        /// <param name="antennaID">天线号（0 ~ 7）</param>
        /// <param name="timeOut">超时时间</param>
        /// <returns>读取错误时，返回异常；
        /// 成功返回 0；
        /// 端口不存在返回-2；
        /// 端口打开异常返回-3；
        /// 一般错误返回-1.</returns>
        public int ReadMultBlock(string uid, int blockIndex, int blockCount, ref string[] blockData, int antennaID = 0, int timeOut = 3000)
        {
            // Same allocation and behaviour as the UID-less overload, including the negative
            // blockCount case that escapes before the try.
            blockData = new string[blockCount];
            try
            {
                if (hFReader.IsConnected)
                {
                    return hFReader.ReadMultBlock(uid, blockIndex, blockCount, out blockData, antennaID, timeOut);
                }
                if (hFReaderTcpClient.IsConnected)
                {
                    return hFReaderTcpClient.ReadMultBlock(uid, blockIndex, blockCount, out blockData, antennaID, timeOut);
                }
                return -1;
            }
            catch (Exception ex)
            {
                if (ex.Message.Contains("端口被关闭"))
                {
                    return -1;
                }
                return -9;
            }
        }

        /// <summary>
        /// 写入单块数据。
        /// </summary>
        /// <param name="blockIndex">起始块地址</param>
        /// <param name="blockCount">块个数</param>
        /// <param name="blockData">写入块数据</param>
        /// <param name="antennaID">天线号（0 ~ 7）</param>
        /// <param name="timeOut">超时时间</param>
        /// <returns>读取错误时，返回异常；
        /// 成功返回 0；
        /// 端口不存在返回-2；
        /// 端口打开异常返回-3；
        /// 一般错误返回-1.</returns>
        public int WriteMultBlock(int blockIndex, int blockCount, string[] blockData, int antennaID = 0, int timeOut = 3000)
        {
            // Validation runs in its own try so that bad arguments give -1. A null blockData would
            // otherwise throw a null reference exception in the dispatch try, whose catch would
            // report -9.
            try
            {
                // blockData must hold exactly four entries per block. For blockCount 2 that is 8
                // entries, while 7 or 9 entries return -1 without contacting the reader.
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
                if (hFReader.IsConnected)
                {
                    return hFReader.WriteMultBlock(blockIndex, blockCount, blockData, antennaID, timeOut);
                }
                if (hFReaderTcpClient.IsConnected)
                {
                    return hFReaderTcpClient.WriteMultBlock(blockIndex, blockCount, blockData, antennaID, timeOut);
                }
                return -1;
            }
            catch (Exception ex)
            {
                if (ex.Message.Contains("端口被关闭"))
                {
                    return -1;
                }
                return -9;
            }
        }

        /// <summary>
        /// 写入单块数据。
        /// </summary>
        /// <param name="uid">标签UID</param>
        /// <param name="blockIndex">起始块地址</param>
        /// <param name="blockCount">块个数</param>
        /// <param name="blockData">写入块数据</param>
        /// <param name="antennaID">天线号（0 ~ 7）</param>
        /// <param name="timeOut">超时时间</param>
        /// <returns>读取错误时，返回异常；
        /// 成功返回 0；
        /// 端口不存在返回-2；
        /// 端口打开异常返回-3；
        /// 一般错误返回-1.</returns>
        public int WriteMultBlock(string uid, int blockIndex, int blockCount, string[] blockData, int antennaID = 0, int timeOut = 3000)
        {
            // The same four-entries-per-block rule and separate validation try as the overload
            // above. For example, blockCount 3 needs exactly 12 entries.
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
                if (hFReader.IsConnected)
                {
                    return hFReader.WriteMultBlock(uid, blockIndex, blockCount, blockData, antennaID, timeOut);
                }
                if (hFReaderTcpClient.IsConnected)
                {
                    return hFReaderTcpClient.WriteMultBlock(uid, blockIndex, blockCount, blockData, antennaID, timeOut);
                }
                return -1;
            }
            catch (Exception ex)
            {
                if (ex.Message.Contains("端口被关闭"))
                {
                    return -1;
                }
                return -9;
            }
        }


        /// <summary>
        /// 选定标签。
        /// </summary>
        /// <param name="uid">标签UID</param>
        /// <param name="antennaID">天线号（0 ~ 7）</param>
        /// <param name="timeOut">超时时间</param>
        /// <returns>读取错误时，返回异常；
        /// 成功返回 0；
        /// 端口不存在返回-2；
        /// 端口打开异常返回-3；
        /// 一般错误返回-1.</returns>
        public int SelectionByUid(string uid, int antennaID = 0, int timeOut = 3000)
        {
            // The selection is sent over whichever link is open. This method keeps no record of
            // the selected tag, so later calls still pass their own uid or none.
            try
            {
                if (hFReader.IsConnected)
                {
                    return hFReader.SelectionByUid(uid, antennaID, timeOut);
                }
                if (hFReaderTcpClient.IsConnected)
                {
                    return hFReaderTcpClient.SelectionByUid(uid, antennaID, timeOut);
                }
                return -1;
            }
            catch (Exception ex)
            {
                if (ex.Message.Contains("端口被关闭"))
                {
                    return -1;
                }
                return -9;
            }
        }

        /// <summary>
        /// 复归标签。
        /// </summary>
        /// <param name="antennaID">天线号（0 ~ 7）</param>
        /// <param name="timeOut">超时时间</param>
        /// <returns>读取错误时，返回异常；
        /// 成功返回 0；
        /// 端口不存在返回-2；
        /// 端口打开异常返回-3；
        /// 返回长度错误返回-6；
        /// 一般错误返回-1.</returns>
        public int ResetToReady(int antennaID = 0, int timeOut = 3000)
        {
            // This overload carries no UID, so the reader decides which tags the reset reaches.
            // The string overload below targets one tag by uid.
            try
            {
                if (hFReader.IsConnected)
                {
                    return hFReader.ResetToReady(antennaID, timeOut);
                }
                if (hFReaderTcpClient.IsConnected)
                {
                    return hFReaderTcpClient.ResetToReady(antennaID, timeOut);
                }
                return -1;
            }
            catch (Exception ex)
            {
                if (ex.Message.Contains("端口被关闭"))
                {
                    return -1;
                }
                return -9;
            }
        }


        /// <summary>
        /// 复归标签。
        /// </summary>
        /// <param name="uid">标签UID</param>
        /// <param name="antennaID">天线号（0 ~ 7）</param>
        /// <param name="timeOut">超时时间</param>
        /// <returns>读取错误时，返回异常；
        /// 成功返回 0；
        /// 端口不存在返回-2；
        /// 端口打开异常返回-3；
        /// 返回长度错误返回-6；
        /// 一般错误返回-1.</returns>
        public int ResetToReady(string uid, int antennaID = 0, int timeOut = 3000)
        {
            // Same dispatch as the UID-less overload, with the tag named by uid. The uid is not
            // validated here.
            try
            {
                if (hFReader.IsConnected)
                {
                    return hFReader.ResetToReady(uid, antennaID, timeOut);
                }
                if (hFReaderTcpClient.IsConnected)
                {
                    return hFReaderTcpClient.ResetToReady(uid, antennaID, timeOut);
                }
                return -1;
            }
            catch (Exception ex)
            {
                if (ex.Message.Contains("端口被关闭"))
                {
                    return -1;
                }
                return -9;
            }
        }

        #region AFI操作
        /// <summary>
        /// AFI写入。
        /// </summary>
        /// <param name="afi">写入AFI的值</param>
        /// <param name="antennaID">天线号（0 ~ 7）</param>
        /// <param name="timeOut">超时时间</param>
        /// <returns>读取错误时，返回异常；
        /// 成功返回 0；
        /// 端口不存在返回-2；
        /// 端口打开异常返回-3；
        /// 一般错误返回-1.</returns>
        public int WritebyAFI(string afi, int antennaID = 0, int timeOut = 3000)
        {
            // The afi text is passed through unparsed; its format and range are checked, if at
            // all, by the transport.
            try
            {
                if (hFReader.IsConnected)
                {
                    return hFReader.WritebyAFI(afi, antennaID, timeOut);
                }
                if (hFReaderTcpClient.IsConnected)
                {
                    return hFReaderTcpClient.WritebyAFI(afi, antennaID, timeOut);
                }
                return -1;
            }
            catch (Exception ex)
            {
                if (ex.Message.Contains("端口被关闭"))
                {
                    return -1;
                }
                return -9;
            }
        }

        /// <summary>
        /// AFI写入。
        /// </summary>
        /// <param name="uid">标签UID</param>
        /// <param name="afi">写入AFI的值</param>
        /// <param name="antennaID">天线号（0 ~ 7）</param>
        /// <param name="timeOut">超时时间</param>
        /// <returns>读取错误时，返回异常；
        /// 成功返回 0；
        /// 端口不存在返回-2；
        /// 端口打开异常返回-3；
        /// 一般错误返回-1.</returns>
        public int WritebyAFI(string uid, string afi, int antennaID = 0, int timeOut = 3000)
        {
            // Same as the overload above but addressed to one tag by uid.
            try
            {
                if (hFReader.IsConnected)
                {
                    return hFReader.WritebyAFI(uid, afi, antennaID, timeOut);
                }
                if (hFReaderTcpClient.IsConnected)
                {
                    return hFReaderTcpClient.WritebyAFI(uid, afi, antennaID, timeOut);
                }
                return -1;
            }
            catch (Exception ex)
            {
                if (ex.Message.Contains("端口被关闭"))
                {
                    return -1;
                }
                return -9;
            }
        }

        /// <summary>
        /// AFI密码写入。
        /// </summary>
        /// <param name="uid">标签UID</param>
        /// <param name="afi">写入AFI的值</param>
        /// <param name="password">密码（32位bit）</param>
        /// <param name="antennaID">天线号（0 ~ 7）</param>
        /// <param name="timeOut">超时时间</param>
        /// <returns>读取错误时，返回异常；
        /// 成功返回 0；
        /// 端口不存在返回-2；
        /// 端口打开异常返回-3；
        /// 一般错误返回-1.</returns>
        public int WriteAFIByPassWord(string uid, string afi, string password, int antennaID = 0, int timeOut = 3000)
        {
            try
            {
                // The password must be exactly eight characters, and only the length is checked,
                // not the content. A null password throws here, and the catch returns -1 rather
                // than -9, so the reader is only contacted with eight-character strings.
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
                // Dispatch starts only after the length check has passed, so a rejected password
                // never touches either link.
                if (hFReader.IsConnected)
                {
                    return hFReader.WriteAFIByPassWord(uid, afi, password, antennaID, timeOut);
                }
                if (hFReaderTcpClient.IsConnected)
                {
                    return hFReaderTcpClient.WriteAFIByPassWord(uid, afi, password, antennaID, timeOut);
                }
                return -1;
            }
            catch (Exception ex)
            {
                if (ex.Message.Contains("端口被关闭"))
                {
                    return -1;
                }
                return -9;
            }
        }

        /// <summary>
        /// 锁定。
        /// </summary>
        /// <param name="antennaID">天线号（0 ~ 7）</param>
        /// <param name="timeOut">超时时间</param>
        /// <returns>读取错误时，返回异常；
        /// 成功返回 0；
        /// 端口不存在返回-2；
        /// 端口打开异常返回-3；
        /// 一般错误返回-1.</returns>
        public int LockByAFI(int antennaID = 0, int timeOut = 3000)
        {
            // Sends the AFI lock without a UID. Which tag is affected is up to the transport and
            // reader.
            try
            {
                if (hFReader.IsConnected)
                {
                    return hFReader.LockByAFI(antennaID, timeOut);
                }
                if (hFReaderTcpClient.IsConnected)
                {
                    return hFReaderTcpClient.LockByAFI(antennaID, timeOut);
                }
                return -1;
            }
            catch (Exception ex)
            {
                if (ex.Message.Contains("端口被关闭"))
                {
                    return -1;
                }
                return -9;
            }
        }

        /// <summary>
        /// 锁定
        /// </summary>
        /// <param name="uid">标签UID</param>
        /// <param name="antennaID">天线号（0 ~ 7）</param>
        /// <param name="timeOut">超时时间</param>
        /// <returns>读取错误时，返回异常；
        /// 成功返回 0；
        /// 端口不存在返回-2；
        /// 端口打开异常返回-3；
        /// 一般错误返回-1.</returns>
        public int LockByAFI(string uid, int antennaID = 0, int timeOut = 3000)
        {
            // UID-addressed variant of the AFI lock, dispatched the same way.
            try
            {
                if (hFReader.IsConnected)
                {
                    return hFReader.LockByAFI(uid, antennaID, timeOut);
                }
                if (hFReaderTcpClient.IsConnected)
                {
                    return hFReaderTcpClient.LockByAFI(uid, antennaID, timeOut);
                }
                return -1;
            }
            catch (Exception ex)
            {
                if (ex.Message.Contains("端口被关闭"))
                {
                    return -1;
                }
                return -9;
            }
        }

        /// <summary>
        /// AFI密码锁定。
        /// </summary>
        /// <param name="uid">标签UID</param>
        /// <param name="password">密码（32位bit）</param>
        /// <param name="antennaID">天线号（0 ~ 7）</param>
        /// <param name="timeOut">超时时间</param>
        /// <returns>读取错误时，返回异常；
        /// 成功返回 0；
        /// 端口不存在返回-2；
        /// 端口打开异常返回-3；
        /// 一般错误返回-1.</returns>
        public int LockAFIByPassWord(string uid, string password, int antennaID = 0, int timeOut = 3000)
        {
            try
            {
                // Same eight-character password rule as WriteAFIByPassWord. A null or wrong-length
                // password returns -1 before any link is used.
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
                if (hFReader.IsConnected)
                {
                    return hFReader.LockAFIByPassWord(uid, password, antennaID, timeOut);
                }
                if (hFReaderTcpClient.IsConnected)
                {
                    return hFReaderTcpClient.LockAFIByPassWord(uid, password, antennaID, timeOut);
                }
                return -1;
            }
            catch (Exception ex)
            {
                if (ex.Message.Contains("端口被关闭"))
                {
                    return -1;
                }
                return -9;
            }
        }



        #endregion

        #region DSFID
        /// <summary>
        /// DSFID写入。
        /// </summary>
        /// <param name="dSFID">DSFID的值</param>
        /// <param name="antennaID">天线号（0 ~ 7）</param>
        /// <param name="timeOut">超时时间</param>
        /// <returns>读取错误时，返回异常；
        /// 成功返回 0；
        /// 端口不存在返回-2；
        /// 端口打开异常返回-3；
        /// 一般错误返回-1.</returns>
        public int WritebyDSFID(string dSFID, int antennaID = 0, int timeOut = 3000)
        {
            // The DSFID text is forwarded as given, with no format or range check at this layer.
            try
            {
                if (hFReader.IsConnected)
                {
                    return hFReader.WritebyDSFID(dSFID, antennaID, timeOut);
                }
                if (hFReaderTcpClient.IsConnected)
                {
                    return hFReaderTcpClient.WritebyDSFID(dSFID, antennaID, timeOut);
                }
                return -1;
            }
            catch (Exception ex)
            {
                if (ex.Message.Contains("端口被关闭"))
                {
                    return -1;
                }
                return -9;
            }
        }

        /// <summary>
        /// DSFID写入。
        /// </summary>
        /// <param name="uid">标签UID</param>
        /// <param name="dSFID">DSFID的值</param>
        /// <param name="antennaID">天线号（0 ~ 7）</param>
        /// <param name="timeOut">超时时间</param>
        /// <returns>读取错误时，返回异常；
        /// 成功返回 0；
        /// 端口不存在返回-2；
        /// 端口打开异常返回-3；
        /// 一般错误返回-1.</returns>
        public int WritebyDSFID(string uid, string dSFID, int antennaID = 0, int timeOut = 3000)
        {

            // UID-addressed DSFID write, dispatched with the same serial-then-TCP order.
            try
            {
                if (hFReader.IsConnected)
                {
                    return hFReader.WritebyDSFID(uid, dSFID, antennaID, timeOut);
                }
                if (hFReaderTcpClient.IsConnected)
                {
                    return hFReaderTcpClient.WritebyDSFID(uid, dSFID, antennaID, timeOut);
                }
                return -1;
            }
            catch (Exception ex)
            {
                if (ex.Message.Contains("端口被关闭"))
                {
                    return -1;
                }
                return -9;
            }
        }

        /// <summary>
        /// DSFID锁定。
        /// </summary>
        /// <param name="antennaID">天线号（0 ~ 7）</param>
        /// <param name="timeOut">超时时间</param>
        /// <returns>读取错误时，返回异常；
        /// 成功返回 0；
        /// 端口不存在返回-2；
        /// 端口打开异常返回-3；
        /// 一般错误返回-1.</returns>
        public int LockByDSFID(int antennaID = 0, int timeOut = 3000)
        {
            // UID-less DSFID lock. As with the other lock commands, the tag choice is left to the
            // transport.
            try
            {
                if (hFReader.IsConnected)
                {
                    return hFReader.LockByDSFID(antennaID, timeOut);
                }
                if (hFReaderTcpClient.IsConnected)
                {
                    return hFReaderTcpClient.LockByDSFID(antennaID, timeOut);
                }
                return -1;
            }
            catch (Exception ex)
            {
                if (ex.Message.Contains("端口被关闭"))
                {
                    return -1;
                }
                return -9;
            }
        }

        /// <summary>
        /// DSFID锁定。
        /// </summary>
        /// <param name="uid">标签UID</param>
        /// <param name="antennaID">天线号（0 ~ 7）</param>
        /// <param name="timeOut">超时时间</param>
        /// <returns>读取错误时，返回异常；
        /// 成功返回 0；
        /// 端口不存在返回-2；
        /// 端口打开异常返回-3；
        /// 一般错误返回-1.</returns>
        public int LockByDSFID(string uid, int antennaID = 0, int timeOut = 3000)
        {

            // UID-addressed DSFID lock, otherwise identical to the overload above.
            try
            {
                if (hFReader.IsConnected)
                {
                    return hFReader.LockByDSFID(uid, antennaID, timeOut);
                }
                if (hFReaderTcpClient.IsConnected)
                {
                    return hFReaderTcpClient.LockByDSFID(uid, antennaID, timeOut);
                }
                return -1;
            }
            catch (Exception ex)
            {
                if (ex.Message.Contains("端口被关闭"))
                {
                    return -1;
                }
                return -9;
            }
        }
        #endregion

        #region System_Info
        /// <summary>
        /// 标签信息。
        /// </summary>
        /// <param name="tagSystemInfo">系统信息</param>
        /// <param name="antennaID">天线号（0 ~ 7）</param>
        /// <param name="timeOut">超时时间</param>
        /// <returns>读取错误时，返回异常；
        /// 成功返回 0；
        /// 端口不存在返回-2；
        /// 端口打开异常返回-3；
        /// 一般错误返回-1.</returns>
        public int GetBySystemInfo(out TagSystemInfo tagSystemInfo, int antennaID = 0, int timeOut = 3000)
        {
            // Cleared so the out parameter is assigned when no link is open or an exception
            // escapes before the transport assigns it.
            tagSystemInfo = null;
            try
            {
                if (hFReader.IsConnected)
                {
                    return hFReader.GetBySystemInfo(out tagSystemInfo, antennaID, timeOut);
                }
                if (hFReaderTcpClient.IsConnected)
                {
                    return hFReaderTcpClient.GetBySystemInfo(out tagSystemInfo, antennaID, timeOut);
                }
                return -1;
            }
            catch (Exception ex)
            {
                if (ex.Message.Contains("端口被关闭"))
                {
                    return -1;
                }
                return -9;
            }
        }

        /// <summary>
        /// 标签信息。
        /// </summary>
        /// <param name="uid">标签UID</param>
        /// <param name="tagSystemInfo">系统信息</param>
        /// <param name="antennaID">天线号（0 ~ 7）</param>
        /// <param name="timeOut">超时时间</param>
        /// <returns>读取错误时，返回异常；
        /// 成功返回 0；
        /// 端口不存在返回-2；
        /// 端口打开异常返回-3；
        /// 一般错误返回-1.</returns>
        public int GetBySystemInfo(string uid, out TagSystemInfo tagSystemInfo, int antennaID = 0, int timeOut = 3000)
        {
            // Same as the overload above with the tag named by uid.
            tagSystemInfo = null;
            try
            {
                if (hFReader.IsConnected)
                {
                    return hFReader.GetBySystemInfo(uid, out tagSystemInfo, antennaID, timeOut);
                }
                if (hFReaderTcpClient.IsConnected)
                {
                    return hFReaderTcpClient.GetBySystemInfo(uid, out tagSystemInfo, antennaID, timeOut);
                }
                return -1;
            }
            catch (Exception ex)
            {
                if (ex.Message.Contains("端口被关闭"))
                {
                    return -1;
                }
                return -9;
            }
        }

        /// <summary>
        /// 标签信息。
        /// </summary>
        /// <param name="out_uid">输出UID</param>
        /// <param name="dsfid">标签DSFID</param>
        /// <param name="afi">标签AFI</param>
        /// <param name="mem_N">块个数</param>
        /// <param name="mem_Size">块大小</param>
        /// <param name="ic_Ref">标签类型</param>
        /// <param name="antennaID">天线号（0 ~ 7）</param>
        /// <param name="timeOut">超时时间</param>
        /// <returns>读取错误时，返回异常；
        /// 成功返回 0；
        /// 端口不存在返回-2；
        /// 端口打开异常返回-3；
        /// 一般错误返回-1.</returns>
        public int GetBySystemInfo(
            ref string out_uid,
            ref string dsfid,
            ref string afi,
            ref string mem_N,
            ref string mem_Size,
            ref string ic_Ref,
            int antennaID = 0,
            int timeOut = 3000)
        {
            // The outputs are set to empty strings first, but they keep those values only if an
            // exception occurs before the copies below. With no link open the copies still run and
            // overwrite them with whatever defaults the fresh TagSystemInfo holds, which may be
            // null.
            TagSystemInfo tagSystemInfo = new TagSystemInfo();
            out_uid = string.Empty;
            dsfid = string.Empty;
            afi = string.Empty;
            mem_N = string.Empty;
            mem_Size = string.Empty;
            ic_Ref = string.Empty;
            try
            {
                int resultCode = -1;
                if (hFReader.IsConnected)
                {
                    resultCode = hFReader.GetBySystemInfo(out tagSystemInfo, antennaID, timeOut);
                }
                else if (hFReaderTcpClient.IsConnected)
                {
                    resultCode = hFReaderTcpClient.GetBySystemInfo(out tagSystemInfo, antennaID, timeOut);
                }
                // If a transport returns a null tagSystemInfo, this read throws and the catch
                // returns -9, leaving the empty strings set above.
                out_uid = tagSystemInfo.TagUID;
                dsfid = tagSystemInfo.DSFID;
                afi = tagSystemInfo.AFI;
                mem_N = tagSystemInfo.MEM_N;
                mem_Size = tagSystemInfo.MEM_Size;
                ic_Ref = tagSystemInfo.IC_Ref;
                return resultCode;
            }
            catch (Exception ex)
            {
                if (ex.Message.Contains("端口被关闭"))
                {
                    return -1;
                }
                return -9;
            }
        }

        /// <summary>
        /// 标签信息。
        /// </summary>
        /// <param name="in_uid">标签UID</param>
        /// <param name="out_uid">输出UID</param>
        /// <param name="dsfid">标签DSFID</param>
        /// <param name="afi">标签AFI</param>
        /// <param name="mem_N">块个数</param>
        /// <param name="mem_Size">块大小</param>
        /// <param name="ic_Ref">标签类型</param>
        /// <param name="antennaID">天线号（0 ~ 7）</param>
        /// <param name="timeOut">超时时间</param>
        /// <returns>读取错误时，返回异常；
        /// 成功返回 0；
        /// 端口不存在返回-2；
        /// 端口打开异常返回-3；
        /// 一般错误返回-1.</returns>
        public int GetBySystemInfo(
            string in_uid,
            ref string out_uid,
            ref string dsfid,
            ref string afi,
            ref string mem_N,
            ref string mem_Size,
            ref string ic_Ref,
            int antennaID = 0,
            int timeOut = 3000)
        {
            // Same pre-clearing and copy behaviour as the UID-less overload. The tag is named by
            // in_uid, and out_uid receives the UID the reader reports.
            TagSystemInfo tagSystemInfo = new TagSystemInfo();
            out_uid = string.Empty;
            dsfid = string.Empty;
            afi = string.Empty;
            mem_N = string.Empty;
            mem_Size = string.Empty;
            ic_Ref = string.Empty;
            try
            {
                int resultCode = -1;
                if (hFReader.IsConnected)
                {
                    resultCode = hFReader.GetBySystemInfo(in_uid, out tagSystemInfo, antennaID, timeOut);
                }
                else if (hFReaderTcpClient.IsConnected)
                {
                    resultCode = hFReaderTcpClient.GetBySystemInfo(in_uid, out tagSystemInfo, antennaID, timeOut);
                }
                out_uid = tagSystemInfo.TagUID;
                dsfid = tagSystemInfo.DSFID;
                afi = tagSystemInfo.AFI;
                mem_N = tagSystemInfo.MEM_N;
                mem_Size = tagSystemInfo.MEM_Size;
                ic_Ref = tagSystemInfo.IC_Ref;
                return resultCode;
            }
            catch (Exception ex)
            {
                if (ex.Message.Contains("端口被关闭"))
                {
                    return -1;
                }
                return -9;
            }
        }
        #endregion
        #region _BlockSecurityStatus
        /// <summary>
        /// 获取多块块锁情况
        /// </summary>
        /// <param name="blockIndex">起始块地址</param>
        /// <param name="blockCount">块个数</param>
        /// <param name="blockStatus">返回状态</param>
        /// <param name="antennaID">天线号（0 ~ 7）</param>
        /// <param name="timeOut">超时时间</param>
        /// <returns>读取错误时，返回异常；
        /// 成功返回 0；
        /// 端口不存在返回-2；
        /// 端口打开异常返回-3；
        /// 一般错误返回-1.</returns>
        public int GetMultBlockSecurityStatus(int blockIndex, int blockCount, ref string[] blockStatus, int antennaID = 0, int timeOut = 3000)
        {
            // Preallocates blockCount null entries, which is what the caller receives when no link
            // is open. A negative blockCount throws before the try and reaches the caller.
            blockStatus = new string[blockCount];
            try
            {
                if (hFReader.IsConnected)
                {
                    return hFReader.GetMultBlockSecurityStatus(blockIndex, blockCount, out blockStatus, antennaID, timeOut);
                }
                if (hFReaderTcpClient.IsConnected)
                {
                    return hFReaderTcpClient.GetMultBlockSecurityStatus(blockIndex, blockCount, out blockStatus, antennaID, timeOut);
                }
                return -1;
            }
            catch (Exception ex)
            {
                if (ex.Message.Contains("端口被关闭"))
                {
                    return -1;
                }
                return -9;
            }
        }

        /// <summary>
        /// 获取多块块锁情况
        /// </summary>
        /// <param name="uid">标签UID</param>
        /// <param name="blockIndex">起始块地址</param>
        /// <param name="blockCount">块个数</param>
        /// <param name="blockStatus">返回状态</param>
        /// <param name="antennaID">天线号（0 ~ 7）</param>
        /// <param name="timeOut">超时时间</param>
        /// <returns>读取错误时，返回异常；
        /// 成功返回 0；
        /// 端口不存在返回-2；
        /// 端口打开异常返回-3；
        /// 一般错误返回-1.</returns>
        public int GetMultBlockSecurityStatus(string uid, int blockIndex, int blockCount, ref string[] blockStatus, int antennaID = 0, int timeOut = 3000)
        {
            // UID-addressed variant with the same preallocation and the same behaviour for a
            // negative blockCount.
            blockStatus = new string[blockCount];
            try
            {
                if (hFReader.IsConnected)
                {
                    return hFReader.GetMultBlockSecurityStatus(uid, blockIndex, blockCount, out blockStatus, antennaID, timeOut);
                }
                if (hFReaderTcpClient.IsConnected)
                {
                    return hFReaderTcpClient.GetMultBlockSecurityStatus(uid, blockIndex, blockCount, out blockStatus, antennaID, timeOut);
                }
                return -1;
            }
            catch (Exception ex)
            {
                if (ex.Message.Contains("端口被关闭"))
                {
                    return -1;
                }
                return -9;
            }
        }

        /// <summary>
        /// Splits a hex response string into one two-character status per block, starting at
        /// character offset 14. For example, blockCount 3 with characters 14 to 19 equal to
        /// "010000" gives ["01","00","00"].
        /// </summary>
        private string[] SecurityStatus(string recdata, int blockCount)
        {
            string securityStatus = "";
            try
            {
                // If recdata is null, or shorter than 14 + 2 × blockCount characters, or
                // blockCount is negative, Substring throws and an empty array is returned instead
                // of a partial one.
                securityStatus = recdata.Substring(14, 2 * blockCount); //"01000000"
            }
            catch (Exception)
            {

                return new string[0];
            }
            string[] status = new string[blockCount];
            for (int i = 0; i < blockCount; i++)
            {
                status[i] = securityStatus.Substring(i * 2, 2);
            }
            return status;
        }
        #endregion
        #endregion

        #region EAS指令
        /// <summary>
        /// EAS 设置。
        /// </summary>
        /// <param name="antennaID">天线号（0 ~ 7）</param>
        /// <param name="timeOut">超时时间</param>
        /// <returns>读取错误时，返回异常；
        /// 成功返回 0；
        /// 端口不存在返回-2；
        /// 端口打开异常返回-3；
        /// 一般错误返回-1.</returns>
        public int SetEAS(int antennaID = 0, int timeOut = 3000)
        {
            // UID-less EAS set, dispatched serial first. The transport's return code is passed
            // through unchanged.
            try
            {
                if (hFReader.IsConnected)
                {
                    return hFReader.SetEAS(antennaID, timeOut);
                }
                if (hFReaderTcpClient.IsConnected)
                {
                    return hFReaderTcpClient.SetEAS(antennaID, timeOut);
                }
                return -1;
            }
            catch (Exception ex)
            {
                if (ex.Message.Contains("端口被关闭"))
                {
                    return -1;
                }
                return -9;
            }
        }

        /// <summary>
        /// EAS 设置。
        /// </summary>
        /// <param name="uid">标签UID</param>
        /// <param name="antennaID">天线号（0 ~ 7）</param>
        /// <param name="timeOut">超时时间</param>
        /// <returns>读取错误时，返回异常；
        /// 成功返回 0；
        /// 端口不存在返回-2；
        /// 端口打开异常返回-3；
        /// 一般错误返回-1.</returns>
        public int SetEAS(string uid, int antennaID = 0, int timeOut = 3000)
        {
            // UID-addressed EAS set. Unlike the password variant below, it needs no password.
            try
            {
                if (hFReader.IsConnected)
                {
                    return hFReader.SetEAS(uid, antennaID, timeOut);
                }
                if (hFReaderTcpClient.IsConnected)
                {
                    return hFReaderTcpClient.SetEAS(uid, antennaID, timeOut);
                }
                return -1;
            }
            catch (Exception ex)
            {
                if (ex.Message.Contains("端口被关闭"))
                {
                    return -1;
                }
                return -9;
            }
        }

        /// <summary>
        /// EAS 设置。
        /// </summary>
        /// <param name="uid">标签UID</param>
        /// <param name="password">密码（32位bit）</param>
        /// <param name="antennaID">天线号（0 ~ 7）</param>
        /// <param name="timeOut">超时时间</param>
        /// <returns>读取错误时，返回异常；
        /// 成功返回 0；
        /// 端口不存在返回-2；
        /// 端口打开异常返回-3；
        /// 一般错误返回-1.</returns>
        public int SetEASByPassWord(string uid, string password, int antennaID = 0, int timeOut = 3000)
        {
            try
            {
                // Same eight-character password gate as the other password commands. A null
                // password returns -1 before any link is used.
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
                if (hFReader.IsConnected)
                {
                    return hFReader.SetEASByPassWord(uid, password, antennaID, timeOut);
                }
                if (hFReaderTcpClient.IsConnected)
                {
                    return hFReaderTcpClient.SetEASByPassWord(uid, password, antennaID, timeOut);
                }
                return -1;
            }
            catch (Exception ex)
            {
                if (ex.Message.Contains("端口被关闭"))
                {
                    return -1;
                }
                return -9;
            }
        }

        /// <summary>
        /// EAS 重置。
        /// </summary>
        /// <param name="antennaID">天线号（0 ~ 7）</param>
        /// <param name="timeOut">超时时间</param>
        /// <returns>读取错误时，返回异常；
        /// 成功返回 0；
        /// 端口不存在返回-2；
        /// 端口打开异常返回-3；
        /// 一般错误返回-1.</returns>
        public int ReSetEAS(int antennaID = 0, int timeOut = 3000)
        {
            // UID-less EAS reset, forwarded with the antenna number and timeout unchanged.
            try
            {
                if (hFReader.IsConnected)
                {
                    return hFReader.ReSetEAS(antennaID, timeOut);
                }
                if (hFReaderTcpClient.IsConnected)
                {
                    return hFReaderTcpClient.ReSetEAS(antennaID, timeOut);
                }
                return -1;
            }
            catch (Exception ex)
            {
                if (ex.Message.Contains("端口被关闭"))
                {
                    return -1;
                }
                return -9;
            }
        }

        /// <summary>
        /// EAS 重置。
        /// </summary>
        /// <param name="uid">标签UID</param>
        /// <param name="antennaID">天线号（0 ~ 7）</param>
        /// <param name="timeOut">超时时间</param>
        /// <returns>读取错误时，返回异常；
        /// 成功返回 0；
        /// 端口不存在返回-2；
        /// 端口打开异常返回-3；
        /// 一般错误返回-1.</returns>
        public int ReSetEAS(string uid, int antennaID = 0, int timeOut = 3000)
        {
            // UID-addressed EAS reset, dispatched the same way.
            try
            {
                if (hFReader.IsConnected)
                {
                    return hFReader.ReSetEAS(uid, antennaID, timeOut);
                }
                if (hFReaderTcpClient.IsConnected)
                {
                    return hFReaderTcpClient.ReSetEAS(uid, antennaID, timeOut);
                }
                return -1;
            }
            catch (Exception ex)
            {
                if (ex.Message.Contains("端口被关闭"))
                {
                    return -1;
                }
                return -9;
            }
        }

        /// <summary>
        /// EAS 重置。
        /// </summary>
        /// <param name="uid">标签UID</param>
        /// <param name="password">密码（32位bit）</param>
        /// <param name="antennaID">天线号（0 ~ 7）</param>
        /// <param name="timeOut">超时时间</param>
        /// <returns>读取错误时，返回异常；
        /// 成功返回 0；
        /// 端口不存在返回-2；
        /// 端口打开异常返回-3；
        /// 一般错误返回-1.</returns>
        public int ReSetEASByPassWord(string uid, string password, int antennaID = 0, int timeOut = 3000)
        {
            try
            {
                // The password must be eight characters, otherwise -1, before the EAS reset is
                // sent.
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
                if (hFReader.IsConnected)
                {
                    return hFReader.ReSetEASByPassWord(uid, password, antennaID, timeOut);
                }
                if (hFReaderTcpClient.IsConnected)
                {
                    return hFReaderTcpClient.ReSetEASByPassWord(uid, password, antennaID, timeOut);
                }
                return -1;
            }
            catch (Exception ex)
            {
                if (ex.Message.Contains("端口被关闭"))
                {
                    return -1;
                }
                return -9;
            }
        }

        /// <summary>
        /// EAS 锁定。
        /// </summary>
        /// <param name="antennaID">天线号（0 ~ 7）</param>
        /// <param name="timeOut">超时时间</param>
        /// <returns>读取错误时，返回异常；
        /// 成功返回 0；
        /// 端口不存在返回-2；
        /// 端口打开异常返回-3；
        /// 一般错误返回-1.</returns>
        public int LockByEAS(int antennaID = 0, int timeOut = 3000)
        {
            // UID-less EAS lock. Its result code comes straight from the transport.
            try
            {
                if (hFReader.IsConnected)
                {
                    return hFReader.LockByEAS(antennaID, timeOut);
                }
                if (hFReaderTcpClient.IsConnected)
                {
                    return hFReaderTcpClient.LockByEAS(antennaID, timeOut);
                }
                return -1;
            }
            catch (Exception ex)
            {
                if (ex.Message.Contains("端口被关闭"))
                {
                    return -1;
                }
                return -9;
            }
        }

        /// <summary>
        /// EAS 锁定。
        /// </summary>
        /// <param name="uid">标签UID</param>
        /// <param name="antennaID">天线号（0 ~ 7）</param>
        /// <param name="timeOut">超时时间</param>
        /// <returns>读取错误时，返回异常；
        /// 成功返回 0；
        /// 端口不存在返回-2；
        /// 端口打开异常返回-3；
        /// 一般错误返回-1.</returns>
        public int LockByEAS(string uid, int antennaID = 0, int timeOut = 3000)
        {
            // UID-addressed EAS lock, with the same dispatch order.
            try
            {
                if (hFReader.IsConnected)
                {
                    return hFReader.LockByEAS(uid, antennaID, timeOut);
                }
                if (hFReaderTcpClient.IsConnected)
                {
                    return hFReaderTcpClient.LockByEAS(uid, antennaID, timeOut);
                }
                return -1;
            }
            catch (Exception ex)
            {
                if (ex.Message.Contains("端口被关闭"))
                {
                    return -1;
                }
                return -9;
            }
        }

        /// <summary>
        /// EAS 锁定。
        /// </summary>
        /// <param name="uid">标签UID</param>
        /// <param name="password">密码（32位bit）</param>
        /// <param name="antennaID">天线号（0 ~ 7）</param>
        /// <param name="timeOut">超时时间</param>
        /// <returns>读取错误时，返回异常；
        /// 成功返回 0；
        /// 端口不存在返回-2；
        /// 端口打开异常返回-3；
        /// 一般错误返回-1.</returns>
        public int LockEASByPassWord(string uid, string password, int antennaID = 0, int timeOut = 3000)
        {
            try
            {
                // Same eight-character password rule, applied before the EAS lock is dispatched.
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
                if (hFReader.IsConnected)
                {
                    return hFReader.LockEASByPassWord(uid, password, antennaID, timeOut);
                }
                if (hFReaderTcpClient.IsConnected)
                {
                    return hFReaderTcpClient.LockEASByPassWord(uid, password, antennaID, timeOut);
                }
                return -1;
            }
            catch (Exception ex)
            {
                if (ex.Message.Contains("端口被关闭"))
                {
                    return -1;
                }
                return -9;
            }
        }

        /// <summary>
        /// EAS 警报。
        /// </summary>
        /// <param name="antennaID">天线号（0 ~ 7）</param>
        /// <param name="timeOut">超时时间</param>
        /// <returns>读取错误时，返回异常；
        /// 成功返回 0；
        /// 端口不存在返回-2；
        /// 端口打开异常返回-3；
        /// 一般错误返回-1.</returns>
        public int AlarmEAS(int antennaID = 0, int timeOut = 3000)
        {
            // This overload ignores the transport's own return code and derives its result from
            // the reported status alone: SetEAS gives 0, ResetEAS gives -1, LockEAS gives -4, and
            // Null or any other value gives -1. A caller cannot tell a reset tag from a failed
            // read by this result.
            EASStatus enumEASStatus = EASStatus.Null;
            try
            {
                if (hFReader.IsConnected)
                {
                    // The return value of this call is discarded; only enumEASStatus decides the
                    // result below.
                    hFReader.AlarmEAS(out enumEASStatus, antennaID, timeOut);
                    switch (enumEASStatus)
                    {
                        case EASStatus.SetEAS:
                            return 0;
                        case EASStatus.ResetEAS:
                            return -1;
                        case EASStatus.LockEAS:
                            return -4;
                        case EASStatus.Null:
                        // Null and any unlisted status share the default branch, so both report
                        // -1.
                        default:
                            return -1;
                    }
                }
                if (hFReaderTcpClient.IsConnected)
                {
                    // Same status-to-code mapping as the serial branch, applied to the TCP
                    // client's result.
                    hFReaderTcpClient.AlarmEAS(out enumEASStatus, antennaID, timeOut);
                    switch (enumEASStatus)
                    {
                        case EASStatus.SetEAS:
                            return 0;
                        case EASStatus.ResetEAS:
                            return -1;
                        case EASStatus.LockEAS:
                            return -4;
                        case EASStatus.Null:
                        default:
                            return -1;
                    }
                }
                return -1;
            }
            catch (Exception ex)
            {
                if (ex.Message.Contains("端口被关闭"))
                {
                    return -1;
                }
                return -9;
            }
        }

        /// <summary>
        /// EAS 警报。
        /// </summary>
        /// <param name="uid">标签UID</param>
        /// <param name="antennaID">天线号（0 ~ 7）</param>
        /// <param name="timeOut">超时时间</param>
        /// <returns>读取错误时，返回异常；
        /// 成功返回 0；
        /// 端口不存在返回-2；
        /// 端口打开异常返回-3；
        /// 一般错误返回-1.</returns>
        public int AlarmEAS(string uid, int antennaID = 0, int timeOut = 3000)
        {
            // UID-addressed variant with the same status-only mapping: SetEAS gives 0, LockEAS
            // gives -4, and everything else gives -1.
            EASStatus enumEASStatus = EASStatus.Null;
            try
            {
                if (hFReader.IsConnected)
                {
                    // As in the UID-less overload, the transport's return code is dropped and only
                    // the status counts.
                    hFReader.AlarmEAS(uid, out enumEASStatus, antennaID, timeOut);
                    switch (enumEASStatus)
                    {
                        case EASStatus.SetEAS:
                            return 0;
                        case EASStatus.ResetEAS:
                            return -1;
                        case EASStatus.LockEAS:
                            return -4;
                        case EASStatus.Null:
                        default:
                            return -1;
                    }
                }
                if (hFReaderTcpClient.IsConnected)
                {
                    hFReaderTcpClient.AlarmEAS(uid, out enumEASStatus, antennaID, timeOut);
                    switch (enumEASStatus)
                    {
                        case EASStatus.SetEAS:
                            return 0;
                        case EASStatus.ResetEAS:
                            return -1;
                        case EASStatus.LockEAS:
                            return -4;
                        case EASStatus.Null:
                        default:
                            return -1;
                    }
                }
                return -1;
            }
            catch (Exception ex)
            {
                if (ex.Message.Contains("端口被关闭"))
                {
                    return -1;
                }
                return -9;
            }
        }

        /// <summary>
        /// EAS 警报。
        /// </summary>
        /// <param name="eASStatus">警报状态</param>
        /// <param name="antennaID">天线号（0 ~ 7）</param>
        /// <param name="timeOut">超时时间</param>
        /// <returns>eASStatus 警报状态
        /// SetEAS = 0x80,
        /// ResetEAS = 0x81,
        /// LockEAS = 0x82,
        /// Null = 0x00
        /// 读取错误时，返回异常；
        /// 成功返回 0；
        /// 端口不存在返回-2；
        /// 端口打开异常返回-3；
        /// 一般错误返回-1.</returns>
        public int AlarmEAS(out EASStatus eASStatus, int antennaID = 0, int timeOut = 3000)
        {
            // This overload passes the transport's return code and status through unchanged, so
            // callers read the actual EAS state from eASStatus. The status stays Null when no link
            // is open.
            eASStatus = EASStatus.Null;
            try
            {
                if (hFReader.IsConnected)
                {
                    return hFReader.AlarmEAS(out eASStatus, antennaID, timeOut);
                }
                if (hFReaderTcpClient.IsConnected)
                {
                    return hFReaderTcpClient.AlarmEAS(out eASStatus, antennaID, timeOut);
                }
                return -1;
            }
            catch (Exception ex)
            {
                if (ex.Message.Contains("端口被关闭"))
                {
                    return -1;
                }
                return -9;
            }

        }

        /// <summary>
        /// EAS 警报。
        /// </summary>
        /// <param name="uid">标签UID</param>
        /// <param name="eASStatus">警报状态</param>
        /// <param name="antennaID">天线号（0 ~ 7）</param>
        /// <param name="timeOut">超时时间</param>
        /// <returns>eASStatus 警报状态
        /// SetEAS = 0x80,
        /// ResetEAS = 0x81,
        /// LockEAS = 0x82,
        /// Null = 0x00
        /// 读取错误时，返回异常；
        /// 成功返回 0；
        /// 端口不存在返回-2；
        /// 端口打开异常返回-3；
        /// 一般错误返回-1.</returns>
        public int AlarmEAS(string uid, out EASStatus eASStatus, int antennaID = 0, int timeOut = 3000)
        {
            // UID-addressed pass-through variant. eASStatus starts as Null and is replaced only by
            // a transport call.
            eASStatus = EASStatus.Null;
            try
            {
                if (hFReader.IsConnected)
                {
                    return hFReader.AlarmEAS(uid, out eASStatus, antennaID, timeOut);
                }
                if (hFReaderTcpClient.IsConnected)
                {
                    return hFReaderTcpClient.AlarmEAS(uid, out eASStatus, antennaID, timeOut);
                }
                return -1;
            }
            catch (Exception ex)
            {
                if (ex.Message.Contains("端口被关闭"))
                {
                    return -1;
                }
                return -9;
            }

        }

        /// <summary>
        /// 写密码保护EAS设置。
        /// </summary>
        /// <param name="uid">标签UID</param>
        /// <param name="password">密钥（4字节）</param>
        /// <param name="antennaID">天线号（0 ~ 7）</param>
        /// <param name="timeOut">超时时间</param>
        /// <returns>读取错误时，返回异常；
        /// 成功返回 0；
        /// 端口不存在返回-2；
        /// 端口打开异常返回-3；
        /// 一般错误返回-1.</returns>
        public int Password_ProtectEAS(string uid, string password, int antennaID = 0, int timeOut = 3000)
        {
            try
            {
                // The password must be exactly eight characters. A null or wrong-length value
                // returns -1 before the protection command is sent.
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
                if (hFReader.IsConnected)
                {
                    return hFReader.Password_ProtectEAS(uid, password, antennaID, timeOut);
                }
                if (hFReaderTcpClient.IsConnected)
                {
                    return hFReaderTcpClient.Password_ProtectEAS(uid, password, antennaID, timeOut);
                }
                return -1;
            }
            catch (Exception ex)
            {
                if (ex.Message.Contains("端口被关闭"))
                {
                    return -1;
                }
                return -9;
            }
        }

        /// <summary>
        /// 写密码保护AFI设置。
        /// </summary>
        /// <param name="uid">标签UID</param>
        /// <param name="password">密钥（4字节）</param>
        /// <param name="antennaID">天线号（0 ~ 7）</param>
        /// <param name="timeOut">超时时间</param>
        /// <returns>读取错误时，返回异常；
        /// 成功返回 0；
        /// 端口不存在返回-2；
        /// 端口打开异常返回-3；
        /// 一般错误返回-1.</returns>
        public int Password_ProtectAFI(string uid, string password, int antennaID = 0, int timeOut = 3000)
        {
            try
            {
                // Same length gate as Password_ProtectEAS, applied before the AFI protection
                // command.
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
                if (hFReader.IsConnected)
                {
                    return hFReader.Password_ProtectAFI(uid, password, antennaID, timeOut);
                }
                if (hFReaderTcpClient.IsConnected)
                {
                    return hFReaderTcpClient.Password_ProtectAFI(uid, password, antennaID, timeOut);
                }
                return -1;
            }
            catch (Exception ex)
            {
                if (ex.Message.Contains("端口被关闭"))
                {
                    return -1;
                }
                return -9;
            }
        }

        /// <summary>
        /// 写密码。
        /// </summary>
        /// <param name="uid">标签UID</param>
        /// <param name="pdType">写密码类型</param>
        /// <param name="oldPassword">原有密码</param>
        /// <param name="newPassword">给标签设置的新密码</param>
        /// <param name="antennaID">天线号（0 ~ 7）</param>
        /// <param name="timeOut">超时时间</param>
        /// <returns>读取错误时，返回异常；
        /// 成功返回 0；
        /// 端口不存在返回-2；
        /// 端口打开异常返回-3；
        /// 一般错误返回-1.</returns>
        public int Write_Password(string uid, PDType pdType, string oldPassword, string newPassword, int antennaID = 0, int timeOut = 3000)
        {
            try
            {
                // Both passwords must be eight characters; if either one is null, the exception is
                // caught here and -1 is returned. The PDType value itself is not checked.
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
                if (hFReader.IsConnected)
                {
                    return hFReader.Write_Password(uid, pdType, oldPassword, newPassword, antennaID, timeOut);
                }
                if (hFReaderTcpClient.IsConnected)
                {
                    return hFReaderTcpClient.Write_Password(uid, pdType, oldPassword, newPassword, antennaID, timeOut);
                }
                return -1;
            }
            catch (Exception ex)
            {
                if (ex.Message.Contains("端口被关闭"))
                {
                    return -1;
                }
                return -9;
            }
        }

        /// <summary>
        /// 写密码
        /// </summary>
        /// <param name="uid">标签UID</param>
        /// <param name="pdType">
        /// Read = 1, 读密码
        /// Write = 2, 写密码
        /// Privacy = 4, 隐私密码
        /// DestroySLI = 8, 销毁密码
        /// EASOrAFI = 16 EAS或AFI密码
        /// </param>
        /// <param name="oldPassword">原有密码</param>
        /// <param name="newPassword">给标签设置的新密码</param>
        /// <param name="antennaID">天线号（0 ~ 7）</param>
        /// <param name="timeOut">超时时间</param>
        /// <returns>读取错误时，返回异常；
        /// 成功返回 0；
        /// 端口不存在返回-2；
        /// 端口打开异常返回-3；
        /// 一般错误返回-1.</returns>
        public int Write_Password(string uid, byte pdType, string oldPassword, string newPassword, int antennaID = 0, int timeOut = 3000)
        {
            // Validates the lengths before mapping the byte. The PDType overload called below
            // repeats the same check.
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
                // Maps the single-bit byte codes to PDType: 0x01 is Read, 0x02 Write, 0x04
                // Privacy, 0x08 DestroySLI and 0x10 EASOrAFI. Any other value, including combined
                // bits such as 0x03 or 0x00, falls back to Read rather than being rejected.
                PDType type = new PDType();
                switch (pdType)
                {
                    case 0x01:
                        type = PDType.Read;
                        break;
                    case 0x02:
                        type = PDType.Write;
                        break;
                    case 0x04:
                        type = PDType.Privacy;
                        break;
                    case 0x08:
                        type = PDType.DestroySLI;
                        break;
                    case 0x10:
                        type = PDType.EASOrAFI;
                        break;
                    default:
                        type = PDType.Read;
                        break;
                }
                // Delegates to the PDType overload, which has its own catch. Transport exceptions
                // are therefore mapped to -1 or -9 there before they can reach the catch below.
                return Write_Password(uid, type, oldPassword, newPassword, antennaID, timeOut);
            }
            catch (Exception ex)
            {
                if (ex.Message.Contains("端口被关闭"))
                {
                    return -1;
                }
                return -9;
            }

        }


        /// <summary>
        /// 锁住密码设置。
        /// </summary>
        /// <param name="uid">标签UID</param>
        /// <param name="password">密码（32位bit）</param>
        /// <param name="antennaID">天线ID</param>
        /// <param name="timeOut">超时时间</param>
        /// <returns>读取错误时，返回异常；
        /// 成功返回 0；
        /// 端口不存在返回-2；
        /// 端口打开异常返回-3；
        /// 一般错误返回-1.</returns>
        public int Lock_Password(string uid, string password, int antennaID = 0, int timeOut = 3000)
        {
            try
            {
                // Eight-character rule again; -1 is returned before any link is used if it fails.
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
                if (hFReader.IsConnected)
                {
                    return hFReader.Lock_Password(uid, password, antennaID, timeOut);
                }
                if (hFReaderTcpClient.IsConnected)
                {
                    return hFReaderTcpClient.Lock_Password(uid, password, antennaID, timeOut);
                }
                return -1;
            }
            catch (Exception ex)
            {
                if (ex.Message.Contains("端口被关闭"))
                {
                    return -1;
                }
                return -9;
            }

        }
        #endregion

        #region 指令设置参数
        /// <summary>
        ///  获取配置参数
        /// </summary>
        /// <param name="antennas">0~7天线</param>
        /// <param name="aFIScreenings">AFI开关true为开|1为开</param>
        /// <param name="aFIValues">AFI读写器的AFI， 00-FF 通用值为07</param>
        /// <param name="baudRates">波特率</param>
        /// <param name="rfPowers">天线功率</param>
        /// <param name="timeOut">超时时间</param>
        /// <returns>绑定错误时 异常；
        /// 成功返回 0；
        /// 端口不存在 返回-2；
        /// 端口打开异常 返回-3；
        /// 返回长度错误 返回-6；
        /// 一般错误 返回-1.</returns>
        public int Get_Info(ref List<Boolean> antennas, ref Boolean aFIScreenings, ref String aFIValues, ref int baudRates, ref String rfPowers, int timeOut = 3000)
        {
            // Outputs are reset first to a null list, false, null, 0 and null. A caller sees those
            // values when no link is open or the call throws; on the dispatch paths the
            // transport's out arguments overwrite them.
            antennas = null;
            aFIScreenings = false;
            aFIValues = null;
            baudRates = 0;
            rfPowers = null;
            try
            {
                if (hFReader.IsConnected)
                {
                    return hFReader.Get_Info(out antennas, out aFIScreenings, out aFIValues, out baudRates, out rfPowers, timeOut);
                }
                if (hFReaderTcpClient.IsConnected)
                {
                    return hFReaderTcpClient.Get_Info(out antennas, out aFIScreenings, out aFIValues, out baudRates, out rfPowers, timeOut);
                }
                return -1;
            }
            catch (Exception ex)
            {
                if (ex.Message.Contains("端口被关闭"))
                {
                    return -1;
                }
                return -9;
            }
        }

        /// <summary>
        /// Decodes one parameter, a two-character type code plus a two-character value, into the
        /// private fields. Both strings are compared as exact, case-sensitive text, so "5a" matches
        /// no antenna code and is ignored.
        /// </summary>
        private void ConfigParams(String types, String values)
        {
            /*参数类型（ 1 Byte） 字段值 （n Bytes）
            天线使能 51 0：不启用；1：启用
            天线 0 使能状态 
            52 天线 1 使能状态
            53 天线 2 使能状态
            54 天线 3 使能状态
            55 天线 4 使能状态
            56 天线 5 使能状态
            57 天线 6 使能状态
            58 天线 7 使能状态
            59 天线 8 使能状态
            5A 天线 9 使能状态
            5B 天线 10 使能状态
            5C 天线 11 使能状态 
            AFI 开关 30 0：关闭；1：开启
            AFI 模式 31 0-FF，系统默认为 07
            读卡器波特率 42 FF：115200bps
            38：38400bps
            96：9600bps
            6E：3800bps
            67：2700bps
            RF 发射功率 70 0-FF
            （0~1 dB ；
            FF（255）时代表 1.0dBm）
            百分比的，高 4 位为十位，低 4 位为个位
            例如：99，为 9.9dB 
            85，为 8.5dB*/
            var antennalist = new string[] { "51", "52", "53", "54", "55", "56", "57", "58", "59", "5A", "5B", "5C", };
            var afilist = new string[] { "30", "31", };

            // Each antenna code appends one flag in arrival order, true only when the value is
            // "FF". The code itself is not stored, so a flag's position in the list, not its code,
            // identifies the antenna.
            if (antennalist.Contains(types))
            {
                if (values == "FF")
                    antenna.Add(true);
                else
                    antenna.Add(false);
            }
            else if (afilist.Contains(types))
            {
                // Code "30" is the switch, "00" off and anything else on. Code "31" stores the raw
                // two-character value unchanged.
                switch (types)
                {
                    case "30":
                        afiscreening = values != "00";
                        break;
                    case "31":
                        afivalue = values;
                        break;
                }
            }
            else if (types == "42")
            {
                // Three baud codes are recognised. Any other value, including "6E" and "67" from
                // the table above, leaves baudrate at its previous value.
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
                }
            }
            else if (types == "70")
            {
                // Other values are read as two hex digits, each converted separately: "85" gives
                // "8.5", "99" gives "9.9", "A3" gives "10.3" and "0F" gives "0.15".
                if (values == "FF")
                    rf_power = "1.0";
                else
                {
                    string value_H, value_D;
                    // A value shorter than two characters, or one containing a non-hex digit,
                    // throws here, and nothing in this method catches it.
                    value_H = Convert.ToInt32(values.Substring(0, 1), 16).ToString();
                    value_D = Convert.ToInt32(values.Substring(1, 1), 16).ToString();
                    rf_power = value_H + "." + value_D;
                }
            }
        }

        /// <summary>
        /// Private wrappers over the fields that ConfigParams fills. They add no logic, so reading
        /// or writing them is the same as using the fields.
        /// </summary>
        private List<Boolean> Antenna
        {
            get => antenna;
            set => antenna = value;
        }

        private Boolean AFIScreening
        {
            get => afiscreening;
            set => afiscreening = value;
        }

        private String AFIValue
        {
            get => afivalue;
            set => afivalue = value;
        }

        private int BaudRate
        {
            get => baudrate;
            set => baudrate = value;
        }

        private String RF_power
        {
            get => rf_power;
            set => rf_power = value;
        }

        /// <summary>
        ///  写入配置值
        /// </summary>
        /// <param name="types">
        /// 参数类型
        /// 天线使能 1 Byte 51
        /// 天线 0 使能状态 52
        /// 天线 1 使能状态 53 天线 2 使能状态 54 天线 3 使能状态 55 天线 4 使能状态 56
        /// 天线 5 使能状态 57 天线 6 使能状态 58 天线 7 使能状态 59 天线 8 使能状态 5A
        /// 天线 9 使能状态 5B 天线 10 使能状态 5C 天线 11 使能状态 
        /// AFI 开关 30
        /// AFI 模式 31
        /// 读卡器波特率 42
        /// RF 发射功率 70
        /// </param>
        /// <param name="value">
        /// 参数值
        /// 天线使能              0：不启用；1：启用	 
        /// 天线 0 使能状态  0：不启用；1：启用	 
        /// AFI 开关                  0：关闭；1：开启	 
        /// AFI 模式                  0-FF，系统默认为 07	 
        /// 读卡器波特率  FF：115200bps 38：38400bps 96：9600bps 6E：3800bps 67：2700bps	 
        /// RF 发射功率         0-FF （0~1 dB ； FF（255）时代表 1.0dBm）	 
        /// 百分比的，高 4 位为十位，低 4 位为个位 例如：99，为 9.9dB 85，为 8.5dB
        /// </param>
        /// <param name="timeOut">超时设置</param>
        /// <returns>绑定错误时 异常；
        /// 成功返回 0；
        /// 端口不存在 返回-2；
        /// 端口打开异常 返回-3；
        /// 返回长度错误 返回-6；
        /// 一般错误 返回-1.</returns>
        public int Set_Info(byte types, byte value, int timeOut = 3000)
        {
            // Both bytes reach the transport unchanged. No check is made here that the type code
            // is one listed above or that the value fits it.
            try
            {
                if (hFReader.IsConnected)
                {
                    return hFReader.Set_Info(types, value, timeOut);
                }
                if (hFReaderTcpClient.IsConnected)
                {
                    return hFReaderTcpClient.Set_Info(types, value, timeOut);
                }
                return -1;
            }
            catch (Exception ex)
            {
                if (ex.Message.Contains("端口被关闭"))
                {
                    return -1;
                }
                return -9;
            }
        }
        #endregion

        #region 跟据标签类型指令

        /// <summary>
        /// 标签寻卡AFI。
        /// </summary>
        /// <param name="afi">AFI值</param>
        /// <param name="tagInfoList">标签信息集合</param>
        /// <param name="antennaID">天线号（0 ~ 7）</param>
        /// <param name="timeOut">超时时间</param>
        /// <returns>读取错误时，返回异常；
        /// 成功返回 0；
        /// 端口不存在返回-2；
        /// 端口打开异常返回-3；
        /// 一般错误返回-1.</returns>
        public int Inventory_AFI(string afi, out List<TagInfoEntity> tagInfoList, int antennaID = 0, int timeOut = 3000)
        {
            // Set to null so the out parameter is assigned when no link is open or an exception
            // escapes before the transport assigns it.
            tagInfoList = null;
            try
            {
                if (hFReader.IsConnected)
                {
                    return hFReader.Inventory_AFI(afi, out tagInfoList, antennaID, timeOut);
                }
                if (hFReaderTcpClient.IsConnected)
                {
                    return hFReaderTcpClient.Inventory_AFI(afi, out tagInfoList, antennaID, timeOut);
                }
                return -1;
            }
            catch (Exception ex)
            {
                if (ex.Message.Contains("端口被关闭"))
                {
                    return -1;
                }
                return -9;
            }
        }
        /// <summary>
        /// 标签寻卡AFI。
        /// </summary>
        /// <param name="afi">AFI值</param>
        /// <param name="uid">标签UID集合</param>
        /// <param name="dsfid">标签DSFID集合</param>
        /// <param name="manufacturer">厂商码</param>
        /// <param name="antennaid">天线号集合</param>
        /// <param name="antennaID">天线号</param>
        /// <param name="timeOut">超时时间</param>
        /// <returns>读取错误时，返回异常；
        /// 成功返回 0；
        /// 端口不存在返回-2；
        /// 端口打开异常返回-3；
        /// 一般错误返回-1.</returns>
        public int Inventory_AFI(
            int timeOut,
            int antennaID,
            string afi,
            ref List<String> uid,
            ref List<String> dsfid,
            ref List<String> manufacturer,
            ref List<String> antennaid
            )
        {
            // This overload takes timeOut, antennaID and afi first, then the four lists. As in the
            // Inventory ref overload, the lists are replaced with new empty lists before dispatch,
            // so they come back empty on failure.
            uid = new List<string>();
            dsfid = new List<string>();
            manufacturer = new List<string>();
            antennaid = new List<string>();
            try
            {
                List<TagInfoEntity> msg = new List<TagInfoEntity>();
                int resultCode = -1;
                if (hFReader.IsConnected)
                {
                    resultCode = hFReader.Inventory_AFI(afi, out msg, antennaID, timeOut);
                }
                else if (hFReaderTcpClient.IsConnected)
                {
                    resultCode = hFReaderTcpClient.Inventory_AFI(afi, out msg, antennaID, timeOut);
                }
                // Entry i of each list belongs to the same tag. With no link open, msg is still
                // the empty list, so -1 comes back with four empty lists. A null msg from a
                // transport becomes -9.
                foreach (var item in msg)
                {
                    uid.Add(item.TagUID);
                    dsfid.Add(item.DSFID);
                    manufacturer.Add(item.Manufacturer);
                    antennaid.Add(item.AntennaID);
                }
                return resultCode;
            }
            catch (Exception ex)
            {
                if (ex.Message.Contains("端口被关闭"))
                {
                    return -1;
                }
                return -9;
            }
        }
        /// <summary>
        /// 寻卡  多块
        /// </summary>
        /// <param name="blockIndex">起始块地址</param>
        /// <param name="blockCount">块个数</param>
        /// <param name="tagBlockInfo">标签块数据信息</param>
        /// <param name="antennaID">天线号（0 ~ 7）</param>
        /// <param name="timeOut">超时时间</param>
        /// <returns>读取错误时，返回异常；
        /// 成功返回 0；
        /// 端口不存在返回-2；
        /// 端口打开异常返回-3；
        /// 一般错误返回-1.</returns>
        public int InventoryMultipleBlocks(int blockIndex, int blockCount, out List<TagBlockInfo> tagBlockInfo, int antennaID = 0, int timeOut = 3000)
        {
            // Cleared first for the no-link and exception paths. On success the transport's list
            // replaces it.
            tagBlockInfo = null;
            try
            {
                if (hFReader.IsConnected)
                {
                    return hFReader.InventoryMultipleBlocks(blockIndex, blockCount, out tagBlockInfo, antennaID, timeOut);
                }
                if (hFReaderTcpClient.IsConnected)
                {
                    return hFReaderTcpClient.InventoryMultipleBlocks(blockIndex, blockCount, out tagBlockInfo, antennaID, timeOut);
                }
                return -1;
            }
            catch (Exception ex)
            {
                if (ex.Message.Contains("端口被关闭"))
                {
                    return -1;
                }
                return -9;
            }
        }
        #endregion

        #region 通讯、解析
        /// <summary>
        /// 关闭串口。
        /// </summary>
        /// <returns></returns>
        public int ClosePort()
        {
            try
            {
                // Closes only the serial reader. A TCP connection stays open, and Com keeps
                // referring to the last port object.
                hFReader.Close();
                return 0;
            }
            catch (Exception)
            {
                return -1;
            }
        }


        /// <summary>
        /// 解析接收的到数据。
        /// </summary>
        /// <param name="data">接收的到数据</param>
        /// <param name="extParam">参数扩展</param>
        /// <returns></returns>
        internal static object ParseReceiveData(byte[] data, object extParam = null)
        {
            #region "通讯--设置参数"
            // Only frames whose bytes 0 to 2 are DD 11 EF and whose byte 4 is 00 are recognised;
            // byte 3 is not examined. An array shorter than seven bytes can throw
            // IndexOutOfRangeException before or during this test.
            if (data[0] == 0xDD && data[1] == 0x11 && data[2] == 0xEF && data[4] == 0x00)
            {
                // Byte 5 selects the case, and only 00 is handled. There, a byte 6 of 0x59 yields
                // ResultCodeEnum.Success and any other byte yields a boxed false, so callers must
                // type-test the returned object.
                switch (data[5])
                {
                    case 0x00:
                        if (data[6] == 0x59)
                        {
                            return ResultCodeEnum.Success;
                        }
                        else
                        {
                            return false;
                        }
                    default:
                        //一般错误
                        break;
                }
            }
            #endregion
            // Every unrecognised frame ends here with an exception, including a matching preamble
            // whose byte 5 is not 00, rather than with a return code.
            throw new Exception("无法解析读写器的响应数据，前导码错误。");
        }

        /// <summary>
        /// 返回数据的CRC校验码
        /// </summary>
        /// <param name="data">通讯内容</param>
        /// <param name="recdata">反馈内容</param>
        /// <returns></returns>
        public static byte[] ReturnCRCData(string data, out string recdata)
        {
            // The decoded frame must already include two trailing placeholder bytes, which are
            // overwritten below. It must also be at least two bytes long, or the index writes
            // below throw.
            byte[] Data = Tool.Converter.HexStringToByteArray(data);
            // The CRC covers every byte except the final two. A six-byte frame, for example, has
            // its CRC computed over bytes 0 to 3 and written into bytes 4 and 5, in the order
            // GetCRC returns them.
            byte[] CRCByte = Tool.Converter.GetCRC(Data.Take(Data.Length - 2).ToArray());
            Data[Data.Length - 2] = CRCByte[0];
            Data[Data.Length - 1] = CRCByte[1];
            // recdata is the same frame re-encoded as hex and includes the new CRC. The returned
            // byte array and recdata therefore always describe identical content.
            recdata = Tool.Converter.ByteArrayToHexString(Data);
            return Data;
        }
        #endregion

        #region 返回执行状态
        /// <summary>
        /// 返回执行状态
        /// </summary>
        /// <param name="result">状态信息代码</param>
        /// <returns>
        /// 状态信息代码 	文本描述
        /// 40 	成功
        /// -6 	返回长度错误
        /// -5 	获取随机数错误
        /// -4 	标签已被锁
        /// -3 	场内无标签
        /// -2 	不支持指令
        /// -7 	发射功率不足，无法识别标签！
        /// -8 	标签不存在！
        /// -9 	异常，请重启设备！
        /// 0/59 	操作成功
        /// 41 	Command Code 错误，不支持指令时会返回此值
        /// 42 	传入参数不正确/被操作的扇区不正确
        /// 43 	选择标签失败
        /// 44 	数据传输错误，如果操作块时读出的数据有错会返回此值
        /// 45 	超出数据物理地址范围
        /// 46 	数据块已锁定,无法重写
        /// 47 	数据块锁定失败
        /// 48 	标签通讯错误/接收标签响应超时
        /// 49 	操作块时，标签可能不能正常工作
        /// 50 	没有密码验证信息，读写器工作异常
        /// 51 	标签在接收完命令后不回应。检查标签是否支持此命令
        /// 90 	不支持指令
        /// 94 	场内无标签
        /// 96 	场内有多张标签
        /// 97 	标签已被锁
        /// 98 	获取随机数错误
        /// 99 	密码验证错误
        /// 9A 	读写或操作标签时，读取标签数据出现错误
        /// 9B 	操作块时，标签无法写入数据
        /// 9C 	操作块时，标签可能不能正常工作
        /// 9D 	没有采集到有效数据
        /// 9E 	验证密码时，标签不能正确响应
        /// 9F 	操作块时，标签无法锁定
        /// A0 	操作块时，标签可能不能正常工作
        /// A1 	Possible Authentication Failure
        /// A2 	保留
        /// A3 	保留
        /// A4 	保留
        /// A5 	读EAS状态时，标签无EAS 
        /// A6 	保留
        /// A7 	保留
        /// A8 	保留
        /// A9 	读取EAS状态时，标签数据出错
        /// AA 	保留
        /// AB 	保留
        /// 其他 	读卡失败</returns>
        public string ResultAnalysed(int result)
        {
            // Turns a method return code into display text. Both 0 and 59 map to the success
            // message. Every other code not listed, including -1, -9 and positive reader status
            // values other than 59, falls to the generic failure text.
            switch (result)
            {
                case -7:
                    return "[0x58] 环境噪音过大，无法识别标签！";
                case 59:
                case 0:
                    return "[0x59] 操作成功！";
                case -2:
                    return "[0x90] 不支持指令！";
                case -4:
                    return "[0x97] 标签已被锁！";
                case -6:
                    return "[0x99] 密码验证错误！";
                case -5:
                    return "[0x98] 获取随机数错误！";
                case -3:
                    return "[0x94] 场内无标签！";
                default:
                    return "操作失败！";
            }
        }
        #endregion
    }
}
