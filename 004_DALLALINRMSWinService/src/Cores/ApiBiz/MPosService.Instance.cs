/*
 * Holds the shared state and helpers behind the MPosService partial class. It keeps process-wide
 * caches for sync state, idempotent trade numbers and per-client table order version snapshots,
 * all static, so every request instance sees the same data. Each request gets its own instance
 * through Instance. The static constructor registers handlers that let the mobile app API service
 * run member login and deposit-with-create through instances that carry no request. The
 * consumption lookup and result building here are reused by the other request methods of the
 * class.
 */
using System.Collections.Concurrent;
using Microsoft.AspNetCore.Http;
using DALLALIN.RMS.Business.Infrastructure;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Common.Exceptions;
using DALLALIN.RMS.Models.ViewModels.MPos;

namespace DALLALIN.RMS.WinService.Cores.ApiBiz
{
    public partial class MPosService : BaseWebApiServiceFacade
    {
        /// <summary>
        /// This constant and the caches below are static and shared by all instances. The plain
        /// Dictionary caches are not thread-safe, so concurrent requests must reach them only while
        /// holding their matching lock object.
        /// </summary>
        private const int TableOrderVersionHistoryLimit = 20;

        /// <summary>
        /// 并发互斥对象（同步状态）。
        /// </summary>
        private static readonly object SyncStateLocker = new object();

        /// <summary>
        /// 同步状态字典。
        /// </summary>
        private static readonly Dictionary<string, SyncState> SyncStateMap =
            new Dictionary<string, SyncState>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// 幂等交易号缓存。
        /// </summary>
        private static readonly ConcurrentDictionary<string, IdempotencyEntry> IdempotencyTradeNoMap =
            new ConcurrentDictionary<string, IdempotencyEntry>(StringComparer.Ordinal);

        /// <summary>
        /// 交易号幂等缓存过期时长。
        /// </summary>
        private static readonly TimeSpan IdempotencyTradeNoExpireTime = TimeSpan.FromHours(24);

        /// <summary>
        /// MQTT 下发配置异步刷新互斥锁（只允许单次异步刷新并发）。
        /// </summary>
        private static readonly SemaphoreSlim MqttConfigRefreshLocker = new SemaphoreSlim(1, 1);

        /// <summary>
        /// 桌台订单版本快照互斥对象。
        /// </summary>
        private static readonly object TableOrderVersionLocker = new object();

        /// <summary>
        /// 桌台订单版本快照过期时长（30 分钟）。
        /// </summary>
        private static readonly TimeSpan TableOrderVersionSnapshotExpireTime = TimeSpan.FromMinutes(30);

        /// <summary>
        /// 收银端-桌台订单版本快照（按客户端缓存）。
        /// </summary>
        private static readonly Dictionary<string, ClientVersionSnapshot> TableOrderVersionSnapshots =
            new Dictionary<string, ClientVersionSnapshot>(StringComparer.Ordinal);



        /// <summary>
        /// 幂等交易号缓存条目。
        /// </summary>
        private class IdempotencyEntry
        {
            /// <summary>
            /// 交易号。
            /// </summary>
            public string TradeNo { get; set; } = string.Empty;

            /// <summary>
            /// 创建时间。
            /// </summary>
            public DateTime CreatedTime { get; set; }
        }


        /// <summary>
        /// 同步状态。
        /// </summary>
        private class SyncState
        {
            /// <summary>
            /// 状态值。
            /// </summary>
            public string State { get; set; } = string.Empty;

            /// <summary>
            /// 同步时间。
            /// </summary>
            public DateTime SyncedAt { get; set; }
        }

        /// <summary>
        /// 桌台订单版本快照（用于跨终端更新提醒）。
        /// </summary>
        private class ClientVersionSnapshot
        {
            /// <summary>
            /// 订单键 -> 版本号。
            /// </summary>
            public Dictionary<string, string> Versions { get; set; } = new Dictionary<string, string>();

            /// <summary>
            /// 快照时间。
            /// </summary>
            public DateTime SnapshotTime { get; set; }
        }

        /// <summary>
        /// 生成订单金额逻辑结果（序列化的订单逻辑数据）。
        /// </summary>
        /// <param name="consumption">结算上下文。</param>
        /// <returns>订单逻辑结果。</returns>
        private static OrderLogicResult BuildOrderLogicResult(ConsumptionService consumption)
        {
            // A null context gives an empty result rather than an exception, so callers can always
            // return the value.
            if (consumption == null)
            {
                return new OrderLogicResult();
            }

            // A null from the serializer is turned into an empty string, so OrderLogicData is
            // never null when a context was given.
            var orderData = ConsumptionLogic.SerializeAmountLogic(consumption.OrderLogic) ?? string.Empty;

            // 构建订单
            var data = new OrderLogicResult();

            data.OrderLogicData = orderData;

            return data;

        }

        /// <summary>
        /// 解析当前客户端标识与终端Id，统一用于接口请求上下文传递。
        /// </summary>
        /// <returns>客户端标识与终端Id元组。</returns>
        private (string RequestClientId, long RequestDeviceId) GetClientAndDeviceIds()
        {
            // The client id is read from the current request first and falls back to
            // SecurityUtil.ClientId when it is null, empty or whitespace.
            var requestClientId = WebApiHelper.GetClientDeviceId(_request);
            if (requestClientId.IsNullOrWhiteSpace())
            {
                requestClientId = SecurityUtil.ClientId;
            }

            // Device id is 0 when the current service context has no request terminal, so 0 stands
            // for an unknown device.
            var requestDeviceId = ServiceContext.Current.RequestTerminal?.DeviceId ?? 0L;
            return (requestClientId, requestDeviceId);
        }

        /// <summary>
        /// 获取消费信息上下文
        /// </summary>
        /// <param name="consumptionId">消费ID</param>
        /// <param name="contextType">订单类型</param>
        /// <returns></returns>
        /// <exception cref="MessageException"></exception>
        private async Task<ConsumptionService> GetConsumptionServiceAsync(long consumptionId, MPosOrderContextType contextType)
        {
            // Zero and negative IDs are rejected before any lookup.
            if (consumptionId <= 0)
                throw new MessageException("订单ID不能为空");

            // Each call builds a new ConsumptionService and loads the consumption by id.
            var consumption = await new ConsumptionService().GetConsumptionAsync(consumptionId);

            return consumption;
        }

        /// <summary>
        /// 按当前请求创建服务实例，请求之间不共享
        /// </summary>
        public static MPosService Instance(HttpRequest request)
        {
            // Every call returns a new instance bound to the given request, so instance state is
            // never shared between requests; only the static fields are.
            return new MPosService(request);
        }

        protected MPosService(HttpRequest request)
        {
            _request = request;
        }

        /// <summary>
        /// 会员登录到单据、订金转收款要用本服务的单据上下文，由本服务注册给移动端接口服务
        /// </summary>
        static MPosService()
        {
            // The static constructor runs once, before the first use of MPosService. Each handler
            // builds a fresh instance with a null request, so these calls are served without an
            // HttpRequest.
            ApiServiceFacade.MPosAppApiService.MemberLoginHandler = request => new MPosService(null).MemberAccountLoginAsync(request);
            ApiServiceFacade.MPosAppApiService.DepositPayWithCreateHandler = request => new MPosService(null).MPosSettleDepositPayWithCreate(request);
        }
    }
}
