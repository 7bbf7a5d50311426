namespace DALLALIN.RMS.POS.Cores;

public partial class LocalData
{
    public partial class Tasks
    {
        private static bool _isStartInterval = false;

        /// <summary>
        /// 挂单（未取回的快餐挂单）数量
        /// </summary>
        internal static Task<int> GetHeldOrderCountAsync()
        {
            return new DALLALIN.RMS.Business.Dals.OrderBusiness().GetSnackHangOrderCount();
        }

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
