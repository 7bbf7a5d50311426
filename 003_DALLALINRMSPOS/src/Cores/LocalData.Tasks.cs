namespace DALLALIN.RMS.POS.Cores;

public partial class LocalData
{
    public partial class Tasks
    {
        private static bool _isStartInterval = false;

        /// <summary>
        /// 启动（登录前即需运行的）定时任务：连接本机服务的消息队列（断线每 3 秒重连、心跳）。
        /// 启动时调用一次，重复调用不会再开定时器
        /// </summary>
        internal static void Interval()
        {
            if (_isStartInterval)
            {
                return;
            }
            _isStartInterval = true;
            MsgClientTask();
        }
    }
}
