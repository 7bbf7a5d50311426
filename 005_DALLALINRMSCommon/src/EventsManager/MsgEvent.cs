/*
 * In-process publish/subscribe keyed by event name. Receive stores async or sync delegates in a
 * per-name list, optionally tagged with an owner id, and RemoveListener takes them out by the same
 * handler and id. Send copies the list and calls each handler in registration order, awaiting the
 * async ones one after another. The dictionary is concurrent and each list is locked on itself, so
 * registering and sending can happen on different threads.
 */
using System.Collections.Concurrent;
using DALLALIN.RMS.Common.Log;

namespace DALLALIN.RMS.Common.EventsManager
{
    /// <summary>
    /// 进程内消息总线：按事件名登记监听者，Send 时依次通知
    /// </summary>
    public static class MsgEvent
    {
        /// <summary>
        /// 一条监听登记：处理方法与登记者标识（无标识时为 null）
        /// </summary>
        private sealed class Listener
        {
            public Delegate Handler;
            public string Id;
        }

        /// <summary>
        /// A list is created on the first registration for its name and is never removed, even
        /// after it becomes empty.
        /// </summary>
        private static readonly ConcurrentDictionary<string, List<Listener>> _listeners = new ConcurrentDictionary<string, List<Listener>>();

        private static void Add(string eventName, Delegate handler, string id = null, bool overwrite = false)
        {
            // Null or empty event names and null handlers are ignored without error.
            if (string.IsNullOrEmpty(eventName) || handler == null) return;
            var list = _listeners.GetOrAdd(eventName, _ => new List<Listener>());
            // Every read or write of a list happens under a lock on that same list.
            lock (list)
            {
                // 覆盖：同一登记者标识之前的监听先移除
                if (overwrite && id != null) list.RemoveAll(t => t.Id == id);
                // 同一处理方法（同一登记者）只登记一次，避免页面重复进入时收到多次
                if (!list.Exists(t => t.Id == id && t.Handler.Equals(handler))) list.Add(new Listener { Handler = handler, Id = id });
            }
        }

        private static void Remove(string eventName, Delegate handler, string id = null)
        {
            if (string.IsNullOrEmpty(eventName) || handler == null) return;
            if (_listeners.TryGetValue(eventName, out var list))
            {
                lock (list)
                {
                    // Both id and handler must match. The overloads without an id pass null, so
                    // they never remove listeners that were registered with an id.
                    list.RemoveAll(t => t.Id == id && t.Handler.Equals(handler));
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
        /// 登记异步监听（按登记者标识区分，同一组件的多个实例各自登记）
        /// </summary>
        /// <param name="eventName">事件名</param>
        /// <param name="handler">处理方法</param>
        /// <param name="id">登记者标识（如组件 Id），移除时按它找回本次登记</param>
        /// <param name="overwrite">是否覆盖该标识在此事件下已登记的监听</param>
        public static void Receive(string eventName, Func<object, MsgEventArgs, Task> handler, string id, bool overwrite = true) => Add(eventName, handler, id, overwrite);

        /// <summary>
        /// 移除异步监听
        /// </summary>
        public static void RemoveListener(string eventName, Func<object, MsgEventArgs, Task> handler) => Remove(eventName, handler);

        /// <summary>
        /// 移除某登记者标识登记的异步监听
        /// </summary>
        public static void RemoveListener(string eventName, Func<object, MsgEventArgs, Task> handler, string id) => Remove(eventName, handler, id);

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
                // Copying the handlers lets a handler register or remove listeners during dispatch
                // without disturbing this loop. Such changes take effect from the next Send.
                handlers = list.Select(t => t.Handler).ToArray();
            }
            foreach (var handler in handlers)
            {
                // Each handler gets its own args object carrying the same data.
                var args = new MsgEventArgs(eventName) { Data = data };
                try
                {
                    switch (handler)
                    {
                        case Func<object, MsgEventArgs, Task> asyncHandler:
                            // Awaiting here makes each async handler finish before the next one
                            // starts, and routes its exception into the catch below.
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
