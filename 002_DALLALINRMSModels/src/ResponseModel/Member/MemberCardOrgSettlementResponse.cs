namespace DALLALIN.RMS.Models.ResponseModel.Member
{
    /// <summary>
    /// 门店会员卡领先分账规则
    /// </summary>
    public class MemberCardOrgSettlementResponse
    {
        /// <summary>
        /// 门店自有账户分账比例
        /// </summary>
        public decimal SelfBalance {  get; set; }
        /// <summary>
        /// 门店赠送账户分账比例
        /// </summary>
        public decimal GiveBalance { get; set; }
    }
}
