/*
 * Extends CancellationTokenSource so that a cancellation carries a reason string, with expiry of
 * the timeout reported as Timeout.
 */
namespace DALLALIN.RMS.Common.Tasks
{
    /// <summary>
    /// 带取消原因的取消源：到时自动取消（原因为 Timeout），或由调用方带原因取消（例如手动撤销支付）
    /// </summary>
    public class CancellationSourceWithReason : CancellationTokenSource
    {
        /// <summary>
        /// 到时自动取消时的原因
        /// </summary>
        public const string TimeoutReason = "Timeout";

        private string _reason;

        /// <param name="timeout">多长时间后自动取消</param>
        public CancellationSourceWithReason(TimeSpan timeout) : base(timeout)
        {
        }

        /// <summary>
        /// 取消原因：带原因取消时为该原因；到时自动取消为 Timeout；未取消为 null
        /// </summary>
        public string Reason => _reason ?? (IsCancellationRequested ? TimeoutReason : null);

        /// <summary>
        /// 带原因取消；已取消时保留第一次的原因
        /// </summary>
        public void Cancel(string reason)
        {
            // Stores the reason only when the source is not yet cancelled and no reason is set. If
            // the timeout fired first, the reason stays null and Reason reports Timeout.
            if (!IsCancellationRequested) Interlocked.CompareExchange(ref _reason, reason, null);
            Cancel();
        }
    }
}
