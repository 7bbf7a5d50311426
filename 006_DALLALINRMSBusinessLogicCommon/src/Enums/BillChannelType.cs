namespace DALLALIN.RMS.BusinessLogicCommon.Enums;

/// <summary>
/// 订单渠道（pos_order.channel_type，以整数比较，值同 ChannelType）
/// </summary>
public static class BillChannelType
{
    /// <summary>
    /// POS 下单
    /// </summary>
    public const int POS = (int)ChannelType.Pos;

    /// <summary>
    /// 顾客扫码下单（服务端订单码）
    /// </summary>
    public const int SERVER_OrderCode = (int)ChannelType.EndUser;
}
