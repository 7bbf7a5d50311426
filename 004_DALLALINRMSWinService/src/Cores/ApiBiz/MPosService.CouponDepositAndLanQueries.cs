/*
 * Answers POS terminal requests for member card balance, coupon templates, the current snack
 * order, deposit orders, the kitchen in-production summary, booking orders and LAN connection
 * details. Most methods create a fresh API or business object for each call and pass the request
 * through. Bad input, or a missing result, is turned into a MessageException that carries a
 * user-facing text. Shared state is read from the DataCache.Instance online and offline configs,
 * the incoming request and ServiceContext.Current.
 */
using DALLALIN.RMS.BusinessLogicCommon;
using DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig;
using DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.POS;
using DALLALIN.RMS.Models.ParamModel.TakeNumber;
using System.Threading.Tasks;
using NetCoreServer;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Dals;
using DALLALIN.RMS.Business.Infrastructure;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.Business.Services.TakeNumber;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Common.Exceptions;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.Enums;
using DALLALIN.RMS.Models.Enums.Consumption;
using DALLALIN.RMS.Models.Enums.Dish;
using DALLALIN.RMS.Models.ResponseModel.Coupon;
using DALLALIN.RMS.Models.ViewModels;
using DALLALIN.RMS.Models.ViewModels.Consumption;
using DALLALIN.RMS.Models.ViewModels.Credit;
using DALLALIN.RMS.Models.ViewModels.MPos;
using DALLALIN.RMS.Models.ViewModels.Order;
using DALLALIN.RMS.Models.ViewModels.TakeNumber;
using System.Net.Http;
using System.Net.Http.Json;
using System.Net.Http.Headers;
using Newtonsoft.Json;
using DALLALIN.RMS.Models.ViewModels.Deposit;
using MQTTnet.Protocol;

namespace DALLALIN.RMS.WinService.Cores.ApiBiz
{
    public partial class MPosService : BaseWebApiServiceFacade
    {
        /// <summary>
        /// 获取会员卡可用于消费的余额
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>

        public async Task<decimal> MPosCanUseBalanceAsync(MPosCanUseBalanceRequest request)
        {
            // Rejects a null request or a card id of zero or less before any remote call is made.
            if (request == null || request.CardId <= 0)
            {
                throw new MessageException("卡参数错误");
            }
            //请求的参数不允许卡支付的账
            decimal notAllowCardPayDishAmount = request.NotAllowCardPayDishAmount;
            // When UseOrderCardLimit is set, the caller's NotAllowCardPayDishAmount is discarded.
            // It is replaced by the amount computed from the consumption loaded by ConsumptionId
            // and OrderContextType.
            if (request.UseOrderCardLimit)
            {
                //订单卡限制
                var consumption = await GetConsumptionServiceAsync(request.ConsumptionId, request.OrderContextType);
                notAllowCardPayDishAmount = consumption.GetNotAllowCardPayDishAmount();
            }
            // MemberApi does the actual balance calculation from the card, the pay and consume
            // amounts, and the excluded amount chosen above.
            return await new MemberApi().GetCanUseBalanceForConsume(request.CardId, request.PayAmount, request.ConsumeAmount, notAllowCardPayDishAmount);
        }

        /// <summary>
        /// 获取优惠券模板
        /// </summary>
        /// <param name="name">名称</param>
        /// <param name="couponType">券类型</param>
        /// <returns></returns>
        public async Task<List<CouponTemplateResponse>> GetCouponTemplatesAsync(string name, int couponType)
        {
            // Name and couponType are passed unchanged, so any matching or filtering is left to
            // CouponApi.
            return await new CouponApi().GetCouponTemplate(name, couponType);
        }

        /// <summary>
        /// 根据券包id查询券信息
        /// </summary>
        /// <param name="packageId">券包Id</param>
        /// <returns></returns>
        public async Task<List<CouponTemplateResponse>> GetCouponTemplatesByPackageIdAsync(long packageId)
        {
            return await new CouponApi().GetCouponTemplateByPackageId(packageId);
        }

        /// <summary>
        /// 创建快餐单通用
        /// </summary>
        /// <param name="request">获取当前快餐单参数</param>
        /// <returns>订单逻辑结果</returns>
        public async Task<OrderLogicResult> GetCurrentSnackOrderAsync(GetCurrentSnackOrderRequest request)
        {
            // Takes the device id from the current request. If it is null, empty or whitespace,
            // SecurityUtil.ClientId is used instead.
            var clientDeviceId = WebApiHelper.GetClientDeviceId(_request);
            if (clientDeviceId.IsNullOrWhiteSpace())
            {
                clientDeviceId = SecurityUtil.ClientId;
            }
            // The terminal device id becomes 0 when no terminal is attached to the current service
            // context.
            long deviceId = ServiceContext.Current.RequestTerminal?.DeviceId ?? 0;
            var order = await OrderService.CreatePOSSnackSettle(clientDeviceId, deviceId);

            // A null order or a null OrderLogic stops here, so the later steps can dereference
            // order.OrderLogic.
            if (order?.OrderLogic == null)
            {
                throw new MessageException("创建快餐单失败");
            }

            // The card is reprocessed only when the caller asks for RefreshMember and the order
            // already holds a card with a positive id. Otherwise the order is returned as created.
            if (request.RefreshMember && order.OrderLogic?.CardInfo?.CardId > 0)
            {
                await ProcessCardAsync(order, order.OrderLogic.CardInfo.CardId);
            }

            return BuildOrderLogicResult(order);
        }

        /// <summary>
        /// 获取订金单详情
        /// </summary>
        public async Task<DepositOrderDetailViewModel> GetDepositOrderDetailAsync(long id)
        {
            // Ids of zero or less are rejected without calling the deposit API.
            if (id <= 0)
                throw new MessageException("订金单ID无效");
            var depositApi = new DepositApi();
            var detail = await depositApi.GetDepositOrderDetailAsync(id);
            // A null detail, or one whose Id is 0, is reported as a deposit order that does not
            // exist.
            if (detail == null || detail.Id == 0)
                throw new MessageException("订金单不存在");
            return detail;
        }

        /// <summary>
        /// 分页查询订金单列表
        /// </summary>
        public async Task<DepositOrderListSummaryResponseModel> GetDepositOrderListAsync(DepositOrderListParamModel request)
        {
            var api = new DepositApi();
            // A null request is replaced by a default parameter model, so the API never receives
            // null.
            return await api.GetDepositOrderListAsync(request ?? new DepositOrderListParamModel());
        }

        /// <summary>
        /// 获取顾客洞窗叫号信息
        /// </summary>
        /// <returns></returns>
        public async Task<MposInProductionListResult> MPosGetInProductionListAsync(MposInProductionListRequest request)
        {
            /// <summary>
            /// 上线配置
            /// </summary>
            var businessConfig = DataCache.Instance.OnlineConfig;
            // Asks for one page of Int32.MaxValue rows so that every in-production order for the
            // business date comes back. Sorting is ascending only when OrderDisplaySorting is 2.
            var paramModel = new TakeNumberListParamModel
            {
                PageNum = 1,
                PageSize = Int32.MaxValue,
                BusinessDate = request.BusinessDate,
                TakeMeelStatusItems = new List<int>()
                {
                TakeMeelStatusEnum.正在制作.GetHashCode()
                },
                IsAsc = businessConfig.OrderDisplaySorting == 2
            };
            var data = await new TakeNumberService().GetTakeNumberOrderList(paramModel);

            // 根据配置获取份数单位
            var unitName = businessConfig.DishDisplayUnit switch
            {
                (int)DishDisplayUnitEnum.份 => "份",
                (int)DishDisplayUnitEnum.杯 => "杯",
                (int)DishDisplayUnitEnum.自定义 => businessConfig.DishDisplayCustomUnit,
                _ => "份" // 默认显示"份"
            };
            
            // 计算在制订单包含的菜品份数
            var dishQuantity = data.Sum(t => t.DishQuantity);
            
            // 计算等待预计时间
            var waitingMinutes = dishQuantity * businessConfig.CalculateByAverageCookingTimePerDish;
            // InProductionCount is the number of orders, while DishQuantity is the summed dish
            // count.
            return new MposInProductionListResult()
            {
                /// <summary>
                /// 正在制作数量
                /// </summary>
                InProductionCount = data.Count,
                /// <summary>
                /// 正在制作盒饭数量(或菜品数量)
                /// </summary>
                DishQuantity = dishQuantity,
                /// <summary>
                /// 等待预计时间（分钟）
                /// </summary>
                WaitingMinutes = waitingMinutes,
                /// <summary>
                /// 份数单位名称
                /// </summary>
                UnitName = unitName
            };
        }

        /// <summary>
        /// 根据预约单ID查询预约单列表
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<List<PosBookingOrderInfo>> GetBookOrdersAsync(GetBookOrdersRequest request)
        {
            // A null request or an empty id list returns an empty list without querying.
            if (request == null || request.BookingOrderIds.IsNullOrEmpty())
            {
                return new List<PosBookingOrderInfo>();
            }
            var orderBusiness = new OrderBusiness();
            // The Contains call inside the predicate filters the query to rows whose Id is in the
            // requested list.
            var list = await orderBusiness.QueryAsync<PosBookingOrderInfo>(t => request.BookingOrderIds.Contains(t.Id));
            return list;
        }

        /// <summary>
        /// 获取厨显局域网连接信息
        /// </summary>
        /// <returns></returns>
        public async Task<GetLanConnectionInfoResult> GetLanConnectionInfoAsync()
        {
            // There is no asynchronous work here, so awaiting a completed task only keeps the
            // async signature.
            await Task.CompletedTask;
            var result = new GetLanConnectionInfoResult();
            // Each field falls back to an empty list or an empty string when the offline config or
            // its value is null, so no result member is null.
            var globalConfig = DataCache.Instance.OfflineConfig;
            result.ServiceIPList = globalConfig?.ServiceIPList ?? new List<string>();
            result.WebAPIPort = globalConfig?.WebAPIPort ?? string.Empty;
            result.ServerHostPort = globalConfig?.ServerHostPort ?? string.Empty;
            result.ApiRunFlag = globalConfig?.ApiRunFlag ?? string.Empty;
            return result;
        }
    }
}
