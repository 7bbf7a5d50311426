/*
 * Starts the local service check synchronously, then runs the one-time startup tasks on the thread
 * pool without waiting, and logs any exception so it does not go unobserved.
 */
using System.Threading.Tasks;
using DALLALIN.RMS.Common.Log;

namespace DALLALIN.RMS.POS.Cores;

public static partial class LocalBusiness
{
    /// <summary>
    /// 登录后启动本机的定时任务：本地服务状态检查，以及一次性的启动任务（电子秤、商品图片、定时上传设备信息）。
    /// 两者自身防重复启动，重复登录不会多开。
    /// </summary>
    public static void StartAllTimerTask()
    {
        LocalData.Tasks.StartCheckServiceTask();
        _ = Task.Run(async () =>
        {
            try
            {
                await LocalData.Tasks.StartTask();
            }
            catch (System.Exception ex)
            {
                LogUtil.Error("启动本机任务失败", ex);
            }
        });
    }
}
