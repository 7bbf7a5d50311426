/*
 * Lets any layer ask the main window to show a message by publishing it through MsgEvent under a
 * fixed event name, using a single shared instance.
 */
using DALLALIN.RMS.Common.EventsManager;

namespace DALLALIN.RMS.Business.Apis
{
    /// <summary>
    /// 界面提示：通过消息事件让主界面显示提示信息（主界面订阅 ShowInfoMessage）
    /// </summary>
    public class LoadingManager
    {
        /// <summary>
        /// 主界面显示提示信息的事件名
        /// </summary>
        public const string ShowInfoMessageEvent = "ShowInfoMessage";

        /// <summary>
        /// 单例
        /// </summary>
        public static LoadingManager Instance { get; } = new LoadingManager();

        /// <summary>
        /// The private constructor means Instance is the only object, so every message is sent with
        /// the same sender.
        /// </summary>
        private LoadingManager()
        {
        }

        /// <summary>
        /// 显示提示信息
        /// </summary>
        public async Task InvokeLoading(string message)
        {
            // Sends the message text with this instance as the sender. The message is shown only
            // by code that subscribes to ShowInfoMessageEvent.
            await MsgEvent.Send(ShowInfoMessageEvent, message, this);
        }
    }
}
