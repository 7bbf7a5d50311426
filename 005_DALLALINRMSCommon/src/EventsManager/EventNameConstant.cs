namespace DALLALIN.RMS.Common.EventsManager
{
    /// <summary>
    /// 本地消息转发到界面的事件名（与各页面 MsgEvent.Receive 的事件名一致）
    /// </summary>
    public static class EventNameConstant
    {
        /// <summary>
        /// 外卖订单数据变化（外卖页刷新）
        /// </summary>
        public const string TAKEOUT_ORDER_DATA_CHANGED_EVENT = "TAKEOUT_ORDER_DATA_CHANGED_EVENT";

        /// <summary>
        /// 桌台需要刷新
        /// </summary>
        public const string TABLE_REFRESH_EVENT = "TABLE_REFRESH_EVENT";

        /// <summary>
        /// 有新的 Wct 订单（订单页与主页提示）
        /// </summary>
        public const string NEW_WCT_ORDER_EVENT = "NEW_WCT_ORDER_EVENT";
    }
}
