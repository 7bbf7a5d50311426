namespace DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.Member;

/// <summary>
/// 权益卡售卖配置
/// </summary>
public class MemEquitiesCardSaleConfig
{
    /// <summary>
    /// 售卖档位
    /// </summary>
    public List<SaleGearPosition> Positions { get; set; } = new List<SaleGearPosition>();

    /// <summary>
    /// 售卖档位
    /// </summary>
    public class SaleGearPosition
    {
        /// <summary>
        /// 档位Id
        /// </summary>
        public long GearPositionId { get; set; }

        /// <summary>
        /// 是否推荐档位
        /// </summary>
        public bool IsRec { get; set; }

        /// <summary>
        /// 档位名称
        /// </summary>
        public string GearPositionName { get; set; }

        /// <summary>
        /// 有效天数
        /// </summary>
        public int Days { get; set; }

        /// <summary>
        /// 售价
        /// </summary>
        public decimal SalePrice { get; set; }
    }
}
