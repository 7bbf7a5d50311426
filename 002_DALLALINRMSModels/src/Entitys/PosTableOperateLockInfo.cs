using System;
using SqlSugar;

namespace DALLALIN.RMS.Models.Entitys
{
    /// <summary>
    /// 表名：pos_table_operate_lock
    /// 当前表注释：服务端餐台操作锁定表
    /// </summary>
    [SugarTable("pos_table_operate_lock")]
    public class PosTableOperateLockInfo : Model
    {
        /// <summary>
        /// 主键id
        /// </summary>
        [SugarColumn(IsPrimaryKey = true, ColumnName = "id")]
        public long Id { get; set; }
        /// <summary>
        /// 整张账单id
        /// </summary>
        [SugarColumn(ColumnName = "whole_bill_id")]
        public long WholeBillId { get; set; }
        /// <summary>
        /// 锁定加锁来源 1:餐台设置 2:消费单设置
        /// </summary>
        [SugarColumn(ColumnName = "lock_source")]
        public int LockSource { get; set; }
        /// <summary>
        /// 加锁时间
        /// </summary>
        [SugarColumn(ColumnName = "lock_time")]
        public DateTime LockTime { get; set; }
        /// <summary>
        /// 操作人ip
        /// </summary>
        [SugarColumn(ColumnName = "lock_ip")]
        public string LockIp { get; set; }
        /// <summary>
        /// 操作人mac
        /// </summary>
        [SugarColumn(ColumnName = "lock_mac")]
        public string LockMac { get; set; }
        /// <summary>
        /// 操作人session
        /// </summary>
        [SugarColumn(ColumnName = "lock_session_id")]
        public string LockSessionId { get; set; }
        /// <summary>
        /// 锁定时使用的机器订单状态类型
        /// </summary>
        [SugarColumn(ColumnName = "lock_order_status")]
        public int LockOrderStatus { get; set; }
        /// <summary>
        /// 锁定时使用的机器是否可操作订单
        /// </summary>
        [SugarColumn(ColumnName = "lock_operator")]
        public int LockOperator { get; set; }
        /// <summary>
        /// 锁定用户
        /// </summary>
        [SugarColumn(ColumnName = "lock_user")]
        public int LockUser { get; set; }
    }
}
