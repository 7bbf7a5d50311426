/*
 * Generates 64-bit ids from a millisecond clock, the configured WorkerId and a per-millisecond
 * counter. Everything runs under one lock, so concurrent callers never receive the same value.
 * Time occupies the high bits, followed by 10 worker bits and then 12 sequence bits.
 */
namespace DALLALIN.RMS.Common.SnowFlake
{
    /// <summary>
    /// 雪花 ID：41 位毫秒时间戳 + 10 位机器号 + 12 位序号，同一进程内唯一且递增
    /// </summary>
    public static class SnowFlakeUtil
    {
        /// <summary>
        /// 起始时间 2020-01-01 UTC
        /// </summary>
        private static readonly long Epoch = new DateTime(2020, 1, 1, 0, 0, 0, DateTimeKind.Utc).Ticks / TimeSpan.TicksPerMillisecond;

        private const int WorkerIdBits = 10;
        private const int SequenceBits = 12;
        /// <summary>
        /// Both masks are all ones across their width: 1023 for the worker and 4095 for the
        /// sequence.
        /// </summary>
        private const long MaxWorkerId = (1L << WorkerIdBits) - 1;
        private const long SequenceMask = (1L << SequenceBits) - 1;

        private static readonly object _lock = new object();
        private static long _lastTimestamp = -1L;
        private static long _sequence;

        /// <summary>
        /// 机器号（0-1023），由登记终端时分配；超出范围取低 10 位
        /// </summary>
        public static long WorkerId { get; set; }

        private static long CurrentMillis() => DateTime.UtcNow.Ticks / TimeSpan.TicksPerMillisecond - Epoch;

        /// <summary>
        /// 取下一个 ID
        /// </summary>
        public static long GetId()
        {
            lock (_lock)
            {
                var timestamp = CurrentMillis();
                // 时钟回拨时沿用上次的时间戳，保证不重复、不倒退
                if (timestamp < _lastTimestamp) timestamp = _lastTimestamp;

                if (timestamp == _lastTimestamp)
                {
                    // Wraps 4095 back to 0, which signals that 4096 ids have already been issued
                    // in this millisecond.
                    _sequence = (_sequence + 1) & SequenceMask;
                    if (_sequence == 0)
                    {
                        // 本毫秒序号用完：借用下一毫秒，保证唯一且递增
                        timestamp = _lastTimestamp + 1;
                    }
                }
                else
                {
                    _sequence = 0;
                }

                _lastTimestamp = timestamp;
                // Time is shifted left by 22 bits. For example, WorkerId 5 and sequence 3
                // contribute 5<<12|3 = 20483 below it, and WorkerId 1025 is masked down to 1.
                return (timestamp << (WorkerIdBits + SequenceBits)) | ((WorkerId & MaxWorkerId) << SequenceBits) | _sequence;
            }
        }

        /// <summary>
        /// 取下一个 ID 的字符串
        /// </summary>
        public static string GetIdStr() => GetId().ToString();
    }
}
