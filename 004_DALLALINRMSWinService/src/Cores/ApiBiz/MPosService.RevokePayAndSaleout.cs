/*
 * Serves POS calls on the service facade: revoking one successful payment on an order, saving a
 * pre-order menu record, and saving saleout data through SaleoutService, either singly or in a
 * batch. Every method calls CheckRole with an operation type before it revokes or saves anything.
 * A revoke loads the consumption service for the requested order context and finds the payment
 * among the order logic's pays. It then hands off to the revoke call that matches the payment
 * pattern, optionally flushes, and returns the rebuilt order logic. Both saleout saves bump the
 * NoteUploadWorker counter after the save.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using Role = DALLALIN.RMS.BusinessLogicCommon.Enums.Role;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.Models.ViewModels.MPos;
using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.Business.Infrastructure;
using DALLALIN.RMS.Business.Services.Saleout;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.BusinessParams;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.ExtraVModels;
using DALLALIN.RMS.Common.Exceptions;
using App.Sync;

namespace DALLALIN.RMS.WinService.Cores.ApiBiz
{
    public partial class MPosService : BaseWebApiServiceFacade
    {
        public async Task<MPosRevokePayResult> MPosRevokePay(MPosRevokePayRequest request)
        {
            // A null request or a PayId of zero or less is rejected before any role check or order
            // load.
            if (request == null || request.PayId <= 0)
            {
                throw new MessageException("参数错误");
            }

            // The role is checked before the order context is loaded, so an operator without this
            // permission never triggers the load.
            CheckRole(Role.PosOperateType.撤单付款, "");
            //1. 初始化订单上下文
            var service = await GetConsumptionServiceAsync(request.ConsumptionId, request.OrderContextType);

            var orderLogic = service.OrderLogic;
            // The payment is matched on its own record id, the PayId the revoke is handed on with.
            var payVmodel = orderLogic.Pays.FirstOrDefault(a => a.Pay.Id == request.PayId);

            // Only payments flagged IsSuccessPay can be revoked; an unknown id and an unsuccessful
            // payment produce the same message.
            if (payVmodel == null || payVmodel.Pay.IsSuccessPay == false)
            {
                throw new MessageException("支付记录不存在或不可撤销");
            }

            // Without a current user the staff id falls back to 0 and the name to empty; the same
            // identity is recorded both as operator and as authoriser.
            var authId = ServiceContext.Current.User?.StaffId ?? 0;
            var authName = ServiceContext.Current.User?.DisplayName ?? "";

            RevokePayParamVModel paramVModel = new RevokePayParamVModel()
            {
                OperatorId = authId,
                OperatorName = authName,
                AuthId = authId,
                AuthName = authName,
                PayId = request.PayId
            };

            // The stored pattern is an integer cast to PaymentPatternType. Each case passes the
            // same parameter model to the revoke call for that pattern, and any pattern not listed
            // falls to default and throws.
            switch ((PaymentPatternType)payVmodel.Pay.PaymentPatternType)
            {
                case PaymentPatternType.现金支付:
                    await service.RevokeCashPay(paramVModel);
                    break;
                case PaymentPatternType.银行卡支付:
                    await service.RevokeBankPay(paramVModel);
                    break;
                case PaymentPatternType.自定义支付:
                    await service.RevokeCustomPay(paramVModel);
                    break;
                case PaymentPatternType.信用支付:
                    await service.RevokeCreditPay(paramVModel);
                    break;
                case PaymentPatternType.储值支付:
                    await service.RevokeMemberCardPay(paramVModel);
                    // Only the 储值支付 and 积分支付 cases follow the revoke with ProcessCardAsync,
                    // passing the card id recorded on the payment itself.
                    await ProcessCardAsync(service, payVmodel.Pay.CardId);
                    break;
                case PaymentPatternType.积分支付:
                    await service.RevokeMemberScorePay(paramVModel);
                    await ProcessCardAsync(service, payVmodel.Pay.CardId);
                    break;
                case PaymentPatternType.礼品卡:
                    await service.RevokeGiftCardPay(paramVModel);
                    break;
                case PaymentPatternType.扫码支付:
                    await service.RevokeScanPay(paramVModel);
                    break;
                case PaymentPatternType.会员预存:
                    await service.RevokeDepositPay(paramVModel);
                    break;
                case PaymentPatternType.折扣券支付:
                    await service.RevokeDedecutionCouponPay(paramVModel);
                    break;
                case PaymentPatternType.团购券:
                // The four 团购券 variants share one path, which revokes by coupon code.
                case PaymentPatternType.卡券核销_团购券:
                case PaymentPatternType.优惠券_团购券:
                case PaymentPatternType.代金券_团购券:
                    //增加基于券计算的撤销参数.
                    var couponCodes = request.RevokeCouponCodes; //客户端的传入参数.
                    // When the client sends no codes, they are derived from the payment's group
                    // coupon extra info instead.
                    if (couponCodes.IsNullOrEmpty())
                    {
                        var refundCouponDetails = payVmodel.Pay.BizExtraInfo.GroupCouponTradeExtraInfo
                            .FirstOrDefault(a => true).Details;//撤销退款时,需要退回的核销券明细 
                        
                        var recalCouponCodes = payVmodel.Pay.BizExtraInfo.GroupCouponTradeExtraInfo
                            .Where(a => a.VerificationChannelId > 0)
                            .SelectMany(a => a.Details)
                            .ToList();

                        // Keeps only those details from the first entry whose Code also appears
                        // among entries with VerificationChannelId above 0. For example,
                        // first-entry codes A, B, C against verified codes B, C, D give B and C.
                        couponCodes = refundCouponDetails.Where(a => recalCouponCodes.Any(b => b.Code == a.Code)).ToList();
                    }
                    
                    await service.RevokeGroupCouponPay(paramVModel, couponCodes);
                    break;
                default:
                    throw new MessageException($"暂不支持撤销该支付方式: {payVmodel.Pay.PaymentSubName}");
            }

            // FlushPending runs after every successful revoke except in the SnackIncomplete
            // context.
            if (request.OrderContextType != MPosOrderContextType.SnackIncomplete)
            {
                await FlushPending();
            }

            // The result carries order logic rebuilt from the same service the revoke just
            // changed, so the caller receives the state after the revoke.
            var result = new MPosRevokePayResult()
            {
                Success = true,
                OrderLogic = BuildOrderLogicResult(service)
            };

            return result;
        }

        public async Task SavePreOrderMenuInfo(PosPreorderMenuInfo model)
        {
            // An Id of 0 marks a new record and needs only the create permission.
            if (model.Id == 0)
            {
                CheckRole(Role.PosOperateType.新增预点菜THC, "");
            }
            else
            {
                var hasModel = await new PreOrderMenuService().GetById(model.Id);
                var staffId = ServiceContext.Current.User?.StaffId ?? 0;
                // The own-record permission applies only when the record exists, the staff id is
                // known and CreatedBy matches it. A missing record or an absent user falls through
                // to the modify-all permission.
                if (hasModel != null && staffId > 0 && hasModel.CreatedBy == staffId)
                {
                    CheckRole(Role.PosOperateType.修改自己预点菜THC, "");
                }
                else
                {
                    CheckRole(Role.PosOperateType.修改所有预点菜THC, "");
                }
            }

            // Saving uses a fresh service instance, separate from the one used for the ownership
            // lookup.
            var service = new PreOrderMenuService();
            await service.SaveAsync(model);
        }

        /// <summary>
        /// 保存沽清
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        /// <exception cref="MessageException"></exception>
        public async Task SaveSaleout(SaveSaleoutRequest request)
        {
            //参数判断
            if (request?.SaleOutModel == null)
            {
                throw new MessageException("沽清参数错误");
            }
            CheckRole(Role.PosOperateType.Mpos沽清, "");
            //保存沽清数据
            var saleOutService = new SaleoutService();

            await saleOutService.SaveSaleout(request.SaleOutModel, request.TimespanConfigList, request.IsAllSaleout);
            // The counter is bumped only after the save completes; if SaveSaleout throws, it is
            // skipped.
            NoteUploadWorker.IncrementNeedUploadNotes();
        }

        /// <summary>
        /// 批量保存沽清
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        /// <exception cref="MessageException"></exception>
        public async Task SaveSaleouts(SaveSaleoutsRequest request)
        {
            //参数判断
            if (request == null || request.SaleOutModel == null 
                                || request.Dishes.IsNullOrEmpty())
            {
                throw new MessageException("批量沽清参数错误");
            }
            CheckRole(Role.PosOperateType.Mpos沽清, "");
            //保存沽清数据
            var saleOutService = new SaleoutService();
            await saleOutService.SaveSaleouts(request.Dishes, request.SaleOutModel, request.TimespanConfigList, request.IsAllSaleout);
            NoteUploadWorker.IncrementNeedUploadNotes();
        }

    }
}
