/*
 * Charges a time-based service fee up to a given moment. It checks that the fee has a time rule
 * and an active record, then shifts the start by any delay. It cuts the span into chargeable
 * ranges around pauses and picks the rule item whose daily window contains the start. It charges
 * one-price, fixed or tiered, then adds any extra-charge windows by overlap. The charge flows and
 * EndTime are written back into the fee's ServiceTimeRecord through RefreshServiceTimeRecord;
 * every helper is static and pure.
 */
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Models;

namespace DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;

/// <summary>
/// 消费单金额逻辑：计时服务费的计费
/// </summary>
public partial class ConsumptionLogic
{
    /// <summary>
    /// 是否计时服务费（服务费方案带时长规则）
    /// </summary>
    public static bool IsTimeServiceFee(OrderFeeData fee)
    {
        return fee?.FeeRuleVm?.ServiceFeePlan != null && !string.IsNullOrWhiteSpace(fee.FeeRuleVm.ServiceFeePlan.TimeRule);
    }

    /// <summary>
    /// 按时长规则计算计时服务费到 endTime 的金额，并把计费时长与计费明细写入计时记录（EndTime、ServiceTimeChargeFlows）。
    /// 计费时长 = 开始计时到 endTime 扣除暂停时段（延时计时再扣除延迟时长）；未开始计时为 0。
    /// 按开始计时所在时段的规则收费：一口价、固定单价（每计费段一价）、阶梯（逐级，超出后按超出单价或不再收费）；
    /// 首段不足首段免费时长免费，之后不足后续免费时长的零头免费，否则按整段计；另加收加收时段内的费用
    /// </summary>
    public static decimal CalcTimeServiceFee(OrderFeeData fee, DateTime endTime)
    {
        var rule = fee?.FeeRuleVm?.ServiceFeePlan?.TimeRuleVm;
        var record = fee?.ServiceTimeRecord;
        // These early exits leave the record untouched: no rule, no record, a record with status
        // Normal, or an unset BeginTime.
        if (rule == null || record == null || record.Status == ServiceFeeTimeStatus.Normal || record.BeginTime == DateTime.MinValue)
        {
            return 0m;
        }
        var begin = record.BeginTime;
        // TimeDelay is in seconds. For example, begin 12:00 with TimeDelay 600 starts charging at
        // 12:10.
        if (rule.EnableRule == ServiceTimeEnableRule.Delay && rule.TimeDelay > 0) begin = begin.AddSeconds(rule.TimeDelay);
        if (endTime <= begin)
        {
            // Even when nothing is chargeable yet, EndTime is stored, but the earlier charge flows
            // are kept.
            record.EndTime = endTime;
            fee.RefreshServiceTimeRecord(record);
            return 0m;
        }
        var ranges = ChargeRanges(begin, endTime, record.StopTimes);
        // Fractional seconds are truncated by the int cast. Paused time is already excluded.
        int seconds = (int)ranges.Sum(t => (t.EndTime - t.BeginTime).TotalSeconds);
        var flows = new List<ServiceTimeChargeFlowVModel>();

        // When no daily window contains the start, the first rule item is used.
        var item = FindRuleItem(rule.Items, begin) ?? rule.Items?.FirstOrDefault();
        decimal amount = 0m;
        var flow = new ServiceTimeChargeFlowVModel { TimeRange = new ServiceTimeRangeVModel { BeginTime = begin, EndTime = endTime } };
        if (item != null)
        {
            switch (item.ChargeType)
            {
                case ServiceTimeChargeType.OnePrice:
                    // One price needs at least FirstChargeFreeTime seconds. With 900, a 600-second
                    // stay costs 0.
                    if (seconds > 0 && seconds >= rule.FirstChargeFreeTime)
                    {
                        amount = item.TimeOnePriceConfig?.Amount ?? 0m;
                    }
                    flow.Desciptions.Add($"一口价：{amount:0.##}元");
                    break;
                case ServiceTimeChargeType.Fixed:
                    // isFirst is true, so a stay shorter than one unit is judged against the
                    // first-period free time.
                    amount = ChargeFixed(item.TimeFixedConfig, seconds, rule.FirstChargeFreeTime, rule.SubChargeFreeTime, true, flow.Desciptions);
                    break;
                case ServiceTimeChargeType.Tiered:
                    amount = ChargeTiered(item.TieredPriceConfig, seconds, rule, flow.Desciptions);
                    break;
            }
        }
        flows.Add(flow);

        if (rule.AddChargeConfig?.IsAddCharge == 1)
        {
            foreach (var add in rule.AddChargeConfig.Items ?? new List<ServiceTimeAddChargeItem>())
            {
                // Overlap is measured over the chargeable ranges, so paused time inside an extra
                // window is not charged.
                int addSeconds = ranges.Sum(t => OverlapSeconds(t.BeginTime, t.EndTime, add.BeginTime, add.EndTime));
                if (addSeconds <= 0 || add.DurationUnit <= 0) continue;
                int units = addSeconds / add.DurationUnit;
                int rest = addSeconds % add.DurationUnit;
                // A partial unit counts once it reaches the extra config's TimeDelay. For example,
                // 2700 s with unit 1800 and TimeDelay 600 gives 1 unit with 900 left over, so 2
                // units.
                if (rest > 0 && rest >= rule.AddChargeConfig.TimeDelay) units++;
                decimal addAmount = units * add.PriceUnit;
                amount += addAmount;
                var addFlow = new ServiceTimeChargeFlowVModel { TimeRange = new ServiceTimeRangeVModel { BeginTime = begin, EndTime = endTime } };
                addFlow.Desciptions.Add($"加收{add.BeginTime}-{add.EndTime}：{units}段×{add.PriceUnit:0.##}元={addAmount:0.##}元");
                flows.Add(addFlow);
            }
        }

        record.EndTime = endTime;
        record.ServiceTimeChargeFlows = flows;
        fee.RefreshServiceTimeRecord(record);
        // Only the final sum is rounded; the flow texts show the unrounded parts.
        return Round(amount);
    }

    /// <summary>
    /// 计费时间段：开始到结束扣除暂停时段（未结束的暂停到结束为止）
    /// </summary>
    private static List<ServiceTimeRangeVModel> ChargeRanges(DateTime begin, DateTime end, List<ServiceTimeRangeVModel> stops)
    {
        var result = new List<ServiceTimeRangeVModel>();
        var cursor = begin;
        // Pauses are walked in start order with a cursor. An open pause (EndTime unset) and one
        // past end are clipped to end. For example, for 10:00–12:00 with pauses 10:30–11:00 and
        // 11:30–open, the result is 10:00–10:30 and 11:00–11:30.
        foreach (var stop in (stops ?? new List<ServiceTimeRangeVModel>()).OrderBy(t => t.BeginTime))
        {
            var stopEnd = stop.EndTime == DateTime.MinValue || stop.EndTime > end ? end : stop.EndTime;
            // A pause wholly before the cursor is skipped. A pause overlapping the previous one is
            // clipped to the cursor.
            if (stopEnd <= cursor) continue;
            var stopBegin = stop.BeginTime < cursor ? cursor : stop.BeginTime;
            // Because pauses are sorted, once one starts at or after end no later pause matters.
            if (stopBegin >= end) break;
            if (stopBegin > cursor) result.Add(new ServiceTimeRangeVModel { BeginTime = cursor, EndTime = stopBegin });
            cursor = stopEnd;
        }
        if (cursor < end) result.Add(new ServiceTimeRangeVModel { BeginTime = cursor, EndTime = end });
        return result;
    }

    /// <summary>
    /// 开始时刻所在的时段规则
    /// </summary>
    private static ServiceTimeRuleItem FindRuleItem(List<ServiceTimeRuleItem> items, DateTime time)
    {
        var timeOfDay = time.TimeOfDay;
        return (items ?? new List<ServiceTimeRuleItem>()).FirstOrDefault(t =>
        {
            if (!TimeSpan.TryParse(t.BeginTime, out var begin) || !TimeSpan.TryParse(t.EndTime, out var end)) return false;
            // Windows are half-open. When begin is greater than end the window crosses midnight,
            // so 22:00–02:00 matches 23:00 and 01:00. Equal times match the whole day. Unparsable
            // items never match.
            return begin < end ? timeOfDay >= begin && timeOfDay < end : timeOfDay >= begin || timeOfDay < end;
        });
    }

    /// <summary>
    /// 时间段与每天的 [begin, end) 时段重叠的秒数（end 不大于 begin 为跨天）
    /// </summary>
    private static int OverlapSeconds(DateTime from, DateTime to, string beginText, string endText)
    {
        if (!TimeSpan.TryParse(beginText, out var begin) || !TimeSpan.TryParse(endText, out var end)) return 0;
        double total = 0;
        // Starting from the day before catches a midnight-crossing window that opened the previous
        // evening. For example, window 22:00–02:00 and span 01:00–03:00 give 3600 seconds.
        for (var day = from.Date.AddDays(-1); day <= to.Date; day = day.AddDays(1))
        {
            var windowBegin = day + begin;
            var windowEnd = end > begin ? day + end : day.AddDays(1) + end;
            var overlapBegin = windowBegin > from ? windowBegin : from;
            var overlapEnd = windowEnd < to ? windowEnd : to;
            if (overlapEnd > overlapBegin) total += (overlapEnd - overlapBegin).TotalSeconds;
        }
        return (int)total;
    }

    /// <summary>
    /// 固定单价：整段按单价计；零头在首段时不足首段免费时长免费，之后不足后续免费时长免费，否则按整段计
    /// </summary>
    private static decimal ChargeFixed(ServiceTimeFixedConfig config, int seconds, int firstFree, int subFree, bool isFirst, List<string> descriptions)
    {
        if (config == null || config.DurationUnit <= 0 || seconds <= 0) return 0m;
        int units = seconds / config.DurationUnit;
        int rest = seconds % config.DurationUnit;
        // firstFree applies only when isFirst and the span is shorter than one unit. For example,
        // unit 3600, 5400 seconds and subFree 1200 give 1 unit with 1800 left over, so 2 units. A
        // threshold of 0 rounds any remainder up.
        if (rest > 0 && rest >= (isFirst && units == 0 ? firstFree : subFree)) units++;
        decimal amount = units * config.PriceUnit;
        descriptions.Add($"{units}段×{config.PriceUnit:0.##}元={amount:0.##}元");
        return amount;
    }

    /// <summary>
    /// 阶梯收费：依次按各级时长与金额收费（不足一级按免费时长规则），超出各级后按超出单价收费或不再收费
    /// </summary>
    private static decimal ChargeTiered(ServiceTimeTieredPriceConfig config, int seconds, ServiceTimeRuleConfig rule, List<string> descriptions)
    {
        if (config == null || seconds <= 0) return 0m;
        decimal amount = 0m;
        int left = seconds;
        bool first = true;
        foreach (var level in config.Items ?? new List<ServiceTimeFixedConfig>())
        {
            // The first non-positive level duration ends the tiers; later levels are ignored.
            if (left <= 0 || level.DurationUnit <= 0) break;
            // A level is charged in full when the remaining time covers it or reaches the free
            // threshold. For example, levels 3600/20 and 3600/15 with 4500 s and SubChargeFreeTime
            // 1200 charge 20, since the 900 s left is below 1200.
            if (left >= level.DurationUnit || left >= (first ? rule.FirstChargeFreeTime : rule.SubChargeFreeTime))
            {
                amount += level.PriceUnit;
                descriptions.Add($"阶梯{level.DurationUnit / 60}分钟：{level.PriceUnit:0.##}元");
            }
            left -= level.DurationUnit;
            first = false;
        }
        if (left > 0 && config.ExceedIsCharge == 1)
        {
            // Exceeding time is charged as fixed units with isFirst false, so its remainder uses
            // SubChargeFreeTime.
            amount += ChargeFixed(config.ExceedChargeConfig?.TimeFixedConfig, left, rule.FirstChargeFreeTime, rule.SubChargeFreeTime, false, descriptions);
        }
        return amount;
    }
}
