/*
 * Handles handheld POS actions: changing how many of a sold-out item remain, applying coupons to
 * an order, editing a member and their card level, carrying a deposit over to another order, and
 * marking a settled order as a test order. Every action except coupon use first calls CheckRole
 * for its own operation type before any data changes. User-facing failures are raised as
 * MessageException with display text. Coupon use works through a consumption service chosen by
 * consumption id and order context, then reprocesses the card on that order.
 */
using App.Sync;
using MQTTnet;
using Newtonsoft.Json;
using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.Business.Dals;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.Business.Services.Booking;
using DALLALIN.RMS.Business.Services.Handover;
using DALLALIN.RMS.Business.Services.Saleout;
using DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.Saleout;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Booking;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Role;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.BusinessParams;
using DALLALIN.RMS.Common.Exceptions;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.ParamModel.Member;
using DALLALIN.RMS.Models.ViewModels;
using DALLALIN.RMS.Models.ViewModels.Deposit;
using DALLALIN.RMS.Models.ViewModels.MPos;
using SqlSugar;

namespace DALLALIN.RMS.WinService.Cores.ApiBiz
{
    public partial class MPosService : BaseWebApiServiceFacade
    {
        #region 备货堂食菜-部分上菜

        #endregion

        #region 修改剩余数量

        /// <summary>
        /// 修改断货
        /// </summary>
        /// <param name="request"></param>
        public async Task UpdateSaleoutLeftNum(UpdateSaleoutLeftNumRequest request)
        {
            // A null request or an empty saleout list returns silently, with no role check and no
            // upload signal.
            if (request != null && !request.Saleouts.IsNullOrEmpty())
            {
                this.CheckRole(PosOperateType.ChangeSaleoutDishNum);
                // The single request.Num is applied to every saleout in the list.
                await new SaleoutService().UpdateLeftNum(request.Saleouts, request.Num);
                // The upload counter is only incremented after the update finishes, so an update
                // that throws queues no note.
                NoteUploadWorker.IncrementNeedUploadNotes();
            }
        }

        #endregion

        #region UseCoupons

        /// <summary>
        /// 使用优惠券
        /// </summary>
        /// <param name="request"></param>
        public async Task UseCoupons(MPosUseCouponsRequest request)
        {
            if (request == null) { throw new MessageException("参数错误"); }
            // A missing CouponsJson becomes "[]", which gives an empty list rather than null.
            var couponList =
                JsonConvert.DeserializeObject<List<UseCouponParamVModel>>(request.CouponsJson ?? "[]");
            var consumptionSvr =
                await GetConsumptionServiceAsync(request.ConsumptionId, request.OrderContextType);
            await consumptionSvr.UseCoupons(couponList);

            // When the order has no card info, the card id passed is 0.
            await ProcessCardAsync(
                consumptionSvr, consumptionSvr.OrderLogic.CardInfo?.CardId ?? 0);

            // Eat-in orders skip FlushPending; every other order context flushes after the coupons
            // and card are processed.
            if (request.OrderContextType != MPosOrderContextType.EatIn)
                await FlushPending();
        }

        #endregion

        #region 商品详情页-修改会员(改自SqlsellForm)

        /// <summary>
        /// 商品详情页-修改会员(改自SqlsellForm)
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<CardDetailVModel> MPosMemberEdit(MPosMemberEditRequest request)
        {
            this.CheckRole(PosOperateType.MPosMemberEdit);
            // A level change needs this second permission on top of the general edit permission.
            if (request.IsLevelChanged) { this.CheckRole(PosOperateType.ChangeMemberLevel); }
            var memberParam = new PosMemberUpdateViewModel
            {
                CardId = request.CardId,
                MemberId = request.MemberId,
                MemberName = request.MemberName,
                Sex = request.Sex,
                Birthday = request.Birthday ?? default,
                Address = request.Address,
                Mobile = request.Mobile,
                CardLevelId = request.CardLevelId,
                TagIds = request.TagIds ?? new List<long>()
            };
            var updateRes = await new MemberApi().UpdateMember(memberParam);
            // Success is judged only by the returned member id matching the request; a null
            // response counts as failure.
            if (updateRes?.MemberId == request.MemberId)
            {
                // The card is read again after the update, so the caller gets the stored values
                // rather than an echo of its request.
                var cardInfo = await new MemberApi().GetMemberCardById(request.CardId);
                return cardInfo;
            }
            else
            {
                throw new MessageException("编辑会员错误!");
            }
        }
        #endregion


        #region 订金转出（整单结转)

        /// <summary>
        /// 订金单客户端接口-订金缴纳-订金转出（整单结转)
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<DepositOrderResponseModel> DepositOrderTransfer(
            DepositOrderTransferParamModel request)
        {
            if (request == null || request.DepositOrderId <= 0) { throw new MessageException("参数错误"); }
            this.CheckRole(PosOperateType.DepositOrderTransferForWhole);
            var depositOrder = await new DepositApi().GetDepositOrderDetailAsync(request.DepositOrderId);
            if (depositOrder == null || depositOrder.Id == 0) { throw new MessageException("订金单不存在"); }

            // 如果结转金额未设置（<=0），默认为订金全部金额（RemainAmount）
            if (request.TransferAmount <= 0) { request.TransferAmount = depositOrder.RemainAmount; }

            // 校验结转金额：必须 <= 剩余金额
            if (request.TransferAmount > depositOrder.RemainAmount)
            {
                throw new MessageException($"结转金额不能超过剩余金额 ¥{depositOrder.RemainAmount:0.00}");
            }

            // 如果有关联消费单，验证消费单已结账
            if (depositOrder.ConsumptionId > 0)
            {
                var orderBiz = new OrderBusiness();
                var associatedConsumption = orderBiz.GetConsumptionById(depositOrder.ConsumptionId);
                if (associatedConsumption == null || associatedConsumption.Id == 0)
                {
                    throw new MessageException("关联的消费单不存在");
                }

                if (associatedConsumption.ConsumptionStatus != (int)DiningOrderStatus.Settled)
                {
                    throw new MessageException("消费单未结账，不能结转");
                }
            }

            // The transfer is stamped with the current time and the open handover, or handover id
            // 0 when none is returned.
            request.BusinessDate = DateTime.Now;
            var handover = await HandoverService.GetCurrentHandoverAsync();
            request.HandoverId = handover?.Id ?? 0;

            try
            {
                // 调用结转功能
                var depositService = new DepositService();
                var result = await depositService.DepositOrderTransferAsync(request);
                // The service reports business failures through ErrMsg instead of throwing, so a
                // non-blank ErrMsg is turned into a MessageException here.
                if (!result.ErrMsg.IsNullOrWhiteSpace()) { throw new MessageException(result.ErrMsg); }

                return result;
            }
            catch (MessageException)
            {
                // MessageExceptions are rethrown unchanged so the user sees their own text instead
                // of the generic wrapper below.
                throw;
            }
            catch (Exception ex)
            {
                // After any other exception, the deposit is read again; if its status is already
                // FinishTransferOrder, the transfer took effect and that model is returned as
                // success.
                var depositOrderModel = await new DepositApi().QueryDeposit(request.DepositOrderId);
                if (depositOrderModel != null &&
                    depositOrderModel.Status == DepositOrderStatus.FinishTransferOrder) { return depositOrderModel; }

                // Otherwise the failure is reported with the original exception's message
                // appended.
                throw new MessageException($"结转失败: {ex.Message}");
            }
        }

        #endregion


        #region 标记测试单

        /// <summary>
        /// MPOS 标记测试单
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<MPosToggleTestResult> MPosToggleTestAsync(MPosToggleTestRequest request)
        {
            if (request == null || request.ConsumptionId <= 0) { throw new MessageException("参数错误"); }
            this.CheckRole(PosOperateType.MarkTestAccount);
            var orderBusiness = new OrderBusiness();
            var consumption = orderBusiness.GetConsumptionById(request.ConsumptionId);
            // Only settled orders can be flagged; an order that is not found is rejected with the
            // same message.
            if (consumption == null || consumption.ConsumptionStatus != (int)DiningOrderStatus.Settled)
            {
                throw new MessageException("消费单未结账，无法标注测试单");
            }

            // 执行标记测试单逻辑
            await OrderService.MakingTest(request.ConsumptionId, request.IsTest);

            // The order's amount logic is rebuilt after the flag is set, so the serialized result
            // reflects the new test state.
            var consumptionLogic =
                await ConsumptionService.CreateConsumptionLogicByConsumptionId(request.ConsumptionId);
            // A null serialization is returned as an empty string.
            var logicResult = ConsumptionLogic.SerializeAmountLogic(consumptionLogic) ?? string.Empty;
            var test = new MPosToggleTestResult
            {
                Success = true,
                LogicResult = new OrderLogicResult { OrderLogicData = logicResult }
            };
            return test;
        }

        #endregion
    }
}
