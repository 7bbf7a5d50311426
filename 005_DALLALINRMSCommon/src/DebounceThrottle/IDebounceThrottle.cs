namespace DALLALIN.RMS.Common.DebounceThrottle
{
    /// <summary>
    /// 防抖 / 节流执行器
    /// </summary>
    public interface IDebounceThrottle
    {
        /// <summary>
        /// 提交一次执行请求
        /// </summary>
        Task ExecuteAsync(Func<Task> action);
    }
}
