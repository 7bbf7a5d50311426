/*
 * Handles three point-of-sale requests: putting a print record back into the waiting state,
 * printing a receipt for a deposit order, and loading a snack consumption order back into the
 * current device's cart. The receipt path fetches the deposit detail, builds a print model, queues
 * it and then saves the queued records. The cart restore resolves the device and terminal
 * identity, then either restores directly when no settle service exists or checks the device's
 * open order for conflicts before restoring.
 */
using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.Business.Dals;
using DALLALIN.RMS.Business.Infrastructure;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.Business.Services.Print;
using DALLALIN.RMS.BusinessLogicCommon;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Role;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.BusinessParams;
using DALLALIN.RMS.BusinessLogicCommon.PrintModel.Deposit;
using PaymentRecord = DALLALIN.RMS.BusinessLogicCommon.PrintModel.BasePrintModel.PaymentRecord;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Common.Exceptions;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Common.Helpers;
using DALLALIN.RMS.Models;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.Enums;
using DALLALIN.RMS.Models.ViewModels;
using DALLALIN.RMS.Models.ViewModels.Deposit;
using DALLALIN.RMS.Models.ViewModels.MPos;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SqlSugar;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace DALLALIN.RMS.WinService.Cores.ApiBiz
{
    public partial class MPosService : BaseWebApiServiceFacade
    {
        public async Task<RepairPrintRecordResult> RepairPrintRecord(RepairPrintRecordRequest request)
        {
            // Success is reported as true whenever this call completes without throwing, whatever
            // ids it returns.
            var printRecordIds = await PrintRecordService.SetPrintOrderRecordToWait(request.PrintOrderRecordId);;
            return new RepairPrintRecordResult { Success = true };
        }

        public async Task PrintDepositOrderReceipt(long id)
        {
            // Zero and negative ids are rejected before any API call is made.
            if (id <= 0)
            {
                throw new MessageException("订金单ID无效");
            }
            var depositApi = new DepositApi();
            var orderDetail = await depositApi.GetDepositOrderDetailAsync(id);
            // A null detail or one with Id 0 is treated as not found.
            if (orderDetail == null || orderDetail.Id == 0)
            {
                throw new MessageException("订金单不存在");
            }
            var printService = new PrintService();
            // Shop and operator names fall back to empty strings when the context has none;
            // PayRecords holds one line only when ReceiveAmount is above zero, so a receive amount
            // of 0 prints an empty payment list.
            var printModel = new DepositPrintModel
            {
                TicketName = "订金收款凭证",
                OrgName = ServiceContext.Current.Shop?.ShopName ?? "",
                DepositNumber = orderDetail.SerialNumber,
                DepositType = orderDetail.TypeDes,
                CustomerName = orderDetail.CustomerName,
                CustomerPhone = orderDetail.CustomerPhone,
                Remark = orderDetail.Remark,
                OperatorName = ServiceContext.Current.User?.DisplayName ?? "",
                PayRecords = orderDetail.ReceiveAmount > 0 ? new List<PaymentRecord>(1)
                {
                    new PaymentRecord{PaymentPatternName =orderDetail.PaymentPatternName ,PayAmount = orderDetail.ReceiveAmount.ToFixedStr()}
                }:new List<PaymentRecord>()
            };
            // The ticket is queued first; BatchSaveRecord then persists what this PrintService
            // instance has queued, so the order of the two calls matters.
            await printService.AddTicketPrintTask(printModel, PrintTicketType.DepositOrderReceipt);
            await printService.BatchSaveRecord();
        }
        /// <summary>
        /// 将单据恢复到门店购物车
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<RestoreSnackOrderToCartResponse> RestoreSnackOrderToCart(RestoreSnackOrderToCartRequest request)
        {
            // Invalid ids produce a failure response rather than an exception, unlike the deposit
            // receipt path.
            if (request.ConsumptionId <= 0)
                return new RestoreSnackOrderToCartResponse
                {
                    Success = false,
                    ErrorMessage = "无效的消费单ID"
                };
            var deviceId = WebApiHelper.GetClientDeviceId(_request);
            // A missing or blank client device id falls back to SecurityUtil.ClientId.
            if (deviceId.IsNullOrWhiteSpace()) deviceId = SecurityUtil.ClientId;
            // The terminal id is 0 when the request has no terminal.
            var terminalId = ServiceContext.Current.RequestTerminal?.DeviceId ?? 0;
            var service = await OrderService.CreatePOSSnackSettle(deviceId, terminalId);
            // When no settle service is created for this device, the order is restored through
            // ConsumptionService without the conflict checks below.
            if (service == null)
            {
                await ConsumptionService.RestoreOrderToShopCart(request.ConsumptionId, deviceId, terminalId);
                return new RestoreSnackOrderToCartResponse { Success = true };
            }
            // The checks run in order and the first failure wins: ConflictType 1 for a non-empty
            // cart, 2 for unsold order items, 3 for existing payments.
            if (!service.OrderLogic.GetShopCartItems().IsNullOrEmpty())
            {
                return new RestoreSnackOrderToCartResponse
                {
                    Success = false,
                    ConflictType = 1,
                    ErrorMessage = $"当前设备购物车占用中，请清空购物车再操作"
                };
            }

            // Any single item with Sold false is enough to block the restore.
            if (service.OrderLogic.OrderItems.Any(x=>!x.Sold))
            {
                return new RestoreSnackOrderToCartResponse
                {
                    Success = false,
                    ConflictType = 2,
                    ErrorMessage = $"当前设备订单已存在下单商品，无法操作"
                };
            }

            if (service.OrderLogic.ExistsPay)
            {
                return new RestoreSnackOrderToCartResponse
                {
                    Success = false,
                    ConflictType = 3,
                    ErrorMessage = $"当前设备订单已存在支付信息，无法操作"
                };
            }

            var order = new OrderBusiness()
                .GetSnackHangOrder(request.ConsumptionId);
            // If the consumption has a hang order, it is restored by the hang order's own Id;
            // otherwise by the consumption id.
            if(order != null)
            {
                await service.ReStoreFromHangOrder(order.Id, deviceId, terminalId);
            }
            else
            {
                await service.RestoreSnackOrder(request.ConsumptionId, deviceId, terminalId);
            }

            return new RestoreSnackOrderToCartResponse
            {
                Success = true
            };
        }

    }
}
