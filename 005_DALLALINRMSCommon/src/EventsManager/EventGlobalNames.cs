namespace DALLALIN.RMS.Common.EventsManager
{
    /// <summary>
    /// 全局事件名
    /// </summary>
    public static class EventGlobalNames
    {
        /// <summary>
        /// 选择图片完成（后接 _请求码 区分发起方）
        /// </summary>
        public const string SELECT_IMAGE_EVENT = "SELECT_IMAGE_EVENT";
    }
}
