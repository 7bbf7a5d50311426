namespace DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.Saleout;

/// <summary>
/// 按餐段沽清的一个餐段
/// </summary>
public class SaleOutCycleModeTimespanVModel
{
    /// <summary>
    /// 餐段Id
    /// </summary>
    public long TimespanId { get; set; }

    /// <summary>
    /// 餐段名称
    /// </summary>
    public string TimespanName { get; set; }

    /// <summary>
    /// 开始时间
    /// </summary>
    public TimeSpan BeginTime { get; set; }

    /// <summary>
    /// 结束时间
    /// </summary>
    public TimeSpan EndTime { get; set; }

    /// <summary>
    /// 可售数量
    /// </summary>
    public decimal TotalNum { get; set; }

    /// <summary>
    /// 剩余数量
    /// </summary>
    public decimal LeftNum { get; set; }
}
