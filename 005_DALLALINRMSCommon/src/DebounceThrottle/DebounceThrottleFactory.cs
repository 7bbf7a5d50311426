/*
 * Two ways to rate-limit an async action behind IDebounceThrottle. The debouncer runs only the
 * last call of a burst once a quiet interval has passed. The throttler runs a call and ignores the
 * others inside a window. State is kept per instance under a lock, so callers that should be
 * limited together must share one instance.
 */
namespace DALLALIN.RMS.Common.DebounceThrottle
{
    /// <summary>
    /// 创建防抖、节流执行器
    /// </summary>
    public static class DebounceThrottleFactory
    {
        /// <summary>
        /// 防抖：间隔 milliseconds 内的连续请求只执行最后一次（最后一次请求后等满间隔才执行）
        /// </summary>
        public static IDebounceThrottle CreateDebounce(int milliseconds) => new Debouncer(milliseconds);

        /// <summary>
        /// 节流：执行后 milliseconds 内的请求被忽略
        /// </summary>
        public static IDebounceThrottle CreateThrottle(int milliseconds) => new Throttler(milliseconds);

        private sealed class Debouncer : IDebounceThrottle
        {
            private readonly int _milliseconds;
            private readonly object _lock = new object();
            /// <summary>
            /// This is the token source of the pending wait, which a newer call cancels and
            /// replaces.
            /// </summary>
            private CancellationTokenSource _cts;

            public Debouncer(int milliseconds)
            {
                _milliseconds = milliseconds;
            }

            public async Task ExecuteAsync(Func<Task> action)
            {
                CancellationTokenSource cts;
                lock (_lock)
                {
                    _cts?.Cancel();
                    _cts = cts = new CancellationTokenSource();
                }
                try
                {
                    // With 300 ms, calls at 0, 100 and 200 ms cancel each other's waits, and only
                    // the third runs, at about 500 ms. The superseded calls return without running
                    // their action.
                    await Task.Delay(_milliseconds, cts.Token);
                }
                catch (TaskCanceledException)
                {
                    // 被后来的请求取代
                    return;
                }
                lock (_lock)
                {
                    // Even when the delay ends just as a newer call arrives, only the call that
                    // still owns _cts runs.
                    if (!ReferenceEquals(_cts, cts)) return;
                    _cts = null;
                }
                await action();
            }
        }

        private sealed class Throttler : IDebounceThrottle
        {
            private readonly long _milliseconds;
            private readonly object _lock = new object();
            /// <summary>
            /// long.MinValue means nothing has run yet, so the first call always runs.
            /// </summary>
            private long _lastTick = long.MinValue;

            public Throttler(int milliseconds)
            {
                _milliseconds = milliseconds;
            }

            public async Task ExecuteAsync(Func<Task> action)
            {
                var now = Environment.TickCount64;
                lock (_lock)
                {
                    // With 1000 ms, a run at tick 0 blocks a call at tick 500 but not one at 1000.
                    // The window starts when the action starts, whether or not the action
                    // succeeds.
                    if (_lastTick != long.MinValue && now - _lastTick < _milliseconds) return;
                    _lastTick = now;
                }
                await action();
            }
        }
    }
}
