/*
 * Zeroes a connected scale and shuts down its connection, choosing what to do from the brand value
 * in steelyardParam. ClearZeroAsync may pause the timer and await a brand-specific helper. The
 * shown helpers open the shared serialPort if needed and write a fixed five-byte command up to
 * three times. They report through the shared _clearZeroResult field, which ClearZeroAsync
 * returns. CancelCancellationTokenAsync cancels and drops the token, then, depending on brand,
 * stops and disposes the timer, detaches that brand's receive handler, closes serialPort and sets
 * it to null, and finally clears StartingFlag.
 */
using BootstrapBlazor.Components;
using Microsoft.Extensions.DependencyInjection;
using DALLALIN.RMS.Common.Cache;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Common.Log;
using DALLALIN.RMS.IBusinessLogic.POS;
using DALLALIN.RMS.Models.Models.POS;
using System.Threading.Tasks;
using Newtonsoft.Json;
using DALLALIN.RMS.POS.Components;

namespace DALLALIN.RMS.POS.Cores
{
    public partial class WeightUtils
    {
        /// <summary>
        /// Returns true only when a helper leaves _clearZeroResult true. A null steelyardParam, the
        /// brands in the first two case groups and any brand with no case all yield false, because
        /// the switch has no default and the field was reset first.
        /// </summary>
        public async Task<bool> ClearZeroAsync()
        {
            // Reset first so that a value left by an earlier call cannot be returned when the
            // selected case never writes the field.
            _clearZeroResult = false;
            try
            {
                if (steelyardParam == null)
                {
                    _clearZeroResult = false;
                    return _clearZeroResult;
                }

                switch (steelyardParam.Name)
                {
                    // These brands have no zeroing command here, so they report false without
                    // touching the port or the timer.
                    case SteelyardBrandEnum.迪宝G系列:
                    case SteelyardBrandEnum.大华地磅:
                    case SteelyardBrandEnum.大华ACS一30Ab:
                    case SteelyardBrandEnum.大华TCS一300Ab:
                    case SteelyardBrandEnum.建宇tcs一15:
                        _clearZeroResult = false;
                        break;
                    case SteelyardBrandEnum.大华ACS:
                        _clearZeroResult = false;
                        break;
                    case SteelyardBrandEnum.顶尖PS1X:
                        // The timer is stopped around the awaited zeroing and started again
                        // afterwards. Only this case assigns the helper's return value directly.
                        timer.Stop();
                        _clearZeroResult = await ClearZeroResultAsync();
                        timer.Start();
                        break;
                    case SteelyardBrandEnum.顶尖PBX:
                    case SteelyardBrandEnum.顶尖PBX一秤主动发:
                    case SteelyardBrandEnum.顶尖OS2:
                        timer.Stop();
                        // The Task<bool> result is ignored. This helper stores the same value in
                        // _clearZeroResult, and that field is what the method returns at the end.
                        await TestTopOS2WeightAsync();
                        timer.Start();
                        break;
                    case SteelyardBrandEnum.耐克斯ADSP:
                        timer.Stop();
                        // As with the case above, the returned value is whatever _clearZeroResult
                        // holds once this call completes.
                        await TestNaikeWeightAsync();
                        timer.Start();
                        break;
                    case SteelyardBrandEnum.映拓:
                        timer.Stop();
                        await TestYintuoWeightAsync();
                        timer.Start();
                        break;
                }
            }
            catch (Exception ex)
            {
                // 异常不影响主业务
                LogUtil.Error(ex, "清零异常");
            }

            return _clearZeroResult;
        }

        /// <summary>
        /// Makes sure serialPort is open, clears its outbound buffer, then sends one fixed command
        /// up to three times, 100 ms apart. Each resend happens only if the previous Send returned
        /// true, and the result is the third Send's outcome. For example, if the first send
        /// succeeds and the second fails, the method returns false after a single 100 ms pause,
        /// with no third write.
        /// </summary>
        private async Task<bool> ClearZeroResultAsync()
        {
            _clearZeroResult = false;
            try
            {
                // With no port object there is nothing to send. The finally block also checks for
                // null, so it skips reopening.
                if (serialPort == null)
                {
                    return _clearZeroResult;
                }

                if (!serialPort.IsOpen)
                {
                    // Opens with the configured port name and baud rate, passing the baud as text
                    // because Open takes string settings. The remaining settings are the same
                    // fixed values in every helper.
                    serialPort.Open(steelyardParam.Port, steelyardParam.Baud.ToString(), "8",
                        "1", "0", "None", null, null);
                }

                // Checked again after the open attempt. If the port is still closed, the error is
                // logged and the result stays false.
                if (serialPort.IsOpen)
                {
                    // Discards anything still queued for output before the command is written.
                    serialPort.DiscardOutBuffer();

                    // 发送清零指令
                    if (serialPort.Send(new byte[] { 0x7E, 0x00, 0xE4, 0x9A, 0x7F }))
                    {
                        await Task.Delay(100);
                        if (serialPort.Send(new byte[] { 0x7E, 0x00, 0xE4, 0x9A, 0x7F }))
                        {
                            await Task.Delay(100);
                            _clearZeroResult = serialPort.Send(new byte[] { 0x7E, 0x00, 0xE4, 0x9A, 0x7F });
                        }
                    }
                }
                else
                {
                    LogUtil.Error("清零失败：未打开端口");
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex, "清零异常");
            }
            finally
            {
                // Runs after success, failure or a caught exception and tries to leave the port
                // open. An exception thrown by this Open is not caught here and propagates to the
                // caller; ClearZeroAsync logs it.
                if (serialPort != null && !serialPort.IsOpen)
                {
                    serialPort.Open(steelyardParam.Port, steelyardParam.Baud.ToString(), "8",
                        "1", "0", "None", null, null);
                }
            }

            return _clearZeroResult;
        }

        /// <summary>
        /// 顶尖OS2清零
        /// </summary>
        private async Task<bool> TestTopOS2WeightAsync()
        {
            // Follows the same sequence as ClearZeroResultAsync, with a different command.
            // ClearZeroAsync uses it for three brands and reads _clearZeroResult rather than its
            // return value.
            _clearZeroResult = false;
            try
            {
                if (serialPort == null)
                {
                    return _clearZeroResult;
                }

                if (!serialPort.IsOpen)
                {
                    serialPort.Open(steelyardParam.Port, steelyardParam.Baud.ToString(), "8",
                        "1", "0", "None", null, null);
                }

                if (serialPort.IsOpen)
                {
                    serialPort.DiscardOutBuffer();

                    // 发送清零指令
                    if (serialPort.Send(new byte[] { 0x3C, 0x5A, 0x4B, 0x3E, 0x09 }))
                    {
                        await Task.Delay(100);
                        if (serialPort.Send(new byte[] { 0x3C, 0x5A, 0x4B, 0x3E, 0x09 }))
                        {
                            await Task.Delay(100);
                            _clearZeroResult = serialPort.Send(new byte[] { 0x3C, 0x5A, 0x4B, 0x3E, 0x09 });
                        }
                    }
                }
                else
                {
                    LogUtil.Error("清零失败：未打开端口");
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
                    serialPort.Open(steelyardParam.Port, steelyardParam.Baud.ToString(), "8",
                        "1", "0", "None", null, null);
                }
            }

            return _clearZeroResult;
        }

        /// <summary>
        /// Differs from TestTopOS2WeightAsync in starting _clearZeroResult at true and never
        /// assigning it afterwards. It therefore returns true on every path, including a null port,
        /// a closed port or a failed Send. ClearZeroAsync does not call it.
        /// </summary>
        private async Task<bool> TestTopOS2ZeroWeightAsync()
        {
            _clearZeroResult = true;
            try
            {
                if (serialPort == null)
                {
                    return _clearZeroResult;
                }

                if (!serialPort.IsOpen)
                {
                    serialPort.Open(steelyardParam.Port, steelyardParam.Baud.ToString(), "8",
                        "1", "0", "None", null, null);
                }

                if (serialPort.IsOpen)
                {
                    serialPort.DiscardOutBuffer();

                    // 发送清零指令
                    if (serialPort.Send(new byte[] { 0x3C, 0x5A, 0x4B, 0x3E, 0x09 }))
                    {
                        await Task.Delay(100);
                        if (serialPort.Send(new byte[] { 0x3C, 0x5A, 0x4B, 0x3E, 0x09 }))
                        {
                            await Task.Delay(100);
                            // The outcome of this last write is discarded, unlike in the other two
                            // helpers.
                            serialPort.Send(new byte[] { 0x3C, 0x5A, 0x4B, 0x3E, 0x09 });
                        }
                    }
                }
                else
                {
                    LogUtil.Error("清零失败：未打开端口");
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
                    serialPort.Open(steelyardParam.Port, steelyardParam.Baud.ToString(), "8",
                        "1", "0", "None", null, null);
                }
            }

            return _clearZeroResult;
        }

        /// <summary>
        /// Cancels the shared token, waits 100 ms, drops the token reference, then closes the
        /// brand's resources. Exceptions are logged rather than thrown.
        /// </summary>
        public async Task CancelCancellationTokenAsync()
        {
            try
            {
                // The null-conditional call means that calling this method when no token exists
                // does not throw at this step.
                cancellationToken?.Cancel();
                await Task.Delay(100);
                // The token is cleared only after the delay, so for those 100 ms other code still
                // sees the cancelled token.
                cancellationToken = null;
                // With no configuration the method returns here, leaving StartingFlag as it was.
                if (steelyardParam == null)
                {
                    return;
                }

                switch (steelyardParam.Name)
                {
                    // This case stops and disposes the timer and closes the port, but detaches no
                    // receive handler.
                    case SteelyardBrandEnum.顶尖PS1X:
                        if (timer != null)
                        {
                            // These calls repeat the outer null check. Setting timer to null
                            // afterwards means a second call skips this block.
                            timer?.Stop();
                            timer?.Dispose();
                            timer = null;
                        }

                        if (serialPort != null)
                        {
                            serialPort.Close();
                            // Once serialPort is null, ClearZeroResultAsync and
                            // TestTopOS2WeightAsync return false at their first check until a port
                            // is assigned again.
                            serialPort = null;
                        }

                        break;
                    // These two brands detach their handler and close the port, but leave the
                    // timer untouched.
                    case SteelyardBrandEnum.凯士PRPLUS404:
                    case SteelyardBrandEnum.凯士PRPLUS216:
                        if (serialPort != null)
                        {
                            // The handler is removed before Close, so it is no longer attached
                            // when the port shuts down.
                            serialPort.ReceiveDataEvent -= SerialPort_ReceiveDataEvent3;
                            serialPort.Close();
                            serialPort = null;
                        }

                        break;
                    // This pair and the next pair run identical teardown and remove the same
                    // handler.
                    case SteelyardBrandEnum.顶尖PBX:
                    case SteelyardBrandEnum.顶尖OS2:
                        if (timer != null)
                        {
                            timer?.Stop();
                            timer?.Dispose();
                            timer = null;
                        }

                        if (serialPort != null)
                        {
                            serialPort.ReceiveDataEvent -= SerialPort_ReceiveDataEvent1;
                            serialPort.Close();
                            serialPort = null;
                        }

                        break;
                    case SteelyardBrandEnum.顶尖PBX一秤主动发:
                    case SteelyardBrandEnum.映拓:
                        if (timer != null)
                        {
                            timer?.Stop();
                            timer?.Dispose();
                            timer = null;
                        }

                        if (serialPort != null)
                        {
                            serialPort.ReceiveDataEvent -= SerialPort_ReceiveDataEvent1;
                            serialPort.Close();
                            serialPort = null;
                        }
                        break;
                    // From here on, each brand removes its own receive handler and otherwise
                    // follows the same order: stop, dispose, unsubscribe, close.
                    case SteelyardBrandEnum.大华地磅:
                        if (timer != null)
                        {
                            timer?.Stop();
                            timer?.Dispose();
                            timer = null;
                        }

                        if (serialPort != null)
                        {
                            serialPort.ReceiveDataEvent -= SerialPort_ReceiveDataEvent;
                            serialPort.Close();
                            serialPort = null;
                        }

                        break;
                    case SteelyardBrandEnum.大华ACS:
                        if (timer != null)
                        {
                            timer?.Stop();
                            timer?.Dispose();
                            timer = null;
                        }

                        if (serialPort != null)
                        {
                            serialPort.ReceiveDataEvent -= SerialPort_ReceiveDataEvent2;
                            serialPort.Close();
                            serialPort = null;
                        }

                        break;
                    case SteelyardBrandEnum.大华ACS一30Ab:
                        if (timer != null)
                        {
                            timer?.Stop();
                            timer?.Dispose();
                            timer = null;
                        }

                        if (serialPort != null)
                        {
                            serialPort.ReceiveDataEvent -= SerialPort_ReceiveDataEvent4;
                            serialPort.Close();
                            serialPort = null;
                        }

                        break;
                    case SteelyardBrandEnum.大华TCS一300Ab:
                        if (timer != null)
                        {
                            timer?.Stop();
                            timer?.Dispose();
                            timer = null;
                        }

                        if (serialPort != null)
                        {
                            serialPort.ReceiveDataEvent -= SerialPort_ReceiveDataEvent6;
                            serialPort.Close();
                            serialPort = null;
                        }

                        break;
                    case SteelyardBrandEnum.大华ACS一A系列:
                        if (timer != null)
                        {
                            timer?.Stop();
                            timer?.Dispose();
                            timer = null;
                        }

                        if (serialPort != null)
                        {
                            serialPort.ReceiveDataEvent -= DaHuaAcsASerialPort_ReceiveDataEvent;
                            serialPort.Close();
                            serialPort = null;
                        }

                        break;
                    case SteelyardBrandEnum.建宇tcs一15:
                        if (timer != null)
                        {
                            timer?.Stop();
                            timer?.Dispose();
                            timer = null;
                        }

                        if (serialPort != null)
                        {
                            serialPort.ReceiveDataEvent -= SerialPort_ReceiveDataEvent5;
                            serialPort.Close();
                            serialPort = null;
                        }

                        break;
                    case SteelyardBrandEnum.迪宝G系列:
                        if (timer != null)
                        {
                            timer?.Stop();
                            timer?.Dispose();
                            timer = null;
                        }

                        if (serialPort != null)
                        {
                            serialPort.ReceiveDataEvent -= SerialPort_ReceiveDataEvent7;
                            serialPort.Close();
                            serialPort = null;
                        }
                        break;
                    case SteelyardBrandEnum.耐克斯ADSP:
                        if (timer != null)
                        {
                            timer?.Stop();
                            timer?.Dispose();
                            timer = null;
                        }

                        if (serialPort != null)
                        {
                            serialPort.ReceiveDataEvent -= DaHuaNaiKeSeSerialPort_ReceiveDataEvent;
                            serialPort.Close();
                            serialPort = null;
                        }
                        break;
                }

                // Reached for every configured brand, including brands with no case, so the flag
                // is cleared even when nothing was closed. An exception above skips this line.
                StartingFlag = false;
            }
            catch (Exception ex)
            {
                // Whatever teardown ran before the throw stays done. The token may already be
                // cancelled and null while the timer or port remain.
                LogUtil.Error(ex, "关闭秤异常");
            }
        }
    }
}
