using DALLALIN.RMS.BusinessLogicCommon.Enums.Member;

namespace DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.GiftCard;

/// <summary>
/// 礼品卡充值赠送配置
/// </summary>
public class GiftCardGiveConfig
{
    /// <summary>
    /// 赠送方式
    /// </summary>
    public GiftCardGiveType GiveType { get; set; }

    /// <summary>
    /// 充值档位
    /// </summary>
    public List<FaceValue> FaceValues { get; set; } = new List<FaceValue>();

    /// <summary>
    /// 充值档位
    /// </summary>
    public class FaceValue
    {
        /// <summary>
        /// 档位Id
        /// </summary>
        public long GearPositionId { get; set; }

        /// <summary>
        /// 充值金额
        /// </summary>
        public decimal SelfAmount { get; set; }

        /// <summary>
        /// 赠送金额（按比例赠送时为百分比）
        /// </summary>
        public decimal GiveAmount { get; set; }
    }
}
