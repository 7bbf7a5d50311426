/*
 * Adds display and stock-check logic to the sell-out model. SaleoutMode appends the cycle
 * description only for LimitedForDay with a cycle mode set. IsSaleout reduces every sell-out type
 * to a remaining count and a sold-out flag.
 */
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.Common.Extends;

namespace DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.Saleout;

public partial class SaleOutVModel
{
    /// <summary>
    /// 沽清方式显示文字：按周期沽清时带上周期（如：按周期沽清-餐段）
    /// </summary>
    public string SaleoutMode => SaleOutType == DishSaleOutType.LimitedForDay && CycleMode != DishSaleoutCycleMode.None
        ? $"{SaleOutType.GetDescription()}-{CycleMode.GetDescription()}"
        : SaleOutType.GetDescription();

    /// <summary>
    /// 指定时间是否售罄及剩余数量：长期沽清、今日沽清售罄；按总数剩余可售总数；按周期剩余本周期可售数减已售数
    /// （按餐段时取当前餐段的剩余数，不在任何餐段时为 0）；剩余为 0 即售罄，-1 为不限量
    /// </summary>
    public (bool isSaleout, decimal leftNum) IsSaleout(DateTime now)
    {
        decimal leftNum;
        // Permanent and EndDay always report sold out with nothing left.
        switch (SaleOutType)
        {
            case DishSaleOutType.Permanent:
            case DishSaleOutType.EndDay:
                leftNum = 0;
                break;
            case DishSaleOutType.LimitedForTotal:
                // Negative totals are clamped to 0, so they still count as sold out.
                leftNum = Math.Max(0, TotalSaleNum);
                break;
            case DishSaleOutType.LimitedForDay:
                if (CycleMode == DishSaleoutCycleMode.Timespan)
                {
                    var time = now.TimeOfDay;
                    // Begin <= End matches [Begin, End); otherwise the slot wraps midnight, so
                    // 22:00–02:00 matches 23:00 and 01:00. With overlaps, the first match wins;
                    // with no config or no match, 0 remains.
                    var current = SaleoutCycleModeTimespanConfig?.FirstOrDefault(t => t.BeginTime <= t.EndTime
                        ? time >= t.BeginTime && time < t.EndTime
                        : time >= t.BeginTime || time < t.EndTime);
                    leftNum = current == null ? 0 : Math.Max(0, current.LeftNum);
                }
                else
                {
                    // For example, 50 - 48 leaves 2, while 50 - 52 clamps to 0.
                    leftNum = Math.Max(0, CycleSaleNum - TodaySaleNum);
                }
                break;
            default:
                // Any other type is reported as not sold out, with -1 meaning unlimited.
                return (false, -1);
        }
        return (leftNum <= 0, leftNum);
    }
}
