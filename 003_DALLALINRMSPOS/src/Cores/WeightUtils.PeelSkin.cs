/*
 * Tares a connected weighing scale over a serial port, choosing the command sequence by the
 * configured scale brand. PeelSkin is the entry point: it reads steelyardParam.Name, pauses the
 * shared timer, awaits the matching brand routine and then restarts the timer. Each serial routine
 * opens serialPort on demand and sends a fixed five-byte command up to three times, 100 ms apart.
 * If the port is closed at the end, the routine reopens it in finally. Every routine writes the
 * shared _peelSkinResult field that PeelSkin returns, so overlapping calls would overwrite each
 * other's result.
 */
using System;
using System.IO.Ports;
using System.Threading.Tasks;

using DALLALIN.RMS.POS.Cores;
using DALLALIN.RMS.Common.Log;
using DALLALIN.RMS.Common.Extends;
using Flurl.Util;
using ZXing;
using System.Runtime.InteropServices.ComTypes;
using System.Collections.Concurrent;

namespace DALLALIN.RMS.POS.Cores
{
    public partial class WeightUtils
    {
        /// <summary>
        /// 去皮
        /// </summary>
        public async Task<bool> PeelSkin()
        {
            // Reset first so that a null steelyardParam, an unsupported brand, the default branch
            // or an exception all return false.
            _peelSkinResult = false;
            try
            {
                 if (steelyardParam != null)
                 {
                     // The brand alone picks the routine; for example, 顶尖OS2 falls through with
                     // the two 顶尖PBX cases to PeelSkinDJ.
                     switch (steelyardParam.Name)
                     {
                         case SteelyardBrandEnum.耐克斯ADSP:
                             {
                                 // The timer is stopped before the routine is awaited and started
                                 // after it returns, so it does not tick while the tare exchange
                                 // is in progress.
                                 timer.Stop();
                                 _peelSkinResult = await PeelSkinNKSADSP();
                                 timer.Start();
                             }
                             break;
                         case SteelyardBrandEnum.顶尖PBX:
                         case SteelyardBrandEnum.顶尖PBX一秤主动发:
                         case SteelyardBrandEnum.顶尖OS2:
                             {
                                 timer.Stop();
                                 _peelSkinResult = await PeelSkinDJ();
                                 timer.Start();
                             }
                             break;

                         // These brands have no tare command in this code: they return false
                         // without touching the port or the timer.
                         case SteelyardBrandEnum.大华TCS一300Ab:
                         case SteelyardBrandEnum.迪宝G系列:
                         case SteelyardBrandEnum.建宇tcs一15:
                         case SteelyardBrandEnum.大华ACS一30Ab:
                         case SteelyardBrandEnum.大华ACS:
                         case SteelyardBrandEnum.大华地磅:
                            {
                                 _peelSkinResult = false;
                            }
                                break;
                         case SteelyardBrandEnum.顶尖PS1X:
                            {
                                timer.Stop();
                                _peelSkinResult = await PeelSkinPS1X();
                                timer.Start();
                            }
                            break;
                        case SteelyardBrandEnum.映拓:
                            {
                                timer.Stop();
                                // PeelSkinYT is called synchronously, but it is wrapped in the
                                // same timer stop and start as the awaited routines.
                                _peelSkinResult = PeelSkinYT();
                                timer.Start();
                            }
                            break;
                        // Any brand not listed leaves the result at false.
                        default:
                            break;
                     }
                 }
                 else
                 {
                     _peelSkinResult = false;
                 }
            }
            catch(Exception ex)
            {
                // The exception is logged and not rethrown, so callers only ever see the boolean
                // result.
                LogUtil.Error(ex, $"去皮异常");
            }

            return _peelSkinResult;
        }


        async Task<bool> PeelSkinPS1X()
        {
            // Set to true only once the first command has been sent successfully.
            _peelSkinResult = false;
            try
            {
                if (serialPort != null)
                {
                    // The port is opened with the configured port and baud rate only when it is
                    // closed; the remaining fixed arguments are identical in every routine.
                    if (!serialPort.IsOpen)
                        serialPort.Open(steelyardParam.Port, steelyardParam.Baud.ToString(), "8", "1", "0", "None", null, null);
                    if (serialPort.IsOpen)
                    {
                        // Each resend happens only if the previous Send returned true. If the
                        // first send fails, nothing more is sent and the result stays false. If
                        // the first send succeeds and the second fails, two commands go out and
                        // the result is true.
                        if (serialPort.Send(new byte[] { 0x3c, 0x54, 0x4b, 0x3e, 0x09 }))
                        {
                            _peelSkinResult = true;
                            // Waits 100 ms between repeats, so a full three-send run takes at
                            // least 200 ms.
                            await Task.Delay(100);
                            if (serialPort.Send(new byte[] { 0x3c, 0x54, 0x4b, 0x3e, 0x09 }))
                            {
                                await Task.Delay(100);
                                serialPort.Send(new byte[] { 0x3c, 0x54, 0x4b, 0x3e, 0x09 });
                            }
                        }
                    }
                    else
                    {
                        // This branch is reached when Open did not leave the port open.
                        LogUtil.Error($"去皮失败：未打开端口");
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex, $"去皮异常");
            }
            finally
            {
                // Runs after both success and exception: if the port ended up closed, it is
                // reopened so that later reads find it open.
                if (serialPort != null && !serialPort.IsOpen)
                    serialPort.Open(steelyardParam.Port, steelyardParam.Baud.ToString(), "8", "1", "0", "None", null, null);
            }
            return _peelSkinResult;
        }






        /// <summary>
        /// Shared by the three 顶尖 brands other than PS1X. It sends the same five bytes as
        /// PeelSkinPS1X with the same delays.
        /// </summary>
        async Task<bool> PeelSkinDJ()
        {
            _peelSkinResult = false;
            try
            {
                if (serialPort != null)
                {
                    if (!serialPort.IsOpen)
                        serialPort.Open(steelyardParam.Port, steelyardParam.Baud.ToString(), "8", "1", "0", "None", null, null);
                    if(serialPort.IsOpen)
                    {
                        // This is the same conditional chain of up to three sends as PeelSkinPS1X.
                        if (serialPort.Send(new byte[] { 0x3c, 0x54, 0x4b, 0x3e, 0x09 }))
                        {
                            await Task.Delay(100);
                            if (serialPort.Send(new byte[] { 0x3c, 0x54, 0x4b, 0x3e, 0x09 }))
                            {
                                await Task.Delay(100);
                                serialPort.Send(new byte[] { 0x3c, 0x54, 0x4b, 0x3e, 0x09 });
                            }
                        }
                    }
                    else
                    {
                        LogUtil.Error($"去皮失败：未打开端口");
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex, $"去皮异常");
            }
            finally
            {
                if (serialPort != null && !serialPort.IsOpen)
                    serialPort.Open(steelyardParam.Port, steelyardParam.Baud.ToString(), "8", "1", "0", "None", null, null);
            }
            return _peelSkinResult;
        }

        /// <summary>
        /// Used only for 耐克斯ADSP. It sends its own five-byte command through the same open, retry
        /// and reopen steps.
        /// </summary>
        async Task<bool> PeelSkinNKSADSP()
        {
            _peelSkinResult = false;
            try
            {
                if (serialPort != null)
                {
                    if (!serialPort.IsOpen)
                        serialPort.Open(steelyardParam.Port, steelyardParam.Baud.ToString(), "8", "1", "0", "None", null, null);
                    if (serialPort.IsOpen)
                    {
                        // Each char literal is cast to byte. Every value here is at most 0xFF, so
                        // each byte equals its code point.
                        if (serialPort.Send(new byte[] { (byte)'\u007E', (byte)'\u0000', (byte)'\u00E5', (byte)'\u009B', (byte)'\u007F' }))
                        {
                            await Task.Delay(100);
                            if (serialPort.Send(new byte[] { (byte)'\u007E', (byte)'\u0000', (byte)'\u00E5', (byte)'\u009B', (byte)'\u007F' }))
                            {
                                await Task.Delay(100);
                                serialPort.Send(new byte[] { (byte)'\u007E', (byte)'\u0000', (byte)'\u00E5', (byte)'\u009B', (byte)'\u007F' });
                            }
                        }
                    }
                    else
                    {
                        LogUtil.Error($"去皮失败：未打开端口");
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex, $"去皮异常");
            }
            finally
            {
                // This is the same closing-state check and reopen as in the other routines.
                if (serialPort != null && !serialPort.IsOpen)
                {
                    serialPort.Open(steelyardParam.Port, steelyardParam.Baud.ToString(), "8", "1", "0", "None", null, null);
                }
            }
            return _peelSkinResult;
        }
    }
}
