namespace DALLALIN.RMS.Business
{
    /// <summary>
    /// 业务层通知宿主（本地服务 / POS 客户端）的回调：由宿主启动时设置，
    /// 业务层在数据变化时调用以刷新终端、播放语音等。未设置时不通知。
    /// </summary>
    public static partial class ClientBusinessDelegate
    {
        /// <summary>
        /// 通知终端刷新通知消息
        /// </summary>
        public static Action NoticeRefreshMsg { get; set; }

        /// <summary>
        /// 通知终端刷新桌台
        /// </summary>
        public static Action SendTableRefreshMsg { get; set; }

        /// <summary>
        /// 通知终端需要导入扫码点餐订单
        /// </summary>
        public static Action SendNeedImportWctOrderRefreshMsg { get; set; }

        /// <summary>
        /// 播放语音（文本，播放次数，是否读数字）
        /// </summary>
        public static Action<string, int, bool> PlayVoice { get; set; }
    }
}
