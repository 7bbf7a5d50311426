namespace DALLALIN.RMS.Models.ResponseModel.Member
{
    /// <summary>
    /// 会员卡类型
    /// </summary>
    public class MemberCardTypeResponse
    {
        /// <summary>
        /// 会员类型Id
        /// </summary>
        public long CardTypeId { get; set; }

        /// <summary>
        /// 会员类型名称
        /// </summary>
        public string CardTypeName { get; set; }

        /// <summary>
        /// 会员卡面url
        /// </summary>
        public string FaceImageUrl { get; set; }

        /// <summary>
        /// 是否为商户卡
        /// </summary>
        public bool IsShop { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime CreatedOn { get; set; }

        /// <summary>
        /// 是否为默认卡
        /// </summary>
        public bool IsDefault { get; set; }
    }
}
