using System;
using SqlSugar;

namespace DALLALIN.RMS.Models.Entitys
{
    /// <summary>
    /// 叫号取餐表
    /// </summary>
    [SugarTable("pos_take_number")]
    public class PosTakeNumberInfo : Model
    {
        /// <summary>
        /// 主键id
        /// </summary>
        [SugarColumn(IsPrimaryKey = true, ColumnName = "id")]
        public long Id { get; set; }

        /// <summary>
        /// 门店数据行id
        /// </summary>
        [SugarColumn(ColumnName = "org_id")]
        public long OrgId { get; set; }

        /// <summary>
        /// 品牌编码
        /// </summary>
        [SugarColumn(ColumnName = "brand_id")]
        public long BrandId { get; set; }

        /// <summary>
        /// 门店号
        /// </summary>
        [SugarColumn(ColumnName = "shop_code")]
        public string ShopCode { get; set; }

        /// <summary>
        /// 门店名称
        /// </summary>
        [SugarColumn(ColumnName = "shop_name")]
        public string ShopName { get; set; }

        /// <summary>
        /// 消费单据id
        /// </summary>
        [SugarColumn(ColumnName = "consumption_id")]
        public long ConsumptionId { get; set; }

        /// <summary>
        /// 账单号
        /// </summary>
        [SugarColumn(ColumnName = "consumption_serial_number")]
        public string ConsumptionSerialNumber { get; set; }

        /// <summary>
        /// 销售类型
        /// </summary>
        [SugarColumn(ColumnName = "order_type")]
        public int OrderType { get; set; }

        /// <summary>
        /// 小票号
        /// </summary>
        [SugarColumn(ColumnName = "snack_take_number")]
        public string SnackTakeNumber { get; set; }

        /// <summary>
        /// 单据营业时间
        /// </summary>
        [SugarColumn(ColumnName = "bill_date")]
        public DateTime BillDate { get; set; }

        /// <summary>
        /// 订单创建时间
        /// </summary>
        [SugarColumn(ColumnName = "order_create_time")]
        public DateTime OrderCreateTime { get; set; }

        /// <summary>
        /// 订单开始制作时间
        /// </summary>
        [SugarColumn(ColumnName = "order_start_production_time")]
        public DateTime OrderStartProductionTime { get; set; }

        /// <summary>
        /// 订单制作完成时间
        /// </summary>
        [SugarColumn(ColumnName = "order_end_production_time")]
        public DateTime OrderEndProductionTime { get; set; }

        /// <summary>
        /// 预计完成时间（下单时间 + 预估准备时间）
        /// </summary>
        [SugarColumn(ColumnName = "expected_production_time")]
        public DateTime ExpectedProductionTime { get; set; }

        /// <summary>
        /// 是否超时
        /// </summary>
        [SugarColumn(ColumnName = "is_timeout")]
        public int IsTimeout { get; set; }

        /// <summary>
        /// 超时时长 （单位:秒）
        /// </summary>
        [SugarColumn(ColumnName = "timeout_duration")]
        public int TimeoutDuration { get; set; }

        /// <summary>
        /// 叫号时间
        /// </summary>
        [SugarColumn(ColumnName = "call_number_time")]
        public DateTime CallNumberTime { get; set; }

        /// <summary>
        /// 最后叫号的时间
        /// </summary>
        [SugarColumn(ColumnName = "last_call_number_time")]
        public DateTime LastCallNumberTime { get; set; }

        /// <summary>
        /// 取餐时间
        /// </summary>
        [SugarColumn(ColumnName = "take_meel_time")]
        public DateTime TakeMeelTime { get; set; }

        /// <summary>
        /// 叫号操作方式 1 手动呼叫 2 NFC感应 3 自动叫号
        /// </summary>
        [SugarColumn(ColumnName = "call_number_type")]
        public int CallNumberType { get; set; }

        /// <summary>
        /// 取餐操作方式 1 手动取餐 2 NFC感应 3 扫单号取餐
        /// </summary>
        [SugarColumn(ColumnName = "take_meel_type")]
        public int TakeMeelType { get; set; }

        /// <summary>
        /// 叫餐状态 0 未苏呼叫 1 已叫号
        /// </summary>
        [SugarColumn(ColumnName = "call_number_status")]
        public int CallNumberStatus { get; set; }

        /// <summary>
        /// 取餐状态 0 未取餐 1 已取餐
        /// </summary>
        [SugarColumn(ColumnName = "take_meel_status")]
        public int TakeMeelStatus { get; set; }

        /// <summary>
        /// 叫餐次数
        /// </summary>
        [SugarColumn(ColumnName = "call_number_times")]
        public int CallNumberTimes { get; set; }

        /// <summary>
        /// 订单来源
        /// </summary>
        [SugarColumn(ColumnName = "source")]
        public int Source { get; set; }

        /// <summary>
        /// 菜品份数
        /// </summary>
        [SugarColumn(ColumnName = "dish_quantity")]
        public int DishQuantity { get; set; }

        /// <summary>
        /// 是否呼叫成功的来源类型
        /// </summary>
        [SugarColumn(ColumnName = "call_terminal_types")]
        public string CallTerminalTypes { get; set; }

        /// <summary>
        /// 叫号是通过那个外卖单取餐的 多个-逗号分隔
        /// </summary>
        [SugarColumn(ColumnName = "online_order_ids")]
        public string OnlineOrderIds { get; set; }

        /// <summary>
        /// 叫号人
        /// </summary>
        [SugarColumn(ColumnName = "call_number_operator")]
        public long CallNumberOperator { get; set; }

        /// <summary>
        /// 取餐人
        /// </summary>
        [SugarColumn(ColumnName = "take_meel_operator")]
        public long TakeMeelOperator { get; set; }

        /// <summary>
        /// 营业日期
        /// </summary>
        [SugarColumn(ColumnName = "business_date")]
        public DateTime BusinessDate { get; set; }

        /// <summary>
        /// 交班id
        /// </summary>
        [SugarColumn(ColumnName = "handover_id")]
        public long HandoverId { get; set; }

        /// <summary>
        /// 数据所属组织ID
        /// </summary>
        [SugarColumn(ColumnName = "created_org")]
        public long CreatedOrg { get; set; }

        /// <summary>
        /// 创建人的员工记录主键
        /// </summary>
        [SugarColumn(ColumnName = "created_by")]
        public long CreatedBy { get; set; }

        /// <summary>
        /// 记录创建的时间
        /// </summary>
        [SugarColumn(ColumnName = "created_on")]
        public DateTime CreatedOn { get; set; }

        /// <summary>
        /// 修改人的员工记录主键
        /// </summary>
        [SugarColumn(ColumnName = "modified_by")]
        public long ModifiedBy { get; set; }

        /// <summary>
        /// 记录最后修改的时间
        /// </summary>
        [SugarColumn(ColumnName = "modified_on")]
        public DateTime ModifiedOn { get; set; }

        /// <summary>
        /// 逻辑删除的标志
        /// </summary>
        [SugarColumn(ColumnName = "status_code")]
        public int StatusCode { get; set; }

        /// <summary>
        /// 同步状态
        /// </summary>
        [SugarColumn(ColumnName = "sync_status")]
        public int SyncStatus { get; set; }
    }

}
