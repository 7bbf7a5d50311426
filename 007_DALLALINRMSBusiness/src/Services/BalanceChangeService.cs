/*
 * Handles manual balance and score adjustments on a member card and sends them to the cloud
 * through MemberApi. Each request is validated, then DepositService.FillPaymentParam fills the
 * shared payment fields for a business type, and the request is logged. A null reply from the
 * cloud becomes a MessageException, so callers get either a response or an exception.
 */
using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.Business.Services.Booking;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.Common.Exceptions;
using DALLALIN.RMS.Common.Log;
using DALLALIN.RMS.Models.ParamModel.Member;
using DALLALIN.RMS.Models.ResponseModel.Member;

namespace DALLALIN.RMS.Business.Services
{
    /// <summary>
    /// 会员卡调账：余额（本金/赠送）与积分的人工增减（数据保存在云端）
    /// </summary>
    public class BalanceChangeService
    {
        private readonly MemberApi _api = new MemberApi();

        /// <summary>
        /// 余额调整：isStored 为 true 时增加，否则扣减；本金与赠送金额至少一项大于 0
        /// </summary>
        public async Task<MemberBalanceChangeResponse> BalanceChangeAsync(bool isStored, MemberCardBalanceChangeParamModel param)
        {
            if (param == null || param.CardId <= 0)
            {
                throw new MessageException("参数错误");
            }
            // Amounts are never negative; the direction comes from isStored, not from the sign.
            if (param.SelfBalance < 0 || param.GiveBalance < 0)
            {
                throw new MessageException("调整金额不能小于0");
            }
            // At least one part must be positive. 0 and 0 is refused, while 10 principal and 0
            // bonus passes.
            if (param.SelfBalance + param.GiveBalance <= 0)
            {
                throw new MessageException("请输入调整金额");
            }
            // This runs before the log line, which reads TradeNo after the call.
            DepositService.FillPaymentParam(param, isStored ? BusinessType.Member_Balance_Stored : BusinessType.Member_Balance_Deducted);
            LogUtil.Info($"会员余额{(isStored ? "增加" : "扣减")}：卡 {param.CardId}，本金 {param.SelfBalance}，赠送 {param.GiveBalance}，交易号 {param.TradeNo}");
            return await _api.BalanceChange(isStored, param) ?? throw new MessageException("余额调整失败：云端无应答");
        }

        /// <summary>
        /// 积分调整：isIncrease 为 true 时增加，否则扣减
        /// </summary>
        public async Task<MemberBalanceChangeResponse> ScoreChangeAsync(bool isIncrease, MemberCardScoreChangeParamModel param)
        {
            if (param == null || param.CardId <= 0)
            {
                throw new MessageException("参数错误");
            }
            if (param.Score <= 0)
            {
                throw new MessageException("调整积分必需大于0");
            }
            // Increases and decreases both use MemberScoreChange; only isIncrease tells them
            // apart.
            DepositService.FillPaymentParam(param, BusinessType.MemberScoreChange);
            LogUtil.Info($"会员积分{(isIncrease ? "增加" : "扣减")}：卡 {param.CardId}，积分 {param.Score}，交易号 {param.TradeNo}");
            return await _api.ScoreChange(isIncrease, param) ?? throw new MessageException("积分调整失败：云端无应答");
        }
    }
}
