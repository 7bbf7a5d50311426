using SqlSugar;
using System;

namespace DALLALIN.RMS.Models.Entitys;

/// <summary>
/// 消费异常记录表
/// </summary>
[SugarTable("pos_consumption_exception")]
public class PosConsumptionExceptionInfo : Model
{
    /// <summary>
    /// 【业务模块】消费异常记录ID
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
    /// 【系统服务】异常类型:1.连续按钮异常，2.退菜异常生成消费,3.无订单生成应收,4.日结异常
    /// </summary>
    [SugarColumn(ColumnName = "exception_type")]
    public int ExceptionType { get; set; }
    /// <summary>
    /// 【系统服务】作废、退菜时的原金额
    /// </summary>
    [SugarColumn(ColumnName = "exception_amount")]
    public decimal ExceptionAmount { get; set; }
    /// <summary>
    /// 【系统服务】上次结算时间
    /// </summary>
    [SugarColumn(ColumnName = "previous_settle_time")]
    public DateTime PreviousSettleTime { get; set; }
    /// <summary>
    /// 【系统服务】本次结算时间
    /// </summary>
    [SugarColumn(ColumnName = "last_settle_time")]
    public DateTime LastSettleTime { get; set; }
    /// <summary>
    /// 【系统服务】操作时间
    /// </summary>
    [SugarColumn(ColumnName = "operation_time")]
    public DateTime OperationTime { get; set; }
    /// <summary>
    /// 【业务模块】消费主单ID
    /// </summary>
    [SugarColumn(ColumnName = "consumption_id")]
    public long ConsumptionId { get; set; }
    /// <summary>
    /// 【业务模块】营业日期
    /// </summary>
    [SugarColumn(ColumnName = "business_date")]
    public DateTime BusinessDate { get; set; }
    /// <summary>
    /// 【业务模块】消费主单单号
    /// </summary>
    [SugarColumn(ColumnName = "consumption_serial_number")]
    public string ConsumptionSerialNumber { get; set; }
    /// <summary>
    /// 【业务模块】原因
    /// </summary>
    [SugarColumn(ColumnName = "reason")]
    public string Reason { get; set; }
    /// <summary>
    /// 【系统服务】授权人姓名
    /// </summary>
    [SugarColumn(ColumnName = "authorizer")]
    public string Authorizer { get; set; }
    /// <summary>
    /// 【业务模块】菜品ID
    /// </summary>
    [SugarColumn(ColumnName = "dish_id")]
    public long DishId { get; set; }
    /// <summary>
    /// 【业务模块】菜品名称
    /// </summary>
    [SugarColumn(ColumnName = "dish_name")]
    public string DishName { get; set; }
    /// <summary>
    /// 【业务模块】退菜数量
    /// </summary>
    [SugarColumn(ColumnName = "dish_num")]
    public decimal DishNum { get; set; }
    /// <summary>
    /// 【业务模块】退菜原金额
    /// </summary>
    [SugarColumn(ColumnName = "dish_origin_amount")]
    public decimal DishOriginAmount { get; set; }
    /// <summary>
    /// 【业务模块】客单实际可收金额
    /// </summary>
    [SugarColumn(ColumnName = "consumption_actual_amount")]
    public decimal ConsumptionActualAmount { get; set; }
    /// <summary>
    /// 【业务模块】桌台名称
    /// </summary>
    [SugarColumn(ColumnName = "table_name")]
    public string TableName { get; set; }
    /// <summary>
    /// 【业务模块】描述信息
    /// </summary>
    [SugarColumn(ColumnName = "exception_desc")]
    public string ExceptionDesc { get; set; }
    /// <summary>
    /// 【系统服务】额外参数
    /// </summary>
    [SugarColumn(ColumnName = "extra_info")]
    public string ExtraInfo { get; set; }
    /// <summary>
    /// 【系统服务】创建时间
    /// </summary>
    [SugarColumn(ColumnName = "created_on")]
    public DateTime CreatedOn { get; set; }
    /// <summary>
    /// 【系统服务】创建人id
    /// </summary>
    [SugarColumn(ColumnName = "created_by")]
    public long CreatedBy { get; set; }
    /// <summary>
    /// 【系统服务】创建人姓名
    /// </summary>
    [SugarColumn(ColumnName = "created_name")]
    public string CreatedName { get; set; }
    /// <summary>
    /// 【系统服务】同步状态: 0:未推送，1:已推送
    /// </summary>
    [SugarColumn(ColumnName = "sync_status")]
    public int SyncStatus { get; set; }
    /// <summary>
    /// 【系统服务】状态码: 1:有效,2:失效
    /// </summary>
    [SugarColumn(ColumnName = "status_code")]
    public int StatusCode { get; set; }
}
