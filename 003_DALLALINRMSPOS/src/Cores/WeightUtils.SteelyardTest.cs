/*
 * Tests the serial connection of the configured scale model and tells the operator whether data
 * arrived. Every supported case follows the same path. It stops the running weight engine and puts
 * a fresh cancellation source in the static WeightUtils.cancellationToken. It then opens a new
 * SerialPortExtension with the model's reader and waits a model-specific time for a receive event,
 * sending a single request byte first for some models. Each case ends with the same teardown,
 * which cancels the read and leaves the static token null. Nothing in this method starts the
 * engine again afterwards.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using BootstrapBlazor.Components;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Common.Log;
using DALLALIN.RMS.POS.Components.Cores;

namespace DALLALIN.RMS.POS.Cores
{
    public partial class WeightUtils
    {
        /// <summary>
        /// 测试秤连接
        /// </summary>
        public static async Task SteelyardTest(AlertDialog alertDialog,
                                                string balanceType, string balancePort, string balanceBaudRate, string balanceInstrotion, string balanceSignoff, string balancereadSign,
                                                string send)
        {
            try
            {
                // param only carries the parsed values. Most cases read Port and Baud back from
                // it, while the block for the last two request-free models before the final one
                // uses the port and baud locals directly.
                var param = new SteelyardParam();
                // Enum.Parse throws if balanceType is null or names no enum member. The outer
                // catch then logs the error and no message is shown to the operator.
                SteelyardBrandEnum name = (SteelyardBrandEnum)Enum.Parse(typeof(SteelyardBrandEnum), balanceType);
                var port = balancePort;
                // The baud text is converted to an int here and then turned back into a string for
                // Open.
                var baud = TryConvertUtil.ToInt(balanceBaudRate);
                // Name drives the switch below, and one block also reads it again inside its
                // receive handler to choose a reader.
                param.Name = name;
                param.Port = port;
                param.Baud = baud;
                // Each model has its own block and its own serial port object, so the handler and
                // the result flag belong to that test alone.
                switch (param.Name)
                {
                    // Timeline for this case: 1000 ms after the engine stops the port opens, then
                    // 6000 ms pass before the request byte is sent and 200 ms after it. That is
                    // about 7.2 s before the verdict, plus 300 ms of teardown.
                    case SteelyardBrandEnum.顶尖PS1X:
                        {
                            //打开串口读取重量数据
                            var serial = new SerialPortExtension();
                            // serial is created before the try so that the finally block can
                            // always close it, even when CloseEngine or Open throws.
                            try
                            {
                                //串口方式，在线秤
                                //停止超时读取
                                await WeightUtils.Instance.CloseEngine();
                                // The token is stored in a static field shared by the whole class.
                                // Cancelling it in the finally block stops the read started by
                                // Open, and setting it back to null leaves no stale token for the
                                // next test or engine start.
                                WeightUtils.cancellationToken = new CancellationTokenSource();
                                // The port is opened a full second after the engine was told to
                                // stop and the new token was set.
                                await Task.Delay(1000);
                                // result is captured by the handler closure and read after the
                                // waits. It starts false for every test, so data from an earlier
                                // test cannot count.
                                var result = false;
                                // Success means any bytes at all arrived within the wait. The
                                // content of the bytes is not checked.
                                serial.ReceiveDataEvent += (byte[] serialBytes) =>
                                {
                                    result = true;
                                };
                                // A false return means the port could not be opened, and the
                                // operator sees a port error rather than a connection failure.
                                if (serial.Open(param.Port, param.Baud.ToString(), "8", "1", "0", "None", SteelyardReadUtil.PS1XReader,
                                    cancellationToken: WeightUtils.cancellationToken))
                                {
                                    //等待获取重量的切换过程
                                    await Task.Delay(6000);
                                    //发送指令
                                    serial.Send(new byte[] { (byte)5 });
                                    // Bytes received during the 6000 ms wait already set result,
                                    // so a reply to the request is not the only way to pass. These
                                    // 200 ms are the last window.
                                    await Task.Delay(200);
                                    if (result)
                                    {
                                        await alertDialog.ShowInfoMessage("连接成功");
                                    }
                                    else
                                    {
                                        // The port opened, but no data arrived in time.
                                        await alertDialog.ShowErrorMessage("连接失败");
                                    }
                                }
                                else
                                {
                                    await alertDialog.ShowErrorMessage("端口打开失败");
                                }
                            }
                            catch (Exception ex)
                            {
                                // Exceptions inside a model's test are logged only. The finally
                                // block still releases the port, and the operator sees no message
                                // for them.
                                LogUtil.Error(ex, "顶尖PS1X测试异常");
                            }
                            finally
                            {
                                // Teardown order: cancel the read, give it 100 ms to stop, drop
                                // the token, then close the port. The last 200 ms pause leaves
                                // time for the port to be released before another caller reopens
                                // it.
                                WeightUtils.cancellationToken?.Cancel();
                                await Task.Delay(100);
                                WeightUtils.cancellationToken = null;
                                serial.Close();
                                serial = null;
                                await Task.Delay(200);
                            }
                            // The message call is awaited before the finally block runs, so the
                            // port stays open until that call returns.
                            return;
                        }
                    // This model sends data on its own without a request, so the test only listens
                    // for 400 ms after opening.
                    case SteelyardBrandEnum.顶尖PBX一秤主动发:
                        {
                            // Same structure as the previous case but with the PBX reader and no
                            // request byte. The wait is 1000 ms before opening and 400 ms after,
                            // so the verdict comes about 1.4 s in, plus 300 ms of teardown.
                            var serial = new SerialPortExtension();
                            try
                            {
                                //串口方式，在线秤
                                //停止超时读取
                                await WeightUtils.Instance.CloseEngine();
                                // As in every case, a new source replaces whatever the static
                                // field held, and only this new one is cancelled in finally.
                                WeightUtils.cancellationToken = new CancellationTokenSource();
                                await Task.Delay(1000);
                                var result = false;
                                serial.ReceiveDataEvent += (byte[] serialBytes) =>
                                {
                                    result = true;
                                };
                                // A false return skips the 400 ms wait completely, so a port error
                                // appears about one second after the test starts.
                                if (serial.Open(param.Port, param.Baud.ToString(), "8", "1", "0", "None", SteelyardReadUtil.PBXReader,
                                    cancellationToken: WeightUtils.cancellationToken))
                                {
                                    // With no request byte, success depends on the scale sending
                                    // at least once within these 400 ms.
                                    await Task.Delay(400);
                                    if (result)
                                    {
                                        await alertDialog.ShowInfoMessage("连接成功");
                                    }
                                    else
                                    {
                                        await alertDialog.ShowErrorMessage("连接失败");
                                    }
                                }
                                else
                                {
                                    await alertDialog.ShowErrorMessage("端口打开失败");
                                }
                            }
                            catch (Exception ex)
                            {
                                LogUtil.Error(ex, "顶尖PBX一秤主动发");
                            }
                            finally
                            {
                                WeightUtils.cancellationToken?.Cancel();
                                await Task.Delay(100);
                                WeightUtils.cancellationToken = null;
                                serial.Close();
                                serial = null;
                                await Task.Delay(200);
                            }
                            // Like every case, this one returns directly, so the outer try only
                            // ever catches failures from the code before the switch.
                            return;
                        }
                    // This scale sends data without a request. The test waits 500 ms after opening
                    // for a frame.
                    case SteelyardBrandEnum.大华地磅:
                        {
                            //打开串口读取重量数据
                            var serial = new SerialPortExtension();
                            // Uses the DHDB reader and sends nothing. The decision comes after
                            // 1000 ms before opening plus 500 ms after, about 1.5 s from the start
                            // of the case.
                            try
                            {
                                //串口方式，在线秤
                                //停止超时读取
                                await WeightUtils.Instance.CloseEngine();
                                WeightUtils.cancellationToken = new CancellationTokenSource();
                                await Task.Delay(1000);
                                // Each case declares its own result, so the handler of one test
                                // cannot mark another test's flag.
                                var result = false;
                                serial.ReceiveDataEvent += (byte[] serialBytes) =>
                                {
                                    result = true;
                                };
                                // If Open returns false, result is never read and no listening
                                // wait happens. The finally block still cancels the token and
                                // closes the port object.
                                if (serial.Open(param.Port, param.Baud.ToString(), "8", "1", "0", "None", SteelyardReadUtil.DHDBReader,
                                    cancellationToken: WeightUtils.cancellationToken))
                                {
                                    //等待获取重量的切换过程
                                    await Task.Delay(500);
                                    if (result)
                                    {
                                        await alertDialog.ShowInfoMessage("连接成功");
                                    }
                                    else
                                    {
                                        await alertDialog.ShowErrorMessage("连接失败");
                                    }
                                }
                                else
                                {
                                    await alertDialog.ShowErrorMessage("端口打开失败");
                                }
                            }
                            catch (Exception ex)
                            {
                                // The log text here is not the enum name, so log searches must use
                                // this exact text.
                                LogUtil.Error(ex, "测试大华地磅系列连接异常");
                            }
                            finally
                            {
                                WeightUtils.cancellationToken?.Cancel();
                                await Task.Delay(100);
                                WeightUtils.cancellationToken = null;
                                serial.Close();
                                serial = null;
                                await Task.Delay(200);
                            }
                            return;
                        }
                    // Follows the first case's timing with the DBASCG reader and its own request
                    // byte (36): 6000 ms after opening, then the byte, then 200 ms. The verdict
                    // comes about 7.2 s in.
                    case SteelyardBrandEnum.迪宝G系列:
                        {
                            //打开串口读取重量数据
                            var serial = new SerialPortExtension();
                            try
                            {
                                //串口方式，在线秤
                                //停止超时读取
                                await WeightUtils.Instance.CloseEngine();
                                // The token must exist before Open, because Open receives it and
                                // the finally block cancels it to stop the read.
                                WeightUtils.cancellationToken = new CancellationTokenSource();
                                await Task.Delay(1000);
                                var result = false;
                                serial.ReceiveDataEvent += (byte[] serialBytes) =>
                                {
                                    result = true;
                                };
                                if (serial.Open(param.Port, param.Baud.ToString(), "8", "1", "0", "None", SteelyardReadUtil.DBASCGReader,
                                    cancellationToken: WeightUtils.cancellationToken))
                                {
                                    //等待获取重量的切换过程
                                    await Task.Delay(6000);
                                    //发送指令
                                    serial.Send(new byte[] { (byte)36 });
                                    // As in the first case, data that arrived during the 6000 ms
                                    // wait already counts, and the 200 ms only adds a last window
                                    // for a reply.
                                    await Task.Delay(200);
                                    if (result)
                                    {
                                        await alertDialog.ShowInfoMessage("连接成功");
                                    }
                                    else
                                    {
                                        await alertDialog.ShowErrorMessage("连接失败");
                                    }
                                }
                                else
                                {
                                    await alertDialog.ShowErrorMessage("端口打开失败");
                                }
                            }
                            catch (Exception ex)
                            {
                                // The operator sees nothing for an exception here. If it occurs
                                // after a message was shown, that message stays as the only
                                // feedback.
                                LogUtil.Error(ex, "迪宝G系列测试异常");
                            }
                            finally
                            {
                                WeightUtils.cancellationToken?.Cancel();
                                await Task.Delay(100);
                                WeightUtils.cancellationToken = null;
                                serial.Close();
                                serial = null;
                                await Task.Delay(200);
                            }
                            return;
                        }
                    // Both models share the DH reader and a 500 ms listening window with no
                    // request byte.
                    case SteelyardBrandEnum.大华ACS一A系列:
                    // This label falls through from the one above, so both enum values run this
                    // single block, and its log text names only the first.
                    case SteelyardBrandEnum.建宇tcs一15:
                        {
                            var serial = new SerialPortExtension();
                            try
                            {
                                //串口方式，在线秤
                                //停止超时读取
                                await WeightUtils.Instance.CloseEngine();
                                // The token is replaced before the one-second pause, the same
                                // order as in the other cases.
                                WeightUtils.cancellationToken = new CancellationTokenSource();
                                await Task.Delay(1000);
                                var result = false;
                                serial.ReceiveDataEvent += (byte[] serialBytes) =>
                                {
                                    result = true;
                                };
                                // Both models share the DH reader. A false return here shows the
                                // port error with no wait.
                                if (serial.Open(param.Port, param.Baud.ToString(), "8", "1", "0", "None", SteelyardReadUtil.DHReader,
                                    cancellationToken: WeightUtils.cancellationToken))
                                {
                                    //等待获取重量的切换过程
                                    await Task.Delay(500);
                                    // With 1000 ms before opening and 500 ms after, the verdict
                                    // comes about 1.5 s into the case.
                                    if (result)
                                    {
                                        await alertDialog.ShowInfoMessage("连接成功");
                                    }
                                    else
                                    {
                                        await alertDialog.ShowErrorMessage("连接失败");
                                    }
                                }
                                else
                                {
                                    await alertDialog.ShowErrorMessage("端口打开失败");
                                }
                            }
                            catch (Exception ex)
                            {
                                // Logged under the first label's name even when the second model
                                // is being tested.
                                LogUtil.Error(ex, "测试大华ACS一A系列连接异常");
                            }
                            finally
                            {
                                WeightUtils.cancellationToken?.Cancel();
                                await Task.Delay(100);
                                WeightUtils.cancellationToken = null;
                                serial.Close();
                                serial = null;
                                await Task.Delay(200);
                            }
                            return;
                        }
                    // Same DH reader as the ACS-A case, but the listening window is 800 ms.
                    case SteelyardBrandEnum.大华ACS一30Ab:
                        {
                            // Same as the block above except for the 800 ms listening window,
                            // giving about 1.8 s before the verdict.
                            var serial = new SerialPortExtension();
                            try
                            {
                                //串口方式，在线秤
                                //停止超时读取
                                await WeightUtils.Instance.CloseEngine();
                                WeightUtils.cancellationToken = new CancellationTokenSource();
                                await Task.Delay(1000);
                                var result = false;
                                serial.ReceiveDataEvent += (byte[] serialBytes) =>
                                {
                                    result = true;
                                };
                                // The DH reader is shared with the previous block, so the models
                                // differ here only in timing.
                                if (serial.Open(param.Port, param.Baud.ToString(), "8", "1", "0", "None", SteelyardReadUtil.DHReader,
                                    cancellationToken: WeightUtils.cancellationToken))
                                {
                                    //等待获取重量的切换过程
                                    await Task.Delay(800);
                                    // Any receive event during the 800 ms sets result. Data that
                                    // arrives later is ignored, because the finally block cancels
                                    // the read.
                                    if (result)
                                    {
                                        await alertDialog.ShowInfoMessage("连接成功");
                                    }
                                    else
                                    {
                                        await alertDialog.ShowErrorMessage("连接失败");
                                    }
                                }
                                else
                                {
                                    await alertDialog.ShowErrorMessage("端口打开失败");
                                }
                            }
                            catch (Exception ex)
                            {
                                // Exceptions are logged under this model's text only, and the
                                // finally block still closes the port.
                                LogUtil.Error(ex, "测试大华ACS一30Ab连接异常");
                            }
                            finally
                            {
                                WeightUtils.cancellationToken?.Cancel();
                                await Task.Delay(100);
                                WeightUtils.cancellationToken = null;
                                serial.Close();
                                serial = null;
                                await Task.Delay(200);
                            }
                            return;
                        }
                    // Same DH reader and 800 ms window as the ACS-30Ab case.
                    case SteelyardBrandEnum.大华TCS一300Ab:
                        {
                            // Matches the previous block line for line, including the 800 ms
                            // window, with only the log text differing. A timing change meant for
                            // both models has to be made in both blocks.
                            var serial = new SerialPortExtension();
                            try
                            {
                                //串口方式，在线秤
                                //停止超时读取
                                await WeightUtils.Instance.CloseEngine();
                                WeightUtils.cancellationToken = new CancellationTokenSource();
                                await Task.Delay(1000);
                                var result = false;
                                serial.ReceiveDataEvent += (byte[] serialBytes) =>
                                {
                                    result = true;
                                };
                                // Opens with the DH reader and the freshly created token, as in
                                // the two blocks above.
                                if (serial.Open(param.Port, param.Baud.ToString(), "8", "1", "0", "None", SteelyardReadUtil.DHReader,
                                    cancellationToken: WeightUtils.cancellationToken))
                                {
                                    //等待获取重量的切换过程
                                    await Task.Delay(800);
                                    // The verdict comes about 1.8 s after the case starts: 1000 ms
                                    // before opening and 800 ms after.
                                    if (result)
                                    {
                                        await alertDialog.ShowInfoMessage("连接成功");
                                    }
                                    else
                                    {
                                        await alertDialog.ShowErrorMessage("连接失败");
                                    }
                                }
                                else
                                {
                                    await alertDialog.ShowErrorMessage("端口打开失败");
                                }
                            }
                            catch (Exception ex)
                            {
                                // The log text carries this model's name, which tells the three
                                // DH-reader blocks apart in the log.
                                LogUtil.Error(ex, "测试大华TCS一300Ab连接异常");
                            }
                            finally
                            {
                                WeightUtils.cancellationToken?.Cancel();
                                await Task.Delay(100);
                                WeightUtils.cancellationToken = null;
                                serial.Close();
                                serial = null;
                                await Task.Delay(200);
                            }
                            return;
                        }
                    // Both models use the PBX reader. The request byte is sent straight after
                    // opening, and the reply then has two seconds to arrive.
                    case SteelyardBrandEnum.顶尖PBX:
                    // Second label of a shared block. param.Name still holds the model actually
                    // chosen, which the catch writes into its log text.
                    case SteelyardBrandEnum.顶尖OS2:
                        {
                            var serial = new SerialPortExtension();
                            try
                            {
                                //串口方式，在线秤
                                //停止超时读取
                                await WeightUtils.Instance.CloseEngine();
                                WeightUtils.cancellationToken = new CancellationTokenSource();
                                await Task.Delay(1000);
                                var result = false;
                                serial.ReceiveDataEvent += (byte[] serialBytes) =>
                                {
                                    result = true;
                                };
                                if (serial.Open(param.Port, param.Baud.ToString(), "8", "1", "0", "None", SteelyardReadUtil.PBXReader,
                                    cancellationToken: WeightUtils.cancellationToken))
                                {
                                    //等待获取重量的切换过程
                                    //发送指令
                                    serial.Send(new byte[] { (byte)17 });
                                    // The request byte (17) goes out right after Open with no
                                    // settling pause. These 2000 ms cover both the scale starting
                                    // up and its reply, and the verdict comes about 3 s into the
                                    // case.
                                    await Task.Delay(2000);
                                    if (result)
                                    {
                                        await alertDialog.ShowInfoMessage("连接成功");
                                    }
                                    else
                                    {
                                        await alertDialog.ShowErrorMessage("连接失败");
                                    }
                                }
                                else
                                {
                                    await alertDialog.ShowErrorMessage("端口打开失败");
                                }
                            }
                            catch (Exception ex)
                            {
                                // The log text includes the model name, since this block serves
                                // two models.
                                LogUtil.Error(ex, $"{param.Name}测试异常");
                            }
                            finally
                            {
                                WeightUtils.cancellationToken?.Cancel();
                                await Task.Delay(100);
                                WeightUtils.cancellationToken = null;
                                serial.Close();
                                serial = null;
                                await Task.Delay(200);
                            }
                            // Teardown adds 300 ms, so this test takes about 3.3 s end to end when
                            // the port opens.
                            return;
                        }
                    // Uses the DHACS reader and sends its request byte (80) immediately after
                    // opening, before any wait.
                    case SteelyardBrandEnum.大华ACS:
                        {
                            var serial = new SerialPortExtension();
                            try
                            {
                                //串口方式，在线秤
                                //停止超时读取
                                await WeightUtils.Instance.CloseEngine();
                                WeightUtils.cancellationToken = new CancellationTokenSource();
                                await Task.Delay(1000);
                                var result = false;
                                serial.ReceiveDataEvent += (byte[] serialBytes) =>
                                {
                                    result = true;
                                };
                                if (serial.Open(param.Port, param.Baud.ToString(), "8", "1", "0", "None", SteelyardReadUtil.DHACSReader,
                                    cancellationToken: WeightUtils.cancellationToken))
                                {
                                    //等待获取重量的切换过程
                                    //发送指令
                                    serial.Send(new byte[] { (byte)80 });
                                    await Task.Delay(6000);
                                    // The two delays run back to back and act as one 6.2 s window
                                    // for a reply. Adding 1000 ms before opening, the verdict
                                    // comes about 7.2 s in.
                                    await Task.Delay(200);
                                    if (result)
                                    {
                                        await alertDialog.ShowInfoMessage("连接成功");
                                    }
                                    else
                                    {
                                        await alertDialog.ShowErrorMessage("连接失败");
                                    }
                                }
                                else
                                {
                                    await alertDialog.ShowErrorMessage("端口打开失败");
                                }
                            }
                            catch (Exception ex)
                            {
                                // An exception here is logged only, and the finally block still
                                // releases the port.
                                LogUtil.Error(ex, "大华ACS测试异常");
                            }
                            finally
                            {
                                WeightUtils.cancellationToken?.Cancel();
                                await Task.Delay(100);
                                WeightUtils.cancellationToken = null;
                                serial.Close();
                                serial = null;
                                await Task.Delay(200);
                            }
                            return;
                        }
                    // Sends its request byte (19) straight after opening and allows only 200 ms
                    // for data, the shortest window in this method. The verdict comes about 1.2 s
                    // after the case starts.
                    case SteelyardBrandEnum.耐克斯ADSP:
                        {
                            //打开串口读取重量数据
                            var serial = new SerialPortExtension();
                            try
                            {
                                //串口方式，在线秤
                                //停止超时读取
                                await WeightUtils.Instance.CloseEngine();
                                WeightUtils.cancellationToken = new CancellationTokenSource();
                                await Task.Delay(1000);
                                var result = false;
                                serial.ReceiveDataEvent += (byte[] serialBytes) =>
                                {
                                    result = true;
                                };
                                if (serial.Open(param.Port, param.Baud.ToString(), "8", "1", "0", "None", SteelyardReadUtil.ADSPReader,
                                    cancellationToken: WeightUtils.cancellationToken))
                                {
                                    //等待获取重量的切换过程
                                    //发送指令
                                    serial.Send(new byte[] { (byte)19 });
                                    // Data must arrive within these 200 ms of the request. There
                                    // is no earlier wait in which bytes could already have
                                    // arrived.
                                    await Task.Delay(200);
                                    if (result)
                                    {
                                        await alertDialog.ShowInfoMessage("连接成功");
                                    }
                                    else
                                    {
                                        await alertDialog.ShowErrorMessage("连接失败");
                                    }
                                }
                                else
                                {
                                    await alertDialog.ShowErrorMessage("端口打开失败");
                                }
                            }
                            catch (Exception ex)
                            {
                                LogUtil.Error(ex, "耐克斯ADSP测试异常");
                            }
                            finally
                            {
                                WeightUtils.cancellationToken?.Cancel();
                                await Task.Delay(100);
                                WeightUtils.cancellationToken = null;
                                serial.Close();
                                serial = null;
                                await Task.Delay(200);
                            }
                            return;
                        }
                    // Unlike the other cases, success here needs a frame that the model's reader
                    // accepts, not just any bytes. isSucc is set only from the reader callback,
                    // never directly by the receive event.
                    case SteelyardBrandEnum.凯士PRPLUS404:
                    case SteelyardBrandEnum.凯士PRPLUS216:
                        {
                            // The prompt is awaited before the port opens, so the five-second
                            // listening window below starts only after the operator confirms.
                            await alertDialog.ShowConfirm("请先移除秤上物品，然后点确定，2秒后，放置物品", "操作提示",
                              false, true, BootstrapBlazor.Components.Size.Small, "确认", "取消");
                            var serial = new SerialPortExtension();
                            // isSucc starts false and stays so unless a reader callback fires. A
                            // port that fails to open and a silent scale both end with the 连接失败
                            // message.
                            var isSucc = false;
                            try
                            {
                                //串口方式，在线秤
                                //停止超时读取
                                await WeightUtils.Instance.CloseEngine();
                                WeightUtils.cancellationToken = new CancellationTokenSource();
                                await Task.Delay(1000);

                                // The buffer starts empty for each test, and every receive event
                                // replaces it with the result of Append. The handler and the
                                // reader callback both reassign this one captured variable.
                                var receivedBytes = new byte[0];
                                // Chunks from the port are appended to receivedBytes, because a
                                // frame can arrive split across several receive events. The
                                // model's reader gets the whole buffer and calls back only when it
                                // finds a complete frame.
                                serial.ReceiveDataEvent += (byte[] serialBytes) =>
                                {
                                    //拼接串口数据
                                    receivedBytes = receivedBytes.Append(serialBytes);

                                    //解析串口数据
                                    if (param.Name == SteelyardBrandEnum.凯士PRPLUS404)
                                    {
                                        SteelyardReadUtil.CasPRPLUS404Reader(receivedBytes, (finalSerialBytes) =>
                                        {
                                            // The reader's callback hands back the bytes left over
                                            // after the parsed frame. Storing them here keeps
                                            // partial data for the next event instead of parsing
                                            // the same frame twice.
                                            receivedBytes = finalSerialBytes;
                                            isSucc = true;
                                        });
                                    }
                                    else
                                    {
                                        SteelyardReadUtil.CasPRPLUS216Reader(receivedBytes, (finalSerialBytes) =>
                                        {
                                            receivedBytes = finalSerialBytes;
                                            isSucc = true;
                                        });
                                    }
                                };
                                // The same model-specific reader is passed to Open as well, so the
                                // port layer and the event handler both decode with the same
                                // parser for the chosen model.
                                Action<byte[], Action<byte[]>> reader = param.Name == SteelyardBrandEnum.凯士PRPLUS404
                                    ? SteelyardReadUtil.CasPRPLUS404Reader
                                    : SteelyardReadUtil.CasPRPLUS216Reader;
                                serial.Open(port, baud.ToString(), "8", "1", "0", "None", reader,
                                    cancellationToken: WeightUtils.cancellationToken);
                                // Neither the success flag nor the port-open result is checked
                                // early here, so the test always waits the full five seconds,
                                // giving the operator time to clear the scale and then place an
                                // item as the confirm prompt asks.
                                await Task.Delay(5000);
                                // The verdict comes about 6 s after the operator confirms the
                                // prompt: 1000 ms before opening plus 5000 ms of listening.
                                if (isSucc)
                                {
                                    await alertDialog.ShowInfoMessage("连接成功");
                                }
                                else
                                {
                                    await alertDialog.ShowErrorMessage("连接失败");
                                }
                            }
                            catch (Exception ex)
                            {
                                // This case, unlike the others, also shows the operator a message
                                // when an exception occurs.
                                await alertDialog.ShowErrorMessage("凯士PRPLUS检测异常");
                                // The operator's message is shown first, then the exception is
                                // written to the log.
                                LogUtil.Error(ex, "测试凯士PRPLUS连接秤异常");
                            }
                            finally
                            {
                                // Teardown is the same as in the other cases, so the port is
                                // released even after the exception message.
                                WeightUtils.cancellationToken?.Cancel();
                                await Task.Delay(100);
                                WeightUtils.cancellationToken = null;
                                serial.Close();
                                serial = null;
                                await Task.Delay(200);
                            }
                            return;
                        }
                    // No request byte is sent. The scale must send data on its own within six
                    // seconds of opening.
                    case SteelyardBrandEnum.映拓:
                        {
                            //打开串口读取重量数据
                            var serial = new SerialPortExtension();
                            // Uses the YT reader with no request byte. The verdict comes about 7 s
                            // after the case starts: 1000 ms before opening and 6000 ms after.
                            try
                            {
                                //串口方式，在线秤
                                //停止超时读取
                                await WeightUtils.Instance.CloseEngine();
                                WeightUtils.cancellationToken = new CancellationTokenSource();
                                await Task.Delay(1000);
                                var result = false;
                                serial.ReceiveDataEvent += (byte[] serialBytes) =>
                                {
                                    result = true;
                                };
                                // A false return shows the port error at once, without the
                                // six-second wait.
                                if (serial.Open(param.Port, param.Baud.ToString(), "8", "1", "0", "None", SteelyardReadUtil.YTReader,
                                    cancellationToken: WeightUtils.cancellationToken))
                                {
                                    //等待获取重量的切换过程
                                    await Task.Delay(6000);
                                    // Any receive event in the 6000 ms window counts. The window
                                    // is this long because the scale must send without being
                                    // asked.
                                    if (result)
                                    {
                                        await alertDialog.ShowInfoMessage("连接成功");
                                    }
                                    else
                                    {
                                        await alertDialog.ShowErrorMessage("连接失败");
                                    }
                                }
                                else
                                {
                                    await alertDialog.ShowErrorMessage("端口打开失败");
                                }
                            }
                            catch (Exception ex)
                            {
                                // An exception is logged only, and the finally block runs the
                                // usual teardown.
                                LogUtil.Error(ex, "映拓一秤主动发");
                            }
                            finally
                            {
                                WeightUtils.cancellationToken?.Cancel();
                                await Task.Delay(100);
                                WeightUtils.cancellationToken = null;
                                serial.Close();
                                serial = null;
                                await Task.Delay(200);
                            }
                            return;
                        }
                    // Models not listed above cannot be tested. The method returns without
                    // touching the serial port or the engine.
                    default:
                        {
                            // This path shows the message at once, without stopping the engine or
                            // changing the static token.
                            await alertDialog.ShowErrorMessage("未支持测试的型号");
                            return;
                        }
                }
            }
            catch (Exception ex)
            {
                // This catches failures outside a model block, such as parsing balanceType.
                LogUtil.Error("秤连接测试异常", ex);
            }
        }
    }
}
