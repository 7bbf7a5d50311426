namespace DALLALIN.RMS.Common
{
    /// <summary>
    /// 公共常量
    /// </summary>
    public static class Consts
    {
        /// <summary>
        /// TCP 消息体结束标记（收发两端一致）
        /// </summary>
        public const string TcpMsgEndFlagsString = "$#END#$";

        /// <summary>
        /// 系统最大日期：结束日期不早于它视为长期有效
        /// </summary>
        public static readonly DateTime RMS_MaxDate = new DateTime(2099, 12, 31);
    }
}
