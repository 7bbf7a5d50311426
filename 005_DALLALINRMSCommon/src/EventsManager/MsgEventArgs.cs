namespace DALLALIN.RMS.Common.EventsManager
{
    /// <summary>
    /// 消息事件参数
    /// </summary>
    public class MsgEventArgs : EventArgs
    {
        public MsgEventArgs(string eventName)
        {
            EventName = eventName;
        }

        /// <summary>
        /// 事件名
        /// </summary>
        public string EventName { get; }

        /// <summary>
        /// 事件数据
        /// </summary>
        public object Data { get; set; }
    }
}
