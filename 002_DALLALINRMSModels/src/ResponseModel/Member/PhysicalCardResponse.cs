using DALLALIN.RMS.BusinessLogicCommon.Enums.Member;

namespace DALLALIN.RMS.Models.ResponseModel.Member
{
    /// <summary>
    /// Physical card list row. Balance is not stored; it is always SelfBalance plus GiveBalance, so
    /// 80 self plus 20 given shows 100.
    /// </summary>
    public class PhysicalCardResponse
    {
        /// <summary>
        /// 会员卡Id
        /// </summary>
        public long CardId { get; set; }

        /// <summary>
        /// 会员Id
        /// </summary>
        public long MemberId { get; set; }
        /// <summary>
        /// 卡面号
        /// </summary>
        public string CardFaceNum { get; set; }

        /// <summary>
        /// 名称
        /// </summary>
        public string CardName { get; set; }
        /// <summary>
        /// 类型 会员卡/礼品卡
        /// </summary>
        public MemberCardType Type { get; set; }
        /// <summary>
        /// 类型
        /// </summary>
        public string CardTypeStr { get; set; }

        /// <summary>
        /// 等级
        /// </summary>
        public string CardLevelStr { get; set; }

        /// <summary>
        /// 卡面额
        /// </summary>
        public decimal NominalFee { get; set; }

        /// <summary>
        /// 自营余额
        /// </summary>
        public decimal SelfBalance { get; set; }

        /// <summary>
        /// 赠送余额
        /// </summary>
        public decimal GiveBalance { get; set; }

        /// <summary>
        /// 原账虚拟实体卡的余额
        /// </summary>
        public decimal Balance => SelfBalance + GiveBalance;

        /// <summary>
        /// 售卡状态
        /// </summary>
        public CardSalesStatus SalesStatus { get; set; }

        /// <summary>
        /// CSS class name for the sale status badge. Any status other than unsold, sold or deleted
        /// yields an empty string, which means no class is applied.
        /// </summary>
        public string SalesStatusClass
        {
            get
            {
                switch (SalesStatus)
                {
                    case CardSalesStatus.UnSold:
                        return "unsold";
                    case CardSalesStatus.Sold:
                        return "sold";
                    case CardSalesStatus.Deleted:
                        return "status-invalidated";
                    default:
                        return "";
                }
            }
        }
    }
}
