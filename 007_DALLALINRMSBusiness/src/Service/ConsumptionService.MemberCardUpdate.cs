/*
 * Swaps in a new member card on the shared OrderLogic without recalculating anything; a null card
 * leaves the current card in place and the task completes immediately.
 */
using DALLALIN.RMS.BusinessLogicCommon.Models;

namespace DALLALIN.RMS.Business.Services
{
    /// <summary>
    /// 消费单服务：会员卡信息
    /// </summary>
    public partial class ConsumptionService
    {
        /// <summary>
        /// 只替换订单上的会员卡信息（如余额、积分刷新后的卡）：不重算券、会员价、会员日与积分抵扣
        /// </summary>
        public Task OnlyUpdateMemberCard(CardDetailVModel card)
        {
            if (card == null) return Task.CompletedTask;
            OrderLogic.CardInfo = card;
            return Task.CompletedTask;
        }
    }
}
