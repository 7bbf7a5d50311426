/*
 * Records a deposit payment against a consumption and checks a member's SMS verification code or
 * card password. UseDeposit validates the ids and amount, gets a staff member from CheckRole for
 * the member-settlement operation, loads the consumption service for the order context, records
 * the payment, flushes pending work for non-buffet orders, and builds its result from that same
 * service. The two verify methods each wrap the boolean returned by a remote API call in a
 * VerifyResult.
 */
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using Role = DALLALIN.RMS.BusinessLogicCommon.Enums.Role;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.BusinessParams;
using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.Business.Infrastructure;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.Common.Exceptions;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.ViewModels.MPos;
using System.Threading.Tasks;

namespace DALLALIN.RMS.WinService.Cores.ApiBiz
{
   public partial class MPosService: BaseWebApiServiceFacade
    {
        public async Task<OrderLogicResult> UseDeposit(MPosUseDepositRequest request)
        {
            // A null request, or a ConsumptionId or DepositOrderId of zero or less, throws the
            // same "参数错误" error as a bad amount.
            if (request != null && request.ConsumptionId > 0 && request.DepositOrderId > 0)
            {
                // Rejects amounts of zero or less: 0m throws, 0.01m continues.
                if (!(request.Amount <= 0m))
                {
                    // The staff returned here fills AuthId and AuthName as the authorizer,
                    // separate from the operator, who is the current user.
                    BiStaffInfo waiter = CheckRole(Role.PosOperateType.会员结算, "");
                    ConsumptionService consumptionRepo = await GetConsumptionServiceAsync(request.ConsumptionId, request.OrderContextType).ConfigureAwait(continueOnCapturedContext: false);
                    // With no current user, the operator is recorded as id 0 with an empty name.
                    long operatorId = ServiceContext.Current.User?.StaffId ?? 0;
                    string operateName = ServiceContext.Current.User?.DisplayName ?? "";
                    await consumptionRepo.DepositPay(new DepositPayParamVModel
                    {
                        Amount = request.Amount,
                        AuthId = waiter.StaffId,
                        AuthName = BuildStaffLabel(waiter),
                        DepositOrderId = request.DepositOrderId,
                        DepositSerial = request.DepositSerial,
                        OperatorId = operatorId,
                        OperatorName = operateName,
                        ConsumptionDepositId = request.ConsumptionDepositId
                    }).ConfigureAwait(continueOnCapturedContext: false);
                    // Buffet orders skip FlushPending; every other context type flushes after the
                    // payment and before the result is built.
                    if (request.OrderContextType != MPosOrderContextType.Buffet)
                    {
                        await FlushPending().ConfigureAwait(continueOnCapturedContext: false);
                    }

                    return BuildOrderLogicResult(consumptionRepo);
                }

                throw new MessageException("参数错误");
            }
            throw new MessageException("参数错误");
        }

        //手机验证码
        public async Task<VerifyResult> ValidVerifyCode(ValidMemberVerifyCodeRequest request)
        {            
            SmsSendApi smsApi = new SmsSendApi();
            var result= await smsApi.ValidMemberVerifyCode(request.Mobile,request.Code);
            return new VerifyResult() {  Success= result };
        }
        /// <summary>
        /// 验证卡密码
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<VerifyResult> VerifyCardPwd(VerifyCardPwdRequest request)
        {
            MemberApi memberApi = new MemberApi();
            var result = await memberApi.VerifyCardPwd(request.CardId,request.Pwd);
            return new VerifyResult() { Success = result };
        }
    }
}
