namespace DALLALIN.RMS.Models.ResponseModel.Member
{
    /// <summary>
    /// Result of pushing a coupon to a member as a full-amount gift. PushDate is the date the gift
    /// ran.
    /// </summary>
    public class PushMemberCouponResponse
    {
        /// <summary>
        /// 礼品记录Id
        /// </summary>
        public long RecordId { get; set; }
    
        /// <summary>
        /// 执行订单号
        /// </summary>
        public string TradeNo { get; set; }
    
        /// <summary>
        /// 券码
        /// </summary>
        public string VoucherNo { get; set; }
    
        /// <summary>
        /// 会员手机号
        /// </summary>
        public string Mobile { get; set; }
    
        /// <summary>
        /// 会员名称
        /// </summary>
        public string Name { get; set; }
    
        /// <summary>
        /// 满赠执行日期
        /// </summary>
        public DateTime PushDate { get; set; }
    }
}
