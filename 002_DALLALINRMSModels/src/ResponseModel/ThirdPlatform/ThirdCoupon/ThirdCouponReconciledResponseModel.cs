namespace DALLALIN.RMS.Models.ResponseModel.ThirdPlatform.ThirdCoupon;

/// <summary>
/// 获取今日已核销的三方券码对账数据返回参数
/// </summary>
public class ThirdCouponReconciledResponseModel
{
    /// <summary>
    /// 核销单号列表
    /// </summary>
    public List<VerifyRecord> VerifyRecords { get; set; }
    
    /// <summary>
    /// 核销单单据
    /// </summary>
    public class VerifyRecord
    {
        /// <summary>
        /// 交易单号
        /// </summary>
        public string TradeNo { get; set; }
        
        /// <summary>
        /// 核销单号
        /// </summary>
        public string VerifyRecordNo { get; set; }
        
        /// <summary>
        /// 核销单号明细
        /// </summary>
        public List<VerifyRecordDetail> VerifyRecordDetails { get; set; }
    }
    
    /// <summary>
    /// 核销单号明细
    /// </summary>
    public class VerifyRecordDetail
    { 
        /// <summary>
        /// 核销记录明细Id
        /// </summary>
        public long VerifyRecordDetailId { get; set; }

        /// <summary>
        /// 核销券码
        /// </summary>
        public string CouponCode { get; set; }
        
        /// <summary>
        /// 平台抽佣
        /// </summary>
        public decimal PlatformCommissionAmount { get; set; }
    }
}
