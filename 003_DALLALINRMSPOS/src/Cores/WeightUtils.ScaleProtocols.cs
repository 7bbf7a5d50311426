/*
 * Decodes weighing-scale serial output for several brands into the Weight and Status properties,
 * and sends zero and tare commands to the scale. Receive handlers append incoming chunks to the
 * shared serialBytes buffer, resynchronise it on header or acknowledgement bytes, and pass a
 * complete frame to a matching do* parser; a frame is recognised by fixed header and trailer bytes
 * or by an exact length. Parsers turn the weight text or hex into a decimal, apply a unit factor,
 * choose Status from the sign and any status field, then set Weight, and both setters broadcast a
 * message event. ClearZero and PeelSkin pick a command path by the configured brand and return
 * whether the send succeeded, while the PBX-V reply handlers write the same result fields later.
 * TestBalance routes a scale type string to a per-type test routine.
 */
using Microsoft.Extensions.DependencyInjection;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Common.Log;
using DALLALIN.RMS.Common.ResourceUtils;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.Infrastructure.ConfigManage;
using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;


namespace DALLALIN.RMS.POS.Cores
{
    public partial class WeightUtils
    {
        /// <summary>
        /// PS-1X系列 查询失败重试次数
        /// </summary>
        private readonly int ps1xMaxErrorTimes = 5;

        /// <summary>
        /// DBG系列 查询失败重试次数
        /// </summary>
        private readonly int dbgMaxErrorTimes = 20;

        byte[] adspSerialBytes = new byte[0];

        /// <summary>
        /// Reassembly buffer shared by the receive handlers below. It is always replaced with a new
        /// array, never changed in place, and is reset to empty when a frame completes or the
        /// stream has to resynchronise.
        /// </summary>
        byte[] serialBytes = new byte[0];
        /// <summary>
        /// 顶尖PBX系列
        /// </summary>
        /// <param name="n"></param>
        private void doPBX_V(byte[] n)
        {
            //Start1
            if (serialBytes.Length >= 22 && serialBytes[20] == (byte)0X0A && serialBytes[21] == (byte)0X0D)
            {
                //整数部分
                string intPart = Encoding.Default.GetString(serialBytes.Take(2).ToArray()).Trim();
                // Runs only when at least 22 bytes are buffered and bytes 20–21 are 0x0A 0x0D. It
                // reads the shared buffer: bytes 0–1 are the integer text and bytes 2–4 the
                // fraction text, and a blank part becomes "0" so the concatenation below still
                // parses.
                if (string.IsNullOrEmpty(intPart))
                {
                    intPart = "0";
                }
                string floatpart = Encoding.Default.GetString(serialBytes.Skip(2).Take(3).ToArray()).Trim();
                if (string.IsNullOrEmpty(floatpart))
                {
                    floatpart = "0";
                }

                // The two texts are joined and divided by 100. For example, "12" and "345" give
                // 12345 / 100 = 123.45, and blank parts give "00", which is 0 and makes the status
                // 待称重.
                decimal temp = TryConvertUtil.ToDecimal(intPart + floatpart) / 100;
                if (temp == decimal.Zero)
                {
                    Status = WeightStatusEnum.待称重;
                }
                else if (temp < 0)
                {
                    Status = WeightStatusEnum.负载;
                }
                else
                {
                    Status = WeightStatusEnum.稳定;
                }
                // Status is assigned before Weight, so listeners receive the status event first.
                Weight = decimal.Round(temp, 3);
            }
            //End1
        }
        /// <summary>
        /// 顶尖PBX系列
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Port_DataReceived_PBX_V(object? sender, SerialPortEventArgs e)
        {
            // The counter is reset on every callback, including empty chunks and command replies,
            // before any other check.
            this.ps1xQueryTimes = 0;

            byte[] bytes = e.ReceivedBytes;
            if (bytes.Length == 0)
            {
                return;
            }

            #region 去皮返回与清零返回
            // A chunk holding 0x3C ('<') is treated as a reply to a zero or tare command rather
            // than as weight data.
            if (bytes.Contains((byte)0X3C)) //发送的去皮或清零命令返回结果
            {
                // FindIndex cannot return -1 here because Contains already matched, so temp starts
                // exactly at the first '<'.
                byte[] temp = bytes.Skip(Array.FindIndex(bytes, b => b == '<')).ToArray();
                if (temp.Length >= 8)
                {
                    // The byte after '<' tells which command the reply answers; a reply of 8 or
                    // more bytes with any other letter still clears the buffer without setting a
                    // result.
                    byte cmdFlag = temp[1];
                    if (cmdFlag == (byte)0X5A) //Z 清0
                    {
                        ClearClearZeroResult(temp);
                    }
                    else if (cmdFlag == (byte)0X54) //T 去皮
                    {
                        ClearPeelSkin(temp);
                    }
                    // After a complete reply the buffer is emptied, so any partial weight frame
                    // gathered before it is dropped.
                    serialBytes = null;
                    serialBytes = new byte[0];
                    return;
                }
                else
                {
                    // A reply shorter than 8 bytes is appended whole, including bytes before the
                    // '<'. Nothing is parsed until a later chunk arrives.
                    serialBytes = serialBytes.Concat(bytes).ToArray();
                    return;
                }
            }
            #endregion

            // A chunk starting with 0x01 begins a new weight frame, so earlier leftovers are
            // discarded.
            if (bytes[0] == (byte)0X01)
            {
                serialBytes = null;
                serialBytes = new byte[0];
            }

            serialBytes = serialBytes.Concat(bytes).ToArray();
            // A PBX frame is at least 15 bytes, with 0x01 0x02 at positions 0–1 and 0x03 0x04 at
            // positions 13–14.
            if (serialBytes.Length >= 15)
            {
                if (serialBytes[0] == (byte)0X01 && serialBytes[1] == (byte)0X02 && serialBytes[13] == (byte)0X03 && serialBytes[14] == (byte)0X04)
                {
                    try
                    {
                        // doPBX checks the same framing again and catches its own exceptions. The
                        // catch here only covers failures it lets escape.
                        doPBX(serialBytes);
                    }
                    catch (Exception ex)
                    {

                        LogUtil.Error(ex, "顶尖PBX称重异常");
                    }
                }
            }
            // Any buffer of 15 or more bytes is cleared whether or not it parsed, so a misaligned
            // frame is dropped instead of growing without limit.
            if (serialBytes.Length >= 15)
            {
                serialBytes = null;
                serialBytes = new byte[0];
            }
        }

        /// <summary>
        /// 顶尖PBX系列
        /// </summary>
        /// <returns></returns>
        private void doPBX(byte[] n)
        {
            try
            {
                // Frame layout: byte 2 is a one-character status, bytes 3–9 are the weight text
                // and bytes 10–11 are the unit. Spaces in the weight text are removed and commas
                // become dots, so " 1,250" is read as 1.250.
                if (n.Length >= 15 && n[0] == (byte)0X01 && n[1] == (byte)0X02 && n[13] == (byte)0X03 && n[14] == (byte)0X04)
                {
                    //状态位判断
                    string ZT = Encoding.Default.GetString(n.Skip(2).Take(1).ToArray());
                    // 取单位
                    string unit = Encoding.Default.GetString(n.Skip(10).Take(2).ToArray());
                    //取重量
                    decimal wn = TryConvertUtil.ToDecimal(Encoding.Default.GetString(n.Skip(3).Take(7).ToArray()).Replace(" ", string.Empty).Replace(",", "."));
                    // Weight in the scale's unit is turned into the value that is stored. For
                    // example, G 500 gives 0.5, KG 1.25 stays 1.25, TJ 2 gives 1.2, SJ 3 gives
                    // 1.5, LB 10 gives 4.54, and an unknown unit is kept as read.
                    decimal tempWn = 0M;
                    switch (unit.Trim().ToUpper())
                    {
                        case "G":
                            tempWn = wn / 1000M;
                            break;
                        case "KG":
                            tempWn = wn;
                            break;
                        case "TJ":
                            tempWn = wn * 0.6M;
                            break;
                        case "TL":
                            // TL multiplies by 37.5 and then divides by 500, so TL 10 gives 375 /
                            // 500 = 0.75.
                            tempWn = wn * 37.5M / 500;
                            break;
                        case "SJ":
                            tempWn = wn / 2;
                            break;
                        case "LB":
                            tempWn = wn * 0.454M;
                            break;
                        default:
                            tempWn = wn;
                            break;
                    }

                    // The sign wins over the status character: zero is always 待称重 and a negative
                    // value is always 负载, even when the scale reports S, U or F.
                    if (tempWn == decimal.Zero)
                    {
                        Status = WeightStatusEnum.待称重;
                    }
                    else if (tempWn < 0)
                    {
                        Status = WeightStatusEnum.负载;
                    }
                    else
                    {
                        // 解析状态
                        switch (ZT)
                        {
                            // Only a positive weight reaches this switch. S maps to 稳定, U to 称重中,
                            // F to 超载, and any other character to 异常.
                            case "S":
                                Status = WeightStatusEnum.稳定;
                                break;
                            case "U":
                                Status = WeightStatusEnum.称重中;
                                break;
                            case "F":
                                Status = WeightStatusEnum.超载;
                                break;
                            default:
                                Status = WeightStatusEnum.异常;
                                break;
                        }
                    }
                    // The result is rounded to three decimal places before it is published through
                    // the Weight setter.
                    Weight = decimal.Round(tempWn, 3);
                }
            }
            catch (Exception ex)
            {

                LogUtil.Error(ex, "pbx接收数据处理异常");
            }
        }

        /// <summary>
        /// 发送清0命令
        /// </summary>
        private bool ClearZeroPBX()
        {
            // The result is reset first, so a null port, a closed port or an exception all return
            // false.
            _clearZeroResult = false;
            try
            {
                if (serialPort != null)
                {
                    if (!serialPort.IsOpen)
                    {
                        // If the port is closed it is opened with the configured port and baud,
                        // plus the fixed strings "8", "1" and "0" as they stand.
                        serialPort.Open(steelyardParam.Port, steelyardParam.Baud.ToString(), "8", "1", "0");
                    }
                    // On success, the outgoing buffer is discarded and the zero command bytes are
                    // written. The stored result is whatever Send reports, not an acknowledgement
                    // from the scale.
                    if (serialPort.IsOpen)
                    {

                        //清除输出缓冲区
                        serialPort.DiscardOutBuffer();
                        //发送指令
                        _clearZeroResult = serialPort.Send(new byte[] { 85, 170, 2, 4, 6 });
                    }
                    else
                    {
                        LogUtil.Error("清零失败：未打开端口");
                    }
                }

            }
            catch (Exception ex)
            {
                LogUtil.Error(ex, "清零异常");
            }
            finally
            {
                // Even after an exception, the method tries once more to leave the port open. A
                // failure here is not inside the try, so it propagates to the caller.
                if (serialPort != null && !serialPort.IsOpen)
                {
                    serialPort.Open(steelyardParam.Port, steelyardParam.Baud.ToString(), "8", "1", "0");
                }
            }
            // For the PBX brand no reply handler is shown to change this field, so the value
            // returned is the send outcome.
            return _clearZeroResult;
        }
        //顶尖PBX-V
        /// <summary>
        /// 处理清0命令返回结果
        /// </summary>
        /// <param name="n"></param>
        private void ClearClearZeroResult(byte[] n)
        {
            // A zero reply counts as success when it is at least 8 bytes, starts with '<' 'Z', and
            // byte 6 is 0x0D or 0x0E. Anything else, including a short reply, sets false.
            if (n.Length >= 8 && n[0] == (byte)0X3C && n[1] == (byte)0X5A) //<Z ...
            {
                if (n[6] == (byte)0XD || n[6] == (byte)0XE)
                {
                    _clearZeroResult = true;
                }
                else//返回结果 !  错误
                {
                    _clearZeroResult = false;
                }
            }
            else
            {
                _clearZeroResult = false;
            }
        }

        public async Task<bool> ClearZero()
        {
            // The configured brand selects the PBX or PBX-V command path.
            if (steelyardParam.Name == SteelyardBrandEnum.顶尖PBX)
            {
                return ClearZeroPBX();
            }
            else if (steelyardParam.Name == SteelyardBrandEnum.顶尖PBX_V)
            {
                return await ClearZeroPBX_V();
            }
            // Other brands return false without touching the port or the result field.
            return false;
        }

        /// <summary>
        /// 顶尖PBX-V系列
        /// 发送清0命令
        /// </summary>
        private async Task<bool> ClearZeroPBX_V()
        {
            // Same open, send and reopen sequence as ClearZeroPBX, but with the PBX-V command
            // bytes.
            _clearZeroResult = false;
            try
            {
                if (serialPort != null)
                {
                    if (!serialPort.IsOpen)
                    {
                        serialPort.Open(steelyardParam.Port, steelyardParam.Baud.ToString(), "8", "1", "0");
                    }
                    if (serialPort.IsOpen)
                    {
                        //清除输出缓冲区
                        serialPort.DiscardOutBuffer();

                        //发送指令
                        // 获取当前智能键盘启用参数
                        var isKeysEnabled = AppEnvironment.GetConfig<bool>(ConfigurationKeysConsts.PosSettingKeys, out var err);
                        if (isKeysEnabled)
                        {
                            _clearZeroResult = serialPort.Send(new byte[] { 60, 90, 13 });
                        }
                        else
                        {
                            _clearZeroResult = serialPort.Send(new byte[] { 60, 90, 13 });
                        }
                    }
                    else
                    {
                        LogUtil.Error("清零失败：未打开端口");
                    }
                }

            }
            catch (Exception ex)
            {
                LogUtil.Error(ex, "清零异常");
            }
            finally
            {
                if (serialPort != null && !serialPort.IsOpen)
                {
                    serialPort.Open(steelyardParam.Port, steelyardParam.Baud.ToString(), "8", "1", "0");
                }
            }
            // This returns the send outcome immediately. The scale's '<Z' reply is handled later
            // by ClearClearZeroResult, which overwrites the same field after this method has
            // already returned.
            return _clearZeroResult;
        }
        private void clearZeroResul_V(byte[] bytes)
        {
            // Applies the same '<' 'Z' and byte-6 test as ClearClearZeroResult to
            // _clearZeroResult.
            if (bytes.Length >= 8 && bytes[0] == (byte)0X3C && bytes[1] == (byte)0X5A) //<Z ...
            {
                if (bytes[6] == (byte)0XD || bytes[6] == (byte)0XE)
                {
                    _clearZeroResult = true;
                }
                else//返回结果 !  错误
                {
                    _clearZeroResult = false;
                }
            }
            else
            {
                _clearZeroResult = false;
            }
        }

        public async Task<bool> PeelSkin()
        {
            // The brand dispatch mirrors ClearZero; brands other than PBX and PBX-V return false
            // without sending anything.
            if (steelyardParam.Name == SteelyardBrandEnum.顶尖PBX)
            {
                return PeelSkinPBX();
            }
            else if (steelyardParam.Name == SteelyardBrandEnum.顶尖PBX_V)
            {
                return await PeelSkinPBX_V();
            }
            return false;
        }

        /// <summary>
        /// 顶尖PBX-V系列
        /// 去皮
        /// </summary>
        private async Task<bool> PeelSkinPBX_V()
        {
            // The result is reset first, so a null port, a closed port or an exception all return
            // false.
            _peelSkinResult = false;
            try
            {
                if (serialPort != null)
                {
                    if (!serialPort.IsOpen)
                    {
                        serialPort.Open(steelyardParam.Port, steelyardParam.Baud.ToString(), "8", "1", "0");
                    }
                    // The outgoing buffer is discarded before the PBX-V tare command is written,
                    // and the result reflects only the write.
                    if (serialPort.IsOpen)
                    {
                        //清除输出缓冲区
                        serialPort.DiscardOutBuffer();
                        //发送指令
                        _peelSkinResult = serialPort.Send(new byte[] { 60, 84, 13 });
                    }
                    else
                    {
                        LogUtil.Error("去皮失败：未打开端口");
                    }
                }

            }
            catch (Exception ex)
            {
                LogUtil.Error(ex, "去皮异常");
            }
            finally
            {
                if (serialPort != null && !serialPort.IsOpen)
                {
                    serialPort.Open(steelyardParam.Port, steelyardParam.Baud.ToString(), "8", "1", "0");
                }
            }
            // The later '<T' reply is handled by ClearPeelSkin, which may change _peelSkinResult
            // after this value is returned.
            return _peelSkinResult;
        }

        /// <summary>
        /// 发送去皮命令
        /// </summary>
        private bool PeelSkinPBX()
        {
            _peelSkinResult = false;
            try
            {
                if (serialPort != null)
                {
                    if (!serialPort.IsOpen)
                    {
                        serialPort.Open(steelyardParam.Port, steelyardParam.Baud.ToString(), "8", "1", "0");
                    }
                    // The PBX tare command is sent without first discarding the outgoing buffer,
                    // unlike the PBX-V path.
                    if (serialPort.IsOpen)
                    {
                        //发送指令
                        _peelSkinResult = serialPort.Send(new byte[] { 0X55, 0XAA, 0X02, 0X03, 0X05 });
                    }
                    else
                    {
                        LogUtil.Error("去皮失败：未打开端口");
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex, "去皮异常");
            }
            finally
            {
                // Just like the zero path, a reopen failure in finally is not caught and reaches
                // the caller.
                if (serialPort != null && !serialPort.IsOpen)
                {
                    serialPort.Open(steelyardParam.Port, steelyardParam.Baud.ToString(), "8", "1", "0");
                }
            }

            return _peelSkinResult;
        }

        /// <summary>
        /// 顶尖PBX-V系列
        /// 处理去皮命令返回结果
        /// </summary>
        /// <param name="n"></param>
        private void ClearPeelSkin(byte[] n)
        {
            // A tare reply counts as success when it is at least 8 bytes, starts with '<' 'T', and
            // byte 6 is 0x0D or 0x0E. Anything else sets false.
            if (n.Length >= 8 && n[0] == (byte)0X3C && n[1] == (byte)0X54) //<T ...
            {
                if (n[6] == (byte)0XD || n[6] == (byte)0XE)
                {
                    _peelSkinResult = true;
                }
                else//返回结果 !  错误
                {
                    _peelSkinResult = false;
                }
            }
            else
            {
                _peelSkinResult = false;
            }
        }

        private void peelSkinResul_V(byte[] bytes)
        {
            // Applies the same test as ClearPeelSkin to _peelSkinResult.
            if (bytes.Length >= 8 && bytes[0] == (byte)0X3C && bytes[1] == (byte)0X54) //<T ...
            {
                if (bytes[6] == (byte)0XD || bytes[6] == (byte)0XE)
                {
                    _peelSkinResult = true;
                }
                else//返回结果 !  错误
                {
                    _peelSkinResult = false;
                }
            }
            else
            {
                _peelSkinResult = false;
            }
        }

        /// <summary>
        /// 顶尖PS-1X系列
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Port_DataReceived_PS1X(object? sender, SerialPortEventArgs e)
        {
            // Any callback resets the counter, including an empty chunk and a one-byte
            // acknowledgement.
            this.ps1xQueryTimes = 0;

            byte[] bytes = e.ReceivedBytes;
            if (bytes.Length == 0) { return; }
            // A single 0x06 or 0x15 byte answers a sent command, so the partial buffer is thrown
            // away. Any other single byte is treated as frame data.
            if (bytes.Length == 1)
            {
                if (bytes[0] == (byte)0X06 || bytes[0] == (byte)0X15) //发送命令成功或失败
                {
                    serialBytes = null;
                    serialBytes = new byte[0];
                }
                else
                {
                    serialBytes = serialBytes.Concat(bytes).ToArray();
                }
            }
            else
            {
                // The chunk is trimmed to start at the first 0x01. If it holds no 0x01, FindIndex
                // returns -1 and Skip(-1) skips nothing, so the whole chunk is appended.
                byte[] temp = bytes.Skip(Array.FindIndex(bytes, b => b == 0X01)).ToArray();
                serialBytes = serialBytes.Concat(temp).ToArray();
            }

            // Same 15-byte framing as PBX: 0x01 0x02 at the start and 0x03 0x04 at positions
            // 13–14.
            if (serialBytes.Length >= 15 && serialBytes[0] == (byte)0X01 && serialBytes[1] == (byte)0X02 && serialBytes[13] == (byte)0X03 && serialBytes[14] == (byte)0X04)
            {
                try
                {
                    doPS1X(serialBytes);
                }
                catch (Exception ex)
                {
                    LogUtil.Error(ex, "顶尖PS1X称重异常");
                }
                finally
                {
                    // The buffer is emptied after every framed attempt, even when parsing throws.
                    serialBytes = null;
                    serialBytes = new byte[0];
                }
            }
            // A buffer longer than 45 bytes that never formed a frame is dropped to resynchronise.
            if(serialBytes.Length > 45)
            {
                serialBytes = null;
                serialBytes = new byte[0];
            }
        }

        /// <summary>
        /// 顶尖PS-1X系列
        /// </summary>
        /// <returns></returns>
        private void doPS1X(byte[] n)
        {
            // Same layout and unit factors as doPBX, with status byte 2, weight bytes 3–9 and unit
            // bytes 10–11.
            if (n.Length >= 15 && n[0] == (byte)0X01 && n[1] == (byte)0X02 && n[13] == (byte)0X03 && n[14] == (byte)0X04)
            {
                //状态位判断
                string ZT = Encoding.Default.GetString(n.Skip(2).Take(1).ToArray());
                // 取单位
                string unit = Encoding.Default.GetString(n.Skip(10).Take(2).ToArray());
                //取重量
                decimal wn = TryConvertUtil.ToDecimal(Encoding.Default.GetString(n.Skip(3).Take(7).ToArray()).Replace(" ", string.Empty).Replace(",", "."));
                decimal tempWn = 0M;
                switch (unit.Trim().ToUpper())
                {
                    case "G":
                        tempWn = wn / 1000M;
                        break;
                    case "KG":
                        tempWn = wn;
                        break;
                    case "TJ":
                        tempWn = wn * 0.6M;
                        break;
                    case "TL":
                        tempWn = wn * 37.5M / 500;
                        break;
                    case "SJ":
                        tempWn = wn / 2;
                        break;
                    case "LB":
                        tempWn = wn * 0.454M;
                        break;
                }

                if (tempWn == decimal.Zero)
                {
                    Status = WeightStatusEnum.待称重;
                }
                else if (tempWn < 0)
                {
                    Status = WeightStatusEnum.负载;
                }
                else
                {
                    // 解析状态
                    switch (ZT)
                    {
                        // Only S and U are recognised, so an F status character maps to 异常 here,
                        // not 超载.
                        case "S":
                            Status = WeightStatusEnum.稳定;
                            break;
                        case "U":
                            Status = WeightStatusEnum.称重中;
                            break;
                        default:
                            Status = WeightStatusEnum.异常;
                            break;
                    }
                }
                // The result is rounded to three decimal places before it is published.
                Weight = decimal.Round(tempWn, 3);
            }
        }

       


        /// <summary>
        /// 凯士系列回调处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Port_DataReceived_Kais(object? sender, SerialPortEventArgs e)
        {
            byte[] bytes = e.ReceivedBytes;
            if (bytes.Length == 0) { return; }
            // A chunk starting with 0x0A 0x0D starts a fresh buffer; any other chunk is appended.
            if (bytes.Length > 1 && bytes[0] == (byte)0X0A && bytes[1] == (byte)0X0D)
            {
                serialBytes = new byte[0];
                serialBytes = serialBytes.Concat(bytes).ToArray();
            }
            else
            {
                serialBytes = serialBytes.Concat(bytes).ToArray();
            }
            // Parsing happens only when the buffer length matches the model exactly, 25 or 7
            // bytes. A buffer that overshoots is not parsed until a chunk with the 0x0A 0x0D
            // header restarts it, and other brands only accumulate here.
            switch (steelyardParam.Name)
            {
                case SteelyardBrandEnum.凯士PRPLUS404:
                    if (serialBytes.Length == 25)
                    {
                        doKaisPRPLUS404(serialBytes);
                    }
                    break;
                case SteelyardBrandEnum.凯士PRPLUS216:
                    if (serialBytes.Length == 7)
                    {
                        doKaisPRPLUS216(serialBytes);
                    }
                    break;
            }
        }


        /// <summary>
        /// 凯士 PRPLUS216_K 协议处理
        /// </summary>
        /// <param name="bytes"></param>
        private void doKaisPRPLUS216(byte[] bytes)
        {
            if (bytes.Length == 7 && bytes[0] == (byte)0X0A && bytes[1] == (byte)0X0D)
            {
                // The text after the two header bytes is read as grams and divided by 1000, so
                // "01250" becomes 1.250 after rounding to three places.
                decimal wn = TryConvertUtil.ToDecimal(Encoding.Default.GetString(bytes.Skip(2).Take(6).ToArray()));
                wn = decimal.Round(wn / 1000, 3);
                // Status is chosen from the sign alone, because this frame has no status field.
                if (wn == decimal.Zero)
                {
                    Status = WeightStatusEnum.待称重;
                }
                else if (wn < 0)
                {
                    Status = WeightStatusEnum.负载;
                }
                else
                {
                    Status = WeightStatusEnum.稳定;
                }
                Weight = Convert.ToDecimal(wn);
            }
        }

        /// <summary>
        /// 凯士 PRPLUS404_K 协议处理
        /// </summary>
        /// <param name="bytes"></param>
        private void doKaisPRPLUS404(byte[] bytes)
        {
            // Only bytes 2–7 are read, as a weight already in final units with no scaling or
            // rounding. For example, "01.250" gives 1.250, and the rest of the 25 bytes is
            // ignored.
            if (bytes.Length == 25 && bytes[0] == (byte)0X0A && bytes[1] == (byte)0X0D)
            {
                string steadyState = Encoding.Default.GetString(bytes.Skip(2).Take(6).ToArray());

                decimal wn = TryConvertUtil.ToDecimal(steadyState);
                // Status is chosen from the sign alone, as in the 216 parser.
                if (wn == decimal.Zero)
                {
                    Status = WeightStatusEnum.待称重;
                }
                else if (wn < 0)
                {
                    Status = WeightStatusEnum.负载;
                }
                else
                {
                    Status = WeightStatusEnum.稳定;
                }
                Weight = Convert.ToDecimal(wn);
            }
        }

        /// <summary>
        /// 映拓系列
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Port_DataReceived_DBG(object? sender, SerialPortEventArgs e)
        {
            this.ps1xQueryTimes = 0;

            byte[] bytes = e.ReceivedBytes;
            if (bytes.Length == 0) { return; }
            // A chunk starting with 0x55 0xAA starts a fresh buffer; other chunks are appended.
            if (bytes.Length > 1 && bytes[0] == (byte)0X55 && bytes[1] == (byte)0XAA)
            {
                serialBytes = new byte[0];
                serialBytes = serialBytes.Concat(bytes).ToArray();
            }
            else
            {
                serialBytes = serialBytes.Concat(bytes).ToArray();
            }
            // A frame is parsed only at exactly 10 or 18 bytes with the 0x55 0xAA header. A buffer
            // at any other length keeps growing until a new header chunk resets it.
            if (serialBytes.Length == 10 || serialBytes.Length == 18)
            {
                if (serialBytes[0] == (byte)0X55 && serialBytes[1] == (byte)0XAA)
                {
                    try
                    {
                        // BitConverter.ToString produces uppercase hex pairs joined by '-', such
                        // as "55-AA-…". doDBG splits on '-' to index the bytes.
                        string hexString = BitConverter.ToString(serialBytes, 0);//0X55, 0XAA, 0X83, 0X21, 0X31, 0X32, 0X33, 0X34,0XB, 0XD
                        doDBG(serialBytes, hexString);
                    }
                    catch (Exception ex)
                    {
                        LogUtil.Error(ex, "映拓系列称重异常");
                    }
                    finally
                    {
                        // The buffer is cleared after every parse attempt, even when parsing
                        // throws.
                        serialBytes = null;
                        serialBytes = new byte[0];
                    }
                }
            }
        }

        /// <summary>
        /// 映拓系列
        /// </summary>
        /// <returns></returns>
        private void doDBG(byte[] n, string bytesStr)
        {
            try
            {
                if (n.Length == 10 || n.Length == 18)
                {
                    if (serialBytes[0] == (byte)0X55 && serialBytes[1] == (byte)0XAA)
                    {
                        // Byte 4 is written as 8 binary digits. The last bit gives ZT "0" or "1",
                        // and a set second-to-last bit overrides ZT with "2".
                        string[] str = bytesStr.Split('-');
                        var tempString = Convert.ToString(Convert.ToInt32(str[4], 16), 2).PadLeft(8, '0');
                        string ZT = tempString.Substring(tempString.Length - 1);
                        if (tempString.Substring(tempString.Length - 2, 1) == "1")
                        {
                            ZT = "2";
                        }
                        // Bits 4–2 of byte 4 form the unit code. For example, 0x05 becomes
                        // "00000101", so ZT is "1" and DW is "001".
                        var DW = tempString.Substring(tempString.Length - 5, 3);
                        // Bytes 5–8 are joined as eight hex digits, for example "000004E2".
                        var s = string.Join("", str.Skip(5).Take(4).ToArray());
                        decimal wn = new decimal();
                        // A leading "80" marks a negative value: the remaining six hex digits are
                        // the magnitude. So "800004E2" gives -1250 / 1000 = -1.25, and "000004E2"
                        // gives 1.25.
                        if (s.Substring(0, 2) == "80")
                        {
                            wn = -int.Parse(s.Substring(2), System.Globalization.NumberStyles.HexNumber) / 1000M;//实际重量 
                        }
                        else
                        {
                            wn = int.Parse(s, System.Globalization.NumberStyles.HexNumber) / 1000M;
                        }
                        decimal tempWn = 0M;
                        // Unit codes: 000 is kept as read, 001 halves the value, 010 multiplies by
                        // 0.454, 100 multiplies by 0.028, and any other code is kept as read.
                        switch (DW)
                        {
                            case "000":
                                tempWn = wn;
                                break;
                            case "001":
                                tempWn = wn / 2;
                                break;
                            case "010":
                                tempWn = wn * 0.454M;
                                break;
                            case "100":
                                tempWn = wn * 0.028M;
                                break;
                            default:
                                tempWn = wn;
                                break;
                        }

                        // Zero and negative values set 待称重 and 负载 before ZT is looked at.
                        if (tempWn == decimal.Zero)
                        {
                            Status = WeightStatusEnum.待称重;
                        }
                        else if (tempWn < 0)
                        {
                            Status = WeightStatusEnum.负载;
                        }
                        else
                        {
                            // 解析状态
                            switch (ZT)
                            {
                                // ZT "0" maps to 稳定, "1" to 称重中 and "2" to 超载; the default case is
                                // not reachable from the bit parsing above.
                                case "0":
                                    Status = WeightStatusEnum.稳定;
                                    break;
                                case "1":
                                    Status = WeightStatusEnum.称重中;
                                    break;
                                case "2":
                                    Status = WeightStatusEnum.超载;
                                    break;
                                default:
                                    Status = WeightStatusEnum.异常;
                                    break;
                            }
                        }
                        // The result is rounded to three decimal places; parse errors above are
                        // caught and logged, leaving Weight unchanged.
                        Weight = decimal.Round(tempWn, 3);
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex, "映拓接收数据处理异常");
            }
        }



        /// <summary>
        /// Every assignment stores the value and sends WEIGHT_STATUS_CHANGE, even when the value is
        /// the same as before.
        /// </summary>
        public WeightStatusEnum Status
        {
            get => _status;
            set
            {
                _status = value;
                EventsManager.MsgEvent.Send("WEIGHT_STATUS_CHANGE", _status);
            }
        }

        /// <summary>
        /// Status stays 未启用 until the first frame is parsed.
        /// </summary>
        WeightStatusEnum _status = WeightStatusEnum.未启用;

        /// <summary>
        /// Every assignment stores the value and sends WEIGHT_CHANGED, which the parsers always do
        /// after setting Status.
        /// </summary>
        public decimal Weight
        {
            get => _weight;
            set
            {
                _weight = value;
                EventsManager.MsgEvent.Send("WEIGHT_CHANGED", _weight);
            }
        }

        decimal _weight = 0.000M;

        private static object _lock = new object();
        private static bool _isQuerying = false;

        private static WeightUtils _instance = null;
        static System.Threading.CancellationTokenSource cancellationToken = null;
        #region 静态 测试地磅：OpenBalancePort

        /// <summary>
        /// 测试地磅-连接端口
        /// </summary>
        /// <param name="balanceType"></param>
        /// <param name="balancePort"></param>
        /// <param name="balanceBaudRate"></param>
        /// <returns></returns>
        public static async Task TestBalance(string balanceType, string balancePort, string balanceBaudRate, AlertDialog alertDialog)
        {
            // The scale type is matched by exact string. A type that matches none of these does
            // nothing and returns a completed task.
            if (balanceType == "miritix-PBX")
            {
                await TestBalancePBX1(balanceType, balancePort, balanceBaudRate, alertDialog);
            }
            else if (balanceType == "miritix-PBX-V")
            {
                await TestBalancePBX2(balanceType, balancePort, balanceBaudRate, alertDialog);
            }
            else if (balanceType == "miritix-PS-1X")
            {
                await TestBalancePS1X(balanceType, balancePort, balanceBaudRate, alertDialog);
            }
            else if (balanceType == "东辉-DBG")
            {
                await TestBalanceDBG(balanceType, balancePort, balanceBaudRate, alertDialog);
            }
            else if (balanceType == "洲菱" || balanceType == "凯士PRPLUS404" || balanceType == "凯士PRPLUS216" || balanceType == "奥地利海瑟")
            {
                // Four type names share the same test routine.
                await TestBalanceKais(balanceType, balancePort, balanceBaudRate, alertDialog);
            }
        }
        #endregion
    }

}
