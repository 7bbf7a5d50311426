using SqlSugar;
using System;

namespace DALLALIN.RMS.Models.Entitys;

/// <summary>
/// 收款订金流水表
/// </summary>
[SugarTable("pos_consumption_deposit")]
public class PosConsumptionDepositInfo : Model
{
    /// <summary>
    /// 【业务模块】收款订金流水ID
    /// </summary>
    [SugarColumn(IsPrimaryKey = true, ColumnName = "id")]
    public long Id { get; set; }
    /// <summary>
    /// 【业务模块】连锁ID
    /// </summary>
    [SugarColumn(ColumnName = "brand_id")]
    public long BrandId { get; set; }
    /// <summary>
    /// 【系统服务】组织ID
    /// </summary>
    [SugarColumn(ColumnName = "org_id")]
    public long OrgId { get; set; }
    /// <summary>
    /// 【业务模块】门店编号
    /// </summary>
    [SugarColumn(ColumnName = "shop_code")]
    public string ShopCode { get; set; }
    /// <summary>
    /// 【业务模块】门店名称
    /// </summary>
    [SugarColumn(ColumnName = "shop_name")]
    public string ShopName { get; set; }
    /// <summary>
    /// 【业务模块】消费主单ID
    /// </summary>
    [SugarColumn(ColumnName = "consumption_id")]
    public long ConsumptionId { get; set; }
    /// <summary>
    /// 【业务模块】消费主单单号
    /// </summary>
    [SugarColumn(ColumnName = "consumption_serial_number")]
    public string ConsumptionSerialNumber { get; set; }
    /// <summary>
    /// 【业务模块】营业时间
    /// </summary>
    [SugarColumn(ColumnName = "business_date")]
    public DateTime BusinessDate { get; set; }
    /// <summary>
    /// 【业务模块】订金ID
    /// </summary>
    [SugarColumn(ColumnName = "deposit_id")]
    public long DepositId { get; set; }
    /// <summary>
    /// 【业务模块】订金编号
    /// </summary>
    [SugarColumn(ColumnName = "deposit_serial")]
    public string DepositSerial { get; set; }
    /// <summary>
    /// 【业务模块】订金类型:10.开台订金 20.预约订金
    /// </summary>
    [SugarColumn(ColumnName = "deposit_type")]
    public int DepositType { get; set; }
    /// <summary>
    /// 【业务模块】预约订单ID
    /// </summary>
    [SugarColumn(ColumnName = "booking_order_id")]
    public long BookingOrderId { get; set; }
    /// <summary>
    /// 【业务模块】订金原始金额
    /// </summary>
    [SugarColumn(ColumnName = "origin_amount")]
    public decimal OriginAmount { get; set; }
    /// <summary>
    /// 【业务模块】订金余额
    /// </summary>
    [SugarColumn(ColumnName = "balance_amount")]
    public decimal BalanceAmount { get; set; }
    /// <summary>
    /// 【业务模块】订金使用支付方式名称
    /// </summary>
    [SugarColumn(ColumnName = "payment_name")]
    public string PaymentName { get; set; }
    /// <summary>
    /// 【业务模块】还原时收款单支付金额
    /// </summary>
    [SugarColumn(ColumnName = "paid_amount")]
    public decimal PaidAmount { get; set; }
    /// <summary>
    /// 【业务模块】订金退款总金额
    /// </summary>
    [SugarColumn(ColumnName = "refund_total_amount")]
    public decimal RefundTotalAmount { get; set; }
    /// <summary>
    /// 【业务模块】订金退款金额
    /// </summary>
    [SugarColumn(ColumnName = "refund_actual_amount")]
    public decimal RefundActualAmount { get; set; }
    /// <summary>
    /// 【系统服务】订金创建时间
    /// </summary>
    [SugarColumn(ColumnName = "deposit_create_time")]
    public DateTime DepositCreateTime { get; set; }
    /// <summary>
    /// 【系统服务】客户姓名
    /// </summary>
    [SugarColumn(ColumnName = "customer_name")]
    public string CustomerName { get; set; }
    /// <summary>
    /// 【系统服务】客户手机号
    /// </summary>
    [SugarColumn(ColumnName = "customer_phone")]
    public string CustomerPhone { get; set; }
    /// <summary>
    /// 【系统服务】操作类型:1.使用订金 2.退款订金 3.还原订金
    /// </summary>
    [SugarColumn(ColumnName = "operation_type")]
    public int OperationType { get; set; }
    /// <summary>
    /// 【系统服务】操作人ID
    /// </summary>
    [SugarColumn(ColumnName = "created_by")]
    public long CreatedBy { get; set; }
    /// <summary>
    /// 【系统服务】操作人姓名
    /// </summary>
    [SugarColumn(ColumnName = "created_name")]
    public string CreatedName { get; set; }
    /// <summary>
    /// 【系统服务】操作时间
    /// </summary>
    [SugarColumn(ColumnName = "created_on")]
    public DateTime CreatedOn { get; set; }
    /// <summary>
    /// 【系统服务】操作终端设备号（perID）
    /// </summary>
    [SugarColumn(ColumnName = "terminal_id")]
    public long TerminalId { get; set; }
    /// <summary>
    /// 【系统服务】操作终端设备名称
    /// </summary>
    [SugarColumn(ColumnName = "terminal_name")]
    public string TerminalName { get; set; }
    /// <summary>
    /// 【系统服务】额外冗余信息
    /// </summary>
    [SugarColumn(ColumnName = "biz_extra")]
    public string BizExtra { get; set; }
    /// <summary>
    /// 【系统服务】数据状态:1有效,2失效
    /// </summary>
    [SugarColumn(ColumnName = "status_code")]
    public int StatusCode { get; set; }
}
