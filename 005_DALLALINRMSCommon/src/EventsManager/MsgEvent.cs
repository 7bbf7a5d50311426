using System.Collections.Concurrent;
using DALLALIN.RMS.Common.Log;

namespace DALLALIN.RMS.Common.EventsManager
{
    /// <summary>
    /// 进程内消息总线：按事件名登记监听者，Send 时依次通知
    /// </summary>
    public static class MsgEvent
    {
        private static readonly ConcurrentDictionary<string, List<Delegate>> _listeners = new ConcurrentDictionary<string, List<Delegate>>();

        private static void Add(string eventName, Delegate handler)
        {
            if (string.IsNullOrEmpty(eventName) || handler == null) return;
            var list = _listeners.GetOrAdd(eventName, _ => new List<Delegate>());
            lock (list)
            {
                // 同一处理方法只登记一次，避免页面重复进入时收到多次
                if (!list.Contains(handler)) list.Add(handler);
            }
        }

        private static void Remove(string eventName, Delegate handler)
        {
            if (string.IsNullOrEmpty(eventName) || handler == null) return;
            if (_listeners.TryGetValue(eventName, out var list))
            {
                lock (list)
                {
                    list.Remove(handler);
                }
            }
        }

        /// <summary>
        /// 登记异步监听
        /// </summary>
        public static void Receive(string eventName, Func<object, MsgEventArgs, Task> handler) => Add(eventName, handler);

        /// <summary>
        /// 登记同步监听
        /// </summary>
        public static void Receive(string eventName, Action<object, MsgEventArgs> handler) => Add(eventName, handler);

        /// <summary>
        /// 移除异步监听
        /// </summary>
        public static void RemoveListener(string eventName, Func<object, MsgEventArgs, Task> handler) => Remove(eventName, handler);

        /// <summary>
        /// 移除同步监听
        /// </summary>
        public static void RemoveListener(string eventName, Action<object, MsgEventArgs> handler) => Remove(eventName, handler);

        /// <summary>
        /// 发送消息：依次调用该事件名的全部监听；某个监听出错只记日志，不影响其余监听
        /// </summary>
        /// <param name="eventName">事件名</param>
        /// <param name="data">数据</param>
        /// <param name="sender">发送者</param>
        public static async Task Send(string eventName, object data = null, object sender = null)
        {
            if (string.IsNullOrEmpty(eventName) || !_listeners.TryGetValue(eventName, out var list)) return;
            Delegate[] handlers;
            lock (list)
            {
                handlers = list.ToArray();
            }
            foreach (var handler in handlers)
            {
                var args = new MsgEventArgs(eventName) { Data = data };
                try
                {
                    switch (handler)
                    {
                        case Func<object, MsgEventArgs, Task> asyncHandler:
                            await asyncHandler(sender, args);
                            break;
                        case Action<object, MsgEventArgs> syncHandler:
                            syncHandler(sender, args);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    LogUtil.Error($"消息处理出错，事件：{eventName}", ex);
                }
            }
        }
    }
}
