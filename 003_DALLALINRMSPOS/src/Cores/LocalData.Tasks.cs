/*
 * Holds the local background plumbing. Interval starts the message-client connection only once.
 * Voice announcements go through an unbounded channel that a single background loop drains, and
 * PendingVoiceBroadcastLoopAsync starts that loop on its first call.
 */
using System.Threading.Channels;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.Models.ViewModels;

namespace DALLALIN.RMS.POS.Cores;

public partial class LocalData
{
    public partial class Tasks
    {
        private static bool _isStartInterval = false;

        /// <summary>
        /// 挂单（未取回的快餐挂单）数量
        /// </summary>
        internal static Task<int> GetHeldOrderCountAsync()
        {
            return new DALLALIN.RMS.Business.Dals.OrderBusiness().GetSnackHangOrderCount();
        }

        /// <summary>
        /// 启动（登录前即需运行的）定时任务：连接本机服务的消息队列（断线每 3 秒重连、心跳）。
        /// 启动时调用一次，重复调用不会再开定时器
        /// </summary>
        internal static void Interval()
        {
            if (_isStartInterval)
            {
                return;
            }
            _isStartInterval = true;
            MsgClientTask();
        }

        /// <summary>
        /// 待语音播报的消息（本地服务转来的桌台呼叫、叫号等），登录后依次播报
        /// </summary>
        internal static readonly Channel<PlayVoicePayload> PendingVoiceBroadcasts = Channel.CreateUnbounded<PlayVoicePayload>();

        /// <summary>
        /// Lazy delays the loop until it is first requested, and in its default mode it runs the
        /// factory only once even under concurrent access.
        /// </summary>
        private static readonly Lazy<Task> _pendingVoiceBroadcastLoop = new(() => Task.Run(async () =>
        {
            // Messages written before the loop starts stay in the channel, and each Play call
            // finishes before the next message is read.
            await foreach (var voice in PendingVoiceBroadcasts.Reader.ReadAllAsync())
            {
                PlayVoiceService.Play(voice.Text, voice.RepeatCount, voice.IsVip);
            }
        }));

        /// <summary>
        /// 启动获取待语音播报消息的队列（登录后调用），重复调用只启动一次
        /// </summary>
        public static Task PendingVoiceBroadcastLoopAsync()
        {
            _ = _pendingVoiceBroadcastLoop.Value;
            return Task.CompletedTask;
        }
    }
}
