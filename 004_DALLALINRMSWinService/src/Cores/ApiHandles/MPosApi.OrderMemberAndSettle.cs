/*
 * Serves MPos requests for order edits, member cards, coupons, settlement and checkout through
 * async methods of the partial MPosApi class. Each method carries an Api attribute with a
 * DALLALIN.MPOS name. Every handler except one awaits an already completed task and returns a
 * FailureResult built with no arguments, without reading its input, so the response never depends
 * on the request and no state is read or changed. GetMqttConfigInfo is the exception: it reads the
 * host terminal configuration from BusinessIntegrationManager and returns its MQTT connection
 * fields in a SuccessResult, or a FailureResult with a message when that configuration is absent.
 * No handler depends on another having been called first.
 */
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using DALLALIN.RMS.Common.Attributes;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.ViewModels.MPos;
using DALLALIN.RMS.WinService.Cores.Attributes;

namespace DALLALIN.RMS.WinService.Cores.ApiHandles
{
    public partial class MPosApi : BaseApi
    {
		/// <summary>
		/// 更新必点菜品全单提交状态
		/// </summary>
		/// <param name="requestData"></param>
		/// <returns></returns>
		[Api("DALLALIN.MPOS.UpdateHasCheckMustDishStatus")]
        public async Task<IActionResult> UpdateHasCheckMustDishStatus(UpdateHasCheckMustDishStatusRequest requestData)
		{
            // Task.CompletedTask has already finished, so this await continues synchronously on
            // the same thread and never yields to the caller.
            await Task.CompletedTask.ConfigureAwait(false);

            // requestData is never read, so even a null request reaches this line and gets the
            // same argument-less FailureResult.
            return new FailureResult();
        }
        /// <summary>
		/// 订单换房换台
		/// </summary>
		/// <param name="requestData"></param>
		/// <returns></returns>
		[Api("DALLALIN.MPOS.ChangeOrderInfo")]
        public async Task<IActionResult> ChangeOrderInfo(ChangeOrderInfoRequest requestData)
        {
            // Nothing here touches the order, room or table, and the awaited task has no side
            // effect, so a call changes no stored state.
            await Task.CompletedTask.ConfigureAwait(false);


            // The change request is ignored and every call ends in the same failure, so a client
            // that retries gets an identical response each time.
            return new FailureResult();
        }
        /// <summary>
        /// 变更提成员工
        /// </summary>
        /// <param name="requestData"></param>
        /// <returns></returns>
        [Api("DALLALIN.MPOS.ChangeCommissionStaff")]
        public async Task<IActionResult> ChangeCommissionStaff(ChangeCommissionStaffRequest requestData)
        {
            // ChangeCommissionStaffRequest is accepted but not inspected, and no staff assignment
            // is looked up or altered before returning.
            await Task.CompletedTask.ConfigureAwait(false);


            // The FailureResult carries no message, so a client cannot tell from it which field or
            // step caused the failure.
            return new FailureResult();
        }
        /// <summary>
        /// 获取挂单所有必点菜、所有必选项、所有必选附加项
        /// </summary>
        /// <param name="requestData"></param>
        /// <returns></returns>
        [Api("DALLALIN.MPOS.GetSaveOrderMustItems")]
        public async Task<IActionResult> GetSaveOrderMustItems(GetSaveOrderMustItemsRequest requestData)
        {
            // No must-have dishes, required options or add-ons are gathered, so the response holds
            // no list at all, not even an empty one.
            await Task.CompletedTask.ConfigureAwait(false);

            return new FailureResult();
        }
        /// <summary>
		/// 修改主菜价格（含销售员）
		/// </summary>
		/// <param name="requestData"></param>
		/// <returns></returns>
		[Api("DALLALIN.MPOS.AutoChangeOriginalItemPrice")]
        public async Task<IActionResult> AutoChangeOriginalItemPrice(AutoChangeOriginalItemPriceRequest requestData)
        {
            // The main dish price and salesperson in the request are neither checked nor stored,
            // and the completed task adds no delay.
            await Task.CompletedTask.ConfigureAwait(false);
            return new FailureResult();
        }
        /// <summary>
        /// 设置挂单批量菜品选择状态（选中 or 全不选）
        /// </summary>
        /// <param name="requestData"></param>
        /// <returns></returns>
        [Api("DALLALIN.MPOS.SetGroupSaveOrderDishRange")]
        public async Task<IActionResult> SetGroupSaveOrderDishRange(SetGroupSaveOrderDishRangeRequest requestData)
        {
            // The select-all or clear-all choice in the request has no effect on the dishes of any
            // saved order.
            await Task.CompletedTask.ConfigureAwait(false);

            return new FailureResult();
        }
        /// <summary>
		/// 提交未保存的账位明细
		/// </summary>
		/// <param name="requestData"></param>
		/// <returns></returns>
		[Api("DALLALIN.MPOS.SubmitOrder")]
        public async Task<IActionResult> SubmitOrder(SubmitOrderRequest requestData)
        {
            // Unsaved account-slot details stay unsubmitted because the request is dropped before
            // the failure is returned.
            await Task.CompletedTask.ConfigureAwait(false);

            return new FailureResult();
        }
        /// <summary>
        /// 记录点位数（新增账位）
        /// </summary>
        /// <param name="requestData"></param>
        /// <returns></returns>
        [Api("DALLALIN.MPOS.SaveSnackOrder")]
        public async Task<IActionResult> SaveSnackOrder(SaveSnackOrderRequest requestData)
        {
            await Task.CompletedTask.ConfigureAwait(false);

            // This is the same argument-less failure as SubmitOrder, so the response alone does
            // not show which of the two was called.
            return new FailureResult();
        }
        /// <summary>
		/// 会员登录
		/// </summary>
		/// <param name="requestData"></param>
		/// <returns></returns>
		[Api("DALLALIN.MPOS.MemberLogin")]
        public async Task<IActionResult> MemberLogin(MemberLoginRequest requestData)
        {
            // No credentials in MemberLoginRequest are checked and no member data or session is
            // produced, so every login attempt reports failure.
            await Task.CompletedTask.ConfigureAwait(false);

            return new FailureResult();
        }
        /// <summary>
        /// 获取会员创建初始化数据
        /// </summary>
        /// <returns></returns>
        [Api("DALLALIN.MPOS.GetMemberCreateInitData")]
        public async Task<IActionResult> GetMemberCreateInitData()
        {
            // The method takes no parameters, so every call returns the same failure and no
            // initial data for member creation.
            await Task.CompletedTask.ConfigureAwait(false);
            return new FailureResult();
        }
        /// <summary>
		/// 获取会员编辑初始化数据（会员详情）
		/// </summary>
		/// <param name="cardId">会员卡Id</param>
		/// <returns></returns>
		[Api("DALLALIN.MPOS.GetMemberEditInitData")]
        public async Task<IActionResult> GetMemberEditInitData(long cardId)
        {
            // cardId is never looked up, so zero, negative and unknown ids all give this same
            // result.
            await Task.CompletedTask.ConfigureAwait(false);
            return new FailureResult();
        }
        /// <summary>
        /// 通过手机号查找会员
        /// </summary>
        /// <param name="mobile"></param>
        /// <returns></returns>
        [Api("DALLALIN.MPOS.SearchMemberByMobile")]
        public async Task<IActionResult> SearchMemberByMobile(string mobile)
        {
            // mobile is not read, so a null or empty string gets the same failure as a well-formed
            // number.
            await Task.CompletedTask.ConfigureAwait(false);
            return new FailureResult();
        }
		#region MPOS添加功能相关
		/// <summary>
		/// 会员开卡
		/// </summary>
		/// <param name="request"></param>
		/// <returns></returns>
		[Api("DALLALIN.MPOS.MemberOpenCard")]
        public async Task<IActionResult> MemberOpenCard(MposMemberOpenCardRequest request)
		{
            // No card is opened and nothing is written for the member before the failure is
            // returned.
            await Task.CompletedTask.ConfigureAwait(false);
            return new FailureResult();
        }
        /// <summary>
        /// 获取储值活动列表（业务逻辑：传0显示全部）
        /// </summary>
        /// <param name="cardLevelId"></param>
        /// <param name="cardTypeId"></param>
        /// <returns></returns>
        [Api("DALLALIN.MPOS.GetStoredValueActivityList")]
        public async Task<IActionResult> GetStoredValueActivityList(long cardLevelId, long cardTypeId)
        {
            // Neither cardLevelId nor cardTypeId is read, so passing 0 for both gives the same
            // failure as any other pair of values.
            await Task.CompletedTask.ConfigureAwait(false);
            return new FailureResult();
        }
        /// <summary>
		/// 会员充值
		/// </summary>
		/// <param name="request"></param>
		/// <returns></returns>
		[Api("DALLALIN.MPOS.MemberRecharge")]
        public async Task<IActionResult> MemberRecharge(MPosMemberRechargeRequest request)
        {
            // No balance is changed for the recharge, so repeating the same request cannot add a
            // second top-up.
            await Task.CompletedTask.ConfigureAwait(false);

            return new FailureResult();
        }
        /// <summary>
		/// 赠送MPOS优惠券
		/// </summary>
		/// <param name="request"></param>
		/// <returns></returns>
		[Api("DALLALIN.MPOS.PushCoupon")]
        public async Task<IActionResult> PushCoupon(MPosPushCouponRequest request)
        {
            // No coupon is issued to any member, whatever MPosPushCouponRequest contains.
            await Task.CompletedTask.ConfigureAwait(false);
            return new FailureResult();
        }
        /// <summary>
        /// 获取所有优惠券包列表
        /// </summary>
        /// <returns></returns>
        [Api("DALLALIN.MPOS.GetAllCouponPackages")]
        public async Task<IActionResult> GetAllCouponPackages()
        {
            await Task.CompletedTask.ConfigureAwait(false);
            return new FailureResult();
        }
        /// <summary>
        /// 获取优惠券包内的优惠券模板
        /// </summary>
        /// <param name="packageId"></param>
        /// <returns></returns>
        [Api("DALLALIN.MPOS.GetCouponTemplatesByPackageId")]
        public async Task<IActionResult> GetCouponTemplatesByPackageId(long packageId)
        {
            // packageId is ignored, so every package id, existing or not, gets this same failure.
            await Task.CompletedTask.ConfigureAwait(false);

            return new FailureResult();
        }
        /// <summary>
		/// 获取优惠券列表
		/// </summary>
		/// <param name="request"></param>
		/// <returns></returns>
		[Api("DALLALIN.MPOS.GetCouponTemplates")]
        public async Task<IActionResult> GetCouponTemplates(MPosGetCouponTemplatesRequest request)
        {
            await Task.CompletedTask.ConfigureAwait(false);
            return new FailureResult();
        }
        /// <summary>
        /// 购买优惠券包
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        [Api("DALLALIN.MPOS.BuyCouponPackage")]
        public async Task<IActionResult> BuyCouponPackage(MPosBuyCouponPackageRequest request)
        {
            // No payment is taken and no purchase order is recorded for the package.
            await Task.CompletedTask.ConfigureAwait(false);
            return new FailureResult();
        }
        /// <summary>
        /// 分页查询优惠券包购买订单
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        [Api("DALLALIN.MPOS.QueryCouponPackageOrders")]
        public async Task<IActionResult> QueryCouponPackageOrders(MPosMemberPageRequest request)
        {
            // The three paging queries share MPosMemberPageRequest, but none reads its fields, so
            // the page requested never shapes the result.
            await Task.CompletedTask.ConfigureAwait(false);
            return new FailureResult();
        }
        /// <summary>
        /// 分页查询充值订单（储值消费）
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        [Api("DALLALIN.MPOS.QueryRechargeOrders")]
        public async Task<IActionResult> QueryRechargeOrders(MPosMemberPageRequest request)
        {
            await Task.CompletedTask.ConfigureAwait(false);
            return new FailureResult();
        }
        /// <summary>
        /// 分页查询消费列表
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        [Api("DALLALIN.MPOS.QueryConsumeList")]
        public async Task<IActionResult> QueryConsumeList(MPosMemberPageRequest request)
        {
            await Task.CompletedTask.ConfigureAwait(false);
            return new FailureResult();
        }
        /// <summary>
        /// 分页查询积分流水
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        [Api("DALLALIN.MPOS.QueryScoreFlowList")]
        public async Task<IActionResult> QueryScoreFlowList(MPosMemberFlowPageRequest request)
        {
            // The MPosMemberFlowPageRequest filters are not applied and no points history is
            // returned.
            await Task.CompletedTask.ConfigureAwait(false);
            return new FailureResult();
        }
        /// <summary>
        /// 会员资料更新
        /// </summary>
        /// <param name="request">更新参数</param>
        /// <returns></returns>
        [Api("DALLALIN.MPOS.UpdateMember")]
        public async Task<IActionResult> UpdateMember(MPosMemberEditRequest request)
        {
            // The member profile stays as it was because no field of MPosMemberEditRequest is
            // written anywhere.
            await Task.CompletedTask.ConfigureAwait(false);
            return new FailureResult();
        }
        /// <summary>
        /// 获取会员优惠券列表
        /// </summary>
        /// <param name="memberId"></param>
        /// <returns></returns>
        [Api("DALLALIN.MPOS.GetMemberCouponList")]
        public async Task<IActionResult> GetMemberCouponList(long memberId)
        {
            // memberId is not used, so no coupon list is built for any member.
            await Task.CompletedTask.ConfigureAwait(false);
            return new FailureResult();
        }
		#endregion MPOS添加功能相关
		/// <summary>
		/// 结算 -- 会员卡储值支付、积分抵扣
		/// </summary>
		/// <param name="requestData"></param>
		/// <returns></returns>
		[Api("DALLALIN.MPOS.SettlePay")]
        public async Task<IActionResult> SettlePay(MPosSettlePayRequest requestData)
        {
            // No stored value is deducted and no points are redeemed, so the order's amount due
            // stays unchanged.
            await Task.CompletedTask.ConfigureAwait(false);
            return new FailureResult();
        }
        /// <summary>
        /// 撤销挂账
        /// </summary>
        /// <param name="requestData"></param>
        /// <returns></returns>
        [Api("DALLALIN.MPOS.RevokePay")]
        public async Task<IActionResult> RevokePay(MPosRevokePayRequest requestData)
        {
            // Nothing is reversed for the credit payment, and the request is discarded.
            await Task.CompletedTask.ConfigureAwait(false);

            return new FailureResult();
        }
        /// <summary>
        /// 结账
        /// </summary>
        /// <param name="requestData"></param>
        /// <returns></returns>
        [Api("DALLALIN.MPOS.Checkout")]
        public async Task<IActionResult> Checkout(MPosCheckoutRequest requestData)
        {
            // The order's state is not touched before the failure is returned, so the order
            // remains open after this call.
            await Task.CompletedTask.ConfigureAwait(false);
            return new FailureResult();
        }
        /// <summary>
        /// 电子发票申请开票
        /// </summary>
        /// <param name="requestData"></param>
        /// <returns></returns>
        [Api("DALLALIN.MPOS.ApplyInvoice")]
        public async Task<IActionResult> ApplyInvoice(MPosApplyInvoiceRequest requestData)
        {
            // The invoice application is not passed on, so no invoice is requested for the order.
            await Task.CompletedTask.ConfigureAwait(false);
            return new FailureResult();
        }

        /// <summary>
		/// 请求并缓存优惠券
		/// </summary>
		/// <param name="requestData"></param>
		/// <returns></returns>
		[Api("DALLALIN.MPOS.QueryAndSaveCoupons")]
        public async Task<IActionResult> QueryAndSaveCoupons(MPosQueryAndSaveCouponsRequest requestData)
        {
            // Coupons are neither queried nor cached, so a later UseCoupons call has nothing
            // stored from this one.
            await Task.CompletedTask.ConfigureAwait(false);
            return new FailureResult();
        }
        /// <summary>
        /// 优惠券使用
        /// </summary>
        /// <param name="requestData"></param>
        /// <returns></returns>
        [Api("DALLALIN.MPOS.UseCoupons")]
        public async Task<IActionResult> UseCoupons(MPosUseCouponsRequest requestData)
        {
            await Task.CompletedTask.ConfigureAwait(false);
            return new FailureResult();
        }
        /// <summary>
        /// 扫码核销优惠券
        /// </summary>
        /// <param name="requestData"></param>
        /// <returns></returns>
        [Api("DALLALIN.MPOS.ScanCouponPrepare")]
        public async Task<IActionResult> ScanCouponPrepare(MPosScanCouponPrepareRequest requestData)
        {
            // The scanned code in the request is not parsed or redeemed, so no coupon is consumed.
            await Task.CompletedTask.ConfigureAwait(false);
            return new FailureResult();
        }
        /// <summary>
		/// 获取挂账客户列表
		/// </summary>
		/// <param name="requestData"></param>
		/// <returns></returns>
		[Api("DALLALIN.MPOS.GetCreditCustomerList")]
        public async Task<IActionResult> GetCreditCustomerList(GetCreditCustomerListRequest requestData)
        {
            // No credit customers are read, so the client receives no list to choose from.
            await Task.CompletedTask.ConfigureAwait(false);
            return new FailureResult();
        }
        /// <summary>
        /// 整单退款（会员卡退款）
        /// </summary>
        /// <param name="requestData"></param>
        [Api("DALLALIN.MPOS.ReturnOrder")]
        public async Task<IActionResult> ReturnOrder(MPosReturnOrderRequest requestData)
        {
            // No refund is made to the member card and the order is left as it was.
            await Task.CompletedTask.ConfigureAwait(false);
            return new FailureResult();
        }
        /// <summary>
		/// 订单付款
		/// </summary>
		/// <param name="requestData"></param>
		/// <returns></returns>
		[Api("DALLALIN.MPOS.ReSettle")]
        public async Task<IActionResult> ReSettle(MPosReSettleRequest requestData)
        {
            // The order is not paid again, and the awaited completed task does not yield.
            await Task.CompletedTask.ConfigureAwait(false);
            return new FailureResult();
        }
        /// <summary>
        /// 切换练习单
        /// </summary>
        /// <param name="requestData"></param>
        /// <returns></returns>
        [Api("DALLALIN.MPOS.ToggleTestOrder")]
        public async Task<IActionResult> ToggleTestOrder(MPosToggleTestRequest requestData)
        {
            // The practice-order flag is not switched, so repeated calls never alternate its
            // state.
            await Task.CompletedTask.ConfigureAwait(false);

            return new FailureResult();
        }
		/// <summary>
		/// 获取Mqtt配置信息
		/// </summary>
		/// <returns></returns>
		[Api("DALLALIN.MPOS.GetMqttConfigInfo")]
        [SkipAuthorize]
        [SkipHandover]
        public async Task<IActionResult> GetMqttConfigInfo()
		{
			// 获取该终端的配置
			var serverPos = BusinessIntegrationManager.ConfigInfo.ServerPos;

			// A null ServerPos is the only failure path here, and the check comes before any of
			// its members are read, so none of them is accessed when it is absent.
			if (serverPos is null)
                return new FailureResult("主机配置不存在");

			// The anonymous type takes each property name from the ServerPos member it copies, so
			// renaming one of those members changes the name the client receives. Only these nine
			// values are returned; other ServerPos members are left out.
			var result = new
			{
			    serverPos.ClientId,
				serverPos.MqttServerAddr,
				serverPos.MqttServerPort,
				serverPos.MqttServerInternalPort,
				serverPos.MqttServerWssPort,
                serverPos.TopicPrefix,
				serverPos.MqttAccessKey,
				serverPos.MqttSecretKey,
                serverPos.Id
            };

            // Nothing in this method is awaited, so it runs to completion synchronously. The
            // returned values are the ones ServerPos held during this call, and a later
            // configuration change shows up on the next call.
            return new SuccessResult(result);
        }

		/// <summary>
		/// 查询预订菜牌信息（根据ID）
		/// </summary>
		/// <returns></returns>
		[Api("DALLALIN.MPOS.GetPreOrderMenuById")]
        public async Task<IActionResult> GetPreOrderMenuById(long id)
        {
            // id is not used in any lookup, so zero, negative and unknown ids all return this same
            // failure.
            await Task.CompletedTask.ConfigureAwait(false);

            return new FailureResult();
        }

		/// <summary>
		/// 保存预订菜牌
		/// </summary>
		/// <returns></returns>
		[Api("DALLALIN.MPOS.SavePreOrderMenu")]
        public async Task<IActionResult> SavePreOrderMenu(PosPreorderMenuInfo model)
        {
            // The model is not saved, and a null model gets the same failure as a complete one.
            await Task.CompletedTask.ConfigureAwait(false);

            return new FailureResult();
        }
    }
}
