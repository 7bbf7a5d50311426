/*
 * Answers LAN discovery broadcasts from clients, but only once the database is usable and the shop
 * is registered. ExecuteAsync waits for that state, then gives StartReceiveBroadCastAsync the
 * first free UDP port from 5670 to 5679. That method keeps receiving until the stopping token
 * fires. For each valid "ip|port|0" datagram it sends back a header, a connection string rewritten
 * by getDbConnectStr, a web API address and the machine name. The token is kept in a field so the
 * receive loop can watch it.
 */
using Microsoft.Extensions.Hosting;
using Newtonsoft.Json;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Dals;
using DALLALIN.RMS.Business.Infrastructure;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.Common;
using NetWorkUtil = DALLALIN.RMS.Common.NetWorkUtil;
using DALLALIN.RMS.Common.Log;
using DALLALIN.RMS.WinService.Cores;
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace DALLALIN.RMS.WinService.Tasks
{
    public class BroadcastHostTask : BackgroundService
    {
        /// <summary>
        /// Set by ExecuteAsync before any port is opened; the receive loop reads this field rather
        /// than taking the token as a parameter.
        /// </summary>
        private CancellationToken stoppingToken;

        protected override async Task ExecuteAsync(CancellationToken stoppingToken)
        {
            this.stoppingToken = stoppingToken;

            //等待数据库加载成功
            while (!stoppingToken.IsCancellationRequested)
            {
                // When CanRun fails, retry after 5 s. When it passes, both DbConnectHelper.IsDbOk
                // and IsRegistered must also hold, otherwise poll again every 2 s.
                bool result = await ServiceHelper.CanRun(true).ConfigureAwait(false);
                if (!result)
                {
                    await Task.Delay(5 * 1000, stoppingToken).ConfigureAwait(false);
                    continue;
                }
                else
                {
                    if (DbConnectHelper.IsDbOk && ShopConfig.Instance.IsRegistered)
                    {
                        break;
                    }
                    await Task.Delay(2000, stoppingToken);
                }
            }

            int listenPort = 5670;
            // Ports are tried in order. A port that is in use, or whose UdpClient cannot be
            // created, moves on to the next. StartReceiveBroadCastAsync returns only when its loop
            // ends, so the break stops the search after the first port that started.
            while (listenPort < 5680)
            {
                try
                {
                    if (!ServerHostService.PortInUse(listenPort))
                    {
                        await this.StartReceiveBroadCastAsync(listenPort);
                        break;
                    }
                }
                catch (Exception ex)
                {
                    LogUtil.Error("监听广播失败", ex);
                }

                listenPort++;
            }
        }

        private async Task StartReceiveBroadCastAsync(int listenPort)
        {
            //接收
            UdpClient receiveClient = new UdpClient(listenPort);
            IPEndPoint receiveIPEndPoint = new IPEndPoint(IPAddress.Any, listenPort);
            int listenedPort = ((IPEndPoint)receiveClient.Client.LocalEndPoint).Port;

            try
            {
                try
                {
                    while (!stoppingToken.IsCancellationRequested)
                    {
                        try
                        {
                            // Polling Available with a 10 ms delay lets cancellation end the loop,
                            // because ReceiveAsync is called without the token.
                            if (receiveClient.Available <= 0)
                            {
                                await Task.Delay(10, stoppingToken);
                                continue;
                            }

                            var res = await receiveClient.ReceiveAsync();
                            receiveIPEndPoint = res.RemoteEndPoint;

                            var buffer = res.Buffer;
                            string messages = System.Text.Encoding.ASCII.GetString(buffer, 0, buffer.Length);
                            if (!messages.Contains("|") || messages.ToCharArray().Count(c => c == '|') != 2)
                            {
                                continue;
                            }
                            string clientHostIP = messages.Split('|')[0];
                            int clientPort = TryConvertUtil.ToInt(messages.Split('|')[1]);
                            string action = messages.Split('|')[2];
                            string logMsg = string.Format("从 {0}  :   {1} 获取到广播。", receiveIPEndPoint.ToString(), messages);
                            LogUtil.Debug(logMsg);
                            //只接收搜索主机
                            if (action != "0")
                            {
                                continue;
                            }

                            try
                            {
                                using (Socket sendClient = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp))
                                {
                                    // Evaluates to "RMSX01".
                                    string head = "RMSX" + "1".PadLeft(2, '0');
                                    //action为1表示返回服务端信息
                                    //消息格式：head | 服务主机数据库连接字符串 | 服务主机Web监控端口和主机名 | 
                                    //如（RMSX01|服务主机数据库连接字符串|http://localhost:80/hub）
                                    //替换字符串中对于服务端才能访问到的部分
                                    {
                                        // The reply goes to the IP and port written inside the
                                        // message, not to the endpoint the datagram came from. The
                                        // web address uses the same GetSegmentIP result that
                                        // getDbConnectStr applies to the connection string.
                                        string sendMsg = $"{head}|{(getDbConnectStr(clientHostIP))}|http://{NetWorkUtil.GetSegmentIP(clientHostIP)}:{ServerHostService.WebAPIPort}|{Environment.MachineName}";
                                        byte[] sendBytes = System.Text.Encoding.ASCII.GetBytes(sendMsg);
                                        // A malformed IP makes Parse throw. The catch below logs
                                        // it and the loop goes on to the next datagram.
                                        IPAddress iPAddress = System.Net.IPAddress.Parse(clientHostIP);
                                        IPEndPoint iPEndPoint = new System.Net.IPEndPoint(iPAddress, clientPort);
                                        await sendClient.SendToAsync(sendBytes, iPEndPoint);
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                LogUtil.Error("发送广播错误", ex);
                            }
                        }
                        catch (SocketException ex)
                        {
                            // Socket and disposal errors are logged and the loop continues with
                            // the next iteration.
                            LogUtil.Error("发送广播错误", ex);
                        }
                        catch (ObjectDisposedException ex)
                        {
                            LogUtil.Error("发送广播错误", ex);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any other exception ends the receive loop, after which the client is closed
                    // and disposed.
                    LogUtil.Error("发送广播错误", ex);
                }

                receiveClient.Close();
            }
            finally
            {
                receiveClient?.Dispose();
            }
        }

        private string getDbConnectStr(string anotherHostIp)
        {
            string str = NetWorkUtil.GetSegmentIP(anotherHostIp);
            string connectStr = DbConnectHelper.ConnectionString;

            MySqlConnector.MySqlConnectionStringBuilder stringBuilder = new MySqlConnector.MySqlConnectionStringBuilder(connectStr);
            if (stringBuilder.Server.ToLower() == "localhost" || stringBuilder.Server.ToLower() == "127.0.0.1" || stringBuilder.Server == ".")
            {
                stringBuilder.Server = str;
            }
            return stringBuilder.ToString();
        }
    }
}
