namespace DALLALIN.RMS.Common
{
    /// <summary>
    /// 系统时间：业务统一从这里取当前时间
    /// </summary>
    public static class RMSDateTime
    {
        /// <summary>
        /// 当前本地时间
        /// </summary>
        public static DateTime Now => DateTime.Now;
    }
}
