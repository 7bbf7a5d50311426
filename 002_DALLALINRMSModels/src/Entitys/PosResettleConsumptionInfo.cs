using System;
using SqlSugar;

namespace DALLALIN.RMS.Models.Entitys
{
    /// <summary>
    /// 表名：pos_resettle_consumption
    /// 当前表注释：反结算结果数据
    /// </summary>
    [SugarTable("pos_resettle_consumption")]
    public class PosResettleConsumptionInfo:Model
    {
        /// <summary>
        /// 主键id
        /// </summary>
        [SugarColumn(IsPrimaryKey = true, ColumnName = "id")]
        public long Id { get; set; }
        /// <summary>
        /// 消费单据id
        /// </summary>
        [SugarColumn(ColumnName = "consumption_id")]
        public long ConsumptionId { get; set; }
        /// <summary>
        /// 消费账单单号
        /// </summary>
        [SugarColumn(ColumnName = "consumption_serial")]
        public string ConsumptionSerial { get; set; }
        /// <summary>
        /// 快照id
        /// </summary>
        [SugarColumn(ColumnName = "snapshot_id")]
        public long SnapshotId { get; set; }
        /// <summary>
        /// 营业日期
        /// </summary>
        [SugarColumn(ColumnName = "business_date")]
        public DateTime BusinessDate { get; set; }
        /// <summary>
        /// 授权人ID/工牌号
        /// </summary>
        [SugarColumn(ColumnName = "authorizer_id")]
        public long AuthorizerId { get; set; }
        /// <summary>
        /// 授权人姓名
        /// </summary>
        [SugarColumn(ColumnName = "authorizer_name")]
        public string AuthorizerName { get; set; }
        /// <summary>
        /// 选择的反结算原因ID
        /// </summary>
        [SugarColumn(ColumnName = "reason_id")]
        public long ReasonId { get; set; }
        /// <summary>
        /// 选择的反结算原因
        /// </summary>
        [SugarColumn(ColumnName = "reason")]
        public string Reason { get; set; }
        /// <summary>
        /// 操作人ID
        /// </summary>
        [SugarColumn(ColumnName = "operator_id")]
        public long OperatorId { get; set; }
        /// <summary>
        /// 操作人名字
        /// </summary>
        [SugarColumn(ColumnName = "operator_name")]
        public string OperatorName { get; set; }
        /// <summary>
        /// 操作时间
        /// </summary>
        [SugarColumn(ColumnName = "operation_time")]
        public DateTime OperationTime { get; set; }
        /// <summary>
        /// 上报时间
        /// </summary>
        [SugarColumn(ColumnName = "created_on")]
        public DateTime CreatedOn { get; set; }
        /// <summary>
        /// 结算人ID/工牌号
        /// </summary>
        [SugarColumn(ColumnName = "settle_staff_id")]
        public long SettleStaffId { get; set; }
        /// <summary>
        /// 结算人姓名
        /// </summary>
        [SugarColumn(ColumnName = "settle_staff_name")]
        public string SettleStaffName { get; set; }
        /// <summary>
        /// 结算时间
        /// </summary>
        [SugarColumn(ColumnName = "settle_time")]
        public DateTime SettleTime { get; set; }
        /// <summary>
        /// 重新结算状态 1 已结算过、0 未结算过
        /// </summary>
        [SugarColumn(ColumnName = "is_settled")]
        public int IsSettled { get; set; }
    }
}
