/*
 * Performs a takeout order operation through the cloud and mirrors the result locally.
 * OperateOrderAsync checks the order id and posts the operation with its reason, user and options.
 * A null or failed reply becomes a message exception, using the cloud's message when there is one.
 * A returned order is stored in the local database.
 */
using DALLALIN.RMS.Business.Dals;
using DALLALIN.RMS.Common.Exceptions;
using DALLALIN.RMS.Common.Log;
using DALLALIN.RMS.Models.ParamModel.ThirdPlatform.ThirdTakeout;
using DALLALIN.RMS.Models.ResponseModel.ThirdPlatform.ThirdTakeout;

namespace DALLALIN.RMS.Business.Services.ThirdTakeout
{
    public partial class ThirdTakeoutService
    {
        /// <summary>
        /// 操作外卖订单（接单、拒单、出餐、同意/拒绝退款等）：交给云端执行，云端返回失败时抛出其原因，成功时把操作后的订单写回本地
        /// </summary>
        public async Task<ThirdOrderOperateResponseModel> OperateOrderAsync(ThirdOrderOperateRequestModel request)
        {
            if (request == null || request.OrderId <= 0)
            {
                throw new MessageException("参数错误");
            }
            // The operation type enum is sent as its integer value.
            var response = await PostAsync<ThirdOrderOperateResponseModel>("thirdTakeout/OperateOrder", new
            {
                thirdTakeoutOrderId = request.OrderId,
                operationType = (int)request.OperationType,
                reason = request.Reason,
                userId = request.UserId,
                extendParams = request.ExtendParams,
                isCallThirdApi = request.IsCallThirdApi
            });
            if (response == null || !response.IsSuccess)
            {
                throw new MessageException(string.IsNullOrWhiteSpace(response?.Message) ? "外卖订单操作失败" : response.Message);
            }
            // 云端返回操作后的外卖订单，写回本地（外卖页面按本地订单显示）
            if (response.ThirdTakeoutOrder != null)
            {
                // Storageable inserts the order when its key is new and updates it otherwise.
                await new CommonBusiness().GetDb().Storageable(response.ThirdTakeoutOrder).ExecuteCommandAsync();
            }
            // Logged only after the cloud reports success.
            LogUtil.Info($"外卖订单操作：订单{request.OrderId}，{request.OperationType}");
            return response;
        }
    }
}
