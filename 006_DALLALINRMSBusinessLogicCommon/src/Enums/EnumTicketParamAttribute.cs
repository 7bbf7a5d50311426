/*
 * Marks PrintTicketType members with ticket-style settings and finds, through reflection, the
 * settings attached to a given ticket type.
 */
using System.Reflection;

namespace DALLALIN.RMS.BusinessLogicCommon.Enums;

/// <summary>
/// 小票类型（PrintTicketType 成员）的打印设置：能否设置小票样式、沿用哪个类型的样式
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class EnumTicketParamAttribute : Attribute
{
    /// <summary>
    /// 能否为该类型设置小票样式（默认可以）
    /// </summary>
    public bool IsSetTicektStyle { get; set; } = true;

    /// <summary>
    /// 沿用其样式的小票类型；None 表示用自己的样式
    /// </summary>
    public PrintTicketType ReuseTicketType { get; set; } = PrintTicketType.None;

    /// <summary>
    /// 取小票类型上的打印设置，没有设置时返回 null
    /// </summary>
    public static EnumTicketParamAttribute GetTicketSetting(PrintTicketType type)
    {
        // Scans the enum's public static fields and picks those whose value equals the type. If
        // several members share that value, the first one that carries the attribute wins.
        return typeof(PrintTicketType).GetFields(BindingFlags.Public | BindingFlags.Static)
            .Where(f => Equals(f.GetValue(null), type))
            .Select(f => f.GetCustomAttribute<EnumTicketParamAttribute>())
            .FirstOrDefault(a => a != null);
    }
}
