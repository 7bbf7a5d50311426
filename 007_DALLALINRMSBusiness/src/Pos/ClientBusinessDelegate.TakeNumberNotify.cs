namespace DALLALIN.RMS.Business
{
    public static partial class ClientBusinessDelegate
    {
        /// <summary>
        /// 发送叫号通知（取餐号；为空时只通知刷新），由POS客户端启动时设置
        /// </summary>
        public static Action<string> SendTakeNumberNotify { get; set; }
    }
}
