namespace DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.BusinessParams;

/// <summary>
/// 正餐修改订单信息参数
/// </summary>
public class StandartChangeOrderInfoParamVModel
{
    /// <summary>
    /// 订单Id
    /// </summary>
    public long OrderId { get; set; }

    /// <summary>
    /// 人数
    /// </summary>
    public int PeopleNum { get; set; }

    /// <summary>
    /// 台卡号
    /// </summary>
    public string TableCardNo { get; set; }

    /// <summary>
    /// 桌台备注
    /// </summary>
    public string TableRemark { get; set; }

    /// <summary>
    /// 桌台备注扩展
    /// </summary>
    public string TableRemarkExtra { get; set; }

    /// <summary>
    /// 服务员Id
    /// </summary>
    public long WaiterId { get; set; }

    /// <summary>
    /// 是否宴会
    /// </summary>
    public bool IsBanquet { get; set; }

    /// <summary>
    /// 宴会类型Id
    /// </summary>
    public long BanquetTypeId { get; set; }

    /// <summary>
    /// 宴会类型名称
    /// </summary>
    public string BanquetTypeName { get; set; }

    /// <summary>
    /// 宴会桌数
    /// </summary>
    public int BanquetNum { get; set; }

    /// <summary>
    /// 营业时段Id
    /// </summary>
    public long BusinessTimespanId { get; set; }
}
