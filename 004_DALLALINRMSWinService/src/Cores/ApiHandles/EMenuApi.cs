/*
 * Exposes the EMenu operations on EMenuApi, a partial class deriving from BaseApi, where each
 * public async handler is tagged with an Api attribute carrying a name such as
 * DALLALIN.EMenu.Login or DALLALIN.EMenu.Checkout. Every handler ignores any argument it takes and
 * returns FormatApiResponse(ResponseCode.Success). The handlers therefore share no state, and
 * calling them in any order gives the same outcome. They differ only in their Api name and in
 * which of SkipAuthorize, SkipSign and SkipHandover they carry, and regions group them by shop,
 * cache, waiter, table, cart, order, bill, item, payment and coupon work.
 */
using Newtonsoft.Json;
using SqlSugar.Extensions;
using DALLALIN.RMS.Business.Consumption;
using DALLALIN.RMS.Business.MPos;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Common.Attributes;
using DALLALIN.RMS.Common.Cores.Configs;
using DALLALIN.RMS.Common.Cores.Options;
using DALLALIN.RMS.Common.Enums;
using DALLALIN.RMS.Entities.Consumption;
using DALLALIN.RMS.Entities.MPos;
using DALLALIN.RMS.Interface.IBLL;
using DALLALIN.RMS.Interface.IDAL;
using DALLALIN.RMS.Models.Dto;
using DALLALIN.RMS.Models.ViewModels;
using DALLALIN.RMS.Models.ViewModels.Consumption;
using DALLALIN.RMS.Models.ViewModels.MPos;
using DALLALIN.RMS.Common.Helpers;
using DALLALIN.RMS.WinService.Cores.Attributes;
using DALLALIN.RMS.WinService.Cores.Const;
using DALLALIN.RMS.WinService.Cores.Interfaces;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using System.Data.Common;

namespace DALLALIN.RMS.WinService.Cores.ApiHandles
{
    public partial class EMenuApi : BaseApi
    {
        /// <summary>
        /// 测试连接
        /// </summary>
        /// <returns></returns>
        [SkipAuthorize]
        [SkipSign]
        [Api("DALLALIN.EMenu.Test")]
        public async Task<IActionResult> Test()
        {
            // Test carries both SkipAuthorize and SkipSign. The body awaits nothing, so the
            // returned task is already complete when the method returns.
            return FormatApiResponse(ResponseCode.Success);
        }

        #region 店铺信息

        /// <summary>
        /// 获取云端店铺信息
        /// </summary>
        /// <returns></returns>
        [SkipAuthorize]
        [SkipSign]
        [Api("DALLALIN.EMenu.GetShopInfoFromCloud")]
        [SkipHandover]
        public async Task<IActionResult> GetShopInfoFromCloud(GetShopInfoFromCloudRequest request)
        {
            // The request is never dereferenced, so any GetShopInfoFromCloudRequest, including a
            // null one, gets the same success response with no shop data attached.
            return FormatApiResponse(ResponseCode.Success);
        }

        /// <summary>
        /// 切换店铺
        /// </summary>
        /// <returns></returns>
        [SkipSign]
        [Api("DALLALIN.EMenu.GetShopInfoForSwitch")]
        [SkipHandover]
        public async Task<IActionResult> GetShopInfoForSwitch()
        {
            // GetShopInfoForSwitch takes no parameters and carries SkipSign and SkipHandover but
            // not SkipAuthorize, unlike GetShopInfoFromCloud just above it.
            return FormatApiResponse(ResponseCode.Success);
        }

        #endregion

        #region base_cache数据缓存同步

        /// <summary>
        /// 同步基础数据
        /// </summary>
        /// <returns></returns>
        [SkipAuthorize]
        [Api("DALLALIN.EMenu.SyncBaseData")]
        [SkipHandover]
        public async Task<IActionResult> SyncBaseData(BaseDataCacheSyncRequest requestData)
        {
            // SyncBaseData carries SkipAuthorize and SkipHandover but not SkipSign. No cache entry
            // from requestData is read or written before success is returned.
            return FormatApiResponse(ResponseCode.Success);
        }

        #endregion
        
        #region 服务员相关操作

        /// <summary>
        /// MPOS服务员登录
        /// </summary>
        /// <param name="requestData"></param>
        /// <returns></returns>
        [SkipAuthorize]
        [Api("DALLALIN.EMenu.Login")]
        [SkipHandover]
        public async Task<IActionResult> Login(LoginRequest requestData)
        {
            // Login has the same attribute set as SyncBaseData. Nothing in requestData is checked,
            // so any input yields ResponseCode.Success.
            return FormatApiResponse(ResponseCode.Success);
        }

        /// <summary>
        /// 检查用户上次登录是否一致
        /// </summary>
        /// <param name="requestData"></param>
        /// <returns></returns>
        [SkipAuthorize]
        [Api("DALLALIN.EMenu.CheckUserLastLogin")]
        [SkipHandover]
        public async Task<IActionResult> CheckUserLastLogin(CheckUserLastLoginRequest requestData)
        {
            // No earlier login is looked up or compared here. Every CheckUserLastLoginRequest
            // receives the same success result as Login.
            return FormatApiResponse(ResponseCode.Success);
        }

        #endregion
        
        #region 台桌相关操作

        /// <summary>
        /// 查找台桌订单列表
        /// </summary>
        /// <returns></returns>
        [SkipAuthorize]
        [Api("DALLALIN.EMenu.FindTableOrderList")]
        public async Task<IActionResult> FindTableOrderList(FindTableOrderListRequest requestData)
        {
            // FindTableOrderList is the last handler with SkipAuthorize. From OpenTable onward,
            // each handler carries only its Api attribute. Only a response code reaches
            // FormatApiResponse, so no order list is returned.
            return FormatApiResponse(ResponseCode.Success);
        }

        /// <summary>
        /// 选择台桌后开台
        /// </summary>
        /// <param name="requestData"></param>
        /// <returns></returns>
        [Api("DALLALIN.EMenu.OpenTable")]
        public async Task<IActionResult> OpenTable(AddOrderVModel requestData)
        {
            // OpenTable is the one handler whose argument is AddOrderVModel rather than a type
            // named with Request. None of its fields are read.
            return FormatApiResponse(ResponseCode.Success);
        }

        /// <summary>
        /// 清台
        /// </summary>
        /// <param name="requestData"></param>
        /// <returns></returns>
        [Api("DALLALIN.EMenu.ClearTable")]
        public async Task<IActionResult> ClearTable(ClearTableRequest requestData)
        {
            // No table state changes here, so calling ClearTable before or without OpenTable still
            // returns success.
            return FormatApiResponse(ResponseCode.Success);
        }

        #endregion

        /// <summary>
        /// 拉取订单入参订单详情
        /// </summary>
        /// <returns></returns>
        [Api("DALLALIN.EMenu.GetOrderLogic")]
        public async Task<IActionResult> GetOrderLogic(GetOrderLogicRequest requestData)
        {
            // GetOrderLogic sits outside any region and performs no order lookup before answering.
            return FormatApiResponse(ResponseCode.Success);
        }

        /// <summary>
        /// 查询订单详情
        /// </summary>
        /// <returns></returns>
        [Api("DALLALIN.EMenu.GetOrderDetail")]
        public async Task<IActionResult> GetOrderDetail(GetOrderDetailRequest requestData)
        {
            // As with GetOrderLogic, nothing in requestData is used. Any order identifier it
            // holds, valid or not, gets ResponseCode.Success.
            return FormatApiResponse(ResponseCode.Success);
        }
        
        #region 商品模块业务

        /// <summary>
        /// 添加商品到购物车
        /// </summary>
        /// <param name="requestData"></param>
        /// <returns></returns>
        [Api("DALLALIN.EMenu.AddToShopCart")]
        public async Task<IActionResult> AddToShopCart(AddToShopCartRequest requestData)
        {
            // No cart is created or updated, so a later SubmitOrder does not depend on this call
            // having run.
            return FormatApiResponse(ResponseCode.Success);
        }

        /// <summary>
        /// 提交订单
        /// </summary>
        /// <returns></returns>
        [Api("DALLALIN.EMenu.SubmitOrder")]
        public async Task<IActionResult> SubmitOrder(SubmitOrderRequest requestData)
        {
            // SubmitOrder succeeds even with an empty cart. For example, calling it with no prior
            // AddToShopCart still returns ResponseCode.Success.
            return FormatApiResponse(ResponseCode.Success);
        }

        /// <summary>
        /// 菜品操作
        /// </summary>
        /// <param name="requestData"></param>
        /// <returns></returns>
        [Api("DALLALIN.EMenu.DishOperation")]
        public async Task<IActionResult> DishOperation(DishOperationRequest requestData)
        {
            // Whatever operation DishOperationRequest names, the result is the same success code.
            return FormatApiResponse(ResponseCode.Success);
        }

        /// <summary>
        /// 保存临时菜品列表
        /// </summary>
        /// <returns></returns>
        [Api("DALLALIN.EMenu.SaveTempCookingList")]
        public async Task<IActionResult> SaveTempCookingList(SaveTempCookingListRequest requestData)
        {
            // Nothing from the temporary list is stored, so it cannot be read back through another
            // handler here.
            return FormatApiResponse(ResponseCode.Success);
        }

        /// <summary>
        /// 购物车商品数量的加减
        /// </summary>
        /// <param name="requestData"></param>
        /// <returns></returns>
        [Api("DALLALIN.EMenu.ChangeShopCartItemNum")]
        public async Task<IActionResult> ChangeShopCartItemNum(ChangeShopCartItemNumRequest requestData)
        {
            // Whether the requested change is positive, negative or zero makes no difference,
            // because the quantity in requestData is never read.
            return FormatApiResponse(ResponseCode.Success);
        }

        /// <summary>
        /// 批量删除购物车商品
        /// </summary>
        /// <param name="requestData"></param>
        /// <returns></returns>
        [Api("DALLALIN.EMenu.BatchDeleteCartItems")]
        public async Task<IActionResult> BatchDeleteCartItems(BatchDeleteCartItemsRequest requestData)
        {
            // An empty or duplicate list of cart items produces the same success response as any
            // other input.
            return FormatApiResponse(ResponseCode.Success);
        }

        #endregion

        #region 订单相关操作

        /// <summary>
        /// 订单相关操作
        /// </summary>
        /// <returns></returns>
        [Api("DALLALIN.EMenu.OrderOperation")]
        public async Task<IActionResult> OrderOperation(OrderOperationRequest requestData)
        {
            // OrderOperation returns success regardless of the operation requested in
            // OrderOperationRequest.
            return FormatApiResponse(ResponseCode.Success);
        }

        /// <summary>
        /// 修改订单信息
        /// </summary>
        /// <returns></returns>
        [Api("DALLALIN.EMenu.ChangeOrderInfo")]
        public async Task<IActionResult> ChangeOrderInfo(ChangeOrderInfoRequest requestData)
        {
            // No order field is changed, so a following GetOrderDetail call does not see any
            // effect from this one.
            return FormatApiResponse(ResponseCode.Success);
        }

        /// <summary>
        /// 订单-变更佣金员工
        /// </summary>
        /// <returns></returns>
        [Api("DALLALIN.EMenu.ChangeCommissionStaff")]
        public async Task<IActionResult> ChangeCommissionStaff(ChangeCommissionStaffRequest requestData)
        {
            // No staff assignment is stored; the staff value in requestData is ignored.
            return FormatApiResponse(ResponseCode.Success);
        }

        /// <summary>
        /// 订单历史操作记录
        /// </summary>
        /// <returns></returns>
        [Api("DALLALIN.EMenu.QueryOrderOperationLogs")]
        public async Task<IActionResult> QueryOrderOperationLogs(OrderOperationLogRequest requestData)
        {
            // No log entries are gathered, so the success response carries no records.
            return FormatApiResponse(ResponseCode.Success);
        }

        #endregion

        #region 账单相关操作

        /// <summary>
        /// 账单查询列表
        /// </summary>
        /// <returns></returns>
        [Api("DALLALIN.EMenu.QueryShopOrders")]
        public async Task<IActionResult> QueryShopOrders(ShopOrderListRequest requestData)
        {
            // QueryShopOrders passes only the response code to FormatApiResponse, so paging or
            // filter values in ShopOrderListRequest have no effect.
            return FormatApiResponse(ResponseCode.Success);
        }

        #endregion
        
        #region 商品操作（改价、限制品）
        /// <summary>
        /// 获取选择限制品
        /// </summary>
        /// <returns></returns>
        [Api("DALLALIN.EMenu.GetSaveOrderMustItems")]
        public async Task<IActionResult> GetSaveOrderMustItems(GetSaveOrderMustItemsRequest requestData)
        {
            // No restricted items are selected or returned for the order.
            return FormatApiResponse(ResponseCode.Success);
        }
        /// <summary>
        /// 商品操作-改价
        /// </summary>
        /// <returns></returns>
        [Api("DALLALIN.EMenu.AutoChangeOriginalItemPrice")]
        public async Task<IActionResult> AutoChangeOriginalItemPrice(AutoChangeOriginalItemPriceRequest requestData)
        {
            // No price is recalculated, so the item price stays whatever it was before the call.
            return FormatApiResponse(ResponseCode.Success);
        }
        /// <summary>
        /// 更新限制品状态（检查限制品）
        /// </summary>
        /// <returns></returns>
        [Api("DALLALIN.EMenu.UpdateHasCheckMustDishStatus")]
        public async Task<IActionResult> UpdateHasCheckMustDishStatus(UpdateHasCheckMustDishStatusRequest requestData)
        {
            // The check status in requestData is not applied anywhere before success is returned.
            return FormatApiResponse(ResponseCode.Success);
        }
        #endregion

        #region 收银相关操作

        /// <summary>
        /// 挂单
        /// </summary>
        /// <returns></returns>
        [Api("DALLALIN.EMenu.SettlePay")]
        public async Task<IActionResult> SettlePay(MPosSettlePayRequest requestData)
        {
            // SettlePay takes MPosSettlePayRequest and records no pending payment.
            return FormatApiResponse(ResponseCode.Success);
        }

        /// <summary>
        /// 撤销挂单
        /// </summary>
        /// <returns></returns>
        [Api("DALLALIN.EMenu.RevokePay")]
        public async Task<IActionResult> RevokePay(MPosRevokePayRequest requestData)
        {
            // RevokePay answers success even when no SettlePay call came before it.
            return FormatApiResponse(ResponseCode.Success);
        }

        /// <summary>
        /// MPOS账单结账
        /// </summary>
        /// <returns></returns>
        [Api("DALLALIN.EMenu.Checkout")]
        public async Task<IActionResult> Checkout(MPosCheckoutRequest requestData)
        {
            // Checkout does not depend on SettlePay, ConsumptionScanPay or coupon calls having run
            // first.
            return FormatApiResponse(ResponseCode.Success);
        }

        /// <summary>
        /// mpos账单扫码支付
        /// </summary>
        /// <param name="requestData"></param>
        /// <returns></returns>
        [Api("DALLALIN.EMenu.ConsumptionScanPay")]
        public async Task<IActionResult> ConsumptionScanPay(ConsumptionScanPayRequest requestData)
        {
            // ConsumptionScanPay starts no payment, so there is no pending state for
            // ConsumptionScanPayQuery to find.
            return FormatApiResponse(ResponseCode.Success);
        }

        /// <summary>
        /// 查询扫码支付结果
        /// </summary>
        /// <returns></returns>
        [Api("DALLALIN.EMenu.ConsumptionScanPayQuery")]
        public async Task<IActionResult> ConsumptionScanPayQuery(ConsumptionScanPayQueryRequest requestData)
        {
            // The query returns the same success code whatever payment reference requestData
            // holds.
            return FormatApiResponse(ResponseCode.Success);
        }
        
        /// <summary>
        /// 订单发票申请
        /// </summary>
        /// <returns></returns>
        [Api("DALLALIN.EMenu.ApplyInvoice")]
        public async Task<IActionResult> ApplyInvoice(MPosApplyInvoiceRequest requestData)
        {
            // No invoice record is created from MPosApplyInvoiceRequest.
            return FormatApiResponse(ResponseCode.Success);
        }

        /// <summary>
        /// MPOS退单
        /// </summary>
        /// <returns></returns>
        [Api("DALLALIN.EMenu.ReturnOrder")]
        public async Task<IActionResult> ReturnOrder(MPosReturnOrderRequest requestData)
        {
            // ReturnOrder changes no order state, so calling it twice for one order succeeds both
            // times.
            return FormatApiResponse(ResponseCode.Success);
        }
        
        /// <summary>
        /// 重新结算
        /// </summary>
        /// <returns></returns>
        [Api("DALLALIN.EMenu.ReSettle")]
        public async Task<IActionResult> ReSettle(MPosReSettleRequest requestData)
        {
            // ReSettle gives the same success result as Checkout, with no recalculation.
            return FormatApiResponse(ResponseCode.Success);
        }

        /// <summary>
        /// 订单切换为测试/正式
        /// </summary>
        /// <returns></returns>
        [Api("DALLALIN.EMenu.ToggleTestOrder")]
        public async Task<IActionResult> ToggleTestOrder(MPosToggleTestRequest requestData)
        {
            // No test or live flag is stored, so toggling twice leaves nothing to compare against.
            return FormatApiResponse(ResponseCode.Success);
        }
        #endregion
        
        #region 营销-优惠券相关接口

        /// <summary>
        /// 查询并保存优惠券
        /// </summary>
        /// <returns></returns>
        [Api("DALLALIN.EMenu.QueryAndSaveCoupons")]
        public async Task<IActionResult> QueryAndSaveCoupons(MPosQueryAndSaveCouponsRequest requestData)
        {
            // No coupons are queried or saved; only the success code is returned.
            return FormatApiResponse(ResponseCode.Success);
        }
        
        /// <summary>
        /// 批量操作优惠券
        /// </summary>
        /// <returns></returns>
        [Api("DALLALIN.EMenu.UseCoupons")]
        public async Task<IActionResult> UseCoupons(MPosUseCouponsRequest requestData)
        {
            // UseCoupons returns success whether requestData lists zero, one or many coupons.
            return FormatApiResponse(ResponseCode.Success);
        }
        
        /// <summary>
        /// 扫码优惠券预处理
        /// </summary>
        /// <returns></returns>
        [Api("DALLALIN.EMenu.ScanCouponPrepare")]
        public async Task<IActionResult> ScanCouponPrepare(MPosScanCouponPrepareRequest requestData)
        {
            // Nothing is prepared here for a later coupon call to consume.
            return FormatApiResponse(ResponseCode.Success);
        }
        
        /// <summary>
        /// 第三方团购券预处理（【请求】接口）
        /// </summary>
        /// <returns></returns>
        [Api("DALLALIN.EMenu.ThirdGroupCouponPrepare")]
        public async Task<IActionResult> ThirdGroupCouponPrepare(ThirdGroupCouponPrepareRequest requestData)
        {
            // ThirdGroupCouponPrepare keeps no state, so ThirdGroupCouponVerify below does not
            // rely on it having been called first.
            return FormatApiResponse(ResponseCode.Success);
        }
        
        /// <summary>
        /// 第三方团购券预处理（【确认】接口）
        /// </summary>
        /// <returns></returns>
        [Api("DALLALIN.EMenu.ThirdGroupCouponVerify")]
        public async Task<IActionResult> ThirdGroupCouponVerify(ThirdGroupCouponVerifyRequest requestData)
        {
            // ThirdGroupCouponVerify returns success even without a matching earlier
            // ThirdGroupCouponPrepare request.
            return FormatApiResponse(ResponseCode.Success);
        }

        #endregion
    }
}
