using DALLALIN.RMS.BusinessLogicCommon.Enums;

namespace DALLALIN.RMS.Models.ResponseModel.Member
{
    /// <summary>
    /// 会员购买礼品卡记录
    /// </summary>
    public class MemberBuyGiftCardResponse
    {
        /// <summary>
        /// 交易单号
        /// </summary>
        public string TradeNo { get; set; }

        /// <summary>
        /// 充值单号
        /// </summary>
        public string VoucherNo { get; set; }

        /// <summary>
        /// 会员卡号
        /// </summary>
        public string CardNumber { get; set; }

        /// <summary>
        /// 会员卡面号
        /// </summary>
        public string CardFaceNo { get; set; }

        /// <summary>
        /// 会员卡id
        /// </summary>
        public long CardId { get; set; }

        /// <summary>
        /// 会员卡手机号
        /// </summary>
        public string Mobile { get; set; }

        /// <summary>
        /// 会员姓名
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 购买时间
        /// </summary>
        public DateTime BuyDate { get; set; }

        /// <summary>
        /// 礼品卡模板名称
        /// </summary>
        public string GiftCardTemplateName { get; set; }
    }
}
